/*
 * These are F# function objects that the surrounding code hands to ListModule, SetModule and
 * MapModule higher-order functions over edge groups, works and zone mutexes. Many capture a
 * workById map from work id to IrWork and resolve endpoint refs through it. Others filter edge
 * groups by their reset and transfer flags and by whether a given work is a source or a target. A
 * third group checks zone-mutex membership and capacity between pairs or sets of works. Stateless
 * selectors share one static Instance, while closures that capture state are created for each use.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    internal sealed partial class EndpointWorkLookup : FSharpFunc<EndpointItem, FSharpOption<string>>
    {
        /// <summary>
        /// Returns the ref string itself, not the IrWork, and only when it is a key of workById.
        /// Used with ListModule.Choose, this keeps resolvable refs and silently drops unknown ones.
        /// </summary>
        public override FSharpOption<string> Invoke(EndpointItem s)
        {
            if (MapModule.ContainsKey(s.Ref, workById))
                return FSharpOption<string>.Some(s.Ref);
            return FSharpOption<string>.None;
        }
    }

    /// <summary>
    /// Turns an edge group into the refs of its sources that name known works, in source order and
    /// with duplicates kept. For sources [A, X, A] where X is unknown, the result is [A, A]. If no
    /// source is known, the result is an empty list.
    /// </summary>
    [Serializable]
    internal sealed class SourceWorkRefs : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        /// <summary>
        /// Holds the caller's map object; FSharpMap is immutable, so sharing it is harmless.
        /// </summary>
        public FSharpMap<string, IrWork> workById;

        internal SourceWorkRefs(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// ListModule.Choose keeps Some results in their original order, so the output follows the
        /// order of ed.Sources.
        /// </summary>
        public override FSharpList<string> Invoke(IrEdgeGroup ed) =>
            ListModule.Choose(new EndpointWorkLookup(workById), ed.Sources);
    }

    [Serializable]
    internal sealed class TargetRefMatchesWork : FSharpFunc<EndpointItem, bool>
    {
        public IrWork Work;

        internal TargetRefMatchesWork(IrWork work)
        {
            Work = work;
        }

        /// <summary>
        /// The static string.Equals is an ordinal comparison and does not throw on null; a null Ref
        /// matches only a null Id.
        /// </summary>
        public override bool Invoke(EndpointItem t) => string.Equals(t.Ref, Work.Id);
    }

    [Serializable]
    internal sealed class SourceRefMatchesWork : FSharpFunc<EndpointItem, bool>
    {
        public IrWork Work;

        internal SourceRefMatchesWork(IrWork work)
        {
            Work = work;
        }

        public override bool Invoke(EndpointItem s) => string.Equals(s.Ref, Work.Id);
    }

    [Serializable]
    internal sealed class ResetTargetsWorkFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork Work;

        internal ResetTargetsWorkFilter(IrWork work)
        {
            Work = work;
        }

        /// <summary>
        /// Selects reset edges that land on Work from elsewhere. The edge must be an explicit
        /// reset, or a TokenReset that is not a self-cycle. Work must then be among the targets and
        /// absent from the sources. For example, a TokenReset from [A] to [B] gives true for Work B
        /// and false for Work A. An edge from [B] to [B] gives false.
        /// </summary>
        public override bool Invoke(IrEdgeGroup ed)
        {
            bool eligible = ed.IsExplicitReset
                || (ed.Op.Equals(CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer) && !ed.IsSelfCycle);
            // The source check runs only after eligibility and the target match hold, so an
            // ineligible edge never scans its sources.
            if (eligible && ListModule.Exists(new TargetRefMatchesWork(Work), ed.Targets))
                return !ListModule.Exists(new SourceRefMatchesWork(Work), ed.Sources);
            return false;
        }
    }

    [Serializable]
    internal sealed class NotEqualToValue : FSharpFunc<string, bool>
    {
        public string Value;

        internal NotEqualToValue(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Meant for ListModule.Filter: every element equal to Value is dropped, not just the first
        /// one.
        /// </summary>
        public override bool Invoke(string y) => !string.Equals(Value, y);
    }

    [Serializable]
    internal sealed class KnownWorkTargetRef : FSharpFunc<EndpointItem, FSharpOption<string>>
    {
        public FSharpMap<string, IrWork> workById;

        internal KnownWorkTargetRef(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// Mirrors the source lookup above, but applies to target endpoints, so a target with an
        /// unknown ref yields None and is skipped by Choose.
        /// </summary>
        public override FSharpOption<string> Invoke(EndpointItem t)
        {
            if (MapModule.ContainsKey(t.Ref, workById))
                return FSharpOption<string>.Some(t.Ref);
            return FSharpOption<string>.None;
        }
    }

    [Serializable]
    internal sealed class TargetWorkRefs : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        public FSharpMap<string, IrWork> workById;

        internal TargetWorkRefs(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// Gives the known-work target refs of one edge group in target order; if no target is
        /// known, the result is empty.
        /// </summary>
        public override FSharpList<string> Invoke(IrEdgeGroup ed) =>
            ListModule.Choose(new KnownWorkTargetRef(workById), ed.Targets);
    }

    [Serializable]
    internal sealed class SourceHasWorkRef : FSharpFunc<EndpointItem, bool>
    {
        public IrWork Work;

        internal SourceHasWorkRef(IrWork work)
        {
            Work = work;
        }

        public override bool Invoke(EndpointItem s) => string.Equals(s.Ref, Work.Id);
    }

    [Serializable]
    internal sealed class TransferSourceWorkFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork Work;

        internal TransferSourceWorkFilter(IrWork work)
        {
            Work = work;
        }

        /// <summary>
        /// Selects reset or transfer edges that leave from Work. Explicit resets are excluded here,
        /// whereas the target-side reset filter admits them. An explicit reset that has Work as a
        /// source therefore gives false. A plain transfer from [Work] to [B] gives true.
        /// </summary>
        public override bool Invoke(IrEdgeGroup ed)
        {
            bool eligible = (ed.IsReset || ed.IsTransfer) && !ed.IsExplicitReset;
            if (eligible)
                return ListModule.Exists(new SourceHasWorkRef(Work), ed.Sources);
            return false;
        }
    }

    [Serializable]
    internal sealed class NotSameIdFilter : FSharpFunc<string, bool>
    {
        public string Value;

        internal NotSameIdFilter(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Same comparison as NotEqualToValue: returns false only for strings ordinally equal to
        /// Value.
        /// </summary>
        public override bool Invoke(string y) => !string.Equals(Value, y);
    }

    [Serializable]
    internal sealed class NotSameRefFilter : FSharpFunc<string, bool>
    {
        public string Value;

        internal NotSameRefFilter(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Returns true for every string except those ordinally equal to Value.
        /// </summary>
        public override bool Invoke(string y) => !string.Equals(Value, y);
    }

    [Serializable]
    internal sealed class FlowWorkPredicate : FSharpFunc<IrWork, bool>
    {
        /// <summary>
        /// Only works whose Id is in this set can pass, and then only after the system and flow
        /// names match.
        /// </summary>
        public FSharpSet<string> tokenReachableWorkIds;
        public string sysName;
        public string flowName;

        internal FlowWorkPredicate(FSharpSet<string> tokenReachableWorkIds, string sysName, string flowName)
        {
            this.tokenReachableWorkIds = tokenReachableWorkIds;
            this.sysName = sysName;
            this.flowName = flowName;
        }

        /// <summary>
        /// Both names are compared ordinally, so names differing only in case do not match. A work
        /// in the set but in another flow gives false.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.SystemName, sysName) && string.Equals(w.FlowName, flowName))
                return SetModule.Contains(w.Id, tokenReachableWorkIds);
            return false;
        }
    }

    [Serializable]
    internal sealed class WorkUidIdPairSelector : FSharpFunc<IrWork, Tuple<string, string>>
    {
        internal WorkUidIdPairSelector()
        {
        }

        /// <summary>
        /// Builds a fresh (Uid, Id) tuple for each work, with Uid first.
        /// </summary>
        public override Tuple<string, string> Invoke(IrWork w) => new Tuple<string, string>(w.Uid, w.Id);

        /// <summary>
        /// A single shared instance is enough because the selector holds no state.
        /// </summary>
        internal static readonly WorkUidIdPairSelector Instance = new WorkUidIdPairSelector();
    }

    [Serializable]
    internal sealed class EdgeIndexKey : FSharpFunc<IrEdgeGroup, int>
    {
        internal EdgeIndexKey()
        {
        }

        /// <summary>
        /// Exposes EdgeIndex as an int key, for example for sorting or grouping edge groups by
        /// index.
        /// </summary>
        public override int Invoke(IrEdgeGroup ed) => ed.EdgeIndex;

        internal static readonly EdgeIndexKey Instance = new EdgeIndexKey();
    }

    [Serializable]
    internal sealed class HasMultipleSourcesFilter : FSharpFunc<IrEdgeGroup, bool>
    {
        internal HasMultipleSourcesFilter()
        {
        }

        /// <summary>
        /// Any non-empty source list passes, including one with a single source. Explicit resets
        /// are always rejected, whatever their sources are.
        /// </summary>
        public override bool Invoke(IrEdgeGroup ed) => !ed.IsExplicitReset && !ed.Sources.IsEmpty;

        internal static readonly HasMultipleSourcesFilter Instance = new HasMultipleSourcesFilter();
    }

    [Serializable]
    internal sealed class MutexContainsPair : FSharpFunc<IrZoneMutex, bool>
    {
        public string First;
        public string Second;

        internal MutexContainsPair(string first, string second)
        {
            First = first;
            Second = second;
        }

        /// <summary>
        /// Tests First against the members with ListContainsKey, and only on success tests Second
        /// with ListContainsTag. If the first check fails, the second is never called.
        /// </summary>
        public override bool Invoke(IrZoneMutex zm)
        {
            if (ListContainsKey<string>(First, First, zm.Members))
                return ListContainsTag<string>(Second, Second, zm.Members);
            return false;
        }
    }

    [Serializable]
    internal sealed class SingleCapacityWorkPairMutex : FSharpFunc<IrZoneMutex, bool>
    {
        public IrWork First;
        public IrWork Second;

        internal SingleCapacityWorkPairMutex(IrWork first, IrWork second)
        {
            First = first;
            Second = second;
        }

        public override bool Invoke(IrZoneMutex zm)
        {
            // A negative capacity is clamped to 0, so capacities of -3, 0 and 1 all qualify, while
            // 2 or more never do. The membership checks run only for those single-capacity
            // mutexes.
            int capacity = Math.Max(0, zm.Capacity);
            if (capacity <= 1 && ListContainsValue<string>(First.Id, First.Id, zm.Members))
                return ListContainsName<string>(Second.Id, Second.Id, zm.Members);
            return false;
        }
    }

    [Serializable]
    internal sealed class WorkIdSelector5 : FSharpFunc<IrWork, string>
    {
        internal WorkIdSelector5()
        {
        }

        public override string Invoke(IrWork w) => w.Id;

        internal static readonly WorkIdSelector5 Instance = new WorkIdSelector5();
    }

    [Serializable]
    internal sealed class TryFindWork : FSharpFunc<EndpointItem, FSharpOption<IrWork>>
    {
        public FSharpMap<string, IrWork> workById;

        internal TryFindWork(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// MapModule.TryFind returns None for a ref that is not in workById instead of throwing, so
        /// Choose can drop unknown refs.
        /// </summary>
        public override FSharpOption<IrWork> Invoke(EndpointItem s) => MapModule.TryFind(s.Ref, workById);
    }

    [Serializable]
    internal sealed class WorkIdSelectorAlt : FSharpFunc<IrWork, string>
    {
        internal WorkIdSelectorAlt()
        {
        }

        public override string Invoke(IrWork w) => w.Id;

        internal static readonly WorkIdSelectorAlt Instance = new WorkIdSelectorAlt();
    }

    [Serializable]
    internal sealed class NonExitRoleWork : FSharpFunc<EndpointItem, FSharpOption<IrWork>>
    {
        public FSharpMap<string, IrWork> workById;

        internal NonExitRoleWork(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// Endpoints in the ExitRole role yield None even when their ref is a known work. Every
        /// other role resolves through workById.
        /// </summary>
        public override FSharpOption<IrWork> Invoke(EndpointItem t)
        {
            if (!t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
                return MapModule.TryFind(t.Ref, workById);
            return FSharpOption<IrWork>.None;
        }
    }

    [Serializable]
    internal sealed class EdgeGroupWorks : FSharpFunc<IrEdgeGroup, FSharpList<IrWork>>
    {
        public FSharpMap<string, IrWork> workById;

        internal EdgeGroupWorks(FSharpMap<string, IrWork> workById)
        {
            this.workById = workById;
        }

        /// <summary>
        /// Hands the whole edge group and the captured map to CollectEdgeWorks and returns its list
        /// unchanged.
        /// </summary>
        public override FSharpList<IrWork> Invoke(IrEdgeGroup ed) => CollectEdgeWorks(workById, ed);
    }

    [Serializable]
    internal sealed class WorkIdSelectorThird : FSharpFunc<IrWork, string>
    {
        internal WorkIdSelectorThird()
        {
        }

        public override string Invoke(IrWork w) => w.Id;

        internal static readonly WorkIdSelectorThird Instance = new WorkIdSelectorThird();
    }

    [Serializable]
    internal sealed class EndpointRefSelector3 : FSharpFunc<EndpointItem, string>
    {
        internal EndpointRefSelector3()
        {
        }

        /// <summary>
        /// Projects an endpoint to its raw Ref, without checking it against any work map.
        /// </summary>
        public override string Invoke(EndpointItem s) => s.Ref;

        internal static readonly EndpointRefSelector3 Instance = new EndpointRefSelector3();
    }

    [Serializable]
    internal sealed class LeftMutexPeerCheck : FSharpFunc<string, bool>
    {
        public ControlProjectIr Project;
        public FSharpMap<string, IrWork> workById;
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        public string LeftId;

        internal LeftMutexPeerCheck(
            ControlProjectIr project,
            FSharpMap<string, IrWork> workById,
            Dictionary<string, FSharpList<string>> mutexPeersByWork,
            string leftId)
        {
            Project = project;
            this.workById = workById;
            this.mutexPeersByWork = mutexPeersByWork;
            LeftId = leftId;
        }

        /// <summary>
        /// Both ids are checked first because the F# Map indexer throws KeyNotFoundException on a
        /// missing key. An unknown id on either side gives false rather than an exception.
        /// </summary>
        public override bool Invoke(string wb)
        {
            if (MapModule.ContainsKey(LeftId, workById) && MapModule.ContainsKey(wb, workById))
                return AreMutuallyExclusive(Project, mutexPeersByWork, workById[LeftId], workById[wb]);
            return false;
        }
    }

    [Serializable]
    internal sealed class MutexPeerSetCheck : FSharpFunc<string, bool>
    {
        public ControlProjectIr Project;
        public FSharpMap<string, IrWork> workById;
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        public FSharpSet<string> SecondSet;

        internal MutexPeerSetCheck(
            ControlProjectIr project,
            FSharpMap<string, IrWork> workById,
            Dictionary<string, FSharpList<string>> mutexPeersByWork,
            FSharpSet<string> secondSet)
        {
            Project = project;
            this.workById = workById;
            this.mutexPeersByWork = mutexPeersByWork;
            SecondSet = secondSet;
        }

        /// <summary>
        /// For one wa, this is true when some wb in SecondSet forms a pair with it that passes
        /// LeftMutexPeerCheck. Running Exists of this over a first set therefore asks whether any
        /// cross pair does. An empty SecondSet gives false.
        /// </summary>
        public override bool Invoke(string wa) =>
            SetModule.Exists(new LeftMutexPeerCheck(Project, workById, mutexPeersByWork, wa), SecondSet);
    }

    [Serializable]
    internal sealed class MutexConflictCheck : FSharpFunc<string, bool>
    {
        public ControlProjectIr Project;
        public FSharpMap<string, IrWork> workById;
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        public string LeftId;

        internal MutexConflictCheck(
            ControlProjectIr project,
            FSharpMap<string, IrWork> workById,
            Dictionary<string, FSharpList<string>> mutexPeersByWork,
            string leftId)
        {
            Project = project;
            this.workById = workById;
            this.mutexPeersByWork = mutexPeersByWork;
            LeftId = leftId;
        }

        /// <summary>
        /// Same guard as LeftMutexPeerCheck, but the pair is judged by AreMutexPeers instead of
        /// AreMutuallyExclusive.
        /// </summary>
        public override bool Invoke(string wb)
        {
            if (MapModule.ContainsKey(LeftId, workById) && MapModule.ContainsKey(wb, workById))
                return AreMutexPeers(Project, mutexPeersByWork, workById[LeftId], workById[wb]);
            return false;
        }
    }

    [Serializable]
    internal sealed class MutexConflictSetCheck : FSharpFunc<string, bool>
    {
        public ControlProjectIr Project;
        public FSharpMap<string, IrWork> workById;
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        public FSharpSet<string> SecondSet;

        internal MutexConflictSetCheck(
            ControlProjectIr project,
            FSharpMap<string, IrWork> workById,
            Dictionary<string, FSharpList<string>> mutexPeersByWork,
            FSharpSet<string> secondSet)
        {
            Project = project;
            this.workById = workById;
            this.mutexPeersByWork = mutexPeersByWork;
            SecondSet = secondSet;
        }

        /// <summary>
        /// Builds a fresh MutexConflictCheck for each wa and searches SecondSet for a partner. The
        /// search stops at the first match, and an empty set gives false.
        /// </summary>
        public override bool Invoke(string wa) =>
            SetModule.Exists(new MutexConflictCheck(Project, workById, mutexPeersByWork, wa), SecondSet);
    }

    [Serializable]
    internal sealed class InFirstSet : FSharpFunc<string, bool>
    {
        public FSharpSet<string> FirstSet;

        internal InFirstSet(FSharpSet<string> firstSet)
        {
            FirstSet = firstSet;
        }

        /// <summary>
        /// FSharpSet.Contains uses the set's ordinal string comparison.
        /// </summary>
        public override bool Invoke(string value) => FirstSet.Contains(value);
    }

    [Serializable]
    internal sealed class InSecondSet : FSharpFunc<string, bool>
    {
        public FSharpSet<string> SecondSet;

        internal InSecondSet(FSharpSet<string> secondSet)
        {
            SecondSet = secondSet;
        }

        public override bool Invoke(string value) => SecondSet.Contains(value);
    }

    [Serializable]
    internal sealed class MutexOverCapacity : FSharpFunc<IrZoneMutex, bool>
    {
        public FSharpSet<string> FirstSet;
        public FSharpSet<string> SecondSet;

        internal MutexOverCapacity(FSharpSet<string> firstSet, FSharpSet<string> secondSet)
        {
            FirstSet = firstSet;
            SecondSet = secondSet;
        }

        /// <summary>
        /// True when a mutex holds members from both sets and their combined count exceeds its
        /// capacity. Members are de-duplicated first, so repeats count once. A member that belongs
        /// to both sets still counts on each side. For example, with capacity 2, members [a, a, b,
        /// c], FirstSet {a} and SecondSet {b, c}, the distinct members are [a, b, c]. That gives 1
        /// in the first set and 2 in the second, and 3 &gt; 2 gives true.
        /// </summary>
        public override bool Invoke(IrZoneMutex zm)
        {
            int capacity = Math.Max(0, zm.Capacity);
            FSharpList<string> members = ListModule.Distinct(zm.Members);
            int inFirst = ListModule.Filter(new InFirstSet(FirstSet), members).Length;
            int inSecond = ListModule.Filter(new InSecondSet(SecondSet), members).Length;
            // If either side has no member in the mutex, the result is false whatever the
            // capacity.
            if (inFirst > 0 && inSecond > 0)
                return inFirst + inSecond > capacity;
            return false;
        }
    }

    [Serializable]
    internal sealed class TupleWorkIdSelector
        : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, string>
    {
        internal TupleWorkIdSelector()
        {
        }

        /// <summary>
        /// Takes the Id of the third element, which is the second IrWork in the tuple; the other
        /// elements are ignored.
        /// </summary>
        public override string Invoke(
            Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg) =>
            tupledArg.Item3.Id;

        internal static readonly TupleWorkIdSelector Instance = new TupleWorkIdSelector();
    }

    [Serializable]
    internal sealed class BoolTreeAndOperator : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal BoolTreeAndOperator()
        {
        }

        /// <summary>
        /// A two-argument closure around vbAnd, shaped for use where F# expects a binary combiner
        /// such as a reduce or fold over trees.
        /// </summary>
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) => vbAnd(a, b);

        internal static readonly BoolTreeAndOperator Instance = new BoolTreeAndOperator();
    }

    [Serializable]
    internal sealed partial class CurrentRefHolder : FSharpFunc<EndpointItem, bool>
    {
        /// <summary>
        /// Holds the string this predicate reads; it is a public mutable field, so whoever sets it
        /// must do so before the predicate is invoked.
        /// </summary>
        public string cur;
    }
}
