/*
 * Holds a PDF table as an immutable record of header texts, column widths, rows of cell texts,
 * font size and row height, all set once by the constructor. Equality, hashing and ordering are
 * structural and walk the fields in declaration order. Ordering compares headers, then column
 * widths, and passes any tie to PdfHelpers. The equality overload that takes a comparer uses == on
 * the doubles, while plain Equals counts two NaN values as equal.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions {
  [CompilationMapping(SourceConstructFlags.RecordType)]
  [Serializable]
  public sealed class PdfTable : IEquatable<PdfTable>, IStructuralEquatable,
    IComparable<PdfTable>, IComparable, IStructuralComparable {
    /// <summary>
    /// Header texts, checked first by both equality and ordering.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> headers;

    /// <summary>
    /// Column widths, checked second by ordering, only when the headers tie.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<double> columnWidths;

    /// <summary>
    /// Each inner list holds one row's cell texts. Equality walks these lists element by element,
    /// but ordering leaves them to the helper.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<FSharpList<string>> rows;

    /// <summary>
    /// Font size and row height are plain doubles. How NaN compares depends on which Equals
    /// overload is called.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double fontSize;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal double rowHeight;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public FSharpList<string> Headers => headers;

    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpList<double> ColumnWidths => columnWidths;

    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpList<FSharpList<string>> Rows => rows;

    [CompilationMapping(SourceConstructFlags.Field, 3)]
    public double FontSize => fontSize;

    [CompilationMapping(SourceConstructFlags.Field, 4)]
    public double RowHeight => rowHeight;

    /// <summary>
    /// DynamicDependency keeps every field and property of PdfTable through trimming, so
    /// reflection-based formatting such as the %+A in ToString can still reach them.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields |
      DynamicallyAccessedMemberTypes.NonPublicFields |
      DynamicallyAccessedMemberTypes.PublicProperties |
      DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PdfTable))]
    public PdfTable(
      FSharpList<string> headers,
      FSharpList<double> columnWidths,
      FSharpList<FSharpList<string>> rows,
      double fontSize,
      double rowHeight) {
      // Values are stored as given, with no null or length checks, so a null list only fails when
      // equality, hashing or comparison reads it.
      this.headers = headers;
      this.columnWidths = columnWidths;
      this.rows = rows;
      this.fontSize = fontSize;
      this.rowHeight = rowHeight;
    }

    /// <summary>
    /// Formats the record with the F# %+A pattern, which prints each field's name and value.
    /// </summary>
    public override string ToString() =>
      ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PdfTable, string>>(
        new PrintfFormat<FSharpFunc<PdfTable, string>, Unit, string, string, PdfTable>(
          "%+A")).Invoke(this);

    /// <summary>
    /// Null sorts first: two nulls give 0, a null receiver gives -1 and a null argument gives 1.
    /// </summary>
    public int CompareTo(PdfTable obj) {
      if (!((object)this != null)) {
        if (!((object)obj != null)) {
          return 0;
        } else {
          return -1;
        }
      } else if (!((object)obj != null)) {
        return 1;
      } else {
        // Lists compare element by element and the first nonzero result decides, so headers ["A"]
        // against ["B"] return a negative value whatever the widths are.
        var value = headers.CompareTo(obj.headers, LanguagePrimitives.GenericComparer);
        if (value < 0) {
          return value;
        } else if (0 < value) {
          return value;
        } else {
          var value_1 =
            columnWidths.CompareTo(obj.columnWidths, LanguagePrimitives.GenericComparer);
          // Only when headers and widths both tie does the helper decide, given both tables and a
          // null third argument.
          return value_1 < 0
            ? value_1
            : 0 < value_1
              ? value_1
              : AddressParsing.PdfHelpers.ComparePdfTable(this, obj, null);
        }
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException for an object of another type. A null argument casts to
    /// null and returns 1.
    /// </summary>
    public int CompareTo(object obj) => CompareTo((PdfTable)(obj));

    /// <summary>
    /// Follows the same order as CompareTo(PdfTable), but uses the supplied comparer for the lists
    /// and passes it on to the helper.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      var other = (PdfTable)(obj);
      if (!((object)this != null)) {
        if (!((object)other != null)) {
          return 0;
        } else {
          return -1;
        }
      } else if (!((object)other != null)) {
        return 1;
      } else {
        var value = headers.CompareTo(
          other.headers, comp);
        if (value < 0) {
          return value;
        } else if (0 < value) {
          return value;
        } else {
          var value_1 = columnWidths.CompareTo(
            other.columnWidths, comp);
          return value_1 < 0
            ? value_1
            : 0 < value_1
              ? value_1
              : AddressParsing.PdfHelpers.ComparePdfTableWithComparer(comp, this, other, null);
        }
      }
    }

    /// <summary>
    /// Mixes the fields from last to first. Each step adds the field hash and the running value
    /// shifted left 6 and right 2 to a fixed constant, and int overflow wraps in the default
    /// unchecked context.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp) {
      if (!((object)this != null)) {
        return 0;
      } else {
        int num = 0;
        // Starting from 0, both shifts are 0, so the first step gives the constant plus the
        // rowHeight hash.
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
          comp,
          rowHeight) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(
          comp,
          fontSize) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (rows.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (columnWidths.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (headers.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        return num;
      }
    }

    /// <summary>
    /// Uses the F# generic equality comparer, so equal tables hash alike.
    /// </summary>
    public sealed override int GetHashCode() =>
      GetHashCode(LanguagePrimitives.GenericEqualityComparer);

    /// <summary>
    /// Null equals only null. Otherwise every field must match in order, and the check stops at the
    /// first mismatch. Because == is used on the doubles, a table with a NaN fontSize is not equal
    /// to itself here.
    /// </summary>
    public bool Equals(PdfTable obj, IEqualityComparer comp) =>
      (object)this != null
        ? (object)obj != null
          ? headers.Equals(
            obj.headers, comp)
            ? columnWidths.Equals(
              obj.columnWidths, comp)
              ? rows.Equals(
                obj.rows, comp)
                ? fontSize == obj.fontSize
                  ? rowHeight == obj.rowHeight
                  : false
                : false
              : false
            : false
          : false
        : !((object)obj != null);

    /// <summary>
    /// Any argument that is not a PdfTable, null included, gives false.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp) =>
      obj is PdfTable
        ? Equals(
          (PdfTable)(obj),
          comp)
        : false;

    /// <summary>
    /// Checks the fields in the same order as the comparer overload, but two NaN doubles count as
    /// equal, so a table with a NaN fontSize equals itself here.
    /// </summary>
    public bool Equals(PdfTable obj) {
      return (object)this != null
        ? (object)obj != null
          ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
            headers,
            obj.headers)
            ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
              columnWidths,
              obj.columnWidths)
              ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(
                rows,
                obj.rows)
                ? (fontSize == obj.fontSize ||
                    (double.IsNaN(fontSize) && double.IsNaN(obj.fontSize)))
                  && (rowHeight == obj.rowHeight ||
                    (double.IsNaN(rowHeight) && double.IsNaN(obj.rowHeight)))
                : false
              : false
            : false
          : false
        : !((object)obj != null);
    }

    /// <summary>
    /// A null or non-PdfTable argument returns false. Any other argument goes to the NaN-tolerant
    /// Equals.
    /// </summary>
    public sealed override bool Equals(object obj) =>
      obj is PdfTable
        ? Equals((PdfTable)(obj))
        : false;
  }
}
