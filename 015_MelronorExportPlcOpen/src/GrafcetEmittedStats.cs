/*
 * Holds a fixed set of figures about emitted output: an array of characters, five integer counts
 * and byte lengths, and one optional byte length, all set once by the constructor and exposed
 * through getters. Equality, hashing and ordering are structural rather than by reference. Equals
 * checks every field in declaration order and stops at the first mismatch, and GetHashCode folds
 * all seven fields into one value. CompareTo orders by the array and then two counts, and hands
 * the remaining decision to ExportConstants.GrafcetViewerAssets. The object-typed overloads route
 * to the typed ones, so those hold the rules.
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
  public sealed class GrafcetEmittedStats : IEquatable<GrafcetEmittedStats>, IStructuralEquatable, IComparable<GrafcetEmittedStats>, IComparable, IStructuralComparable
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal char[] pdfEmbeddedUnsupportedChars;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int pdfObjectCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int dxfEntityRecordCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int svgByteLength;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int htmlByteLength;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal int jsonByteLength;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<int> agrafeXmiByteLengthOpt;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public char[] PdfEmbeddedUnsupportedChars
    {
      [DebuggerNonUserCode]
      get
      {
        return this.pdfEmbeddedUnsupportedChars;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public int PdfObjectCount
    {
      [DebuggerNonUserCode]
      get
      {
        return this.pdfObjectCount;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public int DxfEntityRecordCount
    {
      [DebuggerNonUserCode]
      get
      {
        return this.dxfEntityRecordCount;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public int SvgByteLength
    {
      [DebuggerNonUserCode]
      get
      {
        return this.svgByteLength;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public int HtmlByteLength
    {
      [DebuggerNonUserCode]
      get
      {
        return this.htmlByteLength;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 5)]
    public int JsonByteLength
    {
      [DebuggerNonUserCode]
      get
      {
        return this.jsonByteLength;
      }
    }

    [CompilationMapping(SourceConstructFlags.Field, 6)]
    public FSharpOption<int> AgrafeXmiByteLengthOpt
    {
      [DebuggerNonUserCode]
      get
      {
        return this.agrafeXmiByteLengthOpt;
      }
    }

    /// <summary>
    /// Arguments map one to one onto fields in the order of the CompilationMapping indices 0 to 6,
    /// which is also the order Equals checks them. Nothing is validated: negative counts, a null
    /// array or None are stored as given.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(GrafcetEmittedStats))]
    public GrafcetEmittedStats(char[] pdfEmbeddedUnsupportedChars, int pdfObjectCount, int dxfEntityRecordCount, int svgByteLength, int htmlByteLength, int jsonByteLength, FSharpOption<int> agrafeXmiByteLengthOpt)
    {
      this.pdfEmbeddedUnsupportedChars = pdfEmbeddedUnsupportedChars;
      this.pdfObjectCount = pdfObjectCount;
      this.dxfEntityRecordCount = dxfEntityRecordCount;
      this.svgByteLength = svgByteLength;
      this.htmlByteLength = htmlByteLength;
      this.jsonByteLength = jsonByteLength;
      this.agrafeXmiByteLengthOpt = agrafeXmiByteLengthOpt;
    }

    /// <summary>
    /// "%+A" uses F# structured formatting and lists each field by name, so the text is meant for
    /// reading and logging, not for parsing back.
    /// </summary>
    public override string ToString()
    {
      return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<GrafcetEmittedStats, string>>((PrintfFormat<FSharpFunc<GrafcetEmittedStats, string>, Unit, string, string>) new PrintfFormat<FSharpFunc<GrafcetEmittedStats, string>, Unit, string, string, GrafcetEmittedStats>("%+A")).Invoke(this);
    }

    public int CompareTo(GrafcetEmittedStats obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // The array is the first sort key and is compared through
          // LanguagePrimitives.GenericComparer, so its contents decide rather than its reference.
          int n1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<char[]>(LanguagePrimitives.GenericComparer, this.pdfEmbeddedUnsupportedChars, obj.pdfEmbeddedUnsupportedChars);
          if (n1 < 0)
            return n1;
          if (n1 > 0)
            return n1;
          int left1 = this.pdfObjectCount;
          int right1 = obj.pdfObjectCount;
          // This gives a sign without subtracting: 5 against 3 gives 1 - 0 = 1, 3 against 5 gives
          // 0 - 1 = -1, and equal values give 0. Plain subtraction could overflow when the counts
          // are far apart, for example int.MinValue against 1.
          int n2 = (left1 > right1 ? 1 : 0) - (left1 < right1 ? 1 : 0);
          if (n2 < 0)
            return n2;
          if (n2 > 0)
            return n2;
          int num2 = this.dxfEntityRecordCount;
          int num3 = obj.dxfEntityRecordCount;
          int n3 = (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
          // Only a negative result returns here. A zero or positive n3 is passed with both records
          // to CompareEmittedStats, and its result is the answer, so the ordering of the later
          // fields is decided there.
          if (n3 < 0)
            return n3;
          return ExportConstants.GrafcetViewerAssets.CompareEmittedStats(this, obj, n3, null);
        }
        // A non-null record sorts after null.
        return 1;
      }
      return obj != null ? -1 : 0;
    }

    /// <summary>
    /// An argument of another type makes the cast throw InvalidCastException, while null passes the
    /// cast and yields 1.
    /// </summary>
    public int CompareTo(object obj)
    {
      return this.CompareTo((GrafcetEmittedStats) obj);
    }

    /// <summary>
    /// Follows the same key order as the typed CompareTo, but the caller's comparer is used for the
    /// array and is passed on to CompareEmittedStatsWithComparer, so one IComparer governs the
    /// whole comparison.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      GrafcetEmittedStats x = (GrafcetEmittedStats) obj;
      if (this != null)
      {
        if ((GrafcetEmittedStats) obj != null)
        {
          int n1 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<char[]>(comp, this.pdfEmbeddedUnsupportedChars, x.pdfEmbeddedUnsupportedChars);
          if (n1 < 0)
            return n1;
          if (n1 > 0)
            return n1;
          int num1 = this.pdfObjectCount;
          int num2 = x.pdfObjectCount;
          int n2 = (num1 > num2 ? 1 : 0) - (num1 < num2 ? 1 : 0);
          if (n2 < 0)
            return n2;
          if (n2 > 0)
            return n2;
          int num3 = this.dxfEntityRecordCount;
          int num4 = x.dxfEntityRecordCount;
          int n3 = (num3 > num4 ? 1 : 0) - (num3 < num4 ? 1 : 0);
          if (n3 < 0)
            return n3;
          return ExportConstants.GrafcetViewerAssets.CompareEmittedStatsWithComparer(comp, this, x, n3, null);
        }
        return 1;
      }
      return (GrafcetEmittedStats) obj != null ? -1 : 0;
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      if (this != null)
      {
        int num = 0;
        // Folding starts from 0 with the last field and ends with the first. Each step adds the
        // constant, the field's hash and the previous value shifted left by 6 plus shifted right
        // by 2. Because of this, the same numbers placed in different fields usually hash
        // differently. The int sums wrap on overflow in the default unchecked context.
        int num1 = -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<int>>(comp, this.agrafeXmiByteLengthOpt) + ((num << 6) + (num >> 2));
        int num2 = -1640531527 + this.jsonByteLength + ((num1 << 6) + (num1 >> 2));
        int num3 = -1640531527 + this.htmlByteLength + ((num2 << 6) + (num2 >> 2));
        int num4 = -1640531527 + this.svgByteLength + ((num3 << 6) + (num3 >> 2));
        int num5 = -1640531527 + this.dxfEntityRecordCount + ((num4 << 6) + (num4 >> 2));
        int num6 = -1640531527 + this.pdfObjectCount + ((num5 << 6) + (num5 >> 2));
        return -1640531527 + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<char[]>(comp, this.pdfEmbeddedUnsupportedChars) + ((num6 << 6) + (num6 >> 2));
      }
      return 0;
    }

    public sealed override int GetHashCode()
    {
      // Hashing the array and the option with the F# generic equality comparer makes them hash by
      // content, in line with the content-based Equals.
      return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(GrafcetEmittedStats obj, IEqualityComparer comp)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Fields are checked in declaration order, and the first mismatch returns false. Only
          // the array and the option go through comp; the int fields are compared directly.
          if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<char[]>(comp, this.pdfEmbeddedUnsupportedChars, obj.pdfEmbeddedUnsupportedChars))
          {
            if (this.pdfObjectCount == obj.pdfObjectCount)
            {
              if (this.dxfEntityRecordCount == obj.dxfEntityRecordCount)
              {
                if (this.svgByteLength == obj.svgByteLength)
                {
                  if (this.htmlByteLength == obj.htmlByteLength)
                  {
                    if (this.jsonByteLength == obj.jsonByteLength)
                      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<int>>(comp, this.agrafeXmiByteLengthOpt, obj.agrafeXmiByteLengthOpt);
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
          return false;
        }
        return false;
      }
      return obj == null;
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      // Any argument that is not a GrafcetEmittedStats, including null, gives false instead of
      // throwing.
      GrafcetEmittedStats y1 = obj as GrafcetEmittedStats;
      if (y1 != null)
        return this.Equals(y1, comp);
      return false;
    }

    public bool Equals(GrafcetEmittedStats obj)
    {
      if (this != null)
      {
        if (obj != null)
        {
          // Runs the same field checks as the comparer overload, but uses F# equivalence-relation
          // equality for the array and the option. This is the overload Equals(object) relies on.
          if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<char[]>(this.pdfEmbeddedUnsupportedChars, obj.pdfEmbeddedUnsupportedChars))
          {
            if (this.pdfObjectCount == obj.pdfObjectCount)
            {
              if (this.dxfEntityRecordCount == obj.dxfEntityRecordCount)
              {
                if (this.svgByteLength == obj.svgByteLength)
                {
                  if (this.htmlByteLength == obj.htmlByteLength)
                  {
                    if (this.jsonByteLength == obj.jsonByteLength)
                      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<int>>(this.agrafeXmiByteLengthOpt, obj.agrafeXmiByteLengthOpt);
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
          return false;
        }
        return false;
      }
      return obj == null;
    }

    public sealed override bool Equals(object obj)
    {
      GrafcetEmittedStats y1 = obj as GrafcetEmittedStats;
      if (y1 != null)
        return this.Equals(y1);
      return false;
    }
  }
}
