/*
 * Builds a PDF page by page in memory. Each page is a list of content operations, and drawing
 * calls append operator strings (through emit) or glyph runs to the last page opened with
 * BeginPage, so BeginPage must come before any drawing. Text is measured with per-character
 * advances in thousandths of the font size, taken from an optional system TrueType font with
 * fallback to a built-in stroke font. Every character drawn is recorded in usedChars, which
 * resolveFinalFont later checks to choose one font for the whole document, as FontUsed reports.
 * Fitting, wrapping and table pagination are built on these primitives, and every number is
 * formatted through the shared num function.
 */
using System.Text;
namespace Melronor.Export.Abstractions;

[global::System.Serializable]
public partial class PdfDocument
{
    /// <summary>
    /// Paper size selector. Its Tag picks the pair in zoneGridSpec. In renderTable, A1Landscape
    /// enlarges the bottom reserve and Tag 3 changes a factor passed to table page drawing.
    /// </summary>
    internal global::Melronor.Export.Abstractions.PdfPaper paper;

    public global::Melronor.Export.Abstractions.PdfPaper Paper
    {
        get
        {
            return paper;
        }
    }

    internal global::Melronor.Export.Abstractions.PdfFontPolicy fontPolicy;

    public global::Melronor.Export.Abstractions.PdfFontPolicy FontPolicy
    {
        get
        {
            return fontPolicy;
        }
    }

    /// <summary>
    /// Page width in the same units as drawing coordinates. renderTable subtracts two 36-unit side
    /// margins from it to get the widest a table may be.
    /// </summary>
    internal double pageWidth;

    public double PageWidth
    {
        get
        {
            return pageWidth;
        }
    }

    /// <summary>
    /// renderTable caps a table's top at pageHeight minus 24.
    /// </summary>
    internal double pageHeight;

    public double PageHeight
    {
        get
        {
            return pageHeight;
        }
    }

    /// <summary>
    /// renderTable reads this with a null guard and uses the Korean caption for any value other
    /// than de, ja or en.
    /// </summary>
    internal string docLanguage;

    public string Language
    {
        get
        {
            return docLanguage;
        }
        set
        {
            // Null becomes empty, and the value is trimmed and lowercased, so " DE " is stored as
            // "de".
            string text = (value ?? "");
            string text2 = (text.Trim().ToLowerInvariant() ?? "");
            PdfDocument pdfDocument = this;
            string docLanguage;
            // Only en, de, ja and ko are kept; any other value, including empty, is stored as ko,
            // so the setter never throws. The stored value also decides in effectiveSystemFont
            // whether the system font must prove it has Japanese glyphs.
            if (!string.Equals(text2, "en") && !string.Equals(text2, "de") && !string.Equals(text2, "ja") && !string.Equals(text2, "ko"))
            {
                docLanguage = "ko";
            }
            else
            {
                docLanguage = text2;
            }
            pdfDocument.docLanguage = docLanguage;
        }
    }

    /// <summary>
    /// Optional TrueType font; None means only the built-in stroke font is used, and
    /// effectiveSystemFont may still reject a font that is present.
    /// </summary>
    internal global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> systemFont;

    /// <summary>
    /// One list of content operations per page, in page order; drawing always targets the last
    /// list.
    /// </summary>
    internal global::System.Collections.Generic.List<global::System.Collections.Generic.List<global::Melronor.Export.Abstractions.PdfContentOp>> pages;

    public int PageCount
    {
        get
        {
            return pages.Count;
        }
    }

    /// <summary>
    /// Every character passed to drawText, plus the pagination caption characters added by
    /// renderTable; the sorted set drops duplicates, and resolveFinalFont reads it to pick the
    /// document font.
    /// </summary>
    internal global::System.Collections.Generic.SortedSet<char> usedChars;

    /// <summary>
    /// Formats each coordinate, size and width into operator text; every operator string built in
    /// this class passes its numbers through it.
    /// </summary>
    internal global::Microsoft.FSharp.Core.FSharpFunc<double, string> num;

    internal global::Melronor.Export.Abstractions.PdfColor black;

    /// <summary>
    /// The answer depends on the characters drawn so far, because resolveFinalFont scans usedChars,
    /// so asking before all text is drawn can differ from asking at the end.
    /// </summary>
    public string FontUsed
    {
        get
        {
            PdfDocument pdfDocument = this;
            global::System.Tuple<char[], global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont>> tuple = pdfDocument.resolveFinalFont();
            global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> item = tuple.Item2;
            // With a system font chosen, reports its path after a SYSTEM: prefix; otherwise
            // reports the stroke font by name after an EMBEDDED: prefix.
            if ((object)item != null)
            {
                global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> value = item;
                Iso7200TrueTypeSubset.TrueTypeFont systemPdf = value.Value;
                return string.Concat("SYSTEM:", systemPdf.path);
            }
            return string.Concat("EMBEDDED:", "DS2EngineeringStroke");
        }
    }

    /// <summary>
    /// Appends an empty page and returns its 1-based number, which equals the new page count; later
    /// draw calls write to this page until the next BeginPage.
    /// </summary>
    public int BeginPage()
    {
        pages.Add(new global::System.Collections.Generic.List<global::Melronor.Export.Abstractions.PdfContentOp>());
        return pages.Count;
    }

    public void DrawText(double x, double y, double size, string text)
    {
        drawText(x, y, size, text, null);
    }

    public void DrawTextColored(double x, double y, double size, string text, global::Melronor.Export.Abstractions.PdfColor color)
    {
        drawText(x, y, size, text, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor>.Some(color));
    }

    public global::System.Tuple<double, string> FitText(double maxSize, double minSize, double avail, string text)
    {
        PdfDocument pdfDocument = this;
        return pdfDocument.fitText(maxSize, minSize, avail, text);
    }

    /// <summary>
    /// Draws at the size and possibly shortened text that fitText chose, so the run stays within
    /// avail by fitText's rules.
    /// </summary>
    public void DrawTextFitted(double x, double y, double maxSize, double minSize, double avail, string text)
    {
        PdfDocument pdfDocument = this;
        global::System.Tuple<double, string> tuple = pdfDocument.fitText(maxSize, minSize, avail, text);
        drawText(x, y, tuple.Item1, tuple.Item2, null);
    }

    public void DrawTextFittedColored(double x, double y, double maxSize, double minSize, double avail, string text, global::Melronor.Export.Abstractions.PdfColor color)
    {
        PdfDocument pdfDocument = this;
        global::System.Tuple<double, string> tuple = pdfDocument.fitText(maxSize, minSize, avail, text);
        drawText(x, y, tuple.Item1, tuple.Item2, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor>.Some(color));
    }

    /// <summary>
    /// Measures with the same cleaning and advances drawText uses, so the run's right edge lands on
    /// rightX.
    /// </summary>
    public void DrawTextRight(double rightX, double y, double size, string text)
    {
        PdfDocument pdfDocument = this;
        drawText(rightX - pdfDocument.measure(size, text), y, size, text, null);
    }

    /// <summary>
    /// Shifts left by half the measured width; a 40-unit run centred at 100 starts at x = 80.
    /// </summary>
    public void DrawTextCentered(double centerX, double y, double size, string text)
    {
        PdfDocument pdfDocument = this;
        drawText(centerX - pdfDocument.measure(size, text) / 2, y, size, text, null);
    }

    public void DrawTextCenteredColored(double centerX, double y, double size, string text, global::Melronor.Export.Abstractions.PdfColor color)
    {
        PdfDocument pdfDocument = this;
        drawText(centerX - pdfDocument.measure(size, text) / 2, y, size, text, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor>.Some(color));
    }

    public double MeasureText(double size, string text)
    {
        PdfDocument pdfDocument = this;
        return pdfDocument.measure(size, text);
    }

    public global::Microsoft.FSharp.Collections.FSharpList<string> WrapText(double size, double avail, string text)
    {
        PdfDocument pdfDocument = this;
        return pdfDocument.wrapText(size, avail, text);
    }

    public void DrawLine(double x1, double y1, double x2, double y2, double widthPt, global::Melronor.Export.Abstractions.PdfColor color)
    {
        drawLine(x1, y1, x2, y2, widthPt, color);
    }

    public void DrawLineDashed(double x1, double y1, double x2, double y2, double widthPt, double dashOnPt, double dashOffPt, global::Melronor.Export.Abstractions.PdfColor color)
    {
        drawLineDashed(x1, y1, x2, y2, widthPt, dashOnPt, dashOffPt, color);
    }

    public void DrawCircleFilled(double cx, double cy, double r, global::Melronor.Export.Abstractions.PdfColor fillColor)
    {
        drawCircleFilled(cx, cy, r, fillColor);
    }

    public void DrawCircleStroked(double cx, double cy, double r, double strokeWidth, global::Melronor.Export.Abstractions.PdfColor strokeColor, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fill)
    {
        drawCircleStroked(cx, cy, r, strokeWidth, strokeColor, fill);
    }

    public void DrawRect(double x, double y, double w, double h, double strokeWidth, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fill)
    {
        drawRect(x, y, w, h, strokeWidth, fill);
    }

    public void DrawRectColored(double x, double y, double w, double h, double strokeWidth, global::Melronor.Export.Abstractions.PdfColor strokeColor, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fill)
    {
        drawRectColored(x, y, w, h, strokeWidth, strokeColor, fill);
    }

    public void DrawPolygonFilled(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> points, global::Melronor.Export.Abstractions.PdfColor fillColor)
    {
        drawPolygonFilled(points, fillColor);
    }

    public void DrawPolyline(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> points, double widthPt, global::Melronor.Export.Abstractions.PdfColor color)
    {
        drawPolyline(points, widthPt, color);
    }

    public void DrawTitleBlock(global::Melronor.Export.Abstractions.PdfTitleBlock titleBlock, int sheetIndex, int totalSheets)
    {
        drawTitleBlock(titleBlock, sheetIndex, totalSheets);
    }

    /// <summary>
    /// Returns the number of chunks the table rows were split into; see renderTable.
    /// </summary>
    public int RenderPaginatedTable(global::Melronor.Export.Abstractions.PdfTitleBlock titleBlock, global::Melronor.Export.Abstractions.PdfTable table, double topY, double bottomMargin)
    {
        return renderTable(titleBlock, table, topY, bottomMargin);
    }

    public byte[] ToBytes()
    {
        PdfDocument pdfDocument = this;
        return pdfDocument.toBytes();
    }

    /// <summary>
    /// Returns the configured font unchanged unless the language is ja. For ja the font is used
    /// only if it maps all five sample kana and kanji characters to glyphs; otherwise the result is
    /// None and all text falls back to the stroke font.
    /// </summary>
    internal global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> effectiveSystemFont()
    {
        global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> fSharpOption = systemFont;
        if ((object)fSharpOption == null || !string.Equals(docLanguage, "ja"))
        {
            return fSharpOption;
        }
        Iso7200TrueTypeSubset.TrueTypeFont font = fSharpOption.Value;
        // Glyph id 0 means the font has no glyph for the character, so each check needs a positive
        // id.
        if (Iso7200TrueTypeSubset.glyphIdOf(font, 'あ') > 0 && Iso7200TrueTypeSubset.glyphIdOf(font, 'ア') > 0 && Iso7200TrueTypeSubset.glyphIdOf(font, '転') > 0 && Iso7200TrueTypeSubset.glyphIdOf(font, '図') > 0 && Iso7200TrueTypeSubset.glyphIdOf(font, '帰') > 0)
        {
            return global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont>.Some(font);
        }
        return null;
    }

    /// <summary>
    /// Returns a character's advance width in thousandths of the font size, which measure and
    /// wrapText scale by the actual size.
    /// </summary>
    internal int advance1000(char c)
    {
        PdfDocument pdfDocument = this;
        global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> fSharpOption = pdfDocument.effectiveSystemFont();
        if ((object)fSharpOption != null)
        {
            global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> value = fSharpOption;
            Iso7200TrueTypeSubset.TrueTypeFont font = value.Value;
            int num = Iso7200TrueTypeSubset.glyphIdOf(font, c);
            // A visible character missing from the system font (glyph id 0) but supported by the
            // stroke font is measured with the stroke font's advance. Spaces, control characters
            // and characters neither font covers are measured from glyph 0 of the system font.
            if (num == 0 && c > ' ' && Iso7200StrokeFont.isSupportedGlyph(c))
            {
                return Iso7200StrokeFont.glyphAdvanceWidth(c);
            }
            // Converts font units to a 1000-unit em and rounds: an advance of 1229 in a 2048-unit
            // em gives 1229 * 1000 / 2048 = 600.1, returned as 600.
            return (int)global::System.Math.Round(Iso7200TrueTypeSubset.advanceWidth(font, num) * 1000.0 / font.unitsPerEm);
        }
        return Iso7200StrokeFont.glyphAdvanceWidth(c);
    }

    /// <summary>
    /// Sums the advances of the cleaned text and scales by size; two characters of 600 each at size
    /// 10 measure 1200 * 10 / 1000 = 12.
    /// </summary>
    internal double measure(double size, string text)
    {
        PdfDocument pdfDocument = this;
        int num = 0;
        // Cleaning first keeps the measured characters the same as those drawText emits for the
        // same input.
        string text2 = Iso7200PdfInternals.cleanText(text);
        int num2;
        int i = 0;
        num2 = text2.Length - 1;
        // The loop is skipped for empty text, giving width 0.
        if (num2 >= i)
        {
            do
            {
                char c = text2[i];
                num = num + pdfDocument.advance1000(c);
                i++;
            }
            while (i != num2 + 1);
        }
        return (double)num * size / 1000.0;
    }

    internal global::System.Collections.Generic.List<global::Melronor.Export.Abstractions.PdfContentOp> currentPage()
    {
        // Drawing before the first BeginPage fails here with an error code rather than dropping
        // the operation.
        if (pages.Count == 0)
        {
            throw new global::System.InvalidOperationException("EXPORT-E500_PDF_NO_PAGE: BeginPage must be called before drawing");
        }
        return pages[pages.Count - 1];
    }

    /// <summary>
    /// Every shape method routes through here, so each throws if no page has been begun.
    /// </summary>
    internal void emit(string operators)
    {
        PdfDocument pdfDocument = this;
        pdfDocument.currentPage().Add(global::Melronor.Export.Abstractions.PdfContentOp.NewPdfRaw(operators));
    }

    internal void drawText(double x, double y, double size, string text, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fill)
    {
        PdfDocument pdfDocument = this;
        string text2 = Iso7200PdfInternals.cleanText(text);
        // Empty text after cleaning, or a size that is zero, negative or NaN, draws nothing. It
        // returns before currentPage, so it does not throw even with no page begun.
        if (text2.Length <= 0 || !(size > 0.0))
        {
            return;
        }
        global::System.Collections.Generic.List<global::Melronor.Export.Abstractions.PdfContentOp> currentPage = pdfDocument.currentPage();
        int num;
        int j = 0;
        num = text2.Length - 1;
        // Records each drawn character so resolveFinalFont can later decide whether the system
        // font covers all text.
        if (num >= j)
        {
            do
            {
                char item = text2[j];
                bool flag = usedChars.Add(item);
                j++;
            }
            while (j != num + 1);
        }
        string text3;
        // A colour sets the fill colour before the text object; with no colour the current fill
        // colour is used as is.
        if (fill == null)
        {
            text3 = "";
        }
        else
        {
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fSharpOption = fill;
            global::Melronor.Export.Abstractions.PdfColor item = fSharpOption.Value;
            text3 = string.Concat(Iso7200PdfInternals.color(item), " rg ");
        }
        string text4 = text3;
        // Opens a text object with resource F1 at the given size and moves to (x, y). The text
        // itself is a separate glyph operation, so its encoding is left to whatever writes
        // PdfGlyphs operations out.
        currentPage.Add(global::Melronor.Export.Abstractions.PdfContentOp.NewPdfRaw(string.Concat(new string[]
        {
            text4 ?? "",
            "BT /F1 ",
            pdfDocument.num.Invoke(size) ?? "",
            " Tf ",
            pdfDocument.num.Invoke(x) ?? "",
            " ",
            pdfDocument.num.Invoke(y) ?? "",
            " Td "
        })));
        currentPage.Add(global::Melronor.Export.Abstractions.PdfContentOp.NewPdfGlyphs(text2));
        global::System.Collections.Generic.List<global::Melronor.Export.Abstractions.PdfContentOp> list = currentPage;
        string text5 = " Tj ET";
        string text6;
        // After coloured text the fill colour is set back to black so later text and fills do not
        // inherit it.
        if (fill != null)
        {
            text6 = " 0 0 0 rg";
        }
        else
        {
            text6 = "";
        }
        list.Add(global::Melronor.Export.Abstractions.PdfContentOp.NewPdfRaw((text5 ?? "") + (text6 + "\n")));
    }

    /// <summary>
    /// Picks the largest size up to maxSize at which the text fits avail. If that size falls below
    /// minSize, the text is drawn at minSize and shortened with an ellipsis.
    /// </summary>
    internal global::System.Tuple<double, string> fitText(double maxSize, double minSize, double avail, string text)
    {
        PdfDocument pdfDocument = this;
        string text2 = Iso7200PdfInternals.cleanText(text);
        // No room at all yields empty text at minSize.
        if (avail <= 0.0)
        {
            return new global::System.Tuple<double, string>(minSize, "");
        }
        // Width at size 1 lets the fitting size be computed directly as avail divided by it.
        double value = pdfDocument.measure(1, text2);
        // Zero width (empty text or only zero-advance characters) fits at any size, so maxSize is
        // returned.
        if (value <= 0.0)
        {
            return new global::System.Tuple<double, string>(maxSize, text2);
        }
        // For maxSize 12, avail 100 and a width of 10 per unit of size, this gives min(12, 10) =
        // 10, returned if minSize is 8. A width of 25 would give 4 and fall through to truncation.
        double num = global::System.Math.Min(maxSize, avail / value);
        if (num >= minSize)
        {
            return new global::System.Tuple<double, string>(num, text2);
        }
        // If even the ellipsis alone overflows at minSize, empty text is returned.
        if (pdfDocument.measure(minSize, "…") > avail)
        {
            return new global::System.Tuple<double, string>(minSize, "");
        }
        string text3 = text2;
        // Removes one trailing character at a time until text plus ellipsis fits; this can leave
        // only the ellipsis, which the check above guarantees fits.
        while (text3.Length > 0 && pdfDocument.measure(minSize, text3 + "…") > avail)
        {
            text3 = text3.Substring(0, text3.Length - 1);
        }
        return new global::System.Tuple<double, string>(minSize, text3 + "…");
    }

    /// <summary>
    /// True for characters after which wrapText may end a line: space, middle dot, the listed
    /// punctuation, closing bracket and colon. All other characters give false.
    /// </summary>
    internal bool isBreakAfter(char c)
    {
        switch (c)
        {
        default:
            if (c != ']')
            {
                return c == ':';
            }
            break;
        case ' ':
        case '·':
        case '|':
        case '/':
        case ',':
        case ';':
        case '+':
        case '-':
        case '_':
        case '.':
        case ')':
            break;
        }
        return true;
    }

    /// <summary>
    /// Splits text into lines no wider than avail, returning an empty list for null or empty text
    /// or a non-positive size or width.
    /// </summary>
    internal global::Microsoft.FSharp.Collections.FSharpList<string> wrapText(double size, double avail, string rawText)
    {
        PdfDocument pdfDocument = this;
        if (string.IsNullOrEmpty(rawText) || size <= 0.0 || avail <= 0.0)
        {
            return global::Microsoft.FSharp.Collections.FSharpList<string>.Empty;
        }
        // Treats CRLF, CR and LF alike, so each hard break starts a paragraph that is wrapped on
        // its own.
        string[] array = rawText.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n', global::System.StringSplitOptions.None);
        global::System.Collections.Generic.List<string> list = new global::System.Collections.Generic.List<string>();
        for (int i = 0; i < array.Length; i++)
        {
            string text = array[i];
            string text2 = Iso7200PdfInternals.cleanText(text.Trim());
            // Blank paragraphs are dropped, so consecutive line breaks produce no empty lines.
            if (text2.Length == 0)
            {
                continue;
            }
            // A paragraph that already fits is kept whole.
            if (pdfDocument.measure(size, text2) <= avail)
            {
                list.Add(text2);
                continue;
            }
            int num = 0;
            int length = text2.Length;
            while (num < length)
            {
                // Leading spaces of each wrapped line are skipped.
                while (num < length && text2[num] == ' ')
                {
                    num++;
                }
                if (num < length)
                {
                    int num3 = num;
                    int num4 = -1;
                    double num5 = 0.0;
                    bool flag = true;
                    // Greedily adds characters while the running width fits. The first character
                    // of a line is always taken even if it alone exceeds avail, so every pass
                    // makes progress.
                    while (num3 < length && flag)
                    {
                        char c = text2[num3];
                        double num6 = (double)pdfDocument.advance1000(c) * size / 1000.0;
                        if (num5 + num6 <= avail || num3 == num)
                        {
                            num5 += num6;
                            // A break is allowed after a break character, so the candidate end is
                            // the following index.
                            if (pdfDocument.isBreakAfter(c))
                            {
                                num4 = num3 + 1;
                            }
                            else if (c >= 11904 && num3 > num)
                            {
                                num4 = num3;
                            }
                            num3++;
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    // Takes the rest of the text if the scan reached its end. Otherwise it ends at
                    // the last break candidate, unless none lies past the line start or it is more
                    // than 18 characters before where the scan stopped; then the line is cut at
                    // the stop. With 5-unit characters and avail 40, "alpha beta gamma" yields
                    // "alpha", "beta", "gamma".
                    int num7 = ((num3 >= length) ? length : ((num4 <= num || num3 - num4 > 18) ? num3 : num4));
                    string text3 = text2.Substring(num, num7 - num).TrimEnd();
                    if (text3.Length > 0)
                    {
                        list.Add(text3);
                    }
                    // The next line starts at the chosen end but never before start + 1, so the
                    // loop cannot stall.
                    int num8 = num + 1;
                    num = ((num8 < num7) ? num7 : num8);
                }
            }
        }
        return global::Microsoft.FSharp.Collections.ListModule.OfSeq(list);
    }

    /// <summary>
    /// Strokes one segment with a width clamped at 0; the stroke colour set here is not reset
    /// afterwards.
    /// </summary>
    internal void drawLine(double x1, double y1, double x2, double y2, double width, global::Melronor.Export.Abstractions.PdfColor color)
    {
        emit(string.Concat(new string[]
        {
            Iso7200PdfInternals.color(color) ?? "",
            " RG ",
            num.Invoke(global::System.Math.Max(0.0, width)) ?? "",
            " w ",
            num.Invoke(x1) ?? "",
            " ",
            num.Invoke(y1) ?? "",
            " m ",
            num.Invoke(x2) ?? "",
            " ",
            num.Invoke(y2) ?? "",
            " l S\n"
        }));
    }

    /// <summary>
    /// Applies a dash pattern for one segment and clears it with [] 0 d after stroking, so later
    /// strokes are solid.
    /// </summary>
    internal void drawLineDashed(double x1, double y1, double x2, double y2, double width, double dashOnPt, double dashOffPt, global::Melronor.Export.Abstractions.PdfColor color)
    {
        // Dash and gap lengths are held at 0.5 or more, so zero or negative values still give a
        // pattern.
        double dashOn = global::System.Math.Max(0.5, dashOnPt);
        double dashOff = global::System.Math.Max(0.5, dashOffPt);
        emit(string.Concat(new string[]
        {
            "[",
            num.Invoke(dashOn) ?? "",
            " ",
            num.Invoke(dashOff) ?? "",
            "] 0 d ",
            Iso7200PdfInternals.color(color) ?? "",
            " RG ",
            num.Invoke(global::System.Math.Max(0.0, width)) ?? "",
            " w ",
            num.Invoke(x1) ?? "",
            " ",
            num.Invoke(y1) ?? "",
            " m ",
            num.Invoke(x2) ?? "",
            " ",
            num.Invoke(y2) ?? "",
            " l S [] 0 d\n"
        }));
    }

    /// <summary>
    /// Builds a closed circle path from four cubic Bézier quarter arcs. It starts at the rightmost
    /// point and runs counterclockwise through top, left and bottom, closing with h.
    /// </summary>
    internal string drawCirclePath(double cx, double cy, double r)
    {
        // 0.5522847498 is the standard control-point ratio for a quarter circle drawn as a cubic
        // Bézier; for r = 10 the control points sit 5.52 from each axis point.
        double kappa = 0.5522847498 * r;
        return string.Concat(new string[]
        {
            num.Invoke(cx + r) ?? "",
            " ",
            num.Invoke(cy) ?? "",
            " m ",
            num.Invoke(cx + r) ?? "",
            " ",
            num.Invoke(cy + kappa) ?? "",
            " ",
            num.Invoke(cx + kappa) ?? "",
            " ",
            num.Invoke(cy + r) ?? "",
            " ",
            num.Invoke(cx) ?? "",
            " ",
            num.Invoke(cy + r) ?? "",
            " c ",
            num.Invoke(cx - kappa) ?? "",
            " ",
            num.Invoke(cy + r) ?? "",
            " ",
            num.Invoke(cx - r) ?? "",
            " ",
            num.Invoke(cy + kappa) ?? "",
            " ",
            num.Invoke(cx - r) ?? "",
            " ",
            num.Invoke(cy) ?? "",
            " c ",
            num.Invoke(cx - r) ?? "",
            " ",
            num.Invoke(cy - kappa) ?? "",
            " ",
            num.Invoke(cx - kappa) ?? "",
            " ",
            num.Invoke(cy - r) ?? "",
            " ",
            num.Invoke(cx) ?? "",
            " ",
            num.Invoke(cy - r) ?? "",
            " c ",
            num.Invoke(cx + kappa) ?? "",
            " ",
            num.Invoke(cy - r) ?? "",
            " ",
            num.Invoke(cx + r) ?? "",
            " ",
            num.Invoke(cy - kappa) ?? "",
            " ",
            num.Invoke(cx + r) ?? "",
            " ",
            num.Invoke(cy) ?? "",
            " c h"
        });
    }

    /// <summary>
    /// Nothing is drawn unless r is positive; the fill colour is reset to black after filling.
    /// </summary>
    internal void drawCircleFilled(double cx, double cy, double r, global::Melronor.Export.Abstractions.PdfColor fillColor)
    {
        PdfDocument pdfDocument = this;
        if (r > 0.0)
        {
            emit(string.Concat(Iso7200PdfInternals.color(fillColor) ?? "", " rg ", pdfDocument.drawCirclePath(cx, cy, r) ?? "", " f 0 0 0 rg\n"));
            return;
        }
    }

    /// <summary>
    /// Picks the painting operator: stroke only (S) with no fill and a positive width, fill and
    /// stroke (B) with both, and fill only (f) when the width is zero or negative. With no fill and
    /// no positive width nothing is emitted, and each branch resets to black the colours it
    /// changed.
    /// </summary>
    internal void drawCircleStroked(double cx, double cy, double r, double strokeWidth, global::Melronor.Export.Abstractions.PdfColor strokeColor, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fill)
    {
        PdfDocument pdfDocument = this;
        if (r > 0.0)
        {
            string text = pdfDocument.drawCirclePath(cx, cy, r);
            string arg = Iso7200PdfInternals.color(strokeColor);
            bool flag = strokeWidth > 0.0;
            if (fill == null)
            {
                if (flag)
                {
                    emit(string.Concat(new string[]
                    {
                        arg ?? "",
                        " RG ",
                        pdfDocument.num.Invoke(strokeWidth) ?? "",
                        " w ",
                        text ?? "",
                        " S 0 0 0 RG\n"
                    }));
                }
            }
            else
            {
                global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fSharpOption = fill;
                global::Melronor.Export.Abstractions.PdfColor pdfColor = fSharpOption.Value;
                if (flag)
                {
                    emit(string.Concat(new string[]
                    {
                        Iso7200PdfInternals.color(pdfColor) ?? "",
                        " rg ",
                        arg ?? "",
                        " RG ",
                        pdfDocument.num.Invoke(strokeWidth) ?? "",
                        " w ",
                        text ?? "",
                        " B 0 0 0 rg 0 0 0 RG\n"
                    }));
                    return;
                }
                emit(string.Concat(new string[]
                {
                    Iso7200PdfInternals.color(pdfColor) ?? "",
                    " rg ",
                    text ?? "",
                    " f 0 0 0 rg\n"
                }));
            }
        }
    }

    /// <summary>
    /// Makes the same S, B or f choice as drawCircleStroked, but the stroke colour is always black;
    /// the rectangle is given as x, y, width and height.
    /// </summary>
    internal void drawRect(double x, double y, double w, double h, double strokeWidth, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fill)
    {
        PdfDocument pdfDocument = this;
        string text = string.Concat(new string[]
        {
            pdfDocument.num.Invoke(x) ?? "",
            " ",
            pdfDocument.num.Invoke(y) ?? "",
            " ",
            pdfDocument.num.Invoke(w) ?? "",
            " ",
            pdfDocument.num.Invoke(h) ?? "",
            " re"
        });
        bool flag = strokeWidth > 0.0;
        if (fill == null)
        {
            if (flag)
            {
                emit(string.Concat(new string[]
                {
                    "0 0 0 RG ",
                    pdfDocument.num.Invoke(strokeWidth) ?? "",
                    " w ",
                    text ?? "",
                    " S\n"
                }));
            }
        }
        else
        {
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fSharpOption = fill;
            global::Melronor.Export.Abstractions.PdfColor pdfColor = fSharpOption.Value;
            if (flag)
            {
                emit(string.Concat(new string[]
                {
                    Iso7200PdfInternals.color(pdfColor) ?? "",
                    " rg 0 0 0 RG ",
                    pdfDocument.num.Invoke(strokeWidth) ?? "",
                    " w ",
                    text ?? "",
                    " B 0 0 0 rg\n"
                }));
                return;
            }
            emit(string.Concat(new string[]
            {
                Iso7200PdfInternals.color(pdfColor) ?? "",
                " rg ",
                text ?? "",
                " f 0 0 0 rg\n"
            }));
        }
    }

    /// <summary>
    /// Like drawRect with a chosen stroke colour, which is reset to black after stroking.
    /// </summary>
    internal void drawRectColored(double x, double y, double w, double h, double strokeWidth, global::Melronor.Export.Abstractions.PdfColor strokeColor, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fill)
    {
        PdfDocument pdfDocument = this;
        string text = string.Concat(new string[]
        {
            pdfDocument.num.Invoke(x) ?? "",
            " ",
            pdfDocument.num.Invoke(y) ?? "",
            " ",
            pdfDocument.num.Invoke(w) ?? "",
            " ",
            pdfDocument.num.Invoke(h) ?? "",
            " re"
        });
        string arg = Iso7200PdfInternals.color(strokeColor);
        bool flag = strokeWidth > 0.0;
        if (fill == null)
        {
            if (flag)
            {
                emit(string.Concat(new string[]
                {
                    arg ?? "",
                    " RG ",
                    pdfDocument.num.Invoke(strokeWidth) ?? "",
                    " w ",
                    text ?? "",
                    " S 0 0 0 RG\n"
                }));
            }
        }
        else
        {
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor> fSharpOption = fill;
            global::Melronor.Export.Abstractions.PdfColor pdfColor = fSharpOption.Value;
            if (flag)
            {
                emit(string.Concat(new string[]
                {
                    Iso7200PdfInternals.color(pdfColor) ?? "",
                    " rg ",
                    arg ?? "",
                    " RG ",
                    pdfDocument.num.Invoke(strokeWidth) ?? "",
                    " w ",
                    text ?? "",
                    " B 0 0 0 rg 0 0 0 RG\n"
                }));
                return;
            }
            emit(string.Concat(new string[]
            {
                Iso7200PdfInternals.color(pdfColor) ?? "",
                " rg ",
                text ?? "",
                " f 0 0 0 rg\n"
            }));
        }
    }

    /// <summary>
    /// Needs at least three points, read as (x, y) from Item1 and Item2; shorter lists return
    /// without emitting anything.
    /// </summary>
    internal void drawPolygonFilled(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> points, global::Melronor.Export.Abstractions.PdfColor fillColor)
    {
        PdfDocument pdfDocument = this;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> fSharpList = points;
        // Each TailOrNull step goes one element deeper, so a null at depth one, two or three means
        // zero, one or two points.
        if (fSharpList.TailOrNull == null || fSharpList.TailOrNull.TailOrNull == null || fSharpList.TailOrNull.TailOrNull.TailOrNull == null)
        {
            return;
        }
        double item = fSharpList.HeadOrDefault.Item2;
        double item2 = fSharpList.HeadOrDefault.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> tailOrNull = fSharpList.TailOrNull;
        global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder();
        global::System.Text.StringBuilder stringBuilder2 = stringBuilder.Append(Iso7200PdfInternals.color(fillColor) ?? "").Append(" rg ");
        stringBuilder2 = stringBuilder.Append(pdfDocument.num.Invoke(item2) ?? "").Append(' ').Append(pdfDocument.num.Invoke(item) ?? "")
            .Append(" m");
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> fSharpList3 = tailOrNull;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> tailOrNull2 = fSharpList3.TailOrNull;
        // Adds a line segment to every remaining point; h closes the shape back to the first point
        // before filling.
        while (tailOrNull2 != null)
        {
            global::System.Tuple<double, double> headOrDefault = fSharpList3.HeadOrDefault;
            double item3 = headOrDefault.Item2;
            double item4 = headOrDefault.Item1;
            stringBuilder2 = stringBuilder.Append(' ').Append(pdfDocument.num.Invoke(item4) ?? "").Append(' ').Append(pdfDocument.num.Invoke(item3) ?? "")
                .Append(" l");
            fSharpList3 = tailOrNull2;
            tailOrNull2 = fSharpList3.TailOrNull;
        }
        stringBuilder2 = stringBuilder.Append(" h f 0 0 0 rg\n");
        emit(stringBuilder.ToString());
    }

    /// <summary>
    /// Needs at least two points and strokes an open path with no closing segment; the width is
    /// clamped at 0 and the stroke colour is not reset.
    /// </summary>
    internal void drawPolyline(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> points, double width, global::Melronor.Export.Abstractions.PdfColor color)
    {
        PdfDocument pdfDocument = this;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> fSharpList = points;
        if (fSharpList.TailOrNull == null || fSharpList.TailOrNull.TailOrNull == null)
        {
            return;
        }
        double item = fSharpList.HeadOrDefault.Item2;
        double item2 = fSharpList.HeadOrDefault.Item1;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> tailOrNull = fSharpList.TailOrNull;
        global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder();
        global::System.Text.StringBuilder stringBuilder2 = stringBuilder.Append(Iso7200PdfInternals.color(color) ?? "").Append(" RG ").Append(pdfDocument.num.Invoke(global::System.Math.Max(0.0, width)) ?? "")
            .Append(" w ");
        stringBuilder2 = stringBuilder.Append(pdfDocument.num.Invoke(item2) ?? "").Append(' ').Append(pdfDocument.num.Invoke(item) ?? "")
            .Append(" m");
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> fSharpList2 = tailOrNull;
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, double>> tailOrNull2 = fSharpList2.TailOrNull;
        while (tailOrNull2 != null)
        {
            global::System.Tuple<double, double> headOrDefault = fSharpList2.HeadOrDefault;
            double item3 = headOrDefault.Item2;
            double item4 = headOrDefault.Item1;
            stringBuilder2 = stringBuilder.Append(' ').Append(pdfDocument.num.Invoke(item4) ?? "").Append(' ').Append(pdfDocument.num.Invoke(item3) ?? "")
                .Append(" l");
            fSharpList2 = tailOrNull2;
            tailOrNull2 = fSharpList2.TailOrNull;
        }
        stringBuilder2 = stringBuilder.Append(" S\n");
        emit(stringBuilder.ToString());
    }

    /// <summary>
    /// Maps the paper Tag to a fixed pair of counts: Tag 1 gives (4, 6), 2 gives (8, 6), 3 gives
    /// (16, 12), and any other Tag (6, 4).
    /// </summary>
    internal global::System.Tuple<int, int> zoneGridSpec()
    {
        switch (paper.Tag)
        {
        case 1:
            return new global::System.Tuple<int, int>(4, 6);
        case 2:
            return new global::System.Tuple<int, int>(8, 6);
        case 3:
            return new global::System.Tuple<int, int>(16, 12);
        default:
            return new global::System.Tuple<int, int>(6, 4);
        }
    }

    /// <summary>
    /// Validates the table, scales column widths to the page, lays out every row, and splits rows
    /// into chunks that fit between the top and the reserved bottom area. Each chunk and its index
    /// go to PageDrawFunction, and the chunk count is returned.
    /// </summary>
    internal int renderTable(global::Melronor.Export.Abstractions.PdfTitleBlock block, global::Melronor.Export.Abstractions.PdfTable table, double requestedTopY, double bottomMargin)
    {
        int num = table.headers.Length;
        if (num == 0)
        {
            throw new global::System.ArgumentException("A table needs at least one header", "EXPORT-E400_PDF_TABLE_HEADERS");
        }
        // Every header needs a width, and the IsNotPositiveFunction check must fail for every
        // width.
        if (table.columnWidths.Length != num || global::Microsoft.FSharp.Collections.ListModule.Exists<double>(global::AddressParsing.PdfHelpers.IsNotPositiveFunction.Instance, table.columnWidths))
        {
            throw new global::System.ArgumentException("ColumnWidths must hold one positive width per header", "EXPORT-E400_PDF_TABLE_COLUMNS");
        }
        if (!(table.fontSize > 0.0) || !(table.rowHeight > 0.0))
        {
            throw new global::System.ArgumentException("FontSize and RowHeight must be positive", "EXPORT-E400_PDF_TABLE_METRICS");
        }
        // Reserved bottom height: 110, or 137.5 for A1Landscape.
        double num2 = 110 * (paper.Equals(global::Melronor.Export.Abstractions.PdfPaper.A1Landscape, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)
            ? 1.25
            : 1.0);
        double num3 = ((paper.Tag == 3) ? 1.32 : 1.0);
        // 36-unit side margins, so the table may use pageWidth minus 72.
        double num4 = 20.0 + 16.0;
        double num5 = pageWidth - 2 * num4;
        double num6 = 0.0;
        global::Microsoft.FSharp.Collections.FSharpList<double> tailOrNull = table.columnWidths;
        global::Microsoft.FSharp.Collections.FSharpList<double> tailOrNull2 = tailOrNull.TailOrNull;
        // Sums all column widths by walking the list.
        while (tailOrNull2 != null)
        {
            double headOrDefault = tailOrNull.HeadOrDefault;
            num6 += headOrDefault;
            tailOrNull = tailOrNull2;
            tailOrNull2 = tailOrNull.TailOrNull;
        }
        double num7 = num6;
        // Columns wider than the usable width are scaled down together: widths totalling 1000 on
        // an 842-wide page give 770 / 1000 = 0.77, while narrower tables keep their widths.
        double num8 = ((num7 > num5) ? (num5 / num7) : 1.0);
        double[] array = global::Microsoft.FSharp.Collections.ListModule.ToArray(global::Microsoft.FSharp.Collections.ListModule.Map<double, double>(new global::AddressParsing.PdfHelpers.ScaleFunction(num8), table.columnWidths));
        double num9 = 0.0;
        for (int i = 0; i < array.Length; i++)
        {
            num9 += array[i];
        }
        double num10 = num9;
        double rowHeight = table.rowHeight;
        // The header row is at least fontSize + 6 tall.
        double num11 = global::System.Math.Max(rowHeight, table.fontSize + 6.0);
        // The body must stop above the larger of bottomMargin and 20 + reserve + 8, which is 165.5
        // for A1Landscape.
        double num12 = global::System.Math.Max(bottomMargin, 20 + num2 + 8.0);
        double num13 = global::System.Math.Min(requestedTopY, pageHeight - 20.0 - 4.0);
        // Height left per page for body rows below the header; if not even one nominal row fits,
        // the call fails.
        double num14 = num13 - num11 - num12;
        if (num14 < rowHeight)
        {
            throw new global::System.ArgumentException("The area between topY and the title block cannot hold a single row", "EXPORT-E400_PDF_TABLE_AREA");
        }
        // Two smaller sizes that never exceed table.fontSize: for fontSize 10 they are 7.8 and 8.2
        // with line height 10.004, and for fontSize 5 both stay 5.
        double num15 = global::System.Math.Max(table.fontSize * 0.78, global::System.Math.Min(table.fontSize, 6.0));
        double fontSize = global::System.Math.Max(table.fontSize * 0.82, global::System.Math.Min(table.fontSize, 6.5));
        double num16 = fontSize * 1.22;
        // Lays out each row with its index, giving per row a height and per-cell data that the
        // pagination below uses.
        global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>> source = global::Microsoft.FSharp.Collections.ListModule.MapIndexed(new global::AddressParsing.PdfHelpers.RowLayoutFunction(this, table, num, array, rowHeight, num14, num15, fontSize, num16), table.rows);
        global::System.Collections.Generic.List<global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>[]> list = new global::System.Collections.Generic.List<global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>[]>();
        // A table without rows still yields one empty chunk, so its header is drawn once.
        if (source.TailOrNull == null)
        {
            list.Add(global::System.Array.Empty<global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>>());
        }
        else
        {
            global::System.Collections.Generic.List<global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>> values = new global::System.Collections.Generic.List<global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>>();
            double num17 = 0.0;
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>> tailOrNull3 = source;
            global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>> tailOrNull4 = tailOrNull3.TailOrNull;
            while (tailOrNull4 != null)
            {
                global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>> headOrDefault2 = tailOrNull3.HeadOrDefault;
                int rowIndex = headOrDefault2.Item1;
                double item2 = headOrDefault2.Item2.Item1;
                global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[] item3 = headOrDefault2.Item2.Item2;
                // Starts a new chunk when this row would exceed the body height, allowing a small
                // tolerance. A chunk always takes at least one row, so an over-tall row gets a
                // chunk of its own; heights 40, 40 and 30 in a 100-high body give chunks [40, 40]
                // and [30].
                if (values.Count > 0 && num17 + item2 > num14 + 1E-06)
                {
                    list.Add(values.ToArray());
                    values.Clear();
                    num17 = 0.0;
                }
                values.Add(new global::System.Tuple<int, global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>>(rowIndex, new global::System.Tuple<double, global::System.Tuple<double, global::Microsoft.FSharp.Collections.FSharpList<string>>[]>(item2, item3)));
                num17 += item2;
                tailOrNull3 = tailOrNull4;
                tailOrNull4 = tailOrNull3.TailOrNull;
            }
            if (values.Count > 0)
            {
                list.Add(values.ToArray());
            }
        }
        // Chunk numbering starts after the pages already present, and the total includes them;
        // both go to PageDrawFunction.
        int num18 = pages.Count;
        int num19 = num18 + list.Count;
        double num20 = table.fontSize * 0.62;
        // A caption template in the document language, defaulting to Korean. Its characters are
        // added to usedChars before drawing so the font check in resolveFinalFont covers them.
        string text = ((docLanguage ?? "") switch
        {
            "de" => "Zeilen 0-9999 von 9999 · Blatt 99 / 99", 
            "ja" => "行 0-9999 / 9999 · シート 99 / 99", 
            "en" => "rows 0-9999 of 9999 · sheet 99 / 99", 
            _ => "행 0-9999 / 전체 9999 · 시트 99 / 99", 
        }) ?? "";
        for (int j = 0; j <= text.Length - 1; j++)
        {
            char item4 = text[j];
            bool flag = usedChars.Add(item4);
        }
        // Draws each chunk in order with its index through PageDrawFunction, passing the layout
        // values computed above.
        global::Microsoft.FSharp.Collections.SeqModule.IterateIndexed(new global::AddressParsing.PdfHelpers.PageDrawFunction(this, block, table, num, num2, num3, num4, array, num10, num11, num13, num18, num19, num20), list);
        return list.Count;
    }

    /// <summary>
    /// Returns the sorted used characters and the font for the whole document. The effective system
    /// font is kept only if no visible used character is missing from it while the stroke font
    /// supports it; one such character sends the whole document to the stroke font (None).
    /// Characters neither font covers do not force the fallback.
    /// </summary>
    internal global::System.Tuple<char[], global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont>> resolveFinalFont()
    {
        PdfDocument pdfDocument = this;
        char[] item;
        global::System.Collections.Generic.SortedSet<char> sortedSet = usedChars;
        item = global::Microsoft.FSharp.Collections.SeqModule.ToArray(sortedSet);
        char[] item2 = item;
        global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> fSharpOption = pdfDocument.effectiveSystemFont();
        global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> item3;
        if ((object)fSharpOption == null)
        {
            item3 = null;
        }
        else
        {
            global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont> value = fSharpOption;
            Iso7200TrueTypeSubset.TrueTypeFont font = value.Value;
            bool flag = false;
            int num = 0;
            // Stops at the first character that forces the fallback.
            while (true)
            {
                bool num2;
                if (!flag)
                {
                    num2 = num < item.Length;
                }
                else
                {
                    num2 = false;
                }
                if (!num2)
                {
                    break;
                }
                char c = item[num];
                bool flag2;
                // Spaces and control characters never force the fallback.
                if (c > ' ')
                {
                    flag2 = Iso7200TrueTypeSubset.glyphIdOf(font, c) == 0 && Iso7200StrokeFont.isSupportedGlyph(c);
                }
                else
                {
                    flag2 = false;
                }
                flag = flag2;
                num++;
            }
            if (flag)
            {
                item3 = null;
            }
            else
            {
                item3 = global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont>.Some(font);
            }
        }
        return new global::System.Tuple<char[], global::Microsoft.FSharp.Core.FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont>>(item2, item3);
    }
}
