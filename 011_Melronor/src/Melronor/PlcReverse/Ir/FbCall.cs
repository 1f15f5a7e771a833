/*
 * Holds one FbCall value as an immutable record of eight fields, which only the constructor sets
 * and which are exposed through read-only properties, with value-based equality, ordering and
 * hashing. Ordering checks the instance name, the type and the input bindings here and hands any
 * tie to FbCallComparers. The equality overloads differ: the one without a comparer checks all
 * eight fields itself, while the one taking a comparer, and hashing, go entirely through
 * FbCallComparers. ToString formats the whole record with F# structured %+A printing.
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
public sealed class FbCall : IComparable, IComparable<FbCall>, IEquatable<FbCall>, IStructuralComparable, IStructuralEquatable
{
	/// <summary>
	/// Backing fields are internal and hidden from the debugger; the CompilationMapping indices 0
	/// to 7 on the properties below give their record order.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string instanceName = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal string fbType = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<Tuple<string, string>> inputBindings = null;

	/// <summary>
	/// F# Map equality compares keys and values, not insertion order, so two maps built in
	/// different orders can still make calls equal.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpMap<string, CoilCondition> inputExpressions = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpList<Tuple<string, string>> outputBindings = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpOption<FbPortSpec> portSpecs = null;

	/// <summary>
	/// A set keeps each port name once, so duplicates passed in collapse and do not affect
	/// equality.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpSet<string> skippedPorts = null;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal FSharpOption<string> comment = null;

	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public string InstanceName => instanceName;

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string FbType => fbType;

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public FSharpList<Tuple<string, string>> InputBindings => inputBindings;

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public FSharpMap<string, CoilCondition> InputExpressions => inputExpressions;

	[CompilationMapping(SourceConstructFlags.Field, 4)]
	public FSharpList<Tuple<string, string>> OutputBindings => outputBindings;

	[CompilationMapping(SourceConstructFlags.Field, 5)]
	public FSharpOption<FbPortSpec> PortSpecs => portSpecs;

	[CompilationMapping(SourceConstructFlags.Field, 6)]
	public FSharpSet<string> SkippedPorts => skippedPorts;

	[CompilationMapping(SourceConstructFlags.Field, 7)]
	public FSharpOption<string> Comment => comment;

	/// <summary>
	/// Stores each argument reference exactly as given, with no checks.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(FbCall))]
	public FbCall(string instanceName, string fbType, FSharpList<Tuple<string, string>> inputBindings, FSharpMap<string, CoilCondition> inputExpressions, FSharpList<Tuple<string, string>> outputBindings, FSharpOption<FbPortSpec> portSpecs, FSharpSet<string> skippedPorts, FSharpOption<string> comment) {
		this.instanceName = instanceName;
		this.fbType = fbType;
		this.inputBindings = inputBindings;
		this.inputExpressions = inputExpressions;
		this.outputBindings = outputBindings;
		this.portSpecs = portSpecs;
		this.skippedPorts = skippedPorts;
		this.comment = comment;
	}

	public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FbCall, string>>(new PrintfFormat<FSharpFunc<FbCall, string>, Unit, string, string, FbCall>("%+A")).Invoke(this);

	/// <summary>
	/// Orders by instanceName, then fbType, both ordinal (raw character codes, culture ignored,
	/// null before any string), then inputBindings under the F# generic comparer, and leaves ties
	/// to CompareFbCalls. For example "Timer1" against "timer1" compares 'T' (84) with 't' (116)
	/// and returns negative whatever the other fields hold.
	/// </summary>
	public int CompareTo(FbCall? obj) {
		if (this is { } x) {
			if (obj is { } y) {
				IComparer comp = LanguagePrimitives.GenericComparer;

				int num = string.CompareOrdinal(x.instanceName, y.instanceName);
				if (num != 0)
					return num;

				num = string.CompareOrdinal(x.fbType, y.fbType);
				if (num != 0)
					return num;

				num = x.inputBindings.CompareTo(y.inputBindings, comp);
				if (num != 0)
					return num;

				return FbCallComparers.CompareFbCalls(this, obj, null);
			}

			// Any non-null call sorts after a null one.
			return 1;
		}

		if (obj is { })
			return -1;

		return 0;
	}

	/// <summary>
	/// A non-FbCall argument throws InvalidCastException at the cast; null casts to null and sorts
	/// before this.
	/// </summary>
	public int CompareTo(object? obj) => CompareTo((FbCall)obj);

	/// <summary>
	/// Same chain as the typed overload, but the caller's comparer is used for inputBindings and
	/// passed on to CompareFbCallsWith for the remaining fields.
	/// </summary>
	public int CompareTo(object? obj, IComparer comp) {
		var other = (FbCall)obj;

		if (this is { } x) {
			if ((FbCall)obj is { } y) {
				int num = string.CompareOrdinal(x.instanceName, other.instanceName);
				if (num != 0)
					return num;

				num = string.CompareOrdinal(x.fbType, other.fbType);
				if (num != 0)
					return num;

				num = x.inputBindings.CompareTo(other.inputBindings, comp);
				if (num != 0)
					return num;

				return FbCallComparers.CompareFbCallsWith(comp, this, other, null);
			}

			return 1;
		}

		if ((FbCall)obj is { })
			return -1;

		return 0;
	}

	public int GetHashCode(IEqualityComparer? comp) {
		if (this is not { } x)
			return 0;

		return FbCallComparers.HashFbCall(comp, this, null);
	}

	/// <summary>
	/// Uses the F# generic equality comparer so default hashing goes through the same helper as the
	/// comparer overload.
	/// </summary>
	public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

	/// <summary>
	/// Null handling is done here; the field checks are delegated to EqualsFbCall with the caller's
	/// comparer.
	/// </summary>
	public bool Equals(FbCall? obj, IEqualityComparer comp) {
		if (this is not { } x)
			return obj is null;

		if (obj is not { } y)
			return false;

		return FbCallComparers.EqualsFbCall(this, obj, comp, null);
	}

	/// <summary>
	/// Returns false for null or any object that is not an FbCall.
	/// </summary>
	public bool Equals(object obj, IEqualityComparer comp) {
		var x = this;
		if (obj is FbCall y)
			return x.Equals(y, comp);

		return false;
	}

	/// <summary>
	/// Compares fields in declaration order and stops at the first mismatch; string.Equals is
	/// ordinal and case-sensitive, so "Timer1" and "timer1" are different calls.
	/// </summary>
	public bool Equals(FbCall? obj) {
		if (this is not { } x)
			return obj is null;
		if (obj is not { } y)
			return false;

		if (!string.Equals(x.instanceName, y.instanceName))
			return false;

		if (!string.Equals(x.fbType, y.fbType))
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x.inputBindings, y.inputBindings))
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x.inputExpressions, y.inputExpressions))
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x.outputBindings, y.outputBindings))
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x.portSpecs, y.portSpecs))
			return false;

		if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x.skippedPorts, y.skippedPorts))
			return false;

		return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(x.comment, y.comment);
	}

	public override bool Equals(object? obj) {
		if (obj is FbCall fbCall)
			return Equals(fbCall);

		return false;
	}
}
