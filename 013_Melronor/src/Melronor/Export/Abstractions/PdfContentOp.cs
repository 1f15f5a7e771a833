/*
 * Represents one item of PDF content as a closed set of four cases in the shape of an F# union, as
 * the Microsoft.FSharp.Core attributes describe: PdfRaw and PdfGlyphs each hold one string,
 * PdfSheetFraction holds two integers, and PdfTableFooter holds row counts, sheet values and three
 * sizes in points. The static NewX factories return the base type; readers test the case with the
 * IsX properties or Tag, then cast to the nested class to read its fields. Each nested case class
 * passes a fixed tag to the base constructor, and that tag drives the IsX properties and the first
 * step of both CompareTo overloads and of Equals with a comparer. Same-case pairs are then handed
 * to PdfHelpers, while ToString and the debugger display go through F# structured printf. Nested
 * debug-view classes let the debugger show each case's hidden fields as named properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using AddressParsing;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    /// <summary>
    /// The attributes mark the type as a union whose case representation is not public, so code
    /// outside the nested classes works through the factories, Tag and the IsX properties. The
    /// class is abstract: every instance is one of the four nested case classes, and all of them
    /// are immutable because every field is readonly.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    internal abstract class PdfContentOp : IEquatable<PdfContentOp>, IStructuralEquatable, IComparable<PdfContentOp>, IComparable, IStructuralComparable 
    {
        /// <summary>
        /// Case discriminator set once by the constructor: 0 for PdfRaw, 1 for PdfGlyphs, 2 for
        /// PdfSheetFraction, 3 for PdfTableFooter. Hidden from the debugger because the debug views
        /// already show which case an object is.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Called only through the case constructors with their fixed tag; the DynamicDependency
        /// attribute keeps the fields, properties and nested types of PdfContentOp from being
        /// trimmed away while this constructor is kept.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
        [DebuggerNonUserCode]
        internal PdfContentOp(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Factory for case 0; the string is stored as given, with no null or content check.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        internal static PdfContentOp NewPdfRaw(string item)
        {
            return new PdfRaw(item);
        }

        /// <summary>
        /// True only for PdfRaw instances, since that is the only class built with tag 0; the tag
        /// numbers here must stay in step with the base(...) calls in the case classes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsPdfRaw
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }

        /// <summary>
        /// Factory for case 1; like NewPdfRaw it keeps the string exactly as passed.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        internal static PdfContentOp NewPdfGlyphs(string item)
        {
            return new PdfGlyphs(item);
        }

        /// <summary>
        /// True only for PdfGlyphs, the class built with tag 1.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsPdfGlyphs
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 1;
            }
        }

        /// <summary>
        /// Factory for case 2; both integers are stored unchanged, so any range rules on sheet
        /// index or total must be kept by the caller.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        internal static PdfContentOp NewPdfSheetFraction(int _sheetIdx, int _minTotal)
        {
            return new PdfSheetFraction(_sheetIdx, _minTotal);
        }

        /// <summary>
        /// True only for PdfSheetFraction, the class built with tag 2.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsPdfSheetFraction
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 2;
            }
        }

        /// <summary>
        /// Factory for case 3; argument order matches the constructor and the field index order in
        /// the CompilationMapping attributes, and no relation between the row numbers or the sizes
        /// is checked here.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        internal static PdfContentOp NewPdfTableFooter(int _firstRow, int _lastRow, int _totalRows, int _sheetIdx, int _minTotal, double _maxWidthPt, double _fontSizePt, double _minFontSizePt)
        {
            return new PdfTableFooter(_firstRow, _lastRow, _totalRows, _sheetIdx, _minTotal, _maxWidthPt, _fontSizePt, _minFontSizePt);
        }

        /// <summary>
        /// True only for PdfTableFooter, the class built with tag 3.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal bool IsPdfTableFooter
        {
            [DebuggerNonUserCode]
            get
            {
                return this.Tag == 3;
            }
        }

        /// <summary>
        /// Read-only view of _tag for callers that switch on the case number instead of using the
        /// IsX properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        internal int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return this._tag;
            }
        }

        /// <summary>
        /// Used by the DebuggerDisplay attribute on the class and on every case, so the debugger
        /// shows the same structured text as F# printing, with a format string separate from the
        /// one ToString uses.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PdfContentOp, string>>(new PrintfFormat<FSharpFunc<PdfContentOp, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Formats the value with F# structured printing ("%+A"), which prints the case name and
        /// its fields.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PdfContentOp, string>>(new PrintfFormat<FSharpFunc<PdfContentOp, string>, Unit, string, string, PdfContentOp>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders values first by case and only then by contents: a PdfRaw (tag 0) against a
        /// PdfTableFooter (tag 3) returns 0 - 3 = -3 without looking at fields. Null sorts below
        /// any instance.
        /// </summary>
        public int CompareTo(PdfContentOp obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Tags are small non-negative numbers, so subtracting one from the other
                    // cannot overflow.
                    int num = this._tag;
                    int num2 = obj._tag;
                    if (num == num2)
                    {
                        // Same case on both sides, so the field-by-field ordering is left to
                        // PdfHelpers.
                        return PdfHelpers.ComparePdfContentOp(this, obj, null);
                    }

                    return num - num2;
                }

                // A non-null value against a null one is always greater.
                return 1;
            }

            // The remaining branches compare null with null (0) or null with an instance (-1).
            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Casts before delegating, so passing an object that is not a PdfContentOp throws
        /// InvalidCastException, while null reaches the typed overload and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((PdfContentOp)obj);
        }

        /// <summary>
        /// Structural comparison used by comparers that walk nested values; it keeps the same
        /// tag-first order as the typed CompareTo and differs only in passing comp on for the
        /// same-case step.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // Direct cast, so an object of another type throws here rather than returning an
            // order.
            PdfContentOp other = (PdfContentOp)obj;
            if (this != null)
            {
                if (other != null)
                {
                    int num = this._tag;
                    int num2 = other._tag;
                    if (num == num2)
                    {
                        // The supplied comparer travels into PdfHelpers so that nested fields are
                        // compared with the caller's comparer rather than the default one.
                        return PdfHelpers.ComparePdfContentOpWithComparer(comp, this, other, null);
                    }

                    return num - num2;
                }

                return 1;
            }

            if (other != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Hashing is left entirely to PdfHelpers with the given comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                return PdfHelpers.GetPdfContentOpHashCode(comp, this, null);
            }

            return 0;
        }

        /// <summary>
        /// Sealed so every case hashes the same way; uses F#'s generic equality comparer, which
        /// keeps the hash in line with the structural Equals overrides.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Tag check first: values of different cases are never equal, and only same-case pairs
        /// reach PdfHelpers for field comparison.
        /// </summary>
        internal bool Equals(PdfContentOp obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = this._tag;
                    int tag = obj._tag;
                    if (num == tag)
                    {
                        // The comp argument is not forwarded here; the helper receives the two
                        // values and null.
                        return PdfHelpers.PdfContentOpEquals(this, obj, null);
                    }

                    return false;
                }

                return false;
            }

            // Reached only when this is null; equal only when obj is also null.
            return !(obj != null);
        }

        /// <summary>
        /// The IStructuralEquatable entry point: anything that is not a PdfContentOp, including
        /// null, is unequal, otherwise the typed comparer overload decides.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            PdfContentOp self = this;
            PdfContentOp other = obj as PdfContentOp;
            if (other != null)
            {
                return self.Equals(other, comp);
            }

            return false;
        }

        /// <summary>
        /// The IEquatable entry point; unlike the comparer overload it does no tag check of its own
        /// and passes both values straight to PdfContentOpTaggedEquals.
        /// </summary>
        public bool Equals(PdfContentOp obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return PdfHelpers.PdfContentOpTaggedEquals(this, obj, null);
                }

                return false;
            }

            return !(obj != null);
        }

        /// <summary>
        /// Sealed so all cases share this logic; a null or foreign-typed argument gives false
        /// before the typed Equals is reached.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            PdfContentOp other = obj as PdfContentOp;
            if (other != null)
            {
                return this.Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Case 0, holding one string. Its debugger view is PdfRawDebugView because the field
        /// itself is hidden from the debugger.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(PdfRawDebugView))]
        [Serializable]
        internal class PdfRaw : PdfContentOp
        {
            /// <summary>
            /// The string given to NewPdfRaw, stored without change.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item;

            /// <summary>
            /// Keeps the base type's members from being trimmed whenever this constructor is kept,
            /// the same as in the other case classes.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
            [DebuggerNonUserCode]
            internal PdfRaw(string item)
                : base(0)
            {
                this.item = item;
            }

            /// <summary>
            /// Field 0 of case 0 in the union metadata; returns the stored string.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            internal string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }

        /// <summary>
        /// Case 1, with the same layout as PdfRaw but tag 1, so a PdfRaw and a PdfGlyphs holding
        /// the same text still differ in comparison and equality.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(PdfGlyphsDebugView))]
        [Serializable]
        internal class PdfGlyphs : PdfContentOp
        {
            /// <summary>
            /// The string given to NewPdfGlyphs, stored without change.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string item;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
            [DebuggerNonUserCode]
            internal PdfGlyphs(string item)
                : base(1)
            {
                this.item = item;
            }

            /// <summary>
            /// Field 0 of case 1; returns the stored string.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            internal string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }

        /// <summary>
        /// Case 2, holding two integers in the order sheetIdx then minTotal, matching field indexes
        /// 0 and 1 in its CompilationMapping attributes.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(PdfSheetFractionDebugView))]
        [Serializable]
        internal class PdfSheetFraction : PdfContentOp
        {
            /// <summary>
            /// Stored exactly as passed to NewPdfSheetFraction; no range is enforced.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _sheetIdx;

            /// <summary>
            /// Stored exactly as passed; no lower or upper bound is enforced.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _minTotal;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
            [DebuggerNonUserCode]
            internal PdfSheetFraction(int _sheetIdx, int _minTotal)
                : base(2)
            {
                this._sheetIdx = _sheetIdx;
                this._minTotal = _minTotal;
            }

            /// <summary>
            /// Lower-case property names follow the field names as they stand, and the union
            /// metadata maps them to positions 0 and 1 of case 2.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            internal int sheetIdx
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._sheetIdx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            internal int minTotal
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._minTotal;
                }
            }
        }

        /// <summary>
        /// Case 3, holding eight values: five integers followed by three doubles, in the order the
        /// factory takes them.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(PdfTableFooterDebugView))]
        [Serializable]
        internal class PdfTableFooter : PdfContentOp
        {
            /// <summary>
            /// The five integers below are kept as given; nothing here checks that firstRow is at
            /// most lastRow or that either lies within totalRows.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _firstRow;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _lastRow;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _totalRows;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _sheetIdx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _minTotal;

            /// <summary>
            /// The three doubles are stored unchanged, so NaN, negative or zero sizes are kept as
            /// they are.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _maxWidthPt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _fontSizePt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _minFontSizePt;

            /// <summary>
            /// Sets every field from its argument of the same name, with tag 3 passed to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
            [DebuggerNonUserCode]
            internal PdfTableFooter(int _firstRow, int _lastRow, int _totalRows, int _sheetIdx, int _minTotal, double _maxWidthPt, double _fontSizePt, double _minFontSizePt)
                : base(3)
            {
                this._firstRow = _firstRow;
                this._lastRow = _lastRow;
                this._totalRows = _totalRows;
                this._sheetIdx = _sheetIdx;
                this._minTotal = _minTotal;
                this._maxWidthPt = _maxWidthPt;
                this._fontSizePt = _fontSizePt;
                this._minFontSizePt = _minFontSizePt;
            }

            /// <summary>
            /// Field indexes 0 to 7 in the metadata follow the constructor's argument order;
            /// reordering either side breaks that mapping.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            internal int firstRow
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._firstRow;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            internal int lastRow
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._lastRow;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            internal int totalRows
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._totalRows;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            internal int sheetIdx
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._sheetIdx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 4)]
            [DebuggerNonUserCode]
            internal int minTotal
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._minTotal;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 5)]
            [DebuggerNonUserCode]
            internal double maxWidthPt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._maxWidthPt;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 6)]
            [DebuggerNonUserCode]
            internal double fontSizePt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fontSizePt;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 7)]
            [DebuggerNonUserCode]
            internal double minFontSizePt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._minFontSizePt;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for PdfRaw, named by the DebuggerTypeProxy attribute on that class; it
        /// reads the hidden field through a stored reference to the case object.
        /// </summary>
        [SpecialName]
        internal class PdfRawDebugView
        {
            /// <summary>
            /// The case being shown; hidden so the debugger lists only Item.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PdfRaw _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
            [DebuggerNonUserCode]
            public PdfRawDebugView(PdfRaw obj)
            {
                this._obj = obj;
            }

            /// <summary>
            /// Same metadata position as PdfRaw.Item, so the proxy shows the field under its union
            /// name.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for PdfGlyphs, built the same way as PdfRawDebugView.
        /// </summary>
        [SpecialName]
        internal class PdfGlyphsDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PdfGlyphs _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
            [DebuggerNonUserCode]
            public PdfGlyphsDebugView(PdfGlyphs obj)
            {
                this._obj = obj;
            }

            /// <summary>
            /// Returns the glyphs case's string directly from its field.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for PdfSheetFraction, giving its two hidden fields public names.
        /// </summary>
        [SpecialName]
        internal class PdfSheetFractionDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PdfSheetFraction _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
            [DebuggerNonUserCode]
            public PdfSheetFractionDebugView(PdfSheetFraction obj)
            {
                this._obj = obj;
            }

            /// <summary>
            /// Reads the case's field directly rather than through the internal property.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public int sheetIdx
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._sheetIdx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public int minTotal
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._minTotal;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for PdfTableFooter, listing all eight fields as public properties.
        /// </summary>
        [SpecialName]
        internal class PdfTableFooterDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PdfTableFooter _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfContentOp))]
            [DebuggerNonUserCode]
            public PdfTableFooterDebugView(PdfTableFooter obj)
            {
                // Keeps a reference to the shown case; every property below reads its field on
                // demand.
                this._obj = obj;
            }

            /// <summary>
            /// Properties follow the same index order as the case's own properties, so the debugger
            /// lists them in constructor order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public int firstRow
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._firstRow;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public int lastRow
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._lastRow;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public int totalRows
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._totalRows;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public int sheetIdx
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._sheetIdx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 4)]
            [DebuggerNonUserCode]
            public int minTotal
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._minTotal;
                }
            }

            /// <summary>
            /// The three size values follow the five integers, as in the case class.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3, 5)]
            [DebuggerNonUserCode]
            public double maxWidthPt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._maxWidthPt;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 6)]
            [DebuggerNonUserCode]
            public double fontSizePt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fontSizePt;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 7)]
            [DebuggerNonUserCode]
            public double minFontSizePt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._minFontSizePt;
                }
            }
        }
    }
}
