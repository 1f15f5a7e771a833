/*
 * Defines the F# function objects that the runtime engine passes to list, map and set functions:
 * selectors and filters over edge groups, endpoints and string pairs, the rewind-cone computation
 * for an API round, and predicates for dead self-loop commands, overdue in-flight rounds, call
 * guards and before/after state stability. Stateless helpers are shared through a static Instance
 * field, while closures keep their captured maps, sets and state in public fields set once by the
 * constructor. Several objects build others as they run: DeadSelfLoopCmdPredicate uses
 * SeenRestartKeyCheck, EdgeGroupWorkFilter uses the ref matchers, ConeEdgeIdSelector uses the cone
 * matchers, and CallGuardPredicate uses ActivatedSlotPredicate. The rewind cone is the set of
 * works found both by walking forward from a round's observe work and backward from its command
 * work.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class KeyedPairListMapper
            : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
        {
            /// <summary>
            /// Keeps the key and replaces its pair list with the list that
            /// PairSecondKeySelector.Instance makes from it. ListModule.Map keeps the pair order,
            /// and an empty list stays empty.
            /// </summary>
            public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
            {
                var key = tupledArg.Item1;
                var pairs = tupledArg.Item2;
                return new Tuple<string, FSharpList<string>>(
                    key,
                    ListModule.Map<Tuple<string, string>, string>(PairSecondKeySelector.Instance, pairs));
            }

            internal static readonly KeyedPairListMapper Instance = new KeyedPairListMapper();
        }

        /// <summary>
        /// Returns the first string of a pair. It holds no state, so the one shared Instance is
        /// reused.
        /// </summary>
        internal sealed class FirstItemSelector6 : FSharpFunc<Tuple<string, string>, string>
        {
            internal FirstItemSelector6()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly FirstItemSelector6 Instance = new FirstItemSelector6();
        }

        internal sealed partial class EdgeEndpointPairsSelector : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
        {
            internal EdgeEndpointPairsSelector()
            {
            }

            internal static readonly EdgeEndpointPairsSelector Instance = new EdgeEndpointPairsSelector();
            /// <summary>Every source of the group paired with every target that is not an exit.</summary>
            public override global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> Invoke(global::Melronor.Ir.IrEdgeGroup ed)
            {
                // Pairs go into a mutable list first and are turned into an F# list at the end.
                // The order is sources outer, targets inner: sources [a, b] with targets [x,
                // exitTarget] give [(a, x), (b, x)].
                var pairs = new global::System.Collections.Generic.List<global::System.Tuple<string, string>>();
                // The count is sources times non-exit targets. An empty Sources list, or targets
                // that are all exits, gives an empty list.
                foreach (global::Melronor.Core.EndpointItem s in ed.Sources)
                    foreach (global::Melronor.Core.EndpointItem t in ed.Targets)
                        if (!RuntimeEngine.IsExitFilter.Shared.Invoke(t)) pairs.Add(global::System.Tuple.Create(s.Ref, t.Ref));
                return global::Microsoft.FSharp.Collections.ListModule.OfSeq(pairs);
            }
        }

        /// <summary>
        /// Accepts only edge groups that are neither explicit resets nor self cycles. A self-cycle
        /// group that is not an explicit reset is rejected here and is exactly what
        /// SelfCycleNonResetFilter accepts.
        /// </summary>
        internal sealed class ActiveEdgeFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            internal ActiveEdgeFilter()
            {
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                return !e.IsExplicitReset && !e.IsSelfCycle;
            }

            internal static readonly ActiveEdgeFilter Instance = new ActiveEdgeFilter();
        }

        /// <summary>
        /// Maps a round to ((system, api), cone). The three captured maps are read and never
        /// changed.
        /// </summary>
        internal sealed class RewindConeCalculator : FSharpFunc<IrApiRound, Tuple<Tuple<string, string>, FSharpSet<string>>>
        {
            public FSharpMap<Tuple<string, string>, bool> potentialRewind;
            public FSharpMap<string, FSharpList<string>> causalForwardAdj;
            public FSharpMap<string, FSharpList<string>> causalBackwardAdj;

            internal RewindConeCalculator(
                FSharpMap<Tuple<string, string>, bool> potentialRewind,
                FSharpMap<string, FSharpList<string>> causalForwardAdj,
                FSharpMap<string, FSharpList<string>> causalBackwardAdj)
            {
                this.potentialRewind = potentialRewind;
                this.causalForwardAdj = causalForwardAdj;
                this.causalBackwardAdj = causalBackwardAdj;
            }

            public override Tuple<Tuple<string, string>, FSharpSet<string>> Invoke(IrApiRound r)
            {
                // The (SystemName, ApiName) key matches the key shape of potentialRewind and is
                // also the key of the result.
                var key = new Tuple<string, string>(r.SystemName, r.ApiName);
                var rewindFlag = MapModule.TryFind(key, potentialRewind);
                // A key missing from potentialRewind gives a null option and is treated the same
                // as an explicit false.
                var isRewind = rewindFlag != null && rewindFlag.Value;
                if (!isRewind)
                {
                    // Rounds that cannot rewind still produce an entry with an empty set, so each
                    // round yields exactly one pair.
                    return new Tuple<Tuple<string, string>, FSharpSet<string>>(key, SetModule.Empty<string>());
                }

                // The forward walk starts from the successors of the observe work. A work with no
                // adjacency entry starts from an empty list.
                var forwardStart = MapModule.TryFind(r.ObserveWorkId, causalForwardAdj);
                var forward = ReachableFrom(
                    causalForwardAdj,
                    forwardStart != null ? forwardStart.Value : FSharpList<string>.Empty);

                // The backward walk starts from the predecessors of the command work in the
                // reversed adjacency.
                var backwardStart = MapModule.TryFind(r.CommandWorkId, causalBackwardAdj);
                var backward = ReachableFrom(
                    causalBackwardAdj,
                    backwardStart != null ? backwardStart.Value : FSharpList<string>.Empty);

                // Keeps only works found by both walks. If the forward walk from observe O reaches
                // {A, B, C} and the backward walk from command C reaches {A, O}, the intersection
                // is {A}.
                var cone = SetModule.Intersect(new FSharpSet<string>(forward), new FSharpSet<string>(backward))
                    .Remove(r.CommandWorkId)
                    .Remove(r.ObserveWorkId);
                return new Tuple<Tuple<string, string>, FSharpSet<string>>(key, cone);
            }
        }

        /// <summary>
        /// Uses the same rewind gate as RewindConeCalculator, but leaves the cone to
        /// BuildCausalScope.
        /// </summary>
        internal sealed class RewindConeSelector : FSharpFunc<IrApiRound, Tuple<Tuple<string, string>, FSharpSet<string>>>
        {
            public FSharpMap<Tuple<string, string>, bool> potentialRewind;
            public FSharpMap<string, FSharpList<string>> causalForwardAdj;
            public FSharpMap<string, FSharpList<string>> causalBackwardAdj;

            internal RewindConeSelector(
                FSharpMap<Tuple<string, string>, bool> potentialRewind,
                FSharpMap<string, FSharpList<string>> causalForwardAdj,
                FSharpMap<string, FSharpList<string>> causalBackwardAdj)
            {
                this.potentialRewind = potentialRewind;
                this.causalForwardAdj = causalForwardAdj;
                this.causalBackwardAdj = causalBackwardAdj;
            }

            public override Tuple<Tuple<string, string>, FSharpSet<string>> Invoke(IrApiRound r)
            {
                var key = new Tuple<string, string>(r.SystemName, r.ApiName);
                var rewindFlag = MapModule.TryFind(key, potentialRewind);
                var isRewind = rewindFlag != null && rewindFlag.Value;
                if (!isRewind)
                {
                    return new Tuple<Tuple<string, string>, FSharpSet<string>>(key, SetModule.Empty<string>());
                }
                // The round, its key and null for the last argument go to BuildCausalScope, which
                // returns the final pair.
                return BuildCausalScope(causalForwardAdj, causalBackwardAdj, r, key, null);
            }
        }

        /// <summary>
        /// Pairs each edge group with its own EdgeIndex, so a list of groups can be keyed by index.
        /// </summary>
        internal sealed class EdgeIndexPairer : FSharpFunc<IrEdgeGroup, Tuple<int, IrEdgeGroup>>
        {
            internal EdgeIndexPairer()
            {
            }

            public override Tuple<int, IrEdgeGroup> Invoke(IrEdgeGroup e)
            {
                return new Tuple<int, IrEdgeGroup>(e.EdgeIndex, e);
            }

            internal static readonly EdgeIndexPairer Instance = new EdgeIndexPairer();
        }

        /// <summary>
        /// Maps a work to (work id, resolved call specs). CallGuardPredicate reads each triple as
        /// (spec, target work id, prerequisite call indices).
        /// </summary>
        internal sealed class WorkCallSpecResolver
            : FSharpFunc<IrWork, Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>>
        {
            public ControlProjectIr ir;

            internal WorkCallSpecResolver(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> Invoke(IrWork w)
            {
                return new Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>(
                    w.Id,
                    CodegenEngine.resolveCallSpecs(ir, w));
            }
        }

        internal sealed class EndpointRefSelector9 : FSharpFunc<EndpointItem, string>
        {
            internal EndpointRefSelector9()
            {
            }

            public override string Invoke(EndpointItem s)
            {
                return s.Ref;
            }

            internal static readonly EndpointRefSelector9 Instance = new EndpointRefSelector9();
        }

        /// <summary>
        /// Lists the Ref of each source endpoint, in source order.
        /// </summary>
        internal sealed class SourceRefsSelector2 : FSharpFunc<IrEdgeGroup, FSharpList<string>>
        {
            internal SourceRefsSelector2()
            {
            }

            public override FSharpList<string> Invoke(IrEdgeGroup e)
            {
                return ListModule.Map<EndpointItem, string>(EndpointRefSelector9.Instance, e.Sources);
            }

            internal static readonly SourceRefsSelector2 Instance = new SourceRefsSelector2();
        }

        /// <summary>
        /// Accepts self-cycle edge groups unless they are explicit resets.
        /// </summary>
        internal sealed class SelfCycleNonResetFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            internal SelfCycleNonResetFilter()
            {
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                return e.IsSelfCycle && !e.IsExplicitReset;
            }

            internal static readonly SelfCycleNonResetFilter Instance = new SelfCycleNonResetFilter();
        }

        /// <summary>
        /// Holds when the round's (system, api) pair was recorded as a seen self restart. Tuple
        /// equality is structural, so a freshly built tuple matches a stored one.
        /// </summary>
        internal sealed class SeenRestartKeyCheck : FSharpFunc<IrApiRound, bool>
        {
            public HashSet<Tuple<string, string>> seenSelfRestartKeys;

            internal SeenRestartKeyCheck(HashSet<Tuple<string, string>> seenSelfRestartKeys)
            {
                this.seenSelfRestartKeys = seenSelfRestartKeys;
            }

            public override bool Invoke(IrApiRound r)
            {
                return seenSelfRestartKeys.Contains(new Tuple<string, string>(r.SystemName, r.ApiName));
            }
        }

        internal sealed class DeadSelfLoopCmdPredicate : FSharpFunc<DefaultCmdGroup, bool>
        {
            public HashSet<string> expandedDeadSelfLoopCmds;
            public HashSet<Tuple<string, string>> seenSelfRestartKeys;
            /// <summary>
            /// incompleteCmds is an F# ref cell, and its contents are read on each call, so a
            /// replacement made by its owner between calls is seen.
            /// </summary>
            public FSharpRef<FSharpSet<string>> incompleteCmds;

            internal DeadSelfLoopCmdPredicate(
                HashSet<string> expandedDeadSelfLoopCmds,
                HashSet<Tuple<string, string>> seenSelfRestartKeys,
                FSharpRef<FSharpSet<string>> incompleteCmds)
            {
                this.expandedDeadSelfLoopCmds = expandedDeadSelfLoopCmds;
                this.seenSelfRestartKeys = seenSelfRestartKeys;
                this.incompleteCmds = incompleteCmds;
            }

            public override bool Invoke(DefaultCmdGroup g)
            {
                // All four conditions must hold: every round self-loops, a repeat is declared, and
                // the command is neither already expanded nor incomplete.
                if (g.allSelfLooping && g.anyRepeatDeclared
                    && !expandedDeadSelfLoopCmds.Contains(g.commandWorkId)
                    && !incompleteCmds.contents.Contains(g.commandWorkId))
                {
                    // True only when none of the tokenless APIs has a seen restart key. An empty
                    // tokenlessApis list makes Exists false, so the result is true.
                    return !ListModule.Exists<IrApiRound>(new SeenRestartKeyCheck(seenSelfRestartKeys), g.tokenlessApis);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the second string of a pair, shared through one Instance.
        /// </summary>
        internal sealed class SecondItemSelector2 : FSharpFunc<Tuple<string, string>, string>
        {
            internal SecondItemSelector2()
            {
            }

            public override string Invoke(Tuple<string, string> tupledArg)
            {
                return tupledArg.Item2;
            }

            internal static readonly SecondItemSelector2 Instance = new SecondItemSelector2();
        }

        /// <summary>
        /// A two-argument closure for map filtering that keeps entries whose key is later than the
        /// captured scan and whose set is not empty.
        /// </summary>
        internal sealed class ScanMatchFilter : OptimizedClosures.FSharpFunc<int, FSharpSet<string>, bool>
        {
            public int scan;

            internal ScanMatchFilter(int scan)
            {
                this.scan = scan;
            }

            public override bool Invoke(int k, FSharpSet<string> v)
            {
                // With scan 10: (11, {a}) passes, (10, {a}) fails because the test is strict, and
                // (12, {}) fails because the set is empty.
                return k > scan && !v.IsEmpty;
            }
        }

        internal sealed partial class InFlightRoundFilter : OptimizedClosures.FSharpFunc<Tuple<string, string>, int, bool>
        {
            public ControlProjectIr ir;
            public FSharpMap<Tuple<string, string>, IrApiRound> roundByKey;
            public FSharpMap<string, IrWork> worksByIdForWatch;
            public List<ApiRoundRecord> roundLog;
            public int scan;

            internal InFlightRoundFilter(
                ControlProjectIr ir,
                FSharpMap<Tuple<string, string>, IrApiRound> roundByKey,
                FSharpMap<string, IrWork> worksByIdForWatch,
                List<ApiRoundRecord> roundLog,
                int scan)
            {
                this.ir = ir;
                this.roundByKey = roundByKey;
                this.worksByIdForWatch = worksByIdForWatch;
                this.roundLog = roundLog;
                this.scan = scan;
            }

            /// <summary>
            /// An in-flight round (keyed by system and api, valued by its roundLog index) counts
            /// when the scans since it was accepted, in milliseconds, exceed its watchdog budget;
            /// the same test as RoundOverdueTest.
            /// </summary>
            public override bool Invoke(Tuple<string, string> key, int logIndex)
            {
                // Elapsed scans are multiplied by the scan period and compared strictly with the
                // budget. With scan 50, acceptedScanCount 40 and ScanPeriodMs 10, elapsed is 100
                // ms, so a budget of 100 does not count and 99 does. A key missing from roundByKey
                // makes the F# map indexer throw.
                return (scan - roundLog[logIndex].acceptedScanCount) * ir.ScanPeriodMs > ComputeWatchdogBudgetMs(ir, worksByIdForWatch, roundByKey[key]);
            }
        }

        /// <summary>
        /// Matches a target endpoint whose Ref equals the captured work id by ordinal string
        /// comparison.
        /// </summary>
        internal sealed class TargetRefMatcher : FSharpFunc<EndpointItem, bool>
        {
            public string wid;

            internal TargetRefMatcher(string wid)
            {
                this.wid = wid;
            }

            public override bool Invoke(EndpointItem t)
            {
                return string.Equals(t.Ref, wid);
            }
        }

        /// <summary>
        /// Matches a source endpoint whose Ref equals the captured work id.
        /// </summary>
        internal sealed class SourceRefMatcher : FSharpFunc<EndpointItem, bool>
        {
            public string wid;

            internal SourceRefMatcher(string wid)
            {
                this.wid = wid;
            }

            public override bool Invoke(EndpointItem src)
            {
                return string.Equals(src.Ref, wid);
            }
        }

        /// <summary>
        /// Selects edge groups that either reset the captured work or carry a transfer out of it.
        /// </summary>
        internal sealed class EdgeGroupWorkFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            public string wid;

            internal EdgeGroupWorkFilter(string wid)
            {
                this.wid = wid;
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                // Either reset flag counts, but only when the work is among the targets.
                var resetsWork = (e.IsReset || e.IsExplicitReset)
                    && ListModule.Exists<EndpointItem>(new TargetRefMatcher(wid), e.Targets);
                // The reset test comes first, so a group that is both a reset and a transfer is
                // accepted through its targets even when the work is not a source.
                if (resetsWork)
                {
                    return true;
                }
                // Self-cycle transfers are excluded, and a non-transfer non-reset group is never
                // selected.
                if (e.IsTransfer && !e.IsSelfCycle)
                {
                    return ListModule.Exists<EndpointItem>(new SourceRefMatcher(wid), e.Sources);
                }
                return false;
            }
        }

        internal sealed class ConeSourceMatcher : FSharpFunc<EndpointItem, bool>
        {
            public FSharpSet<string> coneWorks;

            internal ConeSourceMatcher(FSharpSet<string> coneWorks)
            {
                this.coneWorks = coneWorks;
            }

            public override bool Invoke(EndpointItem s)
            {
                return coneWorks.Contains(s.Ref);
            }
        }

        internal sealed class ConeTargetMatcher : FSharpFunc<EndpointItem, bool>
        {
            public FSharpSet<string> coneWorks;

            internal ConeTargetMatcher(FSharpSet<string> coneWorks)
            {
                this.coneWorks = coneWorks;
            }

            public override bool Invoke(EndpointItem t)
            {
                return coneWorks.Contains(t.Ref);
            }
        }

        /// <summary>
        /// Gives Some EdgeIndex for a group that touches the cone on either side and None
        /// otherwise, which suits ListModule.Choose.
        /// </summary>
        internal sealed class ConeEdgeIdSelector : FSharpFunc<IrEdgeGroup, FSharpOption<int>>
        {
            public FSharpSet<string> coneWorks;

            internal ConeEdgeIdSelector(FSharpSet<string> coneWorks)
            {
                this.coneWorks = coneWorks;
            }

            public override FSharpOption<int> Invoke(IrEdgeGroup e)
            {
                // Sources are checked first. Targets are only scanned when no source lies in the
                // cone.
                if (ListModule.Exists<EndpointItem>(new ConeSourceMatcher(coneWorks), e.Sources)
                    || ListModule.Exists<EndpointItem>(new ConeTargetMatcher(coneWorks), e.Targets))
                {
                    return FSharpOption<int>.Some(e.EdgeIndex);
                }
                return null;
            }
        }

        /// <summary>
        /// A work counts as stable when its entries in works, workTokenFields, workTokenOwned and
        /// workWriteMask compare equal between the two states.
        /// </summary>
        internal sealed class ConeWorkStableCheck : FSharpFunc<string, bool>
        {
            public ScanState Before;
            public ScanState After;

            internal ConeWorkStableCheck(ScanState before, ScanState after)
            {
                Before = before;
                After = after;
            }

            public override bool Invoke(string wid)
            {
                // Options are compared structurally, so a work absent from both maps counts as
                // equal, but present in one and absent in the other does not. The checks stop at
                // the first difference.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                        MapModule.TryFind(wid, Before.works),
                        MapModule.TryFind(wid, After.works))
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                        MapModule.TryFind(wid, Before.workTokenFields),
                        MapModule.TryFind(wid, After.workTokenFields))
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                        MapModule.TryFind(wid, Before.workTokenOwned),
                        MapModule.TryFind(wid, After.workTokenOwned)))
                {
                    return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                        MapModule.TryFind(wid, Before.workWriteMask),
                        MapModule.TryFind(wid, After.workWriteMask));
                }
                return false;
            }
        }

        /// <summary>
        /// An edge counts as stable when its edgeConsumed entry, or its absence, is the same in
        /// both states.
        /// </summary>
        internal sealed class ConeEdgeStableCheck : FSharpFunc<int, bool>
        {
            public ScanState Before;
            public ScanState After;

            internal ConeEdgeStableCheck(ScanState before, ScanState after)
            {
                Before = before;
                After = after;
            }

            public override bool Invoke(int eid)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                    MapModule.TryFind(eid, Before.edgeConsumed),
                    MapModule.TryFind(eid, After.edgeConsumed));
            }
        }

        /// <summary>
        /// Holds for a call slot whose phase value is 2. An index past the end of callPhasesValues
        /// gives false instead of throwing.
        /// </summary>
        internal sealed class ActivatedSlotPredicate : FSharpFunc<int, bool>
        {
            public WorkRuntimeState WorkState;

            internal ActivatedSlotPredicate(WorkRuntimeState workState)
            {
                WorkState = workState;
            }

            public override bool Invoke(int p)
            {
                return p < WorkState.callPhasesValues.Length && WorkState.callPhasesValues[p] == 2;
            }
        }

        /// <summary>
        /// Decides whether call number index may be started, given the call phases of its own work
        /// and the phases of the other works in state.
        /// </summary>
        internal sealed class CallGuardPredicate
            : FSharpFunc<Tuple<int, Tuple<IrCallSpec, string, FSharpList<int>>>, bool>
        {
            public ControlProjectIr ir;
            public ScanState state;
            public IrWork w;
            public WorkRuntimeState ws;

            internal CallGuardPredicate(ControlProjectIr ir, ScanState state, IrWork w, WorkRuntimeState ws)
            {
                this.ir = ir;
                this.state = state;
                this.w = w;
                this.ws = ws;
            }

            public override bool Invoke(Tuple<int, Tuple<IrCallSpec, string, FSharpList<int>>> tupledArg)
            {
                var index = tupledArg.Item1;
                var resolved = tupledArg.Item2;
                var targetId = resolved.Item2;
                var prerequisites = resolved.Item3;
                var spec = resolved.Item1;
                // This is evaluated before the range check, so it runs even for an out-of-range
                // index. An empty prerequisite list makes ForAll true.
                var prerequisitesActive = ListModule.ForAll<int>(new ActivatedSlotPredicate(ws), prerequisites);
                // The slot must exist and not already be 2, all prerequisites must be 2, and the
                // target work must be present in state.works. If any condition fails, the result
                // is false.
                if (index < ws.callPhasesValues.Length
                    && ws.callPhasesValues[index] != 2
                    && prerequisitesActive
                    && state.works.ContainsKey(targetId))
                {
                    var phase = state.works[targetId].phaseValue;
                    // Only a target in Phase.Finish qualifies, and only when the spec does not
                    // reuse a completed target. The last word belongs to
                    // CodegenEngine.callGuardAllowed.
                    if (phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer) && !spec.ReuseCompleted)
                    {
                        return CodegenEngine.callGuardAllowed(ir, w, spec);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Matches a source endpoint whose Ref equals the captured work's Id.
        /// </summary>
        internal sealed class WorkSourceMatcher : FSharpFunc<EndpointItem, bool>
        {
            public IrWork w;

            internal WorkSourceMatcher(IrWork w)
            {
                this.w = w;
            }

            public override bool Invoke(EndpointItem source)
            {
                return string.Equals(source.Ref, w.Id);
            }
        }

        internal sealed partial class PendingEndpointFilter : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// The constructor only stores these four values, and neither state nor the maps are
            /// copied here.
            /// </summary>
            public ControlProjectIr ir;
            public FSharpMap<string, IrWork> worksByIdForWatch;
            public FSharpSet<string> selfCycleTargets;
            public ScanState state;

            internal PendingEndpointFilter(
                ControlProjectIr ir,
                FSharpMap<string, IrWork> worksByIdForWatch,
                FSharpSet<string> selfCycleTargets,
                ScanState state)
            {
                this.ir = ir;
                this.worksByIdForWatch = worksByIdForWatch;
                this.selfCycleTargets = selfCycleTargets;
                this.state = state;
            }
        }
    }
}
