/*
 * Lays out the engineering report as a landscape PDF and wraps it, or the HTML rendering, as a
 * generated file. renderPdf reads the options object, builds four sections (summary, schedule,
 * alarms, vendor tag sets) and cuts each into fixed-size chunks of 12-point rows. It numbers
 * sheets across all sections before anything is drawn. DrawSheetPages then emits one page per
 * chunk and hands non-empty chunks to DrawScheduleTableRows, whose CellLineDrawer reads the row
 * and column positions through shared mutable references. generatePdf checks the bytes with the
 * structure verifier before returning them. The nested FSharpFunc subclasses are curried-function
 * wrappers, a sort-key projection and a comparer.
 */
using System.Linq;
namespace Melronor.Export.HmiScada
{
  public static partial class ScadaAndHmiEngineeringReportEmitter
  {
    /// <summary>Draws the body rows of one sheet's table, the grid lines and the row-range footer.</summary>
    internal static void DrawScheduleTableRows(string lang, global::Melronor.Export.Abstractions.PdfDocument doc, double tableTopY, int totalSheets, global::Melronor.Export.Abstractions.PdfColor navy, global::Melronor.Export.Abstractions.PdfColor slate, global::Melronor.Export.Abstractions.PdfColor border, global::Melronor.Export.Abstractions.PdfColor zebraBg, global::Microsoft.FSharp.Collections.FSharpList<string> headers, double[] widths, int totalRows, double usableW, int firstIdx, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, string[][]>> rows, int sheetNo, double hdrBottom, global::Microsoft.FSharp.Core.Unit unitVar)
    {
      // A mutable reference, because CellLineDrawer reads the current row top through this same
      // cell; it starts at the header's lower edge and drops by each row's height.
      var rowTop = new global::Microsoft.FSharp.Core.FSharpRef<double>(hdrBottom);
      var rowIndex = 0;
      foreach (var row in rows)
      {
        var rowHeight = row.Item1;
        var cells = row.Item2;
        var rowBottom = rowTop.contents - rowHeight;
        // Rows at odd indexes (the second, fourth, and so on) get a borderless zebra fill, so
        // shading alternates within each sheet starting from the unshaded first row.
        if (rowIndex % 2 == 1)
        {
          doc.DrawRect(36.0, rowBottom, usableW, rowHeight, 0.0, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor>.Some(zebraBg));
        }
        var left = new global::Microsoft.FSharp.Core.FSharpRef<double>(36.0);
        for (var col = 0; col <= headers.Length - 1; col++)
        {
          // Columns are driven by the header count, not the cell count, so a row with fewer cells
          // than headers draws one empty line in each missing column instead of failing.
          var lines = col < cells.Length ? cells[col] : new string[] { "" };
          // The drawer is created once per cell, and each line index of the cell's text array
          // becomes one baseline; renderPdf supplies exactly one line per cell.
          global::Microsoft.FSharp.Collections.ArrayModule.IterateIndexed<string>(new CellLineDrawer(doc, widths, rowTop, left, col), lines);
          // Advance only after the cell's lines are drawn, since the drawer reads left.contents at
          // call time and would otherwise place the text one column too far right.
          left.contents = left.contents + widths[col];
        }
        doc.DrawLine(36.0, rowBottom, 36.0 + usableW, rowBottom, 0.35, border);
        // The next row starts at this row's bottom, and after the loop rowTop holds the table's
        // lower edge.
        rowTop.contents = rowBottom;
        rowIndex++;
      }

      var tableBottom = rowTop.contents;
      doc.DrawLine(36.0, hdrBottom, 36.0 + usableW, hdrBottom, 0.7, navy);
      var x = 36.0;
      // Draws headers.Length - 1 interior separators, starting at tableTopY so they also divide
      // the header band. For example, eight headers give seven lines, each at the running sum of
      // the widths before it.
      for (var col = 0; col <= headers.Length - 2; col++)
      {
        x += widths[col];
        doc.DrawLine(x, tableTopY, x, tableBottom, 0.35, border);
      }
      // Outer frame from the table top down to the last row, with no fill so the zebra and header
      // fills stay visible.
      doc.DrawRect(36.0, tableBottom, usableW, tableTopY - tableBottom, 0.7, null);

      // Indices are 1-based and inclusive. A chunk starting at 52 with 51 rows reports rows
      // 52-102.
      var lastIdx = firstIdx + rows.Length - 1;
      string footer;
      switch (lang)
      {
        case "ko":
          footer = global::System.FormattableString.Invariant($"행 {firstIdx}-{lastIdx} / 전체 {totalRows} · 시트 {sheetNo} / {totalSheets}");
          break;
        case "de":
          footer = global::System.FormattableString.Invariant($"Zeilen {firstIdx}-{lastIdx} von {totalRows} · Blatt {sheetNo} / {totalSheets}");
          break;
        case "ja":
          footer = global::System.FormattableString.Invariant($"行 {firstIdx}-{lastIdx} / {totalRows} · シート {sheetNo} / {totalSheets}");
          break;
        default:
          footer = global::System.FormattableString.Invariant($"rows {firstIdx}-{lastIdx} of {totalRows} · sheet {sheetNo} / {totalSheets}");
          break;
      }
      // The footer sits 9.5 points below the table's lower edge in 6-point slate text.
      doc.DrawTextColored(36.0, tableBottom - 9.5, 6.0, footer, slate);
    }

    /// <summary>Draws one page per chunk of rows: title block, section banner, header row and table body.</summary>
    internal static void DrawSheetPages(string lang, global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Export.Abstractions.PdfDocument doc, global::Melronor.Export.Abstractions.PdfTitleBlock block, double tableTopY, int totalSheets, global::Melronor.Export.Abstractions.PdfColor navy, global::Melronor.Export.Abstractions.PdfColor slate, global::Melronor.Export.Abstractions.PdfColor border, global::Melronor.Export.Abstractions.PdfColor headerBg, global::Melronor.Export.Abstractions.PdfColor zebraBg, int startSheetIdx, string sectionTitle, global::Microsoft.FSharp.Collections.FSharpList<string> headers, double[] widths, int totalRows, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, string[][]>>>> chunks)
    {
      // Leaves a 36-point margin on each side, matching the x origin of 36 used by every drawing
      // call.
      var usableW = doc.PageWidth - 72.0;
      var chunkIndex = 0;
      foreach (var chunk in chunks)
      {
        var firstIdx = chunk.Item1;
        var rows = chunk.Item2;
        // Sheet numbers continue from startSheetIdx, so a section that begins on sheet 2 and has
        // three chunks fills sheets 2, 3 and 4.
        var sheetNo = startSheetIdx + chunkIndex;
        doc.BeginPage();
        doc.DrawTitleBlock(block, sheetNo, totalSheets);

        // The banner is a 24-point band whose top is 32 points below the page's top edge. Its text
        // baseline is 16 points below that top.
        var bannerTop = doc.PageHeight - 32.0;
        doc.DrawRect(36.0, bannerTop - 24.0, usableW, 24.0, 0.6, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor>.Some(new global::Melronor.Export.Abstractions.PdfColor(0.92, 0.95, 0.99)));
        string sheetLabel;
        switch (lang)
        {
          case "ko":
            sheetLabel = global::System.FormattableString.Invariant($"(시트 {sheetNo} / {totalSheets})");
            break;
          case "de":
            sheetLabel = global::System.FormattableString.Invariant($"(Blatt {sheetNo} / {totalSheets})");
            break;
          case "ja":
            sheetLabel = global::System.FormattableString.Invariant($"(シート {sheetNo} / {totalSheets})");
            break;
          default:
            sheetLabel = global::System.FormattableString.Invariant($"(Sheet {sheetNo} / {totalSheets})");
            break;
        }
        // The banner text is shrunk from 9.5 toward 6.5 points to fit the banner width minus 8
        // points of inset on each side. The returned size and text are then drawn as-is.
        var banner = FitTextToWidth(doc, 9.5, 6.5, usableW - 16.0, $"{sectionTitle} · {ir.ProjectName} {sheetLabel}");
        doc.DrawTextColored(36.0 + 8.0, bannerTop - 16.0, banner.Item1, banner.Item2, navy);

        // The header row occupies the 20 points directly under tableTopY, and body rows start at
        // its lower edge.
        var hdrBottom = tableTopY - 20.0;
        doc.DrawRect(36.0, hdrBottom, usableW, 20.0, 0.0, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Export.Abstractions.PdfColor>.Some(headerBg));
        var x = 36.0;
        var col = 0;
        // widths is indexed by header position, so it needs at least as many entries as there are
        // headers. Each label is fitted to its column width minus 3 points of padding per side.
        foreach (var header in headers)
        {
          var fitted = FitTextToWidth(doc, 7.1, 5.0, widths[col] - 6.0, header);
          doc.DrawTextColored(x + 3.0, hdrBottom + 6.0, fitted.Item1, fitted.Item2, navy);
          x += widths[col];
          col++;
        }

        // renderPdf always gives an empty section one chunk with no rows. That chunk lands here
        // and gets an 18-point placeholder band instead of the row grid and footer.
        if (rows.IsEmpty)
        {
          var emptyBottom = hdrBottom - 18.0;
          doc.DrawLine(36.0, hdrBottom, 36.0 + usableW, hdrBottom, 0.7, border);
          string message;
          // Unlike the other language switches, English is an explicit case here and the fallback
          // message is Korean, so any code other than en, de or ja shows the Korean text.
          switch (lang)
          {
            case "en":
              message = "No rows to display (0 rows).";
              break;
            case "de":
              message = "Keine Zeilen vorhanden (0 Zeilen).";
              break;
            case "ja":
              message = "表示する行がありません (0 rows)。";
              break;
            default:
              message = "표시할 행이 없습니다 (0 rows).";
              break;
          }
          doc.DrawTextColored(36.0 + 8.0, emptyBottom + 5.0, 7.0, message, slate);
          doc.DrawRect(36.0, emptyBottom, usableW, tableTopY - emptyBottom, 0.7, null);
        }
        else
        {
          // Only non-empty chunks reach the row drawer, so its footer's last index never falls
          // below its first.
          DrawScheduleTableRows(lang, doc, tableTopY, totalSheets, navy, slate, border, zebraBg, headers, widths, totalRows, usableW, firstIdx, rows, sheetNo, hdrBottom, null);
        }
        chunkIndex++;
      }
    }

    public static global::Melronor.Export.Abstractions.GeneratedFile generateHtml(ScadaEngineeringReportInput input)
    {
      // The HTML body comes from renderHtml and is stored as UTF-8 text with a not-run provenance,
      // so unlike the PDF no structural check is applied.
      return global::Melronor.Export.Abstractions.GeneratedFiles.ofText("scada/scada_engineering_report.html", "text/html;charset=utf-8", global::Melronor.Export.Abstractions.ExportProvenance.notRun, renderHtml(input));
    }

    /// <summary>
    /// The engineering report as ISO 7200 sheets in the requested language and paper size: the
    /// ten summary rows, the CPM schedule, the alarm dictionary and the vendor tag sets, each
    /// section split into as many sheets as its rows need.
    /// </summary>
    internal static byte[] renderPdf(ScadaEngineeringReportInput input)
    {
      var ir = input.exportSnapshot.Ir;
      var options = input.optionsObject;
      // Returns the trimmed option only when the key holds a JSON string with non-whitespace
      // content. A missing key, a number, a boolean, null or a blank string all yield the
      // fallback.
      string Opt(string key, string fallback)
      {
        if (options != null && options.TryGetPropertyValue(key, out var node) && node is global::System.Text.Json.Nodes.JsonValue v && v.TryGetValue<string>(out var text) && !string.IsNullOrWhiteSpace(text))
          return text.Trim();
        return fallback;
      }
      var lang = normalizeLang(Opt("language", "ko"));
      // The comparison is case-insensitive through upper-casing, so "a4" selects A4. Every other
      // value, including typos, falls back to A3 landscape.
      var paper = string.Equals(Opt("paper_size", "A3").ToUpperInvariant(), "A4")
        ? global::Melronor.Export.Abstractions.PdfPaper.A4Landscape
        : global::Melronor.Export.Abstractions.PdfPaper.A3Landscape;
      var doc = new global::Melronor.Export.Abstractions.PdfDocument(paper, global::Melronor.Export.Abstractions.PdfFontPolicy.EmbeddedOnly);
      doc.Language = lang;

      var legacy = input.kpiProjection.legacy;
      var alarms = input.alarmEntries;
      // Without an HMI plan option there are no writable parameters, and the summary builders
      // receive an empty list.
      var writableParams = input.hmiPlanOption != null ? input.hmiPlanOption.Value.WritableParams : global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.HmiWritableParamBinding>.Empty;
      // Counts distinct alarm ids, so several entries that share an id count once.
      int distinctAlarms = global::Microsoft.FSharp.Collections.ListModule.Distinct(global::Microsoft.FSharp.Collections.ListModule.Map(global::Microsoft.FSharp.Core.FuncConvert.FromFunc<AlarmEntry, string>(a => a.alarmId), alarms)).Length;
      // Throughput and critical WIP are formatted with two decimals under the invariant culture.
      // When throughput has no value, the literal marker string is used instead.
      string uph = legacy.throughputPerHour.HasValue
        ? global::System.FormattableString.Invariant($"{legacy.throughputPerHour.Value:F2} UPH · W0 {legacy.criticalWipW0:F2}")
        : "NEEDS_THROUGHPUT_BOUNDARY";
      global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> summary;
      string title;
      string[] sectionTitles;
      switch (lang)
      {
        case "en":
          summary = BuildEnglishReportRows(input, ir, legacy, input.nodeSetSummaryData, input.receiptData, alarms, writableParams, distinctAlarms, uph, null);
          title = "SCADA / HMI Engineering Report";
          sectionTitles = new[] { "1. Summary", "2. CPM Schedule", "3. Alarm & Interlock Dictionary", "4. HMI Vendor Tag Sets" };
          break;
        case "de":
          summary = BuildGermanReportRows(input, ir, legacy, input.nodeSetSummaryData, input.receiptData, alarms, writableParams, distinctAlarms, uph, null);
          title = "SCADA / HMI Engineering-Bericht";
          sectionTitles = new[] { "1. Übersicht", "2. CPM-Ablaufplan", "3. Alarm- & Verriegelungsverzeichnis", "4. HMI-Hersteller-Tagsätze" };
          break;
        case "ja":
          summary = BuildJapaneseReportRows(input, ir, legacy, input.nodeSetSummaryData, input.receiptData, alarms, writableParams, distinctAlarms, uph, null);
          title = "SCADA / HMI エンジニアリング報告書";
          sectionTitles = new[] { "1. 要約", "2. CPM 工程表", "3. 警報・インターロック辞書", "4. HMI ベンダータグセット" };
          break;
        default:
          summary = BuildKoreanReportRows(input, ir, legacy, input.nodeSetSummaryData, input.receiptData, alarms, writableParams, distinctAlarms, uph, null);
          title = "SCADA / HMI 엔지니어링 보고서";
          sectionTitles = new[] { "1. 요약", "2. CPM 공정표", "3. 경보·인터록 사전", "4. HMI 벤더 태그셋" };
          break;
      }
      var block = new global::Melronor.Export.Abstractions.PdfTitleBlock(ir.ProjectName, title, Opt("drawing_no", "SCADA-" + shortHash(ir.ProjectUid)), Opt("revision", "A"), "NTS", "ms",
        Opt("owner", ""), Opt("drawn_by", ""), Opt("checked_by", ""), Opt("approved_by", ""), Opt("issue_date", ""), input.exportSnapshot.NormalizedSourceHash, input.exportSnapshot.SealDigest);

      string I(int n) => n.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
      // The schedule section lists stages in the order given by the shared key selector, not in
      // the input order.
      var schedule = global::Microsoft.FSharp.Collections.ListModule.SortBy(ScheduleRowKeySelector.SharedSelector, input.kpiProjection.stages);
      var vendorRows = global::Microsoft.FSharp.Collections.ListModule.Map(VendorHmiTagSetSelector.SharedSelector, input.vendorTagSets);
      // Appends a descriptor-derived row for each known vendor whose tag name matches no supplied
      // set's vendorKey (compared ordinally), so vendors without a tag set still appear in the
      // table.
      foreach (var d in VendorHmiTagExporters.vendors)
      {
        if (!global::Microsoft.FSharp.Collections.ListModule.Exists(global::Microsoft.FSharp.Core.FuncConvert.FromFunc<VendorHmiTagSet, bool>(s => string.Equals(s.vendorKey, d.tagName)), input.vendorTagSets))
          vendorRows = global::Microsoft.FSharp.Collections.ListModule.Append(vendorRows, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string, string>>.Cons(VendorDescriptorRowMapper.SharedMapper.Invoke(d), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string, string>>.Empty));
      }
      // Each section tuple holds its title, column headers, relative column weights and cell rows;
      // header and weight arrays have equal length in every section. In the schedule's last cell,
      // a critical bottleneck gives "CP" plus a space and its tag, while a bottleneck off the
      // critical path gives a leading space before the tag.
      var sections = new (string, string[], double[], global::System.Collections.Generic.List<string[]>)[]
      {
        (sectionTitles[0], new[] { "Item", "Value" }, new[] { 1.0, 3.0 },
          summary.Select(r => new[] { r.Item1, r.Item2 }).ToList()),
        (sectionTitles[1], new[] { "Work", "Duration ms", "ES", "EF", "LS", "LF", "Float", "CP / BN" }, new[] { 3.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0, 1.2 },
          schedule.Select(s => new[] { s.workId, I(s.durationMs), I(s.esMs), I(s.efMs), I(s.lsMs), I(s.lfMs), I(s.totalFloatMs), (s.isCriticalPath ? "CP" : "") + (s.isBottleneck ? " " + s.bottleneckTag : "") }).ToList()),
        (sectionTitles[2], new[] { "AlarmId", "Code / Kind", "DI / DO", "WD ms", "Message", "Recovery" }, new[] { 2.6, 1.4, 1.4, 0.6, 3.2, 2.6 },
          alarms.Select(a => { var mg = alarmMsgAndGuideFor(lang, ir.ProjectName, a); return new[] { a.alarmId, a.code + " " + a.kind, a.diAddress + " / " + a.doAddress, I(a.watchdogMs), mg.Item1, mg.Item2 }; }).ToList()),
        (sectionTitles[3], new[] { "Manufacturer", "Designer tool", "Tags", "Alarms", "Status" }, new[] { 1.6, 2.4, 0.8, 0.8, 1.2 },
          vendorRows.Select(v => new[] { v.Item1, v.Item2, v.Item3, v.Item4, v.Item5 }).ToList()),
      };

      var navy = new global::Melronor.Export.Abstractions.PdfColor(0.09, 0.2, 0.4);
      var slate = new global::Melronor.Export.Abstractions.PdfColor(0.35, 0.4, 0.47);
      var border = new global::Melronor.Export.Abstractions.PdfColor(0.75, 0.8, 0.86);
      var headerBg = new global::Melronor.Export.Abstractions.PdfColor(0.9, 0.93, 0.97);
      var zebraBg = new global::Melronor.Export.Abstractions.PdfColor(0.97, 0.98, 0.99);
      const double rowHeight = 12.0;
      // The table starts 64 points below the top, under the 24-point banner that begins 32 points
      // down.
      double tableTopY = doc.PageHeight - 64.0;
      // The title block occupies the bottom band of each sheet, so rows stop 140 points above
      // the page edge.
      int rowsPerSheet = global::System.Math.Max(1, (int)((tableTopY - 20.0 - 140.0) / rowHeight));
      // Each chunk holds up to rowsPerSheet rows. For a page height of 842, tableTopY is 778 and
      // (778 - 160) / 12 = 51.5, giving 51 rows per sheet.
      var chunked = sections.Select(sec =>
      {
        var chunks = new global::System.Collections.Generic.List<global::System.Tuple<int, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<double, string[][]>>>>();
        // The start == 0 clause forces one pass even when a section has no rows, so every section
        // gets at least one sheet. With 120 rows and 51 per sheet, starts are 0, 51 and 102.
        for (int start = 0; start == 0 || start < sec.Item4.Count; start += rowsPerSheet)
        {
          // Every row gets the same 12-point height, and each cell becomes a one-line array with
          // null mapped to an empty string.
          var part = sec.Item4.Skip(start).Take(rowsPerSheet).Select(cells => global::System.Tuple.Create(rowHeight, cells.Select(c => new[] { c ?? "" }).ToArray()));
          // Chunks store a 1-based first row index, so the starts 0, 51 and 102 become 1, 52 and
          // 103 for the footer.
          chunks.Add(global::System.Tuple.Create(start + 1, global::Microsoft.FSharp.Collections.ListModule.OfSeq(part)));
        }
        return chunks;
      }).ToList();
      // The total is fixed before drawing so every title block and banner can print "n / total".
      // Section lengths of 1, 3, 1 and 1 chunks give 6 sheets.
      int totalSheets = chunked.Sum(c => c.Count);
      int sheet = 1;
      for (int i = 0; i < sections.Length; i++)
      {
        // Relative weights are scaled to the usable width, the page width minus both 36-point
        // margins, which is the same width DrawSheetPages uses.
        var widths = ComputeColumnWidths(doc.PageWidth - 72.0, global::Microsoft.FSharp.Collections.ListModule.OfArray(sections[i].Item3));
        DrawSheetPages(lang, ir, doc, block, tableTopY, totalSheets, navy, slate, border, headerBg, zebraBg, sheet, sections[i].Item1,
          global::Microsoft.FSharp.Collections.ListModule.OfArray(sections[i].Item2), widths, sections[i].Item4.Count, global::Microsoft.FSharp.Collections.ListModule.OfSeq(chunked[i]));
        // The next section starts on the sheet after this section's last chunk. With those
        // lengths, sections start at sheets 1, 2, 5 and 6.
        sheet += chunked[i].Count;
      }
      return doc.ToBytes();
    }

    public static global::Melronor.Export.Abstractions.GeneratedFile generatePdf(ScadaEngineeringReportInput input)
    {
      var bytes = renderPdf(input);
      // The rendered bytes are checked before packaging. On failure an InvalidOperationException
      // is thrown with the verifier's error text after the EXPORT-E500 prefix, and no file is
      // produced.
      var verified = global::Melronor.Export.Abstractions.Iso7200PdfWriter.verifyStructure(bytes);
      if (verified.IsError)
      {
        throw new global::System.InvalidOperationException("EXPORT-E500_PDF_STRUCTURE: " + verified.ErrorValue);
      }
      // Successful output is tagged with structural provenance naming the XREF check, unlike the
      // HTML file's not-run tag.
      return global::Melronor.Export.Abstractions.GeneratedFiles.ofBytes("scada/scada_engineering_report.pdf", "application/pdf", global::Melronor.Export.Abstractions.ExportProvenance.structural("ISO7200-PDF-XREF-1"), bytes);
    }

    internal sealed class ForwardingStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      /// <summary>
      /// The wrapped one-argument function; Invoke passes its argument straight through.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      internal ForwardingStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    internal sealed class PartialStringApply : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      internal PartialStringApply(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies the first argument to the inner curried function, then wraps the resulting
      /// one-argument function in ForwardingStringFunc.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
      {
        var f = this.Inner.Invoke(arg10);
        return new ForwardingStringFunc(f);
      }
    }

    /// <summary>Projects a schedule row to its (earliest start, work id) key.</summary>
    internal sealed class ScheduleRowKeyProjection : global::Microsoft.FSharp.Core.FSharpFunc<CpmScheduleRow, global::System.Tuple<int, string>>
    {
      internal ScheduleRowKeyProjection() { }

      /// <summary>
      /// Builds a fresh (esMs, workId) tuple per call. As a tuple key this orders rows by earliest
      /// start, with work id breaking ties.
      /// </summary>
      public override global::System.Tuple<int, string> Invoke(CpmScheduleRow s)
      {
        return new global::System.Tuple<int, string>(s.esMs, s.workId);
      }

      internal static readonly ScheduleRowKeyProjection Instance = new ScheduleRowKeyProjection();
    }

    /// <summary>Compares schedule rows by their sort keys in reverse order.</summary>
    internal sealed class ScheduleRowComparer : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<CpmScheduleRow, CpmScheduleRow, int>
    {
      internal ScheduleRowComparer() { }

      /// <summary>
      /// Reversal comes from comparing b's key to a's. Because false sorts before true, bottleneck
      /// rows come first, then critical-path rows, then longer durations: a bottleneck a against a
      /// non-bottleneck b gives false.CompareTo(true) = -1, placing a first.
      /// </summary>
      public override int Invoke(CpmScheduleRow a, CpmScheduleRow b)
      {
        var keyB = ScheduleSortKey(b);
        var keyA = ScheduleSortKey(a);
        var byFirst = keyB.Item1.CompareTo(keyA.Item1);
        if (byFirst != 0)
        {
          return byFirst;
        }
        var bySecond = keyB.Item2.CompareTo(keyA.Item2);
        if (bySecond != 0)
        {
          return bySecond;
        }
        // When both flags match, the longer duration wins. A 500 ms row against a 200 ms row
        // compares 200 to 500, giving -1, so the 500 ms row is placed first.
        return keyB.Item3.CompareTo(keyA.Item3);
      }

      internal static readonly ScheduleRowComparer Instance = new ScheduleRowComparer();
    }

    internal sealed class IntToStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      internal IntToStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Passes the integer straight to the wrapped function and returns its string.
      /// </summary>
      public override string Invoke(int arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    internal sealed class IntCurriedPartial : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

      internal IntCurriedPartial(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies the second curried integer and wraps the remaining function in
      /// IntToStringForwarder.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg20)
      {
        var f = this.Inner.Invoke(arg20);
        return new IntToStringForwarder(f);
      }
    }

    internal sealed class IntCurriedForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;

      internal IntCurriedForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Peels off the first of three curried integer arguments and wraps the rest in
      /// IntCurriedPartial, so each later application also goes through a wrapper.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg10)
      {
        var f = this.Inner.Invoke(arg10);
        return new IntCurriedPartial(f);
      }
    }

    internal sealed class IntToStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      internal IntToStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Forwards the integer to the inner function unchanged.
      /// </summary>
      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    internal sealed partial class IntCurriedHolder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

      internal IntCurriedHolder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies the first integer, then wraps the resulting function in IntToStringWrapper.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg10)
      {
        return new IntToStringWrapper(this.Inner.Invoke(arg10));
      }
    }

    /// <summary>
    /// Sort key of a schedule row for the "most important first" ordering: bottleneck, then
    /// critical path, then duration.
    /// </summary>
    internal static global::System.Tuple<bool, bool, int> ScheduleSortKey(CpmScheduleRow s)
    {
      // The tuple's components compare in order, which is why ScheduleRowComparer can check Item1,
      // Item2 and Item3 in sequence.
      return new global::System.Tuple<bool, bool, int>(s.isBottleneck, s.isCriticalPath, s.durationMs);
    }

    /// <summary>
    /// Draws line i of a table cell: 3 points of inset, 8.2 points of line pitch from the row
    /// top, text shrunk from 6.6 toward 4.8 points to fit the column.
    /// </summary>
    internal sealed class CellLineDrawer : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, string, global::Microsoft.FSharp.Core.Unit>
    {
      public global::Melronor.Export.Abstractions.PdfDocument doc;
      public double[] widths;
      /// <summary>
      /// Shared with DrawScheduleTableRows and read at call time, so the drawer always sees the
      /// current row's top, never a copied value.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<double> rowTop;
      /// <summary>
      /// Also shared and read live. The caller moves it to the next column only after this cell's
      /// lines are drawn.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<double> left;
      public int col;

      internal CellLineDrawer(global::Melronor.Export.Abstractions.PdfDocument doc, double[] widths, global::Microsoft.FSharp.Core.FSharpRef<double> rowTop, global::Microsoft.FSharp.Core.FSharpRef<double> left, int col)
      {
        this.doc = doc;
        this.widths = widths;
        this.rowTop = rowTop;
        this.left = left;
        this.col = col;
      }

      public override global::Microsoft.FSharp.Core.Unit Invoke(int lineIndex, string line)
      {
        var fitted = FitTextToWidth(this.doc, 6.6, 4.8, this.widths[this.col] - 6.0, line);
        this.doc.DrawText(this.left.contents + 3.0, this.rowTop.contents - 9.0 - lineIndex * 8.2, fitted.Item1, fitted.Item2);
        return null;
      }
    }
  }
}
