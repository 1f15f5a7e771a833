/*
 * Builds the "aasx-bundle" export family, which yields the studio AASX package and the product
 * passport (DPP) AASX package for a snapshot. `generate` trims and lowercases the requested
 * targets, rejects an empty or unsupported set, validates the options against `dppOptionSpecs`,
 * and hands off to `generateLogic`. When lifecycle options are present, the studio package gets
 * extra submodels from `buildLifecycleSubmodels`. Its handover documentation can include up to
 * four generated PDFs, each built through `createDoc`. All settings are read from
 * `ExportSettings.ExportDefaults`, and the nested `AasxBundleProvider` exposes the module through
 * `IExportProvider`.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.Electrical;
using Melronor.Export.TimingSafetyDiag;

namespace Melronor.Export.AasxBundle;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class AasxBundleExportProvider
{
    /// <summary>
    /// Service codes reported on every successful output and through the provider's `ServiceCodes`.
    /// The expression body re-reads the defaults on each access.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> serviceCodes => ExportSettings.ExportDefaults.ServiceIdentifiers;

    /// <summary>
    /// `generate` compares targets against this set only after trimming and lowercasing them, so an
    /// entry with upper-case letters would never match any request.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpSet<string> supportedTargets => ExportSettings.ExportDefaults.KnownAasxFileNames;

    /// <summary>
    /// Exposed only through the provider's `SupportedSingleFormats`; nothing in this module reads
    /// it.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpSet<string> supportedSingleFormats => ExportSettings.ExportDefaults.PrimaryAasxFileNames;

    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<string> equipmentLifecycleOptionKeys => ExportSettings.ExportDefaults.StandardSuiteSubmodelNames;

    /// <summary>
    /// Decides whether the studio package gets lifecycle submodels attached. It returns true for
    /// the "ks-8-standard" profile or when any of the three section keys holds a non-null value.
    /// For example, {"maintenanceInstructions": {}} gives true, while {"maintenanceInstructions":
    /// null} gives false.
    /// </summary>
    public static bool hasEquipmentLifecycleOptions(JsonObject opts)
    {
        // Null options mean no lifecycle sections.
        if (opts is null) return false;
        // This test must match the `ks8` flag in `buildLifecycleSubmodels`, or the gate and the
        // builder would disagree about which sections exist. A profile value that is not a JSON
        // string fails `TryGetValue` and falls through to the key checks.
        if (opts["standardSuiteProfile"] is JsonValue sp && sp.TryGetValue<string>(out var spStr) && spStr.Trim().Equals("ks-8-standard", StringComparison.OrdinalIgnoreCase)) return true;
        // A key whose value is JSON null reads back as a null node, so it counts as absent, just
        // like a missing key.
        if (opts.ContainsKey("handoverDocumentation") && opts["handoverDocumentation"] is not null) return true;
        if (opts.ContainsKey("maintenanceInstructions") && opts["maintenanceInstructions"] is not null) return true;
        if (opts.ContainsKey("predictiveMaintenance") && opts["predictiveMaintenance"] is not null) return true;
        return false;
    }

    /// <summary>
    /// Option specs shared by `generate` and the provider's `ValidateOptions`, so both validate
    /// options the same way.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpList<ExportOptionsValidator.OptionSpec> dppOptionSpecs => ExportSettings.ExportDefaults.OptionSpecs;

    /// <summary>
    /// Generates the four handover PDFs in a fixed order: layout, electrical, SOP, FAT. Each sits
    /// in its own try block, so an exception or an empty PDF drops only that document. If every
    /// generator fails, the result is an empty list.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1 })]
    internal static FSharpList<Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput> buildGeneratedHandoverDocuments(
        ExportSnapshot snapshot,
        Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentationOptions hoOpts)
    {
        var docs = new List<Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput>();
        // A blank project name falls back to the document stem in every title.
        var projectName = string.IsNullOrWhiteSpace(snapshot.Ir.ProjectName) ? snapshot.DocumentStem : snapshot.Ir.ProjectName;
        // "en" always comes first. A language of "ko" gives ["en"; "ko"]. Both the comparison and
        // `Distinct` are case-sensitive, so "EN" gives ["en"; "EN"].
        var langList = string.Equals(hoOpts.Language, "en")
            ? ListModule.OfArray(new[] { "en" })
            : ListModule.Distinct(ListModule.OfArray(new[] { "en", hoOpts.Language }));

        // 1. CAD/Layout Drawing PDF (3D ISO 7200 verified layout drawing)
        try
        {
            // The layout PDF is rendered directly from the control IR.
            var pdf = Melronor.Export.CadTwinMedia.LegacyLayoutCad.generateCad3dLayoutPdf(snapshot.Ir);
            // A zero-length PDF counts as a failed generation and adds no document.
            if (pdf.Length > 0)
            {
                // Document ids follow MELRONOR-<kind>-<stem>-<nnn>, with 001 to 004 fixed per
                // document type, so a stem of "line1" gives MELRONOR-GA-line1-001.
                docs.Add(createDoc(hoOpts, langList,
                    $"MELRONOR-GA-{snapshot.DocumentStem}-001",
                    "02-02", "Drawings, plans", "설계 도면",
                    $"{projectName} — 3D Equipment Layout CAD Drawing",
                    $"{projectName} — 3D 설비 레이아웃 도면",
                    "KS B ISO 5457 / ISO 7200 General Arrangement",
                    "삼각법 평면·정면·측면 배치도",
                    "Generated ISO 7200 3D verified equipment layout PDF drawing.",
                    "제어 모델과 동기화된 ISO 7200 3D 설비 배치도 PDF.",
                    "CAD, Layout, ISO 7200, VDI 2770", "CAD, 레이아웃 도면, ISO 7200",
                    "cad_3d_layout.pdf", "application/pdf", pdf));
            }
        }
        catch (Exception) { }

        // 2. Electrical Schematic PDF (IEC 61082)
        try
        {
            // The electrical schematic is also rendered straight from the IR, with no options.
            var pdf = Melronor.Export.Electrical.ElectricalSchematicCadEmitter.generateCadPlcElectricalPdf(snapshot.Ir);
            if (pdf.Length > 0)
            {
                // Fixed sequence 002 marks the electrical document.
                docs.Add(createDoc(hoOpts, langList,
                    $"MELRONOR-EL-{snapshot.DocumentStem}-002",
                    "02-02", "Drawings, plans", "전장 도면",
                    $"{projectName} — PLC Electrical & I/O Schematic",
                    $"{projectName} — PLC 전장 · I/O 배선도",
                    "IEC 61082 Electrical Control Cabinet & I/O Wiring",
                    "주전원·안전회로·16CH DI/DO 배선도",
                    "Generated IEC 61082 PLC electrical and I/O wiring schematic PDF.",
                    "제어 모델 기반 IEC 61082 PLC 전장 및 I/O 배선도 PDF.",
                    "Electrical, PLC, I/O, IEC 61082", "전장 도면, PLC, 배선도, IEC 61082",
                    "cad_plc_electrical.pdf", "application/pdf", pdf));
            }
        }
        catch (Exception) { }

        // 3. SOP PDF (Standard Operating Procedure)
        try
        {
            // The SOP generator receives only the handover language.
            var sopOptions = new JsonObject { ["language"] = hoOpts.Language };
            // Runs the CadTwinMedia export for the single target "sop-pdf" with an empty external
            // asset map. An error result silently skips the document.
            var sopRes = Melronor.Export.CadTwinMedia.CadTwinMediaExportProvider.generateWithExternalAssets(MapModule.Empty<string, Melronor.Export.CadTwinMedia.ExternalLib3dGlbAsset>(), snapshot, SetModule.Singleton("sop-pdf"), sopOptions);
            if (!sopRes.IsError)
            {
                // Takes the first generated file whose name ends in ".pdf", ignoring case.
                var fileOpt = ListModule.TryFind(
                    FSharpFunc<GeneratedFile, bool>.FromConverter(f => f.FileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)),
                    sopRes.ResultValue.Files);
                // A null `fileOpt` is the F# `None` case, meaning no PDF was found among the
                // files.
                if (fileOpt is not null && fileOpt.Value.Bytes.Length > 0)
                {
                    docs.Add(createDoc(hoOpts, langList,
                        $"MELRONOR-SOP-{snapshot.DocumentStem}-003",
                        "03-02", "Operation", "운전·작업 표준서",
                        $"{projectName} — Standard Operating Procedure (SOP)",
                        $"{projectName} — 표준작업지도서 (SOP)",
                        "Step-by-Step Operation & LOTO Procedure",
                        "공정별 운전 절차 및 LOTO 안전 점검",
                        "Generated step-by-step operating procedure PDF derived from canonical DSL control IR.",
                        "정본 제어 IR에서 자동 생성된 공정별 표준작업지도서 PDF.",
                        "SOP, Operation, LOTO, Manual", "표준작업지도서, 운전 매뉴얼, LOTO",
                        "artifact.sop.pdf", "application/pdf", fileOpt.Value.Bytes));
                }
            }
        }
        catch (Exception) { }

        // 4. Safety FMEA & FAT Commissioning Checklist PDF
        try
        {
            // Builds fresh options that carry the source hash and the source and build commits, so
            // the safety report and the checklist both record their provenance.
            var provenanceOptions = Melronor.Export.Abstractions.ExportOptionsValidator.withProvenance(
                new JsonObject(), snapshot.NormalizedSourceHash, snapshot.SourceCommitSha, snapshot.BuildCommit);
            // The safety analysis runs first because its report is an input to the checklist PDF.
            var safety = Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.safety(snapshot.Ir, provenanceOptions);
            // The language is set on a deep copy, which leaves `provenanceOptions` unchanged.
            var langFatOptions = (JsonObject)provenanceOptions.DeepClone();
            langFatOptions["language"] = hoOpts.Language;
            var pdf = Melronor.Export.TimingSafetyDiag.SafetyFmeaAndFatEmitter.fatChecklistPdfWithOptions(snapshot.Ir, safety.Report, langFatOptions, snapshot.NormalizedSourceHash);
            if (pdf.Length > 0)
            {
                docs.Add(createDoc(hoOpts, langList,
                    $"MELRONOR-FAT-{snapshot.DocumentStem}-004",
                    "03-01", "Commissioning, de-commissioning", "시운전·시험 성적서",
                    $"{projectName} — Safety FMEA & FAT Commissioning Checklist",
                    $"{projectName} — 안전 FMEA 및 FAT 시운전 점검표",
                    "Interlock, Watchdog & Mutex Verification Record",
                    "인터록·워치독·상호배타 시운전 검증 양식",
                    "Generated FAT commissioning checklist and safety interlock FMEA report PDF.",
                    "인터록·워치독·상호배타 검증을 위한 FAT 시운전 점검표 PDF.",
                    "FAT, Safety, FMEA, Commissioning", "FAT, 시험성적서, 시운전, 안전 FMEA",
                    "artifact.safety_fat.pdf", "application/pdf", pdf));
            }
        }
        catch (Exception) { }

        // Converts the documents to an F# list, keeping the order they were added in.
        return SeqModule.ToList(docs);
    }

    /// <summary>
    /// One generated handover document (VDI 2770, domain MELRONOR, version 1.0, primary) in the
    /// given languages, with the status and organisation taken from the handover options.
    /// </summary>
    internal static Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput createDoc(
        Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentationOptions hoOpts, FSharpList<string> languages,
        string documentId, string classId, string classNameEn, string classNameKo,
        string titleEn, string titleKo, string subTitleEn, string subTitleKo,
        string descriptionEn, string descriptionKo, string keywordsEn, string keywordsKo,
        string fileName, string contentType, byte[] bytes) =>
        new Melronor.Aas.EquipmentLifecycleSubmodels.HandoverDocumentInput(
            documentId, "MELRONOR", true, classId, classNameEn, classNameKo, "VDI2770:2020", "1.0", languages,
            titleEn, titleKo, subTitleEn, subTitleKo, descriptionEn, descriptionKo, keywordsEn, keywordsKo,
            hoOpts.StatusSetDate, hoOpts.StatusValue, hoOpts.OrganizationShortName, hoOpts.OrganizationOfficialName,
            fileName, contentType, bytes);

    /// <summary>
    /// The lifecycle sections asked for: each one given as an object, or all three with the
    /// "ks-8-standard" profile (a missing section then gets its defaults), in the order handover
    /// documentation, maintenance instructions, predictive maintenance.
    /// </summary>
    internal static FSharpList<Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel> buildLifecycleSubmodels(
        ExportSnapshot snapshot, JsonObject opts)
    {
        // Must stay identical to the profile test in `hasEquipmentLifecycleOptions`.
        bool ks8 = opts["standardSuiteProfile"] is JsonValue sp && sp.TryGetValue<string>(out var spStr)
                   && spStr.Trim().Equals("ks-8-standard", StringComparison.OrdinalIgnoreCase);
        // Returns a present, non-null section as is. With the ks-8 profile, a missing section
        // becomes an empty object so its parser applies defaults. Otherwise the result is `None`,
        // which the parser maps to no submodel.
        FSharpOption<JsonNode> Section(string key) =>
            opts[key] is JsonNode node ? FSharpOption<JsonNode>.Some(node)
            : ks8 ? FSharpOption<JsonNode>.Some(new JsonObject()) : FSharpOption<JsonNode>.None;
        // Uses the same project-name fallback as the handover titles.
        string projectName = string.IsNullOrWhiteSpace(snapshot.Ir.ProjectName) ? snapshot.DocumentStem : snapshot.Ir.ProjectName;
        // Submodel ids combine the stem and the kind. A stem of "line1" gives
        // urn:melronor:aas:sm:equipment:line1:MaintenanceInstructions.
        string SmId(string kind) => $"urn:melronor:aas:sm:equipment:{snapshot.DocumentStem}:{kind}";
        var built = new List<Melronor.Aas.EquipmentLifecycleSubmodels.BuiltLifecycleSubmodel>();
        var hoOpt = Melronor.Aas.EquipmentLifecycleSubmodels.parseHandoverDocumentationOptions(Section("handoverDocumentation"));
        // A null result is `None`, meaning no handover section was requested.
        if (hoOpt != null)
        {
            var ho = hoOpt.Value;
            // When enabled, generated documents come before the user-supplied ones in the list.
            var documents = ho.IncludeGeneratedDocs
                ? ListModule.Append(buildGeneratedHandoverDocuments(snapshot, ho), ho.Documents)
                : ho.Documents;
            built.Add(Melronor.Aas.EquipmentLifecycleSubmodels.buildHandoverDocumentationSubmodel(
                SmId("HandoverDocumentation"), projectName, snapshot.NormalizedSourceHash, documents));
        }
        // This call runs inside `generateLogic`'s try block. Any ArgumentException raised while
        // parsing a section is therefore reported as an invalid-options diagnostic.
        var miOpt = Melronor.Aas.EquipmentLifecycleSubmodels.parseMaintenanceInstructionsOptions(Section("maintenanceInstructions"));
        if (miOpt != null)
        {
            built.Add(Melronor.Aas.EquipmentLifecycleSubmodels.buildMaintenanceInstructionsSubmodel(
                SmId("MaintenanceInstructions"), snapshot.Ir, snapshot.NormalizedSourceHash, FSharpOption<string>.None, miOpt.Value));
        }
        // Unlike the other parsers, this one also receives the whole options object alongside its
        // own section.
        var pmOpt = Melronor.Aas.EquipmentLifecycleSubmodels.parsePredictiveMaintenanceOptions(
            Section("predictiveMaintenance"), FSharpOption<JsonObject>.Some(opts));
        if (pmOpt != null)
        {
            built.Add(Melronor.Aas.EquipmentLifecycleSubmodels.buildPredictiveMaintenanceSubmodel(
                SmId("PredictiveMaintenance"), snapshot.Ir, snapshot.NormalizedSourceHash, pmOpt.Value));
        }
        // Submodels are returned in a fixed order: handover, maintenance instructions, predictive
        // maintenance.
        return SeqModule.ToList(built);
    }

    /// <summary>
    /// "aasx"/"project.aasx" give the studio package of the snapshot source as aasx/project.aasx,
    /// with the lifecycle sections attached when any is asked for; "dpp-aasx"/"product.dpp.aasx"
    /// give the product passport package as aasx/product.dpp.aasx. A bad option section is an
    /// invalid-options error, a failed build an internal failure.
    /// </summary>
    internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generateLogic(
        ExportSnapshot snapshot, FSharpSet<string> targets,
        FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> validated, Unit unitVar)
    {
        // Wraps a single diagnostic as a one-element error list.
        static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> Fail(ExportDiagnostic d) =>
            FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(d, FSharpList<ExportDiagnostic>.Empty));
        // `generate` only calls this with an Ok result, and a null value falls back to an empty
        // options object.
        JsonObject opts = validated.ResultValue ?? new JsonObject();
        var files = new List<GeneratedFile>();
        try
        {
            // Either alias selects the studio package. Requesting both still produces one file.
            if (targets.Contains("aasx") || targets.Contains("project.aasx"))
            {
                // The package is built from the normalized source. Its inner name is the stem plus
                // ".aasx", but the output path is always aasx/project.aasx.
                var saved = Melronor.Aas.AasxPackageEngine.buildStudioSavePackage(snapshot.NormalizedSource,
                    FSharpOption<string>.Some(snapshot.DocumentStem + ".aasx"), null, null, null, snapshot.ScanPeriodMs);
                byte[] bytes = saved.AasxBytes;
                // Lifecycle submodels are built and attached only when at least one section or the
                // ks-8 profile is present.
                if (hasEquipmentLifecycleOptions(opts))
                {
                    var attached = Melronor.Aas.EquipmentLifecycleSubmodels.attachSubmodelsToAasx(bytes, buildLifecycleSubmodels(snapshot, opts));
                    // An attach error joins its two parts with ": " and fails the whole export. In
                    // that case no files are returned, even for other targets.
                    if (attached.IsError)
                        return Fail(ExportDiagnostics.internalFailure("aasx-bundle", "aasx", attached.ErrorValue.Item1 + ": " + attached.ErrorValue.Item2));
                    bytes = attached.ResultValue.Item1;
                }
                // Both packages are marked with `ExportProvenance.notRun`.
                files.Add(GeneratedFiles.ofBytes("aasx/project.aasx", "application/aas+zip", ExportProvenance.notRun, bytes));
            }
            // Either alias selects the passport package.
            if (targets.Contains("dpp-aasx") || targets.Contains("product.dpp.aasx"))
            {
                // The validated options, source hash and commits go to the passport builder along
                // with the stem.
                var dpp = Melronor.Aas.DppTraceabilityEngine.buildDppAasxPackageWithProvenance(snapshot.NormalizedSource,
                    FSharpOption<string>.Some(snapshot.DocumentStem), snapshot.ScanPeriodMs, opts,
                    FSharpOption<string>.Some(snapshot.NormalizedSourceHash), snapshot.SourceCommitSha, snapshot.BuildCommit);
                // A build error aborts the export, so any studio package already built in this
                // call is dropped.
                if (dpp.IsError)
                    return Fail(ExportDiagnostics.internalFailure("aasx-bundle", "dpp-aasx", dpp.ErrorValue.Item1 + ": " + dpp.ErrorValue.Item2));
                files.Add(GeneratedFiles.ofBytes("aasx/product.dpp.aasx", "application/aas+zip", ExportProvenance.notRun, dpp.ResultValue.AasxBytes));
            }
        }
        catch (ArgumentException ex)
        {
            // Only ArgumentException is turned into an invalid-options diagnostic, using the
            // parameter name or "options" when it has none. Other exceptions propagate to the
            // caller.
            return Fail(ExportDiagnostics.invalidOptions("aasx-bundle", ex.ParamName ?? "options", ex.Message));
        }
        // On success the status is "READY" and the files appear in target order: the project
        // package, then the passport package.
        return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewOk(
            new ExportFamilyOutput("aasx-bundle", serviceCodes, "READY", FSharpOption<JsonObject>.None, SeqModule.ToList(files)));
    }

    /// <summary>
    /// Entry point used by the provider. Target checks run before option validation, so a bad
    /// target is reported even when the options are also invalid.
    /// </summary>
    [CompilationArgumentCounts(new[] { 1, 1, 1 })]
    public static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generate(
        ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions)
    {
        // Normalizing " AASX " gives "aasx". Because the result is a set, "AASX" and "aasx"
        // collapse into one target. A null target becomes "", which is rejected unless the
        // supported set contains "".
        var normalized = SetModule.Map(FSharpFunc<string, string>.FromConverter(t => t?.Trim().ToLowerInvariant() ?? ""), targets);
        var unsupported = SetModule.ToList(SetModule.Filter(FSharpFunc<string, bool>.FromConverter(target => !supportedTargets.Contains(target)), normalized));
        // The set is empty only when the caller passed no targets at all.
        if (normalized.IsEmpty)
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.unsupported("aasx-bundle", "targets", "No AASX target was requested."), FSharpList<ExportDiagnostic>.Empty));
        // Every unsupported target gets its own diagnostic, and all of them are returned together.
        if (!unsupported.IsEmpty)
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.Map(FSharpFunc<string, ExportDiagnostic>.FromConverter(target => ExportDiagnostics.unsupported("aasx-bundle", target, "Unsupported target: " + target)), unsupported));
        // The options are validated again here, even when the caller has already run
        // `ValidateOptions`.
        var validated = ExportOptionsValidator.validate("aasx-bundle", dppOptionSpecs, validatedOptions);
        if (validated.IsError) return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(validated.ErrorValue);
        return generateLogic(snapshot, normalized, validated, null);
    }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static IExportProvider provider => ExportSettings.ExportDefaults.DefaultExportProvider;

    /// <summary>
    /// Adapter that exposes this module through `IExportProvider`. Each member delegates to the
    /// module's values and functions above.
    /// </summary>
    internal sealed class AasxBundleProvider : IExportProvider
    {
        public string FamilyId => "aasx-bundle";
        public FSharpList<string> ServiceCodes => AasxBundleExportProvider.serviceCodes;
        public FSharpSet<string> SupportedTargets => AasxBundleExportProvider.supportedTargets;
        public FSharpSet<string> SupportedSingleFormats => AasxBundleExportProvider.supportedSingleFormats;
        /// <summary>
        /// Uses the same specs as `generate`, so a pre-validation here accepts exactly what
        /// `generate` will later accept.
        /// </summary>
        public FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> ValidateOptions(JsonObject familyOptions)
            => ExportOptionsValidator.validate("aasx-bundle", dppOptionSpecs, familyOptions);
        public FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> Generate(
            ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions)
            => AasxBundleExportProvider.generate(snapshot, targets, validatedOptions);
    }
}
