/*
 * Function objects used by ClosedInitialGuard with F# list, set and map operations: predicates
 * over works, edge groups and endpoints, tuple projections, and ordinal comparers for strings and
 * string pairs. Each edge-group predicate checks that the group is a transfer and not an explicit
 * reset before looking at its sources or targets. Capturing closures take a work, id, set, map or
 * ref cell at construction and read it on each Invoke. Stateless closures are reached through a
 * shared static Instance. The grouping helpers turn a key and its list of pairs into either the
 * key's distinct second values or, when there is more than one, an ambiguity result.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
namespace Melronor.Ir;

public static partial class ClosedInitialGuard
{
    /// <summary>
    /// Removes the leading optional string from a five-tuple and returns the other four items in
    /// their original order.
    /// </summary>
    internal sealed class DropLeadingOption : FSharpFunc<Tuple<FSharpOption<string>, ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>, Tuple<ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>>
    {
        internal DropLeadingOption()
        {
        }

        public override Tuple<ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>> Invoke(Tuple<FSharpOption<string>, ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>> tupledArg)
        {
            return new Tuple<ApiDecl, string, FSharpList<IrWork>, FSharpList<IrWork>>(tupledArg.Item2, tupledArg.Item3, tupledArg.Item4, tupledArg.Item5);
        }

        internal static readonly DropLeadingOption Instance = new DropLeadingOption();
    }

    /// <summary>
    /// Two-argument form, so a sort can pass both strings to Invoke in one call. Ordinal means
    /// comparison by code unit, not culture: "B" (0x42) sorts before "a" (0x61).
    /// </summary>
    internal sealed class OrdinalCompare : OptimizedClosures.FSharpFunc<string, string, int>
    {
        internal OrdinalCompare()
        {
        }

        public override int Invoke(string left, string right)
        {
            return StringComparer.Ordinal.Compare(left, right);
        }

        internal static readonly OrdinalCompare Instance = new OrdinalCompare();
    }

    internal sealed class SecondOfPair : FSharpFunc<Tuple<string, string>, string>
    {
        internal SecondOfPair()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly SecondOfPair Instance = new SecondOfPair();
    }

    /// <summary>
    /// Keeps a key only when its pairs hold more than one distinct second value, so keys that map
    /// to a single value drop out of a Choose.
    /// </summary>
    internal sealed class AmbiguousSeconds : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, FSharpOption<Tuple<string, FSharpList<string>>>>
    {
        internal AmbiguousSeconds()
        {
        }

        public override FSharpOption<Tuple<string, FSharpList<string>>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
        {
            string key = tupledArg.Item1;
            FSharpList<Tuple<string, string>> pairs = tupledArg.Item2;
            // Distinct runs before the sort so duplicates are not counted. The ordinal sort makes
            // the reported list independent of input order. Example: ("k", [("k","y"); ("k","x");
            // ("k","y")]) gives ["x"; "y"] with length 2, so the result is Some("k", ["x"; "y"]).
            FSharpList<string> seconds = ListModule.SortWith<string>(OrdinalCompare.Instance, ListModule.Distinct<string>(ListModule.Map<Tuple<string, string>, string>(SecondOfPair.Instance, pairs)));
            if (seconds.Length > 1)
            {
                return FSharpOption<Tuple<string, FSharpList<string>>>.Some(new Tuple<string, FSharpList<string>>(key, seconds));
            }
            // A null reference is the None case of an F# option. A key whose pairs all share one
            // second value, or a key with an empty list, ends here.
            return null;
        }

        internal static readonly AmbiguousSeconds Instance = new AmbiguousSeconds();
    }

    internal sealed class FirstOfPair : FSharpFunc<Tuple<string, string>, string>
    {
        internal FirstOfPair()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly FirstOfPair Instance = new FirstOfPair();
    }

    /// <summary>
    /// Projects a five-tuple to its first three strings. The fourth string and the trailing list
    /// are dropped.
    /// </summary>
    internal sealed class FirstThreeOfFive : FSharpFunc<Tuple<string, string, string, string, FSharpList<string>>, Tuple<string, string, string>>
    {
        internal FirstThreeOfFive()
        {
        }

        public override Tuple<string, string, string> Invoke(Tuple<string, string, string, string, FSharpList<string>> tupledArg)
        {
            return new Tuple<string, string, string>(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3);
        }

        internal static readonly FirstThreeOfFive Instance = new FirstThreeOfFive();
    }

    /// <summary>
    /// Drops the trailing string and returns the nested pair unchanged.
    /// </summary>
    internal sealed class PairOfKeyed : FSharpFunc<Tuple<Tuple<string, string>, string>, Tuple<string, string>>
    {
        internal PairOfKeyed()
        {
        }

        public override Tuple<string, string> Invoke(Tuple<Tuple<string, string>, string> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly PairOfKeyed Instance = new PairOfKeyed();
    }

    internal sealed class PairHead : FSharpFunc<Tuple<string, string>, string>
    {
        internal PairHead()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly PairHead Instance = new PairHead();
    }

    /// <summary>
    /// Second stage of a curried pair comparer. It holds the left pair (w1, k1) and compares it
    /// with the right pair. The first items are compared ordinally and the second items only break
    /// ties. Example: ("a","z") against ("a","b") has equal first items, and "z" is greater than
    /// "b", so the result is positive.
    /// </summary>
    internal sealed class ComparePairTo : FSharpFunc<Tuple<string, string>, int>
    {
        public string w1;
        public string k1;

        internal ComparePairTo(string w1, string k1)
        {
            this.w1 = w1;
            this.k1 = k1;
        }

        public override int Invoke(Tuple<string, string> tupledArg)
        {
            // A nonzero result from the first items decides the order, and the second items are
            // not examined.
            int result = StringComparer.Ordinal.Compare(w1, tupledArg.Item1);
            if (result != 0)
            {
                return result;
            }
            return StringComparer.Ordinal.Compare(k1, tupledArg.Item2);
        }
    }

    /// <summary>
    /// Curried comparer. Invoke on the left pair returns a ComparePairTo holding it, and applying
    /// that to the right pair gives the comparison result.
    /// </summary>
    internal sealed class PairComparer : FSharpFunc<Tuple<string, string>, FSharpFunc<Tuple<string, string>, int>>
    {
        internal PairComparer()
        {
        }

        public override FSharpFunc<Tuple<string, string>, int> Invoke(Tuple<string, string> tupledArg)
        {
            return new ComparePairTo(tupledArg.Item1, tupledArg.Item2);
        }

        internal static readonly PairComparer Instance = new PairComparer();
    }

    internal sealed class PairOwner : FSharpFunc<Tuple<string, string>, string>
    {
        internal PairOwner()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly PairOwner Instance = new PairOwner();
    }

    /// <summary>
    /// Same lexicographic ordinal comparison as ComparePairTo: first items first, then second items
    /// as a tie-break.
    /// </summary>
    internal sealed class OrdinalPairCompare : FSharpFunc<Tuple<string, string>, int>
    {
        public string w1;
        public string a1;

        internal OrdinalPairCompare(string w1, string a1)
        {
            this.w1 = w1;
            this.a1 = a1;
        }

        public override int Invoke(Tuple<string, string> tupledArg)
        {
            int result = StringComparer.Ordinal.Compare(w1, tupledArg.Item1);
            if (result != 0)
            {
                return result;
            }
            return StringComparer.Ordinal.Compare(a1, tupledArg.Item2);
        }
    }

    /// <summary>
    /// Curried entry point that captures the left pair in an OrdinalPairCompare.
    /// </summary>
    internal sealed class OrdinalPairComparer : FSharpFunc<Tuple<string, string>, FSharpFunc<Tuple<string, string>, int>>
    {
        internal OrdinalPairComparer()
        {
        }

        public override FSharpFunc<Tuple<string, string>, int> Invoke(Tuple<string, string> tupledArg)
        {
            return new OrdinalPairCompare(tupledArg.Item1, tupledArg.Item2);
        }

        internal static readonly OrdinalPairComparer Instance = new OrdinalPairComparer();
    }

    /// <summary>
    /// Filter on a work's system name. An empty set means no restriction.
    /// </summary>
    internal sealed class InActiveSet : FSharpFunc<IrWork, bool>
    {
        public FSharpSet<string> activeSet;

        internal InActiveSet(FSharpSet<string> activeSet)
        {
            this.activeSet = activeSet;
        }

        public override bool Invoke(IrWork w)
        {
            // With no active systems given, every work passes, including works whose SystemName is
            // not in any set.
            if (activeSet.IsEmpty)
            {
                return true;
            }
            return activeSet.Contains(w.SystemName);
        }
    }

    /// <summary>
    /// Builds an (Id, work) entry for building a map keyed by work id.
    /// </summary>
    internal sealed class WorkById : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal WorkById()
        {
        }

        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }

        internal static readonly WorkById Instance = new WorkById();
    }

    /// <summary>
    /// Holds a ref cell, not a set. Contents is read on every Invoke, so changes to the cell after
    /// construction are seen by later calls.
    /// </summary>
    internal sealed class InFlows : FSharpFunc<IrWork, bool>
    {
        public FSharpRef<FSharpSet<Tuple<string, string>>> flows;

        internal InFlows(FSharpRef<FSharpSet<Tuple<string, string>>> flows)
        {
            this.flows = flows;
        }

        public override bool Invoke(IrWork w)
        {
            // Membership is tested on the (SystemName, FlowName) tuple by value, so both names
            // must match.
            return flows.contents.Contains(new Tuple<string, string>(w.SystemName, w.FlowName));
        }
    }

    /// <summary>
    /// Matches an endpoint that points at the captured work by Id and has the drop role.
    /// </summary>
    internal sealed class IsDropEndpointOf : FSharpFunc<EndpointItem, bool>
    {
        public IrWork w;

        internal IsDropEndpointOf(IrWork w)
        {
            this.w = w;
        }

        public override bool Invoke(EndpointItem t)
        {
            if (string.Equals(t.Ref, w.Id))
            {
                EndpointRole role = t.Role;
                EndpointRole drop = EndpointRole.DropRole;
                return role.Equals(drop, LanguagePrimitives.GenericEqualityComparer);
            }
            return false;
        }
    }

    /// <summary>
    /// True when a non-reset transfer edge group names the captured work as a drop target. Groups
    /// that are explicit resets or not transfers never match.
    /// </summary>
    internal sealed class HasDropTarget : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork w;

        internal HasDropTarget(IrWork w)
        {
            this.w = w;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            if (!e.IsExplicitReset && e.IsTransfer)
            {
                return ListModule.Exists<EndpointItem>(new IsDropEndpointOf(w), e.Targets);
            }
            return false;
        }
    }

    /// <summary>
    /// Mirror of IsDropEndpointOf: same Id match, but the role must be anything other than the drop
    /// role.
    /// </summary>
    internal sealed class IsNonDropEndpointOf : FSharpFunc<EndpointItem, bool>
    {
        public IrWork w;

        internal IsNonDropEndpointOf(IrWork w)
        {
            this.w = w;
        }

        public override bool Invoke(EndpointItem t)
        {
            if (string.Equals(t.Ref, w.Id))
            {
                EndpointRole role = t.Role;
                EndpointRole drop = EndpointRole.DropRole;
                return !role.Equals(drop, LanguagePrimitives.GenericEqualityComparer);
            }
            return false;
        }
    }

    /// <summary>
    /// A group targeting the work once with the drop role and once without it satisfies both this
    /// predicate and HasDropTarget.
    /// </summary>
    internal sealed class HasNonDropTarget : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork w;

        internal HasNonDropTarget(IrWork w)
        {
            this.w = w;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            if (!e.IsExplicitReset && e.IsTransfer)
            {
                return ListModule.Exists<EndpointItem>(new IsNonDropEndpointOf(w), e.Targets);
            }
            return false;
        }
    }

    /// <summary>
    /// Matches by Id alone, with no role check.
    /// </summary>
    internal sealed class IsEndpointOf : FSharpFunc<EndpointItem, bool>
    {
        public IrWork w;

        internal IsEndpointOf(IrWork w)
        {
            this.w = w;
        }

        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, w.Id);
        }
    }

    /// <summary>
    /// True when a non-reset transfer group lists the captured work among its sources.
    /// </summary>
    internal sealed class HasSource : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork w;

        internal HasSource(IrWork w)
        {
            this.w = w;
        }

        public override bool Invoke(IrEdgeGroup e)
        {
            if (!e.IsExplicitReset && e.IsTransfer)
            {
                return ListModule.Exists<EndpointItem>(new IsEndpointOf(w), e.Sources);
            }
            return false;
        }
    }

    /// <summary>
    /// Same Id test as IsEndpointOf, applied to the observed work.
    /// </summary>
    internal sealed class IsObservedEndpoint : FSharpFunc<EndpointItem, bool>
    {
        public IrWork obsWork;

        internal IsObservedEndpoint(IrWork obsWork)
        {
            this.obsWork = obsWork;
        }

        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, obsWork.Id);
        }
    }

    /// <summary>
    /// Same source test as HasSource, for the observed work.
    /// </summary>
    internal sealed class ObservedAsSource : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork obsWork;

        internal ObservedAsSource(IrWork obsWork)
        {
            this.obsWork = obsWork;
        }

        public override bool Invoke(IrEdgeGroup edge)
        {
            if (!edge.IsExplicitReset && edge.IsTransfer)
            {
                return ListModule.Exists<EndpointItem>(new IsObservedEndpoint(obsWork), edge.Sources);
            }
            return false;
        }
    }

    /// <summary>
    /// Produces the same (Id, work) entry as WorkById.
    /// </summary>
    internal sealed class WorkEntry : FSharpFunc<IrWork, Tuple<string, IrWork>>
    {
        internal WorkEntry()
        {
        }

        public override Tuple<string, IrWork> Invoke(IrWork w)
        {
            return new Tuple<string, IrWork>(w.Id, w);
        }

        internal static readonly WorkEntry Instance = new WorkEntry();
    }

    /// <summary>
    /// Rejects only endpoints whose role equals the exit role. Every other role passes.
    /// </summary>
    internal sealed class IsNonExitEndpoint : FSharpFunc<EndpointItem, bool>
    {
        internal IsNonExitEndpoint()
        {
        }

        public override bool Invoke(EndpointItem t)
        {
            EndpointRole role = t.Role;
            EndpointRole exit = EndpointRole.ExitRole;
            return !role.Equals(exit, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly IsNonExitEndpoint Instance = new IsNonExitEndpoint();
    }

    /// <summary>
    /// Resolves an endpoint to the system name of the work it refers to. A Ref missing from byId
    /// yields None, so Choose skips that endpoint.
    /// </summary>
    internal sealed class ResolveSystemOf : FSharpFunc<EndpointItem, FSharpOption<string>>
    {
        public FSharpMap<string, IrWork> byId;

        internal ResolveSystemOf(FSharpMap<string, IrWork> byId)
        {
            this.byId = byId;
        }

        public override FSharpOption<string> Invoke(EndpointItem s)
        {
            FSharpOption<IrWork> found = MapModule.TryFind<string, IrWork>(s.Ref, byId);
            if (found == null)
            {
                return null;
            }
            return FSharpOption<string>.Some(found.Value.SystemName);
        }
    }

    /// <summary>
    /// Reports the source systems of fan-out groups: non-reset, non-self-cycle transfers with at
    /// least two targets that are not exits. Any other group yields an empty list.
    /// </summary>
    internal sealed class FanOutSources : FSharpFunc<IrEdgeGroup, FSharpList<string>>
    {
        public FSharpMap<string, IrWork> byId;

        internal FanOutSources(FSharpMap<string, IrWork> byId)
        {
            this.byId = byId;
        }

        public override FSharpList<string> Invoke(IrEdgeGroup ed)
        {
            // Exit targets are filtered out before counting. Example: targets with roles normal,
            // normal and exit count as 2 and qualify. Targets with roles normal and exit count as
            // 1 and do not.
            if (ed.IsTransfer && !ed.IsSelfCycle && !ed.IsExplicitReset && ListModule.Filter<EndpointItem>(IsNonExitEndpoint.Instance, ed.Targets).Length >= 2)
            {
                // Sources whose Ref is unknown in byId are dropped, so the list can be shorter
                // than Sources, or empty.
                return ListModule.Choose<EndpointItem, string>(new ResolveSystemOf(byId), ed.Sources);
            }
            return FSharpList<string>.Empty;
        }
    }

    /// <summary>
    /// Projects a work to its SystemName, for grouping or collecting system names.
    /// </summary>
    internal sealed class SystemOf : FSharpFunc<IrWork, string>
    {
        internal SystemOf()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.SystemName;
        }

        internal static readonly SystemOf Instance = new SystemOf();
    }

    /// <summary>
    /// True for a work whose SystemKind equals ActiveSystem and whose IsOriginWork is false. Any
    /// other kind fails.
    /// </summary>
    internal sealed class IsActiveUnskipped : FSharpFunc<IrWork, bool>
    {
        internal IsActiveUnskipped()
        {
        }

        public override bool Invoke(IrWork w)
        {
            SystemKind kind = w.SystemKind;
            SystemKind active = SystemKind.ActiveSystem;
            if (kind.Equals(active, LanguagePrimitives.GenericEqualityComparer))
            {
                return !w.IsOriginWork;
            }
            return false;
        }

        internal static readonly IsActiveUnskipped Instance = new IsActiveUnskipped();
    }

    /// <summary>
    /// Projects a work to its Id.
    /// </summary>
    internal sealed class IdOf : FSharpFunc<IrWork, string>
    {
        internal IdOf()
        {
        }

        public override string Invoke(IrWork u)
        {
            return u.Id;
        }

        internal static readonly IdOf Instance = new IdOf();
    }

    /// <summary>
    /// Excludes the work whose Id equals sid. The static string.Equals compares ordinally and
    /// accepts null on either side.
    /// </summary>
    internal sealed class HasOtherId : FSharpFunc<IrWork, bool>
    {
        public string sid;

        internal HasOtherId(string sid)
        {
            this.sid = sid;
        }

        public override bool Invoke(IrWork u)
        {
            return !string.Equals(u.Id, sid);
        }
    }

    /// <summary>
    /// Given a zero-based position and a product schema, returns (Name, position + 1). The product
    /// at index 0 gets ordinal 1.
    /// </summary>
    internal sealed class ProductOrdinal : OptimizedClosures.FSharpFunc<int, IrProductSchema, Tuple<string, int>>
    {
        internal ProductOrdinal()
        {
        }

        public override Tuple<string, int> Invoke(int i, IrProductSchema p)
        {
            return new Tuple<string, int>(p.Name, i + 1);
        }

        internal static readonly ProductOrdinal Instance = new ProductOrdinal();
    }

    /// <summary>
    /// Resolves the second item of a pair through byName and keeps the first item as the key. A
    /// name missing from the map yields None, so Choose drops that pair.
    /// </summary>
    internal sealed class ResolveByName : FSharpFunc<Tuple<string, string>, FSharpOption<Tuple<string, int>>>
    {
        public FSharpMap<string, int> byName;

        internal ResolveByName(FSharpMap<string, int> byName)
        {
            this.byName = byName;
        }

        public override FSharpOption<Tuple<string, int>> Invoke(Tuple<string, string> tupledArg)
        {
            string key = tupledArg.Item1;
            string name = tupledArg.Item2;
            FSharpOption<int> found = MapModule.TryFind<string, int>(name, byName);
            if (found == null)
            {
                return null;
            }
            return FSharpOption<Tuple<string, int>>.Some(new Tuple<string, int>(key, found.Value));
        }
    }

    /// <summary>
    /// Matches an endpoint whose Ref equals the captured work id.
    /// </summary>
    internal sealed class IsWorkEndpoint : FSharpFunc<EndpointItem, bool>
    {
        public string wid;

        internal IsWorkEndpoint(string wid)
        {
            this.wid = wid;
        }

        public override bool Invoke(EndpointItem s)
        {
            return string.Equals(s.Ref, wid);
        }
    }

    /// <summary>
    /// Same exit-role test as IsNonExitEndpoint.
    /// </summary>
    internal sealed class IsNonExitTarget : FSharpFunc<EndpointItem, bool>
    {
        internal IsNonExitTarget()
        {
        }

        public override bool Invoke(EndpointItem t)
        {
            EndpointRole role = t.Role;
            EndpointRole exit = EndpointRole.ExitRole;
            return !role.Equals(exit, LanguagePrimitives.GenericEqualityComparer);
        }

        internal static readonly IsNonExitTarget Instance = new IsNonExitTarget();
    }

    /// <summary>
    /// True when a non-reset transfer group has the work among its sources and at least one target
    /// that is not an exit.
    /// </summary>
    internal sealed class FeedsNonExitTarget : FSharpFunc<IrEdgeGroup, bool>
    {
        public string wid;

        internal FeedsNonExitTarget(string wid)
        {
            this.wid = wid;
        }

        public override bool Invoke(IrEdgeGroup edge)
        {
            // The source check comes before the target scan. Example: a group sourced from wid
            // whose only target has the exit role returns false.
            if (!edge.IsExplicitReset && edge.IsTransfer && ListModule.Exists<EndpointItem>(new IsWorkEndpoint(wid), edge.Sources))
            {
                return ListModule.Exists<EndpointItem>(IsNonExitTarget.Instance, edge.Targets);
            }
            return false;
        }
    }

    /// <summary>
    /// Takes the work's Id from a (work, index) pair and ignores the index.
    /// </summary>
    internal sealed class IdOfIndexed : FSharpFunc<Tuple<IrWork, int>, string>
    {
        internal IdOfIndexed()
        {
        }

        public override string Invoke(Tuple<IrWork, int> tupledArg)
        {
            return tupledArg.Item1.Id;
        }

        internal static readonly IdOfIndexed Instance = new IdOfIndexed();
    }

    /// <summary>
    /// Projects a string pair to its second item.
    /// </summary>
    internal sealed class PairTail : FSharpFunc<Tuple<string, string>, string>
    {
        internal PairTail()
        {
        }

        public override string Invoke(Tuple<string, string> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly PairTail Instance = new PairTail();
    }

    /// <summary>
    /// Unlike AmbiguousSeconds, this keeps every key and does not sort. Distinct keeps the first
    /// occurrence of each value in list order. Example: ("k", [("k","y"); ("k","x"); ("k","y")])
    /// gives ("k", ["y"; "x"]). An empty list gives ("k", []).
    /// </summary>
    internal sealed class DistinctSeconds : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
        internal DistinctSeconds()
        {
        }

        public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
        {
            string key = tupledArg.Item1;
            FSharpList<Tuple<string, string>> pairs = tupledArg.Item2;
            return new Tuple<string, FSharpList<string>>(key, ListModule.Distinct<string>(ListModule.Map<Tuple<string, string>, string>(PairTail.Instance, pairs)));
        }

        internal static readonly DistinctSeconds Instance = new DistinctSeconds();
    }

    internal sealed partial class EdgeSource : FSharpFunc<Tuple<string, string>, string>
    {
        /// <summary>
        /// Takes no arguments and stores nothing. Per its base type, EdgeSource maps a string pair
        /// to a string.
        /// </summary>
        internal EdgeSource()
        {
        }
    }
}
