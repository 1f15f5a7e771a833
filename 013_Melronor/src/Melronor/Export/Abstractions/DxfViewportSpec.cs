/*
 * Describes one viewport on a sheet: its centre, width and height on paper in millimetres, and the
 * model-space centre and model height it shows. The seven values are set once by the constructor
 * and read back through getter-only properties. Ordering compares paper centre X, then paper
 * centre Y. It then passes both instances and the Y result to a helper in
 * AddressParsing.DxfWriterHelpers. Structural equality compares all seven fields directly, while
 * typed equality checks three fields and leaves the rest to a helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions

{
  /// <summary>
  /// Marked as an F# record type; property indices 0 to 6 give each field's position, starting with
  /// CenterPaperX.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class DxfViewportSpec : IEquatable<DxfViewportSpec>, IStructuralEquatable,
    IComparable<DxfViewportSpec>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Internal backing fields, hidden in the debugger; the properties below are their only public
    /// readers.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double CenterPaperXValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double CenterPaperYValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double WidthPaperMmValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double HeightPaperMmValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double ModelCenterXValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double ModelCenterYValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double ModelViewHeightMmValue;

    /// <summary>
    /// Keeps every field and property of this type through trimming, so reflection over the record
    /// still works.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
      DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(DxfViewportSpec))]
    public DxfViewportSpec(double centerPaperX, double centerPaperY, double widthPaperMm, double heightPaperMm,
      double modelCenterX, double modelCenterY, double modelViewHeightMm)
    {
      // Values are stored without checks, so zero, negative or NaN sizes pass through unchanged.
      this.CenterPaperXValue = centerPaperX;
      this.CenterPaperYValue = centerPaperY;
      this.WidthPaperMmValue = widthPaperMm;
      this.HeightPaperMmValue = heightPaperMm;
      this.ModelCenterXValue = modelCenterX;
      this.ModelCenterYValue = modelCenterY;
      this.ModelViewHeightMmValue = modelViewHeightMm;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public double CenterPaperX
    {
      [DebuggerNonUserCode]
      get { return CenterPaperXValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public double CenterPaperY
    {
      [DebuggerNonUserCode]
      get { return CenterPaperYValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double WidthPaperMm
    {
      [DebuggerNonUserCode]
      get { return WidthPaperMmValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double HeightPaperMm
    {
      [DebuggerNonUserCode]
      get { return HeightPaperMmValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public double ModelCenterX
    {
      [DebuggerNonUserCode]
      get { return ModelCenterXValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public double ModelCenterY
    {
      [DebuggerNonUserCode]
      get { return ModelCenterYValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public double ModelViewHeightMm
    {
      [DebuggerNonUserCode]
      get { return ModelViewHeightMmValue; }
    }

    public override string ToString()
    {
      // Prints the record with field names through the F# "%+A" format.
      return ExtraTopLevelOperators.PrintFormatToString(
        new PrintfFormat<FSharpFunc<DxfViewportSpec, string>, Unit, string, string, DxfViewportSpec>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Null sorts before any instance and two nulls are equal; between instances, paper centre X
    /// decides first.
    /// </summary>
    public int CompareTo(DxfViewportSpec obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          var comp = LanguagePrimitives.GenericComparer;
          // Example: X values 100 and 150 give a negative result that is returned at once, so Y is
          // never compared.
          var xComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, CenterPaperXValue, obj.CenterPaperXValue);
          if (xComparison < 0)
          {
            return xComparison;
          }

          if (xComparison > 0)
          {
            return xComparison;
          }

          comp = LanguagePrimitives.GenericComparer;
          // Only equal X values reach here; Y values 50 and 80 would return a negative result from
          // the next check.
          var yComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, CenterPaperYValue, obj.CenterPaperYValue);
          if (yComparison < 0)
          {
            return yComparison;
          }

          // At this point yComparison is zero or positive, and it is passed with both instances so
          // the helper can finish the order.
          return AddressParsing.DxfWriterHelpers.CompareViewportsWithOrder(this, obj, yComparison, null);
        }

        return 1;
      }

      if (obj != null)
      {
        return -1;
      }

      return 0;
    }

    public int CompareTo(object obj)
    {
      // A null argument casts to null and yields 1; an argument of another type throws
      // InvalidCastException.
      return CompareTo((DxfViewportSpec)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      var dxfViewportSpec = (DxfViewportSpec)obj;
      if (this != null)
      {
        if ((DxfViewportSpec)obj != null)
        {
          // Same X-then-Y order as the typed CompareTo, but every step uses the caller's comparer,
          // which is also passed to the helper.
          var xComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, CenterPaperXValue, dxfViewportSpec.CenterPaperXValue);
          if (xComparison < 0)
          {
            return xComparison;
          }

          if (xComparison > 0)
          {
            return xComparison;
          }

          var yComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, CenterPaperYValue,
            dxfViewportSpec.CenterPaperYValue);
          if (yComparison < 0)
          {
            return yComparison;
          }

          return AddressParsing.DxfWriterHelpers.CompareViewportsWithComparerOrder(comp, this, dxfViewportSpec, yComparison, null);
        }

        return 1;
      }

      if ((DxfViewportSpec)obj != null)
      {
        return -1;
      }

      return 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        // The hash comes from the helper using the given comparer; a null receiver would hash to
        // 0.
        return AddressParsing.DxfWriterHelpers.HashViewport(comp, this, null);
      }

      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Uses F#'s generic equality comparer, so the plain hash agrees with the structural one.
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(DxfViewportSpec obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // All seven doubles are compared with ==, so a NaN in any field makes the two viewports
          // unequal.
          if (CenterPaperXValue == obj.CenterPaperXValue && CenterPaperYValue == obj.CenterPaperYValue && WidthPaperMmValue == obj.WidthPaperMmValue && HeightPaperMmValue == obj.HeightPaperMmValue && ModelCenterXValue == obj.ModelCenterXValue && ModelCenterYValue == obj.ModelCenterYValue)
          {
            return ModelViewHeightMmValue == obj.ModelViewHeightMmValue;
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      // Any null argument, or one of another type, gives false without comparing fields.
      var dxfViewportSpec = this;
      var other = obj as DxfViewportSpec;
      if (other != null)
      {
        return dxfViewportSpec.Equals(other, comp);
      }

      return false;
    }

    public bool Equals(DxfViewportSpec obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Only paper centre X, Y and width are checked here with double.Equals, which treats two
          // NaNs as equal; the helper decides the remaining fields.
          if (CenterPaperXValue.Equals(obj.CenterPaperXValue) && CenterPaperYValue.Equals(obj.CenterPaperYValue) && WidthPaperMmValue.Equals(obj.WidthPaperMmValue))
          {
            return AddressParsing.DxfWriterHelpers.EqualViewports(this, obj, null);
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      // Returns false for null or another type; otherwise it uses the typed Equals above.
      var dxfViewportSpec = obj as DxfViewportSpec;
      if (dxfViewportSpec != null)
      {
        return Equals(dxfViewportSpec);
      }

      return false;
    }
  }
}
