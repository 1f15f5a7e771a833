using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.ArtifactScan;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using static Melronor.Codegen.TypedPlcIr;
using static Melronor.Rt.RtHils;

namespace Melronor.Runtime;

public static partial class DsRtSilsRuntime
{
    /// <summary>
    /// The short name of a variable is the part after its last dot, so "Main.W1.Cmd" gives "Cmd".
    /// </summary>
    internal static string shortVarName(string sourceName)
    {
        int sep = sourceName.LastIndexOf('.');
        return sep >= 0 ? sourceName.Substring(sep + 1) : sourceName;
    }

    /// <summary>
    /// Second half of the compile: the analysed document is lowered to the control IR, then to
    /// the typed PLC program, then to the runtime plan. A plant that declares a safe value on an
    /// actuator channel overrides the binding's safe value for that channel; every override is
    /// listed in the binding diff, and the bound I/O hash covers the base hash and the diff.
    /// </summary>
    internal static FSharpResult<CompiledSilsRtBundle, Tuple<string, string>> CompileBundleFromDocument(string ds2Source, int scanPeriodMs, FSharpList<PlantProgram> plants, SdfDocument doc, Unit unitVar)
    {
        ControlProjectIr ir = IrLowering.lowerSdfToIr(doc, scanPeriodMs);
        LoweredPlcBundle lowered = lowerProject(doc, ir);
        DsHilsClosedLoop.CompiledRtBundle baseRt = DsHilsClosedLoop.compileRtBundle(lowered, scanPeriodMs);
        FSharpMap<string, PlantValue> plantSafe = MapModule.OfList(ListModule.Collect(OutputPortValueCollector.Instance, plants));
        var diff = new JsonArray();
        var outputs = new List<Tuple<string, PlantPortType, RtSlotKind, int, int, PlantValue>>();
        foreach (var ch in baseRt.outputChannels)
        {
            FSharpOption<PlantValue> bound = MapModule.TryFind(ch.Item1, plantSafe);
            if (bound != null && !bound.Value.Equals(ch.Item6))
            {
                diff.Add(@record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("channel", JsonSerializer.SerializeToNode(ch.Item1)),
                    new Tuple<string, JsonNode>("field", JsonSerializer.SerializeToNode("safeValue")),
                    new Tuple<string, JsonNode>("base", PlantIrCompiler.scalarJson(ch.Item6)),
                    new Tuple<string, JsonNode>("bound", PlantIrCompiler.scalarJson(bound.Value))
                })));
                outputs.Add(Tuple.Create(ch.Item1, ch.Item2, ch.Item3, ch.Item4, ch.Item5, bound.Value));
            }
            else
            {
                outputs.Add(ch);
            }
        }
        string bindingDiffJson = diff.ToJsonString();
        string baseIoSha = XilsReceiptContract.sha256Utf8Prefixed(lowered.IoPlan.ToString());
        string ioSha = diff.Count == 0 ? baseIoSha : XilsReceiptContract.sha256Utf8Prefixed(baseIoSha + "|" + bindingDiffJson);
        // The HMI schema is the set of named slots an HMI can bind, in slot-name order.
        var hmi = new List<string>();
        foreach (var kv in baseRt.boolSlots) hmi.Add("BOOL:" + kv.Key);
        foreach (var kv in baseRt.intSlots) hmi.Add("DINT:" + kv.Key);
        foreach (var kv in baseRt.realSlots) hmi.Add("REAL:" + kv.Key);
        foreach (var kv in baseRt.lrealSlots) hmi.Add("LREAL:" + kv.Key);
        var compiled = new CompiledSilsRtBundle(
            ir.ProjectName,
            lowered.ProgramName,
            ir.LanguageVersion,
            scanPeriodMs,
            XilsReceiptContract.sha256Utf8Prefixed(ds2Source),
            XilsReceiptContract.sha256Utf8Prefixed(doc.ToString()),
            XilsReceiptContract.sha256Utf8Prefixed(ir.ToString()),
            XilsReceiptContract.sha256Utf8Prefixed(lowered.ToString()),
            baseRt.corePlanData,
            baseRt.corePlanHash,
            baseRt.planData,
            baseRt.execPlanHash,
            ioSha,
            baseIoSha,
            XilsReceiptContract.sha256Utf8Prefixed(string.Join("\n", hmi)),
            bindingDiffJson,
            baseRt.execPlan,
            ir,
            lowered,
            baseRt,
            baseRt.inputChannels,
            ListModule.OfSeq(outputs),
            !baseRt.inputChannels.IsEmpty || !baseRt.outputChannels.IsEmpty);
        return FSharpResult<CompiledSilsRtBundle, Tuple<string, string>>.NewOk(compiled);
    }

    /// <summary>
    /// The closed loop itself, in logical lockstep: each scan the plants' sensor outputs (with
    /// any scenario override for that scan) go into one plant frame, the engine ingests it and
    /// runs one scan, and the committed outputs are handed to the plants for their next step.
    /// The entry work's command input is pulsed on the first scan and on every start-pulse scan.
    /// The run completes when the terminal work reports FINISH; a math fault or the scan budget
    /// ends it without completion. A frame is captured whenever a work or call phase changes, up
    /// to captureFramesLimit frames.
    /// </summary>
    internal static DsRtSilsRunSummary RunScanLoop(
        string runId,
        string documentKey,
        string ds2Source,
        FSharpList<PlantProgram> plants,
        int scanPeriodMs,
        int maxScans,
        SilsScenarioInjection injection,
        int captureFramesLimit,
        CompiledSilsRtBundle compiled,
        IrWork entryWork,
        IrWork terminalWork,
        FSharpOption<IrWork> loopTargetOpt,
        FSharpResult<RtHilsEngine, string> engineResult,
        Unit unitVar)
    {
        RtHilsEngine engine = engineResult.ResultValue;
        FSharpList<PlcVarSpec> vars = compiled.lowered.Variables;
        FSharpMap<string, int> bMap = compiled.baseRt2.boolSlots;
        FSharpMap<string, int> iMap = compiled.baseRt2.intSlots;
        FSharpList<WorkSlotRefs> workRefs = ListModule.Map(new WorkSlotRefsFactory(compiled, vars, bMap, iMap), compiled.ir2.Works);

        // Writable variables by name, source name and unambiguous short name.
        var shortNameCounts = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (PlcVarSpec v in vars)
        {
            if (string.IsNullOrWhiteSpace(v.SourceName)) continue;
            string sn = shortVarName(v.SourceName);
            shortNameCounts[sn] = shortNameCounts.TryGetValue(sn, out int c) ? c + 1 : 1;
        }
        var boolByName = new Dictionary<string, int>(StringComparer.Ordinal);
        var intByName = new Dictionary<string, int>(StringComparer.Ordinal);
        var realByName = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (PlcVarSpec v in vars)
        {
            if (MapModule.TryFind(v.Name, bMap) is { } b) RegisterVarEntry(shortNameCounts, boolByName, v, b.Value);
            if (MapModule.TryFind(v.Name, iMap) is { } i) RegisterVarEntry(shortNameCounts, intByName, v, i.Value);
            if (MapModule.TryFind(v.Name, compiled.baseRt2.realSlots) is { } r) RegisterVarEntry(shortNameCounts, realByName, v, r.Value);
        }

        FSharpList<int> commandSlots = ListModule.Choose(FSharpFunc<PlcVarSpec, FSharpOption<int>>.FromConverter(v => MapModule.TryFind(v.Name, bMap)), ListModule.Filter(new CommandInputVarMatcher(entryWork), vars));
        FSharpList<int> finishSlots = ListModule.Choose(FSharpFunc<PlcVarSpec, FSharpOption<int>>.FromConverter(v => MapModule.TryFind(v.Name, bMap)), ListModule.Filter(new FinishSlotMatcher(terminalWork), vars));

        FSharpList<Tuple<PlantProgram, PlantIrRuntime.PlantMachine>> machines = ListModule.Map(new PlantMachineRunPairer(runId), plants);
        var sensors = new Dictionary<string, PlantValue>(StringComparer.Ordinal);
        foreach (var pm in machines)
        {
            foreach (var kv in pm.Item2.snapshot.SensorOutputs) sensors[kv.Key] = kv.Value;
        }
        var committedOutputs = new FSharpRef<FSharpMap<string, PlantValue>>(
            MapModule.OfList(ListModule.Map(PortValueProjector.Instance, compiled.outputPlantChannels)));

        RtExecPlanV2 plan = engine.Plan;
        WireChannelLayout inLayout = plan.InputWireLayout;
        var rxValid = new byte[inLayout.TotalChannels];
        var rxReals = new float[inLayout.RealCount];
        var rxInts = new int[inLayout.IntCount];
        var rxBools = new byte[inLayout.BoolCount];
        var rxFrame = new byte[inLayout.TotalFrameBytes];
        var txFrame = new byte[plan.OutputWireLayout.TotalFrameBytes];
        var dReals = new float[plan.OutputWireLayout.RealCount];
        var dInts = new int[plan.OutputWireLayout.IntCount];
        var dBools = new byte[plan.OutputWireLayout.BoolCount];

        long periodNs = (long)scanPeriodMs * 1000000L;
        var frames = new JsonArray();
        var durations = new List<long>();
        var log = new List<string>();
        string lastSignature = null;
        JsonObject lastFrame = null;
        bool completed = false;
        bool safeOutputObserved = false;
        long scan = 0L;
        while (scan < maxScans && !completed && !engine.MathFaultActive)
        {
            long nowNs = (scan + 1L) * periodNs;
            long t0 = Stopwatch.GetTimestamp();
            FSharpOption<FSharpMap<string, PlantValue>> sensorOverride = MapModule.TryFind(scan, injection.SensorOverrideMap);
            Array.Clear(rxValid, 0, rxValid.Length);
            foreach (var ch in compiled.inputPlantChannels)
            {
                PlantValue pv = null;
                if (sensorOverride != null && MapModule.TryFind(ch.Item1, sensorOverride.Value) is { } ov) pv = ov.Value;
                else if (sensors.TryGetValue(ch.Item1, out PlantValue sv)) pv = sv;
                if (pv == null) continue;
                switch (ch.Item3)
                {
                    case RtSlotKind.RtBoolSlot when pv.IsPlantBool:
                        rxBools[ch.Item4] = ((PlantValue.PlantBool)pv).Item ? (byte)1 : (byte)0;
                        rxValid[ch.Item5] = 1;
                        break;
                    case RtSlotKind.RtIntSlot when pv.IsPlantInt32:
                        rxInts[ch.Item4] = ((PlantValue.PlantInt32)pv).Item;
                        rxValid[ch.Item5] = 1;
                        break;
                    case RtSlotKind.RtRealSlot when pv.IsPlantFloat32:
                        rxReals[ch.Item4] = ((PlantValue.PlantFloat32)pv).Item;
                        rxValid[ch.Item5] = 1;
                        break;
                }
            }
            bool dropWire = injection.DropWireWindow != null && scan >= injection.DropWireWindow.Value.Item1 && scan <= injection.DropWireWindow.Value.Item2;
            if (dropWire)
            {
                engine.MarkInputSampleInvalid();
            }
            else
            {
                encodePdoFrame(inLayout, MsgPlantToCtrl, 0, plan.IoHashPrefix, (ulong)(scan + 1L), nowNs, rxValid, rxReals, rxInts, rxBools, rxFrame);
                WireDecodeStatus status = engine.IngestPlantFrame(rxFrame, nowNs);
                if (!status.IsWireOk)
                {
                    log.Add($"[DS_RT_PC][WARN] scan {scan}: plant frame rejected ({status})");
                }
            }

            bool start = scan == 0L || injection.StartPulseSet.Contains(scan);
            foreach (int s in commandSlots) engine.WriteBoolSlot(s, start);
            if (MapModule.TryFind(scan, injection.BoolOverrideMap) is { } bo)
                foreach (var o in bo.Value) if (boolByName.TryGetValue(o.Item1, out int s)) engine.WriteBoolSlot(s, o.Item2);
            if (MapModule.TryFind(scan, injection.IntOverrideMap) is { } io)
                foreach (var o in io.Value) if (intByName.TryGetValue(o.Item1, out int s)) engine.WriteIntSlot(s, o.Item2);
            if (MapModule.TryFind(scan, injection.RealOverrideMap) is { } ro)
                foreach (var o in ro.Value) if (realByName.TryGetValue(o.Item1, out int s)) engine.WriteRealSlot(s, o.Item2);

            engine.StepScanAndEncodeOutput(nowNs, txFrame);
            safeOutputObserved |= engine.IsSafeFallbackActive;
            // The committed outputs are the engine's output slots as the frame just sent carries
            // them, indexed by their place on the wire.
            foreach (RtWireSlotMap m in plan.OutputWireMaps)
            {
                switch (m.SlotKind)
                {
                    case RtSlotKind.RtBoolSlot: dBools[m.WireTypeIndex] = engine.ReadBoolSlot(m.SlotIndex) ? (byte)1 : (byte)0; break;
                    case RtSlotKind.RtIntSlot: dInts[m.WireTypeIndex] = engine.ReadIntSlot(m.SlotIndex); break;
                    case RtSlotKind.RtRealSlot: dReals[m.WireTypeIndex] = engine.ReadRealSlot(m.SlotIndex); break;
                }
            }
            committedOutputs.Value = MapModule.OfList(ListModule.Map(new SlotValueReader(dReals, dInts, dBools), compiled.outputPlantChannels));
            foreach (var pm in machines)
            {
                PlantSnapshot snap = pm.Item2.Step(new PlantOutputImage(runId, pm.Item2.snapshot.PlantIrSha256, scan, committedOutputs.Value));
                foreach (var kv in snap.SensorOutputs) sensors[kv.Key] = kv.Value;
            }
            durations.Add((Stopwatch.GetTimestamp() - t0) * 1000000000L / Stopwatch.Frequency);

            JsonNode[] works = ListModule.ToArray(ListModule.Map(new WorkSlotOutputsMapper(engine, committedOutputs.Value), workRefs));
            var signature = new System.Text.StringBuilder();
            foreach (JsonNode w in works) signature.Append(w["id"]).Append('=').Append(w["phase"]).Append(';');
            lastFrame = @record(ListModule.OfArray(new[]
            {
                new Tuple<string, JsonNode>("scan", JsonSerializer.SerializeToNode(scan)),
                new Tuple<string, JsonNode>("logicalTimeNs", ToJsonNode(nowNs)),
                new Tuple<string, JsonNode>("works", new JsonArray(works))
            }));
            if (!string.Equals(signature.ToString(), lastSignature) && frames.Count < captureFramesLimit)
            {
                frames.Add(lastFrame.DeepClone());
            }
            lastSignature = signature.ToString();
            scan++;
            completed = !finishSlots.IsEmpty && ListModule.Exists(FSharpFunc<int, bool>.FromConverter(engine.ReadBoolSlot), finishSlots);
        }

        bool mathFault = engine.MathFaultActive;
        string verdict;
        FSharpOption<string> reasonOpt;
        FSharpOption<string> faultOpt;
        if (mathFault)
        {
            verdict = "FAIL";
            reasonOpt = FSharpOption<string>.Some("RT_MATH_FAULT");
            faultOpt = FSharpOption<string>.Some($"RT_MATH_FAULT: math fault latched at scan {scan}.");
        }
        else if (completed)
        {
            verdict = "PASS";
            reasonOpt = null;
            faultOpt = null;
        }
        else
        {
            verdict = "FAIL";
            reasonOpt = FSharpOption<string>.Some("RT_SILS_TERMINAL_NOT_REACHED");
            faultOpt = FSharpOption<string>.Some($"RT_SILS_TERMINAL_NOT_REACHED: terminal work '{terminalWork.Id}' did not finish within {scan} scans.");
        }
        log.Add($"[DS_RT_PC][{verdict}] {compiled.programName}: {scan} scans, entry {entryWork.Id}, terminal {terminalWork.Id}");

        long[] sorted = durations.ToArray();
        Array.Sort(sorted);
        string plantSha = null, instanceSha = null;
        if (!plants.IsEmpty)
        {
            var (ps, ins) = XilsReceiptContract.computePlantHashes(plants);
            plantSha = ps;
            instanceSha = ins;
        }
        var receipt = new JsonObject();
        receipt["schema"] = JsonSerializer.SerializeToNode("melronor-xils-receipt/1.0");
        receipt["runId"] = JsonSerializer.SerializeToNode(runId);
        receipt["documentKey"] = JsonSerializer.SerializeToNode(documentKey);
        receipt["executionConfig"] = JsonSerializer.SerializeToNode("PLC_SILS");
        receipt["mode"] = JsonSerializer.SerializeToNode("PLC_SILS");
        receipt["controllerKind"] = JsonSerializer.SerializeToNode("DS_RT_PC");
        receipt["targetLayer"] = JsonSerializer.SerializeToNode("IR");
        receipt["ioPlane"] = JsonSerializer.SerializeToNode("VIRTUAL_MEMORY");
        receipt["inSource"] = JsonSerializer.SerializeToNode(plants.IsEmpty ? "SCENARIO" : "VIRTUAL_PLANT");
        receipt["outTarget"] = JsonSerializer.SerializeToNode(plants.IsEmpty ? "NONE" : "VIRTUAL_PLANT");
        receipt["outWriteOwner"] = JsonSerializer.SerializeToNode("DS_RT_PC");
        receipt["requiredSensorsPhysical"] = JsonSerializer.SerializeToNode(false);
        receipt["writeFramesSent"] = JsonSerializer.SerializeToNode(0L);
        receipt["safeCutoffLevel"] = JsonSerializer.SerializeToNode("NOT_APPLICABLE");
        receipt["safeCutoffVerified"] = JsonSerializer.SerializeToNode(false);
        receipt["realControlProofValid"] = JsonSerializer.SerializeToNode(false);
        receipt["realObservationReceiptValid"] = JsonSerializer.SerializeToNode(false);
        receipt["runtimeIdentity"] = XilsReceiptContract.computeRuntimeIdentity();
        receipt["usesModelStep"] = JsonSerializer.SerializeToNode(0);
        receipt["sourceSha256"] = JsonSerializer.SerializeToNode(compiled.sourceSha256);
        receipt["sourceHash"] = JsonSerializer.SerializeToNode(compiled.sourceSha256);
        receipt["programName"] = JsonSerializer.SerializeToNode(compiled.programName);
        receipt["sdfSha256"] = JsonSerializer.SerializeToNode(compiled.sdfSha256);
        receipt["controlIrSha256"] = JsonSerializer.SerializeToNode(compiled.controlIrSha256);
        receipt["programHash"] = JsonSerializer.SerializeToNode(compiled.programHash);
        receipt["corePlanSha256"] = JsonSerializer.SerializeToNode(compiled.corePlanSha256);
        receipt["ioBindingSha256"] = JsonSerializer.SerializeToNode(compiled.ioBindingSha256);
        receipt["hmiSchemaSha256"] = JsonSerializer.SerializeToNode(compiled.hmiSchemaSha256);
        receipt["loadedArtifactSha256"] = JsonSerializer.SerializeToNode(compiled.loadedArtifactSha256);
        receipt["loadedArtifactBytes"] = JsonSerializer.SerializeToNode(compiled.planBytes.Length);
        receipt["bindingDiff"] = JsonNode.Parse(compiled.bindingDiffJson);
        receipt["plantModelSha256"] = plantSha is null ? null : JsonSerializer.SerializeToNode(plantSha);
        receipt["plantInstanceSha256"] = instanceSha is null ? null : JsonSerializer.SerializeToNode(instanceSha);
        receipt["scenarioSha256"] = JsonSerializer.SerializeToNode(XilsReceiptContract.sha256Utf8Prefixed(FormattableString.Invariant($"DS_RT_PC_SILS|{runId}|{scanPeriodMs}|{injection}")));
        receipt["numericProfile"] = JsonSerializer.SerializeToNode("NUM-PLC-V2");
        receipt["clockProfile"] = JsonSerializer.SerializeToNode(FormattableString.Invariant($"LOCKSTEP_LOGICAL_{scanPeriodMs}MS"));
        receipt["completedScans"] = JsonSerializer.SerializeToNode(scan);
        receipt["totalScans"] = JsonSerializer.SerializeToNode(scan);
        receipt["logicalTimeNs"] = ToJsonNode(scan * periodNs);
        receipt["jitterStatsNs"] = @record(ListModule.OfArray(new[]
        {
            new Tuple<string, JsonNode>("min", JsonSerializer.SerializeToNode(sorted.Length == 0 ? 0L : sorted[0])),
            new Tuple<string, JsonNode>("p50", JsonSerializer.SerializeToNode(PercentileOfSorted(sorted, 0.5))),
            new Tuple<string, JsonNode>("p99", JsonSerializer.SerializeToNode(PercentileOfSorted(sorted, 0.99))),
            new Tuple<string, JsonNode>("p99_99", JsonSerializer.SerializeToNode(PercentileOfSorted(sorted, 0.9999))),
            new Tuple<string, JsonNode>("max", JsonSerializer.SerializeToNode(PercentileOfSorted(sorted, 1.0))),
            new Tuple<string, JsonNode>("overrunCount", JsonSerializer.SerializeToNode(engine.OverrunCount)),
            new Tuple<string, JsonNode>("allocatedBytes", JsonSerializer.SerializeToNode(0L)),
            new Tuple<string, JsonNode>("clockAuthority", JsonSerializer.SerializeToNode("LOGICAL_LOCKSTEP"))
        }));
        receipt["physicalExecution"] = JsonSerializer.SerializeToNode("NOT_RUN");
        receipt["vendorIdeImport"] = JsonSerializer.SerializeToNode("NOT_RUN");
        receipt["physicalAcceptance"] = JsonSerializer.SerializeToNode("NOT_RUN");
        receipt["completed"] = JsonSerializer.SerializeToNode(completed);
        receipt["reasonCode"] = reasonOpt is null ? null : JsonSerializer.SerializeToNode(reasonOpt.Value);
        receipt["fault"] = faultOpt is null ? null : JsonSerializer.SerializeToNode(faultOpt.Value);
        receipt["verdict"] = JsonSerializer.SerializeToNode(verdict);
        receipt["firstDivergence"] = null;
        JsonObject sealedReceipt = XilsReceiptContract.validateAndSealReceipt(receipt);
        string sealedVerdict = sealedReceipt["verdict"] is { } sv2 ? sv2.GetValue<string>() : verdict;

        return new DsRtSilsRunSummary(
            runId,
            sealedVerdict,
            reasonOpt,
            compiled.programName,
            compiled.corePlanSha256,
            compiled.loadedArtifactSha256,
            compiled.ioBindingSha256,
            0,
            scan,
            completed,
            terminalWork.Id,
            false,
            safeOutputObserved,
            mathFault,
            faultOpt,
            sealedReceipt,
            lastFrame is null ? null : FSharpOption<JsonObject>.Some(lastFrame),
            null,
            frames,
            ListModule.OfSeq(log));
    }
}
