/*
 * Computes a production critical-path (CPM) schedule over a set of works and reports scan-period
 * timing and per-station time on top of it. The entry method first collects ordering edges from
 * the non-reset edge groups of the project IR. It then runs a forward pass, repeatedly relaxing
 * every remaining candidate whose predecessors pass the finished check, and a backward pass in
 * reverse of that order. The resulting rows feed a per-station time summary and a scan-quantized
 * cycle estimate. The nested `FSharpFunc` classes are function objects for list and map
 * operations; the string converters here turn text into JSON values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag {
    /// <summary>
    /// CPM and scan quantized timing diagnostic engine.
    /// </summary>
    public static partial class CpmAndScanQuantizedTimingEngine {
        /// <summary>
        /// Produces a `ProductionCpmAnalysis` from works in `nodes`. Durations come from
        /// `ComputeCriticalDuration`, which shares the `memo` dictionary across the forward pass,
        /// the backward pass and the station summary. The only result built in this body is `Ok`;
        /// an acyclic-round failure is reported through `EngineeringCommon.require`.
        /// </summary>
        internal static FSharpResult<ProductionCpmAnalysis, Tuple<string, string>> ComputeProductionCpm(
            ControlProjectIr ir, 
            FSharpMap<string, double> durationOverrides, 
            bool allowResetRoundDelimit, 
            FSharpFunc<string, IrWork> resolve, 
            FSharpList<string> excludedOrigin, 
            FSharpSet<string> candidateWorkSet, 
            FSharpList<IrWork> nodes, 
            Unit unitVar) {
            FSharpSet<string> candidateSet;
            var hgu = ListModule.Map<IrWork, string>(WorkIdListing.Instance, nodes);
            candidateSet = new FSharpSet<string>(hgu);
            // Ids of nodes matching `InitialFinishedPredicate` are treated as scheduled entries
            // together with the IR's declared entry ids.
            var hhe = ListModule.Map<IrWork, string>(WorkIdNameSelector.Instance, ListModule.Filter<IrWork>(InitialFinishedPredicate.Instance, nodes));
            var allScheduledEntry = Operators.op_Append<string>(ir.EntryWorkIds, hhe);
            var entrySet = new FSharpSet<string>(allScheduledEntry);
            List<Tuple<string, string>> delimitedBackEdges = new List<Tuple<string, string>>();
            // `ListModule.Collect` runs eagerly, so `ResetBackEdgeCollector` has finished adding
            // to `delimitedBackEdges` before that list is read to classify the round. Duplicate
            // edge pairs are removed, then sorted for a stable order.
            var hhn = ListModule.Distinct<Tuple<string, string>>(ListModule.Collect<IrEdgeGroup, Tuple<string, string>>(new ResetBackEdgeCollector(allowResetRoundDelimit, resolve, candidateSet, entrySet, delimitedBackEdges), ListModule.Filter<IrEdgeGroup>(NonExplicitResetPredicate.Instance, ir.Edges)));
            var sortedBackEdgesList = ListModule.Sort<Tuple<string, string>>(hhn);
            Dictionary<string, Tuple<double, FSharpList<string>>> memo = new Dictionary<string, Tuple<double, FSharpList<string>>>();
            // `FSharpSet` is immutable: `Remove` below yields a new set each time, so
            // `candidateSet` as handed to the collector stays unchanged.
            FSharpSet<string> candidateSet1 = candidateSet;
            var acyclicOrderLists = FSharpList<string>.Empty;
            // `earlyDone` holds each work's early start and `earlyAfter` its early finish. They
            // are refs so the predicate and lookup objects read the latest map.
            var earlyDone = new FSharpRef<FSharpMap<string, double>>(MapModule.Empty<string, double>());
            var earlyAfter = new FSharpRef<FSharpMap<string, double>>(MapModule.Empty<string, double>());
            while (!candidateSet1.IsEmpty) {
                // Each outer round takes every remaining candidate that `AllPredecessorsFinished`
                // accepts against the current early finishes.
                var acyclicZone = ListModule.Filter<string>(new AllPredecessorsFinished(sortedBackEdgesList, earlyAfter), SetModule.ToList<string>(candidateSet1));
                var lhs_1 = StringModule.Concat(", ", SetModule.ToList<string>(candidateSet1));
                // If no remaining candidate qualifies, the rest form a cycle. The message lists
                // every unresolved id joined by ", ".
                EngineeringCommon.require(acyclicZone.TailOrNull != null, "ENGINEERING_CPM_CYCLE", (("CPM requires an acyclic round. Unresolved cyclic Work IDs: " + lhs_1) + "."));
                var acyclicToRelax = acyclicZone;
                var forwardPassXs = acyclicToRelax.TailOrNull;
                // Walks the zone list by tail. The loop runs once per element, because the tail of
                // a one-element list is the empty list, not null.
                while (forwardPassXs != null) {
                    var baseDone_1 = acyclicToRelax.HeadOrDefault;
                    // Early start is the predecessors' early finishes combined by
                    // `MaxDoubleCombiner` from a seed of 0. A work with no predecessors therefore
                    // starts at 0.
                    var fwdBase = ListModule.Fold<double, double>(MaxDoubleCombiner.Instance, 0, ListModule.Map<string, double>(new EarlyFinishLookup(earlyAfter), PredecessorIds(sortedBackEdgesList, baseDone_1)));
                    var w_ = ListModule.Find<IrWork>(new WorkIdMatcher(baseDone_1), nodes);
                    // Only the duration is used here. The call also fills `memo` for this work,
                    // which the backward pass indexes directly.
                    var y = ComputeCriticalDuration(ir, durationOverrides, resolve, candidateWorkSet, memo, SetModule.Empty<string>(), w_);
                    var dur = y.Item1;
                    earlyDone.contents = earlyDone.contents.Add(baseDone_1, fwdBase);
                    var bbw = earlyAfter;
                    // Early finish equals early start plus duration, e.g. a start of 25 and a
                    // duration of 5 gives 30.
                    var bbx = fwdBase + dur;
                    bbw.contents = earlyAfter.contents.Add(baseDone_1, bbx);
                    // Appending keeps `acyclicOrderLists` in processing order, a topological order
                    // that the backward pass reverses.
                    acyclicOrderLists = Operators.op_Append<string>(acyclicOrderLists, FSharpList<string>.Cons(baseDone_1, FSharpList<string>.Empty));
                    candidateSet1 = candidateSet1.Remove(baseDone_1);
                    acyclicToRelax = forwardPassXs;
                    forwardPassXs = acyclicToRelax.TailOrNull;
                }
            }
            var hto = ListModule.Map<Tuple<string, double>, double>(SecondItemSelector.Instance, MapModule.ToList<string, double>(earlyAfter.contents));
            // The CPM horizon is the fold of all early finishes with `MaxValueCombiner` from 0. It
            // is 0 when there are no nodes.
            var cpm = ListModule.Fold<double, double>(MaxValueCombiner.Instance, 0, hto);
            var lateStart = new FSharpRef<FSharpMap<string, double>>(MapModule.Empty<string, double>());
            var lateDone = new FSharpRef<FSharpMap<string, double>>(MapModule.Empty<string, double>());
            // Reversing the order guarantees every successor has a late start before its
            // predecessor is handled.
            var backwardPassXs = ListModule.Reverse<string>(acyclicOrderLists);
            var backwardPassXs1 = backwardPassXs.TailOrNull;
            while (backwardPassXs1 != null) {
                var baseDone_2 = backwardPassXs.HeadOrDefault;
                var succIdsForBase = SuccessorIds(sortedBackEdgesList, baseDone_2);
                var Xs01 = ListModule.Map<string, double>(new LateStartLookup(lateStart), succIdsForBase);
                double refinedLateDone;
                // A work with no successors has the horizon `cpm` as its late finish.
                if (Xs01.TailOrNull == null) {
                    refinedLateDone = cpm;
                } else {
                    var H_6 = Xs01.HeadOrDefault;
                    var kv_4 = Xs01.TailOrNull;
                    // Scans the remaining successors' late starts for the minimum, e.g. 40 and 35
                    // give 35.
                    while (!(kv_4.TailOrNull == null)) {
                        var h_7 = kv_4.HeadOrDefault;
                        double value;
                        if (h_7 < H_6) {
                            value = h_7;
                        } else {
                            value = H_6;
                        }
                        H_6 = value;
                        kv_4 = kv_4.TailOrNull;
                    }
                    refinedLateDone = H_6;
                }
                var lateDoneMs = refinedLateDone;
                // The dictionary indexer throws `KeyNotFoundException` if the forward pass left no
                // memo entry for this id.
                var tuple_3 = memo[baseDone_2];
                var dur1 = tuple_3.Item1;
                lateDone.contents = lateDone.contents.Add(baseDone_2, lateDoneMs);
                var bco = lateStart;
                // Late start equals late finish minus duration, e.g. 35 − 5 = 30.
                var bck = lateDoneMs - dur1;
                bco.contents = lateStart.contents.Add(baseDone_2, bck);
                backwardPassXs = backwardPassXs1;
                backwardPassXs1 = backwardPassXs.TailOrNull;
            }
            FSharpList<SharedCpmRow> hti;
            hti = ListModule.Map<string, SharedCpmRow>(new SharedCpmRowBuilder(sortedBackEdgesList, memo, earlyDone, earlyAfter, cpm, lateStart, lateDone), acyclicOrderLists);
            var rows = hti;
            // The critical id list keeps rows passing `ZeroFloatTest`, in row order.
            var cpmResult = new SharedCpmResult(rows, cpm, ListModule.Map<SharedCpmRow, string>(WorkIdSelector.Instance, ListModule.Filter<SharedCpmRow>(ZeroFloatTest.Instance, rows)), acyclicOrderLists);
            // Per-station accumulator keyed by `SystemInstanceId` with ordinal comparison.
            System.Collections.Generic.Dictionary<string, Tuple<double, int>> phaseSummary = new Dictionary<string, Tuple<double, int>>(StringComparer.Ordinal);
            var rows_ = rows;
            var rows_1 = rows_.TailOrNull;
            while (rows_1 != null) {
                var row = rows_.HeadOrDefault;
                var w_1 = ListModule.Find<IrWork>(new RowWorkIdMatcher(row), nodes);
                // A work with no call bindings charges its whole row duration to its own station.
                if (w_1.CallBindings.TailOrNull == null) {
                    var parameter = phaseSummary;
                    AccumulateStationTime(parameter, w_1.SystemInstanceId, row.DurationMs);
                }
                else {
                    // A work with calls charges only its own positive duration to its station.
                    // Each called target's critical duration goes to the target's station instead.
                    var workDur = ownWorkDurationMs(durationOverrides, w_1);
                    if (workDur > 0) {
                        var parameter_1 = phaseSummary;
                        AccumulateStationTime(parameter_1, w_1.SystemInstanceId, workDur);
                    }
                    var flattenXs = w_1.CallBindings;
                    var flattenXs1 = flattenXs.TailOrNull;
                    while (flattenXs1 != null) {
                        var call = flattenXs.HeadOrDefault;
                        var t = resolve.Invoke(call.TargetWorkId);
                        // The caller's id is passed as the set argument when computing the
                        // target's duration.
                        var y = ComputeCriticalDuration(ir, durationOverrides, resolve, candidateWorkSet, memo, SetModule.Singleton<string>(w_1.Id), t);
                        var parameter_2 = phaseSummary;
                        AccumulateStationTime(parameter_2, t.SystemInstanceId, y.Item1);
                        flattenXs = flattenXs1;
                        flattenXs1 = flattenXs.TailOrNull;
                    }
                }
                rows_ = rows_1;
                rows_1 = rows_.TailOrNull;
            }
            IEnumerable<Tuple<string, double, int>> hue;
            hue = SeqModule.Map<KeyValuePair<string, Tuple<double, int>>, Tuple<string, double, int>>(KeyValueToTuple.Instance, phaseSummary);
            if (hue == null) {
                throw new System.ArgumentNullException("source");
            }
            // Station entries are ordered by `TupleDoubleComparer` so the summary order does not
            // depend on dictionary enumeration.
            var phaseList = SeqModule.ToList<Tuple<string, double, int>>(SeqModule.SortWith<Tuple<string, double, int>>(TupleDoubleComparer.Instance, hue));
            int num_1;
            var arg00 = ir.ScanPeriodMs;
            int num;
            // The scan period is clamped to at least 1 ms, e.g. 0 or −5 become 1 and 10 stays 10.
            if (1 < arg00) {
                num = arg00;
            }
            else {
                num = 1;
            }
            num_1 = num;
            Dictionary<string, Tuple<int, double>> memo2 = new Dictionary<string, Tuple<int, double>>();
            FSharpMap<string, SharedCpmRow> staticRowsById = MapModule.OfList<string, SharedCpmRow>(ListModule.Map<SharedCpmRow, Tuple<string, SharedCpmRow>>(RowByWorkIdSelector.Instance, rows));
            FSharpMap<string, IrWork> workById = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdSelector.Instance, ir.Works));
            Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> dynamicCpmCache = new Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>>();
            int scanPeriodMs = num_1;
            // Only rows that `FinishesAtHorizonTest` accepts against `cpm` are mapped to timing
            // tuples. These are sorted by `NegatedCostRanker`, and the first becomes the best
            // frame.
            var t_9 = ListModule.SortBy<Tuple<int, int, int, double, FSharpList<string>, string>, Tuple<double, string>>(new NegatedCostRanker(scanPeriodMs), ListModule.Map<SharedCpmRow, Tuple<int, int, int, double, FSharpList<string>, string>>(new CpmRowTimingMapper(ir, durationOverrides, resolve, candidateWorkSet, memo, scanPeriodMs, memo2, staticRowsById, workById, dynamicCpmCache), ListModule.Filter<SharedCpmRow>(new FinishesAtHorizonTest(cpm), rows)));
            int requiredInstances;
            int cpmRequiredInstances;
            int activeCount;
            double bestExceedance;
            FSharpList<string> scanPeakCriticalPath;
            // With no qualifying rows, all instance counts, the exceedance and the peak path are
            // zero or empty.
            if (t_9.TailOrNull == null) {
                requiredInstances = 0;
                cpmRequiredInstances = 0;
                activeCount = 0;
                bestExceedance = 0;
                scanPeakCriticalPath = FSharpList<string>.Empty;
            }
            else {
                var bestFrame = t_9;
                var bestFrameActiveCount = bestFrame.HeadOrDefault.Item3;
                var forwardBestExceedance = bestFrame.HeadOrDefault.Item4;
                var bb_8 = bestFrame.HeadOrDefault.Item5;
                requiredInstances = bestFrame.HeadOrDefault.Item1;
                cpmRequiredInstances = bestFrame.HeadOrDefault.Item2;
                activeCount = bestFrameActiveCount;
                bestExceedance = forwardBestExceedance;
                scanPeakCriticalPath = bb_8;
            }
            
            // Total required instances is the sum of the three counts, e.g. 2 + 1 + 3 = 6.
            var requiredInstances_1 = requiredInstances + cpmRequiredInstances + activeCount;
            var bestExceedance1 = 
                QuantizedScanOverheadMs(num_1, requiredInstances, cpmRequiredInstances, activeCount, bestExceedance);
            // The quantized cycle is the CPM horizon plus the scan overhead from
            // `QuantizedScanOverheadMs`.
            var scanCycle = new ScanQuantizedCycleTime(cpm, num_1, requiredInstances, cpmRequiredInstances, activeCount, requiredInstances_1, bestExceedance1, cpm + bestExceedance1, scanPeakCriticalPath)
                ;
            var vhr = SeqModule.ToList<Tuple<string, string>>(SeqModule.Distinct<Tuple<string, string>>(delimitedBackEdges));
            string acyclicClass;
            // Any delimited back edge marks the round as `ROUND_BACK_EDGE_DELIMITED`; otherwise it
            // is `ACYCLIC_DAG`.
            if (vhr.TailOrNull == null) {
                acyclicClass = "ACYCLIC_DAG";
            }
            else {
                acyclicClass = "ROUND_BACK_EDGE_DELIMITED";
            }
            var round = acyclicClass;
            return FSharpResult<ProductionCpmAnalysis, Tuple<string, string>>.NewOk(new ProductionCpmAnalysis(cpmResult, scanCycle, round, vhr, excludedOrigin, phaseList));
        }

        /// <summary>
        /// Wraps a string as a JSON value with default node options.
        /// </summary>
        [Serializable]
        internal sealed class StringToJsonNodeConverter : FSharpFunc<string, JsonNode> {
            [DebuggerNonUserCode]
            internal StringToJsonNodeConverter() {
            }
            public override JsonNode Invoke(string v) {
                JsonNodeOptions? options = default;
                return JsonValue.Create(v, options);
            }
            /// <summary>
            /// Shared stateless instance, so callers need not allocate one per use.
            /// </summary>
            internal static readonly StringToJsonNodeConverter Instance = new StringToJsonNodeConverter();
        }

        /// <summary>
        /// Same conversion as `StringToJsonNodeConverter`: a string becomes a `JsonValue` with
        /// default options.
        /// </summary>
        [Serializable]
        internal sealed class StringToJsonValueConverter : FSharpFunc<string, JsonNode> {
            [DebuggerNonUserCode]
            internal StringToJsonValueConverter() {
            }
            public override JsonNode Invoke(string v) {
                JsonNodeOptions? options = default;
                return JsonValue.Create(v, options);
            }
            internal static readonly StringToJsonValueConverter Instance = new StringToJsonValueConverter();
        }

        /// <summary>
        /// Maps a string to a `JsonValue` with default node options.
        /// </summary>
        [Serializable]
        internal sealed class StringJsonNodeMapper : FSharpFunc<string, JsonNode> {
            [DebuggerNonUserCode]
            internal StringJsonNodeMapper() {
            }
            public override JsonNode Invoke(string v) {
                JsonNodeOptions? options = default;
                return JsonValue.Create(v, options);
            }
            internal static readonly StringJsonNodeMapper Instance = new StringJsonNodeMapper();
        }

        /// <summary>
        /// Wraps a string in a `JsonValue` with default node options.
        /// </summary>
        [Serializable]
        internal sealed class StringJsonNodeWrapper : FSharpFunc<string, JsonNode> {
            [DebuggerNonUserCode]
            internal StringJsonNodeWrapper() {
            }
            public override JsonNode Invoke(string v) {
                JsonNodeOptions? options = default;
                return JsonValue.Create(v, options);
            }
            internal static readonly StringJsonNodeWrapper Instance = new StringJsonNodeWrapper();
        }

        [Serializable]
        internal sealed partial class CpmRowToJson : FSharpFunc<SharedCpmRow, JsonNode> {
            [DebuggerNonUserCode]
            internal CpmRowToJson() {
            }
        }
    }
}
