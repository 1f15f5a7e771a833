/*
 * Orders CausalGraph values by arrows, then extractionSetting, then truncatedArrowCount, then
 * truncatedNodeCount, returning the first nonzero result. Both methods share this order; one uses
 * the F# generic comparer and the other the caller's comparer for the arrows and the mode.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Melronor.PlcReverse.Graph;
using Microsoft.FSharp.Core;

namespace Patterns;

internal static class CausalGraphComparers
{
	/// <summary>
	/// A positive n on entry is returned at once; any other value is replaced by the arrows
	/// comparison.
	/// </summary>
	internal static int CompareCausalGraphs(CausalGraph @this, CausalGraph obj, int n, Unit unitVar)
	{
		if (n > 0)
		{
			return n;
		}
		n = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, @this.arrows, obj.arrows);
		if (n < 0)
		{
			return n;
		}
		if (n > 0)
		{
			return n;
		}
		IComparer genericComparer = LanguagePrimitives.GenericComparer;
		ExtractionMode extractionMode = @this.extractionSetting;
		ExtractionMode obj2 = obj.extractionSetting;
		n = extractionMode.CompareTo(obj2, genericComparer);
		if (n < 0)
		{
			return n;
		}
		if (n > 0)
		{
			return n;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		int left = @this.truncatedArrowCount;
		int right = obj.truncatedArrowCount;
		// Gives -1, 0 or 1 without subtraction, so extreme counts cannot overflow: 5 against 3
		// gives 1 - 0 = 1.
		n = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
		if (n < 0)
		{
			return n;
		}
		if (n > 0)
		{
			return n;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		left = @this.truncatedNodeCount;
		right = obj.truncatedNodeCount;
		return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
	}

	/// <summary>
	/// Passes comp to the arrows and mode comparisons; the two counts are compared numerically as
	/// before.
	/// </summary>
	internal static int CompareCausalGraphsWith(IComparer comp, CausalGraph @this, CausalGraph objTemp, int n, Unit unitVar)
	{
		if (n > 0)
		{
			return n;
		}
		n = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.arrows, objTemp.arrows);
		if (n < 0)
		{
			return n;
		}
		if (n > 0)
		{
			return n;
		}
		ExtractionMode extractionMode = @this.extractionSetting;
		ExtractionMode obj = objTemp.extractionSetting;
		n = extractionMode.CompareTo(obj, comp);
		if (n < 0)
		{
			return n;
		}
		if (n > 0)
		{
			return n;
		}
		int left = @this.truncatedArrowCount;
		int right = objTemp.truncatedArrowCount;
		n = ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
		if (n < 0)
		{
			return n;
		}
		if (n > 0)
		{
			return n;
		}
		left = @this.truncatedNodeCount;
		right = objTemp.truncatedNodeCount;
		return ((left > right) ? 1 : 0) - ((left < right) ? 1 : 0);
	}
}
