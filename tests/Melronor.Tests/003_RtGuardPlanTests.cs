using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 003, issue 48 item 7: verify.run with rtScans lowers a source's guards into the
    /// zero-allocation plan (compileIrToExecPlan) and the scan kernel evaluates them each scan
    /// (evalGuardForWork), so the RT shadow agrees with the IR.
    /// </summary>
    public class RtGuardPlanTests
    {
        private const string ObserveGuard =
            "ds2 v2;\nproject G4 {\n  active Line;\n  system Line {\n    observe Done = Main.W2;\n    flow Main {\n" +
            "      work W1 { duration 20ms; }\n      work W2 { duration 50ms; }\n      work W3 { duration 20ms; when Done; }\n" +
            "      W1 > W2;\n      W1 > W3;\n    }\n  }\n}\n";

        private const string CallGuard =
            "ds2 v2;\nproject P {\n active Ctl;\n system Ctl {\n  variable Auto: bool = false;\n  flow Main {\n   work Go { Cyl.Adv { when variable.Auto; }; duration 10ms; }\n  }\n }\n" +
            " system Cyl {\n  flow Main {\n   work AdvW { duration 50ms; }\n  }\n  api Adv = Main.AdvW;\n }\n}\n";

        private static JsonObject RtVerify(string source, JsonObject stimulus = null) =>
            Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = source, ["externalStimulus"] = stimulus, ["rtScans"] = 50, ["fields"] = new JsonArray("evidenceStatus", "rtZeroAllocGate") }));

        [Fact]
        public void AGuardedSourceRunsUnderRtScansAsTheIrDoes()
        {
            JsonObject r = RtVerify(ObserveGuard);
            Assert.Equal("PASS", r["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>());
            Assert.Equal("VERIFIED_PASS", r["evidenceStatus"]!.GetValue<string>());
        }

        // A call's own when guard holds the call in the kernel as in the IR.
        [Fact]
        public void ACallGuardHoldsTheCallUnderRtScans()
        {
            JsonObject r = RtVerify(CallGuard, new JsonObject { ["0"] = new JsonArray("Go") });
            Assert.Equal("PASS", r["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>());
        }
    }
}
