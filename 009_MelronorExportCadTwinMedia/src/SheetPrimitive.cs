/*
 * Models 2D sheet drawing elements as one abstract base with seven nested case classes. Each
 * case's constructor stamps it with an integer tag from 0 to 6. Callers build instances through
 * the static New* factories, test the case with the Is* properties or Tag, and read fields through
 * the lowercase properties. Equality, ordering and hashing compare tags here first and pass
 * same-tag pairs to CadDrawingUtil for field-level work, so instances behave as values in sets,
 * maps and sorted lists.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using App.Lookup;

namespace Melronor.Export.CadTwinMedia;

/// <summary>A single primitive geometry element for 2D CAD rendering.</summary>
[Serializable]
[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
public abstract class SheetPrimitive : IEquatable<SheetPrimitive>, IStructuralEquatable, IComparable<SheetPrimitive>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Case discriminator used by every subclass; comparison and equality check it before looking
    /// at any field.
    /// </summary>
    internal readonly int _tag;

    /// <summary>
    /// Internal, so only code in this assembly can derive new cases; each nested class passes its
    /// own fixed tag here.
    /// </summary>
    internal SheetPrimitive(int _tag)
    {
        this._tag = _tag;
    }

    /// <summary>
    /// The factories return the base type, so callers branch on Tag or the Is* properties rather
    /// than on the concrete class. The nested constructors are internal, which makes these the way
    /// to build instances from outside the assembly.
    /// </summary>
    public static SheetPrimitive NewSLine(string _layer, double _x1, double _y1, double _x2, double _y2)
    {
        return new SLine(_layer, _x1, _y1, _x2, _y2);
    }

    public bool IsSLine => Tag == 0;

    public static SheetPrimitive NewSRect(string _layer, double _x, double _y, double _w, double _h)
    {
        return new SRect(_layer, _x, _y, _w, _h);
    }

    public bool IsSRect => Tag == 1;

    public static SheetPrimitive NewSPoly(string _layer, FSharpList<Tuple<double, double>> _points, bool _closed)
    {
        return new SPoly(_layer, _points, _closed);
    }

    public bool IsSPoly => Tag == 2;

    public static SheetPrimitive NewSCircle(string _layer, double _cx, double _cy, double _r)
    {
        return new SCircle(_layer, _cx, _cy, _r);
    }

    public bool IsSCircle => Tag == 3;

    public static SheetPrimitive NewSText(string _layer, double _x, double _y, double _height, string _text)
    {
        return new SText(_layer, _x, _y, _height, _text);
    }

    public bool IsSText => Tag == 4;

    public static SheetPrimitive NewSDimension(string _layer, double _x1, double _y1, double _x2, double _y2, double _offset, string _label)
    {
        return new SDimension(_layer, _x1, _y1, _x2, _y2, _offset, _label);
    }

    public bool IsSDimension => Tag == 5;

    /// <summary>
    /// The string parameter named _tag is the balloon's item label, not the integer discriminator;
    /// SBalloon passes 6 to the base itself.
    /// </summary>
    public static SheetPrimitive NewSBalloon(string _layer, double _x, double _y, string _tag)
    {
        return new SBalloon(_layer, _x, _y, _tag);
    }

    public bool IsSBalloon => Tag == 6;

    public int Tag => _tag;

    /// <summary>
    /// Uses F#'s %+A structured printer rather than a hand-written format, so adding or renaming
    /// case fields changes this text.
    /// </summary>
    public override string ToString()
    {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SheetPrimitive, string>>(
            new PrintfFormat<FSharpFunc<SheetPrimitive, string>, Unit, string, string, SheetPrimitive>("%+A")).Invoke(this);
    }

    public int CompareTo(SheetPrimitive obj)
    {
        // A null argument yields 1, so any instance orders after null.
        if (obj != null)
        {
            int thisTag = _tag;
            int otherTag = obj._tag;
            if (thisTag == otherTag)
            {
                return CadDrawingUtil.CompareSheetPrimitives(this, obj, null);
            }
            // Different cases order by tag alone. SRect (1) against SCircle (3) gives 1 - 3 = -2,
            // so rectangles sort before circles whatever their coordinates. Every tag set in this
            // file lies within 0..6, so the subtraction stays small.
            return thisTag - otherTag;
        }
        return 1;
    }

    public int CompareTo(object obj)
    {
        // The cast throws InvalidCastException for an argument of another type, while null passes
        // through the cast and ends up returning 1.
        return CompareTo((SheetPrimitive)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
        SheetPrimitive other = (SheetPrimitive)obj;
        if (other != null)
        {
            int thisTag = _tag;
            int otherTag = other._tag;
            if (thisTag == otherTag)
            {
                // Same rule as the comparer-free overload, but the caller's comparer is forwarded
                // so fields are compared by its rules.
                return CadDrawingUtil.CompareSheetPrimitivesWithComparer(comp, this, other, null);
            }
            return thisTag - otherTag;
        }
        return 1;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
        // Field hashing is delegated along with the comparer, so a custom comparer can change the
        // hash.
        return CadDrawingUtil.HashSheetPrimitive(comp, this, null);
    }

    public sealed override int GetHashCode()
    {
        // Uses F#'s generic equality comparer so the hash agrees with Equals(object). The method
        // is sealed so a case class cannot make the two diverge.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(SheetPrimitive obj, IEqualityComparer comp)
    {
        if (obj != null)
        {
            // Mismatched tags return false at once, without examining fields.
            if (_tag == obj._tag)
            {
                return CadDrawingUtil.EqualSheetPrimitivesWithComparer(this, obj, comp, null);
            }
            return false;
        }
        return false;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
        // The type pattern fails for null as well as for other types, so both give false.
        if (obj is SheetPrimitive other)
        {
            return Equals(other, comp);
        }
        return false;
    }

    public bool Equals(SheetPrimitive obj)
    {
        if (obj != null)
        {
            if (_tag == obj._tag)
            {
                // Field equality for same-tag pairs is delegated without a comparer, unlike the
                // overload above.
                return CadDrawingUtil.EqualSheetPrimitives(this, obj, null);
            }
            return false;
        }
        return false;
    }

    public sealed override bool Equals(object obj)
    {
        if (obj is SheetPrimitive other)
        {
            return Equals(other);
        }
        return false;
    }

    /// <summary>A straight line segment.</summary>
    [Serializable]
    public class SLine : SheetPrimitive
    {
        /// <summary>
        /// Endpoints are (x1, y1) and (x2, y2). Like every case here, the element carries the name
        /// of the layer it belongs to.
        /// </summary>
        internal readonly string _layer;
        internal readonly double _x1;
        internal readonly double _y1;
        internal readonly double _x2;
        internal readonly double _y2;

        internal SLine(string _layer, double _x1, double _y1, double _x2, double _y2) : base(0)
        {
            this._layer = _layer;
            this._x1 = _x1;
            this._y1 = _y1;
            this._x2 = _x2;
            this._y2 = _y2;
        }

        public string layer => _layer;
        public double x1 => _x1;
        public double y1 => _y1;
        public double x2 => _x2;
        public double y2 => _y2;
    }

    /// <summary>A rectangle with origin (x, y) and given width/height.</summary>
    [Serializable]
    public class SRect : SheetPrimitive
    {
        /// <summary>
        /// Origin plus width and height. The constructor does not check signs, so a negative w or h
        /// is stored as given.
        /// </summary>
        internal readonly string _layer;
        internal readonly double _x;
        internal readonly double _y;
        internal readonly double _w;
        internal readonly double _h;

        internal SRect(string _layer, double _x, double _y, double _w, double _h) : base(1)
        {
            this._layer = _layer;
            this._x = _x;
            this._y = _y;
            this._w = _w;
            this._h = _h;
        }

        public string layer => _layer;
        public double x => _x;
        public double y => _y;
        public double w => _w;
        public double h => _h;
    }

    /// <summary>A polyline or polygon.</summary>
    [Serializable]
    public class SPoly : SheetPrimitive
    {
        internal readonly string _layer;
        /// <summary>
        /// Vertices in order as (x, y) tuples. Per the class summary, _closed separates a polygon
        /// from an open polyline. The field holds the caller's list reference.
        /// </summary>
        internal readonly FSharpList<Tuple<double, double>> _points;
        internal readonly bool _closed;

        internal SPoly(string _layer, FSharpList<Tuple<double, double>> _points, bool _closed) : base(2)
        {
            this._layer = _layer;
            this._points = _points;
            this._closed = _closed;
        }

        public string layer => _layer;
        public FSharpList<Tuple<double, double>> points => _points;
        public bool closed => _closed;
    }

    /// <summary>A circle with center (cx, cy) and radius r.</summary>
    [Serializable]
    public class SCircle : SheetPrimitive
    {
        internal readonly string _layer;
        internal readonly double _cx;
        internal readonly double _cy;
        /// <summary>
        /// The radius is stored without validation, so zero or negative values pass through.
        /// </summary>
        internal readonly double _r;

        internal SCircle(string _layer, double _cx, double _cy, double _r) : base(3)
        {
            this._layer = _layer;
            this._cx = _cx;
            this._cy = _cy;
            this._r = _r;
        }

        public string layer => _layer;
        public double cx => _cx;
        public double cy => _cy;
        public double r => _r;
    }

    /// <summary>A text label at (x, y) with a given height.</summary>
    [Serializable]
    public class SText : SheetPrimitive
    {
        internal readonly string _layer;
        internal readonly double _x;
        internal readonly double _y;
        /// <summary>
        /// Text height and content are stored as given; an empty or null _text is not rejected
        /// here.
        /// </summary>
        internal readonly double _height;
        internal readonly string _text;

        internal SText(string _layer, double _x, double _y, double _height, string _text) : base(4)
        {
            this._layer = _layer;
            this._x = _x;
            this._y = _y;
            this._height = _height;
            this._text = _text;
        }

        public string layer => _layer;
        public double x => _x;
        public double y => _y;
        public double height => _height;
        public string text => _text;
    }

    /// <summary>A linear dimension between two points, with an offset and a label.</summary>
    [Serializable]
    public class SDimension : SheetPrimitive
    {
        internal readonly string _layer;
        internal readonly double _x1;
        internal readonly double _y1;
        internal readonly double _x2;
        internal readonly double _y2;
        /// <summary>
        /// The measured points are (x1, y1) to (x2, y2). _offset and _label are kept alongside them
        /// and take part in equality and ordering through CadDrawingUtil.
        /// </summary>
        internal readonly double _offset;
        internal readonly string _label;

        internal SDimension(string _layer, double _x1, double _y1, double _x2, double _y2, double _offset, string _label) : base(5)
        {
            this._layer = _layer;
            this._x1 = _x1;
            this._y1 = _y1;
            this._x2 = _x2;
            this._y2 = _y2;
            this._offset = _offset;
            this._label = _label;
        }

        public string layer => _layer;
        public double x1 => _x1;
        public double y1 => _y1;
        public double x2 => _x2;
        public double y2 => _y2;
        public double offset => _offset;
        public string label => _label;
    }

    /// <summary>A balloon around an item tag.</summary>
    [Serializable]
    public class SBalloon : SheetPrimitive
    {
        internal readonly string _layer;
        internal readonly double _x;
        internal readonly double _y;
        /// <summary>
        /// The new modifier hides the base integer _tag. Inside SBalloon, _tag means this string,
        /// so code here must use Tag or base._tag to read the discriminator.
        /// </summary>
        internal new readonly string _tag;

        /// <summary>
        /// Passes 6 to the base before setting the string field; the two _tag fields are separate
        /// storage.
        /// </summary>
        internal SBalloon(string _layer, double _x, double _y, string _tag) : base(6)
        {
            this._layer = _layer;
            this._x = _x;
            this._y = _y;
            this._tag = _tag;
        }

        public string layer => _layer;
        public double x => _x;
        public double y => _y;
        /// <summary>
        /// tag returns the balloon's label string, while the inherited Tag property with a capital
        /// T still returns 6.
        /// </summary>
        public string tag => _tag;
    }
}
