/*
 * Ten kinds of immutable drawing record share the abstract base GrafcetPrimitive. Each nested case
 * class stores its values in readonly fields and passes a fixed tag from 0 to 9 to the base
 * constructor. Callers create records through the static New* methods and tell them apart with Tag
 * or the Is* properties. Equality, hashing and ordering all compare tags first, so records of
 * different kinds are never equal and order by the difference of their tags. Within one kind,
 * CompareTo and Equals read the fields they handle in declaration order, GetHashCode folds them in
 * reverse, and some of the work goes to ExportConstants.GrafcetComparers2 helpers. The nested
 * *DebugView classes show the hidden fields to the debugger, and ToString and the debugger display
 * use F# %A formatting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcOpen
{
    /// <summary>
    /// Abstract root of the union. The CompilationMapping SumType attribute lets F# reflection
    /// treat it as a union type. The five comparison and equality interfaces let values sit in
    /// sorted collections, hash sets and F# structural comparisons. The only constructor is
    /// internal, so subclasses can come only from this assembly. That keeps intact the tag-to-class
    /// mapping that every switch below relies on. DebuggerDisplay routes the watch-window summary
    /// through __DebugDisplay.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class GrafcetPrimitive : System.IEquatable<GrafcetPrimitive>, System.Collections.IStructuralEquatable, System.IComparable<GrafcetPrimitive>, System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Case number of the instance, written once by the base constructor. The nested
        /// constructors pass GpRect 0, GpDoubleRect 1, GpEnclosingRect 2, GpMacroRect 3, GpLine 4,
        /// GpDoubleBar 5, GpArrowHead 6, GpJunctionDot 7, GPrimText 8 and GpMultilineText 9. The
        /// switch statements cast this to the class that belongs to the tag. If a new class reused
        /// one of these numbers, those casts would throw InvalidCastException.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Reachable only through the nested case constructors. DynamicDependency tells the trimmer
        /// to keep the fields, properties and nested types of GrafcetPrimitive. The F# %A printing
        /// and the debugger views read these through reflection at run time.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
        [System.Diagnostics.DebuggerNonUserCode]
        internal GrafcetPrimitive(int _tag)
        {
            // The tag is the only state the base class holds; every other value lives in the case
            // subclass that called this constructor.
            this._tag = _tag;
        }

        /// <summary>
        /// Factory for tag 0. The five values are stored exactly as passed, with no range or null
        /// checks. A null layer or strokeHex is therefore kept, and it later sorts before any
        /// non-null string under string.CompareOrdinal. _fillHexOpt is an F# option whose None is a
        /// null reference; the option-aware comparisons and hashes below accept that null.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpRect(string _layer, GrafcetRectMm _rect, double _strokeMm, string _strokeHex, FSharpOption<string> _fillHexOpt)
        {
            // The result is typed as the base so it can go straight into a list of mixed
            // primitives. To read the fields, callers test IsGpRect or Tag and then cast to
            // GrafcetPrimitive.GpRect.
            return new GrafcetPrimitive.GpRect(_layer, _rect, _strokeMm, _strokeHex, _fillHexOpt);
        }

        /// <summary>
        /// Reads Tag instead of doing a type test, so it always agrees with the switch statements
        /// below. It is true for tag 0 and false for the nine others.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpRect
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }

        /// <summary>
        /// Factory for tag 1. _outer is the enclosing rectangle; _insetMm, _outerStrokeMm and
        /// _innerStrokeMm are stored as given. Nothing checks that the inset fits inside _outer or
        /// that the widths are positive, so a negative inset or a zero width is kept. GetHashCode
        /// and the comparer-aware Equals read all seven values directly.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpDoubleRect(string _layer, GrafcetRectMm _outer, double _insetMm, double _outerStrokeMm, double _innerStrokeMm, string _strokeHex, FSharpOption<string> _fillHexOpt)
        {
            // Argument order matches the GpDoubleRect constructor one to one. The inset and the
            // two widths are all plain doubles, so swapping two of them still compiles and
            // silently builds a different value.
            return new GrafcetPrimitive.GpDoubleRect(_layer, _outer, _insetMm, _outerStrokeMm, _innerStrokeMm, _strokeHex, _fillHexOpt);
        }

        /// <summary>
        /// True only when Tag is 1.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpDoubleRect
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 1;
            }
        }

        /// <summary>
        /// Factory for tag 2, taking the same five values as NewGpRect. The result is still a
        /// different case. A GpRect and a GpEnclosingRect built from identical arguments are
        /// unequal and start their hashes from seeds 0 and 2. CompareTo returns 0 - 2 = -2 for the
        /// GpRect.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpEnclosingRect(string _layer, GrafcetRectMm _rect, double _strokeMm, string _strokeHex, FSharpOption<string> _fillHexOpt)
        {
            return new GrafcetPrimitive.GpEnclosingRect(_layer, _rect, _strokeMm, _strokeHex, _fillHexOpt);
        }

        /// <summary>
        /// True only when Tag is 2. IsGpRect is false for such a value even though its field set is
        /// the same.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpEnclosingRect
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 2;
            }
        }

        /// <summary>
        /// Factory for tag 3, again with GpRect's field set. Against a GpEnclosingRect made from
        /// the same values, CompareTo on the macro rectangle returns 3 - 2 = 1, so it sorts after
        /// the enclosing rectangle.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpMacroRect(string _layer, GrafcetRectMm _rect, double _strokeMm, string _strokeHex, FSharpOption<string> _fillHexOpt)
        {
            return new GrafcetPrimitive.GpMacroRect(_layer, _rect, _strokeMm, _strokeHex, _fillHexOpt);
        }

        /// <summary>
        /// True only when Tag is 3.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpMacroRect
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 3;
            }
        }

        /// <summary>
        /// Factory for tag 4, holding the end points (_x1, _y1) and (_x2, _y2), a stroke width and
        /// a colour string. The ends are not reordered. A segment from A to B and the same segment
        /// from B to A are distinct under the comparer-aware Equals and under the hash, which take
        /// each coordinate by position.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpLine(string _layer, double _x1, double _y1, double _x2, double _y2, double _strokeMm, string _strokeHex)
        {
            // GpLine carries no fill value, which is why its hash and equality end at _strokeHex
            // where the rectangle kinds go on to a fill option.
            return new GrafcetPrimitive.GpLine(_layer, _x1, _y1, _x2, _y2, _strokeMm, _strokeHex);
        }

        /// <summary>
        /// True only when Tag is 4.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpLine
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 4;
            }
        }

        /// <summary>
        /// Factory for tag 5. Unlike NewGpLine, the parameters run x1, x2, yTop, so there is a
        /// single y value and a _gapMm. Passing (x1, y1, x2, ...) out of habit from GpLine still
        /// compiles because every argument is a double, and it silently stores a y coordinate as
        /// _x2.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpDoubleBar(string _layer, double _x1, double _x2, double _yTop, double _gapMm, double _strokeMm, string _strokeHex)
        {
            return new GrafcetPrimitive.GpDoubleBar(_layer, _x1, _x2, _yTop, _gapMm, _strokeMm, _strokeHex);
        }

        /// <summary>
        /// True only when Tag is 5.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpDoubleBar
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 5;
            }
        }

        /// <summary>
        /// Factory for tag 6. The tip point and the direction pair (_dirX, _dirY) are stored as
        /// given, and the direction is not normalised. Directions (1, 0) and (2, 0) therefore make
        /// two unequal values even though they share a heading. The colour here is a plain string
        /// _fillHex, not an option as in the rectangle kinds.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpArrowHead(string _layer, double _tipX, double _tipY, double _dirX, double _dirY, double _sizeMm, string _fillHex)
        {
            return new GrafcetPrimitive.GpArrowHead(_layer, _tipX, _tipY, _dirX, _dirY, _sizeMm, _fillHex);
        }

        /// <summary>
        /// True only when Tag is 6.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpArrowHead
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 6;
            }
        }

        /// <summary>
        /// Factory for tag 7: a centre (_cx, _cy), a radius and a fill colour string, all stored
        /// unchecked. A zero, negative or NaN radius is kept as passed.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpJunctionDot(string _layer, double _cx, double _cy, double _radiusMm, string _fillHex)
        {
            return new GrafcetPrimitive.GpJunctionDot(_layer, _cx, _cy, _radiusMm, _fillHex);
        }

        /// <summary>
        /// True only when Tag is 7.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpJunctionDot
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 7;
            }
        }

        /// <summary>
        /// Factory for tag 8, keeping ten values. They are a position (_x, _yBaseline), a width
        /// limit, a font size, the text, a colour, an _align string taken as is, a bold flag and a
        /// GrafcetRectMm box. Nothing here ties _boxBounds to the other numbers, so any agreement
        /// between them is up to the caller.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGPrimText(string _layer, double _x, double _yBaseline, double _maxWidthMm, double _fontSizeMm, string _text, string _colorHex, string _align, bool _bold, GrafcetRectMm _boxBounds)
        {
            return new GrafcetPrimitive.GPrimText(_layer, _x, _yBaseline, _maxWidthMm, _fontSizeMm, _text, _colorHex, _align, _bold, _boxBounds);
        }

        /// <summary>
        /// True only when Tag is 8.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGPrimText
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 8;
            }
        }

        /// <summary>
        /// Factory for tag 9. _lines and _fullRawText are stored side by side and never checked
        /// against each other. Both take part in equality, ordering and hashing, so two values with
        /// the same lines but different raw text are unequal. An empty FSharpList is accepted as
        /// _lines.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
        [System.Diagnostics.DebuggerNonUserCode]
        public static GrafcetPrimitive NewGpMultilineText(string _layer, double _x, double _yTop, double _widthMm, double _lineHeightMm, double _fontSizeMm, FSharpList<string> _lines, string _fullRawText, string _colorHex, GrafcetRectMm _boxBounds)
        {
            return new GrafcetPrimitive.GpMultilineText(_layer, _x, _yTop, _widthMm, _lineHeightMm, _fontSizeMm, _lines, _fullRawText, _colorHex, _boxBounds);
        }

        /// <summary>
        /// True only when Tag is 9.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGpMultilineText
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 9;
            }
        }

        /// <summary>
        /// Public view of _tag, read by every Is* property and every switch in this class. For
        /// instances made by the factories it is always between 0 and 9.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this._tag;
            }
        }

        /// <summary>
        /// Backs the DebuggerDisplay attribute on the base and on each case class. It formats the
        /// instance with F# %A structured printing using the "%+0.8A" pattern, so the watch window
        /// shows the case and its field values with no hand-written formatter.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetPrimitive, string>>(new PrintfFormat<FSharpFunc<GrafcetPrimitive, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Same F# %A printing with the "%+A" pattern. Code that parses this text depends on the
        /// layout that F# printing produces, not on anything fixed in this class.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetPrimitive, string>>(new PrintfFormat<FSharpFunc<GrafcetPrimitive, string>, Unit, string, string, GrafcetPrimitive>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders two primitives, first by tag and then field by field in declaration order,
        /// returning the first non-zero step. Test only the sign of the result: the tag difference
        /// and ordinal string results are not limited to -1, 0 and 1. Strings use
        /// string.CompareOrdinal and doubles give -1, 0 or 1. Rectangles, lists and options use
        /// LanguagePrimitives.GenericComparer. Some kinds hand the final decision to
        /// ExportConstants.GrafcetComparers2 helpers.
        /// </summary>
        public int CompareTo(GrafcetPrimitive obj)
        {
            // A null receiver ties with a null argument and sorts before any instance. An ordinary
            // instance call in C# never reaches this branch.
            if (this == null)
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // The copies feed the null checks that follow. A null argument against a non-null
                // receiver ends at the return 1 further down, so nulls sort first.
                GrafcetPrimitive grafcetPrimitive = this;
                GrafcetPrimitive grafcetPrimitive2 = obj;
                if (grafcetPrimitive != null)
                {
                    if (grafcetPrimitive2 != null)
                    {
                        // Tags are read from the field on both sides. When they differ, the switch
                        // is skipped and the difference is returned: a GpMacroRect (3) against a
                        // GpLine (4) gives -1, and a GPrimText (8) against a GpRect (0) gives 8.
                        int num = grafcetPrimitive._tag;
                        int num2 = grafcetPrimitive2._tag;
                        if (num == num2)
                        {
                            // Equal tags mean obj is the same case class as this, which is why the
                            // paired casts in each branch succeed.
                            switch (this.Tag)
                            {
                                case 0:
                                    {
                                        // GpRect orders by layer, rect, strokeMm, strokeHex, then
                                        // fillHexOpt. Each step returns as soon as it finds a
                                        // difference, so later fields only break ties.
                                        GrafcetPrimitive.GpRect gpRect = (GrafcetPrimitive.GpRect)(object)this;
                                        GrafcetPrimitive.GpRect other = (GrafcetPrimitive.GpRect)(object)obj;
                                        int num3;
                                        // Layers compare ordinally, case-sensitive and
                                        // culture-independent. "Top" sorts before "top" because
                                        // 'T' (84) is less than 't' (116), and a null layer sorts
                                        // before any string.
                                        num3 = string.CompareOrdinal(gpRect._layer, other._layer);
                                        if (num3 != 0)
                                        {
                                            return num3;
                                        }
                                        // Rectangles order through GrafcetRectMm's own
                                        // comparer-taking CompareTo, given F#'s generic comparer.
                                        IComparer genericComparer2 = LanguagePrimitives.GenericComparer;
                                        int num4;
                                        GrafcetRectMm rect = gpRect._rect;
                                        GrafcetRectMm other2 = other._rect;
                                        num4 = rect.CompareTo(other2, genericComparer2);
                                        if (num4 != 0)
                                        {
                                            return num4;
                                        }
                                        IComparer genericComparer3 = LanguagePrimitives.GenericComparer;
                                        int num5;
                                        double num6 = gpRect._strokeMm;
                                        double num7 = other._strokeMm;
                                        int num8;
                                        // Three-way test of the stroke widths. 0.35 against 0.5
                                        // gives -1, 0.5 against 0.35 gives 1, and equal values
                                        // give 0.
                                        if (num6 < num7)
                                        {
                                            num8 = -1;
                                        }
                                        else if (num6 > num7)
                                        {
                                            num8 = 1;
                                        }
                                        else if (num6 == num7)
                                        {
                                            num8 = 0;
                                        }
                                        else
                                        {
                                            // All three tests fail only when at least one width is
                                            // NaN. Only that case goes to the generic comparer,
                                            // which then decides where NaN lands.
                                            num8 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer3, num6, num7);
                                        }
                                        num5 = num8;
                                        if (num5 != 0)
                                        {
                                            return num5;
                                        }
                                        int num9;
                                        // Colour strings compare ordinally like the layer.
                                        // "#ff0000" and "#FF0000" differ, and the lower-case one
                                        // sorts after because 'f' (102) exceeds 'F' (70).
                                        num9 = string.CompareOrdinal(gpRect._strokeHex, other._strokeHex);
                                        if (num9 != 0)
                                        {
                                            return num9;
                                        }
                                        // The last tie-breaker is the optional fill, under F#
                                        // generic comparison. There an absent fill (None, held as
                                        // null) sorts before any present one.
                                        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, gpRect._fillHexOpt, other._fillHexOpt);
                                    }
                                case 1:
                                    {
                                        // For GpDoubleRect, only the layer, the outer rectangle
                                        // and the inset are ordered in this method. After that the
                                        // result comes from a GrafcetComparers2 helper.
                                        GrafcetPrimitive.GpDoubleRect gpDoubleRect = (GrafcetPrimitive.GpDoubleRect)(object)this;
                                        GrafcetPrimitive.GpDoubleRect other3 = (GrafcetPrimitive.GpDoubleRect)(object)obj;
                                        int num10;
                                        num10 = string.CompareOrdinal(gpDoubleRect._layer, other3._layer);
                                        if (num10 != 0)
                                        {
                                            return num10;
                                        }
                                        IComparer genericComparer6 = LanguagePrimitives.GenericComparer;
                                        int num11;
                                        GrafcetRectMm outer = gpDoubleRect._outer;
                                        GrafcetRectMm other4 = other3._outer;
                                        // Outer rectangles compare through GrafcetRectMm.CompareTo
                                        // with the generic comparer, as the bounds do in case 0.
                                        num11 = outer.CompareTo(other4, genericComparer6);
                                        if (num11 != 0)
                                        {
                                            return num11;
                                        }
                                        IComparer genericComparer7 = LanguagePrimitives.GenericComparer;
                                        int num12;
                                        double num13 = gpDoubleRect._insetMm;
                                        double num14 = other3._insetMm;
                                        int num15;
                                        // Same three-way double test as for the stroke widths,
                                        // applied to the inset. A NaN inset falls through to the
                                        // generic comparer.
                                        if (num13 < num14)
                                        {
                                            num15 = -1;
                                        }
                                        else if (num13 > num14)
                                        {
                                            num15 = 1;
                                        }
                                        else if (num13 == num14)
                                        {
                                            num15 = 0;
                                        }
                                        else
                                        {
                                            num15 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer7, num13, num14);
                                        }
                                        num12 = num15;
                                        if (num12 != 0)
                                        {
                                            return num12;
                                        }
                                        // When layer, outer and inset all tie, the answer is
                                        // whatever
                                        // ExportConstants.GrafcetComparers2.CompareDoubleRectPrimitives
                                        // returns for the two cases and a null third argument.
                                        // This method reads neither stroke width, the colour nor
                                        // the fill for this kind.
                                        return ExportConstants.GrafcetComparers2.CompareDoubleRectPrimitives(gpDoubleRect, other3, null);
                                    }
                                case 2:
                                    {
                                        // GpEnclosingRect orders exactly like GpRect: layer, rect,
                                        // strokeMm, strokeHex, fillHexOpt. Change the two branches
                                        // together if the rectangle kinds are meant to order
                                        // alike.
                                        GrafcetPrimitive.GpEnclosingRect gpEnclosingRect = (GrafcetPrimitive.GpEnclosingRect)(object)this;
                                        GrafcetPrimitive.GpEnclosingRect other5 = (GrafcetPrimitive.GpEnclosingRect)(object)obj;
                                        int num16;
                                        num16 = string.CompareOrdinal(gpEnclosingRect._layer, other5._layer);
                                        if (num16 != 0)
                                        {
                                            return num16;
                                        }
                                        IComparer genericComparer9 = LanguagePrimitives.GenericComparer;
                                        int num17;
                                        GrafcetRectMm rect = gpEnclosingRect._rect;
                                        GrafcetRectMm other6 = other5._rect;
                                        num17 = rect.CompareTo(other6, genericComparer9);
                                        if (num17 != 0)
                                        {
                                            return num17;
                                        }
                                        IComparer genericComparer10 = LanguagePrimitives.GenericComparer;
                                        int num18;
                                        double num19 = gpEnclosingRect._strokeMm;
                                        double num20 = other5._strokeMm;
                                        int num21;
                                        if (num19 < num20)
                                        {
                                            num21 = -1;
                                        }
                                        else if (num19 > num20)
                                        {
                                            num21 = 1;
                                        }
                                        else if (num19 == num20)
                                        {
                                            num21 = 0;
                                        }
                                        else
                                        {
                                            num21 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer10, num19, num20);
                                        }
                                        num18 = num21;
                                        if (num18 != 0)
                                        {
                                            return num18;
                                        }
                                        int num22;
                                        num22 = string.CompareOrdinal(gpEnclosingRect._strokeHex, other5._strokeHex);
                                        if (num22 != 0)
                                        {
                                            return num22;
                                        }
                                        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, gpEnclosingRect._fillHexOpt, other5._fillHexOpt);
                                    }
                                case 3:
                                    {
                                        // GpMacroRect repeats the GpRect order too. Only the tag
                                        // check before the switch keeps a macro rectangle apart
                                        // from a plain one with equal fields.
                                        GrafcetPrimitive.GpMacroRect gpMacroRect = (GrafcetPrimitive.GpMacroRect)(object)this;
                                        GrafcetPrimitive.GpMacroRect other7 = (GrafcetPrimitive.GpMacroRect)(object)obj;
                                        int num23;
                                        num23 = string.CompareOrdinal(gpMacroRect._layer, other7._layer);
                                        if (num23 != 0)
                                        {
                                            return num23;
                                        }
                                        IComparer genericComparer13 = LanguagePrimitives.GenericComparer;
                                        int num24;
                                        GrafcetRectMm rect = gpMacroRect._rect;
                                        GrafcetRectMm other8 = other7._rect;
                                        num24 = rect.CompareTo(other8, genericComparer13);
                                        if (num24 != 0)
                                        {
                                            return num24;
                                        }
                                        IComparer genericComparer14 = LanguagePrimitives.GenericComparer;
                                        int num25;
                                        double num26 = gpMacroRect._strokeMm;
                                        double num27 = other7._strokeMm;
                                        int num28;
                                        if (num26 < num27)
                                        {
                                            num28 = -1;
                                        }
                                        else if (num26 > num27)
                                        {
                                            num28 = 1;
                                        }
                                        else if (num26 == num27)
                                        {
                                            num28 = 0;
                                        }
                                        else
                                        {
                                            num28 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer14, num26, num27);
                                        }
                                        num25 = num28;
                                        if (num25 != 0)
                                        {
                                            return num25;
                                        }
                                        int num29;
                                        num29 = string.CompareOrdinal(gpMacroRect._strokeHex, other7._strokeHex);
                                        if (num29 != 0)
                                        {
                                            return num29;
                                        }
                                        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(LanguagePrimitives.GenericComparer, gpMacroRect._fillHexOpt, other7._fillHexOpt);
                                    }
                                case 4:
                                    {
                                        // For GpLine, only the layer and x1 are checked here
                                        // before a GrafcetComparers2 helper takes over.
                                        GrafcetPrimitive.GpLine gpLine = (GrafcetPrimitive.GpLine)(object)this;
                                        GrafcetPrimitive.GpLine other9 = (GrafcetPrimitive.GpLine)(object)obj;
                                        int num30;
                                        num30 = string.CompareOrdinal(gpLine._layer, other9._layer);
                                        if (num30 != 0)
                                        {
                                            return num30;
                                        }
                                        IComparer genericComparer17 = LanguagePrimitives.GenericComparer;
                                        int num31;
                                        // Three-way comparison of the first x coordinate, with the
                                        // same NaN fallback to the generic comparer.
                                        double num32 = gpLine._x1;
                                        double num33 = other9._x1;
                                        int num34;
                                        if (num32 < num33)
                                        {
                                            num34 = -1;
                                        }
                                        else if (num32 > num33)
                                        {
                                            num34 = 1;
                                        }
                                        else if (num32 == num33)
                                        {
                                            num34 = 0;
                                        }
                                        else
                                        {
                                            num34 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer17, num32, num33);
                                        }
                                        num31 = num34;
                                        // Unlike the layer step, only a negative x1 result returns
                                        // here. Zero, one, or any non-negative comparer result for
                                        // NaN flows on. For x1 = 10 against 5, the 1 is passed on,
                                        // not returned.
                                        if (num31 < 0)
                                        {
                                            return num31;
                                        }
                                        // The x1 result goes to
                                        // ExportConstants.GrafcetComparers2.CompareLinePrimitivesWithCount
                                        // as its third argument, with null last. Its return value
                                        // is the answer, so when this x1 is larger the final sign
                                        // is decided by that helper.
                                        return ExportConstants.GrafcetComparers2.CompareLinePrimitivesWithCount(gpLine, other9, num31, null);
                                    }
                                case 5:
                                    {
                                        // GpDoubleBar follows the GpLine pattern: layer, then x1,
                                        // then a GrafcetComparers2 helper.
                                        GrafcetPrimitive.GpDoubleBar gpDoubleBar = (GrafcetPrimitive.GpDoubleBar)(object)this;
                                        GrafcetPrimitive.GpDoubleBar other10 = (GrafcetPrimitive.GpDoubleBar)(object)obj;
                                        int num35;
                                        num35 = string.CompareOrdinal(gpDoubleBar._layer, other10._layer);
                                        if (num35 != 0)
                                        {
                                            return num35;
                                        }
                                        IComparer genericComparer19 = LanguagePrimitives.GenericComparer;
                                        int num36;
                                        double num37 = gpDoubleBar._x1;
                                        double num38 = other10._x1;
                                        int num39;
                                        if (num37 < num38)
                                        {
                                            num39 = -1;
                                        }
                                        else if (num37 > num38)
                                        {
                                            num39 = 1;
                                        }
                                        else if (num37 == num38)
                                        {
                                            num39 = 0;
                                        }
                                        else
                                        {
                                            num39 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer19, num37, num38);
                                        }
                                        num36 = num39;
                                        // Again only a negative x1 result returns here; zero or
                                        // positive is carried into the helper call.
                                        if (num36 < 0)
                                        {
                                            return num36;
                                        }
                                        // CompareDoubleBarPrimitivesWithCount receives both bars,
                                        // the x1 result and null, and its value is returned
                                        // unchanged.
                                        return ExportConstants.GrafcetComparers2.CompareDoubleBarPrimitivesWithCount(gpDoubleBar, other10, num36, null);
                                    }
                                case 6:
                                    {
                                        // GpArrowHead checks the layer, then the tip's x, with the
                                        // early exit only on a negative result.
                                        GrafcetPrimitive.GpArrowHead gpArrowHead = (GrafcetPrimitive.GpArrowHead)(object)this;
                                        GrafcetPrimitive.GpArrowHead other11 = (GrafcetPrimitive.GpArrowHead)(object)obj;
                                        int num40;
                                        num40 = string.CompareOrdinal(gpArrowHead._layer, other11._layer);
                                        if (num40 != 0)
                                        {
                                            return num40;
                                        }
                                        IComparer genericComparer21 = LanguagePrimitives.GenericComparer;
                                        int num41;
                                        double num42 = gpArrowHead._tipX;
                                        double num43 = other11._tipX;
                                        int num44;
                                        if (num42 < num43)
                                        {
                                            num44 = -1;
                                        }
                                        else if (num42 > num43)
                                        {
                                            num44 = 1;
                                        }
                                        else if (num42 == num43)
                                        {
                                            num44 = 0;
                                        }
                                        else
                                        {
                                            num44 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer21, num42, num43);
                                        }
                                        num41 = num44;
                                        // Tip x 2.0 against 4.0 returns -1 here. 4.0 against 2.0
                                        // passes 1 on to the helper.
                                        if (num41 < 0)
                                        {
                                            return num41;
                                        }
                                        // CompareArrowHeadPrimitivesWithCount gets both arrow
                                        // heads, the tipX result and null, and its result is
                                        // returned.
                                        return ExportConstants.GrafcetComparers2.CompareArrowHeadPrimitivesWithCount(gpArrowHead, other11, num41, null);
                                    }
                                case 7:
                                    {
                                        // GpJunctionDot checks the layer, then the centre's x,
                                        // then a helper.
                                        GrafcetPrimitive.GpJunctionDot gpJunctionDot = (GrafcetPrimitive.GpJunctionDot)(object)this;
                                        GrafcetPrimitive.GpJunctionDot other12 = (GrafcetPrimitive.GpJunctionDot)(object)obj;
                                        int num45;
                                        num45 = string.CompareOrdinal(gpJunctionDot._layer, other12._layer);
                                        if (num45 != 0)
                                        {
                                            return num45;
                                        }
                                        IComparer genericComparer23 = LanguagePrimitives.GenericComparer;
                                        int num46;
                                        double num47 = gpJunctionDot._cx;
                                        double num48 = other12._cx;
                                        int num49;
                                        if (num47 < num48)
                                        {
                                            num49 = -1;
                                        }
                                        else if (num47 > num48)
                                        {
                                            num49 = 1;
                                        }
                                        else if (num47 == num48)
                                        {
                                            num49 = 0;
                                        }
                                        else
                                        {
                                            num49 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer23, num47, num48);
                                        }
                                        num46 = num49;
                                        // Here any non-zero cx result returns, negative or
                                        // positive, unlike the line, bar and arrow-head branches.
                                        // The helper below is reached only when layer and cx both
                                        // tie.
                                        if (num46 != 0)
                                        {
                                            return num46;
                                        }
                                        // CompareJunctionDotPrimitives receives both dots and
                                        // null, and its result is returned.
                                        return ExportConstants.GrafcetComparers2.CompareJunctionDotPrimitives(gpJunctionDot, other12, null);
                                    }
                                case 8:
                                    {
                                        // GPrimText is ordered in full here: layer, x, yBaseline,
                                        // maxWidthMm, fontSizeMm, text, colorHex, align, bold,
                                        // then boxBounds.
                                        GrafcetPrimitive.GPrimText gPrimText = (GrafcetPrimitive.GPrimText)(object)this;
                                        GrafcetPrimitive.GPrimText other13 = (GrafcetPrimitive.GPrimText)(object)obj;
                                        int num50;
                                        num50 = string.CompareOrdinal(gPrimText._layer, other13._layer);
                                        if (num50 != 0)
                                        {
                                            return num50;
                                        }
                                        IComparer genericComparer25 = LanguagePrimitives.GenericComparer;
                                        int num51;
                                        // On one layer, text orders by x before baseline. An item
                                        // at x 5 sorts before one at x 10 whatever their
                                        // baselines.
                                        double num52 = gPrimText._x;
                                        double num53 = other13._x;
                                        int num54;
                                        if (num52 < num53)
                                        {
                                            num54 = -1;
                                        }
                                        else if (num52 > num53)
                                        {
                                            num54 = 1;
                                        }
                                        else if (num52 == num53)
                                        {
                                            num54 = 0;
                                        }
                                        else
                                        {
                                            num54 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer25, num52, num53);
                                        }
                                        num51 = num54;
                                        if (num51 != 0)
                                        {
                                            return num51;
                                        }
                                        IComparer genericComparer26 = LanguagePrimitives.GenericComparer;
                                        int num55;
                                        // The baseline only breaks ties in x. With x equal,
                                        // yBaseline 20 sorts before yBaseline 30.
                                        double num56 = gPrimText._yBaseline;
                                        double num57 = other13._yBaseline;
                                        int num58;
                                        if (num56 < num57)
                                        {
                                            num58 = -1;
                                        }
                                        else if (num56 > num57)
                                        {
                                            num58 = 1;
                                        }
                                        else if (num56 == num57)
                                        {
                                            num58 = 0;
                                        }
                                        else
                                        {
                                            num58 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer26, num56, num57);
                                        }
                                        num55 = num58;
                                        if (num55 != 0)
                                        {
                                            return num55;
                                        }
                                        IComparer genericComparer27 = LanguagePrimitives.GenericComparer;
                                        int num59;
                                        // The width limit and then the font size follow, each with
                                        // the same three-way test and NaN fallback.
                                        double num60 = gPrimText._maxWidthMm;
                                        double num61 = other13._maxWidthMm;
                                        int num62;
                                        if (num60 < num61)
                                        {
                                            num62 = -1;
                                        }
                                        else if (num60 > num61)
                                        {
                                            num62 = 1;
                                        }
                                        else if (num60 == num61)
                                        {
                                            num62 = 0;
                                        }
                                        else
                                        {
                                            num62 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer27, num60, num61);
                                        }
                                        num59 = num62;
                                        if (num59 != 0)
                                        {
                                            return num59;
                                        }
                                        IComparer genericComparer28 = LanguagePrimitives.GenericComparer;
                                        int num63;
                                        // The font size is the last numeric key. Two items can
                                        // match in position and width yet still be ordered by
                                        // size, e.g. 3.5 before 5.0.
                                        double num64 = gPrimText._fontSizeMm;
                                        double num65 = other13._fontSizeMm;
                                        int num66;
                                        if (num64 < num65)
                                        {
                                            num66 = -1;
                                        }
                                        else if (num64 > num65)
                                        {
                                            num66 = 1;
                                        }
                                        else if (num64 == num65)
                                        {
                                            num66 = 0;
                                        }
                                        else
                                        {
                                            num66 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer28, num64, num65);
                                        }
                                        num63 = num66;
                                        if (num63 != 0)
                                        {
                                            return num63;
                                        }
                                        int num67;
                                        // Text content is compared ordinally only after all four
                                        // numbers tie. Identical strings at different positions
                                        // never reach this step.
                                        num67 = string.CompareOrdinal(gPrimText._text, other13._text);
                                        if (num67 != 0)
                                        {
                                            return num67;
                                        }
                                        int num68;
                                        // The colour is an ordinal tie-breaker after the text,
                                        // case-sensitive like the layer.
                                        num68 = string.CompareOrdinal(gPrimText._colorHex, other13._colorHex);
                                        if (num68 != 0)
                                        {
                                            return num68;
                                        }
                                        int num69;
                                        // The alignment is compared as a plain ordinal string, so
                                        // "left" and "Left" are different keys; nothing here
                                        // limits it to a fixed set of words.
                                        num69 = string.CompareOrdinal(gPrimText._align, other13._align);
                                        if (num69 != 0)
                                        {
                                            return num69;
                                        }
                                        int num70;
                                        // bool.CompareTo puts false before true. With everything
                                        // else equal, the non-bold item sorts before the bold one.
                                        bool bold = gPrimText._bold;
                                        bool bold2 = other13._bold;
                                        num70 = bold.CompareTo(bold2);
                                        if (num70 != 0)
                                        {
                                            return num70;
                                        }
                                        // The box is the last key, and its result is returned
                                        // directly through GrafcetRectMm.CompareTo with the
                                        // generic comparer.
                                        IComparer genericComparer33 = LanguagePrimitives.GenericComparer;
                                        GrafcetRectMm boxBounds = gPrimText._boxBounds;
                                        GrafcetRectMm other14 = other13._boxBounds;
                                        return boxBounds.CompareTo(other14, genericComparer33);
                                    }
                                case 9:
                                    {
                                        // GpMultilineText is also ordered in full here: layer, x,
                                        // yTop, widthMm, lineHeightMm, fontSizeMm, lines,
                                        // fullRawText, colorHex, boxBounds.
                                        GrafcetPrimitive.GpMultilineText gpMultilineText = (GrafcetPrimitive.GpMultilineText)(object)this;
                                        GrafcetPrimitive.GpMultilineText other15 = (GrafcetPrimitive.GpMultilineText)(object)obj;
                                        int num72;
                                        num72 = string.CompareOrdinal(gpMultilineText._layer, other15._layer);
                                        if (num72 != 0)
                                        {
                                            return num72;
                                        }
                                        IComparer genericComparer35 = LanguagePrimitives.GenericComparer;
                                        int num73;
                                        double num74 = gpMultilineText._x;
                                        double num75 = other15._x;
                                        int num76;
                                        if (num74 < num75)
                                        {
                                            num76 = -1;
                                        }
                                        else if (num74 > num75)
                                        {
                                            num76 = 1;
                                        }
                                        else if (num74 == num75)
                                        {
                                            num76 = 0;
                                        }
                                        else
                                        {
                                            num76 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer35, num74, num75);
                                        }
                                        num73 = num76;
                                        if (num73 != 0)
                                        {
                                            return num73;
                                        }
                                        IComparer genericComparer36 = LanguagePrimitives.GenericComparer;
                                        int num77;
                                        // The top edge follows x, so blocks on one layer order by
                                        // x first and by yTop only among equal x.
                                        double num78 = gpMultilineText._yTop;
                                        double num79 = other15._yTop;
                                        int num80;
                                        if (num78 < num79)
                                        {
                                            num80 = -1;
                                        }
                                        else if (num78 > num79)
                                        {
                                            num80 = 1;
                                        }
                                        else if (num78 == num79)
                                        {
                                            num80 = 0;
                                        }
                                        else
                                        {
                                            num80 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer36, num78, num79);
                                        }
                                        num77 = num80;
                                        if (num77 != 0)
                                        {
                                            return num77;
                                        }
                                        IComparer genericComparer37 = LanguagePrimitives.GenericComparer;
                                        int num81;
                                        double num82 = gpMultilineText._widthMm;
                                        double num83 = other15._widthMm;
                                        int num84;
                                        if (num82 < num83)
                                        {
                                            num84 = -1;
                                        }
                                        else if (num82 > num83)
                                        {
                                            num84 = 1;
                                        }
                                        else if (num82 == num83)
                                        {
                                            num84 = 0;
                                        }
                                        else
                                        {
                                            num84 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer37, num82, num83);
                                        }
                                        num81 = num84;
                                        if (num81 != 0)
                                        {
                                            return num81;
                                        }
                                        IComparer genericComparer38 = LanguagePrimitives.GenericComparer;
                                        int num85;
                                        // Line height and then font size come next, each a
                                        // three-way double comparison with the NaN fallback.
                                        double num86 = gpMultilineText._lineHeightMm;
                                        double num87 = other15._lineHeightMm;
                                        int num88;
                                        if (num86 < num87)
                                        {
                                            num88 = -1;
                                        }
                                        else if (num86 > num87)
                                        {
                                            num88 = 1;
                                        }
                                        else if (num86 == num87)
                                        {
                                            num88 = 0;
                                        }
                                        else
                                        {
                                            num88 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer38, num86, num87);
                                        }
                                        num85 = num88;
                                        if (num85 != 0)
                                        {
                                            return num85;
                                        }
                                        IComparer genericComparer39 = LanguagePrimitives.GenericComparer;
                                        int num89;
                                        double num90 = gpMultilineText._fontSizeMm;
                                        double num91 = other15._fontSizeMm;
                                        int num92;
                                        if (num90 < num91)
                                        {
                                            num92 = -1;
                                        }
                                        else if (num90 > num91)
                                        {
                                            num92 = 1;
                                        }
                                        else if (num90 == num91)
                                        {
                                            num92 = 0;
                                        }
                                        else
                                        {
                                            num92 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer39, num90, num91);
                                        }
                                        num89 = num92;
                                        if (num89 != 0)
                                        {
                                            return num89;
                                        }
                                        IComparer genericComparer40 = LanguagePrimitives.GenericComparer;
                                        int num93;
                                        // Lines compare with FSharpList's CompareTo and the
                                        // generic comparer, element by element. ["a"; "b"] sorts
                                        // before ["a"; "c"], and a list that is a prefix of
                                        // another sorts first.
                                        FSharpList<string> lines = gpMultilineText._lines;
                                        FSharpList<string> other16 = other15._lines;
                                        num93 = lines.CompareTo(other16, genericComparer40);
                                        if (num93 != 0)
                                        {
                                            return num93;
                                        }
                                        int num94;
                                        // The raw text is compared ordinally, after the lines. It
                                        // only separates values whose line lists already match.
                                        num94 = string.CompareOrdinal(gpMultilineText._fullRawText, other15._fullRawText);
                                        if (num94 != 0)
                                        {
                                            return num94;
                                        }
                                        int num95;
                                        // The colour is the last string key before the box bounds.
                                        num95 = string.CompareOrdinal(gpMultilineText._colorHex, other15._colorHex);
                                        if (num95 != 0)
                                        {
                                            return num95;
                                        }
                                        // The box bounds decide the final tie through
                                        // GrafcetRectMm.CompareTo.
                                        IComparer genericComparer43 = LanguagePrimitives.GenericComparer;
                                        GrafcetRectMm boxBounds = gpMultilineText._boxBounds;
                                        GrafcetRectMm other17 = other15._boxBounds;
                                        return boxBounds.CompareTo(other17, genericComparer43);
                                    }
                            }

                            // Reached only when both tags are equal but outside 0 to 9, and then
                            // the difference is 0. The factories never produce such a tag.
                            return num - num2;
                        }

                        // The tags differ and the signed difference is returned. GpRect (0)
                        // against GPrimText (8) gives -8, so the kinds sort in tag order.
                        return num - num2;
                    }
                    else
                    {
                        // A non-null receiver against a null argument: the instance sorts after
                        // null.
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
        }

        /// <summary>
        /// Untyped IComparable entry point. The cast throws InvalidCastException for an object of
        /// another type. A null argument casts to null and, with a non-null receiver, yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((GrafcetPrimitive)obj);
        }

        /// <summary>
        /// Structural comparison for when an outer IComparer is threaded through, as F# structural
        /// comparison does for containers holding these values. It keeps the key order of
        /// CompareTo(GrafcetPrimitive). Instead of LanguagePrimitives.GenericComparer, it passes
        /// comp to the GrafcetRectMm and FSharpList comparisons, the NaN fallbacks, the fill
        /// options and the ...WithComparer helpers.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // The cast runs before any null test. An argument of another type throws
            // InvalidCastException at once, while null passes through as null.
            GrafcetPrimitive other = (GrafcetPrimitive)obj;
            if (this == null)
            {
                if ((GrafcetPrimitive)obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // A null argument against a non-null receiver returns 1, matching the typed
                // overload.
                if ((GrafcetPrimitive)obj == null)
                {
                    return 1;
                }

                GrafcetPrimitive grafcetPrimitive = this;
                GrafcetPrimitive grafcetPrimitive2 = (GrafcetPrimitive)obj;
                // The tag difference decides between kinds exactly as in the typed overload, e.g.
                // GpLine (4) against GpArrowHead (6) gives -2.
                int num = grafcetPrimitive._tag;
                int num2 = grafcetPrimitive2._tag;
                if (num == num2)
                {
                    switch (this.Tag)
                    {
                        case 0:
                            {
                                GrafcetPrimitive.GpRect other2 = (GrafcetPrimitive.GpRect)(object)this;
                                GrafcetPrimitive.GpRect other3 = (GrafcetPrimitive.GpRect)(object)other;
                                int num3 = string.CompareOrdinal(other2._layer, other3._layer);
                                if (num3 != 0)
                                {
                                    return num3;
                                }

                                GrafcetRectMm rect = other2._rect;
                                GrafcetRectMm other4 = other3._rect;
                                // comp reaches the rectangle comparison here, so a caller-supplied
                                // comparer can change how bounds order.
                                int num4 = rect.CompareTo(other4, comp);
                                if (num4 != 0)
                                {
                                    return num4;
                                }

                                double num5 = other2._strokeMm;
                                double num6 = other3._strokeMm;
                                int num7;
                                if (num5 < num6)
                                {
                                    num7 = -1;
                                }
                                else if (num5 > num6)
                                {
                                    num7 = 1;
                                }
                                else if (num5 == num6)
                                {
                                    num7 = 0;
                                }
                                else
                                {
                                    // A NaN stroke width is compared by comp itself here, so the
                                    // caller's comparer decides where NaN goes.
                                    num7 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num5, num6);
                                }

                                int num8 = num7;
                                if (num8 != 0)
                                {
                                    return num8;
                                }

                                int num9 = string.CompareOrdinal(other2._strokeHex, other3._strokeHex);
                                if (num9 != 0)
                                {
                                    return num9;
                                }

                                // The fill options go through comp too, where the typed overload
                                // always uses the generic comparer.
                                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, other2._fillHexOpt, other3._fillHexOpt);
                            }
                        case 1:
                            {
                                GrafcetPrimitive.GpDoubleRect other5 = (GrafcetPrimitive.GpDoubleRect)(object)this;
                                GrafcetPrimitive.GpDoubleRect other6 = (GrafcetPrimitive.GpDoubleRect)(object)other;
                                int num10 = string.CompareOrdinal(other5._layer, other6._layer);
                                if (num10 != 0)
                                {
                                    return num10;
                                }

                                GrafcetRectMm outer = other5._outer;
                                GrafcetRectMm other7 = other6._outer;
                                // GpDoubleRect under comp: the outer rectangle goes through comp,
                                // then the inset is compared.
                                int num11 = outer.CompareTo(other7, comp);
                                if (num11 != 0)
                                {
                                    return num11;
                                }

                                double num12 = other5._insetMm;
                                double num13 = other6._insetMm;
                                int num14;
                                if (num12 < num13)
                                {
                                    num14 = -1;
                                }
                                else if (num12 > num13)
                                {
                                    num14 = 1;
                                }
                                else if (num12 == num13)
                                {
                                    num14 = 0;
                                }
                                else
                                {
                                    num14 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num12, num13);
                                }

                                int num15 = num14;
                                if (num15 != 0)
                                {
                                    return num15;
                                }

                                // CompareDoubleRectPrimitivesWithComparer takes comp first, then
                                // both cases and null. The comparer-aware and typed paths use
                                // different helpers, so both must agree for a sort to give one
                                // order whichever path runs.
                                return ExportConstants.GrafcetComparers2.CompareDoubleRectPrimitivesWithComparer(comp, other5, other6, null);
                            }
                        case 2:
                            {
                                GrafcetPrimitive.GpEnclosingRect other8 = (GrafcetPrimitive.GpEnclosingRect)(object)this;
                                GrafcetPrimitive.GpEnclosingRect other9 = (GrafcetPrimitive.GpEnclosingRect)(object)other;
                                int num16 = string.CompareOrdinal(other8._layer, other9._layer);
                                if (num16 != 0)
                                {
                                    return num16;
                                }

                                GrafcetRectMm rect = other8._rect;
                                GrafcetRectMm other10 = other9._rect;
                                // GpEnclosingRect under comp mirrors the GpRect branch field for
                                // field.
                                int num17 = rect.CompareTo(other10, comp);
                                if (num17 != 0)
                                {
                                    return num17;
                                }

                                double num18 = other8._strokeMm;
                                double num19 = other9._strokeMm;
                                int num20;
                                if (num18 < num19)
                                {
                                    num20 = -1;
                                }
                                else if (num18 > num19)
                                {
                                    num20 = 1;
                                }
                                else if (num18 == num19)
                                {
                                    num20 = 0;
                                }
                                else
                                {
                                    num20 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num18, num19);
                                }

                                int num21 = num20;
                                if (num21 != 0)
                                {
                                    return num21;
                                }

                                int num22 = string.CompareOrdinal(other8._strokeHex, other9._strokeHex);
                                if (num22 != 0)
                                {
                                    return num22;
                                }

                                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, other8._fillHexOpt, other9._fillHexOpt);
                            }
                        case 3:
                            {
                                GrafcetPrimitive.GpMacroRect other11 = (GrafcetPrimitive.GpMacroRect)(object)this;
                                GrafcetPrimitive.GpMacroRect other12 = (GrafcetPrimitive.GpMacroRect)(object)other;
                                int num23 = string.CompareOrdinal(other11._layer, other12._layer);
                                if (num23 != 0)
                                {
                                    return num23;
                                }

                                GrafcetRectMm rect = other11._rect;
                                GrafcetRectMm other13 = other12._rect;
                                // GpMacroRect likewise; under comp, the three rectangle-shaped
                                // kinds differ only in their tag.
                                int num24 = rect.CompareTo(other13, comp);
                                if (num24 != 0)
                                {
                                    return num24;
                                }

                                double num25 = other11._strokeMm;
                                double num26 = other12._strokeMm;
                                int num27;
                                if (num25 < num26)
                                {
                                    num27 = -1;
                                }
                                else if (num25 > num26)
                                {
                                    num27 = 1;
                                }
                                else if (num25 == num26)
                                {
                                    num27 = 0;
                                }
                                else
                                {
                                    num27 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num25, num26);
                                }

                                int num28 = num27;
                                if (num28 != 0)
                                {
                                    return num28;
                                }

                                int num29 = string.CompareOrdinal(other11._strokeHex, other12._strokeHex);
                                if (num29 != 0)
                                {
                                    return num29;
                                }

                                return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, other11._fillHexOpt, other12._fillHexOpt);
                            }
                        case 4:
                            {
                                GrafcetPrimitive.GpLine other14 = (GrafcetPrimitive.GpLine)(object)this;
                                GrafcetPrimitive.GpLine other15 = (GrafcetPrimitive.GpLine)(object)other;
                                int num30 = string.CompareOrdinal(other14._layer, other15._layer);
                                if (num30 != 0)
                                {
                                    return num30;
                                }

                                double num31 = other14._x1;
                                double num32 = other15._x1;
                                int num33;
                                if (num31 < num32)
                                {
                                    num33 = -1;
                                }
                                else if (num31 > num32)
                                {
                                    num33 = 1;
                                }
                                else if (num31 == num32)
                                {
                                    num33 = 0;
                                }
                                else
                                {
                                    num33 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num31, num32);
                                }

                                int num34 = num33;
                                // As in the typed overload, only a negative x1 result returns
                                // before the helper.
                                if (num34 < 0)
                                {
                                    return num34;
                                }

                                // CompareLinePrimitivesWithComparerAndCount gets comp, both lines,
                                // the x1 result and null, and its value is the answer.
                                return ExportConstants.GrafcetComparers2.CompareLinePrimitivesWithComparerAndCount(comp, other14, other15, num34, null);
                            }
                        case 5:
                            {
                                GrafcetPrimitive.GpDoubleBar other16 = (GrafcetPrimitive.GpDoubleBar)(object)this;
                                GrafcetPrimitive.GpDoubleBar other17 = (GrafcetPrimitive.GpDoubleBar)(object)other;
                                int num35 = string.CompareOrdinal(other16._layer, other17._layer);
                                if (num35 != 0)
                                {
                                    return num35;
                                }

                                double num36 = other16._x1;
                                double num37 = other17._x1;
                                int num38;
                                if (num36 < num37)
                                {
                                    num38 = -1;
                                }
                                else if (num36 > num37)
                                {
                                    num38 = 1;
                                }
                                else if (num36 == num37)
                                {
                                    num38 = 0;
                                }
                                else
                                {
                                    num38 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num36, num37);
                                }

                                int num39 = num38;
                                // Double bars have the same early exit on a negative x1 only.
                                if (num39 < 0)
                                {
                                    return num39;
                                }

                                // comp, both bars, the x1 result and null go to the bar helper.
                                return ExportConstants.GrafcetComparers2.CompareDoubleBarPrimitivesWithComparerAndCount(comp, other16, other17, num39, null);
                            }
                        case 6:
                            {
                                GrafcetPrimitive.GpArrowHead other18 = (GrafcetPrimitive.GpArrowHead)(object)this;
                                GrafcetPrimitive.GpArrowHead other19 = (GrafcetPrimitive.GpArrowHead)(object)other;
                                int num40 = string.CompareOrdinal(other18._layer, other19._layer);
                                if (num40 != 0)
                                {
                                    return num40;
                                }

                                double num41 = other18._tipX;
                                double num42 = other19._tipX;
                                int num43;
                                if (num41 < num42)
                                {
                                    num43 = -1;
                                }
                                else if (num41 > num42)
                                {
                                    num43 = 1;
                                }
                                else if (num41 == num42)
                                {
                                    num43 = 0;
                                }
                                else
                                {
                                    num43 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num41, num42);
                                }

                                int num44 = num43;
                                // Arrow heads return early only when the tip's x compares
                                // negative.
                                if (num44 < 0)
                                {
                                    return num44;
                                }

                                // comp, both arrow heads, the tipX result and null go to the
                                // arrow-head helper.
                                return ExportConstants.GrafcetComparers2.CompareArrowHeadPrimitivesWithComparerAndCount(comp, other18, other19, num44, null);
                            }
                        case 7:
                            {
                                GrafcetPrimitive.GpJunctionDot other20 = (GrafcetPrimitive.GpJunctionDot)(object)this;
                                GrafcetPrimitive.GpJunctionDot other21 = (GrafcetPrimitive.GpJunctionDot)(object)other;
                                int num45 = string.CompareOrdinal(other20._layer, other21._layer);
                                if (num45 != 0)
                                {
                                    return num45;
                                }

                                double num46 = other20._cx;
                                double num47 = other21._cx;
                                int num48;
                                if (num46 < num47)
                                {
                                    num48 = -1;
                                }
                                else if (num46 > num47)
                                {
                                    num48 = 1;
                                }
                                else if (num46 == num47)
                                {
                                    num48 = 0;
                                }
                                else
                                {
                                    num48 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num46, num47);
                                }

                                int num49 = num48;
                                // Any non-zero cx result returns here, as in the typed overload.
                                if (num49 != 0)
                                {
                                    return num49;
                                }

                                // The junction-dot helper receives comp, both dots and null.
                                return ExportConstants.GrafcetComparers2.CompareJunctionDotPrimitivesWithComparer(comp, other20, other21, null);
                            }
                        case 8:
                            {
                                GrafcetPrimitive.GPrimText other22 = (GrafcetPrimitive.GPrimText)(object)this;
                                GrafcetPrimitive.GPrimText other23 = (GrafcetPrimitive.GPrimText)(object)other;
                                // GPrimText under comp keeps the same ten-key order; only the NaN
                                // fallbacks and the bounds comparison see comp.
                                int num50 = string.CompareOrdinal(other22._layer, other23._layer);
                                if (num50 != 0)
                                {
                                    return num50;
                                }

                                double num51 = other22._x;
                                double num52 = other23._x;
                                int num53;
                                if (num51 < num52)
                                {
                                    num53 = -1;
                                }
                                else if (num51 > num52)
                                {
                                    num53 = 1;
                                }
                                else if (num51 == num52)
                                {
                                    num53 = 0;
                                }
                                else
                                {
                                    num53 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num51, num52);
                                }

                                int num54 = num53;
                                if (num54 != 0)
                                {
                                    return num54;
                                }

                                double num55 = other22._yBaseline;
                                double num56 = other23._yBaseline;
                                int num57;
                                if (num55 < num56)
                                {
                                    num57 = -1;
                                }
                                else if (num55 > num56)
                                {
                                    num57 = 1;
                                }
                                else if (num55 == num56)
                                {
                                    num57 = 0;
                                }
                                else
                                {
                                    num57 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num55, num56);
                                }

                                int num58 = num57;
                                if (num58 != 0)
                                {
                                    return num58;
                                }

                                double num59 = other22._maxWidthMm;
                                double num60 = other23._maxWidthMm;
                                int num61;
                                if (num59 < num60)
                                {
                                    num61 = -1;
                                }
                                else if (num59 > num60)
                                {
                                    num61 = 1;
                                }
                                else if (num59 == num60)
                                {
                                    num61 = 0;
                                }
                                else
                                {
                                    num61 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num59, num60);
                                }

                                int num62 = num61;
                                if (num62 != 0)
                                {
                                    return num62;
                                }

                                double num63 = other22._fontSizeMm;
                                double num64 = other23._fontSizeMm;
                                int num65;
                                if (num63 < num64)
                                {
                                    num65 = -1;
                                }
                                else if (num63 > num64)
                                {
                                    num65 = 1;
                                }
                                else if (num63 == num64)
                                {
                                    num65 = 0;
                                }
                                else
                                {
                                    num65 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num63, num64);
                                }

                                int num66 = num65;
                                if (num66 != 0)
                                {
                                    return num66;
                                }

                                // Strings stay ordinal whatever comp is. comp is not consulted for
                                // the text, colour or alignment.
                                int num67 = string.CompareOrdinal(other22._text, other23._text);
                                if (num67 != 0)
                                {
                                    return num67;
                                }

                                int num68 = string.CompareOrdinal(other22._colorHex, other23._colorHex);
                                if (num68 != 0)
                                {
                                    return num68;
                                }

                                int num69 = string.CompareOrdinal(other22._align, other23._align);
                                if (num69 != 0)
                                {
                                    return num69;
                                }

                                bool bold = other22._bold;
                                bool bold2 = other23._bold;
                                // bool.CompareTo, false before true, independent of comp.
                                int num70 = bold.CompareTo(bold2);
                                if (num70 != 0)
                                {
                                    return num70;
                                }

                                GrafcetRectMm boxBounds = other22._boxBounds;
                                GrafcetRectMm other24 = other23._boxBounds;
                                // The box bounds settle the last tie through comp.
                                return boxBounds.CompareTo(other24, comp);
                            }
                        case 9:
                            {
                                GrafcetPrimitive.GpMultilineText other25 = (GrafcetPrimitive.GpMultilineText)(object)this;
                                GrafcetPrimitive.GpMultilineText other26 = (GrafcetPrimitive.GpMultilineText)(object)other;
                                int num71 = string.CompareOrdinal(other25._layer, other26._layer);
                                if (num71 != 0)
                                {
                                    return num71;
                                }

                                // GpMultilineText under comp: the same ten-key order as the typed
                                // overload.
                                double num72 = other25._x;
                                double num73 = other26._x;
                                int num74;
                                if (num72 < num73)
                                {
                                    num74 = -1;
                                }
                                else if (num72 > num73)
                                {
                                    num74 = 1;
                                }
                                else if (num72 == num73)
                                {
                                    num74 = 0;
                                }
                                else
                                {
                                    num74 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num72, num73);
                                }

                                int num75 = num74;
                                if (num75 != 0)
                                {
                                    return num75;
                                }

                                double num76 = other25._yTop;
                                double num77 = other26._yTop;
                                int num78;
                                if (num76 < num77)
                                {
                                    num78 = -1;
                                }
                                else if (num76 > num77)
                                {
                                    num78 = 1;
                                }
                                else if (num76 == num77)
                                {
                                    num78 = 0;
                                }
                                else
                                {
                                    num78 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num76, num77);
                                }

                                int num79 = num78;
                                if (num79 != 0)
                                {
                                    return num79;
                                }

                                double num80 = other25._widthMm;
                                double num81 = other26._widthMm;
                                int num82;
                                if (num80 < num81)
                                {
                                    num82 = -1;
                                }
                                else if (num80 > num81)
                                {
                                    num82 = 1;
                                }
                                else if (num80 == num81)
                                {
                                    num82 = 0;
                                }
                                else
                                {
                                    num82 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num80, num81);
                                }

                                int num83 = num82;
                                if (num83 != 0)
                                {
                                    return num83;
                                }

                                double num84 = other25._lineHeightMm;
                                double num85 = other26._lineHeightMm;
                                int num86;
                                if (num84 < num85)
                                {
                                    num86 = -1;
                                }
                                else if (num84 > num85)
                                {
                                    num86 = 1;
                                }
                                else if (num84 == num85)
                                {
                                    num86 = 0;
                                }
                                else
                                {
                                    num86 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num84, num85);
                                }

                                int num87 = num86;
                                if (num87 != 0)
                                {
                                    return num87;
                                }

                                double num88 = other25._fontSizeMm;
                                double num89 = other26._fontSizeMm;
                                int num90;
                                if (num88 < num89)
                                {
                                    num90 = -1;
                                }
                                else if (num88 > num89)
                                {
                                    num90 = 1;
                                }
                                else if (num88 == num89)
                                {
                                    num90 = 0;
                                }
                                else
                                {
                                    num90 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num88, num89);
                                }

                                int num91 = num90;
                                if (num91 != 0)
                                {
                                    return num91;
                                }

                                FSharpList<string> lines = other25._lines;
                                FSharpList<string> other27 = other26._lines;
                                // The line lists compare through FSharpList.CompareTo with comp.
                                int num92 = lines.CompareTo(other27, comp);
                                if (num92 != 0)
                                {
                                    return num92;
                                }

                                int num93 = string.CompareOrdinal(other25._fullRawText, other26._fullRawText);
                                if (num93 != 0)
                                {
                                    return num93;
                                }

                                int num94 = string.CompareOrdinal(other25._colorHex, other26._colorHex);
                                if (num94 != 0)
                                {
                                    return num94;
                                }

                                GrafcetRectMm boxBounds = other25._boxBounds;
                                GrafcetRectMm other28 = other26._boxBounds;
                                // The box bounds, through comp, settle the last tie for multi-line
                                // text.
                                return boxBounds.CompareTo(other28, comp);
                            }
                    }

                    // Equal tags outside 0 to 9 give a difference of 0.
                    return num - num2;
                }

                // Different tags return their signed difference.
                return num - num2;
            }
        }

        /// <summary>
        /// Seeds with the tag, then folds the fields from last declared to first. Each step sets
        /// num to -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)), wrapping on
        /// overflow in C#'s default unchecked context. Strings use their own GetHashCode, with null
        /// as 0. Bools add 1 or 0, doubles and fill options hash through comp, and GrafcetRectMm
        /// and FSharpList use GetHashCode(comp). The tag seed makes a GpRect and a GpEnclosingRect
        /// with equal fields start from different values.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                // A null receiver hashes to 0.
                return 0;
            }
            else
            {
                int num = 0;
                switch (this.Tag)
                {
                    case 0:
                        {
                            GrafcetPrimitive.GpRect gpRect = (GrafcetPrimitive.GpRect)(object)this;
                            // Seed 0 for GpRect. The first step's mixing term (0 << 6) + (0 >> 2)
                            // is 0, so the running value becomes the constant plus the fill
                            // option's hash.
                            num = 0;
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpRect._fillHexOpt) + ((num << 6) + (num >> 2)));
                            // Strings are hashed with string.GetHashCode, not comp, so a passed-in
                            // comparer cannot change their share. Where the runtime randomises
                            // string hashing, the result also differs between processes, so do not
                            // store it.
                            num = -1640531527 + (((gpRect._strokeHex != null) ? gpRect._strokeHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpRect._strokeMm) + ((num << 6) + (num >> 2)));
                            // The rectangle contributes through its own GetHashCode(comp).
                            num = -1640531527 + (gpRect._rect.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            // The layer is declared first and folded last; the value after this
                            // step is the hash returned.
                            num = -1640531527 + (((gpRect._layer != null) ? gpRect._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 1:
                        {
                            GrafcetPrimitive.GpDoubleRect gpDoubleRect = (GrafcetPrimitive.GpDoubleRect)(object)this;
                            // Seed 1. The first mixing term is (1 << 6) + (1 >> 2) = 64 + 0 = 64.
                            num = 1;
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleRect._fillHexOpt) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpDoubleRect._strokeHex != null) ? gpDoubleRect._strokeHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            // Both stroke widths and the inset are hashed one by one. Any equality
                            // that ignored one of them would break the rule that equal values hash
                            // alike.
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleRect._innerStrokeMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleRect._outerStrokeMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleRect._insetMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (gpDoubleRect._outer.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpDoubleRect._layer != null) ? gpDoubleRect._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 2:
                        {
                            GrafcetPrimitive.GpEnclosingRect gpEnclosingRect = (GrafcetPrimitive.GpEnclosingRect)(object)this;
                            num = 2;
                            // Seed 2. The first mixing term is (2 << 6) + (2 >> 2) = 128 + 0 =
                            // 128.
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpEnclosingRect._fillHexOpt) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpEnclosingRect._strokeHex != null) ? gpEnclosingRect._strokeHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpEnclosingRect._strokeMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (gpEnclosingRect._rect.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpEnclosingRect._layer != null) ? gpEnclosingRect._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 3:
                        {
                            GrafcetPrimitive.GpMacroRect gpMacroRect = (GrafcetPrimitive.GpMacroRect)(object)this;
                            num = 3;
                            // Seed 3. The first mixing term is (3 << 6) + (3 >> 2) = 192 + 0 =
                            // 192.
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpMacroRect._fillHexOpt) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpMacroRect._strokeHex != null) ? gpMacroRect._strokeHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpMacroRect._strokeMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (gpMacroRect._rect.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpMacroRect._layer != null) ? gpMacroRect._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 4:
                        {
                            GrafcetPrimitive.GpLine gpLine = (GrafcetPrimitive.GpLine)(object)this;
                            // Seed 4. The first mixing term is (4 << 6) + (4 >> 2) = 256 + 1 =
                            // 257, added to the stroke colour's hash, since GpLine has no fill
                            // field.
                            num = 4;
                            num = -1640531527 + (((gpLine._strokeHex != null) ? gpLine._strokeHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpLine._strokeMm) + ((num << 6) + (num >> 2)));
                            // The coordinates go in as y2, x2, y1, x1, so swapping the two end
                            // points usually changes the hash.
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpLine._y2) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpLine._x2) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpLine._y1) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpLine._x1) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpLine._layer != null) ? gpLine._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 5:
                        {
                            GrafcetPrimitive.GpDoubleBar gpDoubleBar = (GrafcetPrimitive.GpDoubleBar)(object)this;
                            // Seed 5. The first mixing term is 320 + 1 = 321.
                            num = 5;
                            num = -1640531527 + (((gpDoubleBar._strokeHex != null) ? gpDoubleBar._strokeHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleBar._strokeMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleBar._gapMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleBar._yTop) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleBar._x2) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpDoubleBar._x1) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpDoubleBar._layer != null) ? gpDoubleBar._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 6:
                        {
                            GrafcetPrimitive.GpArrowHead gpArrowHead = (GrafcetPrimitive.GpArrowHead)(object)this;
                            // Seed 6. The first mixing term is 384 + 1 = 385, and the fill string
                            // is folded first.
                            num = 6;
                            num = -1640531527 + (((gpArrowHead._fillHex != null) ? gpArrowHead._fillHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpArrowHead._sizeMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpArrowHead._dirY) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpArrowHead._dirX) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpArrowHead._tipY) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpArrowHead._tipX) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpArrowHead._layer != null) ? gpArrowHead._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 7:
                        {
                            GrafcetPrimitive.GpJunctionDot gpJunctionDot = (GrafcetPrimitive.GpJunctionDot)(object)this;
                            // Seed 7. The first mixing term is 448 + 1 = 449.
                            num = 7;
                            num = -1640531527 + (((gpJunctionDot._fillHex != null) ? gpJunctionDot._fillHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpJunctionDot._radiusMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpJunctionDot._cy) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpJunctionDot._cx) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpJunctionDot._layer != null) ? gpJunctionDot._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 8:
                        {
                            GrafcetPrimitive.GPrimText gPrimText = (GrafcetPrimitive.GPrimText)(object)this;
                            // Seed 8. The first mixing term is (8 << 6) + (8 >> 2) = 512 + 2 =
                            // 514, applied to the box bounds' hash.
                            num = 8;
                            num = -1640531527 + (gPrimText._boxBounds.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            // The bold flag contributes 1 or 0 directly.
                            num = -1640531527 + ((gPrimText._bold ? 1 : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gPrimText._align != null) ? gPrimText._align.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gPrimText._colorHex != null) ? gPrimText._colorHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gPrimText._text != null) ? gPrimText._text.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gPrimText._fontSizeMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gPrimText._maxWidthMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gPrimText._yBaseline) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gPrimText._x) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gPrimText._layer != null) ? gPrimText._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 9:
                        {
                            GrafcetPrimitive.GpMultilineText gpMultilineText = (GrafcetPrimitive.GpMultilineText)(object)this;
                            // Seed 9. The first mixing term is 576 + 2 = 578.
                            num = 9;
                            num = -1640531527 + (gpMultilineText._boxBounds.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpMultilineText._colorHex != null) ? gpMultilineText._colorHex.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpMultilineText._fullRawText != null) ? gpMultilineText._fullRawText.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            // The line list hashes through FSharpList.GetHashCode(comp).
                            num = -1640531527 + (gpMultilineText._lines.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpMultilineText._fontSizeMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpMultilineText._lineHeightMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpMultilineText._widthMm) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpMultilineText._yTop) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, gpMultilineText._x) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (((gpMultilineText._layer != null) ? gpMultilineText._layer.GetHashCode() : 0) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                }

                // Fallback for a tag outside 0 to 9, which the factories never produce.
                return 0;
            }
        }

        /// <summary>
        /// Sealed so no case class can replace it, keeping it paired with the sealed
        /// Equals(object). The parts hashed through a comparer use F#'s generic equality comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equality under a supplied comparer. The tags must match, then each field is checked in
        /// declaration order with short-circuiting &amp;&amp;. Doubles use plain ==, so a NaN field
        /// makes two otherwise equal values unequal here, unlike Equals(GrafcetPrimitive). Strings
        /// use object.Equals, which is ordinal and treats two nulls as equal. Rectangles and lists
        /// use their Equals(other, comp), and fill options go through comp.
        /// </summary>
        public bool Equals(GrafcetPrimitive obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Different tags end at a return of false below, whatever the fields hold.
                    int tag = this._tag;
                    int tag2 = obj._tag;
                    if (tag == tag2)
                    {
                        switch (this.Tag)
                        {
                            case 0:
                                {
                                    GrafcetPrimitive.GpRect gpRect = (GrafcetPrimitive.GpRect)(object)this;
                                    GrafcetPrimitive.GpRect grafcetPrimitive2 = (GrafcetPrimitive.GpRect)(object)obj;
                                    // GpRect: the layer, the rectangle via comp, the stroke width
                                    // by ==, the stroke colour, then the fill option via comp.
                                    return object.Equals(gpRect._layer, grafcetPrimitive2._layer) && gpRect._rect.Equals(grafcetPrimitive2._rect, comp) && gpRect._strokeMm == grafcetPrimitive2._strokeMm && object.Equals(gpRect._strokeHex, grafcetPrimitive2._strokeHex) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, gpRect._fillHexOpt, grafcetPrimitive2._fillHexOpt);
                                }
                            case 1:
                                {
                                    GrafcetPrimitive.GpDoubleRect gpDoubleRect = (GrafcetPrimitive.GpDoubleRect)(object)this;
                                    GrafcetPrimitive.GpDoubleRect grafcetPrimitive3 = (GrafcetPrimitive.GpDoubleRect)(object)obj;
                                    // GpDoubleRect checks all seven fields inline here, including
                                    // both stroke widths, while the comparer-free Equals passes
                                    // part of the decision to a helper.
                                    return object.Equals(gpDoubleRect._layer, grafcetPrimitive3._layer) && gpDoubleRect._outer.Equals(grafcetPrimitive3._outer, comp) && gpDoubleRect._insetMm == grafcetPrimitive3._insetMm && gpDoubleRect._outerStrokeMm == grafcetPrimitive3._outerStrokeMm && gpDoubleRect._innerStrokeMm == grafcetPrimitive3._innerStrokeMm && object.Equals(gpDoubleRect._strokeHex, grafcetPrimitive3._strokeHex) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, gpDoubleRect._fillHexOpt, grafcetPrimitive3._fillHexOpt);
                                }
                            case 2:
                                {
                                    GrafcetPrimitive.GpEnclosingRect gpEnclosingRect = (GrafcetPrimitive.GpEnclosingRect)(object)this;
                                    GrafcetPrimitive.GpEnclosingRect grafcetPrimitive4 = (GrafcetPrimitive.GpEnclosingRect)(object)obj;
                                    return object.Equals(gpEnclosingRect._layer, grafcetPrimitive4._layer) && gpEnclosingRect._rect.Equals(grafcetPrimitive4._rect, comp) && gpEnclosingRect._strokeMm == grafcetPrimitive4._strokeMm && object.Equals(gpEnclosingRect._strokeHex, grafcetPrimitive4._strokeHex) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, gpEnclosingRect._fillHexOpt, grafcetPrimitive4._fillHexOpt);
                                }
                            case 3:
                                {
                                    GrafcetPrimitive.GpMacroRect gpMacroRect = (GrafcetPrimitive.GpMacroRect)(object)this;
                                    GrafcetPrimitive.GpMacroRect grafcetPrimitive5 = (GrafcetPrimitive.GpMacroRect)(object)obj;
                                    return object.Equals(gpMacroRect._layer, grafcetPrimitive5._layer) && gpMacroRect._rect.Equals(grafcetPrimitive5._rect, comp) && gpMacroRect._strokeMm == grafcetPrimitive5._strokeMm && object.Equals(gpMacroRect._strokeHex, grafcetPrimitive5._strokeHex) && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, gpMacroRect._fillHexOpt, grafcetPrimitive5._fillHexOpt);
                                }
                            case 4:
                                {
                                    GrafcetPrimitive.GpLine gpLine = (GrafcetPrimitive.GpLine)(object)this;
                                    GrafcetPrimitive.GpLine grafcetPrimitive6 = (GrafcetPrimitive.GpLine)(object)obj;
                                    // Line coordinates compare by position with ==. With x1 NaN on
                                    // both sides, this returns false.
                                    return object.Equals(gpLine._layer, grafcetPrimitive6._layer) && gpLine._x1 == grafcetPrimitive6._x1 && gpLine._y1 == grafcetPrimitive6._y1 && gpLine._x2 == grafcetPrimitive6._x2 && gpLine._y2 == grafcetPrimitive6._y2 && gpLine._strokeMm == grafcetPrimitive6._strokeMm && object.Equals(gpLine._strokeHex, grafcetPrimitive6._strokeHex);
                                }
                            case 5:
                                {
                                    GrafcetPrimitive.GpDoubleBar gpDoubleBar = (GrafcetPrimitive.GpDoubleBar)(object)this;
                                    GrafcetPrimitive.GpDoubleBar grafcetPrimitive7 = (GrafcetPrimitive.GpDoubleBar)(object)obj;
                                    // Double bar: all seven fields are checked inline in
                                    // declaration order.
                                    return object.Equals(gpDoubleBar._layer, grafcetPrimitive7._layer) && gpDoubleBar._x1 == grafcetPrimitive7._x1 && gpDoubleBar._x2 == grafcetPrimitive7._x2 && gpDoubleBar._yTop == grafcetPrimitive7._yTop && gpDoubleBar._gapMm == grafcetPrimitive7._gapMm && gpDoubleBar._strokeMm == grafcetPrimitive7._strokeMm && object.Equals(gpDoubleBar._strokeHex, grafcetPrimitive7._strokeHex);
                                }
                            case 6:
                                {
                                    GrafcetPrimitive.GpArrowHead gpArrowHead = (GrafcetPrimitive.GpArrowHead)(object)this;
                                    GrafcetPrimitive.GpArrowHead grafcetPrimitive8 = (GrafcetPrimitive.GpArrowHead)(object)obj;
                                    // Arrow head: the direction is compared component by
                                    // component, so (1, 0) and (2, 0) are unequal.
                                    return object.Equals(gpArrowHead._layer, grafcetPrimitive8._layer) && gpArrowHead._tipX == grafcetPrimitive8._tipX && gpArrowHead._tipY == grafcetPrimitive8._tipY && gpArrowHead._dirX == grafcetPrimitive8._dirX && gpArrowHead._dirY == grafcetPrimitive8._dirY && gpArrowHead._sizeMm == grafcetPrimitive8._sizeMm && object.Equals(gpArrowHead._fillHex, grafcetPrimitive8._fillHex);
                                }
                            case 7:
                                {
                                    GrafcetPrimitive.GpJunctionDot gpJunctionDot = (GrafcetPrimitive.GpJunctionDot)(object)this;
                                    GrafcetPrimitive.GpJunctionDot grafcetPrimitive9 = (GrafcetPrimitive.GpJunctionDot)(object)obj;
                                    // Junction dot: the layer, both centre coordinates, the radius
                                    // and the fill string.
                                    return object.Equals(gpJunctionDot._layer, grafcetPrimitive9._layer) && gpJunctionDot._cx == grafcetPrimitive9._cx && gpJunctionDot._cy == grafcetPrimitive9._cy && gpJunctionDot._radiusMm == grafcetPrimitive9._radiusMm && object.Equals(gpJunctionDot._fillHex, grafcetPrimitive9._fillHex);
                                }
                            case 8:
                                {
                                    GrafcetPrimitive.GPrimText gPrimText = (GrafcetPrimitive.GPrimText)(object)this;
                                    GrafcetPrimitive.GPrimText grafcetPrimitive10 = (GrafcetPrimitive.GPrimText)(object)obj;
                                    // Text: the four doubles by ==, the three strings via
                                    // object.Equals, the bold flag, then the bounds via comp.
                                    return object.Equals(gPrimText._layer, grafcetPrimitive10._layer) && gPrimText._x == grafcetPrimitive10._x && gPrimText._yBaseline == grafcetPrimitive10._yBaseline && gPrimText._maxWidthMm == grafcetPrimitive10._maxWidthMm && gPrimText._fontSizeMm == grafcetPrimitive10._fontSizeMm && object.Equals(gPrimText._text, grafcetPrimitive10._text) && object.Equals(gPrimText._colorHex, grafcetPrimitive10._colorHex) && object.Equals(gPrimText._align, grafcetPrimitive10._align) && gPrimText._bold == grafcetPrimitive10._bold && gPrimText._boxBounds.Equals(grafcetPrimitive10._boxBounds, comp);
                                }
                            case 9:
                                {
                                    GrafcetPrimitive.GpMultilineText gpMultilineText = (GrafcetPrimitive.GpMultilineText)(object)this;
                                    GrafcetPrimitive.GpMultilineText grafcetPrimitive11 = (GrafcetPrimitive.GpMultilineText)(object)obj;
                                    // Multi-line text compares the lines via
                                    // FSharpList.Equals(other, comp), which also requires equal
                                    // length.
                                    return object.Equals(gpMultilineText._layer, grafcetPrimitive11._layer) && gpMultilineText._x == grafcetPrimitive11._x && gpMultilineText._yTop == grafcetPrimitive11._yTop && gpMultilineText._widthMm == grafcetPrimitive11._widthMm && gpMultilineText._lineHeightMm == grafcetPrimitive11._lineHeightMm && gpMultilineText._fontSizeMm == grafcetPrimitive11._fontSizeMm && gpMultilineText._lines.Equals(grafcetPrimitive11._lines, comp) && object.Equals(gpMultilineText._fullRawText, grafcetPrimitive11._fullRawText) && object.Equals(gpMultilineText._colorHex, grafcetPrimitive11._colorHex) && gpMultilineText._boxBounds.Equals(grafcetPrimitive11._boxBounds, comp);
                                }
                        }

                        // Matching tags outside 0 to 9 give false, so such a value would not even
                        // equal itself.
                        return false;
                    }

                    return false;
                }

                return false;
            }
            else
            {
                // A null receiver equals only a null argument.
                return obj == null;
            }
        }

        /// <summary>
        /// Untyped comparer-aware entry. Anything that is not a GrafcetPrimitive, including null,
        /// gives false before the typed overload is reached.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            GrafcetPrimitive grafcetPrimitive = obj as GrafcetPrimitive;
            if (grafcetPrimitive != null)
            {
                return this.Equals(grafcetPrimitive, comp);
            }

            return false;
        }

        /// <summary>
        /// Equality without a comparer, behind Equals(object) and IEquatable. Doubles use "a == b
        /// || (a != a &amp;&amp; b != b)", and the second part is true only when both sides are
        /// NaN. A record holding NaN therefore still equals itself, which dictionaries and sets
        /// rely on. Some kinds check a few fields inline and then leave the outcome to a
        /// GrafcetComparers2 helper.
        /// </summary>
        public bool Equals(GrafcetPrimitive obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = this._tag;
                    int tag2 = obj._tag;
                    if (tag == tag2)
                    {
                        switch (this.Tag)
                        {
                            case 0:
                                {
                                    GrafcetPrimitive.GpRect gpRect = (GrafcetPrimitive.GpRect)(object)this;
                                    GrafcetPrimitive.GpRect grafcetPrimitive2 = (GrafcetPrimitive.GpRect)(object)obj;
                                    double strokeMm = gpRect._strokeMm;
                                    double strokeMm2 = grafcetPrimitive2._strokeMm;
                                    // A NaN strokeMm on both sides passes here but fails in the
                                    // comparer-aware overload; 0.5 against 0.5 passes in both.
                                    // Fill options use F#'s ER equality, which treats NaN as equal
                                    // to itself.
                                    return object.Equals(gpRect._layer, grafcetPrimitive2._layer) && gpRect._rect.Equals(grafcetPrimitive2._rect) && (strokeMm == strokeMm2 || (strokeMm != strokeMm && strokeMm2 != strokeMm2)) && object.Equals(gpRect._strokeHex, grafcetPrimitive2._strokeHex) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(gpRect._fillHexOpt, grafcetPrimitive2._fillHexOpt);
                                }
                            case 1:
                                {
                                    GrafcetPrimitive.GpDoubleRect gpDoubleRect = (GrafcetPrimitive.GpDoubleRect)(object)this;
                                    GrafcetPrimitive.GpDoubleRect grafcetPrimitive3 = (GrafcetPrimitive.GpDoubleRect)(object)obj;
                                    // GpDoubleRect checks the layer and the outer rectangle here.
                                    // If both match,
                                    // ExportConstants.GrafcetComparers2.DoubleRectPrimitivesEqual
                                    // decides, given both cases and null.
                                    return object.Equals(gpDoubleRect._layer, grafcetPrimitive3._layer) && gpDoubleRect._outer.Equals(grafcetPrimitive3._outer) && ExportConstants.GrafcetComparers2.DoubleRectPrimitivesEqual(gpDoubleRect, grafcetPrimitive3, null);
                                }
                            case 2:
                                {
                                    GrafcetPrimitive.GpEnclosingRect gpEnclosingRect = (GrafcetPrimitive.GpEnclosingRect)(object)this;
                                    GrafcetPrimitive.GpEnclosingRect grafcetPrimitive4 = (GrafcetPrimitive.GpEnclosingRect)(object)obj;
                                    double strokeMm3 = gpEnclosingRect._strokeMm;
                                    double strokeMm4 = grafcetPrimitive4._strokeMm;
                                    // GpEnclosingRect runs the same five checks as GpRect, with
                                    // the same NaN-tolerant width test.
                                    return object.Equals(gpEnclosingRect._layer, grafcetPrimitive4._layer) && gpEnclosingRect._rect.Equals(grafcetPrimitive4._rect) && (strokeMm3 == strokeMm4 || (strokeMm3 != strokeMm3 && strokeMm4 != strokeMm4)) && object.Equals(gpEnclosingRect._strokeHex, grafcetPrimitive4._strokeHex) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(gpEnclosingRect._fillHexOpt, grafcetPrimitive4._fillHexOpt);
                                }
                            case 3:
                                {
                                    GrafcetPrimitive.GpMacroRect gpMacroRect = (GrafcetPrimitive.GpMacroRect)(object)this;
                                    GrafcetPrimitive.GpMacroRect grafcetPrimitive5 = (GrafcetPrimitive.GpMacroRect)(object)obj;
                                    double strokeMm5 = gpMacroRect._strokeMm;
                                    double strokeMm6 = grafcetPrimitive5._strokeMm;
                                    return object.Equals(gpMacroRect._layer, grafcetPrimitive5._layer) && gpMacroRect._rect.Equals(grafcetPrimitive5._rect) && (strokeMm5 == strokeMm6 || (strokeMm5 != strokeMm5 && strokeMm6 != strokeMm6)) && object.Equals(gpMacroRect._strokeHex, grafcetPrimitive5._strokeHex) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(gpMacroRect._fillHexOpt, grafcetPrimitive5._fillHexOpt);
                                }
                            case 4:
                                {
                                    GrafcetPrimitive.GpLine gpLine = (GrafcetPrimitive.GpLine)(object)this;
                                    GrafcetPrimitive.GpLine grafcetPrimitive6 = (GrafcetPrimitive.GpLine)(object)obj;
                                    double x = gpLine._x1;
                                    double x2 = grafcetPrimitive6._x1;
                                    // GpLine checks the layer and a NaN-tolerant x1 here;
                                    // LinePrimitivesEqual decides the rest.
                                    return object.Equals(gpLine._layer, grafcetPrimitive6._layer) && (x == x2 || (x != x && x2 != x2)) && ExportConstants.GrafcetComparers2.LinePrimitivesEqual(gpLine, grafcetPrimitive6, null);
                                }
                            case 5:
                                {
                                    GrafcetPrimitive.GpDoubleBar gpDoubleBar = (GrafcetPrimitive.GpDoubleBar)(object)this;
                                    GrafcetPrimitive.GpDoubleBar grafcetPrimitive7 = (GrafcetPrimitive.GpDoubleBar)(object)obj;
                                    double x3 = gpDoubleBar._x1;
                                    double x4 = grafcetPrimitive7._x1;
                                    // Double bar checks the layer and x1, then calls
                                    // DoubleBarPrimitivesEqual.
                                    return object.Equals(gpDoubleBar._layer, grafcetPrimitive7._layer) && (x3 == x4 || (x3 != x3 && x4 != x4)) && ExportConstants.GrafcetComparers2.DoubleBarPrimitivesEqual(gpDoubleBar, grafcetPrimitive7, null);
                                }
                            case 6:
                                {
                                    GrafcetPrimitive.GpArrowHead gpArrowHead = (GrafcetPrimitive.GpArrowHead)(object)this;
                                    GrafcetPrimitive.GpArrowHead grafcetPrimitive8 = (GrafcetPrimitive.GpArrowHead)(object)obj;
                                    double tipX = gpArrowHead._tipX;
                                    double tipX2 = grafcetPrimitive8._tipX;
                                    // Arrow head checks the layer and tipX, then calls
                                    // ArrowHeadPrimitivesEqual.
                                    return object.Equals(gpArrowHead._layer, grafcetPrimitive8._layer) && (tipX == tipX2 || (tipX != tipX && tipX2 != tipX2)) && ExportConstants.GrafcetComparers2.ArrowHeadPrimitivesEqual(gpArrowHead, grafcetPrimitive8, null);
                                }
                            case 7:
                                {
                                    // Junction dots go straight to JunctionDotPrimitivesEqual with
                                    // the two base-typed references and null; this method reads no
                                    // field for this kind.
                                    return ExportConstants.GrafcetComparers2.JunctionDotPrimitivesEqual(this, obj, null);
                                }
                            case 8:
                                {
                                    GrafcetPrimitive.GPrimText gPrimText = (GrafcetPrimitive.GPrimText)(object)this;
                                    GrafcetPrimitive.GPrimText grafcetPrimitive10 = (GrafcetPrimitive.GPrimText)(object)obj;
                                    double x5 = gPrimText._x;
                                    double x6 = grafcetPrimitive10._x;
                                    double yBaseline = gPrimText._yBaseline;
                                    double yBaseline2 = grafcetPrimitive10._yBaseline;
                                    double maxWidthMm = gPrimText._maxWidthMm;
                                    double maxWidthMm2 = grafcetPrimitive10._maxWidthMm;
                                    double fontSizeMm = gPrimText._fontSizeMm;
                                    double fontSizeMm2 = grafcetPrimitive10._fontSizeMm;
                                    // Text checks all ten fields inline. The four doubles use the
                                    // NaN-tolerant test, the strings use object.Equals and the
                                    // bounds use GrafcetRectMm.Equals.
                                    return object.Equals(gPrimText._layer, grafcetPrimitive10._layer) && (x5 == x6 || (x5 != x5 && x6 != x6)) && (yBaseline == yBaseline2 || (yBaseline != yBaseline && yBaseline2 != yBaseline2)) && (maxWidthMm == maxWidthMm2 || (maxWidthMm != maxWidthMm && maxWidthMm2 != maxWidthMm2)) && (fontSizeMm == fontSizeMm2 || (fontSizeMm != fontSizeMm && fontSizeMm2 != fontSizeMm2)) && object.Equals(gPrimText._text, grafcetPrimitive10._text) && object.Equals(gPrimText._colorHex, grafcetPrimitive10._colorHex) && object.Equals(gPrimText._align, grafcetPrimitive10._align) && gPrimText._bold == grafcetPrimitive10._bold && gPrimText._boxBounds.Equals(grafcetPrimitive10._boxBounds);
                                }
                            case 9:
                                {
                                    GrafcetPrimitive.GpMultilineText gpMultilineText = (GrafcetPrimitive.GpMultilineText)(object)this;
                                    GrafcetPrimitive.GpMultilineText grafcetPrimitive11 = (GrafcetPrimitive.GpMultilineText)(object)obj;
                                    double x7 = gpMultilineText._x;
                                    double x8 = grafcetPrimitive11._x;
                                    double yTop = gpMultilineText._yTop;
                                    double yTop2 = grafcetPrimitive11._yTop;
                                    double widthMm = gpMultilineText._widthMm;
                                    double widthMm2 = grafcetPrimitive11._widthMm;
                                    double lineHeightMm = gpMultilineText._lineHeightMm;
                                    double lineHeightMm2 = grafcetPrimitive11._lineHeightMm;
                                    double fontSizeMm = gpMultilineText._fontSizeMm;
                                    double fontSizeMm2 = grafcetPrimitive11._fontSizeMm;
                                    // Multi-line text compares the lines with ER equality, so two
                                    // lists holding the same strings in the same order match.
                                    return object.Equals(gpMultilineText._layer, grafcetPrimitive11._layer) && (x7 == x8 || (x7 != x7 && x8 != x8)) && (yTop == yTop2 || (yTop != yTop && yTop2 != yTop2)) && (widthMm == widthMm2 || (widthMm != widthMm && widthMm2 != widthMm2)) && (lineHeightMm == lineHeightMm2 || (lineHeightMm != lineHeightMm && lineHeightMm2 != lineHeightMm2)) && (fontSizeMm == fontSizeMm2 || (fontSizeMm != fontSizeMm && fontSizeMm2 != fontSizeMm2)) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(gpMultilineText._lines, grafcetPrimitive11._lines) && object.Equals(gpMultilineText._fullRawText, grafcetPrimitive11._fullRawText) && object.Equals(gpMultilineText._colorHex, grafcetPrimitive11._colorHex) && gpMultilineText._boxBounds.Equals(grafcetPrimitive11._boxBounds);
                                }
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            // A null receiver equals only a null argument.
            return obj == null;
        }

        /// <summary>
        /// Sealed object equality. An object of another type, or null, is unequal without reaching
        /// the typed overload.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            GrafcetPrimitive grafcetPrimitive = obj as GrafcetPrimitive;
            if (grafcetPrimitive != null)
            {
                return this.Equals(grafcetPrimitive);
            }

            return false;
        }

        /// <summary>
        /// Case 0: a rectangle with a layer name, bounds, stroke width, stroke colour and optional
        /// fill. The class is public so callers can cast to it and read its properties. Its
        /// constructor is internal, so outside code goes through NewGpRect. DebuggerTypeProxy sends
        /// the debugger to GpRectDebugView.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpRectDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpRect : GrafcetPrimitive
        {
            /// <summary>
            /// Layer name: the first key in every comparison and the last value folded into the
            /// hash.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            /// <summary>
            /// Bounds, compared, hashed and tested for equality through GrafcetRectMm's own
            /// methods.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetRectMm _rect;

            /// <summary>
            /// Stroke width, stored without a range check; zero, negative and NaN are kept as
            /// given.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _strokeMm;

            /// <summary>
            /// Stroke colour string, compared ordinally; nothing here normalises its case.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _strokeHex;

            /// <summary>
            /// Optional fill. A null reference stands for None.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _fillHexOpt;

            /// <summary>
            /// Passes tag 0 to the base before storing the fields. The switches read that tag, so
            /// it must stay 0 for this class.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpRect(string _layer, GrafcetRectMm _rect, double _strokeMm, string _strokeHex, FSharpOption<string> _fillHexOpt)
                : base(0)
            {
                this._layer = _layer;
                this._rect = _rect;
                this._strokeMm = _strokeMm;
                this._strokeHex = _strokeHex;
                this._fillHexOpt = _fillHexOpt;
            }

            /// <summary>
            /// CompilationMapping(Field, 0, 0) marks this property as field 0 of case 0 for F#
            /// reflection. The second index follows the constructor's parameter order. Reordering
            /// the parameters without updating these indices would misreport fields to F# tooling
            /// and %A printing.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            public GrafcetRectMm rect
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._rect;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeHex;
                }
            }

            /// <summary>
            /// Returns null when no fill was given. C# callers should test for null (None) before
            /// reading Value, or they get a NullReferenceException.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 4)]
            [DebuggerNonUserCode]
            public FSharpOption<string> fillHexOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fillHexOpt;
                }
            }
        }

        /// <summary>
        /// Case 1: an outer rectangle with an inset, separate outer and inner stroke widths, a
        /// shared stroke colour and an optional fill. Built only through NewGpDoubleRect; the
        /// debugger shows it through GpDoubleRectDebugView.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpDoubleRectDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpDoubleRect : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            /// <summary>
            /// Outer bounds. Nothing in this class derives an inner rectangle from _outer and
            /// _insetMm.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetRectMm _outer;

            /// <summary>
            /// The inset, the third ordering key after the layer and the outer rectangle in both
            /// CompareTo overloads.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _insetMm;

            /// <summary>
            /// Outer stroke width. Only the hash and the comparer-aware Equals read it directly.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _outerStrokeMm;

            /// <summary>
            /// Inner stroke width, read directly in the same two places as the outer one.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _innerStrokeMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _strokeHex;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _fillHexOpt;

            /// <summary>
            /// Passes tag 1 to the base, the value the switches expect for GpDoubleRect.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpDoubleRect(string _layer, GrafcetRectMm _outer, double _insetMm, double _outerStrokeMm, double _innerStrokeMm, string _strokeHex, FSharpOption<string> _fillHexOpt)
                : base(1)
            {
                this._layer = _layer;
                this._outer = _outer;
                this._insetMm = _insetMm;
                this._outerStrokeMm = _outerStrokeMm;
                this._innerStrokeMm = _innerStrokeMm;
                this._strokeHex = _strokeHex;
                this._fillHexOpt = _fillHexOpt;
            }

            /// <summary>
            /// Indices (1, 0) to (1, 6) follow the constructor's parameter order: layer, outer,
            /// inset, outer stroke, inner stroke, colour, fill.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public GrafcetRectMm outer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._outer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            public double insetMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._insetMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 3)]
            [DebuggerNonUserCode]
            public double outerStrokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._outerStrokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 4)]
            [DebuggerNonUserCode]
            public double innerStrokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._innerStrokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 5)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 6)]
            [DebuggerNonUserCode]
            public FSharpOption<string> fillHexOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fillHexOpt;
                }
            }
        }

        /// <summary>
        /// Case 2: the same five fields as GpRect, kept as a separate kind by tag 2. It sorts after
        /// every GpRect and GpDoubleRect and before every GpMacroRect.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpEnclosingRectDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpEnclosingRect : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetRectMm _rect;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _strokeMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _strokeHex;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _fillHexOpt;

            /// <summary>
            /// Passes tag 2 to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpEnclosingRect(string _layer, GrafcetRectMm _rect, double _strokeMm, string _strokeHex, FSharpOption<string> _fillHexOpt)
                : base(2)
            {
                this._layer = _layer;
                this._rect = _rect;
                this._strokeMm = _strokeMm;
                this._strokeHex = _strokeHex;
                this._fillHexOpt = _fillHexOpt;
            }

            /// <summary>
            /// Indices (2, 0) to (2, 4) mirror GpRect's (0, 0) to (0, 4), field for field.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public GrafcetRectMm rect
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._rect;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 4)]
            [DebuggerNonUserCode]
            public FSharpOption<string> fillHexOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fillHexOpt;
                }
            }
        }

        /// <summary>
        /// Case 3: GpRect's field set again under tag 3, with identical comparison, hashing and
        /// equality rules apart from the tag.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpMacroRectDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpMacroRect : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetRectMm _rect;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _strokeMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _strokeHex;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpOption<string> _fillHexOpt;

            /// <summary>
            /// Passes tag 3 to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpMacroRect(string _layer, GrafcetRectMm _rect, double _strokeMm, string _strokeHex, FSharpOption<string> _fillHexOpt)
                : base(3)
            {
                this._layer = _layer;
                this._rect = _rect;
                this._strokeMm = _strokeMm;
                this._strokeHex = _strokeHex;
                this._fillHexOpt = _fillHexOpt;
            }

            /// <summary>
            /// Indices (3, 0) to (3, 4) follow the same five-field order as the other rectangle
            /// kinds.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public GrafcetRectMm rect
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._rect;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 4)]
            [DebuggerNonUserCode]
            public FSharpOption<string> fillHexOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fillHexOpt;
                }
            }
        }

        /// <summary>
        /// Case 4: a straight segment between two points, with a stroke width and colour and no
        /// fill.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpLineDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpLine : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            /// <summary>
            /// First x coordinate: the second ordering key after the layer, and the value whose
            /// comparison result goes to the line helpers.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _x1;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _y1;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _x2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _y2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _strokeMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _strokeHex;

            /// <summary>
            /// Passes tag 4 to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpLine(string _layer, double _x1, double _y1, double _x2, double _y2, double _strokeMm, string _strokeHex)
                : base(4)
            {
                this._layer = _layer;
                this._x1 = _x1;
                this._y1 = _y1;
                this._x2 = _x2;
                this._y2 = _y2;
                this._strokeMm = _strokeMm;
                this._strokeHex = _strokeHex;
            }

            /// <summary>
            /// Indices (4, 0) to (4, 6) follow the order layer, x1, y1, x2, y2, strokeMm,
            /// strokeHex.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
            [DebuggerNonUserCode]
            public double x1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._x1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
            [DebuggerNonUserCode]
            public double y1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._y1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 3)]
            [DebuggerNonUserCode]
            public double x2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._x2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 4)]
            [DebuggerNonUserCode]
            public double y2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._y2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 5)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 6)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeHex;
                }
            }
        }

        /// <summary>
        /// Case 5: an x1 and x2 pair, a single yTop, a _gapMm, a stroke width and a colour. Its
        /// field order differs from GpLine's even though both start with x1.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpDoubleBarDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpDoubleBar : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            /// <summary>
            /// First x value, the second ordering key and the value passed to the double-bar
            /// helpers.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _x1;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _x2;

            /// <summary>
            /// The only y value this kind stores.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _yTop;

            /// <summary>
            /// The gap, stored as given; it is hashed and compared for equality like the other
            /// doubles.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _gapMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _strokeMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _strokeHex;

            /// <summary>
            /// Passes tag 5 to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpDoubleBar(string _layer, double _x1, double _x2, double _yTop, double _gapMm, double _strokeMm, string _strokeHex)
                : base(5)
            {
                this._layer = _layer;
                this._x1 = _x1;
                this._x2 = _x2;
                this._yTop = _yTop;
                this._gapMm = _gapMm;
                this._strokeMm = _strokeMm;
                this._strokeHex = _strokeHex;
            }

            /// <summary>
            /// Indices (5, 0) to (5, 6) follow the order layer, x1, x2, yTop, gapMm, strokeMm,
            /// strokeHex.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 1)]
            [DebuggerNonUserCode]
            public double x1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._x1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 2)]
            [DebuggerNonUserCode]
            public double x2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._x2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 3)]
            [DebuggerNonUserCode]
            public double yTop
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._yTop;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 4)]
            [DebuggerNonUserCode]
            public double gapMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._gapMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 5)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 6)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._strokeHex;
                }
            }
        }

        /// <summary>
        /// Case 6: a tip point, a direction pair, a size and a fill colour.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpArrowHeadDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpArrowHead : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            /// <summary>
            /// Tip x, the second ordering key after the layer.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _tipX;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _tipY;

            /// <summary>
            /// Direction components, stored without normalisation; equality and hashing treat them
            /// as two independent numbers.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _dirX;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _dirY;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _sizeMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _fillHex;

            /// <summary>
            /// Passes tag 6 to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpArrowHead(string _layer, double _tipX, double _tipY, double _dirX, double _dirY, double _sizeMm, string _fillHex)
                : base(6)
            {
                this._layer = _layer;
                this._tipX = _tipX;
                this._tipY = _tipY;
                this._dirX = _dirX;
                this._dirY = _dirY;
                this._sizeMm = _sizeMm;
                this._fillHex = _fillHex;
            }

            /// <summary>
            /// Indices (6, 0) to (6, 6) follow the order layer, tipX, tipY, dirX, dirY, sizeMm,
            /// fillHex.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 1)]
            [DebuggerNonUserCode]
            public double tipX
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._tipX;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 2)]
            [DebuggerNonUserCode]
            public double tipY
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._tipY;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 3)]
            [DebuggerNonUserCode]
            public double dirX
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._dirX;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 4)]
            [DebuggerNonUserCode]
            public double dirY
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._dirY;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 5)]
            [DebuggerNonUserCode]
            public double sizeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._sizeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 6)]
            [DebuggerNonUserCode]
            public string fillHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fillHex;
                }
            }
        }

        /// <summary>
        /// Case 7: a centre point, a radius and a fill colour.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpJunctionDotDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpJunctionDot : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            /// <summary>
            /// Centre x, the second ordering key; unlike the line, bar and arrow-head kinds, any
            /// difference in it decides the order at once.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _cx;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _cy;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _radiusMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _fillHex;

            /// <summary>
            /// Passes tag 7 to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpJunctionDot(string _layer, double _cx, double _cy, double _radiusMm, string _fillHex)
                : base(7)
            {
                this._layer = _layer;
                this._cx = _cx;
                this._cy = _cy;
                this._radiusMm = _radiusMm;
                this._fillHex = _fillHex;
            }

            /// <summary>
            /// Indices (7, 0) to (7, 4) follow the order layer, cx, cy, radiusMm, fillHex.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 1)]
            [DebuggerNonUserCode]
            public double cx
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._cx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 2)]
            [DebuggerNonUserCode]
            public double cy
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._cy;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 3)]
            [DebuggerNonUserCode]
            public double radiusMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._radiusMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 4)]
            [DebuggerNonUserCode]
            public string fillHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fillHex;
                }
            }
        }

        /// <summary>
        /// Case 8: one text item with a position, a width limit, a font size, styling and a
        /// bounding box. Every one of its fields is compared inline by both CompareTo overloads and
        /// both Equals overloads.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GPrimTextDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GPrimText : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            /// <summary>
            /// Horizontal position, ordered before the baseline.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _x;

            /// <summary>
            /// Baseline y, ordered only among items with equal x.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _yBaseline;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _maxWidthMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _fontSizeMm;

            /// <summary>
            /// The text itself, compared ordinally and only after all four numbers tie.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _text;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _colorHex;

            /// <summary>
            /// Alignment as a free string; nothing here limits the accepted values.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _align;

            /// <summary>
            /// Bold flag; false sorts before true and it adds 1 or 0 to the hash.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly bool _bold;

            /// <summary>
            /// Bounding box, the last ordering key and the first value folded into the hash.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetRectMm _boxBounds;

            /// <summary>
            /// Passes tag 8 to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GPrimText(string _layer, double _x, double _yBaseline, double _maxWidthMm, double _fontSizeMm, string _text, string _colorHex, string _align, bool _bold, GrafcetRectMm _boxBounds)
                : base(8)
            {
                this._layer = _layer;
                this._x = _x;
                this._yBaseline = _yBaseline;
                this._maxWidthMm = _maxWidthMm;
                this._fontSizeMm = _fontSizeMm;
                this._text = _text;
                this._colorHex = _colorHex;
                this._align = _align;
                this._bold = _bold;
                this._boxBounds = _boxBounds;
            }

            /// <summary>
            /// Indices (8, 0) to (8, 9) follow the constructor's parameter order from layer to
            /// boxBounds.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 1)]
            [DebuggerNonUserCode]
            public double x
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._x;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 2)]
            [DebuggerNonUserCode]
            public double yBaseline
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._yBaseline;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 3)]
            [DebuggerNonUserCode]
            public double maxWidthMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._maxWidthMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 4)]
            [DebuggerNonUserCode]
            public double fontSizeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fontSizeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 5)]
            [DebuggerNonUserCode]
            public string text
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._text;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 6)]
            [DebuggerNonUserCode]
            public string colorHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._colorHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 7)]
            [DebuggerNonUserCode]
            public string align
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._align;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 8)]
            [DebuggerNonUserCode]
            public bool bold
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._bold;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 9)]
            [DebuggerNonUserCode]
            public GrafcetRectMm boxBounds
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._boxBounds;
                }
            }
        }

        /// <summary>
        /// Case 9: multi-line text holding both the split lines and the full raw text, plus
        /// position, sizes, colour and a box.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(GrafcetPrimitive.GpMultilineTextDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class GpMultilineText : GrafcetPrimitive
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _layer;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _x;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _yTop;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _widthMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _lineHeightMm;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly double _fontSizeMm;

            /// <summary>
            /// The split lines as an immutable F# list, compared element by element and hashed
            /// through FSharpList.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<string> _lines;

            /// <summary>
            /// The full raw text, kept alongside _lines and never checked against them.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _fullRawText;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _colorHex;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly GrafcetRectMm _boxBounds;

            /// <summary>
            /// Passes tag 9 to the base.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            internal GpMultilineText(string _layer, double _x, double _yTop, double _widthMm, double _lineHeightMm, double _fontSizeMm, FSharpList<string> _lines, string _fullRawText, string _colorHex, GrafcetRectMm _boxBounds)
                : base(9)
            {
                this._layer = _layer;
                this._x = _x;
                this._yTop = _yTop;
                this._widthMm = _widthMm;
                this._lineHeightMm = _lineHeightMm;
                this._fontSizeMm = _fontSizeMm;
                this._lines = _lines;
                this._fullRawText = _fullRawText;
                this._colorHex = _colorHex;
                this._boxBounds = _boxBounds;
            }

            /// <summary>
            /// Indices (9, 0) to (9, 9) follow the constructor's parameter order from layer to
            /// boxBounds.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 1)]
            [DebuggerNonUserCode]
            public double x
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._x;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 2)]
            [DebuggerNonUserCode]
            public double yTop
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._yTop;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 3)]
            [DebuggerNonUserCode]
            public double widthMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._widthMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 4)]
            [DebuggerNonUserCode]
            public double lineHeightMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._lineHeightMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 5)]
            [DebuggerNonUserCode]
            public double fontSizeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fontSizeMm;
                }
            }

            /// <summary>
            /// F# lists are immutable, so handing out the stored reference does not let callers
            /// change this record.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 9, 6)]
            [DebuggerNonUserCode]
            public FSharpList<string> lines
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._lines;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 7)]
            [DebuggerNonUserCode]
            public string fullRawText
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._fullRawText;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 8)]
            [DebuggerNonUserCode]
            public string colorHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._colorHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 9)]
            [DebuggerNonUserCode]
            public GrafcetRectMm boxBounds
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._boxBounds;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpRect, named by that class's DebuggerTypeProxy attribute. The
        /// debugger builds it from the inspected instance and shows these properties in place of
        /// the hidden fields. It copies nothing: each getter reads _obj when it is shown.
        /// </summary>
        [SpecialName]
        internal class GpRectDebugView
        {
            /// <summary>
            /// The inspected instance. It is hidden itself, so the watch window lists only the
            /// field properties.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpRect _obj;

            /// <summary>
            /// Takes exactly GrafcetPrimitive.GpRect, because the debugger constructs the proxy by
            /// passing it the inspected object.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpRectDebugView(GrafcetPrimitive.GpRect obj)
            {
                this._obj = obj;
            }

            /// <summary>
            /// Carries the same CompilationMapping indices as GpRect.layer, so the view lines up
            /// with the case's own fields.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            public GrafcetRectMm rect
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._rect;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 0, 4)]
            [DebuggerNonUserCode]
            public FSharpOption<string> fillHexOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fillHexOpt;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpDoubleRect, showing all seven fields in constructor order.
        /// </summary>
        [SpecialName]
        internal class GpDoubleRectDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpDoubleRect _obj;

            /// <summary>
            /// Receives the inspected GpDoubleRect from the debugger and only stores the reference.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpDoubleRectDebugView(GrafcetPrimitive.GpDoubleRect obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public GrafcetRectMm outer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._outer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [DebuggerNonUserCode]
            public double insetMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._insetMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 3)]
            [DebuggerNonUserCode]
            public double outerStrokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._outerStrokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 4)]
            [DebuggerNonUserCode]
            public double innerStrokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._innerStrokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 5)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1, 6)]
            [DebuggerNonUserCode]
            public FSharpOption<string> fillHexOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fillHexOpt;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpEnclosingRect; its five properties mirror the GpRect view.
        /// </summary>
        [SpecialName]
        internal class GpEnclosingRectDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpEnclosingRect _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpEnclosingRectDebugView(GrafcetPrimitive.GpEnclosingRect obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public GrafcetRectMm rect
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._rect;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2, 4)]
            [DebuggerNonUserCode]
            public FSharpOption<string> fillHexOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fillHexOpt;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpMacroRect; again the five rectangle fields, read live from _obj.
        /// </summary>
        [SpecialName]
        internal class GpMacroRectDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpMacroRect _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpMacroRectDebugView(GrafcetPrimitive.GpMacroRect obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public GrafcetRectMm rect
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._rect;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3, 4)]
            [DebuggerNonUserCode]
            public FSharpOption<string> fillHexOpt
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fillHexOpt;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpLine, showing the layer, both end points, the stroke width and the
        /// colour.
        /// </summary>
        [SpecialName]
        internal class GpLineDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpLine _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpLineDebugView(GrafcetPrimitive.GpLine obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
            [DebuggerNonUserCode]
            public double x1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._x1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
            [DebuggerNonUserCode]
            public double y1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._y1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 3)]
            [DebuggerNonUserCode]
            public double x2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._x2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 4)]
            [DebuggerNonUserCode]
            public double y2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._y2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 5)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4, 6)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeHex;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpDoubleBar, listing x1, x2, yTop and the gap in that class's order.
        /// </summary>
        [SpecialName]
        internal class GpDoubleBarDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpDoubleBar _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpDoubleBarDebugView(GrafcetPrimitive.GpDoubleBar obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 1)]
            [DebuggerNonUserCode]
            public double x1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._x1;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 2)]
            [DebuggerNonUserCode]
            public double x2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._x2;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 3)]
            [DebuggerNonUserCode]
            public double yTop
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._yTop;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 4)]
            [DebuggerNonUserCode]
            public double gapMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._gapMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 5)]
            [DebuggerNonUserCode]
            public double strokeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 5, 6)]
            [DebuggerNonUserCode]
            public string strokeHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._strokeHex;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpArrowHead, showing the tip, the unnormalised direction, the size
        /// and the fill.
        /// </summary>
        [SpecialName]
        internal class GpArrowHeadDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpArrowHead _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpArrowHeadDebugView(GrafcetPrimitive.GpArrowHead obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 1)]
            [DebuggerNonUserCode]
            public double tipX
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._tipX;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 2)]
            [DebuggerNonUserCode]
            public double tipY
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._tipY;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 3)]
            [DebuggerNonUserCode]
            public double dirX
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._dirX;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 4)]
            [DebuggerNonUserCode]
            public double dirY
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._dirY;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 5)]
            [DebuggerNonUserCode]
            public double sizeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._sizeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 6, 6)]
            [DebuggerNonUserCode]
            public string fillHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fillHex;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpJunctionDot: the centre, the radius and the fill colour.
        /// </summary>
        [SpecialName]
        internal class GpJunctionDotDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpJunctionDot _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpJunctionDotDebugView(GrafcetPrimitive.GpJunctionDot obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 1)]
            [DebuggerNonUserCode]
            public double cx
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._cx;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 2)]
            [DebuggerNonUserCode]
            public double cy
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._cy;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 3)]
            [DebuggerNonUserCode]
            public double radiusMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._radiusMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 7, 4)]
            [DebuggerNonUserCode]
            public string fillHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fillHex;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GPrimText, showing all ten fields with the indices used on the case
        /// class.
        /// </summary>
        [SpecialName]
        internal class GPrimTextDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GPrimText _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GPrimTextDebugView(GrafcetPrimitive.GPrimText obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 1)]
            [DebuggerNonUserCode]
            public double x
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._x;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 2)]
            [DebuggerNonUserCode]
            public double yBaseline
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._yBaseline;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 3)]
            [DebuggerNonUserCode]
            public double maxWidthMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._maxWidthMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 4)]
            [DebuggerNonUserCode]
            public double fontSizeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fontSizeMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 5)]
            [DebuggerNonUserCode]
            public string text
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._text;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 6)]
            [DebuggerNonUserCode]
            public string colorHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._colorHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 7)]
            [DebuggerNonUserCode]
            public string align
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._align;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 8)]
            [DebuggerNonUserCode]
            public bool bold
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._bold;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 8, 9)]
            [DebuggerNonUserCode]
            public GrafcetRectMm boxBounds
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._boxBounds;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for GpMultilineText. The lines property hands the debugger the list
        /// itself, so it can be expanded element by element.
        /// </summary>
        [SpecialName]
        internal class GpMultilineTextDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal GrafcetPrimitive.GpMultilineText _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetPrimitive))]
            [DebuggerNonUserCode]
            public GpMultilineTextDebugView(GrafcetPrimitive.GpMultilineText obj)
            {
                this._obj = obj;
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
            [DebuggerNonUserCode]
            public string layer
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._layer;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 1)]
            [DebuggerNonUserCode]
            public double x
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._x;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 2)]
            [DebuggerNonUserCode]
            public double yTop
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._yTop;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 3)]
            [DebuggerNonUserCode]
            public double widthMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._widthMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 4)]
            [DebuggerNonUserCode]
            public double lineHeightMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._lineHeightMm;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 5)]
            [DebuggerNonUserCode]
            public double fontSizeMm
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fontSizeMm;
                }
            }

            /// <summary>
            /// Shows the stored list reference; the debugger expands its elements from there.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 9, 6)]
            [DebuggerNonUserCode]
            public FSharpList<string> lines
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._lines;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 7)]
            [DebuggerNonUserCode]
            public string fullRawText
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._fullRawText;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 8)]
            [DebuggerNonUserCode]
            public string colorHex
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._colorHex;
                }
            }

            [CompilationMapping(SourceConstructFlags.Field, 9, 9)]
            [DebuggerNonUserCode]
            public GrafcetRectMm boxBounds
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj._boxBounds;
                }
            }
        }
    }
}
