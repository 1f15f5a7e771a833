using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.ArtifactScan;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Rt.RtHils;

namespace Melronor.Runtime
{
    public static partial class XilsEquivalenceRuntime
    {
        /// <summary>
        /// The candidate controller of a lockstep run: the loaded DS_RT_PC plan, fed one plant
        /// input frame per scan and read back through its output wire maps.
        /// </summary>
        private sealed class RtLockstep
        {
            private readonly DsRtSilsRuntime.CompiledSilsRtBundle bundle;
            private readonly RtHilsEngine engine;
            private readonly FSharpList<int> commandSlots;
            private readonly FSharpList<int> finishSlots;
            private readonly byte[] rxValid, rxBools, rxFrame, txFrame, dBools;
            private readonly float[] rxReals, dReals;
            private readonly int[] rxInts, dInts;
            private readonly long periodNs;

            internal RtLockstep(DsRtSilsRuntime.CompiledSilsRtBundle bundle, RtHilsEngine engine, FSharpOption<IrWork> entryWork, FSharpOption<IrWork> terminalWork)
            {
                this.bundle = bundle;
                this.engine = engine;
                FSharpList<TypedPlcIr.PlcVarSpec> vars = bundle.lowered.Variables;
                FSharpMap<string, int> bMap = bundle.baseRt2.boolSlots;
                FSharpFunc<TypedPlcIr.PlcVarSpec, FSharpOption<int>> slot = FSharpFunc<TypedPlcIr.PlcVarSpec, FSharpOption<int>>.FromConverter(v => MapModule.TryFind(v.Name, bMap));
                commandSlots = entryWork == null ? FSharpList<int>.Empty : ListModule.Choose(slot, ListModule.Filter(new DsRtSilsRuntime.CommandInputVarMatcher(entryWork.Value), vars));
                finishSlots = terminalWork == null ? FSharpList<int>.Empty : ListModule.Choose(slot, ListModule.Filter(new DsRtSilsRuntime.FinishSlotMatcher(terminalWork.Value), vars));
                RtExecPlanV2 plan = engine.Plan;
                WireChannelLayout inLayout = plan.InputWireLayout;
                rxValid = new byte[inLayout.TotalChannels];
                rxReals = new float[inLayout.RealCount];
                rxInts = new int[inLayout.IntCount];
                rxBools = new byte[inLayout.BoolCount];
                rxFrame = new byte[inLayout.TotalFrameBytes];
                txFrame = new byte[plan.OutputWireLayout.TotalFrameBytes];
                dReals = new float[plan.OutputWireLayout.RealCount];
                dInts = new int[plan.OutputWireLayout.IntCount];
                dBools = new byte[plan.OutputWireLayout.BoolCount];
                periodNs = (long)Math.Max(1, bundle.scanPeriodMs) * 1000000L;
            }

            internal bool MathFault => engine.MathFaultActive;

            internal bool Completed => !finishSlots.IsEmpty && ListModule.Exists(FSharpFunc<int, bool>.FromConverter(engine.ReadBoolSlot), finishSlots);

            /// <summary>One scan on the given plant input values; returns the committed outputs by channel.</summary>
            internal FSharpMap<string, PlantValue> Step(long scan, FSharpMap<string, PlantValue> sensors)
            {
                long nowNs = (scan + 1L) * periodNs;
                RtExecPlanV2 plan = engine.Plan;
                Array.Clear(rxValid, 0, rxValid.Length);
                foreach (Tuple<string, PlantPortType, RtSlotKind, int, int> ch in bundle.inputPlantChannels)
                {
                    FSharpOption<PlantValue> found = MapModule.TryFind(ch.Item1, sensors);
                    if (found == null) continue;
                    PlantValue pv = found.Value;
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
                encodePdoFrame(plan.InputWireLayout, MsgPlantToCtrl, 0, plan.IoHashPrefix, (ulong)(scan + 1L), nowNs, rxValid, rxReals, rxInts, rxBools, rxFrame);
                engine.IngestPlantFrame(rxFrame, nowNs);
                // The entry work is commanded once, on the first scan.
                foreach (int s in commandSlots) engine.WriteBoolSlot(s, scan == 0L);
                engine.StepScanAndEncodeOutput(nowNs, txFrame);
                foreach (RtWireSlotMap m in plan.OutputWireMaps)
                {
                    switch (m.SlotKind)
                    {
                        case RtSlotKind.RtBoolSlot: dBools[m.WireTypeIndex] = engine.ReadBoolSlot(m.SlotIndex) ? (byte)1 : (byte)0; break;
                        case RtSlotKind.RtIntSlot: dInts[m.WireTypeIndex] = engine.ReadIntSlot(m.SlotIndex); break;
                        case RtSlotKind.RtRealSlot: dReals[m.WireTypeIndex] = engine.ReadRealSlot(m.SlotIndex); break;
                    }
                }
                return MapModule.OfList(ListModule.Map(new DsRtSilsRuntime.SlotValueReader(dReals, dInts, dBools), bundle.outputPlantChannels));
            }
        }

        /// <summary>
        /// The channels the model never writes whose model safe value differs from the PLC release
        /// value of the loaded bundle.
        /// </summary>
        private static JsonArray UnwrittenReleaseDiffs(DsRtSilsRuntime.CompiledSilsRtBundle rtBundle, SilsProgram silsProg)
        {
            var diffs = new JsonArray();
            FSharpMap<string, PlantValue> release = plcReleaseMapOfBundle(rtBundle);
            foreach (Tuple<string, PlantPort> port in MapModule.ToList(silsProg.OutputPorts))
            {
                if (port.Item2.SafeValue == null) continue;
                FSharpOption<PlantValue> plc = MapModule.TryFind(port.Item2.Channel, release);
                if (plc != null && !plantValEquals(port.Item2.SafeValue.Value, plc.Value))
                {
                    diffs.Add(@record(ListModule.OfArray(new[]
                    {
                        Field("channel", Json(port.Item2.Channel)),
                        Field("modelSafe", Json(plantValStr(port.Item2.SafeValue.Value))),
                        Field("plcRelease", Json(plantValStr(plc.Value)))
                    })));
                }
            }
            return diffs;
        }

        /// <summary>The first channel, in channel order, on which the two output images disagree.</summary>
        private static FSharpOption<JsonObject> FirstOutputDivergence(long scan, FSharpMap<string, PlantValue> model, FSharpMap<string, PlantValue> rt)
        {
            foreach (Tuple<string, PlantValue> m in MapModule.ToList(model))
            {
                FSharpOption<PlantValue> r = MapModule.TryFind(m.Item1, rt);
                if (r != null && !plantValEquals(m.Item2, r.Value))
                {
                    return FSharpOption<JsonObject>.Some(@record(ListModule.OfArray(new[]
                    {
                        Field("scan", Json(scan)),
                        Field("kind", Json("OUTPUT")),
                        Field("channel", Json(m.Item1)),
                        Field("reference", Json(plantValStr(m.Item2))),
                        Field("candidate", Json(plantValStr(r.Value)))
                    })));
                }
            }
            return null;
        }

        private static EquivalenceSummary Summarize(string runId, string mode, DsRtSilsRuntime.CompiledSilsRtBundle rtBundle, SilsProgram silsProg, FSharpList<PlantProgram> plants, string scenarioSha, long totalScans,
            FSharpOption<JsonObject> firstDiv, FSharpOption<string> reasonCode, FSharpOption<string> detail, FSharpOption<long> modelCompleted, FSharpOption<long> rtCompleted)
        {
            bool eq = firstDiv == null && reasonCode == null;
            string verdict = eq ? "PASS" : "FAIL";
            JsonArray unwritten = UnwrittenReleaseDiffs(rtBundle, silsProg);
            var extra = new List<Tuple<string, JsonNode>> { Field("mode", Json("PLC_SILS")) };
            if (reasonCode != null) extra.Add(Field("reasonCode", Json(reasonCode.Value)));
            if (detail != null) extra.Add(Field("detail", Json(detail.Value)));
            JsonObject receipt = buildEquivalenceReceipt(runId, mode, rtBundle, silsProg, plants, scenarioSha, totalScans, verdict, eq, unwritten.Count, unwritten, new JsonArray(), firstDiv, ListModule.OfSeq(extra));
            bool sealedEq = receipt["equivalent"].GetValue<bool>();
            return new EquivalenceSummary(runId, mode, receipt["verdict"].GetValue<string>(), sealedEq, reasonCode, detail,
                XilsReceiptContract.normalizeSha256(rtBundle.sourceSha256), XilsReceiptContract.normalizeSha256(rtBundle.corePlanSha256), XilsReceiptContract.normalizeSha256(rtBundle.loadedArtifactSha256),
                silsProg.ManifestSha256, totalScans, modelCompleted, rtCompleted, firstDiv, receipt);
        }

        /// <summary>
        /// Fixed-input replay: the reference model (SILS control, no plant) and the loaded RT plan
        /// read the same scheduled plant inputs scan by scan; their output images must agree on
        /// every scan. The first disagreement, a model fault or an RT math fault fails the run.
        /// </summary>
        internal static EquivalenceSummary ReplayFixedInputSchedule(string runId, string ds2Source, FSharpList<PlantProgram> plants, FSharpMap<string, PlantValue>[] inputSchedule, DsRtSilsRuntime.CompiledSilsRtBundle bundle, SilsProgram silsProg, RtHilsEngine engine)
        {
            const string mode = "FIXED_INPUT_REPLAY";
            var scenario = new StringBuilder("XILS_FIXED_INPUT|" + runId);
            for (int k = 0; k < inputSchedule.Length; k++)
            {
                scenario.Append('|').Append(k.ToString(CultureInfo.InvariantCulture));
                foreach (Tuple<string, PlantValue> v in MapModule.ToList(inputSchedule[k]))
                    scenario.Append(';').Append(v.Item1).Append('=').Append(plantValStr(v.Item2));
            }
            string scenarioSha = XilsReceiptContract.sha256Utf8Prefixed(scenario.ToString());
            RtLockstep rt = new RtLockstep(bundle, engine, DsRtSilsRuntime.resolveWorkOpt(bundle.ir2, silsProg.EntryWorkId), null);
            SilsControlState control = SilsControl.initialize(silsProg);
            FSharpOption<JsonObject> firstDiv = null;
            FSharpOption<string> reason = null, detail = null;
            long scan = 0L;
            for (; scan < inputSchedule.Length && firstDiv == null && reason == null; scan++)
            {
                FSharpMap<string, PlantValue> inputs = inputSchedule[scan];
                SilsControlCommit commit = SilsControl.evaluateObservedWithLatchResumes(null, silsProg, runId, control, new SilsInputImage(runId, silsProg.ManifestSha256, scan, inputs), MapModule.Empty<string, int>(), true);
                control = commit.ControlState;
                FSharpMap<string, PlantValue> rtOut = rt.Step(scan, inputs);
                if (commit.FaultMessage != null)
                {
                    reason = FSharpOption<string>.Some("MODEL_FAULT");
                    detail = commit.FaultMessage;
                }
                else if (rt.MathFault)
                {
                    reason = FSharpOption<string>.Some("RT_MATH_FAULT");
                    detail = FSharpOption<string>.Some("RT_MATH_FAULT: math fault latched at scan " + scan.ToString(CultureInfo.InvariantCulture) + ".");
                }
                else
                {
                    firstDiv = FirstOutputDivergence(scan, control.OutputValues, rtOut);
                }
            }
            return Summarize(runId, mode, bundle, silsProg, plants, scenarioSha, scan, firstDiv, reason, detail, null, null);
        }

        /// <summary>
        /// Closed-loop lockstep: the reference model and the loaded RT plan each drive their own
        /// instances of the same virtual plants from the same start; their output images must agree
        /// on every scan until both have finished the terminal work, within maxScans.
        /// </summary>
        internal static EquivalenceSummary RunClosedLoopLockstep(string runId, string referenceDs2Source, DsRtSilsRuntime.CompiledSilsRtBundle rtBundle, FSharpList<PlantProgram> plants, string entryWorkRef, string terminalWorkRef, int maxScans, SilsProgram silsProg, RtHilsEngine engine)
        {
            const string mode = "INDEPENDENT_VPLANT_CLOSED_LOOP";
            FSharpOption<IrWork> terminalRt = DsRtSilsRuntime.resolveWorkOpt(rtBundle.ir2, terminalWorkRef);
            FSharpOption<IrWork> terminalModel = DsRtSilsRuntime.resolveWorkOpt(silsProg.Ir, terminalWorkRef);
            string scenarioSha = XilsReceiptContract.sha256Utf8Prefixed("XILS_CLOSED_LOOP|" + runId + "|" + entryWorkRef + "|" + terminalWorkRef + "|" + maxScans.ToString(CultureInfo.InvariantCulture));
            if (terminalRt == null || terminalModel == null)
                return Summarize(runId, mode, rtBundle, silsProg, plants, scenarioSha, 0L, null, FSharpOption<string>.Some("SILS_REQUEST_INVALID"), FSharpOption<string>.Some("Unknown terminal work " + terminalWorkRef), null, null);
            RtLockstep rt = new RtLockstep(rtBundle, engine, DsRtSilsRuntime.resolveWorkOpt(rtBundle.ir2, entryWorkRef), terminalRt);
            List<PlantIrRuntime.PlantMachine> modelPlants = new List<PlantIrRuntime.PlantMachine>();
            List<PlantIrRuntime.PlantMachine> rtPlants = new List<PlantIrRuntime.PlantMachine>();
            foreach (PlantProgram p in plants)
            {
                modelPlants.Add(new PlantIrRuntime.PlantMachine(p, runId));
                rtPlants.Add(new PlantIrRuntime.PlantMachine(p, runId));
            }
            FSharpMap<string, PlantValue> Sensors(List<PlantIrRuntime.PlantMachine> machines)
            {
                FSharpMap<string, PlantValue> values = MapModule.Empty<string, PlantValue>();
                foreach (PlantIrRuntime.PlantMachine m in machines)
                    foreach (KeyValuePair<string, PlantValue> kv in m.snapshot.SensorOutputs)
                        values = values.Add(kv.Key, kv.Value);
                return values;
            }
            void Drive(List<PlantIrRuntime.PlantMachine> machines, long scan, FSharpMap<string, PlantValue> outputs)
            {
                foreach (PlantIrRuntime.PlantMachine m in machines)
                    m.Step(new PlantOutputImage(runId, m.snapshot.PlantIrSha256, scan, outputs));
            }
            SilsControlState control = SilsControl.initialize(silsProg);
            FSharpOption<JsonObject> firstDiv = null;
            FSharpOption<string> reason = null, detail = null;
            FSharpOption<long> modelDone = null, rtDone = null;
            long scan = 0L;
            for (; scan < maxScans && firstDiv == null && reason == null && (modelDone == null || rtDone == null); scan++)
            {
                SilsControlCommit commit = SilsControl.evaluateObservedWithLatchResumes(null, silsProg, runId, control, new SilsInputImage(runId, silsProg.ManifestSha256, scan, Sensors(modelPlants)), MapModule.Empty<string, int>(), true);
                control = commit.ControlState;
                FSharpMap<string, PlantValue> rtOut = rt.Step(scan, Sensors(rtPlants));
                if (commit.FaultMessage != null)
                {
                    reason = FSharpOption<string>.Some("MODEL_FAULT");
                    detail = commit.FaultMessage;
                    break;
                }
                if (rt.MathFault)
                {
                    reason = FSharpOption<string>.Some("RT_MATH_FAULT");
                    detail = FSharpOption<string>.Some("RT_MATH_FAULT: math fault latched at scan " + scan.ToString(CultureInfo.InvariantCulture) + ".");
                    break;
                }
                firstDiv = FirstOutputDivergence(scan, control.OutputValues, rtOut);
                Drive(modelPlants, scan, control.OutputValues);
                Drive(rtPlants, scan, rtOut);
                WorkRuntimeState terminal = control.KernelState.works[terminalModel.Value.Id];
                if (modelDone == null && terminal.phaseValue.IsFinish && !terminal.initialFinishedFlag)
                    modelDone = FSharpOption<long>.Some(scan);
                if (rtDone == null && rt.Completed)
                    rtDone = FSharpOption<long>.Some(scan);
            }
            if (firstDiv == null && reason == null && (modelDone == null || rtDone == null))
            {
                reason = FSharpOption<string>.Some("TERMINAL_NOT_REACHED");
                detail = FSharpOption<string>.Some("Terminal work '" + terminalWorkRef + "' did not finish on both controllers within " + maxScans.ToString(CultureInfo.InvariantCulture) + " scans.");
            }
            return Summarize(runId, mode, rtBundle, silsProg, plants, scenarioSha, scan, firstDiv, reason, detail, modelDone, rtDone);
        }
    }
}
