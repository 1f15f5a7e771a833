/*
 * Computes a critical-path schedule over a project's works. selectNodesAndPairs picks the
 * top-level works and turns causal edge groups into precedence pairs. computeCpmFromPairs then
 * runs a forward pass and a backward pass over those pairs. Each work's duration comes from
 * ResolveDuration, which walks its nested calls recursively and caches the results, so call chains
 * can lengthen a work. calculateCpmAcyclicFallback first tries the plain computation; on a cyclic
 * round it drops the back edges found by a depth-first walk and computes again.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Export.Abstractions;

/// <summary>Shared CPM orchestration.</summary>
public static partial class SharedCpmEngine {
    /// <summary>
    /// Builds a resolver from a reference string to a work: an exact Id or QualifiedId match first,
    /// then a unique short-name match.
    /// </summary>
    public static FSharpFunc<string, IrWork> workLookup(ControlProjectIr ir) {
        // Each work is keyed twice, by Id and by QualifiedId; Map.ofList keeps the later entry on
        // a key collision, so a work listed later wins.
        var exact = MapModule.OfList(
            ListModule.Collect<IrWork, Tuple<string, IrWork>>(
                FSharpFunc<IrWork, FSharpList<Tuple<string, IrWork>>>.FromConverter(w => ListModule.OfArray(new[] { Tuple.Create(w.Id, w), Tuple.Create(w.QualifiedId, w) })),
                ir.Works));
        return FSharpFunc<string, IrWork>.FromConverter(reference => {
            var match = MapModule.TryFind(reference, exact);
            if (match != null) {
                return match.Value;
            }
            // The fallback scans every work on each call: a reference "Fill" matches QualifiedId
            // "Line1.Fill" by ordinal suffix after a dot, or matches a SourceName exactly.
            var matches = ListModule.Filter(
                FSharpFunc<IrWork, bool>.FromConverter(w => w.QualifiedId.EndsWith("." + reference, StringComparison.Ordinal) || string.Equals(w.SourceName, reference)),
                ir.Works);
            // Zero or several matches fail with ENGINEERING_WORK_REFERENCE, so a short name shared
            // by two works must be written out as an Id or QualifiedId.
            EngineeringCommon.require(matches.Length == 1, "ENGINEERING_WORK_REFERENCE", $"Work reference '{reference}' must resolve unambiguously.");
            return matches.Head;
        });
    }

    /// <summary>
    /// The duration a work is scheduled with when no override is given: its own duration, or a
    /// longer virtual sensing duration.
    /// </summary>
    public static double effectiveWorkNominalDurationMs(IrWork w) =>
        (double)ClosedInitialGuard.effectiveClosedDurationMs(w);

    /// <summary>
    /// Returns the source of every pair whose target is id, in pair order; a pair listed twice
    /// yields its source twice.
    /// </summary>
    internal static FSharpList<string> PredecessorIds(FSharpList<Tuple<string, string>> filteredPairs, string id) =>
        ListModule.Choose(
            FSharpFunc<Tuple<string, string>, FSharpOption<string>>.FromConverter(tupledArg => {
                var a = (string)tupledArg.Item1;
                var b = (string)tupledArg.Item2;
                return string.Equals(b, id) ? new FSharpOption<string>(a) : null;
            }),
            filteredPairs);

    /// <summary>
    /// Mirror of PredecessorIds: the targets of every pair whose source is id.
    /// </summary>
    internal static FSharpList<string> SuccessorIds(FSharpList<Tuple<string, string>> filteredPairs, string id) =>
        ListModule.Choose(
            FSharpFunc<Tuple<string, string>, FSharpOption<string>>.FromConverter(tupledArg => {
                var a = (string)tupledArg.Item1;
                var b = (string)tupledArg.Item2;
                return string.Equals(a, id) ? new FSharpOption<string>(b) : null;
            }),
            filteredPairs);

    /// <summary>
    /// Returns a work's scheduled duration and the chain of CallIds that sets its internal length,
    /// caching by work Id in durations.
    /// </summary>
    internal static Tuple<double, FSharpList<string>> ResolveDuration(
        FSharpFunc<string, IrWork> resolve,
        FSharpMap<string, double> durationOverrides,
        Dictionary<string, Tuple<double, FSharpList<string>>> durations,
        FSharpSet<string> stack,
        IrWork w) {
        // stack holds the Ids of works whose resolution is in progress on this recursion chain;
        // meeting one again means a work reaches itself through calls.
        EngineeringCommon.require(!SetModule.Contains(w.Id, stack), "ENGINEERING_CALL_CYCLE", $"Recursive Call duration dependency at '{w.Id}'.");
        // The cache is shared by every node in one CPM computation, so a work called from several
        // places is resolved once.
        if (durations.TryGetValue(w.Id, out var cached)) {
            return cached;
        }
        var calls = ListModule.SortBy(
            FSharpFunc<IrCallSpec, int>.FromConverter(c => c.CallIndex),
            w.CallBindings);
        var callIds = new FSharpSet<string>(ListModule.Map(FSharpFunc<IrCallSpec, string>.FromConverter(c => c.CallId), calls));
        var doneCalls = MapModule.Empty<string, Tuple<double, FSharpList<string>>>();
        var remaining = calls;
        // Calls are scheduled in rounds; each round takes the calls whose predecessor calls have
        // all finished.
        while (remaining.TailOrNull != null) {
            var ready = ListModule.Filter(
                FSharpFunc<IrCallSpec, bool>.FromConverter(c => ListModule.ForAll(FSharpFunc<string, bool>.FromConverter(p => MapModule.ContainsKey(p, doneCalls)), c.PredecessorCallIds)),
                remaining);
            // Calls remain but none is ready: their predecessors form a loop or name a CallId that
            // never finishes in this work.
            EngineeringCommon.require(ready.TailOrNull != null, "ENGINEERING_CALL_CYCLE", $"Unresolvable Call predecessor graph in '{w.Id}'.");
            var scan = ready;
            while (scan.TailOrNull != null) {
                var c = scan.HeadOrDefault;
                EngineeringCommon.require(ListModule.ForAll(FSharpFunc<string, bool>.FromConverter(p => SetModule.Contains(p, callIds)), c.PredecessorCallIds),
                    "ENGINEERING_CALL_REFERENCE", $"Unknown Call predecessor in '{c.CallId}'.");
                // A call starts at the latest finish among its predecessors; sorting descending
                // and taking the head picks it together with its path, and no predecessors gives
                // start 0 and an empty path.
                var predecessor = ListModule.TryHead(
                    ListModule.SortWith(FuncConvert.FromFunc(new Func<Tuple<double, FSharpList<string>>, Tuple<double, FSharpList<string>>, int>((a, b) => b.Item1.CompareTo(a.Item1))),
                        ListModule.Map(FSharpFunc<string, Tuple<double, FSharpList<string>>>.FromConverter(p => doneCalls[p]), c.PredecessorCallIds)));
                var bestTuple = predecessor?.Value ?? Tuple.Create(0.0, FSharpList<string>.Empty);
                var start = bestTuple.Item1; var predecessorPath = bestTuple.Item2;
                // The target work's own duration is resolved recursively, with this work pushed
                // onto the stack.
                var child = ResolveDuration(resolve, durationOverrides, durations, stack.Add(w.Id), resolve.Invoke(c.TargetWorkId));
                // Finish is start plus the target's duration, and the path is the predecessor's
                // path plus this call. Example: A finishing at 100 followed by B whose target
                // takes 50 gives B (150, [A, B]).
                doneCalls = doneCalls.Add(c.CallId, Tuple.Create(start + child.Item1, ListModule.Append(predecessorPath, FSharpList<string>.Cons(c.CallId, FSharpList<string>.Empty))));
                scan = scan.TailOrNull;
            }
            var doneReady = ListModule.Map(FSharpFunc<IrCallSpec, string>.FromConverter(c => c.CallId), ready);
            var readyIds = new FSharpSet<string>(doneReady);
            // Ready calls leave remaining only after the whole round; calls in one round never
            // need each other's finishes, since each became ready from earlier rounds.
            remaining = ListModule.Filter(
                FSharpFunc<IrCallSpec, bool>.FromConverter(c => !SetModule.Contains(c.CallId, readyIds)),
                remaining);
        }
        // The internal end is the latest call finish; sortWith is stable over a key-ordered list,
        // so on ties the lowest CallId wins.
        var internalCandidate = ListModule.TryHead(
            ListModule.SortWith(FuncConvert.FromFunc(new Func<Tuple<double, FSharpList<string>>, Tuple<double, FSharpList<string>>, int>((a, b) => b.Item1.CompareTo(a.Item1))),
                ListModule.Map(FSharpFunc<Tuple<string, Tuple<double, FSharpList<string>>>, Tuple<double, FSharpList<string>>>.FromConverter(tupledArg => tupledArg.Item2), MapModule.ToList(doneCalls))));
        var internalBest = internalCandidate?.Value ?? Tuple.Create(0.0, FSharpList<string>.Empty);
        var internalEnd = internalBest.Item1; var internalPath = internalBest.Item2;
        // An override is looked up by Id first, then by QualifiedId.
        var durationOverride = MapModule.TryFind(w.Id, durationOverrides) ?? MapModule.TryFind(w.QualifiedId, durationOverrides);
        var nominal = OptionModule.DefaultValue(effectiveWorkNominalDurationMs(w), durationOverride);
        EngineeringCommon.require(double.IsFinite(nominal) && nominal >= 0, "ENGINEERING_DURATION", $"Duration for '{w.Id}' must be finite and non-negative.");
        // The duration is the larger of the nominal and the internal call chain, but the path is
        // always the chain. Example: nominal 120 with calls finishing at 200 via [C] gives (200,
        // [C]); nominal 300 gives (300, [C]).
        var result = Tuple.Create(Math.Max(nominal, internalEnd), internalPath);
        durations[w.Id] = result;
        return result;
    }

    /// <summary>
    /// Runs the forward and backward CPM passes over the given nodes and pairs and builds one row
    /// per work in topological order.
    /// </summary>
    internal static SharedCpmResult computeCpmFromPairs(
        FSharpFunc<string, IrWork> resolve,
        FSharpList<IrWork> nodes,
        FSharpList<Tuple<string, string>> pairs,
        FSharpMap<string, double> durationOverrides) {
        // Pairs with either end outside the nodes are dropped, so precedence only links selected
        // works.
        var nodeIdSet = new FSharpSet<string>(ListModule.Map(FSharpFunc<IrWork, string>.FromConverter(w => w.Id), nodes));
        var filteredPairs = ListModule.Filter(
            FSharpFunc<Tuple<string, string>, bool>.FromConverter(tupledArg => {
                var a = (string)tupledArg.Item1;
                var b = (string)tupledArg.Item2;
                return nodeIdSet.Contains(a) && nodeIdSet.Contains(b);
            }),
            pairs);
        var durations = new Dictionary<string, Tuple<double, FSharpList<string>>>();

        // Reference cells holding immutable maps, replaced at each step, so the lambdas below read
        // the current values.
        FSharpRef<FSharpMap<string, double>> es =
            new FSharpRef<FSharpMap<string, double>>(
                MapModule.Empty<string, double>()
            );

        FSharpRef<FSharpMap<string, double>> ef =
            new FSharpRef<FSharpMap<string, double>>(
                MapModule.Empty<string, double>()
            );

        FSharpList<string> order = FSharpList<string>.Empty;
        var remaining = nodeIdSet;
        // Forward pass in rounds: a node is ready once every predecessor has an early finish;
        // remaining is listed in set order, so ties resolve by Id.
        while (!remaining.IsEmpty) {
            var ready = ListModule.Filter(FSharpFunc<string, bool>.FromConverter(id => ListModule.ForAll(FSharpFunc<string, bool>.FromConverter(p => ef.Value.ContainsKey(p)), PredecessorIds(filteredPairs, id))), SetModule.ToList(remaining));
            // No ready node means every remaining node waits on another remaining node;
            // calculateCpmAcyclicFallback catches this code.
            EngineeringCommon.require(ready.TailOrNull != null, "ENGINEERING_CPM_CYCLE",
                $"CPM requires an acyclic round. Unresolved cyclic Work IDs: {string.Join(", ", remaining)}. Supply an acyclic round boundary; runtime throughput is not inferred.");
            for (var scan = ready; scan.TailOrNull != null; scan = scan.TailOrNull) {
                var id = scan.HeadOrDefault;
                // Early start is the latest predecessor early finish, 0 for a node without
                // predecessors.
                var es_val = ListModule.Fold(FuncConvert.FromFunc(new Func<double, double, double>(Math.Max)), 0.0, ListModule.Map(FSharpFunc<string, double>.FromConverter(p => ef.Value[p]), PredecessorIds(filteredPairs, id)));
                var w = ListModule.Find(FSharpFunc<IrWork, bool>.FromConverter(x => string.Equals(x.Id, id)), nodes);
                // Each top-level work starts with an empty call stack but reuses the shared
                // duration cache, which the backward pass and rows read later.
                var child = ResolveDuration(resolve, durationOverrides, durations, SetModule.Empty<string>(), w);
                es.Value = es.Value.Add(id, es_val);
                ef.Value = ef.Value.Add(id, es_val + child.Item1);
                // order ends as a topological order of the nodes.
                order = ListModule.Append(order, FSharpList<string>.Cons(id, FSharpList<string>.Empty)); remaining = remaining.Remove(id);
            }
        }
        // The horizon is the latest early finish, 0 when there are no nodes.
        var horizon = ListModule.Fold(FuncConvert.FromFunc(new Func<double, double, double>(Math.Max)), 0.0, ListModule.Map(FSharpFunc<Tuple<string, double>, double>.FromConverter(tupledArg => tupledArg.Item2), MapModule.ToList(ef.Value)));
        FSharpRef<FSharpMap<string, double>> ls = new FSharpRef<FSharpMap<string, double>>(MapModule.Empty<string, double>()); FSharpRef<FSharpMap<string, double>> lf = new FSharpRef<FSharpMap<string, double>>(MapModule.Empty<string, double>());
        // Backward pass in reverse topological order, so every successor already has a late start.
        for (var scan = ListModule.Reverse(order); scan.TailOrNull != null; scan = scan.TailOrNull) {
            var id = scan.HeadOrDefault;
            var lsf = ListModule.Map(FSharpFunc<string, double>.FromConverter(n => ls.Value[n]), SuccessorIds(filteredPairs, id));
            double efv;
            // A node without successors must finish by the horizon; otherwise by the earliest late
            // start among its successors.
            if (lsf.TailOrNull == null) {
                efv = horizon;
            } else {
                var bestTail = lsf.TailOrNull;
                var bestHead = lsf.HeadOrDefault;
                var best = bestHead;
                var restTail = bestTail;
                while (restTail.TailOrNull != null) {
                    var current = restTail.HeadOrDefault;
                    if (current < best) {
                        best = current;
                    }
                    restTail = restTail.TailOrNull;
                }
                efv = best;
            }
            // Uses the resolved duration, which already includes overrides and call chains.
            var nominalDur = durations[id].Item1;
            lf = new FSharpRef<FSharpMap<string, double>>(lf.Value.Add(id, efv)); ls = new FSharpRef<FSharpMap<string, double>>(ls.Value.Add(id, efv - nominalDur));
        }
        var rows = ListModule.Map(
            FSharpFunc<string, SharedCpmRow>.FromConverter(id => {
                var durationTuple = durations[id];
                double d = durationTuple.Item1;
                FSharpList<string> path = durationTuple.Item2;
                // Free float is the smallest gap between this node's early finish and a
                // successor's early start, or the gap to the horizon without successors.
                var succSlack = ListModule.Map(FSharpFunc<string, double>.FromConverter(n => es.Value[n] - ef.Value[id]), SuccessorIds(filteredPairs, id));
                double slack = succSlack.TailOrNull == null ? horizon - ef.Value[id] : ListModule.Fold(FuncConvert.FromFunc(new Func<double, double, double>((best, current) => current < best ? current : best)), succSlack.HeadOrDefault, succSlack.TailOrNull);
                // Total float is late start minus early start; both floats are clamped at zero.
                // Example: A(10)→B(5) with C(20) alone gives horizon 20, A and B total float 5, C
                // 0; A's free float 0, B's 5.
                return new SharedCpmRow(
                    id, d, es.Value[id], ef.Value[id],
                    ls.Value[id], lf.Value[id],
                    Math.Max(0.0, ls.Value[id] - es.Value[id]),
                    Math.Max(0.0, slack),
                    PredecessorIds(filteredPairs, id), SuccessorIds(filteredPairs, id), path);
            }), order);
        // Works with total float under 1e-6 form the critical list, a tolerance against
        // floating-point rounding.
        return new SharedCpmResult(
            rows, horizon,
            ListModule.Map(FSharpFunc<SharedCpmRow, string>.FromConverter(r => r.workId), ListModule.Filter(FSharpFunc<SharedCpmRow, bool>.FromConverter(r => r.totalFloatMs < 1e-6), rows)),
            order);
    }

    /// <summary>
    /// Returns the work resolver, the node works sorted by Id, and the precedence pairs between
    /// resolved work Ids.
    /// </summary>
    internal static Tuple<FSharpFunc<string, IrWork>, FSharpList<IrWork>, FSharpList<Tuple<string, string>>> selectNodesAndPairs(ControlProjectIr ir) {
        var resolve = workLookup(ir);
        // ExplicitReset edge groups add no precedence; the pairs are deduplicated and sorted.
        var pairs = ListModule.Sort(ListModule.Distinct(ListModule.Collect(
            new EdgeGroupPairExpander(resolve),
            ListModule.Filter(FSharpFunc<IrEdgeGroup, bool>.FromConverter(e => !e.Op.Equals(CausalOp.ExplicitReset, System.Collections.Generic.EqualityComparer<CausalOp>.Default)), ir.Edges))));
        var referenced = ListModule.Collect(FSharpFunc<Tuple<string, string>, FSharpList<string>>.FromConverter(tupledArg => {
            var a = (string)tupledArg.Item1;
            var b = (string)tupledArg.Item2;
            return ListModule.OfArray(new[] { a, b });
        }), pairs);
        var referencedSet = new FSharpSet<string>(referenced);
        var callTargets = ListModule.Collect(
            FSharpFunc<IrWork, FSharpList<string>>.FromConverter(w => ListModule.Map(
                FSharpFunc<IrCallSpec, string>.FromConverter(c => c.TargetWorkId),
                w.CallBindings)),
            ir.Works);
        var callTargetSet = new FSharpSet<string>(callTargets);
        // A work that appears only as a call target stays out of the graph, since its time is
        // counted inside its caller; a call target used in a pair stays in.
        var selected = ListModule.Filter(
            FSharpFunc<IrWork, bool>.FromConverter(w =>
                !callTargetSet.Contains(w.Id)
                || referencedSet.Contains(w.Id)),
            ir.Works);
        // If the filter leaves nothing, every work is used as a node.
        var nodes =
            (selected.TailOrNull == null)
                ? ir.Works
                : selected;
        return Tuple.Create(resolve, ListModule.SortBy(FSharpFunc<IrWork, string>.FromConverter(w => w.Id), nodes), pairs);
    }

    /// <summary>
    /// Depth-first walk with three colours: absent or 0 unvisited, 1 on the current walk, 2
    /// finished.
    /// </summary>
    internal static void DepthFirstVisit(Dictionary<string, FSharpList<string>> outAdj, Dictionary<string, int> color, HashSet<Tuple<string, string>> backEdges, string u) {
        color[u] = 1;
        for (var scan = outAdj[u]; scan.TailOrNull != null; scan = scan.TailOrNull) {
            var v = scan.HeadOrDefault;
            var found = color.TryGetValue(v, out var state);
            // An edge back to a work still on the walk closes a cycle; it is recorded and not
            // followed.
            if (found && state == 1) {
                backEdges.Add(Tuple.Create(u, v)); continue;
            }
            // Unvisited successors are walked recursively; finished ones are skipped.
            if (!found || state == 0) {
                DepthFirstVisit(outAdj, color, backEdges, v); continue;
            }
        }
        color[u] = 2;
    }

    /// <summary>
    /// CPM over the project's works and their causal edges. A cyclic round throws
    /// ArgumentException with ParamName ENGINEERING_CPM_CYCLE.
    /// </summary>
    public static SharedCpmResult calculateCpm(ControlProjectIr ir, FSharpMap<string, double> durationOverrides) {
        // Fails with ENGINEERING_CPM_CYCLE when the selected pairs form a cycle.
        var selected = selectNodesAndPairs(ir);
        return computeCpmFromPairs(selected.Item1, selected.Item2, selected.Item3, durationOverrides);
    }

    /// <summary>
    /// Drops the back edges a depth-first walk finds (works visited in Id order, successors in
    /// pair order) and runs CPM on what is left; the flag true marks the result as a fallback.
    /// </summary>
    internal static Tuple<SharedCpmResult, bool> cpmAcyclicFallback(ControlProjectIr ir, Unit unitVar) {
        // The same nodes and pairs as calculateCpm, filtered to edges between nodes so every end
        // has an adjacency entry.
        var selected = selectNodesAndPairs(ir);
        var nodeIds = ListModule.Map(FSharpFunc<IrWork, string>.FromConverter(w => w.Id), selected.Item2);
        var nodeIdSet = new FSharpSet<string>(nodeIds);
        var pairs = ListModule.Filter(
            FSharpFunc<Tuple<string, string>, bool>.FromConverter(p => nodeIdSet.Contains(p.Item1) && nodeIdSet.Contains(p.Item2)),
            selected.Item3);
        var outAdj = new Dictionary<string, FSharpList<string>>();
        foreach (var id in nodeIds) {
            outAdj[id] = SuccessorIds(pairs, id);
        }
        var color = new Dictionary<string, int>();
        var backEdges = new HashSet<Tuple<string, string>>();
        // Walks start from each unvisited work in Id order, which decides which edge of a cycle
        // counts as a back edge.
        foreach (var id in nodeIds) {
            if (!color.TryGetValue(id, out var state) || state == 0) {
                DepthFirstVisit(outAdj, color, backEdges, id);
            }
        }
        // Removing every back edge of a depth-first walk leaves an acyclic graph, so the forward
        // pass cannot hit the cycle check; duration overrides are not applied here.
        var acyclic = ListModule.Filter(FSharpFunc<Tuple<string, string>, bool>.FromConverter(p => !backEdges.Contains(p)), pairs);
        return new Tuple<SharedCpmResult, bool>(
            computeCpmFromPairs(selected.Item1, selected.Item2, acyclic, MapModule.Empty<string, double>()), true);
    }

    /// <summary>Compute CPM; if the round is cyclic, fall back to the acyclic variant.</summary>
    public static Tuple<SharedCpmResult, bool> calculateCpmAcyclicFallback(ControlProjectIr ir) {
        try {
            // The flag false marks a result computed without dropping any edge.
            return new Tuple<SharedCpmResult, bool>(calculateCpm(ir, MapModule.Empty<string, double>()), false);
        } catch (ArgumentException ex) when (string.Equals(ex.ParamName, "ENGINEERING_CPM_CYCLE")) {
            return cpmAcyclicFallback(ir, null);
        }
    }

    internal sealed partial class EdgeGroupPairExpander : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>> {
        /// <summary>
        /// Resolver from workLookup, turning endpoint references into work Ids; derives from
        /// FSharpFunc so an instance passes directly to List.collect.
        /// </summary>
        public FSharpFunc<string, IrWork> resolve;

        internal EdgeGroupPairExpander(FSharpFunc<string, IrWork> resolve) {
            this.resolve = resolve;
        }

        /// <summary>
        /// Every source of the edge group but an exit precedes every target but an exit; references resolve to work Ids.
        /// </summary>
        public override FSharpList<Tuple<string, string>> Invoke(IrEdgeGroup edge) =>
            ListModule.Collect<EndpointItem, Tuple<string, string>>(
                FSharpFunc<EndpointItem, FSharpList<Tuple<string, string>>>.FromConverter(source =>
                    ListModule.Map(
                        FSharpFunc<EndpointItem, Tuple<string, string>>.FromConverter(target =>
                            Tuple.Create(resolve.Invoke(source.Ref).Id, resolve.Invoke(target.Ref).Id)),
                        ListModule.Filter(CoreEngine.IsNotExitRole.Instance, edge.Targets))),
                ListModule.Filter(CoreEngine.IsNotExitRole.Instance, edge.Sources));
    }
}
