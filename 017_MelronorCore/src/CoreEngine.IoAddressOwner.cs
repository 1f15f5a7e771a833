/*
 * Represents the owner of an I/O address as one of four cases: variable, observe, work and call.
 * Each case is a nested subclass of an abstract base that stores a case tag. Callers build values
 * through the New* factories, test the case with the Is* properties or Tag, and cast to the
 * subclass to read its Item properties. Equality and ordering compare the tag first, so values of
 * different cases are never equal and sort as Variable < Observe < Work < Call; only same-case
 * pairs reach cyj, cyl, cyn and cyo, while hashing goes to cym. Debugger views go through per-case
 * proxy classes that expose the hidden item fields. The file also supplies the equality members of
 * ExpressionOrigin, which test SystemIndex and FlowIndex before handing off to cyh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {
    public static partial class CoreEngine {

        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType | Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
        internal abstract partial class IoAddressOwner : IEquatable<IoAddressOwner>, IStructuralEquatable, IComparable<IoAddressOwner>, IComparable, IStructuralComparable {
            /// <summary>
            /// Case discriminator, fixed at construction: 0 for VariableIoAddress, 1 for
            /// ObserveIoAddress, 2 for WorkIoAddress and 3 for CallIoAddress, as each subclass
            /// passes to base(...). The Is* properties, Tag, Equals and CompareTo all read it, so a
            /// new case needs its own value here and in its constructor, or it would test and
            /// compare as an existing case.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// DynamicDependency keeps the fields, properties and nested types of IoAddressOwner
            /// from being trimmed away, since F# %A formatting in ToString reads union members by
            /// reflection. The subclasses call this constructor, each with its own constant tag.
            /// </summary>
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(IoAddressOwner))]
            [DebuggerNonUserCode]
            internal IoAddressOwner(int _tag) {
                this._tag = _tag;
            }

            /// <summary>
            /// Factory for case 0; the UnionCase index 0 in the attribute must match the tag
            /// VariableIoAddress passes to the base. The result is typed as the base, so callers
            /// test IsVariableIoAddress or Tag and cast to read Item1 and Item2.
            /// </summary>
            [DebuggerNonUserCode]
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            internal static IoAddressOwner NewVariableIoAddress(int item1, int item2) {
                return new IoAddressOwner.VariableIoAddress(item1, item2);
            }

            /// <summary>
            /// Each Is* property is a plain tag test rather than a type check, and exactly one of
            /// them is true for any value.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsVariableIoAddress => this._tag == 0;

            /// <summary>
            /// Factory for case 1, with the same two-int shape as case 0 but tagged 1.
            /// </summary>
            [DebuggerNonUserCode]
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            internal static IoAddressOwner NewObserveIoAddress(int item1, int item2) {
                return new IoAddressOwner.ObserveIoAddress(item1, item2);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsObserveIoAddress => this._tag == 1;

            /// <summary>
            /// Factory for case 2; item2 is an F# option, whose None is represented as null, so the
            /// stored field may be null.
            /// </summary>
            [DebuggerNonUserCode]
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
            internal static IoAddressOwner NewWorkIoAddress(int item1, FSharpOption<int> item2, int item3) {
                return new IoAddressOwner.WorkIoAddress(item1, item2, item3);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsWorkIoAddress => this._tag == 2;

            /// <summary>
            /// Factory for case 3, the work shape plus a fourth int, tagged 3.
            /// </summary>
            [DebuggerNonUserCode]
            [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
            internal static IoAddressOwner NewCallIoAddress(int item1, FSharpOption<int> item2, int item3, int item4) {
                return new IoAddressOwner.CallIoAddress(item1, item2, item3, item4);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsCallIoAddress => this._tag == 3;

            /// <summary>
            /// Raw discriminator from 0 to 3, suited to switching over all four cases in one place.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Tag => this._tag;

            /// <summary>
            /// Text the debugger shows through DebuggerDisplay on the base and on each case. It
            /// uses the same F# structured printer as ToString, but with the format string %+0.8A
            /// instead of %+A.
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay() {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new Microsoft.FSharp.Core.PrintfFormat<
                        Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.CoreEngine.IoAddressOwner, string>, Microsoft.FSharp.Core.Unit, string, string, string
                    >("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Formats the value with F# %A structured printing; the + flag includes non-public
            /// members, so the output shows the case and its item values.
            /// </summary>
            public override string ToString() {
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                    new Microsoft.FSharp.Core.PrintfFormat<
                        Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.CoreEngine.IoAddressOwner, string>, Microsoft.FSharp.Core.Unit, string, string, Melronor.Core.CoreEngine.IoAddressOwner
                    >("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by case tag first and falls through to cyj only when both values are the same
            /// case. For example, a WorkIoAddress (tag 2) against a VariableIoAddress (tag 0)
            /// returns 2 - 0 = 2, so results carry a sign but no fixed magnitude; read them only as
            /// less than, equal to or greater than zero.
            /// </summary>
            public int CompareTo(IoAddressOwner obj) {
                if (this != null) {
                    if (obj != null) {
                        int thisTag = this._tag;
                        int otherTag = obj._tag;
                        if (thisTag == otherTag) {
                            return cyj(this, obj, null);
                        }
                        return thisTag - otherTag;
                    }
                    // A null argument sorts before any value, which gives 1 here.
                    return 1;
                }
                if (obj != null) {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The cast throws InvalidCastException for an argument of another type; null casts to
            /// null and yields 1.
            /// </summary>
            public int CompareTo(object obj) => this.CompareTo((IoAddressOwner)obj);

            /// <summary>
            /// Uses the same tag-first ordering as CompareTo(IoAddressOwner), but passes the
            /// caller's comparer to cyl so that field comparison follows it. An argument of another
            /// type makes the cast throw.
            /// </summary>
            public int CompareTo(object obj, IComparer comp) {
                IoAddressOwner other = (IoAddressOwner)obj;
                if (this != null) {
                    if (other != null) {
                        int thisTag = this._tag;
                        int otherTag = other._tag;
                        if (thisTag == otherTag) {
                            return cyl(comp, this, other, null);
                        }
                        return thisTag - otherTag;
                    }
                    return 1;
                }
                if (other != null) {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Hashing goes to cym with the supplied comparer for every case, with no tag test
            /// here. It has to agree with Equals(IoAddressOwner, comp): values that are equal there
            /// must hash the same.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp) {
                if (this != null) {
                    return cym(comp, this, null);
                }
                return 0;
            }

            /// <summary>
            /// Uses the F# generic equality comparer so that the parameterless hash matches the
            /// structural one; being sealed, no case can override it and break its agreement with
            /// Equals.
            /// </summary>
            public sealed override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Structural equality under a caller-supplied comparer. Different tags are unequal
            /// without looking at any field, and same-case pairs go to cyn with comp; a null
            /// argument gives false.
            /// </summary>
            internal bool Equals(IoAddressOwner obj, IEqualityComparer comp) {
                if (this != null) {
                    if (obj != null) {
                        if (this._tag == obj._tag) {
                            return cyn(this, obj, comp, null);
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// The as cast yields null both for null and for arguments of another type, and both
            /// return false rather than throwing, unlike CompareTo(object).
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp) {
                IoAddressOwner other = obj as IoAddressOwner;
                if (other != null) {
                    return this.Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// Uses the same tag gate as the comparer overload, but calls cyo with no comparer. For
            /// example, NewVariableIoAddress(1, 2) and NewObserveIoAddress(1, 2) have equal items
            /// but tags 0 and 1, so this returns false.
            /// </summary>
            public bool Equals(IoAddressOwner obj) {
                if (this != null) {
                    if (obj != null) {
                        if (this._tag == obj._tag) {
                            return cyo(this, obj, null);
                        }
                        return false;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Sealed and paired with the sealed GetHashCode; it routes through the typed Equals so
            /// that both overloads agree.
            /// </summary>
            public sealed override bool Equals(object obj) {
                IoAddressOwner other = obj as IoAddressOwner;
                if (other != null) {
                    return this.Equals(other);
                }
                return false;
            }

            /// <summary>
            /// Case 0, carrying two ints. Its fields are hidden from the debugger's default view
            /// and shown through VariableIoAddressProxy instead; base(0) must stay equal to the
            /// UnionCase index of NewVariableIoAddress.
            /// </summary>
            [Serializable]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [DebuggerTypeProxy(typeof(IoAddressOwner.VariableIoAddressProxy))]
            [SpecialName]
            internal class VariableIoAddress : IoAddressOwner {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item1;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item2;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(IoAddressOwner))]
                [DebuggerNonUserCode]
                internal VariableIoAddress(int item1, int item2) : base(0) {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                /// <summary>
                /// The Field mapping (case 0, position 0) ties this property to the first item of
                /// the case for F# reflection.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                internal int Item1 => this.item1;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
                [DebuggerNonUserCode]
                internal int Item2 => this.item2;
            }

            /// <summary>
            /// Case 1, with the same two-int shape as case 0 but a different tag, so equal items
            /// never make a VariableIoAddress and an ObserveIoAddress equal.
            /// </summary>
            [Serializable]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [DebuggerTypeProxy(typeof(IoAddressOwner.ObserveIoAddressProxy))]
            [SpecialName]
            internal class ObserveIoAddress : IoAddressOwner {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item1;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item2;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(IoAddressOwner))]
                [DebuggerNonUserCode]
                internal ObserveIoAddress(int item1, int item2) : base(1) {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                internal int Item1 => this.item1;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
                [DebuggerNonUserCode]
                internal int Item2 => this.item2;
            }

            /// <summary>
            /// Case 2 holds an int, an optional int and an int, in that order.
            /// </summary>
            [Serializable]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [DebuggerTypeProxy(typeof(IoAddressOwner.WorkIoAddressProxy))]
            [SpecialName]
            internal class WorkIoAddress : IoAddressOwner {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item1;
                /// <summary>
                /// Holds an FSharpOption&lt;int&gt;, and None is stored as null, so calling Value
                /// on it when it is None throws instead of returning a default.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly FSharpOption<int> item2;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item3;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(IoAddressOwner))]
                [DebuggerNonUserCode]
                internal WorkIoAddress(int item1, FSharpOption<int> item2, int item3) : base(2) {
                    this.item1 = item1;
                    this.item2 = item2;
                    this.item3 = item3;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                internal int Item1 => this.item1;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 1)]
                [DebuggerNonUserCode]
                internal FSharpOption<int> Item2 => this.item2;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 2)]
                [DebuggerNonUserCode]
                internal int Item3 => this.item3;
            }

            /// <summary>
            /// Case 3 holds the three items of WorkIoAddress plus a fourth int, and its debugger
            /// view goes through dm.
            /// </summary>
            [Serializable]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [DebuggerTypeProxy(typeof(IoAddressOwner.dm))]
            [SpecialName]
            internal class CallIoAddress : IoAddressOwner {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item1;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly FSharpOption<int> item2;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item3;
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item4;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(IoAddressOwner))]
                [DebuggerNonUserCode]
                internal CallIoAddress(int item1, FSharpOption<int> item2, int item3, int item4) : base(3) {
                    this.item1 = item1;
                    this.item2 = item2;
                    this.item3 = item3;
                    this.item4 = item4;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
                [DebuggerNonUserCode]
                internal int Item1 => this.item1;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 1)]
                [DebuggerNonUserCode]
                internal FSharpOption<int> Item2 => this.item2;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 2)]
                [DebuggerNonUserCode]
                internal int Item3 => this.item3;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 3)]
                [DebuggerNonUserCode]
                internal int Item4 => this.item4;
            }

            /// <summary>
            /// Debugger proxy for case 0: the debugger constructs it with the displayed value and
            /// lists its public properties in place of the hidden fields.
            /// </summary>
            [SpecialName]
            internal class VariableIoAddressProxy { // Debug proxy for VariableIoAddress
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal IoAddressOwner.VariableIoAddress _obj;

                /// <summary>
                /// The debugger creates proxies by reflection, so the same trimming protection as
                /// on the case constructors applies here.
                /// </summary>
                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(IoAddressOwner))]
                [DebuggerNonUserCode]
                public VariableIoAddressProxy(IoAddressOwner.VariableIoAddress obj) {
                    this._obj = obj;
                }

                /// <summary>
                /// Reads the field directly and carries the same mapping (case 0, position 0) as
                /// the case's own Item1.
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                public int Item1 => this._obj.item1;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
                [DebuggerNonUserCode]
                public int Item2 => this._obj.item2;
            }

            /// <summary>
            /// Debugger proxy for case 1, with the same layout as VariableIoAddressProxy.
            /// </summary>
            [SpecialName]
            internal class ObserveIoAddressProxy { // Debug proxy for ObserveIoAddress
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal IoAddressOwner.ObserveIoAddress _obj;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(IoAddressOwner))]
                [DebuggerNonUserCode]
                public ObserveIoAddressProxy(IoAddressOwner.ObserveIoAddress obj) {
                    this._obj = obj;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public int Item1 => this._obj.item1;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
                [DebuggerNonUserCode]
                public int Item2 => this._obj.item2;
            }

            /// <summary>
            /// Debugger proxy for case 2; Item2 shows the raw option, which appears as null when it
            /// is None.
            /// </summary>
            [SpecialName]
            internal class WorkIoAddressProxy { // Debug proxy for WorkIoAddress
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal IoAddressOwner.WorkIoAddress _obj;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(IoAddressOwner))]
                [DebuggerNonUserCode]
                public WorkIoAddressProxy(IoAddressOwner.WorkIoAddress obj) {
                    this._obj = obj;
                }

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public int Item1 => this._obj.item1;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 1)]
                [DebuggerNonUserCode]
                public FSharpOption<int> Item2 => this._obj.item2;

                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2, 2)]
                [DebuggerNonUserCode]
                public int Item3 => this._obj.item3;
            }

            [SpecialName]
            internal partial class dm { // Debug proxy for CallIoAddress
                /// <summary>
                /// The CallIoAddress being shown, set by the constructor the debugger calls.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal IoAddressOwner.CallIoAddress _obj;

                [DynamicDependency(
                    DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(IoAddressOwner))]
                [DebuggerNonUserCode]
                public dm(IoAddressOwner.CallIoAddress obj) {
                    this._obj = obj;
                }

                /// <summary>
                /// Mirrors CallIoAddress.Item1 with the mapping (case 3, position 0).
                /// </summary>
                [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
                [DebuggerNonUserCode]
                public int Item1 => this._obj.item1;
            }
        }

        internal sealed partial class ExpressionOrigin : IEquatable<ExpressionOrigin>, IStructuralEquatable, IComparable<ExpressionOrigin>, IComparable, IStructuralComparable {
            /// <summary>
            /// Checks the cheap fields first: SystemIndex as an int, then FlowIndex with F# generic
            /// equality, under which None equals None and Some 3 equals Some 3, but None differs
            /// from Some 0. Only when both match does cyh decide the result; a null argument gives
            /// false.
            /// </summary>
            public bool Equals(ExpressionOrigin obj) {
                if (this != null) {
                    if (obj != null) {
                        if (this.SystemIndex == obj.SystemIndex) {
                            if (Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Core.FSharpOption<int>>(this.FlowIndex, obj.FlowIndex)) 
                            return cyh(this, obj, null);
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return (obj == null);
            }

            /// <summary>
            /// Any argument that is not an ExpressionOrigin, null included, gives false; all others
            /// go through the typed Equals.
            /// </summary>
            public sealed override bool Equals(object obj) {
                ExpressionOrigin expressionOrigin;
                if ((expressionOrigin = obj as ExpressionOrigin) != null) 
                return this.Equals(expressionOrigin);
                return false;
            }
        }
    }
}
