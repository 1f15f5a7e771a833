/*
 * Defines a token type for boolean expressions as a closed union of ten cases. Eight cases carry
 * no data: parentheses, AND, OR, XOR, NOT, TRUE and FALSE. The other two, StWord and StOther, each
 * carry one string. Each data-free case is a single shared instance, while the string cases are
 * built through NewStWord and NewStOther. An integer tag from 0 to 9 identifies every case and
 * drives the Is* tests, equality, hashing and ordering, which look at the tag first and then, for
 * the string cases only, at the text. The file also holds ElementFilter, an XElement predicate
 * that matches elements by local name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class XgwxDirectParser
    {
        internal partial class StExprTok : IEquatable<StExprTok>, IStructuralEquatable, IComparable<StExprTok>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Shared instance for the left-parenthesis case, tag 0. Because the data-free cases
            /// are only handed out through these fields, two tokens of the same data-free case are
            /// normally the same object, although equality below compares tags and never relies on
            /// that.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly XgwxDirectParser.StExprTok _unique_StLParen = new StExprTok(0);

            /// <summary>
            /// Shared instance for the right-parenthesis case, tag 1.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly XgwxDirectParser.StExprTok _unique_StRParen = new StExprTok(1);

            /// <summary>
            /// Shared instance for the AND case, tag 2.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly XgwxDirectParser.StExprTok _unique_StAnd = new StExprTok(2);

            /// <summary>
            /// Shared instance for the OR case, tag 3.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly XgwxDirectParser.StExprTok _unique_StOr = new StExprTok(3);

            /// <summary>
            /// Shared instance for the XOR case, tag 4.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly XgwxDirectParser.StExprTok _unique_StXor = new StExprTok(4);

            /// <summary>
            /// Shared instance for the NOT case, tag 5.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly XgwxDirectParser.StExprTok _unique_StNot = new StExprTok(5);

            /// <summary>
            /// Shared instance for the TRUE case, tag 6.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly XgwxDirectParser.StExprTok _unique_StTrue = new StExprTok(6);

            /// <summary>
            /// Shared instance for the FALSE case, tag 7.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly XgwxDirectParser.StExprTok _unique_StFalse = new StExprTok(7);

            /// <summary>
            /// Stores the case tag and nothing else. The subclasses call it with 8 or 9, and the
            /// static fields above call it with 0 to 7. A tag outside 0 to 9, or a bare base
            /// instance given tag 8 or 9, would send the switches below into the StWord branch with
            /// a failed cast.
            /// </summary>
            [DebuggerNonUserCode]
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StExprTok))]
            internal StExprTok(int _tag)
            {
                // The tag never changes after construction, so the hash code and ordering of a
                // token stay fixed for its lifetime.
                this._tag = _tag;
            }

            /// <summary>
            /// Returns the shared left-parenthesis token rather than allocating a new one. The same
            /// pattern holds for the other seven data-free cases.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok StLParen => _unique_StLParen;

            /// <summary>
            /// Case test done by tag comparison alone. Every Is* property below follows this shape
            /// with its own tag number.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStLParen
            {
                [DebuggerNonUserCode]
                get { return Tag == 0; }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok StRParen => _unique_StRParen;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStRParen
            {
                [DebuggerNonUserCode]
                get { return Tag == 1; }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok StAnd => _unique_StAnd;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStAnd
            {
                [DebuggerNonUserCode]
                get { return Tag == 2; }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok StOr => _unique_StOr;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStOr
            {
                [DebuggerNonUserCode]
                get { return Tag == 3; }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok StXor => _unique_StXor;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStXor
            {
                [DebuggerNonUserCode]
                get { return Tag == 4; }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok StNot => _unique_StNot;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStNot
            {
                [DebuggerNonUserCode]
                get { return Tag == 5; }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok StTrue => _unique_StTrue;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStTrue
            {
                [DebuggerNonUserCode]
                get { return Tag == 6; }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok StFalse => _unique_StFalse;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStFalse
            {
                [DebuggerNonUserCode]
                get { return Tag == 7; }
            }

            /// <summary>
            /// Builds a new StWord for each call, so two words with equal text are distinct objects
            /// that still compare equal through Equals and CompareTo. A null item is accepted and
            /// stored as is.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok NewStWord(string item)
            {
                return new StExprTok.StWord(item);
            }

            /// <summary>
            /// True for tag 8, which only StWord instances carry.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStWord
            {
                [DebuggerNonUserCode]
                get { return Tag == 8; }
            }

            /// <summary>
            /// Builds a new StOther carrying the given text. Like StWord, equal text gives equal
            /// but distinct tokens, and null text is stored without a check.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
            [DebuggerNonUserCode]
            internal static XgwxDirectParser.StExprTok NewStOther(string item)
            {
                return new StExprTok.StOther(item);
            }

            /// <summary>
            /// True for tag 9, which only StOther instances carry.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [DebuggerNonUserCode]
            internal bool IsStOther
            {
                [DebuggerNonUserCode]
                get { return Tag == 9; }
            }

            /// <summary>
            /// Exposes the case number 0 to 9. The switches in the comparison and hashing methods
            /// branch on this value.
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
            /// Debugger display text, produced with the F# %A structured formatter. The + flag adds
            /// field names and 0.8 limits depth, so a word token shows its case name and its item.
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<StExprTok, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Formats the token with F# %A. The output names the union case, and for StWord and
            /// StOther it also shows the carried string.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<StExprTok, string>, Unit, string, string, StExprTok>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders tokens first by tag, so every left parenthesis sorts before every right
            /// parenthesis, then AND, OR, XOR, NOT, TRUE, FALSE, word and other. Within the two
            /// string cases the text decides, by ordinal comparison. A null argument sorts before
            /// any token.
            /// </summary>
            public int CompareTo(XgwxDirectParser.StExprTok obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Compare the raw tags first. Only when they match does the method look at
                        // case data.
                        int num = _tag;
                        int num2 = obj._tag;
                        // Equal tags guarantee that both tokens are the same case, so the casts
                        // inside the switch cannot mix StWord with StOther.
                        if (num == num2)
                        {
                            switch (Tag)
                            {
                                // Tag 8, StWord, reaches this default branch. Ordinal comparison
                                // means case and culture play no part: "B" sorts before "a"
                                // because uppercase code points are lower.
                                default:
                                {
                                    XgwxDirectParser.StExprTok.StWord stWord = this as XgwxDirectParser.StExprTok.StWord;
                                    XgwxDirectParser.StExprTok.StWord stWord2 = obj as XgwxDirectParser.StExprTok.StWord;
                                    return string.CompareOrdinal(stWord.item, stWord2.item);
                                }
                                // Tag 9, StOther, compares its text the same way as StWord.
                                case 9:
                                {
                                    XgwxDirectParser.StExprTok.StOther stOther = this as XgwxDirectParser.StExprTok.StOther;
                                    XgwxDirectParser.StExprTok.StOther stOther2 = obj as XgwxDirectParser.StExprTok.StOther;
                                    return string.CompareOrdinal(stOther.item, stOther2.item);
                                }
                                // Data-free cases with equal tags are identical in value, so they
                                // compare as equal.
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                    return 0;
                            }
                        }

                        // The tag difference gives the sign. For example, StAnd (2) against StNot
                        // (5) yields -3. Tags lie in 0 to 9, so the subtraction cannot overflow.
                        return num - num2;
                    }

                    // A non-null token is greater than a null argument.
                    return 1;
                }

                // This branch and the next only apply to a null receiver: null against a token
                // gives -1, and null against null gives 0.
                if (obj != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Non-generic IComparable entry point. It casts directly, so passing an object that is
            /// not a StExprTok throws InvalidCastException instead of returning a result.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((StExprTok)obj);
            }

            /// <summary>
            /// Structural comparison entry point. It gives the same ordering as
            /// CompareTo(StExprTok): tag first, then ordinal text for StWord and StOther.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                // The cast throws InvalidCastException for any non-null argument of another type.
                // A null argument passes the cast and is handled by the null branches below.
                XgwxDirectParser.StExprTok stExprTok = (XgwxDirectParser.StExprTok)obj;
                if (this != null)
                {
                    if ((XgwxDirectParser.StExprTok)obj != null)
                    {
                        int num = _tag;
                        int num2 = stExprTok._tag;
                        if (num == num2)
                        {
                            switch (Tag)
                            {
                                default:
                                {
                                    XgwxDirectParser.StExprTok.StWord stWord = this as XgwxDirectParser.StExprTok.StWord;
                                    XgwxDirectParser.StExprTok.StWord stWord2 = stExprTok as XgwxDirectParser.StExprTok.StWord;
                                    return string.CompareOrdinal(stWord.item, stWord2.item);
                                }
                                case 9:
                                {
                                    XgwxDirectParser.StExprTok.StOther stOther = this as XgwxDirectParser.StExprTok.StOther;
                                    XgwxDirectParser.StExprTok.StOther stOther2 = stExprTok as XgwxDirectParser.StExprTok.StOther;
                                    return string.CompareOrdinal(stOther.item, stOther2.item);
                                }
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                    return 0;
                            }
                        }

                        return num - num2;
                    }

                    return 1;
                }

                if ((XgwxDirectParser.StExprTok)obj != null)
                {
                    return -1;
                }

                return 0;
            }

            /// <summary>
            /// Hash consistent with Equals: tokens that are equal by tag and text always get the
            /// same value. Data-free cases hash to their tag, so StOr hashes to 3.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    // Seed for the string cases. The branches below overwrite it with the case tag
                    // before mixing.
                    int num = 0;
                    switch (Tag)
                    {
                        // StWord: the result is -1640531527 + (h + (8 << 6) + (8 >> 2)), which is
                        // h - 1640531013, where h is the string hash. A null item contributes 0,
                        // so NewStWord(null) hashes to -1640531013.
                        default:
                        {
                            XgwxDirectParser.StExprTok.StWord stWord = this as XgwxDirectParser.StExprTok.StWord;
                            num = 8;
                            int num2 = -1640531527;
                            string obj = stWord.item;
                            int num3;
                            // A null item takes the 0 path below instead of calling GetHashCode on
                            // it.
                            if (obj != null)
                            {
                                object obj2 = obj;
                                num3 = obj2.GetHashCode();
                            }
                            else
                            {
                                num3 = 0;
                            }

                            // Combines the string hash with the shifted tag. A word and an other
                            // carrying the same text therefore get different hashes: their seeds
                            // differ by ((9 << 6) + (9 >> 2)) - ((8 << 6) + (8 >> 2)), which is
                            // 64.
                            num = num2 + (num3 + ((num << 6) + (num >> 2)));
                            return num;
                        }
                        // StOther mixes its hash exactly like StWord but starts from tag 9.
                        case 9:
                        {
                            XgwxDirectParser.StExprTok.StOther stOther = this as XgwxDirectParser.StExprTok.StOther;
                            num = 9;
                            int num2 = -1640531527;
                            string obj = stOther.item;
                            int num3;
                            if (obj != null)
                            {
                                object obj2 = obj;
                                num3 = obj2.GetHashCode();
                            }
                            else
                            {
                                num3 = 0;
                            }

                            num = num2 + (num3 + ((num << 6) + (num >> 2)));
                            return num;
                        }
                        // Data-free cases have no fields, so the tag itself is a complete and
                        // distinct hash.
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            return _tag;
                    }
                }

                // Hash for a null receiver. An instance call on a token never reaches this line.
                return 0;
            }

            /// <summary>
            /// Plain GetHashCode delegates to the structural version through the F# generic
            /// comparer. Both overloads therefore return the same value, which keeps dictionary and
            /// hash-set lookups consistent with Equals.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality used by the comparer-taking overload. Tags must match, and for
            /// StWord and StOther the texts must also be equal by ordinal, case-sensitive
            /// comparison.
            /// </summary>
            internal bool Equals(XgwxDirectParser.StExprTok obj, IEqualityComparer comp)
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
                                default:
                                {
                                    XgwxDirectParser.StExprTok.StWord stWord = this as XgwxDirectParser.StExprTok.StWord;
                                    XgwxDirectParser.StExprTok.StWord stWord2 = obj as XgwxDirectParser.StExprTok.StWord;
                                    // string.Equals treats two null items as equal, so two words
                                    // built from null are equal tokens.
                                    return string.Equals(stWord.item, stWord2.item);
                                }
                                case 9:
                                {
                                    XgwxDirectParser.StExprTok.StOther stOther = this as XgwxDirectParser.StExprTok.StOther;
                                    XgwxDirectParser.StExprTok.StOther stOther2 = obj as XgwxDirectParser.StExprTok.StOther;
                                    return string.Equals(stOther.item, stOther2.item);
                                }
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                    return true;
                            }
                        }

                        // Different tags mean different cases, and no string content can make them
                        // equal.
                        return false;
                    }

                    return false;
                }

                // With a null receiver, the result is true only when the argument is null too.
                return !(obj != null);
            }

            /// <summary>
            /// Returns false for null or for an object of any other type, then defers to the typed
            /// overload.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                XgwxDirectParser.StExprTok stExprTok = this;
                XgwxDirectParser.StExprTok stExprTok2 = obj as StExprTok;
                if (stExprTok2 != null)
                {
                    return stExprTok.Equals(stExprTok2, comp);
                }

                return false;
            }

            /// <summary>
            /// IEquatable entry point with the same rules as the comparer overload: equal tags,
            /// plus equal ordinal text for the two string cases. For example, NewStWord("X") equals
            /// NewStWord("X") but not NewStOther("X"), and not NewStWord("x").
            /// </summary>
            public bool Equals(XgwxDirectParser.StExprTok obj)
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
                                default:
                                {
                                    XgwxDirectParser.StExprTok.StWord stWord = this as XgwxDirectParser.StExprTok.StWord;
                                    XgwxDirectParser.StExprTok.StWord stWord2 = obj as XgwxDirectParser.StExprTok.StWord;
                                    // Case-sensitive ordinal check, which agrees with the
                                    // CompareTo ordering: equal tokens compare as 0.
                                    return string.Equals(stWord.item, stWord2.item);
                                }
                                case 9:
                                {
                                    XgwxDirectParser.StExprTok.StOther stOther = this as XgwxDirectParser.StExprTok.StOther;
                                    XgwxDirectParser.StExprTok.StOther stOther2 = obj as XgwxDirectParser.StExprTok.StOther;
                                    return string.Equals(stOther.item, stOther2.item);
                                }
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                case 7:
                                    return true;
                            }
                        }

                        return false;
                    }

                    return false;
                }

                // A non-null token is never equal to null.
                return !(obj != null);
            }

            /// <summary>
            /// Object override used by collections. A non-StExprTok argument gives false rather
            /// than an exception, which differs from CompareTo(object).
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                XgwxDirectParser.StExprTok stExprTok = obj as StExprTok;
                if (stExprTok != null)
                {
                    return this.Equals(stExprTok);
                }

                return false;
            }

            /// <summary>
            /// Case carrying a word's text, tag 8. Instances come from NewStWord, and the debugger
            /// shows them through StWordDebugView.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(XgwxDirectParser.StExprTok.StWordDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class StWord : XgwxDirectParser.StExprTok
            {
                /// <summary>
                /// The carried text, read directly by the comparison and hashing methods. It is
                /// readonly, so a token's hash and ordering cannot change after it is built.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item;

                /// <summary>
                /// Passes tag 8 to the base class. This tag is what routes the token into the
                /// default branch of every switch above.
                /// </summary>
                [DebuggerNonUserCode]
                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StExprTok))]
                internal StWord(string item)
                    : base(8)
                {
                    this.item = item;
                }

                /// <summary>
                /// Read-only access to the carried text, mapped as field 0 of case 8.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
                [DebuggerNonUserCode]
                internal string Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }

            /// <summary>
            /// Case carrying any other text, tag 9. Instances come from NewStOther and are shown in
            /// the debugger through StOtherDebugView.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(XgwxDirectParser.StExprTok.StOtherDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class StOther : XgwxDirectParser.StExprTok
            {
                /// <summary>
                /// The carried text, compared ordinally and hashed the same way as StWord's item.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item;

                /// <summary>
                /// Passes tag 9 to the base class, matching the case 9 branches in the comparison,
                /// equality and hashing methods.
                /// </summary>
                [DebuggerNonUserCode]
                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StExprTok))]
                internal StOther(string item)
                    : base(9)
                {
                    this.item = item;
                }

                /// <summary>
                /// Read-only access to the carried text, mapped as field 0 of case 9.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
                [DebuggerNonUserCode]
                internal string Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return item;
                    }
                }
            }

            /// <summary>
            /// Debugger proxy for StWord that exposes only the carried text, under the name Item,
            /// instead of the raw fields.
            /// </summary>
            [SpecialName]
            internal class StWordDebugView
            {
                /// <summary>
                /// The wrapped token, hidden from the debugger so that only Item appears.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal XgwxDirectParser.StExprTok.StWord _obj;

                /// <summary>
                /// Keeps a reference to the inspected token. Item reads from it on each access.
                /// </summary>
                [DebuggerNonUserCode]
                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StExprTok))]
                public StWordDebugView(XgwxDirectParser.StExprTok.StWord obj)
                {
                    _obj = obj;
                }

                /// <summary>
                /// Shows the wrapped word's text as field 0 of case 8.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
                [DebuggerNonUserCode]
                public string Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }
            }

            /// <summary>
            /// Debugger proxy for StOther, laid out like StWordDebugView.
            /// </summary>
            [SpecialName]
            internal class StOtherDebugView
            {
                /// <summary>
                /// The wrapped token, hidden so that the debugger lists only Item.
                /// </summary>
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal XgwxDirectParser.StExprTok.StOther _obj;

                /// <summary>
                /// Keeps a reference to the inspected StOther for Item to read.
                /// </summary>
                [DebuggerNonUserCode]
                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(StExprTok))]
                public StOtherDebugView(XgwxDirectParser.StExprTok.StOther obj)
                {
                    _obj = obj;
                }

                /// <summary>
                /// Shows the wrapped token's text as field 0 of case 9.
                /// </summary>
                [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
                [DebuggerNonUserCode]
                public string Item
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj.item;
                    }
                }
            }
        }

        [Serializable]
        internal sealed partial class ElementFilter : FSharpFunc<XElement, bool>
        {
            /// <summary>
            /// Holds no state, so one instance can be reused for any number of elements.
            /// </summary>
            [DebuggerNonUserCode]
            internal ElementFilter()
            {
            }

            /// <summary>
            /// Predicate over XML elements. It can be passed wherever an F# function from XElement
            /// to bool is expected, for example when filtering a sequence of elements.
            /// </summary>
            public override bool Invoke(XElement x)
            {
                // Compares only the local name, ordinally and case-sensitively. Any XML namespace
                // is ignored, so "CodeList" in any namespace matches, while "codelist" does not.
                return string.Equals(x.Name.LocalName, "CodeList");
            }
        }
    }
}
