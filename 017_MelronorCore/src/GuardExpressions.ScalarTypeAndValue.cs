/*
 * Gives guard-expression tokens, a four-case scalar type tag and a four-case tagged value their
 * structural equality, hashing and ordering, plus the helper comparers they hand off to once the
 * leading fields tie. Token orders by kind, then text, both ordinal, and passes ties to eqr, which
 * walks the start and end positions. ScalarType orders, hashes and compares by its case tag alone.
 * Value checks case tags first and, for equal tags, compares payloads through equ, either directly
 * or through eqt with FSharp.Core's generic comparer. The object-typed overloads cast or type-test
 * and then forward to the typed ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class GuardExpressions
{
    public sealed partial class Token : IEquatable<GuardExpressions.Token>, IStructuralEquatable, IComparable<GuardExpressions.Token>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Orders tokens by Kind, then by Text, each with string.CompareOrdinal, so culture and
        /// case rules play no part ("B" sorts before "a"). Only when both tie does eqr decide,
        /// using the position fields. A null argument sorts first, so any token compared with null
        /// gets 1.
        /// </summary>
        public int CompareTo(GuardExpressions.Token obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    IComparer gencomp = LanguagePrimitives.GenericComparer;
                    // Example: Kind "ident" against "number" gives a negative result at the first
                    // differing character, and that result is returned without Text ever being
                    // read.
                    num = string.CompareOrdinal(Kind, obj.Kind);
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        gencomp = LanguagePrimitives.GenericComparer;
                        int num2 = string.CompareOrdinal(Text, obj.Text);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        else if (num2 > 0)
                        {
                            return num2;
                        }
                        else
                        {
                            // Kind and Text are equal here, so the result rests wholly on Line,
                            // Column, EndLine and EndColumn, in that order. Tokens equal in all
                            // six fields return 0, which agrees with Equals.
                            return eqr(this, obj, null);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public int CompareTo(object obj)
        {
            // The cast has no type test, so a non-Token argument throws InvalidCastException
            // instead of returning a value. A null argument casts to null and gets 1 from the
            // typed overload.
            return CompareTo((GuardExpressions.Token)obj);
        }

        /// <summary>
        /// Gives the same order as the typed overload. The comparer argument is never consulted,
        /// because Kind and Text use ordinal comparison and eqs forwards straight to eqr.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            GuardExpressions.Token tag = (GuardExpressions.Token)obj;
            if (this != null)
            {
                if ((GuardExpressions.Token)obj != null)
                {
                    int num = string.CompareOrdinal(Kind, tag.Kind);
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        int num2 = string.CompareOrdinal(Text, tag.Text);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        else if (num2 > 0)
                        {
                            return num2;
                        }
                        else
                        {
                            return eqs(this, tag, null);
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if ((GuardExpressions.Token)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Starts from 0 and folds each field in by adding the field, the running value shifted
        /// left 6 and the running value shifted right 2, plus a fixed constant. EndColumn goes in
        /// first and Kind last. The int fields are mixed in long arithmetic and then narrowed back
        /// to int. The comparer argument is not used.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // Worked step: with EndColumn 7 and num still 0, both shifts give 0, so num
                // becomes the constant plus 7.
                num = -1640531527 + (int)((long)EndColumn + ((long)num << 6) + ((long)num >> 2));
                num = -1640531527 + (int)((long)EndLine + ((long)num << 6) + ((long)num >> 2));
                num = -1640531527 + (int)((long)Column + ((long)num << 6) + ((long)num >> 2));
                num = -1640531527 + (int)((long)Line + ((long)num << 6) + ((long)num >> 2));
                // A null Text contributes 0. Text and Kind use their own string hash, so tokens
                // that are equal under Equals hash alike.
                num = -1640531527 + (((object)Text != null) ? ((object)Text).GetHashCode() : 0) + (int)((long)num << 6) + (num >> 2);
                num = -1640531527 + (((object)Kind != null) ? ((object)Kind).GetHashCode() : 0) + (int)((long)num << 6) + (num >> 2);
                return num;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Passes FSharp.Core's generic equality comparer, which the overload above ignores, so
        /// both overloads return the same hash.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Tokens are equal only when all six fields match. Kind and Text are compared with
        /// string.Equals (null equals null), then the four ints. The first mismatch returns false,
        /// and the comparer is not used. The same kind and text at another position is unequal, and
        /// it also compares non-zero in CompareTo.
        /// </summary>
        public bool Equals(GuardExpressions.Token obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(Kind, obj.Kind))
                    {
                        if (string.Equals(Text, obj.Text))
                        {
                            if (Line == obj.Line)
                            {
                                if (Column == obj.Column)
                                {
                                    if (EndLine == obj.EndLine)
                                    {
                                        return EndColumn == obj.EndColumn;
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
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// A type test with "as" turns a non-Token or null argument into false, so this never
        /// throws, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            GuardExpressions.Token num = this;
            GuardExpressions.Token tag = obj as GuardExpressions.Token;
            if (tag != null)
            {
                return num.Equals(tag, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Makes the same field-by-field check as the comparer overload, so IEquatable equality and
        /// structural equality always agree for tokens.
        /// </summary>
        public bool Equals(GuardExpressions.Token obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(Kind, obj.Kind))
                    {
                        if (string.Equals(Text, obj.Text))
                        {
                            if (Line == obj.Line)
                            {
                                if (Column == obj.Column)
                                {
                                    if (EndLine == obj.EndLine)
                                    {
                                        return EndColumn == obj.EndColumn;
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
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// A null or non-Token argument returns false; otherwise the typed Equals decides.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            GuardExpressions.Token tag = obj as GuardExpressions.Token;
            if (tag != null)
            {
                return Equals(tag);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// A payload-free, four-case tag, identified solely by _tag, whose values 0 to 3 match the Tags
    /// constants. Equality, hashing and ordering all read only that tag.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public sealed class ScalarType : IEquatable<GuardExpressions.ScalarType>, IStructuralEquatable, IComparable<GuardExpressions.ScalarType>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// These are the values Tag can return for the four shared instances; switch on Tag against
        /// these constants rather than on literal numbers.
        /// </summary>
        public static class Tags
        {
            public const int Bool = 0;
            public const int Int32 = 1;
            public const int Float32 = 2;
            public const int String = 3;
        }

        /// <summary>
        /// The case number, set once in the constructor. Every Is- property, comparison and hash is
        /// derived from it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Shared instances returned by the static case properties. Reusing them means cases are
        /// also reference-equal, though Equals checks only the tag, so another instance built with
        /// the same tag still counts as equal.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardExpressions.ScalarType _unique_Bool = new GuardExpressions.ScalarType(0);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardExpressions.ScalarType _unique_Int32 = new GuardExpressions.ScalarType(1);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardExpressions.ScalarType _unique_Float32 = new GuardExpressions.ScalarType(2);
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly GuardExpressions.ScalarType _unique_String = new GuardExpressions.ScalarType(3);
        /// <summary>
        /// The constructor stores whatever tag it is given, with no range check; the static fields
        /// above pass 0 through 3.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ScalarType))]
        [DebuggerNonUserCode]
        internal ScalarType(int _tag)
        {
            this._tag = _tag;
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static GuardExpressions.ScalarType Bool
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_Bool;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBool
        {
            [DebuggerNonUserCode]
            get
            {
                // Each Is- property tests Tag against one constant, so exactly one of the four is
                // true for any of the shared instances.
                return Tag == 0;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static GuardExpressions.ScalarType Int32
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_Int32;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInt32
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static GuardExpressions.ScalarType Float32
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_Float32;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsFloat32
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static GuardExpressions.ScalarType String
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get
            {
                return _unique_String;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsString
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 3;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // Exposes _tag, the same number used by CompareTo and GetHashCode.
                return _tag;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Builds the debugger display text with FSharp.Core's printf-style %A structured
            // formatter, using the + flag and 0.8 options. DebuggerDisplay on the type calls it.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GuardExpressions.ScalarType, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Formats this instance with FSharp.Core's structured %A printer and the + flag, so
            // the text comes from that formatter rather than from anything written here.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GuardExpressions.ScalarType, string>, Unit, string, string, GuardExpressions.ScalarType>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag difference, giving Bool &lt; Int32 &lt; Float32 &lt; String. Example:
        /// Int32 against String returns 1 - 3 = -2. Tags stay in 0 to 3, so the subtraction cannot
        /// overflow. A null argument gets 1.
        /// </summary>
        public int CompareTo(GuardExpressions.ScalarType obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = _tag;
                    int num2 = obj._tag;
                    if (num != num2)
                    {
                        return num - num2;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public int CompareTo(object obj)
        {
            return CompareTo((GuardExpressions.ScalarType)obj);
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-ScalarType argument. The comparer is
        /// unused, and the order is the same as in the typed overload.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            GuardExpressions.ScalarType tag = (GuardExpressions.ScalarType)obj;
            if (this != null)
            {
                if ((GuardExpressions.ScalarType)obj != null)
                {
                    int num = _tag;
                    int num2 = tag._tag;
                    if (num != num2)
                    {
                        return num - num2;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if ((GuardExpressions.ScalarType)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // The hash is the tag itself, 0 to 3, so Bool hashes to 0, the same value returned
                // for the null branch.
                return Tag;
            }
            else
            {
                return 0;
            }
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equality is tag equality alone. The comparer plays no part, since there is no payload to
        /// compare.
        /// </summary>
        public bool Equals(GuardExpressions.ScalarType obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = _tag;
                    int num2 = obj._tag;
                    return num == num2;
                }
                else
                {
                    return false;
                }
            }
            else if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// A null or non-ScalarType argument returns false rather than throwing.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            GuardExpressions.ScalarType num = this;
            GuardExpressions.ScalarType tag = obj as GuardExpressions.ScalarType;
            if (tag != null)
            {
                return num.Equals(tag, comp);
            }
            else
            {
                return false;
            }
        }

        public bool Equals(GuardExpressions.ScalarType obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = _tag;
                    int num2 = obj._tag;
                    return num == num2;
                }
                else
                {
                    return false;
                }
            }
            else if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public sealed override bool Equals(object obj)
        {
            GuardExpressions.ScalarType tag = obj as GuardExpressions.ScalarType;
            if (tag != null)
            {
                return Equals(tag);
            }
            else
            {
                return false;
            }
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public abstract partial class Value : IEquatable<GuardExpressions.Value>, IStructuralEquatable, IComparable<GuardExpressions.Value>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// The case number: 0 Boolean, 1 Integer, 2 Real, 3 Text. Equals, GetHashCode and equ cast
        /// this to the subclass chosen by Tag, so a case object built with a non-matching tag would
        /// make those casts throw InvalidCastException.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Value))]
        [DebuggerNonUserCode]
        internal Value(int _tag)
        {
            this._tag = _tag;
        }

        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GuardExpressions.Value.BooleanDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public partial class Boolean : Value
        {
            /// <summary>
            /// The Boolean case's payload. Hashing, both Equals overloads and equ read it directly.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly bool item;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static GuardExpressions.Value NewBoolean(bool item)
        {
            return new GuardExpressions.Value.Boolean(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsBoolean
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 0;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static GuardExpressions.Value NewInteger(long item)
        {
            return new GuardExpressions.Value.Integer(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInteger
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 1;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        public static GuardExpressions.Value NewReal(float item)
        {
            return new GuardExpressions.Value.Real(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsReal
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 2;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        public static GuardExpressions.Value NewText(string item)
        {
            return new GuardExpressions.Value.Text(item);
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsText
        {
            [DebuggerNonUserCode]
            get
            {
                return Tag == 3;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // Exposes _tag. Every switch in this class branches on it and then casts to the
                // matching case class.
                return _tag;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Builds the debugger display with FSharp.Core's %A formatter, using the + flag and
            // 0.8 options, as the type's DebuggerDisplay attribute requests.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GuardExpressions.Value, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public override string ToString()
        {
            // Formats the value through FSharp.Core's structured %A printer with the + flag; the
            // text depends on that formatter.
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<GuardExpressions.Value, string>, Unit, string, string, GuardExpressions.Value>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Handles null here (null sorts first). With both values present it calls eqt, which
        /// compares tags and then payloads using FSharp.Core's generic comparer.
        /// </summary>
        public int CompareTo(GuardExpressions.Value obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return eqt(this, obj, null);
                }
                else
                {
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for a non-Value argument; a null argument gets
            // 1.
            return CompareTo((GuardExpressions.Value)obj);
        }

        /// <summary>
        /// The given comparer is passed on to equ, which uses it for the Boolean, Integer and Real
        /// payloads. Text payloads are still compared ordinally, whatever comparer is supplied.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            GuardExpressions.Value tag = (GuardExpressions.Value)obj;
            if (this != null)
            {
                if ((GuardExpressions.Value)obj != null)
                {
                    return equ(comp, this, tag, null);
                }
                else
                {
                    return 1;
                }
            }
            else if ((GuardExpressions.Value)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Each case seeds num with its own tag and then mixes in the payload with the same
        /// constant-plus-shifts step used for tokens. This makes equal payloads in different cases
        /// likely to hash apart.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                switch (Tag)
                {
                    case 0:
                        GuardExpressions.Value.Boolean boolean = (GuardExpressions.Value.Boolean)this;
                        num = 0;
                        // Example: Boolean true has seed 0, so both shifts give 0, and the hash is
                        // the constant plus 1; false gives the constant plus 0.
                        num = -1640531527 + ((boolean.item ? 1 : 0) + ((num << 6) + (num >> 2)));
                        break;
                    case 1:
                        GuardExpressions.Value.Integer integer = (GuardExpressions.Value.Integer)this;
                        num = 1;
                        // Folds the 64-bit payload by XORing its high 32 bits into its low ones.
                        // For 5 this is 5 ^ 0 = 5, and with seed 1 the shifts add 64 + 0, so the
                        // result is the constant plus 69. For -1 the XOR leaves the low 32 bits at
                        // 0, so the payload adds nothing.
                        num = -1640531527 + ((int)(integer.item ^ (long)((ulong)integer.item >> 32)) + ((num << 6) + (num >> 2)));
                        break;
                    case 2:
                        GuardExpressions.Value.Real real = (GuardExpressions.Value.Real)this;
                        num = 2;
                        // Hashes the float through FSharp.Core's generic hash, using the comparer
                        // passed in, instead of hashing it here.
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<float>(comp, real.item) + ((num << 6) + (num >> 2)));
                        break;
                    case 3:
                        GuardExpressions.Value.Text text = (GuardExpressions.Value.Text)this;
                        num = 3;
                        // A null text contributes 0 to the hash, the same as a string whose own
                        // hash is 0.
                        num = -1640531527 + (((object)text.item != null) ? ((object)text.item).GetHashCode() : 0) + (int)((long)num << 6) + (num >> 2);
                        break;
                }

                return num;
            }
            else
            {
                return 0;
            }
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Tags must match before either side is cast. Within a case, payloads are compared
        /// directly. Real uses plain ==, so under this overload a NaN payload never equals another
        /// NaN, and 0.0 equals -0.0. The comparer argument is not used.
        /// </summary>
        public bool Equals(GuardExpressions.Value obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = _tag;
                    int num2 = obj._tag;
                    if (num == num2)
                    {
                        switch (Tag)
                        {
                            case 0:
                                GuardExpressions.Value.Boolean boolean = (GuardExpressions.Value.Boolean)this;
                                GuardExpressions.Value.Boolean boolean2 = (GuardExpressions.Value.Boolean)obj;
                                return boolean.item == boolean2.item;
                            case 1:
                                GuardExpressions.Value.Integer integer = (GuardExpressions.Value.Integer)this;
                                GuardExpressions.Value.Integer integer2 = (GuardExpressions.Value.Integer)obj;
                                return integer.item == integer2.item;
                            case 2:
                                GuardExpressions.Value.Real real = (GuardExpressions.Value.Real)this;
                                GuardExpressions.Value.Real real2 = (GuardExpressions.Value.Real)obj;
                                return real.item == real2.item;
                            case 3:
                                GuardExpressions.Value.Text text = (GuardExpressions.Value.Text)this;
                                GuardExpressions.Value.Text text2 = (GuardExpressions.Value.Text)obj;
                                return string.Equals(text.item, text2.item);
                        }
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
            else if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }

            // Reached only when the tags match but fall outside 0 to 3, since the switch has no
            // case for such a tag.
            return false;
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The "as" test makes a null or non-Value argument return false instead of throwing.
            GuardExpressions.Value num = this;
            GuardExpressions.Value tag = obj as GuardExpressions.Value;
            if (tag != null)
            {
                return num.Equals(tag, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same tag-then-payload check as the comparer overload, except for Real, where two NaN
        /// payloads count as equal here.
        /// </summary>
        public bool Equals(GuardExpressions.Value obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = _tag;
                    int num2 = obj._tag;
                    if (num == num2)
                    {
                        switch (Tag)
                        {
                            case 0:
                                GuardExpressions.Value.Boolean boolean = (GuardExpressions.Value.Boolean)this;
                                GuardExpressions.Value.Boolean boolean2 = (GuardExpressions.Value.Boolean)obj;
                                return boolean.item == boolean2.item;
                            case 1:
                                GuardExpressions.Value.Integer integer = (GuardExpressions.Value.Integer)this;
                                GuardExpressions.Value.Integer integer2 = (GuardExpressions.Value.Integer)obj;
                                return integer.item == integer2.item;
                            case 2:
                                GuardExpressions.Value.Real real = (GuardExpressions.Value.Real)this;
                                GuardExpressions.Value.Real real2 = (GuardExpressions.Value.Real)obj;
                                float num3 = real.item;
                                float num4 = real2.item;
                                // Trace: 1.5 against 1.5 takes the == path and returns true. 1.5
                                // against NaN enters this block; 1.5 != 1.5 is false, so the
                                // result is false. NaN against NaN enters it, NaN != NaN is true,
                                // and NaN == NaN is false, so the result is true.
                                if (num3 != num4)
                                {
                                    if (num3 != num3)
                                    {
                                        return !(num4 == num4);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return true;
                                }
                            case 3:
                                GuardExpressions.Value.Text text = (GuardExpressions.Value.Text)this;
                                GuardExpressions.Value.Text text2 = (GuardExpressions.Value.Text)obj;
                                return string.Equals(text.item, text2.item);
                        }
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
            else if (obj != null)
            {
                return false;
            }
            else
            {
                return true;
            }

            // Like the comparer overload, this is reached only for a matching tag outside 0 to 3.
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            // A null or non-Value argument returns false; otherwise the IEquatable overload
            // decides, with its NaN rule.
            GuardExpressions.Value tag = obj as GuardExpressions.Value;
            if (tag != null)
            {
                return Equals(tag);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>Token order after kind and text: position, then end position.</summary>
    internal static int eqr(Token a, Token b, Unit unitVar)
    {
        // Each field uses int.CompareTo, and the first non-zero result wins. Example: positions
        // (3,4,3,9) and (3,4,3,12) tie on the first three fields, so 9.CompareTo(12) gives a
        // negative result.
        int c = a.Line.CompareTo(b.Line);
        if (c == 0) c = a.Column.CompareTo(b.Column);
        if (c == 0) c = a.EndLine.CompareTo(b.EndLine);
        return c != 0 ? c : a.EndColumn.CompareTo(b.EndColumn);
    }

    internal static int eqs(Token a, Token b, Unit unitVar)
    {
        // Forwards unchanged and ignores unitVar, so both Token CompareTo overloads share one
        // position order.
        return eqr(a, b, unitVar);
    }

    /// <summary>Values order by case (Boolean, Integer, Real, Text), then by their content.</summary>
    internal static int eqt(Value a, Value b, Unit unitVar)
    {
        // Supplies FSharp.Core's GenericComparer, so CompareTo(Value) and the comparer overload
        // take the same path through equ.
        return equ(LanguagePrimitives.GenericComparer, a, b, unitVar);
    }

    internal static int equ(IComparer comp, Value a, Value b, Unit unitVar)
    {
        // The tag difference decides first, so every Boolean sorts before every Integer, whatever
        // the payloads. Example: Integer against Text gives 1 - 3 = -2.
        if (a.Tag != b.Tag)
            return a.Tag - b.Tag;
        // By this point the tags are equal, so the cast of b in each branch targets the same case
        // class as a.
        switch (a)
        {
            case Value.Boolean x:
                // The payloads are boxed and handed to comp; with FSharp.Core's GenericComparer,
                // false sorts before true.
                return comp.Compare(x.item, ((Value.Boolean)b).item);
            case Value.Integer x:
                return comp.Compare(x.item, ((Value.Integer)b).item);
            case Value.Real x:
                return comp.Compare(x.item, ((Value.Real)b).item);
            default:
                // Text ignores comp and compares ordinally, so a null text sorts before any
                // non-null text.
                return string.CompareOrdinal(((Value.Text)a).item, ((Value.Text)b).item);
        }
    }
}
