using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.PlcReverse.Classifier;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Graph;

public static partial class ActiveHierarchy
{
	/// <summary>
	/// System → station → work → call. The station is the one the bit's name carries
	/// (SymbolNormalizer.stationOf), else "Main"; the work is pouOf(bit). Stations, works and
	/// calls are in ordinal name order; ids are dotted paths from the system name.
	/// </summary>
	internal static ActiveSystem buildWith(FSharpFunc<ClassifiedBit, string> nameOf, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<ClassifiedBit, Call>>>> mkCall, string activeName, IEnumerable<ClassifiedBit> bits, FSharpFunc<ClassifiedBit, string> pouOf)
	{
		var tree = new SortedDictionary<string, SortedDictionary<string, List<ClassifiedBit>>>(StringComparer.Ordinal);
		foreach (ClassifiedBit bit in bits)
		{
			FSharpOption<string> st = SymbolNormalizer.stationOf(nameOf.Invoke(bit));
			string stationName = st != null && !string.IsNullOrWhiteSpace(st.Value) ? st.Value : "Main";
			string workName = pouOf.Invoke(bit);
			if (!tree.TryGetValue(stationName, out var works))
			{
				works = new SortedDictionary<string, List<ClassifiedBit>>(StringComparer.Ordinal);
				tree[stationName] = works;
			}
			if (!works.TryGetValue(workName, out var list))
			{
				list = new List<ClassifiedBit>();
				works[workName] = list;
			}
			list.Add(bit);
		}
		var stations = new List<Station>(tree.Count);
		foreach (var st in tree)
		{
			string stationId = activeName + "." + st.Key;
			var works = new List<Work>(st.Value.Count);
			foreach (var wk in st.Value)
			{
				Call[] calls = wk.Value.OrderBy(b => b.bitText, StringComparer.Ordinal)
					.Select(b => FSharpFunc<string, string>.InvokeFast(mkCall, activeName, st.Key, wk.Key, b))
					.ToArray();
				works.Add(new Work(stationId + "." + wk.Key, wk.Key, calls));
			}
			stations.Add(new Station(stationId, st.Key, works.ToArray()));
		}
		return new ActiveSystem(activeName, activeName, stations.ToArray());
	}

	/// <summary>Every call of the system, station by station, work by work.</summary>
	internal static Call[] allCalls(ActiveSystem sys)
	{
		return sys.systemStations.SelectMany(s => s.stationWorks).SelectMany(WorkCallsSelector.WorkCallsInstance.Invoke).ToArray();
	}

	/// <summary>
	/// Merges the works of one station that sequence arrows join (a call of one work drives a
	/// call of another), keeping each merged group within maxMergeWorksPerComp works. A group
	/// of one keeps its work; a larger group becomes one work named after its ordinal-first
	/// member, holding the members' calls in member order. Groups are ordered by their first
	/// member's position.
	/// </summary>
	internal static Station mergeWorksBySeqArrows(int maxMergeWorksPerComp, string activeName, Tuple<string, string>[] seqPairs, Station station)
	{
		Work[] works = station.stationWorks;
		int n = works.Length;
		var workOfBit = new Dictionary<string, int>(StringComparer.Ordinal);
		for (int i = 0; i < n; i++)
		{
			foreach (Call c in works[i].workCalls)
				workOfBit.TryAdd(c.callBit.bitText, i);
		}
		int[] parent = new int[n];
		int[] compSize = new int[n];
		for (int i = 0; i < n; i++)
		{
			parent[i] = i;
			compSize[i] = 1;
		}
		foreach (Tuple<string, string> p in seqPairs)
		{
			if (workOfBit.TryGetValue(p.Item1, out int a) && workOfBit.TryGetValue(p.Item2, out int b) && a != b)
				UnionComponents(maxMergeWorksPerComp, parent, compSize, a, b);
		}
		var groups = new SortedDictionary<int, List<int>>();
		for (int i = 0; i < n; i++)
		{
			int root = FindRoot(parent, i);
			int first = groups.Keys.FirstOrDefault(k => FindRoot(parent, k) == root, -1);
			if (first < 0)
				groups[i] = new List<int> { i };
			else
				groups[first].Add(i);
		}
		var merged = new List<Work>(groups.Count);
		foreach (var g in groups.Values)
		{
			if (g.Count == 1)
			{
				merged.Add(works[g[0]]);
				continue;
			}
			string name = g.Select(i => works[i].workName).OrderBy(s => s, StringComparer.Ordinal).First();
			merged.Add(new Work(station.stationId + "." + name, name, g.SelectMany(i => works[i].workCalls).ToArray()));
		}
		return new Station(station.stationId, station.stationName, merged.ToArray());
	}
}
