/*
 * Holds one drawing sheet's paper size in millimetres, plus twelve strings such as title, drawing
 * number, revision, scale, the drawn-by, checked-by and approved-by entries, issue date and two
 * short digest strings. All values are set once by the constructor and exposed only through
 * getter-only properties, so an instance cannot be changed after it is built. Ordering, hashing
 * and equality check the leading fields here. They then pass both instances to helpers in
 * AddressParsing.DxfWriterHelpers, which produce the final result.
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
  /// Marked as an F# record type; the CompilationMapping index on each property gives its field
  /// position, from 0 for WidthMm up to 13 for SealDigestShort.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class DxfSheetSpec : IEquatable<DxfSheetSpec>, IStructuralEquatable,
    IComparable<DxfSheetSpec>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Backing fields are internal, so other code in the assembly can read them without the
    /// properties; the debugger hides them and shows the properties instead.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double WidthMmValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double HeightMmValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string TitleValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string DrawingNoValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string RevisionValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ScaleValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ProjectValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string OwnerValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string DrawnByValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string CheckedByValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string ApprovedByValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string IssueDateValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string SourceHashShortValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string SealDigestShortValue;

    /// <summary>
    /// DynamicDependency keeps every field and property of this type when the assembly is trimmed,
    /// so reflection over the record still finds them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
      DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
      typeof(DxfSheetSpec))]
    public DxfSheetSpec(double widthMm, double heightMm, string title, string drawingNo, string revision, string scale,
      string project, string owner, string drawnBy, string checkedBy, string approvedBy, string issueDate,
      string sourceHashShort, string sealDigestShort)
    {
      // Arguments are stored exactly as given, with no checks, so null strings and zero or
      // negative sizes are accepted.
      this.WidthMmValue = widthMm;
      this.HeightMmValue = heightMm;
      this.TitleValue = title;
      this.DrawingNoValue = drawingNo;
      this.RevisionValue = revision;
      this.ScaleValue = scale;
      this.ProjectValue = project;
      this.OwnerValue = owner;
      this.DrawnByValue = drawnBy;
      this.CheckedByValue = checkedBy;
      this.ApprovedByValue = approvedBy;
      this.IssueDateValue = issueDate;
      this.SourceHashShortValue = sourceHashShort;
      this.SealDigestShortValue = sealDigestShort;
    }

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public double WidthMm
    {
      [DebuggerNonUserCode]
      get { return WidthMmValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public double HeightMm
    {
      [DebuggerNonUserCode]
      get { return HeightMmValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public string Title
    {
      [DebuggerNonUserCode]
      get { return TitleValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string DrawingNo
    {
      [DebuggerNonUserCode]
      get { return DrawingNoValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Revision
    {
      [DebuggerNonUserCode]
      get { return RevisionValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string Scale
    {
      [DebuggerNonUserCode]
      get { return ScaleValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string Project
    {
      [DebuggerNonUserCode]
      get { return ProjectValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string Owner
    {
      [DebuggerNonUserCode]
      get { return OwnerValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string DrawnBy
    {
      [DebuggerNonUserCode]
      get { return DrawnByValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string CheckedBy
    {
      [DebuggerNonUserCode]
      get { return CheckedByValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public string ApprovedBy
    {
      [DebuggerNonUserCode]
      get { return ApprovedByValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string IssueDate
    {
      [DebuggerNonUserCode]
      get { return IssueDateValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public string SourceHashShort
    {
      [DebuggerNonUserCode]
      get { return SourceHashShortValue; }
    }

    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public string SealDigestShort
    {
      [DebuggerNonUserCode]
      get { return SealDigestShortValue; }
    }

    public override string ToString()
    {
      // The "%+A" format prints the record with its field names and values through F# structured
      // formatting.
      return ExtraTopLevelOperators.PrintFormatToString(
        new PrintfFormat<FSharpFunc<DxfSheetSpec, string>, Unit, string, string,
          DxfSheetSpec>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Ordering puts any non-null instance after null and treats two nulls as equal; between two
    /// instances, width is compared first.
    /// </summary>
    public int CompareTo(DxfSheetSpec obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Example: widths 210 and 297 give a negative result, which is returned at once, so the
          // height helper is never reached.
          var widthComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, WidthMmValue, obj.WidthMmValue);
          if (widthComparison < 0)
          {
            return widthComparison;
          }

          if (widthComparison > 0)
          {
            return widthComparison;
          }

          // Only equal widths reach this call, which receives both instances and decides the rest
          // of the order.
          return AddressParsing.DxfWriterHelpers.CompareSheetSpecsByHeight(this, obj, null);
        }

        return 1;
      }

      if (obj != null)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// The cast makes a null argument compare as null, giving 1; an argument of another type throws
    /// InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
      return CompareTo((DxfSheetSpec)obj);
    }

    /// <summary>
    /// Same order as the typed CompareTo, but the caller's comparer is used for width and handed on
    /// to the helper for the remaining fields.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      var dxfSheetSpec = (DxfSheetSpec)obj;
      if (this != null)
      {
        if ((DxfSheetSpec)obj != null)
        {
          var widthComparison = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, WidthMmValue, dxfSheetSpec.WidthMmValue);
          if (widthComparison < 0)
          {
            return widthComparison;
          }

          if (widthComparison > 0)
          {
            return widthComparison;
          }

          return AddressParsing.DxfWriterHelpers.CompareSheetSpecsWithComparer(comp, this, dxfSheetSpec, null);
        }

        return 1;
      }

      if ((DxfSheetSpec)obj != null)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// The hash is built by the helper from this instance and the given comparer; a null receiver
    /// would hash to 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        return AddressParsing.DxfWriterHelpers.HashSheetSpec(comp, this, null);
      }

      return 0;
    }

    /// <summary>
    /// Uses F#'s generic equality comparer, so the plain hash agrees with the structural
    /// GetHashCode(IEqualityComparer).
    /// </summary>
    public sealed override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Structural equality checks width, height, title, drawing number and revision here, then
    /// leaves the remaining fields to the helper.
    /// </summary>
    public bool Equals(DxfSheetSpec obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // With ==, a NaN width or height makes two specs unequal, even if both hold NaN.
          if (WidthMmValue == obj.WidthMmValue && HeightMmValue == obj.HeightMmValue && string.Equals(TitleValue, obj.TitleValue) && string.Equals(DrawingNoValue, obj.DrawingNoValue) && string.Equals(RevisionValue, obj.RevisionValue))
          {
            return AddressParsing.DxfWriterHelpers.EqualSheetSpecs(this, obj, null);
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    /// <summary>
    /// Any null argument, or one of another type, gives false before field comparison starts.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      var dxfSheetSpec = this;
      var other = obj as DxfSheetSpec;
      if (other != null)
      {
        return dxfSheetSpec.Equals(other, comp);
      }

      return false;
    }

    /// <summary>
    /// Typed equality checks width, height, title and drawing number here; the helper named
    /// Reordered decides the rest.
    /// </summary>
    public bool Equals(DxfSheetSpec obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // double.Equals treats two NaN values as equal, unlike the == used in the structural
          // Equals.
          if (WidthMmValue.Equals(obj.WidthMmValue) && HeightMmValue.Equals(obj.HeightMmValue) && string.Equals(TitleValue, obj.TitleValue) && string.Equals(DrawingNoValue, obj.DrawingNoValue))
          {
            return AddressParsing.DxfWriterHelpers.EqualSheetSpecsReordered(this, obj, null);
          }

          return false;
        }

        return false;
      }

      return obj == null;
    }

    /// <summary>
    /// Returns false for null or any other type; otherwise it defers to the typed Equals above.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      var dxfSheetSpec = obj as DxfSheetSpec;
      if (dxfSheetSpec != null)
      {
        return Equals(dxfSheetSpec);
      }

      return false;
    }
  }
}
