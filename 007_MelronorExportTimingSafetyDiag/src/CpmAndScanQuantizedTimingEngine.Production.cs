using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>
/// The production CPM pass (tryAnalyzeProductionCpm) and the scan-hop helpers that the
/// closures in the other pieces of this class call.
/// </summary>
public static partial class CpmAndScanQuantizedTimingEngine
{
    /// <summary>
    /// Production CPM over the non-origin works: origin works are excluded, works reached only as
    /// Call targets are not scheduled (in a v2 project with active systems, the active systems'
    /// works are), and with allowResetRoundDelimit a reset edge back to an entry work delimits
    /// the round. A require failure (cycle, bad duration) comes back as Error(code, message).
    /// </summary>
    internal static FSharpResult<ProductionCpmAnalysis, Tuple<string, string>> tryAnalyzeProductionCpm(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, bool allowResetRoundDelimit)
    {
        try
        {
            var resolve = SharedCpmEngine.workLookup(ir);
            bool isV2 = string.Equals(ir.LanguageVersion, "ds2/v2");
            var activeSet = new FSharpSet<string>(ir.ActiveSystems);
            var excludedOrigin = ListModule.Map(WorkIdProjection.Instance, ListModule.Filter(OriginWorkSelector.Instance, ir.Works));
            var excludedSet = new FSharpSet<string>(excludedOrigin);
            var callTargets = new FSharpSet<string>(ListModule.Collect(new CallBindingTargetIds(resolve), ir.Works));
            var candidates = ListModule.Filter(FuncConvert.FromFunc((IrWork w) => !excludedSet.Contains(w.Id)), ir.Works);
            var candidateWorkSet = new FSharpSet<string>(ListModule.Map(WorkIdMapper.Instance, candidates));
            var nodes = ListModule.SortBy(WorkIdKeyProjection.Instance, ListModule.Filter(new WorkSelectionFilter(isV2, activeSet, callTargets), candidates));
            return ComputeProductionCpm(ir, durationOverrides, allowResetRoundDelimit, resolve, excludedOrigin, candidateWorkSet, nodes, null);
        }
        catch (ArgumentException ex)
        {
            return FSharpResult<ProductionCpmAnalysis, Tuple<string, string>>.NewError(Tuple.Create(ex.ParamName, ex.Message));
        }
    }

    /// <summary>
    /// Cycle-time JSON when no schedule exists (a CPM or Call cycle): the reason and the
    /// unresolved cycle works instead of the figures.
    /// </summary>
    internal static System.Text.Json.Nodes.JsonObject inconclusiveCycleTimeJson(ControlProjectIr ir, string code, string message) =>
        EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("schema", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("melronor.engineering.cycle-time/1")),
            Tuple.Create("status", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("INCONCLUSIVE")),
            Tuple.Create("reasonCode", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(code)),
            Tuple.Create("reason", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(message)),
            Tuple.Create("unresolvedCycleWorkIds", EngineeringCommon.array(SeqModule.Map(FuncConvert.FromFunc((string id) => (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(id)), unresolvedCycleWorkIds(ir)))),
            Tuple.Create("hopModel", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create(hopModel)),
            Tuple.Create("evidenceScope", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("IR_DERIVED_NOMINAL_SCHEDULE")),
            Tuple.Create("runtimeStatus", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("NOT_RUN")),
            Tuple.Create("physicalStatus", (System.Text.Json.Nodes.JsonNode)System.Text.Json.Nodes.JsonValue.Create("NOT_RUN")) }));

    /// <summary>ScanOverheadMs of hopModel: hops * scan period plus the summed quantization error.</summary>
    internal static double QuantizedScanOverheadMs(int scan, int precedenceHops, int callHops, int skipWhenHops, double quantizationErrorMs) =>
        (double)(precedenceHops + callHops + skipWhenHops) * scan + quantizationErrorMs;

    /// <summary>Adds ms to a station's (total ms, work count) entry.</summary>
    internal static void AccumulateStationTime(Dictionary<string, Tuple<double, int>> stations, string station, double ms)
    {
        stations[station] = stations.TryGetValue(station, out var prev)
            ? Tuple.Create(prev.Item1 + ms, prev.Item2 + 1)
            : Tuple.Create(ms, 1);
    }

    /// <summary>
    /// A work's critical duration with its Call chain: Calls are booked in predecessor rounds, the
    /// work lasts max(own duration, latest Call finish); memoised in durations per work Id.
    /// </summary>
    internal static Tuple<double, FSharpList<string>> ComputeCriticalDuration(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, Dictionary<string, Tuple<double, FSharpList<string>>> durations, FSharpSet<string> stack, IrWork w)
    {
        EngineeringCommon.require(!SetModule.Contains(w.Id, stack), "ENGINEERING_CALL_CYCLE", "Recursive Call duration dependency at '" + w.Id + "'.");
        if (durations.TryGetValue(w.Id, out var cached)) return cached;
        var calls = ListModule.SortBy(CallIndexSelector2.Instance, w.CallBindings);
        var callIds = new FSharpSet<string>(ListModule.Map(CallIdSelector3.Instance, calls));
        var doneCalls = new FSharpRef<FSharpMap<string, Tuple<double, FSharpList<string>>>>(MapModule.Empty<string, Tuple<double, FSharpList<string>>>());
        var pending = calls;
        while (!pending.IsEmpty)
        {
            var ready = ListModule.Filter(new PredecessorsDonePredicate(doneCalls), pending);
            EngineeringCommon.require(!ready.IsEmpty, "ENGINEERING_CALL_CYCLE", "Unresolvable Call predecessor graph in '" + w.Id + "'.");
            foreach (var c in ready)
            {
                EngineeringCommon.require(ListModule.ForAll(new CallIdSetMember(callIds), c.PredecessorCallIds), "ENGINEERING_CALL_REFERENCE", "Unknown Call predecessor in '" + c.CallId + "'.");
                var head = ListModule.TryHead(ListModule.SortWith(DurationPathOrderer.Instance, ListModule.Map(new DoneCallLookup(doneCalls), c.PredecessorCallIds)));
                double start = head is null ? 0.0 : head.Value.Item1;
                var predPath = head is null ? FSharpList<string>.Empty : head.Value.Item2;
                var child = ComputeCriticalDuration(ir, durationOverrides, resolve, candidateWorkSet, durations, stack.Add(w.Id), resolve.Invoke(c.TargetWorkId));
                doneCalls.contents = doneCalls.contents.Add(c.CallId, Tuple.Create(start + child.Item1, ListModule.Append(predPath, FSharpList<string>.Cons(c.CallId, FSharpList<string>.Empty))));
            }
            var booked = new FSharpSet<string>(ListModule.Map(CallIdSelector3.Instance, ready));
            pending = ListModule.Filter(new NotReadyCallFilter(booked), pending);
        }
        var last = ListModule.TryHead(ListModule.SortWith(DurationPathOrderer.Instance, ListModule.Map(PathSelector.Instance, MapModule.ToList(doneCalls.contents))));
        double chainEnd = last is null ? 0.0 : last.Value.Item1;
        var chainPath = last is null ? FSharpList<string>.Empty : last.Value.Item2;
        var result = Tuple.Create(Math.Max(ownWorkDurationMs(durationOverrides, w), chainEnd), chainPath);
        durations[w.Id] = result;
        return result;
    }

    /// <summary>
    /// Span from entry to the observed work along active edges (the longest branch), with the
    /// summed per-work quantization error; a visited work counts 0 to break cycles.
    /// </summary>
    internal static Tuple<double, double> ComputeCriticalPathSpan(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, int scan, FSharpSet<string> visited, IrWork entry, FSharpOption<string> observeOpt)
    {
        if (visited.Contains(entry.Id)) return Tuple.Create(0.0, 0.0);
        double own = ownWorkDurationMs(durationOverrides, entry);
        var ownOnly = Tuple.Create(own, quantizeErrorMs(scan, own));
        if (observeOpt is null || string.Equals(observeOpt.Value, entry.Id) || string.Equals(observeOpt.Value, entry.QualifiedId)) return ownOnly;
        string observeTargetId;
        try { observeTargetId = resolve.Invoke(observeOpt.Value).Id; }
        catch (Exception) { observeTargetId = observeOpt.Value; }
        var succIds = ListModule.Distinct(ListModule.Collect(new ReadyWorkEdgeMapper(resolve, candidateWorkSet, entry), ListModule.Filter(EdgeGroupActiveFilter.Instance, ir.Edges)));
        if (succIds.IsEmpty) return ownOnly;
        var spans = ListModule.Map(new NextWorkDurationResolver(ir, durationOverrides, resolve, candidateWorkSet, scan, observeTargetId, visited.Add(entry.Id)), succIds);
        var best = ListModule.MaxBy(FuncConvert.FromFunc((Tuple<double, double> s) => s.Item1), spans);
        return Tuple.Create(own + best.Item1, ownOnly.Item2 + best.Item2);
    }

    /// <summary>
    /// Call hops and quantization error of a work (memoised in callQErrs): 2 hops per non-reused
    /// Call on its critical Call chain, nested Calls recursed; the chain's error counts when the
    /// chain outlasts the work's own duration, else the own duration's ceiling error.
    /// </summary>
    internal static Tuple<int, double> ComputeCallQuantizationError(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, Dictionary<string, Tuple<double, FSharpList<string>>> durations, int scan, Dictionary<string, Tuple<int, double>> callQErrs, FSharpSet<string> stack, IrWork w)
    {
        if (callQErrs.TryGetValue(w.Id, out var cached)) return cached;
        var critical = ComputeCriticalDuration(ir, durationOverrides, resolve, candidateWorkSet, durations, stack, w);
        var step = new CallQErrorCurry(ir, durationOverrides, resolve, candidateWorkSet, durations, scan, callQErrs, stack, w);
        var acc = Tuple.Create(0, 0.0);
        foreach (var callId in critical.Item2) acc = step.Invoke(acc).Invoke(callId);
        double own = ownWorkDurationMs(durationOverrides, w);
        var result = critical.Item2.IsEmpty || critical.Item1 <= own + 1e-9
            ? Tuple.Create(acc.Item1, quantizeErrorMs(scan, own))
            : acc;
        callQErrs[w.Id] = result;
        return result;
    }

    /// <summary>
    /// The costliest chain of tight precedence edges ending at id: (precedence hops, Call hops,
    /// skip-when hops, quantization error, path), memoised per id.
    /// </summary>
    internal static Tuple<int, int, int, double, FSharpList<string>> BuildCriticalPathInfo(ControlProjectIr ir, FSharpMap<string, double> durationOverrides, FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, Dictionary<string, Tuple<double, FSharpList<string>>> durations, int scan, Dictionary<string, Tuple<int, double>> callQErrs, FSharpMap<string, SharedCpmRow> rowById, FSharpMap<string, IrWork> workById, Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo, string id)
    {
        if (memo.TryGetValue(id, out var cached)) return cached;
        var row = rowById[id];
        int uCall, uSkip;
        double uQErr;
        var work = MapModule.TryFind(id, workById);
        if (work is not null)
        {
            var q = ComputeCallQuantizationError(ir, durationOverrides, resolve, candidateWorkSet, durations, scan, callQErrs, SetModule.Empty<string>(), work.Value);
            uCall = q.Item1;
            uQErr = q.Item2;
            uSkip = work.Value.SkipWhenExpr is not null ? 1 : 0;
        }
        else
        {
            uCall = 0;
            uSkip = 0;
            uQErr = quantizeErrorMs(scan, row.DurationMs);
        }
        var ranked = ListModule.SortBy(new NegatedCostRanker(scan), ListModule.Map(new PathStepExtender(ir, durationOverrides, resolve, candidateWorkSet, durations, scan, callQErrs, rowById, workById, memo, id, uSkip, uQErr, uCall), ListModule.Filter(new TightPredecessorTest(rowById, row), row.Predecessors)));
        var result = ranked.IsEmpty
            ? Tuple.Create(1, uCall, uSkip, uQErr, FSharpList<string>.Cons(id, FSharpList<string>.Empty))
            : Tuple.Create(ranked.Head.Item1, ranked.Head.Item2, ranked.Head.Item3, ranked.Head.Item4, ranked.Head.Item5);
        memo[id] = result;
        return result;
    }

    internal sealed partial class EdgeGroupToPairs
    {
        /// <summary>Every source of the edge group but an exit precedes every target but an exit, as resolved work Ids.</summary>
        public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup e) =>
            ListModule.Collect(FuncConvert.FromFunc((EndpointItem s) => ListModule.Map(FuncConvert.FromFunc((EndpointItem t) => Tuple.Create(resolve.Invoke(s.Ref).Id, resolve.Invoke(t.Ref).Id)), ListModule.Filter(TimingAndHandshakeEmitter.NotExitRoleFilter.Instance, e.Targets))), ListModule.Filter(TimingAndHandshakeEmitter.NotExitRoleFilter.Instance, e.Sources));
    }

    internal sealed partial class AllPredecessorsDone
    {
        public override bool Invoke(IrCallSpec c) => ListModule.ForAll(new DoneCallsContainsKey(doneCalls), c.PredecessorCallIds);
    }

    internal sealed partial class ResetBackEdgeCollector
    {
        /// <summary>
        /// Precedence pairs between scheduled works; with allowResetRoundDelimit a reset edge
        /// into an entry work is recorded in delimited and left out (it closes the round).
        /// </summary>
        public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup e)
        {
            var pairs = ListModule.Filter(FuncConvert.FromFunc((Tuple<string, string> p) => ids.Contains(p.Item1) && ids.Contains(p.Item2)), new EdgeGroupToPairs(resolve).Invoke(e));
            if (!(allowResetRoundDelimit && e.IsReset)) return pairs;
            var kept = new List<Tuple<string, string>>();
            foreach (var p in pairs)
            {
                if (entrySet.Contains(p.Item2)) delimited.Add(p);
                else kept.Add(p);
            }
            return ListModule.OfSeq(kept);
        }
    }

    internal sealed partial class EdgeGroupTargets
    {
        /// <summary>Targets (candidate works) of an edge group that has entry among its sources.</summary>
        public override FSharpList<string> Invoke(IrEdgeGroup e) => SuccessorsOf(resolve, candidateWorkSet, entry, e);
    }

    internal sealed partial class ReadyWorkEdgeMapper
    {
        public override FSharpList<string> Invoke(IrEdgeGroup e) => SuccessorsOf(resolve, candidateWorkSet, entry, e);
    }

    internal static FSharpList<string> SuccessorsOf(FSharpFunc<string, IrWork> resolve, FSharpSet<string> candidateWorkSet, IrWork entry, IrEdgeGroup e)
    {
        if (!ListModule.Exists(FuncConvert.FromFunc((EndpointItem s) => string.Equals(resolve.Invoke(s.Ref).Id, entry.Id)), e.Sources)) return FSharpList<string>.Empty;
        return ListModule.Filter(FuncConvert.FromFunc((string id) => candidateWorkSet.Contains(id)), ListModule.Map(FuncConvert.FromFunc((EndpointItem t) => resolve.Invoke(t.Ref).Id), ListModule.Filter(TimingAndHandshakeEmitter.NotExitRoleFilter.Instance, e.Targets)));
    }

    /// <summary>callChainStats' closure: per-work (Call hops, drift) with shared caches.</summary>
    [Serializable]
    internal sealed class WorkStatsContext : FSharpFunc<IrWork, Tuple<int, double>>
    {
        public FSharpMap<string, double> durationOverrides;
        public int scan;
        public FSharpFunc<string, IrWork> resolve;
        public Dictionary<string, Tuple<int, double>> stats;
        public Dictionary<string, Tuple<double, FSharpList<string>>> durations;

        internal WorkStatsContext(FSharpMap<string, double> durationOverrides, int scan, FSharpFunc<string, IrWork> resolve, Dictionary<string, Tuple<int, double>> stats, Dictionary<string, Tuple<double, FSharpList<string>>> durations)
        {
            this.durationOverrides = durationOverrides;
            this.scan = scan;
            this.resolve = resolve;
            this.stats = stats;
            this.durations = durations;
        }

        public override Tuple<int, double> Invoke(IrWork w) => ComputeWorkStats(durationOverrides, scan, resolve, durations, stats, w);
    }

    /// <summary>
    /// ComputeWorkStats' fold over the Call ids of a work's critical Call chain: (phase changes,
    /// summed drift, summed callee duration); a non-reused Call adds 2 phase changes.
    /// </summary>
    [Serializable]
    internal sealed class CallStatsFolder : OptimizedClosures.FSharpFunc<Tuple<int, double, double>, string, Tuple<int, double, double>>
    {
        public FSharpMap<string, double> durationOverrides;
        public int scan;
        public FSharpFunc<string, IrWork> resolve;
        public Dictionary<string, Tuple<double, FSharpList<string>>> durations;
        public Dictionary<string, Tuple<int, double>> stats;
        public IrWork w;

        internal CallStatsFolder(FSharpMap<string, double> durationOverrides, int scan, FSharpFunc<string, IrWork> resolve, Dictionary<string, Tuple<double, FSharpList<string>>> durations, Dictionary<string, Tuple<int, double>> stats, IrWork w)
        {
            this.durationOverrides = durationOverrides;
            this.scan = scan;
            this.resolve = resolve;
            this.durations = durations;
            this.stats = stats;
            this.w = w;
        }

        public override Tuple<int, double, double> Invoke(Tuple<int, double, double> acc, string callId)
        {
            var c = ListModule.Find(new CallIdMatcher(callId), w.CallBindings);
            var target = resolve.Invoke(c.TargetWorkId);
            var sub = ComputeWorkStats(durationOverrides, scan, resolve, durations, stats, target);
            var dur = ComputeWorkDuration(durationOverrides, resolve, durations, SetModule.Empty<string>(), target).Item1;
            return Tuple.Create(acc.Item1 + (c.ReuseCompleted ? 0 : 2) + sub.Item1, acc.Item2 + sub.Item2, acc.Item3 + dur);
        }
    }

    /// <summary>HopChain's step: the chain ending at predecessor p extended by id.</summary>
    [Serializable]
    internal sealed class CycleEntryBuilder : FSharpFunc<string, Tuple<int, int, int, double, FSharpList<string>, string>>
    {
        public int scan;
        public FSharpMap<string, SharedCpmRow> rowById;
        public FSharpMap<string, IrWork> workById;
        public FSharpFunc<IrWork, Tuple<int, double>> statsOf;
        public Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo;
        public string id;
        public int skipHops;
        public double d1;
        public int callHops;

        internal CycleEntryBuilder(int scan, FSharpMap<string, SharedCpmRow> rowById, FSharpMap<string, IrWork> workById, FSharpFunc<IrWork, Tuple<int, double>> statsOf, Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo, string id, int skipHops, double d1, int callHops)
        {
            this.scan = scan;
            this.rowById = rowById;
            this.workById = workById;
            this.statsOf = statsOf;
            this.memo = memo;
            this.id = id;
            this.skipHops = skipHops;
            this.d1 = d1;
            this.callHops = callHops;
        }

        public override Tuple<int, int, int, double, FSharpList<string>, string> Invoke(string p)
        {
            var b = HopChain(scan, rowById, workById, statsOf, memo, p);
            return Tuple.Create(b.Item1 + 1, b.Item2 + callHops, b.Item3 + skipHops, b.Item4 + d1, ListModule.Append(b.Item5, FSharpList<string>.Cons(id, FSharpList<string>.Empty)), p);
        }
    }

    /// <summary>scanQuantizedCycleTime's mapping of a critical row to its hop chain, tagged with its id.</summary>
    [Serializable]
    internal sealed class CycleEntryMapper : FSharpFunc<SharedCpmRow, Tuple<int, int, int, double, FSharpList<string>, string>>
    {
        public int scan;
        public FSharpMap<string, SharedCpmRow> rowById;
        public FSharpMap<string, IrWork> workById;
        public FSharpFunc<IrWork, Tuple<int, double>> statsOf;
        public Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo;

        internal CycleEntryMapper(int scan, FSharpMap<string, SharedCpmRow> rowById, FSharpMap<string, IrWork> workById, FSharpFunc<IrWork, Tuple<int, double>> statsOf, Dictionary<string, Tuple<int, int, int, double, FSharpList<string>>> memo)
        {
            this.scan = scan;
            this.rowById = rowById;
            this.workById = workById;
            this.statsOf = statsOf;
            this.memo = memo;
        }

        public override Tuple<int, int, int, double, FSharpList<string>, string> Invoke(SharedCpmRow r)
        {
            var b = HopChain(scan, rowById, workById, statsOf, memo, r.WorkId);
            return Tuple.Create(b.Item1, b.Item2, b.Item3, b.Item4, b.Item5, r.WorkId);
        }
    }
}
