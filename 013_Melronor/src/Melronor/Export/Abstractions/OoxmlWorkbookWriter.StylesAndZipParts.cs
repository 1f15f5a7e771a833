using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions
{
    public static partial class OoxmlWorkbookWriter
    {
        public sealed partial class XlStyle
        {
            public static class Tags
            {
                public const int TitleBanner = 0;
                public const int SectionHeader = 1;
                public const int TableHeader = 2;
                public const int BodyText = 3;
                public const int BodyMono = 4;
                public const int BodyInt = 5;
                public const int BodyDecimal2 = 6;
                public const int BodyPercent = 7;
                public const int StatusGood = 8;
                public const int StatusWarn = 9;
                public const int StatusBad = 10;
                public const int InputEditable = 11;
            }
        }

        internal sealed partial class StyleXmlConverter
        {
            /// <summary>
            /// One cellXfs entry per style, in StyleList order, so the entry index is styleIndex.
            /// </summary>
            public override XElement Invoke(XlStyle style)
            {
                XfSpec xf = xfOf(style);
                var element = new XElement(mainNs + "xf",
                    new XAttribute("numFmtId", xf.numFmtCode),
                    new XAttribute("fontId", xf.fontIndex),
                    new XAttribute("fillId", xf.fillIndex),
                    new XAttribute("borderId", xf.borderIndex),
                    new XAttribute("xfId", 0),
                    new XAttribute("applyNumberFormat", xf.numFmtCode != 0 ? "1" : "0"),
                    new XAttribute("applyFont", "1"),
                    new XAttribute("applyFill", "1"),
                    new XAttribute("applyBorder", "1"));
                if (xf.horizontalAlign != null || xf.wrapText)
                {
                    var alignment = new XElement(mainNs + "alignment", new XAttribute("vertical", "top"));
                    if (xf.horizontalAlign != null)
                        alignment.Add(new XAttribute("horizontal", xf.horizontalAlign.Value));
                    if (xf.wrapText)
                        alignment.Add(new XAttribute("wrapText", "1"));
                    element.Add(new XAttribute("applyAlignment", "1"), alignment);
                }
                return element;
            }
        }

        internal sealed partial class TupleElementConverter
        {
            public override XElement Invoke(Tuple<int, string> tupledArg) =>
                new XElement(mainNs + "numFmt", new XAttribute("numFmtId", tupledArg.Item1), new XAttribute("formatCode", tupledArg.Item2));
        }

        internal sealed partial class CellElementBuilder
        {
            /// <summary>
            /// The workbook's sheet entry for position i: sheet ids and relationship ids count from 1
            /// and match the order of workbookRels.
            /// </summary>
            public override XElement Invoke(int i, string name) =>
                new XElement(mainNs + "sheet", new XAttribute("name", name), new XAttribute("sheetId", i + 1), new XAttribute(relNs + "id", $"rId{i + 1}"));
        }

        /// <summary>
        /// Estimated display width of a text in character units, as CharacterWidth counts it.
        /// </summary>
        internal static double textWidth(string text)
        {
            double width = 0.0;
            foreach (char c in text ?? "")
                width += CharacterWidth(c);
            return width;
        }

        /// <summary>
        /// Returns candidate when it is still free, else tries base names suffixed " (n)" cut to the
        /// 31-character sheet name limit, counting n up.
        /// </summary>
        internal static string bat(HashSet<string> seen, string baseName, string candidate, int n)
        {
            while (!seen.Add(candidate))
            {
                string suffix = $" ({n})";
                candidate = truncateSafe(baseName, 31 - suffix.Length) + suffix;
                n++;
            }
            return candidate;
        }

        /// <summary>
        /// A workbook definedName scoped to one sheet; hidden names carry hidden="1".
        /// </summary>
        internal static XElement bbe<T>(string name, int localSheetId, bool hidden, T value)
        {
            var element = new XElement(mainNs + "definedName", new XAttribute("name", name), new XAttribute("localSheetId", localSheetId));
            if (hidden)
                element.Add(new XAttribute("hidden", "1"));
            element.Add(value);
            return element;
        }

        /// <summary>
        /// A list validation over an A1 range; the allowed values become one quoted list formula.
        /// </summary>
        internal static XElement validationXml(string sheetName, XlValidation validation)
        {
            if (!validationRange.IsMatch(validation.rangeAddress ?? ""))
                return ThrowInvalidValidationRange<XElement>(sheetName, validation, null);
            string list = string.Join(",", validation.allowedValueList.Select(v => xmlSafe(v).Replace("\"", "\"\"")));
            return new XElement(mainNs + "dataValidation",
                new XAttribute("type", "list"), new XAttribute("allowBlank", "1"), new XAttribute("showErrorMessage", "1"), new XAttribute("sqref", validation.rangeAddress),
                new XElement(mainNs + "formula1", "\"" + list + "\""));
        }

        internal static XElement workbookRels(int sheetCount)
        {
            var rels = new XElement(packageRelNs + "Relationships");
            for (int i = 1; i <= sheetCount; i++)
                rels.Add(relationship($"rId{i}", "worksheet", $"worksheets/sheet{i}.xml"));
            rels.Add(relationship($"rId{sheetCount + 1}", "styles", "styles.xml"));
            rels.Add(relationship($"rId{sheetCount + 2}", "sharedStrings", "sharedStrings.xml"));
            return rels;
        }

        /// <summary>
        /// Fonts 0-3 are body, title banner, table header and monospace; fills 0 and 1 are the two
        /// the format reserves, then one solid fill per FillColors entry.
        /// </summary>
        internal static XElement stylesXml()
        {
            XElement Font(bool bold, double size, string rgb, string face) =>
                new XElement(mainNs + "font", bold ? new XElement(mainNs + "b") : null, new XElement(mainNs + "sz", new XAttribute("val", size.ToString(CultureInfo.InvariantCulture))),
                    new XElement(mainNs + "color", new XAttribute("rgb", rgb)), new XElement(mainNs + "name", new XAttribute("val", face)));
            var fonts = new XElement(mainNs + "fonts", new XAttribute("count", 4),
                Font(false, 10, "FF21384E", "Calibri"), Font(true, 14, "FF1E3A5F", "Calibri"), Font(true, 10, "FFFFFFFF", "Calibri"), Font(false, 10, "FF21384E", "Consolas"));
            var fills = new XElement(mainNs + "fills", new XAttribute("count", 2 + fillColors.Length),
                CreatePatternFill("none"), CreatePatternFill("gray125"), ListModule.Map(PatternFillFunction<string>(), fillColors));
            var xfs = ListModule.Map(StyleXmlConverter.Instance, AddressParsing.WorkbookConstants.StyleList);
            return new XElement(mainNs + "styleSheet",
                new XElement(mainNs + "numFmts", new XAttribute("count", numberFormats.Length), ListModule.Map(TupleElementConverter.Instance, numberFormats)),
                fonts, fills, bordersXml(),
                new XElement(mainNs + "cellStyleXfs", new XAttribute("count", 1), new XElement(mainNs + "xf", new XAttribute("numFmtId", 0), new XAttribute("fontId", 0), new XAttribute("fillId", 0), new XAttribute("borderId", 0))),
                new XElement(mainNs + "cellXfs", new XAttribute("count", xfs.Length), xfs),
                new XElement(mainNs + "cellStyles", new XAttribute("count", 1), new XElement(mainNs + "cellStyle", new XAttribute("name", "Normal"), new XAttribute("xfId", 0), new XAttribute("builtinId", 0))));
        }

        internal static XElement sharedStringsXml(SharedStrings shared) =>
            new XElement(mainNs + "sst", new XAttribute("count", shared.References), new XAttribute("uniqueCount", shared.items.Count),
                ListModule.Map(SharedStringItemBuilder.Instance, shared.Items));

        internal static byte[] xmlBytes(XElement root)
        {
            using var stream = new MemoryStream();
            var settings = new XmlWriterSettings { Encoding = AddressParsing.WorkbookConstants.Utf8NoBom, Indent = false, NewLineChars = "\n" };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root).Save(writer);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Stores the parts in the given order with one fixed timestamp, so equal input gives equal
        /// bytes.
        /// </summary>
        internal static byte[] zipParts(FSharpList<Tuple<string, byte[]>> parts)
        {
            using var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var part in parts)
                {
                    var entry = zip.CreateEntry(part.Item1, CompressionLevel.Optimal);
                    entry.LastWriteTime = AddressParsing.WorkbookConstants.DefaultTimestamp;
                    using var entryStream = entry.Open();
                    entryStream.Write(part.Item2, 0, part.Item2.Length);
                }
            }
            return stream.ToArray();
        }

        internal static XElement cellXml(SharedStrings shared, string reference, XlCell cell)
        {
            var element = new XElement(mainNs + "c", new XAttribute("r", reference), new XAttribute("s", styleIndex(styleOf(cell))));
            switch (cell)
            {
                case XlCell.Str s:
                    element.Add(new XAttribute("t", "s"), CreateValueElement(shared.Add(xmlSafe(s.Item1 ?? "")).ToString(CultureInfo.InvariantCulture)));
                    break;
                case XlCell.Num n:
                    if (double.IsFinite(n.Item1))
                        element.Add(CreateValueElement(n.Item1.ToString("R", CultureInfo.InvariantCulture)));
                    else
                        element.Add(new XAttribute("t", "e"), CreateValueElement("#NUM!"));
                    break;
                case XlCell.Int i:
                    element.Add(CreateValueElement(i.Item1.ToString(CultureInfo.InvariantCulture)));
                    break;
                case XlCell.Bool b:
                    element.Add(new XAttribute("t", "b"), CreateValueElement(b.Item1 ? "1" : "0"));
                    break;
                case XlCell.Formula f:
                    var formula = new XElement(mainNs + "f", xmlSafe(f.Expr ?? "").TrimStart('='));
                    if (f.cachedValueOpt != null)
                        AddFormulaCachedValue(element, f.cachedValueOpt, formula, null);
                    else
                        element.Add(formula);
                    break;
            }
            return element;
        }

        /// <summary>
        /// Lays out one worksheet: title rows, then the header row (when there are headers), then
        /// the data rows. Column widths follow the content unless overridden; the header row can be
        /// frozen and filtered.
        /// </summary>
        internal static BuiltSheet buildSheet(SharedStrings shared, string name, bool isFirst, XlSheet sheet)
        {
            bool hasHeaders = sheet.headerItems.TailOrNull != null;
            var headerCells = ListModule.Map(HeaderCellFactory.HeaderCellInstance, sheet.headerItems);
            var allRows = new List<FSharpList<XlCell>>(sheet.Rows2);
            int headerRow = allRows.Count + 1;
            if (hasHeaders)
                allRows.Add(headerCells);
            allRows.AddRange(sheet.dataRows);
            int columns = allRows.Count == 0 ? 0 : allRows.Max(r => r.Length);
            var widths = new double[Math.Max(1, columns)];
            foreach (var row in allRows)
                UpdateColumnWidths(widths, row);
            var sheetData = new XElement(mainNs + "sheetData");
            for (int r = 0; r < allRows.Count; r++)
            {
                var rowElement = new XElement(mainNs + "row", new XAttribute("r", r + 1));
                int c = 0;
                foreach (var cell in allRows[r])
                {
                    rowElement.Add(cellXml(shared, columnName(c) + (r + 1).ToString(CultureInfo.InvariantCulture), cell));
                    c++;
                }
                sheetData.Add(rowElement);
            }
            bool hasFormula = ListModule.Exists(new ListContainsPredicate(CellTagPredicate.CellTagInstance), sheet.dataRows)
                || ListModule.Exists(new ListContainsPredicate(CellTagPredicate.CellTagInstance), sheet.Rows2);
            var view = new XElement(mainNs + "sheetView", new XAttribute("workbookViewId", 0));
            if (isFirst)
                view.Add(new XAttribute("tabSelected", "1"));
            if (sheet.freezeHeaderEnabled && hasHeaders)
                view.Add(new XElement(mainNs + "pane", new XAttribute("ySplit", headerRow), new XAttribute("topLeftCell", $"A{headerRow + 1}"), new XAttribute("activePane", "bottomLeft"), new XAttribute("state", "frozen")));
            var cols = new XElement(mainNs + "cols");
            for (int c = 0; c < columns; c++)
            {
                double width = columnWidth(sheet, c, widths[c]);
                cols.Add(new XElement(mainNs + "col", new XAttribute("min", c + 1), new XAttribute("max", c + 1), new XAttribute("width", width.ToString("0.##", CultureInfo.InvariantCulture)), new XAttribute("customWidth", "1")));
            }
            FSharpOption<Tuple<string, string>> filter = null;
            if (sheet.autoFilterEnabled && hasHeaders && columns > 0)
            {
                string last = columnName(columns - 1);
                int lastRow = Math.Max(headerRow, allRows.Count);
                filter = FSharpOption<Tuple<string, string>>.Some(Tuple.Create($"A{headerRow}:{last}{lastRow}", $"$A${headerRow}:${last}${lastRow}"));
            }
            var worksheet = new XElement(mainNs + "worksheet", new XAttribute(XNamespace.Xmlns + "r", relNs.NamespaceName),
                new XElement(mainNs + "sheetViews", view),
                new XElement(mainNs + "sheetFormatPr", new XAttribute("defaultRowHeight", "15")));
            if (columns > 0)
                worksheet.Add(cols);
            worksheet.Add(sheetData);
            if (filter != null)
                worksheet.Add(new XElement(mainNs + "autoFilter", new XAttribute("ref", filter.Value.Item1)));
            if (sheet.validationRules.TailOrNull != null)
                worksheet.Add(new XElement(mainNs + "dataValidations", new XAttribute("count", sheet.validationRules.Length), ListModule.Map(new ValidationXmlMapper(name), sheet.validationRules)));
            worksheet.Add(
                new XElement(mainNs + "pageMargins", new XAttribute("left", "0.5"), new XAttribute("right", "0.5"), new XAttribute("top", "0.6"), new XAttribute("bottom", "0.6"), new XAttribute("header", "0.3"), new XAttribute("footer", "0.3")),
                new XElement(mainNs + "pageSetup", new XAttribute("paperSize", sheet.paperSizeCode), new XAttribute("orientation", sheet.landscapeEnabled ? "landscape" : "portrait"), new XAttribute("fitToWidth", "1"), new XAttribute("fitToHeight", "0")));
            return new BuiltSheet(worksheet, headerRow, hasHeaders, hasFormula, filter);
        }
    }
}
