/*
 * Supplies the small F# function objects that TypedPlcIr passes to list, set and map functions
 * when it works out which works conflict and must be arbitrated. ZoneSummarizer turns each zone
 * into an (index, capacity, members) tuple. Those tuples are what the zone predicates read, and
 * what the pair checks forward as zonesIndexedForArb. The pair checks share the byWorkId,
 * mutexPeersById and passivePeersById maps captured at construction. They resolve both work ids
 * through byWorkId and hand the works to WorkConflicts or WorkConflictsStrict. Selectors that
 * capture nothing expose a single static Instance, while capturing ones are built fresh per use.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    internal sealed partial class PeersByWorkSelector : FSharpFunc<IrWork, Tuple<string, FSharpList<IrWork>>>
    {
        internal PeersByWorkSelector(ControlProjectIr controlProject)
        {
            this.ControlProject = controlProject;
        }

        /// <summary>
        /// Pairs a work's id with the list PassiveSystemResources.peers returns for that id, so
        /// mapping over works yields (id, peers) entries keyed by work id.
        /// </summary>
        public override Tuple<string, FSharpList<IrWork>> Invoke(IrWork w)
        {
            return new Tuple<string, FSharpList<IrWork>>(w.Id, PassiveSystemResources.peers(ControlProject, w.Id));
        }
    }

    /// <summary>
    /// Keeps only ids that name a work in byWorkId; ZoneSummarizer uses it to drop zone members
    /// that do not resolve to a known work.
    /// </summary>
    internal sealed class KnownWorkIdFilter : FSharpFunc<string, bool>
    {
        public FSharpMap<string, IrWork> byWorkId;

        internal KnownWorkIdFilter(FSharpMap<string, IrWork> byWorkId)
        {
            this.byWorkId = byWorkId;
        }

        public override bool Invoke(string key)
        {
            return byWorkId.ContainsKey(key);
        }
    }

    /// <summary>
    /// Takes a zone's index and the zone itself, so it fits an indexed map over the zone list and
    /// produces the tuple shape every zone predicate here reads.
    /// </summary>
    internal sealed class ZoneSummarizer : OptimizedClosures.FSharpFunc<int, IrZoneMutex, Tuple<int, int, FSharpList<string>>>
    {
        public FSharpMap<string, IrWork> byWorkId;

        internal ZoneSummarizer(FSharpMap<string, IrWork> byWorkId)
        {
            this.byWorkId = byWorkId;
        }

        public override Tuple<int, int, FSharpList<string>> Invoke(int zi, IrZoneMutex zone)
        {
            // Clamps negative capacities to zero, so a capacity of -3 becomes 0; capacities of
            // zero or one select the branch that SingleZoneArbitrationCheck tests.
            int capacity = Math.Max(0, zone.Capacity);
            // Removes duplicates first, then drops unknown ids; for members [a; b; a; x] where x
            // is not in byWorkId, the result is [a; b]. Without deduplication, a repeated member
            // would be counted twice by ZoneConflictPredicate.
            FSharpList<string> members = ListModule.Filter<string>(new KnownWorkIdFilter(byWorkId), ListModule.Distinct<string>(zone.Members));
            return new Tuple<int, int, FSharpList<string>>(zi, capacity, members);
        }
    }

    internal sealed class PassivePeerMatcher : FSharpFunc<IrWork, bool>
    {
        public IrWork work;

        internal PassivePeerMatcher(IrWork work)
        {
            this.work = work;
        }

        /// <summary>
        /// Ordinal id equality: true when peer p carries the same id as the captured work, and also
        /// when both ids are null.
        /// </summary>
        public override bool Invoke(IrWork p)
        {
            return string.Equals(p.Id, work.Id);
        }
    }

    /// <summary>
    /// Tests one zone tuple against a fixed pair of works, reading only the member list and
    /// ignoring index and capacity.
    /// </summary>
    internal sealed class ZoneConflictMatcher : FSharpFunc<Tuple<int, int, FSharpList<string>>, bool>
    {
        public IrWork first;
        public IrWork second;

        internal ZoneConflictMatcher(IrWork first, IrWork second)
        {
            this.first = first;
            this.second = second;
        }

        public override bool Invoke(Tuple<int, int, FSharpList<string>> tupledArg)
        {
            FSharpList<string> members = tupledArg.Item3;
            string firstId = first.Id;
            // The second work's id is checked only after the first id's check succeeds, so the
            // result is true only when both helpers report a hit in the same member list.
            if (TypedPlcIr.ContainsValueInIdList<string>(firstId, firstId, members))
            {
                string secondId = second.Id;
                return TypedPlcIr.ContainsValueInNameList<string>(secondId, secondId, members);
            }
            return false;
        }
    }

    internal sealed class PassivePeerMatcherStrict : FSharpFunc<IrWork, bool>
    {
        public IrWork work;

        internal PassivePeerMatcherStrict(IrWork work)
        {
            this.work = work;
        }

        /// <summary>
        /// Ordinal id equality: true when peer p has the same id as the captured work.
        /// </summary>
        public override bool Invoke(IrWork p)
        {
            return string.Equals(p.Id, work.Id);
        }
    }

    /// <summary>
    /// Applies the same two-id membership test as ZoneConflictMatcher, but only to zones whose
    /// capacity is zero or one.
    /// </summary>
    internal sealed class SingleZoneArbitrationCheck : FSharpFunc<Tuple<int, int, FSharpList<string>>, bool>
    {
        public IrWork first;
        public IrWork second;

        internal SingleZoneArbitrationCheck(IrWork first, IrWork second)
        {
            this.first = first;
            this.second = second;
        }

        public override bool Invoke(Tuple<int, int, FSharpList<string>> tupledArg)
        {
            int capacity = tupledArg.Item2;
            FSharpList<string> members = tupledArg.Item3;
            // A zone with capacity 2 or more returns false here regardless of membership; since
            // ZoneSummarizer clamps capacity, both 0 and 1 pass this test.
            if (capacity <= 1)
            {
                string firstId = first.Id;
                if (TypedPlcIr.ContainsValueInSourceList<string>(firstId, firstId, members))
                {
                    string secondId = second.Id;
                    return TypedPlcIr.ContainsValueInGroupList<string>(secondId, secondId, members);
                }
            }
            return false;
        }
    }

    internal sealed class EdgeIndexSelector2 : FSharpFunc<IrEdgeGroup, int>
    {
        internal EdgeIndexSelector2()
        {
        }

        /// <summary>
        /// Projects an edge group to its EdgeIndex; it is stateless, so the shared Instance is
        /// reused instead of allocating a closure per call.
        /// </summary>
        public override int Invoke(IrEdgeGroup ed)
        {
            return ed.EdgeIndex;
        }

        internal static readonly EdgeIndexSelector2 Instance = new EdgeIndexSelector2();
    }

    internal sealed class HasSourcesEdgePredicate : FSharpFunc<IrEdgeGroup, bool>
    {
        internal HasSourcesEdgePredicate()
        {
        }

        public override bool Invoke(IrEdgeGroup ed)
        {
            // True only for edge groups that are not explicit resets and have at least one source;
            // an explicit reset with sources is rejected, and so is a normal group with an empty
            // source list.
            return !ed.IsExplicitReset && !ed.Sources.IsEmpty;
        }

        internal static readonly HasSourcesEdgePredicate Instance = new HasSourcesEdgePredicate();
    }

    internal sealed class EndpointWorkLookup : FSharpFunc<EndpointItem, FSharpOption<IrWork>>
    {
        public FSharpMap<string, IrWork> byWorkId;

        internal EndpointWorkLookup(FSharpMap<string, IrWork> byWorkId)
        {
            this.byWorkId = byWorkId;
        }

        /// <summary>
        /// Resolves an endpoint's Ref to its work; TryFind yields None for a ref missing from
        /// byWorkId, so an unknown ref produces no work instead of throwing.
        /// </summary>
        public override FSharpOption<IrWork> Invoke(EndpointItem s)
        {
            return MapModule.TryFind<string, IrWork>(s.Ref, byWorkId);
        }
    }

    internal sealed class NonExitEndpointWorkLookup : FSharpFunc<EndpointItem, FSharpOption<IrWork>>
    {
        public FSharpMap<string, IrWork> byWorkId;

        internal NonExitEndpointWorkLookup(FSharpMap<string, IrWork> byWorkId)
        {
            this.byWorkId = byWorkId;
        }

        public override FSharpOption<IrWork> Invoke(EndpointItem t)
        {
            // Exit-role endpoints return None before any lookup happens, so only non-exit
            // endpoints with a known Ref resolve to a work. The role comparison uses F# generic
            // equality.
            if (!t.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
            {
                return MapModule.TryFind<string, IrWork>(t.Ref, byWorkId);
            }
            return FSharpOption<IrWork>.None;
        }
    }

    internal sealed class WorkIdSelector8 : FSharpFunc<IrWork, string>
    {
        internal WorkIdSelector8()
        {
        }

        /// <summary>
        /// Projects a work to its Id; the static Instance avoids allocating a closure for every
        /// use.
        /// </summary>
        public override string Invoke(IrWork w)
        {
            return w.Id;
        }

        internal static readonly WorkIdSelector8 Instance = new WorkIdSelector8();
    }

    internal sealed class EndpointRefSelector4 : FSharpFunc<EndpointItem, string>
    {
        internal EndpointRefSelector4()
        {
        }

        /// <summary>
        /// Projects an endpoint item to its Ref string, which is the key used for lookups in
        /// byWorkId.
        /// </summary>
        public override string Invoke(EndpointItem s)
        {
            return s.Ref;
        }

        internal static readonly EndpointRefSelector4 Instance = new EndpointRefSelector4();
    }

    internal sealed class ArbitrationPairCheck : FSharpFunc<string, bool>
    {
        public FSharpMap<string, IrWork> byWorkId;
        public FSharpMap<string, FSharpList<string>> mutexPeersById;
        public FSharpMap<string, FSharpList<IrWork>> passivePeersById;
        public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;
        /// <summary>
        /// The fixed left-hand work of every pair this instance tests; Invoke supplies the
        /// right-hand id.
        /// </summary>
        public string firstWorkId;

        internal ArbitrationPairCheck(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, string firstWorkId)
        {
            this.byWorkId = byWorkId;
            this.mutexPeersById = mutexPeersById;
            this.passivePeersById = passivePeersById;
            this.zonesIndexedForArb = zonesIndexedForArb;
            this.firstWorkId = firstWorkId;
        }

        public override bool Invoke(string wb)
        {
            // Both ids are tested with ContainsKey first because the FSharpMap indexer below
            // throws KeyNotFoundException for a missing key. An unknown id on either side yields
            // false instead.
            if (MapModule.ContainsKey<string, IrWork>(firstWorkId, byWorkId) && MapModule.ContainsKey<string, IrWork>(wb, byWorkId))
            {
                return TypedPlcIr.WorkConflicts(mutexPeersById, passivePeersById, zonesIndexedForArb, byWorkId[firstWorkId], byWorkId[wb]);
            }
            return false;
        }
    }

    /// <summary>
    /// For a work id wa, reports whether any id in partnerIds conflicts with it. SetModule.Exists
    /// stops at the first true result, and an empty partnerIds gives false. A new
    /// ArbitrationPairCheck capturing wa is built on each call.
    /// </summary>
    internal sealed class AnyArbitrationPartner : FSharpFunc<string, bool>
    {
        public FSharpMap<string, IrWork> byWorkId;
        public FSharpMap<string, FSharpList<string>> mutexPeersById;
        public FSharpMap<string, FSharpList<IrWork>> passivePeersById;
        public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;
        /// <summary>
        /// The candidate partner ids scanned for each work id passed to Invoke.
        /// </summary>
        public FSharpSet<string> partnerIds;

        internal AnyArbitrationPartner(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, FSharpSet<string> partnerIds)
        {
            this.byWorkId = byWorkId;
            this.mutexPeersById = mutexPeersById;
            this.passivePeersById = passivePeersById;
            this.zonesIndexedForArb = zonesIndexedForArb;
            this.partnerIds = partnerIds;
        }

        public override bool Invoke(string wa)
        {
            return SetModule.Exists<string>(new ArbitrationPairCheck(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, wa), partnerIds);
        }
    }

    /// <summary>
    /// Same shape as ArbitrationPairCheck but delegates to WorkConflictsStrict; the two families
    /// differ only in which conflict test they run.
    /// </summary>
    internal sealed class ConflictPairCheck : FSharpFunc<string, bool>
    {
        public FSharpMap<string, IrWork> byWorkId;
        public FSharpMap<string, FSharpList<string>> mutexPeersById;
        public FSharpMap<string, FSharpList<IrWork>> passivePeersById;
        public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;
        public string firstWorkId;

        internal ConflictPairCheck(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, string firstWorkId)
        {
            this.byWorkId = byWorkId;
            this.mutexPeersById = mutexPeersById;
            this.passivePeersById = passivePeersById;
            this.zonesIndexedForArb = zonesIndexedForArb;
            this.firstWorkId = firstWorkId;
        }

        public override bool Invoke(string wb)
        {
            // Same guard as ArbitrationPairCheck: a missing id on either side gives false rather
            // than a lookup exception.
            if (MapModule.ContainsKey<string, IrWork>(firstWorkId, byWorkId) && MapModule.ContainsKey<string, IrWork>(wb, byWorkId))
            {
                return TypedPlcIr.WorkConflictsStrict(mutexPeersById, passivePeersById, zonesIndexedForArb, byWorkId[firstWorkId], byWorkId[wb]);
            }
            return false;
        }
    }

    /// <summary>
    /// Counterpart of AnyArbitrationPartner built on ConflictPairCheck: true when some partner id
    /// conflicts with wa, false for an empty partner set.
    /// </summary>
    internal sealed class AnyConflictPartner : FSharpFunc<string, bool>
    {
        public FSharpMap<string, IrWork> byWorkId;
        public FSharpMap<string, FSharpList<string>> mutexPeersById;
        public FSharpMap<string, FSharpList<IrWork>> passivePeersById;
        public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;
        public FSharpSet<string> partnerIds;

        internal AnyConflictPartner(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, FSharpSet<string> partnerIds)
        {
            this.byWorkId = byWorkId;
            this.mutexPeersById = mutexPeersById;
            this.passivePeersById = passivePeersById;
            this.zonesIndexedForArb = zonesIndexedForArb;
            this.partnerIds = partnerIds;
        }

        public override bool Invoke(string wa)
        {
            return SetModule.Exists<string>(new ConflictPairCheck(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, wa), partnerIds);
        }
    }

    internal sealed class FirstSetMemberTest : FSharpFunc<string, bool>
    {
        public FSharpSet<string> firstSet;

        internal FirstSetMemberTest(FSharpSet<string> firstSet)
        {
            this.firstSet = firstSet;
        }

        /// <summary>
        /// Membership test against the captured first set; ZoneConflictPredicate uses it to count
        /// zone members that belong to that set.
        /// </summary>
        public override bool Invoke(string value)
        {
            return firstSet.Contains(value);
        }
    }

    internal sealed class SecondSetMemberTest : FSharpFunc<string, bool>
    {
        public FSharpSet<string> secondSet;

        internal SecondSetMemberTest(FSharpSet<string> secondSet)
        {
            this.secondSet = secondSet;
        }

        public override bool Invoke(string value)
        {
            return secondSet.Contains(value);
        }
    }

    /// <summary>
    /// Flags a zone shared by two groups of works: both groups must have at least one member in the
    /// zone, and their combined count must exceed the zone's capacity.
    /// </summary>
    internal sealed class ZoneConflictPredicate : FSharpFunc<Tuple<int, int, FSharpList<string>>, bool>
    {
        public FSharpSet<string> firstSet;
        public FSharpSet<string> secondSet;

        internal ZoneConflictPredicate(FSharpSet<string> firstSet, FSharpSet<string> secondSet)
        {
            this.firstSet = firstSet;
            this.secondSet = secondSet;
        }

        public override bool Invoke(Tuple<int, int, FSharpList<string>> tupledArg)
        {
            int capacity = tupledArg.Item2;
            FSharpList<string> members = tupledArg.Item3;
            // An id present in both sets is counted in both totals, so it adds two toward the
            // capacity comparison.
            int firstCount = ListModule.Filter<string>(new FirstSetMemberTest(firstSet), members).Length;
            int secondCount = ListModule.Filter<string>(new SecondSetMemberTest(secondSet), members).Length;
            if (firstCount > 0 && secondCount > 0)
            {
                // With firstSet {a}, secondSet {b; c}, members [a; b; c] and capacity 2, the
                // counts are 1 and 2, and 3 > 2 gives true; with capacity 3 the result is false.
                // If either count is zero the zone never conflicts, however small its capacity.
                return firstCount + secondCount > capacity;
            }
            return false;
        }
    }

    internal sealed class WorkIndexPairer : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<string, int>>
    {
        internal WorkIndexPairer()
        {
        }

        /// <summary>
        /// Emits (id, position), so an indexed map over a works list yields an id-to-index table;
        /// the work at position 1 with id W2 yields ("W2", 1).
        /// </summary>
        public override Tuple<string, int> Invoke(int i, IrWork w)
        {
            return new Tuple<string, int>(w.Id, i);
        }

        internal static readonly WorkIndexPairer Instance = new WorkIndexPairer();
    }

    internal sealed class PassivePeerArbitrationCheck : FSharpFunc<string, bool>
    {
        public FSharpMap<string, IrWork> byWorkId;
        public FSharpMap<string, FSharpList<string>> mutexPeersById;
        public FSharpMap<string, FSharpList<IrWork>> passivePeersById;
        public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;
        public IrWork work;

        internal PassivePeerArbitrationCheck(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, IrWork work)
        {
            this.byWorkId = byWorkId;
            this.mutexPeersById = mutexPeersById;
            this.passivePeersById = passivePeersById;
            this.zonesIndexedForArb = zonesIndexedForArb;
            this.work = work;
        }

        /// <summary>
        /// Ids not in byWorkId give false; a known id is resolved and tested with WorkConflicts
        /// against the captured work.
        /// </summary>
        public override bool Invoke(string tid)
        {
            if (MapModule.ContainsKey<string, IrWork>(tid, byWorkId))
            {
                return TypedPlcIr.WorkConflicts(mutexPeersById, passivePeersById, zonesIndexedForArb, work, byWorkId[tid]);
            }
            return false;
        }
    }

    internal sealed class WorkSortKeys : FSharpFunc<IrWork, Tuple<string, string>>
    {
        internal WorkSortKeys()
        {
        }

        /// <summary>
        /// F# structural comparison of this tuple orders works by Uid first and uses Id only to
        /// break ties between equal Uids.
        /// </summary>
        public override Tuple<string, string> Invoke(IrWork w)
        {
            return new Tuple<string, string>(w.Uid, w.Id);
        }

        internal static readonly WorkSortKeys Instance = new WorkSortKeys();
    }

    internal sealed class EdgeIndexKeySelector : FSharpFunc<IrEdgeGroup, int>
    {
        internal EdgeIndexKeySelector()
        {
        }

        public override int Invoke(IrEdgeGroup ed)
        {
            return ed.EdgeIndex;
        }

        internal static readonly EdgeIndexKeySelector Instance = new EdgeIndexKeySelector();
    }

    internal sealed class CallTargetConflictCheck : OptimizedClosures.FSharpFunc<int, int, bool>
    {
        public FSharpMap<string, IrWork> byWorkId;
        public FSharpMap<string, FSharpList<string>> mutexPeersById;
        public FSharpMap<string, FSharpList<IrWork>> passivePeersById;
        public FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb;
        /// <summary>
        /// Each entry pairs a work id with the call tuples grouped under it; Invoke reads only the
        /// id.
        /// </summary>
        public Tuple<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>>[] callTargetArr;

        internal CallTargetConflictCheck(FSharpMap<string, IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, Tuple<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>>[] callTargetArr)
        {
            this.byWorkId = byWorkId;
            this.mutexPeersById = mutexPeersById;
            this.passivePeersById = passivePeersById;
            this.zonesIndexedForArb = zonesIndexedForArb;
            this.callTargetArr = callTargetArr;
        }

        /// <summary>
        /// Compares the entries at positions i and j through WorkConflicts. Neither the array
        /// access nor the map indexer is guarded here, so both indices must be within callTargetArr
        /// and both ids must be keys of byWorkId.
        /// </summary>
        public override bool Invoke(int i, int j)
        {
            return TypedPlcIr.WorkConflicts(mutexPeersById, passivePeersById, zonesIndexedForArb, byWorkId[callTargetArr[i].Item1], byWorkId[callTargetArr[j].Item1]);
        }
    }

    internal sealed class EdgeIndexOrderKey : FSharpFunc<IrEdgeGroup, int>
    {
        internal EdgeIndexOrderKey()
        {
        }

        /// <summary>
        /// Another EdgeIndex projection with its own static Instance, usable wherever edge groups
        /// are ordered or keyed by index.
        /// </summary>
        public override int Invoke(IrEdgeGroup ed)
        {
            return ed.EdgeIndex;
        }

        internal static readonly EdgeIndexOrderKey Instance = new EdgeIndexOrderKey();
    }
}
