/*
 * Builds JSON results for the studio host by checking request settings, calling the export,
 * sample-compilation and equivalence runtimes, and turning their failures into 422 InputError
 * responses. The artifact export checks the source and each setting before calling the exporter,
 * and passes along a commit hash read from the assembly's informational version. SILS sample
 * loading resolves a samples directory, picks the profile and instance files, and compiles them
 * into a one-element plant list. The equivalence report runs a closed-loop comparison and flattens
 * its summary into a JSON object. The setting readers share one rule: a missing setting yields the
 * default, and a value of the wrong type is rejected.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostWorkbench {
  public static JsonNode buildArtifactExportNode(string source, JsonObject settings) {
    // The BOM check runs before any setting is read, so a source containing U+FEFF anywhere fails
    // even when the settings are also bad.
    if (source != null && source.Contains('\uFEFF')) throw new InputError(422, "DS2-E001", "UTF-8 BOM is not allowed in DSL source.", null);
    // A missing format becomes null through the option access and then reaches invalid, so format
    // is the only required setting here.
    var format = StudioWeb.ReadBoundedOptionalString(settings, "format", 64, "format must be a string of at most 64 characters.")?.Value ?? invalid<string>("format is required for artifactExport.");
    var name = StudioWeb.ReadBoundedOptionalString(settings, "name", 180, "name must be a string of at most 180 characters.");
    var scanPeriodMs = readOptionalScanPeriodMs(settings);
    var language = StudioWeb.ReadBoundedOptionalString(settings, "language", 16, "language must be a string of at most 16 characters.");
    // A null FSharpOption is F#'s None, so when language is absent the exporter receives None.
    FSharpOption<string> languageOpt = null!;
    if (language != null) {
      var normalizedLanguage = language.Value.Trim().ToLowerInvariant();
      // Only the first two characters are kept after trimming and lowercasing, so "EN-us" becomes
      // "en" and "german" becomes "ge", which is rejected; a one-letter value such as "k" is kept
      // whole and also rejected.
      var lang2 = normalizedLanguage.Length >= 2 ? normalizedLanguage.Substring(0, 2) : normalizedLanguage;
      if (string.Equals(lang2, "ko") || string.Equals(lang2, "en") || string.Equals(lang2, "de") || string.Equals(lang2, "ja"))
        languageOpt = FSharpOption<string>.Some(lang2);
      else
        languageOpt = invalid<FSharpOption<string>>("language must be one of ko, en, de, ja.");
    }
    var engineeringOptions = settings["engineeringOptions"];
    // A missing value becomes an empty object; an object is accepted only if its serialized UTF-8
    // size is at most 8,388,608 bytes; arrays, scalars and larger objects are rejected.
    var engineeringOptionsObj =
      engineeringOptions == null
        ? new JsonObject()
        : engineeringOptions is JsonObject eo && Utf8Encoding.GetByteCount(eo.ToJsonString()) <= 8 * 1024 * 1024
            ? eo
            : invalid<JsonObject>("engineeringOptions must be an object of at most 8 MiB.");
    var infoAttr = System.Reflection.Assembly.GetExecutingAssembly()
      .GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false);
    var hostVersionOpt = SeqModule.TryHead(SeqModule.Cast<System.Reflection.AssemblyInformationalVersionAttribute>(infoAttr));
    // The commit is the second '+' segment, so "1.4.0+ABC..." yields "ABC..."; with no '+' TryItem
    // returns None and the commit is empty.
    var hostCommitOpt = hostVersionOpt != null
      ? ArrayModule.TryItem(1, hostVersionOpt.Value.InformationalVersion.Split('+'))
      : null;
    var hostCommit = hostCommitOpt?.Value ?? "";
    // Only the first 40 characters are checked with HexDigitPredicate and kept, lowercased; a
    // shorter or failing value passes an empty commit to the exporter.
    var commit40 = hostCommit.Length >= 40 && SeqModule.ForAll(HexDigitPredicate.Instance, hostCommit.Substring(0, 40))
      ? hostCommit.Substring(0, 40).ToLowerInvariant()
      : "";
    var exportResult =
      Melronor.Export.Registry.StudioArtifactExport.exportWithLanguage(
        source, format, name, scanPeriodMs, languageOpt, engineeringOptionsObj, commit40);
    // On success the result is handed to BuildArtifactExportJson with a null final argument, so no
    // extra error detail accompanies it.
    if (!exportResult.IsError) return BuildArtifactExportJson(source, scanPeriodMs, exportResult, null);
    var exportCode = exportResult.ErrorValue.Item1;
    var exportMessage = exportResult.ErrorValue.Item2;
    // Only this export code gets the extra "REAL_EQ_REQUIRES_LREAL" hint; every other export error
    // is rethrown as 422 with its own code and message.
    if (string.Equals(exportCode, "PLC_NUMERIC_PROFILE_UNSUPPORTED"))
      throw new InputError(422, exportCode, exportMessage, FSharpOption<string>.Some("REAL_EQ_REQUIRES_LREAL"));
    throw new InputError(422, exportCode, exportMessage, null);
  }

  /// Read an optional boolean setting. Missing returns the supplied default; a non-boolean value is rejected
  /// as invalid input.
  internal static bool readOptionalBoolSetting(JsonObject settings, string name, bool defaultVal) {
    var node = settings[name];
    if (node == null) return defaultVal;
    // TryGetValue<bool> fails on a JSON string such as "true", so only a real JSON boolean passes.
    if (node is JsonValue jv && jv.TryGetValue<bool>(out var bv)) return bv;
    return invalid<bool>(name + " must be a boolean.");
  }

  /// Read an optional integer setting within [minVal, maxVal]. Missing returns the supplied default; an
  /// integer outside the range or a non-integer value is rejected as invalid input.
  internal static int readOptionalIntRangeSetting(JsonObject settings, string name, int minVal, int maxVal, int defaultVal) {
    var node = settings[name];
    if (node == null) return defaultVal;
    // A fractional number or one outside Int32 fails TryGetValue<int>; with a range of 1 to 100, a
    // value of 0 fails the bounds check and gets the same message.
    if (node is JsonValue jv && jv.TryGetValue<int>(out var iv) && iv >= minVal && iv <= maxVal) return iv;
    return invalid<int>($"{name} must be an integer from {minVal} to {maxVal}.");
  }

  internal static bool ContainsNormalizedName<T>(string normalized, T context, FSharpList<string> candidates) {
    // The comparison is exact and ordinal, so callers must trim and lowercase first; an empty
    // candidate list returns false.
    foreach (var candidate in candidates) if (string.Equals(normalized, candidate)) return true;
    return false;
  }

  internal static bool ContainsNormalizedKey<T>(string normalized, T context, FSharpList<string> candidates) {
    foreach (var candidate in candidates) if (string.Equals(normalized, candidate)) return true;
    return false;
  }

  /// Load the named SILS sample and compile it into a single plant program.
  internal static FSharpList<PlantProgram> loadSamplePlantOpt(string repoRoot, string sampleName) {
    // Trimming and lowercasing let " Conveyor " match the lowercase allow-lists below.
    var normalizedSample = sampleName.Trim().ToLowerInvariant();
    var allowedExtensions = ListModule.OfArray(new[] { "pneumatic", "conveyor", "robot", "sync", "fourbar" });
    var isExtensionSample = ContainsNormalizedName(normalizedSample, normalizedSample, allowedExtensions);
    var allowedRootSamples = ListModule.OfArray(new[] { "servo", "vfd", "xy" });
    var isRootSample = ContainsNormalizedKey(normalizedSample, normalizedSample, allowedRootSamples);
    // Nine names are accepted: five extension samples, the three root samples and "production";
    // anything else is rejected before the file system is touched.
    if (!isExtensionSample &&
        !string.Equals(normalizedSample, "production") &&
        !isRootSample)
      invalid<Unit>($"Unsupported SILS sampleName: {sampleName}");
    var candidates = new[] {
      Path.Combine(repoRoot, "samples", "sils"),
      Path.Combine(AppContext.BaseDirectory, "samples", "sils")
    };
    // TryFind returns the first existing directory in array order, so the repository copy wins
    // over the copy beside the application binaries.
    var samplesDir = ListModule.TryFind(DirectoryExistsPredicate.Instance, ListModule.OfArray(candidates));
    if (samplesDir == null) throw new InputError(422, "STUDIO_SILS_SAMPLE_MISSING", "SILS samples directory is not available on this host.", null);
    string scenarioDir;
    if (isExtensionSample)
      scenarioDir = Path.Combine(samplesDir.Value, "extensions");
    else if (string.Equals(normalizedSample, "production"))
      scenarioDir = Path.Combine(samplesDir.Value, "production");
    else
      scenarioDir = samplesDir.Value;
    // "production" is read from its own folder under the name "batch", for example
    // production/batch.profile.json.
    var scenarioName = string.Equals(normalizedSample, "production") ? "batch" : normalizedSample;
    var profilePath = Path.Combine(scenarioDir, scenarioName + ".profile.json");
    var instancePath = Path.Combine(scenarioDir, scenarioName + ".instance.json");
    // Both files must exist; if only one exists, the request fails with the same missing-sample
    // code as a missing directory.
    if (!File.Exists(profilePath) || !File.Exists(instancePath))
      throw new InputError(422, "STUDIO_SILS_SAMPLE_MISSING", $"Sample profile/instance files were not found for {normalizedSample}", null);
    var profile = JsonNode.Parse(File.ReadAllText(profilePath, Utf8Encoding))!.AsObject();
    var instance = JsonNode.Parse(File.ReadAllText(instancePath, Utf8Encoding))!.AsObject();
    // The compiled plant is wrapped as the only element of an F# list.
    return FSharpList<PlantProgram>.Cons(PlantIrCompiler.compile(profile, instance), FSharpList<PlantProgram>.Empty);
  }

  internal static bool ContainsValueOf<T>(string v, T context, FSharpList<string> candidates) {
    foreach (var candidate in candidates) if (string.Equals(v, candidate)) return true;
    return false;
  }

  /// Run the independent closed-loop equivalence comparison. The run length is the scan budget at 10 ms per
  /// scan, rounded up to a multiple of 10 ms and never shorter than 10000 ms.
  internal static JsonNode BuildEquivalenceReportNode(
      string source, FSharpList<PlantProgram> plants, string entryRef, string termRef,
      int scanPeriodMs, int maxScans, string runId, Unit unitVar) {
    // The "-eq" suffix keeps the equivalence run's id distinct from the caller's run id.
    var equivalenceRunId = runId + "-eq";
    // For maxScans = 1500 this gives 15000 ms, while 500 scans gives 5000 ms, which the floor
    // raises to 10000; zero or negative maxScans goes through Max(1, ...) to 10 ms and also ends
    // at 10000.
    var lengthMs = Math.Max(10000, (Math.Max(1, maxScans * 10) + 9) / 10 * 10);
    // The comparison runs with no scripted sensor sequences.
    var options = new SilsExecutionOptions(FSharpOption<int>.Some(lengthMs), FSharpList<SilsSensorSequence>.Empty);
    var summary = XilsEquivalenceRuntime.runIndependentClosedLoopComparisonWithPeriod(
      equivalenceRunId, source, plants,
      entryRef, termRef,
      scanPeriodMs,
      maxScans,
      options,
      false);
    // Absent options and an empty manifest hash become JSON nulls. Summary nodes are deep-cloned
    // because a JsonNode can belong to only one parent, and this keeps the summary's own tree
    // intact.
    return BuildJsonObject(ListModule.OfArray(new[] {
      Tuple.Create<string, JsonNode>("runId", JsonValue.Create(summary.RunId)),
      Tuple.Create<string, JsonNode>("mode", JsonValue.Create(summary.Mode)),
      Tuple.Create<string, JsonNode>("verdict", JsonValue.Create(summary.Verdict)),
      Tuple.Create<string, JsonNode>("equivalent", JsonValue.Create(summary.Equivalent)),
      Tuple.Create<string, JsonNode>("reasonCode", summary.ReasonCodeOpt != null ? JsonValue.Create(summary.ReasonCodeOpt.Value) : null),
      Tuple.Create<string, JsonNode>("detail", summary.DetailOpt != null ? JsonValue.Create(summary.DetailOpt.Value) : null),
      Tuple.Create<string, JsonNode>("modelManifestSha256", string.IsNullOrEmpty(summary.ModelManifestSha256) ? null : JsonValue.Create(summary.ModelManifestSha256)),
      Tuple.Create<string, JsonNode>("totalScans", JsonValue.Create(summary.TotalScans)),
      Tuple.Create<string, JsonNode>("firstDivergence", summary.FirstDivergenceOpt != null ? summary.FirstDivergenceOpt.Value.DeepClone() : null),
      Tuple.Create<string, JsonNode>("receipt", summary.ReceiptJson.DeepClone())
    }));
  }
}
