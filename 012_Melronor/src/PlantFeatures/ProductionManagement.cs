using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using PlantFeatures;

namespace Melronor.Runtime
{
    /// <summary>
    /// Production management (EVDAZA): per-scan production frames observed from a run, the
    /// topology queries the runners need, the tracker that turns frames into token timings and
    /// fault episodes, and the JSON/CSV exports of its summary. The module values (defaultConfig,
    /// defaultWorkV2, defaultFrameV2) are built once in PlantFeatures.ScanDefaults.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class ProductionManagement
    {
        [Serializable]
        public sealed class TrackerConfig
        {
            public double StandardCycleTimeMs { get; }
            public long PlannedMaintTimeMs { get; }
            public double SoftOmegaFaultThreshold { get; }
            public int SilentStopThresholdMs { get; }
            public long RecoveryStabilityMs { get; }
            public string ExecutionId { get; }
            public string ProducerId { get; }
            public int SourceEpoch { get; }
            public string ExecutionMode { get; }

            public TrackerConfig(double standardCycleTimeMs, long plannedMaintTimeMs, double softOmegaFaultThreshold, int silentStopThresholdMs, long recoveryStabilityMs, string executionId, string producerId, int sourceEpoch, string executionMode)
            {
                StandardCycleTimeMs = standardCycleTimeMs;
                PlannedMaintTimeMs = plannedMaintTimeMs;
                SoftOmegaFaultThreshold = softOmegaFaultThreshold;
                SilentStopThresholdMs = silentStopThresholdMs;
                RecoveryStabilityMs = recoveryStabilityMs;
                ExecutionId = executionId;
                ProducerId = producerId;
                SourceEpoch = sourceEpoch;
                ExecutionMode = executionMode;
            }
        }

        /// <summary>Optional per-work extension: a parent-call root and asset/retry details.</summary>
        [Serializable]
        public sealed class WorkScanObservationV2
        {
            public int ParentRootId { get; }
            public FSharpOption<string> ParentKindOpt { get; }
            public FSharpOption<string> AssetIdOpt { get; }
            public bool Bypassable { get; }
            public bool PostBarrierWait { get; }
            public bool MicrostopRetry { get; }
            public FSharpOption<long> ActualCommandOnMsOpt { get; }
            public int Iteration { get; }

            public WorkScanObservationV2(int parentRootId, FSharpOption<string> parentKindOpt, FSharpOption<string> assetIdOpt, bool bypassable, bool postBarrierWait, bool microstopRetry, FSharpOption<long> actualCommandOnMsOpt, int iteration)
            {
                ParentRootId = parentRootId;
                ParentKindOpt = parentKindOpt;
                AssetIdOpt = assetIdOpt;
                Bypassable = bypassable;
                PostBarrierWait = postBarrierWait;
                MicrostopRetry = microstopRetry;
                ActualCommandOnMsOpt = actualCommandOnMsOpt;
                Iteration = iteration;
            }
        }

        /// <summary>One work's state in one scan.</summary>
        [Serializable]
        public sealed class WorkScanObservation
        {
            public string WorkId { get; }
            public string QualifiedId { get; }
            public string WorkName { get; }
            public string SystemName { get; }
            public string FlowName { get; }
            public string StageId { get; }
            public string Phase { get; }
            public int TokenRootId { get; }
            public int ExecId { get; }
            public int ElapsedMs { get; }
            public int DurationMs { get; }
            public int WatchdogMs { get; }
            public bool OutputIntent { get; }
            public bool FaultHs03 { get; }
            public bool WhileHold { get; }
            public bool InterlockBlocked { get; }
            public bool ZoneMutexBlocked { get; }
            public bool CallWaiting { get; }
            public bool JoinWaiting { get; }
            public bool DownstreamGuardBlocked { get; }
            public bool DownstreamOccupied { get; }
            public bool HasOutgoingTransfer { get; }
            public FSharpOption<double> SoftOmegaOpt { get; }
            public FSharpOption<WorkScanObservationV2> V2Opt { get; }

            public WorkScanObservation(string workId, string qualifiedId, string workName, string systemName, string flowName, string stageId, string phase, int tokenRootId, int execId, int elapsedMs, int durationMs, int watchdogMs, bool outputIntent, bool faultHs03, bool whileHold, bool interlockBlocked, bool zoneMutexBlocked, bool callWaiting, bool joinWaiting, bool downstreamGuardBlocked, bool downstreamOccupied, bool hasOutgoingTransfer, FSharpOption<double> softOmegaOpt, FSharpOption<WorkScanObservationV2> v2Opt)
            {
                WorkId = workId;
                QualifiedId = qualifiedId;
                WorkName = workName;
                SystemName = systemName;
                FlowName = flowName;
                StageId = stageId;
                Phase = phase;
                TokenRootId = tokenRootId;
                ExecId = execId;
                ElapsedMs = elapsedMs;
                DurationMs = durationMs;
                WatchdogMs = watchdogMs;
                OutputIntent = outputIntent;
                FaultHs03 = faultHs03;
                WhileHold = whileHold;
                InterlockBlocked = interlockBlocked;
                ZoneMutexBlocked = zoneMutexBlocked;
                CallWaiting = callWaiting;
                JoinWaiting = joinWaiting;
                DownstreamGuardBlocked = downstreamGuardBlocked;
                DownstreamOccupied = downstreamOccupied;
                HasOutgoingTransfer = hasOutgoingTransfer;
                SoftOmegaOpt = softOmegaOpt;
                V2Opt = v2Opt;
            }
        }

        /// <summary>A fault reported by the run itself (code, unit, context, detail).</summary>
        [Serializable]
        public sealed class ExplicitFaultObservation
        {
            public string Code { get; }
            public string UnitId { get; }
            public string Context { get; }
            public string Detail { get; }
            public bool Bypassable { get; }

            public ExplicitFaultObservation(string code, string unitId, string context, string detail, bool bypassable)
            {
                Code = code;
                UnitId = unitId;
                Context = context;
                Detail = detail;
                Bypassable = bypassable;
            }
        }

        /// <summary>Telemetry-source extension of a frame.</summary>
        [Serializable]
        public sealed class ProductionScanFrameV2
        {
            public FSharpOption<long> StartMsOpt { get; }
            public FSharpOption<long> EndMsOpt { get; }
            public FSharpOption<string> SourceIdOpt { get; }
            public FSharpOption<int> SourceEpochOpt { get; }
            public FSharpOption<long> SourceSeqOpt { get; }
            public FSharpOption<string> PayloadHashOpt { get; }
            public bool EnableDedupe { get; }
            public bool SampleValid { get; }
            public bool SourceGap { get; }
            public FSharpOption<string> GapReasonOpt { get; }
            public bool PlannedStop { get; }
            public bool CarryInFault { get; }
            public bool AlarmAck { get; }
            public bool AlarmReset { get; }
            public bool ActiveGoingOverride { get; }
            public bool PostBarrierTransfer { get; }
            public bool ExitAtStart { get; }
            public int StationCompletionsDelta { get; }
            public FSharpList<int> AdmittedRoots { get; }
            public FSharpList<string> AdoptedPrepWorkIds { get; }
            public FSharpMap<int, string> PhysicalPartKeyByRoot { get; }
            public FSharpMap<int, FSharpList<int>> BatchRootsByRep { get; }
            public FSharpSet<string> UnverifiedReedUnits { get; }
            public FSharpSet<string> BypassableFaultUnits { get; }
            public FSharpList<ExplicitFaultObservation> ExplicitFaults { get; }

            public ProductionScanFrameV2(FSharpOption<long> startMsOpt, FSharpOption<long> endMsOpt, FSharpOption<string> sourceIdOpt, FSharpOption<int> sourceEpochOpt, FSharpOption<long> sourceSeqOpt, FSharpOption<string> payloadHashOpt, bool enableDedupe, bool sampleValid, bool sourceGap, FSharpOption<string> gapReasonOpt, bool plannedStop, bool carryInFault, bool alarmAck, bool alarmReset, bool activeGoingOverride, bool postBarrierTransfer, bool exitAtStart, int stationCompletionsDelta, FSharpList<int> admittedRoots, FSharpList<string> adoptedPrepWorkIds, FSharpMap<int, string> physicalPartKeyByRoot, FSharpMap<int, FSharpList<int>> batchRootsByRep, FSharpSet<string> unverifiedReedUnits, FSharpSet<string> bypassableFaultUnits, FSharpList<ExplicitFaultObservation> explicitFaults)
            {
                StartMsOpt = startMsOpt;
                EndMsOpt = endMsOpt;
                SourceIdOpt = sourceIdOpt;
                SourceEpochOpt = sourceEpochOpt;
                SourceSeqOpt = sourceSeqOpt;
                PayloadHashOpt = payloadHashOpt;
                EnableDedupe = enableDedupe;
                SampleValid = sampleValid;
                SourceGap = sourceGap;
                GapReasonOpt = gapReasonOpt;
                PlannedStop = plannedStop;
                CarryInFault = carryInFault;
                AlarmAck = alarmAck;
                AlarmReset = alarmReset;
                ActiveGoingOverride = activeGoingOverride;
                PostBarrierTransfer = postBarrierTransfer;
                ExitAtStart = exitAtStart;
                StationCompletionsDelta = stationCompletionsDelta;
                AdmittedRoots = admittedRoots;
                AdoptedPrepWorkIds = adoptedPrepWorkIds;
                PhysicalPartKeyByRoot = physicalPartKeyByRoot;
                BatchRootsByRep = batchRootsByRep;
                UnverifiedReedUnits = unverifiedReedUnits;
                BypassableFaultUnits = bypassableFaultUnits;
                ExplicitFaults = explicitFaults;
            }
        }

        /// <summary>Everything observed in one scan.</summary>
        [Serializable]
        public sealed class ProductionScanFrame
        {
            public int Scan { get; }
            public long TimeMs { get; }
            public int ScanPeriodMs { get; }
            public FSharpList<WorkScanObservation> Works { get; }
            public FSharpMap<int, FSharpList<int>> MergedSubRoots { get; }
            public FSharpList<int> ExitedRoots { get; }
            public FSharpList<int> DroppedRoots { get; }
            public FSharpMap<int, string> ProductKindByRoot { get; }
            public FSharpOption<int> SysStateOpt { get; }
            public bool EstopActive { get; }
            public FSharpList<Tuple<string, string>> ReedContradictions { get; }
            public FSharpList<Tuple<string, string>> MechanicalJams { get; }
            public FSharpOption<Tuple<string, string>> SilentActuationStopOpt { get; }
            public FSharpOption<ProductionScanFrameV2> V2Opt { get; }

            public ProductionScanFrame(int scan, long timeMs, int scanPeriodMs, FSharpList<WorkScanObservation> works, FSharpMap<int, FSharpList<int>> mergedSubRoots, FSharpList<int> exitedRoots, FSharpList<int> droppedRoots, FSharpMap<int, string> productKindByRoot, FSharpOption<int> sysStateOpt, bool estopActive, FSharpList<Tuple<string, string>> reedContradictions, FSharpList<Tuple<string, string>> mechanicalJams, FSharpOption<Tuple<string, string>> silentActuationStopOpt, FSharpOption<ProductionScanFrameV2> v2Opt)
            {
                Scan = scan;
                TimeMs = timeMs;
                ScanPeriodMs = scanPeriodMs;
                Works = works;
                MergedSubRoots = mergedSubRoots;
                ExitedRoots = exitedRoots;
                DroppedRoots = droppedRoots;
                ProductKindByRoot = productKindByRoot;
                SysStateOpt = sysStateOpt;
                EstopActive = estopActive;
                ReedContradictions = reedContradictions;
                MechanicalJams = mechanicalJams;
                SilentActuationStopOpt = silentActuationStopOpt;
                V2Opt = v2Opt;
            }
        }

        /// <summary>The EVDAZA fault causes a rule or a frame can name.</summary>
        [Serializable]
        public sealed class EvdazaFaultCause
        {
            public static class Tags
            {
                public const int MelronorStop = 0;
                public const int SensorReedDisagree = 1;
                public const int MechanicalJamHs02 = 2;
                public const int WatchdogTimeoutHs03 = 3;
                public const int SilentActuationStopHs04 = 4;
                public const int SoftOmegaFaultSo01 = 5;
            }

            public int Tag { get; }

            internal EvdazaFaultCause(int tag) { Tag = tag; }

            public static EvdazaFaultCause MelronorStop { get; } = new EvdazaFaultCause(Tags.MelronorStop);
            public static EvdazaFaultCause SensorReedDisagree { get; } = new EvdazaFaultCause(Tags.SensorReedDisagree);
            public static EvdazaFaultCause MechanicalJamHs02 { get; } = new EvdazaFaultCause(Tags.MechanicalJamHs02);
            public static EvdazaFaultCause WatchdogTimeoutHs03 { get; } = new EvdazaFaultCause(Tags.WatchdogTimeoutHs03);
            public static EvdazaFaultCause SilentActuationStopHs04 { get; } = new EvdazaFaultCause(Tags.SilentActuationStopHs04);
            public static EvdazaFaultCause SoftOmegaFaultSo01 { get; } = new EvdazaFaultCause(Tags.SoftOmegaFaultSo01);

            /// <summary>The upper-case code the cause is written as in rules, frames and exports.</summary>
            public string Code => Tag switch
            {
                Tags.MelronorStop => "MELRONOR_STOP",
                Tags.SensorReedDisagree => "SENSOR_REED_DISAGREE",
                Tags.MechanicalJamHs02 => "MECHANICAL_JAM_HS02",
                Tags.WatchdogTimeoutHs03 => "WATCHDOG_TIMEOUT_HS03",
                Tags.SilentActuationStopHs04 => "SILENT_ACTUATION_STOP_HS04",
                _ => "SOFT_OMEGA_FAULT_SO01",
            };
        }

        /// <summary>One product token's time in the line.</summary>
        [Serializable]
        public sealed class ProductTokenTiming
        {
            public int TokenRootId { get; }
            public string ProductKind { get; }
            public long FirstSeenMs { get; }
            public FSharpOption<long> ExitMsOpt { get; }
            public bool Dropped { get; }
            public long WorkMs { get; }
            public long WaitMs { get; }

            public ProductTokenTiming(int tokenRootId, string productKind, long firstSeenMs, FSharpOption<long> exitMsOpt, bool dropped, long workMs, long waitMs)
            {
                TokenRootId = tokenRootId;
                ProductKind = productKind;
                FirstSeenMs = firstSeenMs;
                ExitMsOpt = exitMsOpt;
                Dropped = dropped;
                WorkMs = workMs;
                WaitMs = waitMs;
            }
        }

        /// <summary>One confirmed fault, from its start until it is restored.</summary>
        [Serializable]
        public sealed class EvdazaFaultEpisode
        {
            public string EpisodeId { get; }
            public string CauseCode { get; }
            public string UnitId { get; }
            public string Detail { get; }
            public long StartMs { get; }
            public FSharpOption<long> RestoredMsOpt { get; }
            public bool LineLevel { get; }

            public EvdazaFaultEpisode(string episodeId, string causeCode, string unitId, string detail, long startMs, FSharpOption<long> restoredMsOpt, bool lineLevel)
            {
                EpisodeId = episodeId;
                CauseCode = causeCode;
                UnitId = unitId;
                Detail = detail;
                StartMs = startMs;
                RestoredMsOpt = restoredMsOpt;
                LineLevel = lineLevel;
            }
        }

        [Serializable]
        public sealed class ProductionSummarySnapshot
        {
            public int CalculationRevision { get; }
            public FSharpOption<long> ObservationWatermarkMsOpt { get; }
            public int CandidateCount { get; }
            public int FailureCount { get; }
            public int LineFailureCount { get; }
            public long TotalTokenWorkMs { get; }
            public long TotalTokenWaitMs { get; }
            public long RepairTimeMs { get; }
            public long EquipmentPrepMs { get; }
            public FSharpList<ProductTokenTiming> Tokens { get; }
            public FSharpList<EvdazaFaultEpisode> FaultEpisodes { get; }

            public ProductionSummarySnapshot(int calculationRevision, FSharpOption<long> observationWatermarkMsOpt, int candidateCount, int failureCount, int lineFailureCount, long totalTokenWorkMs, long totalTokenWaitMs, long repairTimeMs, long equipmentPrepMs, FSharpList<ProductTokenTiming> tokens, FSharpList<EvdazaFaultEpisode> faultEpisodes)
            {
                CalculationRevision = calculationRevision;
                ObservationWatermarkMsOpt = observationWatermarkMsOpt;
                CandidateCount = candidateCount;
                FailureCount = failureCount;
                LineFailureCount = lineFailureCount;
                TotalTokenWorkMs = totalTokenWorkMs;
                TotalTokenWaitMs = totalTokenWaitMs;
                RepairTimeMs = repairTimeMs;
                EquipmentPrepMs = equipmentPrepMs;
                Tokens = tokens;
                FaultEpisodes = faultEpisodes;
            }
        }

        /// <summary>
        /// Topology queries over the IR's works, edges, mutexes and zones. Edge endpoints name works
        /// by id; reset edges carry no product and are not part of the flow.
        /// </summary>
        [Serializable]
        public sealed class IrProductionTopology
        {
            internal ControlProjectIr ir;
            internal FSharpMap<string, IrWork> worksById;

            public IrProductionTopology(ControlProjectIr ir)
            {
                this.ir = ir;
                worksById = MapModule.OfSeq(ir.Works.Select(w => Tuple.Create(w.Id, w)));
            }

            public FSharpMap<string, IrWork> WorksById => worksById;

            internal IEnumerable<IrEdgeGroup> FlowEdgesFrom(string wid) =>
                ir.Edges.Where(e => !e.IsReset && e.Sources.Any(s => string.Equals(s.Ref, wid)));

            /// <summary>Work targets of the forward edges leaving the work (no exit), each once, itself excluded.</summary>
            public FSharpList<string> OutgoingTargets(string wid) =>
                ListModule.OfSeq(FlowEdgesFrom(wid).SelectMany(e => e.Targets).Where(MilsEngine.NonExitTargetFilter.Instance.Invoke).Select(t => t.Ref).Where(r => !string.Equals(r, wid)).Distinct());

            public bool HasOutgoingTransfer(string wid) => FlowEdgesFrom(wid).Any(e => e.IsTransfer);

            /// <summary>The other sources of the forward edges the work feeds (its join partners).</summary>
            public FSharpList<string> JoinPeers(string wid) =>
                ListModule.OfSeq(FlowEdgesFrom(wid).SelectMany(e => e.Sources).Select(s => s.Ref).Where(r => !string.Equals(r, wid)).Distinct());

            public FSharpList<string> MutexPeers(string wid) =>
                ListModule.OfSeq(ir.Mutexes.Select(m => string.Equals(m.Left, wid) ? m.Right : string.Equals(m.Right, wid) ? m.Left : null).Where(p => p != null && !string.Equals(p, wid)).Distinct());

            /// <summary>(capacity, members) of every zone the work belongs to; members include the work.</summary>
            public FSharpList<Tuple<int, FSharpList<string>>> ZoneMutexGroups(string wid) =>
                ListModule.OfSeq(ir.ZoneMutexes.Where(z => z.Members.Contains(wid)).Select(z => Tuple.Create(z.Capacity, z.Members)));
        }

        /// <summary>
        /// Turns scan frames into token timings and fault episodes. A cause seen in a frame is a
        /// candidate; it becomes a failure episode at once, except a silent actuation stop, which
        /// must last SilentStopThresholdMs. An episode is restored once its cause has stayed away
        /// for RecoveryStabilityMs.
        /// </summary>
        [Serializable]
        public sealed class Tracker
        {
            internal TrackerConfig cfg;
            internal int revision;
            internal FSharpOption<long> watermarkOpt;
            internal int candidateCount;
            internal int failureCount;
            internal int lineFailureCount;
            internal long repairTimeMs;
            internal long equipmentPrepMs;
            internal SortedDictionary<int, ProductTokenTiming> tokens = new SortedDictionary<int, ProductTokenTiming>();
            internal List<EvdazaFaultEpisode> episodes = new List<EvdazaFaultEpisode>();
            internal Dictionary<Tuple<string, string>, long> activeSince = new Dictionary<Tuple<string, string>, long>();
            internal Dictionary<Tuple<string, string>, int> openEpisodes = new Dictionary<Tuple<string, string>, int>();
            internal Dictionary<Tuple<string, string>, long> clearSince = new Dictionary<Tuple<string, string>, long>();

            public Tracker(TrackerConfig cfg) { this.cfg = cfg; }

            public TrackerConfig Config => cfg;

            internal static IEnumerable<Tuple<Tuple<string, string>, string>> CausesOf(TrackerConfig cfg, ProductionScanFrame f)
            {
                if (f.EstopActive || (f.SysStateOpt != null && f.SysStateOpt.Value == 99))
                    yield return Tuple.Create(Tuple.Create(EvdazaFaultCause.MelronorStop.Code, "SYSTEM"), "");
                foreach (var r in f.ReedContradictions)
                    yield return Tuple.Create(Tuple.Create(EvdazaFaultCause.SensorReedDisagree.Code, r.Item1), r.Item2);
                foreach (var j in f.MechanicalJams)
                    yield return Tuple.Create(Tuple.Create(EvdazaFaultCause.MechanicalJamHs02.Code, j.Item1), j.Item2);
                if (f.SilentActuationStopOpt != null)
                    yield return Tuple.Create(Tuple.Create(EvdazaFaultCause.SilentActuationStopHs04.Code, f.SilentActuationStopOpt.Value.Item1), f.SilentActuationStopOpt.Value.Item2);
                foreach (var w in f.Works)
                {
                    if (w.FaultHs03)
                        yield return Tuple.Create(Tuple.Create(EvdazaFaultCause.WatchdogTimeoutHs03.Code, w.WorkId), "");
                    if (w.SoftOmegaOpt != null && w.SoftOmegaOpt.Value < cfg.SoftOmegaFaultThreshold)
                        yield return Tuple.Create(Tuple.Create(EvdazaFaultCause.SoftOmegaFaultSo01.Code, w.WorkId), w.SoftOmegaOpt.Value.ToString("R", CultureInfo.InvariantCulture));
                }
                if (f.V2Opt != null)
                    foreach (var x in f.V2Opt.Value.ExplicitFaults)
                        yield return Tuple.Create(Tuple.Create(x.Code, x.UnitId), x.Detail);
            }

            public void Observe(ProductionScanFrame frame)
            {
                long now = frame.TimeMs;
                long period = frame.ScanPeriodMs;
                revision++;
                watermarkOpt = FSharpOption<long>.Some(watermarkOpt == null ? now : Math.Max(watermarkOpt.Value, now));
                if (frame.V2Opt != null && frame.V2Opt.Value.PlannedStop)
                    equipmentPrepMs += period;

                // A token works in a scan where any work holding it is Going, and waits otherwise.
                foreach (var g in frame.Works.Where(w => w.TokenRootId > 0).GroupBy(w => w.TokenRootId))
                {
                    bool going = g.Any(w => string.Equals(w.Phase, "Going"));
                    ProductTokenTiming t;
                    if (!tokens.TryGetValue(g.Key, out t))
                    {
                        var kind = MapModule.TryFind(g.Key, frame.ProductKindByRoot);
                        t = new ProductTokenTiming(g.Key, kind == null ? "" : kind.Value, now, null, false, 0L, 0L);
                    }
                    if (t.ExitMsOpt == null)
                        t = new ProductTokenTiming(t.TokenRootId, t.ProductKind, t.FirstSeenMs, null, false, t.WorkMs + (going ? period : 0L), t.WaitMs + (going ? 0L : period));
                    tokens[g.Key] = t;
                }
                foreach (var root in frame.ExitedRoots.Concat(frame.DroppedRoots))
                {
                    ProductTokenTiming t;
                    if (tokens.TryGetValue(root, out t) && t.ExitMsOpt == null)
                        tokens[root] = new ProductTokenTiming(t.TokenRootId, t.ProductKind, t.FirstSeenMs, FSharpOption<long>.Some(now), frame.DroppedRoots.Contains(root), t.WorkMs, t.WaitMs);
                }

                var active = new Dictionary<Tuple<string, string>, string>();
                foreach (var c in CausesOf(cfg, frame))
                    if (!active.ContainsKey(c.Item1)) active[c.Item1] = c.Item2;
                foreach (var kv in active)
                {
                    clearSince.Remove(kv.Key);
                    long since;
                    if (!activeSince.TryGetValue(kv.Key, out since))
                    {
                        since = now;
                        activeSince[kv.Key] = now;
                        candidateCount++;
                    }
                    bool confirmed = !string.Equals(kv.Key.Item1, EvdazaFaultCause.SilentActuationStopHs04.Code) || now - since >= cfg.SilentStopThresholdMs;
                    if (confirmed && !openEpisodes.ContainsKey(kv.Key))
                    {
                        bool line = string.Equals(kv.Key.Item2, "SYSTEM");
                        openEpisodes[kv.Key] = episodes.Count;
                        episodes.Add(new EvdazaFaultEpisode("EP-" + (episodes.Count + 1).ToString(CultureInfo.InvariantCulture), kv.Key.Item1, kv.Key.Item2, kv.Value, since, null, line));
                        failureCount++;
                        if (line) lineFailureCount++;
                    }
                }
                foreach (var key in activeSince.Keys.Where(k => !active.ContainsKey(k)).ToList())
                {
                    activeSince.Remove(key);
                    if (openEpisodes.ContainsKey(key) && !clearSince.ContainsKey(key))
                        clearSince[key] = now;
                }
                foreach (var kv in clearSince.Where(kv => now - kv.Value >= cfg.RecoveryStabilityMs).ToList())
                {
                    clearSince.Remove(kv.Key);
                    int idx = openEpisodes[kv.Key];
                    openEpisodes.Remove(kv.Key);
                    var e = episodes[idx];
                    episodes[idx] = new EvdazaFaultEpisode(e.EpisodeId, e.CauseCode, e.UnitId, e.Detail, e.StartMs, FSharpOption<long>.Some(now), e.LineLevel);
                    repairTimeMs += now - e.StartMs;
                }
            }

            public ProductionSummarySnapshot GetSummary() =>
                new ProductionSummarySnapshot(revision, watermarkOpt, candidateCount, failureCount, lineFailureCount,
                    tokens.Values.Sum(t => t.WorkMs), tokens.Values.Sum(t => t.WaitMs), repairTimeMs, equipmentPrepMs,
                    ListModule.OfSeq(tokens.Values), ListModule.OfSeq(episodes));
        }

        /// <summary>Summary snapshots taken during a run, named SNAP_01, SNAP_02, ...</summary>
        [Serializable]
        public sealed class TimelineSnapRecorder
        {
            internal List<Tuple<string, FSharpOption<string>, ProductionSummarySnapshot>> snaps = new List<Tuple<string, FSharpOption<string>, ProductionSummarySnapshot>>();

            public FSharpList<Tuple<string, FSharpOption<string>, ProductionSummarySnapshot>> Snaps => ListModule.OfSeq(snaps);

            public void CaptureManualSnap(Tracker tracker, FSharpOption<string> labelOpt) =>
                snaps.Add(Tuple.Create("SNAP_" + (snaps.Count + 1).ToString("00", CultureInfo.InvariantCulture), labelOpt, tracker.GetSummary()));
        }

        public static TrackerConfig defaultConfig => ScanDefaults.DefaultTrackerConfig;

        public static WorkScanObservationV2 defaultWorkV2 => ScanDefaults.EmptyObservation;

        public static ProductionScanFrameV2 defaultFrameV2 => ScanDefaults.EmptyFrame;

        public static FSharpOption<EvdazaFaultCause> tryParseFaultCause(string text)
        {
            var code = (text ?? "").Trim().ToUpperInvariant();
            foreach (var c in new[] { EvdazaFaultCause.MelronorStop, EvdazaFaultCause.SensorReedDisagree, EvdazaFaultCause.MechanicalJamHs02, EvdazaFaultCause.WatchdogTimeoutHs03, EvdazaFaultCause.SilentActuationStopHs04, EvdazaFaultCause.SoftOmegaFaultSo01 })
                if (string.Equals(c.Code, code))
                    return FSharpOption<EvdazaFaultCause>.Some(c);
            return null;
        }

        internal static JsonNode optNode<T>(FSharpOption<T> o) => o == null ? null : JsonValue.Create(o.Value);

        public static JsonObject tokenToJsonObject(ProductTokenTiming t) => new JsonObject
        {
            ["tokenRootId"] = t.TokenRootId,
            ["productKind"] = t.ProductKind,
            ["firstSeenMs"] = t.FirstSeenMs,
            ["exitMs"] = optNode(t.ExitMsOpt),
            ["dropped"] = t.Dropped,
            ["workMs"] = t.WorkMs,
            ["waitMs"] = t.WaitMs,
        };

        public static JsonObject episodeToJsonObject(EvdazaFaultEpisode e) => new JsonObject
        {
            ["episodeId"] = e.EpisodeId,
            ["causeCode"] = e.CauseCode,
            ["unitId"] = e.UnitId,
            ["detail"] = e.Detail,
            ["startMs"] = e.StartMs,
            ["restoredMs"] = optNode(e.RestoredMsOpt),
            ["lineLevel"] = e.LineLevel,
        };

        public static JsonObject summaryToJsonObject(ProductionSummarySnapshot s) => new JsonObject
        {
            ["calculationRevision"] = s.CalculationRevision,
            ["observationWatermarkMs"] = optNode(s.ObservationWatermarkMsOpt),
            ["candidateCount"] = s.CandidateCount,
            ["failureCount"] = s.FailureCount,
            ["lineFailureCount"] = s.LineFailureCount,
            ["totalTokenWorkMs"] = s.TotalTokenWorkMs,
            ["totalTokenWaitMs"] = s.TotalTokenWaitMs,
            ["repairTimeMs"] = s.RepairTimeMs,
            ["equipmentPrepMs"] = s.EquipmentPrepMs,
            ["tokens"] = new JsonArray(s.Tokens.Select(t => (JsonNode)tokenToJsonObject(t)).ToArray()),
            ["faultEpisodes"] = new JsonArray(s.FaultEpisodes.Select(e => (JsonNode)episodeToJsonObject(e)).ToArray()),
        };

        /// <summary>SHA-256 (lower-case hex) of the summary's compact JSON.</summary>
        public static string computeSummaryStateHash(ProductionSummarySnapshot s) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(summaryToJsonObject(s).ToJsonString()))).ToLowerInvariant();

        internal static string csvCell(string v) =>
            v.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + v.Replace("\"", "\"\"") + "\"" : v;

        internal static string csvOpt(FSharpOption<long> o) => o == null ? "" : o.Value.ToString(CultureInfo.InvariantCulture);

        /// <summary>Token rows, then fault rows, under one header; LF line ends.</summary>
        public static string summaryToCsv(ProductionSummarySnapshot s)
        {
            var sb = new StringBuilder("record,id,kind,unit,startMs,endMs,workMs,waitMs,detail\n");
            foreach (var t in s.Tokens)
                sb.Append(string.Join(",", "token", t.TokenRootId.ToString(CultureInfo.InvariantCulture), csvCell(t.ProductKind), "", t.FirstSeenMs.ToString(CultureInfo.InvariantCulture), csvOpt(t.ExitMsOpt), t.WorkMs.ToString(CultureInfo.InvariantCulture), t.WaitMs.ToString(CultureInfo.InvariantCulture), t.Dropped ? "DROPPED" : "")).Append('\n');
            foreach (var e in s.FaultEpisodes)
                sb.Append(string.Join(",", "fault", csvCell(e.EpisodeId), csvCell(e.CauseCode), csvCell(e.UnitId), e.StartMs.ToString(CultureInfo.InvariantCulture), csvOpt(e.RestoredMsOpt), "", "", csvCell(e.Detail))).Append('\n');
            return sb.ToString();
        }

        internal static JsonArray pairsNode(IEnumerable<Tuple<string, string>> pairs) =>
            new JsonArray(pairs.Select(p => (JsonNode)new JsonObject { ["unitId"] = p.Item1, ["detail"] = p.Item2 }).ToArray());

        public static JsonObject frameToJsonObject(ProductionScanFrame f)
        {
            var o = new JsonObject
            {
                ["scan"] = f.Scan,
                ["timeMs"] = f.TimeMs,
                ["scanPeriodMs"] = f.ScanPeriodMs,
                ["works"] = new JsonArray(f.Works.Select(w => (JsonNode)new JsonObject
                {
                    ["workId"] = w.WorkId,
                    ["qualifiedId"] = w.QualifiedId,
                    ["workName"] = w.WorkName,
                    ["systemName"] = w.SystemName,
                    ["flowName"] = w.FlowName,
                    ["stageId"] = w.StageId,
                    ["phase"] = w.Phase,
                    ["tokenRootId"] = w.TokenRootId,
                    ["execId"] = w.ExecId,
                    ["elapsedMs"] = w.ElapsedMs,
                    ["durationMs"] = w.DurationMs,
                    ["watchdogMs"] = w.WatchdogMs,
                    ["outputIntent"] = w.OutputIntent,
                    ["faultHs03"] = w.FaultHs03,
                    ["whileHold"] = w.WhileHold,
                    ["interlockBlocked"] = w.InterlockBlocked,
                    ["zoneMutexBlocked"] = w.ZoneMutexBlocked,
                    ["callWaiting"] = w.CallWaiting,
                    ["joinWaiting"] = w.JoinWaiting,
                    ["downstreamGuardBlocked"] = w.DownstreamGuardBlocked,
                    ["downstreamOccupied"] = w.DownstreamOccupied,
                    ["hasOutgoingTransfer"] = w.HasOutgoingTransfer,
                    ["softOmega"] = optNode(w.SoftOmegaOpt),
                }).ToArray()),
                ["exitedRoots"] = new JsonArray(f.ExitedRoots.Select(r => (JsonNode)r).ToArray()),
                ["droppedRoots"] = new JsonArray(f.DroppedRoots.Select(r => (JsonNode)r).ToArray()),
                ["productKindByRoot"] = new JsonObject(f.ProductKindByRoot.Select(kv => new KeyValuePair<string, JsonNode>(kv.Key.ToString(CultureInfo.InvariantCulture), kv.Value))),
                ["sysState"] = optNode(f.SysStateOpt),
                ["estopActive"] = f.EstopActive,
                ["reedContradictions"] = pairsNode(f.ReedContradictions),
                ["mechanicalJams"] = pairsNode(f.MechanicalJams),
                ["silentActuationStop"] = f.SilentActuationStopOpt == null ? null : new JsonObject { ["unitId"] = f.SilentActuationStopOpt.Value.Item1, ["detail"] = f.SilentActuationStopOpt.Value.Item2 },
            };
            if (f.V2Opt != null)
            {
                var v = f.V2Opt.Value;
                o["v2"] = new JsonObject
                {
                    ["startMs"] = optNode(v.StartMsOpt),
                    ["endMs"] = optNode(v.EndMsOpt),
                    ["sourceId"] = optNode(v.SourceIdOpt),
                    ["sourceEpoch"] = optNode(v.SourceEpochOpt),
                    ["sourceSeq"] = optNode(v.SourceSeqOpt),
                    ["plannedStop"] = v.PlannedStop,
                    ["alarmAck"] = v.AlarmAck,
                    ["alarmReset"] = v.AlarmReset,
                    ["explicitFaults"] = new JsonArray(v.ExplicitFaults.Select(x => (JsonNode)new JsonObject { ["code"] = x.Code, ["unitId"] = x.UnitId, ["context"] = x.Context, ["detail"] = x.Detail }).ToArray()),
                };
            }
            return o;
        }
    }
}
