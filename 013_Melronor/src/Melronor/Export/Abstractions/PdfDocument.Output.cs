using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using AddressParsing;

namespace Melronor.Export.Abstractions;

public partial class PdfDocument
{
    /// <summary>
    /// A document without pages on the given paper. With SystemThenEmbedded the system font found
    /// on the machine (if any) is used; EmbeddedOnly always uses the stroke font.
    /// </summary>
    public PdfDocument(PdfPaper paper, PdfFontPolicy fontPolicy)
    {
        this.paper = paper;
        this.fontPolicy = fontPolicy;
        Tuple<double, double> size = Iso7200PdfInternals.paperDimensions(paper);
        this.pageWidth = size.Item1;
        this.pageHeight = size.Item2;
        this.docLanguage = "ko";
        this.systemFont = fontPolicy.IsSystemThenEmbedded ? PdfHelpers.CachedFont.Value : null;
        this.pages = new List<List<PdfContentOp>>();
        this.usedChars = new SortedSet<char>();
        this.num = PdfHelpers.FormatNumberFunction.Instance;
        this.black = new PdfColor(0.0, 0.0, 0.0);
    }

    /// <summary>
    /// Draws the ISO 5457 frame with its zone grid and the ISO 7200 title block on the current
    /// page: four rows in the lower right corner, the sheet cell showing "sheet / total".
    /// </summary>
    internal void drawTitleBlock(PdfTitleBlock block, int sheetIndex, int totalSheets)
    {
        const double margin = 20.0;
        double tbScale = paper.Tag == 3 ? 1.32 : 1.0;
        double tbH = 110.0 * (paper.Tag == 3 ? 1.25 : 1.0);
        drawRect(margin, margin, pageWidth - 2.0 * margin, pageHeight - 2.0 * margin, 1.4, null);
        // Zone grid: numbered columns along the top and bottom, lettered rows along the sides.
        Tuple<int, int> grid = zoneGridSpec();
        double zoneW = (pageWidth - 2.0 * margin) / grid.Item1;
        double zoneH = (pageHeight - 2.0 * margin) / grid.Item2;
        for (int c = 0; c < grid.Item1; c++)
        {
            double x = margin + zoneW * c;
            if (c > 0)
            {
                drawLine(x, margin - 8.0, x, margin, 0.5, black);
                drawLine(x, pageHeight - margin, x, pageHeight - margin + 8.0, 0.5, black);
            }
            string label = (c + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            drawText(x + zoneW / 2.0 - measure(6.0, label) / 2.0, pageHeight - margin + 6.0, 6.0, label, null);
            drawText(x + zoneW / 2.0 - measure(6.0, label) / 2.0, margin - 14.0, 6.0, label, null);
        }
        for (int r = 0; r < grid.Item2; r++)
        {
            double y = pageHeight - margin - zoneH * r;
            if (r > 0)
            {
                drawLine(margin - 8.0, y, margin, y, 0.5, black);
                drawLine(pageWidth - margin, y, pageWidth - margin + 8.0, y, 0.5, black);
            }
            string label = ((char)('A' + r)).ToString();
            drawText(margin - 14.0, y - zoneH / 2.0 - 2.0, 6.0, label, null);
            drawText(pageWidth - margin + 6.0, y - zoneH / 2.0 - 2.0, 6.0, label, null);
        }
        // The sheet fraction is only written at output time; its characters are recorded now.
        foreach (char ch in "0123456789 /") usedChars.Add(ch);
        double blockW = Math.Min(510.24 * tbScale, pageWidth - 2.0 * margin);
        double x0 = pageWidth - margin - blockW;
        double rowH = tbH / 4.0;
        var labelColor = new PdfColor(0.35, 0.42, 0.48);
        double capPt = 5.5 * tbScale;
        double minValPt = 4.5;
        Func<string, string> v = Iso7200PdfInternals.orDash;
        var rows = new[]
        {
            new[] { Tuple.Create(0.5, "OWNER", v(block.owner), 8.0, false), Tuple.Create(0.5, "PROJECT", v(block.project), 8.0, false) },
            new[] { Tuple.Create(0.76, "TITLE", v(block.drawingTitle), 11.0, false), Tuple.Create(0.24, "SEAL", v(block.sealDigest), 6.0, false) },
            new[] { Tuple.Create(0.25, "DRAWN", v(block.drawnBy), 8.0, false), Tuple.Create(0.25, "CHECKED", v(block.checkedBy), 8.0, false),
                    Tuple.Create(0.25, "APPROVED", v(block.approvedBy), 8.0, false), Tuple.Create(0.25, "ISSUED", v(block.issueDate), 8.0, false) },
            new[] { Tuple.Create(0.3, "DRAWING NO.", v(block.drawingNo), 8.0, false), Tuple.Create(0.1, "REV", v(block.revision), 8.0, false),
                    Tuple.Create(0.12, "SCALE", v(block.scale), 8.0, false), Tuple.Create(0.1, "UNIT", v(block.unit), 8.0, false),
                    Tuple.Create(0.14, "SHEET", "", 8.0, true), Tuple.Create(0.24, "SOURCE", v(block.sourceHash), 6.0, false) },
        };
        double yTop = margin + tbH;
        foreach (var row in rows)
        {
            PdfHelpers.DrawTitleCellRow(this, sheetIndex, totalSheets, tbScale, blockW, x0, rowH, labelColor, capPt, minValPt, yTop, ListModule.OfArray(row));
            yTop -= rowH;
        }
        drawRect(x0, margin, blockW, tbH, 1.4, null);
    }

    /// <summary>The caption of a table footer in the document language.</summary>
    internal string footerCaption(PdfContentOp.PdfTableFooter footer)
    {
        int total = Math.Max(footer._minTotal, pages.Count);
        string format = (docLanguage ?? "") switch
        {
            "de" => "Zeilen {0}-{1} von {2} · Blatt {3} / {4}",
            "ja" => "行 {0}-{1} / {2} · シート {3} / {4}",
            "en" => "rows {0}-{1} of {2} · sheet {3} / {4}",
            _ => "행 {0}-{1} / 전체 {2} · 시트 {3} / {4}",
        };
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, footer._firstRow, footer._lastRow, footer._totalRows, footer._sheetIdx, total);
    }

    /// <summary>
    /// Serialises the document as PDF 1.7: catalog, page tree, one Type0 font (Identity-H, CID
    /// i+1 = i-th used character) with its embedded TrueType program and ToUnicode map, then each
    /// page with its content stream, an xref table and the trailer.
    /// </summary>
    internal byte[] toBytes()
    {
        if (pages.Count == 0)
        {
            throw new InvalidOperationException("EXPORT-E500_PDF_NO_PAGE: BeginPage must be called before drawing");
        }
        // Sheet totals and table footers are only known now; their text is fixed first so its
        // characters take part in the font choice.
        var late = new Dictionary<PdfContentOp, Tuple<double, string>>(HashIdentity.Reference<PdfContentOp>());
        foreach (var page in pages)
        {
            foreach (var op in page)
            {
                Tuple<double, string> text = null;
                if (op is PdfContentOp.PdfSheetFraction fraction)
                {
                    text = Tuple.Create(0.0, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} / {1}", fraction._sheetIdx, Math.Max(fraction._minTotal, pages.Count)));
                }
                else if (op is PdfContentOp.PdfTableFooter footer)
                {
                    text = fitText(footer._fontSizePt, footer._minFontSizePt, footer._maxWidthPt, footerCaption(footer));
                }
                if (text != null)
                {
                    late[op] = text;
                    foreach (char ch in text.Item2) usedChars.Add(ch);
                }
            }
        }
        Tuple<char[], FSharpOption<Iso7200TrueTypeSubset.TrueTypeFont>> final = resolveFinalFont();
        char[] chars = final.Item1;
        var cid = new Dictionary<char, int>();
        ArrayModule.IterateIndexed(new PdfHelpers.CidAssignFunction(cid), chars);

        byte[] fontBytes;
        FSharpList<int> widths;
        string fontName;
        byte[] cidToGid = null;
        if (final.Item2 == null)
        {
            Iso7200TrueTypeSubset.SubsetFont program = Iso7200StrokeFont.buildFontProgram(chars);
            fontBytes = program.fontBytes;
            widths = program.widths;
            fontName = program.baseFont;
        }
        else
        {
            Iso7200TrueTypeSubset.TrueTypeFont font = final.Item2.Value;
            fontBytes = font.data;
            fontName = font.postScriptName;
            var w = new List<int>();
            cidToGid = new byte[2 * (chars.Length + 1)];
            for (int i = 0; i < chars.Length; i++)
            {
                int gid = Iso7200TrueTypeSubset.glyphIdOf(font, chars[i]);
                cidToGid[2 * (i + 1)] = (byte)(gid >> 8);
                cidToGid[2 * (i + 1) + 1] = (byte)gid;
                w.Add(PdfHelpers.ToGlyphUnits(font, Iso7200TrueTypeSubset.advanceWidth(font, gid)));
            }
            widths = SeqModule.ToList(w);
        }
        // Subset tag from the font program's digest, e.g. "KQZABC+".
        byte[] digest = System.Security.Cryptography.SHA256.HashData(fontBytes);
        var tag = new StringBuilder();
        for (int i = 0; i < 6; i++) tag.Append(Iso7200TrueTypeSubset.DigestLetter(digest, i));
        string baseFont = tag + "+" + fontName;

        var memory = new MemoryStream();
        var offsets = new Dictionary<int, long>();
        PdfHelpers.WriteAscii(memory, "%PDF-1.7\n");
        memory.Write(new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' }, 0, 6);
        int fontObj = 3, cidFontObj = 4, descriptorObj = 5, fileObj = 6, toUnicodeObj = 7;
        int mapObj = cidToGid == null ? 0 : 8;
        int firstPageObj = cidToGid == null ? 8 : 9;
        var kids = new StringBuilder();
        for (int p = 0; p < pages.Count; p++) kids.Append(PdfHelpers.IntToStringFormatter.Instance.Invoke(firstPageObj + 2 * p)).Append(' ');
        PdfHelpers.WriteObjectWithBody(memory, offsets, 1, "/Type /Catalog /Pages 2 0 R");
        PdfHelpers.WriteObjectWithBody(memory, offsets, 2, "/Type /Pages /Kids [" + kids.ToString().TrimEnd() + "] /Count " + pages.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
        PdfHelpers.WriteObjectWithBody(memory, offsets, fontObj, "/Type /Font /Subtype /Type0 /BaseFont /" + baseFont + " /Encoding /Identity-H /DescendantFonts [4 0 R] /ToUnicode 7 0 R");
        var w1000 = new StringBuilder();
        foreach (int width in widths) w1000.Append(width.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(' ');
        PdfHelpers.WriteObjectWithBody(memory, offsets, cidFontObj, "/Type /Font /Subtype /CIDFontType2 /BaseFont /" + baseFont
            + " /CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> /FontDescriptor 5 0 R /DW 1000 /W [1 ["
            + w1000.ToString().TrimEnd() + "]] /CIDToGIDMap " + (cidToGid == null ? "/Identity" : "8 0 R"));
        PdfHelpers.WriteObjectWithBody(memory, offsets, descriptorObj, "/Type /FontDescriptor /FontName /" + baseFont
            + " /Flags 4 /FontBBox [-100 -250 1000 950] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 700 /StemV 80 /FontFile2 6 0 R");
        PdfHelpers.WriteStreamObject(memory, offsets, fileObj, " /Length1 " + fontBytes.Length.ToString(System.Globalization.CultureInfo.InvariantCulture), fontBytes);
        PdfHelpers.WriteStreamObject(memory, offsets, toUnicodeObj, "", Encoding.ASCII.GetBytes(Iso7200StrokeFont.buildToUnicodeCMap(chars)));
        if (cidToGid != null) PdfHelpers.WriteStreamObject(memory, offsets, mapObj, "", cidToGid);
        for (int p = 0; p < pages.Count; p++)
        {
            var content = new StringBuilder();
            foreach (var op in pages[p])
            {
                switch (op)
                {
                    case PdfContentOp.PdfRaw raw:
                        content.Append(raw.item);
                        break;
                    case PdfContentOp.PdfGlyphs glyphs:
                        content.Append(PdfHelpers.EncodeHexGlyphIds(cid, glyphs.item));
                        break;
                    case PdfContentOp.PdfSheetFraction _:
                        content.Append(PdfHelpers.EncodeHexGlyphIds(cid, late[op].Item2));
                        break;
                    default:
                        var fitted = late[op];
                        if (fitted.Item2.Length > 0)
                        {
                            content.Append("/F1 ").Append(num.Invoke(fitted.Item1)).Append(" Tf ").Append(PdfHelpers.EncodeHexGlyphIds(cid, fitted.Item2)).Append(" Tj");
                        }
                        break;
                }
            }
            int pageObj = firstPageObj + 2 * p;
            PdfHelpers.WriteObjectWithBody(memory, offsets, pageObj, "/Type /Page /Parent 2 0 R /MediaBox [0 0 " + num.Invoke(pageWidth) + " " + num.Invoke(pageHeight)
                + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + PdfHelpers.IntToStringFormatter.Instance.Invoke(pageObj + 1));
            PdfHelpers.WriteStreamObject(memory, offsets, pageObj + 1, "", Encoding.UTF8.GetBytes(content.ToString()));
        }
        int size = firstPageObj + 2 * pages.Count;
        long xref = memory.Position;
        var table = new StringBuilder();
        table.Append("xref\n0 ").Append(size.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
        table.Append("0000000000 65535 f\r\n");
        for (int n = 1; n < size; n++) table.Append(offsets[n].ToString("D10", System.Globalization.CultureInfo.InvariantCulture)).Append(" 00000 n\r\n");
        table.Append("trailer\n<< /Size ").Append(size.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(" /Root 1 0 R >>\n");
        table.Append("startxref\n").Append(xref.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append("\n%%EOF\n");
        PdfHelpers.WriteAscii(memory, table.ToString());
        return memory.ToArray();
    }
}
