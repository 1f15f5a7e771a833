/*
 * Gives value semantics to two tagged types used when writing workbook cells. XlStyle is a set of
 * cases with no payload, each exposed as one shared instance, and XlCell holds a cell value with a
 * payload and a style. Both store an integer tag. XlStyle's equality, hashing and ordering depend
 * on the tag alone. XlCell ordering compares tags first, then the case's payload, and finally the
 * style, using XlStyle's comparer-taking CompareTo.
 */
namespace Melronor.Export.Abstractions
{
    using System.Runtime.CompilerServices;
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.IO.Compression;
    using global::System.Text;
    using global::System.Xml.Linq;
    using global::Melronor.Core;
    using global::Melronor.Ir;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    public static partial class OoxmlWorkbookWriter
    {
        public sealed partial class XlStyle : IEquatable<XlStyle>, IStructuralEquatable, IComparable<XlStyle>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Returns the shared instance for the case with tag 4. Every read gives back the same
            /// object, so marking many cells with this style allocates nothing per cell.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static XlStyle BodyMono
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _unique_BodyMono;
                }
            }
            /// <summary>
            /// Tests the tag rather than reference identity, so it always agrees with Equals and
            /// CompareTo.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsBodyMono
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return Tag == 4;
                }
            }
            /// <summary>
            /// Shared instance for tag 5. Because ordering follows tag numbers, it sorts directly
            /// after BodyMono.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static XlStyle BodyInt
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _unique_BodyInt;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsBodyInt
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return Tag == 5;
                }
            }
            /// <summary>
            /// Shared instance for tag 6. It sits between BodyInt and BodyPercent in CompareTo
            /// order.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static XlStyle BodyDecimal2
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _unique_BodyDecimal2;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsBodyDecimal2
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return Tag == 6;
                }
            }
            /// <summary>
            /// Shared instance for tag 7, the last of the body cases here.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static XlStyle BodyPercent
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _unique_BodyPercent;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsBodyPercent
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return Tag == 7;
                }
            }
            /// <summary>
            /// Tags 8, 9 and 10 are consecutive, so CompareTo orders StatusGood before StatusWarn
            /// before StatusBad.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static XlStyle StatusGood
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _unique_StatusGood;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsStatusGood
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return Tag == 8;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static XlStyle StatusWarn
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _unique_StatusWarn;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsStatusWarn
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return Tag == 9;
                }
            }
            /// <summary>
            /// Tag 10. Comparing it with BodyMono (tag 4) gives 10 - 4 = 6, not 1, because
            /// CompareTo returns the raw tag difference.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static XlStyle StatusBad
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _unique_StatusBad;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsStatusBad
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return Tag == 10;
                }
            }
            /// <summary>
            /// Shared instance for tag 11, the highest tag among the style cases listed here.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public static XlStyle InputEditable
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _unique_InputEditable;
                }
            }
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsInputEditable
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return Tag == 11;
                }
            }
            /// <summary>
            /// Exposes the discriminator that every Is* property, both comparisons, equality and
            /// the hash read.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _tag;
                }
            }
            /// <summary>
            /// Supplies the debugger display string through F# structured printing with the %+0.8A
            /// format. ToString uses %+A instead.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [SpecialName]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<XlStyle, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<XlStyle, string>, Unit, string, string, XlStyle>("%+A")).Invoke(this);

            /// <summary>
            /// Orders only by tag. Equal tags give 0, otherwise the result is the difference, so
            /// StatusGood (8) against BodyInt (5) yields 3. Callers must test the sign, not compare
            /// against ±1. A null argument sorts below any instance and gives 1.
            /// </summary>
            public int CompareTo(XlStyle obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tag1 = _tag;
                        int tag2 = obj._tag;
                        return tag1 == tag2
                            ? 0
                            : tag1 - tag2;
                    }
                    return 1;
                }
                return obj == null
                    ? 0
                    : -1;
            }

            /// <summary>
            /// The cast throws InvalidCastException for an argument of any other type. A null
            /// argument passes the cast and reaches the typed overload, which returns 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((XlStyle)obj);
            }

            /// <summary>
            /// The comparer is never consulted because the tag alone decides the order, so results
            /// match CompareTo(XlStyle). XlCell relies on this overload when it breaks ties by
            /// style.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                XlStyle other = (XlStyle)obj;
                if (this != null)
                {
                    if (other != null)
                    {
                        int tag1 = _tag;
                        int tag2 = other._tag;
                        return tag1 == tag2
                            ? 0
                            : tag1 - tag2;
                    }
                    return 1;
                }
                return other == null
                    ? 0
                    : -1;
            }

            /// <summary>
            /// The hash is the tag itself, so equal styles hash equally and different cases never
            /// collide with each other.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                return this != null
                    ? _tag
                    : 0;
            }

            /// <summary>
            /// Goes through the F# generic equality comparer, which the overload above ignores, so
            /// the hash is simply the tag.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Structural equality also compares tags only, and comp is unused. Two nulls count as
            /// equal, while null and an instance do not.
            /// </summary>
            public bool Equals(XlStyle obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return _tag == obj._tag;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// The as-cast turns a null or foreign-typed argument into false instead of throwing.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                XlStyle other = obj as XlStyle;
                return other != null && Equals(other, comp);
            }

            /// <summary>
            /// Follows the same tag-only rule as the structural overload, so both equality paths
            /// always agree.
            /// </summary>
            public bool Equals(XlStyle obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return _tag == obj._tag;
                    }
                    return false;
                }
                return obj == null;
            }

            /// <summary>
            /// Used by hash-based collections together with GetHashCode. A value of any other type
            /// is never equal, and neither is null.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                XlStyle other = obj as XlStyle;
                return other != null && Equals(other);
            }
        }

        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        [System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType)]
        public abstract partial class XlCell : IEquatable<XlCell>, IStructuralEquatable, IComparable<XlCell>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Set once at construction. It selects the case (0 Str, 1 Num, 2 Int, 3 Bool, 4
            /// Formula, 5 Blank) and serves as the first ordering key.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// The constructor is internal, so only code in this assembly can supply a tag. The
            /// value must match the Is* checks below for the type tests and the casts in CompareTo
            /// to line up.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal XlCell(int _tag)
            {
                this._tag = _tag;
            }
            /// <summary>
            /// Builds a text cell carrying its style. Its tag 0 makes it sort before every other
            /// cell case.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static XlCell NewStr(string item1, XlStyle item2) => new XlCell.Str(item1, item2);
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool IsStr
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _tag == 0;
                }
            }
            /// <summary>
            /// Builds a cell with a double value, tag 1. Its payload ordering gives NaN special
            /// handling in CompareTo.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static XlCell NewNum(double item1, XlStyle item2) => new XlCell.Num(item1, item2);
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool IsNum
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _tag == 1;
                }
            }
            /// <summary>
            /// Builds a cell with a long value, tag 2. It is a separate case from Num, so integer
            /// cells compare exactly as long values and always sort after every Num cell.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static XlCell NewInt(long item1, XlStyle item2) => new XlCell.Int(item1, item2);
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool IsInt
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _tag == 2;
                }
            }
            /// <summary>
            /// Builds a boolean cell, tag 3. Comparison places false before true.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static XlCell NewBool(bool item1, XlStyle item2) => new XlCell.Bool(item1, item2);
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool IsBool
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _tag == 3;
                }
            }
            /// <summary>
            /// Builds a formula cell from an expression, an optional cached value and a style.
            /// CompareTo compares these in that order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static XlCell NewFormula(string _expr, FSharpOption<string> _cachedValueOpt, XlStyle item3) => new XlCell.Formula(_expr, _cachedValueOpt, item3);
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool IsFormula
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _tag == 4;
                }
            }
            /// <summary>
            /// Builds a cell that has only a style. Two Blank cells therefore differ only by their
            /// style tags.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public static XlCell NewBlank(XlStyle item) => new XlCell.Blank(item);
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public bool IsBlank
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _tag == 5;
                }
            }
            /// <summary>
            /// Same discriminator as _tag. CompareTo switches on it once the two tags are known to
            /// be equal.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            public int Tag
            {
                [System.Diagnostics.DebuggerNonUserCodeAttribute]
                get
                {
                    return _tag;
                }
            }
            /// <summary>
            /// Provides the debugger display string using the same %+0.8A structured format as
            /// XlStyle.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            [SpecialName]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<XlCell, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<XlCell, string>, Unit, string, string, XlCell>("%+A")).Invoke(this);



            /// <summary>
            /// Compares tags first and returns their raw difference, so Str (0) against Blank (5)
            /// gives -5. When tags match, the payload decides, then the style. Nulls sort first.
            /// </summary>
            public int CompareTo(XlCell obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int tag1 = _tag;
                        int tag2 = obj._tag;
                        if (tag1 != tag2)
                        {
                            return tag1 - tag2;
                        }
                        // The F# generic comparer passed to the nested comparisons. XlStyle
                        // ignores it, but the NaN fallback and the option comparison depend on it.
                        IComparer comparer = LanguagePrimitives.GenericComparer;
                        int result;
                        // Only equal tags reach this switch, so the casts below always match. Tag
                        // 0 (Str) falls through to the default branch.
                        switch (Tag)
                        {
                            case 1:
                            {
                                XlCell.Num self = (XlCell.Num)this;
                                XlCell.Num other = (XlCell.Num)obj;
                                double x = self.Item1;
                                double y = other.Item1;
                                // The three ordered tests cover every pair of ordinary numbers.
                                // Only when none of them holds, meaning at least one value is NaN,
                                // does the decision pass to the generic comparer.
                                result = x < y
                                    ? -1
                                    : x > y
                                        ? 1
                                        : x == y
                                            ? 0
                                            : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, x, y);
                                // When the numbers tie, the style breaks the tie. Num(2.5,
                                // BodyMono) against Num(2.5, BodyDecimal2) gives 4 - 6 = -2.
                                if (result != 0)
                                {
                                    return result;
                                }
                                return self.Item2.CompareTo(other.Item2, comparer);
                            }
                            case 2:
                            {
                                XlCell.Int self = (XlCell.Int)this;
                                XlCell.Int other = (XlCell.Int)obj;
                                long x = self.Item1;
                                long y = other.Item1;
                                // Builds the sign from two booleans instead of computing x - y,
                                // which could overflow a long, as long.MaxValue - (-1) would. With
                                // 3 against 7 this gives 0 - 1 = -1.
                                result = (x > y ? 1 : 0) - (x < y ? 1 : 0);
                                if (result != 0)
                                {
                                    return result;
                                }
                                return self.Item2.CompareTo(other.Item2, comparer);
                            }
                            case 3:
                            {
                                XlCell.Bool self = (XlCell.Bool)this;
                                XlCell.Bool other = (XlCell.Bool)obj;
                                // Maps false to 0 and true to 1, so true against false gives 1 and
                                // false sorts first.
                                result = (self.Item1 ? 1 : 0) - (other.Item1 ? 1 : 0);
                                if (result != 0)
                                {
                                    return result;
                                }
                                return self.Item2.CompareTo(other.Item2, comparer);
                            }
                            case 4:
                            {
                                XlCell.Formula self = (XlCell.Formula)this;
                                XlCell.Formula other = (XlCell.Formula)obj;
                                // Ordinal comparison uses character codes and ignores culture, so
                                // "B" (66) sorts before "a" (97). The result can be any magnitude,
                                // not just ±1.
                                result = string.CompareOrdinal(self.Expr, other.Expr);
                                if (result != 0)
                                {
                                    return result;
                                }
                                // Reached only when the expressions match exactly. The optional
                                // cached values are then ordered by F# generic comparison before
                                // the style is consulted.
                                result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comparer, self.cachedValueOpt, other.cachedValueOpt);
                                if (result != 0)
                                {
                                    return result;
                                }
                                return self.Item3.CompareTo(other.Item3, comparer);
                            }
                            case 5:
                            {
                                XlCell.Blank self = (XlCell.Blank)this;
                                XlCell.Blank other = (XlCell.Blank)obj;
                                // A Blank cell has no payload, so its order is the order of its
                                // styles' tags.
                                return self.item.CompareTo(other.item, comparer);
                            }
                            // Tag 0 is the only value left after cases 1 to 5, so this branch
                            // handles Str cells.
                            default:
                            {
                                XlCell.Str self = (XlCell.Str)this;
                                XlCell.Str other = (XlCell.Str)obj;
                                // Uses the same ordinal, culture-independent text ordering as the
                                // Formula expression, followed by the style as the tie-breaker.
                                result = string.CompareOrdinal(self.Item1, other.Item1);
                                if (result != 0)
                                {
                                    return result;
                                }
                                return self.Item2.CompareTo(other.Item2, comparer);
                            }
                        }
                    }
                    // A non-null cell compared with null returns 1, which places nulls before
                    // every cell.
                    return 1;
                }
                return obj == null
                    ? 0
                    : -1;
            }

            /// <summary>
            /// An argument of another type throws InvalidCastException. A null argument passes the
            /// cast and the typed overload returns 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((XlCell)obj);
            }
        }
    }
}
