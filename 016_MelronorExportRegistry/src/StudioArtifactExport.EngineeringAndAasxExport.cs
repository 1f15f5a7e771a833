/*
 * Fills a default language into whichever options section a requested export format reads, then
 * turns engineering report families or AASX bundles into a single export result.
 * applyLanguageDefault normalizes the language and only then calls ApplyFormatOptions, which maps
 * the format to candidate section names and writes into a deep clone through
 * AssignLanguageToSection; shadow formats can instead derive their section from "dpp" via
 * BuildShadowOptions. ExportEngineeringArtifact resolves the requested families, runs each against
 * one shared envelope, and either packages them all or picks one artifact by file suffix. The AASX
 * exports choose a bundle options section and hand it to ExportAasxBundleTarget, which validates
 * the options before generating and picking the ".aasx" file.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Export.Registry {
  using System;
  using System.Text.Json;
  using System.Text.Json.Nodes;
  using Melronor.Aas;
  using Melronor.Export.Abstractions;
  using Melronor.Export.CadTwinMedia;
  using Melronor.Export.Electrical;
  using Melronor.Export.PlcOpen;
  using Melronor.Export.HmiScada;
  using Melronor.Export.TimingSafetyDiag;
  public static partial class StudioArtifactExport {
    /// <summary>
    /// Mutates eo in place, so callers pass a clone. It takes the first candidate accepted by the
    /// ContainsOptionKey predicate built from eo; if none is accepted, it creates a new section
    /// under defaultKey holding only the language.
    /// </summary>
    internal static void AssignLanguageToSection(string lang, JsonObject eo, FSharpList<string> candidates, string defaultKey) {
      var foundKey = ListModule.TryFind<string>(new ContainsOptionKey(eo), candidates);
      FSharpOption<string> keyOpt;
      string key;
      JsonNode node;
      JsonObject section;
      JsonObject target;
      if (foundKey != null) {
        keyOpt = foundKey;
        key = keyOpt.Value;
        node = eo[key];
        section = node as JsonObject;
        // A language already present is kept. A found key whose value is not an object is left
        // untouched, and no default section is created in that case.
        if (section != null && !(section.ContainsKey("language"))) {
          target = section;
          target["language"] = JsonValue.Create(lang, default);
        }
      } else {
        section = new JsonObject(default);
        JsonObject newSection = section;
        string propName = "language";
        string propValue = lang;
        newSection[propName] = JsonValue.Create(propValue, default);
        eo[defaultKey] = section;
      }
    }
    /// <summary>
    /// Derives a "shadow" section from "dpp" when shadow is absent and dpp is an object. Otherwise
    /// it only defaults the language of an existing or new "shadow" section. The input is cloned
    /// before any change.
    /// </summary>
    internal static JsonObject BuildShadowOptions(JsonObject engineeringOptions, string lang, Unit unitVar) {
      var options = engineeringOptions.DeepClone().AsObject();
      if (!options.ContainsKey("shadow")) {
        object dppNode = options["dpp"];
        if (dppNode is JsonObject) {
          JsonObject shadow = ((JsonObject)options["dpp"]).DeepClone().AsObject();
          // These passport-specific keys are stripped from the copied dpp section, so shadow
          // inherits only the remaining settings.
          FSharpList<string> list = FSharpList<string>.Cons("manufacturerName", FSharpList<string>.Cons("bpnManufacturer", FSharpList<string>.Cons("bpnFacility", FSharpList<string>.Cons("manufacturerPartId", FSharpList<string>.Cons("customerPartId", FSharpList<string>.Cons("delegatedServiceProviderId", FSharpList<string>.Cons("accessPolicyMode", FSharpList<string>.Cons("allowedReadBpn", FSharpList<string>.Cons("identificationLinkBaseUrl", FSharpList<string>.Cons("productTokenId", FSharpList<string>.Cons("includeEquipmentShell", FSharpList<string>.Cons("carbonFootprint", FSharpList<string>.Cons("standardSuiteProfile", FSharpList<string>.Cons("handoverDocumentation", FSharpList<string>.Cons("maintenanceInstructions", FSharpList<string>.Cons("predictiveMaintenance", FSharpList<string>.Empty))))))))))))))));
          FSharpList<string> tail = list.TailOrNull;
          // Walks the list until the empty list is reached, whose TailOrNull is null. With one
          // element, its head is removed once, then list becomes empty and the loop ends, so every
          // key is visited.
          while (tail != null) {
            string h = list.HeadOrDefault;
            bool removed = shadow.Remove(h);
            list = tail;
            tail = list.TailOrNull;
          }
          // A "language" already in dpp survives the copy and wins over lang.
          if (!(shadow.ContainsKey("language"))) {
            shadow["language"] = JsonValue.Create(lang, default);
          }
          options["shadow"] = shadow;
          return options;
        }
      }
      // Reached when "shadow" already exists or "dpp" is missing or not an object.
      AssignLanguageToSection(lang, options, FSharpList<string>.Cons("shadow", FSharpList<string>.Empty), "shadow");
      return options;
    }
    /// <summary>
    /// Precondition: normalizedLangOpt must be Some, because .Value is read unchecked;
    /// applyLanguageDefault only calls this with a normalized value. Every recognized branch clones
    /// before writing.
    /// </summary>
    internal static JsonObject ApplyFormatOptions(string fmt, JsonObject engineeringOptions, FSharpOption<string> normalizedLangOpt, Unit unitVar) {
      var langOpt = normalizedLangOpt;
      string lang = langOpt.Value;
      // Both the hyphenated and the dotted spellings of each grafcet format share the "grafcet"
      // section.
      if (
        string.Equals(fmt, "grafcet") ||
        string.Equals(fmt, "grafcet-zip") ||
        string.Equals(fmt, "grafcet-json") ||
        string.Equals(fmt, "grafcet-svg") ||
        string.Equals(fmt, "grafcet-html") ||
        string.Equals(fmt, "grafcet-pdf") ||
        string.Equals(fmt, "grafcet-dxf") ||
        string.Equals(fmt, "grafcet-agrafe") ||
        string.Equals(fmt, "grafcet.zip") ||
        string.Equals(fmt, "grafcet.json") ||
        string.Equals(fmt, "grafcet.svg") ||
        string.Equals(fmt, "grafcet.html") ||
        string.Equals(fmt, "grafcet.pdf") ||
        string.Equals(fmt, "grafcet.dxf") ||
        string.Equals(fmt, "grafcet.agrafe.xmi")
      ) {
        var options = engineeringOptions.DeepClone().AsObject();
        AssignLanguageToSection(lang, options, FSharpList<string>.Cons("grafcet", FSharpList<string>.Empty), "grafcet");
        return options;
      }
      else if (string.Equals(fmt, "scada-pdf") || string.Equals(fmt, "scada-html")) {
        var options = engineeringOptions.DeepClone().AsObject();
        // Candidate order decides which existing section gets the language. If options hold both
        // "scada" and "opcua", only "scada" is filled; with none of the three, a new "hmi-scada"
        // section is created.
        AssignLanguageToSection(lang, options, FSharpList<string>.Cons("hmi-scada", FSharpList<string>.Cons("scada", FSharpList<string>.Cons("opcua", FSharpList<string>.Empty))), "hmi-scada");
        return options;
      }
      else if (string.Equals(fmt, "cad-3d-pdf") || string.Equals(fmt, "3d-pdf") || string.Equals(fmt, "pdf-3d") || string.Equals(fmt, "cad-3d-dxf") || string.Equals(fmt, "3d-dxf") || string.Equals(fmt, "dxf-3d") || string.Equals(fmt, "cad-3d-dwg") || string.Equals(fmt, "3d-dwg") || string.Equals(fmt, "dwg-3d") || string.Equals(fmt, "sop-pdf") || string.Equals(fmt, "sop-xlsx") || string.Equals(fmt, "sop-html")) {
        var options = engineeringOptions.DeepClone().AsObject();
        AssignLanguageToSection(lang, options, FSharpList<string>.Cons("cad-twin-media", FSharpList<string>.Cons("cad-3d", FSharpList<string>.Cons("sop", FSharpList<string>.Empty))), "cad-twin-media");
        return options;
      }
      else if (string.Equals(fmt, "scene3d-build-html") || string.Equals(fmt, "scene3d-build-zip")) {
        var options = engineeringOptions.DeepClone().AsObject();
        // An existing "scene3d-build-html" section is preferred, but a new section is always
        // created under "cad-twin-media".
        AssignLanguageToSection(lang, options, FSharpList<string>.Cons("scene3d-build-html", FSharpList<string>.Cons("cad-twin-media", FSharpList<string>.Empty)), "cad-twin-media");
        return options;
      }
      else if (string.Equals(fmt, "cad-plc-pdf") || string.Equals(fmt, "plc-pdf") || string.Equals(fmt, "pdf-plc") || string.Equals(fmt, "electrical-pdf") || string.Equals(fmt, "cad-plc-dxf") || string.Equals(fmt, "plc-dxf") || string.Equals(fmt, "dxf-plc") || string.Equals(fmt, "electrical-dxf") || string.Equals(fmt, "cad-plc-dwg") || string.Equals(fmt, "plc-dwg") || string.Equals(fmt, "dwg-plc") || string.Equals(fmt, "electrical-dwg")) {
        var options = engineeringOptions.DeepClone().AsObject();
        AssignLanguageToSection(lang, options, FSharpList<string>.Cons("electrical", FSharpList<string>.Cons("io-bom", FSharpList<string>.Empty)), "electrical");
        return options;
      }
      else if (string.Equals(fmt, "fat-pdf") || string.Equals(fmt, "safety-pdf") || string.Equals(fmt, "safety-report-html") || string.Equals(fmt, "safety") || string.Equals(fmt, "safety-zip")) {
        var options = engineeringOptions.DeepClone().AsObject();
        AssignLanguageToSection(lang, options, FSharpList<string>.Cons("safety", FSharpList<string>.Empty), "safety");
        return options;
      }
      else if (string.Equals(fmt, "optimizer-pdf") || string.Equals(fmt, "optimizer-report-html") || string.Equals(fmt, "optimizer") || string.Equals(fmt, "optimizer-zip")) {
        var options = engineeringOptions.DeepClone().AsObject();
        AssignLanguageToSection(lang, options, FSharpList<string>.Cons("optimizer", FSharpList<string>.Empty), "optimizer");
        return options;
      }
      else if (string.Equals(fmt, "shadow-pdf") || string.Equals(fmt, "shadow-report-html") || string.Equals(fmt, "shadow") || string.Equals(fmt, "shadow-zip")) {
        // Shadow formats skip the clone here, because BuildShadowOptions clones on its own.
        return BuildShadowOptions(engineeringOptions, lang, default);
      }
      else if (string.Equals(fmt, "timing-pdf") || string.Equals(fmt, "timing-svg") || string.Equals(fmt, "timing-report-html") || string.Equals(fmt, "timing") || string.Equals(fmt, "timing-zip")) {
        var options = engineeringOptions.DeepClone().AsObject();
        AssignLanguageToSection(lang, options, FSharpList<string>.Cons("timing", FSharpList<string>.Empty), "timing");
        return options;
      }
      else if (string.Equals(fmt, "engineering-zip")) {
        var options = engineeringOptions.DeepClone().AsObject();
        // The bundle fills four sections independently, each with its own name as candidate and
        // default. "shadow" is handled here without the dpp derivation used for single shadow
        // formats.
        FSharpList<string> list = FSharpList<string>.Cons("timing", FSharpList<string>.Cons("optimizer", FSharpList<string>.Cons("safety", FSharpList<string>.Cons("shadow", FSharpList<string>.Empty))));
        FSharpList<string> tail = list.TailOrNull;
        while (tail != null) {
          string source_family = list.HeadOrDefault;
          AssignLanguageToSection(lang, options, FSharpList<string>.Cons(source_family, FSharpList<string>.Empty), source_family);
          list = tail;
          tail = list.TailOrNull;
        }
        return options;
      }
      else return engineeringOptions;
    }
    /// <summary>
    /// Accepts only ko, en, de or ja, after trimming and lowercasing. For example " EN " becomes
    /// "en" and is applied, while "fr", null, empty or whitespace return engineeringOptions
    /// unchanged.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    internal static JsonObject applyLanguageDefault(string fmt, FSharpOption<string> languageOpt, JsonObject engineeringOptions) {
      FSharpOption<string> langOpt;
      FSharpOption<string> normalized;
      if (languageOpt != null) {
        langOpt = languageOpt;
        if (string.IsNullOrWhiteSpace(langOpt.Value)){
          normalized = null;
        }
        else {
          string lang = langOpt.Value;
          string ln = lang.Trim().ToLowerInvariant();
          if (string.Equals(ln, "ko") || string.Equals(ln, "en") || string.Equals(ln, "de") || string.Equals(ln, "ja")) {
            normalized = FSharpOption<string>.Some(ln);
          }
          else {
            normalized = null;
          }
        }
      }
      else {
        normalized = null;
      }
      langOpt = normalized;
      if (langOpt != null) {
        return ApplyFormatOptions(fmt, engineeringOptions, langOpt, default);
      }
      else return engineeringOptions;
    }
    /// <summary>
    /// Wraps outFmt and fileName in an ArtifactResultMapper, which serves as the function applied
    /// to a generation result or its diagnostics.
    /// </summary>
    internal static FSharpFunc<FSharpResult<GeneratedFile, FSharpList<ExportDiagnostic>>, FSharpResult<StudioArtifactExportResult, Tuple<string, string>>> CreateArtifactWriter(string outFmt, string fileName) {
      return new ArtifactResultMapper(outFmt, fileName);
    }
    /// <summary>
    /// Strips a trailing "-zip" to find the family: "safety-zip" gives "safety", and
    /// "engineering-zip" gives "engineering", which means every family. Other names go to
    /// tryFamily, and OptionModule.GetValue throws if it finds none.
    /// </summary>
    internal static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> ExportEngineeringArtifact(string codeCommit, JsonObject engineeringOptions, string stem, ExportSnapshot snapshot, string sourceHash, string engineeringFormat, Unit unitVar) {
      string familyName;
      if (engineeringFormat.EndsWith("-zip", StringComparison.Ordinal)) {
        familyName = engineeringFormat.Substring(0, engineeringFormat.Length - 4);
      }
      else {
        familyName = engineeringFormat;
      }
      string requestedFamily = familyName;
      FSharpList<string> families;
      if (string.Equals(requestedFamily, "engineering")) {
        families = EngineeringExports.families;
      }
      else {
        families = FSharpList<string>.Cons(OptionModule.GetValue<string>(EngineeringExports.tryFamily(requestedFamily)), FSharpList<string>.Empty);
      }
      FSharpList<string> exportFamilies = families;
      // One envelope is resolved for all requested families and shared by every per-family export
      // below.
      JsonObject envelope = EngineeringExports.resolveEnvelopeForFamilies(exportFamilies, engineeringOptions);
      // Runs one export per family, keeping each family name paired with its export.
      FSharpList<Tuple<string, EngineeringExport>> exports = ListModule.Map<string, Tuple<string, EngineeringExport>>(new EngineeringExportByFamily(codeCommit, snapshot, sourceHash, engineeringFormat, envelope), exportFamilies);
      EngineeringArtifact artifact;
      if (engineeringFormat.EndsWith("-zip", StringComparison.Ordinal)) {
        // Zip formats package every export, and the file name is the stem joined by "-" to the
        // package's own name.
        artifact = EngineeringExports.package(exports);
        return CreateExportResult(engineeringFormat, stem + "-" + artifact.FileName, artifact.ContentType, artifact.Bytes);
      }
      else {
        string requestedSuffix;
        // Only "-pdf" and "-xlsx" have their own suffixes. Anything else, such as
        // "timing-report-html" or plain "timing", looks for ".html".
        if (engineeringFormat.EndsWith("-pdf", StringComparison.Ordinal)) {
          requestedSuffix = ".pdf";
        }
        else if (engineeringFormat.EndsWith("-xlsx", StringComparison.Ordinal)) {
          requestedSuffix = ".xlsx";
        }
        else {
          requestedSuffix = ".html";
        }
        // Only the first family's report is searched, which is the requested family when a single
        // one was resolved.
        var first = exports.Head;
        EngineeringExport report = first.Item2;
        string family = first.Item1;
        // The first artifact accepted by the ArtifactExtensionFilter for the suffix is returned.
        // If none matches, an error is returned instead of a fallback file.
        var match = ListModule.TryFind<EngineeringArtifact>(new ArtifactExtensionFilter(requestedSuffix), report.Artifacts);
        FSharpOption<EngineeringArtifact> matchOpt;
        if (match != null) {
          matchOpt = match;
          artifact = matchOpt.Value;
          return CreateExportResult(engineeringFormat, stem + "-" + artifact.FileName, artifact.ContentType, artifact.Bytes);
        }
        else {
          FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("%s artifact (%s) is unavailable because the %s report status is %s."));
          // Fails with EXPORT-E422_UNSUPPORTED and a message filled with the format, suffix,
          // family and report status. The status reads "INCONCLUSIVE" when the report has none.
          return FSharpResult<StudioArtifactExportResult, Tuple<string, string>>.NewError(new Tuple<string, string>("EXPORT-E422_UNSUPPORTED", FSharpFunc<string, string>.InvokeFast<string, string, string>(new ErrorMessageFormatter(format), engineeringFormat, requestedSuffix, family, EngineeringCommon.getText(report.Report, "status", "INCONCLUSIVE"))));
        }
      }
    }
    /// <summary>
    /// The studio package with its bundle options: the "aasx-bundle" section wins over "aasx";
    /// without either, the top-level lifecycle options are the bundle options.
    /// </summary>
    internal static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> ExportAasxArtifact(JsonObject engineeringOptions, string stem, ExportSnapshot snapshot, Unit unitVar) {
      // A section only wins when its value is a JSON object; a non-object "aasx-bundle" falls
      // through to "aasx". The last fallback clones the whole options object.
      JsonObject bundleOptions = engineeringOptions["aasx-bundle"] is JsonObject
        ? familyOptions(engineeringOptions, "aasx-bundle")
        : engineeringOptions["aasx"] is JsonObject
          ? familyOptions(engineeringOptions, "aasx")
          : engineeringOptions.DeepClone().AsObject();
      return ExportAasxBundleTarget("aasx", stem + ".aasx", snapshot, bundleOptions);
    }
    /// <summary>
    /// The product passport package; its options are the "dpp" section, else "aasx-bundle".
    /// </summary>
    internal static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> ExportDppAasxArtifact(string stem, ExportSnapshot snapshot, FSharpResult<JsonObject, FSharpList<ExportDiagnostic>> envelopeResult, Unit unitVar) {
      // Precondition: envelopeResult must be Ok, because ResultValue is read without checking.
      JsonObject envelope = envelopeResult.ResultValue;
      JsonObject bundleOptions = envelope["dpp"] is JsonObject
        ? familyOptions(envelope, "dpp")
        : familyOptions(envelope, "aasx-bundle");
      // The target name "dpp-aasx" selects the passport output from the bundle provider, and the
      // file is named stem plus ".dpp.aasx".
      return ExportAasxBundleTarget("dpp-aasx", stem + ".dpp.aasx", snapshot, bundleOptions);
    }
    internal static FSharpResult<StudioArtifactExportResult, Tuple<string, string>> ExportAasxBundleTarget(string target, string fileName, ExportSnapshot snapshot, JsonObject bundleOptions) {
      // Options are validated before generation, and validation diagnostics are returned through
      // failed without generating anything.
      var validated = Melronor.Export.AasxBundle.AasxBundleExportProvider.provider.ValidateOptions(bundleOptions);
      if (validated.IsError) {
        return failed(validated.ErrorValue);
      }
      // Generates for a one-element target set and keeps the file accepted by the ".aasx"
      // extension filter. pickFile's error is passed on unchanged.
      var package = pickFile(Melronor.Export.AasxBundle.AasxBundleExportProvider.generate(snapshot, SetModule.Singleton<string>(target), validated.ResultValue), new GeneratedFileExtensionFilter(".aasx"));
      if (package.IsError) {
        return failed(package.ErrorValue);
      }
      // Every bundle result carries the "application/aas+zip" content type, whatever the target.
      return CreateExportResult(target, fileName, "application/aas+zip", package.ResultValue.Bytes);
    }
  }
}
