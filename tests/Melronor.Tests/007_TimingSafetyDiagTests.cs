using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.TimingSafetyDiag;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Melronor.Tests;

/// <summary>
/// Part 007 (Melronor.Export.TimingSafetyDiag): the safety FMEA/FAT and the timing export on the
/// IR of a small DS2 source (three works in one flow, a mutual interlock Load &lt;|&gt; Eject).
/// </summary>
public class TimingSafetyDiagTests
{
    private const string Source = @"ds2 v2;
project Demo {
  active Ctrl;
  system Ctrl {
    flow Main {
      work Load { duration 100ms; }
      work Press { duration 200ms; }
      work Eject { duration 100ms; }
      Load > Press > Eject;
      Load <|> Eject;
    }
  }
}
";

    private static ControlProjectIr Ir() => IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(Source), 10);

    private static JsonObject[] Rows(EngineeringExport export) =>
        export.Report["fmeaRows"]!.AsArray().Select(r => r!.AsObject()).ToArray();

    [Fact]
    public void Safety_export_holds_an_fmea_row_per_work_and_the_mutex_interlock()
    {
        var ir = Ir();

        var export = SafetyFmeaAndFatEmitter.safety(ir, new JsonObject());

        var names = export.Artifacts.Select(a => a.FileName).ToArray();
        Assert.Contains("artifact.safety.html", names);
        Assert.Contains("artifact.fmea_fat.md", names);
        Assert.Contains("artifact.safety.json", names);
        var constructs = Rows(export).Select(r => (string)r["construct"]!).ToArray();
        foreach (var w in ir.Works)
            Assert.Contains("WATCHDOG:" + w.Id, constructs);
        Assert.Contains(constructs, c => c.StartsWith("MUTEX:", StringComparison.Ordinal));
        Assert.Equal(Rows(export).Length, export.Report["fatChecklist"]!.AsArray().Count);
        Assert.Equal("NOT_ASSESSED", (string)export.Report["silAssessment"]!);
    }

    [Fact]
    public void Timing_export_holds_the_segments_of_the_works_and_the_interlock()
    {
        var ir = Ir();

        var export = TimingAndHandshakeEmitter.timingWithSeal(ir, new JsonObject { ["format"] = "json" }, "");

        Assert.Contains(export.Artifacts, a => a.FileName == "artifact.timing.json");
        Assert.DoesNotContain(export.Artifacts, a => a.FileName == "artifact.timing.html");
        var charts = export.Report["charts"]!.AsArray();
        Assert.NotEmpty(charts);
        var text = export.Report.ToJsonString();
        Assert.Contains("MUTEX:", text);
        foreach (var w in ir.Works)
            Assert.Contains(w.Id, text);
        Assert.Equal("NONE", (string)export.Report["faultCode"]!);
    }

    [Fact]
    public void Every_fmea_row_scores_initial_rpn_as_severity_times_occurrence_times_detection()
    {
        var export = SafetyFmeaAndFatEmitter.safety(Ir(), new JsonObject());

        Assert.All(Rows(export), r =>
            Assert.Equal((int)r["severity"]! * (int)r["occurrence"]! * (int)r["detection"]!, (int)r["initialRpn"]!));
    }

    [Fact]
    public void A_failing_evidence_entry_for_the_source_marks_the_row_reported_fail()
    {
        var ir = Ir();
        var work = ir.Works.First();
        var row = Rows(SafetyFmeaAndFatEmitter.safety(ir, new JsonObject()))
            .First(r => (string)r["construct"]! == "WATCHDOG:" + work.Id);
        JsonObject Options(string sourceHash) => new JsonObject
        {
            ["sourceHash"] = sourceHash,
            ["buildCommit"] = "c1",
            ["verificationEvidence"] = new JsonArray(new JsonObject
            {
                ["sourceHash"] = "h1", ["buildCommit"] = "c1", ["workId"] = work.Id,
                ["testId"] = (string)row["failureModeId"]!, ["status"] = "FAIL",
                ["method"] = "SOFTWARE_ACTUAL", ["evidenceUri"] = "file:///fat/run-1.json",
            }),
        };

        string StatusWith(string sourceHash) =>
            (string)Rows(SafetyFmeaAndFatEmitter.safety(ir, Options(sourceHash)))
                .First(r => (string)r["failureModeId"]! == (string)row["failureModeId"]!)["verificationStatus"]!;

        Assert.Equal("REPORTED_FAIL", StatusWith("h1"));
        // Evidence bound to another source is not counted.
        Assert.Equal("NOT_RUN", StatusWith("h2"));
    }

    [Fact]
    public void Safety_export_refuses_an_unknown_option()
    {
        Assert.ThrowsAny<ArgumentException>(() => SafetyFmeaAndFatEmitter.safety(Ir(), new JsonObject { ["bogus"] = 1 }));
    }

    [Fact]
    public void Fault_injection_over_all_segments_is_refused()
    {
        var error = Assert.ThrowsAny<ArgumentException>(() =>
            TimingAndHandshakeEmitter.timingWithSeal(Ir(), new JsonObject { ["fault_code"] = "DS2-HS01" }, ""));

        Assert.Equal("ENGINEERING_FAULT_SELECTION", error.ParamName);
    }
    [Fact]
    public void Production_cpm_of_the_flow_is_an_acyclic_chain_of_the_work_durations()
    {
        var ir = Ir();

        var result = CpmAndScanQuantizedTimingEngine.tryAnalyzeProductionCpm(ir, MapModule.Empty<string, double>(), true);

        Assert.True(result.IsOk);
        Assert.Equal("ACYCLIC_DAG", result.ResultValue.ScheduleMode2);
        Assert.Equal(ir.Works.Sum(w => SharedCpmEngine.effectiveWorkNominalDurationMs(w)), result.ResultValue.Cpm2.CriticalPathMs, 6);
        var q = result.ResultValue.Quantized2;
        // One snapshot hand-over per work on the tight Load > Press > Eject chain.
        Assert.Equal(3, q.precedenceHops);
        Assert.Equal(q.precedenceHops + q.callHops + q.skipWhenHops, q.criticalHops);
        Assert.True(q.scanOverheadMs >= q.criticalHops * q.scanPeriodMs);
        Assert.Equal(q.nominalPhysicalCtMs + q.scanOverheadMs, q.scanQuantizedCtMs, 6);
    }

    [Fact]
    public void Cpm_leaves_an_exit_endpoint_out_of_the_precedence_pairs()
    {
        var ir = IrLowering.lowerSdfToIr(CoreEngine.parseDs2ToSdf(Source.Replace("Load <|> Eject;", "Eject => exit; exit => Load;")), 10);

        Assert.True(CpmAndScanQuantizedTimingEngine.tryAnalyzeProductionCpm(ir, MapModule.Empty<string, double>(), true).IsOk);
        Assert.Equal(400, SharedCpmEngine.calculateCpm(ir, MapModule.Empty<string, double>()).CriticalPathMs, 6);
    }

    [Fact]
    public void Absent_feedback_fault_on_one_segment_times_out_and_blocks_completion()
    {
        var ir = Ir();
        var nominal = TimingAndHandshakeEmitter.timingWithSeal(ir, new JsonObject { ["format"] = "json" }, "");
        var segment = nominal.Report["charts"]!.AsArray().Select(c => (string)c!["segmentId"]!).First(id => id.StartsWith("MUTEX:", StringComparison.Ordinal));

        var export = TimingAndHandshakeEmitter.timingWithSeal(ir, new JsonObject { ["format"] = "json", ["fault_code"] = "DS2-HS03", ["segment_id"] = segment }, "");

        var chart = export.Report["charts"]!.AsArray().Single()!;
        Assert.Equal("Injected absent feedback: watchdog timeout; completion and handover blocked.", (string)chart["diagnosis"]!);
        var signals = chart["signals"]!.AsArray();
        Assert.Contains(signals, s => (string)s!["role"]! == "DIAG" && s["events"]!.AsArray().Any(e => (bool)e!["high"]!));
        Assert.DoesNotContain(signals, s => ((string)s!["name"]!).EndsWith(".Finish", StringComparison.Ordinal));
    }

    [Fact]
    public void Targets_are_matched_trimmed_and_case_insensitive()
    {
        Assert.Equal("timing", TimingSafetyDiagExportProvider.tryFamily(" Timing-PDF ").Value);
        Assert.Null(TimingSafetyDiagExportProvider.tryFamily("timing-docx"));
    }

    [Fact]
    public void Text_waveform_draws_high_samples_as_the_high_line_like_the_json_wave()
    {
        var ir = Ir();
        string Segment1(string format) => System.Text.Encoding.UTF8.GetString(TimingAndHandshakeEmitter.timingWithSeal(ir, new JsonObject { ["format"] = format }, "")
            .Artifacts.First(a => a.FileName.StartsWith("timing.segment-001.", StringComparison.Ordinal)).Bytes);

        var lines = Segment1("ascii").Split('\n').Skip(1).Where(l => l.Length > 0).ToArray();
        var waves = JsonNode.Parse(Segment1("wavedrom"))!["signal"]!.AsArray().Select(s => (string)s!["wave"]!).ToArray();

        Assert.Equal(waves.Length, lines.Length);
        Assert.Contains(waves, w => w.Contains('1'));
        for (int k = 0; k < waves.Length; k++)
        {
            char level = '0';
            var expected = new string(waves[k].Select(c => (level = c == '.' ? level : c) == '1' ? '-' : '_').ToArray());
            Assert.EndsWith(" | " + expected, lines[k]);
        }
    }

    [Fact]
    public void Shadow_pdf_counts_a_faulted_work_on_the_anomaly_card()
    {
        var ir = Ir();
        string Pdf(string status) => System.Text.Encoding.Latin1.GetString(EngineeringReportsVisualEmitter.shadowEngineeringPdf(ir, new JsonObject { ["language"] = "en" },
            new JsonObject { ["works"] = new JsonArray(new JsonObject { ["workId"] = "Unlisted", ["qualifiedId"] = "Demo.Unlisted", ["status"] = status }), ["rawObservations"] = new JsonArray() }, ""));
        const string red = "0.76 0.18 0.26 rg";

        Assert.DoesNotContain(red, Pdf("WITHIN_CONFIGURED_THRESHOLDS"));
        Assert.Contains(red, Pdf("FAULT_OBSERVED"));
    }
}
