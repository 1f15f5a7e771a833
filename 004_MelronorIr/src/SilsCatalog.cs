/*
 * Defines two immutable record types for the Melronor.Ir namespace: SilsCallPlan holds a caller, a
 * target, predecessor ids, optional when and while conditions, interlock expressions, an
 * arbitration id and lists of input tests and output writes, and SilsProductBinding ties an id and
 * instance to a physical product, a product type, an integer root id and entry and terminal work
 * ids. Each type takes all its values once through its constructor and exposes them through
 * read-only properties. Each type also gives itself structural equality, ordering, hashing and
 * printing: comparison walks the fields in declaration order and stops at the first difference,
 * while hashing mixes the fields in reverse order. Neither type holds shared or static state, so
 * instances can be compared, hashed and printed in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Marked serializable and flagged to F# tooling as a record, so F# code sees it as a record with
/// positional fields; two plans are equal only when all eleven fields match, and they sort by Id
/// first, then by each later field in turn.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class SilsCallPlan : IEquatable<global::Melronor.Ir.SilsCallPlan>, IStructuralEquatable, IComparable<global::Melronor.Ir.SilsCallPlan>, IComparable, IStructuralComparable {
	/// <summary>
	/// Backing fields are internal rather than private, so the comparison and equality methods read
	/// another instance's values directly, as in obj._id.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _id;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _caller;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _target;

	/// <summary>
	/// Ordered list of ids; comparison treats it lexicographically, so a list that is a prefix of
	/// another sorts first.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal FSharpList<string> _predecessors;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal bool _reuseCompleted;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal FSharpOption<global::Melronor.Ir.ScalarExpression> _when;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal FSharpOption<global::Melronor.Ir.ScalarExpression> _while;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal FSharpList<global::Melronor.Ir.ScalarExpression> _interlocks;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _arbitrationUid;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal FSharpList<global::Melronor.Ir.SilsInputTest> _inputs;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal FSharpList<global::Melronor.Ir.SilsOutputWrite> _outputs;

	/// <summary>
	/// The CompilationMapping index gives each property its position in the record, 0 through 10,
	/// and this order matches the order used by CompareTo and Equals.
	/// </summary>
	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
	public string Id {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _id;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
	public string Caller {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _caller;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
	public string Target {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _target;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
	public FSharpList<string> Predecessors {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _predecessors;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
	public bool ReuseCompleted {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _reuseCompleted;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
	public FSharpOption<global::Melronor.Ir.ScalarExpression> When {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _when;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
	public FSharpOption<global::Melronor.Ir.ScalarExpression> While {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _while;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
	public FSharpList<global::Melronor.Ir.ScalarExpression> Interlocks {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _interlocks;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
	public string ArbitrationUid {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _arbitrationUid;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
	public FSharpList<global::Melronor.Ir.SilsInputTest> Inputs {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _inputs;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
	public FSharpList<global::Melronor.Ir.SilsOutputWrite> Outputs {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _outputs;
		}
	}

	/// <summary>
	/// Stores each argument as given, with no checks; a null string later compares below any
	/// non-null string and hashes to 0. The DynamicDependency attribute keeps all fields and
	/// properties of the type whenever a trimmer keeps this constructor, which the reflection-based
	/// %+A printing in ToString reads.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
		global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
		typeof(global::Melronor.Ir.SilsCallPlan))]
	public SilsCallPlan(string id, string caller, string target, FSharpList<string> predecessors, bool reuseCompleted, FSharpOption<global::Melronor.Ir.ScalarExpression> @when, FSharpOption<global::Melronor.Ir.ScalarExpression> @while, FSharpList<global::Melronor.Ir.ScalarExpression> interlocks, string arbitrationUid, FSharpList<global::Melronor.Ir.SilsInputTest> inputs, FSharpList<global::Melronor.Ir.SilsOutputWrite> outputs) {
		_id = id;
		_caller = caller;
		_target = target;
		_predecessors = predecessors;
		_reuseCompleted = reuseCompleted;
		_when = @when;
		_while = @while;
		_interlocks = interlocks;
		_arbitrationUid = arbitrationUid;
		_inputs = inputs;
		_outputs = outputs;
	}

	/// <summary>
	/// Formats with F# structured printing, %+A, which lists each field by name together with its
	/// value.
	/// </summary>
	public override string ToString() {
		return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsCallPlan, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsCallPlan, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.SilsCallPlan>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Orders plans field by field in declaration order and returns the first non-zero result, so
	/// Id decides first and Outputs last; a null argument sorts before any instance. Nested values
	/// are compared with the default F# generic comparer.
	/// </summary>
	public int CompareTo(global::Melronor.Ir.SilsCallPlan obj) {
		if (this == null) {
			return obj == null ? 0 : -1;
		} else {
			if (obj == null) {
				return 1;
			}
			IComparer iComparer = LanguagePrimitives.GenericComparer;
			// Ordinal comparison orders by UTF-16 code unit and ignores culture, so "A" sorts
			// before "a" because 65 is less than 97; the result may be any negative or positive
			// number, so callers should test only its sign.
			int num = string.CompareOrdinal(_id, obj._id);
			if (num < 0) {
				return num;
			}
			if (num > 0) {
				return num;
			}
			iComparer = LanguagePrimitives.GenericComparer;
			int num2 = string.CompareOrdinal(_caller, obj._caller);
			if (num2 < 0) {
				return num2;
			}
			if (num2 > 0) {
				return num2;
			}
			iComparer = LanguagePrimitives.GenericComparer;
			int num3 = string.CompareOrdinal(_target, obj._target);
			if (num3 < 0) {
				return num3;
			}
			if (num3 > 0) {
				return num3;
			}
			// Structural comparison of the predecessor lists, element by element.
			int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(iComparer, _predecessors, obj._predecessors);
			if (num4 < 0) {
				return num4;
			}
			if (num4 > 0) {
				return num4;
			}
			// Boolean comparison puts false before true, so with all earlier fields equal a plan
			// with ReuseCompleted false sorts first.
			int num5 = _reuseCompleted.CompareTo(obj._reuseCompleted);
			if (num5 < 0) {
				return num5;
			}
			if (num5 > 0) {
				return num5;
			}
			// The When options are compared next, then While; a missing condition sorts before a
			// present one.
			int num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(iComparer, _when, obj._when);
			if (num6 < 0) {
				return num6;
			}
			if (num6 > 0) {
				return num6;
			}
			int num7 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(iComparer, _while, obj._while);
			if (num7 < 0) {
				return num7;
			}
			if (num7 > 0) {
				return num7;
			}
			int num8 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(iComparer, _interlocks, obj._interlocks);
			if (num8 < 0) {
				return num8;
			}
			if (num8 > 0) {
				return num8;
			}
			int num9 = string.CompareOrdinal(_arbitrationUid, obj._arbitrationUid);
			if (num9 < 0) {
				return num9;
			}
			if (num9 > 0) {
				return num9;
			}
			int num10 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(iComparer, _inputs, obj._inputs);
			if (num10 < 0) {
				return num10;
			}
			if (num10 > 0) {
				return num10;
			}
			// With every earlier field equal, the Outputs comparison alone decides the result, and
			// 0 means the two plans are equal in ordering.
			return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(iComparer, _outputs, obj._outputs);
		}
	}

	/// <summary>
	/// The cast throws InvalidCastException for an object of another type, while a null argument
	/// becomes a null plan and yields 1.
	/// </summary>
	public int CompareTo(object obj) {
		return CompareTo((SilsCallPlan) obj);
	}

	/// <summary>
	/// Follows the same field order as the typed overload, but compares nested lists and options
	/// with the supplied comparer; the string and boolean fields still use ordinal and built-in
	/// comparison.
	/// </summary>
	public int CompareTo(object obj, IComparer comp) {
		global::Melronor.Ir.SilsCallPlan silsCallPlan = (global::Melronor.Ir.SilsCallPlan) obj;
		if (this == null) {
			return ((object) silsCallPlan == null) ? 0 : (-1);
		}
		if ((object) silsCallPlan == null) {
			return 1;
		}
		int num = string.CompareOrdinal(_id, silsCallPlan._id);
		if (num < 0) {
			return num;
		}
		if (num > 0) {
			return num;
		}
		int num2 = string.CompareOrdinal(_caller, silsCallPlan._caller);
		if (num2 < 0) {
			return num2;
		}
		if (num2 > 0) {
			return num2;
		}
		int num3 = string.CompareOrdinal(_target, silsCallPlan._target);
		if (num3 < 0) {
			return num3;
		}
		if (num3 > 0) {
			return num3;
		}
		int num4 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _predecessors, silsCallPlan._predecessors);
		if (num4 < 0) {
			return num4;
		}
		if (num4 > 0) {
			return num4;
		}
		int num5 = _reuseCompleted.CompareTo(silsCallPlan._reuseCompleted);
		if (num5 < 0) {
			return num5;
		}
		if (num5 > 0) {
			return num5;
		}
		int num6 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _when, silsCallPlan._when);
		if (num6 < 0) {
			return num6;
		}
		if (num6 > 0) {
			return num6;
		}
		int num7 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _while, silsCallPlan._while);
		if (num7 < 0) {
			return num7;
		}
		if (num7 > 0) {
			return num7;
		}
		int num8 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _interlocks, silsCallPlan._interlocks);
		if (num8 < 0) {
			return num8;
		}
		if (num8 > 0) {
			return num8;
		}
		int num9 = string.CompareOrdinal(_arbitrationUid, silsCallPlan._arbitrationUid);
		if (num9 < 0) {
			return num9;
		}
		if (num9 > 0) {
			return num9;
		}
		int num10 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _inputs, silsCallPlan._inputs);
		if (num10 < 0) {
			return num10;
		}
		if (num10 > 0) {
			return num10;
		}
		return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, _outputs, silsCallPlan._outputs);
	}

	/// <summary>
	/// Starts from 0 and mixes in one field at a time, from Outputs back to Id, using num = C +
	/// (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)) with the fixed constant C; nested lists
	/// and options are hashed with the supplied comparer, and null strings count as 0.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp) {
		if (this == null) {
			return 0;
		}
		int num = 0;
		// Worked step: with num at 0 the shifts add nothing and num becomes C plus the Outputs
		// hash; had num been 4, the shifts would add 256 + 1 = 257 before the next field's hash.
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _outputs) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _inputs) + ((num << 6) + (num >> 2)));
		num = -1640531527 + ((_arbitrationUid != null ? _arbitrationUid.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _interlocks) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _while) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _when) + ((num << 6) + (num >> 2)));
		// The boolean field contributes 1 for true and 0 for false.
		num = -1640531527 + ((_reuseCompleted ? 1 : 0) + ((num << 6) + (num >> 2)));
		num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _predecessors) + ((num << 6) + (num >> 2)));
		num = -1640531527 + ((_target != null ? _target.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
		num = -1640531527 + ((_caller != null ? _caller.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
		// Id is mixed in last, so it has the strongest direct effect on the final value.
		return -1640531527 + ((_id != null ? _id.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
	}

	/// <summary>
	/// Hashes with the F# generic equality comparer, which matches the comparer-free Equals
	/// overload, so equal plans give equal hash codes.
	/// </summary>
	public sealed override int GetHashCode() {
		return GetHashCode((IEqualityComparer) global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Returns false for a null argument; otherwise checks Id, Caller and Target with ordinal
	/// string equality and then the remaining fields in order, stopping at the first mismatch.
	/// Lists and options are compared with the supplied comparer.
	/// </summary>
	public bool Equals(global::Melronor.Ir.SilsCallPlan obj, IEqualityComparer comp) {
		if (this == null) {
			return (object) obj == null;
		}
		return ((object) obj == null)
			? false
			: string.Equals(_id, obj._id)
				? string.Equals(_caller, obj._caller)
					? string.Equals(_target, obj._target)
						? (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _predecessors, obj._predecessors)
							&& _reuseCompleted == obj._reuseCompleted
							&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _when, obj._when)
							&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _while, obj._while)
							&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _interlocks, obj._interlocks)
							&& string.Equals(_arbitrationUid, obj._arbitrationUid)
							&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _inputs, obj._inputs)
							&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, _outputs, obj._outputs))
						: false
					: false
				: false;
	}

	/// <summary>
	/// An argument of any other type, or null, gives false without any field being compared.
	/// </summary>
	public bool Equals(object obj, IEqualityComparer comp) {
		global::Melronor.Ir.SilsCallPlan silsCallPlan = obj as global::Melronor.Ir.SilsCallPlan;
		if ((object) silsCallPlan != null) {
			return Equals(silsCallPlan, comp);
		}
		return false;
	}

	/// <summary>
	/// Same field order as the comparer overload, but nested lists and options use F#
	/// equivalence-relation equality, under which a floating-point NaN equals itself.
	/// </summary>
	public bool Equals(global::Melronor.Ir.SilsCallPlan obj) {
		if (this == null) {
			return (object) obj == null;
		}
		return ((object) obj == null)
			? false
			: string.Equals(_id, obj._id)
				? (string.Equals(_caller, obj._caller)
					&& string.Equals(_target, obj._target)
					&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_predecessors, obj._predecessors)
					&& _reuseCompleted == obj._reuseCompleted
					&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_when, obj._when)
					&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_while, obj._while)
					&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_interlocks, obj._interlocks)
					&& string.Equals(_arbitrationUid, obj._arbitrationUid)
					&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_inputs, obj._inputs)
					&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_outputs, obj._outputs))
				: false;
	}

	/// <summary>
	/// Hands over to the typed Equals after a type test, so a value of another type is never equal
	/// to a plan.
	/// </summary>
	public sealed override bool Equals(object obj) {
		global::Melronor.Ir.SilsCallPlan silsCallPlan = obj as global::Melronor.Ir.SilsCallPlan;
		if ((object) silsCallPlan != null) {
			return Equals(silsCallPlan);
		}
		return false;
	}
}

/// <summary>
/// Serializable F# record with seven positional fields; two bindings are equal only when every
/// field matches, and ordering goes from Id through TerminalWorkId.
/// </summary>
[global::System.Serializable]
[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
public sealed class SilsProductBinding : IEquatable<global::Melronor.Ir.SilsProductBinding>, IStructuralEquatable, IComparable<global::Melronor.Ir.SilsProductBinding>, IComparable, IStructuralComparable {
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _id;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _instanceId;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _physicalProductId;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _productType;

	/// <summary>
	/// The only numeric field; it is compared with explicit branches and added directly into the
	/// hash.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal int _rootId;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _entryWorkId;

	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal string _terminalWorkId;

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
	public string Id {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _id;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
	public string InstanceId {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _instanceId;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
	public string PhysicalProductId {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _physicalProductId;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
	public string ProductType {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _productType;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
	public int RootId {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _rootId;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
	public string EntryWorkId {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _entryWorkId;
		}
	}

	[global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
	public string TerminalWorkId {
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
		get {
			return _terminalWorkId;
		}
	}

	/// <summary>
	/// Stores each argument as given, with no checks; the DynamicDependency attribute keeps the
	/// fields and properties for the reflection-based printing in ToString.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
		global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
		typeof(global::Melronor.Ir.SilsProductBinding))]
	public SilsProductBinding(string id, string instanceId, string physicalProductId, string productType, int rootId, string entryWorkId, string terminalWorkId) {
		_id = id;
		_instanceId = instanceId;
		_physicalProductId = physicalProductId;
		_productType = productType;
		_rootId = rootId;
		_entryWorkId = entryWorkId;
		_terminalWorkId = terminalWorkId;
	}

	/// <summary>
	/// Prints every field by name using F# structured %+A formatting.
	/// </summary>
	public override string ToString() {
		return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsProductBinding, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.SilsProductBinding, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Ir.SilsProductBinding>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Compares Id and then InstanceId ordinally and hands off to CompareRemaining for the other
	/// five fields; a null argument sorts before any instance.
	/// </summary>
	public int CompareTo(global::Melronor.Ir.SilsProductBinding obj) {
		if (this == null) {
			return obj == null ? 0 : -1;
		} else {
			if (obj == null) {
				return 1;
			}
			IComparer iComparer = LanguagePrimitives.GenericComparer;
			int num = string.CompareOrdinal(_id, obj._id);
			if (num < 0) {
				return num;
			}
			if (num > 0) {
				return num;
			}
			iComparer = LanguagePrimitives.GenericComparer;
			int num2 = string.CompareOrdinal(_instanceId, obj._instanceId);
			if (num2 < 0) {
				return num2;
			}
			if (num2 > 0) {
				return num2;
			}
			// Shared tail of both CompareTo overloads, so the full field order lives in one place.
			return CompareRemaining(obj);
		}
	}

	public int CompareTo(object obj) {
		return CompareTo((SilsProductBinding) obj);
	}

	/// <summary>
	/// The supplied comparer goes unused because every field is a string or an int; the result
	/// therefore always matches the typed overload. A non-binding argument throws
	/// InvalidCastException at the cast.
	/// </summary>
	public int CompareTo(object obj, IComparer comp) {
		global::Melronor.Ir.SilsProductBinding silsProductBinding = (global::Melronor.Ir.SilsProductBinding) obj;
		if (this == null) {
			return ((object) silsProductBinding == null) ? 0 : (-1);
		}
		if ((object) silsProductBinding == null) {
			return 1;
		}
		int num = string.CompareOrdinal(_id, silsProductBinding._id);
		if (num < 0) {
			return num;
		}
		if (num > 0) {
			return num;
		}
		int num2 = string.CompareOrdinal(_instanceId, silsProductBinding._instanceId);
		if (num2 < 0) {
			return num2;
		}
		if (num2 > 0) {
			return num2;
		}
		return CompareRemaining(silsProductBinding);
	}

	/// <summary>
	/// Carries on the ordering after Id and InstanceId, in the order PhysicalProductId,
	/// ProductType, RootId, EntryWorkId, TerminalWorkId, and returns the first non-zero result.
	/// </summary>
	private int CompareRemaining(global::Melronor.Ir.SilsProductBinding obj) {
		int num = string.CompareOrdinal(_physicalProductId, obj._physicalProductId);
		if (num < 0) {
			return num;
		}
		if (num > 0) {
			return num;
		}
		int num2 = string.CompareOrdinal(_productType, obj._productType);
		if (num2 < 0) {
			return num2;
		}
		if (num2 > 0) {
			return num2;
		}
		// Produces -1, 0 or 1 by direct comparison rather than subtraction, so no overflow can
		// occur; for example, a RootId of 3 against 7 yields -1.
		int num3 = (_rootId < obj._rootId) ? (-1) : ((_rootId > obj._rootId) ? 1 : 0);
		if (num3 < 0) {
			return num3;
		}
		if (num3 > 0) {
			return num3;
		}
		int num4 = string.CompareOrdinal(_entryWorkId, obj._entryWorkId);
		if (num4 < 0) {
			return num4;
		}
		if (num4 > 0) {
			return num4;
		}
		// Reached only when all six earlier fields are equal, so TerminalWorkId alone decides the
		// result.
		return string.CompareOrdinal(_terminalWorkId, obj._terminalWorkId);
	}

	/// <summary>
	/// Mixes the fields in reverse order, from TerminalWorkId back to Id, using the same
	/// constant-and-shift formula as SilsCallPlan; null strings add 0. The comparer is not used
	/// because no field is a list or an option.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp) {
		if (this == null) {
			return 0;
		}
		int num = 0;
		num = -1640531527 + ((_terminalWorkId != null ? _terminalWorkId.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
		num = -1640531527 + ((_entryWorkId != null ? _entryWorkId.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
		// RootId goes into the sum as its own value, with no separate hashing step.
		num = -1640531527 + (_rootId + ((num << 6) + (num >> 2)));
		num = -1640531527 + ((_productType != null ? _productType.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
		num = -1640531527 + ((_physicalProductId != null ? _physicalProductId.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
		num = -1640531527 + ((_instanceId != null ? _instanceId.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
		return -1640531527 + ((_id != null ? _id.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
	}

	/// <summary>
	/// Hashes through the overload that takes a comparer; since that overload ignores the comparer,
	/// the result depends only on the field values.
	/// </summary>
	public sealed override int GetHashCode() {
		return GetHashCode((IEqualityComparer) global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Returns false for null and otherwise requires all seven fields to be equal, checked in
	/// declaration order and stopping at the first mismatch; strings are compared ordinally, and
	/// the comparer is not used.
	/// </summary>
	public bool Equals(global::Melronor.Ir.SilsProductBinding obj, IEqualityComparer comp) {
		if (this == null) {
			return (object) obj == null;
		}
		return ((object) obj == null)
			? false
			: string.Equals(_id, obj._id)
				? string.Equals(_instanceId, obj._instanceId)
					? string.Equals(_physicalProductId, obj._physicalProductId)
						? string.Equals(_productType, obj._productType)
							? _rootId == obj._rootId
								? string.Equals(_entryWorkId, obj._entryWorkId)
									? string.Equals(_terminalWorkId, obj._terminalWorkId)
									: false
								: false
							: false
						: false
					: false
				: false;
	}

	/// <summary>
	/// A null argument or an object of another type gives false.
	/// </summary>
	public bool Equals(object obj, IEqualityComparer comp) {
		global::Melronor.Ir.SilsProductBinding silsProductBinding = obj as global::Melronor.Ir.SilsProductBinding;
		if ((object) silsProductBinding != null) {
			return Equals(silsProductBinding, comp);
		}
		return false;
	}

	/// <summary>
	/// Gives the same result as the comparer overload, since every field is a string or an int.
	/// </summary>
	public bool Equals(global::Melronor.Ir.SilsProductBinding obj) {
		if (this == null) {
			return (object) obj == null;
		}
		return ((object) obj == null)
			? false
			: string.Equals(_id, obj._id)
				? string.Equals(_instanceId, obj._instanceId)
					? string.Equals(_physicalProductId, obj._physicalProductId)
						? string.Equals(_productType, obj._productType)
							? _rootId == obj._rootId
								? string.Equals(_entryWorkId, obj._entryWorkId)
									? string.Equals(_terminalWorkId, obj._terminalWorkId)
									: false
								: false
							: false
						: false
					: false
				: false;
	}

	/// <summary>
	/// Performs a type test and then forwards to the typed Equals, so any object of another type
	/// compares unequal.
	/// </summary>
	public sealed override bool Equals(object obj) {
		global::Melronor.Ir.SilsProductBinding silsProductBinding = obj as global::Melronor.Ir.SilsProductBinding;
		if ((object) silsProductBinding != null) {
			return Equals(silsProductBinding);
		}
		return false;
	}
}
