/*
 * Supplies the small predicate, selector and comparer function objects that the runtime engine
 * hands to F# list, set and map operations. They are used to pick API rounds, walk edge groups and
 * order works and default command groups. Most act on one of three shapes: a (round, flag, flag)
 * tuple, an EndpointItem with its Ref and Role, or an IrEdgeGroup with Sources and Targets lists.
 * Stateless ones expose one shared static instance, while ones that need context, such as a work
 * id, a visited set or the project IR, keep it in fields set by their constructor. WorkHasExitPath
 * composes several of them: it filters edges with HasSourceEndpoint, then tests the survivors with
 * HasExitTargetFromSource, which builds LiveEndpointForWork and uses IsExitEndpoint.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class RoundIfFlaggedSelector : FSharpFunc<Tuple<IrApiRound, bool, bool>, FSharpOption<IrApiRound>>
        {
            /// <summary>
            /// Works as a choose function: the round passes through only when the third tuple flag
            /// is set. Null is the F# None, so rounds whose third flag is false are dropped from
            /// the result.
            /// </summary>
            public override FSharpOption<IrApiRound> Invoke(Tuple<IrApiRound, bool, bool> t)
            {
                return t.Item3 ? FSharpOption<IrApiRound>.Some(t.Item1) : null;
            }

            /// <summary>
            /// The selector holds no state, so this one shared object serves every call.
            /// </summary>
            internal static readonly RoundIfFlaggedSelector RoundIfFlaggedInstance = new RoundIfFlaggedSelector();
        }

        /// <summary>
        /// Mirrors RoundIfFlaggedSelector but keys on the second flag and yields the round's
        /// ObserveWorkId instead of the round. A true second flag gives None and a false one gives
        /// Some id, so for (r1, false, _) and (r2, true, _) only r1's id survives.
        /// </summary>
        [Serializable]
        internal sealed class ObserveWorkIdUnlessFlag : FSharpFunc<Tuple<IrApiRound, bool, bool>, FSharpOption<string>>
        {
            internal ObserveWorkIdUnlessFlag()
            {
            }

            public override FSharpOption<string> Invoke(Tuple<IrApiRound, bool, bool> t)
            {
                return t.Item2 ? null : FSharpOption<string>.Some(t.Item1.ObserveWorkId);
            }

            internal static readonly ObserveWorkIdUnlessFlag ObserveWorkIdUnlessFlagInstance = new ObserveWorkIdUnlessFlag();
        }

        /// <summary>
        /// Projects a tuple to its round's ObserveWorkId whatever either flag holds.
        /// </summary>
        [Serializable]
        internal sealed class ObserveWorkIdSelector : FSharpFunc<Tuple<IrApiRound, bool, bool>, string>
        {
            internal ObserveWorkIdSelector()
            {
            }

            public override string Invoke(Tuple<IrApiRound, bool, bool> t)
            {
                return t.Item1.ObserveWorkId;
            }

            internal static readonly ObserveWorkIdSelector ObserveWorkIdSelectorInstance = new ObserveWorkIdSelector();
        }

        /// <summary>
        /// Reads the second flag alone, for use as a filter or partition key over round tuples.
        /// </summary>
        [Serializable]
        internal sealed class SecondFlagSelector : FSharpFunc<Tuple<IrApiRound, bool, bool>, bool>
        {
            internal SecondFlagSelector()
            {
            }

            public override bool Invoke(Tuple<IrApiRound, bool, bool> t)
            {
                return t.Item2;
            }

            internal static readonly SecondFlagSelector SecondFlagSelectorInstance = new SecondFlagSelector();
        }

        /// <summary>
        /// True only for rounds that declare a repeat and whose second flag is false. A tuple (r,
        /// true, _) is rejected even when r has RepeatDeclared set.
        /// </summary>
        [Serializable]
        internal sealed class RepeatDeclaredNotFlag : FSharpFunc<Tuple<IrApiRound, bool, bool>, bool>
        {
            internal RepeatDeclaredNotFlag()
            {
            }

            public override bool Invoke(Tuple<IrApiRound, bool, bool> t)
            {
                return t.Item1.RepeatDeclared && !t.Item2;
            }

            internal static readonly RepeatDeclaredNotFlag RepeatDeclaredNotFlagInstance = new RepeatDeclaredNotFlag();
        }

        /// <summary>
        /// Unlike RepeatDeclaredNotFlag, this ignores both flags and tests RepeatDeclared alone.
        /// </summary>
        [Serializable]
        internal sealed class RepeatDeclaredSelector : FSharpFunc<Tuple<IrApiRound, bool, bool>, bool>
        {
            internal RepeatDeclaredSelector()
            {
            }

            public override bool Invoke(Tuple<IrApiRound, bool, bool> t)
            {
                return t.Item1.RepeatDeclared;
            }

            internal static readonly RepeatDeclaredSelector RepeatDeclaredSelectorInstance = new RepeatDeclaredSelector();
        }

        /// <summary>
        /// Matches an endpoint that refers to the captured id cur and whose role is anything but
        /// DropRole. The id check is the ordinal, case-sensitive static string.Equals, so a null
        /// Ref matches only a null cur.
        /// </summary>
        [Serializable]
        internal sealed class LiveEndpointWithRef : FSharpFunc<EndpointItem, bool>
        {
            public string cur;

            internal LiveEndpointWithRef(string cur)
            {
                this.cur = cur;
            }

            public override bool Invoke(EndpointItem s)
            {
                // The role is compared with F# structural equality against the DropRole case.
                return string.Equals(s.Ref, cur)
                    && !s.Role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Matches by Ref alone, with no role check, so drop-role endpoints count too.
        /// HasSourceEndpoint relies on this to find every group that names the work as a source.
        /// </summary>
        [Serializable]
        internal sealed class EndpointRefMatches : FSharpFunc<EndpointItem, bool>
        {
            public string WorkId;

            internal EndpointRefMatches(string workId)
            {
                WorkId = workId;
            }

            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, WorkId);
            }
        }

        /// <summary>
        /// Picks edge groups that list wid among their sources, skipping explicit-reset and
        /// self-cycle groups. It builds a new EndpointRefMatches for each group it tests.
        /// </summary>
        [Serializable]
        internal sealed class HasSourceEndpoint : FSharpFunc<IrEdgeGroup, bool>
        {
            public string wid;

            internal HasSourceEndpoint(string wid)
            {
                this.wid = wid;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                return !ed.IsExplicitReset && !ed.IsSelfCycle
                    && ListModule.Exists<EndpointItem>(new EndpointRefMatches(wid), ed.Sources);
            }
        }

        /// <summary>
        /// Applies the same test as LiveEndpointWithRef, with the captured id held in wid.
        /// HasExitTargetFromSource builds one of these for each edge group it checks.
        /// </summary>
        [Serializable]
        internal sealed class LiveEndpointForWork : FSharpFunc<EndpointItem, bool>
        {
            public string wid;

            internal LiveEndpointForWork(string wid)
            {
                this.wid = wid;
            }

            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, wid)
                    && !s.Role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Stateless test for ExitRole, applied to target endpoints.
        /// </summary>
        [Serializable]
        internal sealed class IsExitEndpoint : FSharpFunc<EndpointItem, bool>
        {
            internal IsExitEndpoint()
            {
            }

            public override bool Invoke(EndpointItem t)
            {
                return t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly IsExitEndpoint IsExitEndpointInstance = new IsExitEndpoint();
        }

        /// <summary>
        /// True when the group has wid as a non-drop source and at least one target with ExitRole.
        /// The two checks are independent, so the exit target is tied to that source only by
        /// sharing the group. Reset and self-cycle groups are not skipped here; WorkHasExitPath
        /// only hands over groups that HasSourceEndpoint already kept.
        /// </summary>
        [Serializable]
        internal sealed class HasExitTargetFromSource : FSharpFunc<IrEdgeGroup, bool>
        {
            public string wid;

            internal HasExitTargetFromSource(string wid)
            {
                this.wid = wid;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                return ListModule.Exists<EndpointItem>(new LiveEndpointForWork(wid), ed.Sources)
                    && ListModule.Exists<EndpointItem>(IsExitEndpoint.IsExitEndpointInstance, ed.Targets);
            }
        }

        /// <summary>
        /// Decides, for one work id, whether the work's outgoing edge groups reach an exit target,
        /// using the IR's Edges list.
        /// </summary>
        [Serializable]
        internal sealed class WorkHasExitPath : FSharpFunc<string, bool>
        {
            public ControlProjectIr ir;

            internal WorkHasExitPath(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            /// <summary>
            /// Example for wid "A": the groups A→B and A→X, with X in the exit role, are both
            /// outgoing, and the second makes the result true. With A→B alone the result is false.
            /// </summary>
            public override bool Invoke(string wid)
            {
                FSharpList<IrEdgeGroup> outgoing = ListModule.Filter<IrEdgeGroup>(new HasSourceEndpoint(wid), ir.Edges);
                // A work with no outgoing groups counts as having an exit path, so sink works
                // pass. The filter ignores roles but the later Exists needs a non-drop source, so
                // a work that appears only as a drop-role source has outgoing groups yet yields
                // false.
                if (outgoing.IsEmpty) return true;
                return ListModule.Exists<IrEdgeGroup>(new HasExitTargetFromSource(wid), outgoing);
            }
        }

        /// <summary>
        /// Matches an endpoint whose Ref is already in visited and whose role equals DropRole.
        /// Visited endpoints with any other role are not matched.
        /// </summary>
        [Serializable]
        internal sealed class VisitedLiveEndpoint : FSharpFunc<EndpointItem, bool>
        {
            /// <summary>
            /// The field keeps the caller's set reference, so items added to that set after
            /// construction are seen by later calls.
            /// </summary>
            public HashSet<string> visited;

            internal VisitedLiveEndpoint(HashSet<string> visited)
            {
                this.visited = visited;
            }

            public override bool Invoke(EndpointItem s)
            {
                return visited.Contains(s.Ref)
                    && s.Role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer);
            }
        }

        /// <summary>
        /// Keeps edge groups, other than explicit-reset and self-cycle ones, that have at least one
        /// visited drop-role source, tested with VisitedLiveEndpoint.
        /// </summary>
        [Serializable]
        internal sealed class HasVisitedSource : FSharpFunc<IrEdgeGroup, bool>
        {
            public HashSet<string> visited;

            internal HasVisitedSource(HashSet<string> visited)
            {
                this.visited = visited;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                return !ed.IsExplicitReset && !ed.IsSelfCycle
                    && ListModule.Exists<EndpointItem>(new VisitedLiveEndpoint(visited), ed.Sources);
            }
        }

        /// <summary>
        /// Projects a work to its Id.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
        {
            internal WorkIdSelector()
            {
            }

            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            internal static readonly WorkIdSelector WorkIdSelectorInstance = new WorkIdSelector();
        }

        /// <summary>
        /// Filter that keeps works flagged IsOriginWork.
        /// </summary>
        [Serializable]
        internal sealed class OriginWorkSelector : FSharpFunc<IrWork, bool>
        {
            internal OriginWorkSelector()
            {
            }

            public override bool Invoke(IrWork w)
            {
                return w.IsOriginWork;
            }

            internal static readonly OriginWorkSelector OriginWorkSelectorInstance = new OriginWorkSelector();
        }

        /// <summary>
        /// Orders default command groups so that those with allSelfLooping set sort after those
        /// without it.
        /// </summary>
        [Serializable]
        internal sealed class DefaultCmdGroupComparer : OptimizedClosures.FSharpFunc<DefaultCmdGroup, DefaultCmdGroup, int>
        {
            /// <summary>
            /// The IR and the origin command id set are passed unchanged to CompareDefaultCmdGroups
            /// to break ties.
            /// </summary>
            public ControlProjectIr ir;
            public FSharpSet<string> originCmdIds;

            internal DefaultCmdGroupComparer(ControlProjectIr ir, FSharpSet<string> originCmdIds)
            {
                this.ir = ir;
                this.originCmdIds = originCmdIds;
            }

            public override int Invoke(DefaultCmdGroup a, DefaultCmdGroup b)
            {
                // Example: a self-looping and b not gives 1 - 0 = 1, placing a after b. Equal
                // flags give 0 and fall through to the full comparison.
                int bySelfLooping = (a.allSelfLooping ? 1 : 0) - (b.allSelfLooping ? 1 : 0);
                if (bySelfLooping != 0) return bySelfLooping;
                // Ties go to CompareDefaultCmdGroups with the captured IR and origin ids, with
                // null passed as its final argument.
                return CompareDefaultCmdGroups(ir, originCmdIds, a, b, null);
            }
        }

        /// <summary>
        /// Drops the string key from a (key, round tuple) pair.
        /// </summary>
        [Serializable]
        internal sealed class RoundTupleSelector : FSharpFunc<Tuple<string, Tuple<IrApiRound, bool, bool>>, Tuple<IrApiRound, bool, bool>>
        {
            internal RoundTupleSelector()
            {
            }

            public override Tuple<IrApiRound, bool, bool> Invoke(Tuple<string, Tuple<IrApiRound, bool, bool>> t)
            {
                return t.Item2;
            }

            internal static readonly RoundTupleSelector RoundTupleSelectorInstance = new RoundTupleSelector();
        }

        /// <summary>
        /// Turns a (key, pairs) entry into a DefaultCmdGroup. Each pair's own string is discarded,
        /// and only the round tuples, in list order, reach buildDefaultCmdGroup together with the
        /// outer key.
        /// </summary>
        [Serializable]
        internal sealed class BuildCmdGroupFromPairs : FSharpFunc<Tuple<string, FSharpList<Tuple<string, Tuple<IrApiRound, bool, bool>>>>, DefaultCmdGroup>
        {
            internal BuildCmdGroupFromPairs()
            {
            }

            public override DefaultCmdGroup Invoke(Tuple<string, FSharpList<Tuple<string, Tuple<IrApiRound, bool, bool>>>> t)
            {
                return buildDefaultCmdGroup(t.Item1,
                    ListModule.Map<Tuple<string, Tuple<IrApiRound, bool, bool>>, Tuple<IrApiRound, bool, bool>>(
                        RoundTupleSelector.RoundTupleSelectorInstance, t.Item2));
            }

            internal static readonly BuildCmdGroupFromPairs BuildCmdGroupFromPairsInstance = new BuildCmdGroupFromPairs();
        }

        /// <summary>
        /// Key extractor for (key, round tuple) pairs. Grouping pairs on it yields (key, pairs)
        /// entries, the input shape BuildCmdGroupFromPairs takes.
        /// </summary>
        [Serializable]
        internal sealed class WorkKeySelector : FSharpFunc<Tuple<string, Tuple<IrApiRound, bool, bool>>, string>
        {
            internal WorkKeySelector()
            {
            }

            public override string Invoke(Tuple<string, Tuple<IrApiRound, bool, bool>> t)
            {
                return t.Item1;
            }

            internal static readonly WorkKeySelector WorkKeySelectorInstance = new WorkKeySelector();
        }

        /// <summary>
        /// Builds (Id, work) pairs, the shape from which a map keyed by work id, like the worksById
        /// that PendingWorkTarget and ActiveUnfinishedWork look up, can be built.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdPairing : FSharpFunc<IrWork, Tuple<string, IrWork>>
        {
            internal WorkIdPairing()
            {
            }

            public override Tuple<string, IrWork> Invoke(IrWork w)
            {
                return new Tuple<string, IrWork>(w.Id, w);
            }

            internal static readonly WorkIdPairing WorkIdPairingInstance = new WorkIdPairing();
        }

        /// <summary>
        /// Keeps works for which IsWorkOnActiveSystem holds against the captured IR.
        /// </summary>
        [Serializable]
        internal sealed class WorkInScopePredicate : FSharpFunc<IrWork, bool>
        {
            public ControlProjectIr ir;

            internal WorkInScopePredicate(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override bool Invoke(IrWork w)
            {
                return IsWorkOnActiveSystem(ir, w);
            }
        }

        /// <summary>
        /// Rejects explicit-reset edge groups only; self-cycle groups pass, unlike in
        /// HasSourceEndpoint.
        /// </summary>
        [Serializable]
        internal sealed class NotExplicitResetEdge : FSharpFunc<IrEdgeGroup, bool>
        {
            internal NotExplicitResetEdge()
            {
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                return !e.IsExplicitReset;
            }

            internal static readonly NotExplicitResetEdge NotExplicitResetEdgeInstance = new NotExplicitResetEdge();
        }

        /// <summary>
        /// Projects an endpoint to its Ref; TargetRefsSelector uses it.
        /// </summary>
        [Serializable]
        internal sealed class EndpointRefSelector : FSharpFunc<EndpointItem, string>
        {
            internal EndpointRefSelector()
            {
            }

            public override string Invoke(EndpointItem t)
            {
                return t.Ref;
            }

            internal static readonly EndpointRefSelector EndpointRefSelectorInstance = new EndpointRefSelector();
        }

        /// <summary>
        /// Lists the Ref of every target of an edge group in Targets order, keeping duplicates and
        /// every role.
        /// </summary>
        [Serializable]
        internal sealed class TargetRefsSelector : FSharpFunc<IrEdgeGroup, FSharpList<string>>
        {
            internal TargetRefsSelector()
            {
            }

            public override FSharpList<string> Invoke(IrEdgeGroup e)
            {
                return ListModule.Map<EndpointItem, string>(EndpointRefSelector.EndpointRefSelectorInstance, e.Targets);
            }

            internal static readonly TargetRefsSelector TargetRefsSelectorInstance = new TargetRefsSelector();
        }

        /// <summary>
        /// Rejects self-cycle groups only; explicit-reset groups pass.
        /// </summary>
        [Serializable]
        internal sealed class NotSelfCycleEdge : FSharpFunc<IrEdgeGroup, bool>
        {
            internal NotSelfCycleEdge()
            {
            }

            public override bool Invoke(IrEdgeGroup e)
            {
                return !e.IsSelfCycle;
            }

            internal static readonly NotSelfCycleEdge NotSelfCycleEdgeInstance = new NotSelfCycleEdge();
        }

        /// <summary>
        /// Applies the same projection as EndpointRefSelector; SourceRefsSelector uses this one.
        /// </summary>
        [Serializable]
        internal sealed class SourceRefSelector : FSharpFunc<EndpointItem, string>
        {
            internal SourceRefSelector()
            {
            }

            public override string Invoke(EndpointItem s)
            {
                return s.Ref;
            }

            internal static readonly SourceRefSelector SourceRefSelectorInstance = new SourceRefSelector();
        }

        /// <summary>
        /// Lists the Ref of every source of an edge group in order, whatever its role.
        /// </summary>
        [Serializable]
        internal sealed class SourceRefsSelector : FSharpFunc<IrEdgeGroup, FSharpList<string>>
        {
            internal SourceRefsSelector()
            {
            }

            public override FSharpList<string> Invoke(IrEdgeGroup e)
            {
                return ListModule.Map<EndpointItem, string>(SourceRefSelector.SourceRefSelectorInstance, e.Sources);
            }

            internal static readonly SourceRefsSelector SourceRefsSelectorInstance = new SourceRefsSelector();
        }

        /// <summary>
        /// Tests whether a work id names a work on the active system that has InitialFinished set
        /// and does not appear in edgeTargets.
        /// </summary>
        [Serializable]
        internal sealed class PendingWorkTarget : FSharpFunc<string, bool>
        {
            public ControlProjectIr ir;
            public FSharpMap<string, IrWork> worksById;
            public FSharpSet<string> edgeTargets;

            internal PendingWorkTarget(ControlProjectIr ir, FSharpMap<string, IrWork> worksById, FSharpSet<string> edgeTargets)
            {
                this.ir = ir;
                this.worksById = worksById;
                this.edgeTargets = edgeTargets;
            }

            public override bool Invoke(string wid)
            {
                // An id with no entry in worksById gives false rather than throwing.
                FSharpOption<IrWork> opt = MapModule.TryFind<string, IrWork>(wid, worksById);
                if (opt == null) return false;
                IrWork w = opt.Value;
                // Example: a known, active, initially finished work "W1" passes only while "W1" is
                // absent from edgeTargets. A single edge that targets it turns the result false.
                return IsWorkOnActiveSystem(ir, w) && w.InitialFinished
                    && !SetModule.Contains<string>(wid, edgeTargets);
            }
        }

        /// <summary>
        /// Takes the string middle element of a (call spec, string, int list) tuple.
        /// </summary>
        [Serializable]
        internal sealed class CallSpecIdSelector : FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, string>
        {
            internal CallSpecIdSelector()
            {
            }

            public override string Invoke(Tuple<IrCallSpec, string, FSharpList<int>> t)
            {
                return t.Item2;
            }

            internal static readonly CallSpecIdSelector CallSpecIdSelectorInstance = new CallSpecIdSelector();
        }

        /// <summary>
        /// For each work, lists the string ids of the tuples from CodegenEngine.resolveCallSpecs in
        /// the order that function returns them.
        /// </summary>
        [Serializable]
        internal sealed class ResolvedCallSpecIds : FSharpFunc<IrWork, FSharpList<string>>
        {
            public ControlProjectIr ir;

            internal ResolvedCallSpecIds(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override FSharpList<string> Invoke(IrWork w)
            {
                return ListModule.Map<Tuple<IrCallSpec, string, FSharpList<int>>, string>(
                    CallSpecIdSelector.CallSpecIdSelectorInstance, CodegenEngine.resolveCallSpecs(ir, w));
            }
        }

        /// <summary>
        /// Chooser over work ids: unknown ids give None.
        /// </summary>
        [Serializable]
        internal sealed class ActiveUnfinishedWork : FSharpFunc<string, FSharpOption<IrWork>>
        {
            public FSharpMap<string, IrWork> worksById;

            internal ActiveUnfinishedWork(FSharpMap<string, IrWork> worksById)
            {
                this.worksById = worksById;
            }

            public override FSharpOption<IrWork> Invoke(string wid)
            {
                FSharpOption<IrWork> opt = MapModule.TryFind<string, IrWork>(wid, worksById);
                if (opt == null) return null;
                IrWork w = opt.Value;
                // Decides activity by SystemKind equality alone; the IR is not consulted.
                bool active = w.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer);
                // Inverts PendingWorkTarget's finished test: only active works whose
                // InitialFinished is false are returned.
                return (active && !w.InitialFinished) ? FSharpOption<IrWork>.Some(w) : null;
            }
        }

        /// <summary>
        /// Orders works by Id with ordinal comparison, which compares UTF-16 code units and ignores
        /// culture. So "W10" sorts before "W2" because '1' is below '2', and "Z" sorts before "a".
        /// </summary>
        [Serializable]
        internal sealed class OrdinalWorkIdComparer : OptimizedClosures.FSharpFunc<IrWork, IrWork, int>
        {
            internal OrdinalWorkIdComparer()
            {
            }

            public override int Invoke(IrWork a, IrWork b)
            {
                return StringComparer.Ordinal.Compare(a.Id, b.Id);
            }

            internal static readonly OrdinalWorkIdComparer OrdinalWorkIdComparerInstance = new OrdinalWorkIdComparer();
        }

        /// <summary>
        /// Keeps works whose Id is not in calledTargetIds; with an empty set, every work passes.
        /// </summary>
        [Serializable]
        internal sealed class UncalledWorkFilter : FSharpFunc<IrWork, bool>
        {
            public FSharpSet<string> calledTargetIds;

            internal UncalledWorkFilter(FSharpSet<string> calledTargetIds)
            {
                this.calledTargetIds = calledTargetIds;
            }

            public override bool Invoke(IrWork w)
            {
                return !SetModule.Contains<string>(w.Id, calledTargetIds);
            }
        }

        /// <summary>
        /// Extracts the work from an (order, work) pair.
        /// </summary>
        [Serializable]
        internal sealed class WorkFromIndexedPair : FSharpFunc<Tuple<int, IrWork>, IrWork>
        {
            internal WorkFromIndexedPair()
            {
            }

            public override IrWork Invoke(Tuple<int, IrWork> t)
            {
                return t.Item2;
            }

            internal static readonly WorkFromIndexedPair WorkFromIndexedPairInstance = new WorkFromIndexedPair();
        }

        /// <summary>
        /// Extracts the order key from an (order, work) pair, for sorting such pairs.
        /// </summary>
        [Serializable]
        internal sealed class IndexFromIndexedPair : FSharpFunc<Tuple<int, IrWork>, int>
        {
            internal IndexFromIndexedPair()
            {
            }

            public override int Invoke(Tuple<int, IrWork> t)
            {
                return t.Item1;
            }

            internal static readonly IndexFromIndexedPair IndexFromIndexedPairInstance = new IndexFromIndexedPair();
        }

        /// <summary>
        /// Indexed mapper: pairs each work with CodegenEngine.getWorkDeclOrder of its position and
        /// the work. The two extractors above split the pair back apart.
        /// </summary>
        [Serializable]
        internal sealed class IndexedWorkPairing : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<int, IrWork>>
        {
            internal IndexedWorkPairing()
            {
            }

            public override Tuple<int, IrWork> Invoke(int idx, IrWork w)
            {
                return new Tuple<int, IrWork>(CodegenEngine.getWorkDeclOrder(idx, w), w);
            }

            internal static readonly IndexedWorkPairing IndexedWorkPairingInstance = new IndexedWorkPairing();
        }
    }
}
