/*
 * Gives the debugger flat, read-only views of several entity cases and defines the record that
 * carries dimension data. Each view class takes one entity case in its constructor, keeps it in a
 * hidden _obj field, and exposes that case's fields as getters, so a debugger window lists those
 * values instead of the raw object. The getters only read through _obj and never write to the
 * wrapped entity. DimensionData holds nine values set by its constructor, prints itself through
 * the F# %A formatter, and orders instances by layer, then block, then a helper on DxfInternal.
 */
namespace Melronor.Export.Abstractions {
  using System;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using Microsoft.FSharp.Core;

  internal static partial class DxfInternal {
    internal abstract partial class Entity {
      internal partial class ArcDebugView {
        /// <summary>
        /// Asks the trimmer to keep the public and non-public fields and properties of Entity
        /// whenever this constructor is kept, so reflection-based readers such as the debugger can
        /// still reach the case fields these getters show.
        /// </summary>
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public ArcDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.ArcEntity obj) {
          // Only the reference is stored, and every getter reads through it on each access, so the
          // view shows the entity's current values; a null argument is accepted here but makes
          // each getter throw NullReferenceException.
          this._obj = obj;
        }
        /// <summary>
        /// The pair 3, 0 marks field position 0 of union case 3; F# reflection matches members to
        /// case fields by these numbers, so each property in a view must carry its case's number
        /// and its own position in order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 0)]
        [DebuggerNonUserCode]
        public string layer {
          // DebuggerNonUserCode on the getter, as on the property and constructor, makes the
          // debugger step over it and treat it as non-user code, so stepping never lands inside
          // these one-line reads.
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._layer;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 1)]
        [DebuggerNonUserCode]
        public double cx {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._cx;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 2)]
        [DebuggerNonUserCode]
        public double cy {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._cy;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 3)]
        [DebuggerNonUserCode]
        public double radius {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._radius;
          }
        }
        /// <summary>
        /// Returned exactly as stored, with no unit conversion or wrapping into a range; a stored
        /// value of 370 reads back as 370, not 10, and the same holds for endDeg.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 4)]
        [DebuggerNonUserCode]
        public double startDeg {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._startDeg;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3, 5)]
        [DebuggerNonUserCode]
        public double endDeg {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._endDeg;
          }
        }
      }

      /// <summary>
      /// Each view below repeats the pattern of ArcDebugView: a hidden _obj field, a constructor
      /// that stores the case, and one getter per case field, tagged with the case number and the
      /// field's position.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class TextDebugView {
        /// <summary>
        /// Hidden so the debugger lists only the getters below and does not show the wrapped entity
        /// a second time as a nested node.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.EText _obj;
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public TextDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.EText obj) {
          this._obj = obj;
        }
        /// <summary>
        /// Case number 4 here; positions 0 to 7 follow the order of EText's fields, from layer
        /// through vJust.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 0)]
        [DebuggerNonUserCode]
        public string layer {
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._layer;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 1)]
        [DebuggerNonUserCode]
        public double x {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._x;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 2)]
        [DebuggerNonUserCode]
        public double y {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._y;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 3)]
        [DebuggerNonUserCode]
        public double height {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._height;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 4)]
        [DebuggerNonUserCode]
        public double rotationDeg {
          [DebuggerNonUserCode]
          get {
            // Read as stored; the view does not normalize the angle or convert its unit.
            return (double)this._obj._rotationDeg;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 5)]
        [DebuggerNonUserCode]
        public string text {
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._text;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 6)]
        [DebuggerNonUserCode]
        public int hJust {
          [DebuggerNonUserCode]
          get {
            // The int is passed through as stored; the view does not check it against any set of
            // allowed values, and vJust below behaves the same way.
            return (int)this._obj._hJust;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4, 7)]
        [DebuggerNonUserCode]
        public int vJust {
          [DebuggerNonUserCode]
          get {
            return (int)this._obj._vJust;
          }
        }
      }

      /// <summary>
      /// Wraps EMText, case 5; unlike the EText view it has width and lacks rotationDeg, hJust and
      /// vJust, so its positions run 0 to 5.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class EMTextDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.EMText _obj;
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public EMTextDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.EMText obj) {
          this._obj = obj;
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 0)]
        [DebuggerNonUserCode]
        public string layer {
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._layer;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 1)]
        [DebuggerNonUserCode]
        public double x {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._x;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 2)]
        [DebuggerNonUserCode]
        public double y {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._y;
          }
        }
        /// <summary>
        /// width has no counterpart in the EText view; like height, it is returned as stored, with
        /// no check that it is positive or nonzero.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 3)]
        [DebuggerNonUserCode]
        public double width {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._width;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 4)]
        [DebuggerNonUserCode]
        public double height {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._height;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5, 5)]
        [DebuggerNonUserCode]
        public string text {
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._text;
          }
        }
      }

      /// <summary>
      /// Case 6 stores its points as System.Tuple&lt;double, double&gt;, so the debugger shows each
      /// point as a tuple with Item1 and Item2; a null tuple comes back as null, not as a zero
      /// point.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class SolidDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.ESolid _obj;
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public SolidDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.ESolid obj) {
          this._obj = obj;
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 0)]
        [DebuggerNonUserCode]
        public string layer {
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._layer;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 1)]
        [DebuggerNonUserCode]
        public global::System.Tuple<double, double> p1 {
          [DebuggerNonUserCode]
          get {
            // Returns the same Tuple instance the entity holds, so inspecting it shows the
            // entity's own point; p2 and p3 work the same way.
            return (global::System.Tuple<double, double>)this._obj._p1;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 2)]
        [DebuggerNonUserCode]
        public global::System.Tuple<double, double> p2 {
          [DebuggerNonUserCode]
          get {
            return (global::System.Tuple<double, double>)this._obj._p2;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6, 3)]
        [DebuggerNonUserCode]
        public global::System.Tuple<double, double> p3 {
          [DebuggerNonUserCode]
          get {
            return (global::System.Tuple<double, double>)this._obj._p3;
          }
        }
      }

      /// <summary>
      /// Case 7 starts with tag, prompt and value rather than layer, so its position 0 is tag; the
      /// positions follow AttDefEntity's field order, with no layer among them.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class AttDefDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.AttDefEntity _obj;
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public AttDefDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.AttDefEntity obj) {
          this._obj = obj;
        }
        /// <summary>
        /// Position 0 of case 7 belongs to tag, unlike the other views, where position 0 is layer.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 0)]
        [DebuggerNonUserCode]
        public string tag {
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._tag;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 1)]
        [DebuggerNonUserCode]
        public string prompt {
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._prompt;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 2)]
        [DebuggerNonUserCode]
        public string value {
          [DebuggerNonUserCode]
          get {
            return (string)this._obj._value;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 3)]
        [DebuggerNonUserCode]
        public double x {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._x;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 4)]
        [DebuggerNonUserCode]
        public double y {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._y;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 5)]
        [DebuggerNonUserCode]
        public double height {
          [DebuggerNonUserCode]
          get {
            return (double)this._obj._height;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 6)]
        [DebuggerNonUserCode]
        public int hJust {
          [DebuggerNonUserCode]
          get {
            return (int)this._obj._hJust;
          }
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7, 7)]
        [DebuggerNonUserCode]
        public int vJust {
          [DebuggerNonUserCode]
          get {
            return (int)this._obj._vJust;
          }
        }
      }

      /// <summary>
      /// Cases 8 and 9 each carry a single record in a field named item, so their views expose just
      /// one property, Item, at position 0, and the debugger expands that record's own properties
      /// beneath it.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      internal class DimensionDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.EDimension _obj;
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public DimensionDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.EDimension obj) {
          this._obj = obj;
        }
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8, 0)]
        [DebuggerNonUserCode]
        public global::Melronor.Export.Abstractions.DxfInternal.DimensionData Item {
          [DebuggerNonUserCode]
          get {
            return (global::Melronor.Export.Abstractions.DxfInternal.DimensionData)this._obj.item;
          }
        }
      }

      [global::System.Runtime.CompilerServices.SpecialName]
      internal class InsertDebugView {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal global::Melronor.Export.Abstractions.DxfInternal.Entity.EInsert _obj;
        [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.Entity))]
        [DebuggerNonUserCode]
        public InsertDebugView(global::Melronor.Export.Abstractions.DxfInternal.Entity.EInsert obj) {
          this._obj = obj;
        }
        /// <summary>
        /// Case 9 has the same single-item shape as case 8, but holds an InsertData record.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9, 0)]
        [DebuggerNonUserCode]
        public global::Melronor.Export.Abstractions.DxfInternal.InsertData Item {
          [DebuggerNonUserCode]
          get {
            return (global::Melronor.Export.Abstractions.DxfInternal.InsertData)this._obj.item;
          }
        }
      }
    }

    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal sealed partial class DimensionData : global::System.IEquatable<global::Melronor.Export.Abstractions.DxfInternal.DimensionData>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Export.Abstractions.DxfInternal.DimensionData>, global::System.IComparable, global::System.Collections.IStructuralComparable {
      /// <summary>
      /// The backing fields are hidden from the debugger, so the properties below are what a
      /// debugger shows. Each property reads the field named on its return line.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string dimLayer;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string dimBlock;
      /// <summary>
      /// defPoint, textMid, startPoint and endPoint are points held as tuples of two doubles,
      /// stored by reference, so they may be null if the constructor received null.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal global::System.Tuple<double, double> defPoint;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal global::System.Tuple<double, double> textMid;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal global::System.Tuple<double, double> startPoint;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal global::System.Tuple<double, double> endPoint;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double angleDeg;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal double measurement;
      /// <summary>
      /// None is held as a null reference, as FSharpOption represents None; Some wraps the override
      /// text.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> overrideText;
      /// <summary>
      /// Record positions 0 to 8 must match the constructor's parameter order, because F#
      /// reflection builds and reads records by these numbers; DimLayer is position 0 and the first
      /// constructor argument.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      internal string DimLayer {
        [DebuggerNonUserCode]
        get {
          return (string)this.dimLayer;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      internal string DimBlock {
        [DebuggerNonUserCode]
        get {
          return (string)this.dimBlock;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      internal global::System.Tuple<double, double> DefPoint {
        [DebuggerNonUserCode]
        get {
          return (global::System.Tuple<double, double>)this.defPoint;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal global::System.Tuple<double, double> TextMid {
        [DebuggerNonUserCode]
        get {
          return (global::System.Tuple<double, double>)this.textMid;
        }
      }
      /// <summary>
      /// Start, End and Override read fields whose names differ (startPoint, endPoint,
      /// overrideText), so renaming a field or a property means checking its partner and the
      /// constructor together.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal global::System.Tuple<double, double> Start {
        [DebuggerNonUserCode]
        get {
          return (global::System.Tuple<double, double>)this.startPoint;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      internal global::System.Tuple<double, double> End {
        [DebuggerNonUserCode]
        get {
          return (global::System.Tuple<double, double>)this.endPoint;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      internal double AngleDeg {
        [DebuggerNonUserCode]
        get {
          return (double)this.angleDeg;
        }
      }
      /// <summary>
      /// Returned as stored; nothing in this record derives it from Start and End, so it need not
      /// equal the distance between them.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      internal double Measurement {
        [DebuggerNonUserCode]
        get {
          return (double)this.measurement;
        }
      }
      /// <summary>
      /// For None this returns null, so reading .Value without first testing for Some throws a
      /// NullReferenceException.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      internal FSharpOption<string> Override {
        [DebuggerNonUserCode]
        get {
          return (FSharpOption<string>)this.overrideText;
        }
      }
      /// <summary>
      /// Keeps DimensionData's fields and properties under trimming whenever the constructor is
      /// kept, which the reflection-driven %A printing in ToString relies on.
      /// </summary>
      [DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Export.Abstractions.DxfInternal.DimensionData))]
      internal DimensionData(string dimLayer, string dimBlock, global::System.Tuple<double, double> defPoint, global::System.Tuple<double, double> textMid, global::System.Tuple<double, double> start, global::System.Tuple<double, double> end, double angleDeg, double measurement, FSharpOption<string> @override) {
        // The dimLayer argument is stored in the dimLayer field, and DimLayer reads it back from
        // there. Keep the constructor and the property paired on the same field.
        this.dimLayer = dimLayer;
        // The dimBlock argument is stored in the dimBlock field, and DimBlock reads it back from
        // there. CompareTo also orders by this field second.
        this.dimBlock = dimBlock;
        // The remaining arguments go straight into fields with no null or range checks; tuples and
        // the option are reference types, so the record shares the instances it is given.
        this.defPoint = defPoint;
        this.textMid = textMid;
        // The start and end parameters land in startPoint and endPoint, which the Start and End
        // properties read.
        this.startPoint = start;
        this.endPoint = end;
        this.angleDeg = angleDeg;
        this.measurement = measurement;
        // Passing null for @override gives None, and Override then returns null.
        this.overrideText = @override;
      }
      /// <summary>
      /// Builds a one-argument format function from the pattern "%+A" and invokes it on this
      /// record; %A lays out each record field by name, and the + flag lets the non-public
      /// representation appear, which matters because this record's representation is internal.
      /// </summary>
      public override string ToString() {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.DxfInternal.DimensionData, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Export.Abstractions.DxfInternal.DimensionData, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Export.Abstractions.DxfInternal.DimensionData>("%+A")).Invoke((global::Melronor.Export.Abstractions.DxfInternal.DimensionData)this);
      }
      /// <summary>
      /// The order is null first, then the dimLayer field (the layer), then the dimBlock field (the
      /// block), then whatever CompareDimensionByExtPoint1 decides. Two null records compare equal.
      /// </summary>
      public int CompareTo(global::Melronor.Export.Abstractions.DxfInternal.DimensionData obj) {
        global::Melronor.Export.Abstractions.DxfInternal.DimensionData obj2 = (global::Melronor.Export.Abstractions.DxfInternal.DimensionData)this;
        if (obj2 != null) {
          global::Melronor.Export.Abstractions.DxfInternal.DimensionData other = (global::Melronor.Export.Abstractions.DxfInternal.DimensionData)obj;
          // The null check on obj comes before any field read, so a null argument never reaches
          // other.dimLayer; a non-null record against null gives 1.
          if (obj != null) {
            int num;
            // CompareOrdinal compares UTF-16 code units with no culture rules, and a null string
            // sorts before any non-null one; "A" (65) against "a" (97) is negative, so the result
            // is -1.
            num = global::System.String.CompareOrdinal((string)obj2.dimLayer, (string)other.dimLayer);
            // Only the sign of CompareOrdinal is used, because its magnitude can be any int; this
            // branch and the next map it to exactly -1 or 1.
            if (num < 0) {
              return -1;
            } else {
              if (num > 0) {
                return 1;
              }
            }
            // Reached only when the layers are ordinally equal; case counts here too, so the
            // blocks "Dim" and "DIM" do not tie.
            num = global::System.String.CompareOrdinal((string)obj2.dimBlock, (string)other.dimBlock);
            if (num < 0) {
              return -1;
            } else if (num <= 0) {
              // num is always 0 at this point, because negative values already returned, so the
              // helper gets a zero running result and a null last argument, and its return becomes
              // this method's result unchanged.
              return global::Melronor.Export.Abstractions.DxfInternal.CompareDimensionByExtPoint1(obj2, other, num, null);
            } else {
              return 1;
            }
          } else {
            // For example, record.CompareTo(null) is 1, placing any record after null.
            return 1;
          }
        } else {
          global::Melronor.Export.Abstractions.DxfInternal.DimensionData x = (global::Melronor.Export.Abstractions.DxfInternal.DimensionData)obj;
          if (x != null) {
            return -1;
          } else {
            return 0;
          }
        }
      }
      /// <summary>
      /// A null object casts to a null DimensionData and yields 1; an object of any other type
      /// makes the cast throw InvalidCastException before any comparison runs.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((global::Melronor.Export.Abstractions.DxfInternal.DimensionData)((global::Melronor.Export.Abstractions.DxfInternal.DimensionData)obj));
      }
    }
  }
}
