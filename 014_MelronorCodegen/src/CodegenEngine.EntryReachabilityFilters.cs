/*
 * Supplies small function objects, each an FSharpFunc subclass, that the codegen engine passes to
 * F# List, Set and Map module calls as predicates and projections. They work over the IR's edge
 * groups, endpoints, works, mutex pairs, zone mutexes and token field references. Each one keeps
 * its captured sets, maps and ids in public fields that its constructor writes, so one instance
 * can be reused across a whole list traversal. Edge-level predicates build endpoint-level
 * predicates on every Invoke and apply them to the edge's Sources or Targets. Predicates with no
 * captured state share one static Instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// True for an ordinary edge whose every source passes EndpointRefInSet built over sSet.
        /// Explicit-reset and self-cycle edges always yield false. ListModule.ForAll is true on an
        /// empty list, so an ordinary edge with no sources also yields true.
        /// </summary>
        [Serializable]
        internal sealed class AllSourcesInSetFilter : FSharpFunc<IrEdgeGroup, bool>
        {
            public FSharpSet<string> sSet;

            internal AllSourcesInSetFilter(FSharpSet<string> sSet)
            {
                this.sSet = sSet;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                if (!ed.IsExplicitReset && !ed.IsSelfCycle)
                {
                    return ListModule.ForAll<EndpointItem>(new EndpointRefInSet(sSet), ed.Sources);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class FinishScanContainsRef : FSharpFunc<EndpointItem, bool>
        {
            public Dictionary<string, int> finishScan;

            internal FinishScanContainsRef(Dictionary<string, int> finishScan)
            {
                this.finishScan = finishScan;
            }

            public override bool Invoke(EndpointItem s)
            {
                // Tests only whether the key is present; FinishScanLookup reads the stored int.
                return finishScan.ContainsKey(s.Ref);
            }
        }

        [Serializable]
        internal sealed class FinishScanLookup : FSharpFunc<EndpointItem, int>
        {
            public Dictionary<string, int> finishScan;

            internal FinishScanLookup(Dictionary<string, int> finishScan)
            {
                this.finishScan = finishScan;
            }

            /// <summary>
            /// Indexes the dictionary directly, so a Ref absent from finishScan throws
            /// KeyNotFoundException. FinishScanContainsRef tests the same key and can screen
            /// endpoints before this lookup runs.
            /// </summary>
            public override int Invoke(EndpointItem s)
            {
                return finishScan[s.Ref];
            }
        }

        [Serializable]
        internal sealed class RefEqualsWorkId : FSharpFunc<EndpointItem, bool>
        {
            public string WorkId;

            internal RefEqualsWorkId(string workId)
            {
                this.WorkId = workId;
            }

            public override bool Invoke(EndpointItem s)
            {
                // The static string.Equals is ordinal, and it is also true when both values are
                // null.
                return string.Equals(s.Ref, WorkId);
            }
        }

        [Serializable]
        internal sealed class MatchesWorkItem : FSharpFunc<EndpointItem, bool>
        {
            public IrWork Work;

            internal MatchesWorkItem(IrWork work)
            {
                this.Work = work;
            }

            public override bool Invoke(EndpointItem s)
            {
                // Reads Work.Id on each call rather than keeping a copy, so it matches whatever Id
                // the captured work reports at that moment.
                return string.Equals(s.Ref, Work.Id);
            }
        }

        [Serializable]
        internal sealed class HasSourceForWork : FSharpFunc<IrEdgeGroup, bool>
        {
            public IrWork Work;

            internal HasSourceForWork(IrWork work)
            {
                this.Work = work;
            }

            /// <summary>
            /// True when the edge is neither an explicit reset nor a self cycle and at least one
            /// source Ref equals Work.Id. An edge with no sources yields false, since
            /// ListModule.Exists is false on an empty list.
            /// </summary>
            public override bool Invoke(IrEdgeGroup ed)
            {
                if (!ed.IsExplicitReset && !ed.IsSelfCycle)
                {
                    return ListModule.Exists<EndpointItem>(new MatchesWorkItem(Work), ed.Sources);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class IsNotExitRole : FSharpFunc<EndpointItem, bool>
        {
            internal IsNotExitRole()
            {
            }

            public override bool Invoke(EndpointItem t)
            {
                EndpointRole role = t.Role;
                EndpointRole exitRole = EndpointRole.ExitRole;
                // Compares roles through the IEqualityComparer overload with F#'s generic equality
                // comparer. Every role other than ExitRole passes.
                return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Stateless, so this one shared instance serves every caller without a new allocation
            /// per use.
            /// </summary>
            internal static readonly IsNotExitRole Instance = new IsNotExitRole();
        }

        [Serializable]
        internal sealed class MatchesQualifiedId : FSharpFunc<IrWork, bool>
        {
            public string OwnerId;

            internal MatchesQualifiedId(string ownerId)
            {
                this.OwnerId = ownerId;
            }

            public override bool Invoke(IrWork x)
            {
                // Compares with QualifiedId rather than Id, so an owner id given in plain Id form
                // matches only where it equals the qualified form.
                return string.Equals(x.QualifiedId, OwnerId);
            }
        }

        [Serializable]
        internal sealed class TokenFieldRefSelector : FSharpFunc<string, FSharpOption<string>>
        {
            internal TokenFieldRefSelector()
            {
            }

            /// <summary>
            /// Maps a reference to Some field name when its normalized form starts with "token.",
            /// and otherwise to None, which FSharpOption represents as null. Example: a reference
            /// that normalizes to "token.count" yields Some "count", because Substring(6) drops the
            /// six characters of "token.". A bare "token." yields Some "".
            /// </summary>
            public override FSharpOption<string> Invoke(string r)
            {
                string normalized = TypedPlcIr.NormalizeReference(r);
                // The check runs after normalization, so any spelling NormalizeReference maps onto
                // the prefix is also accepted.
                if (normalized.StartsWith("token.", StringComparison.Ordinal))
                {
                    return FSharpOption<string>.Some(normalized.Substring(6));
                }
                return null;
            }

            internal static readonly TokenFieldRefSelector Instance = new TokenFieldRefSelector();
        }

        [Serializable]
        internal sealed class ForeignOwnedField : FSharpFunc<string, bool>
        {
            public Dictionary<string, Tuple<IrWork, TokenAssignOp>> opByField;
            public IrWork ownerW;

            internal ForeignOwnedField(Dictionary<string, Tuple<IrWork, TokenAssignOp>> opByField, IrWork ownerW)
            {
                this.opByField = opByField;
                this.ownerW = ownerW;
            }

            /// <summary>
            /// True only when opByField records a writer for the field and that writer's Id differs
            /// from ownerW.Id. A field with no recorded writer, or one written by the owner itself,
            /// yields false. Example: if opByField maps "x" to work A, then "x" gives false when
            /// ownerW is A and true when ownerW is B.
            /// </summary>
            public override bool Invoke(string rf)
            {
                Tuple<IrWork, TokenAssignOp> entry = null;
                if (opByField.TryGetValue(rf, out entry))
                {
                    IrWork writer = entry.Item1;
                    return !string.Equals(writer.Id, ownerW.Id);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class EndpointRefMatcher2 : FSharpFunc<EndpointItem, bool>
        {
            public string WorkId;

            internal EndpointRefMatcher2(string workId)
            {
                this.WorkId = workId;
            }

            /// <summary>
            /// Performs the same test as RefEqualsWorkId and SourceRefMatches: ordinal equality of
            /// the endpoint Ref with the captured id.
            /// </summary>
            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, WorkId);
            }
        }

        [Serializable]
        internal sealed class WorkIdSelector : FSharpFunc<IrWork, string>
        {
            internal WorkIdSelector()
            {
            }

            /// <summary>
            /// RangePathIdsProjection uses this to turn a path of works into their ids.
            /// </summary>
            public override string Invoke(IrWork w)
            {
                return w.Id;
            }

            internal static readonly WorkIdSelector Instance = new WorkIdSelector();
        }

        [Serializable]
        internal sealed class RangePathIdsProjection : FSharpFunc<Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool>, FSharpList<string>>
        {
            public ControlProjectIr Ir;
            public FSharpSet<string> pWorkIdSet;

            internal RangePathIdsProjection(ControlProjectIr ir, FSharpSet<string> pWorkIdSet)
            {
                this.Ir = ir;
                this.pWorkIdSet = pWorkIdSet;
            }

            /// <summary>
            /// Reads only Item5 and Item6 of the seven-item tuple, as the from and to works, and
            /// ignores the other items. When the two works share an Id, the result is the
            /// one-element list [fromWork.Id] and rangePathWorks is not called. Otherwise the works
            /// that rangePathWorks returns for Ir and pWorkIdSet are mapped to their Ids, in the
            /// same order.
            /// </summary>
            public override FSharpList<string> Invoke(Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool> tupledArg)
            {
                IrWork fromWork = tupledArg.Item5;
                IrWork toWork = tupledArg.Item6;
                if (string.Equals(toWork.Id, fromWork.Id))
                {
                    return FSharpList<string>.Cons(fromWork.Id, FSharpList<string>.Empty);
                }
                return ListModule.Map<IrWork, string>(WorkIdSelector.Instance, rangePathWorks(Ir, pWorkIdSet, fromWork, toWork));
            }
        }

        [Serializable]
        internal sealed class MutexPartnerInSet : FSharpFunc<IrMutex, bool>
        {
            public FSharpSet<string> pWorkIdSet;
            public string WorkId;

            internal MutexPartnerInSet(FSharpSet<string> pWorkIdSet, string workId)
            {
                this.pWorkIdSet = pWorkIdSet;
                this.WorkId = workId;
            }

            /// <summary>
            /// True when the pair links WorkId to a member of pWorkIdSet on either side. Trace: if
            /// Left is WorkId and Right is in the set, the result is true at once. Otherwise, if
            /// Right is WorkId, the result is whether Left is in the set. A pair that names WorkId
            /// on neither side gives false.
            /// </summary>
            public override bool Invoke(IrMutex m)
            {
                if (string.Equals(m.Left, WorkId) && SetModule.Contains<string>(m.Right, pWorkIdSet))
                {
                    return true;
                }
                if (string.Equals(m.Right, WorkId))
                {
                    return SetModule.Contains<string>(m.Left, pWorkIdSet);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class OtherInSetFilter : FSharpFunc<string, bool>
        {
            public FSharpSet<string> pWorkIdSet;
            public string WorkId;

            internal OtherInSetFilter(FSharpSet<string> pWorkIdSet, string workId)
            {
                this.pWorkIdSet = pWorkIdSet;
                this.WorkId = workId;
            }

            public override bool Invoke(string m)
            {
                if (!string.Equals(m, WorkId))
                {
                    return SetModule.Contains<string>(m, pWorkIdSet);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class ZoneMutexMemberInSet : FSharpFunc<IrZoneMutex, bool>
        {
            public FSharpSet<string> pWorkIdSet;
            public string WorkId;

            internal ZoneMutexMemberInSet(FSharpSet<string> pWorkIdSet, string workId)
            {
                this.pWorkIdSet = pWorkIdSet;
                this.WorkId = workId;
            }

            /// <summary>
            /// When ListContainsWorkId reports WorkId among zm.Members, the result is whether some
            /// member other than WorkId is in pWorkIdSet. Example: members [W; A] with A in the set
            /// give true. Members [W] alone give false even when W is in the set, because
            /// OtherInSetFilter skips WorkId itself.
            /// </summary>
            public override bool Invoke(IrZoneMutex zm)
            {
                if (ListContainsWorkId<string>(WorkId, WorkId, zm.Members))
                {
                    return ListModule.Exists<string>(new OtherInSetFilter(pWorkIdSet, WorkId), zm.Members);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class SourceRefMatches : FSharpFunc<EndpointItem, bool>
        {
            public string WorkId;

            internal SourceRefMatches(string workId)
            {
                this.WorkId = workId;
            }

            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, WorkId);
            }
        }

        [Serializable]
        internal sealed class TargetInSetNonExit : FSharpFunc<EndpointItem, bool>
        {
            public FSharpSet<string> pWorkIdSet;

            internal TargetInSetNonExit(FSharpSet<string> pWorkIdSet)
            {
                this.pWorkIdSet = pWorkIdSet;
            }

            public override bool Invoke(EndpointItem t)
            {
                EndpointRole role = t.Role;
                EndpointRole exitRole = EndpointRole.ExitRole;
                // Rejects exit-role targets before the set lookup, so they never count as in-set
                // targets even when their Ref is in pWorkIdSet.
                if (!role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer))
                {
                    return SetModule.Contains<string>(t.Ref, pWorkIdSet);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class EdgeFromWorkToSet : FSharpFunc<IrEdgeGroup, bool>
        {
            public FSharpSet<string> pWorkIdSet;
            public string WorkId;

            internal EdgeFromWorkToSet(FSharpSet<string> pWorkIdSet, string workId)
            {
                this.pWorkIdSet = pWorkIdSet;
                this.WorkId = workId;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                // True for an ordinary edge, one that is neither an explicit reset nor a self
                // cycle, that has WorkId among its sources and at least one non-exit target in
                // pWorkIdSet. The source test runs first, and the && short-circuit skips the
                // target scan when it fails.
                if (!ed.IsExplicitReset && !ed.IsSelfCycle && ListModule.Exists<EndpointItem>(new SourceRefMatches(WorkId), ed.Sources))
                {
                    return ListModule.Exists<EndpointItem>(new TargetInSetNonExit(pWorkIdSet), ed.Targets);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class TargetRefMatches : FSharpFunc<EndpointItem, bool>
        {
            public string WorkId;

            internal TargetRefMatches(string workId)
            {
                this.WorkId = workId;
            }

            public override bool Invoke(EndpointItem t)
            {
                return string.Equals(t.Ref, WorkId);
            }
        }

        [Serializable]
        internal sealed class RefOutsideWorkInSet : FSharpFunc<EndpointItem, bool>
        {
            public FSharpSet<string> pWorkIdSet;
            public string WorkId;

            internal RefOutsideWorkInSet(FSharpSet<string> pWorkIdSet, string workId)
            {
                this.pWorkIdSet = pWorkIdSet;
                this.WorkId = workId;
            }

            public override bool Invoke(EndpointItem s)
            {
                if (!string.Equals(s.Ref, WorkId))
                {
                    return SetModule.Contains<string>(s.Ref, pWorkIdSet);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class EdgeSourceWorkMatcher : FSharpFunc<IrEdgeGroup, bool>
        {
            public FSharpSet<string> pWorkIdSet;
            public string WorkId;

            internal EdgeSourceWorkMatcher(FSharpSet<string> pWorkIdSet, string workId)
            {
                this.pWorkIdSet = pWorkIdSet;
                this.WorkId = workId;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                // Looks only at explicit-reset edges. It is true when one target is WorkId and
                // some source other than WorkId lies in pWorkIdSet. An explicit reset that WorkId
                // issues only onto itself therefore gives false.
                if (ed.IsExplicitReset && ListModule.Exists<EndpointItem>(new TargetRefMatches(WorkId), ed.Targets))
                {
                    return ListModule.Exists<EndpointItem>(new RefOutsideWorkInSet(pWorkIdSet, WorkId), ed.Sources);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class SourceRefEquals : FSharpFunc<EndpointItem, bool>
        {
            public string srcWid;

            internal SourceRefEquals(string srcWid)
            {
                this.srcWid = srcWid;
            }

            public override bool Invoke(EndpointItem s)
            {
                return string.Equals(s.Ref, srcWid);
            }
        }

        [Serializable]
        internal sealed class TargetRefEquals : FSharpFunc<EndpointItem, bool>
        {
            public string TargetWorkId;

            internal TargetRefEquals(string targetWorkId)
            {
                this.TargetWorkId = targetWorkId;
            }

            public override bool Invoke(EndpointItem t)
            {
                return string.Equals(t.Ref, TargetWorkId);
            }
        }

        [Serializable]
        internal sealed class EdgeBetweenWorksMatcher : FSharpFunc<IrEdgeGroup, bool>
        {
            public string srcWid;
            public string TargetWorkId;

            internal EdgeBetweenWorksMatcher(string srcWid, string targetWorkId)
            {
                this.srcWid = srcWid;
                this.TargetWorkId = targetWorkId;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                // An edge counts as a reset when it is marked explicit, whatever its cycle flag,
                // or when its Op is TokenReset and it is not a self cycle. Example: an
                // explicit-reset self cycle still counts, while a TokenReset self cycle without
                // the explicit flag does not.
                bool isResetEdge =
                    ed.IsExplicitReset ||
                    (ed.Op.Equals(CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer) && !ed.IsSelfCycle);
                // Then requires srcWid among the sources and TargetWorkId among the targets. The
                // two lists are searched independently, so a group with several sources and
                // targets matches whenever both ids appear anywhere in it.
                if (isResetEdge && ListModule.Exists<EndpointItem>(new SourceRefEquals(srcWid), ed.Sources))
                {
                    return ListModule.Exists<EndpointItem>(new TargetRefEquals(TargetWorkId), ed.Targets);
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class NonExitEndpointFilter : FSharpFunc<EndpointItem, bool>
        {
            internal NonExitEndpointFilter()
            {
            }

            public override bool Invoke(EndpointItem t)
            {
                EndpointRole role = t.Role;
                EndpointRole exitRole = EndpointRole.ExitRole;
                // Performs the same test as IsNotExitRole; EntryEdgeReachabilityMatcher uses it to
                // drop exit targets before the reachability check.
                return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly NonExitEndpointFilter Instance = new NonExitEndpointFilter();
        }

        [Serializable]
        internal sealed class EntryReachabilityCheck : FSharpFunc<EndpointItem, bool>
        {
            public ControlProjectIr Ir;
            public FSharpMap<string, IrWork> origWorksById;
            public FSharpSet<string> pWorkIdSet;
            public FSharpSet<string> apiBoundWorkIds;
            public IrWork origEntry;

            internal EntryReachabilityCheck(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> pWorkIdSet, FSharpSet<string> apiBoundWorkIds, IrWork origEntry)
            {
                this.Ir = ir;
                this.origWorksById = origWorksById;
                this.pWorkIdSet = pWorkIdSet;
                this.apiBoundWorkIds = apiBoundWorkIds;
                this.origEntry = origEntry;
            }

            public override bool Invoke(EndpointItem t)
            {
                // A target outside pWorkIdSet, or one whose Ref has no entry in origWorksById,
                // yields false. Only a work that is found is handed to IsIsolatedTargetWork,
                // together with origEntry.Id. TryFind returns null for None, which is what the
                // null test detects.
                if (SetModule.Contains<string>(t.Ref, pWorkIdSet))
                {
                    FSharpOption<IrWork> work = MapModule.TryFind<string, IrWork>(t.Ref, origWorksById);
                    if (work != null)
                    {
                        return IsIsolatedTargetWork(Ir, origWorksById, pWorkIdSet, apiBoundWorkIds, origEntry.Id, work.Value);
                    }
                    return false;
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class EntryEdgeReachabilityMatcher : FSharpFunc<IrEdgeGroup, bool>
        {
            public ControlProjectIr Ir;
            public FSharpMap<string, IrWork> origWorksById;
            public FSharpSet<string> pWorkIdSet;
            public FSharpSet<string> apiBoundWorkIds;
            public IrWork origEntry;

            internal EntryEdgeReachabilityMatcher(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> pWorkIdSet, FSharpSet<string> apiBoundWorkIds, IrWork origEntry)
            {
                this.Ir = ir;
                this.origWorksById = origWorksById;
                this.pWorkIdSet = pWorkIdSet;
                this.apiBoundWorkIds = apiBoundWorkIds;
                this.origEntry = origEntry;
            }

            public override bool Invoke(IrEdgeGroup ed)
            {
                // Matches only a transfer edge with exactly one source, and that source must be
                // origEntry. Length is checked before Head, so Head is never read from an empty
                // list. Its non-exit targets must be non-empty, and each must pass
                // EntryReachabilityCheck.
                if (ed.IsTransfer && ed.Sources.Length == 1 && string.Equals(ed.Sources.Head.Ref, origEntry.Id))
                {
                    FSharpList<EndpointItem> nonExitTargets = ListModule.Filter<EndpointItem>(NonExitEndpointFilter.Instance, ed.Targets);
                    if (!nonExitTargets.IsEmpty)
                    {
                        return ListModule.ForAll<EndpointItem>(new EntryReachabilityCheck(Ir, origWorksById, pWorkIdSet, apiBoundWorkIds, origEntry), nonExitTargets);
                    }
                    // Needed because ListModule.ForAll over an empty list is true. Without this
                    // branch, an entry transfer that leads only to exit endpoints would match.
                    return false;
                }
                return false;
            }
        }

        [Serializable]
        internal sealed class StringClosureInvoker : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringClosureInvoker(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                // Forwards the value unchanged to Inner and adds no behaviour of its own.
                return Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class StringCurryOuter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            internal StringCurryOuter(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                // Applies Outer to the first argument and wraps the resulting function in
                // StringClosureInvoker, so a curried two-argument string function is applied one
                // argument at a time.
                FSharpFunc<string, string> applied = Outer.Invoke(value);
                return new StringClosureInvoker(applied);
            }
        }

        [Serializable]
        internal sealed class StringClosureApplier : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringClosureApplier(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        [Serializable]
        internal sealed class StringCurryWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Outer;

            internal StringCurryWrapper(FSharpFunc<string, FSharpFunc<string, string>> outer)
            {
                this.Outer = outer;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                // Does the same as StringCurryOuter, but wraps the applied function in
                // StringClosureApplier instead.
                FSharpFunc<string, string> applied = Outer.Invoke(value);
                return new StringClosureApplier(applied);
            }
        }

        [Serializable]
        internal sealed partial class OpenLoopStubCost : FSharpFunc<IrCallSpec, int>
        {
            /// <summary>
            /// Captured state of a function from an IrCallSpec to an int; the class is declared
            /// partial.
            /// </summary>
            public IrWork origObs;
            public IrWork origEntry;
            public int openLoopDurMs;
            public int baseStubWd;
        }
    }
}
