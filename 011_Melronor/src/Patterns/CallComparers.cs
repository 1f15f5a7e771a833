/*
 * Gives Call a field-by-field ordering: callId, callLabel, callDevice and callApi are compared
 * ordinally in that order, and callBit's own comparison settles full ties. The first nonzero
 * result is returned, so a difference in callId decides the order whatever the later fields hold.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Melronor.PlcReverse.Classifier;
using Melronor.PlcReverse.Graph;
using Microsoft.FSharp.Core;

namespace Patterns;

internal static class CallComparers
{
	/// <summary>
	/// The bit is compared with the F# generic comparer.
	/// </summary>
	internal static int CompareCalls(Call @this, Call obj, Unit unitVar)
	{
		var genericComparer = LanguagePrimitives.GenericComparer;
		int num = string.CompareOrdinal(@this.callId, obj.callId);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		int num2 = string.CompareOrdinal(@this.callLabel, obj.callLabel);
		if (num2 < 0)
		{
			return num2;
		}
		if (num2 > 0)
		{
			return num2;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		int num3 = string.CompareOrdinal(@this.callDevice, obj.callDevice);
		if (num3 < 0)
		{
			return num3;
		}
		if (num3 > 0)
		{
			return num3;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		int num4 = string.CompareOrdinal(@this.callApi, obj.callApi);
		if (num4 < 0)
		{
			return num4;
		}
		if (num4 > 0)
		{
			return num4;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		ClassifiedBit leftBit = @this.callBit;
		ClassifiedBit obj2 = obj.callBit;
		return leftBit.CompareTo(obj2, genericComparer);
	}

	/// <summary>
	/// The caller's comparer reaches only the bit comparison; the four strings are always compared
	/// ordinally.
	/// </summary>
	internal static int CompareCallsWith(IComparer comp, Call @this, Call objTemp, Unit unitVar)
	{
		int num = string.CompareOrdinal(@this.callId, objTemp.callId);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		int num2 = string.CompareOrdinal(@this.callLabel, objTemp.callLabel);
		if (num2 < 0)
		{
			return num2;
		}
		if (num2 > 0)
		{
			return num2;
		}
		int num3 = string.CompareOrdinal(@this.callDevice, objTemp.callDevice);
		if (num3 < 0)
		{
			return num3;
		}
		if (num3 > 0)
		{
			return num3;
		}
		int num4 = string.CompareOrdinal(@this.callApi, objTemp.callApi);
		if (num4 < 0)
		{
			return num4;
		}
		if (num4 > 0)
		{
			return num4;
		}
		ClassifiedBit leftBit = @this.callBit;
		ClassifiedBit obj = objTemp.callBit;
		return leftBit.CompareTo(obj, comp);
	}
}
