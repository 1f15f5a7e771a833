using System.IO;
using System.Text.Json.Nodes;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 003: verify.run with rtScans lowers a source's guards, token
    /// writes and sensors into the zero-allocation plan (compileIrToExecPlan) and the scan kernel
    /// evaluates them each scan (evalGuardForWork, sensorsHold), so the RT shadow agrees with the IR.
    /// </summary>
    [Collection("RtMeasurement")]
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

        // The kernel starts a scan's direct starts before its edge starts, re-arms a mutex peer and
        // replays the IR run's default rounds.
        [Theory]
        [InlineData("핵심단어.ds2")]
        [InlineData("st-expression/fractal-cell-v2.ds2")]
        [InlineData("st-expression/robot-assembly-cell-v2.ds2")]
        [InlineData("04_exit_rearm.ds2")]
        public void ShippedExamplesVerifyUnderRtScans(string example) =>
            Assert.Equal("VERIFIED_PASS", RtVerify(File.ReadAllText(Path.Combine(HostDataTests.ProjectRoot, "examples", example)))["evidenceStatus"]!.GetValue<string>());

        // A work without duration finishes in its start scan in the kernel as in the IR
        // (WorkForbidInstant, completeAtStart), and re-arms its Finished mutex peer when it starts.
        [Theory]
        [InlineData("work A { duration 50ms; }\n work B { }\n work C { duration 50ms; }\n A => B => C;", "A")]
        [InlineData("work S0 { duration 20ms; }\n work A { }\n work B { }\n work C { duration 30ms; }\n A <|> B;\n S0 => A;\n A > B;\n B => C;", "S0")]
        public void AZeroDurationWorkFinishesInItsStartScanUnderRtScans(string body, string stimulus) =>
            Assert.Equal("VERIFIED_PASS", RtVerify("ds2 v1;\nproject P {\n system S active {\n  flow Main {\n " + body + "\n  }\n }\n}\n", new JsonObject { ["0"] = new JsonArray(stimulus) })["evidenceStatus"]!.GetValue<string>());

        // Token-field when and skip guards, a token write handed over on a transfer edge
        // (handOverEdgeToken, copyFullTf) and writes merged at a join (copyWmFilteredTf) run in the
        // kernel as in the IR.
        [Theory]
        [InlineData("work A { duration 20ms; }\n work D { duration 20ms; when token.y = 7; }\n", "A => D => exit;\n")]
        [InlineData("work A { duration 20ms; }\n work D { duration 20ms; skip when token.y = 7; }\n", "A => D => exit;\n")]
        [InlineData("work A { duration 20ms; token.x = 9; }\n work D { duration 20ms; when token.x = 9; }\n", "A => D => exit;\n")]
        [InlineData("work A { duration 20ms; }\n work B { duration 20ms; token.x = 1; }\n work C { duration 20ms; token.y = 2; }\n work D { duration 20ms; when token.x = 1 AND token.y = 2; }\n", "A => (B, C);\n (B, C) => D => exit;\n")]
        public void TokenGuardsAndWritesRunUnderRtScans(string works, string edges) =>
            Assert.Equal("VERIFIED_PASS", RtVerify("ds2 v2;\nproject P {\n active Line;\n product Part { int32 x = 0; int32 y = 7; }\n system Line {\n  flow Main {\n" + works + edges +
                "  }\n  api Feed { command Main.A; observe Main.D; product Part; }\n }\n}\n")["evidenceStatus"]!.GetValue<string>());

        // A work's own unmeasured sensor and a call's own unmeasured input hold the work in the
        // kernel (sensorsHold) as in the IR.
        [Theory]
        [InlineData("work A { duration 50ms; input bool at \"%IX0.1.0\" == true; sensing latch 50ms; }", "A")]
        [InlineData("work Go { Cyl.Adv { input bool at \"%IX0.1.0\" == true; }; duration 10ms; }", "Go")]
        public void AnUnmeasuredSensorHoldsTheWorkUnderRtScans(string work, string stimulus)
        {
            JsonObject r = RtVerify("ds2 v2;\nproject P {\n active Ctl;\n system Ctl {\n  flow Main {\n   " + work + "\n  }\n }\n" +
                " system Cyl {\n  flow Main {\n   work AdvW;\n  }\n  api Adv = Main.AdvW;\n }\n}\n", new JsonObject { ["0"] = new JsonArray(stimulus) });
            Assert.Equal("PASS", r["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>());
            Assert.Equal("VERIFIED_INCONCLUSIVE_NO_ROUND", r["evidenceStatus"]!.GetValue<string>());
        }

        // Both works of the scan-0 stimulus start in the kernel, not only the reset tag's.
        [Fact]
        public void EveryScan0StimulusWorkStartsUnderRtScans()
        {
            const string two = "ds2 v1;\nproject P {\n system Cell active {\n  flow Main {\n   work Zed { duration 50ms; }\n   work Alpha { duration 50ms; }\n  }\n }\n}\n";
            Assert.Equal("VERIFIED_PASS", RtVerify(two, new JsonObject { ["0"] = new JsonArray("Zed", "Alpha") })["evidenceStatus"]!.GetValue<string>());
        }

        // A pure reset (>|) resets its finished targets when its sources start and puts its
        // finished sources back to Ready when it fires, in the kernel as in the IR.
        [Fact]
        public void APureResetReArmsUnderRtScans()
        {
            const string pure = "ds2 v1;\nproject P {\n system Ctrl active {\n  flow Main {\n   work A { duration 20ms; }\n   work B { duration 20ms; }\n   work C { duration 20ms; }\n   A => B > C;\n   C >| B;\n  }\n }\n}\n";
            Assert.Equal("PASS", RtVerify(pure)["rtZeroAllocGate"]!["rtShadowStatus"]!.GetValue<string>());
        }
    }

    /// <summary>The RT gate counts process-wide GCs (a GC during it is INCONCLUSIVE), so the tests that expect its PASS run with no other test beside them.</summary>
    [CollectionDefinition("RtMeasurement", DisableParallelization = true)]
    public class RtMeasurementCollection { }
}
