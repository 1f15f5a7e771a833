using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.PlcReverse.Logic;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Graph
{
    public static partial class CapacityEstimator
    {
        /// <summary>Each called bit of the active system to the ids of the works that call it.</summary>
        internal static Dictionary<string, string[]> buildBitToWork(CausalGraph graph)
        {
            var map = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            foreach (Station station in graph.activeSystem.systemStations)
                foreach (Work work in station.stationWorks)
                    foreach (Call call in work.workCalls)
                    {
                        if (!map.TryGetValue(call.callBit.bitText, out List<string> ids))
                            map[call.callBit.bitText] = ids = new List<string>();
                        if (!ids.Contains(work.workId))
                            ids.Add(work.workId);
                    }
            return map.ToDictionary(kv => kv.Key, kv => kv.Value.ToArray(), StringComparer.Ordinal);
        }

        /// <summary>
        /// Works joined by ParGroup edges (through the bits they call) form parallel groups; each
        /// work of a group gets the group's size as its capacity. Entries are ordered by work id.
        /// </summary>
        internal static CapacityEntry[] EstimateEntries(CausalGraph graph, Arrow[] edges, Unit unitVar)
        {
            Dictionary<string, string[]> bitToWork = buildBitToWork(graph);
            var parent = new Dictionary<string, string>(StringComparer.Ordinal);
            string Find(string x)
            {
                while (parent[x] != x)
                    x = parent[x] = parent[parent[x]];
                return x;
            }
            foreach (Arrow e in edges.Where(a => a.KindCode.Equals(EdgeKind.ParGroup, LanguagePrimitives.GenericEqualityComparer)))
            {
                string[] src = bitToWork.TryGetValue(e.SourceBit.bitText, out string[] s) ? s : Array.Empty<string>();
                string[] tgt = bitToWork.TryGetValue(e.TargetBit.bitText, out string[] t) ? t : Array.Empty<string>();
                foreach (string w in src.Concat(tgt))
                    parent.TryAdd(w, w);
                foreach (string a in src)
                    foreach (string b in tgt)
                    {
                        string ra = Find(a), rb = Find(b);
                        if (ra != rb)
                            parent[rb] = ra;
                    }
            }
            var sizes = parent.Keys.GroupBy(Find).ToDictionary(g => g.Key, g => g.Count());
            return parent.Keys.OrderBy(w => w, StringComparer.Ordinal).Select(w => new CapacityEntry(w, sizes[Find(w)])).ToArray();
        }
    }
}
