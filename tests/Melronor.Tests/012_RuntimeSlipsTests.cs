using System;
using System.IO;
using System.Text.Json.Nodes;
using Melronor.Host;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;
using static Melronor.Runtime.ProductionManagement;

namespace Melronor.Tests
{
    /// <summary>Part 012 (runtime): slips in verify.run and the production tracker.</summary>
    public class RuntimeSlipsTests
    {
        // A second stimulus opens a second API round; the ST run rewinds the round as the IR run does.
        [Fact]
        public void VerifyRunWithSecondStimulusPasses()
        {
            const string src = "ds2 v2;\nproject Rounds {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n" +
                "      work A { duration 10ms; }\n      work B { duration 10ms; }\n      work C { duration 10ms; }\n      A => B =|> C;\n    }\n" +
                "    api Run { command Main.A; observe Main.C; }\n  }\n}\n";
            var root = Path.Combine(Path.GetTempPath(), "melronor-rtslips-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var args = JsonNode.Parse("{\"externalStimulus\":{\"0\":[\"A\"],\"10\":[\"A\"]}}")!.AsObject();
            args["source"] = src;
            var resp = new HostStateModule.HostState(root, null).DispatchOperationWithContext("melronor.verify.run", FSharpOption<JsonObject>.Some(args), "t-rt", false, false);
            Assert.Equal(2, resp["result"]!["traceSummary"]!["workFinishEntries"]!["C"]!.GetValue<int>());
            Assert.Equal("VERIFIED_PASS", resp["result"]!["evidenceStatus"]!.GetValue<string>());
        }

        // A stimulus that names no scan 0 keeps the project's own scan-0 start beside it.
        [Fact]
        public void StimulusWithoutScanZeroMergesTheDefaultStart()
        {
            var ir = Melronor.Ir.IrLowering.lowerSdfToIr(Melronor.Core.CoreEngine.parseAndAnalyzeDs2(File.ReadAllText(Path.Combine(HostDataTests.ProjectRoot, "examples", "01_chain.ds2"))).Item1, 10);
            var given = MapModule.OfArray(new[] { Tuple.Create(9, SetModule.Singleton("Line.Main.Load")) });
            var resolved = Melronor.Runtime.RuntimeEngine.resolveStimulus(ir, given);
            Assert.Equal(Melronor.Runtime.RuntimeEngine.resolveStimulus(ir, MapModule.Empty<int, FSharpSet<string>>())[0], resolved[0]);
            Assert.True(resolved[9].Contains("Line.Main.Load"));
        }

        // Soft-omega is 1.0 at nominal timing and falls with deviation: a value below the
        // threshold is the fault, one above it is not.
        [Fact]
        public void SoftOmegaBelowThresholdFaults()
        {
            static WorkScanObservation Work(string id, double omega) =>
                new WorkScanObservation(id, "App." + id, id, "AppControl", "Main", "AppControl.Main", "Finish", 0, 1, 20, 20, 100, false,
                    false, false, false, false, false, false, false, false, true, FSharpOption<double>.Some(omega), null);
            var t = new Tracker(new TrackerConfig(0.0, 0L, 0.25, 1500, 0L, "exec", "test", 1, "MILS_MODEL"));
            t.Observe(new ProductionScanFrame(0, 0L, 10, ListModule.OfArray(new[] { Work("W1", 0.98), Work("W2", 0.05) }), MapModule.Empty<int, FSharpList<int>>(),
                FSharpList<int>.Empty, FSharpList<int>.Empty, MapModule.Empty<int, string>(), null, false,
                FSharpList<Tuple<string, string>>.Empty, FSharpList<Tuple<string, string>>.Empty, null, null));
            var episode = Assert.Single(t.GetSummary().FaultEpisodes);
            Assert.Equal("SOFT_OMEGA_FAULT_SO01", episode.CauseCode);
            Assert.Equal("W2", episode.UnitId);
        }
    }
}
