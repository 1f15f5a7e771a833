/*
 * Builds timing-chart exports from a control project IR. BuildTimingExport checks the fault_code
 * and segment_id options and turns the selected segments into charts. It renders a PDF through
 * timingPdf, then adds a JSON report plus per-segment SVG, ASCII, WaveDrom and Mermaid files, an
 * HTML page and the PDF, each chosen by the format option, where "all" picks every kind. timingPdf
 * picks paper and layout, groups charts into sheets, draws each sheet by its kind and checks the
 * PDF bytes before returning them. timingIso7200Svg repeats the option checks and returns one SVG
 * for the first selected segment, and estimateCjkSvgPx roughly measures text width.
 */
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Collections;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Export.TimingSafetyDiag {
  public static partial class TimingAndHandshakeEmitter {
    /// <summary>
    /// Returns the PDF bytes with the page count that every title block shows. Throws
    /// InvalidOperationException with code EXPORT-E500_PDF_STRUCTURE when the structure check on
    /// the written bytes fails.
    /// </summary>
    internal static Tuple<byte[], int> timingPdf(ControlProjectIr ir, JsonObject options, string sealDigest, FSharpList<TimingAndHandshakeEmitter.Chart> charts) {
      var language = normalizeLang(EngineeringCommon.getText(options, "language", "ko"));
      // The comparison is exact and case-sensitive, so only "A3" selects A3; "a3" or any other
      // value gives A4.
      bool isA3 = string.Equals(EngineeringCommon.getText(options, "paper_size", "A4"), "A3");
      // "compact" forces compact sheets and "auto" turns them on only above 24 charts, so 25
      // charts under auto are compact and 24 are not. Any other value, including an unknown one,
      // gives the chunked layout.
      string lower = EngineeringCommon.getText(options, "layout_mode", "auto").Trim().ToLowerInvariant();
      bool compact;
      if (string.Equals(lower, "compact")) {
        compact = true;
      }
      else {
        if (string.Equals(lower, "auto")) {
          compact = charts.Length > 24;
        }
        else {
          compact = false;
        }
      }
      bool isCompact = compact;
      // This row budget goes to both the compact builder and the per-chart chunker, so both
      // layouts split at the same size.
      int rowsPerPage = isA3 ? 24 : 15;
      PdfDocument pdfDocument = new PdfDocument(isA3 ? PdfPaper.A3Landscape : PdfPaper.A4Landscape, PdfFontPolicy.EmbeddedOnly);
      pdfDocument.Language = language;
      double pageWidth = pdfDocument.PageWidth;
      double pageHeight = pdfDocument.PageHeight;
      PdfTitleBlock titleBlock = TimingAndHandshakeEmitter.pdfTitleBlock(language, ir, options, sealDigest);
      // Each colour is an RGB triple in the 0..1 range and is handed by parameter to the sheet
      // drawers.
      PdfColor slate = new PdfColor(0.35, 0.42, 0.48);
      PdfColor navy = new PdfColor(0.08, 0.18, 0.3);
      PdfColor cyan = new PdfColor(0.02, 0.45, 0.52);
      PdfColor blue = new PdfColor(0.11, 0.39, 0.78);
      PdfColor steel = new PdfColor(0.22, 0.33, 0.47);
      PdfColor green = new PdfColor(0.06, 0.52, 0.36);
      PdfColor red = new PdfColor(0.76, 0.18, 0.26);
      PdfColor border = new PdfColor(0.8, 0.85, 0.9);
      PdfColor zebra = new PdfColor(0.91, 0.94, 0.97);
      PdfColor white = new PdfColor(0.95, 0.97, 0.99);
      int scanPeriodMs = ir.ScanPeriodMs;
      int clampedPeriod;
      // Clamps the scan period to at least 1 ms, so a zero or negative ScanPeriodMs becomes 1; 10
      // stays 10.
      if (1 < scanPeriodMs) {
        clampedPeriod = scanPeriodMs;
      }
      else {
        clampedPeriod = 1;
      }
      double scanPeriod = clampedPeriod;
      // The analyses and lookup maps are wrapped in Lazy and shared by every sheet, so each is
      // computed at most once and only if a drawer reads its value.
      Lazy<FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>>> cpmAnalysis = LazyExtensions.Create<FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>>>(new CpmAnalysisThunk(ir));
      Lazy<FSharpOption<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime>> scanCycleTime = LazyExtensions.Create<FSharpOption<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime>>(new ScanCycleTimeThunk(ir));
      Lazy<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> tracePanels = LazyExtensions.Create<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>>(new TracePanelsThunk(ir));
      Lazy<FSharpMap<string, IrWork>> workMap = LazyExtensions.Create<FSharpMap<string, IrWork>>(new IrWorkMapThunk(ir));
      // The chart filter is built from the IR and is used only by the compact sheet builder.
      FSharpFunc<TimingAndHandshakeEmitter.Chart, bool> add = new TimingAndHandshakeEmitter.ChartFilter(ir);
      FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> chunks;
      FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> all;
      FSharpList<TimingPdfSheetKind> append;
      if (isCompact) {
        append = TimingAndHandshakeEmitter.BuildCompactSheets(charts, language, isA3, rowsPerPage, add, null);
      }
      else {
        // Collect flattens the list that ChartPageChunker, given rowsPerPage, yields for each
        // chart into one list of (chart, traces) pairs.
        chunks = ListModule.Collect<TimingAndHandshakeEmitter.Chart, Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>(new TimingAndHandshakeEmitter.ChartPageChunker(rowsPerPage), charts);
        // A null tail marks an empty list. If chunking yields nothing, only the first chart
        // (Truncate 1) is paired through ChartTracePairer so it still gets a sheet; with no charts
        // at all, the list stays empty.
        if (chunks.TailOrNull is null) {
          all = ListModule.Map<TimingAndHandshakeEmitter.Chart, Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>>(TimingAndHandshakeEmitter.ChartTracePairer.Instance, ListModule.Truncate<TimingAndHandshakeEmitter.Chart>(1, charts));
        }
        else {
          all = chunks;
        }
        // Each (chart, traces) pair becomes one sheet through SheetKindAggregator.
        append = ListModule.Map<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>, TimingPdfSheetKind>(TimingAndHandshakeEmitter.SheetKindAggregator.Instance, all);
      }
      FSharpList<TimingPdfSheetKind> sheets = append;
      // Overview and passive sheets get the page width minus 64 points of total horizontal margin.
      double usableWidth = pageWidth - 64.0;
      int sheetCount = sheets.Length;
      int clampedCount;
      // The page count is never below 1, even when there are no sheets and no page is begun. It is
      // passed to every drawer as the total and is also the value returned.
      if (1 < sheetCount) {
        clampedCount = sheetCount;
      }
      else {
        clampedCount = 1;
      }
      int pageCount = clampedCount;
      int sheetIndex = 0;
      IEnumerator<TimingPdfSheetKind> enumerator = ((IEnumerable<TimingPdfSheetKind>)sheets).GetEnumerator();
      try {
        while (enumerator.MoveNext()) {
          TimingPdfSheetKind timingPdfSheetKind = enumerator.Current;
          int current = sheetIndex;
          // Sheet numbers are 1-based, so the first sheet is drawn as page 1 of pageCount.
          int index = current + 1;
          switch (timingPdfSheetKind) {
            // A waveform sheet holding exactly one panel (a non-empty list whose tail is empty) is
            // drawn here on a fresh page. This guarded case must come before the unguarded
            // waveform case, which would otherwise take it.
            case TimingPdfSheetKind.PdfWaveformSheet _ when !(((TimingPdfSheetKind.PdfWaveformSheet)timingPdfSheetKind)._panels.TailOrNull is null) && ((TimingPdfSheetKind.PdfWaveformSheet)timingPdfSheetKind)._panels.TailOrNull.TailOrNull is null: {
              FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> panels = ((TimingPdfSheetKind.PdfWaveformSheet)timingPdfSheetKind)._panels;
              FSharpList<TimingAndHandshakeEmitter.Trace> panelTraces = panels.HeadOrDefault.Item2;
              TimingAndHandshakeEmitter.Chart panelChart = panels.HeadOrDefault.Item1;
              pdfDocument.BeginPage();
              pdfDocument.DrawTitleBlock(titleBlock, index, pageCount);
              // The 28.0 left offset and the pageWidth − 56 width leave equal 28-point side
              // margins. The top edge sits 24 points below the page height.
              TimingAndHandshakeEmitter.DrawSingleWaveformPage(language, isA3, pdfDocument, scanPeriod, cpmAnalysis, scanCycleTime, tracePanels, workMap, slate, navy, cyan, blue, steel, green, red, border, zebra, white, pageWidth, 28.0, pageWidth - 56.0, panelChart, panelTraces, pageHeight - 24.0, 154.0, false);
              break;
            }
            // Waveform sheets with several panels, or with none, go to DrawWaveformSheets. Unlike
            // the single-panel case, this case does not begin a page or draw the title block
            // itself, and passes both to the helper.
            case TimingPdfSheetKind.PdfWaveformSheet _: {
              FSharpList<Tuple<TimingAndHandshakeEmitter.Chart, FSharpList<TimingAndHandshakeEmitter.Trace>>> panelChunks = ((TimingPdfSheetKind.PdfWaveformSheet)timingPdfSheetKind)._panels;
              TimingAndHandshakeEmitter.DrawWaveformSheets(language, isA3, pdfDocument, titleBlock, scanPeriod, cpmAnalysis, scanCycleTime, tracePanels, workMap, slate, navy, cyan, blue, steel, green, red, border, zebra, white, pageCount, pageWidth, pageHeight, index, panelChunks, null);
              break;
            }
            case TimingPdfSheetKind.PdfPassiveSummarySheet _: {
              FSharpList<Tuple<string, string, int, string>> passiveItems = ((TimingPdfSheetKind.PdfPassiveSummarySheet)timingPdfSheetKind)._passiveItems;
              TimingAndHandshakeEmitter.DrawPassiveSummarySheet(language, pdfDocument, titleBlock, navy, steel, border, white, usableWidth, pageCount, pageWidth, pageHeight, index, passiveItems);
              break;
            }
            // Any kind not matched above is cast to PdfOverviewSheet, so a new sheet kind needs
            // its own case or the cast throws InvalidCastException.
            default: {
              FSharpList<Tuple<string, string, string, int>> tocEntries = ((TimingPdfSheetKind.PdfOverviewSheet)timingPdfSheetKind)._tocEntries;
              // The overview gets the full charts list as well as its table-of-contents entries.
              TimingAndHandshakeEmitter.DrawMasterOverviewSheet(charts, language, isA3, pdfDocument, titleBlock, scanPeriod, cpmAnalysis, slate, navy, cyan, blue, steel, red, border, white, usableWidth, pageCount, pageWidth, pageHeight, index, tocEntries);
              break;
            }
          }
          sheetIndex = sheetIndex + 1;
        }
      }
      finally {
        enumerator.Dispose();
      }
      // The bytes are checked only after the whole document is written. The integer that the check
      // returns on success is ignored in favour of pageCount.
      byte[] array = pdfDocument.ToBytes();
      FSharpResult<int, string> structureCheck = Iso7200PdfWriter.verifyStructure(array);
      if (structureCheck.IsOk) {
        return new Tuple<byte[], int>(array, pageCount);
      }
      else {
        string error = structureCheck.ErrorValue;
        string message = "EXPORT-E500_PDF_STRUCTURE: " + error;
        throw new InvalidOperationException(message);
      }
    }

    /// <summary>
    /// Walks the F# list until the empty node and returns true on the first exact, case-sensitive
    /// match; an empty list gives false. The loop reassigns format and e without changing their
    /// values.
    /// </summary>
    internal static bool ListContainsFormat<T>(string format, T e, FSharpList<string> xs1) {
      while (!(xs1.TailOrNull is null)) {
        FSharpList<string> tailOrNull = xs1;
        FSharpList<string> rest = tailOrNull.TailOrNull;
        string head = tailOrNull.HeadOrDefault;
        if (string.Equals(format, head)) {
          return true;
        }
        string currentFormat = format;
        var currentE = e;
        xs1 = rest;
        e = currentE;
        format = currentFormat;
      }
      return false;
    }

    /// <summary>
    /// Same linear, case-sensitive membership walk; BuildTimingExport uses it to check the fault
    /// code against faultCodes.
    /// </summary>
    internal static bool ListContainsFaultCode<T>(string fault, T e, FSharpList<string> xs1) {
      while (!(xs1.TailOrNull is null)) {
        FSharpList<string> tailOrNull = xs1;
        FSharpList<string> rest = tailOrNull.TailOrNull;
        string head = tailOrNull.HeadOrDefault;
        if (string.Equals(fault, head)) {
          return true;
        }
        string currentFault = fault;
        var currentE = e;
        xs1 = rest;
        e = currentE;
        fault = currentFault;
      }
      return false;
    }

    /// <summary>
    /// "all" matches every artifact kind; anything else must equal the kind exactly. "svg" matches
    /// only "svg", while "SVG" matches nothing.
    /// </summary>
    internal static bool FormatMatches(string format, string kind) {
      if (string.Equals(format, "all")) {
        return true;
      }
      return string.Equals(format, kind);
    }

    /// <summary>
    /// Raw options drive the fault and segment choice, while normalized drives PDF and SVG
    /// rendering. The report is changed in place and always exported as artifact.timing.json. The
    /// PDF is rendered even when format excludes it, because its page count goes into the report.
    /// </summary>
    internal static EngineeringExport BuildTimingExport(ControlProjectIr ir, JsonObject options, string sealDigest, JsonObject normalized, string format, FSharpList<TimingAndHandshakeEmitter.Segment> segments, JsonObject report, Unit unitVar) {
      var optionText = EngineeringCommon.getText(options, "fault_code", "NONE");
      // The fault code is trimmed and uppercased, so "  none " becomes "NONE", which is also the
      // default.
      var upperFault = optionText.Trim().ToUpperInvariant();
      string faultCode = upperFault;
      // An unknown fault code stops the export with ENGINEERING_FAULT before any segment is
      // examined.
      EngineeringCommon.require(TimingAndHandshakeEmitter.ListContainsFaultCode(faultCode, faultCode, TimingAndHandshakeEmitter.faultCodes), "ENGINEERING_FAULT", "Unknown fault_code '" + faultCode + "'.");
      optionText = EngineeringCommon.getText(options, "segment_id", "ALL");
      FSharpList<TimingAndHandshakeEmitter.Segment> empty;
      // segment_id is neither trimmed nor uppercased, so only exact "ALL" keeps every segment;
      // "all" goes through SegmentIdMatcher like any other id.
      if (string.Equals(optionText, "ALL")) {
        empty = segments;
      }
      else {
        empty = ListModule.Filter<TimingAndHandshakeEmitter.Segment>(new TimingAndHandshakeEmitter.SegmentIdMatcher(optionText), segments);
      }
      FSharpList<TimingAndHandshakeEmitter.Segment> selected = empty;
      // An empty selection is rejected, which also makes charts non-empty for the charts.Head read
      // further down.
      EngineeringCommon.require(!(selected.TailOrNull is null), "ENGINEERING_SEGMENT", "No timing segment found for '" + optionText + "'.");
      bool selectionValid;
      // Any fault other than NONE needs exactly one selected segment. segment_id ALL with a fault
      // passes only when just one segment exists.
      if (!string.Equals(faultCode, "NONE")) {
        selectionValid = selected.Length == 1;
      }
      else {
        selectionValid = true;
      }
      EngineeringCommon.require(selectionValid, "ENGINEERING_FAULT_SELECTION", "Fault injection requires one explicit segment_id.");
      FSharpList<TimingAndHandshakeEmitter.Chart> charts = ListModule.Map<TimingAndHandshakeEmitter.Segment, TimingAndHandshakeEmitter.Chart>(new TimingAndHandshakeEmitter.SegmentChartMapper(ir, faultCode), selected);
      Tuple<byte[], int> tuple = TimingAndHandshakeEmitter.timingPdf(ir, normalized, sealDigest, charts);
      byte[] array = tuple.Item1;
      int pageCount = tuple.Item2;
      JsonNode jsonNode = (JsonNode)report;
      JsonNode chartsNode = EngineeringCommon.array(SeqModule.Map<TimingAndHandshakeEmitter.Chart, JsonNode>(TimingAndHandshakeEmitter.ChartJsonConverter.Instance, charts));
      var nullable = new JsonNodeOptions?();
      jsonNode["charts"] = chartsNode;
      JsonNode pageCountTarget = (JsonNode)report;
      JsonValue pageCountValue = JsonValue.Create(pageCount, nullable);
      nullable = new JsonNodeOptions?();
      pageCountTarget["pdfPageCount"] = pageCountValue;
      JsonNode faultTarget = (JsonNode)report;
      JsonValue faultValue = JsonValue.Create(faultCode, nullable);
      nullable = new JsonNodeOptions?();
      faultTarget["faultCode"] = faultValue;
      // The JSON artifact is created after the three report fields are set, so its content
      // includes charts, pdfPageCount and faultCode.
      List<EngineeringArtifact> engineeringArtifacts = new List<EngineeringArtifact>()
      { EngineeringCommon.jsonArtifact("artifact.timing.json", (JsonNode)report) };
      // The body starts with a search box and a print button, which the script passed to
      // htmlDocument wires up.
      var stringBuilder = new StringBuilder("<section class=\"panel\"><label>Find signal <input id=\"find\" placeholder=\"Signal, segment or address\"></label> <button id=\"print\">Print</button><p>Engineering scenario from bound IR. Events and response parameters are explicit. Runtime and physical verification: NOT_RUN.</p></section>");
      // Indexed gives each chart a 0-based position. File names use position + 1 padded by D3, so
      // position 0 gives timing.segment-001.
      FSharpList<Tuple<int, TimingAndHandshakeEmitter.Chart>> indexedCharts = ListModule.Indexed<TimingAndHandshakeEmitter.Chart>(charts);
      while (!(indexedCharts.TailOrNull is null)) {
        FSharpList<Tuple<int, TimingAndHandshakeEmitter.Chart>> tailOrNull = indexedCharts;
        FSharpList<Tuple<int, TimingAndHandshakeEmitter.Chart>> rest = tailOrNull.TailOrNull;
        Tuple<int, TimingAndHandshakeEmitter.Chart> entry = tailOrNull.HeadOrDefault;
        int position = entry.Item1;
        TimingAndHandshakeEmitter.Chart item = entry.Item2;
        // Each segment's SVG is rendered with false as the last argument, while the combined
        // timing_iso7200.svg further down uses true.
        string svg = TimingAndHandshakeEmitter.timingSvgCore(ir, normalized, item, false);
        Tuple<string, JsonObject, string> exports = TimingAndHandshakeEmitter.waveExports(item);
        JsonObject waveDrom = exports.Item2;
        string mermaid = exports.Item3;
        string ascii = exports.Item1;
        string baseName = PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, int>("timing.segment-%P(D3)", new object[] { position + 1 }, null));
        if (TimingAndHandshakeEmitter.FormatMatches(format, "svg"))
        {
          // CRLF is turned into LF so the artifact bytes are the same on every platform; the
          // ASCII, Mermaid and HTML outputs do the same.
          engineeringArtifacts.Add(new EngineeringArtifact(baseName + ".svg", "image/svg+xml", EngineeringCommon.utf8.GetBytes(svg.Replace("\r\n", "\n"))));
        }
        if (TimingAndHandshakeEmitter.FormatMatches(format, "ascii")) {
          engineeringArtifacts.Add(new EngineeringArtifact(baseName + ".txt", "text/plain", EngineeringCommon.utf8.GetBytes(ascii.Replace("\r\n", "\n"))));
        }
        if (TimingAndHandshakeEmitter.FormatMatches(format, "wavedrom")) {
          engineeringArtifacts.Add(EngineeringCommon.jsonArtifact(baseName + ".wavedrom.json", (JsonNode)waveDrom));
        }
        if (TimingAndHandshakeEmitter.FormatMatches(format, "mermaid")) {
          engineeringArtifacts.Add(new EngineeringArtifact(baseName + ".mmd", "text/plain", EngineeringCommon.utf8.GetBytes(mermaid.Replace("\r\n", "\n"))));
        }
        string proc = item.SegmentData.id2;
        string separator = " ";
        FSharpList<TimingAndHandshakeEmitter.Trace> traces = item.TraceList;
        // The search text is the segment id followed by the trace labels joined with spaces. It
        // goes into data-search, which the page script matches against.
        string searchText = proc + separator + StringModule.Concat(" ", (IEnumerable<string>)ListModule.Map<TimingAndHandshakeEmitter.Trace, string>(TimingAndHandshakeEmitter.TraceLabelSelector.Instance, traces));
        StringBuilder sectionBuilder = stringBuilder;
        string sectionFormat = "<section class=\"panel segment\" data-search=\"%P()\"><h2>%P()</h2><p>%P()</p><div style=\"overflow:auto\">%P()</div><details><summary>Exact timestamps and parameters</summary><pre>%P()</pre></details><details><summary>ASCII waveform</summary><pre>%P()</pre></details><details><summary>WaveDrom</summary><pre>%P()</pre></details><details><summary>Mermaid sequence</summary><pre>%P()</pre></details></section>";
        object[] objArray = new object[8];
        // Every text slot is HTML-encoded, but the SVG in slot 3 is inserted as raw markup so it
        // renders as a picture.
        objArray[0] = WebUtility.HtmlEncode(searchText);
        objArray[1] = WebUtility.HtmlEncode(item.SegmentData.id2);
        objArray[2] = WebUtility.HtmlEncode(item.DiagnosisText);
        objArray[3] = svg;
        object[] chartArgs = objArray;
        int chartSlot = 4;
        JsonObject jsonObject = TimingAndHandshakeEmitter.chartJson(item);
        JsonSerializerOptions jsonSerializerOption = new JsonSerializerOptions();
        jsonSerializerOption.WriteIndented = true;
        // The chart JSON is pretty-printed and then encoded for display inside a pre block.
        chartArgs[chartSlot] = WebUtility.HtmlEncode(jsonObject.ToJsonString(jsonSerializerOption));
        objArray[5] = WebUtility.HtmlEncode(ascii);
        object[] waveArgs = objArray;
        int waveSlot = 6;
        JsonObject waveDromJson = waveDrom;
        jsonSerializerOption = new JsonSerializerOptions();
        jsonSerializerOption.WriteIndented = true;
        waveArgs[waveSlot] = WebUtility.HtmlEncode(waveDromJson.ToJsonString(jsonSerializerOption));
        objArray[7] = WebUtility.HtmlEncode(mermaid);
        sectionBuilder.Append(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string, string, string, string, Tuple<string>>>(sectionFormat, objArray, null)));
        indexedCharts = rest;
      }
      // The sections are built for every chart whatever the format, but the HTML page is emitted
      // only for html or all.
      if (TimingAndHandshakeEmitter.FormatMatches(format, "html")) {
        List<EngineeringArtifact> htmlArtifacts = engineeringArtifacts;
        // The script hides each .segment panel whose lowercased data-search lacks the lowercased
        // query; the print button calls window.print.
        string html = EngineeringCommon.htmlDocument(ir.ProjectName + " — timing", stringBuilder.ToString(), "document.getElementById('find').addEventListener('input',e=>{const q=e.target.value.toLowerCase();document.querySelectorAll('.segment').forEach(n=>n.hidden=!n.dataset.search.toLowerCase().includes(q));});document.getElementById('print').onclick=()=>window.print();");
        htmlArtifacts.Add(new EngineeringArtifact("artifact.timing.html", "text/html", EngineeringCommon.utf8.GetBytes(html.Replace("\r\n", "\n"))));
      }
      if (TimingAndHandshakeEmitter.FormatMatches(format, "pdf")) {
        engineeringArtifacts.Add(new EngineeringArtifact("artifact.timing.pdf", "application/pdf", array));
      }
      if (TimingAndHandshakeEmitter.FormatMatches(format, "svg")) {
        List<EngineeringArtifact> svgArtifacts = engineeringArtifacts;
        // charts cannot be empty here, because the selection was required to be non-empty. This
        // combined SVG shows only the first chart.
        string svg = TimingAndHandshakeEmitter.timingSvgCore(ir, normalized, charts.Head, true);
        svgArtifacts.Add(new EngineeringArtifact("timing_iso7200.svg", "image/svg+xml", EngineeringCommon.utf8.GetBytes(svg.Replace("\r\n", "\n"))));
      }
      return new EngineeringExport(report, SeqModule.ToList<EngineeringArtifact>(engineeringArtifacts));
    }

    /// <summary>
    /// Same case-sensitive membership walk, used by timingIso7200Svg to check the fault code.
    /// </summary>
    internal static bool ListContainsFaultKey<T>(string fault, T e, FSharpList<string> xs1) {
      while (!(xs1.TailOrNull is null)) {
        FSharpList<string> tailOrNull = xs1;
        FSharpList<string> rest = tailOrNull.TailOrNull;
        string head = tailOrNull.HeadOrDefault;
        if (string.Equals(fault, head)) {
          return true;
        }
        string currentFault = fault;
        var currentE = e;
        xs1 = rest;
        e = currentE;
        fault = currentFault;
      }
      return false;
    }

    /// <summary>
    /// Checks the option keys against timingOptionKeys, then paper size, fault code and segment
    /// selection with the same rules as BuildTimingExport. It finds the segments in the IR and
    /// returns the SVG for the first selected one.
    /// </summary>
    public static string timingIso7200Svg(ControlProjectIr ir, JsonObject options)
    {
      CpmAndScanQuantizedTimingEngine.validateKeys(TimingAndHandshakeEmitter.timingOptionKeys, options);
      // Paper size is uppercased here, so "a3" is accepted. The uppercase value is written into a
      // deep clone, so rendering sees A4 or A3 without the caller's options object being changed.
      var paperSize = EngineeringCommon.getText(options, "paper_size", "A4").ToUpperInvariant();
      bool flag;
      if (string.Equals(paperSize, "A4")) {
        flag = true;
      }
      else {
        flag = string.Equals(paperSize, "A3");
      }

      EngineeringCommon.require(flag, "ENGINEERING_PAPER", "paper_size must be A4 or A3.");
      var jsonObject = ((JsonNode)options).DeepClone().AsObject();
      var nullable = new JsonNodeOptions?();
      jsonObject["paper_size"] = JsonValue.Create(paperSize, nullable);
      var upperFault = EngineeringCommon.getText(options, "fault_code", "NONE").Trim().ToUpperInvariant();
      var segmentId = upperFault;
      string faultCode = upperFault;
      EngineeringCommon.require(TimingAndHandshakeEmitter.ListContainsFaultKey(faultCode, faultCode, TimingAndHandshakeEmitter.faultCodes), "ENGINEERING_FAULT", "Unknown fault_code '" + faultCode + "'.");
      // Segments are found from the IR here, whereas BuildTimingExport receives its segment list
      // from its caller.
      FSharpList<TimingAndHandshakeEmitter.Segment> discovered = TimingAndHandshakeEmitter.discover(ir);
      segmentId = EngineeringCommon.getText(options, "segment_id", "ALL");
      FSharpList<TimingAndHandshakeEmitter.Segment> empty;
      if (string.Equals(segmentId, "ALL")) {
        empty = discovered;
      }
      else {
        empty = ListModule.Filter<TimingAndHandshakeEmitter.Segment>(new TimingAndHandshakeEmitter.SegmentIdFilter(segmentId), discovered);
      }
      FSharpList<TimingAndHandshakeEmitter.Segment> selected = empty;
      EngineeringCommon.require(!(selected.TailOrNull is null), "ENGINEERING_SEGMENT", "No timing segment found for '" + segmentId + "'.");
      bool selectionValid;
      if (!string.Equals(faultCode, "NONE")) {
        selectionValid = selected.Length == 1;
      }
      else {
        selectionValid = true;
      }

      EngineeringCommon.require(selectionValid, "ENGINEERING_FAULT_SELECTION", "Fault injection requires one explicit segment_id.");
      // Only the first selected segment is charted; with ALL and several segments, the rest are
      // dropped.
      return TimingAndHandshakeEmitter.timingSvgCore(ir, jsonObject, TimingAndHandshakeEmitter.chart(ir, faultCode, selected.Head), true);
    }

    /// <summary>
    /// Adds an em-relative width for each UTF-16 unit and multiplies the sum by the font size.
    /// Hangul syllables (U+AC00–U+D7A3), Hiragana and Katakana (U+3040–U+30FF) and CJK ideographs
    /// (U+4E00–U+9FFF) count 1.04. Uppercase letters and '%' count 0.66, and everything else counts
    /// 0.55. For example, "Ab" at size 10 gives (0.66 + 0.55) × 10 = 12.1.
    /// </summary>
    internal static double MeasureCharacterWidth(double fontSize, string text, Unit unitVar) {
      double width = 0.0;

      int length;
      int i = 0;
      // The loop runs over UTF-16 code units, so a surrogate pair counts as two units of 0.55
      // each.
      for (length = text.Length - 1; i <= length; i++) {
        char ch = text[i];
        uint code = ch;
        bool isHangulOrKana;
        if (code >= 44032 && code <= 55203) {
          isHangulOrKana = true;
        }
        else {
          if (code >= 12352) {
            isHangulOrKana = code <= 12543;
          }
          else {
            isHangulOrKana = false;
          }
        }

        // 'W' and 'M' are already uppercase, so in practice only '%' adds a non-letter to the 0.66
        // width class.
        if (isHangulOrKana || (code >= 19968 && code <= 40959)) {
          width = width + 1.04;
        }
        else {
          if (!char.IsUpper(ch) && ch != '%' && ch != 'W' && ch != 'M') {
            width = width + 0.55;
          }
          else {
            width = width + 0.66;
          }
        }
      }

      return width * fontSize;
    }

    /// <summary>
    /// Returns 0 for null or empty text; otherwise it returns MeasureCharacterWidth's estimate in
    /// the same units as fontSize.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static double estimateCjkSvgPx(double fontSize, string text) {
      if (string.IsNullOrEmpty(text)) {
        return 0.0;
      }
      return TimingAndHandshakeEmitter.MeasureCharacterWidth(fontSize, text, null);
    }
  }

}
