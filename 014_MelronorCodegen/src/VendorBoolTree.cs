/*
 * A five-case boolean expression tree: atoms carry an isNo flag and a sym string, VBTrue and
 * VBFalse are shared constants, and VBAnd and VBOr each hold an F# list of child trees. The base
 * class stores an integer tag. Case tests, equality and hashing switch on that tag and then
 * downcast to the nested case class. Trees are only built through the static NewVBAtom, NewVBAnd
 * and NewVBOr methods and the VBTrue and VBFalse properties. Ordering is delegated to
 * VendorComparers, while equality and hashing are implemented here and recurse through the child
 * lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlcExportCache;
namespace Melronor.Codegen;

[Serializable]
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("{__DebugDisplay(),nq}")]
[CompilationMapping(SourceConstructFlags.SumType)]
public class VendorBoolTree : IEquatable<VendorBoolTree>, IStructuralEquatable, IComparable<VendorBoolTree>, IComparable, IStructuralComparable
{
	/// <summary>
	/// Leaf case with tag 0; both fields are readonly, so an atom cannot change after construction.
	/// </summary>
	[Serializable]
	[SpecialName]
	[DebuggerTypeProxy(typeof(VBAtomView))]
	[DebuggerDisplay("{__DebugDisplay(),nq}")]
	public class VBAtom : VendorBoolTree
	{
		/// <summary>
		/// Compared before sym in both Equals overloads and mixed into the hash after sym, so atoms
		/// that differ only in this flag are unequal.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly bool _isNo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly string _sym;

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorBoolTree))]
		[DebuggerNonUserCode]
		internal VBAtom(bool _isNo, string _sym)
			: base(0)
		{
			this._isNo = _isNo;
			this._sym = _sym;
		}

		[CompilationMapping(SourceConstructFlags.Field, 0, 0)]
		[DebuggerNonUserCode]
		public bool isNo
		{
			[DebuggerNonUserCode]
			get
			{
				return _isNo;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 0, 1)]
		[DebuggerNonUserCode]
		public string sym
		{
			[DebuggerNonUserCode]
			get
			{
				return _sym;
			}
		}
	}

	/// <summary>
	/// Tag 3 case; its children sit in an immutable F# list, and equality compares that list
	/// element by element in order.
	/// </summary>
	[Serializable]
	[SpecialName]
	[DebuggerTypeProxy(typeof(VBAndView))]
	[DebuggerDisplay("{__DebugDisplay(),nq}")]
	public class VBAnd : VendorBoolTree
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly FSharpList<VendorBoolTree> item;

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorBoolTree))]
		[DebuggerNonUserCode]
		internal VBAnd(FSharpList<VendorBoolTree> item)
			: base(3)
		{
			this.item = item;
		}

		[CompilationMapping(SourceConstructFlags.Field, 3, 0)]
		[DebuggerNonUserCode]
		public FSharpList<VendorBoolTree> Item
		{
			[DebuggerNonUserCode]
			get
			{
				return item;
			}
		}
	}

	/// <summary>
	/// Tag 4 case, shaped like VBAnd but with its own tag, so a VBAnd and a VBOr with identical
	/// children are never equal.
	/// </summary>
	[Serializable]
	[SpecialName]
	[DebuggerTypeProxy(typeof(VBOrView))]
	[DebuggerDisplay("{__DebugDisplay(),nq}")]
	public class VBOr : VendorBoolTree
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly FSharpList<VendorBoolTree> item;

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorBoolTree))]
		[DebuggerNonUserCode]
		internal VBOr(FSharpList<VendorBoolTree> item)
			: base(4)
		{
			this.item = item;
		}

		[CompilationMapping(SourceConstructFlags.Field, 4, 0)]
		[DebuggerNonUserCode]
		public FSharpList<VendorBoolTree> Item
		{
			[DebuggerNonUserCode]
			get
			{
				return item;
			}
		}
	}

	/// <summary>
	/// Debugger proxy for VBAtom: it reads the atom's hidden fields so the debugger shows isNo and
	/// sym instead of the raw backing fields.
	/// </summary>
	[SpecialName]
	internal class VBAtomView
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal VBAtom _obj;

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorBoolTree))]
		[DebuggerNonUserCode]
		public VBAtomView(VBAtom obj)
		{
			_obj = obj;
		}

		[CompilationMapping(SourceConstructFlags.Field, 0, 0)]
		[DebuggerNonUserCode]
		public bool isNo
		{
			[DebuggerNonUserCode]
			get
			{
				return _obj._isNo;
			}
		}

		[CompilationMapping(SourceConstructFlags.Field, 0, 1)]
		[DebuggerNonUserCode]
		public string sym
		{
			[DebuggerNonUserCode]
			get
			{
				return _obj._sym;
			}
		}
	}

	[SpecialName]
	internal class VBAndView
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal VBAnd _obj;

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorBoolTree))]
		[DebuggerNonUserCode]
		public VBAndView(VBAnd obj)
		{
			_obj = obj;
		}

		[CompilationMapping(SourceConstructFlags.Field, 3, 0)]
		[DebuggerNonUserCode]
		public FSharpList<VendorBoolTree> Item
		{
			[DebuggerNonUserCode]
			get
			{
				return _obj.item;
			}
		}
	}

	[SpecialName]
	internal class VBOrView
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal VBOr _obj;

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorBoolTree))]
		[DebuggerNonUserCode]
		public VBOrView(VBOr obj)
		{
			_obj = obj;
		}

		[CompilationMapping(SourceConstructFlags.Field, 4, 0)]
		[DebuggerNonUserCode]
		public FSharpList<VendorBoolTree> Item
		{
			[DebuggerNonUserCode]
			get
			{
				return _obj.item;
			}
		}
	}

	/// <summary>Case numbers of the union, as read through Tag.</summary>
	public static class Tags
	{
		/// <summary>
		/// Each value must match the number a case class passes to the base constructor, because
		/// every Is property, Equals and GetHashCode switch on these numbers.
		/// </summary>
		public const int VBAtom = 0;
		public const int VBTrue = 1;
		public const int VBFalse = 2;
		public const int VBAnd = 3;
		public const int VBOr = 4;
	}

	/// <summary>
	/// Set once by the constructor and never changed; it is the only state the base class has, and
	/// it drives every case test.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal readonly int _tag;

	/// <summary>
	/// VBTrue and VBFalse carry no data, so one shared instance each is created here, and the
	/// properties below return it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal static readonly VendorBoolTree _unique_VBTrue = new VendorBoolTree(1);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal static readonly VendorBoolTree _unique_VBFalse = new VendorBoolTree(2);

	/// <summary>
	/// Internal, so code outside the assembly cannot create a tree whose tag disagrees with its
	/// runtime class.
	/// </summary>
	[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorBoolTree))]
	[DebuggerNonUserCode]
	internal VendorBoolTree(int _tag)
	{
		this._tag = _tag;
	}

	/// <summary>
	/// Wraps the two values without checking them; a null sym is accepted and hashes as 0.
	/// </summary>
	[CompilationMapping(SourceConstructFlags.UnionCase, 0)]
	[DebuggerNonUserCode]
	public static VendorBoolTree NewVBAtom(bool _isNo, string _sym)
	{
		return new VBAtom(_isNo, _sym);
	}

	[DebuggerNonUserCode]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsVBAtom
	{
		[DebuggerNonUserCode]
		get
		{
			return _tag == 0;
		}
	}

	/// <summary>
	/// Returns the same shared instance on every call, so every VBTrue value refers to one object.
	/// </summary>
	[DebuggerNonUserCode]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static VendorBoolTree VBTrue
	{
		[CompilationMapping(SourceConstructFlags.UnionCase, 1)]
		[DebuggerNonUserCode]
		get
		{
			return _unique_VBTrue;
		}
	}

	[DebuggerNonUserCode]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsVBTrue
	{
		[DebuggerNonUserCode]
		get
		{
			return _tag == 1;
		}
	}

	[DebuggerNonUserCode]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static VendorBoolTree VBFalse
	{
		[CompilationMapping(SourceConstructFlags.UnionCase, 2)]
		[DebuggerNonUserCode]
		get
		{
			return _unique_VBFalse;
		}
	}

	[DebuggerNonUserCode]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsVBFalse
	{
		[DebuggerNonUserCode]
		get
		{
			return _tag == 2;
		}
	}

	[CompilationMapping(SourceConstructFlags.UnionCase, 3)]
	[DebuggerNonUserCode]
	public static VendorBoolTree NewVBAnd(FSharpList<VendorBoolTree> item)
	{
		return new VBAnd(item);
	}

	[DebuggerNonUserCode]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsVBAnd
	{
		[DebuggerNonUserCode]
		get
		{
			return _tag == 3;
		}
	}

	[CompilationMapping(SourceConstructFlags.UnionCase, 4)]
	[DebuggerNonUserCode]
	public static VendorBoolTree NewVBOr(FSharpList<VendorBoolTree> item)
	{
		return new VBOr(item);
	}

	[DebuggerNonUserCode]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool IsVBOr
	{
		[DebuggerNonUserCode]
		get
		{
			return _tag == 4;
		}
	}

	[DebuggerNonUserCode]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Tag
	{
		[DebuggerNonUserCode]
		get
		{
			return _tag;
		}
	}

	/// <summary>
	/// Debugger text for the DebuggerDisplay attributes, built with F# %A structured printing using
	/// the extra flags in the format string.
	/// </summary>
	[SpecialName]
	[DebuggerNonUserCode]
	internal object __DebugDisplay()
	{
		return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<VendorBoolTree, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
	}

	/// <summary>
	/// Renders the whole tree, children included, with F# %A structured printing.
	/// </summary>
	public override string ToString()
	{
		return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<VendorBoolTree, string>, Unit, string, string, VendorBoolTree>("%+A")).Invoke(this);
	}

	/// <summary>
	/// A non-null tree sorts after null (returns 1). The actual ordering of two trees comes from
	/// VendorComparers.CompareBoolTrees.
	/// </summary>
	public int CompareTo(VendorBoolTree obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				VendorBoolTree vendorBoolTree = this;
				return VendorComparers.CompareBoolTrees(vendorBoolTree, obj, null);
			}
			return 1;
		}
		if (obj != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// The cast accepts only a VendorBoolTree or null, and then falls into the typed overload
	/// above.
	/// </summary>
	public int CompareTo(object obj)
	{
		return CompareTo((VendorBoolTree)obj);
	}

	/// <summary>
	/// Passes the caller's comparer, this tree, the raw argument and its cast form on to
	/// VendorComparers, so nested comparisons can use that comparer.
	/// </summary>
	public int CompareTo(object obj, IComparer comp)
	{
		VendorBoolTree vendorBoolTree = (VendorBoolTree)obj;
		if (this != null)
		{
			VendorBoolTree obj2 = this;
			return VendorComparers.CompareBoolTreesWithComparer(comp, obj2, obj, vendorBoolTree, null);
		}
		if ((object)((VendorBoolTree)obj) != null)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Mixes one step per field into a running value, starting from the tag. For example, VBAnd
	/// starts at 3, and (3 &lt;&lt; 6) + (3 &gt;&gt; 2) = 192, so its hash is -1640531527 plus the
	/// list hash plus 192.
	/// </summary>
	public int GetHashCode(IEqualityComparer comp)
	{
		if (this != null)
		{
			int num = 0;
			switch (Tag)
			{
			case 0:
			{
				VBAtom vBAtom = (VBAtom)this;
				num = 0;
				// The running value is 0 at this point, so both shift terms are 0, and this step
				// gives -1640531527 plus the hash of sym, or plus 0 when sym is null.
				num = -1640531527 + ((vBAtom._sym != null) ? vBAtom._sym.GetHashCode() : 0) + ((num << 6) + (num >> 2));
				// A second round folds in the flag (1 or 0), so two atoms with the same sym but
				// different flags usually hash differently.
				num = -1640531527 + (vBAtom._isNo ? 1 : 0) + ((num << 6) + (num >> 2));
				break;
			}
			case 3:
			{
				VBAnd vBAnd = (VBAnd)this;
				num = 3;
				// The comparer is passed into the list hash, so every child tree is hashed with
				// the same comparer recursively.
				num = -1640531527 + vBAnd.item.GetHashCode(comp) + ((num << 6) + (num >> 2));
				break;
			}
			case 4:
			{
				VBOr vBOr = (VBOr)this;
				num = 4;
				num = -1640531527 + vBOr.item.GetHashCode(comp) + ((num << 6) + (num >> 2));
				break;
			}
			// The nullary cases hash to their own tag: VBTrue gives 1 and VBFalse gives 2.
			default:
				return _tag;
			}
			return num;
		}
		return 0;
	}

	public sealed override int GetHashCode()
	{
		return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
	}

	/// <summary>
	/// Differs from Equals(VendorBoolTree) only by passing comp to the child lists, so nested trees
	/// are compared with the caller's comparer.
	/// </summary>
	public bool Equals(VendorBoolTree obj, IEqualityComparer comp)
	{
		if (this != null)
		{
			if (obj != null)
			{
				int num = _tag;
				VendorBoolTree vendorBoolTree = obj;
				int tag = vendorBoolTree._tag;
				if (num == tag)
				{
					switch (Tag)
					{
					case 0:
					{
						VBAtom vBAtom = (VBAtom)this;
						VBAtom vBAtom2 = (VBAtom)obj;
						if (vBAtom._isNo == vBAtom2._isNo)
						{
							// string.Equals compares ordinally and treats two null syms as equal,
							// so atoms are matched case-sensitively.
							return string.Equals(vBAtom._sym, vBAtom2._sym);
						}
						return false;
					}
					case 3:
					{
						VBAnd vBAnd = (VBAnd)this;
						VBAnd vBAnd2 = (VBAnd)obj;
						FSharpList<VendorBoolTree> fSharpList = vBAnd.item;
						FSharpList<VendorBoolTree> fSharpList2 = vBAnd2.item;
						// Compares the lists by length and then element by element in order, so
						// the same children in a different order are unequal.
						return fSharpList.Equals((object)fSharpList2, comp);
					}
					case 4:
					{
						VBOr vBOr = (VBOr)this;
						VBOr vBOr2 = (VBOr)obj;
						FSharpList<VendorBoolTree> fSharpList = vBOr.item;
						FSharpList<VendorBoolTree> fSharpList2 = vBOr2.item;
						return fSharpList.Equals((object)fSharpList2, comp);
					}
					// Only VBTrue and VBFalse reach this branch; equal tags leave no data to
					// compare.
					default:
						return true;
					}
				}
				return false;
			}
			return false;
		}
		// Reached only when this reference is null; the result is true just when the argument is
		// null too.
		return (object)obj == null;
	}

	/// <summary>
	/// An argument that is not a VendorBoolTree, null included, gives false without reaching the
	/// typed overload.
	/// </summary>
	public bool Equals(object obj, IEqualityComparer comp)
	{
		VendorBoolTree other = this;
		VendorBoolTree vendorBoolTree = obj as VendorBoolTree;
		if (vendorBoolTree != null)
		{
			return other.Equals(vendorBoolTree, comp);
		}
		return false;
	}

	/// <summary>
	/// Same case-by-case logic as the comparer overload, but the child lists use F# generic
	/// structural equality with no comparer passed in.
	/// </summary>
	public bool Equals(VendorBoolTree obj)
	{
		if (this != null)
		{
			if (obj != null)
			{
				int num = _tag;
				VendorBoolTree vendorBoolTree = obj;
				int tag = vendorBoolTree._tag;
				if (num == tag)
				{
					switch (Tag)
					{
					case 0:
					{
						VBAtom vBAtom = (VBAtom)this;
						VBAtom vBAtom2 = (VBAtom)obj;
						if (vBAtom._isNo == vBAtom2._isNo)
						{
							return string.Equals(vBAtom._sym, vBAtom2._sym);
						}
						return false;
					}
					case 3:
					{
						VBAnd vBAnd = (VBAnd)this;
						VBAnd vBAnd2 = (VBAnd)obj;
						// Element-wise structural comparison of the two child lists, which
						// recurses back into Equals for each child tree.
						return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(vBAnd.item, vBAnd2.item);
					}
					case 4:
					{
						VBOr vBOr = (VBOr)this;
						VBOr vBOr2 = (VBOr)obj;
						return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(vBOr.item, vBOr2.item);
					}
					default:
						return true;
					}
				}
				return false;
			}
			return false;
		}
		return (object)obj == null;
	}

	/// <summary>
	/// Sealed together with GetHashCode, so subclasses cannot break the rule that equal trees have
	/// equal hashes.
	/// </summary>
	public sealed override bool Equals(object obj)
	{
		VendorBoolTree vendorBoolTree = obj as VendorBoolTree;
		if (vendorBoolTree != null)
		{
			return Equals(vendorBoolTree);
		}
		return false;
	}
}
