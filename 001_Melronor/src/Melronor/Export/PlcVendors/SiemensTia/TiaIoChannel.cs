/*
 * Holds one immutable I/O channel entry made of six strings: a tag name, a logical address, a
 * declared address, a data type, a direction and a comment. The constructor sets them once.
 * Ordering compares TagName ordinally first and hands ties to TiaHelpers. Equality compares all
 * six strings directly, and TiaHelpers.HashChannel computes the hash. TiaIoModule holds these in
 * its channel list and compares that list through the Equals members here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using AddressValidation;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia;

/// <summary>
/// No member writes a field after construction, so Equals and CompareTo always give the same result
/// for the same two instances.
/// </summary>
[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class TiaIoChannel : IEquatable<TiaIoChannel>, IStructuralEquatable, IComparable<TiaIoChannel>, IComparable, IStructuralComparable
{
	/// <summary>
	/// The backing fields are internal, so code in the same assembly can read them without going
	/// through the properties.
	/// </summary>
	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string TagNameValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string LogicalAddressValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string DeclaredAddressValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string DataTypeValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string DirectionValue;

	[field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[CompilerGenerated]
	internal string CommentValue;

	/// <summary>
	/// CompilationMapping indices 0 to 5 record the field order, which matches the constructor
	/// parameters.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public string TagName
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return TagNameValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string LogicalAddress
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return LogicalAddressValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public string DeclaredAddress
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return DeclaredAddressValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 3)]
	public string DataType
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return DataTypeValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 4)]
	public string Direction
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return DirectionValue;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 5)]
	public string Comment
	{
		[DebuggerNonUserCode]
		[CompilerGenerated]
		get
		{
			return CommentValue;
		}
	}

	/// <summary>
	/// Stores the six strings as given with no checks; null or empty values are kept and take part
	/// in equality and ordering as they are.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaIoChannel))]
	public TiaIoChannel(string tagName, string logicalAddress, string declaredAddress, string dataType, string direction, string comment)
	{
		TagNameValue = tagName;
		LogicalAddressValue = logicalAddress;
		DeclaredAddressValue = declaredAddress;
		DataTypeValue = dataType;
		DirectionValue = direction;
		CommentValue = comment;
	}

	/// <summary>
	/// The "%+A" format prints all six fields with their names.
	/// </summary>
	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TiaIoChannel, string>, Unit, string, string, TiaIoChannel>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Orders by TagName with string.CompareOrdinal before any other field, so "DI_1" against
	/// "DI_2" is decided by '1' (49) versus '2' (50) and comes out negative. Only the sign of the
	/// result carries meaning, not its size.
	/// </summary>
	public int CompareTo(TiaIoChannel obj)
	{
		if (this == null)
		{
			if (obj != null)
			{
				return -1;
			}
			return 0;
		}
		// A null argument sorts before this instance.
		if (obj == null)
		{
			return 1;
		}
		int num = default(int);
		IComparer genericComparer = LanguagePrimitives.GenericComparer;
		num = string.CompareOrdinal(TagNameValue, obj.TagNameValue);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		// When tag names are equal, TiaHelpers.CompareChannels decides the remaining order.
		return TiaHelpers.CompareChannels(this, obj, null);
	}

	/// <summary>
	/// The cast throws InvalidCastException for an argument of another type; null yields 1.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((TiaIoChannel)obj);
	}

	/// <summary>
	/// Uses the same first step as CompareTo(TiaIoChannel), an ordinal TagName comparison, and
	/// sends ties to TiaHelpers.CompareChannelsDirect.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		TiaIoChannel tiaIoChannel = (TiaIoChannel)obj;
		if (this == null)
		{
			if ((TiaIoChannel)obj != null)
			{
				return -1;
			}
			return 0;
		}
		if ((TiaIoChannel)obj == null)
		{
			return 1;
		}
		string text = default(string);
		text = TagNameValue;
		string text2 = tiaIoChannel.TagNameValue;
		int num = string.CompareOrdinal(text, text2);
		if (num < 0)
		{
			return num;
		}
		if (num > 0)
		{
			return num;
		}
		return TiaHelpers.CompareChannelsDirect(this, tiaIoChannel, null);
	}

	/// <summary>
	/// TiaHelpers.HashChannel computes the hash for any non-null instance.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this == null)
		{
			return 0;
		}
		return TiaHelpers.HashChannel(this, null);
	}

	[DebuggerHidden]
	public sealed override int GetHashCode()
	{
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Compares the six strings in field order with ordinal, case-sensitive string.Equals and
	/// returns false at the first mismatch; two null strings count as equal. The method never
	/// consults comp, since every field is a plain string.
	/// </summary>
	public bool Equals(TiaIoChannel obj, IEqualityComparer comp)
	{
		if (this == null)
		{
			return obj == null;
		}
		if (obj == null)
		{
			return false;
		}
		if (!string.Equals(TagNameValue, obj.TagNameValue))
		{
			return false;
		}
		if (!string.Equals(LogicalAddressValue, obj.LogicalAddressValue))
		{
			return false;
		}
		if (!string.Equals(DeclaredAddressValue, obj.DeclaredAddressValue))
		{
			return false;
		}
		if (!string.Equals(DataTypeValue, obj.DataTypeValue))
		{
			return false;
		}
		if (!string.Equals(DirectionValue, obj.DirectionValue))
		{
			return false;
		}
		return string.Equals(CommentValue, obj.CommentValue);
	}

	/// <summary>
	/// Any argument that is not a TiaIoChannel, including null, counts as unequal.
	/// </summary>
	public bool Equals(object obj, IEqualityComparer comp)
	{
		TiaIoChannel a = this;
		TiaIoChannel tiaIoChannel = obj as TiaIoChannel;
		if (tiaIoChannel != null)
		{
			return a.Equals(tiaIoChannel, comp);
		}
		return false;
	}

	/// <summary>
	/// Runs the same field-by-field check as the comparer overload, so both give the same answer
	/// for any pair.
	/// </summary>
	public bool Equals(TiaIoChannel obj)
	{
		if (this == null)
		{
			return obj == null;
		}
		if (obj == null)
		{
			return false;
		}
		if (!string.Equals(TagNameValue, obj.TagNameValue))
		{
			return false;
		}
		if (!string.Equals(LogicalAddressValue, obj.LogicalAddressValue))
		{
			return false;
		}
		if (!string.Equals(DeclaredAddressValue, obj.DeclaredAddressValue))
		{
			return false;
		}
		if (!string.Equals(DataTypeValue, obj.DataTypeValue))
		{
			return false;
		}
		if (!string.Equals(DirectionValue, obj.DirectionValue))
		{
			return false;
		}
		return string.Equals(CommentValue, obj.CommentValue);
	}

	/// <summary>
	/// Returns false for null or another type before any field is read.
	/// </summary>
	[DebuggerHidden]
	public sealed override bool Equals(object obj)
	{
		TiaIoChannel tiaIoChannel = obj as TiaIoChannel;
		if (tiaIoChannel != null)
		{
			return Equals(tiaIoChannel);
		}
		return false;
	}
}
