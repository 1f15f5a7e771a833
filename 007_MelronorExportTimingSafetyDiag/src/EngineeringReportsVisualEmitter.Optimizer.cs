using System;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>The SVC-15 optimizer engineering report (HTML and PDF) built from the optimizer report JSON.</summary>
public static partial class EngineeringReportsVisualEmitter
{
    internal static FSharpList<JsonObject> optimizerRows(JsonNode cpm) => jObjs((cpm as JsonObject)?["rows"]);

    internal static FSharpSet<string> optimizerCritical(JsonNode cpm) => new FSharpSet<string>(jStrings((cpm as JsonObject)?["criticalWorkIds"]));

    public static string optimizerEngineeringHtml(ControlProjectIr ir, JsonObject options, JsonObject report, string sealDigest)
    {
        var inv = CultureInfo.InvariantCulture;
        var baseline = report["baseline"];
        var bestCpm = (report["best"] as JsonObject)?["cpm"];
        var baseRows = optimizerRows(baseline);
        var baseCrit = optimizerCritical(baseline);
        var bestCrit = bestCpm is null ? baseCrit : optimizerCritical(bestCpm);
        var bestById = MapModule.OfList(ListModule.Map(ReportRowKeySelector.Instance, optimizerRows(bestCpm)));
        var workById = MapModule.OfList(ListModule.Map(WorkIdPairSelector.Instance, ir.Works));
        var baseCtOpt = jFloatOpt(baseline, "criticalPathMs");
        double baseCt = baseCtOpt != null ? baseCtOpt.Value : 0.0;
        var candidates = jObjs(report["candidates"]);
        int verified = ListModule.Filter(FuncConvert.FromFunc((JsonObject c) => jStr(c, "status", "") == "VERIFIED"), candidates).Length;
        var goal = jFloatOpt(report, "goalCtMs");
        var bestCt = jFloatOpt(bestCpm, "criticalPathMs");
        var cards = ListModule.OfArray(new[] {
            Tuple.Create("기준 CT (Baseline)", baseCt.ToString("0.###", inv) + " ms", "IR 공칭 CPM 임계경로", ""),
            Tuple.Create("목표 CT (Goal)", goal != null ? goal.Value.ToString("0.###", inv) + " ms" : "NONE", jStr(report, "goalSource", "NONE"), ""),
            Tuple.Create("최적 후보 CT (Best)", bestCt != null ? bestCt.Value.ToString("0.###", inv) + " ms" : "—", jStr(report["best"], "id", "후보 없음"), bestCt != null && goal != null && bestCt.Value <= goal.Value ? "good" : "warn"),
            Tuple.Create("검증 후보 (Verified)", verified.ToString(inv) + " / " + candidates.Length.ToString(inv), "물리 하한 · 선후행 제약 검사", verified > 0 ? "good" : "warn") });
        string gantt = BuildGanttSvg("Baseline CPM", ListModule.Map(new BarMetricsProjector(baseCrit), baseRows), baseCt);
        string candidateRows = string.Join("\n", ListModule.Map(new BaselineCtRowFactory(baseCt), candidates));
        string candidatesHtml = "<div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>Candidate</th><th>Status</th><th>Before (ms)</th><th>After (ms)</th><th>Delta (ms)</th><th>Evidence</th><th>Runtime</th></tr></thead><tbody>" + candidateRows + "</tbody></table></div>";
        string pathHtml = "<div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>Work ID</th><th>Duration (ms)</th><th>ES (ms)</th><th>EF (ms)</th><th>Total float (ms)</th><th>Free float (ms)</th><th>Best (ms)</th><th>Path</th></tr></thead><tbody>"
            + string.Join("\n", ListModule.Map(new CriticalPathRowRenderer(bestById, baseCrit, bestCrit), baseRows)) + "</tbody></table></div>";
        string ratioHtml = "<div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>Work ID</th><th>Duration</th><th>Watchdog</th><th>Ratio</th><th>Verdict</th><th>Runtime</th></tr></thead><tbody>"
            + string.Join("\n", ListModule.Map(new TimingRatioRowRenderer(bestById, workById), baseRows)) + "</tbody></table></div>";
        var stations = ListModule.Map(StationBarBuilder.Instance, ListModule.Map(StationDemandSelector2.Instance, jObjs(report["stations"])));
        double stationMax = ListModule.Fold(FuncConvert.FromFunc((double a, Tuple<string, double, double, string, string> b) => Math.Max(a, b.Item3)), 0.0, stations);
        string stationHtml = BuildGanttSvg("Station resource demand", stations, stationMax);
        var sections = ListModule.OfArray(new[] {
            Tuple.Create("gantt", "1. 기준 CPM 간트", gantt),
            Tuple.Create("candidates", "2. 후보 검증", candidatesHtml),
            Tuple.Create("path", "3. 임계경로 변화", pathHtml),
            Tuple.Create("watchdog", "4. 워치독 여유", ratioHtml),
            Tuple.Create("stations", "5. 스테이션 부하", stationHtml) });
        return renderEngineeringHtmlShell("SVC-15", "Cycle-Time Optimizer Engineering Report", ir.ProjectName, "명시적 후보 재스케줄링 — 원본 DSL 자동 수정 없음 (physicalAcceptance = NOT_RUN)", jStr(report, "sourceHash", ""), jStr(report, "sourceSha", ""), jStr(report, "buildCommit", ""), sealDigest, cards, sections, "");
    }

    /// <summary>The optimizer PDF: one section table of candidates, one of the baseline critical-path rows.</summary>
    public static byte[] optimizerEngineeringPdf(ControlProjectIr ir, JsonObject options, JsonObject report, string sealDigest)
    {
        var lng = normalizeLang(EngineeringCommon.getText(options, "language", "ko"));
        var paper = resolvePaper(options, "A3");
        var doc = new PdfDocument(paper.Item1, PdfFontPolicy.EmbeddedOnly);
        doc.Language = lng;
        var title = lang(lng, "사이클 타임 최적화 보고서", "ZYKLUSZEIT-OPTIMIERUNGSBERICHT", "サイクルタイム最適化レポート", "CYCLE-TIME OPTIMIZER REPORT");
        var block = buildTitleBlock(ir, options, title, "OPTIMIZER", jStr(report, "sourceHash", ""), sealDigest, "ms");
        var baseline = report["baseline"];
        var bestById = MapModule.OfList(ListModule.Map(ReportRowKeySelector.Instance, optimizerRows((report["best"] as JsonObject)?["cpm"])));
        var baseCrit = optimizerCritical(baseline);
        var bestCpm = (report["best"] as JsonObject)?["cpm"];
        var workById = MapModule.OfList(ListModule.Map(WorkIdPairSelector.Instance, ir.Works));
        var candidateTable = new PdfSectionTable(
            lang(lng, "후보 검증", "Kandidatenprüfung", "候補検証", "Candidate verification"),
            "logicalVerification = NOT_RUN · physicalAcceptance = NOT_RUN",
            ListModule.OfArray(new[] { "Candidate", "Status", "Before (ms)", "After (ms)", "Delta (ms)", "Logical", "Rejected reasons" }),
            ListModule.OfArray(new[] { 14.0, 9, 8, 8, 8, 8, 30 }),
            ListModule.Map(FuncConvert.FromFunc((JsonObject c) => ListModule.OfArray(new[] {
                jStr(c, "id", ""), jStr(c, "status", ""), jStr(c, "beforeCriticalPathMs", ""), jStr(c, "afterCriticalPathMs", "—"), jStr(c, "deltaMs", "—"),
                jStr(c, "logicalConstraints", ""), string.Join("; ", jStrings(c["rejectedReasons"])) })), jObjs(report["candidates"])));
        var pathTable = new PdfSectionTable(
            lang(lng, "임계경로 변화", "Änderung des kritischen Pfads", "臨界経路の変化", "Critical-path change"),
            "ES / EF / LS / LF / float from the IR schedule",
            ListModule.OfArray(new[] { "Work ID", "Duration", "ES", "EF", "LS", "LF", "Total float", "Best", "Watchdog", "Ratio", "Path" }),
            ListModule.OfArray(new[] { 18.0, 7, 7, 7, 7, 7, 7, 7, 7, 6, 12 }),
            ListModule.Map(new CriticalPathCsvRowBuilder(bestById, baseCrit, bestCpm is null ? baseCrit : optimizerCritical(bestCpm), workById), optimizerRows(baseline)));
        int total = countSectionSheets(doc, doc.PageWidth, doc.PageHeight, candidateTable) + countSectionSheets(doc, doc.PageWidth, doc.PageHeight, pathTable);
        drawSectionSheets(doc, block, total, candidateTable);
        drawSectionSheets(doc, block, total, pathTable);
        var bytes = doc.ToBytes();
        var verified = Iso7200PdfWriter.verifyStructure(bytes);
        if (verified.IsError) throw new InvalidOperationException("EXPORT-E500_PDF_STRUCTURE: " + verified.ErrorValue);
        return bytes;
    }
}
