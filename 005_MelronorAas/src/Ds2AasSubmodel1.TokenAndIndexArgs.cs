/*
 * Defines the structural equality, ordering and hashing of the token type, two helpers that blank
 * text while keeping line breaks, and an index-argument type with four cases. AasToken instances
 * compare and hash on Text3, Category, Line3 and Column, so equal tokens always agree on every one
 * of those fields. StringLiteralBlanker.Invoke suits a regex replace callback: matches that begin
 * with a double quote pass through, and any other match is turned into spaces by
 * NewlineKeepingMapper, so the text keeps its length and line breaks. AstIndexArg tags each case
 * with a fixed number that orders cases, picks the cast in Equals, and is shown through debugger
 * views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        internal sealed partial class AasToken : IEquatable<AasToken>, IStructuralEquatable, IComparable<AasToken>,
            IComparable, IStructuralComparable
        {
            /// <summary>
            /// Orders tokens by Text3, then Category, then Line3, then Column, returning the first
            /// non-zero result. The comparer argument is never read, so any IComparer gives the
            /// same order.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                // The cast throws InvalidCastException when obj is a non-null object of another
                // type, before any field is compared.
                var va = (AasToken)obj;
                if (this != null)
                {
                    if ((AasToken)obj != null)
                    {
                        // Ordinal comparison goes by character code, so "B" sorts before "a". This
                        // matches string.Equals in Equals, keeping ordering and equality
                        // consistent.
                        var num = string.CompareOrdinal(Text3, va.Text3);
                        if (num < 0) return num;
                        if (num > 0) return num;

                        var num2 = string.CompareOrdinal(Category, va.Category);
                        if (num2 < 0) return num2;
                        if (num2 > 0) return num2;

                        // Worked example: two tokens equal in Text3 and Category but with Line3 2
                        // and 5 give -1 here, and Column is never reached.
                        var num3 = Line3 < va.Line3 ? -1 : Line3 > va.Line3 ? 1 : 0;
                        if (num3 < 0) return num3;
                        if (num3 > 0) return num3;

                        return Column < va.Column ? -1 : Column > va.Column ? 1 : 0;
                    }

                    // A non-null token compares greater than a null argument, so null sorts first.
                    return 1;
                }
                else
                {
                    if ((AasToken)obj != null) return -1;
                    return 0;
                }
            }

            /// <summary>
            /// Folds Column, Line3, Category and Text3 into one value; every field used by Equals
            /// feeds the hash, so equal tokens hash alike. The comparer argument is not read.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    var num = 0;
                    // Each step adds a fixed constant, the field, and the running value shifted
                    // left by 6 and right by 2. Worked example: with num at 0 and Column 3, the
                    // first step gives -1640531527 + 3 = -1640531524.
                    num = -1640531527 + (Column + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (Line3 + ((num << 6) + (num >> 2)));
                    // A null Category or Text3 adds 0, so a null string and any string whose hash
                    // is 0 feed in the same amount.
                    num = -1640531527 + ((Category != null ? ((object)Category).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + ((Text3 != null ? ((object)Text3).GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                    return num;
                }

                return 0;
            }

            /// <summary>
            /// Routes the plain override through the comparer overload so both hash paths give one
            /// value for the same token.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Field-by-field check in the same order as CompareTo; it stops at the first field
            /// that differs, and ignores the comparer.
            /// </summary>
            internal bool Equals(AasToken obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(Text3, obj.Text3))
                        {
                            if (string.Equals(Category, obj.Category))
                            {
                                if (Line3 == obj.Line3) return Column == obj.Column;

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return (AasToken)obj == null;
            }

            /// <summary>
            /// Anything that is not an AasToken, null included, gives false without a field check.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                AasToken va;
                var left = this;
                if ((va = obj as AasToken) != null) return left.Equals(va, comp);

                return false;
            }

            /// <summary>
            /// Same checks as the comparer overload: two tokens are equal only if Text3, Category,
            /// Line3 and Column all match, and a null argument gives false.
            /// </summary>
            public bool Equals(AasToken obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(Text3, obj.Text3))
                        {
                            if (string.Equals(Category, obj.Category))
                            {
                                if (Line3 == obj.Line3) return Column == obj.Column;

                                return false;
                            }

                            return false;
                        }

                        return false;
                    }

                    return false;
                }

                return (AasToken)obj == null;
            }

            /// <summary>
            /// Narrows obj with "as", so other types and null give false instead of throwing.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                AasToken va;
                if ((va = obj as AasToken) != null) return Equals(va);

                return false;
            }
        }

        /// <summary>
        /// Character mapper that keeps '\n' and turns every other character into a space. Because a
        /// carriage return also becomes a space, CRLF text keeps its line count.
        /// </summary>
        [Serializable]
        internal sealed class NewlineKeepingMapper : FSharpFunc<char, char>
        {
            [DebuggerNonUserCode]
            internal NewlineKeepingMapper()
            {
            }

            /// <summary>
            /// Worked example: mapping "a\nb" gives " \n ", which has the same length and the
            /// newline in the same place.
            /// </summary>
            public override char Invoke(char c)
            {
                if (c == '\n') return c;

                return ' ';
            }

            /// <summary>
            /// One shared instance is used by StringLiteralBlanker; the mapper holds no state, so
            /// sharing it is enough.
            /// </summary>
            internal static readonly NewlineKeepingMapper Instance = new NewlineKeepingMapper();
        }

        /// <summary>
        /// Holds the match callback used to blank regex matches while keeping their layout.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal static class StringLiteralBlanker
        {
            /// <summary>
            /// Returns text of the same length as the match, so offsets, lines and columns after it
            /// in the source stay where they were.
            /// </summary>
            internal static string Invoke(Match m)
            {
                // Ordinal check on the first character: a match starting with a double quote is
                // returned unchanged.
                if (m.Value.StartsWith("\"", StringComparison.Ordinal)) return m.Value;

                // Every other match is rewritten character by character. Worked example: "x\ny"
                // becomes " \n ", two spaces around the kept line break.
                return StringModule.Map(NewlineKeepingMapper.Instance, m.Value);
            }
        }

        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        internal abstract partial class AstIndexArg : IEquatable<AstIndexArg>, IStructuralEquatable, IComparable<AstIndexArg>,
            IComparable, IStructuralComparable
        {
            /// <summary>
            /// Case number set once in the constructor: 0 IdxConst, 1 IdxRange, 2 IdxShift, 3
            /// IdxSym. Equals casts by this value, so a subclass passing the wrong tag would make
            /// those casts throw.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                               DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
                               DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(AstIndexArg))]
            [DebuggerNonUserCode]
            internal AstIndexArg(int _tag)
            {
                this._tag = _tag;
            }

            /// <summary>
            /// Builds case 0, holding one int.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            internal static AstIndexArg NewIdxConst(int item)
            {
                return new IdxConst(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsIdxConst
            {
                [DebuggerNonUserCode]
                get => Tag == 0;
            }

            /// <summary>
            /// Builds case 1, holding two ints in order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            internal static AstIndexArg NewIdxRange(int item1, int item2)
            {
                return new IdxRange(item1, item2);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsIdxRange
            {
                [DebuggerNonUserCode]
                get => Tag == 1;
            }

            /// <summary>
            /// Builds case 2, holding two ints; it has the same shape as IdxRange but a different
            /// tag, so IdxRange(1, 2) and IdxShift(1, 2) are never equal.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            internal static AstIndexArg NewIdxShift(int item1, int item2)
            {
                return new IdxShift(item1, item2);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsIdxShift
            {
                [DebuggerNonUserCode]
                get => Tag == 2;
            }

            /// <summary>
            /// Builds case 3, holding one string, which may be null.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            internal static AstIndexArg NewIdxSym(string item)
            {
                return new IdxSym(item);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsIdxSym
            {
                [DebuggerNonUserCode]
                get => Tag == 3;
            }

            /// <summary>
            /// Read-only view of _tag used by the Is properties and by the switch in Equals.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Tag
            {
                [DebuggerNonUserCode]
                get => _tag;
            }

            /// <summary>
            /// Text that the DebuggerDisplay attributes show, produced with F# structured
            /// formatting.
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AstIndexArg, string>>(new PrintfFormat<FSharpFunc<AstIndexArg, string>,
                    Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Renders the value with F# "%+A" formatting, so the text shows the case and its
            /// fields.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AstIndexArg, string>>(new PrintfFormat<FSharpFunc<AstIndexArg, string>,
                    Unit, string, string, AstIndexArg>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Values with different tags are ordered by tag alone; values with the same tag are
            /// ordered by CompareIndexArgs. A null argument gives 1.
            /// </summary>
            public int CompareTo(AstIndexArg obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        var num = _tag;
                        var num2 = obj._tag;
                        // Only values of the same case reach CompareIndexArgs, so it can cast both
                        // sides to one case type.
                        if (num == num2) return CompareIndexArgs(this, obj, null);

                        // Worked example: IdxConst (tag 0) against IdxSym (tag 3) gives 0 - 3 =
                        // -3, so constants sort before symbols. The tags are small, so the
                        // subtraction cannot overflow.
                        return num - num2;
                    }

                    return 1;
                }
                else
                {
                    if (obj != null) return -1;
                    return 0;
                }
            }

            /// <summary>
            /// The cast throws InvalidCastException when obj is not an AstIndexArg; null casts to
            /// null and gives 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((AstIndexArg)obj);
            }

            /// <summary>
            /// Same tag rule as CompareTo(AstIndexArg), but same-tag values go to
            /// CompareIndexArgsOrdinal, and the given comparer is not passed on.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var left = (AstIndexArg)obj;
                if (this != null)
                {
                    if ((AstIndexArg)obj != null)
                    {
                        var num = _tag;
                        var num2 = left._tag;
                        // Here null is passed in place of the comparer argument.
                        if (num == num2) return CompareIndexArgsOrdinal(this, left, null);

                        return num - num2;
                    }

                    return 1;
                }
                else
                {
                    if ((AstIndexArg)obj != null) return -1;
                    return 0;
                }
            }

            /// <summary>
            /// Hashing goes to GetIndexArgHashCode; the comparer argument is not used.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                    return GetIndexArgHashCode(this, null);

                return 0;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Delegates to IndexArgEquals, passing null instead of the comparer.
            /// </summary>
            internal bool Equals(AstIndexArg obj, IEqualityComparer comp)
            {
                if (this != null)
                    return IndexArgEquals(this, obj, null);

                return (AstIndexArg)obj == null;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                AstIndexArg va;
                var left = this;
                if ((va = obj as AstIndexArg) != null) return left.Equals(va, comp);

                return false;
            }

            /// <summary>
            /// Two values are equal only when their tags match and the fields of that case match. A
            /// null argument gives false.
            /// </summary>
            public bool Equals(AstIndexArg obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        var num = _tag;
                        var num2 = obj._tag;
                        // The tag check comes first, so the casts below always meet the case they
                        // expect.
                        if (num == num2)
                        {
                            switch (Tag)
                            {
                                case 0:
                                    // IdxConst values are equal when their single ints match.
                                    return ((IdxConst)this).item == ((IdxConst)obj).item;

                                case 1:
                                    var idxRange = (IdxRange)this;
                                    var idxRange2 = (IdxRange)obj;
                                    // Both ints must match, in order: IdxRange(1, 2) does not
                                    // equal IdxRange(2, 1).
                                    if (idxRange.item1 == idxRange2.item1) return idxRange.item2 == idxRange2.item2;

                                    return false;

                                case 2:
                                    var idxShift = (IdxShift)this;
                                    var idxShift2 = (IdxShift)obj;
                                    if (idxShift.item1 == idxShift2.item1)
                                        return idxShift.item2 == idxShift2.item2;

                                    return false;

                                // Tags 0 to 2 are handled above; the only other tag any
                                // constructor sets is 3, so this branch treats the value as
                                // IdxSym.
                                default:
                                    var idxSym = (IdxSym)this;
                                    var idxSym2 = (IdxSym)obj;
                                    // The static string.Equals is ordinal and counts two null
                                    // items as equal.
                                    return string.Equals(idxSym.item, idxSym2.item);
                            }
                        }

                        return false;
                    }

                    return false;
                }

                return (AstIndexArg)obj == null;
            }

            public sealed override bool Equals(object obj)
            {
                AstIndexArg va;
                if ((va = obj as AstIndexArg) != null) return Equals(va);

                return false;
            }

            /// <summary>
            /// Case 0: one int, passing tag 0 to the base constructor.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(IdxConstDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class IdxConst : AstIndexArg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                                   DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(AstIndexArg))]
                [DebuggerNonUserCode]
                internal IdxConst(int item) : base(0)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                internal int Item
                {
                    [DebuggerNonUserCode]
                    get => item;
                }
            }

            /// <summary>
            /// Case 1: two ints, passing tag 1; Item1 and Item2 expose them in order.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(IdxRangeDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class IdxRange : AstIndexArg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item1;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item2;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                                   DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(AstIndexArg))]
                [DebuggerNonUserCode]
                internal IdxRange(int item1, int item2) : base(1)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                internal int Item1
                {
                    [DebuggerNonUserCode]
                    get => item1;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                [DebuggerNonUserCode]
                internal int Item2
                {
                    [DebuggerNonUserCode]
                    get => item2;
                }
            }

            /// <summary>
            /// Case 2: two ints, passing tag 2; it has the same fields as IdxRange but is a
            /// separate case.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(IdxShiftDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class IdxShift : AstIndexArg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item1;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly int item2;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                                   DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(AstIndexArg))]
                [DebuggerNonUserCode]
                internal IdxShift(int item1, int item2) : base(2)
                {
                    this.item1 = item1;
                    this.item2 = item2;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                internal int Item1
                {
                    [DebuggerNonUserCode]
                    get => item1;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
                [DebuggerNonUserCode]
                internal int Item2
                {
                    [DebuggerNonUserCode]
                    get => item2;
                }
            }

            /// <summary>
            /// Case 3: one string, passing tag 3; the string is kept as given, null included.
            /// </summary>
            [Serializable]
            [SpecialName]
            [DebuggerTypeProxy(typeof(IdxSymDebugView))]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            internal class IdxSym : AstIndexArg
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string item;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                                   DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(AstIndexArg))]
                [DebuggerNonUserCode]
                internal IdxSym(string item) : base(3)
                {
                    this.item = item;
                }

                [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
                [DebuggerNonUserCode]
                internal string Item
                {
                    [DebuggerNonUserCode]
                    get => item;
                }
            }

            /// <summary>
            /// Debugger proxy that shows the int held by an IdxConst as Item.
            /// </summary>
            [SpecialName]
            internal class IdxConstDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal IdxConst _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                                   DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(AstIndexArg))]
                [DebuggerNonUserCode]
                public IdxConstDebugView(IdxConst obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
                [DebuggerNonUserCode]
                public int Item
                {
                    [DebuggerNonUserCode]
                    get => _obj.item;
                }
            }

            /// <summary>
            /// Debugger proxy that shows both ints of an IdxRange, in order, as Item1 and Item2.
            /// </summary>
            [SpecialName]
            internal class IdxRangeDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal IdxRange _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                                   DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(AstIndexArg))]
                [DebuggerNonUserCode]
                public IdxRangeDebugView(IdxRange obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public int Item1
                {
                    [DebuggerNonUserCode]
                    get => _obj.item1;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
                [DebuggerNonUserCode]
                public int Item2
                {
                    [DebuggerNonUserCode]
                    get => _obj.item2;
                }
            }

            /// <summary>
            /// Debugger proxy that shows both ints of an IdxShift as Item1 and Item2.
            /// </summary>
            [SpecialName]
            internal class IdxShiftDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal IdxShift _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                                   DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                    typeof(AstIndexArg))]
                [DebuggerNonUserCode]
                public IdxShiftDebugView(IdxShift obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public int Item1
                {
                    [DebuggerNonUserCode]
                    get => _obj.item1;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
                [DebuggerNonUserCode]
                public int Item2
                {
                    [DebuggerNonUserCode]
                    get => _obj.item2;
                }
            }
        }
    }
}
