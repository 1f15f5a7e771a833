using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using EC = Melronor.Export.Abstractions.EngineeringCommon;
using RH = Melronor.Export.Abstractions.ReportHelpers;

namespace Melronor.Export.TimingSafetyDiag;

public static partial class ShadowDurationDiagnosticsEmitter
{
    /// <summary>
    /// The "shadow" family: duration statistics per work from supplied, source-bound observations
    /// (evidenceClass MEASURED_SOURCE_BOUND) or from an explicit synthetic fixture (FIXTURE, no
    /// calibration proposals); NOT_RUN when neither is given. Report plus JSON and HTML artifacts.
    /// </summary>
    public static EngineeringExport shadow(ControlProjectIr ir, JsonObject options)
    {
        double driftThreshold = RH.getReal(options, "driftThreshold", 0.15);
        double preFault = RH.getReal(options, "preFaultRatio", 0.85);
        EC.require(driftThreshold >= 0 && driftThreshold <= 1, "driftThreshold", "driftThreshold must be between 0 and 1.");
        EC.require(preFault >= 0.01 && preFault <= 1, "preFaultRatio", "preFaultRatio must be between 0.01 and 1.");
        var works = MapModule.OfList(ListModule.Map(WorkToIdPair.WorkToIdPairShared, ir.Works));
        bool dppEnabled = options.ContainsKey("qualityOutcomes") || options.ContainsKey("qualityRule") || options.ContainsKey("scenarioPreset") || options.ContainsKey("genealogyJoins");
        var rows = EngineeringReportsVisualEmitter.jObjs(options["observations"]);
        var fixture = options["fixture"] as JsonObject;
        EC.require(fixture is null || rows.IsEmpty, "fixture", "A synthetic fixture cannot be mixed with observations.");
        // A row repeated for the same work, cycle, token, lot and time bucket counts once.
        rows = ListModule.DistinctBy(new ObservationRowKeyParser(ir, dppEnabled, works), rows);
        FSharpList<Observation> observations;
        string evidenceClass;
        if (fixture != null)
        {
            observations = FixtureObservations(ir, fixture);
            evidenceClass = "FIXTURE";
        }
        else
        {
            observations = ListModule.Map(new ObservationRowParser(ir, options, dppEnabled, works), rows);
            evidenceClass = observations.IsEmpty ? "NOT_RUN" : "MEASURED_SOURCE_BOUND";
        }
        var report = RH.metadata(ir, options, "shadow");
        report["evidenceClass"] = JsonValue.Create(evidenceClass);
        report["method"] = JsonValue.Create("p50/p95 percentiles, OLS duration trend per cycle, linear RUC screening against preFaultRatio x watchdog");
        report["forecastCaveat"] = JsonValue.Create("Linear screening estimate of supplied histories only; not a lifetime prediction. physicalAcceptance NOT_RUN.");
        report["driftThreshold"] = JsonValue.Create(driftThreshold);
        report["preFaultRatio"] = JsonValue.Create(preFault);
        var workRows = ListModule.Map(new WorkIdToShadowRowBuilder(ir, driftThreshold, preFault, fixture != null, observations, report), ir.Works);
        report["works"] = EC.array(SeqModule.Map(JsonObjectAsNode.JsonObjectAsNodeShared, workRows));
        report["rawObservations"] = EC.array(SeqModule.Map(ObservationToJsonFields.ObservationToJsonFieldsShared, observations));
        var html = new StringBuilder("<section class=\"panel\"><h2>Shadow duration diagnostics</h2><p>evidenceClass: ")
            .Append(WebUtility.HtmlEncode(evidenceClass)).Append(" · physicalAcceptance NOT_RUN</p><table><thead><tr>");
        foreach (var h in new[] { "Qualified ID", "Status", "Samples / Faults", "Nominal (ms)", "p50 / p95 (ms)", "Slope / Intercept", "R²", "RUC", "Calibrated (ms)" })
            html.Append("<th>").Append(WebUtility.HtmlEncode(h)).Append("</th>");
        html.Append("</tr></thead><tbody>");
        foreach (var row in workRows)
        {
            html.Append("<tr>");
            foreach (var cell in ShadowRowCsvCells.ShadowRowCsvCellsShared.Invoke(row)) html.Append("<td>").Append(WebUtility.HtmlEncode(cell)).Append("</td>");
            html.Append("</tr>");
        }
        html.Append("</tbody></table></section>");
        var artifacts = ListModule.OfArray(new[] {
            EC.jsonArtifact("artifact.shadow.json", report),
            new EngineeringArtifact("artifact.shadow.html", "text/html", EC.utf8.GetBytes(EC.htmlDocument(ir.ProjectName + " — shadow", html.ToString(), ""))) });
        return new EngineeringExport(report, artifacts);
    }

    /// <summary>
    /// The explicit synthetic fixture: cycles (3..1000, default 10) samples per work, each the
    /// work's nominal duration stretched linearly up to (1 + drift_factor) at the last cycle; a
    /// non-zero fault_code marks the last cycle as faulted.
    /// </summary>
    internal static FSharpList<Observation> FixtureObservations(ControlProjectIr ir, JsonObject fixture)
    {
        int cycles = RH.getInt(fixture, "cycles", 10);
        EC.require(cycles >= 3 && cycles <= 1000, "fixture", "fixture.cycles must be between 3 and 1000.");
        double drift = RH.finite("drift_factor", RH.getReal(fixture, "drift_factor", 0.0));
        int faultCode = RH.getInt(fixture, "fault_code", 0);
        EC.require(faultCode >= 0, "fixture", "fixture.fault_code must be non-negative.");
        var list = new List<Observation>();
        foreach (var w in ir.Works)
        {
            double nominal = Math.Max(1, w.DurationMs);
            for (int c = 0; c < cycles; c++)
            {
                double duration = nominal * (1 + drift * c / (cycles - 1));
                list.Add(new Observation(w.Id, c, duration, c == cycles - 1 ? faultCode : 0, "fixture://" + w.Id + "/cycle-" + c));
            }
        }
        return SeqModule.ToList(list);
    }
}
