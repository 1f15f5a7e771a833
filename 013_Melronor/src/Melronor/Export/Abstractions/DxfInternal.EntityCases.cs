/*
 * Defines Entity, a closed set of drawing-entity cases (line, polyline, circle, arc, text,
 * multi-line text, solid, attribute definition, dimension, insert) marked through FSharp.Core
 * attributes as an F# sum type. Each case is a subclass that keeps its data in readonly fields set
 * once by its constructor and passes a fixed integer tag to the base. Callers build values with
 * the static New… factories, which return the base type. A consumer tells cases apart by Tag or by
 * the Is… properties, then casts to the case class to read its fields. Equality, ordering and
 * hashing compare tags first and pass only same-tag pairs to helper methods on DxfInternal, so
 * entities of different cases are never equal and sort by case order.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Export.Abstractions
{
  internal static partial class DxfInternal
  {
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    internal abstract partial class Entity : IEquatable<Entity>, IComparable<Entity>, System.Collections.IStructuralEquatable, System.Collections.IStructuralComparable, IComparable
    {
      /// <summary>
      /// Integer tag of each case, in declaration order. The same numbers are passed to the base
      /// constructor by each case class, hard-coded in the Is… properties and used as the case
      /// index in CompilationMapping, so changing one value means changing all three places.
      /// </summary>
      internal static class Tags
      {
        public const int ELine = 0;
        public const int EPolyline = 1;
        public const int ECircle = 2;
        public const int EArc = 3;
        public const int EText = 4;
        public const int EMText = 5;
        public const int ESolid = 6;
        public const int EAttDef = 7;
        public const int EDimension = 8;
        public const int EInsert = 9;
      }

      /// <summary>
      /// Case tag fixed at construction. CompareTo subtracts it directly, so its values decide how
      /// entities of different cases sort.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;

      /// <summary>
      /// Each case class shown calls this with its own constant from Tags; the field is readonly,
      /// so the value never changes afterwards.
      /// </summary>
      [DebuggerNonUserCode]
      internal Entity(int _tag)
      {
        this._tag = _tag;
      }

      /// <summary>
      /// Factory for case 0: returns an ELine typed as Entity, holding a layer name and the end
      /// points (x1, y1) and (x2, y2) unchanged.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0), DebuggerNonUserCode]
      internal static Entity NewELine(string _layer, double _x1, double _y1, double _x2, double _y2)
      {
        return new Entity.ELine(_layer, _x1, _y1, _x2, _y2);
      }

      /// <summary>
      /// Factory for case 1: points is an F# list of (x, y) tuples kept by reference, and closed is
      /// stored as given. Nothing checks the list length.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 1), DebuggerNonUserCode]
      internal static Entity NewEPolyline(string _layer, FSharpList<Tuple<double, double>> _points, bool _closed)
      {
        return new Entity.EPolyline(_layer, _points, _closed);
      }

      /// <summary>
      /// Factory for case 2, storing centre (cx, cy) and radius as given; a zero or negative radius
      /// is not rejected here.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 2), DebuggerNonUserCode]
      internal static Entity NewECircle(string _layer, double _cx, double _cy, double _radius)
      {
        return new Entity.ECircle(_layer, _cx, _cy, _radius);
      }

      /// <summary>
      /// Factory for case 3. The instance it returns is an ArcEntity, so code reading arc fields
      /// must cast to ArcEntity. Start and end angles are stored untouched and are not brought into
      /// any range.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 3), DebuggerNonUserCode]
      internal static Entity NewEArc(string _layer, double _cx, double _cy, double _radius, double _startDeg, double _endDeg)
      {
        return new Entity.ArcEntity(_layer, _cx, _cy, _radius, _startDeg, _endDeg);
      }

      /// <summary>
      /// Factory for case 4. hJust and vJust are plain ints passed through without range checks,
      /// and the text string is stored without any check.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 4), DebuggerNonUserCode]
      internal static Entity NewEText(string _layer, double _x, double _y, double _height, double _rotationDeg, string _text, int _hJust, int _vJust)
      {
        return new Entity.EText(_layer, _x, _y, _height, _rotationDeg, _text, _hJust, _vJust);
      }

      /// <summary>
      /// Factory for case 5, storing an insertion point, a width, a height and the text.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 5), DebuggerNonUserCode]
      internal static Entity NewEMText(string _layer, double _x, double _y, double _width, double _height, string _text)
      {
        return new Entity.EMText(_layer, _x, _y, _width, _height, _text);
      }

      /// <summary>
      /// Factory for case 6, taking three corner points as (x, y) tuples.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 6), DebuggerNonUserCode]
      internal static Entity NewESolid(string _layer, Tuple<double, double> _p1, Tuple<double, double> _p2, Tuple<double, double> _p3)
      {
        return new Entity.ESolid(_layer, _p1, _p2, _p3);
      }

      /// <summary>
      /// True only when the base was constructed with tag 6; the literal must stay equal to
      /// Tags.ESolid.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
      internal bool IsESolid
      {
        [DebuggerNonUserCode]
        get
        {
          return this.Tag == 6;
        }
      }
      
      /// <summary>
      /// Factory for case 7. Unlike the other drawing cases it takes no layer. Its first string
      /// parameter, named _tag, is handed to AttDefEntity and has nothing to do with the integer
      /// case tag held in the base field.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 7), DebuggerNonUserCode]
      internal static Entity NewEAttDef(string _tag, string _prompt, string _value, double _x, double _y, double _height, int _hJust, int _vJust)
      {
        return new Entity.AttDefEntity(_tag, _prompt, _value, _x, _y, _height, _hJust, _vJust);
      }
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
      internal bool IsEAttDef
      {
        [DebuggerNonUserCode]
        get
        {
          return this.Tag == 7;
        }
      }
      
      /// <summary>
      /// Factory for case 8, which wraps one DimensionData value instead of taking separate fields.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 8), DebuggerNonUserCode]
      internal static Entity NewEDimension(DimensionData item)
      {
        return new Entity.EDimension(item);
      }
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
      internal bool IsEDimension
      {
        [DebuggerNonUserCode]
        get
        {
          return this.Tag == 8;
        }
      }
      
      /// <summary>
      /// Factory for case 9, which wraps one InsertData value in the same way.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 9), DebuggerNonUserCode]
      internal static Entity NewEInsert(InsertData item)
      {
        return new Entity.EInsert(item);
      }
      
      [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
      internal bool IsEInsert
      {
        [DebuggerNonUserCode]
        get
        {
          return this.Tag == 9;
        }
      }
      
      /// <summary>
      /// Read by the Is… properties. It returns the readonly _tag, so a value's case never changes
      /// after construction.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
      internal int Tag
      {
        [DebuggerNonUserCode]
        get
        {
          return this._tag;
        }
      }
      
      /// <summary>
      /// Formats this value with FSharp.Core structured printing. The DebuggerDisplay attribute on
      /// each case class calls this to produce the debugger's one-line summary, without quotes
      /// because of nq.
      /// </summary>
      [SpecialName, DebuggerNonUserCode]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Entity, string>>(new PrintfFormat<FSharpFunc<Entity, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }
      
      /// <summary>
      /// Uses the %+A structured format, so the result names the case and lists its field values.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Entity, string>>(new PrintfFormat<FSharpFunc<Entity, string>, Unit, string, string, Entity>("%+A")).Invoke(this);
      }
      
      /// <summary>
      /// Orders by case tag first and compares field values only when both tags match. For example,
      /// an ELine (tag 0) compared with an ECircle (tag 2) returns 0 - 2 = -2, so lines sort before
      /// circles whatever their coordinates.
      /// </summary>
      public int CompareTo(Entity obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int _tag = this._tag;
            int _tag2 = obj._tag;
            if (_tag == _tag2)
            {
              // Same case: the field-by-field ordering is left to DxfInternal.CompareEntities.
              return DxfInternal.CompareEntities(this, obj, null);
            }
            return _tag - _tag2;
          }
          // A null argument sorts before any entity.
          return 1;
        }
        else if (obj != null)
        {
          return -1;
        }
        return 0;
      }
      
      /// <summary>
      /// Non-generic overload. The cast throws InvalidCastException when obj is not an Entity. A
      /// null obj passes the cast and compares as less than this.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((Entity)obj);
      }
      
      /// <summary>
      /// Comparer-aware form used for structural comparison. It uses the same tag ordering as
      /// CompareTo(Entity), but same-case fields go through CompareEntitiesWithComparer with the
      /// supplied comp. The cast on the first line throws for a non-Entity argument.
      /// </summary>
      public int CompareTo(object obj, System.Collections.IComparer comp)
      {
        Entity entity = (Entity)obj;
        if (this != null)
        {
          if ((Entity)obj != null)
          {
            int _tag = this._tag;
            int _tag2 = entity._tag;
            if (_tag == _tag2)
            {
              return DxfInternal.CompareEntitiesWithComparer(comp, this, entity, null);
            }
            return _tag - _tag2;
          }
          return 1;
        }
        else if ((Entity)obj != null)
        {
          return -1;
        }
        return 0;
      }
      
      /// <summary>
      /// Structural hash. The whole computation is done by DxfInternal.GetEntityHash, which
      /// receives comp and this.
      /// </summary>
      public int GetHashCode(System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          return DxfInternal.GetEntityHash(comp, this, null);
        }
        return 0;
      }
      
      /// <summary>
      /// Hashes with FSharp.Core's generic equality comparer. The method is sealed, so the case
      /// classes cannot override it.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
      
      /// <summary>
      /// Comparer-aware equality. Entities with different tags are never equal; only same-tag pairs
      /// reach AreEntitiesEqual with comp.
      /// </summary>
      internal bool Equals(Entity obj, System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int _tag = this._tag;
            int _tag2 = obj._tag;
            if (_tag == _tag2)
            {
              return DxfInternal.AreEntitiesEqual(this, obj, comp, null);
            }
            return false;
          }
          return false;
        }
        else
        {
          if (obj != null)
          {
            return false;
          }
          return true;
        }
      }
      
      /// <summary>
      /// Entry point for IStructuralEquatable. The as-cast makes a null or non-Entity argument
      /// return false instead of throwing, unlike the CompareTo overloads.
      /// </summary>
      public bool Equals(object obj, System.Collections.IEqualityComparer comp)
      {
        Entity entity = obj as Entity;
        if (entity != null)
        {
          return this.Equals(entity, comp);
        }
        return false;
      }
      
      /// <summary>
      /// Typed equality without a comparer. A different tag or a null argument returns false before
      /// DxfInternal.EntityEquals is called.
      /// </summary>
      public bool Equals(Entity obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int _tag = this._tag;
            int _tag2 = obj._tag;
            if (_tag == _tag2)
            {
              return DxfInternal.EntityEquals(this, obj, null);
            }
            return false;
          }
          return false;
        }
        else
        {
          if (obj != null)
          {
            return false;
          }
          return true;
        }
      }
      
      /// <summary>
      /// Object equality routed to Equals(Entity). It is sealed, so every case shares the same
      /// tag-first rule, and a non-Entity or null argument returns false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Entity entity = obj as Entity;
        if (entity != null)
        {
          return this.Equals(entity);
        }
        return false;
      }
      
      /// <summary>
      /// Case 0, a straight segment: a layer name plus start point (x1, y1) and end point (x2, y2).
      /// All fields are readonly and are exposed through getters with the same name minus the
      /// underscore.
      /// </summary>
      [Serializable, SpecialName, DebuggerTypeProxy(typeof(DxfInternal.Entity.LineDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class ELine : Entity
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _layer;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _x1;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _y1;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _x2;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _y2;
        
        /// <summary>
        /// Passes tag 0 to the base, so Tag, comparison and equality treat this as the line case.
        /// DynamicDependency keeps Entity's fields and properties from being removed by trimming.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Entity)), DebuggerNonUserCode]
        internal ELine(string _layer, double _x1, double _y1, double _x2, double _y2)
          : base(0)
        {
          this._layer = _layer;
          this._x1 = _x1;
          this._y1 = _y1;
          this._x2 = _x2;
          this._y2 = _y2;
        }
        
        /// <summary>
        /// CompilationMapping(Field, 0, 0) marks this as field 0 of case 0. In each case the third
        /// number of a getter follows the constructor's parameter order, which FSharp.Core
        /// reflection and %A printing read.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 0, 0), DebuggerNonUserCode]
        internal string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return this._layer;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 0, 1), DebuggerNonUserCode]
        internal double x1
        {
          [DebuggerNonUserCode]
          get
          {
            return this._x1;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 0, 2), DebuggerNonUserCode]
        internal double y1
        {
          [DebuggerNonUserCode]
          get
          {
            return this._y1;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 0, 3), DebuggerNonUserCode]
        internal double x2
        {
          [DebuggerNonUserCode]
          get
          {
            return this._x2;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 0, 4), DebuggerNonUserCode]
        internal double y2
        {
          [DebuggerNonUserCode]
          get
          {
            return this._y2;
          }
        }
      }
      
      /// <summary>
      /// Case 1, a chain of points with a closed flag. The constructor stores the given list
      /// reference without copying it.
      /// </summary>
      [Serializable, SpecialName, DebuggerTypeProxy(typeof(DxfInternal.Entity.PolylineDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class EPolyline : Entity
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _layer;
        
        /// <summary>
        /// Each point is a Tuple of two doubles, x then y, kept in list order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly FSharpList<global::System.Tuple<double, double>> _points;
        
        /// <summary>
        /// Stored as given. Nothing here ties it to the number of points, so a closed polyline with
        /// fewer than three points is accepted.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly bool _closed;
        
        /// <summary>
        /// Passes tag 1 and stores the three arguments without checks.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Entity)), DebuggerNonUserCode]
        internal EPolyline(string _layer, FSharpList<global::System.Tuple<double, double>> _points, bool _closed)
          : base(1)
        {
          this._layer = _layer;
          this._points = _points;
          this._closed = _closed;
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 1, 0), DebuggerNonUserCode]
        internal string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return this._layer;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 1, 1), DebuggerNonUserCode]
        internal FSharpList<global::System.Tuple<double, double>> points
        {
          [DebuggerNonUserCode]
          get
          {
            return this._points;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 1, 2), DebuggerNonUserCode]
        internal bool closed
        {
          [DebuggerNonUserCode]
          get
          {
            return this._closed;
          }
        }
      }
      
      /// <summary>
      /// Case 2: centre (cx, cy) and radius, each exposed through a getter with the same name.
      /// </summary>
      [Serializable, SpecialName, DebuggerTypeProxy(typeof(DxfInternal.Entity.CircleDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class ECircle : Entity
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _layer;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _cx;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _cy;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _radius;
        
        /// <summary>
        /// Passes tag 2; the getters carry CompilationMapping case index 2 to match.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Entity)), DebuggerNonUserCode]
        internal ECircle(string _layer, double _cx, double _cy, double _radius)
          : base(2)
        {
          this._layer = _layer;
          this._cx = _cx;
          this._cy = _cy;
          this._radius = _radius;
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 2, 0), DebuggerNonUserCode]
        internal string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return this._layer;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 2, 1), DebuggerNonUserCode]
        internal double cx
        {
          [DebuggerNonUserCode]
          get
          {
            return this._cx;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 2, 2), DebuggerNonUserCode]
        internal double cy
        {
          [DebuggerNonUserCode]
          get
          {
            return this._cy;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 2, 3), DebuggerNonUserCode]
        internal double radius
        {
          [DebuggerNonUserCode]
          get
          {
            return this._radius;
          }
        }
      }
      
      /// <summary>
      /// Case 3, an arc: the same centre and radius fields as ECircle, plus startDeg and endDeg.
      /// Its name differs from the EArc factory and tag name, but the tag 3 it passes is what
      /// identifies it.
      /// </summary>
      [Serializable, SpecialName, DebuggerTypeProxy(typeof(DxfInternal.Entity.ArcDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal class ArcEntity : Entity
      {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _layer;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _cx;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _cy;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _radius;
        
        /// <summary>
        /// Start and end angles are kept as given. No order between them is enforced, so endDeg may
        /// be smaller than startDeg.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _startDeg;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _endDeg;
        
        /// <summary>
        /// Passes tag 3, matching Tags.EArc, even though the class is named ArcEntity.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Entity)), DebuggerNonUserCode]
        internal ArcEntity(string _layer, double _cx, double _cy, double _radius, double _startDeg, double _endDeg)
          : base(3)
        {
          this._layer = _layer;
          this._cx = _cx;
          this._cy = _cy;
          this._radius = _radius;
          this._startDeg = _startDeg;
          this._endDeg = _endDeg;
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 3, 0), DebuggerNonUserCode]
        internal string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return this._layer;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 3, 1), DebuggerNonUserCode]
        internal double cx
        {
          [DebuggerNonUserCode]
          get
          {
            return this._cx;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 3, 2), DebuggerNonUserCode]
        internal double cy
        {
          [DebuggerNonUserCode]
          get
          {
            return this._cy;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 3, 3), DebuggerNonUserCode]
        internal double radius
        {
          [DebuggerNonUserCode]
          get
          {
            return this._radius;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 3, 4), DebuggerNonUserCode]
        internal double startDeg
        {
          [DebuggerNonUserCode]
          get
          {
            return this._startDeg;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 3, 5), DebuggerNonUserCode]
        internal double endDeg
        {
          [DebuggerNonUserCode]
          get
          {
            return this._endDeg;
          }
        }
      }
      
      [Serializable, SpecialName, DebuggerTypeProxy(typeof(DxfInternal.Entity.TextDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
      internal partial class EText : Entity
      {
        /// <summary>
        /// Case 4, single-line text: layer, insertion point (x, y), height, rotation, the string
        /// itself and two integer justification codes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _layer;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _x;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _y;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _height;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly double _rotationDeg;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly string _text;
        
        /// <summary>
        /// hJust and vJust are stored as the raw ints passed to NewEText, with no range check.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _hJust;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _vJust;
        
        /// <summary>
        /// Passes tag 4 and stores the parameters in the same order as the NewEText factory lists
        /// them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Entity)), DebuggerNonUserCode]
        internal EText(string _layer, double _x, double _y, double _height, double _rotationDeg, string _text, int _hJust, int _vJust)
          : base(4)
        {
          this._layer = _layer;
          this._x = _x;
          this._y = _y;
          this._height = _height;
          this._rotationDeg = _rotationDeg;
          this._text = _text;
          this._hJust = _hJust;
          this._vJust = _vJust;
        }
        
        /// <summary>
        /// Getter for field 0 of case 4; the getters after it use field indexes 1 to 3 in
        /// constructor order.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Field, 4, 0), DebuggerNonUserCode]
        internal string layer
        {
          [DebuggerNonUserCode]
          get
          {
            return this._layer;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 4, 1), DebuggerNonUserCode]
        internal double x
        {
          [DebuggerNonUserCode]
          get
          {
            return this._x;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 4, 2), DebuggerNonUserCode]
        internal double y
        {
          [DebuggerNonUserCode]
          get
          {
            return this._y;
          }
        }
        
        [CompilationMapping(SourceConstructFlags.Field, 4, 3), DebuggerNonUserCode]
        internal double height
        {
          [DebuggerNonUserCode]
          get
          {
            return this._height;
          }
        }
      }
    }
  }
}
