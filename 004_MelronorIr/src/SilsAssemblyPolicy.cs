/*
 * Holds an immutable F# record that pairs a profile string with two F# lists of bindings, and
 * gives it value semantics. Equality and ordering check profile, then components, then assemblies,
 * and stop at the first difference. Hashing folds the same three fields in reverse order, so
 * instances built from equal values compare equal and hash alike. Profile is matched ordinally,
 * and list elements are compared by the bindings' own structural comparison. ToString prints the
 * record with field names through F# "%+A" formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

[Serializable]
[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class SilsAssemblyPolicy : IEquatable<SilsAssemblyPolicy>, IStructuralEquatable, IComparable<SilsAssemblyPolicy>, IComparable, IStructuralComparable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly string profile;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly FSharpList<SilsAssemblyComponentBinding> components;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly FSharpList<SilsAssemblyProductBinding> assemblies;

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
	public FSharpList<SilsAssemblyComponentBinding> Components
	{
		[DebuggerNonUserCode]
		get
		{
			return components;
		}
	}

	[CompilationMapping(SourceConstructFlags.Field, 2)]
	public FSharpList<SilsAssemblyProductBinding> Assemblies
	{
		[DebuggerNonUserCode]
		get
		{
			return assemblies;
		}
	}

	/// <summary>
	/// The attribute keeps the fields and properties from being trimmed, because reflection-based
	/// code such as the %A printer reads them. The constructor stores the three references
	/// unchanged and does no checks, so a null profile is accepted.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsAssemblyPolicy))]
	public SilsAssemblyPolicy(string profile, FSharpList<SilsAssemblyComponentBinding> components, FSharpList<SilsAssemblyProductBinding> assemblies)
	{
		this.profile = profile;
		this.components = components;
		this.assemblies = assemblies;
	}

	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<SilsAssemblyPolicy, string>, Unit, string, string, SilsAssemblyPolicy>("%+A")).Invoke(this);
	}

	/// <summary>
	/// Returns the first nonzero result across profile (ordinal code-unit order), components and
	/// assemblies. A null profile sorts before any string, and a null argument returns 1. Example:
	/// profiles "B" and "a" give a negative result, because 'B' (66) precedes 'a' (97) ordinally,
	/// and the lists are never compared.
	/// </summary>
	public int CompareTo(SilsAssemblyPolicy obj)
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
				int num2 = components.CompareTo(obj.components, LanguagePrimitives.GenericComparer);
				if (num2 != 0)
				{
					return num2;
				}
				return assemblies.CompareTo(obj.assemblies, LanguagePrimitives.GenericComparer);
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
	/// A non-null argument of another type makes the cast throw InvalidCastException.
	/// Equals(object) returns false in that case instead.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((SilsAssemblyPolicy)obj);
	}

	/// <summary>
	/// Uses the same order as CompareTo(SilsAssemblyPolicy), but passes the supplied comparer to
	/// both list comparisons. Profile is still compared ordinally whatever comp does.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		SilsAssemblyPolicy x = (SilsAssemblyPolicy)obj;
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
				num2 = components.CompareTo(x.components, comp);
				if (num2 != 0)
				{
					return num2;
				}
				return assemblies.CompareTo(x.assemblies, comp);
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
	/// Starting from 0, each step computes constant + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt;
	/// 2)), with assemblies first and profile last. Profile uses string.GetHashCode rather than
	/// comp, and a null profile adds 0. String hashes differ between processes on current .NET, so
	/// these values must not be persisted.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this != null)
		{
			int num = 0;
			num = -1640531527 + (assemblies.GetHashCode(comp) + ((num << 6) + (num >> 2)));
			num = -1640531527 + (components.GetHashCode(comp) + ((num << 6) + (num >> 2)));
			int num2 = -1640531527;
			return num2 + ((profile == null) ? 0 : profile.GetHashCode()) + ((num << 6) + (num >> 2));
		}
		return 0;
	}

	public sealed override int GetHashCode()
	{
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Short-circuits in field order with ordinal, case-sensitive profile matching; comp is applied
	/// only to the two lists.
	/// </summary>
	public bool Equals(SilsAssemblyPolicy obj, IEqualityComparer comp)
	{
		if (this != null)
		{
			if ((object)obj != null)
			{
				if (string.Equals(profile, obj.profile))
				{
					if (components.Equals(obj.components, comp))
					{
						return assemblies.Equals(obj.assemblies, comp);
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
		if (obj is SilsAssemblyPolicy silsAssemblyPolicy)
		{
			return Equals(silsAssemblyPolicy, comp);
		}
		return false;
	}

	/// <summary>
	/// Follows the same path as the comp overload, but the lists go through F# equivalence-relation
	/// structural equality instead of a caller-supplied comparer.
	/// </summary>
	public bool Equals(SilsAssemblyPolicy obj)
	{
		if (this != null)
		{
			if ((object)obj != null)
			{
				if (string.Equals(profile, obj.profile))
				{
					if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(components, obj.components))
					{
						return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(assemblies, obj.assemblies);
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
		return Equals(obj as SilsAssemblyPolicy);
	}
}
