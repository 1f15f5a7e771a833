using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Melronor.Export.Registry;
using Xunit;

namespace Melronor.Tests
{
    // melronor.artifact.export: the host calls the registry's export with language
    // (StudioArtifactExport.exportWithLanguage; the host names it ExportRegistry.exportSingleStudioArtifactWithLanguage).
    public class ExportRegistryTests
    {
        private const string Ds2 =
            "ds2 v2;\nproject RegistryTest {\n  active Ctrl;\n  system Ctrl {\n    flow Main {\n      work A { duration 10ms; }\n      work B { duration 10ms; }\n      A => B;\n    }\n    api Run { command Main.A; observe Main.B; }\n  }\n}\n";

        private static FSharpResult<Melronor.Aas.StudioArtifactExportResult, Tuple<string, string>> Export(string format, JsonObject options = null) =>
            StudioArtifactExport.exportWithLanguage(Ds2, format, FSharpOption<string>.Some("line1"), 10, null, options ?? new JsonObject(), "");

        [Theory]
        [InlineData("timing")]
        [InlineData("optimizer")]
        [InlineData("io-bom")]
        [InlineData("safety")]
        [InlineData("shadow")]
        public void Each_family_of_the_format_list_exports(string family)
        {
            _ = RegistryInitialization.initialized.Value;
            var result = Export(family);
            Assert.True(result.IsOk, result.IsError ? result.ErrorValue.Item1 + ": " + result.ErrorValue.Item2 : "");
            Assert.NotEmpty(result.ResultValue.Bytes);
            Assert.StartsWith("line1", result.ResultValue.FileName);
            Assert.StartsWith("sha256:", result.ResultValue.Sha256);
        }

        // The media families give a page that holds the bundle and the packaged offline player.
        [Theory]
        [InlineData("scene3d-html")]
        [InlineData("film")]
        [InlineData("scene3d-build-html")]
        public void Media_families_give_a_page_with_the_bundle_and_the_player(string family)
        {
            var result = Export(family);
            Assert.True(result.IsOk, result.IsError ? result.ErrorValue.Item1 + ": " + result.ErrorValue.Item2 : "");
            string html = System.Text.Encoding.UTF8.GetString(result.ResultValue.Bytes);
            Assert.Contains("const bundle={", html);
            Assert.Contains("RegistryTest", html);
            Assert.Contains("document.getElementById('engineering-media')", html);
        }

        [Fact]
        public void Engineering_zip_format_packages_the_family()
        {
            var result = Export("timing-zip");
            Assert.True(result.IsOk, result.IsError ? result.ErrorValue.Item1 + ": " + result.ErrorValue.Item2 : "");
            Assert.Equal("line1-timing.zip", result.ResultValue.FileName);
            Assert.Equal((byte)'P', result.ResultValue.Bytes[0]);
        }

        [Fact]
        public void Engine_provenance_in_the_options_is_read_only()
        {
            var options = new JsonObject { ["timing"] = new JsonObject { ["sourceHash"] = "sha256:00" } };
            var result = Export("timing", options);
            Assert.True(result.IsError);
            Assert.Equal("EXPORT-E400_PROVENANCE_READONLY", result.ErrorValue.Item1);
        }

        [Fact]
        public void Grafcet_dwg_is_refused()
        {
            var result = Export("grafcet-dwg");
            Assert.True(result.IsError);
            Assert.Equal("EXPORT-E422_DWG_R12_EXCLUDED", result.ErrorValue.Item1);
        }

        [Fact]
        public void Vendor_plc_package_exports_as_a_zip()
        {
            var result = Export("ls-xg5000-zip");
            Assert.True(result.IsOk, result.IsError ? result.ErrorValue.Item1 + ": " + result.ErrorValue.Item2 : "");
            Assert.EndsWith("-ls-xg5000.zip", result.ResultValue.FileName);
            Assert.Equal((byte)'P', result.ResultValue.Bytes[0]);
        }

        [Fact]
        public void Unknown_format_is_refused()
        {
            var result = Export("no-such-format");
            Assert.True(result.IsError);
            Assert.Equal("EXPORT-E400_UNKNOWN_FORMAT", result.ErrorValue.Item1);
        }

        [Fact]
        public void Format_is_trimmed_and_case_folded()
        {
            var result = Export("  DS2 ");
            Assert.True(result.IsOk);
            Assert.Equal("ds2", result.ResultValue.Format);
            Assert.Equal(Ds2, System.Text.Encoding.UTF8.GetString(result.ResultValue.Bytes));
        }

        [Fact]
        public void Empty_source_is_refused_before_compiling()
        {
            var result = StudioArtifactExport.exportWithLanguage("   ", "timing", null, 10, null, new JsonObject(), "");
            Assert.True(result.IsError);
            Assert.Equal("EXPORT-E422_EMPTY_SOURCE", result.ErrorValue.Item1);
        }

        [Fact]
        public void Source_with_errors_gives_a_static_validation_error()
        {
            var result = StudioArtifactExport.exportWithLanguage("ds2 v2;\nproject Broken {", "timing", null, 10, null, new JsonObject(), "");
            Assert.True(result.IsError);
        }
    }
}
