/*
 * Computes a scan-quantized cycle time on top of an existing CPM result and serializes it as JSON,
 * with helpers for work durations, role checks, edge-pair lookups and chain durations.
 * scanQuantizedCycleTime keeps the CPM rows that pass the horizon test against the critical path
 * length and ranks them. It takes the best row's hop counts, nominal duration and path, which come
 * from HopChain walking back through filtered predecessors. One memo dictionary is created per
 * call and shared by every HopChain lookup, so each work id is resolved at most once per call.
 * ChainDurationMs separately sums work durations forward along filtered edges, stopping at an
 * observed work or at works already on the current path.
 */
#nullable disable
#pragma warning disable CS0618

namespace Melronor.Export.TimingSafetyDiag;

using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Export.Abstractions;
using static Melronor.Export.Abstractions.EngineeringCommon;

public static partial class CpmAndScanQuantizedTimingEngine {
    /// <summary>
    /// Returns (hops, call hops, skip-when hops, duration, reversed path) for one work id. The
    /// result is cached in memo, so later calls with the same id return the stored tuple without
    /// recomputing. rowById must contain id, because the indexer is used directly.
    /// </summary>
    internal static Tuple<int, int, int, double, FSharpList<string>> HopChain(int scan, FSharpMap<string, SharedCpmRow> rowById, FSharpMap<string, IrWork> workById, FSharpFunc<IrWork, Tuple<int, double>> statsOf, Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo, string id) {
        Tuple<int, int, int, double, FSharpList<string>> scrutinee;
        Tuple<int, int, int, double, FSharpList<string>> matchValue = default;
        if (memo.TryGetValue(id, out matchValue) == true) {
            scrutinee = matchValue;
        } else {
            SharedCpmRow row = rowById[id];
            Tuple<int, int, double> matchValue_1 = LookupWorkStats(scan, rowById, workById, statsOf, id);
            int skipHops = matchValue_1.Item2;
            double d1 = matchValue_1.Item3;
            int callHops = matchValue_1.Item1;
            // Keeps only predecessors that pass TightPredecessorTest against this row. It maps
            // each one to a candidate entry and sorts ascending by a (double, string) key, where
            // the string breaks ties between equal doubles. The head of the sorted list is the
            // chosen predecessor chain.
            FSharpList<Tuple<int, int, int, double, FSharpList<string>, string>> critPrec = ListModule.SortBy<Tuple<int, int, int, double, FSharpList<string>, string>, Tuple<double, string>>(new NegatedCostRanker(scan), ListModule.Map<string, Tuple<int, int, int, double, FSharpList<string>, string>>(new CycleEntryBuilder(scan, rowById, workById, statsOf, memo, id, skipHops, d1, callHops), ListModule.Filter<string>(new TightPredecessorTest(rowById, row), row.Predecessors)));
            int hops;
            int hopsCall_1;
            int hopsSkip;
            double dBest;
            FSharpList<string> pathRev;
            // TailOrNull is null only on the empty F# list, so this branch means no predecessor
            // passed the filter. The chain then starts and ends at this work: one hop, this work's
            // own stats and a one-element path.
            if (critPrec.TailOrNull == null) {
                hops = 1;
                hopsCall_1 = callHops;
                hopsSkip = skipHops;
                dBest = d1;
                pathRev = FSharpList<string>.Cons(id, FSharpList<string>.Empty);
            }
            else {
                FSharpList<Tuple<int, int, int, double, FSharpList<string>, string>> matchValue_4 = critPrec;
                // Fields are copied by tuple position, so Item1 goes to hops, Item2 to hopsCall_1,
                // Item3 to hopsSkip, Item4 to dBest and Item5 to pathRev. The local names hCall
                // and hId do not match these roles.
                int hSkip = matchValue_4.HeadOrDefault.Item3;
                double dBest_1 = matchValue_4.HeadOrDefault.Item4;
                FSharpList<string> pathRev_1 = matchValue_4.HeadOrDefault.Item5;
                int hCall = matchValue_4.HeadOrDefault.Item1;
                int hId = matchValue_4.HeadOrDefault.Item2;
                hops = hCall;
                hopsCall_1 = hId;
                hopsSkip = hSkip;
                dBest = dBest_1;
                pathRev = pathRev_1;
            }

            Tuple<int, int, int, double, FSharpList<string>> tupledArg = new Tuple<int, int, int, double, FSharpList<string>>(hops, hopsCall_1, hopsSkip, dBest, pathRev);
            // Stored before returning so that sibling and later lookups reuse this chain.
            memo[id] = tupledArg;
            scrutinee = tupledArg;
        }

        return scrutinee;
    }

    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static ScanQuantizedCycleTime scanQuantizedCycleTime(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, SharedCpmResult cpm) {
        // The scan period is clamped to at least 1 ms. A configured 0 or a negative value
        // therefore behaves as 1.
        int scan = Math.Max(1, ir.ScanPeriodMs);
        // MapModule.OfList keeps the last entry when two items share a key, so a duplicated id
        // resolves to its final row or work.
        FSharpMap<string, SharedCpmRow> rowById = MapModule.OfList<string, SharedCpmRow>(ListModule.Map<SharedCpmRow, Tuple<string, SharedCpmRow>>(RowByWorkIdSelector.Instance, cpm.Rows));
        FSharpMap<string, IrWork> workById = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdSelector.Instance, ir.Works));
        FSharpFunc<IrWork, Tuple<int, double>> statsOf = callChainStats(ir, durationOverrides);
        Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo = new Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>>();
        // Only rows that pass FinishesAtHorizonTest against the critical path length become
        // candidates. They are mapped through HopChain via CycleEntryMapper and sorted ascending
        // by a (double, string) key, and the head is used.
        FSharpList<Tuple<int, int, int, double, FSharpList<string>, string>> criticalChains = ListModule.SortBy<Tuple<int, int, int, double, FSharpList<string>, string>, Tuple<double, string>>(new NegatedCostSelector(scan), ListModule.Map<SharedCpmRow, Tuple<int, int, int, double, FSharpList<string>, string>>(new CycleEntryMapper(scan, rowById, workById, statsOf, memo), ListModule.Filter<SharedCpmRow>(new FinishesAtHorizonTest(cpm.CriticalPathMs), cpm.Rows)));
        int hops;
        int hopsCall;
        int hopsSkip;
        double d1CritHops;
        FSharpList<string> path;
        // With no candidate rows, every hop count and the duration fall back to zero and the path
        // is empty.
        if (criticalChains.TailOrNull == null) {
            hops = 0;
            hopsCall = 0;
            hopsSkip = 0;
            d1CritHops = 0d;
            path = FSharpList<string>.Empty;
        }
        else {
            Tuple<int, int, int, double, FSharpList<string>, string> matchValue = criticalChains.HeadOrDefault;
            hops = matchValue.Item1;
            hopsCall = matchValue.Item2;
            hopsSkip = matchValue.Item3;
            d1CritHops = matchValue.Item4;
            path = matchValue.Item5;
        }

        // The total counts all three hop kinds. For example, 3 precedence, 1 call and 0 skip-when
        // hops give 4 critical hops.
        int critHops = (hops + hopsCall) + hopsSkip;
        double extra = QuantizedScanOverheadMs(scan, hops, hopsCall, hopsSkip, d1CritHops);
        // The quantized cycle time is the nominal critical path plus the scan overhead. For
        // example, 120 ms with 20 ms of overhead gives 140 ms.
        double ctSq = cpm.CriticalPathMs + extra;
        return new ScanQuantizedCycleTime(cpm.CriticalPathMs, scan, hops, hopsCall, hopsSkip, critHops, extra, ctSq, path);
    }

    public static JsonObject cycleTimeJson(ScanQuantizedCycleTime ct) {
        // The schema tag, hop model and evidence fields are constants. The runtime and physical
        // statuses are always written as NOT_RUN, whatever the input.
        FSharpList<Tuple<string, JsonNode>> patternInput = ListModule.OfArray<Tuple<string, JsonNode>>(new Tuple<string, JsonNode>[] {
            new Tuple<string, JsonNode>("schema", JsonValue.Create("melronor.engineering.cycle-time/1")),
            new Tuple<string, JsonNode>("nominalPhysicalCtMs", JsonValue.Create(ct.nominalPhysicalCtMs)),
            new Tuple<string, JsonNode>("scanPeriodMs", JsonValue.Create(ct.scanPeriodMs)),
            new Tuple<string, JsonNode>("precedenceHops", JsonValue.Create(ct.precedenceHops)),
            new Tuple<string, JsonNode>("callHops", JsonValue.Create(ct.callHops)),
            new Tuple<string, JsonNode>("skipWhenHops", JsonValue.Create(ct.skipWhenHops)),
            new Tuple<string, JsonNode>("criticalHops", JsonValue.Create(ct.criticalHops)),
            new Tuple<string, JsonNode>("scanOverheadMs", JsonValue.Create(ct.scanOverheadMs)),
            new Tuple<string, JsonNode>("scanQuantizedCtMs", JsonValue.Create(ct.scanQuantizedCtMs)),
            new Tuple<string, JsonNode>("criticalHopPath", array(SeqModule.Map<string, JsonNode>(StringToJsonValueConverter.Instance, ct.criticalHopPath))),
            new Tuple<string, JsonNode>("hopModel", JsonValue.Create(hopModel)),
            new Tuple<string, JsonNode>("evidenceScope", JsonValue.Create("IR_DERIVED_NOMINAL_SCHEDULE")),
            new Tuple<string, JsonNode>("runtimeStatus", JsonValue.Create("NOT_RUN")),
            new Tuple<string, JsonNode>("physicalStatus", JsonValue.Create("NOT_RUN"))
        });
        return CreateJsonObject(patternInput);
    }

    /// <summary>
    /// n is the result of comparing earlier fields. A positive n is returned unchanged. Otherwise
    /// the fields are compared in a fixed order: ScheduleMode2 ordinally, then the two back-edge
    /// and excluded-id collections, then StationDemands2. The first nonzero result is returned, and
    /// the StationDemands2 result is returned whatever its value.
    /// </summary>
    internal static int CompareProductionCpmAnalysis(ProductionCpmAnalysis @this, ProductionCpmAnalysis obj, int n, Unit unitVar) {
        if (n > 0) {
            return n;
        }

        int c = string.CompareOrdinal(@this.ScheduleMode2, obj.ScheduleMode2);
        if (c < 0) {
            return c;
        }

        if (c > 0) {
            return c;
        }

        int c_1 = @this.DelimitedResetBackEdges2.CompareTo(obj.DelimitedResetBackEdges2, LanguagePrimitives.GenericComparer);
        if (c_1 < 0) {
            return c_1;
        }

        if (c_1 > 0) {
            return c_1;
        }

        int c_2 = @this.ExcludedOriginWorkIds2.CompareTo(obj.ExcludedOriginWorkIds2, LanguagePrimitives.GenericComparer);
        if (c_2 < 0) {
            return c_2;
        }

        if (c_2 > 0) {
            return c_2;
        }

        return @this.StationDemands2.CompareTo(obj.StationDemands2, LanguagePrimitives.GenericComparer);
    }

    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static double ownWorkDurationMs(FSharpMap<string, double> durationOverrides, IrWork w) {
        // An override keyed by the plain Id wins over one keyed by QualifiedId. For example, with
        // overrides {W1: 5}, a work with Id W1 gets 5 ms regardless of its nominal duration.
        FSharpOption<double> matchValue = MapModule.TryFind<string, double>(w.Id, durationOverrides);
        FSharpOption<double> scrutinee;
        if (matchValue != null) {
            scrutinee = matchValue;
        }
        else {
            FSharpOption<double> matchValue_1 = MapModule.TryFind<string, double>(w.QualifiedId, durationOverrides);
            scrutinee = matchValue_1;
        }

        FSharpOption<double> matchValue_2 = scrutinee;
        if (matchValue_2 != null) {
            FSharpOption<double> o = matchValue_2;
            double d = o.Value;
            // Only override values go through this check. Nominal durations from the shared engine
            // are returned without it.
            EngineeringCommon.require(finite(d) && (d >= 0), "ENGINEERING_DURATION", $"Duration for '{w.Id}' must be finite and non-negative.");
            return d;
        }
        else {
            return Melronor.Export.Abstractions.SharedCpmEngine.effectiveWorkNominalDurationMs(w);
        }
    }

    internal static bool IsActiveRoleSystem(ControlProjectIr ir, bool isV2, FSharpSet<string> activeSet, string sysName) {
        // The role is consulted only when isV2 is true and the active set is non-empty. In every
        // other case the result is false.
        if (isV2 ? (activeSet.IsEmpty == false) : false) {
            FSharpOption<RelativeSystemRole> matchValue = MapModule.TryFind<string, RelativeSystemRole>(sysName, ir.SystemRoles);
            if (matchValue != null) {
                FSharpOption<RelativeSystemRole> role = matchValue;
                // Only role tags 1, 3 and 4 count as active. A missing role or any other tag gives
                // false.
                switch (role.Value.Tag) {
                    case 1:
                    case 3:
                    case 4:
                        return true;
                    default:
                        return false;
                }
            }
            else {
                return false;
            }
        }
        else {
            return false;
        }
    }

    internal static FSharpList<string> PredecessorIds(FSharpList<Tuple<string, string>> rawPairs, string id) {
        // ListModule.Choose keeps list order, so ids come out in the order their pairs appear in
        // rawPairs.
        return ListModule.Choose<Tuple<string, string>, string>(new FirstMatchingPairChooser(id), rawPairs);
    }

    internal static FSharpList<string> SuccessorIds(FSharpList<Tuple<string, string>> rawPairs, string id) {
        return ListModule.Choose<Tuple<string, string>, string>(new SecondMatchingPairChooser(id), rawPairs);
    }

    internal static double ChainDurationMs(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, FSharpSet<string> visited, IrWork entry, FSharpOption<string> observeOpt) {
        // A work already on the current path contributes 0, which stops the recursion at cycles.
        if (SetModule.Contains<string>(entry.Id, visited)) {
            return 0;
        }

        double w = ownWorkDurationMs(durationOverrides, entry);
        if (observeOpt != null) {
            FSharpOption<string> _arg1 = observeOpt;
            string observe = _arg1.Value;
            // When the work is the observed target, matched by Id or by QualifiedId, the chain
            // ends here with only its own duration.
            if (string.Equals(observe, entry.Id) || string.Equals(observe, entry.QualifiedId)) {
                return w;
            }
        }
        else {
            // Without an observe target, only the entry's own duration is returned and no
            // successors are followed.
            return w;
        }

        string observeTargetId;
        // observeOpt is known to be Some here, because the None case already returned above.
        string observe_1 = observeOpt.Value;
        string observeTargetId_1;
        try {
            // If resolving the observe name throws, the raw name is used as the target id.
            observeTargetId_1 = resolve.Invoke(observe_1).Id;
        }
        catch (Exception) {
            observeTargetId_1 = observe_1;
        }

        observeTargetId = observeTargetId_1;

        // Successor ids come from edge groups passing EdgeGroupPredicate and are de-duplicated, so
        // a work reachable through several groups is walked once per step.
        FSharpList<string> succIds = ListModule.Distinct<string>(ListModule.Collect<IrEdgeGroup, string>(new EdgeGroupTargets(resolve, candidateWorkSet, entry), ListModule.Filter<IrEdgeGroup>(EdgeGroupPredicate.Instance, ir.Edges)));
        if (succIds.TailOrNull == null) {
            return w;
        }

        // visited is an immutable set, so each successor branch sees only its own ancestors. A
        // work reached through two branches is counted in both.
        FSharpSet<string> visited_1 = visited.Add(entry.Id);
        FSharpList<double> succDurations = ListModule.Map<string, double>(new ChainDurationMapper(ir, durationOverrides, resolve, candidateWorkSet, observeTargetId, visited_1), succIds);
        // Successor durations are summed, not maximized. For example, an entry of 10 ms with
        // successor chains of 4 and 6 ms gives 20 ms.
        return w + ListModule.Fold<double, double>(DurationAdder.Instance, 0d, succDurations);
    }
}
