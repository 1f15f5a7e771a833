/*
 * Provides equality, hashing and text output for BuiltSheet, which holds a sheet's XElement with
 * an int header row, two flags and an optional pair of strings. It also defines small F# function
 * objects used by the workbook writer. Stateless ones, such as the header-cell builder, the
 * row-length fold step, the cell predicates and the cell-element builder, each keep one shared
 * instance created in a static constructor. Currying wrappers apply one argument of a
 * multi-argument function and wrap what is left in the next layer, down to a last layer that
 * forwards the final int. No wrapper builds a string itself; each string comes from the innermost
 * wrapped function.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Xml.Linq;

namespace Melronor.Export.Abstractions
{
  public static partial class OoxmlWorkbookWriter
  {
    internal sealed partial class BuiltSheet : IEquatable<OoxmlWorkbookWriter.BuiltSheet>, global::System.Collections.IStructuralEquatable
    {
      /// <summary>
      /// Returns the formula flag given to the constructor. The mapping attribute puts it at index
      /// 3 in the F# field order, and F# reflection and structured printing follow that order.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      internal bool HasFormula
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.hasFormulaCells;
        }
      }

      /// <summary>
      /// Returns the optional pair of strings given as the filter argument, or None if none was
      /// passed. Equality and hashing treat it structurally, so two sheets with equal string pairs
      /// match on this field even when they hold different tuple objects.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      internal global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> Filter
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.filterRange;
        }
      }

      /// <summary>
      /// The DynamicDependency attribute keeps every public and non-public field and property of
      /// BuiltSheet when the assembly is trimmed, because the "%+A" printing in ToString reads them
      /// through reflection. Arguments are stored without checks, so null XML or a None filter is
      /// accepted.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(OoxmlWorkbookWriter.BuiltSheet))]
      internal BuiltSheet(global::System.Xml.Linq.XElement xml, int headerRow, bool hasHeaders, bool hasFormula, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> filter)
      {
        // The element is stored by reference. Later edits to that XElement therefore show up in
        // this sheet's printing, equality and hash.
        this.sheetXml = xml;
        this.headerRow = headerRow;
        this.hasHeaders = hasHeaders;
        this.hasFormulaCells = hasFormula;
        this.filterRange = filter;
      }

      /// <summary>
      /// Formats the object with F#'s structured "%+A" printer, which lists each field with its
      /// name. This relies on the reflection metadata that the constructor's attribute keeps.
      /// </summary>
      public override string ToString()
      {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<OoxmlWorkbookWriter.BuiltSheet, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<OoxmlWorkbookWriter.BuiltSheet, string>, global::Microsoft.FSharp.Core.Unit, string, string, OoxmlWorkbookWriter.BuiltSheet>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Folds the five field hashes in reverse field order: filter first, then formula flag,
      /// header flag, header row and XML last. Each step sets hash to the constant plus the field's
      /// hash plus (hash &lt;&lt; 6) plus (hash &gt;&gt; 2). Starting from 0, the first step gives
      /// the constant plus the filter hash. The comparer goes to the filter and XML hashes, so
      /// nested values are hashed the same way the comparer overload of Equals compares them.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int hash = 0;
          hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>>>(comp, this.filterRange) + ((hash << 6) + (hash >> 2)));
          // Each bool adds exactly 1 when true and 0 when false. Changing only the formula flag
          // therefore shifts this step by one before the later shifts mix it further.
          hash = -1640531527 + ((this.hasFormulaCells ? 1 : 0) + ((hash << 6) + (hash >> 2)));
          hash = -1640531527 + ((this.hasHeaders ? 1 : 0) + ((hash << 6) + (hash >> 2)));
          // The header row is added as its plain int value, with no separate hashing step.
          hash = -1640531527 + (this.headerRow + ((hash << 6) + (hash >> 2)));
          // The XML is mixed in last, through the same comparer, so it has the least shifting
          // applied before the value is returned.
          hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Xml.Linq.XElement>(comp, this.sheetXml) + ((hash << 6) + (hash >> 2)));
          return hash;
        }
        else
          return 0;
      }

      /// <summary>
      /// Hashes with F#'s generic equality comparer. Code that calls the parameterless GetHashCode
      /// gets the same fields mixed in the same way as the comparer overload.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares the fields in order: XML, header row, header flag, formula flag, then filter. It
      /// returns false at the first mismatch, so unequal XML ends the check before the cheaper int
      /// and bool tests run. A null argument gives false. The comparer is passed into the XML and
      /// filter comparisons so nested values follow the caller's rules.
      /// </summary>
      internal bool Equals(OoxmlWorkbookWriter.BuiltSheet obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Xml.Linq.XElement>(comp, this.sheetXml, obj.sheetXml))
            {
              if (this.headerRow == obj.headerRow)
              {
                if (this.hasHeaders == obj.hasHeaders)
                {
                  if (this.hasFormulaCells == obj.hasFormulaCells)
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>>>(comp, this.filterRange, obj.filterRange);
                  
                  else
                    return false;
                }
                else
                  return false;
              }
              else
                return false;
            }
            else
              return false;
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Entry point for IStructuralEquatable. An argument that is not a BuiltSheet, null included,
      /// gives false before any field is read. Otherwise the work goes to the typed comparer
      /// overload.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        OoxmlWorkbookWriter.BuiltSheet builtSheet = obj as OoxmlWorkbookWriter.BuiltSheet;
        if (builtSheet != null)
          return this.Equals(builtSheet, comp);
        
        else
          return false;
      }

      /// <summary>
      /// Implements IEquatable with the same field order and early exits as the comparer overload.
      /// It uses F#'s ER equality intrinsics instead of a caller comparer, which is the mode behind
      /// F#'s '=' operator.
      /// </summary>
      public bool Equals(OoxmlWorkbookWriter.BuiltSheet obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Xml.Linq.XElement>(this.sheetXml, obj.sheetXml))
            {
              if (this.headerRow == obj.headerRow)
              {
                if (this.hasHeaders == obj.hasHeaders)
                {
                  if (this.hasFormulaCells == obj.hasFormulaCells)
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>>>(this.filterRange, obj.filterRange);
                  
                  else
                    return false;
                }
                else
                  return false;
              }
              else
                return false;
            }
            else
              return false;
          }
          else
            return false;
        }
        else
          return obj == null;
      }

      /// <summary>
      /// Overrides Object.Equals: a BuiltSheet argument goes to the typed Equals, and null or any
      /// other type gives false.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        OoxmlWorkbookWriter.BuiltSheet builtSheet = obj as OoxmlWorkbookWriter.BuiltSheet;
        if (builtSheet != null)
          return this.Equals(builtSheet);
        
        else
          return false;
      }
    }


    /// <summary>
    /// Last layer of a string-then-int function. It holds the function left over after the string
    /// was applied and passes each int to it unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringMapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      /// <summary>
      /// Holds the remaining function. It is public and hidden from the debugger, and Invoke calls
      /// it with no null check.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntStringMapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.innerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Applies its two-argument function to the string right away, then wraps the int function it
    /// gets back in IntStringMapper. For a function f, calling Invoke("A") and then passing 5 gives
    /// exactly f "A" 5.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToIntStringMapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> outerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringToIntStringMapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> outerFunc)
      {
        this.outerFunc = outerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        // The outer function runs here, when the string arrives. Any work or exception from that
        // first application happens now, not when the int is supplied later.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> func = this.outerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.IntStringMapper(func);
      }
    }

    /// <summary>
    /// Turns a header string into a string cell with the TableHeader style. It holds no state, so
    /// every caller can share HeaderCellInstance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class HeaderCellFactory : global::Microsoft.FSharp.Core.FSharpFunc<string, OoxmlWorkbookWriter.XlCell>
    {
      internal static readonly OoxmlWorkbookWriter.HeaderCellFactory HeaderCellInstance;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal HeaderCellFactory()
      {
      }

      public override OoxmlWorkbookWriter.XlCell Invoke(string header)
      {
        // The header text goes into the cell unchanged, so empty or null strings reach the cell as
        // given.
        return OoxmlWorkbookWriter.XlCell.NewStr(header, OoxmlWorkbookWriter.XlStyle.TableHeader);
      }

      /// <summary>
      /// Runs once before the type is first used, so HeaderCellInstance is already set when any
      /// caller reads it.
      /// </summary>
      static HeaderCellFactory()
      {
        OoxmlWorkbookWriter.HeaderCellFactory.HeaderCellInstance = new OoxmlWorkbookWriter.HeaderCellFactory();
      }
    }

    /// <summary>
    /// Fold step that finds the widest row: it returns the larger of the running value and the
    /// row's cell count. Folding from 0 over rows of 3, 5 and 2 cells gives 3, then 5, then stays
    /// at 5. With no rows the seed comes back unchanged. Its two-argument optimized form lets a
    /// fold pass both values in one call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MaxRowLengthFolder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>, int>
    {
      internal static readonly OoxmlWorkbookWriter.MaxRowLengthFolder MaxRowLengthInstance;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MaxRowLengthFolder()
      {
      }

      public override int Invoke(int acc, global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell> row)
      {
        // Length on an F# list walks the whole list, so each row costs time in proportion to its
        // cell count.
        int length = row.Length;
        // On a tie the accumulator is returned, which is the same number as the row length.
        if (acc < length)
          return length;
        
        else
          return acc;
      }

      /// <summary>
      /// Creates the one shared instance; the fold step has no fields, so sharing it between calls
      /// is harmless.
      /// </summary>
      static MaxRowLengthFolder()
      {
        OoxmlWorkbookWriter.MaxRowLengthFolder.MaxRowLengthInstance = new OoxmlWorkbookWriter.MaxRowLengthFolder();
      }
    }

    /// <summary>
    /// Innermost layer of the string-int-int chain that SheetRefFactory starts. It forwards the
    /// final int to the function left after the first two arguments.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ColumnNameFormatter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ColumnNameFormatter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.innerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the first int to the function left after the string. The resulting int function is
    /// wrapped in ColumnNameFormatter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ColumnNamePartial : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ColumnNamePartial(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        // The second application runs here, so any work it does happens before the last int is
        // known.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> func = this.innerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.ColumnNameFormatter(func);
      }
    }

    /// <summary>
    /// Entry layer of a curried string → int → int → string function. Applying the string gives
    /// ColumnNamePartial, applying an int to that gives ColumnNameFormatter, and the last int
    /// reaches the original function. For a function g, the calls Invoke("S"), then 2, then 7
    /// return g "S" 2 7.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SheetRefFactory : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SheetRefFactory(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc)
      {
        this.outerFunc = outerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> func = this.outerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.ColumnNamePartial(func);
      }
    }

    /// <summary>
    /// Final layer of the chain that SheetRefPartial starts. It passes the last int straight
    /// through.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RowNameFormatter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RowNameFormatter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.innerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the middle int and wraps the remaining int function in RowNameFormatter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RowNamePartial : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RowNamePartial(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> func = this.innerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.RowNameFormatter(func);
      }
    }

    /// <summary>
    /// Same signature and steps as SheetRefFactory, but the layers it builds are RowNamePartial and
    /// then RowNameFormatter. For a function g, Invoke("S"), then 3, then 4 return g "S" 3 4.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SheetRefPartial : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SheetRefPartial(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc)
      {
        this.outerFunc = outerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> func = this.outerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.RowNamePartial(func);
      }
    }

    /// <summary>
    /// Returns true for a cell whose style, as given by styleOf, equals XlStyle.TitleBanner. The
    /// single instance is shared because the predicate holds no state.
    /// </summary>
    [global::System.Serializable]
    internal sealed class TitleBannerPredicate : global::Microsoft.FSharp.Core.FSharpFunc<OoxmlWorkbookWriter.XlCell, bool>
    {
      internal static readonly OoxmlWorkbookWriter.TitleBannerPredicate TitleBannerInstance;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TitleBannerPredicate()
      {
      }

      public override bool Invoke(OoxmlWorkbookWriter.XlCell cell)
      {
        OoxmlWorkbookWriter.XlStyle style = OoxmlWorkbookWriter.styleOf(cell);
        
        OoxmlWorkbookWriter.XlStyle titleBanner = OoxmlWorkbookWriter.XlStyle.TitleBanner;
        
        // Compares through the structural comparer, so the two XlStyle values match by content
        // rather than by reference.
        return style.Equals(titleBanner, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }

      static TitleBannerPredicate()
      {
        OoxmlWorkbookWriter.TitleBannerPredicate.TitleBannerInstance = new OoxmlWorkbookWriter.TitleBannerPredicate();
      }
    }

    /// <summary>
    /// Last layer of the string-then-int chain started by NamePrefixFactory. It forwards the int
    /// unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CellNameFormatter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CellNameFormatter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.innerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the string to its two-argument function and wraps the int function it gets back in
    /// CellNameFormatter. For a function f, Invoke("B") followed by 9 gives f "B" 9.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NamePrefixFactory : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> outerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NamePrefixFactory(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> outerFunc)
      {
        this.outerFunc = outerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> func = this.outerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.CellNameFormatter(func);
      }
    }

    /// <summary>
    /// Innermost layer of the int → string → int chain started by IndexedNamePartial. It forwards
    /// the final int.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RefNameFormatter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RefNameFormatter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.innerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Middle layer: applies the string and wraps the remaining int function in RefNameFormatter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NamePrefixPartial : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NamePrefixPartial(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> func = this.innerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.RefNameFormatter(func);
      }
    }

    /// <summary>
    /// Entry layer of a curried int → string → int → string function. The first int is applied
    /// here, and the result is wrapped in NamePrefixPartial and then RefNameFormatter. For a
    /// function h, Invoke(1), then "x", then 4 return h 1 "x" 4.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedNamePartial : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IndexedNamePartial(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc)
      {
        this.outerFunc = outerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> func = this.outerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.NamePrefixPartial(func);
      }
    }

    /// <summary>
    /// Last layer of the chain started by IndexedAddressPartial. It passes the final int to the
    /// remaining function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AddressFormatter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AddressFormatter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.innerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the string to what is left after the first int and wraps the result in
    /// AddressFormatter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AddressPartial : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal AddressPartial(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> func = this.innerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.AddressFormatter(func);
      }
    }

    /// <summary>
    /// Same shape as IndexedNamePartial: int first, then string, then int. It builds AddressPartial
    /// and then AddressFormatter, so Invoke(2), then "y", then 6 on a function h gives h 2 "y" 6.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedAddressPartial : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IndexedAddressPartial(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc)
      {
        this.outerFunc = outerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> func = this.outerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.AddressPartial(func);
      }
    }

    /// <summary>
    /// Carries one sheet name so that a sequence of XlValidation values can be mapped to XML one at
    /// a time. Each call passes that name and the current validation to validationXml.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ValidationXmlMapper : global::Microsoft.FSharp.Core.FSharpFunc<OoxmlWorkbookWriter.XlValidation, XElement>
    {
      /// <summary>
      /// Public mutable field. It is set in the constructor and read on every Invoke, so changing
      /// it changes the name used by later calls.
      /// </summary>
      public string sheetName;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ValidationXmlMapper(string sheetName)
      {
        this.sheetName = sheetName;
      }

      public override XElement Invoke(OoxmlWorkbookWriter.XlValidation validation)
      {
        return OoxmlWorkbookWriter.validationXml(this.sheetName, validation);
      }
    }

    /// <summary>
    /// Returns true only for cells whose union Tag is 4, and false for every other case. It is
    /// stateless and shared through CellTagInstance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CellTagPredicate : global::Microsoft.FSharp.Core.FSharpFunc<OoxmlWorkbookWriter.XlCell, bool>
    {
      internal static readonly OoxmlWorkbookWriter.CellTagPredicate CellTagInstance;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CellTagPredicate()
      {
      }

      public override bool Invoke(OoxmlWorkbookWriter.XlCell cell)
      {
        if (cell.Tag == 4)
        {
          return true;
        }
        else
          return false;
      }

      static CellTagPredicate()
      {
        OoxmlWorkbookWriter.CellTagPredicate.CellTagInstance = new OoxmlWorkbookWriter.CellTagPredicate();
      }
    }

    /// <summary>
    /// Returns true when at least one cell in the list satisfies the stored predicate.
    /// ListModule.Exists stops at the first match and returns false for an empty list.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ListContainsPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell>, bool>
    {
      /// <summary>
      /// The cell test applied to each element, for example one of the shared predicate instances.
      /// Invoke uses it as given.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<OoxmlWorkbookWriter.XlCell, bool> predicate;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ListContainsPredicate(global::Microsoft.FSharp.Core.FSharpFunc<OoxmlWorkbookWriter.XlCell, bool> predicate)
      {
        this.predicate = predicate;
      }

      public override bool Invoke(global::Microsoft.FSharp.Collections.FSharpList<OoxmlWorkbookWriter.XlCell> list)
      {
        return global::Microsoft.FSharp.Collections.ListModule.Exists<OoxmlWorkbookWriter.XlCell>(this.predicate, list);
      }
    }

    [global::System.Serializable]
    internal sealed partial class CellElementBuilder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, XElement>
    {
      /// <summary>
      /// Shared instance of a two-argument (int, string) → XElement function. Its optimized base
      /// class lets callers pass both arguments in one call, and the type has no fields, so one
      /// instance serves all uses.
      /// </summary>
      internal static readonly OoxmlWorkbookWriter.CellElementBuilder CellElementInstance;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CellElementBuilder()
      {
      }

      /// <summary>
      /// Runs once before the type is first used, so CellElementInstance is set before any reader
      /// sees it.
      /// </summary>
      static CellElementBuilder()
      {
        OoxmlWorkbookWriter.CellElementBuilder.CellElementInstance = new OoxmlWorkbookWriter.CellElementBuilder();
      }
    }

    /// <summary>
    /// Final layer of the string-int-int chain started by SheetNamePartial. It forwards the last
    /// int to the remaining function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RangeFormatter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RangeFormatter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.innerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Applies the first int to the function left after the string and wraps the rest in
    /// RangeFormatter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RangeNamePartial : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RangeNamePartial(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
      {
        this.innerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> func = this.innerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.RangeFormatter(func);
      }
    }

    /// <summary>
    /// Entry layer of a curried string → int → int → string function, built like SheetRefFactory
    /// but with RangeNamePartial and RangeFormatter as its layers. For a function g,
    /// Invoke("Data"), then 1, then 10 return g "Data" 1 10, and each application runs as soon as
    /// its argument arrives.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SheetNamePartial : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SheetNamePartial(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> outerFunc)
      {
        this.outerFunc = outerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> func = this.outerFunc.Invoke(value);
        
        return new OoxmlWorkbookWriter.RangeNamePartial(func);
      }
    }
  }
}
