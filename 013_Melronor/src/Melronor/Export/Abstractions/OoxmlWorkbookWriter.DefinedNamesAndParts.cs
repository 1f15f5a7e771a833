/*
 * Supplies the small function objects that the workbook writer hands to F# list operations while
 * building a spreadsheet package: sheet-scoped defined names for filter and print-title ranges,
 * shared-string items, sheet-name selection, per-sheet building against one shared string table,
 * ordinal ordering of package parts by path, and numbered worksheet parts. The ones that hold no
 * state are each reached through a static Instance, while SheetBuilder and OrdinalKeyComparer
 * carry a captured value. A second static class holds the XML namespaces, encoding, regular
 * expressions, style list, number formats and fill colours that writing relies on.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Export.Abstractions
{
    public static partial class OoxmlWorkbookWriter
    {

        /// <summary>
        /// Maps a sheet's zero-based index and its (name, built sheet) pair to the definedName
        /// elements for that sheet, passing the index as the local sheet scope so each name belongs
        /// to one sheet.
        /// </summary>
        [Serializable]
        internal sealed class DefinedNamesBuilder : OptimizedClosures.FSharpFunc<int, Tuple<string, BuiltSheet>, FSharpList<XElement>>
        {
            [DebuggerNonUserCode]
            internal DefinedNamesBuilder()
            {
            }

            /// <summary>
            /// Yields zero, one or two elements, always in the same order: the filter range first,
            /// then the print titles, so a sheet with both gets a two-element list.
            /// </summary>
            public override FSharpList<XElement> Invoke(int i, Tuple<string, BuiltSheet> tupledArg)
            {
                string item = tupledArg.Item1;
                BuiltSheet item2 = tupledArg.Item2;
                ListCollector<XElement> listCollector = default(ListCollector<XElement>);
                // A null option means the sheet has no filter; only the second string of the tuple
                // is used as the range and the first is ignored here.
                FSharpOption<Tuple<string, string>> filterRange = item2.filterRange;
                if (filterRange != null)
                {
                    FSharpOption<Tuple<string, string>> fSharpOption = filterRange;
                    string item3 = fSharpOption.Value.Item2;
                    // The sheet name is wrapped in single quotes with embedded quotes doubled, so
                    // a sheet named O'Neil with range A1:D20 gives 'O''Neil'!A1:D20.
                    listCollector.Add(OoxmlWorkbookWriter.bbe<string>("_xlnm._FilterDatabase", i, true, "'" + item.Replace("'", "''") + "'" + "!" + item3));
                }

                if (item2.hasHeaders)
                {
                    string definedName = "_xlnm.Print_Titles";
                    int localSheetIndex = i;
                    bool rowColumn = false;
                    // The format builds an absolute row range, and headerRow fills both ends, so
                    // headerRow 3 on sheet Data gives 'Data'!$3:$3 and only that one row repeats.
                    FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%s!$%d:$%d"));
                    listCollector.Add(OoxmlWorkbookWriter.bbe<string>(definedName, localSheetIndex, rowColumn, FSharpFunc<string, int>.InvokeFast<int, string>(new SheetNamePartial(format), "'" + item.Replace("'", "''") + "'", item2.headerRow, item2.headerRow)));
                }

                // Returns the collected items in insertion order, or the empty list when the sheet
                // has neither a filter nor headers.
                return listCollector.Close();
            }

            internal static readonly DefinedNamesBuilder Instance = new DefinedNamesBuilder();
        }

        /// <summary>
        /// Predicate over built sheets that is true only when the sheet's hasFormulaCells flag is
        /// set.
        /// </summary>
        [Serializable]
        internal sealed class HasFormulaCellsPredicate : FSharpFunc<BuiltSheet, bool>
        {
            [DebuggerNonUserCode]
            internal HasFormulaCellsPredicate()
            {
            }

            public override bool Invoke(BuiltSheet b)
            {
                return b.hasFormulaCells;
            }

            internal static readonly HasFormulaCellsPredicate Instance = new HasFormulaCellsPredicate();
        }

        [Serializable]
        internal sealed class SharedStringItemBuilder : FSharpFunc<string, XElement>
        {
            [DebuggerNonUserCode]
            internal SharedStringItemBuilder()
            {
            }

            public override XElement Invoke(string text)
            {
                // Wraps the text in an si element holding a t element; xml:space="preserve" keeps
                // leading and trailing spaces in the stored string.
                return new XElement(OoxmlWorkbookWriter.mainNs + "si", new XElement(OoxmlWorkbookWriter.mainNs + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text));
            }

            internal static readonly SharedStringItemBuilder Instance = new SharedStringItemBuilder();
        }

        [Serializable]
        internal sealed class SheetNameSelector : FSharpFunc<XlSheet, string>
        {
            [DebuggerNonUserCode]
            internal SheetNameSelector()
            {
            }

            /// <summary>
            /// Produces a sheet's display name by passing Name2 through sanitizeSheetName, so the
            /// name used downstream is the sanitised one, not the raw value.
            /// </summary>
            public override string Invoke(XlSheet s)
            {
                return OoxmlWorkbookWriter.sanitizeSheetName(s.Name2);
            }

            internal static readonly SheetNameSelector Instance = new SheetNameSelector();
        }

        /// <summary>
        /// Captures one SharedStrings instance so every sheet built through it adds its strings to
        /// the same table, which makes the table's final contents depend on the order sheets are
        /// built.
        /// </summary>
        [Serializable]
        internal sealed class SheetBuilder : OptimizedClosures.FSharpFunc<int, Tuple<string, XlSheet>, BuiltSheet>
        {
            public SharedStrings shared;

            [DebuggerNonUserCode]
            internal SheetBuilder(SharedStrings shared)
            {
                this.shared = shared;
            }

            public override BuiltSheet Invoke(int i, Tuple<string, XlSheet> tupledArg)
            {
                string name = tupledArg.Item1;
                XlSheet sheet = tupledArg.Item2;
                // The flag i == 0 is true only for the first sheet in the sequence, which is how
                // buildSheet can treat that sheet differently.
                return OoxmlWorkbookWriter.buildSheet(shared, name, i == 0, sheet);
            }
        }

        /// <summary>
        /// Compares a captured path against a part's path; the byte payload of the part is never
        /// looked at.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalKeyComparer : FSharpFunc<Tuple<string, byte[]>, int>
        {
            public string Key;

            [DebuggerNonUserCode]
            internal OrdinalKeyComparer(string key)
            {
                this.Key = key;
            }

            public override int Invoke(Tuple<string, byte[]> tupledArg)
            {
                string item = tupledArg.Item1;
                // Ordinal comparison orders by character code, ignoring culture, so
                // "xl/styles.xml" sorts before "xl/workbook.xml" ('s' < 'w') and every uppercase
                // letter sorts before every lowercase one; the result is negative when Key comes
                // first.
                return StringComparer.Ordinal.Compare(Key, item);
            }
        }

        /// <summary>
        /// Curried comparer: given one part it returns a function that compares that part's path
        /// with another's, so two parts can be ordered by path alone.
        /// </summary>
        [Serializable]
        internal sealed class OrdinalKeyComparerFactory : FSharpFunc<Tuple<string, byte[]>, FSharpFunc<Tuple<string, byte[]>, int>>
        {
            [DebuggerNonUserCode]
            internal OrdinalKeyComparerFactory()
            {
            }

            public override FSharpFunc<Tuple<string, byte[]>, int> Invoke(Tuple<string, byte[]> tupledArg)
            {
                string part = tupledArg.Item1;
                return new OrdinalKeyComparer(part);
            }

            internal static readonly OrdinalKeyComparerFactory Instance = new OrdinalKeyComparerFactory();
        }

        [Serializable]
        internal sealed class WorksheetPartFactory : OptimizedClosures.FSharpFunc<int, BuiltSheet, Tuple<string, byte[]>>
        {
            [DebuggerNonUserCode]
            internal WorksheetPartFactory()
            {
            }

            public override Tuple<string, byte[]> Invoke(int i, BuiltSheet b)
            {
                return new Tuple<string, byte[]>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("xl/worksheets/sheet%d.xml")).Invoke(i + 1), OoxmlWorkbookWriter.xmlBytes(b.sheetXml));
            }

            internal static readonly WorksheetPartFactory Instance = new WorksheetPartFactory();
        }
    }
}

namespace AddressParsing
{
    /// <summary>
    /// Shared constants and precompiled patterns for the workbook writer, created once when the
    /// class is first used.
    /// </summary>
    internal static class WorkbookConstants
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly XNamespace MainNamespace = System.Xml.Linq.XNamespace.Get("http://schemas.openxmlformats.org/spreadsheetml/2006/main");

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly XNamespace RelationshipsNamespace = System.Xml.Linq.XNamespace.Get("http://schemas.openxmlformats.org/officeDocument/2006/relationships");

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly XNamespace PackageRelationshipsNamespace = System.Xml.Linq.XNamespace.Get("http://schemas.openxmlformats.org/package/2006/relationships");

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly XNamespace ContentTypesNamespace = System.Xml.Linq.XNamespace.Get("http://schemas.openxmlformats.org/package/2006/content-types");

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// Passing false omits the byte order mark, so encoded output starts directly with its
        /// first character.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly UTF8Encoding Utf8NoBom = new System.Text.UTF8Encoding(false);

        /// <summary>
        /// A constant timestamp, so anything stamped with it is the same on every run rather than
        /// tied to the current clock.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly DateTimeOffset DefaultTimestamp = new System.DateTimeOffset(2000, 1, 1, 0, 0, 0, System.TimeSpan.Zero);

        /// <summary>
        /// Matches the _xHHHH_ escape form with exactly four hex digits in either case, such as
        /// _x000D_; it is unanchored, so it finds such sequences anywhere in a string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Regex EscapedCharRegex = new System.Text.RegularExpressions.Regex("_x[0-9A-Fa-f]{4}_", RegexOptions.CultureInvariant);

        /// <summary>
        /// The seven characters that may not appear in a sheet name.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly char[] InvalidSheetNameChars = new char[7] { '\\', '/', '?', '*', '[', ']', ':' };

        /// <summary>
        /// Twelve styles in a fixed order, from TitleBanner first to InputEditable last; reordering
        /// the list changes each style's position.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle> StyleList =
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.TitleBanner,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.SectionHeader,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.TableHeader,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.BodyText,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.BodyMono,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.BodyInt,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.BodyDecimal2,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.BodyPercent,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.StatusGood,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.StatusWarn,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.StatusBad,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Cons(Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle.InputEditable,
            FSharpList<Melronor.Export.Abstractions.OoxmlWorkbookWriter.XlStyle>.Empty))))))))))));

        /// <summary>
        /// Three custom number formats, each pairing an id with its format code; the ids start at
        /// 164 because lower ids are reserved for built-in formats.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<Tuple<int, string>> NumberFormats = FSharpList<Tuple<int, string>>.Cons(new Tuple<int, string>(164, "#,##0"), FSharpList<Tuple<int, string>>.Cons(new Tuple<int, string>(165, "#,##0.00"), FSharpList<Tuple<int, string>>.Cons(new Tuple<int, string>(166, "0.0%"), FSharpList<Tuple<int, string>>.Empty)));

        /// <summary>
        /// Six colours as eight-digit ARGB hex strings, each with FF in the alpha position, meaning
        /// fully opaque.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpList<string> FillColors = FSharpList<string>.Cons("FF1E3A5F", FSharpList<string>.Cons("FFF1F5F9", FSharpList<string>.Cons("FFDCFCE7", FSharpList<string>.Cons("FFFEF9C3", FSharpList<string>.Cons("FFFEE2E2", FSharpList<string>.Cons("FFEFF6FF", FSharpList<string>.Empty))))));

        /// <summary>
        /// One to three capital letters for the column, then a row that starts with 1–9 and has up
        /// to seven digits, optionally followed by a colon and a second cell; "B2:D10" matches,
        /// while a row of 0 does not. It has no anchors of its own.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly string CellRangePattern = "[A-Z]{1,3}[1-9][0-9]{0,6}" + "(:" + "[A-Z]{1,3}[1-9][0-9]{0,6}" + ")?";

        /// <summary>
        /// Anchored at both ends, it accepts one rangeToken or several separated by single spaces,
        /// so extra spaces or any other text makes the whole string fail.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Regex RangeListRegex = new System.Text.RegularExpressions.Regex("^" + Melronor.Export.Abstractions.OoxmlWorkbookWriter.rangeToken + "( " + Melronor.Export.Abstractions.OoxmlWorkbookWriter.rangeToken + ")*$", RegexOptions.CultureInvariant);

        /// <summary>
        /// Captures column letters and row digits as separate groups; unlike CellRangePattern it
        /// allows a leading zero or a row of 0, and without anchors it matches the first reference
        /// found in the text.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Regex CellReferenceRegex = new System.Text.RegularExpressions.Regex("([A-Z]{1,3})([0-9]{1,7})", RegexOptions.CultureInvariant);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Counter;
    }
}
