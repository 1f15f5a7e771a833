using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Aas;
using Melronor.Export.Abstractions;
using Melronor.Export.AasxBundle;
using Xunit;

namespace Melronor.Tests
{
    public class AasxBundleTests
    {
        private const string Ds2 =
            "ds2 v2;\nproject BundleTest {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        private static string[] ZipNames(byte[] zip)
        {
            using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
            return archive.Entries.Select(e => e.FullName).ToArray();
        }

        private static string ZipText(byte[] zip, string name)
        {
            using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
            using var reader = new StreamReader(archive.GetEntry(name)!.Open(), Encoding.UTF8);
            return reader.ReadToEnd();
        }

        private static ExportSnapshot Snapshot()
        {
            var built = SnapshotBuilder.build(new SnapshotBuilder.SnapshotInput(Ds2, FSharpOption<string>.Some("bundle"), 10, "", "", FSharpOption<JsonObject>.None));
            Assert.True(built.IsOk);
            return built.ResultValue;
        }

        [Fact]
        public void Registered_bundle_puts_the_engineering_files_into_the_aasx()
        {
            _ = AasxEngineeringArtifacts.registered.Value;
            Assert.True(AasxPackageEngine.hasEngineeringArtifactProvider());
            var built = AasxPackageEngine.buildPackage(Ds2, null, FSharpOption<string>.Some("siemens-s7"), 10, null, null);
            Assert.True(built.IsOk);
            string[] names = ZipNames(built.ResultValue.AasxFileBytes);
            foreach (string file in new[] { "hmi-tags.json", "hmi_panel.html", "scada_opcua_nodeset.xml", "timing_iso7200.svg", "digital_twin_scene.usda" })
            {
                Assert.Contains(names, n => n.EndsWith("/" + file, StringComparison.Ordinal));
            }
        }

        [Fact]
        public void Siemens_files_only_for_a_siemens_profile()
        {
            var snap = Snapshot();
            var siemens = AasxEngineeringArtifacts.entries(new AasxPackageEngine.AasxEngineeringArtifactRequest(snap.NormalizedSource, snap.Sdf, snap.Ir, "TIA_Portal", 10, null));
            var plain = AasxEngineeringArtifacts.entries(new AasxPackageEngine.AasxEngineeringArtifactRequest(snap.NormalizedSource, snap.Sdf, snap.Ir, "ls-xgi", 10, null));
            Assert.Contains(siemens.Entries, e => e.Item1.Contains("target_siemens_tia/"));
            Assert.DoesNotContain(plain.Entries, e => e.Item1.Contains("target_siemens_tia/"));
            // Every text entry is LF-only.
            Assert.DoesNotContain(plain.Entries, e => e.Item3.Contains("\r\n"));
        }

        [Fact]
        public void Pc_control_app_package_carries_the_project_its_config_and_the_static_closure()
        {
            string exe = Path.Combine(AppContext.BaseDirectory, "DS-PC-Control-App.exe");
            if (!File.Exists(exe)) File.WriteAllBytes(exe, new byte[] { 0x4D, 0x5A, 0x90, 0x00 });
            string ui = Path.Combine(Path.GetTempPath(), "melronor-pcapp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(ui, "ui"));
            File.WriteAllText(Path.Combine(ui, "ui", "pc-control.html"), "<script type=\"module\" src=\"./pc-control.js\"></script>");
            File.WriteAllText(Path.Combine(ui, "ui", "pc-control.js"), "import { x } from './pc-extra.js';\nimport('../../outside.js');");
            File.WriteAllText(Path.Combine(ui, "ui", "pc-extra.js"), "export const x = 1;");
            try
            {
                var resolve = FSharpFunc<string, FSharpOption<string>>.FromConverter(rel =>
                {
                    string path = Path.Combine(ui, rel.Replace('/', Path.DirectorySeparatorChar));
                    return File.Exists(path) ? FSharpOption<string>.Some(path) : null;
                });
                var request = new PcControlAppPackager.PcControlAppRequest(Ds2, "bundle", "10.0.0.5:2004", 0, "REAL_OBSERVE");
                byte[] zip = PcControlAppPackager.buildPackage(request, Path.Combine(ui, "no-bin"), resolve);
                string[] names = ZipNames(zip);
                Assert.Contains("Run-PC-Control.cmd", names);
                Assert.Contains("Stop-PC-Control.cmd", names);
                Assert.Contains("bin/wwwroot/studio-app/ui/pc-extra.js", names);
                Assert.DoesNotContain(names, n => n.Contains("outside.js"));
                Assert.Equal(Ds2, ZipText(zip, "samples/hils/active_project.ds2"));
                var config = JsonNode.Parse(ZipText(zip, "samples/hils/app_config.json"))!.AsObject();
                Assert.Equal("10.0.0.5:2004", (string)config["primaryEndpoint"]!);
                Assert.Equal("PASSIVE_READ_ONLY", (string)config["probePolicy"]!);
                Assert.StartsWith("sha256:", (string)config["sourceSha256"]!);
                Assert.Contains("10.0.0.5:2004", ZipText(zip, "README-실행안내.txt"));
            }
            finally
            {
                Directory.Delete(ui, true);
            }
        }

        [Fact]
        public void Empty_source_falls_back_to_a_project_and_is_still_packaged()
        {
            string exe = Path.Combine(AppContext.BaseDirectory, "DS-PC-Control-App.exe");
            if (!File.Exists(exe)) File.WriteAllBytes(exe, new byte[] { 0x4D, 0x5A, 0x90, 0x00 });
            var none = FSharpFunc<string, FSharpOption<string>>.FromConverter(_ => null);
            var request = new PcControlAppPackager.PcControlAppRequest("  ", "x", "10.0.0.5:2004", 10, "REAL_OBSERVE");
            byte[] zip = PcControlAppPackager.buildPackage(request, Path.GetTempPath(), none);
            Assert.Contains("project App", ZipText(zip, "samples/hils/active_project.ds2"));
        }

        [Fact]
        public void Generate_refuses_no_target_and_reports_each_unsupported_one()
        {
            var snap = Snapshot();
            var none = AasxBundleExportProvider.generate(snap, SetModule.Empty<string>(), new JsonObject());
            Assert.True(none.IsError);
            Assert.Single(none.ErrorValue);
            var bad = AasxBundleExportProvider.generate(snap, new FSharpSet<string>(new[] { "aasx", "zip", "pdf" }), new JsonObject());
            Assert.True(bad.IsError);
            Assert.Equal(2, bad.ErrorValue.Length);
        }

        [Fact]
        public void Generate_builds_the_project_aasx_for_an_upper_case_target()
        {
            var result = AasxBundleExportProvider.generate(Snapshot(), SetModule.Singleton(" AASX "), new JsonObject());
            Assert.True(result.IsOk);
            Assert.Contains(result.ResultValue.Files, f => f.RelativePath == "aasx/project.aasx" && f.Bytes.Length > 0);
        }

        [Fact]
        public void Lifecycle_options_are_detected_only_when_really_given()
        {
            Assert.False(AasxBundleExportProvider.hasEquipmentLifecycleOptions(null));
            Assert.False(AasxBundleExportProvider.hasEquipmentLifecycleOptions(new JsonObject { ["handoverDocumentation"] = null }));
            Assert.False(AasxBundleExportProvider.hasEquipmentLifecycleOptions(new JsonObject { ["standardSuiteProfile"] = "lean" }));
            Assert.True(AasxBundleExportProvider.hasEquipmentLifecycleOptions(new JsonObject { ["standardSuiteProfile"] = " KS-8-Standard " }));
        }

        [Theory]
        [InlineData("ui/app.js", "../sdk/x.js", "sdk/x.js")]
        [InlineData("ui/app.js", "../../x.js", null)]
        [InlineData("ui/app.js", "/ui/studio-app/engine/a.mjs?v=2#t", "engine/a.mjs")]
        [InlineData("ui/app.js", "https://cdn.example/x.js", null)]
        [InlineData("ui/app.js", "x.js", null)]
        public void Static_references_never_leave_the_studio_root(string current, string spec, string expected)
        {
            var result = PcControlAppPackager.normalizeStaticStudioRef(current, spec);
            Assert.Equal(expected, result?.Value);
        }
    }
}
