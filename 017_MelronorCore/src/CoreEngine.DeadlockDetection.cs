/*
 * Provides the checks used for deadlock analysis over system declarations. It builds dotted entity
 * names, resolves raw work references in several fallback stages, and reports rule violations
 * under one shared error code. Causal links are filtered by source, target and operator to decide
 * whether a name has a cause, a reset or a mutex partner. Adjacency dictionaries are walked
 * recursively with immutable F# sets as visited markers, so each branch extends its own copy and
 * sibling branches do not share marks. These walks find work-call cycles and cross-system cycles,
 * and measure the deepest chain of system calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        internal static void addRuleError(List<Diagnostic> diags, FSharpRef<bool> msgIsDuplicate, FSharpSet<string> declarationKeywords, FSharpRef<FSharpOption<SdfSourceContext>> ctxOpt, string rule, string path, string needle, string message, string hint)
        {
            // Every rule violation shares code DS2-E025 and severity "error", and the rule id is
            // bracketed in front of the text, so rule "R1" with "bad link" becomes "[R1] bad
            // link".
            addDiag(diags, msgIsDuplicate, declarationKeywords, ctxOpt, "DS2-E025", null, "error", path, needle, $"[{rule}] {message}", hint);
        }

        internal static string resolveEntityRef(string sysName, FSharpOption<string> flowName, string name)
        {
            // An F# None option is null at runtime, so the null test skips the flow: ("S", None,
            // "W") gives "S.W" and ("S", Some "F", "W") gives "S.F.W".
            var parts = new List<string> { sysName };
            if (flowName != null) parts.Add(flowName.Value);
            parts.Add(name);
            return string.Join(".", parts);
        }

        internal static FSharpList<string> mapEndpoints(CausalLink l)
        {
            return ListModule.OfSeq(l.Source.Items.Select(e => e.Ref));
        }

        internal static FSharpList<string> mapFbEndpoints(CausalLink l)
        {
            // Only normal-role sink items are returned, while mapEndpoints returns every source item.
            return ListModule.OfSeq(l.Target.Items.Where(e => e.Role.IsNormalRole).Select(e => e.Ref));
        }

        internal static bool nodeReachesSameWorkFbOrExitRole<T>(string name, T e, FSharpList<string> v)
        {
            // Returns true as soon as name equals any entry of v by ordinal comparison; the e
            // argument is not read.
            foreach (string r in v)
            {
                if (string.Equals(name, r)) return true;
            }
            return false;
        }

        internal static FSharpList<CausalLink> getLinksBySource(FSharpRef<FSharpList<CausalLink>> links, CausalOp op, string name)
        {
            // A link matches when any of its source items has this exact ref and its operator
            // equals op; target items are not considered.
            return ListModule.OfSeq(links.Value.Where(l => l.Source.Items.Any(e => string.Equals(name, e.Ref)) && l.Op.Equals(op)));
        }

        internal static bool hasSameWorkFbOrExitRole(FSharpRef<FSharpList<MutexPair>> mutexes, string name)
        {
            // True when name appears on either side of any mutex pair.
            return mutexes.Value.Any(mp => string.Equals(name, mp.Left) || string.Equals(name, mp.Right));
        }

        internal static bool searchDominatedNodes<T>(string name, T e, FSharpList<string> v)
        {
            foreach (string r in v)
            {
                if (string.Equals(name, r)) return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the sources of every link that has name among its targets, drops name itself so
        /// a self-link is not its own cause, and removes duplicates.
        /// </summary>
        internal static FSharpList<string> findRootCause(FSharpFunc<CausalLink, FSharpList<string>> sources, FSharpRef<FSharpList<CausalLink>> links, string name)
        {
            return ListModule.OfSeq(
                links.Value
                    .Where(l => l.Target.Items.Any(e => string.Equals(name, e.Ref)))
                    .SelectMany(l => sources.Invoke(l))
                    .Where(s => !string.Equals(name, s))
                    .Distinct());
        }

        internal static bool detectConsensus(FSharpFunc<CausalLink, FSharpList<string>> sources, FSharpRef<FSharpList<CausalLink>> links, FSharpRef<FSharpList<MutexPair>> mutexes, FSharpSet<string> visited, string name)
        {
            // Each of the three tests is enough on its own; the checks are ordered so that the
            // cheaper mutex scan runs before the link walks.
            if (hasSameWorkFbOrExitRole(mutexes, name)
                || !getLinksBySource(links, CausalOp.TokenReset, name).IsEmpty
                || !findRootCause(sources, links, name).IsEmpty)
            {
                return true;
            }
            // Otherwise the name still counts when a TokenStart link from it reaches a normal-role
            // sink that has a cause of its own.
            return getLinksBySource(links, CausalOp.TokenStart, name)
                .Any(l => mapFbEndpoints(l).Any(endpoint => !findRootCause(sources, links, endpoint).IsEmpty));
        }

        internal static string determineWorkReturnFb(FSharpMap<string, WorkDecl> workByName, HashSet<string> assignedHelpers, string name)
        {
            // The fixed helper name is handed out only while no declared work and no earlier
            // assignment uses it; after that, each work gets its own name with the fixed suffix
            // appended.
            string candidate = workByName.ContainsKey("자동복귀") || assignedHelpers.Contains("자동복귀") ? name + "복귀" : "자동복귀";
            // Recording the candidate here is what makes later calls fall through to the per-work
            // name.
            assignedHelpers.Add(candidate);
            return candidate;
        }

        internal static FSharpList<Tuple<FSharpOption<string>, string>> resolveWorkRefs(SystemDecl s, FSharpOption<string> curFlow, FSharpList<WorkDecl> curWorks, string rawRef)
        {
            // Resolution stops at the first stage that yields matches: exact name in the current
            // works, then the name with bracket groups removed, then a flow-qualified name, then
            // system-level works.
            var exact = ListModule.OfSeq(curWorks.Where(w => w.Name == rawRef).Select(w => Tuple.Create(curFlow, w.Name)));
            if (!exact.IsEmpty) return exact;

            FSharpList<Tuple<FSharpOption<string>, string>> stripped;
            if (rawRef.Contains("["))
            {
                // Removes every bracketed segment, so "Move[2]" is looked up as "Move".
                string bare = Regex.Replace(rawRef, "\\[[^\\]]*\\]", "");
                stripped = ListModule.OfSeq(curWorks.Where(w => w.Name == bare).Select(w => Tuple.Create(curFlow, w.Name)));
            }
            else
            {
                stripped = FSharpList<Tuple<FSharpOption<string>, string>>.Empty;
            }
            if (!stripped.IsEmpty) return stripped;

            // Longer flow names are tried first, so with flows "A" and "A.B" the reference "A.B.W"
            // matches flow "A.B" with rest "W" rather than flow "A" with rest "B.W".
            foreach (FlowDecl flow in s.Flows.OrderByDescending(f => f.Name.Length))
            {
                string prefix = flow.Name + ".";
                if (!rawRef.StartsWith(prefix, StringComparison.Ordinal)) continue;
                string rest = rawRef.Substring(prefix.Length);
                var flowWorks = flow.Works;
                var hits = ListModule.OfSeq(flowWorks.Where(w => w.Name == rest).Select(w => Tuple.Create(FSharpOption<string>.Some(flow.Name), w.Name)));
                if (!hits.IsEmpty) return hits;
            }

            var globalWorks = s.Works;
            // A leading "SystemName." qualifier is stripped before the system-level lookup;
            // results carry a None flow.
            string localRef = rawRef.StartsWith(s.Name + ".", StringComparison.Ordinal) ? rawRef.Substring(s.Name.Length + 1) : rawRef;
            var global = ListModule.OfSeq(globalWorks.Where(w => w.Name == localRef).Select(w => Tuple.Create(FSharpOption<string>.None, w.Name)));
            if (!global.IsEmpty) return global;

            if (localRef.Contains("["))
            {
                string bare = Regex.Replace(localRef, "\\[[^\\]]*\\]", "");
                return ListModule.OfSeq(globalWorks.Where(w => w.Name == bare).Select(w => Tuple.Create(FSharpOption<string>.None, w.Name)));
            }
            return FSharpList<Tuple<FSharpOption<string>, string>>.Empty;
        }

        internal static void addEdge(Dictionary<Tuple<FSharpOption<string>, string>, List<Tuple<FSharpOption<string>, string>>> adj, Tuple<FSharpOption<string>, string> u, Tuple<FSharpOption<string>, string> v)
        {
            if (!adj.TryGetValue(u, out var targets))
            {
                targets = new List<Tuple<FSharpOption<string>, string>>();
                adj[u] = targets;
            }
            // Tuples compare by value, so a repeated edge is stored once per source.
            if (!targets.Contains(v)) targets.Add(v);
        }

        internal static bool detectDeadlockCycles(Dictionary<Tuple<string, string, string, string>, List<Tuple<string, string, string, string>>> workCallAdj, Tuple<string, string, string, string> startKey, Tuple<string, string, string, string> goalKey, FSharpSet<Tuple<string, string, string, string>> visited)
        {
            // A start key that has no entry has no successors and cannot reach the goal.
            if (!workCallAdj.TryGetValue(startKey, out var successorsOpt)) return false;
            return successorsOpt.Any(successor =>
            {
                bool goalMatch = Equals(successor, goalKey);
                // Successor and its neighbours are checked directly against the goal; deeper
                // recursion starts from each neighbour with successor added to visited, and a
                // successor already visited is not expanded.
                bool recursion =
                    !visited.Contains(successor)
                    && workCallAdj.TryGetValue(successor, out var neighbors)
                    && neighbors.Any(nxt => Equals(nxt, goalKey) || detectDeadlockCycles(workCallAdj, nxt, goalKey, visited.Add(successor)));
                return goalMatch || recursion;
            });
        }

        internal static bool detectCrossSystemDeadlock(Dictionary<string, HashSet<string>> crossSysCallAdj, string startSys, string goalSys, FSharpSet<string> visited)
        {
            // Passing the same system as start and goal asks whether that system calls back into
            // itself through any chain.
            if (!crossSysCallAdj.TryGetValue(startSys, out var targetsOpt)) return false;
            return targetsOpt.Any(target =>
                target == goalSys ||
                (!visited.Contains(target) && detectCrossSystemDeadlock(crossSysCallAdj, target, goalSys, visited.Add(target))));
        }

        internal static int calculateCallDepth(Dictionary<string, HashSet<string>> crossSysCallAdj, string curSys, FSharpSet<string> visited)
        {
            // Returns the length of the longest call chain that avoids visited systems; with A→B
            // and B→C, starting at A with {A} gives 1 + (1 + 0) = 2.
            if (!crossSysCallAdj.TryGetValue(curSys, out var targetsOpt)) return 0;
            var unvisited = targetsOpt.Where(t => !visited.Contains(t)).ToList();
            // A system whose targets are all visited counts as a leaf, which keeps Max from seeing
            // an empty list.
            if (unvisited.Count == 0) return 0;
            var nextDepths = unvisited.Select(nxt => 1 + calculateCallDepth(crossSysCallAdj, nxt, visited.Add(nxt))).ToList();
            return nextDepths.Max();
        }

        internal static string adjustAddressDomain(string addrDomain, string ch)
        {
            // Only channels starting with "%" are upper-cased, so "%ix0" becomes "%IX0" while "y1"
            // stays as is; channels are joined with "|", giving "%IX0|y1".
            string normalizedCh = ch.StartsWith("%", StringComparison.Ordinal) ? ch.ToUpperInvariant() : ch;
            if (string.IsNullOrEmpty(addrDomain)) return normalizedCh;
            return addrDomain + "|" + normalizedCh;
        }
    }
}
