/*
 * Defines two closed operator sets as sealed classes whose cases are shared singleton instances
 * exposed through static properties. VendorSysOp1 has a single case, so its equality, ordering and
 * hashing treat any two non-null instances as the same. VendorSysOp2 carries an integer tag fixed
 * at construction, and every comparison, equality test, hash and Is-property reads only that tag,
 * so reference identity never matters. Constructors are internal, so code outside the assembly can
 * only use the predefined instances. Text for ToString and the debugger comes from F# printf
 * structured formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    /// <summary>
    ///  Type-level system operators: unary and binary.
    ///  — VendorSysOp1: VMove only.
    ///  — VendorSysOp2: Equal | NotEqual | LessThan | LessOrEqual | GreaterThan | GreaterOrEqual | VAdd | VSub | VMul | VDiv | VMod.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public sealed class VendorSysOp1 :
        IEquatable<VendorSysOp1>, IComparable<VendorSysOp1>, IComparable,
        IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// The one shared instance returned by VMove; the class holds no state, so a single object
        /// serves every use.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp1 _unique_VMove = new VendorSysOp1();

        /// <summary>
        /// Keeps the type's fields, nested types and properties from being removed by trimming,
        /// since the reflection-based formatting in ToString and __DebugDisplay reads them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                           DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
                           DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorSysOp1))]
        [DebuggerNonUserCode]
        internal VendorSysOp1() { }

        /// <summary>
        /// The only way code outside the assembly obtains an instance, because the constructor is
        /// internal.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp1 VMove { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 0)] get { return _unique_VMove; } }

        /// <summary>
        /// Always 0: with a single case there is nothing to distinguish.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag { [DebuggerNonUserCode] get { return 0; } }

        /// <summary>
        /// Feeds the DebuggerDisplay attribute on the class through F# structured %A printing; the
        /// nq specifier in that attribute drops the surrounding quotes.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VendorSysOp1, string>>(new PrintfFormat<FSharpFunc<VendorSysOp1, string>, Unit, string, string, string>("%+0.8A")).Invoke(this); }
        /// <summary>
        /// Produces the case's text through F# %A printing rather than the default type name.
        /// </summary>
        public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VendorSysOp1, string>>(new PrintfFormat<FSharpFunc<VendorSysOp1, string>, Unit, string, string, VendorSysOp1>("%+A")).Invoke(this); }

        /// <summary>
        /// Orders by presence only: any non-null argument compares equal (0), and a null argument
        /// sorts before this instance (1).
        /// </summary>
        public int CompareTo(VendorSysOp1 obj) {
            if ((((object)obj) != null)) {
                return 0;
            }
            else {
                return 1;
            }
        }

        /// <summary>
        /// Explicit cast: an argument of another type throws InvalidCastException, while null
        /// passes through to the typed overload and yields 1.
        /// </summary>
        public int CompareTo(object obj) { return CompareTo((VendorSysOp1)obj); }

        /// <summary>
        /// The comparer is ignored; results match the typed CompareTo.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            var that = (VendorSysOp1)obj;
            if ((((object)that) != null)) {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Every instance hashes to 0, consistent with Equals treating all non-null instances as
        /// equal; the comparer is unused.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            VendorSysOp1 _this = this;
            if (_this != null) {
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Routes through the structural overload with F#'s generic comparer so both hash paths
        /// give the same value.
        /// </summary>
        public sealed override int GetHashCode() { return GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

        /// <summary>
        /// True for any non-null argument, because the single case leaves nothing else to compare;
        /// the comparer is unused.
        /// </summary>
        public bool Equals(VendorSysOp1 obj, IEqualityComparer comp) {
            return ((object)obj) != null;
        }

        /// <summary>
        /// Null or a value of another type fails the as-cast and returns false instead of throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) { var _this = this; var that = obj as VendorSysOp1; if (that != null) { return _this.Equals(that, comp); } return false; }

        public bool Equals(VendorSysOp1 obj) {
            return ((object)obj) != null;
        }

        /// <summary>
        /// Same as-cast guard as the structural overload, so null and foreign types give false.
        /// </summary>
        public sealed override bool Equals(object obj) { var that = obj as VendorSysOp1; if (that != null) { return Equals(that); } return false; }
    }

    /// <summary>
    /// Eleven-case operator set: six comparisons and five arithmetic operations, each tied to a
    /// fixed tag that also defines sort order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [Serializable]
    public sealed class VendorSysOp2 :
        IEquatable<VendorSysOp2>, IComparable<VendorSysOp2>, IComparable,
        IStructuralEquatable, IStructuralComparable
        {
        /// <summary>
        /// Case identifier, 0 through 10 for the predefined instances; equality, hashing, ordering
        /// and the Is-properties all depend solely on it, so renumbering a case changes all of them
        /// at once.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Tag order here is the CompareTo order: Equal (0) sorts first and VMod (10) last.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VEq = new VendorSysOp2(0);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VNe = new VendorSysOp2(1);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VLt = new VendorSysOp2(2);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VLe = new VendorSysOp2(3);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VGt = new VendorSysOp2(4);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VGe = new VendorSysOp2(5);
        /// <summary>
        /// Arithmetic cases start at 6, so every comparison operator sorts before every arithmetic
        /// one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VAdd = new VendorSysOp2(6);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VSub = new VendorSysOp2(7);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VMul = new VendorSysOp2(8);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VDiv = new VendorSysOp2(9);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly VendorSysOp2 _unique_VMod = new VendorSysOp2(10);

        /// <summary>
        /// Same trimming protection as VendorSysOp1, for the same reflection-based formatting.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                           DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
                           DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(VendorSysOp2))]
        [DebuggerNonUserCode]
        internal VendorSysOp2(int _tag) { this._tag = _tag; }

        /// <summary>
        /// Public names differ from backing field names (Equal returns _unique_VEq); the UnionCase
        /// index on each getter matches the tag passed to that field's constructor.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 Equal { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 0)] get { return _unique_VEq; } }

        /// <summary>
        /// Tests the tag, not the reference, so it also holds for any instance built with tag 0.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsEqual { [DebuggerNonUserCode] get { return Tag == 0; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 NotEqual { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 1)] get { return _unique_VNe; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsNotEqual { [DebuggerNonUserCode] get { return Tag == 1; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 LessThan { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 2)] get { return _unique_VLt; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsLessThan { [DebuggerNonUserCode] get { return Tag == 2; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 LessOrEqual { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 3)] get { return _unique_VLe; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsLessOrEqual { [DebuggerNonUserCode] get { return Tag == 3; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 GreaterThan { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 4)] get { return _unique_VGt; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsGreaterThan { [DebuggerNonUserCode] get { return Tag == 4; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 GreaterOrEqual { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 5)] get { return _unique_VGe; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsGreaterOrEqual { [DebuggerNonUserCode] get { return Tag == 5; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 VAdd { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 6)] get { return _unique_VAdd; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsVAdd { [DebuggerNonUserCode] get { return Tag == 6; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 VSub { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 7)] get { return _unique_VSub; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsVSub { [DebuggerNonUserCode] get { return Tag == 7; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 VMul { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 8)] get { return _unique_VMul; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsVMul { [DebuggerNonUserCode] get { return Tag == 8; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 VDiv { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 9)] get { return _unique_VDiv; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsVDiv { [DebuggerNonUserCode] get { return Tag == 9; } }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static VendorSysOp2 VMod { [DebuggerNonUserCode][CompilationMapping(SourceConstructFlags.UnionCase, 10)] get { return _unique_VMod; } }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Boolean IsVMod { [DebuggerNonUserCode] get { return Tag == 10; } }

        /// <summary>
        /// Read-only view of _tag; every Is-property goes through this getter.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag { [DebuggerNonUserCode] get { return _tag; } }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VendorSysOp2, string>>(new PrintfFormat<FSharpFunc<VendorSysOp2, string>, Unit, string, string, string>("%+0.8A")).Invoke(this); }
        /// <summary>
        /// Uses F# %A printing, which reads the UnionCase mappings on the getters to print the case
        /// name.
        /// </summary>
        public override string ToString() { return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VendorSysOp2, string>>(new PrintfFormat<FSharpFunc<VendorSysOp2, string>, Unit, string, string, VendorSysOp2>("%+A")).Invoke(this); }

        /// <summary>
        /// Orders by tag difference: VAdd (6) against LessThan (2) returns 4, and the reverse
        /// returns -4. With tags 0 to 10 the subtraction stays within -10..10, so it cannot
        /// overflow.
        /// </summary>
        public int CompareTo(VendorSysOp2 obj) {
            if ((((object)obj) != null)) {
                int thisTag = _tag;
                int thatTag = obj._tag;
                if (thisTag == thatTag) {
                    return 0;
                }
                return thisTag - thatTag;
            }
            else {
                // A null argument sorts before any instance.
                return 1;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for other types; null reaches the typed overload
        /// and returns 1.
        /// </summary>
        public int CompareTo(object obj) { return CompareTo((VendorSysOp2)obj); }

        /// <summary>
        /// Repeats the typed ordering; the supplied comparer is not consulted.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            var that = (VendorSysOp2)obj;
            if ((((object)that) != null)) {
                int thisTag = _tag;
                int thatTag = that._tag;
                if (thisTag == thatTag) {
                    return 0;
                }
                return thisTag - thatTag;
            }
            return 1;
        }

        /// <summary>
        /// The tag doubles as the hash: distinct predefined cases get distinct hashes 0 through 10,
        /// and the comparer is ignored.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            VendorSysOp2 _this = this;
            if (_this != null) {
                return _tag;
            }
            return 0;
        }

        /// <summary>
        /// Routes through the structural overload so both hash paths return the tag.
        /// </summary>
        public sealed override int GetHashCode() { return GetHashCode(LanguagePrimitives.GenericEqualityComparer); }

        /// <summary>
        /// Equal exactly when tags match, so two separately constructed instances with the same tag
        /// compare equal; the comparer is unused.
        /// </summary>
        public bool Equals(VendorSysOp2 obj, IEqualityComparer comp) {
            if ((((object)obj) != null)) {
                return _tag == obj._tag;
            }
            return false;
        }

        /// <summary>
        /// Uses as, so null or another type returns false rather than throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) { var _this = this; var that = obj as VendorSysOp2; if (that != null) { return _this.Equals(that, comp); } return false; }

        /// <summary>
        /// Same tag test as the structural overload, so both equality paths agree with GetHashCode.
        /// </summary>
        public bool Equals(VendorSysOp2 obj) {
            if ((((object)obj) != null)) {
                return _tag == obj._tag;
            }
            return false;
        }

        /// <summary>
        /// Same as-cast guard as the structural overload, then tag equality through
        /// Equals(VendorSysOp2).
        /// </summary>
        public sealed override bool Equals(object obj) { var that = obj as VendorSysOp2; if (that != null) { return Equals(that); } return false; }
    }
}
