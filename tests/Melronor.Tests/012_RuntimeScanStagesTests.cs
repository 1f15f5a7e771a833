using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// The scan kernel's stages through the first commit's helpers: start order
    /// (buildCandidateOrderHelper), passive peers (ReservedTargetCheck; the ST's call dispatch alike), call guards
    /// (requireCallGuardAt, requireCallWhileGuardAt), the edge trace (AddEdgeTraceEvent), zero-duration works and sink works
    /// (TryCompleteWork, ProcessSinkWork), sensing (latchSensingStep, delayedSensingStep,
    /// immediateSensingStep, callEffectiveSensingConfig).
    /// </summary>
    public class RuntimeScanStagesTests
    {
        private static JsonObject Verify(string src, string stimulus, int scans) =>
            Ok(Call(NewState(), "melronor.verify.run", new JsonObject
            {
                ["source"] = src,
                ["scans"] = scans,
                ["externalStimulus"] = JsonNode.Parse(stimulus),
                ["fields"] = new JsonArray("evidenceStatus", "traceSummary"),
            }));

        private static Melronor.Ir.ControlProjectIr Lower(string src) =>
            Melronor.Ir.IrLowering.lowerSdfToIr(Melronor.Core.CoreEngine.parseAndAnalyzeDs2(src).Item1, 10);

        // Two mutex partners started together: the IR starts the one the ST arbitration picks
        // (eligibility, then uid), whichever is declared first.
        [Fact]
        public void DirectStartsFollowTheStArbitrationOrder()
        {
            const string src = "ds2 v1;\nproject P {\n system S active {\n  flow Main {\n   work Zed { duration 50ms; }\n   work Alpha { duration 50ms; }\n   Zed <|> Alpha;\n  }\n }\n}\n";
            Assert.Equal("VERIFIED_PASS", Verify(src, "{\"0\":[\"Zed\",\"Alpha\"]}", 12)["evidenceStatus"]!.GetValue<string>());
        }

        private const string PassivePeers = "ds2 v1;\nproject P {\n system Ctl active {\n  flow Main {\n   work Go1 { Cyl.Ext; duration 10ms; }\n   work Go2 { Cyl.Ret; duration 10ms; }\n  }\n }\n" +
            " system Cyl passive {\n  flow Main {\n   work ExtW { duration 50ms; }\n   work RetW { duration 50ms; }\n  }\n  api Ext = Main.ExtW;\n  api Ret = Main.RetW;\n }\n}\n";

        // Two works of one passive system: the second call waits until the first work finishes.
        [Fact]
        public void PassivePeerWaitsForTheOtherWork()
        {
            var ir = Lower(PassivePeers);
            var state = Melronor.Runtime.RuntimeEngine.initScanStateWithOriginBoot(ir, Melronor.Runtime.RuntimeEngine.defaultInitialTokens(ir), true);
            var phases = new System.Collections.Generic.List<string>();
            for (int scan = 0; scan < 8; scan++)
            {
                var step = Melronor.Runtime.RuntimeEngine.stepScan1(ir, state, scan == 0 ? new FSharpSet<string>(new[] { "Go1", "Go2" }) : SetModule.Empty<string>(), false);
                state = step.Item1;
                phases.Add(step.Item2.Phases["ExtW"] + "/" + step.Item2.Phases["RetW"]);
            }
            Assert.Equal("Going/Ready", phases[4]);
            Assert.Equal("Finish/Going", phases[6]);
        }

        // The ST issues the v1 calls with the same passive-peer wait, so verify.run passes
        // (RetW finishes 6 scans after ExtW).
        [Fact]
        public void PassivePeerCallsVerify()
        {
            JsonObject result = Verify(PassivePeers, "{\"0\":[\"Go1\",\"Go2\"]}", 14);
            Assert.Equal("VERIFIED_PASS", result["evidenceStatus"]!.GetValue<string>());
            Assert.Equal(3, result["traceSummary"]!["workFinishScans"]!["RetW"]!.GetValue<int>());
        }

        // A run starts both callers of the stimulus in one scan; its ledger issues Go2's call
        // once ExtW has finished, and Go2 finishes.
        [Fact]
        public void PassivePeerCallsRunInTheTrace()
        {
            JsonArray frames = Ok(Call(NewState(), "melronor.trace.read", new JsonObject { ["source"] = PassivePeers, ["scans"] = 14, ["externalStimulus"] = JsonNode.Parse("{\"0\":[\"Go1\",\"Go2\"]}") }))["frames"]!.AsArray();
            int At(string work, string phase) => frames.First(f => f!["works"]!.AsArray().Any(w => w!["workId"]!.GetValue<string>().EndsWith("." + work) && w["phase"]!.GetValue<string>() == phase))!["scan"]!.GetValue<int>();
            Assert.Equal(At("Go1", "Going"), At("Go2", "Going"));
            Assert.Equal(At("ExtW", "Finish") + 1, At("RetW", "Going"));
            Assert.True(At("Go2", "Finish") <= 14);
        }

        // A call whose own when guard is false is not issued.
        [Fact]
        public void CallGuardHoldsTheCall()
        {
            const string src = "ds2 v2;\nproject P {\n active Ctl;\n system Ctl {\n  variable Auto: bool = false;\n  flow Main {\n   work Go { Cyl.Adv { when variable.Auto; }; duration 10ms; }\n  }\n }\n" +
                " system Cyl {\n  flow Main {\n   work AdvW { duration 50ms; }\n  }\n  api Adv = Main.AdvW;\n }\n}\n";
            JsonObject result = Verify(src, "{\"0\":[\"Go\"]}", 6);
            Assert.Null(result["traceSummary"]!["workGoingEntries"]!["Cyl.Main.AdvW"]);
            Assert.Equal("VERIFIED_INCONCLUSIVE_NO_ROUND", result["evidenceStatus"]!.GetValue<string>());
        }

        // A call whose own while guard is false is not issued either (requireCallWhileGuardAt).
        [Fact]
        public void CallWhileGuardHoldsTheCall()
        {
            const string src = "ds2 v2;\nproject P {\n active Ctl;\n system Ctl {\n  variable Auto: bool = false;\n  flow Main {\n   work Go { Cyl.Adv { while variable.Auto; }; duration 10ms; }\n  }\n }\n" +
                " system Cyl {\n  flow Main {\n   work AdvW { duration 50ms; }\n  }\n  api Adv = Main.AdvW;\n }\n}\n";
            JsonObject result = Verify(src, "{\"0\":[\"Go\"]}", 6);
            Assert.Null(result["traceSummary"]!["workGoingEntries"]!["Cyl.Main.AdvW"]);
            Assert.Equal("VERIFIED_INCONCLUSIVE_NO_ROUND", result["evidenceStatus"]!.GetValue<string>());
        }

        // A work without duration finishes in its start scan, as the ST's start freeze finishes it.
        [Fact]
        public void ZeroDurationWorkFinishesInItsStartScan()
        {
            const string src = "ds2 v1;\nproject P {\n system S active {\n  flow Main {\n   work A { duration 50ms; }\n   work B { }\n   work C { duration 50ms; }\n   A => B => C;\n  }\n }\n}\n";
            JsonObject result = Verify(src, "{\"0\":[\"A\"]}", 20);
            Assert.Equal("VERIFIED_PASS", result["evidenceStatus"]!.GetValue<string>());
            Assert.Null(result["traceSummary"]!["workGoingEntries"]!["B"]);
            Assert.Equal(1, result["traceSummary"]!["workFinishEntries"]!["B"]!.GetValue<int>());
        }

        // A part whose flow ends at a sink work leaves there (ProcessSinkWork).
        [Fact]
        public void PartEndingAtASinkWorkExits()
        {
            const string src = "ds2 v2;\nproject BoxLine {\n  active Line;\n  product Box { int32 weight = 5; }\n  system Line {\n    flow Main {\n      work Load { duration 20ms; }\n      work Ship { }\n      Load => Ship;\n    }\n    api Feed { command Main.Load; observe Main.Ship; product Box; }\n  }\n}\n";
            JsonNode token = Ok(Call(NewState(), "melronor.production.manage", new JsonObject { ["action"] = "evaluate", ["source"] = src, ["maxScans"] = 20 }))["tokens"]![0]!;
            Assert.NotNull(token["exitMs"]);
            Assert.False(token["dropped"]!.GetValue<bool>());
        }

        // A transfer edge that moves a part leaves an event in the part trace.
        [Fact]
        public void TransferEdgeIsTraced()
        {
            var ir = Lower("ds2 v1;\nproject T {\n product Part;\n system L active {\n  api Feed { command Main.In; product Part; }\n  flow Main {\n   work In { duration 20ms; }\n   work Mid { duration 20ms; }\n   In => Mid => exit;\n  }\n }\n}\n");
            var report = Melronor.Runtime.RuntimeEngine.verifyIrAndStEquivalenceWithStimulus(ir, 10, Melronor.Runtime.RuntimeEngine.defaultInitialTokens(ir), Melronor.Runtime.RuntimeEngine.resolveStimulus(ir, MapModule.Empty<int, FSharpSet<string>>()), false);
            Assert.Contains(report.IrTrace, s => s.PartTrace.Events.Any(e => e.Kind == "TRANSFER" && e.RootId > 0));
        }

        // A work whose own sensor input nothing measures does not finish on its duration alone,
        // plain, latched or inverted; the IR agrees with the ST, so nothing completes.
        [Theory]
        [InlineData("")]
        [InlineData(" sensing latch 50ms;")]
        [InlineData(" contact nc;")]
        public void UnmeasuredOwnSensorHoldsTheWork(string sensing)
        {
            string src = "ds2 v2;\nproject P {\n active Ctl;\n system Ctl {\n  flow Main {\n   work A { duration 50ms; input bool at \"%IX0.1.0\" == true;" + sensing + " }\n   work B { duration 20ms; }\n   A => B;\n  }\n }\n}\n";
            JsonObject result = Verify(src, "{\"0\":[\"A\"]}", 20);
            Assert.Equal("VERIFIED_INCONCLUSIVE_NO_ROUND", result["evidenceStatus"]!.GetValue<string>());
            Assert.Null(result["traceSummary"]!["workFinishEntries"]!["A"]);
        }

        // A zero-duration device that a sensing call of a sensing caller observes needs a scan of
        // its own (workHasIncomingCallSensorInput), started directly as well.
        [Fact]
        public void ADeviceASensingCallObservesDoesNotFinishInItsStartScan()
        {
            const string src = "ds2 v2;\nproject P {\n active Ctl;\n system Ctl {\n  flow Main {\n   work Go { Cyl.Adv { input bool at \"%IX0.2.0\" == true; }; duration 10ms; input bool at \"%IX0.1.0\" == true; }\n  }\n }\n" +
                " system Cyl {\n  flow Main {\n   work AdvW;\n   work Next { duration 20ms; }\n   AdvW => Next;\n  }\n  api Adv = Main.AdvW;\n }\n}\n";
            JsonObject result = Verify(src, "{\"0\":[\"Cyl.Main.AdvW\"]}", 12);
            Assert.Equal("VERIFIED_PASS", result["evidenceStatus"]!.GetValue<string>());
            Assert.Equal(1, result["traceSummary"]!["workGoingEntries"]!["Cyl.Main.AdvW"]!.GetValue<int>());
        }

        // A call with its own unmeasured sensor input holds the device it observes (and so its
        // caller) instead of letting it finish in one scan.
        [Fact]
        public void UnmeasuredCallSensorHoldsTheDevice()
        {
            const string src = "ds2 v2;\nproject P {\n active Ctl;\n system Ctl {\n  flow Main {\n   work Go { Cyl.Adv { input bool at \"%IX0.1.0\" == true; }; duration 10ms; }\n  }\n }\n" +
                " system Cyl {\n  flow Main {\n   work AdvW;\n  }\n  api Adv = Main.AdvW;\n }\n}\n";
            JsonObject result = Verify(src, "{\"0\":[\"Go\"]}", 12);
            Assert.Equal("VERIFIED_INCONCLUSIVE_NO_ROUND", result["evidenceStatus"]!.GetValue<string>());
            Assert.Null(result["traceSummary"]!["workFinishEntries"]!["Cyl.Main.AdvW"]);
        }
    }
}
