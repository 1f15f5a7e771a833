/*
 * Holds an immutable F# record of a profile string, an ack-mode string and a per-device pending
 * limit, with value semantics. Equality and ordering check the fields in declared order, hashing
 * folds them in reverse, and ToString prints named fields via "%+A". Both strings are matched
 * ordinally. The comparer arguments are never consulted, since every field is a string or an int.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SilsLifecyclePolicy : IEquatable<SilsLifecyclePolicy>, IStructuralEquatable, IComparable<SilsLifecyclePolicy>, IComparable, IStructuralComparable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly string profile;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly string ackMode;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly int maxPendingPerDevice;

	[CompilationMapping(SourceConstructFlags.Field, 0)]
	public string Profile
	{
		[DebuggerNonUserCode]
		get
		{
			return profile;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 1)]
	public string AckMode
	{
		[DebuggerNonUserCode]
		get
		{
			return ackMode;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public int MaxPendingPerDevice
	{
		[DebuggerNonUserCode]
		get
		{
			return maxPendingPerDevice;
		}
	}

	/// <summary>
	/// Stores the values as given: any int, negative included, and null strings are accepted. The
	/// attribute keeps these members from being trimmed for reflection-based printing.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsLifecyclePolicy))]
	public SilsLifecyclePolicy(string profile, string ackMode, int maxPendingPerDevice)
	{
		this.profile = profile;
		this.ackMode = ackMode;
		this.maxPendingPerDevice = maxPendingPerDevice;
	}

	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsLifecyclePolicy, string>, Unit, string, string, SilsLifecyclePolicy>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Compares profile, then ackMode, ordinally with nulls first, then the limit. The limit uses
	/// explicit branches rather than subtraction, which could overflow for values such as
	/// int.MinValue and 1. Example: with equal strings, limits 3 and 5 return -1, and 5 and 3
	/// return 1.
	/// </summary>
	public int CompareTo(SilsLifecyclePolicy obj)
	{
		if (this != null)
		{
			if ((object)obj != null)
			{
				int num = 0;
				num = string.CompareOrdinal(profile, obj.profile);
				if (num != 0)
				{
					return num;
				}
				num = string.CompareOrdinal(ackMode, obj.ackMode);
				if (num != 0)
				{
					return num;
				}
				int num2 = maxPendingPerDevice;
				int num3 = obj.maxPendingPerDevice;
				if (num2 >= num3)
				{
					if (num2 <= num3)
					{
						return 0;
					}
					return 1;
				}
				return -1;
			}
			return 1;
		}
		if ((object)obj != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Casting throws InvalidCastException for a non-null object of another type. A null argument
	/// becomes a null policy and yields 1.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((SilsLifecyclePolicy)obj);
	}

	/// <summary>
	/// Gives the same ordering as CompareTo(SilsLifecyclePolicy); comp is ignored.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		SilsLifecyclePolicy x = (SilsLifecyclePolicy)obj;
		if (this != null)
		{
			if ((object)x != null)
			{
				int num = default(int);
				num = string.CompareOrdinal(profile, x.profile);
				if (num != 0)
				{
					return num;
				}
				int num2 = default(int);
				num2 = string.CompareOrdinal(ackMode, x.ackMode);
				if (num2 != 0)
				{
					return num2;
				}
				int num3 = maxPendingPerDevice;
				int num4 = x.maxPendingPerDevice;
				if (num3 >= num4)
				{
					if (num3 <= num4)
					{
						return 0;
					}
					return 1;
				}
				return -1;
			}
			return 1;
		}
		if ((object)x != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// The limit itself is the first hash input: with maxPendingPerDevice 0, the running value
	/// becomes -1640531527 + 0 + 0. Then ackMode and profile are mixed in. Each adds its string
	/// hash (0 for null) to the constant plus the previous value shifted left 6 and right 2.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this != null)
		{
			int num = 0;
			num = -1640531527 + (maxPendingPerDevice + ((num << 6) + (num >> 2)));
			int num2 = -1640531527;
			string obj = ackMode;
			int num3 = num2 + ((obj == null) ? 0 : obj.GetHashCode()) + ((num << 6) + (num >> 2));
			int num4 = -1640531527;
			string obj2 = profile;
			return num4 + ((obj2 == null) ? 0 : obj2.GetHashCode()) + ((num3 << 6) + (num3 >> 2));
		}
		return 0;
	}

	public sealed override int GetHashCode()
	{
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Both typed Equals overloads short-circuit in field order with case-sensitive string
	/// matching. An instance equal here therefore also hashes alike.
	/// </summary>
	public bool Equals(SilsLifecyclePolicy obj, IEqualityComparer comp)
	{
		if (this != null)
		{
			if ((object)obj != null)
			{
				if (string.Equals(profile, obj.profile))
				{
					if (string.Equals(ackMode, obj.ackMode))
					{
						return maxPendingPerDevice == obj.maxPendingPerDevice;
					}
					return false;
				}
				return false;
			}
			return false;
		}
		return (object)obj == null;
	}

	public bool Equals(object obj, IEqualityComparer comp)
	{
		if (obj is SilsLifecyclePolicy silsLifecyclePolicy)
		{
			return Equals(silsLifecyclePolicy, comp);
		}
		return false;
	}

	public bool Equals(SilsLifecyclePolicy obj)
	{
		if (this != null)
		{
			if ((object)obj != null)
			{
				if (string.Equals(profile, obj.profile))
				{
					if (string.Equals(ackMode, obj.ackMode))
					{
						return maxPendingPerDevice == obj.maxPendingPerDevice;
					}
					return false;
				}
				return false;
			}
			return false;
		}
		return (object)obj == null;
	}

	public sealed override bool Equals(object obj)
	{
		return Equals(obj as SilsLifecyclePolicy);
	}
}
