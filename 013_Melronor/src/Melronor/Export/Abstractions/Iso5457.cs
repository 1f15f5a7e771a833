/*
 * Checks generated SVG bytes against encoding and namespace rules, picks localized title-block
 * captions, and supplies landscape paper geometry, zone-grid labels and text-width fitting for
 * drawing sheets. All members are static and keep no shared state. The paper-code lookups trim and
 * upper-case their input and fall back to A3, so size and grid choices agree for the same code.
 * zoneLabel places a point inside the border frame set by the margin properties. fitTextByWidthMm
 * measures text with a per-character em table and either shrinks the font or cuts the text and
 * adds an ellipsis.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml.Schema;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Export.Abstractions
{
    // -----------------------------------------------------------------------
    // SVG writer + ISO 5457 paper / zone / border geometry primitives.
    // -----------------------------------------------------------------------

    public static class SvgSheetWriter
    {
        /// <summary>
        /// Runs cheap byte checks before XML parsing, stops at the first failure, and on success
        /// returns the byte count.
        /// </summary>
        internal static FSharpResult<int, FSharpList<string>> ValidateSvgBytes(byte[] svgBytes, Unit unitVar)
        {
            // A BOM is detected only as the three leading bytes EF BB BF, so a BOM found later in
            // the data is left to the XML checks.
            if (svgBytes.Length >= 3 && svgBytes[0] == 0xEF && svgBytes[1] == 0xBB && svgBytes[2] == 0xBF)
                return FSharpResult<int, FSharpList<string>>.NewError(
                    ListModule.OfArray(new[] { "SVG contains a UTF-8 BOM; UTF-8 without BOM is required." }));

            // A single CR byte anywhere fails the check, so CRLF and lone CR line endings are both
            // rejected.
            if (Array.IndexOf(svgBytes, (byte)'\r') >= 0)
                return FSharpResult<int, FSharpList<string>>.NewError(
                    ListModule.OfArray(new[] { "SVG contains CR (\\r) bytes; LF (\\n) line endings are required." }));

            var wfResult = XmlSchemaVerifier.wellFormed(svgBytes);
            if (wfResult.IsError)
                return FSharpResult<int, FSharpList<string>>.NewError(ListModule.OfArray(new[] { wfResult.ErrorValue }));

            var elResult = XmlSchemaVerifier.requireElements(svgBytes, ListModule.OfArray(new[] { "svg" }));
            if (elResult.IsError)
                return FSharpResult<int, FSharpList<string>>.NewError(elResult.ErrorValue);

            var text = Encoding.UTF8.GetString(svgBytes);
            // The namespace check is an ordinal substring search over the decoded text, so it
            // needs the exact double-quoted form of the attribute.
            if (!text.Contains("xmlns=\"http://www.w3.org/2000/svg\"", StringComparison.Ordinal))
                return FSharpResult<int, FSharpList<string>>.NewError(ListModule.OfArray(new[] { "SVG root element does not declare xmlns=\"http://www.w3.org/2000/svg\"." }));

            return FSharpResult<int, FSharpList<string>>.NewOk(svgBytes.Length);
        }
    }
    // ---------------------------------------------------------------------------
    // Iso7200Metadata — title block field captions for DIN
    // EN 60848 / ISO 7200 sheets. Routing by language.
    // ---------------------------------------------------------------------------
    public static class Iso7200Metadata
    {
        /// <summary>
        /// Only "de", "en" and "ja" are kept after trimming and lower-casing; null, empty and any
        /// other value map to "ko". For example, " DE " gives "de" and "fr" gives "ko".
        /// </summary>
        public static string normalizeLanguage(string raw)
        {
            var trimmed = raw == null ? "" : raw.Trim();
            var norm = trimmed.ToLowerInvariant();
            if (string.Equals(norm, "de")) return "de";
            if (string.Equals(norm, "en")) return "en";
            if (string.Equals(norm, "ja")) return "ja";
            return "ko";
        }
        /// <summary>
        /// A null or blank raw value takes the fallback, which is used without trimming.
        /// </summary>
        public static string clampDocumentType(string raw, string fallback)
        {
            var candidate = string.IsNullOrWhiteSpace(raw) ? fallback : raw.Trim();
            // The limit counts UTF-16 code units, so a 35-character type keeps its first 30.
            return candidate.Length > 30 ? candidate.Substring(0, 30) : candidate;
        }
        /// <summary>
        /// The constructor arguments are positional, so each set must follow the same order:
        /// language code, fifteen field captions, the standards line, then the chart title.
        /// </summary>
        public static Iso7200LocalizedCaptions captionsFor(string lang)
        {
            // The input is normalized again here, so callers can pass raw user text.
            var norm = normalizeLanguage(lang);
            if (string.Equals(norm, "de"))
                return new Iso7200LocalizedCaptions(
                    "de",
                    "EIGENTÜMER",
                    "PROJEKT",
                    "BENENNUNG",
                    "DOKUMENTENART",
                    "ZEICHNUNGS-NR.",
                    "ÄND.-INDEX",
                    "BLATT",
                    "SPRACHE",
                    "ERSTELLT",
                    "GEPRÜFT",
                    "FREIGEGEBEN",
                    "AUSGABEDATUM",
                    "MASSSTAB",
                    "EINHEIT",
                    "SEMANTIK-QUELLE",
                    "DIN EN 60848:2014-12 · DIN EN ISO 7200 · DIN EN ISO 5457 · DIN EN ISO 128-2",
                    "Ablaufplan nach GRAFCET"
                );
            if (string.Equals(norm, "en"))
                return new Iso7200LocalizedCaptions(
                    "en",
                    "LEGAL OWNER",
                    "PROJECT",
                    "TITLE",
                    "DOCUMENT TYPE",
                    "DRAWING NO.",
                    "REV",
                    "SHEET",
                    "LANG",
                    "CREATED BY",
                    "CHECKED BY",
                    "APPROVED BY",
                    "ISSUE DATE",
                    "SCALE",
                    "UNIT",
                    "SEMANTIC SOURCE",
                    "IEC 60848:2013 Ed.3.0 · ISO 7200:2004 · ISO 5457:1999+A1:2010 · ISO 128-2:2022",
                    "GRAFCET Sequence Chart"
                );
            if (string.Equals(norm, "ja"))
                return new Iso7200LocalizedCaptions(
                    "ja",
                    "所有者 OWNER",
                    "プロジェクト PROJECT",
                    "図面名称 TITLE",
                    "文書種別 DOC TYPE",
                    "図面番号 DRAWING NO.",
                    "改訂 REV",
                    "シート SHEET",
                    "言語 LANG",
                    "作成 CREATED",
                    "照査 CHECKED",
                    "承認 APPROVED",
                    "発行日 ISSUE DATE",
                    "尺度 SCALE",
                    "単位 UNIT",
                    "意味基準 SEMANTIC SRC",
                    "JIS B 0001 · IEC 60848:2013 Ed.3.0 · ISO 7200:2004 · ISO 5457:1999+A1:2010",
                    "GRAFCET 順序機能チャート"
                );
            // Korean
            return new Iso7200LocalizedCaptions(
                "ko",
                "법적 소유자 OWNER",
                "프로젝트 PROJECT",
                "도면명 TITLE",
                "문서종류 DOC TYPE",
                "도번 DRAWING NO.",
                "개정 REV",
                "시트 SHEET",
                "언어 LANG",
                "작성자 CREATED",
                "검토자 CHECKED",
                "승인자 APPROVED",
                "발행일 ISSUE DATE",
                "척도 SCALE",
                "단위 UNIT",
                "의미기준 SEMANTIC SRC",
                "KS C IEC 60848(2026확인) · KS B ISO 7200:2024 · KS B ISO 5457:2024 · KS A ISO 128-2:2025",
                "GRAFCET 순차기능차트"
            );
        }
    }

    public static class Iso5457Sheet
    {
        // -----------------------------------------------------------
        // Paper / zone / title-block primitives.
        // -----------------------------------------------------------

        // paper code, widthMm, heightMm, PdfPaper
        public static Tuple<string, double, double, PdfPaper> paperSizeMm(string paperCode)
        {
            // Codes are trimmed and upper-cased, so " a4 " matches A4. Widths are larger than
            // heights because every size is landscape.
            var raw = paperCode == null ? "" : paperCode.Trim().ToUpperInvariant();
            if (string.Equals(raw, "A4")) return new Tuple<string, double, double, PdfPaper>("A4", 297.0, 210.0, PdfPaper.A4Landscape);
            if (string.Equals(raw, "A1")) return new Tuple<string, double, double, PdfPaper>("A1", 841.0, 594.0, PdfPaper.A1Landscape);
            // Null and unknown codes fall back to A3, the same default used by zoneColsAndRows.
            return new Tuple<string, double, double, PdfPaper>("A3", 420.0, 297.0, PdfPaper.A3Landscape);
        }

        /// <summary>
        /// The left border is twice the other three sides, and zoneLabel relies on this asymmetry
        /// when it computes the inner frame.
        /// </summary>
        public static double borderLeftMm => 20.0;

        public static double borderOtherMm => 10.0;

        public static double titleBlockHeightMm => 42.0;

        public static double titleBlockMaxWidthMm => 180.0;

        // (cols, rows)
        public static Tuple<int, int> zoneColsAndRows(string paperCode)
        {
            // Keep this normalization and the A3 fallback in step with paperSizeMm, or a code
            // could get one sheet's size and another sheet's grid.
            var raw = paperCode == null ? "" : paperCode.Trim().ToUpperInvariant();
            if (string.Equals(raw, "A4")) return new Tuple<int, int>(6, 4);
            if (string.Equals(raw, "A1")) return new Tuple<int, int>(16, 12);
            return new Tuple<int, int>(8, 6);
        }

        /// <summary>
        /// The grid comes from paperCode, but widthMm and heightMm are passed in separately, so
        /// callers must pass dimensions that match the code.
        /// </summary>
        public static string zoneLabel(string paperCode, double widthMm, double heightMm, double xTopLeftMm, double yTopLeftMm)
        {
            var cr = zoneColsAndRows(paperCode);
            var rows = cr.Item2;
            var cols = cr.Item1;
            var zoneLetters = new[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R' };
            // A3 example: innerW = 420 - 20 - 10 = 390 and innerH = 297 - 2*10 = 277.
            var innerW = widthMm - borderLeftMm - borderOtherMm;
            var innerH = heightMm - 2.0 * borderOtherMm;
            int colIdx;
            if (innerW <= 0.0) colIdx = 0;
            else
            {
                var p1 = cols - 1;
                // Example: on A3, x = 100 gives floor(80 / 48.75) = 1, which becomes column label
                // 2 after the +1 below.
                var p3 = (int)Math.Floor((xTopLeftMm - borderLeftMm) / (innerW / (double)cols));
                // Points outside the frame are clamped to the first or last column, so the label
                // never leaves the grid.
                var p4 = 0 < p3 ? p3 : 0;
                var p5 = p1 < p4 ? p1 : p4;
                colIdx = p5;
            }
            int rowIdx;
            if (innerH <= 0.0) rowIdx = 0;
            else
            {
                var p6 = rows - 1;
                // Example: on A3, y = 150 gives floor(140 / 46.17) = 3, which is row letter D, so
                // the label for (100, 150) is "D2".
                var p8 = (int)Math.Floor((yTopLeftMm - borderOtherMm) / (innerH / (double)rows));
                var p9 = 0 < p8 ? p8 : 0;
                var p10 = p6 < p9 ? p6 : p9;
                rowIdx = p10;
            }
            // No grid in zoneColsAndRows has more than 16 rows; this extra clamp only keeps the
            // array index in range.
            var letterIdx = zoneLetters.Length - 1 < rowIdx ? zoneLetters.Length - 1 : rowIdx;
            var fmt = (Microsoft.FSharp.Core.FSharpFunc<char, Microsoft.FSharp.Core.FSharpFunc<int, string>>)
                      Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<
                          Microsoft.FSharp.Core.FSharpFunc<char, Microsoft.FSharp.Core.FSharpFunc<int, string>>>(
                          new Microsoft.FSharp.Core.PrintfFormat<
                              Microsoft.FSharp.Core.FSharpFunc<char, Microsoft.FSharp.Core.FSharpFunc<int, string>>,
                              Unit, string, string, Tuple<char, int>>("%c%d"));
            // The label is the row letter followed by the 1-based column number, with no padding.
            return Microsoft.FSharp.Core.FSharpFunc<char, int>.InvokeFast<string>(fmt, zoneLetters[letterIdx], colIdx + 1);
        }

        /// <summary>
        /// Gives an approximate advance width in em. The test is per UTF-16 char, so each surrogate
        /// half of an astral character counts 0.85.
        /// </summary>
        public static double charEmWidth(char ch)
        {
            var n = (int)ch;
            // These ranges cover Hangul Jamo, CJK blocks, Hangul syllables, CJK compatibility
            // ideographs and fullwidth forms, so CJK and Korean captions measure wide.
            var isWide = (n >= 0x1100 && n <= 0x11FF)
              || (n >= 0x2E80 && n <= 0x9FFF)
              || (n >= 0xAC00 && n <= 0xD7AF)
              || (n >= 0xF900 && n <= 0xFAFF)
              || (n >= 0xFF01 && n <= 0xFF60);
            if (isWide) return 1.020;
            switch (ch)
            {
                case ' ':
                case '.':
                case ':':
                case ';':
                case ',':
                case '|':
                case 'I':
                case 'i':
                case 'l':
                    return 0.360;
                default:
                    // Any other printable ASCII character is 0.58. Non-ASCII, non-wide characters,
                    // including "…", are 0.85.
                    if (n >= 32 && n <= 126) return 0.580;
                    return 0.850;
            }
        }

        public static double estimateTextWidthMm(double fontSizeMm, string text)
        {
            // Control characters below space are skipped. Example: "Ab" at 2.5 mm gives (0.58 +
            // 0.58) × 2.5 = 2.9 mm.
            if (string.IsNullOrEmpty(text) || fontSizeMm <= 0.0) return 0.0;
            var sumEm = 0.0;
            for (var i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                if (ch >= ' ') sumEm += charEmWidth(ch);
            }
            return sumEm * fontSizeMm;
        }

        /// <summary>
        /// unitEm is the text width at a font size of 1 mm, so availMm / unitEm is the largest size
        /// at which the whole text fits.
        /// </summary>
        internal static Tuple<double, string> FitTextWithEllipsis(double availMm, double maxFontSizeMm, double minFontSizeMm, string clean, double unitEm, Unit unitVar)
        {
            var fontSize = Math.Min(maxFontSizeMm, availMm / unitEm);
            // Example: "TITLE" has unitEm 2.68; with 50 mm available, 18.66 is capped to a maximum
            // of 3.5, and the text is returned whole.
            if (fontSize >= minFontSizeMm) return new Tuple<double, string>(fontSize, clean);
            // Below the minimum size, the text is cut at the minimum size, and the ellipsis width
            // is reserved first.
            var ellipsisWidth = estimateTextWidthMm(minFontSizeMm, "…");
            if (ellipsisWidth >= availMm) return new Tuple<double, string>(minFontSizeMm, "");
            var acc = new StringBuilder(clean.Length);
            var runningWidth = ellipsisWidth;
            // Characters are added while they still fit beside the ellipsis. Example: 20 mm
            // available at 2 mm: ellipsis 1.7, ASCII 1.16 each, so 15 characters fit (19.1 mm) and
            // a 16th would not.
            for (var i = 0; i < clean.Length && runningWidth + charEmWidth(clean[i]) * minFontSizeMm <= availMm; i++)
            {
                acc.Append(clean[i]);
                runningWidth += charEmWidth(clean[i]) * minFontSizeMm;
            }
            // If not even one character fits, the first character is returned alone, without an
            // ellipsis.
            if (acc.Length == 0) return new Tuple<double, string>(minFontSizeMm, clean.Substring(0, 1));
            return new Tuple<double, string>(minFontSizeMm, acc.ToString() + "…");
        }

        public static Tuple<double, string> fitTextByWidthMm(double availMm, double maxFontSizeMm, double minFontSizeMm, string text)
        {
            // The text is trimmed before it is measured, so outer spaces take up no width.
            var clean = text == null ? "" : text.Trim();
            // Empty text or no space returns an empty string at the maximum size.
            if (clean.Length == 0 || availMm <= 0.0) return new Tuple<double, string>(maxFontSizeMm, "");
            var unitEm = estimateTextWidthMm(1.0, clean);
            // A zero width happens only when every character is a control character; such text is
            // returned untouched at the maximum size.
            if (unitEm <= 0.0) return new Tuple<double, string>(maxFontSizeMm, clean);
            return FitTextWithEllipsis(availMm, maxFontSizeMm, minFontSizeMm, clean, unitEm, null);
        }
    }
}
