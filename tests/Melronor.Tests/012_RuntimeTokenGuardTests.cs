using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// An edge target's guard that reads a variable beside a token field
    /// verifies, a token write in a round with no product is handed on to the next work (IR, ST
    /// and RT alike), and a SILS_MODEL_PLANT production reads the product's declared token value.
    /// </summary>
    [Collection("RtMeasurement")]
    public class RuntimeTokenGuardTests
    {
        private static string Line(string product, string vars, string works, string api) =>
            "ds2 v2;\nproject P {\n  active Main;\n  " + product + "\n  system Main {\n" + vars + "    flow F {\n" + works + "    }\n" + api + "  }\n}\n";

        private static JsonObject Verify(string source) =>
            Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["rtScans"] = 200 }));

        [Fact]
        public void AVariableBesideATokenFieldOnAnEdgeTargetVerifies() =>
            Assert.Equal("VERIFIED_PASS", Verify(Line("product Pot { int32 glaze = 2; }", "    variable int32 Temp = 0;\n",
                "      work Warm { duration 20ms; }\n      work Fire { duration 20ms; when variable.Temp >= 0 AND token.glaze = 2; }\n      Warm => Fire => exit;\n",
                "    api Batch { command F.Warm; observe F.Fire; product Pot; }\n"))["evidenceStatus"]!.GetValue<string>());

        [Fact]
        public void ATokenWriteInARoundWithNoProductIsHandedOn()
        {
            JsonObject run = Verify(Line("product Card { int32 n = 0; int32 m = 0; }", "",
                "      work A { duration 10ms; token.n = 2; }\n      work B { duration 10ms; when token.n = 2; token.m = token.n + 5; }\n      work C { duration 10ms; when token.m = 7; }\n      A => B => C;\n",
                "    api Go { command F.A; observe F.C; }\n"));
            Assert.Equal(("VERIFIED_PASS", 1, "PASS"), (run["evidenceStatus"]!.GetValue<string>(), run["traceSummary"]!["workNormalCompletions"]!["C"]!.GetValue<int>(), run["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>()));
        }

        [Fact]
        public void SilsPlantRoundsReadTheDeclaredTokenValue()
        {
            JsonObject result = Ok(Call(NewState(), "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["executionMode"] = "SILS_MODEL_PLANT", ["rounds"] = 3, ["source"] = Line("product Tube { int32 mm = 40; }", "",
                "      work Cut { duration 20ms; }\n      work Bend { duration 30ms; when token.mm = 40; }\n      work Cap { duration 10ms; }\n      Cut => Bend => Cap => exit;\n",
                "    api Run { command F.Cut; observe F.Cap; product Tube; }\n") }));
            Assert.Null(result["silsBlocked"]);
            Assert.Equal(new long[] { 60, 60, 60 }, result["tokens"]!.AsArray().Where(t => t!["exitMs"] != null).Select(t => t!["workMs"]!.GetValue<long>()));
        }
    }
}
