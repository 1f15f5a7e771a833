/*
 * Gives the ModelValue union its equality, ordering and hashing, and declares seven of its cases
 * as nested subclasses that each hold one readonly payload. Every case constructor passes a fixed
 * tag to the base, and each comparison method reads that tag first. Values of different cases are
 * never equal, and their ordering is the difference of their tags. Values of the same case are
 * compared by payload. Strings, bools and ints are handled inline, while record and list payloads
 * use their own CompareTo, Equals and GetHashCode, and receive the comparer when the method takes
 * one.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Aas{
    public static partial class Ds2AasSubmodel1
    {
        public abstract partial class ModelValue : IEquatable<ModelValue>, IComparable, IComparable<ModelValue>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable
        {
            /// <summary>
            /// Orders first by tag and only then by payload, so any string value (tag 0) sorts
            /// before any int value (tag 2), because 0 - 2 gives -2. Within one case, strings use
            /// ordinal order, so "Z" precedes "a" because code point 90 is below 97. Bools map to 0
            /// and 1, so false precedes true. Nested payloads receive comp for their own fields.
            /// </summary>
            public int CompareTo(object obj, System.Collections.IComparer comp) {
                // The cast throws InvalidCastException if obj is some other type. A null obj
                // passes the cast and is handled below: a non-null receiver compares greater and
                // the method returns 1.
                var objTemp = (ModelValue)obj;
                // When the cases differ the result is the raw tag difference, not -1 or 1, so
                // callers should test only its sign.
                return this != null ?
                    (objTemp != null ?
                        (this._tag == objTemp._tag ?
                            (this.Tag == 0 ? String.CompareOrdinal(((MString)(object)this).item, ((MString)(object)objTemp).item) :
                                (this.Tag == 1 ? (((MBool)(object)this).item ? 1 : 0).CompareTo(((MBool)(object)objTemp).item ? 1 : 0) :
                                    (this.Tag == 2 ? ((IntValue)(object)this).item.CompareTo(((IntValue)(object)objTemp).item) :
                                        (this.Tag == 3 ? String.CompareOrdinal(((MRef)(object)this).item, ((MRef)(object)objTemp).item) :
                                            (this.Tag == 4 ? ((MTypedProp)(object)this).item.CompareTo(((MTypedProp)(object)objTemp).item, comp) :
                                                (this.Tag == 5 ? ((MRange)(object)this).item.CompareTo(((MRange)(object)objTemp).item, comp) :
                                                    (this.Tag == 6 ? ((MPropList)(object)this).item.CompareTo(((MPropList)(object)objTemp).item, comp) :
                                                        (this.Tag == 7 ? ((MNode)(object)this).item.CompareTo(((MNode)(object)objTemp).item, comp) :
                                                            (this.Tag == 8 ? ((MNodeList)(object)this).item.CompareTo(((MNodeList)(object)objTemp).item, comp) :
                                                                ((MRefList)(object)this).item.CompareTo(((MRefList)(object)objTemp).item, comp)))))))))) :
                        this._tag - objTemp._tag) :
                    1) :
                    (objTemp != null ?
                        -1 :
                        0);
            }
            /// <summary>
            /// Mixes the payload's hash with a per-case number so that equal payloads under
            /// different cases usually hash apart. Each branch sets num to its tag, which is spread
            /// as (num &lt;&lt; 6) + (num &gt;&gt; 2); for tag 9 that adds 576 + 2 = 578.
            /// </summary>
            public int GetHashCode(System.Collections.IEqualityComparer comp) {
                if (this != null) {
                    int num = 0;
                    if (this.Tag == 0) {
                        num = 0;
                        // A null string contributes 0 instead of throwing. With num 0 the mixing
                        // term is 0, so the hash is the constant plus the string's own hash.
                        return -1640531527 + (((object)((MString)(object)this).item) == null ? 0 : ((object)((MString)(object)this).item).GetHashCode()) + ((num << 6) + (num >> 2));
                    } else if (this.Tag == 1) {
                        num = 1;
                        // A bool contributes 1 or 0. With num 1 the mixing term is 64 + 0, so true
                        // hashes to the constant plus 65 and false to the constant plus 64.
                        return -1640531527 + (((MBool)(object)this).item ? 1 : 0) + ((num << 6) + (num >> 2));
                    } else if (this.Tag == 2) {
                        num = 2;
                        // The int itself serves as the payload hash. For example, IntValue 5 with
                        // num 2 adds 5 + 128 = 133 to the constant.
                        return -1640531527 + ((IntValue)(object)this).item + ((num << 6) + (num >> 2));
                    } else if (this.Tag == 3) {
                        num = 3;
                        // Uses the same null rule as the string case, but num 3 adds 192. An MRef
                        // and an MString holding the same text therefore get different hashes.
                        return -1640531527 + (((object)((MRef)(object)this).item) == null ? 0 : ((object)((MRef)(object)this).item).GetHashCode()) + ((num << 6) + (num >> 2));
                    } else if (this.Tag == 4) {
                        num = 4;
                        // Record payloads are hashed with comp passed on, so their own fields are
                        // hashed through the same comparer the caller chose.
                        return -1640531527 + ((MTypedProp)(object)this).item.GetHashCode(comp) + ((num << 6) + (num >> 2));
                    } else if (this.Tag == 5) {
                        num = 5;
                        return -1640531527 + ((MRange)(object)this).item.GetHashCode(comp) + ((num << 6) + (num >> 2));
                    } else if (this.Tag == 6) {
                        num = 6;
                        return -1640531527 + ((MPropList)(object)this).item.GetHashCode(comp) + ((num << 6) + (num >> 2));
                    } else if (this.Tag == 7) {
                        num = 7;
                        return -1640531527 + ((MNode)(object)this).item.GetHashCode(comp) + ((num << 6) + (num >> 2));
                    } else if (this.Tag == 8) {
                        num = 8;
                        return -1640531527 + ((MNodeList)(object)this).item.GetHashCode(comp) + ((num << 6) + (num >> 2));
                    } else {
                        num = 9;
                        // Any tag not matched above is handled as the list-of-strings case, and
                        // num 9 gives a mixing term of 578.
                        return -1640531527 + ((MRefList)(object)this).item.GetHashCode(comp) + ((num << 6) + (num >> 2));
                    }
                }
                // A null receiver hashes to 0.
                return 0;
            }
            public sealed override int GetHashCode() {
                // Passes the F# generic equality comparer to the overload above, so this returns
                // exactly what GetHashCode(LanguagePrimitives.GenericEqualityComparer) returns for
                // the same value.
                return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }
            /// <summary>
            /// Structural equality with a caller-supplied comparer. Different tags give false, and
            /// null equals only null. Strings use String.Equals, which is ordinal and
            /// case-sensitive and accepts nulls. Nested payloads receive comp, so their fields are
            /// compared by it too.
            /// </summary>
            public bool Equals(ModelValue obj, System.Collections.IEqualityComparer comp) {
                return this != null ?
                    (obj != null ?
                        (this._tag == obj._tag ?
                            (this.Tag == 0 ? String.Equals(((MString)(object)this).item, ((MString)(object)obj).item) :
                                (this.Tag == 1 ? ((MBool)(object)this).item == ((MBool)(object)obj).item :
                                    (this.Tag == 2 ? ((IntValue)(object)this).item == ((IntValue)(object)obj).item :
                                        (this.Tag == 3 ? String.Equals(((MRef)(object)this).item, ((MRef)(object)obj).item) :
                                            (this.Tag == 4 ? ((MTypedProp)(object)this).item.Equals(((MTypedProp)(object)obj).item, comp) :
                                                (this.Tag == 5 ? ((MRange)(object)this).item.Equals(((MRange)(object)obj).item, comp) :
                                                    (this.Tag == 6 ? ((MPropList)(object)this).item.Equals(((MPropList)(object)obj).item, comp) :
                                                        (this.Tag == 7 ? ((MNode)(object)this).item.Equals(((MNode)(object)obj).item, comp) :
                                                            (this.Tag == 8 ? ((MNodeList)(object)this).item.Equals(((MNodeList)(object)obj).item, comp) :
                                                                ((MRefList)(object)this).item.Equals(((MRefList)(object)obj).item, comp)))))))))) :
                            false) :
                        false) :
                    obj == null;
            }
            /// <summary>
            /// Any obj that is not a ModelValue, including null, yields false rather than an
            /// exception, unlike the cast in CompareTo.
            /// </summary>
            public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
                return obj is ModelValue objTemp ?
                    this.Equals(objTemp, comp) :
                    false;
            }
            /// <summary>
            /// Runs the same case-by-case test as the comparer overload, with no comparer to
            /// supply. Record payloads use their own parameterless Equals, and the two list cases
            /// use the F# generic equality intrinsic over their element types.
            /// </summary>
            public bool Equals(ModelValue obj) {
                return this != null ?
                    (obj != null ?
                        (this._tag == obj._tag ?
                            (this.Tag == 0 ? String.Equals(((MString)(object)this).item, ((MString)(object)obj).item) :
                                (this.Tag == 1 ? ((MBool)(object)this).item == ((MBool)(object)obj).item :
                                    (this.Tag == 2 ? ((IntValue)(object)this).item == ((IntValue)(object)obj).item :
                                        (this.Tag == 3 ? String.Equals(((MRef)(object)this).item, ((MRef)(object)obj).item) :
                                            (this.Tag == 4 ? ((MTypedProp)(object)this).item.Equals(((MTypedProp)(object)obj).item) :
                                                (this.Tag == 5 ? ((MRange)(object)this).item.Equals(((MRange)(object)obj).item) :
                                                    (this.Tag == 6 ? ((MPropList)(object)this).item.Equals(((MPropList)(object)obj).item) :
                                                        (this.Tag == 7 ? ((MNode)(object)this).item.Equals(((MNode)(object)obj).item) :
                                                            (this.Tag == 8 ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<ModelNode>>(((MNodeList)(object)this).item, ((MNodeList)(object)obj).item) :
                                                                LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(((MRefList)(object)this).item, ((MRefList)(object)obj).item)))))))))) :
                            false) :
                        false) :
                    obj == null;
            }
            /// <summary>
            /// Sealed so the case subclasses cannot replace this tag-and-payload equality rule. It
            /// matches the sealed GetHashCode above, which equal values must share.
            /// </summary>
            public sealed override bool Equals(object obj) {
                return obj is ModelValue objTemp ?
                    this.Equals(objTemp) :
                    false;
            }
            /// <summary>
            /// String case, tag 0. Holds one string that may be null; the ordinal comparison,
            /// String.Equals and the hash branch above all accept null.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(ModelValue.StringView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class MString : ModelValue
            {
                /// <summary>
                /// Hidden from the debugger's field list; the debugger shows the value through the
                /// proxy type and Item instead.
                /// </summary>
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string item;
                /// <summary>
                /// The constructor is internal, so code outside the assembly cannot build a case
                /// directly. The call to base(0) fixes the tag that every branch above reads.
                /// </summary>
                [System.Diagnostics.DebuggerNonUserCode]
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
                internal MString(string item) : base(0) {
                    this.item = item;
                }
                /// <summary>
                /// CompilationMapping marks Item as field 0 of case 0, which lets F# reflection and
                /// tooling recover the case layout.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public string Item {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get {
                        return this.item;
                    }
                }
            }
            /// <summary>
            /// Bool case, tag 1. The ordering treats false as 0 and true as 1.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(ModelValue.BoolView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class MBool : ModelValue
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly bool item;
                /// <summary>
                /// The call to base(1) sets the tag that selects the bool branch in CompareTo,
                /// Equals and GetHashCode.
                /// </summary>
                [System.Diagnostics.DebuggerNonUserCode]
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
                internal MBool(bool item) : base(1) {
                    this.item = item;
                }
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public bool Item {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get {
                        return this.item;
                    }
                }
            }
            /// <summary>
            /// Int case, tag 2. Its value is compared with int.CompareTo and is added directly into
            /// the hash.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(ModelValue.IntView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class IntValue : ModelValue
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly int item;
                /// <summary>
                /// The call to base(2) ties this class to the "Tag == 2" branches above, which cast
                /// the receiver and the other operand to IntValue.
                /// </summary>
                [System.Diagnostics.DebuggerNonUserCode]
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
                internal IntValue(int item) : base(2) {
                    this.item = item;
                }
                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public int Item {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get {
                        return this.item;
                    }
                }
            }
            /// <summary>
            /// Reference case, tag 3. It stores a string just as MString does but is a separate
            /// case, so an MRef and an MString with the same text are never equal and are ordered
            /// by tag.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(ModelValue.RefView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class MRef : ModelValue
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string item;
                [System.Diagnostics.DebuggerNonUserCode]
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
                internal MRef(string item) : base(3) {
                    this.item = item;
                }
                [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public string Item {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get {
                        return this.item;
                    }
                }
            }
            /// <summary>
            /// Typed-property case, tag 4. Its TypedPropVal payload provides the CompareTo, Equals
            /// and GetHashCode overloads that the methods above call, with or without comp.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(ModelValue.TypedPropView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class MTypedProp : ModelValue
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly TypedPropVal item;
                [System.Diagnostics.DebuggerNonUserCode]
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
                internal MTypedProp(TypedPropVal item) : base(4) {
                    this.item = item;
                }
                /// <summary>
                /// Exposes the payload read-only; the backing field stays internal to the assembly.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public TypedPropVal Item {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get {
                        return this.item;
                    }
                }
            }
            /// <summary>
            /// Range case, tag 5. It wraps a RangeVal and leaves the payload's comparison and
            /// hashing to that type.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(ModelValue.RangeView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class MRange : ModelValue
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly RangeVal item;
                [System.Diagnostics.DebuggerNonUserCode]
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
                internal MRange(RangeVal item) : base(5) {
                    this.item = item;
                }
                [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public RangeVal Item {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get {
                        return this.item;
                    }
                }
            }
            /// <summary>
            /// Property-list case, tag 6, wrapping a PropListVal. Like the other cases, it is
            /// matched by its tag number, not by a type test.
            /// </summary>
            [System.Serializable]
            [System.Runtime.CompilerServices.SpecialName]
            [System.Diagnostics.DebuggerTypeProxy(typeof(ModelValue.PropListView))]
            [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
            public class MPropList : ModelValue
            {
                [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly PropListVal item;
                /// <summary>
                /// The call to base(6) must agree with the "Tag == 6" branches above, because they
                /// cast both operands to MPropList and would throw on any other case.
                /// </summary>
                [System.Diagnostics.DebuggerNonUserCode]
                [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ModelValue))]
                internal MPropList(PropListVal item) : base(6) {
                    this.item = item;
                }
                [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
                [System.Diagnostics.DebuggerNonUserCode]
                public PropListVal Item {
                    [System.Diagnostics.DebuggerNonUserCode]
                    get {
                        return this.item;
                    }
                }
            }
        }
    }
}
