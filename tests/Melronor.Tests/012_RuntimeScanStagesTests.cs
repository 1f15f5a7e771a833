using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Issue 48: the scan kernel's stages through the first commit's helpers: start order
    /// (buildCandidateOrderHelper), passive peers (ReservedTargetCheck), call guards
    /// (requireCallGuardAt) and the edge trace (AddEdgeTraceEvent).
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

        // Two works of one passive system: the second call waits until the first work finishes.
        [Fact]
        public void PassivePeerWaitsForTheOtherWork()
        {
            var ir = Lower("ds2 v1;\nproject P {\n system Ctl active {\n  flow Main {\n   work Go1 { Cyl.Ext; duration 10ms; }\n   work Go2 { Cyl.Ret; duration 10ms; }\n  }\n }\n" +
                " system Cyl passive {\n  flow Main {\n   work ExtW { duration 50ms; }\n   work RetW { duration 50ms; }\n  }\n  api Ext = Main.ExtW;\n  api Ret = Main.RetW;\n }\n}\n");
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

        // A transfer edge that moves a part leaves an event in the part trace.
        [Fact]
        public void TransferEdgeIsTraced()
        {
            var ir = Lower("ds2 v1;\nproject T {\n product Part;\n system L active {\n  api Feed { command Main.In; product Part; }\n  flow Main {\n   work In { duration 20ms; }\n   work Mid { duration 20ms; }\n   In => Mid => exit;\n  }\n }\n}\n");
            var report = Melronor.Runtime.RuntimeEngine.verifyIrAndStEquivalenceWithStimulus(ir, 10, Melronor.Runtime.RuntimeEngine.defaultInitialTokens(ir), Melronor.Runtime.RuntimeEngine.resolveStimulus(ir, MapModule.Empty<int, FSharpSet<string>>()), false);
            Assert.Contains(report.IrTrace, s => s.PartTrace.Events.Any(e => e.Kind == "TRANSFER" && e.RootId > 0));
        }
    }
}
