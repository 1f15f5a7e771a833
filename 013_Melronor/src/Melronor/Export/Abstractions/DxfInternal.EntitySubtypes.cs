/*
 * Defines several cases of an immutable entity type for DXF export. Each case is a subclass nested
 * in Entity that stores its data in readonly fields, sets them once in an internal constructor and
 * exposes them through get-only properties. Each constructor passes its case number to the Entity
 * base. The CompilationMapping attributes from FSharp.Core tag each property with that case number
 * and its position within the case, and F# reflection uses these tags to list the fields in order.
 * The case classes hide their raw fields from the debugger and name a DebugView class, whose
 * public properties read the wrapped entity's fields directly.
 */
namespace Melronor.Export.Abstractions
{
  #nullable disable
  
  using System;
  using System.Collections;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  
  internal static partial class DxfInternal
  {
    internal abstract partial class Entity : IEquatable<global::Melronor.Export.Abstractions.DxfInternal.Entity>, IStructuralEquatable, IComparable<global::Melronor.Export.Abstractions.DxfInternal.Entity>, IComparable, IStructuralComparable
    {
      internal partial class EText : global::Melronor.Export.Abstractions.DxfInternal.Entity
      {
        /// <summary>
        /// Marks rotationDeg as position 4 of case 4. Like every property in this file, the getter
        /// only returns its backing field, so reading it has no side effects and cannot change the
        /// entity.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4, 4)]
        [DebuggerNonUserCode]
        internal double rotationDeg
        {
          [DebuggerNonUserCode]
          get
          {
            return _rotationDeg;
          }
        }

        /// <summary>
        /// text, hJust and vJust continue at positions 5, 6 and 7 of case 4. F# reflection lists
        /// the case's fields in the order of these position numbers, so the numbers must stay
        /// consecutive and unique within the case.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4, 5)]
        [DebuggerNonUserCode]
        internal string text
        {
          [DebuggerNonUserCode]
          get
          {
            return _text;
          }
        }

        /// <summary>
        /// hJust and vJust are plain ints, and nothing in this class limits their range. Whatever
        /// value the entity was built with is returned unchanged.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4, 6)]
        [DebuggerNonUserCode]
        internal int hJust
        {
          [DebuggerNonUserCode]
          get
          {
            return _hJust;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4, 7)]
        [DebuggerNonUserCode]
        internal int vJust
        {
          [DebuggerNonUserCode]
          get
          {
            return _vJust;
          }
        }
      }

      /// <summary>
      /// Case 5 holds a layer name, x and y, width, height and a string, in that order. The
      /// debugger shows it through EMTextDebugView and summarises it with __DebugDisplay; the nq
      /// specifier drops the quotes the debugger would otherwise put around that summary.
      /// </summary>
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [DebuggerTypeProxy(typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity.EMTextDebugView))]
      [Serializable]
      internal class EMText : global::Melronor.Export.Abstractions.DxfInternal.Entity
      {
        /// <summary>
        /// The backing fields are hidden from the debugger's member list because the proxy type
        /// already presents them. They are readonly, so an EMText never changes after its
        /// constructor returns.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _layer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _x;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _y;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _width;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _height;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _text;

        /// <summary>
        /// Positions 0 to 5 on layer, x, y, width, height and text follow the constructor's
        /// parameter order. Reflection that lists or rebuilds the case uses this order, so changing
        /// one order means changing the other.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 5, 0)]
        [DebuggerNonUserCode]
        internal string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return _layer;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5, 1)]
        [DebuggerNonUserCode]
        internal double x
        {
          [DebuggerNonUserCode]
          get
          {
            return _x;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5, 2)]
        [DebuggerNonUserCode]
        internal double y
        {
          [DebuggerNonUserCode]
          get
          {
            return _y;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5, 3)]
        [DebuggerNonUserCode]
        internal double width
        {
          [DebuggerNonUserCode]
          get
          {
            return _width;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5, 4)]
        [DebuggerNonUserCode]
        internal double height
        {
          [DebuggerNonUserCode]
          get
          {
            return _height;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5, 5)]
        [DebuggerNonUserCode]
        internal string text
        {
          [DebuggerNonUserCode]
          get
          {
            return _text;
          }
        }

        /// <summary>
        /// DynamicDependency tells the trimmer to keep Entity's public and non-public fields and
        /// properties whenever this constructor is kept. Reflection over the case then still finds
        /// them in a trimmed build.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        internal EMText(string _layer, double _x, double _y, double _width, double _height, string _text) : base(5)
        {
          // Arguments are stored exactly as given, with no checks. A null layer or text stays
          // null, and NaN or infinite coordinates and sizes pass through unchanged.
          this._layer = _layer;
          this._x = _x;
          this._y = _y;
          this._width = _width;
          this._height = _height;
          this._text = _text;
        }}

      /// <summary>
      /// Case 6 holds a layer name and three points, each a Tuple of two doubles. Its debugger
      /// proxy is SolidDebugView.
      /// </summary>
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [DebuggerTypeProxy(typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity.SolidDebugView))]
      [Serializable]
      internal class ESolid : global::Melronor.Export.Abstractions.DxfInternal.Entity
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _layer;
        /// <summary>
        /// The point tuples are shared by reference with the caller. System.Tuple has no setters,
        /// so sharing them cannot alter the entity later.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Tuple<double, double> _p1;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Tuple<double, double> _p2;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly Tuple<double, double> _p3;

        /// <summary>
        /// layer, p1, p2 and p3 sit at positions 0 to 3 of case 6, matching the constructor's
        /// parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 6, 0)]
        [DebuggerNonUserCode]
        internal string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return _layer;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6, 1)]
        [DebuggerNonUserCode]
        internal Tuple<double, double> p1
        {
          [DebuggerNonUserCode]
          get
          {
            return _p1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6, 2)]
        [DebuggerNonUserCode]
        internal Tuple<double, double> p2
        {
          [DebuggerNonUserCode]
          get
          {
            return _p2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6, 3)]
        [DebuggerNonUserCode]
        internal Tuple<double, double> p3
        {
          [DebuggerNonUserCode]
          get
          {
            return _p3;
          }
        }

        /// <summary>
        /// Passes 6 to the base, the same number as the case index in this class's
        /// CompilationMapping attributes. The tuples are not checked, so a null point is stored and
        /// only fails when a consumer reads Item1 or Item2 from it.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        internal ESolid(string _layer, Tuple<double, double> _p1, Tuple<double, double> _p2, Tuple<double, double> _p3) : base(6)
        {
          this._layer = _layer;
          this._p1 = _p1;
          this._p2 = _p2;
          this._p3 = _p3;
        }}

      /// <summary>
      /// Case 7 carries eight values at positions 0 to 7: the strings tag, prompt and value, the
      /// doubles x, y and height, and the ints hJust and vJust. Its debugger proxy is
      /// AttDefDebugView.
      /// </summary>
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [DebuggerTypeProxy(typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity.AttDefDebugView))]
      [Serializable]
      internal class AttDefEntity : global::Melronor.Export.Abstractions.DxfInternal.Entity
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _tag;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _prompt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _value;
        /// <summary>
        /// x, y and height are stored as raw doubles with no unit or range enforced here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _x;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _y;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _height;
        /// <summary>
        /// hJust and vJust are stored as given. Any int, including negatives, is accepted.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _hJust;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _vJust;

        /// <summary>
        /// tag is position 0 of case 7; the positions of the remaining properties follow the
        /// constructor's parameter order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 7, 0)]
        [DebuggerNonUserCode]
        internal string tag
        {
          [DebuggerNonUserCode]
          get
          {
            return _tag;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7, 1)]
        [DebuggerNonUserCode]
        internal string prompt
        {
          [DebuggerNonUserCode]
          get
          {
            return _prompt;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7, 2)]
        [DebuggerNonUserCode]
        internal string value
        {
          [DebuggerNonUserCode]
          get
          {
            return _value;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7, 3)]
        [DebuggerNonUserCode]
        internal double x
        {
          [DebuggerNonUserCode]
          get
          {
            return _x;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7, 4)]
        [DebuggerNonUserCode]
        internal double y
        {
          [DebuggerNonUserCode]
          get
          {
            return _y;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7, 5)]
        [DebuggerNonUserCode]
        internal double height
        {
          [DebuggerNonUserCode]
          get
          {
            return _height;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7, 6)]
        [DebuggerNonUserCode]
        internal int hJust
        {
          [DebuggerNonUserCode]
          get
          {
            return _hJust;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7, 7)]
        [DebuggerNonUserCode]
        internal int vJust
        {
          [DebuggerNonUserCode]
          get
          {
            return _vJust;
          }
        }

        /// <summary>
        /// Passes 7 to the base. Several neighbouring parameters share a type: tag, prompt and
        /// value are strings, x, y and height are doubles, and hJust and vJust are ints. A call
        /// such as AttDefEntity(prompt, tag, ...) therefore compiles and silently stores each
        /// string in the other's slot.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        internal AttDefEntity(string _tag, string _prompt, string _value, double _x, double _y, double _height, int _hJust, int _vJust) : base(7)
        {
          this._tag = _tag;
          this._prompt = _prompt;
          this._value = _value;
          this._x = _x;
          this._y = _y;
          this._height = _height;
          this._hJust = _hJust;
          this._vJust = _vJust;
        }}

      /// <summary>
      /// Case 8 wraps one DimensionData value instead of spreading its data over several fields.
      /// The field is item and the property is Item, at position 0 of case 8. Its debugger proxy is
      /// DimensionDebugView.
      /// </summary>
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [DebuggerTypeProxy(typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity.DimensionDebugView))]
      [Serializable]
      internal class EDimension : global::Melronor.Export.Abstractions.DxfInternal.Entity
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Export.Abstractions.DxfInternal.DimensionData item;

        [CompilationMapping(SourceConstructFlags.Field, 8, 0)]
        [DebuggerNonUserCode]
        internal global::Melronor.Export.Abstractions.DxfInternal.DimensionData Item
        {
          [DebuggerNonUserCode]
          get
          {
            return item;
          }
        }

        /// <summary>
        /// Stores item as given with no check and passes 8 to the base.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        internal EDimension(global::Melronor.Export.Abstractions.DxfInternal.DimensionData item) : base(8)
        {
          this.item = item;
        }}

      /// <summary>
      /// Case 9 has the same single-value shape as EDimension but wraps an InsertData, at position
      /// 0 of case 9. Its debugger proxy is InsertDebugView.
      /// </summary>
      [DebuggerDisplay("{__DebugDisplay(),nq}")]
      [DebuggerTypeProxy(typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity.InsertDebugView))]
      [Serializable]
      internal class EInsert : global::Melronor.Export.Abstractions.DxfInternal.Entity
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Export.Abstractions.DxfInternal.InsertData item;

        [CompilationMapping(SourceConstructFlags.Field, 9, 0)]
        [DebuggerNonUserCode]
        internal global::Melronor.Export.Abstractions.DxfInternal.InsertData Item
        {
          [DebuggerNonUserCode]
          get
          {
            return item;
          }
        }

        /// <summary>
        /// Stores item as given with no check and passes 9 to the base.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        internal EInsert(global::Melronor.Export.Abstractions.DxfInternal.InsertData item) : base(9)
        {
          this.item = item;
        }}

      /// <summary>
      /// Wraps an ELine for the debugger. Each public property reads one internal field of the
      /// entity directly, so the view copies nothing and always shows the entity's stored values.
      /// </summary>
      internal class LineDebugView
      {
        /// <summary>
        /// _obj is hidden so that the debugger lists only the named properties, not the wrapped
        /// entity a second time.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.ELine _obj;

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public string layer
        {
          [DebuggerNonUserCode]
          get
          {
            // Reads the field _layer rather than a property. The view depends on ELine's
            // backing-field names, so renaming a field on ELine means editing this view too.
            return _obj._layer;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public double x1
        {
          [DebuggerNonUserCode]
          get
          {
            // x1, y1, x2 and y2 carry positions 1 to 4 of case 0, mirroring the order of ELine's
            // fields.
            return _obj._x1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
        [DebuggerNonUserCode]
        public double y1
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._y1;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
        [DebuggerNonUserCode]
        public double x2
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._x2;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 4)]
        [DebuggerNonUserCode]
        public double y2
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._y2;
          }
        }

        /// <summary>
        /// The entity is stored without a null check. If obj is null, reading any property of the
        /// view throws NullReferenceException.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public LineDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.ELine obj)
        {
          _obj = obj;
        }}

      /// <summary>
      /// Debugger view for EPolyline, exposing layer, points and closed at positions 0 to 2 of case
      /// 1. It reads the wrapped entity's fields the same way LineDebugView does.
      /// </summary>
      internal class PolylineDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.EPolyline _obj;

        [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
        [DebuggerNonUserCode]
        public string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._layer;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
        [DebuggerNonUserCode]
        public FSharpList<Tuple<double, double>> points
        {
          [DebuggerNonUserCode]
          get
          {
            // Returns the entity's FSharpList itself, not a copy. F# lists are immutable, so the
            // debugger can expand the points without affecting the entity.
            return _obj._points;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
        [DebuggerNonUserCode]
        public bool closed
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._closed;
          }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public PolylineDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.EPolyline obj)
        {
          // Keeps a reference to the inspected entity; a null argument makes every property read
          // throw.
          _obj = obj;
        }}

      /// <summary>
      /// Debugger view for ECircle, exposing layer, cx, cy and radius at positions 0 to 3 of case
      /// 2.
      /// </summary>
      internal class CircleDebugView
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.ECircle _obj;

        [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
        [DebuggerNonUserCode]
        public string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._layer;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
        [DebuggerNonUserCode]
        public double cx
        {
          [DebuggerNonUserCode]
          get
          {
            // Reads ECircle's _cx field directly, so this view must follow any renaming of that
            // field.
            return _obj._cx;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
        [DebuggerNonUserCode]
        public double cy
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._cy;
          }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
        [DebuggerNonUserCode]
        public double radius
        {
          [DebuggerNonUserCode]
          get
          {
            return _obj._radius;
          }
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public CircleDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.ECircle obj)
        {
          // Stores the entity as given; nothing is copied or validated.
          _obj = obj;
        }}

      internal partial class ArcDebugView
      {
        /// <summary>
        /// Holds the ArcEntity whose fields this view exposes, hidden from the debugger's member
        /// list like the other views' references.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.ArcEntity _obj;}}}
}
