/*
 * Derives three views over a project IR's passive-system works and caches each in a weak table
 * keyed by the IR instance. groups keeps the passive works, buckets them by system name and sorts
 * both the buckets and their members. peers and pairs are both built from groups, so whichever is
 * asked for first also fills the group cache. peers maps each work id to the other works in its
 * bucket. pairs lists every unordered work pair inside a bucket with a flag taken from
 * allowsHoldHandoff. The nested classes are the F# function objects that these list operations
 * take as arguments.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

/// <summary>
/// Cached views over the passive-system works of a <see cref="ControlProjectIr"/>: works grouped by system,
/// the peers of each work and the work pairs with their hold-handoff flag.
/// </summary>
public static partial class PassiveSystemResources
{
    /// <summary>
    /// An entry lives only as long as its IR object; GetValue runs the builder on the first request
    /// for an instance and returns the stored list after that.
    /// </summary>
    internal static ConditionalWeakTable<ControlProjectIr, FSharpList<Tuple<string, FSharpList<IrWork>>>> groupCache { get; }
        = new ConditionalWeakTable<ControlProjectIr, FSharpList<Tuple<string, FSharpList<IrWork>>>>();

    /// <summary>
    /// Keyed by work id; each value is the list of the other passive works in the same system
    /// bucket.
    /// </summary>
    internal static ConditionalWeakTable<ControlProjectIr, FSharpMap<string, FSharpList<IrWork>>> peerCache { get; }
        = new ConditionalWeakTable<ControlProjectIr, FSharpMap<string, FSharpList<IrWork>>>();

    /// <summary>
    /// True when any mutex in ir.Mutexes names the two work ids in either order, and false when
    /// there are no mutexes. Every pair that pairs builds takes its flag from here.
    /// </summary>
    public static bool allowsHoldHandoff(ControlProjectIr ir, string left, string right)
    {
        return ListModule.Exists(new MatchesHandoffPair(left, right), ir.Mutexes);
    }

    /// <summary>
    /// Each tuple is (system name, left work id, right work id, hold-handoff flag).
    /// </summary>
    internal static ConditionalWeakTable<ControlProjectIr, FSharpList<Tuple<string, string, string, bool>>> pairCache { get; }
        = new ConditionalWeakTable<ControlProjectIr, FSharpList<Tuple<string, string, string, bool>>>();

    /// <summary>
    /// BuildPeers and BuildPairs both read through this, so the grouping is computed once per IR
    /// however many views are requested.
    /// </summary>
    internal static FSharpList<Tuple<string, FSharpList<IrWork>>> groups(ControlProjectIr ir) => groupCache.GetValue(ir, BuildGroups.Invoke);

    /// <summary>The other passive works of the work's system; none for an unknown or active work.</summary>
    public static FSharpList<IrWork> peers(ControlProjectIr ir, string workId)
    {
        // A work id missing from the map, such as that of an active work, gives None and so the
        // empty list.
        FSharpOption<FSharpList<IrWork>> found = MapModule.TryFind(workId, peerCache.GetValue(ir, BuildPeers.Invoke));
        return found == null ? FSharpList<IrWork>.Empty : found.Value;
    }

    public static FSharpList<Tuple<string, string, string, bool>> pairs(ControlProjectIr ir) => pairCache.GetValue(ir, BuildPairs.Invoke);

    [Serializable]
    internal sealed class WorkSortKey : FSharpFunc<IrWork, Tuple<string, string>>
    {
        internal static readonly WorkSortKey Instance = new WorkSortKey();
        [DebuggerNonUserCode]
        internal WorkSortKey()
        {
        }
        public override Tuple<string, string> Invoke(IrWork work)
        {
            // Compares the flow name first and uses the id only to break ties, so ("F1","w2")
            // sorts before ("F2","w1").
            return new Tuple<string, string>(work.FlowName, work.Id);
        }
    }

    [Serializable]
    internal sealed class SortGroupMembers : FSharpFunc<Tuple<string, FSharpList<IrWork>>, Tuple<string, FSharpList<IrWork>>>
    {
        internal static readonly SortGroupMembers Instance = new SortGroupMembers();
        [DebuggerNonUserCode]
        internal SortGroupMembers()
        {
        }
        public override Tuple<string, FSharpList<IrWork>> Invoke(Tuple<string, FSharpList<IrWork>> tupledArg)
        {
            string key = tupledArg.Item1;
            FSharpList<IrWork> members = tupledArg.Item2;
            // ListModule.SortBy is stable, so works with equal flow name and id keep their
            // incoming order.
            return new Tuple<string, FSharpList<IrWork>>(key, ListModule.SortBy<IrWork, Tuple<string, string>>(WorkSortKey.Instance, members));
        }
    }

    [Serializable]
    internal sealed class GroupKey : FSharpFunc<Tuple<string, FSharpList<IrWork>>, string>
    {
        internal static readonly GroupKey Instance = new GroupKey();
        [DebuggerNonUserCode]
        internal GroupKey()
        {
        }
        public override string Invoke(Tuple<string, FSharpList<IrWork>> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    [Serializable]
    internal sealed class SystemNameOfWork : FSharpFunc<IrWork, string>
    {
        internal static readonly SystemNameOfWork Instance = new SystemNameOfWork();
        [DebuggerNonUserCode]
        internal SystemNameOfWork()
        {
        }
        public override string Invoke(IrWork work)
        {
            // The bucket key; BuildGroups groups by it and then sorts the buckets on it through
            // GroupKey.
            return work.SystemName;
        }
    }

    [Serializable]
    internal sealed class IsPassiveWork : FSharpFunc<IrWork, bool>
    {
        internal static readonly IsPassiveWork Instance = new IsPassiveWork();
        [DebuggerNonUserCode]
        internal IsPassiveWork()
        {
        }
        public override bool Invoke(IrWork work)
        {
            SystemKind system = work.SystemKind;
            SystemKind passiveSystem = SystemKind.PassiveSystem;
            // Only works whose SystemKind equals PassiveSystem pass the filter; works of any other
            // kind appear in no group, peer list or pair.
            return system.Equals(passiveSystem, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    [Serializable]
    internal static class BuildGroups
    {
        internal static FSharpList<Tuple<string, FSharpList<IrWork>>> Invoke(ControlProjectIr ir)
        {
            // Under ds2/v2 no groups are produced, which leaves peers and pairs empty as well.
            if (string.Equals(ir.LanguageVersion, "ds2/v2"))
            {
                return FSharpList<Tuple<string, FSharpList<IrWork>>>.Empty;
            }
            // Steps: keep the passive works, group them by system name, sort the groups by system
            // name, then sort inside each group. Groups and pairs come out in a fixed order
            // whatever order ir.Works has.
            return ListModule.Map(SortGroupMembers.Instance, ListModule.SortBy(GroupKey.Instance, ListModule.GroupBy(SystemNameOfWork.Instance, ListModule.Filter(IsPassiveWork.Instance, ir.Works))));
        }
    }

    [Serializable]
    internal sealed class MatchesHandoffPair : FSharpFunc<IrMutex, bool>
    {
        /// <summary>
        /// Captured ids of the pair being tested, one closure for each allowsHoldHandoff call.
        /// </summary>
        public string left;
        public string right;
        [DebuggerNonUserCode]
        internal MatchesHandoffPair(string left, string right)
        {
            this.left = left;
            this.right = right;
        }

        public override bool Invoke(IrMutex pair)
        {
            // The test is symmetric: the query (a,b) and the query (b,a) both match a mutex stored
            // as Left=a, Right=b.
            if (string.Equals(pair.Left, left) && string.Equals(pair.Right, right))
            {
                return true;
            }
            if (string.Equals(pair.Left, right))
            {
                return string.Equals(pair.Right, left);
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class IsOtherWork : FSharpFunc<IrWork, bool>
    {
        public IrWork work;
        [DebuggerNonUserCode]
        internal IsOtherWork(IrWork work)
        {
            this.work = work;
        }

        public override bool Invoke(IrWork other)
        {
            // Excludes members by id rather than by reference, so any member that shares the
            // work's id is dropped as well.
            return !string.Equals(other.Id, work.Id);
        }
    }

    [Serializable]
    internal sealed class PeersOfWork : FSharpFunc<IrWork, Tuple<string, FSharpList<IrWork>>>
    {
        public FSharpList<IrWork> members;
        [DebuggerNonUserCode]
        internal PeersOfWork(FSharpList<IrWork> members)
        {
            this.members = members;
        }

        public override Tuple<string, FSharpList<IrWork>> Invoke(IrWork work)
        {
            // For a group [a,b,c] this yields a→[b,c], b→[a,c] and c→[a,b], each list keeping the
            // group's sorted order.
            return new Tuple<string, FSharpList<IrWork>>(work.Id, ListModule.Filter(new IsOtherWork(work), members));
        }
    }

    [Serializable]
    internal sealed class PeersOfGroup : FSharpFunc<Tuple<string, FSharpList<IrWork>>, FSharpList<Tuple<string, FSharpList<IrWork>>>>
    {
        internal static readonly PeersOfGroup Instance = new PeersOfGroup();
        [DebuggerNonUserCode]
        internal PeersOfGroup()
        {
        }
        public override FSharpList<Tuple<string, FSharpList<IrWork>>> Invoke(Tuple<string, FSharpList<IrWork>> tupledArg)
        {
            FSharpList<IrWork> members = tupledArg.Item2;
            return ListModule.Map(new PeersOfWork(members), members);
        }
    }

    [Serializable]
    internal static class BuildPeers
    {
        internal static FSharpMap<string, FSharpList<IrWork>> Invoke(ControlProjectIr ir)
        {
            // Map.ofList keeps the last entry for a repeated key, so if a work id occurred twice,
            // the later peer list would be the one stored.
            return MapModule.OfList(ListModule.Collect(PeersOfGroup.Instance, PassiveSystemResources.groups(ir)));
        }
    }

    [Serializable]
    internal sealed class PairWithLeft : FSharpFunc<IrWork, Tuple<string, string, string, bool>>
    {
        public ControlProjectIr ir;
        public string system;
        public IrWork left;
        [DebuggerNonUserCode]
        internal PairWithLeft(ControlProjectIr ir, string system, IrWork left)
        {
            this.ir = ir;
            this.system = system;
            this.left = left;
        }

        public override Tuple<string, string, string, bool> Invoke(IrWork right)
        {
            // The flag is looked up in the order (left, right), which gives the same result as
            // (right, left) because the match is symmetric.
            return new Tuple<string, string, string, bool>(system, left.Id, right.Id, PassiveSystemResources.allowsHoldHandoff(ir, left.Id, right.Id));
        }
    }

    [Serializable]
    internal sealed class PairsFromIndex : OptimizedClosures.FSharpFunc<int, IrWork, FSharpList<Tuple<string, string, string, bool>>>
    {
        public ControlProjectIr ir;
        public string system;
        public FSharpList<IrWork> works;
        [DebuggerNonUserCode]
        internal PairsFromIndex(ControlProjectIr ir, string system, FSharpList<IrWork> works)
        {
            this.ir = ir;
            this.system = system;
            this.works = works;
        }

        public override FSharpList<Tuple<string, string, string, bool>> Invoke(int index, IrWork left)
        {
            // Skipping index+1 pairs each work only with the works after it, so a group [a,b,c]
            // yields (a,b), (a,c) and (b,c). That is n(n-1)/2 pairs, with no self pairs and no
            // reversed duplicates; a group with one work yields none.
            return ListModule.Map(new PairWithLeft(ir, system, left), ListModule.Skip(index + 1, works));
        }
    }

    [Serializable]
    internal sealed class PairsOfGroup : FSharpFunc<Tuple<string, FSharpList<IrWork>>, FSharpList<Tuple<string, string, string, bool>>>
    {
        public ControlProjectIr ir;
        [DebuggerNonUserCode]
        internal PairsOfGroup(ControlProjectIr ir)
        {
            this.ir = ir;
        }

        public override FSharpList<Tuple<string, string, string, bool>> Invoke(Tuple<string, FSharpList<IrWork>> tupledArg)
        {
            string system = tupledArg.Item1;
            FSharpList<IrWork> works = tupledArg.Item2;
            // MapIndexed passes each work's position in the sorted group, which PairsFromIndex
            // uses to start after that work.
            FSharpList<FSharpList<Tuple<string, string, string, bool>>> nested = ListModule.MapIndexed<IrWork, FSharpList<Tuple<string, string, string, bool>>>(new PairsFromIndex(ir, system, works), works);
            return ListModule.Concat(nested);
        }
    }

    [Serializable]
    internal static class BuildPairs
    {
        internal static FSharpList<Tuple<string, string, string, bool>> Invoke(ControlProjectIr ir)
        {
            // The groups are already sorted by system name, so the pairs come out ordered by
            // system, then by left work, then by right work.
            return ListModule.Collect(new PairsOfGroup(ir), PassiveSystemResources.groups(ir));
        }
    }
}
