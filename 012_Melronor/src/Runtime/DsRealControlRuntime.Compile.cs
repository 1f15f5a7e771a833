using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.ArtifactScan;
using Melronor.Core;
using Melronor.Ir;
using static Melronor.Codegen.TypedPlcIr;
using static Melronor.Rt.RtHils;
using static Melronor.Runtime.DsHilsClosedLoop;
using static Melronor.Runtime.XgtFieldbus;

namespace Melronor.Runtime;

public static partial class DsRealControlRuntime
{
    /// <summary>
    /// Ds2 -> IR -> typed PLC program -> runtime plan, then every wire channel is bound to its XGT
    /// address (an address override, looked up by logical path, PLC symbol or plant channel,
    /// wins over the declared address). The bound addresses give the I/O binding hash; the plan
    /// is re-encoded with that hash prefix and with the maximum sample age when one is given.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    public static FSharpResult<CompiledRealBundle, Tuple<string, string>> compileRealControlBundle(string ds2Source, int scanPeriodMs, FSharpOption<int> maxSampleAgeMsOpt, RealControlMode mode, FSharpMap<string, string> addressOverrides)
    {
        if (string.IsNullOrWhiteSpace(ds2Source))
            return CompileError("HILS_EMPTY_SOURCE", "DSL source text is empty.");
        if (scanPeriodMs < 1 || scanPeriodMs > 1000)
            return CompileError("HILS_INVALID_PERIOD", "scanPeriodMs must be between 1 and 1000 ms.");
        if (maxSampleAgeMsOpt != null && maxSampleAgeMsOpt.Value < 1)
            return CompileError("HILS_INVALID_SAMPLE_AGE", "maxSampleAgeMs must be a positive number of milliseconds.");
        Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = CoreEngine.parseAndAnalyzeDs2(ds2Source);
        FSharpList<Diagnostic> errs = ListModule.Filter(ErrorDiagnosticPredicate.Instance, parsed.Item2);
        if (!errs.IsEmpty)
            return CompileError("HILS_DSL_ERROR", StringModule.Concat("; ", ListModule.Map(DiagnosticFormatter.Instance, errs)));
        SdfDocument doc = parsed.Item1;
        ControlProjectIr ir = IrLowering.lowerSdfToIr(doc, scanPeriodMs);
        LoweredPlcBundle lowered = lowerProject(doc, ir);
        CompiledRtBundle baseRt = compileRtBundle(lowered, scanPeriodMs);
        RtExecPlanV2 basePlan = baseRt.execPlan;

        // The channels in wire order: compileRtBundle sorts them by plant name the same way.
        FSharpList<IoChannelBindingV2> ioChannels = lowered.IoPlan.Channels;
        FSharpList<Tuple<string, IoChannelBindingV2>> inChs = ListModule.SortBy(InputChannelName.Shared, ListModule.Choose(InputChannelBinding.Shared, ioChannels));
        FSharpList<Tuple<string, IoChannelBindingV2>> outChs = ListModule.SortBy(OutputChannelName.Shared, ListModule.Choose(OutputChannelBinding.Shared, ioChannels));
        var diff = new JsonArray();
        var ins = new List<BoundHardwareInput>();
        var outs = new List<BoundHardwareOutput>();
        int i = 0;
        foreach (Tuple<string, IoChannelBindingV2> ch in inChs)
        {
            RtWireSlotMap m = basePlan.InputWireMaps[i++];
            FSharpResult<XgtResolvedAddress, Tuple<string, string>> addr = BindChannelAddress("Input", ch.Item2, m.SlotKind, addressOverrides, diff);
            if (addr.IsError) return FSharpResult<CompiledRealBundle, Tuple<string, string>>.NewError(addr.ErrorValue);
            ins.Add(new BoundHardwareInput(ch.Item2.LogicalPath, ch.Item2.PlcSymbol, m.SlotKind, m.SlotIndex, m.WireTypeIndex, m.ValidBitIndex, addr.ResultValue));
        }
        i = 0;
        foreach (Tuple<string, IoChannelBindingV2> ch in outChs)
        {
            RtWireSlotMap m = basePlan.OutputWireMaps[i++];
            FSharpResult<XgtResolvedAddress, Tuple<string, string>> addr = BindChannelAddress("Output", ch.Item2, m.SlotKind, addressOverrides, diff);
            if (addr.IsError) return FSharpResult<CompiledRealBundle, Tuple<string, string>>.NewError(addr.ErrorValue);
            XgtScalarValue safe = m.SlotKind == RtSlotKind.RtBoolSlot ? XgtScalarValue.NewXgtBoolVal(m.SafeBool != 0)
                : m.SlotKind == RtSlotKind.RtIntSlot ? XgtScalarValue.NewXgtIntVal(m.SafeInt)
                : XgtScalarValue.NewXgtRealVal(m.SafeReal);
            outs.Add(new BoundHardwareOutput(ch.Item2.LogicalPath, ch.Item2.PlcSymbol, m.SlotKind, m.SlotIndex, m.WireTypeIndex, m.ValidBitIndex, safe, addr.ResultValue));
        }

        string baseIoSha = lowered.IoPlan.IoBindingSha256;
        string ioSha = ComputeBindingSignature(mode, ins, outs, baseIoSha, null);
        long maxSampleAgeNs = maxSampleAgeMsOpt != null ? maxSampleAgeMsOpt.Value * 1000000L : basePlan.MaxSampleAgeNs;
        RtExecPlanV2 plan = new RtExecPlanV2(parseHashPrefix64(ioSha), basePlan.ScanPeriodNs, maxSampleAgeNs, basePlan.BoolInit, basePlan.IntInit, basePlan.RealInit, basePlan.LRealInit, basePlan.LRealConsts, basePlan.GlobalGateBoolSlot, basePlan.HmiHeartbeatIntSlot, basePlan.RpnTape, basePlan.Rungs, basePlan.EdgeSyncRungIndices, basePlan.StabilityResetIntSlots, basePlan.InputWireMaps, basePlan.OutputWireMaps, basePlan.InputWireLayout, basePlan.OutputWireLayout);
        byte[] corePlanBytes = encodeCorePlanV2(plan);
        byte[] planBytes = encodeExecPlanV2(plan);
        // The HMI schema is the set of named slots an HMI can bind, in slot-name order.
        var hmi = new List<string>();
        foreach (var kv in baseRt.boolSlots) hmi.Add("BOOL:" + kv.Key);
        foreach (var kv in baseRt.intSlots) hmi.Add("DINT:" + kv.Key);
        foreach (var kv in baseRt.realSlots) hmi.Add("REAL:" + kv.Key);
        foreach (var kv in baseRt.lrealSlots) hmi.Add("LREAL:" + kv.Key);
        WorkWatchSlots[] works = ListModule.ToArray(ListModule.Map(new WorkWatchSlotsFactory(ir, lowered, baseRt), ir.Works));
        return FSharpResult<CompiledRealBundle, Tuple<string, string>>.NewOk(new CompiledRealBundle(
            XilsReceiptContract.sha256Utf8Prefixed(ds2Source),
            XilsReceiptContract.sha256Utf8Prefixed(doc.ToString()),
            XilsReceiptContract.sha256Utf8Prefixed(ir.ToString()),
            Sha256Prefixed(corePlanBytes),
            corePlanBytes,
            baseIoSha,
            ioSha,
            diff.ToJsonString(),
            XilsReceiptContract.sha256Utf8Prefixed(string.Join("\n", hmi)),
            // The loaded artifact is the encoded plan as it is handed to the runtime engine.
            Sha256Prefixed(planBytes),
            ir,
            plan,
            planBytes,
            lowered.IoPlan,
            lowered.Rungs,
            baseRt.boolSlots,
            baseRt.intSlots,
            baseRt.realSlots,
            ins.ToArray(),
            outs.ToArray(),
            works));
    }

    private static FSharpResult<CompiledRealBundle, Tuple<string, string>> CompileError(string code, string message) =>
        FSharpResult<CompiledRealBundle, Tuple<string, string>>.NewError(new Tuple<string, string>(code, message));

    private static string Sha256Prefixed(byte[] data) =>
        "sha256:" + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(data)).ToLowerInvariant();

    /// <summary>
    /// The effective address of one channel: an override wins over the declared address and is
    /// listed in the binding diff. A channel with no address, or one that does not parse or does
    /// not fit the slot's width, fails the compile.
    /// </summary>
    private static FSharpResult<XgtResolvedAddress, Tuple<string, string>> BindChannelAddress(string dirLabel, IoChannelBindingV2 ch, RtSlotKind kind, FSharpMap<string, string> addressOverrides, JsonArray diff)
    {
        FSharpOption<string> overrideOpt = ResolveFirstAddressOverride(addressOverrides, ListModule.OfArray(new[] { FSharpOption<string>.Some(ch.LogicalPath), FSharpOption<string>.Some(ch.PlcSymbol), ch.PlantChannel }));
        FSharpOption<string> declared = ch.PlcAddressOpt;
        if (overrideOpt != null)
            AppendDiffEntry(diff, "address", ch.LogicalPath, ch.PlcSymbol, declared, overrideOpt.Value);
        FSharpOption<string> effective = overrideOpt ?? declared;
        if (effective == null || string.IsNullOrWhiteSpace(effective.Value))
            return FSharpResult<XgtResolvedAddress, Tuple<string, string>>.NewError(new Tuple<string, string>("HILS_ADDRESS_UNBOUND", dirLabel + " channel '" + ch.LogicalPath + "' (" + ch.PlcSymbol + ") has no PLC address."));
        FSharpResult<XgtResolvedAddress, string> parsedAddr = tryParseAddress(effective.Value.Trim());
        if (parsedAddr.IsError)
            return FSharpResult<XgtResolvedAddress, Tuple<string, string>>.NewError(new Tuple<string, string>("HILS_ADDRESS_INVALID", dirLabel + " channel '" + ch.LogicalPath + "' (" + ch.PlcSymbol + "): " + parsedAddr.ErrorValue));
        FSharpResult<Unit, Tuple<string, string>> fit = validateChannelAddressType(dirLabel, ch.LogicalPath, ch.PlcSymbol, kind, parsedAddr.ResultValue);
        if (fit.IsError)
            return FSharpResult<XgtResolvedAddress, Tuple<string, string>>.NewError(fit.ErrorValue);
        return FSharpResult<XgtResolvedAddress, Tuple<string, string>>.NewOk(parsedAddr.ResultValue);
    }

    /// <summary>
    /// The plain compile (no overrides, no sample age) keyed by source hash, period and mode.
    /// Only successful bundles are kept; the oldest entry goes once 16 are held.
    /// </summary>
    internal static FSharpResult<CompiledRealBundle, Tuple<string, string>> LookupOrCompileCachedBundle(string ds2Source, int scanPeriodMs, FSharpOption<int> maxSampleAgeMsOpt, RealControlMode mode, FSharpMap<string, string> addressOverrides, Unit unitVar)
    {
        string key = XilsReceiptContract.sha256Utf8Prefixed(ds2Source) + "|" + scanPeriodMs + "|" + modeName(mode);
        lock (compiledBundleCacheGate)
        {
            if (compiledBundleCacheMap.TryGetValue(key, out CompiledRealBundle hit))
                return FSharpResult<CompiledRealBundle, Tuple<string, string>>.NewOk(hit);
        }
        FSharpResult<CompiledRealBundle, Tuple<string, string>> result = compileRealControlBundle(ds2Source, scanPeriodMs, maxSampleAgeMsOpt, mode, addressOverrides);
        if (result.IsOk)
        {
            lock (compiledBundleCacheGate)
            {
                if (!compiledBundleCacheMap.ContainsKey(key))
                {
                    compiledBundleCacheMap[key] = result.ResultValue;
                    compiledBundleCacheOrder.Enqueue(key);
                    while (compiledBundleCacheMap.Count > 16 && compiledBundleCacheOrder.Count > 0)
                        compiledBundleCacheMap.Remove(compiledBundleCacheOrder.Dequeue());
                }
            }
        }
        return result;
    }
}
