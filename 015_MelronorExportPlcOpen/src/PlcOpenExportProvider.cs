/*
 * Turns a project snapshot, a set of requested targets and validated options into the PLC export
 * package: a list of generated files plus a JSON summary. generate rejects empty or unknown
 * targets first, then GenerateOutput runs the steps in order. It reads Settings, refuses address
 * collisions, and takes ST and TC6 XML from the canonical compile or from the closed-profile
 * generators. It then verifies the XML bytes and the source map, optionally segments POUs, and
 * assembles the summary. Refusals inside the pipeline are thrown as ExportFailure and turned into
 * a single-diagnostic Error by one catch block. Small FSharpFunc subclasses supply the per-element
 * functions handed to F# list and set operations.
 */
#pragma warning disable 1204

namespace Melronor.Export.PlcOpen;

using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Export.Abstractions;
using PL = PlcOpenStEmitter;
using FamilyProviderContract = Melronor.Export.Abstractions.IExportProvider;
using ExportDiagnosticContract = Melronor.Export.Abstractions.ExportDiagnostic;
using ExportJson = System.Text.Json.Nodes.JsonNode;
using ExportJsonObject = System.Text.Json.Nodes.JsonObject;
using System.Globalization;
using Itc = Melronor.Export.Abstractions.EngineeringCommon;
using Pou = PlcOpenPouSegmenter;
using Tc6 = PlcOpenTc6XmlEmitter;
using TypedPlc = Melronor.Codegen.TypedPlcIr;
using Sym = PlcOpenSymbolTable;

/// <summary>
/// Family entry point (<c>melronor.plcOpen</c>). The 5-zone program + plcopen xml generators live in
/// modular sibling modules and are invoked here through <c>Melronor.Codegen.CodegenEngine</c>, the
/// sanctioned facade. Every export also passes the committed service-owned PLC gates: source-mapped
/// TC6 evidence, canonical PLC semantics, bounded segmentation, and an explicitly NOT_RUN physical-import
/// boundary. The provider sets <c>"READY"</c> and fills <c>generatedDocuments</c>.
/// </summary>
public static partial class PlcOpenExportProvider
{
  /// <summary>
  /// These lists are read from the shared PlcOpenDefaults on every access.
  /// </summary>
  public static FSharpList<string> serviceCodes => global::ExportConstants.PlcOpenDefaults.TargetModels;

  /// <summary>
  /// Drives both the unknown-target check in generate and the "supported:" text of its refusal
  /// messages.
  /// </summary>
  public static FSharpSet<string> supportedTargets => global::ExportConstants.PlcOpenDefaults.AllowedFormats;

  internal static FSharpList<string> extraServiceCodes => global::ExportConstants.PlcOpenDefaults.OutputFileNames;

  public static FSharpSet<string> supportedSingleFormats => global::ExportConstants.PlcOpenDefaults.AllowedTextFormats;

  internal static FSharpList<string> singleFormatList => global::ExportConstants.PlcOpenDefaults.TextFormats;

  /// <summary>
  /// Passed to ExportOptionsValidator.validate by DefaultProvider, so these specs decide which
  /// option keys reach settingsOf.
  /// </summary>
  public static FSharpList<ExportOptionsValidator.OptionSpec> optionSpecs => global::ExportConstants.PlcOpenDefaults.ExportOptionSpecs;

  /// <summary>
  /// Used by readInt so number parsing does not depend on the current thread culture.
  /// </summary>
  internal static CultureInfo InvariantCulture => global::ExportConstants.PlcOpenDefaults.Culture;

  /// <summary>
  /// Encodes the chosen TC6 XML once. The resulting bytes are what gets verified, analysed,
  /// segmented and written, so the checked document is the one shipped. GetBytes adds no preamble.
  /// </summary>
  internal static System.Text.UTF8Encoding Utf8Text => global::ExportConstants.PlcOpenDefaults.Utf8NoBom;

  // -------- options --------

  [Serializable]
  public sealed class Settings
  {
    /// <summary>
    /// The constructor is the only place shown that assigns these fields, so a Settings built by
    /// settingsOf stays fixed for one export.
    /// </summary>
    internal string segmentationMode;
    /// <summary>
    /// Filled from the option key "maxRungsPerPou"; it becomes the network limit in
    /// Pou.SegmentationPolicy.
    /// </summary>
    internal int maxNetworks;
    /// <summary>
    /// Filled from the option key "maxYPerPou"; it becomes the second limit in
    /// Pou.SegmentationPolicy.
    /// </summary>
    internal int maxYSpan;
    internal bool strictCanonicalFlag;
    internal bool traceEnabled;

    public Settings(string segmentation, int maxNetworksPerPou, int maxYSpanPerPou, bool strictCanonical, bool traceComments)
    {
      segmentationMode = segmentation;
      maxNetworks = maxNetworksPerPou;
      maxYSpan = maxYSpanPerPou;
      strictCanonicalFlag = strictCanonical;
      traceEnabled = traceComments;
    }

    public string Segmentation => segmentationMode;
    public int MaxNetworksPerPou => maxNetworks;
    public int MaxYSpanPerPou => maxYSpan;
    public bool StrictCanonical => strictCanonicalFlag;
    public bool TraceComments => traceEnabled;
  }

  /// <summary>Validated options; absent optional fields take the declared defaults.</summary>
  public static Settings settingsOf(ExportJsonObject? options)
  {
    // A null options object is treated as empty, so every field takes its default: "auto", 200,
    // 28000, false, true.
    var o = options ?? new ExportJsonObject();
    // Example: {"segmentation":"Manual","maxRungsPerPou":50} yields Settings("manual", 50, 28000,
    // false, true).
    return new Settings(
      readText(o, "segmentation", "auto"),
      readInt(o, "maxRungsPerPou", 200),
      readInt(o, "maxYPerPou", 28000),
      readBool(o, "strictCanonical", false),
      readBool(o, "traceComments", true));
  }

  internal static int readInt(ExportJsonObject options, string key, int fallback)
  {
    // Only JSON numbers are accepted; the string "50" falls back. The raw JSON text is parsed as
    // decimal with Float style, so 1e2 gives 100 and 12.9 is cast to 12, truncated toward zero. A
    // value beyond decimal range fails TryParse and falls back. A value within decimal but outside
    // int range, such as 3e10, makes the cast throw OverflowException, which GenerateOutput's
    // catch turns into an internal failure.
    if (options[key] is { } n && n.GetValueKind() == System.Text.Json.JsonValueKind.Number
        && decimal.TryParse(n.ToJsonString(), NumberStyles.Float, InvariantCulture, out var d))
      return (int)d;
    return fallback;
  }

  /// <summary>
  /// Only the JSON literals true and false count; "true" as a string, 1, or a JSON null (which the
  /// indexer returns as C# null) give the fallback.
  /// </summary>
  internal static bool readBool(ExportJsonObject options, string key, bool fallback) =>
    options[key] is { } n
      ? n.GetValueKind() == System.Text.Json.JsonValueKind.True ? true
        : n.GetValueKind() == System.Text.Json.JsonValueKind.False ? false : fallback
      : fallback;

  /// <summary>
  /// Strings are lowercased invariantly, so "AUTO" later matches the "auto" check that enables
  /// segmented rendering. Non-string values give the fallback, which is returned unchanged.
  /// </summary>
  internal static string readText(ExportJsonObject options, string key, string fallback) =>
    options[key] is { } n && n.GetValueKind() == System.Text.Json.JsonValueKind.String
      ? n.GetValue<string>().ToLowerInvariant() : fallback;

  /// <summary>
  /// A null string becomes an empty JSON string, so summary fields such as project or hashes are
  /// written as "" rather than JSON null.
  /// </summary>
  internal static ExportJson text(string? value) => System.Text.Json.Nodes.JsonValue.Create(value ?? "")!;
  internal static ExportJson number(int value) => System.Text.Json.Nodes.JsonValue.Create(value)!;

  /// <summary>
  /// Builds a JSON array with one string node per list element, in list order, via
  /// TextNodeConverter.
  /// </summary>
  internal static ExportJson strings(FSharpList<string> values) =>
    Itc.array(ListModule.Map(TextNodeConverter.Instance, values));

  /// <summary>
  /// Field order in the array is the order in the resulting object. The ! only silences
  /// nullability, so a null value, such as "segmented" when nothing was segmented, is still passed
  /// on.
  /// </summary>
  private static ExportJsonObject obj(params (string Name, ExportJson? Value)[] fields) =>
    Itc.CreateJsonObject(ListModule.OfArray(Array.ConvertAll(fields, f => new Tuple<string, ExportJson>(f.Name, f.Value!))));

  // -------- lossless IR sidecar --------

  public static ExportJsonObject buildIrRoundtripJson() => obj(
    ("gate", text("G-IR-ROUNDTRIP")),
    ("status", text("NOT_RUN")),
    ("applicability", text("applicable")),
    ("claimsLosslessSdfReconstruction", System.Text.Json.Nodes.JsonValue.Create(false)!),
    ("lostItems", strings(FSharpList<string>.Cons(
      "originalUnicodeSourceIdentifiers (mapped in plc_source_map.json only)",
      FSharpList<string>.Cons(
        "apiAndProductTypeDeclarations",
        FSharpList<string>.Cons(
          "systemHierarchyAndActivePassiveRoles",
          FSharpList<string>.Cons(
            "twin3dKinematicsAndSceneBindings",
            FSharpList<string>.Cons(
              "aasSubmodelSemanticsAndUserAnnotations",
              FSharpList<string>.Cons("nonExecutableEngineeringMetadata", FSharpList<string>.Empty)))))))));

  // -------- the facade (pure: SDF + validated options → exact file set) --------

  /// <summary>
  /// The canonical compile diagnostics as a detached JSON array; an empty array when the compile
  /// result carries none.
  /// </summary>
  internal static ExportJson compileDiagnostics(ExportJsonObject compiled)
  {
    // The array is deep-cloned because a JsonNode can have only one parent. The original still
    // belongs to the compile result and could not be attached into the summary.
    var diagnostics = compiled["diagnostics"] as System.Text.Json.Nodes.JsonArray;
    return diagnostics is null
      ? (ExportJson)new System.Text.Json.Nodes.JsonArray()
      : diagnostics.DeepClone();
  }

  /// <summary>First compile diagnostic as "CODE: message" for readable refusals.</summary>
  internal static string firstDiagnosticText(ExportJsonObject compiled)
  {
    // Missing or empty diagnostics, or a first entry that is not an object, give
    // "PLC_PROGRAM_UNSUPPORTED". Example: {"code":"E1","message":"bad"} yields "E1: bad". A
    // missing message leaves "E1: ".
    var diagnostics = compiled["diagnostics"] as System.Text.Json.Nodes.JsonArray;
    if (diagnostics is null || diagnostics.Count == 0) return "PLC_PROGRAM_UNSUPPORTED";
    var first = diagnostics[0];
    if (first is System.Text.Json.Nodes.JsonObject fo)
      return $"{fo["code"]?.GetValue<string>() ?? "PLC_PROGRAM_UNSUPPORTED"}: {fo["message"]?.GetValue<string>() ?? ""}";
    return "PLC_PROGRAM_UNSUPPORTED";
  }

  /// <summary>
  /// Counts distinct workId values, not addresses, among rows whose selected address list has at
  /// least one entry other than "UNBOUND". Example: rows B[%IX0], B[%IX1], A[UNBOUND] and C[] keep
  /// both B rows, giving 1.
  /// </summary>
  internal static int CountDistinctAddresses(FSharpList<PL.Ds2MapRow> rows, FSharpFunc<PL.Ds2MapRow, FSharpList<string>> addresses) =>
    ListModule.Distinct(
      ListModule.Map(
        RowAddressSelector.Instance,
        ListModule.Filter(
          new HasBoundAddress(addresses),
          rows))).Length;

  /// <summary>
  /// Carries exactly one diagnostic out of the GenerateOutput pipeline; its catch block unwraps
  /// Data0 into the Error list.
  /// </summary>
  [Serializable]
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
  internal class ExportFailure : Exception
  {
    internal ExportDiagnosticContract failureDiagnostic;
    internal ExportFailure(ExportDiagnosticContract data0) { failureDiagnostic = data0; }
    internal ExportDiagnosticContract Data0 => failureDiagnostic;
    /// <summary>
    /// The message is produced by F# %+A structured printing of this exception object, not taken
    /// from the diagnostic's own text.
    /// </summary>
    public override string Message => ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ExportFailure, string>, Unit, string, string, ExportFailure>("%+A")).Invoke(this);
  }

  /// <summary>
  /// unitVar is not read; generate passes null for it.
  /// </summary>
  internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>> GenerateOutput(ExportSnapshot snapshot, FSharpSet<string> targets, ExportJsonObject validatedOptions, Unit unitVar)
  {
    // Every exception raised below is caught at the end of this method, so callers always receive
    // an Ok or Error result.
    try
    {
      var opts = settingsOf(validatedOptions);
      var ir = snapshot.Ir;
      // This projection is reused by the collision check, typed lowering, DS2 map rows and the
      // symbol table, so all of them see the same view of the IR.
      var proj = Melronor.Codegen.CodegenEngine.projectForPlcCodegen(ir);

      // Runs before any compile output is used. A collision stops the export even when
      // strictCanonical is off.
      var addrCheck = Melronor.Codegen.PlcProgram.validateAddressCollisions(FSharpOption<Melronor.Core.SdfDocument>.Some(snapshot.Sdf), proj);
      // TailOrNull is non-null only for a non-empty F# list. An Error carrying an empty list
      // therefore does not stop the export, and only the head collision is reported.
      if (addrCheck is { IsError: true, ErrorValue.TailOrNull: not null } collide)
      {
        var h = collide.ErrorValue.Head;
        var code = h.Item4;
        var msg = h.Item1;
        // The diagnostic text is "message: code", built from the first collision's Item1 and
        // Item4, with status 422.
        var diag = new ExportDiagnosticContract("EXPORT-E422_ADDRESS_COLLISION", 422, "plc", "plc", $"{msg}: {code}");
        throw new ExportFailure(diag);
      }

      // Forces the snapshot's lazy canonical compile; this one result feeds both artifact choices,
      // the source map, symbols and the summary.
      var canonicalOut = snapshot.CanonicalPlcCompiledLazy.Value;
      var canonicalOk = PL.isCompiledOk(canonicalOut);
      // With strictCanonical the export refuses instead of using the closed-profile fallbacks
      // below, quoting the first compile diagnostic.
      if (opts.StrictCanonical && !canonicalOk)
      {
        var diag = ExportDiagnostics.unsupported("plc", "plc", $"Canonical PLC program profile does not support this source (strictCanonical): {firstDiagnosticText(canonicalOut)}");
        throw new ExportFailure(diag);
      }

      string programSource;
      string programSourceMode;
      // The ST text comes from the compile result when it has one; otherwise the 5-zone generator
      // runs with the fixed profile string. The chosen mode is reported under
      // artifactSources.programSt.
      var canonicalStOpt = PL.canonicalSt(canonicalOut);
      if (canonicalStOpt is { } canonicalSt)
      {
        programSource = canonicalSt.Value;
        programSourceMode = "PLC_PROGRAM_COMPILE";
      }
      else
      {
        programSource = PL.normalizeLf(Melronor.Codegen.CodegenEngine.generateSt5Zone(ir, "LS_XG5000_XGI_COMPACT/1"));
        programSourceMode = "CLOSED_PROFILE_FALLBACK";
      }

      string plcopenSource;
      string plcopenSourceMode;
      // Chosen independently of the ST source, so one artifact may come from the compile while the
      // other comes from the fallback.
      var canonicalXmlOpt = PlcOpenTc6XmlEmitter.canonicalXml(canonicalOut);
      if (canonicalXmlOpt is { } canonicalXml)
      {
        plcopenSource = canonicalXml.Value;
        plcopenSourceMode = "PLC_PROGRAM_COMPILE";
      }
      else
      {
        plcopenSource = PL.normalizeLf(Melronor.Codegen.CodegenEngine.generatePlcopenXml(ir));
        plcopenSourceMode = "CLOSED_PROFILE_FALLBACK";
      }

      var plcopenBytes = Utf8Text.GetBytes(plcopenSource);
      var tc6Check = Tc6.verify(plcopenBytes);
      // Any TC6 violation aborts the whole export with a diagnostic naming plcopen_tc6.xml.
      if (tc6Check.IsError) { var errs = tc6Check.ErrorValue; var diag = Tc6.violationDiagnostic("plc", "plcopen_tc6.xml", errs); throw new ExportFailure(diag); }
      var canonicalVerifyTc6 = tc6Check.ResultValue;
      // Derived from the compile result whether or not it succeeded; the summary labels it
      // EMPTY_FALLBACK when the compile was unsupported.
      var sourceMapJson = Sym.sourceMapJson(canonicalOut);
      Tuple<VerificationProvenance, int> sourceMapBond;
      if (canonicalOk)
      {
        // Only a successful compile is cross-checked against the XML bytes. The returned count
        // becomes canonicalStCount, reported as networkCount. On mismatch, at most the first 8
        // errors are joined with " | " into the message.
        var sourceMapCheck = Sym.verifySourceMapCrossReference(sourceMapJson, plcopenBytes);
        if (sourceMapCheck.IsError) { var errs = sourceMapCheck.ErrorValue; var sample = string.Join(" | ", ListModule.Truncate(8, errs)); var diag = ExportDiagnostics.internalFailure("plc", "plc_source_map.json", $"sourceMap does not match the TC6 document: {sample}"); throw new ExportFailure(diag); }
        sourceMapBond = new Tuple<VerificationProvenance, int>(ExportProvenance.structural("PLC-SOURCEMAP-XREF-1"), sourceMapCheck.ResultValue);
      }
      else
      {
        // Without a successful compile the source map gets NOT_RUN provenance and a network count
        // of 0.
        sourceMapBond = new Tuple<VerificationProvenance, int>(ExportProvenance.notRun, 0);
      }
      var sourceMapProvenance = sourceMapBond.Item1;
      var canonicalStCount = sourceMapBond.Item2;

      // Typed lowering is best effort: when it fails, no IO plan is taken from it.
      FSharpOption<TypedPlc.LoweredPlcBundle>? typedPlcOpt;
      if (canonicalOk)
      {
        try
        {
          typedPlcOpt = FSharpOption<TypedPlc.LoweredPlcBundle>.Some(TypedPlc.lowerProject(snapshot.Sdf, proj));
        }
        catch (Exception)
        {
          // Any exception type is swallowed, so a lowering failure never stops the export; the
          // summary then reports symbols as IR_BINDING_PLAN_ONLY and typedSymbols as 0.
          typedPlcOpt = null;
        }
      }
      else
      {
        typedPlcOpt = null;
      }
      var ioPlanOpt = typedPlcOpt is { } loweredPlan
        ? FSharpOption<FSharpList<Melronor.Ir.IoChannelBindingV2>>.Some(loweredPlan.Value.IoPlan.Channels)
        : null;
      // With no lowered bundle the channel list is empty, so DS2 rows, channels and boundChannels
      // are computed from no IO bindings.
      var ioPlanChannels = ioPlanOpt != null ? ioPlanOpt.Value : FSharpList<Melronor.Ir.IoChannelBindingV2>.Empty;
      var ds2Rows = PL.ds2MapRows(proj, ioPlanChannels, canonicalOut);
      // Networks counted by the source map that no DS2 row covers, clamped at zero. Example: 12
      // networks and 9 rows give 3; 5 networks and 9 rows give 0.
      var unownedRows = canonicalOk ? Math.Max(0, canonicalStCount - ds2Rows.Length) : 0;

      // A null option is F# None here, both for the compile result and for the typed bundle.
      var symbols = Sym.symbolsJson(ir, proj, canonicalOk ? FSharpOption<ExportJsonObject>.Some(canonicalOut) : null, typedPlcOpt!);
      // Structural provenance requires all four keywords as plain substrings. Text missing
      // "END_PROGRAM", for example, is still written but with NOT_RUN provenance.
      var stProv = programSource.Contains("PROGRAM ") && programSource.Contains("END_PROGRAM") && programSource.Contains("VAR") && programSource.Contains("END_VAR")
        ? ExportProvenance.structural("PLC-ST-5ZONE-STRUCT-1") : ExportProvenance.notRun;
      var symProv = symbols.Contains("\"schema\"") && symbols.Contains("\"symbols\"") ? ExportProvenance.structural("PLC-SYMBOLS-STRUCT-1") : ExportProvenance.notRun;
      var files = new List<GeneratedFile>();
      // Each base file is added when its format alias or file name is requested, or when the whole
      // "plc" target is. The add order fixes the order of files in the output and manifest.
      if (wantsAny(targets, FSharpList<string>.Cons("st", FSharpList<string>.Cons("program_5zone.st", FSharpList<string>.Empty)))) files.Add(GeneratedFiles.ofText("01_plc/program_5zone.st", "text/plain;charset=utf-8", stProv, programSource));
      if (wantsAny(targets, FSharpList<string>.Cons("plcopen-xml", FSharpList<string>.Cons("plcopen_tc6.xml", FSharpList<string>.Empty)))) files.Add(GeneratedFiles.ofBytes("01_plc/plcopen_tc6.xml", "application/xml", canonicalVerifyTc6.provenance, plcopenBytes));
      if (wantsAny(targets, FSharpList<string>.Cons("plc_source_map.json", FSharpList<string>.Empty))) files.Add(GeneratedFiles.ofText("01_plc/plc_source_map.json", "application/json", sourceMapProvenance, sourceMapJson));
      if (wantsAny(targets, FSharpList<string>.Cons("plc-symbols.json", FSharpList<string>.Empty))) files.Add(GeneratedFiles.ofText("01_plc/plc-symbols.json", "application/json", symProv, symbols));
      FSharpOption<PlcOpenTc6XmlEmitter.Tc6Verification>? segVerify = null;
      ExportJsonObject? planNode = null;

      // Only the "plc" family target adds the 02_st and 03_segments outputs.
      if (targets.Contains("plc"))
      {
        // traceComments defaults to true, so this annotated copy is written unless the option is
        // explicitly false.
        if (opts.TraceComments) files.Add(GeneratedFiles.ofText("02_st/program_5zone_ds2map.st", "text/plain;charset=utf-8", stProv, PL.withDs2MapBlock(programSource, ds2Rows, unownedRows)));

        var stSplit = PL.splitDeclarations(programSource);
        var declSource = stSplit.Item1;
        var bodySource = stSplit.Item2;
        // The split earns structural provenance only if the two halves concatenate back to exactly
        // the program text. An empty half is not written as a file.
        var splitProv = string.Equals(declSource + bodySource, programSource) ? ExportProvenance.structural("PLC-ST-SPLIT-STRUCT-1") : ExportProvenance.notRun;
        if (!string.Equals(declSource, "")) files.Add(GeneratedFiles.ofText("02_st/program_5zone_declarations.st", "text/plain;charset=utf-8", splitProv, declSource));
        if (!string.Equals(bodySource, "")) files.Add(GeneratedFiles.ofText("02_st/program_5zone_body.st", "text/plain;charset=utf-8", splitProv, bodySource));

        if (canonicalOk)
        {
          // Limits come from maxRungsPerPou and maxYPerPou; analysis runs on the same verified XML
          // bytes that were written.
          var policy = new Pou.SegmentationPolicy(opts.MaxNetworksPerPou, opts.MaxYSpanPerPou);
          var analysed = Pou.analyze(policy, plcopenBytes);
          // An unsegmentable document is recorded in the plan JSON rather than failing the export.
          if (analysed.IsError) { var why = analysed.ErrorValue; planNode = Pou.notSegmentableJson(why); }
          else
          {
            var plan = analysed.ResultValue;
            planNode = Pou.planJson(plan);
            ((System.Text.Json.Nodes.JsonNode)planNode)["segmentation"] = text(opts.Segmentation);
          // Because readText lowercases, "AUTO" matches too. Any other mode still stamps and
          // writes the plan, but produces no segmented XML.
          if (plan.applied && string.Equals(opts.Segmentation, "auto"))
          {
            var rendered = Pou.render(plcopenBytes, plan);
            if (rendered.IsError) { var why = rendered.ErrorValue; var diag = ExportDiagnostics.internalFailure("plc", "03_segments/plcopen_tc6_segmented.xml", $"Segmented TC6 document could not be rendered: {why}"); throw new ExportFailure(diag); }
            var renderedBytes = rendered.ResultValue;
            // The segmented output is verified again as TC6, and a violation aborts the export
            // just as for the unsegmented document.
            var reVerify = Tc6.verify(renderedBytes);
            if (reVerify.IsError) { var errs = reVerify.ErrorValue; var diag = Tc6.violationDiagnostic("plc", "plcopen_tc6_segmented.xml", errs); throw new ExportFailure(diag); }
            var segmentedVerifyTc6 = reVerify.ResultValue;
            segVerify = FSharpOption<PlcOpenTc6XmlEmitter.Tc6Verification>.Some(segmentedVerifyTc6);
            files.Add(GeneratedFiles.ofBytes("03_segments/plcopen_tc6_segmented.xml", "application/xml", segmentedVerifyTc6.provenance, renderedBytes));
          }
          }
        }
        else
        {
          // Without a successful compile, segmentation is never attempted.
          planNode = Pou.notSegmentableJson("Canonical PLC program compile is unsupported; the closed-profile document carries no network mapping.");
        }
        // planNode is non-null here because every branch above assigns it, so the plan file is
        // always part of a "plc" export.
        files.Add(GeneratedFiles.ofJson("03_segments/pou_segmentation_plan.json", ExportProvenance.structural("PLC-SEG-PLAN-STRUCT-1"), planNode));
      }

      // The F# list is fixed here and shared by the manifest entries and the returned output, so
      // both list the same files in the same order.
      var pkgFiles = Microsoft.FSharp.Collections.SeqModule.ToList(files);

      // The summary records inputs, options, compile status, artifact origins and verification
      // results. The segmentation plan is deep-copied so the summary and the plan file do not
      // share one node. rows and ownedNetworks both equal the DS2 row count. The boundInputWorks
      // and boundOutputWorks values count distinct works with a non-UNBOUND address.
      var summary = obj(
        ("schema", text("melronor-plc-open-export/1")),
        ("family", text("plc")),
        ("serviceCodes", strings(serviceCodes)),
        ("project", text(ir.ProjectName)),
        ("projectUid", text(ir.ProjectUid)),
        ("languageVersion", text(ir.LanguageVersion)),
        ("scanPeriodMs", System.Text.Json.Nodes.JsonValue.Create(ir.ScanPeriodMs)!),
        ("documentStem", text(snapshot.DocumentStem)),
        ("source", obj(
          ("exactRequestSha256", text(snapshot.ExactRequestSha256)),
          ("normalizedSourceHash", text(snapshot.NormalizedSourceHash)),
          ("sourceCommitSha", text(snapshot.SourceCommitSha)),
          ("buildCommit", text(snapshot.BuildCommit)),
          ("sealDigest", text(snapshot.SealDigest)))),
        ("targets", strings(SetModule.ToList(targets))),
        ("options", obj(
          ("segmentation", text(opts.Segmentation)),
          ("maxRungsPerPou", System.Text.Json.Nodes.JsonValue.Create(opts.MaxNetworksPerPou)!),
          ("maxYPerPou", System.Text.Json.Nodes.JsonValue.Create(opts.MaxYSpanPerPou)!),
          ("strictCanonical", System.Text.Json.Nodes.JsonValue.Create(opts.StrictCanonical)!),
          ("traceComments", System.Text.Json.Nodes.JsonValue.Create(opts.TraceComments)!))),
        ("canonicalCompile", obj(
          ("status", text(canonicalOk ? "OK" : "UNSUPPORTED")),
          ("schema", Itc.clone(canonicalOut["schema"])),
          ("sourceHash", Itc.clone(canonicalOut["sourceHash"])),
          ("irHash", Itc.clone(canonicalOut["irHash"])),
          ("programHash", Itc.clone(canonicalOut["programHash"])),
          ("programName", Itc.clone(canonicalOut["programName"])),
          ("targetProfile", Itc.clone(canonicalOut["targetProfile"])),
          ("networkCount", System.Text.Json.Nodes.JsonValue.Create(canonicalStCount)!),
          ("diagnostics", compileDiagnostics(canonicalOut)))),
        ("artifactSources", obj(
          ("programSt", text(programSourceMode)),
          ("plcopenXml", text(plcopenSourceMode)),
          ("sourceMap", text(canonicalOk ? "PLC_PROGRAM_COMPILE" : "EMPTY_FALLBACK")),
          ("symbols", text(typedPlcOpt is null ? "IR_BINDING_PLAN_ONLY" : "TYPED_PLC_IR")))),
        ("tc6Verification", obj(
          ("canonical", PlcOpenTc6XmlEmitter.verificationJson(canonicalVerifyTc6)),
          ("segmented", segVerify is { } sg ? PlcOpenTc6XmlEmitter.verificationJson(sg.Value) : null))),
        ("segmentation", planNode is null ? null : planNode.DeepClone()),
        ("ds2Map", obj(
          ("rows", System.Text.Json.Nodes.JsonValue.Create(ds2Rows.Length)!),
          ("ownedNetworks", System.Text.Json.Nodes.JsonValue.Create(ds2Rows.Length)!),
          ("unownedNetworks", System.Text.Json.Nodes.JsonValue.Create(unownedRows)!),
          ("boundInputWorks", System.Text.Json.Nodes.JsonValue.Create(CountDistinctAddresses(ds2Rows, InputAddressSelector.Instance))!),
          ("boundOutputWorks", System.Text.Json.Nodes.JsonValue.Create(CountDistinctAddresses(ds2Rows, OutputAddressSelector.Instance))!))),
        ("symbols", obj(
          ("typedSymbols", System.Text.Json.Nodes.JsonValue.Create(typedPlcOpt != null ? typedPlcOpt.Value.Variables.Length : 0)!),
          ("channels", System.Text.Json.Nodes.JsonValue.Create(ioPlanChannels.Length)!),
          ("boundChannels", System.Text.Json.Nodes.JsonValue.Create(ListModule.Filter(HasChannelBinding.Instance, ioPlanChannels).Length)!),
          ("addressPolicy", text("DECLARED_ONLY_UNBOUND_NOT_SYNTHESIZED")))),
        ("files", Itc.array(ListModule.Map(ManifestEntrySelector.Instance, pkgFiles))),
        ("irRoundtrip", buildIrRoundtripJson()),
        ("physicalExecution", text("NOT_RUN")),
        ("vendorIdeImport", text("NOT_RUN")),
        ("physicalAcceptance", text("NOT_RUN")),
        ("productMutation", System.Text.Json.Nodes.JsonValue.Create(false)!));

      // Every successful run reports status "READY" with the summary and the collected files.
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>>.NewOk(new ExportFamilyOutput("plc", serviceCodes, "READY", FSharpOption<ExportJsonObject>.Some(summary), pkgFiles));
    }
    catch (Exception ex)
    {
      // ExportFailure yields its own diagnostic. An InvalidOperationException whose message
      // contains UNSUPPORTED or E422, in any case, becomes an unsupported diagnostic. Any other
      // InvalidOperationException falls through to the internal-failure default.
      switch (ex)
      {
        case ExportFailure failure:
          var diag = failure.Data0;
          return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>>.NewError(FSharpList<ExportDiagnosticContract>.Cons(diag, FSharpList<ExportDiagnosticContract>.Empty));
        case InvalidOperationException invalid when invalid.Message.Contains("UNSUPPORTED", StringComparison.OrdinalIgnoreCase) || invalid.Message.Contains("E422", StringComparison.OrdinalIgnoreCase):
          return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>>.NewError(FSharpList<ExportDiagnosticContract>.Cons(ExportDiagnostics.unsupported("plc", "plc", invalid.Message), FSharpList<ExportDiagnosticContract>.Empty));
        // Subclasses such as ArgumentNullException also land here. A non-blank ParamName is used
        // as the diagnostic code with status 500; otherwise the code is
        // EXPORT-E500_GENERATION_FAILED.
        case ArgumentException argument:
          var argCode = string.IsNullOrWhiteSpace(argument.ParamName) ? "EXPORT-E500_GENERATION_FAILED" : argument.ParamName!;
          return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>>.NewError(FSharpList<ExportDiagnosticContract>.Cons(
            new ExportDiagnosticContract(argCode, 500, "plc", "plc", argument.Message),
            FSharpList<ExportDiagnosticContract>.Empty));
        default:
          return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>>.NewError(FSharpList<ExportDiagnosticContract>.Cons(
            ExportDiagnostics.internalFailure("plc", "plc", $"{ex.GetType().Name}: {ex.Message}"), FSharpList<ExportDiagnosticContract>.Empty));
      }
    }
  }

  /// <summary>
  /// Target checks happen before any snapshot work, so a bad request never forces the compile or
  /// generators.
  /// </summary>
  public static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>> generate(ExportSnapshot snapshot, FSharpSet<string> targets, ExportJsonObject validatedOptions)
  {
    var unsupported = SetModule.ToList(SetModule.Filter(UnsupportedTargetFilter.Instance, targets));

    // An empty target set gets one diagnostic listing every supported target.
    if (targets.IsEmpty)
    {
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>>.NewError(FSharpList<ExportDiagnosticContract>.Cons(ExportDiagnostics.unsupported("plc", "targets", $"No target was requested; plc family supports: {string.Join(", ", SetModule.ToList(supportedTargets))}."), FSharpList<ExportDiagnosticContract>.Empty));
    }
    else
    {
      // A non-empty list of unknown targets yields one diagnostic per unknown target, and nothing
      // is generated even if other targets are valid.
      if (unsupported.TailOrNull is not null)
      {
        var supported = string.Join(", ", SetModule.ToList(supportedTargets));
        return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>>.NewError(ListModule.Map(new TargetDiagnosticFactory(supported), unsupported));
      }
      else
      {
        return GenerateOutput(snapshot, targets, validatedOptions, null!);
      }
    }
  }

  /// <summary>
  /// A file is wanted when one of its target names is requested or when the whole "plc" family
  /// target is.
  /// </summary>
  internal static bool wantsAny(FSharpSet<string> targets, FSharpList<string> names) =>
    targets.Contains("plc") || ListModule.Exists(FSharpFunc<string, bool>.FromConverter(targets.Contains), names);

  [Serializable]
  internal sealed class DefaultProvider : FamilyProviderContract
  {
    /// <summary>
    /// Implements the family contract by delegating to this class's static members under the family
    /// id "plc".
    /// </summary>
    string FamilyProviderContract.FamilyId => "plc";
    FSharpList<string> FamilyProviderContract.ServiceCodes => serviceCodes;
    FSharpSet<string> FamilyProviderContract.SupportedTargets => supportedTargets;
    FSharpSet<string> FamilyProviderContract.SupportedSingleFormats => supportedSingleFormats;
    /// <summary>
    /// Options pass through optionSpecs validation before Generate receives them as
    /// validatedOptions.
    /// </summary>
    FSharpResult<ExportJsonObject, FSharpList<ExportDiagnosticContract>> FamilyProviderContract.ValidateOptions(ExportJsonObject familyOptions) =>
      ExportOptionsValidator.validate("plc", optionSpecs, familyOptions);
    FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnosticContract>> FamilyProviderContract.Generate(ExportSnapshot snapshot, FSharpSet<string> targets, ExportJsonObject validatedOptions) =>
      generate(snapshot, targets, validatedOptions);
  }

  /// <summary>Closed, composable PLC-family engine node. `provider` is the only wiring surface.</summary>
  public static FamilyProviderContract provider => global::ExportConstants.PlcOpenDefaults.Provider;

  /// <summary>
  /// Stateless function objects like this share one Instance, passed to F# list and set operations.
  /// </summary>
  [Serializable]
  internal sealed class TextNodeConverter : FSharpFunc<string, ExportJson>
  {
    internal static readonly TextNodeConverter Instance = new TextNodeConverter();
    public override ExportJson Invoke(string value) => text(value);
  }

  [Serializable]
  internal sealed class UnsupportedTargetFilter : FSharpFunc<string, bool>
  {
    internal static readonly UnsupportedTargetFilter Instance = new UnsupportedTargetFilter();
    /// <summary>
    /// Reads supportedTargets on each call, so the check follows whatever PlcOpenDefaults currently
    /// returns.
    /// </summary>
    public override bool Invoke(string t) => !supportedTargets.Contains(t);
  }

  [Serializable]
  internal sealed class TargetDiagnosticFactory : FSharpFunc<string, ExportDiagnosticContract>
  {
    public string supported;
    internal TargetDiagnosticFactory(string supported) => this.supported = supported;
    /// <summary>
    /// Example: target "pdf" yields "Target 'pdf' is not produced by the plc family; supported: …"
    /// with the prejoined list.
    /// </summary>
    public override ExportDiagnosticContract Invoke(string t) =>
      ExportDiagnostics.unsupported("plc", t, $"Target '{t}' is not produced by the plc family; supported: {supported}.");
  }

  [Serializable]
  internal sealed class RowAddressSelector : FSharpFunc<PL.Ds2MapRow, string>
  {
    internal static readonly RowAddressSelector Instance = new RowAddressSelector();
    /// <summary>
    /// Yields the work id rather than an address, so CountDistinctAddresses counts works.
    /// </summary>
    public override string Invoke(PL.Ds2MapRow r) => r.workId;
  }

  [Serializable]
  internal sealed class BoundAddressFilter : FSharpFunc<string, bool>
  {
    internal static readonly BoundAddressFilter Instance = new BoundAddressFilter();
    /// <summary>
    /// Exact, case-sensitive comparison: "unbound" or an empty string counts as a bound address.
    /// </summary>
    public override bool Invoke(string a) => !string.Equals(a, "UNBOUND");
  }

  [Serializable]
  internal sealed class HasBoundAddress : FSharpFunc<PL.Ds2MapRow, bool>
  {
    public FSharpFunc<PL.Ds2MapRow, FSharpList<string>> addresses;
    internal HasBoundAddress(FSharpFunc<PL.Ds2MapRow, FSharpList<string>> addresses) => this.addresses = addresses;
    /// <summary>
    /// True when at least one address passes; a row with an empty address list is never counted.
    /// </summary>
    public override bool Invoke(PL.Ds2MapRow r) =>
      ListModule.Exists(BoundAddressFilter.Instance, addresses.Invoke(r));
  }

  [Serializable]
  internal sealed class InputAddressSelector : FSharpFunc<PL.Ds2MapRow, FSharpList<string>>
  {
    internal static readonly InputAddressSelector Instance = new InputAddressSelector();
    public override FSharpList<string> Invoke(PL.Ds2MapRow r) => r.diAddresses;
  }

  [Serializable]
  internal sealed class OutputAddressSelector : FSharpFunc<PL.Ds2MapRow, FSharpList<string>>
  {
    internal static readonly OutputAddressSelector Instance = new OutputAddressSelector();
    public override FSharpList<string> Invoke(PL.Ds2MapRow r) => r.doAddresses;
  }

  [Serializable]
  internal sealed class HasChannelBinding : FSharpFunc<Melronor.Ir.IoChannelBindingV2, bool>
  {
    internal static readonly HasChannelBinding Instance = new HasChannelBinding();
    /// <summary>
    /// A channel counts as bound if either its PLC address option or its plant channel is present;
    /// this feeds boundChannels in the summary.
    /// </summary>
    public override bool Invoke(Melronor.Ir.IoChannelBindingV2 c) =>
      c.PlcAddressOpt != null || c.PlantChannel != null;
  }

  [Serializable]
  internal sealed class ManifestEntrySelector : FSharpFunc<GeneratedFile, ExportJson>
  {
    internal static readonly ManifestEntrySelector Instance = new ManifestEntrySelector();
    /// <summary>
    /// Produces one manifest entry per generated file under family "plc", keeping file order.
    /// </summary>
    public override ExportJson Invoke(GeneratedFile f) => GeneratedFiles.manifestEntry("plc", f);
  }
}
