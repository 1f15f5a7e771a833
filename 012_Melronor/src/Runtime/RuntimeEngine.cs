/*
 * Graph and bookkeeping helpers for the runtime. They run depth-first reachability searches over
 * immutable F# maps of successor lists, build part-trace frames, detect works whose guards are
 * statically false, plan API rounds with a boolean per API, and hash and compare DefaultCmdGroup
 * values. The three searches (CollectDescendants, ReachesCommandWork, HasPathAvoidingDeadWorks)
 * share one pattern: a pending list used as a stack, a seen set that stops revisits on cycles, and
 * a loop that reassigns its parameters instead of recursing. Each search has a thin wrapper that
 * seeds the stack with the start node's direct successors. planRoundsOf returns a sorted round
 * list and a map keyed by string pairs, whose types match the rounds and selfLoopingByApi
 * parameters of defaultCommandedFrom.
 */
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melronor.Runtime;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class RuntimeEngine
{
    /// <summary>
    /// Forwards to the table held by PlantFeatures.ComparisonHelpers, so reads and writes here act
    /// on that table. Being a ConditionalWeakTable, an entry does not keep its ScanSnapshot key
    /// alive.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static ConditionalWeakTable<ScanSnapshot, Tuple<FSharpSet<string>, FSharpSet<string>>> snapPlantStateTable =>
        PlantFeatures.ComparisonHelpers.ScanSnapshotSets;

    /// <summary>
    /// Depth-first walk of lineage (parent id to child ids) that returns every id reachable from
    /// the pending stack, minus root. Example: lineage {1:[2,3], 2:[4]}, root 1, seen {1}, pending
    /// [2,3] visits 2, then 4, then 3 and returns [2,3,4].
    /// </summary>
    internal static FSharpList<int> CollectDescendants(FSharpMap<int, FSharpList<int>> lineage, int root, FSharpSet<int> seen, FSharpList<int> pending)
    {
        while (true)
        {
            FSharpList<int> tail;
            // A null pending list counts as empty. Root is removed because the wrapper seeds it
            // into seen. Set-to-list conversion yields ascending ids, not visit order.
            if ((pending is null) || pending.IsEmpty)
            {
                return SetModule.ToList<int>(seen.Remove(root));
            }
            // Skipping ids already in seen ends cycles and stops a child shared by two parents
            // from being expanded twice.
            if (!SetModule.Contains(pending.HeadOrDefault, seen))
            {
                tail = pending.TailOrNull;
                var child = pending.HeadOrDefault;
                var tmp8760 = lineage;
                var tmp8761 = root;
                var tmp8762 = seen.Add(child);
                // Children are prepended ahead of the remaining stack, which makes the walk
                // depth-first. An id with no lineage entry adds nothing.
                var tmp8763 = Microsoft.FSharp.Core.Operators.op_Append<int>((MapModule.TryFind<int, FSharpList<int>>(child, lineage) is FSharpOption<FSharpList<int>> v8764) ? v8764.Value : FSharpList<int>.Empty, tail);
                lineage = tmp8760;
                root = tmp8761;
                seen = tmp8762;
                pending = tmp8763;
                continue;
            }
            else
            {
                tail = pending.TailOrNull;
                var child_1 = pending.HeadOrDefault;
                pending = tail;
                continue;
            }
        }
    }

    /// <summary>
    /// Seeds seen with root, so a cycle back to root is never expanded, and seeds pending with
    /// root's direct children. A root absent from lineage yields an empty list.
    /// </summary>
    internal static FSharpList<int> descendantRoots(FSharpMap<int, FSharpList<int>> lineage, int root)
    {
        return CollectDescendants(((lineage) != null)
            ? lineage
            : null, root, SetModule.Singleton<int>(root), (MapModule.TryFind<int, FSharpList<int>>(root, lineage) is FSharpOption<FSharpList<int>> v6260) ? v6260.Value : FSharpList<int>.Empty);
    }

    /// <summary>
    /// Builds a frame with fixed header strings. Token entries are filtered by PositiveCountFilter,
    /// grouped under an int key, sorted by that key and mapped to token states that can consult
    /// lineage. One assembly is produced per lineage entry in ascending key order, and the three id
    /// sets become ascending lists.
    /// </summary>
    internal static PartTraceFrame partTraceFrame(string scope, FSharpMap<string, int> tokens, FSharpMap<int, FSharpList<int>> lineage, FSharpList<PartTraceEvent> events, FSharpSet<int> dropped, FSharpSet<int> exited, FSharpSet<int> scrapped)
    {
        return new PartTraceFrame("melronor-part-trace/1", scope, "RUN_LOCAL", "ACCEPTED_EDGE_SOURCE_ROOTS", false, ListModule.Map<Tuple<int, FSharpList<Tuple<string, int>>>, PartTraceTokenState>(new PartTokenStateMapper(lineage), ListModule.SortBy<Tuple<int, FSharpList<Tuple<string, int>>>, int>(FirstIntSelector.Instance, ListModule.GroupBy<Tuple<string, int>, int>(PartTokenGroupKey.Instance, ListModule.Filter<Tuple<string, int>>(PositiveCountFilter.Instance, MapModule.ToList<string, int>(tokens))))), ListModule.Map<Tuple<int, FSharpList<int>>, PartTraceAssembly>(PartAssemblyMapper.Instance, MapModule.ToList<int, FSharpList<int>>(lineage)), events, SetModule.ToList<int>(dropped), SetModule.ToList<int>(exited), SetModule.ToList<int>(scrapped));
    }

    /// <summary>
    /// Returns true when the guard description of either WhenExpr or WhileExpr has Some false as
    /// its first item. Both descriptions are computed before the result is chosen.
    /// </summary>
    internal static bool isStaticDeadRewindWork(ControlProjectIr ir, IrWork w)
    {
        FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>> guard;
        FSharpOption<Tuple<FSharpOption<bool>, FSharpOption<bool>, FSharpList<Tuple<string, string, string>>>> described;
        Exception ex;
        try
        {
            described = ClosedInitialGuard.describeWorkGuard(ir, w, w.WhenExpr);
        }
        catch (Exception ex5)
        {
            // A failing description is caught and treated as no description, so it can never mark
            // the work as dead.
            Exception ex2 = (Exception)((ex5 is RuntimeWrappedException) ? ((RuntimeWrappedException)ex5).WrappedException : ex5);
            ex = ex2;
            described = null;
        }
        guard = described;
        bool tmp6269;
        // None, or a first item that is None or Some true, all leave the flag false.
        if ((guard != null) && (described.Value.Item1 != null) && !described.Value.Item1.Value)
        {
            tmp6269 = true;
        }
        else
        {
            tmp6269 = false;
        }
        bool flag = tmp6269;
        try
        {
            described = ClosedInitialGuard.describeWorkGuard(ir, w, w.WhileExpr);
        }
        catch (Exception ex6)
        {
            Exception ex4 = (Exception)((ex6 is RuntimeWrappedException) ? ((RuntimeWrappedException)ex6).WrappedException : ex6);
            ex = ex4;
            described = null;
        }
        guard = described;
        bool tmp6270;
        if ((guard != null) && (described.Value.Item1 != null) && !described.Value.Item1.Value)
        {
            tmp6270 = true;
        }
        else
        {
            tmp6270 = false;
        }
        bool flag2 = tmp6270;
        if (flag)
        {
            return true;
        }
        return flag2;
    }

    /// <summary>
    /// Depth-first search from frontier that returns true once any visited id equals
    /// r.CommandWorkId. Example: forward {A:[B], B:[C]}, frontier [B], command C visits B, pushes C
    /// and then matches C.
    /// </summary>
    internal static bool ReachesCommandWork(IrApiRound r, FSharpMap<string, FSharpList<string>> forward, FSharpSet<string> seen, FSharpList<string> frontier)
    {
        while (true)
        {
            FSharpList<string> tail;
            if ((frontier == null) || frontier.IsEmpty)
            {
                return false;
            }
            // The target test comes before the seen test, so reaching the target is reported even
            // along a revisit.
            if (string.Equals(frontier.HeadOrDefault, r.CommandWorkId))
            {
                string node = frontier.HeadOrDefault;
                return true;
            }
            else
            {
                if (!SetModule.Contains<string>(frontier.HeadOrDefault, seen))
                {
                    tail = frontier.TailOrNull;
                    string node = frontier.HeadOrDefault;
                    var tmp9698 = r;
                    var tmp9699 = forward;
                    var tmp9700 = seen.Add(node);
                    var tmp9701 = Operators.op_Append<string>((MapModule.TryFind<string, FSharpList<string>>(node, forward) is FSharpOption<FSharpList<string>> v9702) ? v9702.Value : FSharpList<string>.Empty, tail);
                    forward = tmp9699;
                    seen = tmp9700;
                    frontier = tmp9701;
                    continue;
                }
                else
                {
                    tail = frontier.TailOrNull;
                    string node_1 = frontier.HeadOrDefault;
                    frontier = tail;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Builds forward adjacency from the edge groups that pass EdgeGroupFilter, grouped by source
    /// id. The search starts from the observe work's successors, so an observe work equal to the
    /// command work counts only if a cycle leads back to it.
    /// </summary>
    internal static bool hasTopologicalRewind(ControlProjectIr ir, IrApiRound r)
    {
        FSharpMap<string, FSharpList<string>> forward = MapModule.OfList<string, FSharpList<string>>(ListModule.Map<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>(NameWithValuesMapper.Instance, ListModule.GroupBy<Tuple<string, string>, string>(EdgeSourceKey.Instance, ListModule.Collect<IrEdgeGroup, Tuple<string, string>>(EdgeCollector.Instance, ListModule.Filter<IrEdgeGroup>(EdgeGroupFilter.Instance, ir.Edges)))));
        return ReachesCommandWork(r, forward, SetModule.Empty<string>(), (MapModule.TryFind<string, FSharpList<string>>(r.ObserveWorkId, forward) is FSharpOption<FSharpList<string>> v9729) ? v9729.Value : FSharpList<string>.Empty);
    }

    /// <summary>
    /// Like ReachesCommandWork, but the target is toId and the ids in deadRewindWorks are excluded.
    /// </summary>
    internal static bool HasPathAvoidingDeadWorks(FSharpMap<string, FSharpList<string>> forward, FSharpSet<string> deadRewindWorks, string toId, FSharpSet<string> seen, FSharpList<string> frontier)
    {
        while (true)
        {
            FSharpList<string> tail;
            if ((frontier is null) || frontier.IsEmpty)
            {
                return false;
            }
            // A dead id is dropped without being expanded, even when it equals toId. A dead target
            // is therefore unreachable, and no path may pass through a dead work.
            if (!SetModule.Contains(frontier.HeadOrDefault, deadRewindWorks))
            {
                if (string.Equals(frontier.HeadOrDefault, toId))
                {
                    string node = frontier.HeadOrDefault;
                    return true;
                }
                else
                {
                    if (!SetModule.Contains<string>(frontier.HeadOrDefault, seen))
                    {
                        tail = frontier.TailOrNull;
                        string node_1 = frontier.HeadOrDefault;
                        var tmp9435 = forward;
                        var tmp9436 = deadRewindWorks;
                        var tmp9437 = toId;
                        var tmp9438 = seen.Add(node_1);
                        var tmp9439 = Operators.op_Append<string>((MapModule.TryFind<string, FSharpList<string>>(node_1, forward) is FSharpOption<FSharpList<string>> v9440) ? v9440.Value : FSharpList<string>.Empty, tail);
                        forward = tmp9435;
                        deadRewindWorks = tmp9436;
                        toId = tmp9437;
                        seen = tmp9438;
                        frontier = tmp9439;
                        continue;
                    }
                    else
                    {
                        tail = frontier.TailOrNull;
                        string node_2 = frontier.HeadOrDefault;
                        frontier = tail;
                        continue;
                    }
                }
            }
            else
            {
                tail = frontier.TailOrNull;
                string node_3 = frontier.HeadOrDefault;
                frontier = tail;
                continue;
            }
        }
    }

    /// <summary>
    /// fromId itself is never compared with toId, so at least one edge is needed. fromId can still
    /// be reached again through a cycle.
    /// </summary>
    internal static bool HasPathBetweenWorks(FSharpMap<string, FSharpList<string>> forward, FSharpSet<string> deadRewindWorks, string fromId, string toId)
    {
        return HasPathAvoidingDeadWorks(forward, deadRewindWorks, toId, SetModule.Empty<string>(), (MapModule.TryFind<string, FSharpList<string>>(fromId, forward) is FSharpOption<FSharpList<string>> v9400) ? v9400.Value : FSharpList<string>.Empty);
    }

    /// <summary>
    /// Keeps the rounds accepted by RoundWorkFilter against the works keyed by id and sorts them by
    /// ApiRoundOrdinalComparer. It builds forward adjacency from the edge groups passing
    /// EdgeGroupRewindFilter, then maps each kept round to a keyed boolean through
    /// ApiDeadRewindMapper.
    /// </summary>
    internal static Tuple<FSharpList<IrApiRound>, FSharpMap<Tuple<string, string>, bool>> planRoundsOf(FSharpList<IrApiRound> sourceRounds, ControlProjectIr ir)
    {
        FSharpMap<string, IrWork> works = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkIdPairMapper.Instance, ir.Works));
        FSharpList<IrApiRound> rounds = ListModule.SortWith<IrApiRound>(ApiRoundOrdinalComparer.Instance, ListModule.Filter<IrApiRound>(new RoundWorkFilter(works), sourceRounds));
        FSharpMap<string, FSharpList<string>> forward = MapModule.OfList<string, FSharpList<string>>(ListModule.Map<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>(ApiEdgeMapper.Instance, ListModule.GroupBy<Tuple<string, string>, string>(EdgeApiKey.Instance, ListModule.Collect<IrEdgeGroup, Tuple<string, string>>(EdgeGroupPairsSelector.Instance, ListModule.Filter<IrEdgeGroup>(EdgeGroupRewindFilter.Instance, ir.Edges)))));
        // Despite its name, allWorkIds holds only the ids whose work passes
        // DeadRewindWorkPredicate.
        FSharpSet<string> allWorkIds = new FSharpSet<string>((IEnumerable<string>)MapModule.Keys<string, IrWork>(MapModule.Filter<string, IrWork>(new DeadRewindWorkPredicate(ir), works)));
        // With Map.ofList, a later round that yields the same key replaces the value of an earlier
        // one.
        return new Tuple<FSharpList<IrApiRound>, FSharpMap<Tuple<string, string>, bool>>(rounds, MapModule.OfList<Tuple<string, string>, bool>(ListModule.Map<IrApiRound, Tuple<Tuple<string, string>, bool>>(new ApiDeadRewindMapper(forward, allWorkIds), rounds)));
    }

    /// <summary>
    /// Collects command ids from the works that pass ActiveSystemWorkFilter. It keeps the rounds
    /// accepted by CommandedRoundFilter, pairs each round with a flag looked up through
    /// selfLoopingByApi, and sorts the pairs with ApiRoundFlagComparerFactory.
    /// </summary>
    internal static FSharpList<Tuple<IrApiRound, bool>> defaultCommandedFrom(FSharpList<IrApiRound> rounds, FSharpMap<Tuple<string, string>, bool> selfLoopingByApi, ControlProjectIr ir)
    {
        FSharpMap<string, IrWork> works = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(CommandWorkMapper.Instance, ir.Works));
        FSharpFunc<IrWork, bool> predicate = new ActiveSystemWorkFilter(ir);
        FSharpList<string> raw = ListModule.Collect<IrWork, string>(new CommandIdCollector(ir), ListModule.Filter<IrWork>(predicate, ir.Works));
        // The set removes duplicates when several works yield the same command id.
        FSharpSet<string> defaultRunWorkIds = new FSharpSet<string>((IEnumerable<string>)raw);
        return ListModule.SortWith<Tuple<IrApiRound, bool>>(ApiRoundFlagComparerFactory.Instance, ListModule.Map<IrApiRound, Tuple<IrApiRound, bool>>(new RoundSelfLoopingMapper(selfLoopingByApi), ListModule.Filter<IrApiRound>(new CommandedRoundFilter(works, defaultRunWorkIds), rounds)));
    }

    /// <summary>
    /// Folds eight fields into one hash. Each step is num = C + (fieldHash + (num &lt;&lt; 6) +
    /// (num &gt;&gt; 2)), with C being the literal repeated below. Starting from 0, a product-only
    /// group gives C + 1 after the first step. Reordering the steps changes every hash.
    /// </summary>
    internal static int ComputeGroupHash(System.Collections.IEqualityComparer comp, DefaultCmdGroup group, Unit unitVar)
    {
        int tmp9754;
        int num = 0;
        num = -1640531527 + ((group.isProductOnly ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((group.anyRepeatDeclared ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((group.repeatDeclared ? 1 : 0) + ((num << 6) + (num >> 2)));
        num = -1640531527 + ((group.allSelfLooping ? 1 : 0) + ((num << 6) + (num >> 2)));
        // List fields hash through comp, the same comparer that GroupsEqual uses for them, which
        // keeps equal groups on equal hashes.
        num = -1640531527 + (group.observeWorkIds.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (group.productApis.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (group.tokenlessApis.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int tmp9359 = -1640531527;
        // A null commandWorkId contributes 0.
        string obj = group.commandWorkId;
        if (obj == null)
        {
            tmp9754 = 0;
        }
        else
        {
            tmp9754 = ((object)obj).GetHashCode();
        }
        num = tmp9359 + (tmp9754 + ((num << 6) + (num >> 2)));
        return num;
    }

    /// <summary>
    /// Compares the same eight fields as ComputeGroupHash: commandWorkId with ordinal string
    /// equality, the three lists through comp and the four flags directly. The first mismatch
    /// returns false. A field added to DefaultCmdGroup must be added here and in ComputeGroupHash.
    /// </summary>
    internal static bool GroupsEqual(DefaultCmdGroup group, DefaultCmdGroup other, System.Collections.IEqualityComparer comp, Unit unitVar)
    {
        if (string.Equals(group.commandWorkId, other.commandWorkId))
        {
            FSharpList<IrApiRound> leftRounds = group.tokenlessApis;
            FSharpList<IrApiRound> rightRounds = other.tokenlessApis;
            if (leftRounds.Equals(rightRounds, comp))
            {
                leftRounds = group.productApis;
                rightRounds = other.productApis;
                if (leftRounds.Equals(rightRounds, comp))
                {
                    FSharpList<string> leftIds = group.observeWorkIds;
                    FSharpList<string> rightIds = other.observeWorkIds;
                    if (leftIds.Equals(rightIds, comp))
                    {
                        if (group.allSelfLooping == other.allSelfLooping)
                        {
                            if (group.repeatDeclared == other.repeatDeclared)
                            {
                                if (group.anyRepeatDeclared == other.anyRepeatDeclared)
                                {
                                    return group.isProductOnly == other.isProductOnly;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        return false;
    }
}
