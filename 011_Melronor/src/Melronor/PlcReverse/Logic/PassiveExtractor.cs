/*
 * Finds passive devices, meaning base names that have both an advance command bit and a return
 * command bit under one suffix pair from TagNormalizer.TagTranslationPairs, and tests bit names
 * for those suffixes. All suffix matching goes through SuffixRegex, wrapped as two-argument
 * closures for InvokeFast. The derived suffix properties rebuild their arrays and sets on every
 * get. extract runs extractCore with the identity name function, so bit texts are matched
 * unchanged.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Logic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Logic;

using Melronor.PlcReverse.Classifier;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
public static partial class PassiveExtractor
{
	/// <summary>
	/// Each pair is (advance suffix, return suffix).
	/// </summary>
	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
	internal static Tuple<string, string>[] pairs
	{
		get
		{
			return TagNormalizer.TagTranslationPairs;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
	internal static FSharpFunc<string, FSharpFunc<string, FSharpOption<string>>> stripSuffix
	{
		get
		{
			return SuffixStripper.SuffixStripperInstance;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
	internal static FSharpFunc<string, FSharpFunc<string, FSharpOption<Tuple<string, FSharpOption<string>>>>> stripSuffixWithNum
	{
		get
		{
			return SuffixNumStripper.SuffixNumStripperInstance;
		}
	}

	/// <summary>
	/// The return-side suffixes with duplicates removed, in first-occurrence order; the array is
	/// rebuilt on each access.
	/// </summary>
	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
	internal static string[] bDistinctSufs
	{
		get
		{
			return ArrayModule.Distinct(ArrayModule.Map(FSharpFunc<Tuple<string, string>, string>.FromConverter(p => p.Item2), pairs));
		}
	}

	/// <summary>
	/// A new case-insensitive set is built on each access, so a caller that uses it repeatedly
	/// should keep one instance.
	/// </summary>
	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
	internal static HashSet<string> DistinctSuffixSet
	{
		get
		{
			return new HashSet<string>(bDistinctSufs, StringComparer.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// True when the bit strips with either suffix of any pair; a None from stripSuffix means no
	/// match. Once a match is found, the remaining pairs are passed over.
	/// </summary>
	public static bool hasAnyPassiveSuffix(string bit)
	{
		bool flag = false;
		for (int i = 0; i < pairs.Length; i++)
		{
			var (item, item2) = pairs[i];
			if (flag)
			{
				continue;
			}
			if (FSharpFunc<string, string>.InvokeFast(stripSuffix, bit, item) != null || FSharpFunc<string, string>.InvokeFast(stripSuffix, bit, item2) != null)
			{
				flag = true;
			}
		}
		return flag;
	}

	public static PassiveDevice[] extract(Dictionary<string, ClassifiedBit> classified)
	{
		return extractCore(IdentityFunction.IdentityInstance, classified);
	}

	/// <summary>
	/// Checks only the advance side of each pair.
	/// </summary>
	public static bool hasPassiveASuffix(string bit)
	{
		bool flag = false;
		for (int i = 0; i < pairs.Length; i++)
		{
			string item = pairs[i].Item1;
			if (!flag && FSharpFunc<string, string>.InvokeFast(stripSuffix, bit, item) != null)
			{
				flag = true;
			}
		}
		return flag;
	}

	/// <summary>
	/// Checks only the return side of each pair.
	/// </summary>
	public static bool hasPassiveBSuffix(string bit)
	{
		bool flag = false;
		for (int i = 0; i < pairs.Length; i++)
		{
			string itemDevice = pairs[i].Item2;
			if (!flag && FSharpFunc<string, string>.InvokeFast(stripSuffix, bit, itemDevice) != null)
			{
				flag = true;
			}
		}
		return flag;
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
	public static Tuple<string, string>[] pairsTest
	{
		get
		{
			return pairs;
		}
	}

	/// <summary>
	/// A passive device is a base name X driven by two command bits "X_A[n]" (advance) and
	/// "X_B[n]" (return) of one suffix pair. The device name is the resolved base plus index, the
	/// flow is its station (or the device itself when none is found). Each device is listed once.
	/// </summary>
	[CompilationArgumentCounts(new int[] { 1, 1 })]
	internal static PassiveDevice[] extractCore(FSharpFunc<string, string> resolveName, Dictionary<string, ClassifiedBit> classified)
	{
		// Only command bits are candidates; the first tuple item is always None here.
		var cmds = new List<Tuple<FSharpOption<string>, ClassifiedBit>>();
		foreach (ClassifiedBit cb in classified.Values)
			if (cb.bitKind.IsCommand)
				cmds.Add(Tuple.Create<FSharpOption<string>, ClassifiedBit>(null, cb));
		// Sorting by bit text makes the output order, and which bit wins among duplicates,
		// independent of dictionary order.
		cmds.Sort(BitOrdinalComparer.Invoke);
		var seen = new HashSet<string>(StringComparer.Ordinal);
		var result = new List<PassiveDevice>();
		foreach (var (sa, sb) in pairs)
		{
			// For each pair, return bits are indexed first by base plus index; TryAdd keeps the
			// first in sorted order.
			var retByKey = new Dictionary<string, ClassifiedBit>(StringComparer.Ordinal);
			foreach (var t in cmds)
			{
				var m = FSharpFunc<string, string>.InvokeFast(stripSuffixWithNum, resolveName.Invoke(t.Item2.bitText), sb);
				if (m != null)
					retByKey.TryAdd(m.Value.Item1 + (m.Value.Item2 == null ? "" : m.Value.Item2.Value), t.Item2);
			}
			foreach (var t in cmds)
			{
				var m = FSharpFunc<string, string>.InvokeFast(stripSuffixWithNum, resolveName.Invoke(t.Item2.bitText), sa);
				if (m == null)
					continue;
				string device = m.Value.Item1 + (m.Value.Item2 == null ? "" : m.Value.Item2.Value);
				// A device needs a return bit under the same key. seen spans all pairs, so a
				// device that an earlier pair already produced is not added again.
				if (retByKey.TryGetValue(device, out ClassifiedBit ret) && seen.Add(device))
				{
					FSharpOption<string> station = SymbolNormalizer.stationOf(device);
					result.Add(new PassiveDevice(device, station == null ? device : station.Value, t.Item2, ret));
				}
			}
		}
		return result.ToArray();
	}

	[Serializable]
	internal sealed class SuffixStripper : OptimizedClosures.FSharpFunc<string, string, FSharpOption<string>>
	{
		internal static readonly SuffixStripper SuffixStripperInstance = new SuffixStripper();

		[DebuggerNonUserCode]
		internal SuffixStripper()
		{
		}

		public override FSharpOption<string> Invoke(string bit, string suffix)
		{
			return SuffixRegex.stripSuffix(bit, suffix);
		}
	}

	[Serializable]
	internal sealed class SuffixNumStripper : OptimizedClosures.FSharpFunc<string, string, FSharpOption<Tuple<string, FSharpOption<string>>>>
	{
		internal static readonly SuffixNumStripper SuffixNumStripperInstance = new SuffixNumStripper();

		[DebuggerNonUserCode]
		internal SuffixNumStripper()
		{
		}

		public override FSharpOption<Tuple<string, FSharpOption<string>>> Invoke(string bit, string suffix)
		{
			return SuffixRegex.stripSuffixWithNum(bit, suffix);
		}
	}

	[Serializable]
	[CompilationMapping(SourceConstructFlags.Closure)]
	internal static class BitOrdinalComparer
	{
		/// <summary>
		/// Compares only the bit text, ordinally; the option item is ignored.
		/// </summary>
		internal static int Invoke(Tuple<FSharpOption<string>, ClassifiedBit> tupledArg, Tuple<FSharpOption<string>, ClassifiedBit> a)
		{
			ClassifiedBit item = tupledArg.Item2;
			ClassifiedBit item2 = a.Item2;
			return string.CompareOrdinal(item.bitText, item2.bitText);
		}
	}

	/// <summary>
	/// The default name resolver, which keeps bit texts as they are.
	/// </summary>
	[Serializable]
	internal sealed class IdentityFunction : FSharpFunc<string, string>
	{
		internal static readonly IdentityFunction IdentityInstance = new IdentityFunction();

		[DebuggerNonUserCode]
		internal IdentityFunction()
		{
		}

		public override string Invoke(string x)
		{
			return x;
		}
	}
}
