/*
 * Builds, once and in a fixed order, the immutable F# lists, sets and maps that describe the
 * export service codes, report kinds, kind aliases, output formats and the option specs accepted
 * for each report kind. A few small helpers wrap C# arrays into F# lists and build
 * `ExportOptionsValidator.OptionSpec` values from a key, an option kind and a description. Option
 * kinds are a string restricted to listed values, free text, a real range, an ISO date, an object
 * or an array. The static constructor builds four (kind, specs) tuples, each ending with
 * `TimingSafetyDiagExportProvider.pdfTitleSpecs`, and collects them into `OptionsByKind`. It
 * creates the provider instance last.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.TimingSafetyDiag;

namespace CycleTimeReport {

// Options are validated by the package against the declared Value contract:
// unknown keys (typos) and wrongly typed values are rejected with a visible
// error instead of being silently ignored.
internal static class ExportOptionTables {
    internal static readonly FSharpList<string> ServiceCodes;
    internal static readonly FSharpList<string> ReportKinds;
    /// <summary>
    /// Pairs each canonical kind with every name that stands for it, the canonical name included;
    /// the four entries follow the order of `ReportKinds`.
    /// </summary>
    internal static readonly FSharpList<Tuple<string, FSharpList<string>>> KindAliases;
    /// <summary>
    /// Built as an `FSharpSet`, so duplicate names from the source collapse into one entry and
    /// lookups are by ordinal string comparison.
    /// </summary>
    internal static readonly FSharpSet<string> ExcludedNames;
    internal static readonly FSharpList<string> KindAliasList;
    internal static readonly FSharpSet<string> ExcludedKeys;
    internal static readonly FSharpList<string> ReportFormats;
    internal static readonly FSharpList<ExportOptionsValidator.OptionSpec> TitleBlockOptions;
    internal static readonly FSharpList<string> PaperSizes;
    internal static readonly FSharpList<string> Languages;
    /// <summary>
    /// Keyed by kind name; each value is that kind's own option specs followed by the shared PDF
    /// title specs.
    /// </summary>
    internal static readonly FSharpMap<string, FSharpList<ExportOptionsValidator.OptionSpec>> OptionsByKind;
    internal static readonly FSharpList<string> ActionModes;
    internal static readonly FSharpList<string> LayoutModes;
    internal static readonly FSharpList<string> ScenarioPresets;
    internal static readonly FSharpList<string> RvelteriaModes;
    internal static readonly IExportProvider Provider;

    /// <summary>
    /// Keeps argument order; a call with no arguments yields the empty F# list.
    /// </summary>
    private static FSharpList<string> Strings(params string[] items) => ListModule.OfArray(items);

    private static FSharpList<ExportOptionsValidator.OptionSpec> Specs(params ExportOptionsValidator.OptionSpec[] items) =>
        ListModule.OfArray(items);

    /// <summary>
    /// The boolean constructor argument is fixed at false for every spec built through this helper,
    /// so a spec that needs it set must call the `OptionSpec` constructor directly.
    /// </summary>
    private static ExportOptionsValidator.OptionSpec Spec(string key, ExportOptionsValidator.OptionKind kind, string description) =>
        new ExportOptionsValidator.OptionSpec(key, kind, false, description);

    /// <summary>
    /// Differs from `FreeText` only in passing `Some(values)` rather than `None` as the `KString`
    /// payload.
    /// </summary>
    private static ExportOptionsValidator.OptionKind Choice(FSharpList<string> values) =>
        ExportOptionsValidator.OptionKind.NewKString(FSharpOption<FSharpList<string>>.Some(values));

    private static ExportOptionsValidator.OptionKind FreeText() =>
        ExportOptionsValidator.OptionKind.NewKString(FSharpOption<FSharpList<string>>.None);

    /// <summary>
    /// Arguments go in min, max order, for example `Real(0.0, 1e12)` for the millisecond options
    /// and `Real(0.01, 1.0)` for `preFaultRatio`.
    /// </summary>
    private static ExportOptionsValidator.OptionKind Real(double min, double max) =>
        ExportOptionsValidator.OptionKind.NewKReal(min, max);

    /// <summary>
    /// Runs once, before the first access to any field; if any step throws, the runtime raises
    /// `TypeInitializationException` and every later access to this class fails the same way.
    /// </summary>
    static ExportOptionTables() {
        ServiceCodes = Strings("SVC-14-TIMING", "SVC-15-OPTIMIZER", "SVC-17-SAFETY", "SVC-18-SHADOW", "SVC-21-HANDSHAKE");
        ReportKinds = Strings("timing", "optimizer", "safety", "shadow");
        // Two service codes resolve to `timing` here: both `svc-14` and `svc-21` are listed under
        // it, while 15, 17 and 18 each map to one other kind.
        KindAliases = ListModule.OfArray(new[] {
            Tuple.Create("timing", Strings("timing", "timing-html", "timing-report-html", "timing-pdf", "timing-svg",
                "timing-zip", "handshake", "svc-14", "svc-21", "svc-14-timing", "svc-21-handshake", "timing_iso7200.svg")),
            Tuple.Create("optimizer", Strings("optimizer", "optimize", "optimizer-html", "optimizer-report-html",
                "optimizer-pdf", "optimizer-xlsx", "optimizer-zip", "svc-15", "svc-15-optimizer")),
            Tuple.Create("safety", Strings("safety", "safety-html", "safety-report-html", "safety-pdf", "safety-zip",
                "fmea", "fat", "fat-xlsx", "fat-pdf", "sistema-csv", "svc-17", "svc-17-safety")),
            Tuple.Create("shadow", Strings("shadow", "shadow-html", "shadow-report-html", "shadow-pdf", "shadow-xlsx",
                "shadow-zip", "svc-18", "svc-18-shadow"))
        });
        // `ListModule.Collect` applies the selector to each element of the provider's alias table
        // and concatenates the resulting lists in source order.
        KindAliasList = ListModule.Collect(TimingSafetyDiagExportProvider.AliasTargetsSelector.Instance,
                                           TimingSafetyDiagExportProvider.aliases);
        ExcludedNames = new FSharpSet<string>(TimingSafetyDiagExportProvider.RejectedTargets);
        // These are 22 names: five timing, five optimizer, seven safety and five shadow. Each also
        // appears in exactly one `KindAliases` entry, so a format name also resolves to its report
        // kind.
        ReportFormats = Strings(
            "timing-html", "timing-report-html", "timing-pdf", "timing-svg", "timing-zip",
            "optimizer-html", "optimizer-report-html", "optimizer-pdf", "optimizer-xlsx", "optimizer-zip",
            "safety-html", "safety-report-html", "safety-pdf", "safety-zip", "fat-xlsx", "fat-pdf", "sistema-csv",
            "shadow-html", "shadow-report-html", "shadow-pdf", "shadow-xlsx", "shadow-zip");
        ExcludedKeys = new FSharpSet<string>(TimingSafetyDiagExportProvider.ReservedTargets);
        PaperSizes = Strings("A4", "A3");

        // The title block specs below are built from free text, except `paper_size`, which is a
        // choice, and `issue_date`, which is a date.
        var paperSize = Spec("paper_size", Choice(TimingSafetyDiagExportProvider.PdfTitleKeys), "PDF sheet size (landscape)");
        var drawingNo = Spec("drawing_no", FreeText(), "title block drawing number");
        var revision = Spec("revision", FreeText(), "title block revision");
        var owner = Spec("owner", FreeText(), "title block owner");
        var title = Spec("title", FreeText(), "title block drawing title");
        var drawnBy = Spec("drawn_by", FreeText(), "title block drawn by");
        var checkedBy = Spec("checked_by", FreeText(), "title block checked by");
        var approvedBy = Spec("approved_by", FreeText(), "title block approved by");
        // `KIsoDate` makes the date a caller-supplied value, so the same options always give the
        // same title block.
        var issueDate = Spec("issue_date", ExportOptionsValidator.OptionKind.KIsoDate,
                             "title block issue date YYYY-MM-DD (never read from a clock)");
        Languages = Strings("ko", "en", "de", "ja");
        // Ten specs in all: the nine title block fields above, then `language`.
        TitleBlockOptions = Specs(paperSize, drawingNo, revision, owner, title, drawnBy, checkedBy, approvedBy, issueDate,
            Spec("language", Choice(TimingSafetyDiagExportProvider.ExtraFamilyNames), "PDF language (ko, en, de, ja; default ko)"));

        string timingKind = "timing";
        ActionModes = Strings("list", "chart");
        var action = Spec("action", Choice(TimingSafetyDiagExportProvider.SecondaryTargets),
                          "list the handshake segments or render charts (default chart)");
        // Per its description, `segment_id` defaults to ALL but becomes mandatory once
        // `fault_code` is given; this spec only declares it as free text.
        var segmentId = Spec("segment_id", FreeText(), "segment to render; ALL by default, required with a fault_code");
        var faultCode = Spec("fault_code", Choice(TimingAndHandshakeEmitter.faultCodes),
                             "DS2-HS01..06 derived fault scenario, NONE by default");
        var format = Spec("format", Choice(TimingAndHandshakeEmitter.timingFormats), "artifact subset (default all)");
        LayoutModes = Strings("auto", "compact", "legacy");
        // `ListModule.Append` keeps the timing-specific keys first and the shared PDF title specs
        // after them.
        var timing = Tuple.Create(timingKind, ListModule.Append(
            Specs(action, segmentId, faultCode, format,
                Spec("layout_mode", Choice(TimingSafetyDiagExportProvider.TertiaryTargets),
                     "PDF sheet packing mode (auto packs >24 segments with Master Overview; compact forces Overview + packing)")),
            TimingSafetyDiagExportProvider.pdfTitleSpecs));

        // All four numeric optimizer options share the range 0 to 1e12 ms. Their descriptions set
        // pairing rules between them: `availableTimeMs` goes with `demand`, and `taktMs` must not
        // conflict with them.
        var optimizer = Tuple.Create("optimizer", ListModule.Append(
            Specs(
                Spec("targetCtMs", Real(0.0, 1e12), "cycle time goal in ms (positive)"),
                Spec("taktMs", Real(0.0, 1e12), "takt in ms (positive); conflicts with availableTimeMs/demand are rejected"),
                Spec("availableTimeMs", Real(0.0, 1e12), "available time in ms; paired with demand"),
                Spec("demand", Real(0.0, 1e12), "units demanded in the available time; paired with availableTimeMs"),
                Spec("durationBounds", ExportOptionsValidator.OptionKind.KObject,
                     "{workId: {minMs, maxMs?}} explicit physical bounds; reductions need minMs"),
                Spec("candidateDurations", ExportOptionsValidator.OptionKind.KArray,
                     "[{id, durations: {workId: ms}}] explicit candidates (max 200)"),
                Spec("observations", ExportOptionsValidator.OptionKind.KArray,
                     "[{workId, workingMs, setupMs, waitingMs, blockedMs, failedMs, pausedMs, longestActiveMs}] supplied six-state windows")),
            TimingSafetyDiagExportProvider.pdfTitleSpecs));

        // Safety adds a single own key, `verificationEvidence`, before the shared PDF title specs.
        var safety = Tuple.Create("safety", ListModule.Append(
            Specs(
                Spec("verificationEvidence", ExportOptionsValidator.OptionKind.KArray,
                     "[{sourceHash, sourceSha, buildCommit, workId, testId, status, method, evidenceUri}] source-bound test receipts")),
            TimingSafetyDiagExportProvider.pdfTitleSpecs));

        string shadowKind = "shadow";
        // The key `observations` also exists in the optimizer list with a different record shape;
        // since each kind has its own spec list, the kind decides which shape applies.
        var observations = Spec("observations", ExportOptionsValidator.OptionKind.KArray,
            "[{workId, cycle, durationMs, faultCode?, tokenId?, carrierId?, lotId?, timeBucket?, regime?, offDelayMs?, moveMs?, sensorSkewMs?, chatterCount?, microStopRetry?, sourceHash?, sourceSha?, buildCommit?, evidenceUri?}] measured histories");
        var qualityOutcomes = Spec("qualityOutcomes", ExportOptionsValidator.OptionKind.KArray,
            "[{inspectionId?, cycle?, tokenId?, carrierId?, lotId?, timeBucket?, regime?, characteristic?, stage?, verdict, measuredValue?, targetValue?, lsl?, usl?, spcZScore?, spcCpk?, spcRuleViolation?, defectCode?, sourceHash?, sourceSha?, buildCommit?, evidenceUri?}] quality & SPC outcomes");
        var qualityRule = Spec("qualityRule", ExportOptionsValidator.OptionKind.KObject,
            "{gaugeWorkId, characteristic?, stage?, targetValue?, lsl?, usl?, sigma?, spcWarnZ?, defectCodeLow?, defectCodeHigh?, excludeGaugeFromCulprits?} auto-derive SPC/quality outcomes from an inline gauge Work duration");
        ScenarioPresets = Strings("xg5000_st4_duration_quality", "auto_st4_gauge", "demokit_st4");
        var scenarioPreset = Spec("scenarioPreset", Choice(TimingSafetyDiagExportProvider.LegacyTargets),
                                  "built-in Demo Kit ST4 duration-as-quality scenario preset");
        var genealogyJoins = Spec("genealogyJoins", ExportOptionsValidator.OptionKind.KArray,
                                  "[{parentTokenId, childTokenId, componentRole?, joinWorkId}] sub-assembly genealogy joins");
        RvelteriaModes = Strings("AUTO", "DURATION_ONLY", "FOUR_PHASE_EDGES");
        // Per the `fixture` description, a synthetic fixture and measured `observations` are
        // mutually exclusive for the shadow kind.
        var shadow = Tuple.Create(shadowKind, ListModule.Append(
            Specs(observations, qualityOutcomes, qualityRule, scenarioPreset, genealogyJoins,
                Spec("rvelteriaMode", Choice(TimingSafetyDiagExportProvider.DeprecatedTargets),
                     "soft-Omega rvelteria profile (default AUTO)"),
                Spec("fixture", ExportOptionsValidator.OptionKind.KObject,
                     "{drift_factor, fault_code, cycles, include_dpp?} explicit synthetic fixture; cannot be mixed with observations"),
                Spec("driftThreshold", Real(0.0, 1.0), "drift fraction threshold (default 0.15)"),
                Spec("preFaultRatio", Real(0.01, 1.0),
                     "pre-fault threshold as a fraction of the resolved watchdog (default 0.85)")),
            TimingSafetyDiagExportProvider.pdfTitleSpecs));

        // The four kind names are distinct, so each tuple becomes its own map entry.
        OptionsByKind = MapModule.OfList(ListModule.OfArray(new[] { timing, optimizer, safety, shadow }));
        // Created after every table is assigned, so the provider is not built until all tables
        // exist.
        Provider = new TimingSafetyDiagExportProvider.TimingSafetyDiagProvider();
    }
}

} // namespace CycleTimeReport
