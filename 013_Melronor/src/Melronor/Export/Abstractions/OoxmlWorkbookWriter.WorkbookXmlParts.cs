/*
 * Turns an F# list of sheet descriptions into the bytes of a zipped XLSX package and supplies the
 * helpers that build it. build rejects an empty list, makes the sheet names unique and runs every
 * sheet through one SheetBuilder that shares a single SharedStrings table. It then serialises the
 * workbook, relationship, style, shared-string and worksheet parts and passes them to zipParts
 * with the content-types part first. styleOf, displayText and columnWidth read a cell's style and
 * rendered text and size columns, while XlStyle is a tag-based union whose field-less cases are
 * single shared instances.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.Abstractions {
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class OoxmlWorkbookWriter {
    /// <summary>
    /// Each XlCell case stores its style in a different tuple slot (Formula in its third, Blank in
    /// its only one). Any case not matched above is cast to Str, so an unexpected case throws
    /// InvalidCastException.
    /// </summary>
    internal static XlStyle styleOf(XlCell cell) {
      if (cell is XlCell.Num n) {
        return n.Item2;
      }
      if (cell is XlCell.Int i) {
        return i.Item2;
      }
      if (cell is XlCell.Bool b) {
        return b.Item2;
      }
      if (cell is XlCell.Formula f) {
        return f.Item3;
      }
      if (cell is XlCell.Blank blank) {
        return blank.Item;
      }
      return ((XlCell.Str)cell).Item2;
    }
    /// <summary>
    /// The text here feeds width estimation through textWidth. Num values get two decimals and
    /// group separators with the inv provider, so 1234.5 becomes "1,234.50", and NaN or infinity
    /// becomes "#NUM!". Int 1234567 becomes "1,234,567", and a formula without a cached value, like
    /// Blank, yields "".
    /// </summary>
    internal static string displayText(XlCell cell) {
      if (cell is XlCell.Str s) {
        return s.Item1;
      }
      if (cell is XlCell.Num d) {
        var value = d.Item1;
        if (double.IsFinite(value)) {
          return value.ToString("#,##0.00", inv);
        }
        return "#NUM!";
      }
      if (cell is XlCell.Int i) {
        var value = i.Item1;
        return value.ToString("#,##0", inv);
      }
      if (cell is XlCell.Bool b) {
        var value = b.Item1;
        if (value) {
          return "TRUE";
        }
        return "FALSE";
      }
      if (cell is XlCell.Formula f) {
        var cached = f.cachedValueOpt;
        // DefaultArg returns the fallback "" when the option is None.
        return Operators.DefaultArg<string>(cached, "");
      }
      return "";
    }
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static double columnWidth(XlSheet sheet, int column, double contentWidth) {
      var widthOpt = MapModule.TryFind<int, double>(column, sheet.columnWidthMap);
      if (widthOpt != null) {
        var fixedWidth = widthOpt;
        if (double.IsFinite(fixedWidth.Value)) {
          var width = fixedWidth.Value;
          return Math.Clamp(width, 1.0, 255.0);
        }
      }
      return Math.Clamp(Math.Round(contentWidth + 2, 2), 10.0, 65.0);
    }
    internal static XElement CreateValueElement(string text) {
      return ((XElement)new XElement(mainNs + ("v"), text));
    }
    /// <summary>
    /// cached must be Some, because F# represents None as null and reading Value then throws. The
    /// formula element is always added before the v element.
    /// </summary>
    internal static void AddFormulaCachedValue(XElement element, FSharpOption<string> cached, XElement formula, Unit unitVar) {
      var value = cached.Value;
      var raw = xmlSafe(value);
      var text = raw.Trim();
      // The text is trimmed before parsing, so " 3.50 " is stored as 3.5 with no type attribute.
      // "NaN" parses but fails IsFinite, so it falls through to the string branch.
      if (double.TryParse(text, NumberStyles.Float, inv, out var number) && double.IsFinite(number)) {
        element.Add(formula, CreateValueElement(number.ToString("R", inv)));
      }
      else if (string.Equals(text, "TRUE") || string.Equals(text, "FALSE")) {
        element.Add(new XAttribute(("t"), ("b")), formula, CreateValueElement(string.Equals(text, "TRUE") ? ("1") : ("0")));
      }
      else {
        // The untrimmed xmlSafe text is kept for string results.
        element.Add(new XAttribute(("t"), ("str")), formula, CreateValueElement(raw));
      }
    }
    /// <summary>
    /// Matches one to three capital letters followed by a row of one to seven digits that does not
    /// start with 0. The pattern has no anchors.
    /// </summary>
    internal static string cellReference { [DebuggerNonUserCode]get; } = ((@"[A-Z]{1,3}[1-9][0-9]{0,6}"));
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static string rangeToken => AddressParsing.WorkbookConstants.CellRangePattern;
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex validationRange => AddressParsing.WorkbookConstants.RangeListRegex;
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static Regex cellReferences => AddressParsing.WorkbookConstants.CellReferenceRegex;
    /// <summary>
    /// Folds the letters left to right with ColumnLetterAccumulator from a seed of 0, so an empty
    /// string yields 0.
    /// </summary>
    internal static int columnIndex(string letters) {
      return SeqModule.Fold<char, int>(ColumnLetterAccumulator.Instance, 0, letters);
    }
    /// <summary>
    /// Never returns. The generic result lets callers use it where a value is expected, and the
    /// error code is passed as the exception's parameter name.
    /// </summary>
    internal static T ThrowInvalidValidationRange<T>(string sheetName, XlValidation validation, Unit unitVar0) {
      var message = $"Sheet '{sheetName}' validation range '{validation.rangeAddress}' is not an A1 range inside A1:XFD1048576";
      throw new ArgumentException(message, ("EXPORT-E422_XLSX_INVALID_RANGE"));
    }
    /// <summary>
    /// The loop stops at the node whose TailOrNull is null, which is the empty list at the end, so
    /// every cell is visited. widths must be at least as long as the row, or indexing throws.
    /// </summary>
    internal static void UpdateColumnWidths(double[] widths, FSharpList<XlCell> row) {
      var index = 0;
      var current = row;
      var next = current.TailOrNull;
      while (next != null) {
        var cell = current.HeadOrDefault;
        var i = index;
        widths[i] = Math.Max(widths[i], textWidth(displayText(cell)));
        ++index;
        current = next;
        next = current.TailOrNull;
      }
    }
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static XElement workbookXml(FSharpList<string> names, FSharpList<BuiltSheet> built) {
      // Each name is mapped with its zero-based position through CellElementBuilder.
      var sheets = (XElement)new XElement(mainNs + ("sheets"), ListModule.MapIndexed<string, XElement>(CellElementBuilder.CellElementInstance, names));
      // List.Zip throws if names and built differ in length. Each pair with its index may yield
      // several defined-name elements, which are then flattened.
      var defined = ListModule.Concat<XElement>(ListModule.MapIndexed<Tuple<string, BuiltSheet>, FSharpList<XElement>>(DefinedNamesBuilder.Instance, ListModule.Zip<string, BuiltSheet>(names, built)));
      // activeTab 0 opens the workbook on the first sheet.
      var workbook = new XElement(mainNs + ("workbook"), new XAttribute(XNamespace.Xmlns + ("r"), relNs.NamespaceName), new XElement(mainNs + ("bookViews"), new XElement(mainNs + ("workbookView"), new XAttribute(("activeTab"), ("0")))), sheets);
      // A non-null tail means the list is not empty. An empty definedNames element is never
      // written.
      if (defined.TailOrNull != null) {
        workbook.Add(new XElement(mainNs + ("definedNames"), defined));
      }
      // fullCalcOnLoad is only requested when some built sheet matches HasFormulaCellsPredicate.
      // Otherwise no calcPr element is written.
      if (ListModule.Exists<BuiltSheet>(HasFormulaCellsPredicate.Instance, built)) {
        workbook.Add(new XElement(mainNs + ("calcPr"), new XAttribute(("fullCalcOnLoad"), ("1"))));
      }
      return workbook;
    }
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static XElement relationship(string id, string kind, string target) {
      // kind becomes the last path segment of the relationship type URI, for example
      // "officeDocument".
      return new XElement(packageRelNs + ("Relationship"), new XAttribute(("Id"), id), new XAttribute(("Type"), $"http://schemas.openxmlformats.org/officeDocument/2006/relationships/{kind}"), new XAttribute(("Target"), target));
    }
    internal static XElement rootRels() {
      // The package root has only one relationship, rId1, which points at xl/workbook.xml.
      return new XElement(packageRelNs + ("Relationships"), relationship("rId1", "officeDocument", "xl/workbook.xml"));
    }
    internal static XElement CreateOverride(string name, string kind) {
      return new XElement(contentTypesNs + ("Override"), new XAttribute(("PartName"), name), new XAttribute(("ContentType"), kind));
    }
    /// <summary>
    /// Defaults cover the rels and xml extensions. Overrides are listed for the workbook, styles
    /// and shared-strings parts, and then one per worksheet numbered from 1, so a sheetCount of 2
    /// adds sheet1.xml and sheet2.xml, while 0 adds none.
    /// </summary>
    internal static XElement contentTypesXml(int sheetCount) {
      var xmlNs = contentTypesNs;
      var t = xmlNs + (("Types"));
      var child = new XElement(xmlNs + (("Default")), new XAttribute(("Extension"), ("rels")), new XAttribute(("ContentType"), ("application/vnd.openxmlformats-package.relationships+xml")));
      var child2 = new XElement(xmlNs + (("Default")), new XAttribute(("Extension"), ("xml")), new XAttribute(("ContentType"), ("application/xml")));
      var child3 = CreateOverride("/xl/workbook.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml." + ("sheet.main+xml"));
      var child4 = CreateOverride("/xl/styles.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml." + ("styles+xml"));
      var child5 = CreateOverride("/xl/sharedStrings.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml." + ("sharedStrings+xml"));
      var sheetOverrides = default(ListCollector<XElement>);
      for (var idx = 1; idx <= sheetCount; idx++) {
        sheetOverrides.Add(CreateOverride($"/xl/worksheets/sheet{idx}.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml." + ("worksheet+xml")));
      }
      return new XElement(t, child, child2, child3, child4, child5, sheetOverrides.Close());
    }
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static XlSheet sheet(string name, FSharpList<string> headers, FSharpList<FSharpList<XlCell>> rows) {
      return new XlSheet(name, FSharpList<FSharpList<XlCell>>.Empty, headers, rows, true, true, FSharpList<XlValidation>.Empty, true, 9, MapModule.Empty<int, double>());
    }
    public static byte[] build(FSharpList<XlSheet> sheets) {
        // An empty F# list has a null tail, so this rejects a workbook with no sheets.
        if (sheets.TailOrNull == null) {
          throw new ArgumentException(("A workbook needs at least one sheet"), ("EXPORT-E400_XLSX_EMPTY_WORKBOOK"));
        }
        var names = uniqueSheetNames(ListModule.Map<XlSheet, string>(SheetNameSelector.Instance, sheets));
        var sharedStrings = new SharedStrings();
        // builtSheets is computed on this line before the parts list below, so the shared-string
        // table is complete when sharedStringsXml serialises it.
        var builtSheets = ListModule.MapIndexed<Tuple<string, XlSheet>, BuiltSheet>(new SheetBuilder(sharedStrings), ListModule.Zip<string, XlSheet>(names, sheets));
        // The fixed parts and the per-sheet parts are combined and sorted with
        // OrdinalKeyComparerFactory. The sheet count comes from sheets.Length, the same count
        // contentTypesXml uses.
        var parts = ListModule.SortWith<Tuple<string, byte[]>>(OrdinalKeyComparerFactory.Instance, ListModule.Append<Tuple<string, byte[]>>(FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("_rels/.rels", xmlBytes(rootRels())), FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("xl/workbook.xml", xmlBytes(workbookXml(names, builtSheets))), FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("xl/_rels/workbook.xml.rels", xmlBytes(workbookRels(sheets.Length))), FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("xl/styles.xml", xmlBytes(stylesXml())), FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("xl/sharedStrings.xml", xmlBytes(sharedStringsXml(sharedStrings))), FSharpList<Tuple<string, byte[]>>.Empty))))), ListModule.MapIndexed<BuiltSheet, Tuple<string, byte[]>>(WorksheetPartFactory.Instance, builtSheets)));
        // [Content_Types].xml is added to the front after sorting, so it is always the first entry
        // handed to zipParts.
        return zipParts(FSharpList<Tuple<string, byte[]>>.Cons(Tuple.Create("[Content_Types].xml", xmlBytes(contentTypesXml(sheets.Length))), parts));
    }
    static OoxmlWorkbookWriter() {
      // Resets the shared counter to 0 when this type is first initialised.
      AddressParsing.WorkbookConstants.Counter = 0;
      _ = AddressParsing.WorkbookConstants.Counter;
    }
    [CompilationMapping(SourceConstructFlags.SumType)]
    [Serializable, StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public sealed partial class XlStyle : IEquatable<XlStyle>, IStructuralEquatable, IComparable<XlStyle>, IComparable, IStructuralComparable {
      /// <summary>
      /// The case number, 0 to 11, which Tag-based checks such as IsTitleBanner compare against.
      /// </summary>
      internal readonly int _tag;
      /// <summary>
      /// No case carries data, so each case is one preallocated instance that every caller receives
      /// from the matching static property.
      /// </summary>
      internal static readonly XlStyle _unique_TitleBanner = new XlStyle(0);
      internal static readonly XlStyle _unique_SectionHeader = new XlStyle(1);
      internal static readonly XlStyle _unique_TableHeader = new XlStyle(2);
      internal static readonly XlStyle _unique_BodyText = new XlStyle(3);
      internal static readonly XlStyle _unique_BodyMono = new XlStyle(4);
      internal static readonly XlStyle _unique_BodyInt = new XlStyle(5);
      internal static readonly XlStyle _unique_BodyDecimal2 = new XlStyle(6);
      internal static readonly XlStyle _unique_BodyPercent = new XlStyle(7);
      internal static readonly XlStyle _unique_StatusGood = new XlStyle(8);
      internal static readonly XlStyle _unique_StatusWarn = new XlStyle(9);
      internal static readonly XlStyle _unique_StatusBad = new XlStyle(10);
      internal static readonly XlStyle _unique_InputEditable = new XlStyle(11);
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(OoxmlWorkbookWriter.XlStyle))]
      [DebuggerNonUserCode]
      internal XlStyle(int _tag) {
        this._tag = _tag;
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XlStyle TitleBanner {
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        get { return _unique_TitleBanner; }
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsTitleBanner {
        [DebuggerNonUserCode]
        get { return Tag == OoxmlWorkbookWriter.XlStyle.Tags.TitleBanner; }
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XlStyle SectionHeader {
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        get { return _unique_SectionHeader; }
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsSectionHeader {
        [DebuggerNonUserCode]
        get { return Tag == OoxmlWorkbookWriter.XlStyle.Tags.SectionHeader; }
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XlStyle TableHeader {
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        get { return _unique_TableHeader; }
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsTableHeader {
        [DebuggerNonUserCode]
        get { return Tag == OoxmlWorkbookWriter.XlStyle.Tags.TableHeader; }
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public static XlStyle BodyText {
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        get { return _unique_BodyText; }
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsBodyText {
        [DebuggerNonUserCode]
        get { return Tag == OoxmlWorkbookWriter.XlStyle.Tags.BodyText; }
      }
    }
  }
}
