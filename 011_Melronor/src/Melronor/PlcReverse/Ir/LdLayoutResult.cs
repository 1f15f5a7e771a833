/*
 * Holds a layout result as an immutable record: an array of LdLayoutElement values plus two
 * integers, an end column and a row count. Equality, ordering and hashing are all computed here,
 * and the array goes through F# generic helpers that work on its contents rather than its
 * reference, so two results with distinct but equal arrays are equal. Ordering looks at the
 * elements first, then endCol, then rows.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.PlcReverse.Ir;

[CompilationMapping(SourceConstructFlags.RecordType)]
[System.Serializable]
public sealed class LdLayoutResult : IComparable, IComparable<LdLayoutResult>, IEquatable<LdLayoutResult>, IStructuralComparable, IStructuralEquatable
{
	/// <summary>
	/// The array is stored by reference and arrays are mutable, so changing its contents after
	/// construction changes the results of Equals, CompareTo and GetHashCode.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal LdLayoutElement[] elements = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int endCol = 0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int rows = 0;

	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public LdLayoutElement[] Elements  => elements;

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public int EndCol => endCol;

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public int Rows => rows;

	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(LdLayoutResult))]
	public LdLayoutResult(LdLayoutElement[] elements, int endCol, int rows) {
		this.elements = elements;
		this.endCol = endCol;
		this.rows = rows;
	}

	public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LdLayoutResult, string>>(new PrintfFormat<FSharpFunc<LdLayoutResult, string>, Unit, string, string, LdLayoutResult>("%+A")).Invoke(this);

	/// <summary>
	/// Elements decide first under the F# generic comparer; endCol and rows only break ties.
	/// </summary>
	public int CompareTo(LdLayoutResult? obj) {
		if (this is { } x) {
			if (obj is { } y) {
				int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<LdLayoutElement[]>(
					LanguagePrimitives.GenericComparer, x.elements, y.elements);
				if (num != 0)
					return num;

				var num1 = x.endCol;
				var num2 = y.endCol;
				// Yields -1, 0 or 1 without subtracting, which could overflow for values far apart
				// such as int.MinValue and 1; endCol 3 against 7 gives 0 - 1 = -1.
				num = (num1 > num2 ? 1 : 0) - (num1 < num2 ? 1 : 0);
				if (num != 0)
					return num;

				num1 = x.rows;
				num2 = y.rows;
				return (num1 > num2 ? 1 : 0) - (num1 < num2 ? 1 : 0);
			}

			return 1;
		}

		if (obj is { })
			return -1;

		return 0;
	}

	/// <summary>
	/// A non-LdLayoutResult argument throws InvalidCastException; null casts to null and sorts
	/// first.
	/// </summary>
	public int CompareTo(object? obj) => CompareTo((LdLayoutResult)obj);

	/// <summary>
	/// The caller's comparer is applied only to the elements array; endCol and rows are still
	/// compared as plain integers.
	/// </summary>
	public int CompareTo(object? obj, IComparer comp) {
		var other = (LdLayoutResult)obj;

		if (this is { } x) {
			if ((LdLayoutResult)obj is { } y) {
				int num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<LdLayoutElement[]>(comp, x.elements, other.elements);
				if (num != 0)
					return num;

				var num1 = x.endCol;
				var num2 = other.endCol;
				num = (num1 > num2 ? 1 : 0) - (num1 < num2 ? 1 : 0);
				if (num != 0)
					return num;

				num1 = x.rows;
				num2 = other.rows;
				return (num1 > num2 ? 1 : 0) - (num1 < num2 ? 1 : 0);
			}

			return 1;
		}

		if ((LdLayoutResult)obj is { })
			return -1;

		return 0;
	}

	/// <summary>
	/// Mixes rows, then endCol, then the array's content hash, each step adding the constant and
	/// the shifted running value with wrapping arithmetic; rows 5 makes the first value -1640531527
	/// + 5 = -1640531522.
	/// </summary>
	public int GetHashCode(IEqualityComparer? comp) {
		if (this is not { } x)
			return 0;

		int num = 0;
		num = unchecked(-1640531527 + x.rows + ((num << 6) + (num >> 2)));
		num = unchecked(-1640531527 + x.endCol + ((num << 6) + (num >> 2)));
		num = unchecked(-1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, x.elements) + ((num << 6) + (num >> 2)));
		return num;
	}

	public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

	/// <summary>
	/// Checks the array with the caller's comparer before the cheaper integer checks and returns
	/// false at the first mismatch.
	/// </summary>
	public bool Equals(LdLayoutResult? obj, IEqualityComparer comp) {
		if (this is not { } x)
			return obj is null;

		if (obj is not { } y)
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<LdLayoutElement[]>(comp, x.elements, y.elements))
			return false;

		if (x.endCol != y.endCol)
			return false;

		return x.rows == y.rows;
	}

	public bool Equals(object obj, IEqualityComparer comp) {
		var x = this;
		if (obj is LdLayoutResult y)
			return x.Equals(y, comp);

		return false;
	}

	/// <summary>
	/// Same field order as the comparer overload, using F# generic equality on the array.
	/// </summary>
	public bool Equals(LdLayoutResult? obj) {
		if (this is not { } x)
			return obj is null;

		if (obj is not { } y)
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<LdLayoutElement[]>(x.elements, y.elements))
			return false;

		if (x.endCol != y.endCol)
			return false;

		return x.rows == y.rows;
	}

	/// <summary>
	/// Returns false for null or any object of another type.
	/// </summary>
	public override bool Equals(object? obj) {
		if (obj is LdLayoutResult y)
			return Equals(y);

		return false;
	}
}
