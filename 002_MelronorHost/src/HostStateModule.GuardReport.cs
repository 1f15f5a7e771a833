/*
 * Turns a guard-input failure into a structured JSON report, and provides small JSON readers, a
 * base64url id decoder and a sealed-PLC-bundle cache. BuildGuardReport works out a reason code
 * from the exception message, sets report flags from that code and from an optional snapshot hint,
 * and then attaches exactly one fix-guidance entry picked by a fixed order of checks. The readers
 * differ mainly in what they do with absent, null or wrongly typed fields: return None (null),
 * return a default, or throw. The three cache helpers write into the shared sealedPlcBundles
 * dictionary on HostState, using a key or a normalized hash.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostStateModule
{
  internal static JsonObject BuildGuardReport(global::Melronor.Ir.GuardInputUnavailableException ex, Unit unitVar)
  {
    JsonObject report = new JsonObject();
    report["code"] = JsonValue.Create("GUARD-E422_UNSUPPORTED_OR_UNMEASURED");
    report["message"] = JsonValue.Create(ex.Message);
    // Starts as NOT_RUN; only the TOKEN_FIELD_STORE_SINGLE_PRODUCT case below replaces it.
    report["runtimeExecution"] = JsonValue.Create("NOT_RUN");

    string reasonCode;
    // For the prefixed form, the reason code is the first space-delimited word after the prefix.
    // For example, "GUARD-E422_UNSUPPORTED_OR_UNMEASURED: TOKEN_FORK_BRANCH_READ_UNSUPPORTED in
    // W1" gives TOKEN_FORK_BRANCH_READ_UNSUPPORTED. With no space, or a space at index 0, the
    // whole remainder is used.
    if (ex.Message.StartsWith("GUARD-E422_UNSUPPORTED_OR_UNMEASURED: ", StringComparison.Ordinal))
    {
      string rest = ex.Message.Substring("GUARD-E422_UNSUPPORTED_OR_UNMEASURED: ".Length);
      int space = rest.IndexOf(' ');
      reasonCode = space > 0 ? rest.Substring(0, space) : rest;
    }
    else if (ex.Message.StartsWith("TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED:", StringComparison.Ordinal))
      reasonCode = "TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED";
    else
      reasonCode = "";

    bool profileUnsupported;
    if (ex.Message.StartsWith("TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED:", StringComparison.Ordinal))
    {
      profileUnsupported = true;
    }
    else
    {
      // These six codes mark limits of the execution profile; profileUnsupported comes from
      // ListContainsValue over reasonCode and this list.
      FSharpList<string> profileCodes = FSharpList<string>.Cons("TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED", FSharpList<string>.Cons("TOKEN_HANDOVER_SAME_SCAN_UNSUPPORTED", FSharpList<string>.Cons("TOKEN_ASSIGN_PASSIVE_SYSTEM_UNSUPPORTED", FSharpList<string>.Cons("STUB_CONDITIONAL_PATH_UNSUPPORTED", FSharpList<string>.Cons("TOKEN_FIELD_STORE_SINGLE_PRODUCT", FSharpList<string>.Cons("TOKEN_FORK_BRANCH_READ_UNSUPPORTED", FSharpList<string>.Empty))))));
      profileUnsupported = ListContainsValue<string>(reasonCode, reasonCode, profileCodes);
    }

    FSharpOption<JsonObject> snapshotHint;
    // A missing hint, or one that does not parse to a JSON object, stays None (null); parse errors
    // are swallowed rather than failing the report.
    if (string.IsNullOrEmpty(ex.SnapshotHint))
    {
      snapshotHint = null;
    }
    else
    {
      try
      {
        snapshotHint = JsonNode.Parse(ex.SnapshotHint) is JsonObject hintObject ? FSharpOption<JsonObject>.Some(hintObject) : null;
      }
      catch (Exception)
      {
        snapshotHint = null;
      }
    }

    // Set whenever a hint parsed to an object, even when a reason-specific branch below produces
    // the guidance and inputSnapshotHint is never added.
    report["inputSnapshotRequired"] = JsonValue.Create(snapshotHint != null);
    if (!string.IsNullOrEmpty(ex.Reference))
      report["reference"] = JsonValue.Create(ex.Reference);
    if (profileUnsupported)
      report["reasonCode"] = JsonValue.Create("EXECUTION_PROFILE_UNSUPPORTED");
    if (string.Equals(reasonCode, "TOKEN_FIELD_STORE_SINGLE_PRODUCT"))
      report["runtimeExecution"] = JsonValue.Create("EXECUTED_RESULT_WITHHELD");
    // guardReason is left out when no reason code was found.
    if (!string.Equals(reasonCode, ""))
      report["guardReason"] = JsonValue.Create(reasonCode);

    JsonArray fixGuidance = new JsonArray();
    // The legacy case needs both the reason code and the literal "ds2 v1" in the message; without
    // that text the code matches no later branch and ends up in the snapshot or generic branch.
    bool legacyTokenWrite = string.Equals(reasonCode, "TOKEN_ASSIGNMENT_EXECUTION_UNSUPPORTED") && ex.Message.Contains("ds2 v1", StringComparison.Ordinal);
    if (legacyTokenWrite)
    {
      fixGuidance.Add((JsonNode) CreateErrorObject("GUARD-E422_LEGACY_TOKEN_WRITE", "ds2 v1 does not apply token.<field> writes. Migrate the source to ds2 v2 (melronor.migrate) and verify the migrated source; keep the guard and the assignment. Until then report COMPILED_UNVERIFIED."));
    }
    else if (string.Equals(reasonCode, "TOKEN_FIELD_STORE_SINGLE_PRODUCT"))
    {
      JsonObject guidance = CreateErrorObject("GUARD-E422_SINGLE_PRODUCT", "The run admitted or planned several products of one kind (or of two kinds that share a field) and a guard reads a product field that a TokenAssign writes; one field store cannot keep them apart. Verify one product of each kind (one command each, with the scans in example) and report that later products were not verified. Keep the source as written.");
      // Group 1 captures the literal externalStimulus object for key "0", and group 2 captures an
      // optional scan count. Both are copied into a runnable example.
      Match match = Regex.Match(ex.Message, "externalStimulus (\\{\"0\": \\[[^\\]]*\\]\\})(?: and scans (\\d+))?");
      if (match.Success)
      {
        // If the captured JSON or the integer fails to parse, the guidance is still added, only
        // without its example.
        try
        {
          JsonObject example = new JsonObject();
          example["tool"] = JsonValue.Create("melronor.verify.run");
          JsonObject arguments = new JsonObject();
          arguments["source"] = JsonValue.Create("<the same complete source>");
          arguments["externalStimulus"] = JsonNode.Parse(match.Groups[1].Value);
          if (match.Groups[2].Success)
            arguments["scans"] = JsonValue.Create(int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
          example["arguments"] = arguments;
          guidance["example"] = example;
        }
        catch (Exception)
        {
        }
      }
      fixGuidance.Add((JsonNode) guidance);
    }
    else if (string.Equals(reasonCode, "TOKEN_ASSIGN_PASSIVE_SYSTEM_UNSUPPORTED"))
      fixGuidance.Add((JsonNode) CreateErrorObject("GUARD-E422_EXECUTION_PROFILE", "A conditional or multi-branch token write inside a passive subsystem could not be folded into the 1-Hop PLC API boundary stub (also omitted from exported PLC). Move the token write into the calling active Work or simplify the passive path so closed verification and exported PLC agree."));
    else if (string.Equals(reasonCode, "STUB_CONDITIONAL_PATH_UNSUPPORTED"))
      fixGuidance.Add((JsonNode) CreateErrorObject("GUARD-E422_EXECUTION_PROFILE", "An open-loop conditional or reuse completed path inside a 1-Hop PLC API boundary stub cannot be represented accurately in the exported open-loop PLC stub. Move the condition or reuse to the active caller or add physical sensor input feedback so closed verification and exported PLC agree."));
    else if (string.Equals(reasonCode, "TOKEN_HANDOVER_SAME_SCAN_UNSUPPORTED") || string.Equals(reasonCode, "TOKEN_FORK_BRANCH_READ_UNSUPPORTED"))
      fixGuidance.Add((JsonNode) CreateErrorObject("GUARD-E422_EXECUTION_PROFILE", "The closed execution cannot run this token field shape faithfully (the message names the Works). It is an engine limitation, not a source defect: keep the source as written and report COMPILED_UNVERIFIED with this message."));
    else if (snapshotHint != null)
    {
      JsonObject hint = snapshotHint.Value;
      // Cloned because a JsonNode can have only one parent; the same hint object is attached again
      // under the example arguments.
      report["inputSnapshotHint"] = hint.DeepClone();
      JsonObject guidance = new JsonObject();
      guidance["code"] = JsonValue.Create("GUARD-E422_INPUT_SNAPSHOT");
      guidance["message"] = JsonValue.Create($"Call melronor.verify.run (or melronor.ai.probe / melronor.scene.render) again with the same source and inputSnapshot {ex.SnapshotHint}; the value is held fixed for every scan. Keep the guard in the source.");
      JsonObject example = new JsonObject();
      example["tool"] = JsonValue.Create("melronor.verify.run");
      JsonObject arguments = new JsonObject();
      arguments["source"] = JsonValue.Create("<the same complete source>");
      arguments["inputSnapshot"] = hint.DeepClone();
      example["arguments"] = arguments;
      guidance["example"] = example;
      fixGuidance.Add((JsonNode) guidance);
    }
    else
    {
      // Fallback when there is neither a recognized reason code nor a usable snapshot hint.
      JsonObject guidance = new JsonObject();
      guidance["code"] = JsonValue.Create("GUARD-E422_EXECUTION_PROFILE");
      guidance["message"] = JsonValue.Create("No inputSnapshot entry can supply this value; the message names the unsupported construct. Keep the source as written and report the limitation instead of deleting the guard or assignment.");
      fixGuidance.Add((JsonNode) guidance);
    }
    report["fixGuidance"] = fixGuidance;
    return report;
  }

  /// <summary>
  /// A missing key or JSON null gives None, a string gives Some, and any other value type throws
  /// Ds2SyntaxException with HOST-E422_INVALID_SDF_META.
  /// </summary>
  internal static FSharpOption<string> ReadMetaString(JsonObject obj, string k)
  {
    if (obj.ContainsKey(k))
    {
      JsonNode element = obj[k];
      if (element != null)
      {
        if (element is JsonValue jsonValue && jsonValue.TryGetValue<string>(out string result))
          return FSharpOption<string>.Some(result);
        throw new global::Melronor.Core.Ds2SyntaxException("HOST-E422_INVALID_SDF_META", $"Field '{k}' in melronor-sdf-meta/1.0 must be a string.");
      }
    }
    return null;
  }

  /// <summary>
  /// Trims and lower-cases the value, turning whitespace-only into None. GetValue&lt;string&gt; is
  /// not guarded, so a non-string value throws to the caller.
  /// </summary>
  internal static FSharpOption<string> ReadPayloadLowerString(FSharpOption<JsonObject> payloadOpt, string key)
  {
    if (payloadOpt != null)
    {
      JsonObject payload = payloadOpt.Value;
      if (payload.ContainsKey(key) && payload[key] != null)
      {
        string str = payload[key].GetValue<string>().Trim().ToLowerInvariant();
        return string.IsNullOrEmpty(str) ? null : FSharpOption<string>.Some(str);
      }
    }
    return null;
  }

  internal static FSharpOption<string> DecodeBase64UrlId(string rawId, Unit unitVar)
  {
    string str = Uri.UnescapeDataString(rawId.Trim());
    // Every character must pass Base64UrlCharPredicate before the padding is stripped; an empty id
    // fails here.
    bool allBase64Url = str.Length > 0 && SeqModule.ForAll<char>(Base64UrlCharPredicate.Instance, str);
    string trimmed = str.TrimEnd('=');
    // After trailing '=' is removed, an '=' left inside or a length of 1 mod 4 cannot be valid
    // base64, so None is returned without trying to decode.
    if (!allBase64Url || trimmed.Contains("=") || trimmed.Length % 4 == 1)
      return null;
    try
    {
      string input = trimmed.Replace('-', '+').Replace('_', '/');
      string base64String;
      // Restores standard padding: a remainder of 2 gets "==", 3 gets "=", and 0 needs none.
      switch (input.Length % 4)
      {
        case 2:
          base64String = input + "==";
          break;
        case 3:
          base64String = input + "=";
          break;
        default:
          base64String = input;
          break;
      }
      // The second argument makes invalid UTF-8 throw, which the catch turns into None, instead of
      // letting replacement characters through.
      UTF8Encoding utf8Encoding = new UTF8Encoding(false, true);
      string decoded = utf8Encoding.GetString(Convert.FromBase64String(base64String));
      // A decoded text that is blank or has any character failing PrintableCharPredicate is
      // rejected.
      if (!string.IsNullOrWhiteSpace(decoded) && SeqModule.ForAll<char>(PrintableCharPredicate.Instance, decoded))
        return FSharpOption<string>.Some(decoded);
      return null;
    }
    catch (Exception)
    {
      return null;
    }
  }

  /// <summary>
  /// An object value comes back as its serialized JSON text, and a non-blank string as itself.
  /// Arrays, numbers, booleans and blank strings give None.
  /// </summary>
  internal static FSharpOption<string> ReadNodeAsString(JsonObject p, string k)
  {
    if (p.ContainsKey(k) && p[k] != null)
    {
      JsonNode jsonNode = p[k];
      if (jsonNode is JsonObject jsonObject)
        return FSharpOption<string>.Some(jsonObject.ToJsonString());
      if (jsonNode is JsonValue jsonValue)
        return jsonValue.TryGetValue<string>(out string result) && !string.IsNullOrWhiteSpace(result) ? FSharpOption<string>.Some(result) : null;
    }
    return null;
  }

  /// <summary>
  /// Blank keys are ignored; an existing entry under the same key is overwritten.
  /// </summary>
  internal static void CacheSealedPlcBundle(HostState @this, SealedPlcBundle persisted, string k)
  {
    if (string.IsNullOrWhiteSpace(k))
      return;
    @this.sealedPlcBundles[k] = persisted;
  }

  internal static void CacheBundleByHash(HostState @this, SealedPlcBundle persisted, string h)
  {
    if (string.IsNullOrWhiteSpace(h))
      return;
    // The bundle is stored under the normalized hash, and if that starts with "sha256:" also under
    // the bare digest after the 7-character prefix, so lookups with or without the prefix both
    // match.
    string key = global::Melronor.ArtifactScan.XilsReceiptContract.normalizeSha256(h);
    @this.sealedPlcBundles[key] = persisted;
    if (!key.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase))
      return;
    @this.sealedPlcBundles[key.Substring(7)] = persisted;
  }

  internal static void CacheBundleByHashIfNew(HostState @this, SealedPlcBundle persisted, string h)
  {
    if (string.IsNullOrWhiteSpace(h))
      return;
    string k = global::Melronor.ArtifactScan.XilsReceiptContract.normalizeSha256(h);
    // An existing entry is kept unless the new bundle's scanPeriodMs is 10, in which case it
    // overwrites. For example, a 20 ms bundle with an already cached hash is skipped, while a 10
    // ms one replaces it.
    if (persisted.scanPeriodMs != 10 && @this.sealedPlcBundles.ContainsKey(k))
      return;
    @this.sealedPlcBundles[k] = persisted;
    if (!k.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase))
      return;
    @this.sealedPlcBundles[k.Substring(7)] = persisted;
  }

  /// <summary>
  /// A missing or null field gives ""; a present non-string value makes GetValue throw.
  /// </summary>
  internal static string ReadStringOrEmpty(JsonObject jo, string k)
  {
    if (jo.ContainsKey(k))
    {
      JsonNode jsonNode = jo[k];
      if (jsonNode != null)
        return jo[k].GetValue<string>();
    }
    return "";
  }

  /// <summary>
  /// Any conversion failure falls back to dflt; for example, a JSON string "5" gives dflt rather
  /// than 5.
  /// </summary>
  internal static int ReadIntOrDefault(JsonObject jo, string k, int dflt)
  {
    if (jo.ContainsKey(k) && jo[k] != null)
    {
      try
      {
        return jo[k].GetValue<int>();
      }
      catch (Exception)
      {
        return dflt;
      }
    }
    return dflt;
  }

  internal static bool ReadBoolOrFalse(JsonObject jo, string k)
  {
    if (jo.ContainsKey(k) && jo[k] != null)
    {
      try
      {
        return jo[k].GetValue<bool>();
      }
      catch (Exception)
      {
        return false;
      }
    }
    return false;
  }

  internal static bool EqualsIgnoreCase(string a, string c)
  {
    // An empty or null first argument is never equal, even to an empty second argument.
    return !string.IsNullOrEmpty(a) && string.Equals(a, c, StringComparison.OrdinalIgnoreCase);
  }

  internal static bool EqualsNormalizedSha256(string a, string c)
  {
    // Only the second argument is normalized, so the first must already be in normalized form to
    // match.
    return !string.IsNullOrEmpty(a) && string.Equals(a, global::Melronor.ArtifactScan.XilsReceiptContract.normalizeSha256(c), StringComparison.OrdinalIgnoreCase);
  }

  [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
  [Serializable]
  internal sealed partial class ProbeAdaptivePlanContext : IEquatable<ProbeAdaptivePlanContext>, global::System.Collections.IStructuralEquatable, IComparable<ProbeAdaptivePlanContext>, IComparable, global::System.Collections.IStructuralComparable
  {
    /// <summary>
    /// Backing field that the PlannedCmdWorkIds property exposes.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> PlannedWorkIds;
    /// <summary>
    /// Optional map from an int key to a set of strings; None is represented as null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpOption<FSharpMap<int, FSharpSet<string>>> StimulusMap;

    [CompilationMapping(SourceConstructFlags.Field, 0)]
    internal FSharpList<string> PlannedCmdWorkIds
    {
      [DebuggerNonUserCode]
      get { return this.PlannedWorkIds; }
    }
  }
}
