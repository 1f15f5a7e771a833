/*
 * Renders the master overview page of a timing PDF: a title band, a left panel with a Gantt chart
 * of the production critical-path analysis, and a right panel listing segment-to-sheet index
 * entries. DrawMasterOverviewSheet opens the page and derives both panels' geometry from the page
 * width and height. It then forces the lazily computed analysis and either prints its error pair
 * or passes the Ok result to DrawCpmScheduleSheet, which draws a scaled time axis and one bar per
 * work row. Labels follow the language codes "ko", "de" and "ja", with English as the fallback.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Export.Abstractions;

namespace Melronor.Export.TimingSafetyDiag {
  public static partial class TimingAndHandshakeEmitter {
    /// <summary>
    /// Returns Some only when the node under key is non-null and holds a JSON number; a missing key
    /// or a non-numeric value such as a string yields null, which F# reads as None.
    /// </summary>
    internal static FSharpOption<double> GetOptionalDouble(Chart c, string key) {
      var jsonElement = c.LimitsJson[key];
      if (jsonElement != null && jsonElement.GetValueKind() == JsonValueKind.Number) {
        return FSharpOption<double>.Some(jsonElement.GetValue<double>());
      }
      return null;
    }

    /// <summary>
    /// Reads matchValue.ResultValue without checking it, so callers must pass only an Ok result;
    /// DrawMasterOverviewSheet checks IsError before calling.
    /// </summary>
    internal static void DrawCpmScheduleSheet(string lang, bool isA3, PdfDocument doc, double scan, PdfColor grey, PdfColor navy, PdfColor teal, PdfColor slate, PdfColor crimson, PdfColor gridColor, PdfColor panelFill, double bodyTop, double availH, double leftW, FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>> matchValue, Unit unitVar) {
        var cpm = matchValue.ResultValue;
        var sct = cpm.Quantized2;
        var critSet = new FSharpSet<string>(cpm.Cpm2.CriticalWorkIds);
        string deci;
        
        // In the delimited mode the header reports how many reset back edges were cut to unroll
        // one cycle; any other mode is labelled "[DAG]".
        if (cpm.ScheduleMode2 == "ROUND_BACK_EDGE_DELIMITED") {
            switch (lang) {
                case "ko":
                    deci = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("[=|> 순환 복귀 경계 %d건 분리 · 1-사이클 전개]")).Invoke(cpm.DelimitedResetBackEdges2.Length);
                    break;
                case "de":
                    deci = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("[=|> Zyklus-1 an %d Rücksetzkante(n)]")).Invoke(cpm.DelimitedResetBackEdges2.Length);
                    break;
                case "ja":
                    deci = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("[=|> 循環復帰 %d箇所分離・第1サイクル展開]")).Invoke(cpm.DelimitedResetBackEdges2.Length);
                    break;
                default:
                    deci = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("[=|> Cycle-1 delimited at %d reset edge(s)]")).Invoke(cpm.DelimitedResetBackEdges2.Length);
                    break;
            }
        } else {
            deci = "[DAG]";
        }

        // The curried printf is fed its five arguments in format order, and numbers use invariant
        // culture with at most three decimals, so 12.3456 prints as "12.346".
        string infoIndep = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, Tuple<string, string, int, string, string>>("NominalCT %s ms  |  ScanQuantizedCT %s ms (+%d hops x %s ms)  %s"))
            .Invoke(sct.nominalPhysicalCtMs.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture))
            .Invoke(sct.scanQuantizedCtMs.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture))
            .Invoke(sct.criticalHops)
            .Invoke(scan.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture))
            .Invoke(deci);

        doc.DrawTextFittedColored(35.0, bodyTop - 14.0, 7.2, 5.0, leftW - 14.0, infoIndep, navy);

        // Row budget is the panel height, less 36 units of header, at 13.5 units per row, with at
        // least 4 rows; for availH 300 that is floor(264 / 13.5) = 19.
        int wish = Math.Max(4, (int)Math.Floor((availH - 36.0) / 13.5));
        // When rows overflow the budget, they are ordered by an (int, double) key built from the
        // critical set and the first wish rows are kept. That subset is then re-sorted by a
        // (double, string) key for display.
        var shown = cpm.Cpm2.Rows.Length <= wish
            ? cpm.Cpm2.Rows
            : ListModule.SortBy<SharedCpmRow, Tuple<double, string>>(RowSortKeyProvider.Instance, ListModule.Truncate(wish, ListModule.SortBy<SharedCpmRow, Tuple<int, double>>(new CriticalFlagAndStart(critSet), cpm.Cpm2.Rows)));

        // The left gutter holds row labels and is wider on A3. The bar area is what remains after
        // 62 units for the range column and 22 of margin, and is never narrower than 48.
        double gutter = isA3 ? 168.0 : 118.0;
        double ct0 = 35.0 + gutter;
        double cw = Math.Max(48.0, leftW - gutter - 62.0 - 22.0);
        // The axis spans the critical path length, floored at 1 ms so a zero-length path cannot
        // divide by zero when bars are scaled.
        double timeSpanRef = Math.Max(1.0, cpm.Cpm2.CriticalPathMs);
        // Row pitch shares the height among the shown rows, capped at 15; Math.Max(1, ...) keeps
        // an empty list from dividing by zero. For availH 300 and 19 rows the pitch is 266 / 19 =
        // 14.
        double pitch = Math.Min(15.0, (availH - 34.0) / Math.Max(1, shown.Length));

        // Five gridlines mark 0, 25, 50, 75 and 100 percent of the axis span. The last label is
        // shifted further left and gets the " ms" suffix, and the lines stop 6 units above the
        // panel bottom at 152.
        for (int i = 0; i < 5; i++) {
            double tx = ct0 + cw * i / 4.0;
            doc.DrawLine(tx, bodyTop - 24.0, tx, 152.0 + 6.0, 0.25, gridColor);
            doc.DrawTextColored(tx - (i == 4 ? 18.0 : 4.0), bodyTop - 21.0, 5.0, (timeSpanRef * i / 4.0).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + (i == 4 ? " ms" : ""), grey);
        }

        int z = 0;
        foreach (var r in shown) {
            double y = bodyTop - 35.0 - z * pitch;
            bool crit = critSet.Contains(r.WorkId);
            PdfColor luesange = crit ? crimson : teal;
            
            doc.DrawTextFittedColored(35.0, y, 6.1, 4.6, gutter - 4.0, (crit ? "[CRIT] " : "") + r.WorkId, crit ? crimson : navy);
            doc.DrawRect(ct0, y - 1.5, cw, Math.Max(5.5, pitch * 0.54), 0.15, FSharpOption<PdfColor>.Some(panelFill));
            
            // The start is clamped to 2 units before the axis end so late rows stay visible. Width
            // is at least 2.2 and is clipped at the axis end. With span 100, cw 200, start 40 and
            // duration 30, the bar sits at ct0 + 80 and is 60 wide.
            double x0 = Math.Min(ct0 + cw - 2.0, ct0 + r.EarliestStartMs / timeSpanRef * cw);
            double wPix = Math.Max(2.2, r.DurationMs / timeSpanRef * cw);
            doc.DrawRect(x0, y - 1.5, Math.Min(wPix, ct0 + cw - x0), Math.Max(5.5, pitch * 0.54), 0.0, FSharpOption<PdfColor>.Some(luesange));
            
            // Right column shows the earliest start and earliest finish as "start..finish".
            doc.DrawTextFittedColored(ct0 + cw + 4.0, y, 5.6, 4.5, 62.0, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s..%s")).Invoke(r.EarliestStartMs.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)).Invoke(r.EarliestFinishMs.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)), slate);
            z++;
        }
    }

    internal static void DrawMasterOverviewSheet(FSharpList<Chart> charts, string lang, bool isA3, PdfDocument doc, PdfTitleBlock block, double scan, Lazy<FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>>> prodCpm, PdfColor grey, PdfColor navy, PdfColor teal, PdfColor blue, PdfColor slate, PdfColor crimson, PdfColor gridColor, PdfColor panelFill, double headerAvail, int totalSheets, double w, double h, int sheetNo, FSharpList<Tuple<string, string, string, int>> tocEntries) {
      // The page is begun and its title block stamped with this sheet's number before any body
      // drawing.
      int pageIndex = doc.BeginPage();
      doc.DrawTitleBlock(block, sheetNo, totalSheets);

      string header;
      string caption;
      if (lang == "ko") {
          header = "마스터 라인 사이클 타이밍 총괄도 및 세그먼트 도면 목차 (Master Cycle Overview & Sheet Index)";
          caption = "1-사이클 임계경로(Critical Path) 간트 스케줄 · 스캔 양자화 오버헤드 · 세그먼트별 시트 색인 (runtime / physicalAcceptance = NOT_RUN)";
      } else if (lang == "de") {
          header = "Master-Zyklusübersicht & Blattverzeichnis (Master Cycle Overview & Sheet Index)";
          caption = "Kritischer-Pfad-Gantt · Scan-Quantisierung · Segment-Blattindex (runtime / physicalAcceptance = NOT_RUN)";
      } else if (lang == "ja") {
          header = "マスターサイクル全体タイミング総括図およびシート目次 (Master Cycle Overview & Index)";
          caption = "1サイクル臨界経路ガントスケジュール・スキャン量子化・セグメント別シート索引 (runtime / physicalAcceptance = NOT_RUN)";
      } else {
          header = "Master Line Cycle Timing Overview & Segment Sheet Index (TOC)";
          caption = "Full-cycle Critical Path Gantt schedule · Scan-quantized CT · Segment-to-sheet index (runtime / physicalAcceptance = NOT_RUN)";
      }

      doc.DrawRect(28.0, h - 62.0, w - 56.0, 32.0, 0.5, FSharpOption<PdfColor>.Some(panelFill));
      doc.DrawTextFittedColored(36.0, h - 43.0, 11.5, 7.5, headerAvail - 16.0, header, navy);
      doc.DrawTextFittedColored(36.0, h - 55.0, 6.5, 4.9, headerAvail - 16.0, caption, slate);

      // The body runs from 72 units below the top down to a fixed bottom at 152. The left panel
      // takes 54 percent of the width left after 68 units of margins, and the index panel takes
      // the rest after a 12-unit gap.
      double bodyTop = h - 72.0;
      double availH = bodyTop - 152.0;
      double leftW = (w - 68.0) * 0.54;
      double tocX = 28.0 + leftW + 12.0;
      double tocW = w - 28.0 - tocX;

      doc.DrawRect(28.0, 152.0, leftW, availH, 0.45, null);
      // Accessing Value forces the lazy analysis here. An error is shown as its two strings joined
      // by ": " in crimson instead of the chart.
      var cpmResult = prodCpm.Value;
      if (cpmResult.IsError) {
          doc.DrawTextFittedColored(35.0, bodyTop - 24.0, 7.5, 5.2, leftW - 14.0, cpmResult.ErrorValue.Item1 + ": " + cpmResult.ErrorValue.Item2, crimson);
      } else {
          DrawCpmScheduleSheet(lang, isA3, doc, scan, grey, navy, teal, slate, crimson, gridColor, panelFill, bodyTop, availH, leftW, cpmResult, null);
      }

      doc.DrawRect(tocX, 152.0, tocW, availH, 0.45, null);

      string txx;
      if (lang == "ko") {
          txx = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("세그먼트 시트 색인 (총 %d개 세그먼트 → %d매 압축 배치)")).Invoke(charts.Length).Invoke(totalSheets);
      } else if (lang == "de") {
          txx = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Segment-Blattverzeichnis (%d Segmente auf %d Blättern)")).Invoke(charts.Length).Invoke(totalSheets);
      } else if (lang == "ja") {
          txx = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("セグメント別シート索引 (全%dセグメント → %dシート集約)")).Invoke(charts.Length).Invoke(totalSheets);
      } else {
          txx = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("Segment-to-Sheet Index (%d segments packed onto %d sheets)")).Invoke(charts.Length).Invoke(totalSheets);
      }

      doc.DrawTextFittedColored(tocX + 7.0, bodyTop - 14.0, 7.2, 5.0, tocW - 14.0, txx, navy);

      // Index capacity is at least 6 rows at 11.5 units each after 28 units of header, while rows
      // are actually stepped at 11.3. For availH 300 the capacity is floor(272 / 11.5) = 23.
      int tocCap = Math.Max(6, (int)Math.Floor((availH - 28.0) / 11.5));
      var visibleToc = ListModule.Truncate(tocCap, tocEntries);
      int idx = 0;
      foreach (var t in visibleToc) {
          double trowY = bodyTop - 28.0 - idx * 11.3;
          // Every second row gets a filled band so that long lists stay readable.
          if (idx % 2 == 1) doc.DrawRect(tocX + 3.0, trowY - 2.5, tocW - 6.0, 10.8, 0.0, FSharpOption<PdfColor>.Some(panelFill));
          // The fourth tuple item is printed as a zero-padded sheet tag, for example 3 becomes
          // "S03". The first and third items form the description, and the second item is not
          // drawn.
          doc.DrawTextColored(tocX + 7.0, trowY, 5.8, PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("S%02d")).Invoke(t.Item4), blue);
          doc.DrawTextFitted(tocX + 30.0, trowY, 5.8, 4.5, tocW - 38.0, t.Item1 + " — " + t.Item3);
          idx++;
      }

      // When entries were cut, a footer just above the panel bottom states how many are hidden and
      // the last sheet number. Only "ko" has its own wording, so every other language gets the
      // English text.
      if (tocEntries.Length > visibleToc.Length) {
          string extra;
          if (lang == "ko") {
              extra = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("... 외 %d개 세그먼트 (S02~S%02d 본문 수록)")).Invoke(tocEntries.Length - visibleToc.Length).Invoke(totalSheets);
          } else {
              extra = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("... +%d more segments in Sheets S02..S%02d")).Invoke(tocEntries.Length - visibleToc.Length).Invoke(totalSheets);
          }
          doc.DrawTextColored(tocX + 7.0, 152.0 + 5.0, 5.6, extra, grey);
      }
    }
  }
}
