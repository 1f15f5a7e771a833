/*
 * Computes timing figures for a control project and the JSON and option helpers that support them.
 * Cycle detection repeatedly removes ready works from a tracked set of work-to-work edges and
 * returns whatever cannot be removed. Call-chain durations are built recursively:
 * ComputeWorkDuration schedules each work's calls in predecessor order and recurses into each
 * callee, and ComputeWorkStats folds the resulting call path into a phase-change count and a drift
 * value. callChainStats creates the two memo dictionaries that these methods share, and
 * LookupWorkStats reads through that function or falls back to a CPM row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag
{
/// CPM and scan-quantised Call-chain timing engine.
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class CpmAndScanQuantizedTimingEngine
{
    // --- Engineering-domain JSON / validation helpers ---

    internal static bool finite(double x) => !double.IsNaN(x) && !double.IsInfinity(x);

    /// <summary>
    /// Invariant culture with up to three decimals and no trailing zeros, so 12.34567 gives
    /// "12.346" and 5.0 gives "5".
    /// </summary>
    internal static string FormatMs(double x) =>
        x.ToString("0.###", CultureInfo.InvariantCulture);

    internal static JsonNode? JsonString(string v) => JsonValue.Create(v);

    internal static JsonNode? JsonNumber(double v) => JsonValue.Create(v);

    /// <summary>
    /// A missing key gives null, the F# None. A present value must parse as a finite
    /// invariant-culture float, or require fails with ENGINEERING_NUMBER.
    /// </summary>
    internal static FSharpOption<double> optionalReal(JsonObject options, string key)
    {
        var raw = options[key];
        if (raw is null) return null;
        var d = 0.0;
        EngineeringCommon.require(raw is not null && double.TryParse(raw.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) && finite(d), "ENGINEERING_NUMBER", "'" + key + "' must be a finite number.");
        return FSharpOption<double>.Some(d);
    }

    /// <summary>
    /// An absent key still passes as None; zero and negative values fail with ENGINEERING_RANGE.
    /// </summary>
    internal static FSharpOption<double> positiveOpt(JsonObject options, string key)
    {
        var v = optionalReal(options, key);
        if (v is not null) EngineeringCommon.require((v.Value > 0.0), "ENGINEERING_RANGE", "'" + key + "' must be positive.");
        return v;
    }

    /// <summary>
    /// Builds an object with three keys: the critical path length, the critical work IDs, and the
    /// rows, each mapped through its converter.
    /// </summary>
    internal static JsonObject cpmJson(SharedCpmResult result) =>
        EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[]
        {
            new Tuple<string, JsonNode?>("criticalPathMs", JsonValue.Create(result.CriticalPathMs)),
            new Tuple<string, JsonNode?>("criticalWorkIds", EngineeringCommon.array(SeqModule.Map(StringToJsonNodeConverter.Instance, result.CriticalWorkIds))),
            new Tuple<string, JsonNode?>("rows", EngineeringCommon.array(SeqModule.Map(CpmRowToJson.CpmRowToJsonInstance, result.Rows)))
        }));

    /// <summary>
    /// Choose keeps the list order, so the values come out in the same order as the pairs.
    /// </summary>
    internal static FSharpList<string> ChooseValuesForId(FSharpList<Tuple<string, string>> pairs, string id)
        => ListModule.Choose<Tuple<string, string>, string>(new PairMatchesIdFilter(id), pairs);

    // --- Cycle detection on work-to-work edges ---

    /// Work IDs left unresolved after repeatedly removing the works that are ready.
    public static FSharpList<string> unresolvedCycleWorkIds(ControlProjectIr ir)
    {
        // The ID resolver is applied while the edge groups are expanded into pairs. Distinct and
        // Sort then make the edge list free of duplicates and independent of the input order.
        var resolve = SharedCpmEngine.workLookup(ir);
        var edgesAll = ListModule.Sort(
            ListModule.Distinct(
                ListModule.Collect(
                    new EdgeGroupToPairs(resolve),
                    ListModule.Filter(EdgeGroupFilter.NonResetEdgeFilterInstance, ir.Edges))));
        var activeIds = new FSharpSet<string>(
            ListModule.Collect<Tuple<string, string>, string>(PairToIds.PairToListInstance, edgesAll));
        var declaredIds = new FSharpSet<string>(
            ListModule.Collect<IrWork, string>(WorkCallTargets.WorkCallTargetsInstance, ir.Works));
        // If the filter keeps no works, every work is tracked, so detection never runs on an empty
        // set just because of the filter.
        var filtered = ListModule.Filter(new UnresolvedWorkFilter(activeIds, declaredIds), ir.Works);
        var tracked = filtered.IsEmpty ? ir.Works : filtered;
        var trackedSet = new FSharpSet<string>(ListModule.Map(WorkIdSelector2.WorkIdSelectorInstance, tracked));
        // Only edges with both ends tracked can hold a work back. This keeps an edge to an
        // untracked work from blocking removal forever.
        var edgesTracked = ListModule.Filter(new PairWithinSetFilter(trackedSet), edgesAll);
        var unresolved = new FSharpRef<FSharpSet<string>>(trackedSet);
        var nonTrivialFlag = true;
        while (nonTrivialFlag && !unresolved.contents.IsEmpty)
        {
            // The check reads the current unresolved set through the shared ref, so every pass
            // sees the removals made by the passes before it.
            var ready = ListModule.Filter(new AllPredecessorsDoneCheck(edgesTracked, unresolved), SetModule.ToList(unresolved.contents));
            if (ready.IsEmpty)
            {
                // When no work is ready, each remaining work waits on another remaining work, so
                // the loop stops here and the remainder is the cycle result.
                nonTrivialFlag = false;
            }
            else
            {
                foreach (var id in ready)
                {
                    unresolved.contents = unresolved.contents.Remove(id);
                }
            }
        }
        return SetModule.ToList<string>(unresolved.contents);
    }

    // --- CPM duration dependency closure and performance estimates ---

    internal static Tuple<double, FSharpList<string>> ComputeWorkDuration(
            FSharpMap<string, double> durationOverrides,
            FSharpFunc<string, IrWork> resolve,
            Dictionary<string, Tuple<double, FSharpList<string>>> durations,
            FSharpSet<string> stack,
            IrWork w)
    {
        // The stack holds the works currently being expanded on this recursion path. Finding w on
        // it means its calls lead back to itself.
        EngineeringCommon.require(!SetModule.Contains(w.Id, stack), "ENGINEERING_CALL_CYCLE", "Recursive Call duration dependency at '" + w.Id + "'.");
        Tuple<double, FSharpList<string>>? memo = null;
        // The memo is only written after a work has been fully computed, so a hit never returns a
        // partial result.
        if (durations.TryGetValue(w.Id, out memo)) return memo!;
        var bindings = ListModule.SortBy(CallIndexSelector.CallIndexSelectorInstance, w.CallBindings);
        var durations1 = new FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>>(MapModule.Empty<string, Tuple<double, FSharpList<string>>>());
        var pending = bindings;
        while (!pending.IsEmpty)
        {
            // Calls whose predecessors already have entries in durations1 are booked in this pass.
            // If none qualify, the remaining calls wait on each other or on unknown call IDs.
            var ready = ListModule.Filter(new AllPredecessorsDone(durations1), pending);
            EngineeringCommon.require(!ready.IsEmpty, "ENGINEERING_CALL_CYCLE", "Unresolvable Call predecessor graph in '" + w.Id + "'.");
            foreach (var b in ready)
            {
                // The predecessor entries are sorted by the orderer and the head is taken; a call
                // with no predecessors starts at 0.
                var headOption = ListModule.TryHead(ListModule.SortWith(DurationPathOrderer.Instance, ListModule.Map(new DoneCallLookup(durations1), b.PredecessorCallIds)));
                var predHeadFinish = headOption is null ? 0.0 : headOption.Value.Item1;
                var predIds = headOption is null ? FSharpList<string>.Empty : headOption.Value.Item2;
                var targetWork = resolve.Invoke(b.TargetWorkId);
                // w is added to the stack only for this branch, so sibling calls that reach the
                // same callee meet the memo and not the cycle check.
                var costResult = ComputeWorkDuration(durationOverrides, resolve, durations, SetModule.Add(w.Id, stack), targetWork);
                var calleeCost = costResult.Item1;
                // Example: a predecessor finishing at 40 and a callee costing 70 give a finish of
                // 110.
                double finishMs = predHeadFinish + calleeCost;
                FSharpList<string> path = Operators.op_Append(predIds, FSharpList<string>.Cons(b.CallId, FSharpList<string>.Empty));
                durations1.contents = durations1.contents.Add(b.CallId, new Tuple<double, FSharpList<string>>(finishMs, path));
            }
            var booked = new FSharpSet<string>(ListModule.Map<IrCallSpec, string>(CallIdSelector.Instance, ready));
            pending = ListModule.Filter(new NotReadyCallFilter(booked), pending);
        }
        // The head of all booked calls, by the same orderer, gives the join point and the path
        // that is returned.
        var headSorted = ListModule.TryHead(ListModule.SortWith(DurationPathOrderer.Instance, ListModule.Map(PathSelector.Instance, MapModule.ToList<string, Tuple<double, FSharpList<string>>>(durations1.contents))));
        var predFinish = headSorted is null ? 0.0 : headSorted.Value.Item1;
        var predJoin = headSorted is null ? FSharpList<string>.Empty : headSorted.Value.Item2;
        // An override keyed by Id wins over one keyed by QualifiedId; with neither, the nominal
        // duration is used.
        var overridden = MapModule.TryFind(w.Id, durationOverrides) ?? MapModule.TryFind(w.QualifiedId, durationOverrides);
        var nominal = SharedCpmEngine.effectiveWorkNominalDurationMs(w);
        var weight = overridden is null ? nominal : overridden.Value;
        // With a weight of 100 and a call join of 110 the total is 110; with a weight of 150 it is
        // 150. The call path is returned in both cases.
        var total = Math.Max(weight, predFinish);
        var result = new Tuple<double, FSharpList<string>>(total, predJoin);
        durations[w.Id] = result;
        return result;
    }

    internal static Tuple<int, double> ComputeWorkStats(
            FSharpMap<string, double> durationOverrides,
            int scan,
            FSharpFunc<string, IrWork> resolve,
            Dictionary<string, Tuple<double, FSharpList<string>>> durations,
            Dictionary<string, Tuple<int, double>> stats,
            IrWork w)
    {
        Tuple<int, double>? memo = null;
        // The stats memo is checked before the duration computation, which has its own memo in
        // durations.
        if (stats.TryGetValue(w.Id, out memo)) return memo!;
        var result = ComputeWorkDuration(durationOverrides, resolve, durations, SetModule.Empty<string>(), w);
        var pathIds = result.Item2;
        // Starting from (0, 0, 0), the fold over the call path yields the phase-change count, a
        // raw drift and a raw sum.
        var edgeMs = ListModule.Fold(new CallStatsFolder(durationOverrides, scan, resolve, durations, stats, w), new Tuple<int, double, double>(0, 0.0, 0.0), pathIds);
        var phaseChanges = edgeMs.Item1;
        var rawP = edgeMs.Item2;
        var rawSum = edgeMs.Item3;
        var overridden = MapModule.TryFind(w.Id, durationOverrides) ?? MapModule.TryFind(w.QualifiedId, durationOverrides);
        var nominalMs = SharedCpmEngine.effectiveWorkNominalDurationMs(w);
        var declaredMs = overridden is null ? nominalMs : overridden.Value;
        double drift;
        // TailOrNull is null only for the empty list, meaning the work has no calls on its path.
        if (pathIds.TailOrNull is null)
        {
            drift = quantizeErrorMs(scan, declaredMs);
        }
        else if (rawSum > declaredMs + 1e-9 || (Math.Abs(rawSum - declaredMs) <= 1e-9) && phaseChanges > 0)
        {
            drift = rawP;
        }
        else
        {
            drift = quantizeErrorMs(scan, declaredMs);
        }
        var stored = drift;
        stats[w.Id] = new Tuple<int, double>(phaseChanges, stored);
        return new Tuple<int, double>(phaseChanges, stored);
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static string hopModel => global::CycleTimeReport.ScanOverheadNotes.NotesText;

    /// Per Work Actual Call-chain Phase Changes and `quantizeErrorMs` drift from `durationOverrides`.
    internal static FSharpFunc<IrWork, Tuple<int, double>> callChainStats(
            ControlProjectIr ir,
            FSharpMap<string, double> durationOverrides)
    {
        // A scan period of zero or below is raised to 1.
        var scan = Math.Max(1, ir.ScanPeriodMs);
        var resolve = SharedCpmEngine.workLookup(ir);
        // Both dictionaries are created once here and captured by the returned function, so
        // memoised results persist across its calls but not across calls to callChainStats.
        var durations = new Dictionary<string, Tuple<double, FSharpList<string>>>();
        var stats = new Dictionary<string, Tuple<int, double>>();
        return new WorkStatsContext(durationOverrides, scan, resolve, stats, durations);
    }

    internal static Tuple<int, int, double> LookupWorkStats(int scan, FSharpMap<string, SharedCpmRow> rowById,
            FSharpMap<string, IrWork> workById, FSharpFunc<IrWork, Tuple<int, double>> statsOf,
            string id)
    {
        var ow = MapModule.TryFind(id, workById);
        if (ow is not null)
        {
            var w = ow.Value;
            var st = statsOf.Invoke(w);
            // The middle value is 1 when the work has a SkipWhenExpr and 0 otherwise.
            return new Tuple<int, int, double>(st.Item1, w.SkipWhenExpr is not null ? 1 : 0,
                st.Item2);
        }
        var orow = MapModule.TryFind(id, rowById);
        // An ID that is neither a work nor a row falls back to a nominal of 0. Phase-change and
        // skip counts are 0 on this path.
        double nominal = orow is not null ? orow.Value.DurationMs : 0.0;
        return new Tuple<int, int, double>(0, 0, quantizeErrorMs(scan, nominal));
    }
}
}
