/*
 * Holds one immutable set of title-block values for a drawing sheet: paper code and size in
 * millimetres, people, identifiers, citations, short digests and footnotes. All values are taken
 * once through the constructor and exposed by read-only properties. Equality, hashing and ordering
 * follow F# structural record rules. paperCode is checked first with ordinal string rules and
 * widthMm second, and every remaining field decision is passed to SheetUtilities helpers. The
 * non-generic overloads cast or type-test and then forward to the typed ones, so every path shares
 * the same key order.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using Melronor.Export.Abstractions;
using AddressParsing;

namespace Melronor.Export.Abstractions
{
  /// <summary>
  /// Marked as an F# record, so F# code treats it with structural equality and comparison, and the
  /// listed interfaces let it serve as a key in sorted and hashed collections.
  /// </summary>
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class Iso7200TitleSpec : IEquatable<Iso7200TitleSpec>, IStructuralEquatable, IComparable<Iso7200TitleSpec>, IComparable, IStructuralComparable
  {
    /// <summary>
    /// Nothing in this class writes the twenty backing fields after the constructor, and the Never
    /// attribute hides them so the debugger shows only the matching properties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string paperCode;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double widthMm;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double heightMm;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string owner;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string project;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string title;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string documentType;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string drawingNo;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string revision;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string language;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string drawnBy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string checkedBy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string approvedBy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string issueDate;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string scale;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string semanticSource;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string normativeCitation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string sourceHashShort;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string sealDigestShort;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> footnotes;
    /// <summary>
    /// The number in each CompilationMapping attribute is the field's position in record order,
    /// from 0 to 19; F# reflection reads fields in that order, so the numbers must stay unique and
    /// match the constructor's parameter order.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string PaperCode
    {
      [DebuggerNonUserCode]
      get
      {
        return paperCode;
      }
    }

    /// <summary>
    /// Second key in every comparison and equality check, consulted only once PaperCode matches.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public double WidthMm
    {
      [DebuggerNonUserCode]
      get
      {
        return widthMm;
      }
    }

    /// <summary>
    /// No method here compares HeightMm inline; any part it plays in equality or order is decided
    /// inside the SheetUtilities helpers.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public double HeightMm
    {
      [DebuggerNonUserCode]
      get
      {
        return heightMm;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string Owner
    {
      [DebuggerNonUserCode]
      get
      {
        return owner;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string Project
    {
      [DebuggerNonUserCode]
      get
      {
        return project;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string Title
    {
      [DebuggerNonUserCode]
      get
      {
        return title;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string DocumentType
    {
      [DebuggerNonUserCode]
      get
      {
        return documentType;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string DrawingNo
    {
      [DebuggerNonUserCode]
      get
      {
        return drawingNo;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string Revision
    {
      [DebuggerNonUserCode]
      get
      {
        return revision;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string Language
    {
      [DebuggerNonUserCode]
      get
      {
        return language;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public string DrawnBy
    {
      [DebuggerNonUserCode]
      get
      {
        return drawnBy;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string CheckedBy
    {
      [DebuggerNonUserCode]
      get
      {
        return checkedBy;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public string ApprovedBy
    {
      [DebuggerNonUserCode]
      get
      {
        return approvedBy;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 13)]
    public string IssueDate
    {
      [DebuggerNonUserCode]
      get
      {
        return issueDate;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 14)]
    public string Scale
    {
      [DebuggerNonUserCode]
      get
      {
        return scale;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 15)]
    public string SemanticSource
    {
      [DebuggerNonUserCode]
      get
      {
        return semanticSource;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 16)]
    public string NormativeCitation
    {
      [DebuggerNonUserCode]
      get
      {
        return normativeCitation;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 17)]
    public string SourceHashShort
    {
      [DebuggerNonUserCode]
      get
      {
        return sourceHashShort;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 18)]
    public string SealDigestShort
    {
      [DebuggerNonUserCode]
      get
      {
        return sealDigestShort;
      }
    }

    /// <summary>
    /// F# immutable list of footnote strings; it may be the empty list.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Field, 19)]
    public FSharpList<string> Footnotes
    {
      [DebuggerNonUserCode]
      get
      {
        return footnotes;
      }
    }

    /// <summary>
    /// DynamicDependency tells the trimmer to keep this type's fields and properties so
    /// reflection-based printing still finds them. Arguments are stored as given, with no checks on
    /// nulls or sizes.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Iso7200TitleSpec))]
    public Iso7200TitleSpec(string paperCode, double widthMm, double heightMm, string owner, string project, string title, string documentType, string drawingNo, string revision, string language, string drawnBy, string checkedBy, string approvedBy, string issueDate, string scale, string semanticSource, string normativeCitation, string sourceHashShort, string sealDigestShort, FSharpList<string> footnotes)
    {
      this.paperCode = paperCode;
      this.widthMm = widthMm;
      this.heightMm = heightMm;
      this.owner = owner;
      this.project = project;
      this.title = title;
      this.documentType = documentType;
      this.drawingNo = drawingNo;
      this.revision = revision;
      this.language = language;
      this.drawnBy = drawnBy;
      this.checkedBy = checkedBy;
      this.approvedBy = approvedBy;
      this.issueDate = issueDate;
      this.scale = scale;
      this.semanticSource = semanticSource;
      this.normativeCitation = normativeCitation;
      this.sourceHashShort = sourceHashShort;
      this.sealDigestShort = sealDigestShort;
      this.footnotes = footnotes;
    }

    public override string ToString()
    {
      // %+A prints the record with F# structured formatting, field names included, in record field
      // order.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<Iso7200TitleSpec, string>, Unit, string, string, Iso7200TitleSpec>("%+A")).Invoke(this);
    }

    public int CompareTo(Object obj)
    {
      // The cast throws InvalidCastException for a non-null object of another type; a null obj
      // reaches the typed overload, which returns 1.
      return CompareTo((Iso7200TitleSpec)obj);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this == null)
      {
        return 0;
      }
      // Hashing is done by SheetUtilities with the supplied comparer, which should agree with the
      // comparer given to Equals(object, IEqualityComparer) so that hashed collections stay
      // consistent.
      return SheetUtilities.GetTitleSpecHashCode(comp, this, null);
    }

    public override int GetHashCode()
    {
      // Default hashing reuses the comparer overload with F#'s GenericEqualityComparer, so both
      // hash paths share one implementation.
      IEqualityComparer genericEqualityComparer = LanguagePrimitives.GenericEqualityComparer;
      return GetHashCode(genericEqualityComparer);
    }

    public int CompareTo(Iso7200TitleSpec obj)
    {
      if (this == null)
      {
        return (!(obj == null)) ? (-1) : 0;
      }
      if (obj != null)
      {
        // Ordinal comparison works on UTF-16 code units without culture rules. For example, "A3"
        // against "A4" is negative because '3' precedes '4', so A3 sorts first whatever the
        // widths. Nonzero results are returned as they are, so callers must test the sign rather
        // than expect -1 or 1.
        int num = string.CompareOrdinal(paperCode, obj.paperCode);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        IComparer genericComparer = LanguagePrimitives.GenericComparer;
        double num2 = widthMm;
        double num3 = obj.widthMm;
        // The generic comparer is reached only when none of <, > or == holds, which happens only
        // if a width is NaN. For example, 210 against 297 gives -1 at once.
        int num4 = ((num2 < num3) ? (-1) : ((num2 > num3) ? 1 : ((!(num2 == num3)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(genericComparer, num2, num3) : 0)));
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        // With equal paper codes and widths, the rest of the ordering comes from
        // SheetUtilities.CompareTitleSpecCore.
        return SheetUtilities.CompareTitleSpecCore(this, obj, null);
      }
      return 1;
    }

    public int CompareTo(Object obj, IComparer comp)
    {
      // A non-null object of another type makes this cast throw, and a null obj sorts before any
      // instance because the method returns 1 below.
      Iso7200TitleSpec iso7200TitleSpec = (Iso7200TitleSpec)obj;
      if (this == null)
      {
        if ((Iso7200TitleSpec)obj != null)
        {
          return -1;
        }
        return 0;
      }
      if ((Iso7200TitleSpec)obj != null)
      {
        int num = string.CompareOrdinal(paperCode, iso7200TitleSpec.paperCode);
        if (num < 0)
        {
          return num;
        }
        if (num > 0)
        {
          return num;
        }
        double num2 = widthMm;
        double num3 = iso7200TitleSpec.widthMm;
        // Follows the same width rule as the typed CompareTo, but NaN cases use the caller's
        // comparer, which is also handed on for the remaining fields.
        int num4 = ((num2 < num3) ? (-1) : ((num2 > num3) ? 1 : ((!(num2 == num3)) ? LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, num2, num3) : 0)));
        if (num4 < 0)
        {
          return num4;
        }
        if (num4 > 0)
        {
          return num4;
        }
        return SheetUtilities.CompareTitleSpecCoreWith(comp, this, iso7200TitleSpec, null);
      }
      return 1;
    }

    public bool Equals(Iso7200TitleSpec obj)
    {
      if (this == null)
      {
        return obj == null;
      }
      if (obj != null)
      {
        // string.Equals is ordinal and null-aware, so two null paper codes count as equal.
        if (string.Equals(paperCode, obj.paperCode))
        {
          double num = widthMm;
          double num2 = obj.widthMm;
          // num != num is true only for NaN, so the widths match when they are numerically equal
          // or when both are NaN, even though NaN == NaN is false.
          if (num == num2 || ((num != num) ? (num2 != num2) : false))
          {
            return SheetUtilities.TitleSpecEqual(this, obj, null);
          }
          return false;
        }
        return false;
      }
      return false;
    }

    public override bool Equals(Object obj)
    {
      // A type test is used rather than a cast, so null or a foreign object gives false instead of
      // throwing.
      if (obj is Iso7200TitleSpec)
      {
        return Equals((Iso7200TitleSpec)obj);
      }
      return false;
    }

    public bool Equals(Iso7200TitleSpec obj, IEqualityComparer comp)
    {
      if (this == null)
      {
        return obj == null;
      }
      if (obj != null)
      {
        if (string.Equals(paperCode, obj.paperCode))
        {
          // The caller's comparer comes into play only after paper code and width match, inside
          // SheetUtilities.TitleSpecEqualCore.
          if (widthMm == obj.widthMm)
          {
            return SheetUtilities.TitleSpecEqualCore(this, obj, comp, null);
          }
          return false;
        }
        return false;
      }
      return false;
    }

    public bool Equals(Object obj, IEqualityComparer comp)
    {
      if (obj is Iso7200TitleSpec)
      {
        Iso7200TitleSpec obj2 = (Iso7200TitleSpec)obj;
        return Equals(obj2, comp);
      }
      return false;
    }
  }
}
