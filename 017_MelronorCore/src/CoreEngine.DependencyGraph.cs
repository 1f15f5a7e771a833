/*
 * Analyses call dependencies between systems, where each system maps transfer names to work
 * entries that carry a cpu, a service and a list of calls. Two graphs are built from the same map.
 * The fine graph has (system, transfer, cpu, service) nodes, and its edges need a callee work with
 * the called transfer name, cpu and service. The coarse graph links system keys, matches calls on
 * cpu and service alone, and drops self edges. Depth-first searches over these graphs answer
 * reachability, dead-end, longest-path and scenario questions, and the last three methods render
 * the fine edges as Graphviz DOT, JSON or plain text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Core.Core;
namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Returns the systems that are neither entry points nor reachable by following cross-system
    /// calls from any entry point. Entry membership is tested on each system's Name, while the
    /// search goal is its map key. An entry point with no adjacency entry reaches nothing, because
    /// the search returns false for it.
    /// </summary>
    public static FSharpMap<string, SystemDecl> findUnreachableSystems(
        FSharpMap<string, SystemDecl> systems,
        IEnumerable<string> entryPoints)
    {
        var entry = FSharpSet<string>.Create(entryPoints);
        var callAdj = buildCrossSystemCallAdjacency(systems);
        // Assuming keys equal names, with entries {A} and edges A→B and C→B: B is reachable and
        // dropped, C is kept because nothing leads to it, and A is left out as an entry.
        return systems.FilterFast((k, s) => !entry.Contains(s.Name)
            && !entry.Any(e => canReachSystemDfs(callAdj, e, k, FSharpSet<string>.Empty)));
    }

    /// <summary>
    /// Keeps the systems whose Name is not in toRemove. The map key is not consulted, and an empty
    /// toRemove returns every system.
    /// </summary>
    public static FSharpMap<string, SystemDecl> removeSystemsByNames(
        FSharpMap<string, SystemDecl> systems,
        IEnumerable<string> toRemove)
    {
        var exclude = FSharpSet<string>.Create(toRemove);
        return systems.FilterFast((_, s) => !exclude.Contains(s.Name));
    }

    /// <summary>
    /// Builds the fine work graph. Each work of each system becomes a node (system Name, transfer,
    /// cpu, service) whose list holds every work it calls. A call matches a system only when that
    /// system has a work under the call's transfer name with the same cpu and service, compared
    /// ordinally. The caller's own system is a valid target. Targets are listed per call in system
    /// key order, so repeated calls or several matching systems give repeated or multiple entries.
    /// </summary>
    public static Dictionary<Tuple<string, string, string, string>, List<Tuple<string, string, string, string>>> buildWorkCallAdj(
        FSharpMap<string, SystemDecl> systems)
    {
        var adj = new Dictionary<Tuple<string, string, string, string>, List<Tuple<string, string, string, string>>>();
        foreach (var ts in systems.Keys)
        {
            var sys = systems[ts];
            foreach (var tfName in sys.Work.Keys)
            {
                var wd = sys.Work[tfName];
                // The node uses the system's Name rather than the map key, so lookups by key only
                // line up with these nodes when the two agree.
                var src = new Tuple<string, string, string, string>(sys.Name, tfName, wd.Cpu, wd.Service);
                // Call targets are the works in any system whose transfer name, cpu and service
                // match the call, keyed by that system and transfer.
                var targets = wd.Calls
                    .SelectMany(c => systems.Keys
                        .Select(k => systems[k])
                        .Where(o => o.Work.TryGetValue(c.Transfer, out var w2)
                            && string.Equals(w2.Cpu, c.Cpu, StringComparison.Ordinal)
                            && string.Equals(w2.Service, c.Service, StringComparison.Ordinal))
                        .Select(o => new Tuple<string, string, string, string>(o.Name, c.Transfer, c.Cpu, c.Service)))
                    .ToList();
                // Every work gets an entry even without matching calls, so later lookups find an
                // empty list.
                adj[src] = targets;
            }
        }
        return adj;
    }

    /// DFS over (system, transfer, cpu, service) graph: is goal reachable from source (exclusive)?
    private static bool canReachTargetDfs(
        Dictionary<Tuple<string, string, string, string>, List<Tuple<string, string, string, string>>> workCallAdj,
        Tuple<string, string, string, string> current,
        Tuple<string, string, string, string> goalKey,
        FSharpSet<Tuple<string, string, string, string>> visited)
    {
        // Only successors are compared with the goal, so the start counts as reached only through
        // a cycle back to it; callers test the start themselves. Each recursive call gets its own
        // extended immutable set, so visited holds just the current path. A node can be searched
        // again along another branch, but no single path repeats a node.
        var foundGoal = false;
        // A node with no adjacency entry has no successors and yields false.
        var nexts = workCallAdj.TryGetValue(current, out var list) ? list : new List<Tuple<string, string, string, string>>();
        foreach (var nxt in nexts)
        {
            // Components are compared one by one with string ==, which is ordinal.
            if (nxt.Item1 == goalKey.Item1 && nxt.Item2 == goalKey.Item2 && nxt.Item3 == goalKey.Item3 && nxt.Item4 == goalKey.Item4)
                return true;
            if (visited.Contains(nxt))
                continue;
            // Once foundGoal is true the || short-circuits, so later neighbours are only checked
            // for a direct goal match and are not searched.
            foundGoal = foundGoal || canReachTargetDfs(workCallAdj, nxt, goalKey, visited.Add(nxt));
        }
        return foundGoal;
    }

    /// <summary>
    /// Matches any work of the system on cpu and service alone. The transfer name plays no part,
    /// which makes the system graph looser than the work graph.
    /// </summary>
    private static bool systemHasWorkAtCpuService(SystemDecl s, string cpu, string svc) =>
        s.Work.Values.Any(w => w.Cpu == cpu && w.Service == svc);

    /// <summary>
    /// Maps every system key to the set of other system keys it may call. For each call of each
    /// work, every other system owning some work with the call's cpu and service becomes a target.
    /// For example, if A has a call on cpu c1 and service s1 and B has any work on c1/s1, A gets
    /// the edge A→B whatever the transfer names are. A system with no matching calls maps to an
    /// empty set.
    /// </summary>
    public static Dictionary<string, HashSet<string>> buildCrossSystemCallAdjacency(FSharpMap<string, SystemDecl> systems)
    {
        var g = new Dictionary<string, HashSet<string>>();
        foreach (var sn in systems.Keys)
        {
            var sys = systems[sn];
            var targets = new HashSet<string>();
            foreach (var wd in sys.Work.Values)
            {
                foreach (var call in wd.Calls)
                {
                    foreach (var ts in systems.Keys)
                    {
                        var other = systems[ts];
                        // Skipping the caller keeps the graph free of self edges, so a system
                        // reaches itself only through a cycle via another system.
                        if (string.Equals(ts, sn, StringComparison.Ordinal)) continue;
                        if (systemHasWorkAtCpuService(other, call.Cpu, call.Service))
                            targets.Add(ts);
                    }
                }
            }
            g[sn] = targets;
        }
        return g;
    }

    private static bool canReachSystemDfs(
        Dictionary<string, HashSet<string>> crossSysCallAdj,
        string current,
        string goalSys,
        FSharpSet<string> visited)
    {
        // Uses the same path-based search as the work-graph version, over system keys. The start
        // is not in visited, the goal is compared only among successors, and a key with no
        // adjacency entry returns false.
        var found = false;
        if (crossSysCallAdj.TryGetValue(current, out var nexts))
        {
            foreach (var nxt in nexts)
            {
                if (string.Equals(nxt, goalSys, StringComparison.Ordinal))
                    return true;
                if (visited.Contains(nxt))
                    continue;
                found = found || canReachSystemDfs(crossSysCallAdj, nxt, goalSys, visited.Add(nxt));
            }
        }
        return found;
    }

    /// <summary>
    /// Returns the edge count of the longest path from current that repeats no node already on the
    /// path, trying every branch. The start is not placed in visited, so a path may return to it
    /// once: with A→B and B→A, A gives 2. With A→B, B→C and C calling nothing, C gives 0, B gives 1
    /// and A gives 2. The search is exhaustive, so its cost grows with the number of simple paths.
    /// </summary>
    private static int longestCallPathDfs(
        Dictionary<string, HashSet<string>> crossSysCallAdj,
        string current,
        FSharpSet<string> visited)
    {
        // A key missing from the adjacency counts as length zero, the same as a key with an empty
        // set.
        if (!crossSysCallAdj.TryGetValue(current, out var nexts))
            return 0;
        var longest = 0;
        foreach (var nxt in nexts)
        {
            if (visited.Contains(nxt))
                continue;
            var sub = longestCallPathDfs(crossSysCallAdj, nxt, visited.Add(nxt));
            longest = Math.Max(longest, 1 + sub);
        }
        return longest;
    }

    /// <summary>
    /// Returns the keys of systems that are not connected, sorted by FSharpNameComparer. A system
    /// is connected only if it has an outgoing cross-system call, reaches some other system, and
    /// reaches a system named by a scenario goal. With no scenarios the goal pool is empty, so
    /// every system is reported.
    /// </summary>
    public static FSharpList<string> findDeadEndSystems(
        FSharpMap<string, SystemDecl> systems,
        IEnumerable<Scenario> scenarios)
    {
        var callAdj = buildCrossSystemCallAdjacency(systems);
        // Goals are the Through entries and End of every scenario, deduplicated into one pool;
        // which scenario a goal came from does not matter here.
        var goalsStrs = scenarios.SelectMany(s => s.Through.Concat(new[] { s.End })).Distinct().ToList();
        var connected = new HashSet<string>();
        foreach (var sn in systems.Keys)
        {
            if (!callAdj.TryGetValue(sn, out var outs) || outs.Count == 0)
                continue;
            var others = systems.Keys.Where(x => !string.Equals(x, sn, StringComparison.Ordinal)).ToList();
            if (!others.Any(o => canReachSystemDfs(callAdj, sn, o, FSharpSet<string>.Empty)))
                continue;
            // A goal whose parsed system is a key must be reached exactly; otherwise reaching any
            // system counts. For example, with the single edge A→B and goal system B, A is
            // connected, while B, having no outgoing calls, is a dead end.
            var reachesScenarioGoal = goalsStrs.Any(goal =>
            {
                var parsed = parseWorkCallString(goal);
                if (systems.ContainsKey(parsed.System))
                    return canReachSystemDfs(callAdj, sn, parsed.System, FSharpSet<string>.Empty);
                return systems.Keys.Any(ts => canReachSystemDfs(callAdj, sn, ts, FSharpSet<string>.Empty));
            });
            if (!reachesScenarioGoal)
                continue;
            connected.Add(sn);
        }
        // Output order comes from FSharpNameComparer, not from the map's own order.
        var outmap = systems.Where(kv => !connected.Contains(kv.Key))
            .Select(kv => kv.Key)
            .OrderBy(x => x, FSharpNameComparer.Instance)
            .ToList();
        return ListModule.OfSeq(outmap);
    }

    /// <summary>
    /// Maps each system key to its longest call path in the cross-system graph. A system with no
    /// outgoing calls maps to 0.
    /// </summary>
    public static FSharpMap<string, int> connectionLongestCallPath(FSharpMap<string, SystemDecl> systems)
    {
        var callAdj = buildCrossSystemCallAdjacency(systems);
        var outmap = systems.Select(kv => kv.Key)
            .Select(sn => new Tuple<string, int>(sn,
                longestCallPathDfs(callAdj, sn, FSharpSet<string>.Empty)))
            .OrderBy(t => t.Item1, FSharpNameComparer.Instance)
            .ToList();
        return MapModule.OfSeq(outmap);
    }

    /// <summary>
    /// Dead-end detection works on keys, but this filter tests each system's Name, so the two agree
    /// only when a system is stored under its own name.
    /// </summary>
    public static FSharpMap<string, SystemDecl> findDeadEnds(
        FSharpMap<string, SystemDecl> systems,
        IEnumerable<Scenario> scenarios)
    {
        var deadNames = findDeadEndSystems(systems, scenarios).ToHashSet(StringComparer.Ordinal);
        return systems.FilterFast((_, s) => deadNames.Contains(s.Name));
    }

    /// Best-effort reachability under uncertainty (see moduleDoc §1).
    public static List<VerificationResult> verifyReachability(
        FSharpMap<string, SystemDecl> systems,
        IEnumerable<Scenario> scenarios)
    {
        // Produces one result per scenario, in input order, with status Undetermined, Invalid or
        // Achievable. The scenario's Name is used as the key of the source system, and a scenario
        // whose name is no key is Invalid. Each goal is checked on its own from every work of the
        // source system, so all goals must be reachable, but the order of Through entries is not
        // enforced.
        var workCallAdj = buildWorkCallAdj(systems);
        var results = new List<VerificationResult>();

        foreach (var s in scenarios)
        {
            // End is always appended after the Through entries.
            var goals = s.Through.Concat(new[] { s.End }).ToList();
            string status;
            if (goals.Count == 0)
            {
                status = "Undetermined";
            }
            else if (!systems.ContainsKey(s.Name))
            {
                status = "Invalid";
            }
            else
            {
                var src = systems[s.Name];
                var ok = true;
                foreach (var goal in goals)
                {
                    // A goal naming a known system is looked up inside that system; otherwise its
                    // cpu and service are searched across all systems. A null system in the result
                    // means no matching work, which fails the scenario at once.
                    var pg = parseWorkCallString(goal);
                    Tuple<SystemDecl, string> hit;
                    if (systems.ContainsKey(pg.System))
                        hit = findWorkCallInSystem(pg.System, pg.Cpu, pg.Service, systems);
                    else
                        hit = findWorkCallObject(pg.Cpu, pg.Service, systems, null);
                    if (hit.Item1 == null)
                    {
                        ok = false;
                        break;
                    }
                    var ts = hit.Item1.Name;
                    var tfName = hit.Item2;
                    // The goal node pairs the found system's Name and transfer with the goal's cpu
                    // and service, matching the shape of buildWorkCallAdj keys.
                    var key = new Tuple<string, string, string, string>(ts, tfName, pg.Cpu, pg.Service);
                    var reached = false;
                    foreach (var tfn in src.Work.Keys)
                    {
                        var wd = src.Work[tfn];
                        var cur = new Tuple<string, string, string, string>(s.Name, tfn, wd.Cpu, wd.Service);
                        // A source work equal to the goal node counts as reached without
                        // searching. Otherwise the search starts with the source node already in
                        // visited, so no path returns to it. Tuple.Equals compares the four
                        // strings by value.
                        if (cur.Equals(key) || canReachTargetDfs(workCallAdj, cur, key, SetModule.Singleton(cur)))
                        {
                            reached = true;
                            break;
                        }
                    }
                    if (!reached)
                    {
                        ok = false;
                        break;
                    }
                }
                // Every goal must be reached for Achievable; the first miss stops the loop and
                // gives Invalid.
                status = ok ? "Achievable" : "Invalid";
            }
            results.Add(new VerificationResult(s.Name, status));
        }
        return results;
    }

    /// <summary>
    /// Renders the work graph as a Graphviz DOT digraph, using the same transfer, cpu and service
    /// match as buildWorkCallAdj, with one edge per caller work, call and matching callee system. A
    /// node id joins the escaped system name, outer brackets stripped, to the escaped scope
    /// identifier of the transfer with an underscore. Each edge carries cpu and service attributes,
    /// and the text ends with a newline.
    /// </summary>
    public static string generateDependencyGraph(FSharpMap<string, SystemDecl> systems)
    {
        var lines = new List<string> { "digraph Dependencies {" };
        foreach (var ts in systems.Keys)
        {
            var sys = systems[ts];
            foreach (var kv in sys.Work)
            {
                var tfName = kv.Key;
                var wd = kv.Value;
                var from = escapeAlias(stripTransferOuterBrackets(sys.Name)) + "_" + escapeAlias(Melronor.IdentifierEscape.toScopeIdent(tfName));
                foreach (var call in wd.Calls)
                {
                    foreach (var ts2 in systems.Keys)
                    {
                        var other = systems[ts2];
                        if (!other.Work.TryGetValue(call.Transfer, out var wd2)) continue;
                        if (!string.Equals(wd2.Cpu, call.Cpu, StringComparison.Ordinal)) continue;
                        if (!string.Equals(wd2.Service, call.Service, StringComparison.Ordinal)) continue;
                        var to = escapeAlias(stripTransferOuterBrackets(other.Name)) + "_" + escapeAlias(Melronor.IdentifierEscape.toScopeIdent(call.Transfer));
                        lines.Add($"    \"{from}\" -> \"{to}\" [cpu=\"{call.Cpu}\", service=\"{call.Service}\"]");
                    }
                }
            }
        }
        lines.Add("}");
        return string.Join("\n", lines) + "\n";
    }

    /// JSON for VS Code webview <c>postMessage</c> (same graph as <see cref="generateDependencyGraph"/>).
    public static string dependencyGraphJson(FSharpMap<string, SystemDecl> systems)
    {
        // Emits the same edges and node aliases as the DOT output, serialized as an object holding
        // one edges array of from, to, cpu and service entries. Work names are sorted with
        // FSharpNameComparer here, so edge order can differ from the DOT output when that comparer
        // disagrees with the map's key order. With no edges the array is empty.
        var edges = new List<Dictionary<string, object?>>();
        foreach (var ts in systems.Keys)
        {
            var sys = systems[ts];
            var sortedWorkNames = sys.Work.Keys.OrderBy(x => x, FSharpNameComparer.Instance).ToList();
            foreach (var tfName in sortedWorkNames)
            {
                var wd = sys.Work[tfName];
                var fromAlias = escapeAlias(stripTransferOuterBrackets(sys.Name)) + "_" + escapeAlias(Melronor.IdentifierEscape.toScopeIdent(tfName));
                foreach (var call in wd.Calls)
                {
                    foreach (var ts2 in systems.Keys)
                    {
                        var other = systems[ts2];
                        if (!other.Work.TryGetValue(call.Transfer, out var wd2)) continue;
                        if (!string.Equals(wd2.Cpu, call.Cpu, StringComparison.Ordinal)) continue;
                        if (!string.Equals(wd2.Service, call.Service, StringComparison.Ordinal)) continue;
                        var toAlias = escapeAlias(stripTransferOuterBrackets(other.Name)) + "_" + escapeAlias(Melronor.IdentifierEscape.toScopeIdent(call.Transfer));
                        edges.Add(new Dictionary<string, object?>
                        {
                            ["from"] = fromAlias,
                            ["to"] = toAlias,
                            ["cpu"] = call.Cpu,
                            ["service"] = call.Service,
                        });
                    }
                }
            }
        }
        var root = new Dictionary<string, object?> { ["edges"] = edges };
        return JsonSerializer.Serialize(root);
    }

    /// Plain-text summary for the webview Summary tab (systems + dependency edges).
    public static string dependencyGraphSummaryText(FSharpMap<string, SystemDecl> systems)
    {
        // Lists the systems, then every matching call edge, with all loops over systems and works
        // ordered by FSharpNameComparer. Edges print the raw system Name and transfer, not the
        // escaped aliases used by the graph outputs.
        var sysNames = systems.Keys.OrderBy(x => x, FSharpNameComparer.Instance).ToList();
        var lines = new List<string>
        {
            $"Systems: {sysNames.Count}",
            string.Join(", ", sysNames),
            "",
            "Dependencies (caller work → callee work):",
        };
        foreach (var ts in sysNames)
        {
            var sys = systems[ts];
            var workNames = sys.Work.Keys.OrderBy(x => x, FSharpNameComparer.Instance).ToList();
            foreach (var tfName in workNames)
            {
                var wd = sys.Work[tfName];
                foreach (var call in wd.Calls)
                {
                    foreach (var ts2 in sysNames)
                    {
                        var other = systems[ts2];
                        if (!other.Work.TryGetValue(call.Transfer, out var wd2)) continue;
                        if (!string.Equals(wd2.Cpu, call.Cpu, StringComparison.Ordinal)) continue;
                        if (!string.Equals(wd2.Service, call.Service, StringComparison.Ordinal)) continue;
                        lines.Add($"  {sys.Name}.{tfName} -> {other.Name}.{call.Transfer}");
                    }
                }
            }
        }
        // The header holds exactly four lines, so a count of four means no edge was added and the
        // placeholder line takes its place.
        if (lines.Count == 4)
            lines.Add("  (none — no doWork calls line up with existing work stacks)");
        return string.Join("\n", lines);
    }
}
