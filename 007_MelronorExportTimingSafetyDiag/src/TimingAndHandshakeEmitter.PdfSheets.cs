using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>The compact sheet plan and the waveform / passive-summary sheets of timingPdf.</summary>
public static partial class TimingAndHandshakeEmitter
{
    /// <summary>
    /// Compact layout: an overview sheet (with the segment index), then the waveform charts packed
    /// several to a sheet within rowsPerPage rows (interlock guards collapsed, a longer chart split
    /// into pages), then the charts that isPassive selects as summary tables.
    /// </summary>
    internal static FSharpList<TimingPdfSheetKind> BuildCompactSheets(FSharpList<Chart> charts, string lang, bool isA3, int rowsPerPage, FSharpFunc<Chart, bool> isPassive, Unit unitVar)
    {
        var passive = ListModule.Filter(isPassive, charts);
        var active = ListModule.Filter(FuncConvert.FromFunc((Chart c) => !isPassive.Invoke(c)), charts);
        var sheets = new List<FSharpList<Tuple<Chart, FSharpList<Trace>>>>();
        var current = new List<Tuple<Chart, FSharpList<Trace>>>();
        int used = 0;
        foreach (var c in active)
        {
            var rows = CollapseInterlockTraces(c);
            var pages = rows.IsEmpty ? ListModule.Singleton(rows) : ListModule.ChunkBySize(Math.Max(1, rowsPerPage - 2), rows);
            foreach (var page in pages)
            {
                // Each panel costs its rows plus two header rows.
                int cost = page.Length + 2;
                if (current.Count > 0 && used + cost > rowsPerPage)
                {
                    sheets.Add(SeqModule.ToList(current));
                    current = new List<Tuple<Chart, FSharpList<Trace>>>();
                    used = 0;
                }
                current.Add(Tuple.Create(c, page));
                used += cost;
            }
        }
        if (current.Count > 0) sheets.Add(SeqModule.ToList(current));
        var panelSheets = SeqModule.ToList(sheets);
        var toc = new List<Tuple<string, string, string, int>>();
        ListModule.IterateIndexed(new TocEntryCollector(toc), panelSheets);
        var passiveSheets = ListModule.Map(PassiveSummarySheetFactory.Instance, ListModule.ChunkBySize(Math.Max(1, rowsPerPage), ListModule.Map(PassiveSummaryRowBuilder.Instance, passive)));
        return FSharpList<TimingPdfSheetKind>.Cons(TimingPdfSheetKind.NewPdfOverviewSheet(SeqModule.ToList(toc)),
            ListModule.Append(ListModule.Map(WaveformSheetFactory.Instance, panelSheets), passiveSheets));
    }

    /// <summary>
    /// One page holding several chart panels stacked from the top of the body down.
    /// </summary>
    internal static void DrawWaveformSheets(string lang, bool isA3, PdfDocument doc, PdfTitleBlock block, double scan, Lazy<FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>>> cpm, Lazy<FSharpOption<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime>> scanCt, Lazy<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> workIo, Lazy<FSharpMap<string, IrWork>> workByQual, PdfColor slate, PdfColor navy, PdfColor cyan, PdfColor blue, PdfColor steel, PdfColor green, PdfColor red, PdfColor border, PdfColor zebra, PdfColor white, int totalSheets, double w, double h, int sheetNo, FSharpList<Tuple<Chart, FSharpList<Trace>>> panels, Unit unitVar)
    {
        doc.BeginPage();
        doc.DrawTitleBlock(block, sheetNo, totalSheets);
        double top = h - 24.0;
        double bottom = 154.0;
        int weight = 0;
        foreach (var p in panels) weight += p.Item2.Length + 2;
        double y = top;
        foreach (var p in panels)
        {
            double slot = (top - bottom) * (p.Item2.Length + 2) / Math.Max(1, weight);
            DrawSingleWaveformPage(lang, isA3, doc, scan, cpm, scanCt, workIo, workByQual, slate, navy, cyan, blue, steel, green, red, border, zebra, white, w, 28.0, w - 56.0, p.Item1, p.Item2, y, y - slot + 6.0, true);
            y -= slot;
        }
    }

    /// <summary>
    /// One chart panel between top and bottom: header (title, id, kind, fault, window, localized
    /// diagnosis; on a full page also the cycle-time line), the time grid in tenths of the window
    /// and one lane per trace with its role tag, display name, bound address and waveform.
    /// </summary>
    internal static void DrawSingleWaveformPage(string lang, bool isA3, PdfDocument doc, double scan, Lazy<FSharpResult<CpmAndScanQuantizedTimingEngine.ProductionCpmAnalysis, Tuple<string, string>>> cpm, Lazy<FSharpOption<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime>> scanCt, Lazy<FSharpMap<string, Tuple<FSharpList<string>, FSharpList<string>>>> workIo, Lazy<FSharpMap<string, IrWork>> workByQual, PdfColor slate, PdfColor navy, PdfColor cyan, PdfColor blue, PdfColor steel, PdfColor green, PdfColor red, PdfColor border, PdfColor zebra, PdfColor white, double pageWidth, double x, double width, Chart chart, FSharpList<Trace> traces, double top, double bottom, bool compact)
    {
        var inv = CultureInfo.InvariantCulture;
        double headerH = compact ? 22.0 : 34.0;
        doc.DrawRect(x, top - headerH, width, headerH, 0.5, FSharpOption<PdfColor>.Some(zebra));
        doc.DrawTextFittedColored(x + 6.0, top - 10.0, compact ? 8.0 : 10.5, 5.5, width - 12.0, chart.SegmentData.title, navy);
        string info = chart.SegmentData.id2 + "  |  " + chart.SegmentData.kind + "  |  Fault: " + chart.FaultText + "  |  Window: " + chart.WindowDurationMs.ToString("0.###", inv) + " ms  |  " + localizeTimingDiagnosis(lang, chart.DiagnosisText);
        doc.DrawTextFittedColored(x + 6.0, top - (compact ? 18.0 : 20.0), 6.0, 4.2, width - 12.0, info, slate);
        if (!compact)
        {
            FSharpOption<Tuple<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime, string>> q = null;
            if (cpm.Value.IsOk) q = FSharpOption<Tuple<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime, string>>.Some(Tuple.Create(cpm.Value.ResultValue.Quantized2, cpm.Value.ResultValue.ScheduleMode2));
            else if (scanCt.Value != null) q = FSharpOption<Tuple<CpmAndScanQuantizedTimingEngine.ScanQuantizedCycleTime, string>>.Some(Tuple.Create(scanCt.Value.Value, "ACYCLIC_DAG"));
            if (q != null) doc.DrawTextFittedColored(x + 6.0, top - 30.0, 6.0, 4.2, width - 12.0, FormatCycleTimeSummary(lang, scan, q, null), steel);
        }
        double labelW = compact ? (isA3 ? 210.0 : 160.0) : (isA3 ? 250.0 : 190.0);
        double waveX = x + labelW;
        double waveW = Math.Max(40.0, width - labelW - 10.0);
        double gridTop = top - headerH - 10.0;
        for (int i = 0; i <= 10; i++)
        {
            double ms = chart.WindowDurationMs * i / 10.0;
            double tx = axisX(waveX, waveW, chart, ms);
            doc.DrawLine(tx, gridTop, tx, bottom, 0.25, border);
            doc.DrawTextColored(tx - (i == 10 ? 14.0 : 3.0), gridTop + 2.0, 4.8, ms.ToString("0.###", inv) + (i == 10 ? " ms" : ""), steel);
        }
        int n = Math.Max(1, traces.Length);
        double pitch = Math.Min(compact ? 16.0 : 22.0, (gridTop - bottom) / n);
        int lane = 0;
        foreach (var tr in traces)
        {
            double y = gridTop - (lane + 1) * pitch + pitch * 0.3;
            if (lane % 2 == 1) doc.DrawRect(x, y - pitch * 0.3, width, pitch, 0.0, FSharpOption<PdfColor>.Some(white));
            var tag = RoleTagAndColor(cyan, blue, slate, green, red, tr.RoleText);
            doc.DrawTextColored(x + 4.0, y + 1.0, 5.2, "[" + tag.Item1 + "]", tag.Item2);
            var display = resolveTraceDisplayAndAddr(workIo, workByQual, chart.SegmentData, tr.NameText);
            string label = display.Item2 != null ? display.Item1 + "  [" + display.Item2.Value + "]" : display.Item1;
            doc.DrawTextFitted(x + 30.0, y + 1.0, 6.2, 4.2, labelW - 34.0, label);
            double highY = y + Math.Min(9.0, pitch * 0.5);
            var points = new List<Tuple<double, double>> { Tuple.Create(waveX, y) };
            bool prev = false;
            foreach (var ev in tr.EventList)
            {
                double px = axisX(waveX, waveW, chart, Math.Min(ev.Item1, chart.WindowDurationMs));
                points.Add(Tuple.Create(px, prev ? highY : y));
                points.Add(Tuple.Create(px, ev.Item2 ? highY : y));
                prev = ev.Item2;
            }
            points.Add(Tuple.Create(waveX + waveW, prev ? highY : y));
            doc.DrawPolyline(SeqModule.ToList(points), 0.9, tag.Item2);
            lane++;
        }
    }

    /// <summary>A sheet listing the summarized segments: id, title, work count and source works.</summary>
    internal static void DrawPassiveSummarySheet(string lang, PdfDocument doc, PdfTitleBlock block, PdfColor navy, PdfColor steel, PdfColor border, PdfColor white, double usableWidth, int totalSheets, double w, double h, int sheetNo, FSharpList<Tuple<string, string, int, string>> items)
    {
        doc.BeginPage();
        doc.DrawTitleBlock(block, sheetNo, totalSheets);
        string header;
        if (lang == "ko") header = "수동/인계 세그먼트 요약 (Passive & Handover Segment Summary)";
        else if (lang == "de") header = "Zusammenfassung passiver und Übergabe-Segmente";
        else if (lang == "ja") header = "パッシブ・引継セグメント要約 (Passive & Handover Segment Summary)";
        else header = "Passive & Handover Segment Summary";
        double top = h - 30.0;
        doc.DrawRect(32.0, top - 22.0, usableWidth, 22.0, 0.5, FSharpOption<PdfColor>.Some(white));
        doc.DrawTextFittedColored(38.0, top - 14.0, 10.5, 6.0, usableWidth - 12.0, header, navy);
        double[] cols = { 32.0, 32.0 + usableWidth * 0.28, 32.0 + usableWidth * 0.62, 32.0 + usableWidth * 0.7 };
        string[] heads = { "Segment", "Title", "Works", "Sources" };
        double y = top - 36.0;
        for (int i = 0; i < cols.Length; i++) doc.DrawTextColored(cols[i] + 4.0, y, 6.5, heads[i], steel);
        doc.DrawLine(32.0, y - 3.0, 32.0 + usableWidth, y - 3.0, 0.4, border);
        double pitch = Math.Min(16.0, (y - 160.0) / Math.Max(1, items.Length));
        int row = 0;
        foreach (var it in items)
        {
            double ry = y - (row + 1) * pitch;
            if (row % 2 == 1) doc.DrawRect(32.0, ry - 3.0, usableWidth, pitch, 0.0, FSharpOption<PdfColor>.Some(white));
            doc.DrawTextFitted(cols[0] + 4.0, ry, 6.2, 4.2, cols[1] - cols[0] - 8.0, it.Item1);
            doc.DrawTextFitted(cols[1] + 4.0, ry, 6.2, 4.2, cols[2] - cols[1] - 8.0, it.Item2);
            doc.DrawText(cols[2] + 4.0, ry, 6.2, it.Item3.ToString(CultureInfo.InvariantCulture));
            doc.DrawTextFitted(cols[3] + 4.0, ry, 6.2, 4.2, 32.0 + usableWidth - cols[3] - 8.0, it.Item4);
            row++;
        }
    }
}
