using System;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>The provider object, target normalisation, file helpers and the inconclusive export.</summary>
public static partial class TimingSafetyDiagExportProvider
{
    /// <summary>Targets are matched trimmed and lower-case; null becomes "".</summary>
    internal static string normalizeTarget(string target) => (target ?? "").Trim().ToLowerInvariant();

    /// <summary>A text file (LF line endings) with the provenance its media type earns.</summary>
    internal static GeneratedFile textFile(string path, string contentType, string text)
    {
        var bytes = EngineeringCommon.utf8.GetBytes((text ?? "").Replace("\r\n", "\n"));
        return GeneratedFiles.ofBytes(path, contentType, provenanceFor(contentType, path, bytes), bytes);
    }

    internal static GeneratedFile toGeneratedFile(EngineeringArtifact artifact) =>
        GeneratedFiles.ofBytes(artifact.FileName, artifact.ContentType, provenanceFor(artifact.ContentType, artifact.FileName, artifact.Bytes), artifact.Bytes);

    /// <summary>
    /// Provenance of a non-PDF file: JSON must parse, SVG must be well-formed XML and an XLSX must
    /// open as a workbook package, else generation fails with an EXPORT-E500 structure error;
    /// other media types are not checked (notRun).
    /// </summary>
    internal static VerificationProvenance ContentProvenance(string fileName, byte[] bytes, string media, Unit unitVar)
    {
        switch (media)
        {
            case "application/json":
                try
                {
                    using (JsonDocument.Parse(bytes)) { }
                }
                catch (JsonException ex)
                {
                    return ThrowStructureError<VerificationProvenance>(fileName, "JSON", ex.Message);
                }
                return ExportProvenance.structural("JSON-PARSE-1");
            case "image/svg+xml":
            {
                var check = XmlSchemaVerifier.wellFormed(bytes);
                if (check.IsError) return ThrowStructureError<VerificationProvenance>(fileName, "SVG", check.ErrorValue);
                return ExportProvenance.structural("SVG-XML-WELLFORMED-1");
            }
            case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet":
                try
                {
                    using var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read);
                    if (zip.GetEntry("[Content_Types].xml") is null || zip.GetEntry("xl/workbook.xml") is null)
                        return ThrowStructureError<VerificationProvenance>(fileName, "XLSX", "workbook parts missing");
                }
                catch (InvalidDataException ex)
                {
                    return ThrowStructureError<VerificationProvenance>(fileName, "XLSX", ex.Message);
                }
                return ExportProvenance.structural("OOXML-XLSX-STRUCT-1");
            default:
                return ExportProvenance.notRun;
        }
    }

    /// <summary>
    /// The export of a family stopped by a CPM or Call cycle: an INCONCLUSIVE report naming the
    /// code, the message and the unresolved cycle works, as the family's JSON artifact.
    /// </summary>
    internal static EngineeringExport inconclusive(ControlProjectIr ir, string family, JsonObject options, ArgumentException error)
    {
        var report = ReportHelpers.metadata(ir, options, family);
        report["status"] = JsonValue.Create("INCONCLUSIVE");
        report["reasonCode"] = JsonValue.Create(error.ParamName);
        report["reason"] = JsonValue.Create(error.Message);
        report["unresolvedCycleWorkIds"] = EngineeringCommon.array(SeqModule.Map(FuncConvert.FromFunc((string id) => (JsonNode)JsonValue.Create(id)), CpmAndScanQuantizedTimingEngine.unresolvedCycleWorkIds(ir)));
        report["runtimeStatus"] = JsonValue.Create("NOT_RUN");
        var fileName = primaryFileFor(family).Value;
        return new EngineeringExport(report, ListModule.Singleton(EngineeringCommon.jsonArtifact(fileName, report)));
    }

    /// <summary>The target names of an alias entry.</summary>
    [Serializable]
    internal sealed class AliasTargetsSelector : FSharpFunc<Tuple<string, FSharpList<string>>, FSharpList<string>>
    {
        internal static readonly AliasTargetsSelector Instance = new AliasTargetsSelector();

        public override FSharpList<string> Invoke(Tuple<string, FSharpList<string>> entry) => entry.Item2;
    }

    /// <summary>
    /// The IExportProvider of the timing-safety-diag family. Options come as one object per report
    /// family ({"timing": {...}, "safety": {...}}), each checked against that family's specs.
    /// </summary>
    internal sealed class TimingSafetyDiagProvider : IExportProvider
    {
        string IExportProvider.FamilyId => "timing-safety-diag";

        FSharpList<string> IExportProvider.ServiceCodes => serviceCodes;

        FSharpSet<string> IExportProvider.SupportedTargets => supportedTargets;

        FSharpSet<string> IExportProvider.SupportedSingleFormats => supportedSingleFormats;

        FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> IExportProvider.ValidateOptions(JsonObject familyOptions)
        {
            var validated = new JsonObject();
            var errors = FSharpList<ExportDiagnostic>.Empty;
            foreach (var entry in familyOptions ?? new JsonObject())
            {
                if (entry.Value is not JsonObject sub)
                {
                    errors = ListModule.Append(errors, ListModule.Singleton(ExportDiagnostics.invalidOptions("timing-safety-diag", entry.Key, "Options of report family '" + entry.Key + "' must be an object.")));
                    continue;
                }
                var result = validateFamilyOptions(entry.Key, sub);
                if (result.IsError) errors = ListModule.Append(errors, result.ErrorValue);
                else validated[entry.Key] = result.ResultValue.DeepClone();
            }
            return errors.IsEmpty
                ? FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewOk(validated)
                : FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewError(errors);
        }

        FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> IExportProvider.Generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions) =>
            generate(snapshot, targets, validatedOptions);
    }
}
