/*
 * Holds one immutable hardware export result: a version string, a CPU type name and order number,
 * a list of I/O modules, a list of strings named LogicalUnbound, the AML text, a script text and a
 * Sha256 string. The constructor sets all eight values once, and read-only properties expose them.
 * Ordering compares TiaVersion, then CpuTypeName, then CpuOrderNumber ordinally and passes any
 * full tie to TiaHelpers. The equality and hashing overloads split their work between field checks
 * made here and calls into TiaHelpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using AddressValidation;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia;

/// <summary>
/// No member writes a field after the constructor, so the values that Equals, CompareTo and
/// GetHashCode see stay fixed for the life of an instance.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TiaHardwareAml : IEquatable<TiaHardwareAml>, IStructuralEquatable, IComparable<TiaHardwareAml>, IComparable, IStructuralComparable
{
	/// <summary>
	/// The backing fields are internal, so code in the same assembly can read them directly; each
	/// public property only returns its field.
	/// </summary>
	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string TiaVersionValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string CpuTypeNameValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string CpuOrderNumberValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal FSharpList<TiaIoModule> ModulesValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal FSharpList<string> LogicalUnboundValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string AmlValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string OpennessScriptValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string Sha256Value;

	/// <summary>
	/// The CompilationMapping index gives the field's place in the record, from 0 to 7, in the same
	/// order as the constructor parameters.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public string TiaVersion
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return TiaVersionValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string CpuTypeName
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return CpuTypeNameValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public string CpuOrderNumber
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return CpuOrderNumberValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public FSharpList<TiaIoModule> Modules
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return ModulesValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 4)]
	public FSharpList<string> LogicalUnbound
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return LogicalUnboundValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 5)]
	public string Aml
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return AmlValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 6)]
	public string OpennessScript
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return OpennessScriptValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 7)]
	public string Sha256
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return Sha256Value;
		}
	}

	/// <summary>
	/// Stores the arguments as given, with no null or format checks; DynamicDependency keeps every
	/// field and property of this type from being trimmed, because reflection-based printing such
	/// as ToString reads them.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaHardwareAml))]
	public TiaHardwareAml(string tiaVersion, string cpuTypeName, string cpuOrderNumber, FSharpList<TiaIoModule> modules, FSharpList<string> logicalUnbound, string aml, string opennessScript, string sha256)
	{
		TiaVersionValue = tiaVersion;
		CpuTypeNameValue = cpuTypeName;
		CpuOrderNumberValue = cpuOrderNumber;
		ModulesValue = modules;
		LogicalUnboundValue = logicalUnbound;
		AmlValue = aml;
		OpennessScriptValue = opennessScript;
		Sha256Value = sha256;
	}

	/// <summary>
	/// The "%+A" format prints the whole record with field names and recurses into both lists, so
	/// the text grows with the number of modules and their channels.
	/// </summary>
	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TiaHardwareAml, string>, Unit, string, string, TiaHardwareAml>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Orders by TiaVersion, then CpuTypeName, then CpuOrderNumber, and returns the first non-zero
	/// string.CompareOrdinal result unchanged, so callers should test only its sign. For example,
	/// "A1" against "A2" differs at '1' (49) versus '2' (50), so the result is negative and the CPU
	/// fields are never read.
	/// </summary>
	public int CompareTo(TiaHardwareAml obj)
	{
		if (this == null)
		{
			if (obj != null)
			{
				return -1;
			}
			return 0;
		}
		// A null argument sorts before any instance, so this returns 1.
		if (obj == null)
		{
			return 1;
		}
		int num = default(int);
		IComparer genericComparer = LanguagePrimitives.GenericComparer;
		// Ordinal comparison is case-sensitive and works by UTF-16 code unit: "B" (66) sorts
		// before "a" (97), and a null string sorts before any non-null one.
		num = string.CompareOrdinal(TiaVersionValue, obj.TiaVersionValue);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		int num2 = string.CompareOrdinal(CpuTypeNameValue, obj.CpuTypeNameValue);
		if (num2 < 0)
		{
			return num2;
		}
		if (num2 > 0)
		{
			return num2;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		int num3 = string.CompareOrdinal(CpuOrderNumberValue, obj.CpuOrderNumberValue);
		if (num3 < 0)
		{
			return num3;
		}
		if (num3 > 0)
		{
			return num3;
		}
		// When all three strings tie, TiaHelpers.CompareHardware decides the rest of the order.
		return TiaHelpers.CompareHardware(this, obj, null);
	}

	/// <summary>
	/// The cast throws InvalidCastException for an argument of another type; a null argument casts
	/// to null and yields 1.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((TiaHardwareAml)obj);
	}

	/// <summary>
	/// Runs the same three ordinal comparisons as CompareTo(TiaHardwareAml); comp plays no part in
	/// them and only reaches TiaHelpers.CompareHardwareWith in the tie case.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		TiaHardwareAml tiaHardwareAml = (TiaHardwareAml)obj;
		if (this == null)
		{
			if ((TiaHardwareAml)obj != null)
			{
				return -1;
			}
			return 0;
		}
		if ((TiaHardwareAml)obj == null)
		{
			return 1;
		}
		int num = default(int);
		num = string.CompareOrdinal(TiaVersionValue, tiaHardwareAml.TiaVersionValue);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		num = string.CompareOrdinal(CpuTypeNameValue, tiaHardwareAml.CpuTypeNameValue);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		num = string.CompareOrdinal(CpuOrderNumberValue, tiaHardwareAml.CpuOrderNumberValue);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		return TiaHelpers.CompareHardwareWith(comp, this, tiaHardwareAml, null);
	}

	/// <summary>
	/// TiaHelpers.HashHardware computes the whole hash with the given comparer.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this == null)
		{
			return 0;
		}
		return TiaHelpers.HashHardware(comp, this, null);
	}

	[DebuggerHidden]
	public sealed override int GetHashCode()
	{
		// Passes F#'s generic equality comparer, so the plain hash takes the same TiaHelpers path
		// as the structural one.
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Hands the field comparison to TiaHelpers.EqualsHardware with comp, whereas
	/// Equals(TiaHardwareAml) compares every field itself.
	/// </summary>
	public bool Equals(TiaHardwareAml obj, IEqualityComparer comp)
	{
		if (this == null)
		{
			return obj == null;
		}
		if (obj == null)
		{
			return false;
		}
		return TiaHelpers.EqualsHardware(this, obj, comp, null);
	}

	/// <summary>
	/// Any argument that is not a TiaHardwareAml, including null, counts as unequal.
	/// </summary>
	public bool Equals(object obj, IEqualityComparer comp)
	{
		TiaHardwareAml a = this;
		TiaHardwareAml tiaHardwareAml = obj as TiaHardwareAml;
		if (tiaHardwareAml != null)
		{
			return a.Equals(tiaHardwareAml, comp);
		}
		return false;
	}

	/// <summary>
	/// Compares all eight fields in declaration order and stops at the first mismatch. Strings use
	/// ordinal, case-sensitive string.Equals, where two nulls count as equal, and both lists use
	/// F#'s generic ER equality, which compares them element by element.
	/// </summary>
	public bool Equals(TiaHardwareAml obj)
	{
		if (this == null)
		{
			return obj == null;
		}
		if (obj == null)
		{
			return false;
		}
		if (string.Equals(TiaVersionValue, obj.TiaVersionValue) && string.Equals(CpuTypeNameValue, obj.CpuTypeNameValue) && string.Equals(CpuOrderNumberValue, obj.CpuOrderNumberValue) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<TiaIoModule>>(ModulesValue, obj.ModulesValue) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(LogicalUnboundValue, obj.LogicalUnboundValue) && string.Equals(AmlValue, obj.AmlValue) && string.Equals(OpennessScriptValue, obj.OpennessScriptValue))
		{
			return string.Equals(Sha256Value, obj.Sha256Value);
		}
		return false;
	}

	/// <summary>
	/// Returns false for null or another type before any field is read.
	/// </summary>
	[DebuggerHidden]
	public sealed override bool Equals(object obj)
	{
		TiaHardwareAml tiaHardwareAml = obj as TiaHardwareAml;
		if (tiaHardwareAml != null)
		{
			return Equals(tiaHardwareAml);
		}
		return false;
	}
}
