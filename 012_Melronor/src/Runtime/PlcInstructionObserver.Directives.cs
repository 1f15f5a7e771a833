using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.ArtifactScan;
using PlantFeatures;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;
using PreparedStObservationArtifact = Melronor.Codegen.PlcProgram.PreparedStObservationArtifact;

namespace Melronor.Runtime
{
    public partial class PlcInstructionObserver
    {
        /// <summary>
        /// Boots the shared ST runner from the prepared artifact and resolves, once, every runner
        /// slot a directive can drive: the HMI pushbuttons and heartbeat, per-work start, API and
        /// jog commands, observed and variable inputs by qualified name, writable parameters,
        /// channel inputs and the works' virtual I/O images.
        /// </summary>
        internal PlcInstructionObserver(PreparedStObservationArtifact artifact, string runId)
        {
            this.runId = runId;
            this.artifact = artifact;
            runner = new ArtifactScanSt.StScanRunner(artifact.StText);
            ioPlan = artifact.Bundle.IoPlan;
            hasOriginFlow = artifact.OriginPosture.HasOriginFlow2;
            originEntrySet = artifact.OriginPosture.OriginEntries;
            FSharpList<PlcVarSpec> vars = artifact.Bundle.Variables;
            varDeclByName = MapModule.OfList(ListModule.Map(PlcHelpers.SpecByName.Instance, vars));
            lastAppliedVars = MapModule.Empty<string, ScalarValue>();
            lastScan = 0;
            overflowDroppedTotal = 0;
            latestOverlayOpt = null;
            lastStepRestoreOpt = null;
            inputBuf = new List<Tuple<int, ScalarValue, int>>();
            overrideBuf = new List<Tuple<int, ScalarValue>>();
            HmiInterfacePlan hmi = ioPlan.HmiPlan;
            sysStateSlotOpt = runner.TryGetSlot("HMI_SYS_STATE");
            anyFaultSlotOpt = runner.TryGetSlot("HMI_ANY_FAULT");
            sysStateOverrideOpt = resolveOverrideSlot("HMI_SYS_STATE");
            stHomPrevOverrideOpt = resolveOverrideSlot("ST_HOM_PREV");
            heartbeatInSlotOpt = resolveInputSlot(hmi.HeartbeatInSymbol);
            modeDrivePermitsSnapSlotOpt = resolveInputSlot("MODE_DRIVE_PERMITS_SNAP");
            estopPbSlotOpt = resolveInputSlot(hmi.EstopSymbol);
            modeManualPbSlotOpt = resolveInputSlot(hmi.ModeManualPbSymbol);
            modeAutoPbSlotOpt = resolveInputSlot(hmi.ModeAutoPbSymbol);
            holdPbSlotOpt = resolveInputSlot(hmi.HoldPbSymbol);
            stopPbSlotOpt = resolveInputSlot(hmi.StopPbSymbol);
            alarmResetPbSlotOpt = resolveInputSlot(hmi.AlarmResetPbSymbol);
            homingPbSlotOpt = resolveInputSlot(hmi.HomingPbSymbol);
            startPbSlotOpt = resolveInputSlot(hmi.StartPbSymbol);

            FSharpList<Tuple<string, Tuple<int, string, int>>> cmdStarts = ListModule.Choose(new PlcHelpers.ResolveSlotPair(this), ListModule.Choose(PlcHelpers.CommandStartSelector.Instance, vars));
            cmdStartSlotByWorkId = MapModule.OfList(cmdStarts);
            allCmdStartSlots = ArrayModule.OfSeq(MapModule.Values(cmdStartSlotByWorkId));

            FSharpList<Tuple<string, Tuple<int, string, int>[]>> apiSlots = SeqModule.ToList(SeqModule.Map(new PlcHelpers.ResolveSlotArrayBuilder(this),
                SeqModule.Map(PlcHelpers.GroupedDistinctVarNames.Instance, SeqModule.Map(FuncConvert.FromFunc<Tuple<string, IEnumerable<PlcVarSpec>>, Tuple<string, FSharpList<PlcVarSpec>>>(g => Tuple.Create(g.Item1, SeqModule.ToList(g.Item2))),
                    SeqModule.GroupBy(PlcHelpers.OwnerWorkIdSelector.Instance, ListModule.Filter(PlcHelpers.ApiCommandInputFilter.Instance, vars))))));
            apiCmdSlotsByWorkId = MapModule.OfList(apiSlots);
            allApiCmdSlots = ArrayModule.Concat(ListModule.Map(FuncConvert.FromFunc<Tuple<string, Tuple<int, string, int>[]>, Tuple<int, string, int>[]>(t => t.Item2), apiSlots));

            FSharpMap<string, int> goingSlotByWorkId = MapModule.OfList(ListModule.Choose(new PlcHelpers.GoingSlotLookup(this), vars));
            jogReqSlotInfo = ListModule.ToArray(ListModule.Choose(new PlcHelpers.ResolveSlotWithGoing(this, goingSlotByWorkId), ListModule.Choose(PlcHelpers.JogRequestSelector.Instance, vars)));
            FSharpMap<string, Tuple<int, string, int>> jogMap = MapModule.Empty<string, Tuple<int, string, int>>();
            foreach (Tuple<string, Tuple<int, string, int>, FSharpOption<int>> j in jogReqSlotInfo) jogMap = jogMap.Add(j.Item1, j.Item2);
            jogReqSlotByWorkId = jogMap;

            obsSlotsByQn = MapModule.OfSeq(SeqModule.Map(new PlcHelpers.ResolveSlotArrayByName(this),
                SeqModule.Map(PlcHelpers.GroupedDistinctVarNameLists.Instance, SeqModule.Map(FuncConvert.FromFunc<Tuple<string, IEnumerable<PlcVarSpec>>, Tuple<string, FSharpList<PlcVarSpec>>>(g => Tuple.Create(g.Item1, SeqModule.ToList(g.Item2))),
                    SeqModule.GroupBy(PlcHelpers.SourceNameSelector.Instance, ListModule.Filter(PlcHelpers.ObservedInputFilter.Instance, vars))))));
            varSlotByQn = MapModule.OfList(ListModule.Choose(new PlcHelpers.ResolveSlotPairByName(this), ListModule.Choose(PlcHelpers.VariableInputPairSelector.Instance, vars)));
            writableSlotMeta = ListModule.ToArray(ListModule.Map(new PlcHelpers.ResolveWriteSlots(this), ListModule.Map(PlcHelpers.WritableParamByQualifiedName.Instance, hmi.WritableParams)));

            // Input channels by plant channel (or logical path): their PLC symbols.
            List<Tuple<string, string>> chanSyms = new List<Tuple<string, string>>();
            // Virtual I/O of a work: the initial (released) image of each input channel the work's
            // symbol prefix owns, as (work id, symbol, value).
            List<Tuple<string, string, ScalarValue>> virtualIo = new List<Tuple<string, string, ScalarValue>>();
            foreach (IoChannelBindingV2 ch in ioPlan.Channels)
            {
                if (!ch.Direction.IsIoDirInput) continue;
                chanSyms.Add(Tuple.Create(ch.PlantChannel != null ? ch.PlantChannel.Value : ch.LogicalPath, ch.PlcSymbol));
                foreach (KeyValuePair<string, string> wp in ioPlan.WorkSymbolPrefixes)
                    if (!string.IsNullOrEmpty(wp.Value) && ch.PlcSymbol.StartsWith(wp.Value, StringComparison.Ordinal))
                        virtualIo.Add(Tuple.Create(wp.Key, ch.PlcSymbol, ch.InitialValue));
            }
            inputSlotsByChannel = MapModule.OfSeq(SeqModule.Map(new PlcHelpers.ResolveSlotArrayFor(this),
                SeqModule.Map(PlcHelpers.GroupedSecondItems.Instance, SeqModule.Map(FuncConvert.FromFunc<Tuple<string, IEnumerable<Tuple<string, string>>>, Tuple<string, FSharpList<Tuple<string, string>>>>(g => Tuple.Create(g.Item1, SeqModule.ToList(g.Item2))),
                    SeqModule.GroupBy(PlcHelpers.FirstItemSelector.Instance, chanSyms)))));
            allVirtualBoolSlots = SeqModule.ToArray(SeqModule.Choose(new PlcHelpers.ResolveSlotBySymbol(this), SeqModule.Choose(PlcHelpers.LiteralStringSelector.Instance, virtualIo)));
            virtualIoSlotsByWorkId = MapModule.OfSeq(SeqModule.Map(new PlcHelpers.ResolveScalarSlotsByWorkId(this),
                SeqModule.Map(PlcHelpers.GroupedDistinctValues.Instance, SeqModule.GroupBy(PlcHelpers.FirstItemOfTriple.Instance, virtualIo))));
        }

        /// <summary>
        /// Turns one directive into runner slot writes before the scan: mode, E-stop and hold
        /// pushbuttons, the heartbeat (toggled every scan), start commands of the works to start
        /// (outside the origin entry set while an origin flow is pending), observed, variable and
        /// channel inputs by name, and (with UseModelVirtualIo) the virtual I/O images of the
        /// finished works. All writes are queued and applied to the committed bank together.
        /// </summary>
        internal void applyPlcDirectivesFast(PlcStepDirective d)
        {
            PlcInstructionObserver self = this;
            inputBuf.Clear();
            overrideBuf.Clear();
            bool manual = string.Equals(d.modeName, "MANUAL", StringComparison.OrdinalIgnoreCase);
            ScalarValue B(bool b) => ScalarValue.NewBooleanValue(b);
            PlcHelpers.EnqueueInputValueBySlot(self, modeManualPbSlotOpt, B(manual));
            PlcHelpers.EnqueueInputValueBySlot(self, modeAutoPbSlotOpt, B(!manual));
            PlcHelpers.EnqueueInputValueBySlot(self, estopPbSlotOpt, B(d.estopSwitchOn || d.estopLatchedOn));
            PlcHelpers.EnqueueInputValueBySlot(self, holdPbSlotOpt, B(!d.holdPermitGranted));
            PlcHelpers.EnqueueInputValueBySlot(self, modeDrivePermitsSnapSlotOpt, B(d.holdPermitGranted && !d.estopSwitchOn));
            if (heartbeatInSlotOpt != null)
                PlcHelpers.EnqueueInputValue(self, heartbeatInSlotOpt.Value.Item1, heartbeatInSlotOpt.Value.Item2, heartbeatInSlotOpt.Value.Item3,
                    string.Equals(heartbeatInSlotOpt.Value.Item2.Trim(), "BOOL", StringComparison.OrdinalIgnoreCase) ? B(d.scanValue % 2 == 1) : ScalarValue.NewIntegerValue(d.scanValue));
            FSharpFunc<string, bool> startable = hasOriginFlow && !d.atOriginFlag ? new PlcHelpers.IsOriginEntryWork(self) : null;
            foreach (KeyValuePair<string, Tuple<int, string, int>> kv in cmdStartSlotByWorkId)
            {
                bool start = d.startSteps.Contains(kv.Key) && (startable == null || startable.Invoke(kv.Key));
                PlcHelpers.EnqueueInputValue(self, kv.Value.Item1, kv.Value.Item2, kv.Value.Item3, B(start));
            }
            foreach (KeyValuePair<string, ScalarValue> kv in d.Observations)
            {
                FSharpOption<Tuple<int, string, int>[]> slots = MapModule.TryFind(kv.Key, obsSlotsByQn);
                if (slots != null) foreach (Tuple<int, string, int> s in slots.Value) PlcHelpers.EnqueueInputValue(self, s.Item1, s.Item2, s.Item3, kv.Value);
            }
            foreach (KeyValuePair<string, ScalarValue> kv in d.Variables)
            {
                PlcHelpers.EnqueueInputValueBySlot(self, MapModule.TryFind(kv.Key, varSlotByQn), kv.Value);
                lastAppliedVars = lastAppliedVars.Add(kv.Key, kv.Value);
            }
            foreach (KeyValuePair<string, ScalarValue> kv in d.ChannelInputs)
            {
                FSharpOption<Tuple<int, string, int>[]> slots = MapModule.TryFind(kv.Key, inputSlotsByChannel);
                if (slots != null) foreach (Tuple<int, string, int> s in slots.Value) PlcHelpers.EnqueueInputValue(self, s.Item1, s.Item2, s.Item3, kv.Value);
            }
            if (d.UseModelVirtualIo)
            {
                foreach (Tuple<int, string, int> s in allVirtualBoolSlots) PlcHelpers.EnqueueInputValue(self, s.Item1, s.Item2, s.Item3, B(false));
                foreach (string wid in d.FinishedWorks)
                {
                    FSharpOption<Tuple<Tuple<int, string, int>, ScalarValue>[]> img = MapModule.TryFind(wid, virtualIoSlotsByWorkId);
                    if (img != null) foreach (Tuple<Tuple<int, string, int>, ScalarValue> s in img.Value) PlcHelpers.EnqueueInputValue(self, s.Item1.Item1, s.Item1.Item2, s.Item1.Item3, s.Item2);
                }
            }
            runner.ApplyInputSlotsFast(inputBuf, overrideBuf);
        }

        /// <summary>
        /// A copy of an unfiltered overlay that keeps only the records of the given network ids.
        /// </summary>
        internal JsonObject sliceOverlayForIds(JsonObject overlay, int[] ids)
        {
            JsonObject copy = overlay.DeepClone().AsObject();
            HashSet<int> keep = new HashSet<int>(ids);
            JsonArray records = new JsonArray();
            if (copy["records"] is JsonArray src)
                foreach (JsonNode r in src)
                    if (r?["instructionIndex"] is JsonNode idx && keep.Contains(idx.GetValue<int>())) records.Add(r.DeepClone());
            copy["records"] = records;
            return copy;
        }
    }
}
