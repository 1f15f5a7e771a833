/*
 * Chooses a project's initial work states and builds some token-state values for the runtime
 * engine. ResolveStartStates tries several sources in turn. First it uses the work id of the first
 * default command group. Next it takes the ordinal-first API command work that is not a call
 * target. If some sources are cycle-edged it returns an empty map; otherwise it falls through to
 * SelectEntryWorkStates, which in turn falls back to SelectSeedWorkStates. Every non-empty result
 * maps the single key 0 to a one-element set of work ids. isDropFeederCommandWork runs a
 * breadth-first walk over edge groups, and buildDefaultCmdGroup condenses tuples into a
 * DefaultCmdGroup.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    internal static DefaultCmdGroup buildDefaultCmdGroup(string cmdId, FSharpList<Tuple<IrApiRound, bool, bool>> items)
    {
        // Ordinal comparison is used only to sort compatibilityOrder.
        var cmp = OrdinalStringComparer.Instance;
        // Choose keeps only the tuples whose selector yields Some, so rounds and steps can each be
        // shorter than items.
        var roundsRaw = ListModule.Choose<Tuple<IrApiRound, bool, bool>, IrApiRound>(FirstUnflaggedRoundOptionMapper.Instance, items);
        var stepsRaw = ListModule.Choose<Tuple<IrApiRound, bool, bool>, IrApiRound>(RoundIfFlaggedSelector.RoundIfFlaggedInstance, items);
        var commitIdsRaw = ListModule.Choose<Tuple<IrApiRound, bool, bool>, string>(ObserveWorkIdUnlessFlag.ObserveWorkIdUnlessFlagInstance, items);
        // Map yields one id per item, unlike the Choose above; this list is used only when
        // commitIdsRaw turns out empty.
        var watchIdMaterialized = ListModule.Map<Tuple<IrApiRound, bool, bool>, string>(ObserveWorkIdSelector.ObserveWorkIdSelectorInstance, items);
        var id = cmdId;
        var rounds = roundsRaw;
        var steps = stepsRaw;
        // An empty F# list has a null TailOrNull, so with no commit ids the watch ids are used
        // instead; duplicates go, then ordinal sort, e.g. ["b","a","b"] becomes ["a","b"].
        var compatibilityOrder = ListModule.SortWith<string>(cmp, ListModule.Distinct<string>(commitIdsRaw.TailOrNull == null ? watchIdMaterialized : commitIdsRaw));
        // ForAll is true and Exists false on an empty items list; the last flag is true exactly
        // when no rounds were chosen.
        return new DefaultCmdGroup(id, rounds, steps, compatibilityOrder, ListModule.ForAll<Tuple<IrApiRound, bool, bool>>(SecondFlagSelector.SecondFlagSelectorInstance, items), ListModule.Exists<Tuple<IrApiRound, bool, bool>>(RepeatDeclaredNotFlag.RepeatDeclaredNotFlagInstance, items), ListModule.Exists<Tuple<IrApiRound, bool, bool>>(RepeatDeclaredSelector.RepeatDeclaredSelectorInstance, items), roundsRaw.TailOrNull == null);
    }

    // ir: ControlProjectIr
    // cmdId: string
    // =>: Boolean
    public static bool isDropFeederCommandWork(ControlProjectIr ir, string cmdId)
    {
        // Seeding visited with cmdId means the start is counted in the exit check below; ordinal
        // comparison keeps ids that differ only in case apart.
        var visited = new HashSet<string>(StringComparer.Ordinal);
        var queue = new Queue<string>();
        if (visited.Add(cmdId))
        {
            queue.Enqueue(cmdId);
        }
        // Each id is enqueued at most once because HashSet.Add returns false on repeats, so cycles
        // in the edges still terminate.
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            // The whole edge list is rescanned for every dequeued id, so cost grows as visited ids
            // times edge groups.
            FSharpList<IrEdgeGroup> edgesNode = ir.Edges;
            while (edgesNode.TailOrNull != null)
            {
                IrEdgeGroup ed = edgesNode.HeadOrDefault;
                // Explicit-reset and self-cycle groups are never followed; a group qualifies when
                // the predicate built from current holds for any of its sources.
                if (ed.IsExplicitReset == false && ed.IsSelfCycle == false && ListModule.Exists<EndpointItem>(new LiveEndpointWithRef(current), ed.Sources))
                {
                    FSharpList<EndpointItem> targetsNode = ed.Targets;
                    while (targetsNode.TailOrNull != null)
                    {
                        EndpointItem t = targetsNode.HeadOrDefault;
                        // Exit-role targets are neither queued nor marked visited, so the walk
                        // never passes through them.
                        if (t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer) == false && visited.Add(t.Ref))
                        {
                            queue.Enqueue(t.Ref);
                        }
                        targetsNode = targetsNode.TailOrNull;
                    }
                }
                edgesNode = edgesNode.TailOrNull;
            }
        }
        // Checked over the visited set, which includes cmdId itself.
        var reachesExit = SeqModule.Exists<string>(new WorkHasExitPath(ir), visited);
        var feedsVisitedSource = ListModule.Exists<IrEdgeGroup>(new HasVisitedSource(visited), ir.Edges);
        // True only when no visited id satisfies WorkHasExitPath and at least one edge group
        // satisfies HasVisitedSource.
        return !reachesExit && feedsVisitedSource;
    }

    // ir: ControlProjectIr
    // w: IrWork
    // =>: Boolean
    internal static bool IsWorkOnActiveSystem(ControlProjectIr ir, IrWork w)
    {
        // Only language version "ds2/v2" restricts by system kind; any other version, including
        // null, counts every work as on the active system.
        if (string.Equals(ir.LanguageVersion, "ds2/v2"))
        {
            return w.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
        }
        return true;
    }

    // ir: ControlProjectIr
    // edgeTargets: FSharpSet<string>
    // edgeSources: string list
    // calledTargetIds: FSharpSet<string>
    // pool: IrWork list
    // =>: Map<int, FSharpSet<string>>
    internal static FSharpMap<int, FSharpSet<string>> SelectSeedWorkStates(ControlProjectIr ir, FSharpSet<string> edgeTargets, FSharpList<string> edgeSources, FSharpSet<string> calledTargetIds, FSharpList<IrWork> pool, Unit unitVar)
    {
        // The source list becomes a set for lookups inside the filter.
        var edgeSrcSet = new FSharpSet<string>(edgeSources);
        // Filter keeps pool order, so Head below is the earliest passing work.
        var nonSelfCmds = ListModule.Map<IrWork, string>(WorkIdSelector2.WorkIdSelectorInstance, ListModule.Filter<IrWork>(new EdgeSourceOnlyFilter(edgeTargets, edgeSrcSet), pool));
        var coreNonSelf = ListModule.Filter<string>(new NotCalledIdFilter(calledTargetIds), nonSelfCmds);
        // Ids absent from calledTargetIds are preferred; if that leaves nothing, all filtered ids
        // are used.
        var preferred = coreNonSelf.TailOrNull != null ? coreNonSelf : nonSelfCmds;
        if (preferred.TailOrNull != null)
        {
            return MapModule.OfList<int, FSharpSet<string>>(FSharpList<Tuple<int, FSharpSet<string>>>.Cons(Tuple.Create(0, SetModule.Singleton<string>(preferred.Head)), FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
        }
        // Second tier, reusing the variable for works that pass HasResolvedCallTargets.
        nonSelfCmds = ListModule.Map<IrWork, string>(WorkIdKeySelector.WorkIdKeySelectorInstance, ListModule.Filter<IrWork>(new HasResolvedCallTargets(ir), pool));
        if (nonSelfCmds.TailOrNull != null)
        {
            return MapModule.OfList<int, FSharpSet<string>>(FSharpList<Tuple<int, FSharpSet<string>>>.Cons(Tuple.Create(0, SetModule.Singleton<string>(nonSelfCmds.Head)), FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
        }
        var coreCmds = ListModule.Filter<IrWork>(new NotCalledTargetIdFilter(calledTargetIds), pool);
        // pool.Head throws on an empty list, so callers must pass a non-empty pool;
        // SelectEntryWorkStates returns early when its pool is empty.
        var fallback = coreCmds.TailOrNull != null ? coreCmds.Head : pool.Head;
        return MapModule.OfList<int, FSharpSet<string>>(FSharpList<Tuple<int, FSharpSet<string>>>.Cons(Tuple.Create(0, SetModule.Singleton<string>(fallback.Id)), FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
    }

    // ir: ControlProjectIr
    // edgeTargets: FSharpSet<string>
    // edgeSources: string list
    // calledTargetIds: FSharpSet<string>
    // =>: Map<int, FSharpSet<string>>
    internal static FSharpMap<int, FSharpSet<string>> SelectEntryWorkStates(ControlProjectIr ir, FSharpSet<string> edgeTargets, FSharpList<string> edgeSources, FSharpSet<string> calledTargetIds, Unit unitVar)
    {
        FSharpList<IrWork> pool;
        // Works are paired with their index and sorted by it; the sort is stable and indices
        // already ascend, so ir.Works order is kept.
        var indexed = ListModule.Map<Tuple<int, IrWork>, IrWork>(WorkFromIndexedPair.WorkFromIndexedPairInstance, ListModule.SortBy<Tuple<int, IrWork>, int>(IndexFromIndexedPair.IndexFromIndexedPairInstance, ListModule.MapIndexed<IrWork, Tuple<int, IrWork>>(IndexedWorkPairing.IndexedWorkPairingInstance, ir.Works)));
        // The first filter wins; the second filter over the same list is used only if the first
        // leaves nothing.
        var nonSelfCmdWorks0 = ListModule.Filter<IrWork>(ActivePendingWorkFilter.PendingWorkFilterInstance, indexed);
        if (nonSelfCmdWorks0.TailOrNull != null)
        {
            pool = nonSelfCmdWorks0;
        }
        else
        {
            pool = ListModule.Filter<IrWork>(NonOriginPendingFilter.NonOriginFilterInstance, indexed);
        }
        // An empty pool yields an empty map, which also keeps SelectSeedWorkStates from calling
        // Head on an empty list.
        if (pool.TailOrNull == null)
        {
            return MapModule.Empty<int, FSharpSet<string>>();
        }
        // The order of these ids decides which candidate is picked first.
        var bySource = CodegenEngine.getEntryWorkIds(ir);
        // Choose drops ids that FindWorkInPool does not resolve.
        var inputCmdIds = ListModule.Choose<string, IrWork>(new FindWorkInPool(pool), bySource);
        var preferredEntry = ListModule.Filter<IrWork>(new NotInCalledTargets(calledTargetIds), inputCmdIds);
        FSharpList<IrWork> candidates;
        // The first tier holds entry works that are not call targets, the second any entry work in
        // the pool.
        if (preferredEntry.TailOrNull != null)
        {
            candidates = preferredEntry;
        }
        else if (inputCmdIds.TailOrNull != null)
        {
            candidates = inputCmdIds;
        }
        else
        {
            // The third tier searches all indexed works rather than only the pool, again
            // preferring ids outside calledTargetIds.
            var anyByEntry = ListModule.Choose<string, IrWork>(new FindDeclSortedWork(indexed), bySource);
            var nonIfCmdWorks = ListModule.Filter<IrWork>(new NotInCalledTargetSet(calledTargetIds), anyByEntry);
            candidates = nonIfCmdWorks.TailOrNull != null ? nonIfCmdWorks : anyByEntry;
        }
        if (candidates.TailOrNull != null)
        {
            IrWork chosen = candidates.Head;
            return MapModule.OfList<int, FSharpSet<string>>(FSharpList<Tuple<int, FSharpSet<string>>>.Cons(Tuple.Create(0, SetModule.Singleton<string>(chosen.Id)), FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
        }
        // Null is how the F# unit value is passed from C#.
        return SelectSeedWorkStates(ir, edgeTargets, edgeSources, calledTargetIds, pool, null);
    }

    // ir: ControlProjectIr
    // =>: Map<int, FSharpSet<string>>
    internal static FSharpMap<int, FSharpSet<string>> ResolveStartStates(ControlProjectIr ir, Unit unitVar)
    {
        // Map.ofList keeps the last work when two share an id.
        var byId = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkIdPairing.WorkIdPairingInstance, ir.Works));
        FSharpFunc<IrWork, bool> nonSelfUnitLaneCommand = new WorkInScopePredicate(ir);
        // Reset groups are dropped from both targets and sources, while self-cycle groups are
        // dropped from targets only, in the next line.
        var nonSelfCommands = ListModule.Filter<IrEdgeGroup>(NotExplicitResetEdge.NotExplicitResetEdgeInstance, ir.Edges);
        var edgeTargets_deep = new FSharpSet<string>(ListModule.Collect<IrEdgeGroup, string>(TargetRefsSelector.TargetRefsSelectorInstance, ListModule.Filter<IrEdgeGroup>(NotSelfCycleEdge.NotSelfCycleEdgeInstance, nonSelfCommands)));
        var edgeSources_deep = ListModule.Collect<IrEdgeGroup, string>(SourceRefsSelector.SourceRefsSelectorInstance, nonSelfCommands);
        // Any match here makes the method return an empty map when no entry id is found.
        var cycleEdged = ListModule.Filter<string>(new PendingWorkTarget(ir, byId, edgeTargets_deep), edgeSources_deep);
        var nonSelfCmdWorks0 = ListModule.Filter<IrWork>(nonSelfUnitLaneCommand, ir.Works);
        // Call-target ids are collected only from works that pass WorkInScopePredicate.
        var calledTargetIds = new FSharpSet<string>(ListModule.Collect<IrWork, string>(new ResolvedCallSpecIds(ir), nonSelfCmdWorks0));
        var rawEntryIds = ListModule.Choose<string, IrWork>(new ActiveUnfinishedWork(byId), ir.ApiCommandWorkIds);
        FSharpOption<string> entryByDef;
        // Only the first default group is consulted; its command work id wins outright.
        var defaultGroup = ListModule.TryHead<DefaultCmdGroup>(defaultCommandGroups(ir));
        if (defaultGroup != null)
        {
            entryByDef = FSharpOption<string>.Some(defaultGroup.Value.commandWorkId);
        }
        else
        {
            // TryHead gives None, which is null in C#, when nothing survives the filter.
            var firstEntry = ListModule.TryHead<IrWork>(ListModule.SortWith<IrWork>(OrdinalWorkIdComparer.OrdinalWorkIdComparerInstance, ListModule.Filter<IrWork>(new UncalledWorkFilter(calledTargetIds), rawEntryIds)));
            entryByDef = firstEntry != null ? FSharpOption<string>.Some(firstEntry.Value.Id) : null;
        }
        if (entryByDef != null)
        {
            return MapModule.OfList<int, FSharpSet<string>>(FSharpList<Tuple<int, FSharpSet<string>>>.Cons(Tuple.Create(0, SetModule.Singleton<string>(entryByDef.Value)), FSharpList<Tuple<int, FSharpSet<string>>>.Empty));
        }
        // With no entry id and some cycle-edged sources, no start state is chosen.
        if (cycleEdged.TailOrNull != null)
        {
            return MapModule.Empty<int, FSharpSet<string>>();
        }
        return SelectEntryWorkStates(ir, edgeTargets_deep, edgeSources_deep, calledTargetIds, null);
    }

    internal static Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>> initProductWorkTokenState(ControlProjectIr ir, GuardEnvironment guardEnv, string prodName)
    {
        var declaredFields = ClosedInitialGuard.productDeclaredFieldSet(ir, prodName);
        var rawInitial = ClosedInitialGuard.productRawFieldInitialMap(ir, prodName);
        var guardInitial = ClosedInitialGuard.productFieldInitialMap(guardEnv, prodName);
        // The fold starts from the guard-derived map and applies the RemoveUnmatchedTokens step,
        // which holds rawInitial, once per declared field.
        var tokenFields = SetModule.Fold<string, FSharpMap<string, ScalarValue>>(new RemoveUnmatchedTokens(rawInitial), guardInitial, declaredFields);
        // The pair is the folded field map followed by the declared field set.
        return Tuple.Create(tokenFields, declaredFields);
    }

    internal static FSharpOption<int> selectRepresentativeSourceIndex(FSharpMap<string, int> flowExitSpecs, FSharpFunc<string, int> tokOf, FSharpFunc<string, int> specOf, IrEdgeGroup ed, FSharpList<EndpointItem> sortedSrcs)
    {
        // The exit spec comes from the first filtered target that FlowExitSpecLookup resolves; it
        // is None if none resolves.
        var exitSpec = ListModule.TryPick<EndpointItem, int>(new FlowExitSpecLookup(flowExitSpecs), ListModule.Filter<EndpointItem>(NonExitEndpointFilter.NonExitEndpointFilterInstance, ed.Targets));
        // Indices record each source's position in the ref-sorted list, which is the value
        // returned.
        var indexedSources = ListModule.MapIndexed<EndpointItem, Tuple<int, EndpointItem>>(IndexedEndpointPairer.IndexedEndpointPairerInstance, sortedSrcs);
        // SortBy is stable, so sources with equal rank keep their ref order.
        var ranked = ListModule.SortBy<Tuple<int, int, int>, Tuple<int, int, int>>(new SpecMatchFlagMapper(exitSpec), ListModule.Choose<Tuple<int, EndpointItem>, Tuple<int, int, int>>(new TokenSpecTripleSelector(tokOf, specOf), indexedSources));
        var best = ListModule.TryHead<Tuple<int, int, int>>(ranked);
        if (best == null)
        {
            return null;
        }
        // Item1 of the best triple is the position in sortedSrcs.
        return FSharpOption<int>.Some(best.Value.Item1);
    }

    internal static Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>> edgeCandidateTokenState(FSharpMap<string, int> flowExitSpecs, IrEdgeGroup ed, FSharpFunc<string, int> tokOf, FSharpFunc<string, int> specOf, FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf, FSharpFunc<string, FSharpSet<string>> ownOf, FSharpFunc<string, FSharpSet<string>> wmOf)
    {
        var nonDropSources = ListModule.Filter<EndpointItem>(NonDropEndpointFilter.NonDropEndpointFilterInstance, ed.Sources);
        // If filtering removes every source, all sources are used; sorting by ref key makes the
        // order independent of declaration.
        var sortedSrcs = ListModule.SortBy<EndpointItem, string>(EndpointRefKeySelector.EndpointRefKeySelectorInstance, nonDropSources.TailOrNull == null ? ed.Sources : nonDropSources);
        if (sortedSrcs.TailOrNull == null)
        {
            // A group with no sources yields an empty field map and an empty set.
            return Tuple.Create(MapModule.Empty<string, ScalarValue>(), SetModule.Empty<string>());
        }
        return mergeEdgeSourceTokenState(flowExitSpecs, ed, tokOf, specOf, tfOf, ownOf, wmOf, sortedSrcs, null);
    }
}
