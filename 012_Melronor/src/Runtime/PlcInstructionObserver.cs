using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.ArtifactScan;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;
using PreparedStObservationArtifact = Melronor.Codegen.PlcProgram.PreparedStObservationArtifact;

namespace Melronor.Runtime
{
    /// <summary>
    /// Builds the verbose instruction-trace overlay for the ST backend. A prepared
    /// ST observation artifact drives a shared scan runner; each observed step
    /// applies a PLC step directive, advances the runner by one scan and projects
    /// the instruction trace into the canonical ST_INSTRUCTION_ENTRY_PROJECTION
    /// overlay JSON.
    /// </summary>
    // Stateful incremental PLC instruction-entry observer for the ST backend.
    // Created once at PLC-program boot (TryCreate).
    //
    // Mutable per-scan state:
    //   runner               scan runner created from the prepared ST artifact
    //   varDeclByName        name->decl map for dataType/direction lookup
    //   lastAppliedVars      logical var state (name -> scalar)
    //   lastScan             last targetScan produced by the runner
    //   overflowDroppedTotal directive overflow counter
    //   latestOverlayOpt     (scan, filterKey, canonical overlay) JSON for TryGetOverlayForScan
    //   lastStepRestoreOpt   one-slot restore journal:
    //                        (targetScan, committedBank, scanIdxBefore,
    //                         lastAppliedVarsBefore, directive)
    //   inputBuf/overrideBuf reusable directive scratch buffers
    [Serializable]
    public partial class PlcInstructionObserver
    {
        internal string runId;
        internal PreparedStObservationArtifact artifact;
        internal ArtifactScanSt.StScanRunner runner;
        internal Melronor.Ir.IoBindingPlanV2 ioPlan;
        internal bool hasOriginFlow;
        internal FSharpSet<string> originEntrySet;
        internal FSharpMap<string, PlcVarSpec> varDeclByName;
        internal FSharpMap<string, ScalarValue> lastAppliedVars;
        internal int lastScan;
        internal int overflowDroppedTotal;
        internal FSharpOption<Tuple<int, string, JsonObject>> latestOverlayOpt;
        // Restore journal: captured by every observed step and by the final
        // directive of an unobserved batch; one slot, same targetScan only. A
        // later exact-scan request restores this record's pre-scan state and
        // re-derives the canonical overlay.
        internal FSharpOption<Tuple<int, ScalarValue[], long, FSharpMap<string, ScalarValue>, PlcStepDirective>> lastStepRestoreOpt;
        internal FSharpOption<int> sysStateSlotOpt;
        internal FSharpOption<int> anyFaultSlotOpt;
        internal FSharpOption<Tuple<int, string>> sysStateOverrideOpt;
        internal FSharpOption<Tuple<int, string>> stHomPrevOverrideOpt;
        internal FSharpOption<Tuple<int, string, int>> heartbeatInSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> modeDrivePermitsSnapSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> estopPbSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> modeManualPbSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> modeAutoPbSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> holdPbSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> stopPbSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> alarmResetPbSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> homingPbSlotOpt;
        internal FSharpOption<Tuple<int, string, int>> startPbSlotOpt;
        internal FSharpMap<string, Tuple<int, string, int>> cmdStartSlotByWorkId;
        internal Tuple<int, string, int>[] allCmdStartSlots;
        internal FSharpMap<string, Tuple<int, string, int>[]> apiCmdSlotsByWorkId;
        internal Tuple<int, string, int>[] allApiCmdSlots;
        internal Tuple<string, Tuple<int, string, int>, FSharpOption<int>>[] jogReqSlotInfo;
        internal FSharpMap<string, Tuple<int, string, int>> jogReqSlotByWorkId;
        internal FSharpMap<string, Tuple<int, string, int>[]> obsSlotsByQn;
        internal FSharpMap<string, Tuple<int, string, int>> varSlotByQn;
        internal Tuple<string, FSharpOption<Tuple<int, string, int>>, FSharpOption<Tuple<int, string, int>>>[] writableSlotMeta;
        internal FSharpMap<string, Tuple<int, string, int>[]> inputSlotsByChannel;
        internal Tuple<int, string, int>[] allVirtualBoolSlots;
        internal FSharpMap<string, Tuple<Tuple<int, string, int>, ScalarValue>[]> virtualIoSlotsByWorkId;
        internal List<Tuple<int, ScalarValue, int>> inputBuf;
        internal List<Tuple<int, ScalarValue>> overrideBuf;

        // Tries to create an incremental observer from an ST source and scan period.
        // Returns None if the observation artifact cannot be prepared or the
        // observer cannot be constructed. Never throws.
        public static FSharpOption<PlcInstructionObserver> TryCreate(string source, int period, string runId)
        {
            // Null means the artifact could not be prepared; only exceptions thrown by the
            // constructor are caught here, not those thrown by the preparation call.
            FSharpOption<PreparedStObservationArtifact> result = Melronor.Codegen.PlcProgram.tryPrepareStObservationArtifact(source, period);
            if (result != null) { } else { return null; }
            PreparedStObservationArtifact artifact = result.Value;
            FSharpOption<PlcInstructionObserver> rc;
            // A constructor failure is turned into None, so callers see the same result for an
            // unpreparable source and an unbuildable observer.
            try { rc = FSharpOption<PlcInstructionObserver>.Some(new PlcInstructionObserver(artifact, runId)); } catch (Exception) { rc = null; }
            return rc;
        }

        // Current scan index (the scan the ST runner has produced for).
        public int LastScan { get { return lastScan; } }

        // Overflow counter (total directives ever dropped).
        public int OverflowDroppedTotal { get { return overflowDroppedTotal; } }

        // Records a directive-ring overflow reported by the PLC poll: adds
        // droppedCount (at least 1) to the overflow total and returns a
        // deterministic DIRECTIVE_RING_OVERFLOW no-record overlay for targetScan.
        public JsonObject MarkDirectiveOverflow(int targetScan, int droppedCount)
        {
            PlcInstructionObserver self = this;
            int increment;
            // A reported count of zero or a negative count still adds one, so every call to this
            // method moves the overflow total forward.
            if (1 < droppedCount) { increment = droppedCount; } else { increment = 1; }
            overflowDroppedTotal = overflowDroppedTotal + increment;
            // The total, not this call's increment, goes into the overlay. Building it also sets
            // lastScan to targetScan and replaces the cached overlay.
            return self.buildNoRecordOverlay(targetScan, overflowDroppedTotal, "DIRECTIVE_RING_OVERFLOW");
        }

        internal void StepUnobservedInternal(bool captureRestore, PlcStepDirective d)
        {
            PlcInstructionObserver self = this;
            // Once any overflow has been counted, the condition stays true for every later
            // directive, so from then on the runner never advances again. A directive at or behind
            // lastScan + 1 takes the normal path.
            if (overflowDroppedTotal > 0 || d.scanValue > lastScan + 1)
            {
                // Example: with lastScan 10 and a directive for scan 14, scans 11 to 13 were lost,
                // so 3 are counted. A repeat or an older scan gives a negative gap, which is
                // clamped to 0 and then counted as 1.
                int dropped = d.scanValue - lastScan - 1;
                int nonNegativeDropped;
                if (0 < dropped) { nonNegativeDropped = dropped; } else { nonNegativeDropped = 0; }
                dropped = nonNegativeDropped;
                int increment;
                if (1 < dropped) { increment = dropped; } else { increment = 1; }
                overflowDroppedTotal = overflowDroppedTotal + increment;
                // The overlay is built only for its side effects: it moves lastScan to the
                // directive's scan and caches the no-record overlay under the "*" key.
                self.buildNoRecordOverlay(d.scanValue, overflowDroppedTotal, "DIRECTIVE_RING_OVERFLOW");
                return;
            }
            // The snapshot has to be taken before the directive is applied. Taken after, a replay
            // would start from state the directive had already changed.
            if (captureRestore)
            {
                ScalarValue[] committedArray = runner.SnapshotCommittedArray();
                long scanIdxBefore = runner.CurrentScanIdx;
                FSharpMap<string, ScalarValue> lastVarsBefore = lastAppliedVars;
                lastStepRestoreOpt = FSharpOption<Tuple<int, ScalarValue[], long, FSharpMap<string, ScalarValue>, PlcStepDirective>>.Some(new Tuple<int, ScalarValue[], long, FSharpMap<string, ScalarValue>, PlcStepDirective>(d.scanValue, committedArray, scanIdxBefore, lastVarsBefore, d));
            }
            self.applyPlcDirectivesFast(d);
            // lastScan is set only after the runner steps, so it always names the scan the runner
            // has actually produced.
            runner.StepFast();
            lastScan = d.scanValue;
        }

        // COMPACT step path (no per-scan overlay build): applies the directive
        // and advances the shared runner exactly like StepObserved minus
        // the canonical-overlay materialization.
        public void StepUnobserved(PlcStepDirective d)
        {
            PlcInstructionObserver self = this;
            self.StepUnobservedInternal(false, d);
        }

        // Applies a PLC step directive and returns the NORMALIZED canonical
        // instruction-trace overlay JSON for that exact scan.
        internal JsonObject StepObservedNormalized(PlcStepDirective d, FSharpOption<int[]> normFilterOpt)
        {
            PlcInstructionObserver self = this;
            // This is the same overflow gate as in StepUnobservedInternal. On this path the
            // no-record overlay is returned to the caller.
            if (overflowDroppedTotal > 0 || d.scanValue > lastScan + 1)
            {
                int dropped = d.scanValue - lastScan - 1;
                int nonNegativeDropped;
                if (0 < dropped) { nonNegativeDropped = dropped; } else { nonNegativeDropped = 0; }
                dropped = nonNegativeDropped;
                int increment;
                if (1 < dropped) { increment = dropped; } else { increment = 1; }
                overflowDroppedTotal = overflowDroppedTotal + increment;
                return self.buildNoRecordOverlay(d.scanValue, overflowDroppedTotal, "DIRECTIVE_RING_OVERFLOW");
            }
            // Every observed step overwrites the one-slot journal, so only the most recent step
            // can later be replayed by TryGetOverlayForScan.
            ScalarValue[] committedArray = runner.SnapshotCommittedArray();
            long scanIdxBefore = runner.CurrentScanIdx;
            FSharpMap<string, ScalarValue> lastVarsBefore = lastAppliedVars;
            lastStepRestoreOpt = FSharpOption<Tuple<int, ScalarValue[], long, FSharpMap<string, ScalarValue>, PlcStepDirective>>.Some(new Tuple<int, ScalarValue[], long, FSharpMap<string, ScalarValue>, PlcStepDirective>(d.scanValue, committedArray, scanIdxBefore, lastVarsBefore, d));
            // Directives are applied and the trace context is built before the runner steps. The
            // trace records execution under the new inputs.
            self.applyPlcDirectivesFast(d);
            ArtifactTraceContext traceCtx = self.buildTraceContext(d.scanValue);
            CanonicalTraceOverlayResult projected;
            if (normFilterOpt == null)
            {
                // The two numbers are the record and operand-read limits passed to the runner.
                // Records beyond them show up as dropped counts in the trace, not as an error.
                ArtifactInstructionTrace stepTrace = runner.StepObservedFast(65536, 262144);
                // The trace is rebuilt only to stamp the directive's scan number in place of the
                // runner's own scan field. Every other field is copied unchanged.
                projected = ArtifactTraceProjector.projectProgramOverlay(traceCtx, artifact.NetworkCount, new ArtifactInstructionTrace(stepTrace.schemaText, stepTrace.sourceHash, stepTrace.idNamespaceText, d.scanValue, stepTrace.recordLimit, stepTrace.operandReadLimit, stepTrace.observedCount, stepTrace.droppedRecords, stepTrace.droppedReads, stepTrace.isComplete, stepTrace.recordList));
            }
            else if (normFilterOpt.Value != null && normFilterOpt.Value.Length == 0)
            {
                // When the filter is empty, the runner still advances one scan without tracing, so
                // scan progression matches the other two branches.
                runner.StepFast();
                // This synthetic trace is marked complete with no records, and the empty id array
                // limits the projected overlay to nothing.
                ArtifactInstructionTrace emptyTrace = new ArtifactInstructionTrace("melronor-artifact-st-local-observation/1", artifact.StSha256, "ST_NETWORK_ORDINAL", d.scanValue, 0, 0, 0, 0, 0, true, FSharpList<ArtifactInstructionObservation>.Empty);
                projected = ArtifactTraceProjector.projectFilteredProgramOverlay(traceCtx, artifact.NetworkCount, System.Array.Empty<int>(), emptyTrace);
            }
            else
            {
                int[] filterIds = normFilterOpt.Value;
                // The filtered runner call takes a set for lookups, while the projector gets the
                // sorted, deduplicated array from normalizeFilterOpt.
                HashSet<int> filterSet = new HashSet<int>((IEnumerable<int>)filterIds);
                ArtifactInstructionTrace stepTrace = runner.StepObservedFilteredFast(filterSet, 65536, 262144);
                projected = ArtifactTraceProjector.projectFilteredProgramOverlay(traceCtx, artifact.NetworkCount, filterIds, new ArtifactInstructionTrace(stepTrace.schemaText, stepTrace.sourceHash, stepTrace.idNamespaceText, d.scanValue, stepTrace.recordLimit, stepTrace.operandReadLimit, stepTrace.observedCount, stepTrace.droppedRecords, stepTrace.droppedReads, stepTrace.isComplete, stepTrace.recordList));
            }
            CanonicalTraceOverlayResult canonResult = projected;
            lastScan = d.scanValue;
            JsonObject canonical = ArtifactTraceProjector.overlayToJsonObject("ST", "ST_INSTRUCTION_ENTRY_PROJECTION", runId, d.scanValue, artifact.StSha256, artifact.StSha256, null, artifact.SourceMapSha256, canonResult);
            // The cache keeps its own instance and the caller receives a deep clone, so changes
            // made by the caller never reach the cached overlay.
            latestOverlayOpt = FSharpOption<Tuple<int, string, JsonObject>>.Some(new Tuple<int, string, JsonObject>(d.scanValue, self.filterKeyFor(normFilterOpt), canonical));
            return ((JsonNode)canonical).DeepClone().AsObject();
        }

        // Advances by one scan and returns a copy of the unfiltered canonical
        // overlay JSON for that scan.
        public JsonObject StepObserved(PlcStepDirective d)
        {
            PlcInstructionObserver self = this;
            return self.StepObservedNormalized(d, null);
        }

        // FILTERED overlay. Same scan-advancement contract as StepObserved, but
        // the projected instruction trace is limited to the given network ids.
        // NetworkCount keeps the full prepared-program topology. filterOpt
        // semantics: None = all records (same as StepObserved); Some with no
        // valid ids = no records; Some [ids] = records of those networks only.
        // The overlay is cached under a filter-aware key so a later
        // TryGetOverlayForScan with the same filter returns it without
        // re-stepping.
        public JsonObject StepObservedFiltered(PlcStepDirective d, FSharpOption<int[]> filterOpt)
        {
            PlcInstructionObserver self = this;
            return self.StepObservedNormalized(d, self.normalizeFilterOpt(filterOpt));
        }

        // ADVANCE-ONLY batch path: applies every directive and advances the
        // shared runner without materializing the canonical overlay for the
        // non-final directives. The FINAL directive either materializes and
        // caches the canonical overlay (observeLast=true) or captures its
        // restore record (observeLast=false). Gaps between consecutive
        // directives, or a previous overflow, yield a DIRECTIVE_RING_OVERFLOW
        // no-record overlay instead. Returns None on the unobserved path and on
        // empty input when observeLast is false.
        internal FSharpOption<JsonObject> AdvanceBatchCore(bool observeLast, FSharpOption<int[]> filterOpt, PlcStepDirective[] directives)
        {
            PlcInstructionObserver self = this;
            FSharpOption<int[]> normFilter = self.normalizeFilterOpt(filterOpt);
            // With no directives, the observing variant serves whatever overlay already exists for
            // the current scan and does not step.
            if (directives.Length == 0) { if (observeLast) { return self.TryGetOverlayForScan(lastScan, normFilter); } else { return null; } }
            int dropped = 0;
            // All gaps are summed before anything is applied. If any scan is missing, no directive
            // in the batch runs, not even the ones before the gap.
            int first = directives[0].scanValue - lastScan - 1;
            // Example: lastScan 5 with directives 7, 8 and 11 gives 1 + 0 + 2 = 3 dropped.
            if (first > 0) { dropped = dropped + first; }
            for (int i = 1; i < directives.Length; i = i + 1)
            {
                int gap = directives[i].scanValue - directives[i - 1].scanValue - 1;
                if (gap > 0) { dropped = dropped + gap; }
            }
            if (overflowDroppedTotal > 0 || dropped > 0)
            {
                // Unlike the single-step paths, a later batch with no gaps adds 0 here. The
                // reported count is still raised to at least 1.
                overflowDroppedTotal = overflowDroppedTotal + dropped;
                int lastScanValue = directives[directives.Length - 1].scanValue;
                int reportedDropped;
                if (1 < overflowDroppedTotal) { reportedDropped = overflowDroppedTotal; } else { reportedDropped = 1; }
                // The overlay is tagged with the last directive's scan, and building it moves
                // lastScan there even though the runner did not advance.
                return FSharpOption<JsonObject>.Some(self.buildNoRecordOverlay(lastScanValue, reportedDropped, "DIRECTIVE_RING_OVERFLOW"));
            }
            if (observeLast)
            {
                // The non-final directives skip journal capture. Only the final step's pre-state
                // can be restored later.
                for (int idx = 0; idx <= directives.Length - 2; idx = idx + 1) { self.StepUnobservedInternal(false, directives[idx]); }
                return FSharpOption<JsonObject>.Some(self.StepObservedNormalized(directives[directives.Length - 1], normFilter));
            }
            for (int idx = 0; idx <= directives.Length - 2; idx = idx + 1) { self.StepUnobservedInternal(false, directives[idx]); }
            // The final directive records its restore entry, so a later exact-scan request for it
            // can be answered by replay.
            self.StepUnobservedInternal(true, directives[directives.Length - 1]);
            return null;
        }

        // Advances a contiguous directive span without building an overlay.
        // The final record captures its pre-step context for a later exact-scan
        // request on the same targetScan.
        public FSharpOption<JsonObject> AdvanceBatchUnobserved(PlcStepDirective[] directives)
        {
            PlcInstructionObserver self = this;
            return self.AdvanceBatchCore(false, null, directives);
        }

        public FSharpOption<JsonObject> AdvanceBatchAndObserveLast(PlcStepDirective[] directives)
        {
            PlcInstructionObserver self = this;
            return self.AdvanceBatchCore(true, null, directives);
        }

        public FSharpOption<JsonObject> AdvanceBatchAndObserveLastFiltered(PlcStepDirective[] directives, FSharpOption<int[]> filterOpt)
        {
            PlcInstructionObserver self = this;
            return self.AdvanceBatchCore(true, filterOpt, directives);
        }

        // Identity accessors of the prepared artifact.
        public string ManifestSha256 { get { return artifact.ManifestSha256; } }
        public int ScanPeriodMs { get { return artifact.ScanPeriodMs; } }

        // Fast path: if the latest step already produced an overlay for
        // exactly this scan with the same filter key, a copy of it is returned.
        // When the cached overlay is the unfiltered ("*") one and the caller
        // asks for a filter, the cached overlay is sliced to the requested ids
        // (no ST re-execution). Otherwise, if the restore journal holds this
        // scan and it is the current scan, the committed bank and variable
        // state are restored and the same directive is replayed.
        public FSharpOption<JsonObject> TryGetOverlayForScan(int scan, FSharpOption<int[]> filterOpt)
        {
            PlcInstructionObserver self = this;
            FSharpOption<int[]> normFilterOpt = self.normalizeFilterOpt(filterOpt);
            string filterKey = self.filterKeyFor(normFilterOpt);
            FSharpOption<Tuple<int, string, JsonObject>> latest = latestOverlayOpt;
            if (latest != null)
            {
                // An exact hit needs both the same scan and the same normalized filter key.
                // Otherwise a filtered request could receive unfiltered output, or the reverse.
                if (latest.Value.Item1 == scan && string.Equals(latest.Value.Item2, filterKey))
                {
                    return FSharpOption<JsonObject>.Some(((JsonNode)latest.Value.Item3).DeepClone().AsObject());
                }
                // Only an unfiltered cache can be sliced down to a subset. A filtered cache is
                // never widened or re-sliced.
                if (string.Equals(latest.Value.Item2, "*") && latest.Value.Item1 == scan && normFilterOpt != null)
                {
                    return FSharpOption<JsonObject>.Some(self.sliceOverlayForIds(latest.Value.Item3, normFilterOpt.Value));
                }
            }
            FSharpOption<Tuple<int, ScalarValue[], long, FSharpMap<string, ScalarValue>, PlcStepDirective>> restore = lastStepRestoreOpt;
            // A replay is allowed only when the journal's scan is the one the runner just
            // produced. Replaying any older scan would rewind past later steps. Scan 0 is never
            // replayed.
            if (restore != null && restore.Value.Item1 == scan && lastScan == scan && restore.Value.Item1 > 0)
            {
                int restoreScan = restore.Value.Item1;
                PlcStepDirective restoreDirective = restore.Value.Item5;
                FSharpMap<string, ScalarValue> restoreVars = restore.Value.Item4;
                long restoreScanIdx = restore.Value.Item3;
                ScalarValue[] restoreBank = restore.Value.Item2;
                // Bank, scan index and variable map are all rolled back together, so the replayed
                // step sees exactly its original pre-scan state.
                runner.RestoreCommittedArray(restoreBank, restoreScanIdx);
                lastAppliedVars = restoreVars;
                // Setting lastScan to one less than the target makes the replay pass the overflow
                // gate as a contiguous step. The replay then rewrites the journal and the cache.
                lastScan = restoreScan - 1;
                return FSharpOption<JsonObject>.Some(self.StepObservedNormalized(restoreDirective, normFilterOpt));
            }
            return null;
        }

        public FSharpOption<JsonObject> TryGetOverlayForScan(int scan)
        {
            PlcInstructionObserver self = this;
            return self.TryGetOverlayForScan(scan, (FSharpOption<int[]>)null);
        }

        internal bool isRunnerWritableInput(PlcVarSpec v)
        {
            // These names count as runner-writable inputs on top of the declared inputs: operator
            // pushbuttons, jog and write requests, I/O images, start commands and resume tokens.
            if (string.Equals(v.Direction, "input") || v.Name.Equals("HMI_HEARTBEAT_IN", StringComparison.Ordinal) || v.Name.StartsWith("HMI_PB_", StringComparison.Ordinal) || v.Name.StartsWith("HMI_JOG_REQ_", StringComparison.Ordinal) || v.Name.StartsWith("HMI_WR_REQ_", StringComparison.Ordinal) || v.Name.StartsWith("HMI_WR_VAL_", StringComparison.Ordinal) || v.Name.StartsWith("HMI_WP_REQ_", StringComparison.Ordinal) || v.Name.StartsWith("HMI_WP_VAL_", StringComparison.Ordinal) || v.Name.StartsWith("IO_I_", StringComparison.Ordinal) || v.Name.StartsWith("IO_V_", StringComparison.Ordinal) || v.Name.Equals("MODE_DRIVE_PERMITS_SNAP", StringComparison.Ordinal) || v.Name.StartsWith("CMD_START_", StringComparison.Ordinal) || ((v.Name.StartsWith("W_", StringComparison.Ordinal) && (v.Name.EndsWith("_CMD_START", StringComparison.Ordinal) || v.Name.EndsWith("_LATCH_RESUME_TOK", StringComparison.Ordinal)))))
                return true;
            // For API_ variables, only the _CMD_IN names are writable. All others are rejected.
            if (v.Name.StartsWith("API_", StringComparison.Ordinal))
                return v.Name.EndsWith("_CMD_IN", StringComparison.Ordinal);
            return false;
        }

        internal FSharpOption<ScalarValue> coerceForPlcType(string dt, ScalarValue sv)
        {
            string u = dt.Trim().ToUpperInvariant();
            // The non-short-circuit & gives the same result here, since both sides are plain
            // comparisons.
            if (string.Equals(u, "BOOL") & (sv.Tag == 0))
                return FSharpOption<ScalarValue>.Some(sv);
            if (string.Equals(u, "INT") && (sv.Tag == 1))
                return FSharpOption<ScalarValue>.Some(sv);
            // A type match is exact only for BOOL and INT. The other cases convert, or return None
            // when the value cannot be represented.
            if (!string.Equals(u, "DINT"))
            {
                if (string.Equals(u, "REAL"))
                {
                    if (sv.Tag == 2) { return FSharpOption<ScalarValue>.Some(sv); }
                    else if (sv.Tag == 3)
                    {
                        ScalarValue.LRealValue lrealValue = (ScalarValue.LRealValue)(object)sv;
                        // A non-finite LREAL is rejected rather than narrowed. A finite value
                        // larger than float's range still becomes infinity after the cast.
                        if (!double.IsFinite(lrealValue.Item))
                            return null;
                        double lreal = lrealValue.Item;
                        // Narrowing to float may lose precision. Example: 0.1 becomes roughly
                        // 0.100000001.
                        return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue((float)lreal));
                    }
                    else if (sv.Tag == 1) { int intValue = ((ScalarValue.IntegerValue)(object)sv).Item; return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue((float)intValue)); }
                    return null;
                }
                if (string.Equals(u, "LREAL"))
                {
                    if (sv.Tag == 3) { return FSharpOption<ScalarValue>.Some(sv); }
                    else if (sv.Tag == 2)
                    {
                        ScalarValue.RealValue realValue = (ScalarValue.RealValue)(object)sv;
                        if (!float.IsFinite(realValue.Item))
                            return null;
                        float real = realValue.Item;
                        return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue((double)real));
                    }
                    else if (sv.Tag == 1) { int intValue = ((ScalarValue.IntegerValue)(object)sv).Item; return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue((double)intValue)); }
                    return null;
                }
                if (string.Equals(u, "STRING"))
                    return sv.Tag == 4 ? FSharpOption<ScalarValue>.Some(sv) : null;
                return null;
            }
            // A DINT accepts an integer unchanged, or a string mapped to an integer id.
            if (sv.Tag == 1)
                return FSharpOption<ScalarValue>.Some(sv);
            else if (sv.Tag == 4)
            {
                string lit = ((ScalarValue.StringValue)(object)sv).Item;
                FSharpOption<int> literalIdOpt = MapModule.TryFind<string, int>(lit, ioPlan.StringTable.LiteralToId);
                int sid;
                // An unknown literal gets a hash-derived id in the range 1000000 to 1999999, kept
                // apart from the table's ids only if the table's ids stay below that.
                // string.GetHashCode varies between process runs, so these ids are stable only
                // within one process.
                if (literalIdOpt == null) { sid = 1000000 + (int)((uint)lit.GetHashCode() % 1000000u); }
                else { sid = literalIdOpt.Value; }
                return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(sid));
            }
            return null;
        }

        internal ArtifactTraceContext buildTraceContext(int targetScan)
        {
            // Example: run id "r1" at scan 42 gives the per-scan id "r1:scan:42".
            string scanRunId = runId + ":scan:" + targetScan;
            // The scan period is converted from milliseconds to nanoseconds. Example: 10 ms
            // becomes 10000000.
            return new ArtifactTraceContext(runId, scanRunId, artifact.ManifestSha256, artifact.StSha256, artifact.StSha256, artifact.SourceMapSha256, artifact.SourceMapSha256, artifact.ScanPeriodMs * 1000000L, runId, false, artifact.SourceSpansByIndex);
        }

        // Normalizes a network-id filter: keeps valid network numbers, removes
        // duplicates and sorts; a null or empty list becomes an empty filter.
        internal FSharpOption<int[]> normalizeFilterOpt(FSharpOption<int[]> filterOpt)
        {
            // None stays None, meaning unfiltered. It is distinct from Some with an empty array,
            // which means no records.
            if (filterOpt == null) { return null; }
            int[] rawIds = filterOpt.Value;
            int[] filter;
            // After filtering, deduplicating and sorting, equal id sets always produce the same
            // cache key, whatever the input order.
            if (rawIds == null || rawIds.Length == 0) { filter = System.Array.Empty<int>(); } else { filter = ArrayModule.Sort<int>(ArrayModule.Distinct<int>(ArrayModule.Filter<int>(new PlantFeatures.PlcHelpers.IsValidNetworkNumber(this), rawIds))); }
            return FSharpOption<int[]>.Some(filter);
        }

        internal string filterKeyFor(FSharpOption<int[]> normFilterOpt)
        {
            if (normFilterOpt == null) { return "*"; }
            int[] ids = normFilterOpt.Value;
            // Example: ids [2, 5] give the key "f:2,5". An empty filter gives "f:", which never
            // matches the unfiltered key "*".
            return "f:" + string.Join<int>(",", (IEnumerable<int>)ids);
        }

        // Build a deterministic NO_RECORD overlay for the given target scan.
        // Used on directive overflow (no matching record). The blocker code
        // lets the consumer classify it as a directive-ring overflow.
        internal JsonObject buildNoRecordOverlay(int targetScan, int droppedCount, string blockerCode)
        {
            PlcInstructionObserver self = this;
            int atLeastOne;
            // The dropped count shown in the overlay is at least 1, so a no-record overlay never
            // reports zero loss.
            if (1 < droppedCount) { atLeastOne = droppedCount; } else { atLeastOne = 1; }
            int minObs = atLeastOne;
            ArtifactInstructionTrace noRecord = new ArtifactInstructionTrace("melronor-artifact-st-local-observation/1", artifact.StSha256, "ST_INSTRUCTION_ENTRY", targetScan, 0, 0, 0, minObs, 0, false, FSharpList<ArtifactInstructionObservation>.Empty);
            ArtifactTraceContext traceCtx = self.buildTraceContext(targetScan);
            CanonicalTraceOverlayResult projected = ArtifactTraceProjector.projectProgramOverlay(traceCtx, artifact.NetworkCount, noRecord);
            FSharpList<CanonicalInstructionObservationRecord> nrRecs = ListModule.Map<CanonicalInstructionObservationRecord, CanonicalInstructionObservationRecord>(new PlantFeatures.PlcHelpers.WithEffDroppedCount(minObs), projected.RecordList);
            // The overlay is marked not complete and carries the blocker code, so consumers can
            // tell it apart from a real but empty scan.
            CanonicalTraceOverlayResult nr = new CanonicalTraceOverlayResult(false, FSharpOption<string>.Some(blockerCode), nrRecs, projected.Watermark, minObs);
            JsonObject canonical = ArtifactTraceProjector.overlayToJsonObject("ST", "ST_INSTRUCTION_ENTRY_PROJECTION", runId, targetScan, artifact.StSha256, artifact.StSha256, null, artifact.SourceMapSha256, nr);
            // Emitting a no-record overlay counts as producing this scan, so later contiguity
            // checks measure gaps from targetScan.
            lastScan = targetScan;
            // A no-record overlay is always cached under "*", so a filtered request for this scan
            // is served by slicing it.
            latestOverlayOpt = FSharpOption<Tuple<int, string, JsonObject>>.Some(new Tuple<int, string, JsonObject>(targetScan, "*", canonical));
            return ((JsonNode)canonical).DeepClone().AsObject();
        }

        internal FSharpOption<Tuple<int, string, int>> resolveInputSlot(string sym)
        {
            PlcInstructionObserver self = this;
            FSharpOption<PlcVarSpec> declOpt = MapModule.TryFind<string, PlcVarSpec>(sym, varDeclByName);
            // A symbol needs both a writable declaration and a runner slot. If either is missing,
            // it is not an input.
            if (declOpt != null && self.isRunnerWritableInput(declOpt.Value))
            {
                PlcVarSpec decl = declOpt.Value;
                FSharpOption<Tuple<int, int>> slotOpt = runner.TryGetWritableInputSlot(sym);
                if (slotOpt != null)
                {
                    int width = slotOpt.Value.Item2;
                    int slot = slotOpt.Value.Item1;
                    return FSharpOption<Tuple<int, string, int>>.Some(new Tuple<int, string, int>(slot, decl.DataType, width));
                }
            }
            return null;
        }

        internal FSharpOption<Tuple<int, string>> resolveOverrideSlot(string sym)
        {
            FSharpOption<PlcVarSpec> declOpt = MapModule.TryFind<string, PlcVarSpec>(sym, varDeclByName);
            // Variables declared constant are never overridable, whatever the case of "constant"
            // in their declaration.
            if (declOpt != null && !declOpt.Value.Direction.Equals("constant", StringComparison.OrdinalIgnoreCase))
            {
                PlcVarSpec decl = declOpt.Value;
                FSharpOption<int> slotOpt = runner.TryGetSlot(sym);
                if (slotOpt != null)
                {
                    int slot = slotOpt.Value;
                    return FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(slot, decl.DataType));
                }
            }
            return null;
        }

        internal bool readBoolSlot(FSharpOption<int> slotOpt)
        {
            if (slotOpt == null) { return false; }
            int idx = slotOpt.Value;
            ScalarValue sv = runner.ReadSlot(idx);
            // A missing slot, or a slot that does not hold a boolean, reads as false.
            return (sv.Tag == 0) && ((ScalarValue.BooleanValue)(object)sv).Item;
        }

        internal int readIntSlot(FSharpOption<int> slotOpt)
        {
            if (slotOpt == null) { return 0; }
            int idx = slotOpt.Value;
            ScalarValue sv = runner.ReadSlot(idx);
            // A missing slot, or a slot that does not hold an integer, reads as 0, so a 0 here
            // cannot be told apart from a real zero.
            return (sv.Tag == 1) ? ((ScalarValue.IntegerValue)(object)sv).Item : 0;
        }
    }
}
