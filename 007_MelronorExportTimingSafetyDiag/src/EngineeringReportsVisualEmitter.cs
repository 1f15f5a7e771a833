/*
 * Static helpers for engineering report output. They read JSON fields with fallbacks and normalize
 * the language code. They also estimate text widths, truncate labels for display, order section
 * tables, and resolve paper size and title-block fields from options. The main layout step splits
 * a section table's rows into pages. Each row is wrapped and measured by wsrWrapLine, and the
 * results are packed into pages by a height budget. Culture and colors come from ReportPalette, so
 * formatted numbers and tints match elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using CycleTimeReport;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>
    /// Every number formatted here goes through this one culture, so decimal separators do not
    /// depend on the machine's locale.
    /// </summary>
    internal static CultureInfo InvariantCulture => ReportPalette.Culture;

    /// <summary>
    /// One optional decimal, with no trailing zero: 2.0 gives "2" and 3.14 gives "3.1".
    /// </summary>
    internal static string FormatOneDecimal(double v) => v.ToString("0.#", InvariantCulture);

    /// <summary>
    /// Up to two decimals, with trailing zeros dropped: 1.5 gives "1.5" and 1.234 gives "1.23".
    /// </summary>
    internal static string FormatTwoDecimals(double v) => v.ToString("0.##", InvariantCulture);

    public static FSharpList<string> pdfPresentationKeys => ReportPalette.MetadataFieldNames;

    // ── JSON & pure string helpers ───────────────────────────────────────

    internal static string normalizeLang(string raw)
    {
        // Null, empty or blank input falls back to Korean.
        if (string.IsNullOrWhiteSpace(raw))
            return "ko";
        var lower = raw.Trim().ToLowerInvariant();
        // Only en, de and ja survive, compared after trimming and lowercasing. Anything else, such
        // as "fr" or "en-US", becomes "ko".
        return lower == "en" || lower == "de" || lower == "ja" ? lower : "ko";
    }

    /// <summary>
    /// Walks the list iteratively. It returns true at the first ordinal match and false at the end
    /// of the list. The e argument is passed through each step unchanged.
    /// </summary>
    internal static bool ListContains<a>(string value, a e, FSharpList<string> xs1)
    {
        while (true)
        {
            // A null tail marks the empty F# list, so reaching it means every element has been
            // checked.
            if (xs1.TailOrNull is null)
                return false;

            var rest = xs1;
            var tail = rest.TailOrNull;
            var head = rest.HeadOrDefault;
            if (string.Equals(value, head, StringComparison.Ordinal))
                return true;

            var nextValue = value;
            var nextE = e;
            xs1 = tail;
            e = nextE;
            value = nextValue;
        }
    }

    /// <summary>
    /// A string value is returned as is, and a missing key or JSON null gives the fallback. Any
    /// other kind comes back as its JSON text, so 12 gives "12" and true gives "true".
    /// </summary>
    internal static string jStr(JsonNode? node, string key, string fallback)
    {
        if (node is JsonObject obj && obj[key] is { } jv)
        {
            if (jv.GetValueKind() == JsonValueKind.String)
                return jv.GetValue<string>();
            if (jv.GetValueKind() == JsonValueKind.Null)
                return fallback;
            return jv.ToJsonString();
        }

        return fallback;
    }

    internal static FSharpOption<double> jFloatOpt(JsonNode? node, string key)
    {
        // Only JSON number values are parsed, using their raw text and the invariant culture.
        // Strings that look numeric yield no value.
        if (node is JsonObject obj && obj[key] is { } jv && jv.GetValueKind() == JsonValueKind.Number)
        {
            if (double.TryParse(obj[key]!.ToJsonString(), NumberStyles.Float, InvariantCulture, out var x))
                return FSharpOption<double>.Some(x);
        }

        // A null FSharpOption is F#'s None.
        return null;
    }

    internal static int GetJsonInt(JsonNode? node, string key, int fallback)
    {
        // Numbers with a fraction or exponent, such as 2.5 or 1e3, fail integer parsing and give
        // the fallback. So do values outside the int range.
        if (node is JsonObject obj && obj[key] is { } jv && jv.GetValueKind() == JsonValueKind.Number)
        {
            if (int.TryParse(obj[key]!.ToJsonString(), NumberStyles.Integer, InvariantCulture, out var x))
                return x;
        }

        return fallback;
    }

    internal static FSharpList<JsonObject> jObjs(JsonNode? node)
    {
        // A non-array or null node gives an empty list. Otherwise Choose keeps, in order, only the
        // elements the shared chooser maps to Some.
        if (node is JsonArray arr)
        {
            return SeqModule.ToList(SeqModule.Choose<JsonNode, JsonObject>(JsonObjectCaster.Shared, arr));
        }

        return FSharpList<JsonObject>.Empty;
    }

    internal static FSharpList<string> jStrings(JsonNode? node)
    {
        // Same pattern as jObjs, with JsonNodeStringConverter deciding which elements become
        // strings.
        if (node is JsonArray arr)
        {
            return SeqModule.ToList(SeqModule.Choose<JsonNode, string>(JsonNodeStringConverter.Shared, arr));
        }

        return FSharpList<string>.Empty;
    }

    // ── Pagination & typography estimates ─────────────────────────────────

    internal static double MeasureTextWidth(double fontSize, string text, Unit unitVar)
    {
        // Sums a per-character width factor and scales it by the font size. For example, "Ab" at
        // size 10 gives (0.68 + 0.56) × 10 = 12.4.
        var acc = 0.0;
        var n = text.Length;
        int i = 0;
        var to_ = n - 1;
        if (to_ >= 0)
        {
            do
            {
                var ch = text[i];
                var code = (int)ch;
                bool isCjk;
                // The three ranges are Hangul syllables, Hangul compatibility jamo and CJK unified
                // ideographs. Each counts as a wide 1.05.
                if (code >= 0xAC00 && code <= 0xD7A3)
                {
                    isCjk = true;
                }
                else if (code >= 0x3130 && code <= 0x318F)
                {
                    isCjk = true;
                }
                else
                {
                    isCjk = code >= 0x4E00 && code <= 0x9FFF;
                }

                if (isCjk)
                {
                    acc += 1.05;
                }
                else if (char.IsUpper(ch) || ch == 'W' || ch == 'M' || ch == '%' || ch == '@')
                {
                    // Uppercase letters and the listed symbols get the medium factor. Everything
                    // else, including digits, spaces and non-CJK non-ASCII, gets 0.56.
                    acc += 0.68;
                }
                else
                {
                    acc += 0.56;
                }

                i++;
            }
            while (i != to_ + 1);
        }

        return acc * fontSize;
    }

    internal static double estimateSvgPx(double fontSize, string text)
    {
        // Null or empty text measures 0 without entering the loop.
        if (string.IsNullOrEmpty(text))
            return 0.0;
        return MeasureTextWidth(fontSize, text, null);
    }

    internal static string truncateDisplay(int maxUnits, string text)
    {
        // Null or empty input returns an empty string.
        if (string.IsNullOrEmpty(text))
            return "";

        var sb = new StringBuilder();
        var u = 0;
        var cut = false;
        var n = text.Length;
        int i = 0;
        var to_ = n - 1;
        if (to_ >= 0)
        {
            do
            {
                var ch = text[i];
                // ASCII characters cost one unit and every other character costs two.
                var step = (int)ch < 0x80 ? 1 : 2;
                // After the first character that does not fit, cut stays true and all later
                // characters are skipped, even ones that would fit. With maxUnits 5, "ab가나" keeps
                // "ab가" (4 units) and drops 나.
                if (!cut && u + step <= maxUnits)
                {
                    sb.Append(ch);
                    u += step;
                }
                else
                {
                    cut = true;
                }

                i++;
            }
            while (i != to_ + 1);
        }

        // The ellipsis is added on top of the kept text, so the result can exceed maxUnits by one
        // character.
        return cut ? sb + "…" : sb.ToString();
    }

    internal static int CompareSectionTables(PdfSectionTable @this, PdfSectionTable obj, int n, Unit unitVar)
    {
        // A positive n is returned at once. Otherwise the order is sub-title, headers, column
        // weights, then rows. The section title is not compared in this overload.
        if (n > 0)
            return n;
        var comp = LanguagePrimitives.GenericComparer;
        var c = string.CompareOrdinal(@this.sectionSubValue, obj.sectionSubValue);
        if (c < 0)
            return c;
        if (c > 0)
            return c;
        c = @this.headerList.CompareTo(obj.headerList, comp);
        if (c < 0)
            return c;
        if (c > 0)
            return c;
        c = @this.columnWeightList.CompareTo(obj.columnWeightList, comp);
        if (c < 0)
            return c;
        return c > 0 ? c : @this.rowList.CompareTo(obj.rowList, comp);
    }

    internal static int CompareSectionTablesWithComparer(IComparer? comp, PdfSectionTable @this, PdfSectionTable objTemp, Unit unitVar)
    {
        // Orders by title first, then by the same chain as CompareSectionTables, using the
        // supplied comparer for the list comparisons.
        var c = string.CompareOrdinal(@this.sectionTitleValue, objTemp.sectionTitleValue);
        if (c < 0)
            return c;
        if (c > 0)
            return c;
        c = string.CompareOrdinal(@this.sectionSubValue, objTemp.sectionSubValue);
        if (c < 0)
            return c;
        if (c > 0)
            return c;
        c = @this.headerList.CompareTo(objTemp.headerList, comp);
        if (c < 0)
            return c;
        if (c > 0)
            return c;
        c = @this.columnWeightList.CompareTo(objTemp.columnWeightList, comp);
        if (c < 0)
            return c;
        return c > 0 ? c : @this.rowList.CompareTo(objTemp.rowList, comp);
    }

    internal static Tuple<PdfPaper, bool> resolvePaper(JsonObject options, string defaultPaper)
    {
        // The option is trimmed and uppercased, so " a3" is accepted as A3. Any value other than
        // A4 or A3 fails the require check with code ENGINEERING_PAPER.
        var paper = EngineeringCommon.getText(options, "paper_size", defaultPaper).Trim().ToUpperInvariant();
        var ok = string.Equals(paper, "A4") || string.Equals(paper, "A3");
        EngineeringCommon.require(ok, "ENGINEERING_PAPER", "paper_size must be A4 or A3.");
        // Both sizes are landscape. The flag is true only for A3.
        return string.Equals(paper, "A3") ? new Tuple<PdfPaper, bool>(PdfPaper.A3Landscape, true) : new Tuple<PdfPaper, bool>(PdfPaper.A4Landscape, false);
    }

    internal static PdfTitleBlock buildTitleBlock(ControlProjectIr ir, JsonObject options, string defaultTitle,
        string suffix, string sourceHash, string sealDigest, string unitLabel)
    {
        // The drawing number defaults to the project name, a hyphen and the suffix, for example
        // "Plant-TS".
        var drawingNo = EngineeringCommon.getText(options, "drawing_no", ir.ProjectName + "-" + suffix);
        var block = new PdfTitleBlock(ir.ProjectName, EngineeringCommon.getText(options, "title", defaultTitle),
            drawingNo, "", "NTS", "mm", "", "", "", "", "DETERMINISTIC", sourceHash, sealDigest);
        // Only Project and DrawingTitle are taken from the first block. The revision, owner,
        // signatories and issue date are read from options, and the unit label replaces "mm".
        return new PdfTitleBlock(block.Project, block.DrawingTitle, drawingNo,
            EngineeringCommon.getText(options, "revision", "DRAFT"), "NTS", unitLabel,
            EngineeringCommon.getText(options, "owner", ""), EngineeringCommon.getText(options, "drawn_by", ""),
            EngineeringCommon.getText(options, "checked_by", ""), EngineeringCommon.getText(options, "approved_by", ""),
            EngineeringCommon.getText(options, "issue_date", "DETERMINISTIC"), sourceHash, sealDigest);
    }

    // ── PDF wrapped sections (generic table blocks) ──────────────────────

    internal static PdfColor cNavy => ReportPalette.ColorNavy;
    /// <summary>
    /// Short names that map to palette entries. Some differ from the palette name: cMuted is
    /// ColorSteel, cAmber is ColorOrange and cCrimson is ColorRed.
    /// </summary>
    internal static PdfColor cSlate => ReportPalette.ColorSlate;
    internal static PdfColor cMuted => ReportPalette.ColorSteel;
    internal static PdfColor cTeal => ReportPalette.ColorTeal;
    internal static PdfColor cBlue => ReportPalette.ColorBlue;
    internal static PdfColor cPurple => ReportPalette.ColorPurple;
    internal static PdfColor cAmber => ReportPalette.ColorOrange;
    internal static PdfColor cCrimson => ReportPalette.ColorRed;
    internal static PdfColor cGreen => ReportPalette.ColorGreen;
    internal static PdfColor cBorder => ReportPalette.ColorMist;
    internal static PdfColor cHeaderFill => ReportPalette.ColorCloud;
    internal static PdfColor cZebraFill => ReportPalette.ColorFrost;
    internal static PdfColor cCardFill => ReportPalette.ColorIvory;

    internal static Tuple<double[], FSharpList<Tuple<int, FSharpList<Tuple<double, string[][]>>>>>
        paginateWrappedSectionRows(PdfDocument doc, double pageW, double pageH, PdfSectionTable sec)
    {
        // Content width is the page width minus a 26-unit margin on each side.
        var contentW = pageW - 2 * 26.0;
        // The sum of the weights is floored at 1 and passed with the content width to
        // ColumnWidthScaler, which maps each weight to a width.
        double scale = System.Math.Max(1.0, Enumerable.Sum(sec.columnWeightList));
        var widths = ListModule.ToArray(ListModule.Map<double, double>(new ColumnWidthScaler(contentW, scale), sec.columnWeightList));
        double footerReserve = pageH - 64;
        // The row-height budget is the page height minus 64, 19 and 152, but never below 24. For
        // pageH 595 that gives 360.
        double pageBudget = System.Math.Max(24, footerReserve - 19 - 152);

        // With no rows, the result is one page tagged 0 holding a single 18-unit placeholder row
        // "—".
        if (sec.rowList.TailOrNull is null)
        {
            return new Tuple<double[], FSharpList<Tuple<int, FSharpList<Tuple<double, string[][]>>>>>(
                widths,
                FSharpList<Tuple<int, FSharpList<Tuple<double, string[][]>>>>.Cons(
                    new Tuple<int, FSharpList<Tuple<double, string[][]>>>(0,
                        FSharpList<Tuple<double, string[][]>>.Cons(
                            new Tuple<double, string[][]>(18, new[] { new[] { "—" } }),
                            FSharpList<Tuple<double, string[][]>>.Empty)),
                    FSharpList<Tuple<int, FSharpList<Tuple<double, string[][]>>>>.Empty));
        }

        var pagesOut = new List<Tuple<int, FSharpList<Tuple<double, string[][]>>>>();
        var curLines = new List<Tuple<double, string[][]>>();
        double curH = 0;
        // Page tags start at 1. Each later page is tagged with the one-based index of its first
        // row, not with a page count.
        int pageIdx = 1;
        int lineOrd = 0;

        foreach (var line in sec.rowList)
        {
            int lineIndex = lineOrd;
            var wrapped = wsrWrapLine(doc, widths, line);
            var rows = wrapped.Item2;
            double wh = wrapped.Item1;

            // The Count check means a row taller than the budget still goes alone onto a fresh
            // page instead of producing an empty page.
            if (curLines.Count > 0 && curH + wh > pageBudget)
            {
                pagesOut.Add(new Tuple<int, FSharpList<Tuple<double, string[][]>>>(pageIdx,
                    SeqModule.ToList(curLines)));
                curLines.Clear();
                curH = 0;
                pageIdx = lineIndex + 1;
            }

            curLines.Add(new Tuple<double, string[][]>(wh, rows));
            curH += wh;
            lineOrd++;
        }

        // Flushes the rows gathered for the final page. These are never closed inside the loop.
        if (curLines.Count > 0)
            pagesOut.Add(new Tuple<int, FSharpList<Tuple<double, string[][]>>>(pageIdx, SeqModule.ToList(curLines)));

        return new Tuple<double[], FSharpList<Tuple<int, FSharpList<Tuple<double, string[][]>>>>>(widths,
            SeqModule.ToList(pagesOut));
    }
}
