/*
 * Equality, ordering and hashing for three value types: a token type `Tok`, a five-case tag-only
 * union naming an operand kind (bool, int, float, string, or not checked), and a record that ties
 * a reference string and an origin string to a scope key and a first and last `Tok`. Each
 * object-typed `Equals` or `CompareTo` overload forwards to a typed overload of the same type.
 * `StandaloneReference` builds its equality, hashing and ordering on top of `Tok`'s, so any change
 * to how `Tok` compares flows into it. Ordering is lexicographic over fields in declaration order,
 * while the record's hash folds its fields in reverse order.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    internal sealed partial class Tok : global::System.IEquatable<Tok>, global::System.Collections.IStructuralEquatable, global::System.IComparable<Tok>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Delegates to the comparer overload with F#'s generic equality comparer, so plain hashing
        /// and structural hashing of a `Tok` give the same value.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the six fields in a fixed order (`duo`, `dup`, `duq`, `dur`, `dus`, `dut`) and
        /// returns false at the first mismatch, so later fields are read only when every earlier
        /// one matched.
        /// </summary>
        internal bool Equals(Tok obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Static `string.Equals` is ordinal and null-tolerant: two null strings count
                    // as equal, and a null never equals a non-null.
                    if (string.Equals(duo, obj.duo))
                    {
                        if (string.Equals(dup, obj.dup))
                        {
                            // The remaining four fields are compared with `==`, not through the
                            // comparer.
                            if (duq == obj.duq)
                            {
                                if (dur == obj.dur)
                                {
                                    if (dus == obj.dus)
                                    {
                                        return dut == obj.dut;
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

            return !((object)obj != null);
        }

        /// <summary>
        /// Entry point for `IStructuralEquatable`; an argument that is null or not a `Tok` gives
        /// false before any field is read.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            Tok tok = this;
            if (obj is Tok tok2)
            {
                return tok.Equals(tok2, comp);
            }

            return false;
        }

        /// <summary>
        /// Checks the same fields in the same order as the comparer overload. Keep the two bodies
        /// in step when a field is added, or plain and structural equality will disagree, and so
        /// will hashing and dictionary lookups.
        /// </summary>
        public bool Equals(Tok obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(duo, obj.duo))
                    {
                        if (string.Equals(dup, obj.dup))
                        {
                            if (duq == obj.duq)
                            {
                                if (dur == obj.dur)
                                {
                                    if (dus == obj.dus)
                                    {
                                        return dut == obj.dut;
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

            return !((object)obj != null);
        }

        /// <summary>
        /// A null argument or one of another type yields false; otherwise this forwards to the
        /// typed overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Tok obj2)
            {
                return Equals(obj2);
            }

            return false;
        }
    }

    /// <summary>
    /// Five-case union with no case data: each value is fully described by its integer tag, and
    /// equality, ordering and hashing all reduce to that tag.
    /// </summary>
    [global::System.Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class GuardArithmeticType : global::System.IEquatable<GuardArithmeticType>, global::System.Collections.IStructuralEquatable, global::System.IComparable<GuardArithmeticType>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Holds 0 to 4, one value per case in declaration order (bool, int, float, string, not
        /// checked). Every comparison, equality test and hash in this type reads only this field.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Cached instances, one per case. The case properties return these, so asking for a case
        /// never allocates.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardArithmeticType _unique_BoolOperand = new(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardArithmeticType _unique_IntOperand = new(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardArithmeticType _unique_FloatOperand = new(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardArithmeticType _unique_StringOperand = new(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardArithmeticType _unique_NotChecked = new(4);

        /// <summary>
        /// Stores the tag with no range check; an instance built with a value outside 0 to 4 would
        /// match none of the `Is*` properties.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GuardArithmeticType))]
        [DebuggerNonUserCode]
        internal GuardArithmeticType(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Returns the shared tag-0 instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        internal static GuardArithmeticType BoolOperand => _unique_BoolOperand;

        /// <summary>
        /// Tests the tag rather than the reference, so any instance with tag 0 answers true, not
        /// only the cached one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsBoolOperand
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }

        /// <summary>
        /// Returns the shared tag-1 instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        internal static GuardArithmeticType IntOperand => _unique_IntOperand;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsIntOperand
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        /// <summary>
        /// Returns the shared tag-2 instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        internal static GuardArithmeticType FloatOperand => _unique_FloatOperand;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsFloatOperand
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        /// <summary>
        /// Returns the shared tag-3 instance.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        internal static GuardArithmeticType StringOperand => _unique_StringOperand;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsStringOperand
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 3;
            }
        }

        /// <summary>
        /// Tag 4, the highest, so this case sorts after every operand kind.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        internal static GuardArithmeticType NotChecked => _unique_NotChecked;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsNotChecked
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 4;
            }
        }

        /// <summary>
        /// Read-only view of `_tag`; every `Is*` property compares against it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }

        /// <summary>
        /// Text shown by the debugger through `DebuggerDisplay`, produced by F#'s structured `%A`
        /// formatting with a width and precision of 0.8.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<GuardArithmeticType, string>, global::Microsoft.FSharp.Core.Unit, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Uses F#'s `%+A` structured formatting, which renders the value by its case name.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<GuardArithmeticType, string>, global::Microsoft.FSharp.Core.Unit, string, string, GuardArithmeticType>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag, so cases sort in declaration order. For example, `IntOperand` (1) against
        /// `StringOperand` (3) returns 1 - 3 = -2. A null argument sorts before any instance,
        /// giving 1. For tags 0 to 4 the subtraction cannot overflow.
        /// </summary>
        public int CompareTo(GuardArithmeticType obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    if (tag == tag2)
                    {
                        return 0;
                    }

                    return tag - tag2;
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
        /// Casts first, so an argument that is not a `GuardArithmeticType` throws
        /// `InvalidCastException`, while null passes the cast and compares as described for the
        /// typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((GuardArithmeticType)obj);
        }

        /// <summary>
        /// The cases carry no contents for a comparer to act on, so the result matches the typed
        /// `CompareTo`.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast runs before the null tests, so a foreign type throws here, while null is
            // let through to return 1.
            GuardArithmeticType guardArithmeticType = (GuardArithmeticType)obj;
            if (this != null)
            {
                if ((GuardArithmeticType?)obj != null)
                {
                    int tag = _tag;
                    int tag2 = guardArithmeticType._tag;
                    if (tag == tag2)
                    {
                        return 0;
                    }

                    return tag - tag2;
                }

                return 1;
            }

            if ((GuardArithmeticType?)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// The hash is the tag itself, 0 to 4, so equal cases always hash alike.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                return _tag;
            }

            return 0;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Two values are equal exactly when their tags match; the comparer has nothing else to
        /// inspect.
        /// </summary>
        internal bool Equals(GuardArithmeticType obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    return tag == tag2;
                }

                return false;
            }

            return !((object)obj != null);
        }

        /// <summary>
        /// A null argument or another type gives false; otherwise this forwards to the typed
        /// comparer overload.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            GuardArithmeticType guardArithmeticType = this;
            if (obj is GuardArithmeticType guardArithmeticType2)
            {
                return guardArithmeticType.Equals(guardArithmeticType2, comp);
            }

            return false;
        }

        /// <summary>
        /// Same tag test as the comparer overload, used by `IEquatable` and by `Equals(object)`.
        /// </summary>
        public bool Equals(GuardArithmeticType obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = _tag;
                    int tag2 = obj._tag;
                    return tag == tag2;
                }

                return false;
            }

            return !((object)obj != null);
        }

        public override bool Equals(object obj)
        {
            if (obj is GuardArithmeticType obj2)
            {
                return Equals(obj2);
            }

            return false;
        }
    }

    /// <summary>
    /// Record pairing a scope key with two strings and two `Tok`s, exposed through read-only
    /// properties. Equality, hashing and ordering cover all five fields, so two records match only
    /// if their first and last tokens match as well.
    /// </summary>
    [global::System.Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
    internal sealed class StandaloneReference : global::System.IEquatable<StandaloneReference>, global::System.Collections.IStructuralEquatable, global::System.IComparable<StandaloneReference>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// An integer plus an optional integer. This is the first key in the ordering, and its
        /// first element is compared numerically before the optional part.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tuple<int, FSharpOption<int>> _scopeKey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _reference;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _origin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tok _firstToken;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal Tok _lastToken;

        /// <summary>
        /// Stores each argument as given, with no null checks; later comparisons call methods on
        /// the two tokens, so they are expected to be non-null.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StandaloneReference))]
        internal StandaloneReference(Tuple<int, FSharpOption<int>> scopeKey, string reference, string origin, Tok firstToken, Tok lastToken)
        {
            _scopeKey = scopeKey;
            _reference = reference;
            _origin = origin;
            _firstToken = firstToken;
            _lastToken = lastToken;
        }

        /// <summary>
        /// Field 0 of the record, the scope key.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        [DebuggerNonUserCode]
        internal Tuple<int, FSharpOption<int>> ScopeKey => _scopeKey;

        /// <summary>
        /// Field 1 of the record, the reference string.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        [DebuggerNonUserCode]
        internal string Reference => _reference;

        /// <summary>
        /// Field 2 of the record, the origin string.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        [DebuggerNonUserCode]
        internal string Origin => _origin;

        /// <summary>
        /// Field 3 of the record, the first token.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        [DebuggerNonUserCode]
        internal Tok FirstToken => _firstToken;

        /// <summary>
        /// Field 4 of the record, the last token.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        [DebuggerNonUserCode]
        internal Tok LastToken => _lastToken;

        /// <summary>
        /// F# `%+A` structured formatting of the whole record, fields included.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<StandaloneReference, string>, global::Microsoft.FSharp.Core.Unit, string, string, StandaloneReference>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Lexicographic order: scope key, then reference, then origin, then first token, then last
        /// token. The first nonzero result is returned. For example, with equal scope keys (3,
        /// None) and references "a" and "b", the ordinal compare is negative and that value is
        /// returned without looking at the origin or tokens.
        /// </summary>
        public int CompareTo(StandaloneReference obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    Tuple<int, FSharpOption<int>> tuple = _scopeKey;
                    Tuple<int, FSharpOption<int>> tuple2 = obj._scopeKey;
                    int item = tuple.Item1;
                    FSharpOption<int> item2 = tuple.Item2;
                    int item3 = tuple2.Item1;
                    FSharpOption<int> item4 = tuple2.Item2;
                    // The scope key's integer part decides first. Only on a tie is the optional
                    // part compared, through F#'s generic comparer.
                    int num = Operators.Compare(item, item3);
                    int num2 = ((num != 0) ? num : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, item2, item4));
                    int num3 = num2;
                    if (num3 < 0)
                    {
                        return num3;
                    }

                    if (num3 > 0)
                    {
                        return num3;
                    }

                    genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // Ordinal comparison by character code, not culture-aware. A null string sorts
                    // before any non-null string, and two nulls tie.
                    item = string.CompareOrdinal(_reference, obj._reference);
                    if (item < 0)
                    {
                        return item;
                    }

                    if (item > 0)
                    {
                        return item;
                    }

                    genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    item3 = string.CompareOrdinal(_origin, obj._origin);
                    if (item3 < 0)
                    {
                        return item3;
                    }

                    if (item3 > 0)
                    {
                        return item3;
                    }

                    genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    Tok obj2 = _firstToken;
                    Tok obj3 = obj._firstToken;
                    // Structural comparison is called on this record's token, so `_firstToken`
                    // must be non-null here; on a tie, the last tokens decide.
                    num = obj2.CompareTo((object)obj3, genericComparer);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    obj2 = _lastToken;
                    obj3 = obj._lastToken;
                    return obj2.CompareTo((object)obj3, genericComparer);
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
        /// Casts, so a non-`StandaloneReference` throws `InvalidCastException`; null passes the
        /// cast and sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((StandaloneReference)obj);
        }

        /// <summary>
        /// Same field order as the typed overload, but the caller's comparer is used for the
        /// optional scope element and for both token comparisons, where the typed overload always
        /// uses F#'s generic comparer.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast happens before the null checks, so a foreign type throws rather than
            // comparing.
            StandaloneReference standaloneReference = (StandaloneReference)obj;
            if (this != null)
            {
                if ((StandaloneReference?)obj != null)
                {
                    Tuple<int, FSharpOption<int>> tuple = _scopeKey;
                    Tuple<int, FSharpOption<int>> tuple2 = standaloneReference._scopeKey;
                    int item = tuple.Item1;
                    FSharpOption<int> item2 = tuple.Item2;
                    int item3 = tuple2.Item1;
                    FSharpOption<int> item4 = tuple2.Item2;
                    int num = Operators.Compare(item, item3);
                    int num2 = ((num != 0) ? num : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, item2, item4));
                    int num3 = num2;
                    if (num3 < 0)
                    {
                        return num3;
                    }

                    if (num3 > 0)
                    {
                        return num3;
                    }

                    item = string.CompareOrdinal(_reference, standaloneReference._reference);
                    if (item < 0)
                    {
                        return item;
                    }

                    if (item > 0)
                    {
                        return item;
                    }

                    item3 = string.CompareOrdinal(_origin, standaloneReference._origin);
                    if (item3 < 0)
                    {
                        return item3;
                    }

                    if (item3 > 0)
                    {
                        return item3;
                    }

                    Tok obj2 = _firstToken;
                    Tok obj3 = standaloneReference._firstToken;
                    num = obj2.CompareTo((object)obj3, comp);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    obj2 = _lastToken;
                    obj3 = standaloneReference._lastToken;
                    return obj2.CompareTo((object)obj3, comp);
                }

                return 1;
            }

            if ((StandaloneReference?)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds the fields in reverse order: last token, first token, origin, reference, then
        /// scope key. Each step adds a fixed constant, the field's hash, and (num &lt;&lt; 6) +
        /// (num &gt;&gt; 2) of the running value, so field order changes the result. Since num
        /// starts at 0, the first step gives the constant plus the last token's hash.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (_lastToken.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (_firstToken.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // A null origin or reference contributes 0 instead of throwing.
                num = -1640531527 + ((_origin != null) ? _origin.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                num = -1640531527 + ((_reference != null) ? _reference.GetHashCode() : 0) + ((num << 6) + (num >> 2));
                // (x << 5) + x equals 33x, so an integer part of 2 gives 66. That is XORed with
                // the comparer's hash of the optional part before being mixed in.
                num = -1640531527 + (((_scopeKey.Item1 << 5) + _scopeKey.Item1 ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, _scopeKey.Item2)) + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        /// <summary>
        /// Uses F#'s generic equality comparer so the default hash agrees with the structural
        /// `Equals` path used by F# collections.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the scope key's integer part with `==` and its optional part through the
        /// comparer. Then the two strings are compared ordinally, then the first and last tokens
        /// through `Tok`'s comparer-taking `Equals`, stopping at the first mismatch.
        /// </summary>
        internal bool Equals(StandaloneReference obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    Tuple<int, FSharpOption<int>> tuple = _scopeKey;
                    Tuple<int, FSharpOption<int>> tuple2 = obj._scopeKey;
                    int item = tuple.Item1;
                    FSharpOption<int> item2 = tuple.Item2;
                    int item3 = tuple2.Item1;
                    FSharpOption<int> item4 = tuple2.Item2;
                    bool flag;
                    if (item == item3)
                    {
                        flag = LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, item2, item4);
                    }
                    else
                    {
                        flag = false;
                    }

                    if (flag && string.Equals(_reference, obj._reference) && string.Equals(_origin, obj._origin))
                    {
                        Tok tok = _firstToken;
                        Tok obj2 = obj._firstToken;
                        if (tok.Equals(obj2, comp))
                        {
                            tok = _lastToken;
                            obj2 = obj._lastToken;
                            return tok.Equals(obj2, comp);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return !((object)obj != null);
        }

        /// <summary>
        /// A null argument or another type yields false; otherwise this forwards to the typed
        /// comparer overload.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            StandaloneReference standaloneReference = this;
            if (obj is StandaloneReference standaloneReference2)
            {
                return standaloneReference.Equals(standaloneReference2, comp);
            }

            return false;
        }

        /// <summary>
        /// Checks the same five fields in the same order as the comparer overload. The scope key is
        /// compared as a whole tuple with F# generic equality, and the tokens with
        /// `Tok.Equals(Tok)`.
        /// </summary>
        public bool Equals(StandaloneReference obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(_scopeKey, obj._scopeKey) && string.Equals(_reference, obj._reference) && string.Equals(_origin, obj._origin) && _firstToken.Equals(obj._firstToken))
                    {
                        return _lastToken.Equals(obj._lastToken);
                    }

                    return false;
                }

                return false;
            }

            return !((object)obj != null);
        }

        /// <summary>
        /// A null argument or another type yields false; otherwise this forwards to the typed
        /// overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is StandaloneReference obj2)
            {
                return Equals(obj2);
            }

            return false;
        }
    }
}
