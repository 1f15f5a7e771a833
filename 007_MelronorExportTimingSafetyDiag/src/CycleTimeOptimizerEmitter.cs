using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using EC = Melronor.Export.Abstractions.EngineeringCommon;
using CP = Melronor.Export.TimingSafetyDiag.CpmAndScanQuantizedTimingEngine;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>
/// The "optimizer" family: the baseline CPM of the IR, the cycle-time goal (targetCtMs, taktMs or
/// availableTimeMs / demand) and the explicit duration candidates, each checked against the
/// declared physical bounds and re-scheduled; nothing is changed in the source.
/// </summary>
public static class CycleTimeOptimizerEmitter
{
    /// <summary>The option keys of the optimizer (CycleTimeReport.ReportKeys).</summary>
    internal static FSharpList<string> BalanceKeys => CycleTimeReport.ReportKeys.ReportFieldNames;

    public static EngineeringExport optimize(ControlProjectIr ir, JsonObject options)
    {
        var inv = CultureInfo.InvariantCulture;
        CP.validateKeys(CycleTimeReport.ReportKeys.KnownKeys, options);
        var target = CP.positiveOpt(options, "targetCtMs");
        var takt = CP.positiveOpt(options, "taktMs");
        var available = CP.positiveOpt(options, "availableTimeMs");
        var demand = CP.positiveOpt(options, "demand");
        EC.require((available is null) == (demand is null), "ENGINEERING_TAKT", "availableTimeMs and demand must be given together.");
        FSharpOption<double> derivedTakt = available is null ? null : FSharpOption<double>.Some(available.Value / demand.Value);
        EC.require(takt is null || derivedTakt is null || Math.Abs(takt.Value - derivedTakt.Value) <= 1e-6, "ENGINEERING_TAKT", "taktMs conflicts with availableTimeMs / demand.");
        var goal = target ?? takt ?? derivedTakt;
        var baseline = SharedCpmEngine.calculateCpm(ir, MapModule.Empty<string, double>());
        var resolve = SharedCpmEngine.workLookup(ir);
        var bounds = options["durationBounds"] as JsonObject ?? new JsonObject();
        var candidates = EngineeringReportsVisualEmitter.jObjs(options["candidateDurations"]);
        EC.require(candidates.Length <= 200, "ENGINEERING_CANDIDATES", "At most 200 candidateDurations are accepted.");
        var rows = new List<JsonNode>();
        string bestId = null;
        SharedCpmResult best = null;
        foreach (var c in candidates)
        {
            string id = EngineeringReportsVisualEmitter.jStr(c, "id", "");
            var reasons = new List<string>();
            var overrides = MapModule.Empty<string, double>();
            foreach (var entry in c["durations"] as JsonObject ?? new JsonObject())
            {
                IrWork w;
                try { w = resolve.Invoke(entry.Key); }
                catch (ArgumentException) { reasons.Add("Unknown work '" + entry.Key + "'"); continue; }
                var ms = EngineeringReportsVisualEmitter.jFloatOpt(c["durations"], entry.Key);
                if (ms is null || !CP.finite(ms.Value) || ms.Value < 0) { reasons.Add(w.Id + ": duration must be a finite non-negative number"); continue; }
                var bound = bounds[w.Id] as JsonObject ?? bounds[w.QualifiedId] as JsonObject;
                var min = EngineeringReportsVisualEmitter.jFloatOpt(bound, "minMs");
                var max = EngineeringReportsVisualEmitter.jFloatOpt(bound, "maxMs");
                double nominal = SharedCpmEngine.effectiveWorkNominalDurationMs(w);
                if (ms.Value < nominal && min is null) reasons.Add(w.Id + ": a reduction needs durationBounds.minMs");
                else if (min != null && ms.Value < min.Value) reasons.Add(w.Id + ": below minMs " + min.Value.ToString("0.###", inv));
                else if (max != null && ms.Value > max.Value) reasons.Add(w.Id + ": above maxMs " + max.Value.ToString("0.###", inv));
                else overrides = overrides.Add(w.Id, ms.Value);
            }
            var row = new JsonObject
            {
                ["id"] = id,
                ["beforeCriticalPathMs"] = baseline.CriticalPathMs,
                ["logicalVerification"] = "NOT_RUN",
            };
            if (reasons.Count > 0)
            {
                row["status"] = "REJECTED";
                row["logicalConstraints"] = "REJECTED";
                row["rejectedReasons"] = EC.array(SeqModule.Map(FuncConvert.FromFunc((string r) => (JsonNode)JsonValue.Create(r)), reasons));
            }
            else
            {
                var cpm = SharedCpmEngine.calculateCpm(ir, overrides);
                row["afterCriticalPathMs"] = cpm.CriticalPathMs;
                row["deltaMs"] = cpm.CriticalPathMs - baseline.CriticalPathMs;
                row["logicalConstraints"] = "PASS";
                row["status"] = goal is null ? "EVALUATED" : (cpm.CriticalPathMs <= goal.Value + 1e-9 ? "VERIFIED" : "FAILED");
                if (best is null || cpm.CriticalPathMs < best.CriticalPathMs - 1e-9)
                {
                    best = cpm;
                    bestId = id;
                }
            }
            rows.Add(row);
        }
        var stations = new Dictionary<string, double>(StringComparer.Ordinal);
        foreach (var w in ir.Works)
            stations[w.SystemInstanceId] = (stations.TryGetValue(w.SystemInstanceId, out var d) ? d : 0.0) + SharedCpmEngine.effectiveWorkNominalDurationMs(w);
        var stationRows = new List<JsonNode>();
        foreach (var s in stations) stationRows.Add(new JsonObject { ["stationId"] = s.Key, ["nominalResourceDemandMs"] = s.Value });
        var report = ReportHelpers.metadata(ir, options, "optimize");
        report["goalCtMs"] = goal is null ? null : JsonValue.Create(goal.Value);
        report["goalSource"] = target != null ? "targetCtMs" : takt != null ? "taktMs" : derivedTakt != null ? "availableTimeMs/demand" : "NONE";
        report["baseline"] = CP.cpmJson(baseline);
        report["candidates"] = EC.array(rows);
        report["best"] = best is null ? null : new JsonObject { ["id"] = bestId, ["cpm"] = CP.cpmJson(best) };
        report["stations"] = EC.array(stationRows);
        report["observationCount"] = EngineeringReportsVisualEmitter.jObjs(options["observations"]).Length;
        report["sourceMutation"] = false;
        var html = new StringBuilder("<section class=\"panel\"><h2>Cycle-time optimizer</h2><p>Baseline CPM ")
            .Append(baseline.CriticalPathMs.ToString("0.###", inv)).Append(" ms · goal ")
            .Append(goal is null ? "NONE" : goal.Value.ToString("0.###", inv) + " ms").Append("</p><table><thead><tr><th>Candidate</th><th>Status</th><th>After (ms)</th><th>Delta (ms)</th></tr></thead><tbody>");
        foreach (JsonObject r in rows)
            html.Append("<tr><td>").Append(WebUtility.HtmlEncode(EngineeringReportsVisualEmitter.jStr(r, "id", ""))).Append("</td><td>")
                .Append(WebUtility.HtmlEncode(EngineeringReportsVisualEmitter.jStr(r, "status", ""))).Append("</td><td>")
                .Append(WebUtility.HtmlEncode(EngineeringReportsVisualEmitter.jStr(r, "afterCriticalPathMs", "—"))).Append("</td><td>")
                .Append(WebUtility.HtmlEncode(EngineeringReportsVisualEmitter.jStr(r, "deltaMs", "—"))).Append("</td></tr>");
        html.Append("</tbody></table></section>");
        return new EngineeringExport(report, ListModule.OfArray(new[] {
            EC.jsonArtifact("artifact.optimize.json", report),
            new EngineeringArtifact("artifact.optimize.html", "text/html", EC.utf8.GetBytes(EC.htmlDocument(ir.ProjectName + " — optimizer", html.ToString(), ""))) }));
    }

    /// <summary>The optimizer workbook: candidate verdicts and the baseline CPM rows.</summary>
    public static byte[] optimizerWorkbook(ControlProjectIr ir, JsonObject report)
    {
        OoxmlWorkbookWriter.XlCell Text(JsonObject o, string key) =>
            OoxmlWorkbookWriter.XlCell.NewStr(EngineeringReportsVisualEmitter.jStr(o, key, ""), OoxmlWorkbookWriter.XlStyle.BodyText);
        OoxmlWorkbookWriter.XlCell Num(JsonObject o, string key)
        {
            var v = EngineeringReportsVisualEmitter.jFloatOpt(o, key);
            return v is null ? OoxmlWorkbookWriter.XlCell.NewBlank(OoxmlWorkbookWriter.XlStyle.BodyText) : OoxmlWorkbookWriter.XlCell.NewNum(v.Value, OoxmlWorkbookWriter.XlStyle.BodyDecimal2);
        }
        var candidates = ListModule.Map(FuncConvert.FromFunc((JsonObject c) => ListModule.OfArray(new[] {
            Text(c, "id"), Text(c, "status"), Num(c, "beforeCriticalPathMs"), Num(c, "afterCriticalPathMs"), Num(c, "deltaMs"), Text(c, "logicalConstraints"),
            OoxmlWorkbookWriter.XlCell.NewStr(string.Join("; ", EngineeringReportsVisualEmitter.jStrings(c["rejectedReasons"])), OoxmlWorkbookWriter.XlStyle.BodyText) })),
            EngineeringReportsVisualEmitter.jObjs(report["candidates"]));
        var baseline = ListModule.Map(FuncConvert.FromFunc((JsonObject r) => ListModule.OfArray(new[] {
            Text(r, "workId"), Num(r, "durationMs"), Num(r, "esMs"), Num(r, "efMs"), Num(r, "totalFloatMs"), Num(r, "freeFloatMs") })),
            EngineeringReportsVisualEmitter.jObjs((report["baseline"] as JsonObject)?["rows"]));
        return OoxmlWorkbookWriter.build(ListModule.OfArray(new[] {
            OoxmlWorkbookWriter.sheet("Candidates", ListModule.OfArray(new[] { "Candidate", "Status", "Before CT (ms)", "After CT (ms)", "Delta (ms)", "Logical constraints", "Rejected reasons" }), candidates),
            OoxmlWorkbookWriter.sheet("Baseline CPM", ListModule.OfArray(new[] { "Work ID", "Duration (ms)", "ES (ms)", "EF (ms)", "Total float (ms)", "Free float (ms)" }), baseline) }));
    }
}
