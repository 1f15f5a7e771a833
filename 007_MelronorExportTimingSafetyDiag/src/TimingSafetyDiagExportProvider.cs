/*
 * Turns a set of requested export targets into timing, optimizer, safety and shadow report
 * families and their files. generate normalizes the targets and rejects any that tryFamily cannot
 * map. GenerateFromTargets then runs generateFamily once per matched family, in reportFamilies
 * order. Each family run stamps provenance into its options, calls generateWithSeal to dispatch to
 * the family emitter and check the artifacts, adds extra files through familyExtras and an
 * optional zip, and turns handled exceptions into ExportDiagnostic values. One failing family
 * fails the whole call; otherwise AssembleOutput merges every family's report JSON and file
 * manifest into one output.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.TimingSafetyDiag;

/// <summary>Timing/Safety diagnostic export provider.</summary>
public static partial class TimingSafetyDiagExportProvider
{
    /// <summary>
    /// Holds one family's outcome: its name, the READY or INCONCLUSIVE status chosen by
    /// RunFamilyExport, the report object and the final file list including any zip. The report is
    /// the same instance that familyExtras and BuildTimingFiles wrote into. AssembleOutput and
    /// GenerateFromTargets read the internal fields directly; the public properties return the same
    /// values.
    /// </summary>
    public sealed record FamilyResult
    {
        internal string FamilyName;
        internal string StatusText;
        internal JsonObject ReportJson;
        internal FSharpList<GeneratedFile> FileList;

        public FamilyResult(string family, string status, JsonObject report, FSharpList<GeneratedFile> files)
        {
            FamilyName = family;
            StatusText = status;
            ReportJson = report;
            FileList = files;
        }

        public string Family => FamilyName;

        public string Status => StatusText;

        public JsonObject Report => ReportJson;

        public FSharpList<GeneratedFile> Files => FileList;
    }

    /// <summary>
    /// Service codes that AssembleOutput writes into the combined report and into
    /// ExportFamilyOutput.
    /// </summary>
    public static FSharpList<string> serviceCodes => CycleTimeReport.ExportOptionTables.ServiceCodes;

    /// <summary>
    /// Family names accepted by generateFamily. Their order also fixes the order in which
    /// GenerateFromTargets runs families and lists them in the output.
    /// </summary>
    public static FSharpList<string> reportFamilies => CycleTimeReport.ExportOptionTables.ReportKinds;

    /// <summary>
    /// Pairs of a family name and the normalized target strings that select it. tryFamily scans
    /// them in list order, so if a target appears in more than one list, the first pair wins.
    /// </summary>
    internal static FSharpList<Tuple<string, FSharpList<string>>> aliases => CycleTimeReport.ExportOptionTables.KindAliases;

    /// <summary>
    /// Walks the list from the head and returns true at the first element that is ordinally equal
    /// to key; an empty list gives false.
    /// </summary>
    internal static bool ListContainsKey<T>(string key, T context, FSharpList<string> values)
    {
        while (!values.IsEmpty)
        {
            if (string.Equals(key, values.Head))
            {
                return true;
            }

            values = values.Tail;
        }

        return false;
    }

    /// <summary>
    /// Normalizes the target and returns the family of the first alias entry whose list contains
    /// it. TryPick stops at that entry. The lambda's null is F#'s None, so a target found in no
    /// list yields None, which generate treats as unknown.
    /// </summary>
    public static FSharpOption<string> tryFamily(string target)
    {
        var normalized = normalizeTarget(target);
        return ListModule.TryPick(FuncConvert.FromFunc((Tuple<string, FSharpList<string>> entry) => ListContainsKey(normalized, normalized, entry.Item2) ? FSharpOption<string>.Some(entry.Item1) : null), aliases);
    }

    /// <summary>
    /// The set that generate lists to the caller as the accepted targets when it rejects unknown
    /// ones.
    /// </summary>
    public static FSharpSet<string> supportedTargets => CycleTimeReport.ExportOptionTables.ExcludedNames;

    internal static FSharpList<string> RejectedTargets => CycleTimeReport.ExportOptionTables.KindAliasList;

    public static FSharpSet<string> supportedSingleFormats => CycleTimeReport.ExportOptionTables.ExcludedKeys;

    internal static FSharpList<string> ReservedTargets => CycleTimeReport.ExportOptionTables.ReportFormats;

    /// <summary>
    /// Builds the archive name for a family, e.g. "safety" gives "safety-exports.zip".
    /// primaryFileFor returns the same names for the -zip targets, and RunFamilyExport uses this
    /// name when packaging.
    /// </summary>
    public static string zipFileName(string family) => family + "-exports.zip";

    /// <summary>
    /// Gives the main file that a target produces after normalization. Several aliases share one
    /// file, e.g. "svc-14" and "handshake" both give artifact.timing.json. Returning null is F#'s
    /// None, so any target not listed here has no primary file.
    /// </summary>
    public static FSharpOption<string> primaryFileFor(string target)
    {
        var normalized = normalizeTarget(target);
        switch (normalized)
        {
            case "timing":
            case "handshake":
            case "svc-14":
            case "svc-21":
            case "svc-14-timing":
            case "svc-21-handshake":
            {
                return FSharpOption<string>.Some("artifact.timing.json");
            }
            case "timing-html":
            {
                return FSharpOption<string>.Some("artifact.timing.html");
            }
            case "timing-report-html":
            {
                return FSharpOption<string>.Some("timing_engineering_report.html");
            }
            case "timing-pdf":
            {
                return FSharpOption<string>.Some("artifact.timing.pdf");
            }
            case "timing-svg":
            case "timing_iso7200.svg":
            {
                return FSharpOption<string>.Some("timing_iso7200.svg");
            }
            case "timing-zip":
            {
                return FSharpOption<string>.Some("timing-exports.zip");
            }
            case "optimizer":
            case "optimize":
            case "svc-15":
            case "svc-15-optimizer":
            {
                return FSharpOption<string>.Some("artifact.optimize.json");
            }
            case "optimizer-html":
            {
                return FSharpOption<string>.Some("artifact.optimize.html");
            }
            case "optimizer-report-html":
            {
                return FSharpOption<string>.Some("optimizer_engineering_report.html");
            }
            case "optimizer-pdf":
            {
                return FSharpOption<string>.Some("artifact.optimizer.pdf");
            }
            case "optimizer-xlsx":
            {
                return FSharpOption<string>.Some("artifact.optimizer.xlsx");
            }
            case "optimizer-zip":
            {
                return FSharpOption<string>.Some("optimizer-exports.zip");
            }
            case "safety":
            case "fmea":
            case "svc-17":
            case "svc-17-safety":
            {
                return FSharpOption<string>.Some("artifact.safety.json");
            }
            case "safety-html":
            {
                return FSharpOption<string>.Some("artifact.safety.html");
            }
            case "safety-report-html":
            {
                return FSharpOption<string>.Some("safety_engineering_report.html");
            }
            case "safety-pdf":
            {
                return FSharpOption<string>.Some("artifact.safety.pdf");
            }
            case "safety-zip":
            {
                return FSharpOption<string>.Some("safety-exports.zip");
            }
            case "fat":
            case "fat-xlsx":
            {
                return FSharpOption<string>.Some("artifact.fat_checklist.xlsx");
            }
            case "fat-pdf":
            {
                return FSharpOption<string>.Some("artifact.fat_checklist.pdf");
            }
            case "sistema-csv":
            {
                return FSharpOption<string>.Some("artifact.sistema_srpcs_draft.csv");
            }
            case "shadow":
            case "svc-18":
            case "svc-18-shadow":
            {
                return FSharpOption<string>.Some("artifact.shadow.json");
            }
            case "shadow-html":
            {
                return FSharpOption<string>.Some("artifact.shadow.html");
            }
            case "shadow-report-html":
            {
                return FSharpOption<string>.Some("shadow_engineering_report.html");
            }
            case "shadow-pdf":
            {
                return FSharpOption<string>.Some("artifact.shadow.pdf");
            }
            case "shadow-xlsx":
            {
                return FSharpOption<string>.Some("artifact.shadow.xlsx");
            }
            case "shadow-zip":
            {
                return FSharpOption<string>.Some("shadow-exports.zip");
            }
            default:
            {
                return null;
            }
        }
    }

    internal static FSharpList<ExportOptionsValidator.OptionSpec> pdfTitleSpecs => CycleTimeReport.ExportOptionTables.TitleBlockOptions;

    internal static FSharpList<string> PdfTitleKeys => CycleTimeReport.ExportOptionTables.PaperSizes;

    internal static FSharpList<string> ExtraFamilyNames => CycleTimeReport.ExportOptionTables.Languages;

    public static FSharpMap<string, FSharpList<ExportOptionsValidator.OptionSpec>> optionSpecs => CycleTimeReport.ExportOptionTables.OptionsByKind;

    internal static FSharpList<string> SecondaryTargets => CycleTimeReport.ExportOptionTables.ActionModes;

    internal static FSharpList<string> TertiaryTargets => CycleTimeReport.ExportOptionTables.LayoutModes;

    internal static FSharpList<string> LegacyTargets => CycleTimeReport.ExportOptionTables.ScenarioPresets;

    internal static FSharpList<string> DeprecatedTargets => CycleTimeReport.ExportOptionTables.RvelteriaModes;

    /// <summary>
    /// Looks up the family's option specs in optionSpecs and hands validation to
    /// ExportOptionsValidator. A family with no entry gets a single unsupported diagnostic that
    /// lists reportFamilies.
    /// </summary>
    public static FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> validateFamilyOptions(string family, JsonObject options)
    {
        var matchValue = MapModule.TryFind(family, optionSpecs);
        // TryFind returns null for None, so the else branch is the not-found case.
        if (matchValue != null)
        {
            var specs = matchValue.Value;
            return ExportOptionsValidator.validate(family, specs, options);
        }
        else
        {
            return FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewError(ListModule.Singleton(ExportDiagnostics.unsupported("timing-safety-diag", family, $"Unknown report family '{family}'; timing-safety-diag accepts: {StringModule.Concat(", ", reportFamilies)}.")));
        }
    }

    /// <summary>
    /// The same ordinal linear membership test as ListContainsKey: true at the first equal element,
    /// false for an empty list.
    /// </summary>
    internal static bool ListContainsItem<T>(string value, T context, FSharpList<string> values)
    {
        while (!values.IsEmpty)
        {
            if (string.Equals(value, values.Head))
            {
                return true;
            }

            values = values.Tail;
        }

        return false;
    }

    /// <summary>
    /// The same ordinal linear membership test again; an empty list gives false.
    /// </summary>
    internal static bool ListContainsValue<T>(string value, T context, FSharpList<string> values)
    {
        while (!values.IsEmpty)
        {
            if (string.Equals(value, values.Head))
            {
                return true;
            }

            values = values.Tail;
        }

        return false;
    }

    /// <summary>
    /// Runs the emitter for one family, checks its artifacts and then stamps the report. Emitter
    /// failures are narrowed to ArgumentException with a code in ParamName, which RunFamilyExport
    /// turns into diagnostics. The two cycle codes are the exception: they produce an inconclusive
    /// export instead of an error. Only the timing emitter receives the seal digest here.
    /// </summary>
    public static EngineeringExport generateWithSeal(ControlProjectIr ir, string family, JsonObject options, string? sealDigest)
    {
        EngineeringExport export;
        try
        {
            // Any name other than the four cases throws with ENGINEERING_EXPORT_TARGET. The catch
            // below rethrows it with that same code, because the code starts with ENGINEERING_.
            switch (family)
            {
                case "timing":
                {
                    export = TimingAndHandshakeEmitter.timingWithSeal(ir, options, sealDigest);
                    break;
                }
                case "optimizer":
                {
                    export = CycleTimeOptimizerEmitter.optimize(ir, options);
                    break;
                }
                case "safety":
                {
                    export = SafetyFmeaAndFatEmitter.safety(ir, options);
                    break;
                }
                case "shadow":
                {
                    export = ShadowDurationDiagnosticsEmitter.shadow(ir, options);
                    break;
                }
                default:
                {
                    var message = "Unknown engineering target: " + family;
                    throw new ArgumentException(message, "ENGINEERING_EXPORT_TARGET");
                }
            }
        }
        catch (Exception ex)
        {
            var error = ex;
            if (error is ArgumentException manex)
            {
                // A dependency cycle found by the timing engines is not fatal here. inconclusive
                // builds a substitute export, and the checks below apply to it like any other
                // export.
                if (string.Equals(manex.ParamName, "ENGINEERING_CPM_CYCLE") || string.Equals(manex.ParamName, "ENGINEERING_CALL_CYCLE"))
                {
                    export = inconclusive(ir, family, options, manex);
                }
                else
                {
                    var tag = manex.ParamName;
                    string code;
                    // Only codes in the ENGINEERING_ namespace pass through. A null or any other
                    // ParamName collapses to ENGINEERING_INVALID_OPTIONS; e.g. a ParamName of
                    // "width" becomes that generic code.
                    if (tag is not null && tag.StartsWith("ENGINEERING_", StringComparison.Ordinal))
                    {
                        code = manex.ParamName;
                    }
                    else
                    {
                        code = "ENGINEERING_INVALID_OPTIONS";
                    }

                    var message = manex.Message;
                    throw new ArgumentException(message, code);
                }
            }
            else if (error is JsonException)
            {
                throw new ArgumentException(error.Message, "ENGINEERING_INVALID_OPTIONS");
            }
            else if (error is InvalidOperationException)
            {
                // Messages already tagged EXPORT-E500 keep a 500-class code, which diagnosticOf
                // later maps to status 500. Other invalid-operation errors are treated as option
                // problems.
                var code = error.Message.StartsWith("EXPORT-E500", StringComparison.Ordinal) ? "EXPORT-E500_GENERATION_FAILED" : "ENGINEERING_INVALID_OPTIONS";
                throw new ArgumentException(error.Message, code);
            }
            else if (error is FormatException || error is OverflowException)
            {
                throw new ArgumentException(error.Message, "ENGINEERING_INVALID_OPTIONS");
            }
            else
            {
                // Any other exception type is rethrown unchanged. It also escapes RunFamilyExport,
                // because that method catches only ArgumentException and
                // InvalidOperationException.
                throw;
            }
        }

        // The output checks run in this order: at least one artifact, unique file names, then a
        // plain basename and a size limit for each artifact. Each require check carries its own
        // code and message.
        EngineeringCommon.require(!export.Artifacts.IsEmpty, "ENGINEERING_EMPTY_EXPORT", "No artifacts were generated.");
        var names = ListModule.Map(FuncConvert.FromFunc((EngineeringArtifact artifact) => artifact.FileName), export.Artifacts);
        EngineeringCommon.require(ListModule.Distinct(names).Length == names.Length, "ENGINEERING_DUPLICATE_ARTIFACT", "Duplicate artifact names.");
        foreach (var artifact in export.Artifacts)
        {
            // A name passes only if Path.GetFileName leaves it unchanged, it is not empty and it
            // contains no "..". So "a/b.json" fails, and so does "x..y.pdf".
            var safeName = string.Equals(Path.GetFileName(artifact.FileName), artifact.FileName) && !string.Equals(artifact.FileName, "") && !artifact.FileName.Contains("..");
            EngineeringCommon.require(safeName, "ENGINEERING_ARTIFACT_PATH", "Artifact names must be safe file basenames.");
            // 33554432 bytes is 32 × 1024 × 1024, the 32 MiB named in the message; zero-length
            // artifacts fail as well.
            var sizeOk = artifact.Bytes.Length > 0 && artifact.Bytes.Length <= 33554432;
            EngineeringCommon.require(sizeOk, "ENGINEERING_ARTIFACT_SIZE", "Artifact is empty or exceeds 32 MiB.");
        }

        // exportSchema is always overwritten, while schema is filled in only when the emitter set
        // none, so an emitter's own schema survives.
        export.Report["exportSchema"] = JsonValue.Create("melronor-engineering-export/1");
        if (export.Report["schema"] is null)
        {
            export.Report["schema"] = JsonValue.Create("melronor-engineering-export/1");
        }

        export.Report["family"] = JsonValue.Create(family);
        // These provenance fields come from the options that RunFamilyExport stamped with
        // withProvenance; a missing key becomes an empty string.
        export.Report["sourceHash"] = JsonValue.Create(EngineeringCommon.getText(options, "sourceHash", ""));
        export.Report["sourceSha"] = JsonValue.Create(EngineeringCommon.getText(options, "sourceSha", ""));
        export.Report["buildCommit"] = JsonValue.Create(EngineeringCommon.getText(options, "buildCommit", ""));
        export.Report["physicalAcceptance"] = JsonValue.Create("NOT_RUN");
        return export;
    }

    /// <summary>
    /// Reduces a content type to its lowercase media type and drops any parameters: "Text/HTML;
    /// charset=utf-8" gives "text/html", and null gives an empty string.
    /// </summary>
    internal static string mediaType(string? contentType)
    {
        var parameter = (contentType is null) ? "" : contentType;
        return parameter.Split(';')[0].Trim().ToLowerInvariant();
    }

    /// <summary>
    /// The generic return type lets the throw stand where a value is expected, as in provenanceFor.
    /// The message starts with EXPORT-E500_, e.g. "EXPORT-E500_PDF_STRUCTURE: artifact.safety.pdf:
    /// …", and RunFamilyExport reports such errors as internal failures.
    /// </summary>
    internal static T ThrowStructureError<T>(string fileName, string kind, string message) => throw new InvalidOperationException($"EXPORT-E500_{kind}_STRUCTURE: {fileName}: {message}");

    /// <summary>
    /// PDF bytes must pass Iso7200PdfWriter.verifyStructure before they get structural provenance.
    /// Every other media type, including the XLSX workbooks, goes to ContentProvenance.
    /// </summary>
    public static VerificationProvenance provenanceFor(string contentType, string fileName, byte[] bytes)
    {
        var media = mediaType(contentType);
        if (string.Equals(media, "application/pdf"))
        {
            var matchValue = Iso7200PdfWriter.verifyStructure(bytes);
            // Tag 1 is the Error case of the F# Result, and it carries the structure problem as
            // its message.
            if (matchValue.Tag == 1)
            {
                return ThrowStructureError<VerificationProvenance>(fileName, "PDF", matchValue.ErrorValue);
            }
            else
            {
                return ExportProvenance.structural("ISO7200-PDF-XREF-1");
            }
        }
        else
        {
            return ContentProvenance(fileName, bytes, media, null);
        }
    }

    /// <summary>
    /// Builds a diagnostic from the exception. ParamName is the code, defaulting to
    /// EXPORT-E400_INVALID_OPTIONS when it is null or empty. The status follows the prefix:
    /// EXPORT-E500 gives 500, EXPORT-E422 gives 422, and anything else, including every
    /// ENGINEERING_ code, gives 400; e.g. ENGINEERING_PAPER maps to 400.
    /// </summary>
    internal static ExportDiagnostic diagnosticOf(string target, ArgumentException error)
    {
        var code = string.IsNullOrEmpty(error.ParamName) ? "EXPORT-E400_INVALID_OPTIONS" : error.ParamName;
        int status;
        if (code.StartsWith("EXPORT-E500", StringComparison.Ordinal))
        {
            status = 500;
        }
        else
        {
            status = code.StartsWith("EXPORT-E422", StringComparison.Ordinal) ? (422) : (400);
        }

        return new ExportDiagnostic(code, status, "timing-safety-diag", target, error.Message);
    }

    /// <summary>
    /// Adds timing's derived files: a cycle-time JSON, a regenerated SVG chart when one is wanted,
    /// and the engineering HTML report when requested. cycleTime is written into the shared report
    /// before the HTML is rendered, so the page can use it. The result order is kept base files,
    /// SVG, cycle-time JSON, then HTML.
    /// </summary>
    internal static FSharpList<GeneratedFile> BuildTimingFiles(ExportSnapshot snapshot, JsonObject options, FSharpSet<string> requested, JsonObject report, FSharpList<GeneratedFile> files, ControlProjectIr ir, Unit unitVar)
    {
        JsonObject cycleTime;
        try
        {
            // The CPM result feeds scan quantization, both given empty string-to-double maps.
            // Either step may throw a cycle error. The filter below catches only those two codes,
            // so other ArgumentExceptions pass up to generateWithSeal's callers.
            cycleTime = CpmAndScanQuantizedTimingEngine.cycleTimeJson(CpmAndScanQuantizedTimingEngine.scanQuantizedCycleTime(ir, MapModule.Empty<string, double>(), SharedCpmEngine.calculateCpm(ir, MapModule.Empty<string, double>())));
        }
        catch (ArgumentException error) when (string.Equals(error.ParamName, "ENGINEERING_CPM_CYCLE") || string.Equals(error.ParamName, "ENGINEERING_CALL_CYCLE"))
        {
            // This is the fallback for cyclic graphs. The production analysis is used only if it
            // succeeds (Tag 0) and found delimited reset back edges; its JSON then also records
            // the schedule mode and the number of such edges. Otherwise the cycle-time JSON is
            // marked inconclusive with the error code and message.
            var production = CpmAndScanQuantizedTimingEngine.tryAnalyzeProductionCpm(ir, MapModule.Empty<string, double>(), true);
            if (production.Tag == 0 && !production.ResultValue.DelimitedResetBackEdges2.IsEmpty)
            {
                var analysis = production.ResultValue;
                var json = CpmAndScanQuantizedTimingEngine.cycleTimeJson(analysis.Quantized2);
                json["scheduleMode"] = JsonValue.Create(analysis.ScheduleMode2);
                json["delimitedResetBackEdgeCount"] = JsonValue.Create(analysis.DelimitedResetBackEdges2.Length);
                cycleTime = json;
            }
            else
            {
                cycleTime = CpmAndScanQuantizedTimingEngine.inconclusiveCycleTimeJson(ir, error.ParamName, error.Message);
            }
        }

        var cycleFile = GeneratedFiles.ofJson("artifact.timing.cycle_time.json", ExportProvenance.structural("JSON-PARSE-1"), cycleTime);
        report["cycleTime"] = cycleTime;
        // The SVG is built when it was requested under either target name or the emitter already
        // produced one, but only if the action option, which defaults to chart, equals chart.
        var svgRequested = SetModule.Exists(FuncConvert.FromFunc((string t) => string.Equals(t, "timing-svg") || string.Equals(t, "timing_iso7200.svg")), requested);
        var svgPresent = ListModule.Exists(FuncConvert.FromFunc((GeneratedFile file) => string.Equals(file.FileName, "timing_iso7200.svg")), files);
        FSharpList<GeneratedFile> svg;
        if ((svgPresent || svgRequested) && string.Equals(EngineeringCommon.getText(options, "action", "chart"), "chart"))
        {
            svg = ListModule.Singleton(textFile("timing_iso7200.svg", "image/svg+xml", TimingAndHandshakeEmitter.timingIso7200Svg(ir, options)));
        }
        else
        {
            svg = FSharpList<GeneratedFile>.Empty;
        }

        FSharpList<GeneratedFile> engHtml;
        if (requested.Contains("timing-report-html"))
        {
            engHtml = ListModule.Singleton(textFile("timing_engineering_report.html", "text/html;charset=utf-8", EngineeringReportsVisualEmitter.timingEngineeringHtml(ir, options, report, snapshot.SealDigest)));
        }
        else
        {
            engHtml = FSharpList<GeneratedFile>.Empty;
        }

        // An emitted SVG is dropped only when a new one was built, so the name appears once. If
        // none was built, the original stays.
        var kept = ListModule.Filter(FuncConvert.FromFunc((GeneratedFile file) => svg.IsEmpty || !string.Equals(file.FileName, "timing_iso7200.svg")), files);
        return ListModule.Append(kept, ListModule.Append(svg, ListModule.Append(ListModule.Singleton(cycleFile), engHtml)));
    }

    /// <summary>
    /// Appends each family's further files after the emitter's own; RunFamilyExport calls this only
    /// for READY exports. Optimizer and shadow always add a workbook. Safety always adds the FAT
    /// workbook, the FAT PDF and the sistema_srpcs draft CSV. Each of these three families adds an
    /// engineering PDF and HTML only when those targets were requested. Timing goes through
    /// BuildTimingFiles, and any other family gets its files back unchanged.
    /// </summary>
    internal static FSharpList<GeneratedFile> familyExtras(ExportSnapshot snapshot, string family, JsonObject options, FSharpSet<string> requested, JsonObject report, FSharpList<GeneratedFile> files)
    {
        var ir = snapshot.Ir;
        switch (family)
        {
            case "timing":
            {
                return BuildTimingFiles(snapshot, options, requested, report, files, ir, null);
            }
            case "optimizer":
            {
                byte[] pdf;
                FSharpList<GeneratedFile> engPdf;
                // Every PDF goes through provenanceFor, so a malformed one throws a structure
                // error. RunFamilyExport reports that as an internal failure and the file is not
                // returned.
                if (requested.Contains("optimizer-pdf"))
                {
                    pdf = EngineeringReportsVisualEmitter.optimizerEngineeringPdf(ir, options, report, snapshot.SealDigest);
                    engPdf = ListModule.Singleton(GeneratedFiles.ofBytes("artifact.optimizer.pdf", "application/pdf", provenanceFor("application/pdf", "artifact.optimizer.pdf", pdf), pdf));
                }
                else
                {
                    engPdf = FSharpList<GeneratedFile>.Empty;
                }

                var extra = engPdf;
                FSharpList<GeneratedFile> engHtml;
                if (requested.Contains("optimizer-report-html"))
                {
                    engHtml = ListModule.Singleton(textFile("optimizer_engineering_report.html", "text/html;charset=utf-8", EngineeringReportsVisualEmitter.optimizerEngineeringHtml(ir, options, report, snapshot.SealDigest)));
                }
                else
                {
                    engHtml = FSharpList<GeneratedFile>.Empty;
                }

                var extraHtml = engHtml;
                var xlsx = CycleTimeOptimizerEmitter.optimizerWorkbook(ir, report);
                return ListModule.Append(files, ListModule.Append(ListModule.Singleton(GeneratedFiles.ofBytes("artifact.optimizer.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", provenanceFor("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "artifact.optimizer.xlsx", xlsx), xlsx)), ListModule.Append(extra, extraHtml)));
            }
            case "safety":
            {
                FSharpList<GeneratedFile> engPdf;
                if (requested.Contains("safety-pdf"))
                {
                    var pdf = EngineeringReportsVisualEmitter.safetyEngineeringPdf(ir, options, report, snapshot.SealDigest);
                    engPdf = ListModule.Singleton(GeneratedFiles.ofBytes("artifact.safety.pdf", "application/pdf", provenanceFor("application/pdf", "artifact.safety.pdf", pdf), pdf));
                }
                else
                {
                    engPdf = FSharpList<GeneratedFile>.Empty;
                }

                var extra = engPdf;
                FSharpList<GeneratedFile> engHtml;
                if (requested.Contains("safety-report-html"))
                {
                    engHtml = ListModule.Singleton(textFile("safety_engineering_report.html", "text/html;charset=utf-8", EngineeringReportsVisualEmitter.safetyEngineeringHtml(ir, options, report, snapshot.SealDigest)));
                }
                else
                {
                    engHtml = FSharpList<GeneratedFile>.Empty;
                }

                var extraHtml = engHtml;
                var xlsx = SafetyFmeaAndFatEmitter.fatChecklistWorkbook(ir, report);
                var fatWorkbook = GeneratedFiles.ofBytes("artifact.fat_checklist.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", provenanceFor("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "artifact.fat_checklist.xlsx", xlsx), xlsx);
                var fatPdf = SafetyFmeaAndFatEmitter.fatChecklistPdfWithOptions(ir, report, options, snapshot.SealDigest);
                // The resulting order is the base files, FAT workbook, FAT PDF, CSV draft, then
                // the optional engineering PDF and HTML.
                return ListModule.Append(files, ListModule.Append(FSharpList<GeneratedFile>.Cons(fatWorkbook, FSharpList<GeneratedFile>.Cons(GeneratedFiles.ofBytes("artifact.fat_checklist.pdf", "application/pdf", provenanceFor("application/pdf", "artifact.fat_checklist.pdf", fatPdf), fatPdf), ListModule.Singleton(textFile("artifact.sistema_srpcs_draft.csv", "text/csv;charset=utf-8", SafetyFmeaAndFatEmitter.sistemaDraftCsv(ir, report))))), ListModule.Append(extra, extraHtml)));
            }
            case "shadow":
            {
                FSharpList<GeneratedFile> engPdf;
                if (requested.Contains("shadow-pdf"))
                {
                    var pdf = EngineeringReportsVisualEmitter.shadowEngineeringPdf(ir, options, report, snapshot.SealDigest);
                    engPdf = ListModule.Singleton(GeneratedFiles.ofBytes("artifact.shadow.pdf", "application/pdf", provenanceFor("application/pdf", "artifact.shadow.pdf", pdf), pdf));
                }
                else
                {
                    engPdf = FSharpList<GeneratedFile>.Empty;
                }

                var extra = engPdf;
                FSharpList<GeneratedFile> engHtml;
                if (requested.Contains("shadow-report-html"))
                {
                    engHtml = ListModule.Singleton(textFile("shadow_engineering_report.html", "text/html;charset=utf-8", EngineeringReportsVisualEmitter.shadowEngineeringHtml(ir, options, report, snapshot.SealDigest)));
                }
                else
                {
                    engHtml = FSharpList<GeneratedFile>.Empty;
                }

                var extraHtml = engHtml;
                var xlsx = ShadowDurationDiagnosticsEmitter.shadowWorkbookForIr(ir, report);
                return ListModule.Append(files, ListModule.Append(ListModule.Singleton(GeneratedFiles.ofBytes("artifact.shadow.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", provenanceFor("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "artifact.shadow.xlsx", xlsx), xlsx)), ListModule.Append(extra, extraHtml)));
            }
            default:
            {
                return files;
            }
        }
    }

    /// <summary>
    /// Ordinal membership test that generateFamily uses against reportFamilies; an empty list gives
    /// false.
    /// </summary>
    internal static bool ListContainsFamily<T>(string family, T context, FSharpList<string> values)
    {
        while (!values.IsEmpty)
        {
            if (string.Equals(family, values.Head))
            {
                return true;
            }

            values = values.Tail;
        }

        return false;
    }

    /// <summary>
    /// Produces one family's result. withProvenance first adds the snapshot's request hash, source
    /// commit and build commit to the options. For families other than timing, PDF presentation
    /// keys are then removed before the emitter sees the options, but familyExtras still gets the
    /// full options. Exceptions of the two caught types become a single diagnostic instead of
    /// escaping.
    /// </summary>
    internal static FSharpResult<FamilyResult, FSharpList<ExportDiagnostic>> RunFamilyExport(ExportSnapshot snapshot, string family, JsonObject familyOptions, FSharpSet<string> requested, Unit unitVar)
    {
        var options = ExportOptionsValidator.withProvenance(familyOptions, snapshot.ExactRequestSha256, snapshot.SourceCommitSha, snapshot.BuildCommit);
        var emitterOptions = string.Equals(family, "timing") ? options : EngineeringReportsVisualEmitter.stripPdfPresentationKeys(options);
        try
        {
            // paper_size is checked only for families other than timing. It is trimmed and
            // upper-cased first, so " a4 " passes, while "Letter" fails with ENGINEERING_PAPER.
            if (!string.Equals(family, "timing") && options.ContainsKey("paper_size"))
            {
                var paper = EngineeringCommon.getText(options, "paper_size", "A3").Trim().ToUpperInvariant();
                EngineeringCommon.require(string.Equals(paper, "A4") || string.Equals(paper, "A3"), "ENGINEERING_PAPER", "paper_size must be A4 or A3.");
            }

            var export = generateWithSeal(snapshot.Ir, family, emitterOptions, snapshot.SealDigest);
            // Any report status other than INCONCLUSIVE, including a missing one, counts as READY.
            var status = string.Equals(EngineeringCommon.getText(export.Report, "status", ""), "INCONCLUSIVE") ? "INCONCLUSIVE" : "READY";
            var baseFiles = ListModule.Map(FuncConvert.FromFunc((EngineeringArtifact artifact) => toGeneratedFile(artifact)), export.Artifacts);
            FSharpList<GeneratedFile> files;
            if (string.Equals(status, "READY"))
            {
                files = familyExtras(snapshot, family, options, requested, export.Report, baseFiles);
            }
            else if (string.Equals(family, "timing") && requested.Contains("timing-report-html"))
            {
                // Inconclusive exports skip all extras. Only timing may still add its requested
                // HTML report, which is then built from the inconclusive report.
                files = ListModule.Append(baseFiles, ListModule.Singleton(textFile("timing_engineering_report.html", "text/html;charset=utf-8", EngineeringReportsVisualEmitter.timingEngineeringHtml(snapshot.Ir, options, export.Report, snapshot.SealDigest))));
            }
            else
            {
                files = baseFiles;
            }

            FSharpList<GeneratedFile> packaged;
            // A zip is added when the family's own -zip target is in the request, e.g. timing-zip.
            // It packs only the files gathered before it, so the archive never contains itself.
            if (requested.Contains(family + "-zip"))
            {
                packaged = ListModule.Append(files, ListModule.Singleton(DeterministicArchiveWriter.buildFromGeneratedFiles("timing-safety-diag", zipFileName(family), files)));
            }
            else
            {
                packaged = files;
            }

            return FSharpResult<FamilyResult, FSharpList<ExportDiagnostic>>.NewOk(new FamilyResult(family, status, export.Report, packaged));
        }
        catch (ArgumentException error)
        {
            return FSharpResult<FamilyResult, FSharpList<ExportDiagnostic>>.NewError(ListModule.Singleton(diagnosticOf(family, error)));
        }
        catch (InvalidOperationException error)
        {
            return FSharpResult<FamilyResult, FSharpList<ExportDiagnostic>>.NewError(ListModule.Singleton(ExportDiagnostics.internalFailure("timing-safety-diag", family, error.Message)));
        }
    }

    /// <summary>
    /// Public entry for one family. A name outside reportFamilies gets an unsupported diagnostic
    /// before any work runs.
    /// </summary>
    public static FSharpResult<FamilyResult, FSharpList<ExportDiagnostic>> generateFamily(ExportSnapshot snapshot, string family, JsonObject familyOptions, FSharpSet<string> requested)
    {
        var check = family;
        if (!ListContainsFamily(check, check, reportFamilies))
        {
            return FSharpResult<FamilyResult, FSharpList<ExportDiagnostic>>.NewError(ListModule.Singleton(ExportDiagnostics.unsupported("timing-safety-diag", family, $"Unknown report family '{family}'; timing-safety-diag accepts: {StringModule.Concat(", ", reportFamilies)}.")));
        }

        return RunFamilyExport(snapshot, family, familyOptions, requested, null);
    }

    /// <summary>
    /// Combines the family results into one output. The overall status is INCONCLUSIVE if any
    /// family is, otherwise READY. reports maps each family name to its report object, and the
    /// manifest holds one entry per file in the order given.
    /// </summary>
    internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> AssembleOutput(FSharpList<FamilyResult> outputs, FSharpList<GeneratedFile> files, Unit unitVar)
    {
        var status = ListModule.Exists(FuncConvert.FromFunc((FamilyResult result) => string.Equals(result.StatusText, "INCONCLUSIVE", StringComparison.Ordinal)), outputs) ? ("INCONCLUSIVE") : ("READY");
        var reports = new JsonObject();
        var remaining = outputs;
        while (!remaining.IsEmpty)
        {
            var result = remaining.Head;
            reports[result.FamilyName] = result.ReportJson;
            remaining = remaining.Tail;
        }

        // The combined report's fields, in order: schema, familyId, serviceCodes, status,
        // families, reports, manifest, then fixed offlineValidation, vendorIdeImport and
        // physicalAcceptance markers.
        var report = EngineeringCommon.CreateJsonObject(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("schema", JsonValue.Create("melronor-engineering-reports/1")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("familyId", JsonValue.Create("timing-safety-diag")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("serviceCodes", EngineeringCommon.array(SeqModule.Map(FuncConvert.FromFunc((string value) => (JsonNode)JsonValue.Create(value)), serviceCodes))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("status", JsonValue.Create(status)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("families", EngineeringCommon.array(SeqModule.Map(FuncConvert.FromFunc((FamilyResult result) => (JsonNode)JsonValue.Create(result.FamilyName)), outputs))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("reports", reports), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("manifest", EngineeringCommon.array(SeqModule.Map(FuncConvert.FromFunc((GeneratedFile file) => (JsonNode)GeneratedFiles.manifestEntry("timing-safety-diag", file)), files))), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("offlineValidation", JsonValue.Create("PER_FILE")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("vendorIdeImport", JsonValue.Create("NOT_RUN")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("physicalAcceptance", JsonValue.Create("NOT_RUN")), FSharpList<Tuple<string, JsonNode>>.Empty)))))))))));
        return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewOk(new ExportFamilyOutput("timing-safety-diag", serviceCodes, status, FSharpOption<JsonObject>.Some(report), files));
    }

    /// <summary>
    /// Runs every family that at least one normalized target maps to, in reportFamilies order, so
    /// several targets of one family still run it only once. Each family reads its options from the
    /// property named after it, falling back to an empty object when that property is missing or
    /// not an object. Every family sees the whole target set.
    /// </summary>
    internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> GenerateFromTargets(ExportSnapshot snapshot, JsonObject validatedOptions, FSharpSet<string> normalized, Unit unitVar)
    {
        if (normalized.IsEmpty)
        {
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.Singleton(ExportDiagnostics.invalidOptions("timing-safety-diag", "targets", "At least one target is required.")));
        }

        var families = ListModule.Filter(FuncConvert.FromFunc((string family) => SetModule.Exists(FuncConvert.FromFunc((string t) => LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tryFamily(t), FSharpOption<string>.Some(family))), normalized)), reportFamilies);
        var options = validatedOptions ?? new JsonObject();
        var generated = ListModule.Map(FuncConvert.FromFunc((string family) => generateFamily(snapshot, family, (options[family] as JsonObject) ?? new JsonObject(), normalized)), families);
        // All families are generated before failures are checked. If any failed, the diagnostics
        // of every failed family are returned together and the successful results are discarded.
        var failures = ListModule.Collect(FuncConvert.FromFunc((FSharpResult<FamilyResult, FSharpList<ExportDiagnostic>> outcome) => (outcome.Tag == 1) ? (outcome.ErrorValue) : (FSharpList<ExportDiagnostic>.Empty)), generated);
        if (!failures.IsEmpty)
        {
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(failures);
        }

        var results = ListModule.Choose(FuncConvert.FromFunc((FSharpResult<FamilyResult, FSharpList<ExportDiagnostic>> outcome) => (outcome.Tag == 1) ? (null) : (FSharpOption<FamilyResult>.Some(outcome.ResultValue))), generated);
        var files = ListModule.Collect(FuncConvert.FromFunc((FamilyResult result) => result.FileList), results);
        // Files from all families are grouped by RelativePath. Any path seen more than once fails
        // the whole export with an internal-failure diagnostic that names the paths.
        var duplicates = ListModule.Map(FuncConvert.FromFunc((Tuple<string, FSharpList<GeneratedFile>> group) => group.Item1), ListModule.Filter(FuncConvert.FromFunc((Tuple<string, FSharpList<GeneratedFile>> group) => group.Item2.Length > 1), ListModule.GroupBy(FuncConvert.FromFunc((GeneratedFile file) => file.RelativePath), files)));
        if (!duplicates.IsEmpty)
        {
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.Singleton(ExportDiagnostics.internalFailure("timing-safety-diag", "files", "Duplicate generated paths: " + StringModule.Concat(", ", duplicates))));
        }

        return AssembleOutput(results, files, null);
    }

    /// <summary>
    /// Public entry point. Targets are normalized first. Each one that tryFamily cannot map gets
    /// its own unsupported diagnostic, which lists supportedTargets, before any generation starts.
    /// </summary>
    public static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generate(ExportSnapshot snapshot, FSharpSet<string> targets, JsonObject validatedOptions)
    {
        var normalized = SetModule.Map(FuncConvert.FromFunc((string value) => normalizeTarget(value)), targets);
        var unknown = SetModule.ToList(SetModule.Filter(FuncConvert.FromFunc((string t) => tryFamily(t) is null), normalized));
        if (!unknown.IsEmpty)
        {
            var accepted = StringModule.Concat(", ", SetModule.ToList(supportedTargets));
            return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(ListModule.Map(FuncConvert.FromFunc((string t) => ExportDiagnostics.unsupported("timing-safety-diag", t, $"Unknown target '{t}'; timing-safety-diag accepts: {accepted}.")), unknown));
        }

        return GenerateFromTargets(snapshot, validatedOptions, normalized, null);
    }

    /// <summary>
    /// The provider instance, read from the shared option tables.
    /// </summary>
    public static IExportProvider provider => CycleTimeReport.ExportOptionTables.Provider;
}
