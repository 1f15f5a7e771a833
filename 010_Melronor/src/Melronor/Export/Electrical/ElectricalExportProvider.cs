using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using App.Reporting;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical
{
    /// <summary>
    /// The electrical export family (SVC-16): the IO BOM workbook and report with the EPLAN AML and
    /// parts list, and the PLC electrical schematic as DWG, PDF or DXF, all from one ElectricalPlan.
    /// </summary>
    public static partial class ElectricalExportProvider
    {
        public static string familyId => "electrical";

        public static FSharpList<string> serviceCodes => ExportConfig.SvcIoBomList;

        public static FSharpSet<string> ioBomTargets => ExportConfig.IoBomFormats;

        public static FSharpSet<string> cadDwgTargets => ExportConfig.DwgTargets;

        public static FSharpSet<string> cadPdfTargets => ExportConfig.PdfTargets;

        public static FSharpSet<string> cadDxfTargets => ExportConfig.DxfTargets;

        public static FSharpSet<string> supportedTargets => ExportConfig.AllTargets;

        public static FSharpSet<string> supportedSingleFormats => ExportConfig.KnownTargets;

        public static FSharpList<ExportOptionsValidator.OptionSpec> optionSpecs => ExportConfig.OptionSpecs;

        public static IExportProvider provider => ExportConfig.ProviderInstance;

        public static FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> validateOptions(JsonObject familyOptions) =>
            ExportOptionsValidator.validate(familyId, optionSpecs, familyOptions);

        public static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions)
        {
            // Targets are trimmed and lower-cased; a null target becomes "" and is reported unknown.
            FSharpSet<string> requested = SetModule.Map(FuncConvert.FromFunc<string, string>(t => (t ?? "").Trim().ToLowerInvariant()), targets);
            FSharpList<string> unknown = SetModule.ToList(SetModule.Filter(FuncConvert.FromFunc<string, bool>(t => !supportedTargets.Contains(t)), requested));
            if (!unknown.IsEmpty)
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(
                    ListModule.Map(FuncConvert.FromFunc<string, ExportDiagnostic>(t => ExportDiagnostics.unsupported(familyId, t, "Unsupported electrical target: " + t)), unknown));
            if (requested.IsEmpty)
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
                    ExportDiagnostics.unsupported(familyId, "targets", "No electrical target was requested; supported: " + string.Join(", ", supportedTargets)), FSharpList<ExportDiagnostic>.Empty));
            try
            {
                ElectricalPlan plan = ElectricalPlanner.build(snapshot.Ir, validatedOptions ?? new JsonObject());
                var files = new List<GeneratedFile>();
                bool whole = requested.Contains("io-bom") || requested.Contains("svc-16");
                var ioBomFiles = new List<GeneratedFile>
                {
                    GeneratedFiles.ofBytes("artifact.eplan.devices.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                        ExportProvenance.notRun, IoBomWorkbookEmitter.buildWorkbook(plan)),
                    GeneratedFiles.ofText("artifact.iobom.html", "text/html;charset=utf-8", ExportProvenance.notRun, IoBomWorkbookEmitter.buildHtml(plan)),
                    GeneratedFiles.ofText("artifact.iobom.md", "text/markdown;charset=utf-8", ExportProvenance.notRun, IoBomWorkbookEmitter.buildMarkdown(plan)),
                    GeneratedFiles.ofText("artifact.iobom.json", "application/json", ExportProvenance.notRun, IoBomWorkbookEmitter.buildReport(plan).ToJsonString()),
                    EplanAmlAndPartsEmitter.amlFile(plan),
                    EplanAmlAndPartsEmitter.partsFile(plan)
                };
                if (whole)
                    files.AddRange(ioBomFiles);
                else
                {
                    if (requested.Contains("io-bom-xlsx"))
                        files.Add(ioBomFiles[0]);
                    if (requested.Contains("eplan"))
                        files.AddRange(ioBomFiles.GetRange(4, 2));
                }
                if (requested.Contains("io-bom-zip"))
                    files.Add(DeterministicArchiveWriter.buildFromGeneratedFiles(familyId, "artifact.iobom.zip", ListModule.OfSeq(ioBomFiles)));
                bool dwg = !SetModule.Intersect(requested, cadDwgTargets).IsEmpty;
                bool pdf = !SetModule.Intersect(requested, cadPdfTargets).IsEmpty;
                bool dxf = !SetModule.Intersect(requested, cadDxfTargets).IsEmpty;
                if (dwg || pdf || dxf)
                {
                    SchematicModel model = ElectricalSchematicCadEmitter.buildModelFromPlan(plan, snapshot.NormalizedSourceHash, snapshot.SealDigest);
                    if (dwg)
                        files.Add(DwgR2018Artifact.generatedFile("artifact.electrical.dwg", ElectricalSchematicCadEmitter.buildDxfDocument(model)));
                    if (pdf)
                        files.Add(GeneratedFiles.ofBytes("artifact.electrical.pdf", "application/pdf", ExportProvenance.notRun,
                            ElectricalSchematicCadEmitter.renderPdfDocument(model).ToBytes()));
                    if (dxf)
                        files.Add(ElectricalSchematicCadEmitter.dxfFile("artifact.electrical.dxf", model));
                }
                FSharpList<GeneratedFile> fileList = ListModule.OfSeq(files);
                JsonObject report = IoBomWorkbookEmitter.buildReport(plan);
                report["family"] = JsonValue.Create(familyId);
                report["files"] = EngineeringCommon.array(ListModule.Map(FuncConvert.FromFunc<GeneratedFile, JsonNode>(f => GeneratedFiles.manifestEntry(familyId, f)), fileList));
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewOk(
                    new ExportFamilyOutput(familyId, serviceCodes, "READY", FSharpOption<JsonObject>.Some(report), fileList));
            }
            catch (ArgumentException ex)
            {
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
                    ExportDiagnostics.invalidOptions(familyId, ex.ParamName ?? "options", ex.Message), FSharpList<ExportDiagnostic>.Empty));
            }
            catch (Exception ex) when (ex is not OutOfMemoryException)
            {
                return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(
                    ExportDiagnostics.internalFailure(familyId, string.Join(",", requested), ex.GetType().Name + ": " + ex.Message), FSharpList<ExportDiagnostic>.Empty));
            }
        }

        [Serializable]
        internal sealed class ExportProviderAdapter : IExportProvider
        {
            string IExportProvider.FamilyId => familyId;

            FSharpList<string> IExportProvider.ServiceCodes => serviceCodes;

            FSharpSet<string> IExportProvider.SupportedTargets => supportedTargets;

            FSharpSet<string> IExportProvider.SupportedSingleFormats => supportedSingleFormats;

            FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> IExportProvider.ValidateOptions(JsonObject familyOptions) => validateOptions(familyOptions);

            FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> IExportProvider.Generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions) =>
                generate(snapshot, targets, validatedOptions);
        }
    }
}
