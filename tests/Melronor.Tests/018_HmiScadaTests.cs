using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.HmiScada;
using Xunit;

namespace Melronor.Tests
{
    public class HmiScadaTests
    {
        private const string Ds2 =
            "ds2 v2;\nproject HmiTest {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work Clamp { duration 10ms; }\n      work Weld { duration 20ms; }\n      Clamp => Weld;\n    }\n    api Run { command Main.Clamp; observe Main.Weld; }\n  }\n}\n";

        private static ExportSnapshot Snapshot()
        {
            var built = SnapshotBuilder.build(new SnapshotBuilder.SnapshotInput(Ds2, FSharpOption<string>.Some("hmi"), 10, "", "", FSharpOption<JsonObject>.None));
            Assert.True(built.IsOk);
            return built.ResultValue;
        }

        private static FSharpSet<string> Targets(params string[] targets) => new FSharpSet<string>(targets);

        private static string Text(ExportFamilyOutput output, string path) =>
            Encoding.UTF8.GetString(output.Files.First(f => f.RelativePath == path).Bytes);

        [Fact]
        public void Hmi_export_gives_tag_list_and_alarm_files_naming_the_model_signals()
        {
            var result = HmiScadaExportProvider.generate(Snapshot(), Targets("hmi"), new JsonObject());

            Assert.True(result.IsOk);
            var paths = result.ResultValue.Files.Select(f => f.RelativePath).ToArray();
            Assert.Contains("hmi/hmi_panel.html", paths);
            Assert.Contains("hmi/hmi-tags.json", paths);
            Assert.Contains("hmi/alarm_interlock_dictionary.json", paths);
            Assert.Contains("hmi/alarm_interlock_dictionary.csv", paths);
            Assert.Contains("hmi/hmi-arc-i3-receipt.json", paths);
            var tags = JsonNode.Parse(Text(result.ResultValue, "hmi/hmi-tags.json"))!;
            var works = tags["works"]!.AsArray().Select(w => (string)w!["sourceName"]!).ToArray();
            Assert.Contains("Clamp", works);
            Assert.Contains("Weld", works);
            Assert.Equal(0, (int)tags["directPhysicalOutputWriteTags"]!);
            Assert.Contains("Clamp", Text(result.ResultValue, "hmi/alarm_interlock_dictionary.csv"));
        }

        [Fact]
        public void Alarm_dictionary_has_one_watchdog_row_per_work_and_no_peer_rows_without_mutex()
        {
            var result = HmiScadaExportProvider.generate(Snapshot(), Targets("hmi"), new JsonObject());

            Assert.True(result.IsOk);
            var dict = JsonNode.Parse(Text(result.ResultValue, "hmi/alarm_interlock_dictionary.json"))!;
            var entries = dict["entries"]!.AsArray();
            var timeOver = entries.Where(e => (string)e!["kind"]! == "FaultOnTimeOver").Select(e => (string)e!["sourceName"]!).ToArray();
            Assert.Equal(new[] { "Clamp", "Weld" }, timeOver.OrderBy(n => n).ToArray());
            Assert.DoesNotContain(entries, e => (string)e!["code"]! == "DS2-HS02");
            Assert.Equal(entries.Count, (int)dict["entryCount"]!);
        }

        [Fact]
        public void Modbus_target_is_refused_with_a_pointer_to_the_alternatives()
        {
            var result = HmiScadaExportProvider.generate(Snapshot(), Targets("modbus-map"), new JsonObject());

            Assert.True(result.IsError);
            Assert.Contains("CAPABILITY_UNSUPPORTED", result.ErrorValue.Head.Message);
        }

        [Fact]
        public void Writable_tag_on_a_physical_output_fails_arc_i3()
        {
            var rows = ListModule.OfArray(new[]
            {
                new HmiTagRow("ls-xpbuilder", "ls_xpbuilder_tags.csv", "Valve1", "%QX0.0", HmiTagAccess.HmiReadWrite, "CMD", true),
                new HmiTagRow("ls-xpbuilder", "ls_xpbuilder_tags.csv", "Lamp1", "%MX0.1", HmiTagAccess.HmiReadOnly, "ST", false),
            });

            var verdict = ArcI3BijectionVerifier.verifyWithPhysicalOutputs(FSharpList<Tuple<string, string, string>>.Empty, rows);

            Assert.True(verdict.IsError);
            Assert.Equal("EXPORT-E500_ARC_I3_VIOLATION", verdict.ErrorValue.Code);
            Assert.Contains("Valve1", verdict.ErrorValue.Message);
        }

        [Fact]
        public void Engineering_report_kpi_card_counts_arc_i3_violations()
        {
            var snapshot = Snapshot();
            var rows = ListModule.OfArray(new[] { new HmiTagRow("ls-xpbuilder", "ls_xpbuilder_tags.csv", "Valve1", "%QX0.0", HmiTagAccess.HmiReadWrite, "CMD", true) });
            var receipt = ArcI3BijectionVerifier.auditWithPhysicalOutputs(FSharpList<Tuple<string, string, string>>.Empty, rows);
            var noMap = MapModule.Empty<string, string>();
            var input = new ScadaEngineeringReportInput(snapshot, new OpcUaHierarchyNames("E", "S", "A"),
                new HmiPackage("SVC-11", "std", FSharpList<string>.Empty, FSharpList<HmiUtilitySlot>.Empty, FSharpList<HmiUnitSlot>.Empty, "", ""),
                null, ScadaKpiAndStageProjection.projectWithTelemetry(snapshot.Ir, null), new OpcUaWorkSymbols(noMap, noMap, noMap, noMap, noMap, noMap, noMap),
                FSharpList<AlarmEntry>.Empty, receipt, new OpcUaNodeSetSummary("urn:test", 0, 0, 0, 0, 0, "", FSharpList<string>.Empty), FSharpList<VendorHmiTagSet>.Empty, new JsonObject());

            var html = ScadaAndHmiEngineeringReportEmitter.renderHtml(input);

            Assert.Contains("<div class=\"kpi-card fail\"><div class=\"kpi-label\">ARC-I3 안전 전단사 감사</div><div class=\"kpi-val\">1 / 1 Tags</div>", html);
            var summary = ScadaAndHmiEngineeringReportEmitter.BuildEnglishReportRows(input, snapshot.Ir, input.kpiProjection.legacy, input.nodeSetSummaryData, receipt,
                FSharpList<AlarmEntry>.Empty, FSharpList<Melronor.Ir.HmiWritableParamBinding>.Empty, 0, "", null);
            Assert.Equal("FAIL · DirectPhysicalOutputWriteTags = 1 / 1 audited tags", summary[6].Item2);
        }

        [Fact]
        public void Read_only_tag_on_a_physical_output_passes_arc_i3()
        {
            var rows = ListModule.OfArray(new[]
            {
                new HmiTagRow("ls-xpbuilder", "ls_xpbuilder_tags.csv", "Valve1Mirror", "%QX0.0", HmiTagAccess.HmiReadOnly, "ST", true),
            });

            var verdict = ArcI3BijectionVerifier.verifyWithPhysicalOutputs(FSharpList<Tuple<string, string, string>>.Empty, rows);

            Assert.True(verdict.IsOk);
            Assert.Equal(1, verdict.ResultValue.ReceiptTotalTags);
        }

        [Fact]
        public void Two_slots_sharing_a_write_tag_are_rejected()
        {
            var slots = ListModule.OfArray(new[]
            {
                new HmiUtilitySlot("#OP_S01#", "OP1_MAIN", "AUTO_MODE", "ST_AUTO", "PB_SHARED", "GREEN", "TRUE"),
                new HmiUtilitySlot("#OP_S02#", "OP1_MAIN", "MANUAL_MODE", "ST_MAN", "PB_SHARED", "AMBER", "TRUE"),
            });
            var package = new HmiPackage("SVC-11", "std", FSharpList<string>.Empty, slots, FSharpList<HmiUnitSlot>.Empty, "", "");

            var result = HmiScadaExportProvider.validateUniqueSlotWriteTags(package);

            Assert.True(result.IsError);
            Assert.Equal("EXPORT-E500_DUPLICATE_HMI_WRITE_TAG", result.ErrorValue.Code);
        }

        [Fact]
        public void Unknown_vendor_option_is_rejected()
        {
            var options = new JsonObject { ["vendors"] = new JsonArray("nobody-hmi") };

            var result = HmiScadaExportProvider.generate(Snapshot(), Targets("hmi-vendors-zip"), options);

            Assert.True(result.IsError);
        }
    }
}
