/*
 * Supplies structural ordering, equality and hashing for sheet records and cell-format specs,
 * along with the helpers a SpreadsheetML workbook writer uses: column letters, XML character
 * filtering, sheet-name cleanup, style-to-format mapping, border markup and text-width estimates.
 * Sheet ordering runs as a chain of field comparisons. CompareSheetRows passes its last result to
 * CompareSheetLayout, and CompareSheetData hands off to CompareSheetFlags. Namespaces, culture,
 * encoding, regex and lookup lists are read from WorkbookConstants, so every getter returns that
 * shared value. sanitizeSheetName is built on xmlSafe and truncateSafe, and CharacterWidth is
 * built on isWide. The only state created here is the per-call name set in uniqueSheetNames.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class OoxmlWorkbookWriter
  {
    /// <summary>
    /// Finishes the sheet ordering that CompareSheetRows starts. It compares validation rules, then
    /// landscape, then paper size, then column widths, always with the generic F# comparer. n is
    /// the auto-filter result from the caller, and only a positive n is returned as it is.
    /// CompareSheetRows has already returned any negative value, so a zero n means every earlier
    /// field tied and comparison moves on here.
    /// </summary>
    internal static int CompareSheetLayout(OoxmlWorkbookWriter.XlSheet @this, OoxmlWorkbookWriter.XlSheet obj, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int validationComparison;
      global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlValidation> validationRules = @this.validationRules;
      global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlValidation> validationRules2 = obj.validationRules;
      // List comparison goes element by element, and a shorter list that is a prefix of the other
      // sorts first.
      validationComparison = validationRules.CompareTo(validationRules2, genericComparer);
      if (validationComparison < 0)
      {
        return validationComparison;
      }
      else if (validationComparison > 0)
      {
        return validationComparison;
      }
      else
      {
        int landscapeComparison;
        bool landscapeEnabled = @this.landscapeEnabled;
        bool landscapeEnabled2 = obj.landscapeEnabled;
        // A bool becomes 0 or 1, so the difference is -1, 0 or 1 and false sorts before true. For
        // example, false against true gives 0 - 1 = -1.
        landscapeComparison = (landscapeEnabled ? 1 : 0) - (landscapeEnabled2 ? 1 : 0);
        if (landscapeComparison < 0)
        {
          return landscapeComparison;
        }
        else if (landscapeComparison > 0)
        {
          return landscapeComparison;
        }
        else
        {
          int paperComparison;
          int paperSizeCode = @this.paperSizeCode;
          int paperSizeCode2 = obj.paperSizeCode;
          // Uses (a > b) - (a < b) instead of a - b, so extreme codes cannot overflow. For
          // example, int.MinValue - 1 would wrap to a large positive number, but this form still
          // gives -1.
          paperComparison = ((paperSizeCode > paperSizeCode2) ? 1 : 0) - ((paperSizeCode < paperSizeCode2) ? 1 : 0);
          if (paperComparison < 0)
          {
            return paperComparison;
          }
          else if (paperComparison > 0)
          {
            return paperComparison;
          }
          else
          {
            // Compares the two maps with the generic comparer as the final tiebreaker. When
            // everything ties it returns 0.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<int, double>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.columnWidthMap, obj.columnWidthMap);
          }
        }
      }
    }

    /// <summary>
    /// Orders two sheets by header items, then data rows, then freeze-header, then auto-filter, and
    /// passes the rest to CompareSheetLayout. Name2 and Rows2 do not take part in this ordering, so
    /// two sheets that differ only in those fields compare as 0.
    /// </summary>
    internal static int CompareSheetRows(OoxmlWorkbookWriter.XlSheet @this, OoxmlWorkbookWriter.XlSheet obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int headerComparison;
      global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      global::Microsoft.FSharp.Collections.FSharpList<string> headerItems = @this.headerItems;
      global::Microsoft.FSharp.Collections.FSharpList<string> headerItems2 = obj.headerItems;
      headerComparison = headerItems.CompareTo(headerItems2, genericComparer);
      if (headerComparison < 0)
      {
        return headerComparison;
      }
      else if (headerComparison > 0)
      {
        return headerComparison;
      }
      else
      {
        int rowsComparison;
        global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>> dataRows = @this.dataRows;
        global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>> dataRows2 = obj.dataRows;
        // Rows are lists of cell lists, so this compares row by row and, inside each row, cell by
        // cell.
        rowsComparison = dataRows.CompareTo(dataRows2, genericComparer);
        if (rowsComparison < 0)
        {
          return rowsComparison;
        }
        else if (rowsComparison > 0)
        {
          return rowsComparison;
        }
        else
        {
          int freezeComparison;
          bool flag = @this.freezeHeaderEnabled;
          bool flag2 = obj.freezeHeaderEnabled;
          freezeComparison = (flag ? 1 : 0) - (flag2 ? 1 : 0);
          if (freezeComparison < 0)
          {
            return freezeComparison;
          }
          else if (freezeComparison > 0)
          {
            return freezeComparison;
          }
          else
          {
            int filterComparison;
            flag = @this.autoFilterEnabled;
            flag2 = obj.autoFilterEnabled;
            filterComparison = (flag ? 1 : 0) - (flag2 ? 1 : 0);
            // A negative filter result returns at once. A zero or positive result is passed on,
            // and CompareSheetLayout returns the positive one itself.
            if (filterComparison < 0)
            {
              return filterComparison;
            }
            else
            {
              return OoxmlWorkbookWriter.CompareSheetLayout(@this, obj, filterComparison, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// Compares the flag and layout fields with the comparer the caller supplies. The order is
    /// auto-filter, validation rules, landscape, paper size, then column widths. It is the tail of
    /// CompareSheetData.
    /// </summary>
    internal static int CompareSheetFlags(global::System.Collections.IComparer comp, OoxmlWorkbookWriter.XlSheet @this, OoxmlWorkbookWriter.XlSheet objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int filterComparison;
      bool flag = @this.autoFilterEnabled;
      bool flag2 = objTemp.autoFilterEnabled;
      filterComparison = (flag ? 1 : 0) - (flag2 ? 1 : 0);
      if (filterComparison < 0)
      {
        return filterComparison;
      }
      else if (filterComparison > 0)
      {
        return filterComparison;
      }
      else
      {
        int validationComparison;
        global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlValidation> validationRules = @this.validationRules;
        global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlValidation> validationRules2 = objTemp.validationRules;
        // Uses the supplied comparer, so custom element ordering reaches every validation rule,
        // unlike CompareSheetLayout, which uses the generic comparer.
        validationComparison = validationRules.CompareTo(validationRules2, comp);
        if (validationComparison < 0)
        {
          return validationComparison;
        }
        else if (validationComparison > 0)
        {
          return validationComparison;
        }
        else
        {
          flag = @this.landscapeEnabled;
          flag2 = objTemp.landscapeEnabled;
          int landscapeComparison = (flag ? 1 : 0) - (flag2 ? 1 : 0);
          if (landscapeComparison < 0)
          {
            return landscapeComparison;
          }
          else if (landscapeComparison > 0)
          {
            return landscapeComparison;
          }
          else
          {
            int paperComparison;
            int paperSizeCode = @this.paperSizeCode;
            int paperSizeCode2 = objTemp.paperSizeCode;
            paperComparison = ((paperSizeCode > paperSizeCode2) ? 1 : 0) - ((paperSizeCode < paperSizeCode2) ? 1 : 0);
            if (paperComparison < 0)
            {
              return paperComparison;
            }
            else if (paperComparison > 0)
            {
              return paperComparison;
            }
            else
            {
              return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<int, double>>(comp, @this.columnWidthMap, objTemp.columnWidthMap);
            }
          }
        }
      }
    }

    /// <summary>
    /// Orders sheets with a caller-supplied comparer. It checks Rows2, then header items, then data
    /// rows, then freeze-header, and then CompareSheetFlags covers the rest. Name2 is not compared,
    /// so a 0 result does not mean the names match.
    /// </summary>
    internal static int CompareSheetData(global::System.Collections.IComparer comp, OoxmlWorkbookWriter.XlSheet @this, OoxmlWorkbookWriter.XlSheet objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int rowsComparison;
      global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>> rows = @this.Rows2;
      global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>> rows2 = objTemp.Rows2;
      rowsComparison = rows.CompareTo(rows2, comp);
      if (rowsComparison < 0)
      {
        return rowsComparison;
      }
      else if (rowsComparison > 0)
      {
        return rowsComparison;
      }
      else
      {
        int headerComparison;
        global::Microsoft.FSharp.Collections.FSharpList<string> headerItems = @this.headerItems;
        global::Microsoft.FSharp.Collections.FSharpList<string> headerItems2 = objTemp.headerItems;
        headerComparison = headerItems.CompareTo(headerItems2, comp);
        if (headerComparison < 0)
        {
          return headerComparison;
        }
        else if (headerComparison > 0)
        {
          return headerComparison;
        }
        else
        {
          // The rows and rows2 locals are reused here for dataRows, after the Rows2 comparison
          // above has tied.
          rows = @this.dataRows;
          rows2 = objTemp.dataRows;
          int dataComparison = rows.CompareTo(rows2, comp);
          if (dataComparison < 0)
          {
            return dataComparison;
          }
          else if (dataComparison > 0)
          {
            return dataComparison;
          }
          else
          {
            int freezeComparison;
            bool freezeHeaderEnabled = @this.freezeHeaderEnabled;
            bool freezeHeaderEnabled2 = objTemp.freezeHeaderEnabled;
            freezeComparison = (freezeHeaderEnabled ? 1 : 0) - (freezeHeaderEnabled2 ? 1 : 0);
            if (freezeComparison < 0)
            {
              return freezeComparison;
            }
            else if (freezeComparison > 0)
            {
              return freezeComparison;
            }
            else
            {
              return OoxmlWorkbookWriter.CompareSheetFlags(comp, @this, objTemp, null);
            }
          }
        }
      }
    }

    /// <summary>
    /// Folds the hashes of ten fields into a single int, in the reverse of declaration order:
    /// column widths first, Name2 last. Each step computes hash = C + (fieldHash + (hash &lt;&lt;
    /// 6) + (hash &gt;&gt; 2)), where C is the fixed constant shown. C# arithmetic is unchecked by
    /// default, so the sums wrap around without throwing.
    /// </summary>
    internal static int HashSheet(global::System.Collections.IEqualityComparer comp, OoxmlWorkbookWriter.XlSheet @this, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int hash = 0;
      // The running hash starts at 0, so after this first step it is simply C + mapHash.
      hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<int, double>>(comp, @this.columnWidthMap) + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.paperSizeCode + (hash << 6) + (hash >> 2));
      // Bool fields contribute 1 or 0 in the same way the comparisons treat them.
      hash = -1640531527 + ((@this.landscapeEnabled ? 1 : 0) + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.validationRules.GetHashCode(comp) + (hash << 6) + (hash >> 2));
      hash = -1640531527 + ((@this.autoFilterEnabled ? 1 : 0) + (hash << 6) + (hash >> 2));
      hash = -1640531527 + ((@this.freezeHeaderEnabled ? 1 : 0) + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.dataRows.GetHashCode(comp) + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.headerItems.GetHashCode(comp) + (hash << 6) + (hash >> 2));
      hash = -1640531527 + (@this.Rows2.GetHashCode(comp) + (hash << 6) + (hash >> 2));
      // Name2 is hashed last, and a null name contributes 0.
      int seed = -1640531527;
      string name = @this.Name2;
      int nameHash;
      if (name == null)
      {
        nameHash = 0;
      }
      else
      {
        // Uses string.GetHashCode and not comp. On .NET Core that value is randomized per process,
        // so the sheet hash can differ from one run to the next.
        nameHash = ((object)name).GetHashCode();
      }
      hash = seed + (nameHash + (hash << 6) + (hash >> 2));
      return hash;
    }

    /// <summary>
    /// Checks equality with the supplied comparer. It tests header items, data rows, freeze-header,
    /// auto-filter, validation rules, landscape, paper size and column widths, and stops at the
    /// first mismatch. Name2 and Rows2 are not checked, so two sheets that differ only in those
    /// fields count as equal here.
    /// </summary>
    internal static bool EqualSheetsWithComparer(OoxmlWorkbookWriter.XlSheet @this, OoxmlWorkbookWriter.XlSheet obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      global::Microsoft.FSharp.Collections.FSharpList<string> headerItems = @this.headerItems;
      global::Microsoft.FSharp.Collections.FSharpList<string> headerItems2 = obj.headerItems;
      if (headerItems.Equals(headerItems2, comp))
      {
        global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>> dataRows = @this.dataRows;
        global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>> dataRows2 = obj.dataRows;
        if (dataRows.Equals(dataRows2, comp))
        {
          if (@this.freezeHeaderEnabled == obj.freezeHeaderEnabled)
          {
            if (@this.autoFilterEnabled == obj.autoFilterEnabled)
            {
              global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlValidation> validationRules = @this.validationRules;
              global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlValidation> validationRules2 = obj.validationRules;
              if (validationRules.Equals(validationRules2, comp))
              {
                if (@this.landscapeEnabled == obj.landscapeEnabled)
                {
                  if (@this.paperSizeCode == obj.paperSizeCode)
                  {
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<int, double>>(comp, @this.columnWidthMap, obj.columnWidthMap);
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
      return false;
    }

    /// <summary>
    /// Checks every field, starting with Name2. string.Equals is ordinal and case-sensitive, and
    /// two null names are equal. The lists and map are compared with F# equivalence-relation
    /// equality, so a NaN column width equals another NaN, unlike double ==.
    /// </summary>
    internal static bool EqualSheets(OoxmlWorkbookWriter.XlSheet @this, OoxmlWorkbookWriter.XlSheet obj, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      if (string.Equals(@this.Name2, obj.Name2))
      {
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>>>(@this.Rows2, obj.Rows2))
        {
          if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<string>>(@this.headerItems, obj.headerItems))
          {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>>>(@this.dataRows, obj.dataRows))
            {
              if (@this.freezeHeaderEnabled == obj.freezeHeaderEnabled)
              {
                if (@this.autoFilterEnabled == obj.autoFilterEnabled)
                {
                  if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlValidation>>(@this.validationRules, obj.validationRules))
                  {
                    if (@this.landscapeEnabled == obj.landscapeEnabled)
                    {
                      if (@this.paperSizeCode == obj.paperSizeCode)
                      {
                        // The column-width map is compared last, after all the cheaper scalar
                        // checks have passed.
                        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<int, double>>(@this.columnWidthMap, obj.columnWidthMap);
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
          return false;
        }
        return false;
      }
      return false;
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static XNamespace mainNs
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.MainNamespace;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static XNamespace relNs
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.RelationshipsNamespace;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static XNamespace packageRelNs
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.PackageRelationshipsNamespace;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static XNamespace contentTypesNs
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.ContentTypesNamespace;
      }
    }

    /// <summary>
    /// Base URI prefix for OOXML relationship types; a part-specific suffix is appended to it.
    /// </summary>
    internal static string relationshipType
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static CultureInfo inv
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.InvariantCulture;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static UTF8Encoding utf8
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.Utf8NoBom;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static DateTimeOffset archiveTimestamp
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.DefaultTimestamp;
      }
    }

    /// <summary>
    /// Limits on sheet-name length, row count and column count, matching Excel's own maximums.
    /// </summary>
    internal static int maxSheetNameLength
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return 31;
      }
    }

    internal static int excelMaxRows
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return 1048576;
      }
    }

    internal static int excelMaxColumns
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return 16384;
      }
    }

    /// <summary>
    /// Maximum literal length for an inline validation list.
    /// </summary>
    internal static int excelMaxListLiteral
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return 255;
      }
    }

    /// <summary>
    /// Lower and upper bounds for column widths.
    /// </summary>
    internal static double minColumnWidth
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return 10.0d;
      }
    }

    internal static double maxColumnWidth
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return 65.0d;
      }
    }

    /// <summary>
    /// Width weight for a wide character. CharacterWidth returns the same 1.8 as a literal.
    /// </summary>
    internal static double wideCharWidth
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return 1.8d;
      }
    }

    /// <summary>
    /// Converts a zero-based index to bijective base-26 letters by prepending one letter per step.
    /// Each step takes n % 26 as the letter and sets n to n / 26 - 1, and the loop ends when n goes
    /// negative. For example, 27 gives 'B' then n = 0, then 'A' then n = -1, so the result is "AB".
    /// 25 gives "Z", and 26 gives "AA".
    /// </summary>
    internal static string ToColumnLetters(int n, string acc)
    {
      while (true)
      {
        if (n < 0)
        {
          return acc;
        }
        int next = n / 26 - 1;
        char letter = (char)(65 + n % 26);
        acc = letter.ToString() + acc;
        n = next;
      }
    }

    /// <summary>
    /// Public entry point for column letters: 0 becomes "A". A negative index throws
    /// ArgumentException, and the error code is placed in the parameter-name slot.
    /// </summary>
    public static string columnName(int index)
    {
      if (index < 0)
      {
        throw new global::System.ArgumentException("Column index must be zero or positive", "EXPORT-E400_XLSX_COLUMN_INDEX");
      }
      return OoxmlWorkbookWriter.ToColumnLetters(index, "");
    }

    /// <summary>
    /// Tests one UTF-16 unit against the XML 1.0 character rules. Tab, LF and CR pass. Space
    /// through U+D7FF pass, and U+E000 through U+FFFD pass. Every surrogate unit fails, as do other
    /// control characters and U+FFFE and U+FFFF.
    /// </summary>
    internal static bool isXmlChar(char c)
    {
      switch (c)
      {
        case '\t':
        case '\n':
        case '\r':
          return true;
        default:
          if ((c >= ' ') && (c <= '\ud7ff'))
          {
            return true;
          }
          if (c >= '\ue000')
          {
            return c <= '\ufffd';
          }
          return false;
      }
    }

    internal static string xmlSafe(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return "";
      }
      global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder(value.Length);
      int index = 0;
      while (index < value.Length)
      {
        char c = value[index];
        // Pairs are checked before isXmlChar because isXmlChar rejects every surrogate unit on its
        // own.
        if (char.IsHighSurrogate(c) && ((index + 1) < value.Length) && char.IsLowSurrogate(value[index + 1]))
        {
          builder.Append(c).Append(value[index + 1]);
          index = index + 2;
        }
        else
        {
          if (OoxmlWorkbookWriter.isXmlChar(c))
          {
            builder.Append(c);
          }
          index++;
        }
      }
      return builder.ToString();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Regex escapedUnderscore
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.EscapedCharRegex;
      }
    }

    /// <summary>
    /// Cell text limit in characters, Excel's maximum for a single cell.
    /// </summary>
    internal static int excelMaxCellChars
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return 32767;
      }
    }

    /// <summary>
    /// Cuts value to at most maxLength UTF-16 units without splitting a surrogate pair. For
    /// example, if maxLength is 3 and value[2] is a high surrogate, only 2 units are returned. A
    /// null value throws on .Length, and a negative maxLength on a non-empty string makes Substring
    /// throw.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] {1, 1})]
    internal static string truncateSafe(string value, int maxLength)
    {
      if (value.Length <= maxLength)
      {
        return value;
      }
      if ((maxLength > 0) && char.IsHighSurrogate(value[maxLength - 1]))
      {
        return value.Substring(0, maxLength - 1);
      }
      return value.Substring(0, maxLength);
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static char[] sheetNameForbidden
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.InvalidSheetNameChars;
      }
    }

    /// <summary>
    /// Strips whitespace, then every leading and trailing apostrophe, then whitespace again. For
    /// example, "  ' 'Sales'' " becomes "Sales".
    /// </summary>
    internal static string tidySheetName(string value)
    {
      return value.Trim().Trim('\'').Trim();
    }

    /// <summary>
    /// Turns any input into a usable sheet name. xmlSafe removes invalid XML characters, and then
    /// control characters and the forbidden characters are replaced with '_'. For example,
    /// "Data\tSet" becomes "Data_Set". The name is trimmed, cut to 31 units and trimmed again. If
    /// it ends up empty, "Sheet" is returned. "History" in any casing becomes "History_".
    /// </summary>
    public static string sanitizeSheetName(string name)
    {
      char[] source = OoxmlWorkbookWriter.xmlSafe(name).ToCharArray();
      // The replacement array has the same length as source, so each character keeps its position.
      // Surrogate units are not control characters, so kept pairs stay whole.
      char[] replaced = new char[source.Length];
      for (int index = 0; index < replaced.Length; index++)
      {
        char c = source[index];
        bool forbidden = char.IsControl(c) || global::System.Array.IndexOf(OoxmlWorkbookWriter.sheetNameForbidden, c) >= 0;
        replaced[index] = forbidden ? '_' : c;
      }
      string text;
      string text2;
      string candidate = new string(replaced);
      // Trims before truncating so that leading spaces or apostrophes do not use up the 31 units.
      // The limit is the same value as maxSheetNameLength.
      text2 = OoxmlWorkbookWriter.truncateSafe(candidate.Trim().Trim('\'').Trim(), 31);
      // Trims a second time because cutting at 31 can leave a trailing space or apostrophe at the
      // new end.
      text = text2.Trim().Trim('\'').Trim();
      if (text.Length == 0)
      {
        return "Sheet";
      }
      if (string.Equals(text, "History", global::System.StringComparison.OrdinalIgnoreCase))
      {
        return "History_";
      }
      return text;
    }

    /// <summary>
    /// Creates one case-insensitive set for this call and hands it to SheetNameDeduplicator, which
    /// ListModule.Map applies to each name in list order. The set lives only for this call, so
    /// separate calls do not share it.
    /// </summary>
    internal static FSharpList<string> uniqueSheetNames(FSharpList<string> names)
    {
      HashSet<string> seen = new HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase);
      return ListModule.Map<string, string>(new OoxmlWorkbookWriter.SheetNameDeduplicator(seen), names);
    }

    /// <summary>
    /// Wraps a name in apostrophes and doubles any apostrophe inside it. For example, Bob's becomes
    /// 'Bob''s'.
    /// </summary>
    internal static string quoteSheetName(string name)
    {
      return "'" + name.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Tail of an XfSpec ordering that receives an earlier field's result as n. A positive n is
    /// returned as it is. Otherwise the comparison moves on to fill index, border index, horizontal
    /// alignment and then wrap, with false sorting before true.
    /// </summary>
    internal static int CompareXfSpecs(OoxmlWorkbookWriter.XfSpec @this, OoxmlWorkbookWriter.XfSpec obj, int n, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      if (n > 0)
      {
        return n;
      }
      int fillComparison;
      int fillIndex = @this.fillIndex;
      int fillIndex2 = obj.fillIndex;
      fillComparison = ((fillIndex > fillIndex2) ? 1 : 0) - ((fillIndex < fillIndex2) ? 1 : 0);
      if (fillComparison < 0)
      {
        return fillComparison;
      }
      else if (fillComparison > 0)
      {
        return fillComparison;
      }
      else
      {
        int borderIndex = @this.borderIndex;
        int borderIndex2 = obj.borderIndex;
        int borderComparison = ((borderIndex > borderIndex2) ? 1 : 0) - ((borderIndex < borderIndex2) ? 1 : 0);
        if (borderComparison < 0)
        {
          return borderComparison;
        }
        else if (borderComparison > 0)
        {
          return borderComparison;
        }
        else
        {
          // horizontalAlign is an F# option, and a null None sorts before any Some value.
          int alignComparison = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.horizontalAlign, obj.horizontalAlign);
          if (alignComparison < 0)
          {
            return alignComparison;
          }
          else if (alignComparison > 0)
          {
            return alignComparison;
          }
          else
          {
            bool wrapText = @this.wrapText;
            bool wrapText2 = obj.wrapText;
            return (wrapText ? 1 : 0) - (wrapText2 ? 1 : 0);
          }
        }
      }
    }

    /// <summary>
    /// Full XfSpec ordering with a caller-supplied comparer. It compares font, fill and border
    /// indexes, then horizontal alignment, then wrap, returning the first difference. The first
    /// constructor argument seen in xfOf does not take part in this ordering.
    /// </summary>
    internal static int CompareXfSpecsWithComparer(global::System.Collections.IComparer comp, OoxmlWorkbookWriter.XfSpec @this, OoxmlWorkbookWriter.XfSpec objTemp, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      int fontComparison;
      int fontIndex = @this.fontIndex;
      int fontIndex2 = objTemp.fontIndex;
      fontComparison = ((fontIndex > fontIndex2) ? 1 : 0) - ((fontIndex < fontIndex2) ? 1 : 0);
      if (fontComparison < 0)
      {
        return fontComparison;
      }
      else if (fontComparison > 0)
      {
        return fontComparison;
      }
      else
      {
        int fillIndex = @this.fillIndex;
        int fillIndex2 = objTemp.fillIndex;
        int fillComparison = ((fillIndex > fillIndex2) ? 1 : 0) - ((fillIndex < fillIndex2) ? 1 : 0);
        if (fillComparison < 0)
        {
          return fillComparison;
        }
        else if (fillComparison > 0)
        {
          return fillComparison;
        }
        else
        {
          int borderIndex = @this.borderIndex;
          int borderIndex2 = objTemp.borderIndex;
          int borderComparison = ((borderIndex > borderIndex2) ? 1 : 0) - ((borderIndex < borderIndex2) ? 1 : 0);
          if (borderComparison < 0)
          {
            return borderComparison;
          }
          else if (borderComparison > 0)
          {
            return borderComparison;
          }
          else
          {
            int alignComparison = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<string>>(comp, @this.horizontalAlign, objTemp.horizontalAlign);
            if (alignComparison < 0)
            {
              return alignComparison;
            }
            else if (alignComparison > 0)
            {
              return alignComparison;
            }
            else
            {
              bool wrapText = @this.wrapText;
              bool wrapText2 = objTemp.wrapText;
              return (wrapText ? 1 : 0) - (wrapText2 ? 1 : 0);
            }
          }
        }
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static FSharpList<OoxmlWorkbookWriter.XlStyle> styleOrder
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.StyleList;
      }
    }

    /// <summary>
    /// Maps each style's union tag 0 through 11 to the same number. Any other tag maps to 0, which
    /// is the same as tag 0.
    /// </summary>
    internal static int styleIndex(OoxmlWorkbookWriter.XlStyle style)
    {
      switch (style.Tag)
      {
        case 0:
          return 0;
        case 1:
          return 1;
        case 2:
          return 2;
        case 3:
          return 3;
        case 4:
          return 4;
        case 5:
          return 5;
        case 6:
          return 6;
        case 7:
          return 7;
        case 8:
          return 8;
        case 9:
          return 9;
        case 10:
          return 10;
        case 11:
          return 11;
        default:
          return 0;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static FSharpList<global::System.Tuple<int, string>> numberFormats
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.NumberFormats;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static FSharpList<string> fillColors
    {
      get
      {
        return global::AddressParsing.WorkbookConstants.FillColors;
      }
    }

    /// <summary>
    /// Builds the cell-format spec for each style tag. Tags 5, 6 and 7 are the only ones with a
    /// non-zero first argument, 164, 165 and 166. Tag 2 is the only spec with wrap set. The default
    /// case repeats tag 0 exactly.
    /// </summary>
    internal static OoxmlWorkbookWriter.XfSpec xfOf(OoxmlWorkbookWriter.XlStyle style)
    {
      switch (style.Tag)
      {
        case 0:
          return new OoxmlWorkbookWriter.XfSpec(0, 1, 0, 0, FSharpOption<string>.Some("left"), false);
        case 1:
          return new OoxmlWorkbookWriter.XfSpec(0, 0, 3, 1, FSharpOption<string>.Some("left"), false);
        case 2:
          return new OoxmlWorkbookWriter.XfSpec(0, 2, 2, 1, FSharpOption<string>.Some("center"), true);
        case 3:
          return new OoxmlWorkbookWriter.XfSpec(0, 0, 0, 1, null, false);
        case 4:
          return new OoxmlWorkbookWriter.XfSpec(0, 3, 0, 1, null, false);
        case 5:
          return new OoxmlWorkbookWriter.XfSpec(164, 0, 0, 1, null, false);
        case 6:
          return new OoxmlWorkbookWriter.XfSpec(165, 0, 0, 1, null, false);
        case 7:
          return new OoxmlWorkbookWriter.XfSpec(166, 0, 0, 1, null, false);
        case 8:
          return new OoxmlWorkbookWriter.XfSpec(0, 0, 4, 1, FSharpOption<string>.Some("center"), false);
        case 9:
          return new OoxmlWorkbookWriter.XfSpec(0, 0, 5, 1, FSharpOption<string>.Some("center"), false);
        case 10:
          return new OoxmlWorkbookWriter.XfSpec(0, 0, 6, 1, FSharpOption<string>.Some("center"), false);
        case 11:
          return new OoxmlWorkbookWriter.XfSpec(0, 0, 7, 1, null, false);
        default:
          return new OoxmlWorkbookWriter.XfSpec(0, 1, 0, 0, FSharpOption<string>.Some("left"), false);
      }
    }

    /// <summary>
    /// Builds a fill element with one patternFill child whose patternType attribute comes from
    /// kind. XAttribute turns that value into attribute text.
    /// </summary>
    internal static XElement CreatePatternFill<TKind>(TKind kind)
    {
      return new XElement(mainNs + "fill", new XElement(mainNs + "patternFill", new XAttribute("patternType", kind)));
    }

    /// <summary>
    /// Returns the shared FillElementFactory instance for TKind, so the same function object is
    /// reused for each call with a given type.
    /// </summary>
    internal static FSharpFunc<TKind, XElement> PatternFillFunction<TKind>()
    {
      return OoxmlWorkbookWriter.FillElementFactory<TKind>.Instance;
    }

    internal static XElement bordersXml()
    {
      // The sides are built once and used by both borders: they stay left, right, top, bottom, and
      // diagonal is added at the end, the order the schema expects for border children.
      FSharpList<string> sides = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("left", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("right", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("top", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("bottom", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
      // The first border has all five sides empty, written through EmptyBorderSideWriter. The second
      // has four thin sides plus an empty diagonal, and count must stay at 2 to match.
      XElement xElement = new XElement(mainNs + "border", ListModule.Map<string, XElement>(OoxmlWorkbookWriter.EmptyBorderSideWriter.Instance, global::Microsoft.FSharp.Core.Operators.op_Append<string>(sides, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("diagonal", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))));
      XElement xElement2 = new XElement(mainNs + "border", ListModule.Map<string, XElement>(OoxmlWorkbookWriter.ThinBorderSideWriter.Instance, sides), new XElement(mainNs + "diagonal"));
      // The borders list has index 0 for the empty border and index 1 for the thin one. Border
      // indexes in the format specs refer to these two positions.
      return new XElement(mainNs + "borders", new XAttribute("count", "2"), xElement, xElement2);
    }

    /// <summary>
    /// Reports whether a UTF-16 unit should be treated as double width. It checks the wide ranges
    /// one after another: U+1100–115F, U+2E80–A4CF, U+A960–A97F, U+AC00–D7FF, U+F900–FAFF,
    /// U+FE30–FE4F, U+FF00–FF60 and U+FFE0–FFE6. If none match, a high surrogate still counts as
    /// wide, so every character outside the basic plane is treated as wide.
    /// </summary>
    internal static bool isWide(char c)
    {
      bool flag;
      if ((c >= '\u1100') && (c <= '\u115f'))
      {
        flag = true;
      }
      else if (c >= '\u2e80')
      {
        flag = c <= '\ua4cf';
      }
      else
      {
        flag = false;
      }
      if (!flag)
      {
        bool flag2;
        if (c >= '\ua960')
        {
          flag2 = c <= '\ua97f';
        }
        else
        {
          flag2 = false;
        }
        if (!flag2)
        {
          bool flag3;
          if (c >= '\uac00')
          {
            flag3 = c <= '\ud7ff';
          }
          else
          {
            flag3 = false;
          }
          if (!flag3)
          {
            bool flag4;
            if (c >= '\uf900')
            {
              flag4 = c <= '\ufaff';
            }
            else
            {
              flag4 = false;
            }
            if (!flag4)
            {
              bool flag5;
              if (c >= '\ufe30')
              {
                flag5 = c <= '\ufe4f';
              }
              else
              {
                flag5 = false;
              }
              if (!flag5)
              {
                bool flag6;
                if (c >= '\uff00')
                {
                  flag6 = c <= '\uff60';
                }
                else
                {
                  flag6 = false;
                }
                if (!flag6)
                {
                  bool flag7;
                  if (c >= '\uffe0')
                  {
                    flag7 = c <= '\uffe6';
                  }
                  else
                  {
                    flag7 = false;
                  }
                  if (!flag7)
                  {
                    // This is reached only when every range test failed. The high-surrogate test
                    // is the last chance to return true.
                    return char.IsHighSurrogate(c);
                  }
                }
              }
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Estimates a character's display width. A low surrogate is 0, a wide unit is 1.8 and anything
    /// else is 1. A surrogate pair therefore totals 1.8 (1.8 + 0), and "A가" totals 1 + 1.8 = 2.8.
    /// </summary>
    internal static double CharacterWidth(char c)
    {
      if (char.IsLowSurrogate(c))
      {
        return 0.0d;
      }
      if (OoxmlWorkbookWriter.isWide(c))
      {
        return 1.8d;
      }
      return 1.0d;
    }
  }
}
