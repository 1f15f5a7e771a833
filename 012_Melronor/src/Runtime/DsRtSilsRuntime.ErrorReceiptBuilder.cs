/*
 * Helpers for the DS_RT_PC SILS runtime. They find PLC variables by role and owner id, then read
 * their bool or int values through caller-supplied readers or engine slots, with defaults of false
 * or 0 when nothing resolves. buildUnsupportedOrErrorReceipt assembles and seals a receipt for a
 * run that never scanned. RegisterVarEntry fills name-to-value dictionaries under several alias
 * keys, and ApplyAutoValidBool lets explicit per-scan writes take precedence over auto-valid
 * writes. PercentileOfSorted picks nearest-rank percentiles from pre-sorted durations.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.ArtifactScan;
using static Melronor.Codegen.TypedPlcIr;
using Melronor.Ir;
using Melronor.Rt;
using static Melronor.Rt.RtHils;

namespace Melronor.Runtime;

public static partial class DsRtSilsRuntime
{
    /// <summary>
    /// ListModule.TryFind returns the first variable in list order that a RoleOwnerChecker built
    /// from role and wid accepts. That variable's Name is wrapped in Some, and when nothing matches
    /// the result is null, which is None.
    /// </summary>
    internal static FSharpOption<string> FindVarNameByRoleWid(FSharpList<PlcVarSpec> vars, string role, string wid)
    {
        var v = ListModule.TryFind(new RoleOwnerChecker(role, wid), vars);
        if (v is null)
            return null;
        var spec = v.Value;
        return FSharpOption<string>.Some(spec.Name);
    }
    /// <summary>
    /// readBoolByName is only invoked when a variable matched. A missing role/wid pair reads as
    /// false instead of raising, so callers cannot tell "absent" from "false".
    /// </summary>
    internal static bool ReadBoolByRoleWid(FSharpFunc<string, bool> readBoolByName, FSharpList<PlcVarSpec> vars, string role, string wid)
    {
        var n = FindVarNameByRoleWid(vars, role, wid);
        var r = n is null ? null : FSharpOption<bool>.Some(readBoolByName.Invoke(n.Value));
        return r is null ? false : r.Value;
    }
    /// <summary>
    /// This works like ReadBoolByRoleWid, but an unmatched role/wid pair yields 0, which is
    /// indistinguishable from a real zero reading.
    /// </summary>
    internal static int ReadIntByRoleWid(FSharpFunc<string, int> readIntByName, FSharpList<PlcVarSpec> vars, string role, string wid)
    {
        var n = FindVarNameByRoleWid(vars, role, wid);
        var r = n is null ? null : FSharpOption<int>.Some(readIntByName.Invoke(n.Value));
        return r is null ? 0 : r.Value;
    }
    /// <summary>
    /// A None slot reads as false. Otherwise the slot is read directly, because the Some wrapper is
    /// never null and the pattern always yields the slot value. The int variant below has the same
    /// shape with 0 as its default.
    /// </summary>
    internal static bool ReadBoolFromSlot(RtHilsEngine engine, FSharpOption<int> opt) => opt is null ? false : (FSharpOption<bool>.Some(engine.ReadBoolSlot(opt.Value)) is {} s ? s.Value : false);
    internal static int ReadIntFromSlot(RtHilsEngine engine, FSharpOption<int> opt) => opt is null ? 0 : (FSharpOption<int>.Some(engine.ReadIntSlot(opt.Value)) is {} s ? s.Value : 0);
    /// <summary>
    /// The name is resolved through compiled.baseRt2.boolSlots. Names without a bool slot read as
    /// false rather than throwing.
    /// </summary>
    internal static bool ReadBoolByName(CompiledSilsRtBundle compiled, RtHilsEngine engine, string nm) => MapModule.TryFind(nm, compiled.baseRt2.boolSlots) is {} si ? (FSharpOption<bool>.Some(engine.ReadBoolSlot(si.Value)) is {} s ? s.Value : false) : false;

    /// <summary>
    /// Builds the receipt for runs rejected or failed before any scan. Scan counts, write frames,
    /// logical time and all jitter figures are zero, completed is false, and every proof flag is
    /// false. Compiled-bundle fields are filled when compiledOpt is Some, and otherwise get
    /// placeholder values. The returned object is whatever validateAndSealReceipt produces from the
    /// assembled fields.
    /// </summary>
    internal static JsonObject buildUnsupportedOrErrorReceipt(string runId, string ds2Source, FSharpOption<CompiledSilsRtBundle> compiledOpt, FSharpList<PlantProgram> plants, int scanPeriodMs, string verdict, string reasonCode, string detail)
    {
        string sourceSha = XilsReceiptContract.sha256Utf8Prefixed(ds2Source);
        string? plantSha, instanceSha;
        // With no plants both plant hashes stay null and end up as JSON nulls. The same emptiness
        // check switches inSource to SCENARIO and outTarget to NONE.
        if (plants.IsEmpty)
        {
            plantSha = null;
            instanceSha = null;
        }
        else
        {
            var (ps, is_) = XilsReceiptContract.computePlantHashes(plants);
            plantSha = ps;
            instanceSha = is_;
        }
        // The scenario hash covers run id, scan period and reason code. For example, runId "r1",
        // 10 ms and reason "X" hash the text "DS_RT_PC_SILS|r1|10|X". Invariant formatting keeps
        // the integer independent of the current culture.
        string scenarioSha = XilsReceiptContract.sha256Utf8Prefixed(FormattableString.Invariant($"DS_RT_PC_SILS|{runId}|{scanPeriodMs}|{reasonCode}"));
        // Every duration statistic is zero because no scan ran. clockAuthority is a string inside
        // the same object.
        var jitterStats = @record(ListModule.OfArray(new[] {
            Tuple.Create<string, JsonNode>("min", System.Text.Json.JsonSerializer.SerializeToNode<long>(0L)),
            Tuple.Create<string, JsonNode>("p50", System.Text.Json.JsonSerializer.SerializeToNode<long>(0L)),
            Tuple.Create<string, JsonNode>("p99", System.Text.Json.JsonSerializer.SerializeToNode<long>(0L)),
            Tuple.Create<string, JsonNode>("p99_99", System.Text.Json.JsonSerializer.SerializeToNode<long>(0L)),
            Tuple.Create<string, JsonNode>("max", System.Text.Json.JsonSerializer.SerializeToNode<long>(0L)),
            Tuple.Create<string, JsonNode>("overrunCount", System.Text.Json.JsonSerializer.SerializeToNode<long>(0L)),
            Tuple.Create<string, JsonNode>("allocatedBytes", System.Text.Json.JsonSerializer.SerializeToNode<long>(0L)),
            Tuple.Create<string, JsonNode>("clockAuthority", System.Text.Json.JsonSerializer.SerializeToNode<string>("LOGICAL_LOCKSTEP"))}));
        var receipt = new JsonObject();
        receipt["schema"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("melronor-xils-receipt/1.0");
        receipt["runId"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(runId);
        receipt["executionConfig"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("PLC_SILS");
        receipt["mode"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("PLC_SILS");
        receipt["controllerKind"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("DS_RT_PC");
        receipt["targetLayer"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("IR");
        receipt["ioPlane"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("VIRTUAL_MEMORY");
        receipt["inSource"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(plants.IsEmpty ? "SCENARIO" : "VIRTUAL_PLANT");
        receipt["outTarget"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(plants.IsEmpty ? "NONE" : "VIRTUAL_PLANT");
        receipt["outWriteOwner"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("DS_RT_PC");
        receipt["requiredSensorsPhysical"] = System.Text.Json.JsonSerializer.SerializeToNode<bool>(false);
        receipt["writeFramesSent"] = System.Text.Json.JsonSerializer.SerializeToNode<long>(0L);
        receipt["safeCutoffLevel"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("NOT_APPLICABLE");
        receipt["safeCutoffVerified"] = System.Text.Json.JsonSerializer.SerializeToNode<bool>(false);
        receipt["realControlProofValid"] = System.Text.Json.JsonSerializer.SerializeToNode<bool>(false);
        receipt["realObservationReceiptValid"] = System.Text.Json.JsonSerializer.SerializeToNode<bool>(false);
        receipt["runtimeIdentity"] = XilsReceiptContract.computeRuntimeIdentity();
        receipt["usesModelStep"] = System.Text.Json.JsonSerializer.SerializeToNode<int>(0);
        receipt["sourceSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(sourceSha);
        receipt["sourceHash"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(sourceSha);
        if (compiledOpt is not null)
        {
            var c = compiledOpt.Value;
            receipt["programName"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(c.programName);
            receipt["sdfSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(c.sdfSha256);
            receipt["controlIrSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(c.controlIrSha256);
            receipt["programHash"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(c.programHash);
            receipt["corePlanSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(c.corePlanSha256);
            receipt["ioBindingSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(c.ioBindingSha256);
            receipt["hmiSchemaSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(c.hmiSchemaSha256);
            receipt["loadedArtifactSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(c.loadedArtifactSha256);
            receipt["loadedArtifactBytes"] = System.Text.Json.JsonSerializer.SerializeToNode<int>(c.planBytes.Length);
            // The binding diff is stored as a parsed JSON node taken from the bundle's JSON text,
            // not as an embedded string.
            receipt["bindingDiff"] = JsonNode.Parse(c.bindingDiffJson);
        }
        else
        {
            // Without a compiled bundle, the hash of the empty string fills the hash fields that
            // still need a string value.
            string emptyHash = XilsReceiptContract.sha256Utf8Prefixed("");
            receipt["programName"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("UNCOMPILED");
            receipt["sdfSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(emptyHash);
            receipt["controlIrSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(emptyHash);
            receipt["programHash"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(emptyHash);
            // corePlanSha256 and loadedArtifactSha256 become explicit JSON nulls rather than
            // placeholder hashes.
            receipt["corePlanSha256"] = null;
            receipt["ioBindingSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(emptyHash);
            receipt["hmiSchemaSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(emptyHash);
            receipt["loadedArtifactSha256"] = null;
            receipt["loadedArtifactBytes"] = System.Text.Json.JsonSerializer.SerializeToNode<int>(0);
            receipt["bindingDiff"] = new JsonArray();
        }
        receipt["plantModelSha256"] = plantSha is null ? null : System.Text.Json.JsonSerializer.SerializeToNode<string>(plantSha);
        receipt["plantInstanceSha256"] = instanceSha is null ? null : System.Text.Json.JsonSerializer.SerializeToNode<string>(instanceSha);
        receipt["scenarioSha256"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(scenarioSha);
        receipt["numericProfile"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("NUM-PLC-V2");
        // The clock profile embeds the period; a scanPeriodMs of 10 yields
        // "LOCKSTEP_LOGICAL_10MS".
        receipt["clockProfile"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(FormattableString.Invariant($"LOCKSTEP_LOGICAL_{scanPeriodMs}MS"));
        receipt["completedScans"] = System.Text.Json.JsonSerializer.SerializeToNode<long>(0L);
        receipt["totalScans"] = System.Text.Json.JsonSerializer.SerializeToNode<long>(0L);
        // logicalTimeNs is serialized as the string "0", not as a number.
        receipt["logicalTimeNs"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("0");
        receipt["jitterStatsNs"] = jitterStats;
        receipt["physicalExecution"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("NOT_RUN");
        receipt["vendorIdeImport"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("NOT_RUN");
        receipt["physicalAcceptance"] = System.Text.Json.JsonSerializer.SerializeToNode<string>("NOT_RUN");
        receipt["completed"] = System.Text.Json.JsonSerializer.SerializeToNode<bool>(false);
        receipt["reasonCode"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(reasonCode);
        receipt["fault"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(reasonCode + ": " + detail);
        receipt["verdict"] = System.Text.Json.JsonSerializer.SerializeToNode<string>(verdict);
        // A first-divergence object is built only when verdict equals "FAIL" under an ordinal,
        // case-sensitive comparison. Any other verdict stores JSON null.
        receipt["firstDivergence"] = string.Equals(verdict, "FAIL")
            ? XilsDivergenceSourceMap.buildUnmappableFirstDivergence(reasonCode, "COMPILE_OR_BINDING", 0L, 0L, "COMPILE_OR_BINDING", "VALID", detail, new JsonObject(), new JsonObject(), FSharpList<string>.Empty)
            : null;
        return XilsReceiptContract.validateAndSealReceipt(receipt);
    }

    /// <summary>
    /// Stores value under the variable's Name, and under alias keys when SourceName is non-blank.
    /// The aliases are the SourceName itself, the SourceName with ".variable." collapsed to ".",
    /// and the short name. For example, "A.variable.B" adds keys "A.variable.B" and "A.B". Existing
    /// entries under the same key are overwritten.
    /// </summary>
    internal static void RegisterVarEntry<T>(Dictionary<string, int> shortNameCounts, Dictionary<string, T> dict, PlcVarSpec v, T value)
    {
        dict[v.Name] = value;
        // Blank source names register only under Name, so no empty or whitespace alias keys are
        // created.
        if (string.IsNullOrWhiteSpace(v.SourceName)) return;
        dict[v.SourceName] = value;
        var normalized = v.SourceName.Replace(".variable.", ".");
        dict[normalized] = value;
        var sn = shortVarName(v.SourceName);
        // The short name is bound only when shortNameCounts records exactly one owner. An
        // ambiguous short name is left out of the dictionary rather than pointing at an arbitrary
        // variable.
        if (shortNameCounts.TryGetValue(sn, out var count) && count == 1) dict[sn] = value;
    }
    /// <summary>
    /// Writes isValid into the auto-valid bool slot registered for key k. Slots already written
    /// explicitly during this scan are skipped, so explicit writes win. Unknown keys do nothing,
    /// and only Item2, the slot index, is used here.
    /// </summary>
    internal static void ApplyAutoValidBool(RtHilsEngine engine, Dictionary<string, Tuple<string, int>> writableAutoValidByKey, HashSet<int> explicitValidBoolSlotsThisScan, string k, bool isValid)
    {
        if (writableAutoValidByKey.TryGetValue(k, out var r) && !explicitValidBoolSlotsThisScan.Contains(r.Item2))
            engine.WriteBoolSlot(r.Item2, isValid);
    }
    /// <summary>
    /// Nearest-rank percentile. The index is ceil(q·n)−1, clamped to the range 0..n−1. The array
    /// must already be sorted ascending, because nothing here sorts it.
    /// </summary>
    internal static long PercentileOfSorted(long[] sortedDur, double q)
    {
        if (sortedDur.Length == 0)
            return 0L;
        // For n=100 and q=0.99, ceil(99)−1 gives index 98. For q=0 the raw index is −1, which is
        // clamped to 0 below.
        int raw = (int)global::System.Math.Ceiling(q * (double)sortedDur.Length) - 1;
        int hi = sortedDur.Length - 1;
        // Values of q above 1 clamp to the last element, so the maximum is returned.
        int target = raw < hi ? raw : hi;
        int idx = target > 0 ? target : 0;
        return sortedDur[idx];
    }
}
