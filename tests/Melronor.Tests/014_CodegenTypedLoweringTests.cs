using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Xunit;
using static Melronor.Tests.HostRunsJobsTests;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 014: the typed PLC program grants a call through the first commit's call admission,
    /// so, as in the IR, a second caller waits on a device work that is still finished instead of
    /// starting it again.
    /// </summary>
    public class CodegenTypedLoweringTests
    {
        const string CalledTwice =
            "ds2 v2;\nproject P {\n  active Ctrl;\n  system Dev {\n    flow F {\n      work X { duration 10ms; }\n    }\n    api X = F.X;\n  }\n" +
            "  system Ctrl {\n    flow Main {\n      work A { Dev.X; }\n      work B { Dev.X; }\n      A => B;\n    }\n  }\n}\n";

        [Fact]
        public void SecondCallerWaitsOnAFinishedCalleeAsTheIrDoes()
        {
            JsonObject ir = Ok(Call(NewState(), "melronor.verify.run", new JsonObject { ["source"] = CalledTwice, ["fields"] = new JsonArray("traceSummary") }));
            Assert.Equal(1, ir["traceSummary"]!["workGoingEntries"]!["Ctrl.Main.B"]!.GetValue<int>());
            Assert.Null(ir["traceSummary"]!["workFinishEntries"]!["Ctrl.Main.B"]);

            var run = DsRtSilsRuntime.runClosedLoopCustom("t-called-twice", "doc-t-called-twice", CalledTwice, FSharpList<Melronor.Ir.PlantProgram>.Empty, "Ctrl.Main.A", "Ctrl.Main.B", 10, 60, DsRtSilsRuntime.emptyInjection, 64);
            string Phase(JsonNode frame, string id) => frame["works"]!.AsArray().First(w => (string)w!["id"]! == id)!["phase"]!.GetValue<string>();
            Assert.False(run.Completed);
            Assert.Contains(run.SampledFramesJson, f => Phase(f!, "Ctrl.Main.B") == "Going");
            Assert.DoesNotContain(run.SampledFramesJson, f => Phase(f!, "Ctrl.Main.B") == "Finish");
        }

        // A fired => puts its source back to Ready (the work enable's CollectIncomingEdgeFires),
        // so A => B => C; C =|> A; repeats in the typed program as in the IR.
        [Fact]
        public void ACycleClosedByATokenResetRepeats()
        {
            const string cycle = "ds2 v2;\nproject P {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 20ms; }\n      work B { duration 20ms; }\n" +
                "      work C { duration 20ms; }\n      work D { duration 20ms; }\n      A => B => C;\n      C =|> A;\n    }\n  }\n}\n";
            var run = DsRtSilsRuntime.runClosedLoopCustom("t-cycle", "doc-t-cycle", cycle, FSharpList<Melronor.Ir.PlantProgram>.Empty, "Ctrl.Main.A", "Ctrl.Main.D", 10, 60, DsRtSilsRuntime.emptyInjection, 64);
            var phases = run.SampledFramesJson.Select(f => (string)f!["works"]!.AsArray().First(w => (string)w!["id"]! == "C")!["phase"]!).ToList();
            Assert.True(phases.Where((p, i) => p == "Finish" && i > 0 && phases[i - 1] != "Finish").Count() >= 2, string.Join(" ", phases));
        }

        // An edge into exit alone gets its E_n_FIRE, so its source is re-armed and the part's
        // cycle (04_exit_rearm) runs Eject again in the typed program as in the IR.
        [Fact]
        public void AnExitEdgeReArmsItsSource()
        {
            const string exitRearm = "ds2 v2;\nproject P {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work Load { duration 20ms; }\n      work Eject { duration 20ms; }\n" +
                "      work Return { duration 20ms; }\n      work D { duration 20ms; }\n      Load => Eject => exit;\n      Eject > Return;\n      Return =|> Load;\n    }\n  }\n}\n";
            var run = DsRtSilsRuntime.runClosedLoopCustom("t-exit", "doc-t-exit", exitRearm, FSharpList<Melronor.Ir.PlantProgram>.Empty, "Ctrl.Main.Load", "Ctrl.Main.D", 10, 60, DsRtSilsRuntime.emptyInjection, 64);
            var phases = run.SampledFramesJson.Select(f => (string)f!["works"]!.AsArray().First(w => (string)w!["id"]! == "Eject")!["phase"]!).ToList();
            Assert.True(phases.Where((p, i) => p == "Finish" && i > 0 && phases[i - 1] != "Finish").Count() >= 2, string.Join(" ", phases));
        }
    }
}
