/*
 * Turns model source into single export files for the studio. compile parses and analyzes the
 * source, then lowers it to the control IR with the given dt, and reports any failure as a
 * code/message pair. Each family generator first checks that every object-valued option section is
 * an accepted alias, then resolves the shared title-block envelope. It then picks the family's own
 * section by a fixed precedence, lets that family's provider validate it, and generates output for
 * one target. pickFile takes one file out of a family output, and vendorZip builds a PLC vendor
 * archive with an io-binding.json added to it.
 */
using System;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Security.Cryptography;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Runtime;
using Melronor.Aas;
using Melronor.Export.Abstractions;
using Melronor.Export.PlcVendors;
using Melronor.Export.PlcOpen;
using Melronor.Export.Electrical;
using Melronor.Export.HmiScada;
using Melronor.Export.CadTwinMedia;
using Melronor.Export.TimingSafetyDiag;

namespace Melronor.Export.Registry;

public static partial class StudioArtifactExport
{

  /// <summary>
  /// Shared encoder for writing text without a byte-order mark, taken from the artifact index so
  /// every writer encodes text the same way.
  /// </summary>
  internal static UTF8Encoding utf8NoBom => ArtifactCatalog.ArtifactIndex.Utf8NoBom;

  /// <summary>
  /// Digest text is the "sha256:" prefix followed by the 32-byte hash as 64 lowercase hex
  /// characters; CreateExportResult builds the same form inline.
  /// </summary>
  internal static string sha256Bytes(byte[] bytes) =>
    "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();

  /// <summary>
  /// Wraps the bytes in a successful result and stamps it with the same "sha256:" lowercase-hex
  /// digest that sha256Bytes produces.
  /// </summary>
  internal static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> CreateExportResult(string format, string fileName, string mimeType, byte[] bytes) =>
    FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewOk(new StudioArtifactExportResult(format, fileName, mimeType, bytes, "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant()));

  /// <summary>
  /// A generator's diagnostics as the export's error pair: the first diagnostic's code and
  /// message; an empty list gives the generic generation failure.
  /// </summary>
  internal static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> failed(FSharpList<ExportDiagnostic> diagnostics) =>
    FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(diagnostics.IsEmpty
      ? new Tuple<string, string>("EXPORT-E500_GENERATION_FAILED", "Export generation failed.")
      : new Tuple<string, string>(diagnostics.Head.Code, diagnostics.Head.Message));

  /// <summary>
  /// A missing section, or a section whose value is not a JSON object, yields a fresh empty object.
  /// A found section is deep-cloned, so later edits to the result never reach the envelope.
  /// </summary>
  internal static JsonObject familyOptions(JsonObject engineeringOptions, string family)
  {
    var section = engineeringOptions[family];
    return section is JsonObject nested
      ? nested.DeepClone().AsObject()
      : new JsonObject();
  }

  /// <summary>
  /// Precedence is the "electrical" section, then the "io-bom" alias, then an empty object if
  /// neither is an object.
  /// </summary>
  internal static JsonObject electricalOptions(JsonObject engineeringOptions)
  {
    var section = engineeringOptions["electrical"];
    if (section is JsonObject electrical)
      return electrical.DeepClone().AsObject();
    return familyOptions(engineeringOptions, "io-bom");
  }

  /// <summary>
  /// Precedence is "cad-twin-media", then "scene3d-build-html", then "cad-3d", then "sop", then an
  /// empty object. The first object-valued section wins and later ones are ignored even when
  /// present.
  /// </summary>
  internal static JsonObject cadTwinMediaOptions(JsonObject engineeringOptions)
  {
    var section = engineeringOptions["cad-twin-media"];
    if (section is JsonObject cadTwinMedia)
      return cadTwinMedia.DeepClone().AsObject();
    var alias = engineeringOptions["scene3d-build-html"];
    if (alias is JsonObject aliasSection)
      return aliasSection.DeepClone().AsObject();
    var legacy = engineeringOptions["cad-3d"];
    if (legacy is JsonObject legacySection)
      return legacySection.DeepClone().AsObject();
    return familyOptions(engineeringOptions, "sop");
  }

  /// <summary>
  /// Precedence is "hmi-scada", then "scada", then "opcua", then an empty object.
  /// </summary>
  internal static JsonObject hmiScadaOptions(JsonObject engineeringOptions)
  {
    var section = engineeringOptions["hmi-scada"];
    if (section is JsonObject hmiScada)
      return hmiScada.DeepClone().AsObject();
    var alias = engineeringOptions["scada"];
    if (alias is JsonObject aliasSection)
      return aliasSection.DeepClone().AsObject();
    return familyOptions(engineeringOptions, "opcua");
  }

  /// <summary>
  /// Walks the F# list and returns true as soon as an element equals value with ordinal,
  /// case-sensitive equality, so "Scada" does not match "scada". An empty list returns false.
  /// </summary>
  internal static bool ContainsString<a>(string value, a e, FSharpList<string> xs1)
  {
    while (true) {
      // A non-null tail means the list cell holds a head; the empty list has a null tail, which
      // ends the loop.
      if (xs1.TailOrNull is not null) {
                var xs = xs1;
        var ys = xs.TailOrNull!;
        var head = xs.HeadOrDefault;
        if (string.Equals(value, head))
          return true;
        string f = value;
        a equalityComparer = e;
        // Advances to the rest of the list and repeats the check there.
        var xs2 = ys!;

        value = f;
        e = equalityComparer;
        xs1 = xs2;
      } else
        break;
    }

    return false;
  }

  /// <summary>
  /// Every object-valued section of the engineering options must be one of the allowed aliases;
  /// each other section gives one invalid-options diagnostic. Plain values (the shared
  /// title-block keys) are left to the title-block check.
  /// </summary>
  internal static FSharpResult<Unit, FSharpList<ExportDiagnostic>> validateEnvelope(FSharpList<string> allowedAliases, JsonObject engineeringOptions)
  {
    var errors = new System.Collections.Generic.List<ExportDiagnostic>();
    foreach (var pair in engineeringOptions)
    {
      // Only object values are checked, so a string or number under any key passes here. An
      // unknown object section adds one diagnostic that lists every accepted alias.
      if (pair.Value is JsonObject && !ContainsString(pair.Key, 0, allowedAliases))
        errors.Add(ExportDiagnostics.invalidOptions("engineering", pair.Key, "Option section '" + pair.Key + "' does not apply to this export; accepted: " + string.Join(", ", allowedAliases) + "."));
    }
    // All invalid sections are reported together rather than stopping at the first one.
    return errors.Count == 0
      ? FSharpResult<Unit, FSharpList<ExportDiagnostic>>.NewOk(null)
      : FSharpResult<Unit, FSharpList<ExportDiagnostic>>.NewError(SeqModule.ToList(errors));
  }

  /// <summary>
  /// Alias validation runs before title-block rvelteria, so an unknown alias section is rejected
  /// before any envelope merge happens.
  /// </summary>
  internal static FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> resolveEnvelopeForStudio(FSharpList<string> allowedAliases, FSharpList<string> targetFamilies, JsonObject engineeringOptions)
  {
    var validation = validateEnvelope(allowedAliases, engineeringOptions);
    return validation.IsError
      ? FSharpResult<JsonObject, FSharpList<ExportDiagnostic>>.NewError(validation.ErrorValue)
      : ExportOptionsValidator.resolveTitleBlockEnvelope(targetFamilies, engineeringOptions);
  }

  internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generateHmiScada(ExportSnapshot snapshot, string target, JsonObject engineeringOptions)
  {
    // The accepted aliases include "opcua", but only "hmi-scada" and "scada" are passed as
    // title-block target families.
    var envelopeResult = resolveEnvelopeForStudio(
      ListModule.OfArray(new[] { "hmi-scada", "scada", "opcua" }),
      ListModule.OfArray(new[] { "hmi-scada", "scada" }),
      engineeringOptions);
    if (envelopeResult.IsError)
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(envelopeResult.ErrorValue);
    var env = envelopeResult.ResultValue;
    // The provider validates only the section that hmiScadaOptions picks from the resolved
    // envelope, not the whole envelope.
    var optionsResult = HmiScadaExportProvider.provider.ValidateOptions(hmiScadaOptions(env));
    if (optionsResult.IsError)
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(optionsResult.ErrorValue);
    var options = optionsResult.ResultValue;
    // Output is requested for exactly one target, as a one-element set.
    return HmiScadaExportProvider.generate(snapshot, SetModule.Singleton<string>(target), options);
  }

  internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generateCadTwinMedia(ExportSnapshot snapshot, string target, JsonObject engineeringOptions)
  {
    // For this family the accepted aliases and the title-block target families are the same four
    // names.
    var envelopeResult = resolveEnvelopeForStudio(
      ListModule.OfArray(new[] { "cad-twin-media", "cad-3d", "sop", "scene3d-build-html" }),
      ListModule.OfArray(new[] { "cad-twin-media", "cad-3d", "sop", "scene3d-build-html" }),
      engineeringOptions);
    if (envelopeResult.IsError)
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(envelopeResult.ErrorValue);
    var env = envelopeResult.ResultValue;
    var optionsResult = CadTwinMediaExportProvider.validateOptions(cadTwinMediaOptions(env));
    if (optionsResult.IsError)
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(optionsResult.ErrorValue);
    var options = optionsResult.ResultValue;
    // An empty map of external GLB assets is passed, so generation runs with no externally
    // supplied 3D assets.
    return CadTwinMediaExportProvider.generateWithExternalAssets(MapModule.Empty<string, ExternalLib3dGlbAsset>(), snapshot, SetModule.Singleton<string>(target), options);
  }

  internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generateElectrical(ExportSnapshot snapshot, string target, JsonObject engineeringOptions)
  {
    var envelopeResult = resolveEnvelopeForStudio(
      ListModule.OfArray(new[] { "electrical", "io-bom" }),
      ListModule.OfArray(new[] { "electrical", "io-bom" }),
      engineeringOptions);
    if (envelopeResult.IsError)
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(envelopeResult.ErrorValue);
    var env = envelopeResult.ResultValue;
    // electricalOptions falls back to "io-bom" when no "electrical" object section exists.
    var optionsResult = ElectricalExportProvider.validateOptions(electricalOptions(env));
    if (optionsResult.IsError)
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(optionsResult.ErrorValue);
    var options = optionsResult.ResultValue;
    return ElectricalExportProvider.generate(snapshot, SetModule.Singleton<string>(target), options);
  }

  internal static FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> generateGrafcet(ExportSnapshot snapshot, string target, JsonObject engineeringOptions)
  {
    var envelopeResult = resolveEnvelopeForStudio(
      ListModule.OfArray(new[] { "grafcet" }),
      ListModule.OfArray(new[] { "grafcet" }),
      engineeringOptions);
    if (envelopeResult.IsError)
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(envelopeResult.ErrorValue);
    var env = envelopeResult.ResultValue;
    // Grafcet has no alias, so a missing "grafcet" section is validated as an empty object.
    var optionsResult = GrafcetExportProvider.validateOptions(familyOptions(env, "grafcet"));
    if (optionsResult.IsError)
      return FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>>.NewError(optionsResult.ErrorValue);
    var options = optionsResult.ResultValue;
    return GrafcetExportProvider.generate(snapshot, SetModule.Singleton<string>(target), options);
  }

  /// <summary>
  /// An upstream error passes through unchanged. Otherwise the first file that satisfies pick is
  /// returned.
  /// </summary>
  internal static FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>> pickFile(FSharpResult<ExportFamilyOutput, FSharpList<ExportDiagnostic>> output, FSharpFunc<GeneratedFile, bool> pick)
  {
    if (output.IsError)
      return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewError(output.ErrorValue);
    var familyOutput = output.ResultValue;
    var picked = ListModule.TryFind<GeneratedFile>(pick, familyOutput.Files);
    if (picked is not null)
      return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewOk(picked.Value);
    // When no file matches, a single internal-failure diagnostic is returned, tagged with the
    // output's family id.
    return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.internalFailure(familyOutput.FamilyId, "file", "The requested file was not produced."), FSharpList<ExportDiagnostic>.Empty));
  }

  internal static FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>> vendorZip(string format, ExportSnapshot snapshot, string stem)
  {
    // Takes the first vendor descriptor that the matcher accepts for this format. When none
    // matches, an unsupported diagnostic names the format.
    var vendorOption = ListModule.TryFind<VendorDescriptor>(new VendorFormatMatcher(format), PlcVendorsExportProvider.vendors);
    if (vendorOption is null)
      return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewError(FSharpList<ExportDiagnostic>.Cons(ExportDiagnostics.unsupported("plc-vendors", format, "Unknown vendor package: " + format), FSharpList<ExportDiagnostic>.Empty));
    var v0Source = vendorOption;
    var vendor = v0Source.Value;
    // Options come from an empty object, so the caller's engineering options never reach vendor
    // packaging. Only what validateOptions yields for no input is used.
    var optionsResult = PlcVendorsExportProvider.validateOptions(new JsonObject());
    if (optionsResult.IsError)
      return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewError(optionsResult.ErrorValue);
    var options = optionsResult.ResultValue;
    var byVendor = PlcVendorsExportProvider.buildVendor(snapshot, PlcVendorsExportProvider.readOptions(options), vendor);
    if (byVendor.IsError)
      return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewError(byVendor.ErrorValue);
    var output = byVendor.ResultValue;
    // The I/O binding JSON is built from both the snapshot's SDF and its IR.
    var io = GeneratedFiles.ofText("io-binding.json", "application/json", ExportProvenance.structural("JSON-PARSE-1"), AasxPackageEngine.buildIoBindingJsonWithSdf(FSharpOption<SdfDocument>.Some(snapshot.Sdf), snapshot.Ir));
    // io-binding.json is placed ahead of the vendor files, and the archive is named by appending
    // the vendor's suffix text to stem.
    return FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>.NewOk(DeterministicArchiveWriter.buildFromGeneratedFiles("plc-vendors", stem + vendor.ZipSuffixText, FSharpList<GeneratedFile>.Cons(io, output.Files)));
  }

  /// <summary>
  /// The two named vendor formats each get their own message naming the vendor; any other format
  /// gets the general message.
  /// </summary>
  internal static string vendorUnsupportedMessage(string format)
  {
    if (string.Equals(format, "ls-xg5000-zip"))
      return "현재 모델 구문은 LS XG5000 패키지 직접 내보내기를 지원하지 않습니다.";
    if (string.Equals(format, "siemens-tia-zip"))
      return "현재 모델 구문은 Siemens TIA 패키지 직접 내보내기를 지원하지 않습니다.";
    return "현재 모델 구문은 이 PLC 패키지 직접 내보내기를 지원하지 않습니다.";
  }

  /// <summary>
  /// A format counts as engineering if it is "engineering-zip" or a known family id. A name ending
  /// in "-zip" also counts when it is a known family without that ending: for "grafcet-zip" the
  /// last four characters are cut and "grafcet" is looked up.
  /// </summary>
  internal static bool isEngineeringFormat(string format)
  {
    if (string.Equals(format, "engineering-zip"))
      return true;
    if (EngineeringExports.tryFamily(format) is not null)
      return true;
    if (format.EndsWith("-zip", System.StringComparison.Ordinal)) {
      var inner = format.Substring(0, format.Length - 4);
      return EngineeringExports.tryFamily(inner) is not null;
    }

    return false;
  }

  /// <summary>
  /// Exposes the artifact index's map of document keys to string pairs.
  /// </summary>
  public static FSharpMap<string, Tuple<string, string>> engineeringDocuments => ArtifactCatalog.ArtifactIndex.ArtifactMap;

  internal static FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>> compile(string normSource, int dt)
  {
    try
    {
                var tuple = CoreEngine.parseAndAnalyzeDs2(normSource);
        var doc = tuple.Item1;
        var diag = tuple.Item2;
                // Keeps only the diagnostics that DiagnosticFilters.Instance selects; the others
                // do not block lowering.
                var errors = ListModule.Filter<Diagnostic>(DiagnosticFilters.Instance, diag);
        // At least one selected diagnostic remains, so lowering is skipped and only the first one
        // is reported.
        if (errors.TailOrNull is not null)
        {
                    string item = "EXPORT-E422_STATIC_VALIDATION";
          // Builds a "%s: %s" formatter, so a diagnostic code "X" with message "y" becomes the
          // message "X: y".
          FSharpFunc<string, FSharpFunc<string, string>> continuation = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s: %s"));
          return FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>>.NewError(new Tuple<string, string>(item, FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringFunc(continuation), errors.Head.Code, errors.Head.Message)));
        }
        else
          return FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>>.NewOk(new Tuple<SdfDocument, ControlProjectIr>(doc, IrLowering.lowerSdfToIr(doc, dt)));
      }
    
    catch (Exception ex)
    {
      // Unwraps a non-Exception throw so that the type checks below see the underlying object.
      object error = ex is RuntimeWrappedException wrapped ? wrapped.WrappedException : ex;
      Exception ex1 = (Exception) error;
      // A syntax error keeps its own code and message instead of a generic export code.
      if (ex1 is Ds2SyntaxException syntaxError)
      {
                string message = syntaxError.message;
                string code = syntaxError.code;
        return FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>>.NewError(new Tuple<string, string>(code, message));
      }
      // A static-validation exception with an empty diagnostic list does not match here and falls
      // through to the compile-failed case.
      if (ex1 is Ds2StaticValidationException validationError && validationError.diagnostics.TailOrNull is not null)
      {
                var diagnostics = validationError.diagnostics;
                string item = "EXPORT-E422_STATIC_VALIDATION";
        FSharpFunc<string, FSharpFunc<string, string>> continuation = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s: %s"));
        return FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>>.NewError(new Tuple<string, string>(item, FSharpFunc<string, string>.InvokeFast<string>(new CurriedStringForwarder(continuation), diagnostics.Head.Code, diagnostics.Head.Message)));
      }
      Exception exception = ex1;
      // Any other exception, including one thrown during IR lowering, is reported under the
      // compile-failed code with the exception's message.
      return FSharpResult<Tuple<SdfDocument, ControlProjectIr>, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E422_COMPILE_FAILED", exception.Message));
    }
  }
}
