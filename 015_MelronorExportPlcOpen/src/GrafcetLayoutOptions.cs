/*
 * Holds layout and title-block settings for a Grafcet document: twelve strings and one flag, all
 * set once by the constructor and exposed through getters. Ordering compares paper size, language,
 * the flag and document type here, then defers to ExportConstants.GrafcetComparers2. Equality
 * checks a leading group of fields the same way and defers the rest, and hashing is delegated
 * entirely. Because the rules for the later fields live in GrafcetComparers2, adding, removing or
 * reordering fields means keeping those helpers in step with the checks in this file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcOpen
{
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class GrafcetLayoutOptions : IEquatable<GrafcetLayoutOptions>, IStructuralEquatable, IComparable<GrafcetLayoutOptions>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string paperSize;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string language;
    /// <summary>
    /// A bool field, which the ordering treats as 0 for false and 1 for true.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool includeMacroExpansions;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string documentType;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string drawingNo;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string revision;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string owner;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string drawnBy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string checkedBy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string approvedBy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string issueDate;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string sourceHashShort;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string sealDigestShort;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string PaperSize
    {
      [DebuggerNonUserCode]
      get
      {
        return this.paperSize;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public string Language
    {
      [DebuggerNonUserCode]
      get
      {
        return this.language;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public bool IncludeMacroExpansions
    {
      [DebuggerNonUserCode]
      get
      {
        return this.includeMacroExpansions;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public string DocumentType
    {
      [DebuggerNonUserCode]
      get
      {
        return this.documentType;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public string DrawingNo
    {
      [DebuggerNonUserCode]
      get
      {
        return this.drawingNo;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public string Revision
    {
      [DebuggerNonUserCode]
      get
      {
        return this.revision;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public string Owner
    {
      [DebuggerNonUserCode]
      get
      {
        return this.owner;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 7)]
    public string DrawnBy
    {
      [DebuggerNonUserCode]
      get
      {
        return this.drawnBy;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 8)]
    public string CheckedBy
    {
      [DebuggerNonUserCode]
      get
      {
        return this.checkedBy;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 9)]
    public string ApprovedBy
    {
      [DebuggerNonUserCode]
      get
      {
        return this.approvedBy;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 10)]
    public string IssueDate
    {
      [DebuggerNonUserCode]
      get
      {
        return this.issueDate;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 11)]
    public string SourceHashShort
    {
      [DebuggerNonUserCode]
      get
      {
        return this.sourceHashShort;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 12)]
    public string SealDigestShort
    {
      [DebuggerNonUserCode]
      get
      {
        return this.sealDigestShort;
      }
    }

    /// <summary>
    /// Stores every argument as given, with no checks, so null strings are kept. The null-tolerant
    /// string comparisons below accept such values.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetLayoutOptions))]
    public GrafcetLayoutOptions(string paperSize, string language, bool includeMacroExpansions, string documentType, string drawingNo, string revision, string owner, string drawnBy, string checkedBy, string approvedBy, string issueDate, string sourceHashShort, string sealDigestShort)
    {
      this.paperSize = paperSize;
      this.language = language;
      this.includeMacroExpansions = includeMacroExpansions;
      this.documentType = documentType;
      this.drawingNo = drawingNo;
      this.revision = revision;
      this.owner = owner;
      this.drawnBy = drawnBy;
      this.checkedBy = checkedBy;
      this.approvedBy = approvedBy;
      this.issueDate = issueDate;
      this.sourceHashShort = sourceHashShort;
      this.sealDigestShort = sealDigestShort;
    }

    public override string ToString()
    {
      // "%+A" prints the record with its field names using F# structured formatting, which is
      // useful for logs and diffs of layout settings.
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetLayoutOptions, string>>((PrintfFormat<FSharpFunc<GrafcetLayoutOptions, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<GrafcetLayoutOptions, string>, Unit, string, string, GrafcetLayoutOptions>("%+A")).Invoke(this);
    }

    public int CompareTo(GrafcetLayoutOptions obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Ordinal comparison goes by UTF-16 code units and is case-sensitive, so "A4" sorts
          // before "a4" because 'A' (65) is less than 'a' (97). A null string sorts before any
          // non-null one.
          int n1 = string.CompareOrdinal(this.paperSize, obj.paperSize);
          if (n1 < 0)
            return n1;
          if (n1 > 0)
            return n1;
          int n2 = string.CompareOrdinal(this.language, obj.language);
          if (n2 < 0)
            return n2;
          if (n2 > 0)
            return n2;
          // Maps false to 0 and true to 1, so false sorts first: this false against the other true
          // gives 0 - 1 = -1.
          int num1 = !this.includeMacroExpansions ? 0 : 1;
          int num2 = !obj.includeMacroExpansions ? 0 : 1;
          int num3 = num1 - num2;
          if (num3 < 0)
            return num3;
          if (num3 > 0)
            return num3;
          int n4 = string.CompareOrdinal(this.documentType, obj.documentType);
          // Only a negative result returns here. A zero or positive n4 is handed with both records
          // to CompareLayoutOptionsWithCount, whose result is final.
          if (n4 < 0)
            return n4;
          return ExportConstants.GrafcetComparers2.CompareLayoutOptionsWithCount(this, obj, n4, null);
        }
        // A non-null record sorts after null.
        return 1;
      }
      return obj != null ? -1 : 0;
    }

    public int CompareTo(object obj)
    {
      // An argument of another type makes the cast throw InvalidCastException, while null passes
      // and yields 1.
      return this.CompareTo((GrafcetLayoutOptions) obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      // Uses the same key order and ordinal string rules as the typed CompareTo, but ends in a
      // different helper, CompareLayoutOptionsOrdinalWithCount, and comp is not passed to it.
      GrafcetLayoutOptions x = (GrafcetLayoutOptions) obj;
      if (this != null)
      {
        if ((GrafcetLayoutOptions) obj != null)
        {
          int n1 = string.CompareOrdinal(this.paperSize, x.paperSize);
          if (n1 < 0)
            return n1;
          if (n1 > 0)
            return n1;
          int n2 = string.CompareOrdinal(this.language, x.language);
          if (n2 < 0)
            return n2;
          if (n2 > 0)
            return n2;
          int num1 = !this.includeMacroExpansions ? 0 : 1;
          int num2 = !x.includeMacroExpansions ? 0 : 1;
          int num3 = num1 - num2;
          if (num3 < 0)
            return num3;
          if (num3 > 0)
            return num3;
          int n3 = string.CompareOrdinal(this.documentType, x.documentType);
          if (n3 < 0)
            return n3;
          return ExportConstants.GrafcetComparers2.CompareLayoutOptionsOrdinalWithCount(this, x, n3, null);
        }
        return 1;
      }
      return (GrafcetLayoutOptions) obj != null ? -1 : 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      // The whole hash comes from LayoutOptionsHash and comp is not passed in, so the result is
      // the same whichever comparer the caller supplies.
      return this != null ? ExportConstants.GrafcetComparers2.LayoutOptionsHash(this, null) : 0;
    }

    public sealed override int GetHashCode()
    {
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(GrafcetLayoutOptions obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Static string.Equals is ordinal and treats two nulls as equal. Paper size, language,
          // the flag and document type are checked here in that order, and the first mismatch
          // returns false.
          if (string.Equals(this.paperSize, obj.paperSize))
          {
            if (string.Equals(this.language, obj.language))
            {
              int num1 = !this.includeMacroExpansions ? 0 : 1;
              int num2 = !obj.includeMacroExpansions ? 0 : 1;
              if (num1 == num2)
              {
                if (string.Equals(this.documentType, obj.documentType))
                  return ExportConstants.GrafcetComparers2.LayoutOptionsEqualBase(this, obj, null);
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      // An argument that is not a GrafcetLayoutOptions, including null, gives false.
      GrafcetLayoutOptions y1 = obj as GrafcetLayoutOptions;
      if (y1 != null)
        return this.Equals(y1, comp);
      return false;
    }

    public bool Equals(GrafcetLayoutOptions obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // This overload stops its own checks after the flag and leaves document type and every
          // later field to LayoutOptionsEquals. The comparer overload instead checks document type
          // itself and then calls LayoutOptionsEqualBase, so the two paths reach their result
          // through different helpers.
          if (string.Equals(this.paperSize, obj.paperSize))
          {
            if (string.Equals(this.language, obj.language))
            {
              int num1 = !this.includeMacroExpansions ? 0 : 1;
              int num2 = !obj.includeMacroExpansions ? 0 : 1;
              if (num1 == num2)
                return ExportConstants.GrafcetComparers2.LayoutOptionsEquals(this, obj, null);
              return false;
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      // Equals(object) goes through the typed Equals, so it follows the LayoutOptionsEquals path,
      // not the comparer one.
      GrafcetLayoutOptions y1 = obj as GrafcetLayoutOptions;
      if (y1 != null)
        return this.Equals(y1);
      return false;
    }
  }
}
