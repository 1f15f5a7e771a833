/*
 * Builds and checks run receipts as JSON objects. It hashes bytes, strings, assemblies and plant
 * digests into lowercase "sha256:" strings, and gathers the build commit and platform facts into a
 * runtime identity object. It also builds a first-divergence record and reads typed fields through
 * option-returning getters. validateAndSealReceipt ties these together: it records contract
 * breaches on the receipt, recomputes the two proof flags with the compute* predicates, and seals
 * the receipt last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.FSharp.Collections;

namespace Melronor.ArtifactScan {
public static class XilsReceiptContract {
    internal static System.Text.RegularExpressions.Regex sha256Pattern => global::PlantFeatures.ReceiptVocabularies.DigestPattern;
    /// <summary>
    /// Hex digits are lowered, so 32 bytes give "sha256:" followed by 64 lowercase hex characters.
    /// </summary>
    public static string sha256BytesPrefixed(byte[] bytes) =>
        $"sha256:{Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant()}";
    public static string sha256Utf8Prefixed(string s) =>
        sha256BytesPrefixed(global::System.Text.Encoding.UTF8.GetBytes(s));
    /// <summary>
    /// Only adds the prefix and lowercases; it does not check length or hex content. For example, "
    /// SHA256: ABCD " and "ABCD" both become "sha256:abcd", and blank input gives "" rather than a
    /// prefixed empty digest.
    /// </summary>
    public static string normalizeSha256(string raw) {
        if (string.IsNullOrWhiteSpace(raw)) {
            return "";
        }
        var t = raw.Trim();
        var core =
            t.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase)
                ? t.Substring(t.IndexOf(':') + 1).Trim().ToLowerInvariant()
                : t.ToLowerInvariant();
        return "sha256:" + core;
    }
    public static bool isValidSha256(string s) =>
        !string.IsNullOrWhiteSpace(s) && sha256Pattern.IsMatch(s);
    /// <summary>
    /// Hashes the assembly file when it has an on-disk location. If there is none, or reading
    /// throws, it hashes the UTF-8 bytes of the assembly's full name. Both paths give the same
    /// "sha256:" form, so a caller cannot tell which path was used.
    /// </summary>
    internal static string assemblySha256(global::System.Reflection.Assembly asm) {
        try {
            if (!string.IsNullOrWhiteSpace(asm.Location) && File.Exists(asm.Location)) {
                var fb = File.ReadAllBytes(asm.Location);
                return "sha256:" + Convert.ToHexString(SHA256.HashData(fb)).ToLowerInvariant();
            }
        } catch (Exception) {
        }
        var utf8 = sha256Utf8Prefixed(asm.FullName);
        // Strips the prefix and adds it back, so the result equals utf8.
        var bareHex = utf8.StartsWith("sha256:", StringComparison.Ordinal) ? utf8[7..] : utf8;
        return "sha256:" + bareHex;
    }
    /// <summary>
    /// Returns (commit, informationalVersion). The commit comes first from the first metadata
    /// attribute with one of the three keys and a non-blank value, in attribute order. Next it
    /// comes from the text after '+' in the informational version, for example "1.2.0+abc123" gives
    /// "abc123". Otherwise it is "local-build".
    /// </summary>
    internal static System.Tuple<string, string> extractBuildCommit(global::System.Reflection.Assembly asm) {
        var fromMeta =
            asm.GetCustomAttributes<System.Reflection.AssemblyMetadataAttribute>()
              .Select(a =>
                string.Equals(a.Key, "BuildCommit", StringComparison.Ordinal)
                || string.Equals(a.Key, "CommitHash", StringComparison.Ordinal)
                || string.Equals(a.Key, "SourceRevisionId", StringComparison.Ordinal)
                    ? (string.IsNullOrWhiteSpace(a.Value) ? null : a.Value.Trim())
                    : null
              )
              .FirstOrDefault(s => s != null);
        var info =
            asm.GetCustomAttributes<System.Reflection.AssemblyInformationalVersionAttribute>().FirstOrDefault()?.InformationalVersion
            ?? "0.0.0";
        var iPlus = info.IndexOf('+');
        // A trailing '+' such as "1.2.0+" gives null here, but "1.2.0+ " passes the length check
        // and trims to "", which then wins over "local-build".
        var fromPlus = iPlus >= 0 && iPlus + 1 < info.Length ? info.Substring(iPlus + 1).Trim() : null;
        var commit = fromMeta ?? fromPlus ?? "local-build";
        return Tuple.Create(commit, info);
    }
    /// <summary>
    /// Lookup order: an assembly already loaded with that simple name, then a normal load by name,
    /// then a DLL of that name in the anchor's directory. If none of these works, the anchor itself
    /// is returned, so its hash stands in for the missing assembly.
    /// </summary>
    internal static global::System.Reflection.Assembly resolveSiblingAssembly(string simpleName, global::System.Reflection.Assembly anchorAsm) {
        var loaded =
            AppDomain.CurrentDomain.GetAssemblies()
              .FirstOrDefault(a => string.Equals(a.GetName().Name, simpleName, StringComparison.Ordinal));
        if (loaded != null) {
            return loaded;
        }
        try {
            return global::System.Reflection.Assembly.Load(new global::System.Reflection.AssemblyName(simpleName));
        } catch (Exception) {
            // fall through to sibling-from-CLI probe
        }
        // An anchor without a location gives an empty probe path, which skips the file check and
        // falls back to the anchor.
        var baseDir = Path.GetDirectoryName(anchorAsm.Location);
        var probe =
            string.IsNullOrWhiteSpace(baseDir)
                ? ""
                : Path.Combine(baseDir, $"{simpleName}.dll");
        return
            (!string.IsNullOrWhiteSpace(probe) && File.Exists(probe))
                ? global::System.Reflection.Assembly.LoadFrom(probe)
                : anchorAsm;
    }
    /// <summary>
    /// Each *Sha256 field is produced by assemblySha256, so it has the prefixed form that
    /// validateAndSealReceipt checks. rtosVerified is always written as false here.
    /// </summary>
    public static global::System.Text.Json.Nodes.JsonObject computeRuntimeIdentity() {
        var cliAsm = typeof(ArtifactScanTrace).Assembly;
        var rtAsm = resolveSiblingAssembly("Melronor.Rt", cliAsm);
        var cgAsm = resolveSiblingAssembly("Melronor.Codegen", cliAsm);
        var (buildCommit, informationalVersion) = extractBuildCommit(cliAsm);
        return
            new global::System.Text.Json.Nodes.JsonObject {
                ["buildCommit"] = System.Text.Json.JsonSerializer.SerializeToNode(buildCommit),
                ["informationalVersion"] = System.Text.Json.JsonSerializer.SerializeToNode(informationalVersion),
                ["runtimeAssemblySha256"] = System.Text.Json.JsonSerializer.SerializeToNode(assemblySha256(cliAsm)),
                ["rtAssemblySha256"] = System.Text.Json.JsonSerializer.SerializeToNode(assemblySha256(rtAsm)),
                ["codegenAssemblySha256"] = System.Text.Json.JsonSerializer.SerializeToNode(assemblySha256(cgAsm)),
                ["osDescription"] = System.Text.Json.JsonSerializer.SerializeToNode(global::System.Runtime.InteropServices.RuntimeInformation.OSDescription),
                ["frameworkDescription"] = System.Text.Json.JsonSerializer.SerializeToNode(global::System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription),
                ["rtosVerified"] = System.Text.Json.JsonSerializer.SerializeToNode(false)
            };
    }
    /// <summary>
    /// Returns (modelHash, instanceHash). An empty list gives ("", ""). A single plant gives its
    /// own digests, normalized but not rehashed. Two or more plants are sorted by InstanceId and
    /// joined as "id:digest" with '|', and that text is hashed. For plants B (model X) and A (model
    /// Y) the model text is "A:sha256:y|B:sha256:x", so input order does not change the result.
    /// </summary>
    public static System.Tuple<string, string> computePlantHashes(Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.PlantProgram> plants) {
        // An empty F# list is the only node whose TailOrNull is null.
        if (plants.TailOrNull == null) {
            return Tuple.Create("", "");
        }
        if (plants.TailOrNull != null && plants.TailOrNull.TailOrNull == null) {
            var p = plants.HeadOrDefault;
            return Tuple.Create(normalizeSha256(p.ModelSha256), normalizeSha256(p.InstanceSha256));
        }
        // The sort is stable, so plants sharing an InstanceId keep their input order, and that
        // order then affects the hash.
        var ordered = ListModule.SortBy<global::Melronor.Ir.PlantProgram, string>(
            Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.PlantProgram, string>.FromConverter(p => p.InstanceId), plants);
        string joinM = global::Microsoft.FSharp.Core.StringModule.Concat("|", ordered.Select(p => $"{p.InstanceId}:{normalizeSha256(p.ModelSha256)}"));
        string joinI = global::Microsoft.FSharp.Core.StringModule.Concat("|", ordered.Select(p => $"{p.InstanceId}:{normalizeSha256(p.InstanceSha256)}"));
        return Tuple.Create(sha256Utf8Prefixed(joinM), sha256Utf8Prefixed(joinI));
    }
    /// <summary>
    /// logicalTimeNs is written as an invariant-culture string while scanSeq stays a JSON number.
    /// The two previous-state objects are attached as they are, so they must not already belong to
    /// another JSON node, or System.Text.Json throws when they are added.
    /// </summary>
    public static global::System.Text.Json.Nodes.JsonObject buildFirstDivergence(
        long scanSeq,
        long logicalTimeNs,
        string elementUid,
        string channelOrSlot,
        string instructionId,
        int sourceLine,
        string expectedValue,
        string observedValue,
        global::System.Text.Json.Nodes.JsonObject previousInputs,
        global::System.Text.Json.Nodes.JsonObject previousOutputs,
        Microsoft.FSharp.Collections.FSharpList<string> activeDisturbances) {
        var o =
            new global::System.Text.Json.Nodes.JsonObject {
                ["scanSeq"] = System.Text.Json.JsonSerializer.SerializeToNode(scanSeq),
                ["logicalTimeNs"] = System.Text.Json.JsonSerializer.SerializeToNode(logicalTimeNs.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                ["elementUid"] = System.Text.Json.JsonSerializer.SerializeToNode(elementUid),
                ["channelOrSlot"] = System.Text.Json.JsonSerializer.SerializeToNode(channelOrSlot),
                ["instructionId"] = System.Text.Json.JsonSerializer.SerializeToNode(instructionId),
                ["sourceLine"] = System.Text.Json.JsonSerializer.SerializeToNode(sourceLine),
                ["expectedValue"] = System.Text.Json.JsonSerializer.SerializeToNode(expectedValue),
                ["observedValue"] = System.Text.Json.JsonSerializer.SerializeToNode(observedValue),
                ["previousInputs"] = previousInputs,
                ["previousOutputs"] = previousOutputs
            };
        var arr = new global::System.Text.Json.Nodes.JsonArray();
        {
            // Walks the F# list node by node. The loop stops at the empty terminal node, whose
            // TailOrNull is null, so every element is added exactly once and in order.
            var current = activeDisturbances;
            var next = current.TailOrNull;
            while (next != null) {
                var dval = current.HeadOrDefault;
                arr.Add(System.Text.Json.JsonSerializer.SerializeToNode(dval));
                current = next;
                next = current.TailOrNull;
            }
        }
        o["activeDisturbances"] = arr;
        return o;
    }
    /// <summary>
    /// Gives null (None) when the object is null, the key is absent, the value is JSON null, or the
    /// value cannot be read as a string.
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<string> tryGetString(
        global::System.Text.Json.Nodes.JsonObject o, string k) =>
        o is not null && o.ContainsKey(k) && o[k] is not null && o[k] is global::System.Text.Json.Nodes.JsonValue jv
        && jv.TryGetValue<string>(out var s)
            ? Microsoft.FSharp.Core.FSharpOption<string>.Some(s)
        : null;
    /// <summary>
    /// Tries a long first and then an int, widening the int, so a value readable either way is
    /// accepted. Anything else gives null (None).
    /// </summary>
    internal static Microsoft.FSharp.Core.FSharpOption<long> tryGetInt64(
        global::System.Text.Json.Nodes.JsonObject o, string k) =>
        o is not null && o.ContainsKey(k) && o[k] is not null && o[k] is global::System.Text.Json.Nodes.JsonValue jv
        && jv.TryGetValue<long>(out var l)
            ? Microsoft.FSharp.Core.FSharpOption<long>.Some(l)
            : o is not null && o.ContainsKey(k) && o[k] is not null && o[k] is global::System.Text.Json.Nodes.JsonValue jv2
              && jv2.TryGetValue<int>(out var i)
                  ? Microsoft.FSharp.Core.FSharpOption<long>.Some((long)i)
                  : null;
    internal static Microsoft.FSharp.Core.FSharpOption<bool> tryGetBool(
        global::System.Text.Json.Nodes.JsonObject o, string k) =>
        o is not null && o.ContainsKey(k) && o[k] is not null && o[k] is global::System.Text.Json.Nodes.JsonValue jv
        && jv.TryGetValue<bool>(out var b)
            ? Microsoft.FSharp.Core.FSharpOption<bool>.Some(b)
        : null;
    /// <summary>
    /// The public members expose each vocabulary as a set. The internal *List members expose the
    /// same vocabularies as lists, and validateAndSealReceipt checks against those lists.
    /// </summary>
    public static Microsoft.FSharp.Collections.FSharpSet<string> allowedIoPlanes => global::PlantFeatures.ReceiptVocabularies.LoopbackPathKindSet;
    internal static Microsoft.FSharp.Collections.FSharpList<string> AllowedIoPlaneList => global::PlantFeatures.ReceiptVocabularies.LoopbackPathKinds;
    public static Microsoft.FSharp.Collections.FSharpSet<string> allowedInSources => global::PlantFeatures.ReceiptVocabularies.ScenarioSourceKindSet;
    internal static Microsoft.FSharp.Collections.FSharpList<string> AllowedInSourceList => global::PlantFeatures.ReceiptVocabularies.ScenarioSourceKinds;
    public static Microsoft.FSharp.Collections.FSharpSet<string> allowedOutTargets => global::PlantFeatures.ReceiptVocabularies.ActuatorSourceKindSet;
    internal static Microsoft.FSharp.Collections.FSharpList<string> AllowedOutTargetList => global::PlantFeatures.ReceiptVocabularies.ActuatorSourceKinds;
    public static Microsoft.FSharp.Collections.FSharpSet<string> allowedOutWriteOwners => global::PlantFeatures.ReceiptVocabularies.ControllerKindSet;
    internal static Microsoft.FSharp.Collections.FSharpList<string> AllowedOutWriteOwnerList => global::PlantFeatures.ReceiptVocabularies.ControllerKinds;
    public static Microsoft.FSharp.Collections.FSharpSet<string> allowedSafeCutoffLevels => global::PlantFeatures.ReceiptVocabularies.ReadbackOutcomeSet;
    internal static Microsoft.FSharp.Collections.FSharpList<string> AllowedSafeCutoffLevelList => global::PlantFeatures.ReceiptVocabularies.ReadbackOutcomes;
    /// <summary>
    /// Checks a receipt against the contract and seals it. The vocabularies come from the
    /// Allowed*List members, every top-level *Sha256 string must be a well-formed digest, HILS and
    /// REAL runs must carry their jitter statistics, and a verified safe cutoff needs a confirmed
    /// level. The two proof flags are recomputed from the receipt's own fields, so no caller can
    /// claim them. Each breach is listed under receiptContractViolations, and a PASS with any
    /// breach is lowered to INCONCLUSIVE. The seal is the hash of the receipt text without the
    /// seal itself.
    /// </summary>
    public static global::System.Text.Json.Nodes.JsonObject validateAndSealReceipt(global::System.Text.Json.Nodes.JsonObject receipt) {
        var reasons = new List<string>();
        // A key that is present but not a string, such as a number, counts as missing here.
        foreach (var key in new[] { "schema", "runId", "executionConfig", "mode", "verdict" }) {
            if (tryGetString(receipt, key) is null) {
                AddReasonIfMissing(reasons, $"MISSING_FIELD:{key}");
            }
        }
        var vocabularies = new[] {
            Tuple.Create("ioPlane", AllowedIoPlaneList),
            Tuple.Create("inSource", AllowedInSourceList),
            Tuple.Create("outTarget", AllowedOutTargetList),
            Tuple.Create("outWriteOwner", AllowedOutWriteOwnerList),
            Tuple.Create("safeCutoffLevel", AllowedSafeCutoffLevelList)
        };
        foreach (var (key, allowed) in vocabularies) {
            // A field the receipt does not carry is not checked; one it carries must be a listed
            // value.
            var v = tryGetString(receipt, key);
            // A key that is present with a JSON null or a non-string value is treated as invalid,
            // not skipped.
            if (receipt.ContainsKey(key) && (v is null || !ListModule.Contains(v.Value, allowed))) {
                AddReasonIfMissing(reasons, $"INVALID_VOCABULARY:{key}");
            }
        }
        // Every top-level key ending in "Sha256" is checked, including any receiptSha256 left over
        // from an earlier seal. An empty string is not flagged.
        foreach (var kv in receipt.ToList()) {
            if (kv.Key.EndsWith("Sha256", StringComparison.Ordinal)) {
                var v = tryGetString(receipt, kv.Key);
                if (v is not null && v.Value.Length > 0 && !isValidSha256(v.Value)) {
                    AddReasonIfMissing(reasons, $"INVALID_SHA256:{kv.Key}");
                }
            }
        }
        string execCfg = tryGetString(receipt, "executionConfig")?.Value ?? "";
        AddJitterStatsReasons(receipt, reasons, execCfg, null);
        // An absent level defaults to NOT_APPLICABLE, so safeCutoffVerified=true without a level
        // is a breach.
        string level = tryGetString(receipt, "safeCutoffLevel")?.Value ?? "NOT_APPLICABLE";
        bool cutoffVerified = tryGetBool(receipt, "safeCutoffVerified")?.Value ?? false;
        if (cutoffVerified && !isSafeCutoffConfirmedLevel(level)) {
            AddReasonIfMissing(reasons, "SAFE_CUTOFF_VERIFIED_WITHOUT_CONFIRMED_LEVEL");
        }
        string mode = tryGetString(receipt, "mode")?.Value ?? "";
        string ioPlane = tryGetString(receipt, "ioPlane")?.Value ?? "";
        string outWriteOwner = tryGetString(receipt, "outWriteOwner")?.Value ?? "";
        // A flag is recomputed only when the receipt already has the key, so this step never adds
        // a proof flag the caller left out.
        if (receipt.ContainsKey("realControlProofValid")) {
            receipt["realControlProofValid"] = System.Text.Json.JsonSerializer.SerializeToNode(computeRealControlProofValid(
                mode,
                tryGetString(receipt, "targetLayer")?.Value ?? "",
                ioPlane,
                tryGetBool(receipt, "requiredSensorsPhysical")?.Value ?? false,
                tryGetString(receipt, "outTarget")?.Value ?? "",
                outWriteOwner,
                cutoffVerified));
        }
        if (receipt.ContainsKey("realObservationReceiptValid")) {
            receipt["realObservationReceiptValid"] = System.Text.Json.JsonSerializer.SerializeToNode(computeRealObservationReceiptValid(
                mode,
                ioPlane,
                tryGetInt64(receipt, "writeFramesSent")?.Value ?? 0L,
                outWriteOwner,
                level));
        }
        var arr = new global::System.Text.Json.Nodes.JsonArray();
        foreach (var r in reasons) {
            arr.Add(System.Text.Json.JsonSerializer.SerializeToNode(r));
        }
        receipt["receiptContractValid"] = System.Text.Json.JsonSerializer.SerializeToNode(reasons.Count == 0);
        receipt["receiptContractViolations"] = arr;
        // Only the exact, case-sensitive "PASS" is lowered. Other verdicts stay as they are even
        // when breaches exist.
        if (reasons.Count > 0 && string.Equals(tryGetString(receipt, "verdict")?.Value, "PASS")) {
            receipt["verdict"] = System.Text.Json.JsonSerializer.SerializeToNode("INCONCLUSIVE");
        }
        // The old seal is removed before hashing, so resealing a sealed receipt gives the same
        // kind of hash. The re-added key goes last in the property order.
        receipt.Remove("receiptSha256");
        receipt["receiptSha256"] = System.Text.Json.JsonSerializer.SerializeToNode(sha256Utf8Prefixed(receipt.ToJsonString()));
        return receipt;
    }
    /// <summary>
    /// Matches only the two exact, case-sensitive strings. Any other level, including
    /// NOT_APPLICABLE or null, is not confirmed.
    /// </summary>
    public static bool isSafeCutoffConfirmedLevel(string level) =>
        string.Equals(level, "REGISTER_READBACK_CONFIRMED") || string.Equals(level, "PHYSICAL_FEEDBACK_CONFIRMED");
    /// <summary>
    /// True only when every condition holds: REAL_CONTROL mode, an IR, ST or LD target layer, the
    /// HW_PHYSICAL plane, physical sensors, a physical actuator target, an HW_PLC or DS_RT_PC write
    /// owner, and a verified cutoff. All string tests are exact and case-sensitive.
    /// </summary>
    public static bool computeRealControlProofValid(
        string mode,
        string targetLayer,
        string ioPlane,
        bool requiredSensorsPhysical,
        string outTarget,
        string outWriteOwner,
        bool safeCutoffVerified) =>
        string.Equals(mode, "REAL_CONTROL")
        && (string.Equals(targetLayer, "IR") || string.Equals(targetLayer, "ST") || string.Equals(targetLayer, "LD"))
        && string.Equals(ioPlane, "HW_PHYSICAL")
        && requiredSensorsPhysical
        && string.Equals(outTarget, "PHYSICAL_ACTUATOR")
        && (string.Equals(outWriteOwner, "HW_PLC") || string.Equals(outWriteOwner, "DS_RT_PC"))
        && safeCutoffVerified;
    /// <summary>
    /// Requires an observe or shadow mode on the HW_PHYSICAL plane with no frames written. The
    /// write owner must be none or external, and the cutoff level must be exactly NOT_APPLICABLE.
    /// </summary>
    public static bool computeRealObservationReceiptValid(
        string mode,
        string ioPlane,
        long writeFramesSent,
        string outWriteOwner,
        string safeCutoffLevel) =>
        (string.Equals(mode, "REAL_OBSERVE") || string.Equals(mode, "REAL_SHADOW"))
        && string.Equals(ioPlane, "HW_PHYSICAL")
        && writeFramesSent == 0L
        && (string.Equals(outWriteOwner, "NONE") || string.Equals(outWriteOwner, "EXTERNAL_PLC") || string.Equals(outWriteOwner, "EXTERNAL_PLC_OR_NONE"))
        && string.Equals(safeCutoffLevel, "NOT_APPLICABLE");
    /// <summary>
    /// Keeps the reason list free of duplicates and blanks, so a breach found twice is reported
    /// once.
    /// </summary>
    internal static void AddReasonIfMissing(List<string> reasons, string r) {
        if (!string.IsNullOrWhiteSpace(r) && !reasons.Contains(r)) {
            reasons.Add(r);
        }
    }
    /// <summary>
    /// Runs only when the execution config contains "HILS" or "REAL" as a case-sensitive substring.
    /// A missing or non-object jitterStatsNs gives a single reason and skips the per-stat checks.
    /// Each stat must read as a long or an int. These reasons are added directly rather than
    /// through AddReasonIfMissing.
    /// </summary>
    internal static void AddJitterStatsReasons(global::System.Text.Json.Nodes.JsonObject receipt, List<string> reasons, string execCfg, Microsoft.FSharp.Core.Unit unitVar) {
        if (!execCfg.Contains("HILS")
            && !execCfg.Contains("REAL")) {
            return;
        }
        if (receipt["jitterStatsNs"] is not global::System.Text.Json.Nodes.JsonObject js) {
            reasons.Add("MISSING_HILS_JITTER_STATS_OBJECT");
            return;
        }
        foreach (var jname in new[] { "min", "p50", "p99", "p99_99", "max", "overrunCount", "allocatedBytes" }) {
            if (tryGetInt64(js, jname) is null) {
                reasons.Add($"MISSING_JITTER_STAT:{jname}");
            }
        }
    }
}
}
