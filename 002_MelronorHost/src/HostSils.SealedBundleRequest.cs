/*
 * Handles a sealed-bundle SILS run request. ResolveBundleRequest asks the host state to resolve
 * the bundle reference and turns a resolution error into a REJECTED response carrying that error's
 * status code. On success it hands the result to ValidateSealedBundleRequest, which settles the
 * scan period, checks it against the plants with ValidateScanPeriod, answers 409 on a period or
 * source-hash mismatch, and otherwise passes everything on to idf. BuildReceiptResponse turns a
 * finished run summary into a 200 response, preferring values from the summary's receipt JSON and
 * deriving defaults where the receipt lacks them. ParsePlantInputs and ReadStringField read
 * request fields and throw InvalidOperationException with SILS_-prefixed messages on malformed
 * input.
 */
using System;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Text.Json.Nodes;
using static Melronor.Host.HostStateModule;
using static Melronor.ArtifactScan.XilsReceiptContract;
namespace Melronor.Host;

public static partial class HostSils {
  /// <summary>
  /// Always returns status 200, because rejections are produced earlier in the flow. Verdict and
  /// baseline come from the receipt when present and are derived from the summary otherwise, and
  /// the loaded artifact hash falls back to an empty string.
  /// </summary>
  internal static Tuple<int, JsonObject> BuildReceiptResponse(FSharpOption<JsonNode> bundleRefOpt, string targetLayer, Melronor.Runtime.SilsArtifactClosedLoop.PlcSilsRunSummary summary) {
    string loadedArtifactSha;
    bool hasLoadedShaKey;
    // The receipt itself may be null, so the key test is guarded. A key that is present but holds
    // JSON null is treated as absent by the check that follows.
    if ((object)summary.ReceiptJson != (object)null) {
      hasLoadedShaKey = summary.ReceiptJson.ContainsKey("loadedArtifactSha256");
    }
    else {
      hasLoadedShaKey = false;
    }
    if (hasLoadedShaKey && !((object)summary.ReceiptJson["loadedArtifactSha256"] == (object)null)) {
      // GetValue<string> throws when the stored value is not a JSON string, for example a number.
      loadedArtifactSha = summary.ReceiptJson["loadedArtifactSha256"].GetValue<string>();
    }
    else {
      loadedArtifactSha = "";
    }
    JsonArray logs = new JsonArray();
    FSharpList<string> lines = summary.LogLines;
    // In an F# list only the empty terminator has a null TailOrNull, so this visits each log line
    // once, in list order.
    while (lines.TailOrNull != null) {
      logs.Add(global::System.Text.Json.JsonSerializer.SerializeToNode<string>(lines.HeadOrDefault));
      lines = lines.TailOrNull;
    }
    JsonNode verdictNode;
    bool hasVerdictKey;
    if ((object)summary.ReceiptJson != (object)null) {
      hasVerdictKey = summary.ReceiptJson.ContainsKey("verdict");
    }
    else {
      hasVerdictKey = false;
    }
    if (hasVerdictKey && !((object)summary.ReceiptJson["verdict"] == (object)null)) {
      // A JsonNode can have only one parent, and the receipt object itself is also attached under
      // "receipt" below, so the verdict is cloned rather than reattached.
      verdictNode = summary.ReceiptJson["verdict"].DeepClone();
    }
    else {
      string verdictText;
      // Derived verdict: PASS only if the run completed, ST/LD equivalence held and there is no
      // fault (None is null). For example, Completed and StLdEquivalent both true with fault "x"
      // still gives FAIL.
      if (summary.Completed && summary.StLdEquivalent && (object)summary.FaultOpt == (object)null) {
        verdictText = "PASS";
      }
      else {
        verdictText = "FAIL";
      }
      verdictNode = global::System.Text.Json.JsonSerializer.SerializeToNode<string>(verdictText);
    }
    JsonNode baselineNode;
    bool hasBaselineKey;
    if ((object)summary.ReceiptJson != (object)null) {
      hasBaselineKey = summary.ReceiptJson.ContainsKey("dsSilsBaseline");
    }
    else {
      hasBaselineKey = false;
    }
    if (hasBaselineKey && !((object)summary.ReceiptJson["dsSilsBaseline"] == (object)null)) {
      // Cloned for the same single-parent reason as the verdict.
      baselineNode = summary.ReceiptJson["dsSilsBaseline"].DeepClone();
    }
    else {
      // A missing or null baseline is reported as false.
      baselineNode = global::System.Text.Json.JsonSerializer.SerializeToNode<bool>(false);
    }
    Tuple<string, JsonNode> statusField = new Tuple<string, JsonNode>("status", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("OK"));
    Tuple<string, JsonNode> executionConfigField = new Tuple<string, JsonNode>("executionConfig", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("PLC_SILS"));
    Tuple<string, JsonNode> controllerKindField = new Tuple<string, JsonNode>("controllerKind", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("DS_ARTIFACT_RT"));
    Tuple<string, JsonNode> targetLayerField = new Tuple<string, JsonNode>("targetLayer", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(targetLayer));
    Tuple<string, JsonNode> runIdField = new Tuple<string, JsonNode>("runId", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.RunId));
    Tuple<string, JsonNode> verdictField = new Tuple<string, JsonNode>("verdict", verdictNode);
    Tuple<string, JsonNode> baselineField = new Tuple<string, JsonNode>("dsSilsBaseline", baselineNode);
    Tuple<string, JsonNode> backendKindField = new Tuple<string, JsonNode>("backendKind", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.BackendKind));
    Tuple<string, JsonNode> programNameField = new Tuple<string, JsonNode>("programName", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.ProgramName));
    Tuple<string, JsonNode> programHashField = new Tuple<string, JsonNode>("programHash", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.ProgramHash));
    Tuple<string, JsonNode> loadedShaField = new Tuple<string, JsonNode>("loadedArtifactSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(loadedArtifactSha));
    string bundleRefKey = "bundleRef";
    JsonNode bundleRefNode;
    // An F# None option is null, so no bundle reference leaves the field's node null. A present
    // reference is cloned so the caller's node is not reparented.
    if ((object)bundleRefOpt != (object)null) {
      bundleRefNode = bundleRefOpt.Value.DeepClone();
    }
    else {
      bundleRefNode = null;
    }
    Tuple<string, JsonNode> bundleRefField = new Tuple<string, JsonNode>(bundleRefKey, bundleRefNode);
    Tuple<string, JsonNode> ioBindingField = new Tuple<string, JsonNode>("ioBindingSha256", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.IoBindingSha256));
    Tuple<string, JsonNode> usesModelStepField = new Tuple<string, JsonNode>("usesModelStep", global::System.Text.Json.JsonSerializer.SerializeToNode<int>(summary.UsesModelStep));
    Tuple<string, JsonNode> totalScansField = new Tuple<string, JsonNode>("totalScans", global::System.Text.Json.JsonSerializer.SerializeToNode<long>(summary.TotalScans));
    Tuple<string, JsonNode> completedField = new Tuple<string, JsonNode>("completed", global::System.Text.Json.JsonSerializer.SerializeToNode<bool>(summary.Completed));
    Tuple<string, JsonNode> terminalWorkIdField = new Tuple<string, JsonNode>("terminalWorkId", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(summary.TerminalWorkId));
    Tuple<string, JsonNode> stLdEquivalentField = new Tuple<string, JsonNode>("stLdEquivalent", global::System.Text.Json.JsonSerializer.SerializeToNode<bool>(summary.StLdEquivalent));
    string faultKey = "fault";
    FSharpOption<string> faultOpt = summary.FaultOpt;
    JsonNode faultNode;
    // The fault node stays null when the run recorded no fault.
    if ((object)faultOpt != (object)null) {
      faultNode = global::System.Text.Json.JsonSerializer.SerializeToNode<string>(faultOpt.Value);
    }
    else {
      faultNode = null;
    }
    // Output key order follows the Cons chain: status first, logs last.
    return new Tuple<int, JsonObject>(200, record(FSharpList<Tuple<string, JsonNode>>.Cons(statusField, FSharpList<Tuple<string, JsonNode>>.Cons(executionConfigField, FSharpList<Tuple<string, JsonNode>>.Cons(controllerKindField, FSharpList<Tuple<string, JsonNode>>.Cons(targetLayerField, FSharpList<Tuple<string, JsonNode>>.Cons(runIdField, FSharpList<Tuple<string, JsonNode>>.Cons(verdictField, FSharpList<Tuple<string, JsonNode>>.Cons(baselineField, FSharpList<Tuple<string, JsonNode>>.Cons(backendKindField, FSharpList<Tuple<string, JsonNode>>.Cons(programNameField, FSharpList<Tuple<string, JsonNode>>.Cons(programHashField, FSharpList<Tuple<string, JsonNode>>.Cons(loadedShaField, FSharpList<Tuple<string, JsonNode>>.Cons(bundleRefField, FSharpList<Tuple<string, JsonNode>>.Cons(ioBindingField, FSharpList<Tuple<string, JsonNode>>.Cons(usesModelStepField, FSharpList<Tuple<string, JsonNode>>.Cons(totalScansField, FSharpList<Tuple<string, JsonNode>>.Cons(completedField, FSharpList<Tuple<string, JsonNode>>.Cons(terminalWorkIdField, FSharpList<Tuple<string, JsonNode>>.Cons(stLdEquivalentField, FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>(faultKey, faultNode), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("receipt", summary.ReceiptJson), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("logs", logs), FSharpList<Tuple<string, JsonNode>>.Empty)))))))))))))))))))))));
  }

  /// <summary>
  /// Precondition: matchValue is the Ok case, because ResultValue is read without checking. The
  /// Error case is handled by ResolveBundleRequest before this is called.
  /// </summary>
  internal static Tuple<int, JsonObject> ValidateSealedBundleRequest(JsonObject body, FSharpOption<JsonNode> bundleRefOpt, FSharpOption<string> reqSourceOpt, FSharpList<PlantProgram> plants, FSharpOption<int> explicitPeriodOpt, int maxScans, string targetLayer, string runId, FSharpOption<string> topExpectedShaOpt, JsonNode bundleRefNode, FSharpResult<Tuple<SealedPlcBundle, FSharpOption<string>>, Tuple<int, string, string>> matchValue, Unit unitVar) {
    SealedPlcBundle bundle = matchValue.ResultValue.Item1;
    FSharpOption<string> topLevelSha = matchValue.ResultValue.Item2;
    // An explicit period wins over the bundle's. For example, explicit 10 with bundle 20 gives 10,
    // and no explicit value gives 20.
    int scanPeriodMs = Operators.DefaultArg<int>(explicitPeriodOpt, bundle.scanPeriodMs);
    // Runs before the mismatch check, so a period that plants cannot use surfaces as a thrown
    // exception rather than a 409.
    ValidateScanPeriod(scanPeriodMs, plants);
    bool periodMismatch;
    // A mismatch requires both a different value and an explicitly requested one. Explicit 10
    // against bundle 20 produces the 409 below.
    if (scanPeriodMs != bundle.scanPeriodMs) {
      periodMismatch = !((object)explicitPeriodOpt == (object)null);
    }
    else {
      periodMismatch = false;
    }
    if (periodMismatch) {
      string periodMessage = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>("SILS_BUNDLE_PERIOD_MISMATCH: requested scanPeriodMs %d differs from sealed bundle scanPeriodMs %d.")).Invoke(scanPeriodMs).Invoke(bundle.scanPeriodMs);
      return new Tuple<int, JsonObject>(409, record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("status", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("REJECTED")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("code", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("SILS_BUNDLE_PERIOD_MISMATCH")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("bundleRef", bundleRefNode.DeepClone()), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("message", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(periodMessage)), FSharpList<Tuple<string, JsonNode>>.Empty))))));
    }
    bool sourceMismatch;
    // The source hash is checked only when the request carries source text; without it the check
    // is skipped.
    if ((object)reqSourceOpt != (object)null) {
      string requestSource = reqSourceOpt.Value;
      // The hash of the request source is compared to the sealed bundle's hash ignoring case, so
      // upper- or lower-case hex both match.
      sourceMismatch = !string.Equals(sha256Utf8Prefixed(requestSource), bundle.sourceSha256, global::System.StringComparison.OrdinalIgnoreCase);
    }
    else {
      sourceMismatch = false;
    }
    if (sourceMismatch) {
      return new Tuple<int, JsonObject>(409, record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("status", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("REJECTED")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("code", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("SILS_BUNDLE_SOURCE_MISMATCH")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("bundleRef", bundleRefNode.DeepClone()), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("message", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("SILS_BUNDLE_SOURCE_MISMATCH: request source SHA-256 does not match sealed bundle sourceSha256.")), FSharpList<Tuple<string, JsonNode>>.Empty))))));
    }
    // Passes on the resolved bundle, its top-level hash option and the settled period; the
    // trailing null is the F# unit argument.
    return idf(body, bundleRefOpt, plants, maxScans, targetLayer, runId, topExpectedShaOpt, bundle, topLevelSha, scanPeriodMs, null);
  }

  /// <summary>
  /// Precondition: bundleRefOpt must be Some, since its Value is read directly.
  /// </summary>
  internal static Tuple<int, JsonObject> ResolveBundleRequest(HostState state, JsonObject body, FSharpOption<JsonNode> bundleRefOpt, FSharpOption<string> reqSourceOpt, FSharpList<PlantProgram> plants, FSharpOption<int> explicitPeriodOpt, int maxScans, string targetLayer, string runId, FSharpOption<string> topExpectedShaOpt, Unit unitVar) {
    JsonNode bundleRefNode = bundleRefOpt.Value;
    // The explicit period is passed into resolution as well as being checked again afterwards.
    FSharpResult<Tuple<SealedPlcBundle, FSharpOption<string>>, Tuple<int, string, string>> resolved = state.TryResolveSealedPlcBundleWithPeriod(bundleRefNode, explicitPeriodOpt);
    // Tag 1 is the Error case of FSharpResult. Its tuple holds (status, code, message), and the
    // status is returned as the response status unchanged.
    if (resolved.Tag == 1) {
      Tuple<int, string, string> error = resolved.ErrorValue;
      string code = error.Item2;
      int status = error.Item1;
      string message = error.Item3;
      return new Tuple<int, JsonObject>(status, record(FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("status", global::System.Text.Json.JsonSerializer.SerializeToNode<string>("REJECTED")), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("code", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(code)), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("bundleRef", bundleRefNode.DeepClone()), FSharpList<Tuple<string, JsonNode>>.Cons(new Tuple<string, JsonNode>("message", global::System.Text.Json.JsonSerializer.SerializeToNode<string>(message)), FSharpList<Tuple<string, JsonNode>>.Empty))))));
    }
    // Passes the whole result so the validator can unwrap the Ok value itself.
    return ValidateSealedBundleRequest(body, bundleRefOpt, reqSourceOpt, plants, explicitPeriodOpt, maxScans, targetLayer, runId, topExpectedShaOpt, bundleRefNode, resolved, null);
  }

  /// <summary>
  /// Accepts either raw JSON text fields or parsed object fields, never a mix. Both paths end in
  /// the same PlantIrCompiler.compile call.
  /// </summary>
  internal static PlantProgram ParsePlantInputs(JsonObject input) {
    JsonObject profile;
    JsonObject instance;
    bool hasTextInputs;
    // Text mode is chosen if either text key is present. Any object key alongside it is then
    // rejected, even if only one of each kind appears.
    if (input.ContainsKey("profileText")) {
      hasTextInputs = true;
    }
    else {
      hasTextInputs = input.ContainsKey("instanceText");
    }
    if (hasTextInputs) {
      bool hasObjectInputs;
      if (input.ContainsKey("profile")) {
        hasObjectInputs = true;
      }
      else {
        hasObjectInputs = input.ContainsKey("instance");
      }
      if (hasObjectInputs) {
        throw new global::System.InvalidOperationException("SILS_REQUEST_INVALID: choose raw JSON text or object inputs, not both");
      }
      // JsonNode.Parse throws on malformed JSON, and AsObject throws if the top-level value is not
      // a JSON object.
      profile = global::System.Text.Json.Nodes.JsonNode.Parse(text(input, "profileText"), null, default(global::System.Text.Json.JsonDocumentOptions)).AsObject();
      instance = global::System.Text.Json.Nodes.JsonNode.Parse(text(input, "instanceText"), default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>), default(global::System.Text.Json.JsonDocumentOptions)).AsObject();
    }
    else {
      bool hasBothObjects;
      // Object mode needs both keys. For example, a body with only "profile" fails with
      // SILS_INPUTS_REQUIRED.
      if (input.ContainsKey("profile")) {
        hasBothObjects = input.ContainsKey("instance");
      }
      else {
        hasBothObjects = false;
      }
      if (!hasBothObjects) {
        throw new global::System.InvalidOperationException("SILS_INPUTS_REQUIRED: complete profile/instance JSON inputs required");
      }
      // AsObject throws if either value is an array or a scalar instead of an object.
      profile = input["profile"].AsObject();
      instance = input["instance"].AsObject();
    }
    return PlantIrCompiler.compile(profile, instance);
  }

  /// <summary>
  /// Returns the fallback for a missing key or a JSON null value, and the trimmed text for a
  /// string. Any other value, such as 5, true or an object, throws.
  /// </summary>
  internal static string ReadStringField(JsonObject body, string key, string fallback) {
    bool hasValue;
    if (body.ContainsKey(key)) {
      hasValue = !((object)body[key] == (object)null);
    }
    else {
      hasValue = false;
    }
    if (!hasValue) {
      return fallback;
    }
    // The cast yields null for objects and arrays, which leads to the second throw.
    global::System.Text.Json.Nodes.JsonValue value = body[key] as global::System.Text.Json.Nodes.JsonValue;
    if ((object)value != (object)null) {
      string result = "";
      // TryGetValue<string> fails for numbers and booleans, so those reach the first throw.
      if (value.TryGetValue<string>(out result)) {
        return result.Trim();
      }
      string message_1 = "SILS_REQUEST_INVALID: " + key + " must be a string";
      throw new global::System.InvalidOperationException(message_1);
    }
    string message_2 = "SILS_REQUEST_INVALID: " + key + " must be a string";
    throw new global::System.InvalidOperationException(message_2);
  }

  /// <summary>
  /// Every plant's period in nanoseconds must evenly divide the scan period, and the method throws
  /// on the first plant that does not. An empty plant list passes.
  /// </summary>
  internal static void ValidateScanPeriod(int scanPeriodMs, FSharpList<PlantProgram> plants) {
    // Widened to long before multiplying: 3000 ms times 1,000,000 is 3,000,000,000, which would
    // overflow int.
    long scanPeriodNs = (long)scanPeriodMs * 1000000L;
    FSharpList<PlantProgram> remaining = plants;
    while (remaining.TailOrNull != null) {
      PlantProgram plant = remaining.HeadOrDefault;
      bool incompatible;
      // A plant period of zero or less is always rejected, which also keeps the modulo below from
      // dividing by zero.
      if (plant.PeriodNs > 0L) {
        // The >= test also rejects a zero or negative scan period. For example, 10 ms is
        // 10,000,000 ns: a plant period of 5,000,000 divides it and passes, while 4,000,000 leaves
        // a remainder of 2,000,000 and fails.
        incompatible = !(scanPeriodNs >= plant.PeriodNs && scanPeriodNs % plant.PeriodNs == 0L);
      }
      else {
        incompatible = true;
      }
      if (incompatible) {
        // The message names the offending plant's instance id and gives both periods in
        // nanoseconds.
        string message = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>>, Unit, string, string, Tuple<int, long, string, long>>("SILS_ECAPABILITY: PLC scanPeriodMs (%dms = %d ns) must be a positive integer multiple of vPlant '%s' period (%d ns).")).Invoke(scanPeriodMs).Invoke(scanPeriodNs).Invoke(plant.InstanceId).Invoke(plant.PeriodNs);
        throw new global::System.InvalidOperationException(message);
      }
      remaining = remaining.TailOrNull;
    }
  }
}
