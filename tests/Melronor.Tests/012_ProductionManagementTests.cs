using System;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;
using static Melronor.Runtime.ProductionManagement;

namespace Melronor.Tests
{
    /// <summary>
    /// Part 012 ProductionManagement: the tracker the production tools feed with one frame per
    /// scan, and the summary/ledger exports built from it.
    /// </summary>
    public class ProductionManagementTests
    {
        static WorkScanObservation Work(string id, string phase, int root, bool watchdog = false, double? omega = null) =>
            new WorkScanObservation(id, "App." + id, id, "AppControl", "Main", "AppControl.Main", phase, root, 1, 0, 20, 100, false,
                watchdog, false, false, false, false, false, false, false, true,
                omega.HasValue ? FSharpOption<double>.Some(omega.Value) : null, null);

        static ProductionScanFrame Frame(int scan, FSharpList<WorkScanObservation> works, FSharpList<int> exited = null,
            FSharpOption<Tuple<string, string>> silentStop = null) =>
            new ProductionScanFrame(scan, scan * 10L, 10, works, MapModule.Empty<int, FSharpList<int>>(),
                exited ?? FSharpList<int>.Empty, FSharpList<int>.Empty, MapModule.Empty<int, string>(), null, false,
                FSharpList<Tuple<string, string>>.Empty, FSharpList<Tuple<string, string>>.Empty, silentStop, null);

        static TrackerConfig Cfg(int silentStopMs, long recoveryMs) =>
            new TrackerConfig(0.0, 0L, 0.25, silentStopMs, recoveryMs, "exec", "test", 1, "MILS_MODEL");

        [Fact]
        public void TrackerTimesTokenAndOpensAndRestoresWatchdogEpisode()
        {
            var t = new Tracker(defaultConfig);
            t.Observe(Frame(0, ListModule.OfArray(new[] { Work("W1", "Going", 1) })));
            t.Observe(Frame(1, ListModule.OfArray(new[] { Work("W1", "Going", 1, watchdog: true) })));
            t.Observe(Frame(2, ListModule.OfArray(new[] { Work("W1", "Finish", 1) })));
            t.Observe(Frame(3, ListModule.OfArray(new[] { Work("W1", "Finish", 1) }), ListModule.OfArray(new[] { 1 })));
            var s = t.GetSummary();

            Assert.Equal(4, s.CalculationRevision);
            Assert.Equal(30L, s.ObservationWatermarkMsOpt.Value);
            Assert.Equal(20L, s.TotalTokenWorkMs);   // two Going scans of 10 ms
            Assert.Equal(20L, s.TotalTokenWaitMs);   // two Finish scans
            Assert.Equal(30L, s.Tokens.Head.ExitMsOpt.Value);
            Assert.Equal(1, s.FailureCount);
            Assert.Equal(1, s.CandidateCount);
            var ep = s.FaultEpisodes.Head;
            Assert.Equal("WATCHDOG_TIMEOUT_HS03", ep.CauseCode);
            Assert.Equal(10L, ep.StartMs);
            Assert.Equal(20L, ep.RestoredMsOpt.Value); // recovery window 0 in the default config
            Assert.Equal(10L, s.RepairTimeMs);
            Assert.Equal(1, summaryToJsonObject(s)["failureCount"].GetValue<int>());
        }

        [Fact]
        public void SilentStopBelowThresholdIsCandidateOnly()
        {
            var t = new Tracker(Cfg(1500, 0L));
            var stop = FSharpOption<Tuple<string, string>>.Some(Tuple.Create("W1", "no motion"));
            t.Observe(Frame(0, FSharpList<WorkScanObservation>.Empty, silentStop: stop));
            t.Observe(Frame(1, FSharpList<WorkScanObservation>.Empty, silentStop: stop));
            t.Observe(Frame(2, FSharpList<WorkScanObservation>.Empty));
            var s = t.GetSummary();
            Assert.Equal(1, s.CandidateCount);
            Assert.Equal(0, s.FailureCount);
            Assert.True(s.FaultEpisodes.IsEmpty);
        }

        [Fact]
        public void EpisodeStaysOpenUntilRecoveryWindowPassesAndSoftOmegaUsesThreshold()
        {
            var t = new Tracker(Cfg(1500, 20L));
            t.Observe(Frame(0, ListModule.OfArray(new[] { Work("W1", "Going", 0, omega: 0.30) })));
            t.Observe(Frame(1, ListModule.OfArray(new[] { Work("W1", "Going", 0, omega: 0.10) })));
            t.Observe(Frame(2, ListModule.OfArray(new[] { Work("W1", "Going", 0) })));
            Assert.Null(t.GetSummary().FaultEpisodes.Head.RestoredMsOpt);
            t.Observe(Frame(3, ListModule.OfArray(new[] { Work("W1", "Going", 0) })));
            t.Observe(Frame(4, ListModule.OfArray(new[] { Work("W1", "Going", 0) })));
            var s = t.GetSummary();
            Assert.Equal(1, s.FailureCount);
            Assert.Equal("SOFT_OMEGA_FAULT_SO01", s.FaultEpisodes.Head.CauseCode);
            Assert.Equal(40L, s.FaultEpisodes.Head.RestoredMsOpt.Value);
        }

        [Fact]
        public void CsvQuotesDetailWithComma()
        {
            var t = new Tracker(defaultConfig);
            var stop = FSharpOption<Tuple<string, string>>.Some(Tuple.Create("W1", "a,b"));
            t.Observe(Frame(0, FSharpList<WorkScanObservation>.Empty, silentStop: stop));
            t.Observe(Frame(200, FSharpList<WorkScanObservation>.Empty, silentStop: stop));
            var csv = summaryToCsv(t.GetSummary());
            Assert.Contains("fault,EP-1,SILENT_ACTUATION_STOP_HS04,W1,0,,,,\"a,b\"\n", csv);
        }
    }
}
