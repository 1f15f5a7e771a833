using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.CadTwinMedia;
using Xunit;

namespace Melronor.Tests
{
    public class CadTwinMediaTests
    {
        private const string Ds2 =
            "ds2 v2;\nproject TwinTest {\n  active Cell;\n  system Cell {\n    flow Main {\n      work Clamp { duration 10ms; }\n      work Weld { duration 20ms; }\n      Clamp => Weld;\n    }\n    api Run { command Main.Clamp; observe Main.Weld; }\n  }\n}\n";

        private static ExportSnapshot Snapshot()
        {
            var built = SnapshotBuilder.build(new SnapshotBuilder.SnapshotInput(Ds2, FSharpOption<string>.Some("twin"), 10, "", "", FSharpOption<JsonObject>.None));
            Assert.True(built.IsOk);
            return built.ResultValue;
        }

        private static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> Generate(JsonObject options, params string[] targets) =>
            CadTwinMediaExportProvider.provider.Generate(Snapshot(), new FSharpSet<string>(targets), options);

        private static byte[] Bytes(ExportFamilyOutput output, string path) =>
            output.Files.First(f => f.RelativePath == path).Bytes;

        [Fact]
        public void Provider_gives_usd_scene_manifest_naming_the_devices_and_a_layout_sheet()
        {
            var result = Generate(new JsonObject(), "usda", "cad-3d-pdf");

            Assert.True(result.IsOk);
            var output = result.ResultValue;
            var paths = output.Files.Select(f => f.RelativePath).ToArray();
            Assert.Contains("twin/digital_twin_scene.usda", paths);
            Assert.Contains("twin/digital_twin_scene.manifest.json", paths);
            var usda = Encoding.UTF8.GetString(Bytes(output, "twin/digital_twin_scene.usda"));
            Assert.StartsWith("#usda 1.0", usda);
            var manifest = JsonNode.Parse(Bytes(output, "twin/digital_twin_scene.manifest.json"))!;
            Assert.Equal("melronor-digital-twin-scene-manifest/1", (string)manifest["schema"]!);
            var workIds = manifest["ledger"]!["instances"]!.AsArray().Select(i => (string)i!["workId"]!).ToArray();
            Assert.Contains(workIds, id => id.EndsWith("Clamp", StringComparison.Ordinal));
            Assert.Contains(workIds, id => id.EndsWith("Weld", StringComparison.Ordinal));
            var pdf = output.Files.Single(f => f.RelativePath.StartsWith("cad/", StringComparison.Ordinal) && f.RelativePath.EndsWith("-3d-layout.pdf", StringComparison.Ordinal));
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf.Bytes, 0, 4));
        }

        [Fact]
        public void Manifest_hash_is_the_hash_of_the_written_scene_bytes()
        {
            var output = Generate(new JsonObject(), "usda").ResultValue;
            var scene = Bytes(output, "twin/digital_twin_scene.usda");
            var manifest = JsonNode.Parse(Bytes(output, "twin/digital_twin_scene.manifest.json"))!;
            var expected = "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(scene)).ToLowerInvariant();
            Assert.Equal(expected, (string)manifest["sceneSha256"]!);
        }

        [Fact]
        public void Both_twin_binding_spellings_are_refused_as_invalid_options()
        {
            var options = new JsonObject { ["twinBinding"] = new JsonObject(), ["twin_binding"] = new JsonObject() };

            var result = Generate(options, "usda");

            Assert.True(result.IsError);
            Assert.Contains("not both", result.ErrorValue.Head.Message);
        }

        [Fact]
        public void A_twin_binding_without_its_schema_is_a_400_twin_binding_error()
        {
            var options = new JsonObject { ["twinBinding"] = new JsonObject { ["schema"] = "other/1" } };

            var result = Generate(options, "usda");

            Assert.True(result.IsError);
            Assert.Equal("EXPORT-E400_TWIN_BINDING", result.ErrorValue.Head.Code);
            Assert.Equal(400, result.ErrorValue.Head.HttpStatus);
        }

        [Fact]
        public void Usda_layer_doc_escapes_a_quote_in_the_project_name()
        {
            var built = SnapshotBuilder.build(new SnapshotBuilder.SnapshotInput(Ds2.Replace("project TwinTest", "project \"Twin \\\"A\\\"\""), FSharpOption<string>.Some("twin"), 10, "", "", FSharpOption<JsonObject>.None));
            var output = CadTwinMediaExportProvider.provider.Generate(built.ResultValue, new FSharpSet<string>(new[] { "usda" }), new JsonObject()).ResultValue;

            var usda = Encoding.UTF8.GetString(Bytes(output, "twin/digital_twin_scene.usda"));
            var doc = usda.Split('\n').Single(l => l.TrimStart().StartsWith("doc = ", StringComparison.Ordinal));
            // Escaped backslashes and quotes aside, the doc string has just its opening and closing quote.
            Assert.Equal(2, doc.Replace("\\\\", "").Replace("\\\"", "").Count(c => c == '"'));
        }

        [Fact]
        public void Unknown_target_stops_the_request_with_one_diagnostic_per_target()
        {
            var result = Generate(new JsonObject(), "usda", "hologram", "smell");

            Assert.True(result.IsError);
            Assert.Equal(2, result.ErrorValue.Length);
        }

        [Fact]
        public void A_ledger_without_binding_is_logical_fallback_with_one_instance_per_work()
        {
            var snapshot = Snapshot();
            var ledger = SceneCoordinateProjector.build(snapshot.Ir, null);

            Assert.Equal("LOGICAL_FALLBACK", ledger.ModeValue);
            Assert.Equal(snapshot.Ir.Works.Length, ledger.InstancesValue.Length);
            Assert.Null(ledger.PlacedAabbValue);
        }

        [Fact]
        public void Twin_page_runs_the_packaged_player_over_its_bundle()
        {
            var result = Generate(new JsonObject(), "scene3d-html");

            Assert.True(result.IsOk);
            string html = Encoding.UTF8.GetString(result.ResultValue.Files.First(f => f.RelativePath.EndsWith(".html")).Bytes);
            Assert.Contains("const bundle={\"mode\":\"scene3d\"", html);
            Assert.Contains("document.getElementById('status')", html);
        }

        [Fact]
        public void Legacy_layout_issue_sheet_is_a_pdf()
        {
            var pdf = LegacyLayoutCad.generateCad3dLayoutPdf(Snapshot().Ir);

            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
        }

        [Fact]
        public void Sop_completeness_card_follows_a_failed_status()
        {
            var d = AssemblySopEmitter.build(Snapshot(), new JsonObject());
            var failed = new SopDocument(d.projectName, d.projectUid, d.languageVersion, d.scanPeriodMs, d.sourceHash, d.sourceSha, d.buildCommit, d.sealDigest, d.nominalPhysicalCtMs, d.scanQuantizedCtMs, d.scanOverheadMs, d.ctBasis, d.productSpecs, d.flows, d.originSequence, d.coverage, "FAIL", d.titleBlock, d.declaredUtilities, "en");

            string html = AssemblySopEmitter.renderHtml(failed);

            Assert.DoesNotContain("sop-kpi-card pass", html);
            Assert.DoesNotContain("All Works mapped 1:1 without omission", html);
        }
    }
}
