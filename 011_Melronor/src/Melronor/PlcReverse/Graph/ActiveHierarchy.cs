/*
 * Turns classified PLC bits into an ActiveSystem of stations, works and calls. toCall builds one
 * Call per bit by splitting the bit text into device and API, with the bit kind choosing the API
 * when the split gives none. build names bits by their raw text. buildEx names them through a
 * nameByBit map; when there are sequence arrows it then rewrites each station with
 * mergeWorksBySeqArrows. FindRoot and UnionComponents form a size-capped union-find. callByBit and
 * workByBit index a finished system by bit text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Graph;
using Melronor.PlcReverse.Logic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Graph;

using Melronor.PlcReverse.Classifier;
using Microsoft.FSharp.Core;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
public static partial class ActiveHierarchy
{
	[CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
	public static Call toCall(string activeName, string stationName, string workName, ClassifiedBit bit)
	{
		// Item1 is the device part; Item2 is an explicit API, or None when the text carries none.
		var tuple = SymbolNormalizer.splitDeviceApi(bit.bitText);
		string text;
		string item = tuple.Item1;
		FSharpOption<string> item2 = tuple.Item2;
		if (item2 != null)
		{
			text = item2.Value;
		}
		else
		{
			// With no explicit API, the bit kind's union tag picks one: tag 0 gives "CMD", 1 gives
			// "FB", 2 gives "WS", and every other tag gives "DO".
			switch (bit.bitKind.Tag)
			{
			case 0:
				text = "CMD";
				break;
			case 1:
				text = "FB";
				break;
			case 2:
				text = "WS";
				break;
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
				text = "DO";
				break;
			default:
				text = "DO";
				break;
			}
		}
		var text2 = text;
		// The id is built from the full path plus the raw bit text, not only from the device and
		// API.
		var text3 = SymbolNormalizer.toSafeId(new string[6] { activeName, stationName, workName, item, text2, bit.bitText });
		// Dots and semicolons in the device become underscores, so the dot in the label is only
		// the separator: device "A.B" with API "DO" gives device "A_B" and label "A_B.DO".
		var text4 = item.Replace('.', '_').Replace(';', '_');
		return new Call(text3, text4 + "." + text2, text4, text2, bit);
	}

	[CompilationArgumentCounts(new int[] { 1, 1, 1 })]
	public static ActiveSystem build(string activeName, IEnumerable<ClassifiedBit> bits, FSharpFunc<ClassifiedBit, string> pouOf)
	{
		// Each bit is named by its own text, and toCall is the call factory.
		return buildWith(BitNameSelector.BitNameInstance, CallFactory.CallFactoryInstance, activeName, bits, pouOf);
	}

	/// <summary>
	/// A node is a root when parent[i] == i, so the array must start with every entry pointing to
	/// itself. Every node on the path is repointed to the root: with parent [0,0,1], FindRoot(2)
	/// returns 0 and sets parent[2] to 0.
	/// </summary>
	internal static int FindRoot(int[] parent, int i)
	{
		if (parent[i] == i)
		{
			return i;
		}
		int num = FindRoot(parent, parent[i]);
		parent[i] = num;
		return num;
	}

	/// <summary>
	/// Merges only when a and b lie in different components and their combined size stays within
	/// maxMergeWorksPerComp; otherwise nothing changes. compSize is kept current only at roots.
	/// With sizes 2 and 3, a cap of 4 leaves both apart, while a cap of 5 joins them with size 5
	/// under b's root.
	/// </summary>
	internal static void UnionComponents(int maxMergeWorksPerComp, int[] parent, int[] compSize, int a, int b)
	{
		int num = FindRoot(parent, a);
		int num2 = FindRoot(parent, b);
		if (num != num2 && compSize[num] + compSize[num2] <= maxMergeWorksPerComp)
		{
			parent[num] = num2;
			compSize[num2] = compSize[num] + compSize[num2];
		}
	}

	[CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
	public static ActiveSystem buildEx(Dictionary<string, string> nameByBit, Arrow[] seqArrows, int maxMergeWorksPerComp, string activeName, IEnumerable<ClassifiedBit> bits, FSharpFunc<ClassifiedBit, string> pouOf)
	{
		// The call factory and the name selector read the same map, so call naming and bit naming
		// agree.
		FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<ClassifiedBit, Call>>>> curriedArg = new CallByNameFactory(nameByBit);
		FSharpFunc<ClassifiedBit, string> tupledArg = new BitNameResolver(nameByBit);
		ActiveSystem activeSystem = buildWith(tupledArg, curriedArg, activeName, bits, pouOf);
		// With no arrows or no stations, the system from buildWith is returned unchanged.
		if (seqArrows.Length == 0 || activeSystem.systemStations.Length == 0)
		{
			return activeSystem;
		}
		if (seqArrows == null)
		{
			throw new ArgumentNullException("array");
		}
		int num = seqArrows.Length;
		Tuple<string, string>[] array = new Tuple<string, string>[num];
		for (int i = 0; i < array.Length; i++)
		{
			// Arrows become pairs of raw bit text, not mapped names.
			array[i] = new Tuple<string, string>(seqArrows[i].SourceBit.bitText, seqArrows[i].TargetBit.bitText);
		}
		Tuple<string, string>[] array2 = array;
		string systemId = activeSystem.systemId;
		Station[] stations = activeSystem.systemStations;
		if (stations == null)
		{
			throw new ArgumentNullException("array");
		}
		int num2 = stations.Length;
		Station[] array3 = new Station[num2];
		string systemName = activeSystem.systemName;
		string text = systemId;
		for (int j = 0; j < array3.Length; j++)
		{
			array3[j] = mergeWorksBySeqArrows(maxMergeWorksPerComp, activeName, array2, stations[j]);
		}
		// The new system keeps the original id and name; only its stations are replaced.
		return new ActiveSystem(text, systemName, array3);
	}

	/// <summary>
	/// TryAdd keeps the first call for each bit text and ignores later duplicates, in the order
	/// that allCalls returns them.
	/// </summary>
	public static Dictionary<string, Call> callByBit(ActiveSystem sys)
	{
		Call[] array = allCalls(sys);
		Dictionary<string, Call> dictionary = new Dictionary<string, Call>(array.Length);
		for (int i = 0; i < array.Length; i++)
		{
			Call call = array[i];
			dictionary.TryAdd(call.callBit.bitText, call);
		}
		return dictionary;
	}

	/// <summary>
	/// Maps each call's bit text to the work that holds it; the first station and work in order win
	/// for a repeated bit.
	/// </summary>
	public static Dictionary<string, Work> workByBit(ActiveSystem sys)
	{
		Dictionary<string, Work> dictionary = new Dictionary<string, Work>();
		foreach (Station station in sys.systemStations)
		{
			Work[] works = station.stationWorks;
			foreach (Work val in works)
			{
				Call[] calls = val.workCalls;
				foreach (Call call in calls)
				{
					dictionary.TryAdd(call.callBit.bitText, val);
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// True only for the value 1.
	/// </summary>
	[Serializable]
	internal sealed class IsOneFilter : FSharpFunc<int, bool>
	{
		internal static readonly IsOneFilter IsOneInstance = new IsOneFilter();

		[DebuggerNonUserCode]
		internal IsOneFilter()
		{
		}

		public override bool Invoke(int v)
		{
			return v == 1;
		}
	}

	/// <summary>
	/// Supplies the raw bit text as the name of a bit.
	/// </summary>
	[Serializable]
	internal sealed class BitNameSelector : FSharpFunc<ClassifiedBit, string>
	{
		internal static readonly BitNameSelector BitNameInstance = new BitNameSelector();

		[DebuggerNonUserCode]
		internal BitNameSelector()
		{
		}

		public override string Invoke(ClassifiedBit c)
		{
			return c.bitText;
		}
	}

	/// <summary>
	/// Wraps toCall in the four-argument closure that buildWith takes.
	/// </summary>
	[Serializable]
	internal sealed class CallFactory : OptimizedClosures.FSharpFunc<string, string, string, ClassifiedBit, Call>
	{
		internal static readonly CallFactory CallFactoryInstance = new CallFactory();

		[DebuggerNonUserCode]
		internal CallFactory()
		{
		}

		public override Call Invoke(string activeName, string stationName, string workName, ClassifiedBit bit)
		{
			return ActiveHierarchy.toCall(activeName, stationName, workName, bit);
		}
	}

	/// <summary>
	/// Orders two indices by the ordinal comparison of the names that nameOf gives for them.
	/// </summary>
	[Serializable]
	internal sealed class IndexNameComparer : OptimizedClosures.FSharpFunc<int, int, int>
	{
		public FSharpFunc<int, string> nameOf;

		[DebuggerNonUserCode]
		internal IndexNameComparer(FSharpFunc<int, string> nameOf)
		{
			this.nameOf = nameOf;
		}

		public override int Invoke(int a, int b)
		{
			return string.CompareOrdinal(nameOf.Invoke(a), nameOf.Invoke(b));
		}
	}

	/// <summary>
	/// Gives the same ordering as IndexNameComparer.
	/// </summary>
	[Serializable]
	internal sealed class IndexNameOrdinalComparer : OptimizedClosures.FSharpFunc<int, int, int>
	{
		public FSharpFunc<int, string> nameOf;

		[DebuggerNonUserCode]
		internal IndexNameOrdinalComparer(FSharpFunc<int, string> nameOf)
		{
			this.nameOf = nameOf;
		}

		public override int Invoke(int a, int b)
		{
			return string.CompareOrdinal(nameOf.Invoke(a), nameOf.Invoke(b));
		}
	}

	[Serializable]
	internal sealed class WorkCallsSelector : FSharpFunc<Work, Call[]>
	{
		internal static readonly WorkCallsSelector WorkCallsInstance = new WorkCallsSelector();

		[DebuggerNonUserCode]
		internal WorkCallsSelector()
		{
		}

		public override Call[] Invoke(Work w)
		{
			return w.workCalls;
		}
	}

	/// <summary>
	/// Pads to at least nine digits, so 42 becomes "000000042". For values from 0 to 999,999,999,
	/// ordinal string order then matches numeric order.
	/// </summary>
	[Serializable]
	internal sealed class ZeroPaddedIndexFormatter : FSharpFunc<int, string>
	{
		internal static readonly ZeroPaddedIndexFormatter IndexFormatterInstance = new ZeroPaddedIndexFormatter();

		[DebuggerNonUserCode]
		internal ZeroPaddedIndexFormatter()
		{
		}

		public override string Invoke(int k)
		{
			return $"{k:D9}";
		}
	}

	/// <summary>
	/// Maps a component index to its name; the index must lie within compNameOf.
	/// </summary>
	[Serializable]
	internal sealed class CompNameLookup : FSharpFunc<int, string>
	{
		public string[] compNameOf;

		[DebuggerNonUserCode]
		internal CompNameLookup(string[] compNameOf)
		{
			this.compNameOf = compNameOf;
		}

		public override string Invoke(int ci)
		{
			return compNameOf[ci];
		}
	}

	/// <summary>
	/// Works like toCall, except that the device and API are split from the mapped name when there
	/// is one. The id still includes the raw bit text, and the Call keeps the original bit.
	/// </summary>
	[Serializable]
	internal sealed class CallByNameFactory : OptimizedClosures.FSharpFunc<string, string, string, ClassifiedBit, Call>
	{
		public Dictionary<string, string> nameByBit;

		[DebuggerNonUserCode]
		internal CallByNameFactory(Dictionary<string, string> nameByBit)
		{
			this.nameByBit = nameByBit;
		}

		public override Call Invoke(string aName, string stName, string wkName, ClassifiedBit bit)
		{
			string value2;
			// A mapped name that is empty counts as missing, so the raw bit text is used instead.
			string text = (nameByBit.TryGetValue(bit.bitText, out value2) && !string.IsNullOrEmpty(value2)) ? value2 : bit.bitText;
			var tuple = SymbolNormalizer.splitDeviceApi(text);
			string text2;
			string item = tuple.Item1;
			FSharpOption<string> item2 = tuple.Item2;
			if (item2 != null)
			{
				text2 = item2.Value;
			}
			else
			{
				switch (bit.bitKind.Tag)
				{
				case 0:
					text2 = "CMD";
					break;
				case 1:
					text2 = "FB";
					break;
				case 2:
					text2 = "WS";
					break;
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					text2 = "DO";
					break;
				default:
					text2 = "DO";
					break;
				}
			}
			var text3 = text2;
			var text4 = SymbolNormalizer.toSafeId(new string[6] { aName, stName, wkName, item, text3, bit.bitText });
			var text5 = item.Replace('.', '_').Replace(';', '_');
			return new Call(text4, text5 + "." + text3, text5, text3, bit);
		}
	}

	[Serializable]
	internal sealed class BitNameResolver : FSharpFunc<ClassifiedBit, string>
	{
		public Dictionary<string, string> nameByBit;

		[DebuggerNonUserCode]
		internal BitNameResolver(Dictionary<string, string> nameByBit)
		{
			this.nameByBit = nameByBit;
		}

		/// <summary>
		/// Uses the same rule as CallByNameFactory: a non-empty mapped name, otherwise the raw bit
		/// text.
		/// </summary>
		public override string Invoke(ClassifiedBit c)
		{
			return (nameByBit.TryGetValue(c.bitText, out var value) && !string.IsNullOrEmpty(value)) ? value : c.bitText;
		}
	}
}
