/*
 * Holds a port description, as kept optionally in FbCall.PortSpecs: lists of FbPortMeta for inputs
 * and outputs plus two integers, column width and index. The immutable record computes equality
 * and hashing from all four fields here, while both ordering overloads delegate non-null cases to
 * FbCallComparers. Equality checks the input list, then the output list, then the integers.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.PlcReverse.Ir;

[CompilationMapping(SourceConstructFlags.RecordType)]
[System.Serializable]
public sealed class FbPortSpec : IComparable, IComparable<FbPortSpec>, IEquatable<FbPortSpec>, IStructuralComparable, IStructuralEquatable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<FbPortMeta> inputPorts = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<FbPortMeta> outputPorts = null;

	/// <summary>
	/// Integers are compared with plain ==, so no tolerance or normalization applies.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int columnWidth = 0;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int index = 0;

	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public FSharpList<FbPortMeta> InputPorts => inputPorts;

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public FSharpList<FbPortMeta> OutputPorts => outputPorts;

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public int ColumnWidth => columnWidth;

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public int Index => index;

	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FbPortSpec))]
	public FbPortSpec(FSharpList<FbPortMeta> inputPorts, FSharpList<FbPortMeta> outputPorts, int columnWidth, int index) {
		this.inputPorts = inputPorts;
		this.outputPorts = outputPorts;
		this.columnWidth = columnWidth;
		this.index = index;
	}

	public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FbPortSpec, string>>(new PrintfFormat<FSharpFunc<FbPortSpec, string>, Unit, string, string, FbPortSpec>("%+A")).Invoke(this);

	/// <summary>
	/// Both non-null: the whole comparison is left to CompareFbPortSpecs.
	/// </summary>
	public int CompareTo(FbPortSpec? obj) {
		if (this is { } x) {
			if (obj is { } y)
				return FbCallComparers.CompareFbPortSpecs(this, obj, null);

			return 1;
		}

		if (obj is { })
			return -1;

		return 0;
	}

	/// <summary>
	/// A non-FbPortSpec argument throws InvalidCastException at the cast.
	/// </summary>
	public int CompareTo(object? obj) => CompareTo((FbPortSpec)obj);

	/// <summary>
	/// When this is non-null it delegates at once, passing both the raw object and its cast; the
	/// cast runs first, so a wrong type throws before any comparison.
	/// </summary>
	public int CompareTo(object? obj, IComparer comp) {
		var other = (FbPortSpec)obj;

		if (this is { } x)
			return FbCallComparers.CompareFbPortSpecsWith(comp, this, obj, other, null);

		if ((FbPortSpec)obj is { })
			return -1;

		return 0;
	}

	/// <summary>
	/// Mixes fields in reverse declaration order; each step adds the constant, the field's hash and
	/// the running value shifted left 6 plus shifted right 2, unchecked so overflow wraps. With
	/// index 2 the first step gives -1640531527 + 2 + 0 = -1640531525.
	/// </summary>
	public int GetHashCode(IEqualityComparer? comp) {
		if (this is not { } x)
			return 0;

		int num = 0;
		num = unchecked(-1640531527 + x.index + ((num << 6) + (num >> 2)));
		num = unchecked(-1640531527 + x.columnWidth + ((num << 6) + (num >> 2)));
		num = unchecked(-1640531527 + x.outputPorts.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		num = unchecked(-1640531527 + x.inputPorts.GetHashCode(comp) + ((num << 6) + (num >> 2)));
		return num;
	}

	public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

	/// <summary>
	/// Port lists are compared with the caller's comparer, then the two integers, stopping at the
	/// first mismatch.
	/// </summary>
	public bool Equals(FbPortSpec? obj, IEqualityComparer comp) {
		if (this is not { } x)
			return obj is null;

		if (obj is not { } y)
			return false;

		if (!x.inputPorts.Equals(y.inputPorts, comp))
			return false;

		if (!x.outputPorts.Equals(y.outputPorts, comp))
			return false;

		if (x.columnWidth != y.columnWidth)
			return false;

		return x.index == y.index;
	}

	public bool Equals(object obj, IEqualityComparer comp) {
		var x = this;
		if (obj is FbPortSpec y)
			return x.Equals(y, comp);

		return false;
	}

	/// <summary>
	/// Same order as the comparer overload but with F# generic equality on the lists.
	/// </summary>
	public bool Equals(FbPortSpec? obj) {
		if (this is not { } x)
			return obj is null;

		if (obj is not { } y)
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x.inputPorts, y.inputPorts))
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x.outputPorts, y.outputPorts))
			return false;

		if (x.columnWidth != y.columnWidth)
			return false;

		return x.index == y.index;
	}

	public override bool Equals(object? obj) {
		if (obj is FbPortSpec y)
			return Equals(y);

		return false;
	}
}
