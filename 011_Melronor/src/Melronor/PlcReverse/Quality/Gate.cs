/*
 * Defines Gate as a closed set of seven named cases, each carrying only an integer tag from 0 to 6
 * and no other data. Each case is built once as a static instance when the type initializes, and
 * its static property returns that instance on every call. The Is properties and the Tag property
 * expose which case a value is. Equality, hashing and ordering all reduce to the tag, so two Gate
 * values are equal when their tags match and sort in tag order, from NoCore at 0 to NoEvidence at
 * 6. ToString and the debugger display both use F# structured formatting.
 */
namespace Melronor.PlcReverse.Quality;

[global::Microsoft.FSharp.Core.CompilationMapping(
	global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[global::System.Runtime.InteropServices.StructLayout(
	global::System.Runtime.InteropServices.LayoutKind.Auto,
	CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
[global::System.Serializable]
[global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
public sealed class Gate :
	global::System.IEquatable<global::Melronor.PlcReverse.Quality.Gate>,
	global::System.Collections.IStructuralEquatable,
	global::System.IComparable<global::Melronor.PlcReverse.Quality.Gate>,
	global::System.IComparable,
	global::System.Collections.IStructuralComparable
{
	/// <summary>
	/// The only state a Gate holds. It is set by the constructor and read by every comparison,
	/// equality and hash method.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal readonly int _tag;
	/// <summary>
	/// Stores whatever tag it is given without checking it against the Tags constants. The shown
	/// code calls it only to build the seven static instances.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.DynamicDependency(
		global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
		| global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
		typeof(global::Melronor.PlcReverse.Quality.Gate))]
	[global::System.Diagnostics.DebuggerNonUserCode]
	internal Gate(int _tag)
	{
		this._tag = _tag;
	}
	/// <summary>
	/// Mirrors the tag numbers. The static instances and the Is properties use literal numbers
	/// rather than these constants, so changing one number here or there needs matching changes in
	/// the other places.
	/// </summary>
	public static class Tags
	{
	    public const int NoCore = 0;
	    public const int TooNoisy = 1;
	    public const int AddressOnly = 2;
	    public const int TooLarge = 3;
	    public const int NoPassive = 4;
	    public const int NoActive = 5;
	    public const int NoEvidence = 6;
	}

	/// <summary>
	/// Built once during type initialization. Because NoCore returns this instance every time,
	/// values obtained through the property are also reference-equal.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly global::Melronor.PlcReverse.Quality.Gate _unique_NoCore
		= new global::Melronor.PlcReverse.Quality.Gate(0);
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public static global::Melronor.PlcReverse.Quality.Gate NoCore
	{
		[global::Microsoft.FSharp.Core.CompilationMapping(
			global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return global::Melronor.PlcReverse.Quality.Gate._unique_NoCore;
		}
	}
	/// <summary>
	/// Tests the tag against 0, the value passed when _unique_NoCore was built.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsNoCore
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return (this.Tag == 0);
		}
	}
	/// <summary>
	/// Singleton for tag 1, returned by every call to TooNoisy.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly global::Melronor.PlcReverse.Quality.Gate _unique_TooNoisy
		= new global::Melronor.PlcReverse.Quality.Gate(1);
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public static global::Melronor.PlcReverse.Quality.Gate TooNoisy
	{
		[global::Microsoft.FSharp.Core.CompilationMapping(
			global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return global::Melronor.PlcReverse.Quality.Gate._unique_TooNoisy;
		}
	}
	/// <summary>
	/// Tests the tag against 1, matching Tags.TooNoisy.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsTooNoisy
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return (this.Tag == 1);
		}
	}
	/// <summary>
	/// Singleton for tag 2, returned by every call to AddressOnly.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly global::Melronor.PlcReverse.Quality.Gate _unique_AddressOnly
		= new global::Melronor.PlcReverse.Quality.Gate(2);
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public static global::Melronor.PlcReverse.Quality.Gate AddressOnly
	{
		[global::Microsoft.FSharp.Core.CompilationMapping(
			global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return global::Melronor.PlcReverse.Quality.Gate._unique_AddressOnly;
		}
	}
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsAddressOnly
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return (this.Tag == 2);
		}
	}
	/// <summary>
	/// Singleton for tag 3, returned by every call to TooLarge.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly global::Melronor.PlcReverse.Quality.Gate _unique_TooLarge
		= new global::Melronor.PlcReverse.Quality.Gate(3);
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public static global::Melronor.PlcReverse.Quality.Gate TooLarge
	{
		[global::Microsoft.FSharp.Core.CompilationMapping(
			global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return global::Melronor.PlcReverse.Quality.Gate._unique_TooLarge;
		}
	}
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsTooLarge
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return (this.Tag == 3);
		}
	}
	/// <summary>
	/// Singleton for tag 4, returned by every call to NoPassive.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly global::Melronor.PlcReverse.Quality.Gate _unique_NoPassive
		= new global::Melronor.PlcReverse.Quality.Gate(4);
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public static global::Melronor.PlcReverse.Quality.Gate NoPassive
	{
		[global::Microsoft.FSharp.Core.CompilationMapping(
			global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return global::Melronor.PlcReverse.Quality.Gate._unique_NoPassive;
		}
	}
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsNoPassive
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return (this.Tag == 4);
		}
	}
	/// <summary>
	/// Singleton for tag 5, returned by every call to NoActive.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly global::Melronor.PlcReverse.Quality.Gate _unique_NoActive
		= new global::Melronor.PlcReverse.Quality.Gate(5);
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public static global::Melronor.PlcReverse.Quality.Gate NoActive
	{
		[global::Microsoft.FSharp.Core.CompilationMapping(
			global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return global::Melronor.PlcReverse.Quality.Gate._unique_NoActive;
		}
	}
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsNoActive
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return (this.Tag == 5);
		}
	}
	/// <summary>
	/// Singleton for tag 6, the highest tag, so this case sorts after all the others.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	internal static readonly global::Melronor.PlcReverse.Quality.Gate _unique_NoEvidence
		= new global::Melronor.PlcReverse.Quality.Gate(6);
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public static global::Melronor.PlcReverse.Quality.Gate NoEvidence
	{
		[global::Microsoft.FSharp.Core.CompilationMapping(
			global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return global::Melronor.PlcReverse.Quality.Gate._unique_NoEvidence;
		}
	}
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public bool IsNoEvidence
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return (this.Tag == 6);
		}
	}
	/// <summary>
	/// Reports the stored tag, which for the seven shown instances lies between 0 and 6 and matches
	/// the Tags constants.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCode]
	[global::System.Diagnostics.DebuggerBrowsableAttribute(
		global::System.Diagnostics.DebuggerBrowsableState.Never)]
	public int Tag
	{
		[global::System.Diagnostics.DebuggerNonUserCode]
		get
		{
			return this._tag;
		}
	}
	/// <summary>
	/// Backs the DebuggerDisplay attribute. The %+0.8A format prints the case name with F#
	/// structured formatting.
	/// </summary>
	[global::System.Runtime.CompilerServices.SpecialName]
	[global::System.Diagnostics.DebuggerNonUserCode]
	internal object __DebugDisplay()
	{
		return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
			global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Quality.Gate, string>>(
				new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Quality.Gate, string>,
					global::Microsoft.FSharp.Core.Unit,
					string,
					string,
					string>("%+0.8A"))
			.Invoke(this);
	}
	/// <summary>
	/// Uses F# %+A formatting, so the result is the case name, such as TooLarge.
	/// </summary>
	public override string ToString()
	{
		return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<
			global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Quality.Gate, string>>(
				new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Quality.Gate, string>,
					global::Microsoft.FSharp.Core.Unit,
					string,
					string,
					global::Melronor.PlcReverse.Quality.Gate>("%+A"))
			.Invoke(this);
	}
	/// <summary>
	/// Orders by tag alone, with a null argument ranked below any instance.
	/// </summary>
	public int CompareTo(global::Melronor.PlcReverse.Quality.Gate obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				int tag1 = this._tag;
				int tag2 = obj._tag;
				if ((tag1 == tag2))
				{
					return 0;
				}
				else
				{
					// Returns the tag difference: TooNoisy (1) against TooLarge (3) gives -2, and
					// NoEvidence (6) against NoCore (0) gives 6. With tags from 0 to 6, the
					// subtraction cannot overflow.
					return tag1 - tag2;
				}
			}
			else
			{
				return 1;
			}
		}
		else
		{
			if (obj != null)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
	/// <summary>
	/// Casts directly, so an argument of another type throws InvalidCastException instead of
	/// returning a value.
	/// </summary>
	public int CompareTo(object obj)
	{
		return this.CompareTo(((global::Melronor.PlcReverse.Quality.Gate)obj));
	}
	/// <summary>
	/// Gives the same result as the typed CompareTo. The comparer argument is never consulted
	/// because only the tags are compared.
	/// </summary>
	public int CompareTo(
		object obj,
		global::System.Collections.IComparer comp)
	{
		global::Melronor.PlcReverse.Quality.Gate otherTyped
			= ((global::Melronor.PlcReverse.Quality.Gate)obj);
		if (this != null)
		{
			if (((global::Melronor.PlcReverse.Quality.Gate)obj) != null)
			{
				int tag1 = this._tag;
				int tag2 = otherTyped._tag;
				if ((tag1 == tag2))
				{
					return 0;
				}
				else
				{
					return tag1 - tag2;
				}
			}
			else
			{
				return 1;
			}
		}
		else
		{
			if (((global::Melronor.PlcReverse.Quality.Gate)obj) != null)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
	/// <summary>
	/// The hash is the tag itself, for example 5 for NoActive, and the comparer is not used. Equal
	/// tags therefore always hash alike.
	/// </summary>
	public int GetHashCode(
		global::System.Collections.IEqualityComparer comp)
	{
		if (this != null)
		{
			return this._tag;
		}
		else
		{
			return 0;
		}
	}
	/// <summary>
	/// Passes FSharp.Core's GenericEqualityComparer, which the tag-only hash ignores anyway.
	/// </summary>
	public override int GetHashCode()
	{
		return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
	}
	/// <summary>
	/// Two Gates are equal exactly when their tags match. The comparer plays no part, and a null
	/// argument gives false.
	/// </summary>
	public bool Equals(
		global::Melronor.PlcReverse.Quality.Gate obj,
		global::System.Collections.IEqualityComparer comp)
	{
		if (this != null)
		{
			if (obj != null)
			{
				int tag1 = this._tag;
				int tag2 = obj._tag;
				if ((tag1 == tag2))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return (obj == null);
		}
	}
	/// <summary>
	/// Any argument that is not a Gate, including null, yields false before the typed overload is
	/// reached.
	/// </summary>
	public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
	{
		global::Melronor.PlcReverse.Quality.Gate objTyped
			= obj as global::Melronor.PlcReverse.Quality.Gate;
		if (objTyped != null)
		{
			global::Melronor.PlcReverse.Quality.Gate
				OK_0 = objTyped;
			return this.Equals(OK_0, comp);
		}
		else
		{
			return false;
		}
	}
	/// <summary>
	/// Compares the tags the same way as the overload that takes a comparer.
	/// </summary>
	public bool Equals(global::Melronor.PlcReverse.Quality.Gate obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				int tag1 = this._tag;
				int tag2 = obj._tag;
				if ((tag1 == tag2))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			return (obj == null);
		}
	}
	/// <summary>
	/// Returns false for null or non-Gate arguments. Otherwise equality follows the tag comparison.
	/// </summary>
	public override bool Equals(object obj)
	{
		global::Melronor.PlcReverse.Quality.Gate objTyped
			= obj as global::Melronor.PlcReverse.Quality.Gate;
		if (objTyped != null)
		{
			global::Melronor.PlcReverse.Quality.Gate
				OK_1 = objTyped;
			return this.Equals(OK_1);
		}
		else
		{
			return false;
		}
	}
}
