/*
 * Turns a grid of ladder contacts into boolean coil conditions: contact element codes become
 * conditions, directed edges between (int,int) nodes carry them, and CollectPaths walks every path
 * from a node to a terminal, ANDing each path's conditions into the shared paths list.
 * CombineOrConditions can then OR such alternatives together. FindRoot and UnionSets form a
 * union-find over the same node keys, with the parent dictionary as the shared state between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.PlcReverse.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class XgwxDirectParser
    {
        /// <summary>
        /// An AlwaysTrue anywhere makes the whole OR AlwaysTrue. Otherwise duplicates are dropped,
        /// an empty result is AlwaysFalse, and a single survivor is returned bare. For example,
        /// flattened [A, B, A] becomes Or[A, B].
        /// </summary>
        internal static CoilCondition CombineOrConditions(FSharpFunc<CoilCondition, FSharpList<CoilCondition>> flattenOrCond, FSharpList<CoilCondition> items)
        {
            FSharpList<CoilCondition> flat = ListModule.Collect(flattenOrCond, items);
            if (flat.Any(c => c.Equals(CoilCondition.AlwaysTrue)))
            {
                return CoilCondition.AlwaysTrue;
            }

            FSharpList<CoilCondition> distinct = ListModule.Distinct(flat);
            if (distinct.IsEmpty)
            {
                return CoilCondition.AlwaysFalse;
            }
            if (distinct.Tail.IsEmpty)
            {
                return distinct.Head;
            }
            return CoilCondition.NewOr(ListModule.ToArray(distinct));
        }

        internal static (int, int) FindRoot(Dictionary<(int, int), (int, int)> parent, (int, int) n)
        {
            // A node seen for the first time is added as its own root, so the parent map never
            // needs to be filled in advance.
            if (!parent.TryGetValue(n, out (int, int) cur))
            {
                parent[n] = n;
                return n;
            }
            if (cur.Equals(n))
            {
                return n;
            }
            (int, int) root = FindRoot(parent, cur);
            // Path compression: every node on the walk is pointed straight at the root, which
            // keeps later lookups short.
            parent[n] = root;
            return root;
        }

        internal static void UnionSets(Dictionary<(int, int), (int, int)> parent, (int, int) a, (int, int) b)
        {
            (int, int) ra = FindRoot(parent, a);
            (int, int) rb = FindRoot(parent, b);
            if (!ra.Equals(rb))
            {
                // b's root is hung under a's root with no rank check, so a's root stays the
                // representative.
                parent[rb] = ra;
            }
        }

        /// <summary>
        /// Maps an element code to a condition at (r, c) and returns None for codes that are not
        /// contacts.
        /// </summary>
        internal static FSharpOption<Tuple<int, int, CoilCondition>> TryCreateContactCondition(string sym, int r, int et, int c, Unit unitVar)
        {
            switch (et)
            {
                case 7:
                case 10:
                case 11:
                {
                    CoilCondition cond;
                    // Contacts in this group are inverted, so a constant-true flag yields
                    // AlwaysFalse and a constant-false flag yields AlwaysTrue.
                    if (isAlwaysTrueFlag(sym)) cond = CoilCondition.AlwaysFalse;
                    else if (isAlwaysFalseFlag(sym)) cond = CoilCondition.AlwaysTrue;
                    else if (et == 10) cond = CoilCondition.NewFalling(sym);
                    else cond = CoilCondition.NewNegVar(sym);
                    return FSharpOption<Tuple<int, int, CoilCondition>>.Some(Tuple.Create(r, c, cond));
                }
                case 6:
                case 8:
                case 9:
                case 30:
                case 31:
                {
                    CoilCondition cond;
                    if (isAlwaysTrueFlag(sym)) cond = CoilCondition.AlwaysTrue;
                    else if (isAlwaysFalseFlag(sym)) cond = CoilCondition.AlwaysFalse;
                    else if (et == 8 || et == 30) cond = CoilCondition.NewRising(sym);
                    else cond = CoilCondition.NewVar(sym);
                    return FSharpOption<Tuple<int, int, CoilCondition>>.Some(Tuple.Create(r, c, cond));
                }
                default:
                    return FSharpOption<Tuple<int, int, CoilCondition>>.None;
            }
        }

        internal static void AddEdge(Dictionary<(int, int), List<Tuple<(int, int), CoilCondition>>> adj, (int, int) a, (int, int) b, CoilCondition c)
        {
            // Edges are directed from a to b, and repeated edges are kept rather than merged.
            if (adj.TryGetValue(a, out List<Tuple<(int, int), CoilCondition>> lst))
            {
                lst.Add(Tuple.Create(b, c));
                return;
            }
            var l = new List<Tuple<(int, int), CoilCondition>>();
            l.Add(Tuple.Create(b, c));
            adj[a] = l;
        }

        internal static void CollectPaths(
            FSharpFunc<CoilCondition, FSharpList<CoilCondition>> flattenAndCond,
            (int, int) tFinal,
            Dictionary<(int, int), List<Tuple<(int, int), CoilCondition>>> adj,
            List<CoilCondition> paths,
            FSharpRef<bool> truncated,
            (int, int) cur,
            FSharpSet<(int, int)> visited,
            FSharpList<CoilCondition> acc,
            int depth)
        {
            // The flag is shared by the whole search, so one cap being hit stops every pending
            // branch.
            if (truncated.Value)
            {
                return;
            }
            if (cur.Equals(tFinal))
            {
                // Reached a symbolic terminal. Emit the flattened accumulator.
                if (paths.Count >= MaxConditionAstNodes)
                {
                    truncated.Value = true;
                    return;
                }
                // acc is built by consing, so it is reversed to restore traversal order before AND
                // simplification.
                paths.Add(SimplifyAndCondition(flattenAndCond, ListModule.Reverse(acc)));
                return;
            }
            // A path is abandoned at 32 edges, and the result is then marked as truncated.
            if (depth >= 32)
            {
                // Path-length cap.
                truncated.Value = true;
                return;
            }
            if (adj.TryGetValue(cur, out List<Tuple<(int, int), CoilCondition>> neighbours))
            {
                foreach (Tuple<(int, int), CoilCondition> edge in neighbours)
                {
                    (int, int) nextNode = edge.Item1;
                    CoilCondition cond = edge.Item2;
                    // visited is an immutable set passed down each branch, so it excludes only
                    // nodes on the current path, and sibling branches may revisit shared nodes.
                    if (visited.Contains(nextNode))
                    {
                        continue; // cycle
                    }
                    CollectPaths(flattenAndCond, tFinal, adj, paths, truncated, nextNode, visited.Add(nextNode), FSharpList<CoilCondition>.Cons(cond, acc), depth + 1);
                }
            }
        }
    }
}
