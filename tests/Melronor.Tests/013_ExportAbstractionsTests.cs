using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Melronor.Tests
{
    public class ExportAbstractionsTests
    {
        private static FSharpList<T> L<T>(params T[] items) => ListModule.OfArray(items);

        [Fact]
        public void Xlsx_sheet_comes_out_as_zip_holding_the_rows()
        {
            var sheet = OoxmlWorkbookWriter.sheet("Parts", L("Tag", "Qty"), L(
                L(OoxmlWorkbookWriter.XlCell.NewStr("PUMP-01", OoxmlWorkbookWriter.XlStyle.BodyText),
                  OoxmlWorkbookWriter.XlCell.NewInt(2L, OoxmlWorkbookWriter.XlStyle.BodyText))));
            byte[] bytes = OoxmlWorkbookWriter.build(L(sheet));
            Assert.Equal(new byte[] { 0x50, 0x4B, 0x03, 0x04 }, bytes.Take(4).ToArray());
            using var zip = new ZipArchive(new MemoryStream(bytes));
            Assert.Equal("[Content_Types].xml", zip.Entries[0].FullName);
            string strings = new StreamReader(zip.GetEntry("xl/sharedStrings.xml")!.Open()).ReadToEnd();
            string sheetXml = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml")!.Open()).ReadToEnd();
            Assert.Contains("PUMP-01", strings);
            Assert.Contains("Qty", strings);
            Assert.Contains("<v>2</v>", sheetXml);
        }

        [Fact]
        public void Xlsx_without_sheets_is_rejected()
        {
            var error = Assert.Throws<ArgumentException>(() => OoxmlWorkbookWriter.build(FSharpList<OoxmlWorkbookWriter.XlSheet>.Empty));
            Assert.Equal("EXPORT-E400_XLSX_EMPTY_WORKBOOK", error.ParamName);
        }

        [Fact]
        public void Pdf_sheet_with_title_block_passes_its_structure_check()
        {
            var pdf = new PdfDocument(PdfPaper.A4Landscape, PdfFontPolicy.EmbeddedOnly);
            pdf.BeginPage();
            var block = new PdfTitleBlock("Line 3", "I/O list", "DWG-001", "A", "1:1", "mm", "Owner", "drawn", "checked", "approved", "2024-01-31", "sha256:00", "");
            pdf.DrawTitleBlock(block, 1, 1);
            pdf.DrawText(40, 400, 10, "PUMP-01");
            GeneratedFile file = Iso7200PdfWriter.generatedFile("sheet.pdf", pdf);
            Assert.Equal("%PDF-", Encoding.ASCII.GetString(file.Bytes, 0, 5));
            Assert.True(Iso7200PdfWriter.verifyStructure(file.Bytes).IsOk);
            Assert.Equal("application/pdf", file.ContentType);
        }

        [Fact]
        public void Pdf_with_broken_xref_is_refused()
        {
            byte[] broken = Encoding.ASCII.GetBytes("%PDF-1.7\n1 0 obj\n<<>>\nendobj\nxref\n0 2\n0000000000 65535 f\r\n0000000099 00000 n\r\ntrailer\n<< /Size 2 >>\nstartxref\n27\n%%EOF\n");
            Assert.True(Iso7200PdfWriter.verifyStructure(broken).IsError);
        }

        [Fact]
        public void Dxf_sheet_starts_with_a_section_and_holds_the_text()
        {
            var dxf = new DxfDocument();
            dxf.AddLine("0", 0, 0, 100, 0);
            dxf.AddText("0", 10, 10, 3.5, "PUMP-01");
            byte[] bytes = dxf.ToBytes();
            string text = Encoding.UTF8.GetString(bytes);
            Assert.StartsWith("0\nSECTION", text.TrimStart());
            Assert.True(DxfR2018StructureVerifier.ValidateDxfBytes(bytes, new System.Collections.Generic.List<string>(), null).IsOk);
            Assert.Contains("PUMP-01", text);
            Assert.EndsWith("EOF", text.TrimEnd());
        }

        [Fact]
        public void Dxf_paper_layout_with_sheet_frame_passes_its_structure_check()
        {
            var dxf = new DxfDocument();
            var sheet = new DxfSheetSpec(420, 297, "I/O list", "DWG-001", "A", "1:1", "Line 3", "Owner", "drawn", "checked", "approved", "2024-01-31", "ab12", "cd34");
            dxf.AddPaperSpaceLayout(new DxfPaperLayoutSpec("Layout_01", 1, sheet, 0.0, "mm", L(new DxfViewportSpec(210, 148.5, 400, 270, 210, 148.5, 297))));
            Assert.Equal(2, dxf.EntityCount);
            byte[] bytes = dxf.ToBytes();
            Assert.True(DxfR2018StructureVerifier.ValidateDxfBytes(bytes, new System.Collections.Generic.List<string>(), null).IsOk);
            string text = Encoding.UTF8.GetString(bytes);
            Assert.Contains("I/O list", text);
            Assert.Contains("Layout_01", text);
        }

        [Fact]
        public void Dwg_sheet_starts_with_AC1032_and_a_damaged_header_is_refused()
        {
            var dxf = new DxfDocument();
            dxf.AddLine("0", 0, 0, 100, 0);
            dxf.AddText("0", 10, 10, 3.5, "PUMP-01");
            GeneratedFile file = DwgR2018Artifact.generatedFile("sheet.dwg", dxf);
            Assert.Equal("AC1032", Encoding.ASCII.GetString(file.Bytes, 0, 6));
            Assert.Equal("image/vnd.dwg", file.ContentType);
            byte[] broken = (byte[])file.Bytes.Clone();
            broken[0x90] ^= 0xFF;
            Assert.True(DwgR2018StructureVerifier.verifyStructure(broken).IsError);
        }

        [Fact]
        public void Stroke_font_draws_latin_and_hangul_and_measures_them()
        {
            Assert.Empty(Iso7200StrokeFont.unsupportedGlyphs("AB 가각"));
            Assert.Equal(1.08, Iso7200StrokeFont.measureStringUnits("AB"), 6);
            Assert.Equal(0.92, Iso7200StrokeFont.measureStringUnits("가"), 6);
        }

        private static FSharpList<ExportOptionsValidator.OptionSpec> Specs() => L(
            new ExportOptionsValidator.OptionSpec("paper_size", ExportOptionsValidator.OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(L("A4", "A3"))), false, "sheet"),
            new ExportOptionsValidator.OptionSpec("width", ExportOptionsValidator.OptionKind.NewKInt(320L, 3840L), false, "px"),
            new ExportOptionsValidator.OptionSpec("issue_date", ExportOptionsValidator.OptionKind.KIsoDate, false, "date"));

        [Fact]
        public void Bad_export_options_are_rejected_by_the_validator()
        {
            var options = new JsonObject { ["paper_size"] = "A0", ["width"] = 10, ["issue_date"] = "2024-13-45", ["colour"] = "red" };
            var result = ExportOptionsValidator.validate("demo", Specs(), options);
            Assert.True(result.IsError);
            Assert.Equal(4, result.ErrorValue.Length);
            Assert.All(result.ErrorValue, d => Assert.Equal("EXPORT-E400_INVALID_OPTIONS", d.Code));
            Assert.Contains(result.ErrorValue, d => d.Target == "colour");
        }

        [Fact]
        public void Good_export_options_pass_with_engine_keys_kept()
        {
            var options = new JsonObject { ["paper_size"] = "A3", ["width"] = 1920, ["issue_date"] = "DETERMINISTIC", ["sourceHash"] = "sha256:ab" };
            var result = ExportOptionsValidator.validate("demo", Specs(), options);
            Assert.True(result.IsOk, result.IsError ? string.Join("; ", System.Linq.Enumerable.Select(result.ErrorValue, d => d.Message)) : "");
            Assert.Equal("sha256:ab", (string)result.ResultValue["sourceHash"]!);
        }

        [Fact]
        public void Shared_title_block_value_conflicting_with_a_family_section_is_a_mismatch()
        {
            var envelope = new JsonObject { ["revision"] = "B", ["timing"] = new JsonObject { ["revision"] = "C" } };
            var result = ExportOptionsValidator.resolveTitleBlockEnvelope(L("timing"), envelope);
            Assert.True(result.IsError);
            Assert.Equal("EXPORT-E400_TITLEBLOCK_MISMATCH", result.ErrorValue.Head.Code);

            var merged = ExportOptionsValidator.resolveTitleBlockEnvelope(L("timing"), new JsonObject { ["revision"] = "B", ["timing"] = new JsonObject() });
            Assert.Equal("B", (string)merged.ResultValue["timing"]!["revision"]!);
        }

        [Fact]
        public void Archive_of_generated_files_is_a_deterministic_zip_with_manifest()
        {
            var files = L(
                GeneratedFiles.ofText("b/readme.txt", "text/plain", ExportProvenance.notRun, "hello"),
                GeneratedFiles.ofText("a.json", "application/json", ExportProvenance.notRun, "{}"));
            var first = DeterministicArchiveWriter.buildFromGeneratedFiles("test", "out.zip", files);
            var second = DeterministicArchiveWriter.buildFromGeneratedFiles("test", "out.zip", files);
            Assert.Equal(first.Bytes, second.Bytes);
            Assert.Equal((byte)'P', first.Bytes[0]);
            Assert.Equal((byte)'K', first.Bytes[1]);
            using var zip = new ZipArchive(new MemoryStream(first.Bytes));
            Assert.Equal(new[] { "a.json", "b/readme.txt", "package-manifest.json" }, zip.Entries.Select(e => e.FullName).ToArray());
            string manifest = new StreamReader(zip.GetEntry("package-manifest.json")!.Open()).ReadToEnd();
            Assert.Contains("\"path\":\"b/readme.txt\"", manifest);
        }

        [Fact]
        public void Archive_refuses_an_unsafe_path()
        {
            var entries = L(new DeterministicArchiveWriter.ArchiveEntry("../evil.txt", new byte[] { 1 }, "text/plain", ExportProvenance.notRun));
            var result = DeterministicArchiveWriter.build(entries, true);
            Assert.True(result.IsError);
            Assert.Equal("../evil.txt", result.ErrorValue.Target);
        }

        [Fact]
        public void Xml_checks_find_duplicates_and_dangling_references()
        {
            byte[] xml = Encoding.UTF8.GetBytes("<r><a id=\"1\"/><a id=\"1\"/><b ref=\"2\"/></r>");
            Assert.True(XmlSchemaVerifier.wellFormed(xml).IsOk);
            Assert.True(XmlSchemaVerifier.wellFormed(Encoding.UTF8.GetBytes("<r>")).IsError);
            Assert.True(XmlSchemaVerifier.checkUniqueAttributeValues(xml, null, "id").IsError);
            Assert.True(XmlSchemaVerifier.checkReferencesResolve(xml, "id", "ref").IsError);
        }

        [Fact]
        public void Provenance_keys_are_engine_owned()
        {
            var withKeys = ExportOptionsValidator.withProvenance(new JsonObject(), "sha256:ab", "", "abc123");
            Assert.Equal("abc123", (string)withKeys["buildCommit"]!);
            var error = Assert.Throws<ArgumentException>(() =>
                ExportOptionsValidator.withProvenance(new JsonObject { ["sourceHash"] = "forged" }, "sha256:ab", "", ""));
            Assert.Equal("ENGINEERING_PROVENANCE_READONLY", error.ParamName);
        }

        [Theory]
        [InlineData("codesys", "%IW0.0.0", "%IW16.0")]
        [InlineData("gxw3", "%IW1.0.0", "%IW4.0")]
        public void Distinct_three_and_two_part_word_addresses_do_not_collide(string vendor, string triple, string pair)
        {
            Melronor.Codegen.VendorGlobalSym In(string name, string addr) =>
                new Melronor.Codegen.VendorGlobalSym(name, "INT", Melronor.Codegen.VendorAddressBinding.NewExplicitHardware(addr, false, "INT"), "0", "", false, "RO", "", false);
            var prog = new Melronor.Codegen.VendorUserFbProgram("P", 10, L(In("A", triple), In("B", pair)), SetModule.Empty<string>(),
                FSharpList<Melronor.Codegen.VendorUserFbSpec>.Empty, FSharpList<Melronor.Codegen.VendorFbInstance>.Empty, FSharpList<Melronor.Codegen.VendorNetStmt>.Empty, 0, 0, 0, 0.0);
            var report = VendorAddressValidation.validateForVendor(vendor, "iec-indexed", prog);
            Assert.DoesNotContain(report.Findings, f => f.Code == "VENDOR_ADDRESS_COLLISION");
        }
    }
}
