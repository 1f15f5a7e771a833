using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Instances of an arrayed system are unrolled, E013 and E026 where the first commit
    /// gives them, an unclosed block, and one diagnostic for a slipped duration.
    /// </summary>
    public class CoreArrayedSystemParseTests
    {
        private const string Cylinders = "ds2 v2; project P { active Line; system Line { flow Main { work T { Cyl[1].Push > Cyl[2].Push; } work I { duration 10ms; } T => I; } } " +
            "system Cyl[2] { flow Main { work PushW { duration 30ms; } work BackW { duration 30ms; } PushW <|> BackW; } api Push = Main.PushW; api Back = Main.BackW; } }";

        private static JsonNode[] Diagnostics(string source) =>
            Ok(Call(NewState(), "melronor.lint", new JsonObject { ["source"] = source, ["includeSealedSdf"] = false }))["diagnostics"]!.AsArray()
                .Where(d => d!["severity"]!.GetValue<string>() == "error").ToArray()!;

        [Fact]
        public void EachInstanceOfAnArrayedSystemIsItsOwnCallTarget()
        {
            var state = NewState();
            Assert.Equal(6, Ok(Call(state, "melronor.compile", new JsonObject { ["source"] = Cylinders }))["works"]!.GetValue<int>());
            Assert.Equal("VERIFIED_PASS", Ok(Call(state, "melronor.verify.run", new JsonObject { ["source"] = Cylinders }))["evidenceStatus"]!.GetValue<string>());
        }

        [Theory]
        [InlineData("system Grip[2] { variable Closed: bool at \"%IX1.0\";", "DS2-E013", 132)]
        [InlineData("system Grip { variable Closed: bool at \"%IX1.0\";", "DS2-E026", 129)]
        [InlineData("system Grip { flow Jaw { work W { duration 10ms; output bool at \"%QX0.1\" = true; } }", "DS2-E026", 154)]
        public void AFixedAddressInAPassiveOrArrayedSystemIsPlaced(string grip, string code, int column)
        {
            JsonNode d = Diagnostics($"ds2 v2; project P {{ active Line; system Line {{ flow Main {{ work T {{ duration 10ms; }} }} }} {grip} flow F {{ work CloseW {{ duration 10ms; }} }} }} }}")
                .First(x => x!["code"]!.GetValue<string>() == code);
            Assert.Equal(column, d["column"]!.GetValue<int>());
        }

        [Theory]
        [InlineData("ds2 v2; project P { active Main; system Main { flow F { work A { duration 20ms; }", "Unexpected EOF inside block")]
        [InlineData("ds2 v2; project P { active Main; system Main { flow F { work A { duration 10sec; } } } }", "Invalid DurationLit '10sec'; expected a non-negative duration such as 100ms, 2s, 1m or 1h within 0..2,147,480,000ms")]
        public void ASlipGivesOneDiagnostic(string source, string message)
        {
            Assert.Equal(new[] { message }, Diagnostics(source).Select(d => d!["message"]!.GetValue<string>()).ToArray());
        }
    }
}
