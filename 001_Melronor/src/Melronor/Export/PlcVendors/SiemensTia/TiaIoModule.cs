/*
 * Holds one immutable I/O module: its position, name, type name, order number, kind, start byte
 * and a list of TiaIoChannel entries. The constructor fixes the values, and properties read them.
 * Ordering compares Position numerically, then Name ordinally, and leaves ties to TiaHelpers.
 * Equality checks every field, including the channel list, which falls back on each channel's own
 * Equals. TiaHardwareAml keeps a list of these modules and compares it through these members.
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
/// No member writes a field after construction, so equality and ordering results stay fixed for
/// each instance.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TiaIoModule : IEquatable<TiaIoModule>, IStructuralEquatable, IComparable<TiaIoModule>, IComparable, IStructuralComparable
{
	/// <summary>
	/// The backing fields are internal, so code in the same assembly can read them directly.
	/// </summary>
	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal int PositionValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string NameValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string TypeNameValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string OrderNumberValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string KindValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal int StartByteValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal FSharpList<TiaIoChannel> ChannelsValue;

	/// <summary>
	/// CompilationMapping indices 0 to 6 give the field order, which matches the constructor
	/// parameters.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public int Position
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return PositionValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string Name
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return NameValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public string TypeName
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return TypeNameValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public string OrderNumber
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return OrderNumberValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 4)]
	public string Kind
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return KindValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 5)]
	public int StartByte
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return StartByteValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 6)]
	public FSharpList<TiaIoChannel> Channels
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return ChannelsValue;
		}
	}

	/// <summary>
	/// Stores every argument as given, including the channel list, with no range or null checks on
	/// position, start byte or strings.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaIoModule))]
	public TiaIoModule(int position, string name, string typeName, string orderNumber, string kind, int startByte, FSharpList<TiaIoChannel> channels)
	{
		PositionValue = position;
		NameValue = name;
		TypeNameValue = typeName;
		OrderNumberValue = orderNumber;
		KindValue = kind;
		StartByteValue = startByte;
		ChannelsValue = channels;
	}

	/// <summary>
	/// The "%+A" format prints the module and recurses into its channel list.
	/// </summary>
	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TiaIoModule, string>, Unit, string, string, TiaIoModule>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Orders by Position, then by Name, then by whatever TiaHelpers.CompareModules decides.
	/// </summary>
	public int CompareTo(TiaIoModule obj)
	{
		if (this == null)
		{
			if (obj != null)
			{
				return -1;
			}
			return 0;
		}
		if (obj == null)
		{
			return 1;
		}
		int num = default(int);
		IComparer genericComparer = LanguagePrimitives.GenericComparer;
		int num2 = PositionValue;
		int num3 = obj.PositionValue;
		// Yields -1, 0 or 1 without subtracting, so extreme values cannot overflow. Positions 3
		// and 5 give -1, and 5 and 5 give 0. int.MinValue against 1 still gives -1, where
		// subtraction would wrap to a positive number.
		num = ((num2 <= num3) ? ((num2 != num3) ? (-1) : 0) : 1);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		genericComparer = LanguagePrimitives.GenericComparer;
		// A tie on position is broken by Name with a case-sensitive ordinal comparison, where null
		// sorts before any string.
		num2 = string.CompareOrdinal(NameValue, obj.NameValue);
		if (num2 < 0)
		{
			return num2;
		}
		if (num2 > 0)
		{
			return num2;
		}
		// Modules that tie on both position and name take the rest of their order from
		// TiaHelpers.CompareModules.
		return TiaHelpers.CompareModules(this, obj, null);
	}

	/// <summary>
	/// The cast throws InvalidCastException for an argument of another type; null yields 1.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((TiaIoModule)obj);
	}

	/// <summary>
	/// Runs the same Position and Name steps as CompareTo(TiaIoModule); comp only reaches
	/// TiaHelpers.CompareModulesWith for the final tie.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		TiaIoModule tiaIoModule = (TiaIoModule)obj;
		if (this == null)
		{
			if ((TiaIoModule)obj != null)
			{
				return -1;
			}
			return 0;
		}
		if ((TiaIoModule)obj == null)
		{
			return 1;
		}
		int num = default(int);
		int num2 = PositionValue;
		int num3 = tiaIoModule.PositionValue;
		num = ((num2 <= num3) ? ((num2 != num3) ? (-1) : 0) : 1);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		num2 = string.CompareOrdinal(NameValue, tiaIoModule.NameValue);
		if (num2 < 0)
		{
			return num2;
		}
		if (num2 > 0)
		{
			return num2;
		}
		return TiaHelpers.CompareModulesWith(comp, this, tiaIoModule, null);
	}

	/// <summary>
	/// TiaHelpers.HashModule computes the hash with the given comparer.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this == null)
		{
			return 0;
		}
		return TiaHelpers.HashModule(comp, this, null);
	}

	/// <summary>
	/// Passes F#'s generic equality comparer, so the plain hash and the structural hash take one
	/// path.
	/// </summary>
	[DebuggerHidden]
	public sealed override int GetHashCode()
	{
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Checks Position and StartByte as integers and the four strings ordinally, returning false at
	/// the first mismatch. The channel lists are compared only after all of these match.
	/// </summary>
	public bool Equals(TiaIoModule obj, IEqualityComparer comp)
	{
		if (this == null)
		{
			return obj == null;
		}
		if (obj == null)
		{
			return false;
		}
		if (PositionValue != obj.PositionValue)
		{
			return false;
		}
		if (!string.Equals(NameValue, obj.NameValue))
		{
			return false;
		}
		if (!string.Equals(TypeNameValue, obj.TypeNameValue))
		{
			return false;
		}
		if (!string.Equals(OrderNumberValue, obj.OrderNumberValue))
		{
			return false;
		}
		if (!string.Equals(KindValue, obj.KindValue))
		{
			return false;
		}
		if (StartByteValue != obj.StartByteValue)
		{
			return false;
		}
		// The channel lists are compared through the list's structural Equals with comp, which
		// checks each TiaIoChannel in turn.
		FSharpList<TiaIoChannel> fSharpList = ChannelsValue;
		FSharpList<TiaIoChannel> fSharpList2 = obj.ChannelsValue;
		return fSharpList.Equals((object)fSharpList2, comp);
	}

	public bool Equals(object obj, IEqualityComparer comp)
	{
		TiaIoModule a = this;
		TiaIoModule tiaIoModule = obj as TiaIoModule;
		if (tiaIoModule != null)
		{
			return a.Equals(tiaIoModule, comp);
		}
		return false;
	}

	/// <summary>
	/// Makes the same checks as the comparer overload, except that the channel list uses F#'s
	/// generic ER equality instead of a passed comparer.
	/// </summary>
	public bool Equals(TiaIoModule obj)
	{
		if (this == null)
		{
			return obj == null;
		}
		if (obj == null)
		{
			return false;
		}
		if (PositionValue != obj.PositionValue)
		{
			return false;
		}
		if (!string.Equals(NameValue, obj.NameValue))
		{
			return false;
		}
		if (!string.Equals(TypeNameValue, obj.TypeNameValue))
		{
			return false;
		}
		if (!string.Equals(OrderNumberValue, obj.OrderNumberValue))
		{
			return false;
		}
		if (!string.Equals(KindValue, obj.KindValue))
		{
			return false;
		}
		if (StartByteValue != obj.StartByteValue)
		{
			return false;
		}
		return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<TiaIoChannel>>(ChannelsValue, obj.ChannelsValue);
	}

	/// <summary>
	/// Returns false for null or another type before any field is read.
	/// </summary>
	[DebuggerHidden]
	public sealed override bool Equals(object obj)
	{
		TiaIoModule tiaIoModule = obj as TiaIoModule;
		if (tiaIoModule != null)
		{
			return Equals(tiaIoModule);
		}
		return false;
	}
}
