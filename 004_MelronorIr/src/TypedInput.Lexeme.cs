/*
 * Defines the lexical tokens of typed input, plus two small closures that build scalar
 * expressions. Lexeme works as a tagged union: four nested subclasses carry a string, and the
 * payload-free cases come from static properties. Each token has an integer tag. Ordering,
 * equality and hashing check the tag first and then, for the string-carrying cases, the string.
 * OrCombiner joins two expressions under "or". EqualsLhs builds an "==" test between a shared
 * left-hand expression and the first element of each pair it is given.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    public static partial class TypedInput
    {
        /// <summary>Lexical tokens of typed input.</summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        internal partial class Lexeme : IEquatable<Lexeme>, IStructuralEquatable, IComparable<Lexeme>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Each read returns the same stored instance. Equality and ordering below still go by
            /// Tag, not by reference.
            /// </summary>
            internal static Lexeme LeftBracket => _unique_LeftBracket;

            /// <summary>
            /// Number, Text, Name and Operator use tags 0 to 3, and these cases use 6 to 11.
            /// Because CompareTo subtracts tags, this numbering is also the sort order between
            /// cases.
            /// </summary>
            internal bool IsLeftBracket => Tag == 6;

            internal static Lexeme RightBracket => _unique_RightBracket;

            internal bool IsRightBracket => Tag == 7;

            internal static Lexeme LeftBrace => _unique_LeftBrace;

            internal bool IsLeftBrace => Tag == 8;

            internal static Lexeme RightBrace => _unique_RightBrace;

            internal bool IsRightBrace => Tag == 9;

            internal static Lexeme Comma => _unique_Comma;

            internal bool IsComma => Tag == 10;

            internal static Lexeme End => _unique_End;

            internal bool IsEnd => Tag == 11;

            internal int Tag => _tag;

            /// <summary>
            /// The "%+A" format renders the token with F# structured printing, so the output names
            /// the case and shows any string payload.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Lexeme, string>>(
                    new PrintfFormat<FSharpFunc<Lexeme, string>, Unit, string, string, Lexeme>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Take Comma against End: the tags differ, so the result is 10 - 11 = -1. Take
            /// Number("10") against Number("9"): the tags match, so the strings are compared
            /// ordinally, and '1' sorts before '9' and gives a negative result. Two payload-free
            /// tokens with the same tag compare as 0.
            /// </summary>
            public int CompareTo(Lexeme obj)
            {
                if (obj == null)
                    return 1;
                if (_tag != obj._tag)
                    return _tag - obj._tag;
                return (this, obj) switch
                {
                    (Number a, Number b) => string.CompareOrdinal(a.Item, b.Item),
                    (Text a, Text b) => string.CompareOrdinal(a.Item, b.Item),
                    (Name a, Name b) => string.CompareOrdinal(a.Item, b.Item),
                    (Operator a, Operator b) => string.CompareOrdinal(a.Item, b.Item),
                    _ => 0
                };
            }

            /// <summary>
            /// The cast throws InvalidCastException when the argument is not a Lexeme. A null
            /// argument casts to null and yields 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((Lexeme)obj);
            }

            /// <summary>
            /// The comparer argument is ignored, and ordering is the same as in the typed overload.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((Lexeme)obj);
            }

            /// <summary>
            /// The comparer argument is ignored; lexemeHash always receives null instead.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return TypedInput.lexemeHash(this, null);
            }

            /// <summary>
            /// The generic comparer passed here is dropped by the overload above, so both hash
            /// overloads give the same value.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// The comparer is ignored, so structural and plain equality agree.
            /// </summary>
            internal bool Equals(Lexeme obj, IEqualityComparer comp)
            {
                return Equals(obj);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                Lexeme other = obj as Lexeme;
                if (other != null)
                    return Equals(other, comp);
                return false;
            }

            /// <summary>
            /// This follows the same path as CompareTo: payloads are compared with case-sensitive
            /// ordinal string equality, and tokens without a payload are equal when their tags
            /// match.
            /// </summary>
            public bool Equals(Lexeme obj)
            {
                if (obj == null)
                    return false;
                if (_tag != obj._tag)
                    return false;
                return (this, obj) switch
                {
                    (Number a, Number b) => string.Equals(a.Item, b.Item),
                    (Text a, Text b) => string.Equals(a.Item, b.Item),
                    (Name a, Name b) => string.Equals(a.Item, b.Item),
                    (Operator a, Operator b) => string.Equals(a.Item, b.Item),
                    _ => true
                };
            }

            public sealed override bool Equals(object obj)
            {
                Lexeme other = obj as Lexeme;
                if (other != null)
                    return Equals(other);
                return false;
            }

            /// <summary>
            /// Each payload subclass passes its fixed tag to the base constructor. CompareTo and
            /// Equals rely on that tag to pair the subclass cases.
            /// </summary>
            internal class Number : Lexeme
            {
                internal readonly string item;
                internal Number(string item) : base(0) { this.item = item; }
                internal string Item => item;
            }
            internal class Text : Lexeme
            {
                internal readonly string item;
                internal Text(string item) : base(1) { this.item = item; }
                internal string Item => item;
            }
            internal class Name : Lexeme
            {
                internal readonly string item;
                internal Name(string item) : base(2) { this.item = item; }
                internal string Item => item;
            }
            internal class Operator : Lexeme
            {
                internal readonly string item;
                internal Operator(string item) : base(3) { this.item = item; }
                internal string Item => item;
            }
        }

        /// <summary>Joins two expressions with a logical "or".</summary>
        internal sealed class OrCombiner : OptimizedClosures.FSharpFunc<ScalarExpression, ScalarExpression, ScalarExpression>
        {
            internal OrCombiner()
            {
            }

            /// <summary>
            /// The accumulator becomes the left operand. Applying this pairwise to a, b, c from the
            /// left yields or(or(a, b), c).
            /// </summary>
            public override ScalarExpression Invoke(ScalarExpression acc, ScalarExpression eq)
            {
                return ScalarExpression.NewScalarBinary("or", acc, eq);
            }

            internal static readonly OrCombiner Instance = new OrCombiner();
        }

        /// <summary>Compares a shared left-hand expression with the first item of a pair.</summary>
        internal sealed class EqualsLhs : FSharpFunc<Tuple<ScalarExpression, ScalarValue>, ScalarExpression>
        {
            /// <summary>
            /// The reference is public and mutable. The expression is read at Invoke time, so a
            /// later change to its contents affects every later call.
            /// </summary>
            public FSharpRef<ScalarExpression> lhs;

            internal EqualsLhs(FSharpRef<ScalarExpression> lhs)
            {
                this.lhs = lhs;
            }

            public override ScalarExpression Invoke(Tuple<ScalarExpression, ScalarValue> tupledArg)
            {
                // Only the first tuple element is used; the ScalarValue in Item2 is ignored.
                ScalarExpression rhs = tupledArg.Item1;
                return ScalarExpression.NewScalarBinary("==", lhs.contents, rhs);
            }
        }
    }
}
