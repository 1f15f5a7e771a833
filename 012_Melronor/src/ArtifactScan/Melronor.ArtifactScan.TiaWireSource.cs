/*
 * Provides structural equality for a part-spec record and a three-case wire-source value: a shared
 * power-rail case, an identifier case holding a uid, and a pin case holding a uid and a pin name.
 * For the wire source, equality, hashing and ordering all first look at a case tag (power rail 0,
 * identifier 1, pin 2) and then at that case's fields, so the three agree with each other. Only
 * the part-spec equality and hash pass caller-supplied comparers on to nested values; the
 * wire-source members accept a comparer but never use it. The wire-source cases hold only readonly
 * fields, so their hashes stay stable while they sit in sets or maps.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        internal sealed partial class TiaPartSpec : IEquatable<TiaPartSpec>, IStructuralEquatable, IComparable<TiaPartSpec>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Hashes with a caller-supplied comparer by handing the work to the shared vendor
            /// helper. Whatever that helper hashes must agree with the fields Equals compares, so
            /// that equal specs always produce equal hashes.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return ArtifactScanVendor.GetTiaPartSpecHashCode(comp, this, null);
                }

                return 0;
            }

            public sealed override int GetHashCode()
            {
                // The parameterless hash calls the comparer overload with the F# generic equality
                // comparer, so both hash entry points give the same value for the default
                // comparer.
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares fields in a fixed order: Number, then Name2, Aliases, Family, Article,
            /// Revision and Suffix. The first mismatch returns false without checking the rest.
            /// Aliases and Suffix go through the supplied comparer, so any nested structure follows
            /// that comparer's rules. The string fields use ordinal string.Equals, where two nulls
            /// count as equal.
            /// </summary>
            internal bool Equals(TiaPartSpec obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (Number == obj.Number)
                        {
                            if (string.Equals(Name2, obj.Name2))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Aliases, obj.Aliases))
                                {
                                    if (string.Equals(Family, obj.Family))
                                    {
                                        if (string.Equals(Article, obj.Article))
                                        {
                                            if (string.Equals(Revision, obj.Revision))
                                            {
                                                return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Suffix, obj.Suffix);
                                            }

                                            return false;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return !(obj != null);
            }

            /// <summary>
            /// Non-generic structural entry point. An argument that is not a TiaPartSpec, including
            /// null, is unequal; otherwise the call goes to the typed overload with the same
            /// comparer.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is TiaPartSpec obj2)
                {
                    return Equals(obj2, comp);
                }

                return false;
            }

            /// <summary>
            /// Uses the same field order as the comparer overload, but Aliases and Suffix use the
            /// F# core's equivalence-relation equality instead of a caller's comparer. This is the
            /// path taken by IEquatable consumers such as Dictionary keys with the default
            /// comparer.
            /// </summary>
            public bool Equals(TiaPartSpec obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (Number == obj.Number)
                        {
                            if (string.Equals(Name2, obj.Name2))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Aliases, obj.Aliases))
                                {
                                    if (string.Equals(Family, obj.Family))
                                    {
                                        if (string.Equals(Article, obj.Article))
                                        {
                                            if (string.Equals(Revision, obj.Revision))
                                            {
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Suffix, obj.Suffix);
                                            }

                                            return false;
                                        }

                                        return false;
                                    }

                                    return false;
                                }

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return !(obj != null);
            }

            /// <summary>
            /// Object override: a null or differently typed argument gives false, so a TiaPartSpec
            /// never equals a value of another type.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is TiaPartSpec obj2)
                {
                    return Equals(obj2);
                }

                return false;
            }
        }

        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        internal abstract partial class TiaWireSrc : IEquatable<TiaWireSrc>, IStructuralEquatable, IComparable<TiaWireSrc>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The single shared power-rail instance. The case has no fields, so every use of
            /// WPowerrail returns this one object, and it is equal to itself by reference as well
            /// as structurally.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly TiaWireSrc _unique_WPowerrail = new _WPowerrail();

            /// <summary>
            /// The base constructor is internal, so only the nested case classes derive from it.
            /// The DynamicDependency attribute keeps the fields, nested types and properties of
            /// TiaWireSrc from being removed by trimming.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaWireSrc))]
            [DebuggerNonUserCode]
            internal TiaWireSrc()
            {
            }

            /// <summary>
            /// Accessor for the power-rail case; it returns the shared instance and never
            /// allocates.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static TiaWireSrc WPowerrail
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                [DebuggerNonUserCode]
                get
                {
                    return _unique_WPowerrail;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsWPowerrail
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is _WPowerrail;
                }
            }

            /// <summary>
            /// Builds an identifier source. Each call allocates a new object, but two with the same
            /// uid are equal and hash alike.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            internal static TiaWireSrc NewWIdent(int _uid)
            {
                return new WIdent(_uid);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsWIdent
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is WIdent;
                }
            }

            /// <summary>
            /// Builds a pin source from a uid and a pin name. The pin string is stored as given; a
            /// null pin is accepted, and two null pins count as equal.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            internal static TiaWireSrc NewWPin(int _uid, string _pin)
            {
                return new WPin(_uid, _pin);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsWPin
            {
                [DebuggerNonUserCode]
                get
                {
                    return this is WPin;
                }
            }

            /// <summary>
            /// Case number used by ordering and hashing: pin 2, identifier 1, anything else 0.
            /// Adding a case means updating this chain and the matching inline chains in CompareTo,
            /// GetHashCode and Equals.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    if (this is WPin)
                    {
                        return 2;
                    }

                    if (this is WIdent)
                    {
                        return 1;
                    }

                    return 0;
                }
            }

            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                // Debugger text, produced with F# structured printing. The flags in this format
                // string affect only this debug rendering, not ToString.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TiaWireSrc, string>>(new PrintfFormat<FSharpFunc<TiaWireSrc, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                // Uses F# %A structured printing, so the output shows the case name followed by
                // its fields.
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<TiaWireSrc, string>>(new PrintfFormat<FSharpFunc<TiaWireSrc, string>, Unit, string, string, TiaWireSrc>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders first by case tag, so power rail &lt; identifier &lt; pin. Within a case,
            /// identifiers order by uid, and pins by uid and then by ordinal pin name. Example:
            /// WIdent(7) against WPin(1,"A") gives 1 - 2 = -1, whatever the uids. WPin(3,"A")
            /// against WPin(3,"B") ties on uid, then CompareOrdinal returns a negative number. A
            /// null argument sorts before any value, so the result is 1.
            /// </summary>
            public int CompareTo(TiaWireSrc obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = ((!(this is WPin)) ? ((!(this is WIdent)) ? 0 : 1) : 2);
                        int num2 = ((!(obj is WPin)) ? ((!(obj is WIdent)) ? 0 : 1) : 2);
                        if (num == num2)
                        {
                            TiaWireSrc tiaWireSrc = this;
                            if (!(tiaWireSrc is WIdent))
                            {
                                if (!(tiaWireSrc is WPin))
                                {
                                    // Both sides are power rail, which has no fields, so they are
                                    // equal.
                                    return 0;
                                }

                                WPin wPin = (WPin)this;
                                WPin wPin2 = (WPin)obj;
                                // Takes the sign as (greater) minus (less), giving -1, 0 or 1. A
                                // plain subtraction could overflow: for example, 2147483647 - (-1)
                                // would wrap to a negative number.
                                int num3 = ((wPin._uid > wPin2._uid) ? 1 : 0) - ((wPin._uid < wPin2._uid) ? 1 : 0);
                                if (num3 < 0)
                                {
                                    return num3;
                                }

                                if (num3 > 0)
                                {
                                    return num3;
                                }

                                // Pin names compare by UTF-16 code unit, not by culture; a null
                                // pin sorts before any non-null one.
                                return string.CompareOrdinal(wPin._pin, wPin2._pin);
                            }

                            WIdent wIdent = (WIdent)this;
                            WIdent wIdent2 = (WIdent)obj;
                            int num4 = wIdent._uid;
                            int num5 = wIdent2._uid;
                            return ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
                        }

                        // The cases differ, and tags differ by at most 2, so this subtraction
                        // cannot overflow.
                        return num - num2;
                    }

                    return 1;
                }

                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }

            public int CompareTo(object obj)
            {
                // The non-generic path casts directly, so an argument of another type throws
                // InvalidCastException rather than returning a result. Null passes the cast and is
                // handled as in the typed overload.
                return CompareTo((TiaWireSrc)obj);
            }

            /// <summary>
            /// Structural comparison reached through IStructuralComparable. The supplied comparer
            /// is not consulted, because every field is an int or a string compared ordinally, so
            /// the result matches CompareTo(TiaWireSrc).
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                // Same direct cast as the non-generic overload, with the same exception for a
                // foreign type.
                TiaWireSrc tiaWireSrc = (TiaWireSrc)obj;
                if (this != null)
                {
                    if ((TiaWireSrc)obj != null)
                    {
                        int num = ((!(this is WPin)) ? ((!(this is WIdent)) ? 0 : 1) : 2);
                        int num2 = ((!(tiaWireSrc is WPin)) ? ((!(tiaWireSrc is WIdent)) ? 0 : 1) : 2);
                        if (num == num2)
                        {
                            TiaWireSrc tiaWireSrc2 = this;
                            if (!(tiaWireSrc2 is WIdent))
                            {
                                if (!(tiaWireSrc2 is WPin))
                                {
                                    return 0;
                                }

                                WPin wPin = (WPin)this;
                                WPin wPin2 = (WPin)tiaWireSrc;
                                int num3 = wPin._uid;
                                int num4 = wPin2._uid;
                                int num5 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
                                if (num5 < 0)
                                {
                                    return num5;
                                }

                                if (num5 > 0)
                                {
                                    return num5;
                                }

                                return string.CompareOrdinal(wPin._pin, wPin2._pin);
                            }

                            WIdent wIdent = (WIdent)this;
                            WIdent wIdent2 = (WIdent)tiaWireSrc;
                            int num6 = wIdent._uid;
                            int num7 = wIdent2._uid;
                            return ((num6 > num7) ? 1 : 0) - ((num6 < num7) ? 1 : 0);
                        }

                        return num - num2;
                    }

                    return 1;
                }

                if ((TiaWireSrc)obj != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Seeds with the case tag, then folds in each field using the constant -1640531527 and
            /// the mix term (h &lt;&lt; 6) + (h &gt;&gt; 2). Worked for WIdent(5): seed 1 gives a
            /// mix term of 64 + 0 = 64, so the hash is -1640531527 + 5 + 64 = -1640531458. The
            /// comparer is ignored, matching Equals, which also ignores it.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    TiaWireSrc tiaWireSrc = this;
                    if (!(tiaWireSrc is WIdent))
                    {
                        if (!(tiaWireSrc is WPin))
                        {
                            // Power rail has no fields, so its hash is just its tag, 0.
                            return (!(this is WPin)) ? ((!(this is WIdent)) ? 0 : 1) : 2;
                        }

                        WPin wPin = (WPin)this;
                        num = 2;
                        // Pins fold in the pin's hash before the uid, and a null pin contributes
                        // 0. Starting from tag 2, the first mix term is 128 + 0 = 128; the uid is
                        // then added with a second mix of that intermediate value.
                        num = -1640531527 + (((wPin._pin != null) ? wPin._pin.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                        return -1640531527 + (wPin._uid + ((num << 6) + (num >> 2)));
                    }

                    WIdent wIdent = (WIdent)this;
                    num = 1;
                    return -1640531527 + (wIdent._uid + ((num << 6) + (num >> 2)));
                }

                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Equality uses the same case-then-field dispatch as CompareTo, so two values are
            /// equal exactly when CompareTo returns 0. Identifiers need equal uids; pins need equal
            /// uids and ordinal-equal pin names. The comparer is not used.
            /// </summary>
            internal bool Equals(TiaWireSrc obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = ((!(this is WPin)) ? ((!(this is WIdent)) ? 0 : 1) : 2);
                        int num2 = ((!(obj is WPin)) ? ((!(obj is WIdent)) ? 0 : 1) : 2);
                        if (num == num2)
                        {
                            TiaWireSrc tiaWireSrc = this;
                            if (!(tiaWireSrc is WIdent))
                            {
                                if (!(tiaWireSrc is WPin))
                                {
                                    // Tag 0 on both sides means power rail, which carries no data,
                                    // so any two power-rail values are equal.
                                    return true;
                                }

                                WPin wPin = (WPin)this;
                                WPin wPin2 = (WPin)obj;
                                if (wPin._uid == wPin2._uid)
                                {
                                    return string.Equals(wPin._pin, wPin2._pin);
                                }

                                return false;
                            }

                            WIdent wIdent = (WIdent)this;
                            WIdent wIdent2 = (WIdent)obj;
                            return wIdent._uid == wIdent2._uid;
                        }

                        return false;
                    }

                    return false;
                }

                return !(obj != null);
            }

            /// <summary>
            /// Any argument that is not a TiaWireSrc, including null, is unequal. The comparer is
            /// passed on, but the typed overload ignores it.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                TiaWireSrc self = this;
                if (obj is TiaWireSrc obj2)
                {
                    return self.Equals(obj2, comp);
                }

                return false;
            }

            /// <summary>
            /// IEquatable path with the same logic as the comparer overload. Keeping the two in
            /// step lets hashed collections and F# structural equality agree.
            /// </summary>
            public bool Equals(TiaWireSrc obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = ((!(this is WPin)) ? ((!(this is WIdent)) ? 0 : 1) : 2);
                        int num2 = ((!(obj is WPin)) ? ((!(obj is WIdent)) ? 0 : 1) : 2);
                        if (num == num2)
                        {
                            TiaWireSrc tiaWireSrc = this;
                            if (!(tiaWireSrc is WIdent))
                            {
                                if (!(tiaWireSrc is WPin))
                                {
                                    return true;
                                }

                                WPin wPin = (WPin)this;
                                WPin wPin2 = (WPin)obj;
                                if (wPin._uid == wPin2._uid)
                                {
                                    return string.Equals(wPin._pin, wPin2._pin);
                                }

                                return false;
                            }

                            WIdent wIdent = (WIdent)this;
                            WIdent wIdent2 = (WIdent)obj;
                            return wIdent._uid == wIdent2._uid;
                        }

                        return false;
                    }

                    return false;
                }

                return !(obj != null);
            }

            /// <summary>
            /// Object override: a null or differently typed argument gives false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                if (obj is TiaWireSrc obj2)
                {
                    return Equals(obj2);
                }

                return false;
            }

            /// <summary>
            /// Case class for the power rail. It holds no fields; the WPowerrail accessor hands out
            /// the shared instance rather than new ones.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(WPowerrailDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class _WPowerrail : TiaWireSrc
            {
                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaWireSrc))]
                [DebuggerNonUserCode]
                internal _WPowerrail()
                {
                }
            }

            /// <summary>
            /// Identifier case: a single readonly uid, set once in the constructor.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(WIdentDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class WIdent : TiaWireSrc
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int _uid;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaWireSrc))]
                [DebuggerNonUserCode]
                internal WIdent(int _uid)
                {
                    this._uid = _uid;
                }

                /// <summary>
                /// Read-only accessor that exposes the uid outside the case class.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                internal int uid
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _uid;
                    }
                }
            }

            /// <summary>
            /// Pin case: a uid and a pin name, both readonly. Equality, ordering and hashing all
            /// use both fields.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(WPinDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class WPin : TiaWireSrc
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int _uid;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string _pin;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaWireSrc))]
                [DebuggerNonUserCode]
                internal WPin(int _uid, string _pin)
                {
                    this._uid = _uid;
                    this._pin = _pin;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                internal int uid
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _uid;
                    }
                }

                /// <summary>
                /// Read-only accessor for the pin name; it may be null if the pin was built with
                /// null.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
                [DebuggerNonUserCode]
                internal string pin
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _pin;
                    }
                }
            }

            /// <summary>
            /// Debugger proxy for the power rail; it only holds the wrapped value, since the case
            /// has no fields to show.
            /// </summary>
            [SpecialName]
            internal class WPowerrailDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal _WPowerrail _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaWireSrc))]
                [DebuggerNonUserCode]
                public WPowerrailDebugView(_WPowerrail obj)
                {
                    _obj = obj;
                }
            }

            /// <summary>
            /// Debugger proxy that shows the identifier's uid in place of the hidden backing field.
            /// </summary>
            [SpecialName]
            internal class WIdentDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal WIdent _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaWireSrc))]
                [DebuggerNonUserCode]
                public WIdentDebugView(WIdent obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public int uid
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj._uid;
                    }
                }
            }

            [SpecialName]
            internal partial class WPinDebugView
            {
                /// <summary>
                /// The wrapped pin value that this debugger proxy reads; the field itself is hidden
                /// in debugger windows.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal WPin _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(TiaWireSrc))]
                [DebuggerNonUserCode]
                public WPinDebugView(WPin obj)
                {
                    _obj = obj;
                }
            }
        }
    }
}
