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

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
	internal static string[] bDistinctSufs
	{
		get
		{
			return PlcOperandTables.DistinctBSuffixes;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
	internal static HashSet<string> DistinctSuffixSet
	{
		get
		{
			return PlcOperandTables.IgnoredDirectives;
		}
	}

	/// <summary>
	/// True when the bit matches either suffix of any pair. After a hit, the remaining pairs are
	/// skipped through the flag.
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

	/// <summary>
	/// Uses identity naming, so devices keep the bit text exactly as classified.
	/// </summary>
	public static PassiveDevice[] extract(Dictionary<string, ClassifiedBit> classified)
	{
		return extractCore(IdentityFunction.IdentityInstance, classified);
	}

	/// <summary>
	/// Checks only the first suffix of each pair.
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
	/// Checks only the second suffix of each pair.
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
			return PlcOperandTables.TypePairs;
		}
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
		/// Orders by the bit text alone, using ordinal comparison. The optional first element plays
		/// no part, so tuples with equal bits tie.
		/// </summary>
		internal static int Invoke(Tuple<FSharpOption<string>, ClassifiedBit> tupledArg, Tuple<FSharpOption<string>, ClassifiedBit> a)
		{
			ClassifiedBit item = tupledArg.Item2;
			ClassifiedBit item2 = a.Item2;
			return string.CompareOrdinal(item.bitText, item2.bitText);
		}
	}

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
