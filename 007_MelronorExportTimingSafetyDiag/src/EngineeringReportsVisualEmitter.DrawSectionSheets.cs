/*
 * Draws one section table across one or more PDF pages. A pagination helper supplies the column
 * widths and the rows grouped per page, each row with its wrapped height. Each page then gets a
 * title block, a section heading, a shaded header band, zebra-striped rows, grid lines, an outer
 * frame and a localized footer. Rows stack downward from a fixed table top, and a shared mutable y
 * reference lets the cell drawer place each cell's lines against the current row. The helper's
 * column widths drive header text, cell x positions and vertical rules alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Export_Abstractions = global::Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag
{
  public static partial class EngineeringReportsVisualEmitter
  {
    /// <summary>
    /// Draws every sheet of sec, one PDF page per pagination entry; grandTotal is only passed on to
    /// the title block and footer as the overall sheet count.
    /// </summary>
    internal static void drawSectionSheets(Export_Abstractions.PdfDocument doc, Export_Abstractions.PdfTitleBlock block, int grandTotal, EngineeringReportsVisualEmitter.PdfSectionTable sec)
    {
      double pageWidth5 = doc.PageWidth;
      double pageHeight5 = doc.PageHeight;
      // Usable table width is the page width less a 26-point margin on each side; 26 is reused
      // below as the left edge of every element.
      double num = pageWidth5 - (2.0 * 26.0);
      // Item1 holds one width per column; Item2 holds one entry per page, pairing the page's first
      // row index with its rows as (height, lines per cell).
      Tuple<double[], FSharpList<Tuple<int, FSharpList<Tuple<double, string[][]>>>>> tuple = EngineeringReportsVisualEmitter.paginateWrappedSectionRows(doc, pageWidth5, pageHeight5, sec);
      double[] item = tuple.Item1;
      FSharpList<Tuple<int, FSharpList<Tuple<double, string[][]>>>> item2 = tuple.Item2;
      // Table top edge (y grows upward), 64 points below the page top, under the title and
      // subtitle drawn at 36 and 50 below.
      double num2 = pageHeight5 - 64.0;
      int num3 = 0;
      for (FSharpList<Tuple<int, FSharpList<Tuple<double, string[][]>>>> fSharpList = item2; fSharpList.TailOrNull != null; fSharpList = fSharpList.TailOrNull)
      {
        Tuple<int, FSharpList<Tuple<double, string[][]>>> headOrDefault = fSharpList.HeadOrDefault;
        int num4 = num3;
        int item3 = headOrDefault.Item1;
        FSharpList<Tuple<double, string[][]>> item4 = headOrDefault.Item2;
        int pdfPageNo = doc.BeginPage();
        doc.DrawTitleBlock(block, pdfPageNo, grandTotal);
        string text;
        // The suffix appears only when the section spans several pages, e.g. the second of three
        // pages gives " (2 / 3)".
        if (item2.Length > 1)
        {
          text = FSharpFunc<int, int>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(" (%d / %d)")), num4 + 1, item2.Length);
        }
        else
        {
          text = "";
        }
        string titleSuffix = text;
        doc.DrawTextFittedColored(26.0, pageHeight5 - 36.0, 11.0, 7.5, num, sec.sectionTitleValue + titleSuffix, EngineeringReportsVisualEmitter.cNavy);
        doc.DrawTextFittedColored(26.0, pageHeight5 - 50.0, 7.2, 5.2, num, sec.sectionSubValue, EngineeringReportsVisualEmitter.cSlate);
        // The header band is 19 points tall; num5 is its bottom edge and also the top of the first
        // row.
        double num5 = num2 - 19.0;
        doc.DrawRect(26.0, num5, num, 19.0, 0.0, FSharpOption<Export_Abstractions.PdfColor>.Some(EngineeringReportsVisualEmitter.cHeaderFill));
        double num6 = 26.0;
        int num7 = 0;
        for (FSharpList<string> fSharpList2 = sec.headerList; fSharpList2.TailOrNull != null; fSharpList2 = fSharpList2.TailOrNull)
        {
          string headOrDefault2 = fSharpList2.HeadOrDefault;
          int i = num7;
          // Header text is inset 3.5 points on each side, so it is fitted to the column width
          // minus 7.
          doc.DrawTextFittedColored(num6 + 3.5, num5 + 5.5, 7.4, 5.0, item[i] - 7.0, headOrDefault2, EngineeringReportsVisualEmitter.cNavy);
          num6 += item[i];
          num7++;
        }
        // Kept in a reference cell so CellLineDrawer sees the current row's top; it moves to the
        // row bottom only after every cell of the row is drawn.
        FSharpRef<double> stepCurRef = new FSharpRef<double>(num5);
        List<double> list = new List<double>();
        num7 = 0;
        for (FSharpList<Tuple<double, string[][]>> fSharpList3 = item4; fSharpList3.TailOrNull != null; fSharpList3 = fSharpList3.TailOrNull)
        {
          Tuple<double, string[][]> headOrDefault3 = fSharpList3.HeadOrDefault;
          int j = num7;
          double item5 = headOrDefault3.Item1;
          string[][] item6 = headOrDefault3.Item2;
          double num8 = stepCurRef.contents - item5;
          // Rows at indices 1, 3, ... get the zebra fill, drawn before their text so the text
          // stays on top.
          if (j % 2 == 1)
          {
            doc.DrawRect(26.0, num8, num, item5, 0.0, FSharpOption<Export_Abstractions.PdfColor>.Some(EngineeringReportsVisualEmitter.cZebraFill));
          }
          FSharpRef<double> x2Ref = new FSharpRef<double>(26.0);
          for (int k = 0; k < item.Length; k++)
          {
            string[] value;
            // Missing cells become one empty line, so the x cursor still advances by every column
            // width.
            if (k < item6.Length)
            {
              value = item6[k];
            }
            else
            {
              string[] emptyCell = new string[] { "" };
              value = emptyCell;
            }
            EngineeringReportsVisualEmitter.CellLineDrawer cellLineDrawer = new EngineeringReportsVisualEmitter.CellLineDrawer(doc, item, stepCurRef, x2Ref, k);
            // Called once per line of the cell, with that line's index; x2Ref holds the column's
            // left edge.
            ArrayModule.IterateIndexed<string>(cellLineDrawer, value);
            x2Ref.contents += item[k];
          }
          list.Add(num8);
          stepCurRef.contents = num8;
          num7++;
        }
        // Bottom of the last row, or the header bottom when the page has no rows.
        double contents = stepCurRef.contents;
        doc.DrawLine(26.0, num5, 26.0 + num, num5, 0.7, EngineeringReportsVisualEmitter.cNavy);
        int num9 = 0;
        // Separators go under every row but the last, whose bottom meets the outer frame; with
        // zero or one row the loop is skipped.
        int length = list.Count - 2;
        if (length >= num9)
        {
          do
          {
            double lineYt = list[num9];
            doc.DrawLine(26.0, lineYt, 26.0 + num, lineYt, 0.3, EngineeringReportsVisualEmitter.cBorder);
            num9++;
          }
          while (num9 != length + 1);
        }
        double num10 = 26.0;
        num9 = 0;
        // Rules mark only the inner column boundaries, from the table top to the last row; e.g.
        // four columns give three rules.
        length = item.Length - 2;
        if (length >= num9)
        {
          do
          {
            num10 += item[num9];
            doc.DrawLine(num10, num2, num10, contents, 0.35, EngineeringReportsVisualEmitter.cBorder);
            num9++;
          }
          while (num9 != length + 1);
        }
        doc.DrawRect(26.0, contents, num, num2 - contents, 0.7, null);
        int computeSheetTotalAfter;
        // For a non-empty section, start 41 with 20 rows on the page gives 41–60; an empty section
        // shows 0–0.
        if (sec.rowList.TailOrNull != null)
        {
          computeSheetTotalAfter = item3 + item4.Length - 1;
        }
        else
        {
          computeSheetTotalAfter = 0;
        }
        int rowEnd = computeSheetTotalAfter;
        // Footer width example: page width 842 gives 822 − 295 = 527, minus 36, so 491 points,
        // never below 40.
        double num11 = pageWidth5 - 20.0;
        double num14 = Math.Min(295.0, pageWidth5 - 40.0);
        double xRotate = num11 - num14;
        double num15 = Math.Max(40.0, xRotate - 26.0 - 10.0);
        int length2 = sec.rowList.Length;
        int rowFirst;
        if (sec.rowList.TailOrNull != null)
        {
          rowFirst = item3;
        }
        else
        {
          rowFirst = 0;
        }
        string text2 = doc.Language;
        string text3;
        // Any language other than ko, de or ja gets English; every variant takes the same five
        // numbers in the same order.
        if (string.Equals(text2, "ko"))
        {
          text3 = FSharpFunc<int, int>.InvokeFast<int, int, int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>("행 %d–%d / 전체 %d  |  시트 %d / %d  |  offlineValidation = ISO7200-PDF-XREF-1  |  vendorIdeImport = NOT_RUN  |  physicalAcceptance = NOT_RUN")), rowFirst, rowEnd, length2, pdfPageNo, grandTotal);
        }
        else if (string.Equals(text2, "de"))
        {
          text3 = FSharpFunc<int, int>.InvokeFast<int, int, int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>("Zeilen %d–%d von %d  |  Blatt %d / %d  |  offlineValidation = ISO7200-PDF-XREF-1  |  vendorIdeImport = NOT_RUN  |  physicalAcceptance = NOT_RUN")), rowFirst, rowEnd, length2, pdfPageNo, grandTotal);
        }
        else if (string.Equals(text2, "ja"))
        {
          text3 = FSharpFunc<int, int>.InvokeFast<int, int, int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>("行 %d–%d / %d  |  シート %d / %d  |  offlineValidation = ISO7200-PDF-XREF-1  |  vendorIdeImport = NOT_RUN  |  physicalAcceptance = NOT_RUN")), rowFirst, rowEnd, length2, pdfPageNo, grandTotal);
        }
        else
        {
          text3 = FSharpFunc<int, int>.InvokeFast<int, int, int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>, Unit, string, string, Tuple<int, int, int, int, int>>("Rows %d–%d of %d  |  Sheet %d / %d  |  offlineValidation = ISO7200-PDF-XREF-1  |  vendorIdeImport = NOT_RUN  |  physicalAcceptance = NOT_RUN")), rowFirst, rowEnd, length2, pdfPageNo, grandTotal);
        }
        string footerText = text3;
        // The footer sits 11 points under the table, but no lower than y = 136.
        doc.DrawTextFittedColored(26.0, Math.Max(136.0, contents - 11.0), 6.2, 4.8, num15, footerText, EngineeringReportsVisualEmitter.cMuted);
        num3++;
      }
    }
  }
}
