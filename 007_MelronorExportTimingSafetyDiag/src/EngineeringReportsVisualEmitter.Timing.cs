using System;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class EngineeringReportsVisualEmitter
{
    /// <summary>
    /// The SVC-14 timing engineering page: KPI cards (segments, scan period, nominal and
    /// scan-quantized cycle time from report["cycleTime"]), one diagnosis card with its waveform
    /// per chart of report["charts"] (filterable), and the production CPM table.
    /// </summary>
    public static string timingEngineeringHtml(ControlProjectIr ir, JsonObject options, JsonObject report, string sealDigest)
    {
        var inv = CultureInfo.InvariantCulture;
        var workIo = IoChannelPlan.resolveWorkBoundIo(ir);
        var workByQual = MapModule.OfList(ListModule.Map(WorkToQualifiedPair.Instance, ir.Works));
        int scanMs = Math.Max(1, ir.ScanPeriodMs);
        var charts = jObjs(report["charts"]);
        var cycle = report["cycleTime"] as JsonObject;
        string Ms(string key)
        {
            var v = jFloatOpt(cycle, key);
            return v != null ? v.Value.ToString("0.###", inv) + " ms" : "NOT_RUN";
        }
        var cards = ListModule.OfArray(new[] {
            Tuple.Create("세그먼트 (Segments)", charts.Length.ToString(inv), "IR 파생 시나리오 · runtime NOT_RUN", ""),
            Tuple.Create("스캔 주기 (Scan)", scanMs.ToString(inv) + " ms", "ScanQuantizedCT 양자화 단위", ""),
            Tuple.Create("NominalPhysicalCT", Ms("nominalPhysicalCtMs"), "임계경로 공칭 사이클", ""),
            Tuple.Create("ScanQuantizedCT", Ms("scanQuantizedCtMs"), jStr(cycle, "status", "") == "INCONCLUSIVE" ? jStr(cycle, "reasonCode", "") : "임계 홉 x 스캔 + 양자화 오차", jStr(cycle, "status", "") == "INCONCLUSIVE" ? "warn" : "good") });
        string chartCards = string.Join("\n", ListModule.Map(new DiagnosisCardRenderer(ir, options, workIo, workByQual, scanMs), charts));
        string chartsHtml = "<p><input id=\"filter\" placeholder=\"Segment / signal\"></p>" + chartCards;
        var cpm = CpmAndScanQuantizedTimingEngine.tryAnalyzeProductionCpm(ir, MapModule.Empty<string, double>(), true);
        string cpmHtml;
        if (cpm.IsOk)
        {
            var result = cpm.ResultValue.Cpm2;
            var critSet = new FSharpSet<string>(result.CriticalWorkIds);
            cpmHtml = "<div class=\"card\"><p class=\"sub\">" + System.Net.WebUtility.HtmlEncode(cpm.ResultValue.ScheduleMode2) + " · CPM " + result.CriticalPathMs.ToString("0.###", inv) + " ms · "
                + string.Join(" ", ListModule.Map(InfoPillRenderer.Instance, result.CriticalWorkIds))
                + "</p><div class=\"table-scroll\"><table class=\"eng-table\"><thead><tr><th>Work ID</th><th>Path</th><th>Duration (ms)</th><th>ES (ms)</th><th>EF (ms)</th><th>Total float (ms)</th><th>Bound I/O</th></tr></thead><tbody>"
                + string.Join("\n", ListModule.Map(new CpmRowRenderer(workIo, critSet), result.Rows)) + "</tbody></table></div></div>";
        }
        else
        {
            cpmHtml = "<div class=\"card\"><p class=\"sub\">" + System.Net.WebUtility.HtmlEncode(cpm.ErrorValue.Item1 + ": " + cpm.ErrorValue.Item2) + "</p></div>";
        }
        var sections = ListModule.OfArray(new[] {
            Tuple.Create("charts", "1. 세그먼트 타이밍 · 핸드셰이크 진단", chartsHtml),
            Tuple.Create("cpm", "2. 생산 CPM 임계경로", cpmHtml) });
        const string script = "document.getElementById('filter').addEventListener('input',e=>{const q=e.target.value.toLowerCase();document.querySelectorAll('[data-filter-row]').forEach(n=>n.hidden=!n.dataset.filterRow.toLowerCase().includes(q));});";
        return renderEngineeringHtmlShell("SVC-14", "Timing & Handshake Engineering Report", ir.ProjectName, "IR 파생 ISO 7200 타이밍 시나리오 — 런타임 및 현장 인수 NOT_RUN", jStr(report, "sourceHash", ""), jStr(report, "sourceSha", ""), jStr(report, "buildCommit", ""), sealDigest, cards, sections, script);
    }
}
