using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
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
    /// The real-control plan of a source without running it: every wire channel with its
    /// effective XGT address (override over declared, as compileRealControlBundle binds it), the
    /// channels that cannot be bound (no address, an address that does not parse or does not fit
    /// the slot) under "unboundChannels", and the binding diff. A fully bound plan also carries
    /// the hashes of the bundle that would be loaded.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static FSharpResult<JsonObject, Tuple<string, string>> inspectRealControlPlan(string ds2Source, int scanPeriodMs, RealControlMode mode, FSharpMap<string, string> addressOverrides)
    {
        FSharpResult<JsonObject, Tuple<string, string>> Error(string code, string message) =>
            FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>(code, message));
        if (string.IsNullOrWhiteSpace(ds2Source))
            return Error("HILS_EMPTY_SOURCE", "DSL source text is empty.");
        if (scanPeriodMs < 1 || scanPeriodMs > 1000)
            return Error("HILS_INVALID_PERIOD", "scanPeriodMs must be between 1 and 1000 ms.");
        Tuple<SdfDocument, FSharpList<Diagnostic>> parsed = CoreEngine.parseAndAnalyzeDs2(ds2Source);
        FSharpList<Diagnostic> errs = ListModule.Filter(ErrorDiagnosticPredicate.Instance, parsed.Item2);
        if (!errs.IsEmpty)
            return Error("HILS_DSL_ERROR", StringModule.Concat("; ", ListModule.Map(DiagnosticFormatter.Instance, errs)));
        SdfDocument doc = parsed.Item1;
        ControlProjectIr ir = IrLowering.lowerSdfToIr(doc, scanPeriodMs);
        LoweredPlcBundle lowered = lowerProject(doc, ir);
        CompiledRtBundle baseRt = compileRtBundle(lowered, scanPeriodMs);
        RtExecPlanV2 basePlan = baseRt.execPlan;
        FSharpList<IoChannelBindingV2> ioChannels = lowered.IoPlan.Channels;
        FSharpList<Tuple<string, IoChannelBindingV2>> inChs = ListModule.SortBy(InputChannelName.Shared, ListModule.Choose(InputChannelBinding.Shared, ioChannels));
        FSharpList<Tuple<string, IoChannelBindingV2>> outChs = ListModule.SortBy(OutputChannelName.Shared, ListModule.Choose(OutputChannelBinding.Shared, ioChannels));
        var channels = new JsonArray();
        var unbound = new JsonArray();
        var diff = new JsonArray();
        void Inspect(string dir, IoChannelBindingV2 ch, RtSlotKind kind)
        {
            FSharpOption<string> overrideOpt = ResolveFirstAddressOverride(addressOverrides, ListModule.OfArray(new[] { FSharpOption<string>.Some(ch.LogicalPath), FSharpOption<string>.Some(ch.PlcSymbol), ch.PlantChannel }));
            FSharpOption<string> declared = ch.PlcAddressOpt;
            if (overrideOpt != null)
                AppendDiffEntry(diff, "address", ch.LogicalPath, ch.PlcSymbol, declared, overrideOpt.Value);
            FSharpOption<string> effective = overrideOpt ?? declared;
            string dataType = slotDataTypeLabel(kind);
            if (effective == null || string.IsNullOrWhiteSpace(effective.Value))
            {
                AppendUnboundEntry(unbound, dir, ch.LogicalPath, ch.PlcSymbol, dataType, declared, "HILS_ADDRESS_UNBOUND", dir + " channel '" + ch.LogicalPath + "' (" + ch.PlcSymbol + ") has no PLC address.");
                return;
            }
            FSharpResult<XgtResolvedAddress, string> parsedAddr = tryParseAddress(effective.Value.Trim());
            if (parsedAddr.IsError)
            {
                AppendUnboundEntry(unbound, dir, ch.LogicalPath, ch.PlcSymbol, dataType, declared, "HILS_ADDRESS_INVALID", dir + " channel '" + ch.LogicalPath + "' (" + ch.PlcSymbol + "): " + parsedAddr.ErrorValue);
                return;
            }
            FSharpResult<Unit, Tuple<string, string>> fit = validateChannelAddressType(dir, ch.LogicalPath, ch.PlcSymbol, kind, parsedAddr.ResultValue);
            if (fit.IsError)
            {
                AppendUnboundEntry(unbound, dir, ch.LogicalPath, ch.PlcSymbol, dataType, declared, fit.ErrorValue.Item1, fit.ErrorValue.Item2);
                return;
            }
            JsonObject entry = new JsonObject();
            entry["direction"] = JsonSerializer.SerializeToNode(dir);
            entry["logicalPath"] = JsonSerializer.SerializeToNode(ch.LogicalPath);
            entry["plcSymbol"] = JsonSerializer.SerializeToNode(ch.PlcSymbol);
            entry["dataType"] = JsonSerializer.SerializeToNode(dataType);
            entry["declaredAddress"] = declared == null ? null : JsonSerializer.SerializeToNode(declared.Value);
            entry["address"] = JsonSerializer.SerializeToNode(effective.Value.Trim());
            entry["physicalOutput"] = JsonSerializer.SerializeToNode(isPhysicalOutputArea(parsedAddr.ResultValue));
            channels.Add(entry);
        }
        int i = 0;
        foreach (Tuple<string, IoChannelBindingV2> ch in inChs)
            Inspect("Input", ch.Item2, basePlan.InputWireMaps[i++].SlotKind);
        i = 0;
        foreach (Tuple<string, IoChannelBindingV2> ch in outChs)
            Inspect("Output", ch.Item2, basePlan.OutputWireMaps[i++].SlotKind);

        JsonObject plan = new JsonObject();
        plan["mode"] = JsonSerializer.SerializeToNode(modeName(mode));
        plan["scanPeriodMs"] = JsonSerializer.SerializeToNode(scanPeriodMs);
        plan["sourceSha256"] = JsonSerializer.SerializeToNode(XilsReceiptContract.sha256Utf8Prefixed(ds2Source));
        plan["baseIoBindingSha256"] = JsonSerializer.SerializeToNode(lowered.IoPlan.IoBindingSha256);
        plan["inputCount"] = JsonSerializer.SerializeToNode(inChs.Length);
        plan["outputCount"] = JsonSerializer.SerializeToNode(outChs.Length);
        plan["channels"] = channels;
        plan["unboundChannels"] = unbound;
        plan["bindingDiff"] = diff;
        // Only a fully bound plan has a loadable artifact.
        if (unbound.Count == 0)
        {
            FSharpResult<CompiledRealBundle, Tuple<string, string>> bundle = compileRealControlBundle(ds2Source, scanPeriodMs, null, mode, addressOverrides);
            if (bundle.IsError)
                return FSharpResult<JsonObject, Tuple<string, string>>.NewError(bundle.ErrorValue);
            CompiledRealBundle b = bundle.ResultValue;
            plan["ioBindingSha256"] = JsonSerializer.SerializeToNode(b.IoBindingSha256);
            plan["corePlanSha256"] = JsonSerializer.SerializeToNode(b.CorePlanSha256);
            plan["loadedArtifactSha256"] = JsonSerializer.SerializeToNode(b.LoadedArtifactSha256);
        }
        plan["readyForHardware"] = JsonSerializer.SerializeToNode(unbound.Count == 0);
        return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(plan);
    }

    /// <summary>
    /// Gives every unbound channel that the user did not override an address in the virtual
    /// kit's memory area: BOOL channels the next free %MX bit, wider channels the next free %MD
    /// word, numbered from 0 and skipping addresses the overrides already use.
    /// </summary>
    internal static FSharpMap<string, string> ApplyVirtualAddressFallbacks(FSharpMap<string, string> userOverrides, JsonArray unbound, Unit unitVar)
    {
        var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (KeyValuePair<string, string> kv in userOverrides)
            used.Add(kv.Value.Trim());
        int nextBit = 0, nextWord = 0;
        string Next(string prefix, ref int counter)
        {
            string address;
            do
            {
                address = prefix + counter.ToString(CultureInfo.InvariantCulture);
                counter++;
            } while (used.Contains(address));
            used.Add(address);
            return address;
        }
        FSharpMap<string, string> result = userOverrides;
        foreach (JsonNode node in unbound)
        {
            string path = node?["logicalPath"]?.GetValue<string>();
            if (string.IsNullOrEmpty(path) || result.ContainsKey(path))
                continue;
            string dataType = node["dataType"]?.GetValue<string>() ?? "BOOL";
            result = result.Add(path, string.Equals(dataType, "BOOL") ? Next("%MX", ref nextBit) : Next("%MD", ref nextWord));
        }
        return result;
    }
}
