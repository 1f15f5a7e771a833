using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// The SILS scan kernel of the reference runtime: the initial state, one scan step and the entry
/// points the simulators call. The stage order is the one the RT kernel (RtScanKernel.stepScan)
/// walks: timers and completion, batch arbitration over a token snapshot (direct starts and edges,
/// mutex and zone checks), edge consumption and token effects, start, resets, call dispatch,
/// output, epilogue.
/// </summary>
public static partial class RuntimeEngine
{
    /// <summary>
    /// An edge is unconsumed while the exec ids its sources have now differ from the ones it last
    /// consumed; a new execution of any source re-arms it. An edge never fired is unconsumed.
    /// </summary>
    internal static bool isEdgeUnconsumed(FSharpMap<int, FSharpList<int>> edgeConsumed, int edgeIndex, FSharpList<int> sourceExecIds)
    {
        FSharpOption<FSharpList<int>> consumed = MapModule.TryFind(edgeIndex, edgeConsumed);
        return consumed == null || !consumed.Value.Equals(sourceExecIds);
    }

    /// <summary>A work's next execution id.</summary>
    internal static int NextExecId(int execId) => execId + 1;

    /// <summary>
    /// The token fields work wid holds: what it took over this scan, else what it held at scan
    /// start, else none.
    /// </summary>
    internal static FSharpMap<string, ScalarValue> ResolveWorkTf(ScanState state, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, string wid)
    {
        FSharpOption<FSharpMap<string, ScalarValue>> found = MapModule.TryFind(wid, workTf.contents);
        if (found == null) found = MapModule.TryFind(wid, state.workTokenFields);
        return found != null ? found.Value : MapModule.Empty<string, ScalarValue>();
    }

    /// <summary>The token fields work wid owns; none when it holds no token.</summary>
    internal static FSharpSet<string> ResolveWorkOwn(FSharpRef<FSharpMap<string, FSharpSet<string>>> workOwn, string wid)
    {
        FSharpOption<FSharpSet<string>> found = MapModule.TryFind(wid, workOwn.contents);
        return found != null ? found.Value : SetModule.Empty<string>();
    }

    /// <summary>The token fields work wid has written this execution (its write mask).</summary>
    internal static FSharpSet<string> ResolveWorkWm(FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm, string wid)
    {
        FSharpOption<FSharpSet<string>> found = MapModule.TryFind(wid, workWm.contents);
        return found != null ? found.Value : SetModule.Empty<string>();
    }

    /// <summary>
    /// The token fields a work sees while an edge is handing it a token: the pending edge
    /// transfer first, else its own fields.
    /// </summary>
    internal static FSharpMap<string, ScalarValue> WorkTransferFields(ScanState state, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, string wid)
    {
        FSharpOption<FSharpMap<string, ScalarValue>> found = MapModule.TryFind(wid, pendingEdgeTf.contents);
        return found != null ? found.Value : ResolveWorkTf(state, workTf, wid);
    }

    /// <summary>
    /// The token fields a guard of work wid reads: a pending call transfer first, then a pending
    /// edge transfer, then what the work holds.
    /// </summary>
    internal static FSharpMap<string, ScalarValue> ResolveGuardTf(ScanState state, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, string wid)
    {
        FSharpOption<FSharpMap<string, ScalarValue>> found = MapModule.TryFind(wid, pendingCallTf.contents);
        return GuardTokenFields(found != null ? found.Value : WorkTransferFields(state, workTf, pendingEdgeTf, wid));
    }

    /// <summary>
    /// Token fields as a guard reads them: keyed "token.&lt;field&gt;" (the held fields are keyed
    /// by the bare field name).
    /// </summary>
    internal static FSharpMap<string, ScalarValue> GuardTokenFields(FSharpMap<string, ScalarValue> tf)
    {
        foreach (var kv in tf) if (!kv.Key.StartsWith("token.", StringComparison.Ordinal)) tf = tf.Add("token." + kv.Key, kv.Value);
        return tf;
    }

    /// <summary>A start signal per work of the snapshot, for the passive-peer checks.</summary>
    internal static FSharpRef<FSharpMap<string, bool>> StartSignals(FSharpMap<string, WorkRuntimeState> snap, Func<string, bool> signal)
    {
        FSharpMap<string, bool> m = MapModule.Empty<string, bool>();
        foreach (var kv in snap) m = m.Add(kv.Key, signal(kv.Key));
        return new FSharpRef<FSharpMap<string, bool>>(m);
    }

    /// <summary>A call may go onto target: its passive peers are idle in the snapshot and none is claimed this scan (ReservedTargetCheck).</summary>
    internal static bool CallTargetPeersClear(ControlProjectIr ir, FSharpMap<string, WorkRuntimeState> snap, HashSet<string> claimed, string target) =>
        new ReservedTargetCheck(ir, snap, StartSignals(snap, claimed.Contains), StartSignals(snap, _ => false), StartSignals(snap, _ => false), new FSharpRef<FSharpSet<string>>(new FSharpSet<string>(claimed)), SetModule.Singleton(target)).Invoke(target);

    /// <summary>True when the edge group is a transfer that delivers into work w.</summary>
    internal static bool EdgeTransfersToWork(IrEdgeGroup ed, IrWork w)
    {
        if (!ed.IsTransfer) return false;
        foreach (EndpointItem tgt in ed.Targets)
            if (string.Equals(tgt.Ref, w.Id) && !IsExitFilter.Shared.Invoke(tgt)) return true;
        return false;
    }

    /// <summary>
    /// CanAdmitWork for a work an edge is handing a token: its guards and interlocks read the
    /// fields the edge transfers instead of the work's own.
    /// </summary>
    internal static bool CanAdmitWorkWithTransfer(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, WorkIndex index, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<int> observationOrdinal, FSharpMap<string, ScalarValue> edgeTf, IrWork work)
    {
        if (EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, GuardTokenFields(edgeTf), work, "when", true, work.WhenExpr)
            && EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, GuardTokenFields(edgeTf), work, "while", true, work.WhileExpr)
            && CheckWorkInterlocks(inputs, observer, ir, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, FSharpOption<Tuple<string, FSharpMap<string, ScalarValue>>>.Some(Tuple.Create(work.Id, edgeTf)), work))
            return inputs == null || inputs.Value.executionPermitted.Contains(work.Id);
        return false;
    }

    /// <summary>A private copy of a per-call receipt array, so the next state never shares it.</summary>
    internal static int[] copyReceipts(int[] receipts) => (int[])receipts.Clone();

    /// <summary>
    /// A per-call array sized to the work's call count: the receipts that fit are kept, missing
    /// slots start at 0.
    /// </summary>
    internal static int[] copyCommandReceipts(int callCount, int[] receipts)
    {
        var copy = new int[callCount];
        Array.Copy(receipts, copy, Math.Min(callCount, receipts.Length));
        return copy;
    }

    internal static byte[] copyByteReceipts(int callCount, byte[] receipts)
    {
        var copy = new byte[callCount];
        Array.Copy(receipts, copy, Math.Min(callCount, receipts.Length));
        return copy;
    }

    /// <summary>
    /// Default start tokens: every product command work (a work that brings a product into a flow)
    /// holds one token, numbered in declaration order from 1.
    /// </summary>
    public static FSharpMap<string, int> defaultInitialTokens(ControlProjectIr ir)
    {
        FSharpMap<string, string> productCommandWorks = ClosedInitialGuard.productKindOfCommandWork(ir);
        FSharpMap<string, int> tokens = MapModule.Empty<string, int>();
        int next = 1;
        foreach (IrWork w in ir.Works)
        {
            if (productCommandWorks.ContainsKey(w.Id)) { tokens = tokens.Add(w.Id, next); next++; }
        }
        return tokens;
    }

    /// <summary>
    /// The stimulus a run uses: the caller's, with the start the project itself names (default
    /// command group, API entry or entry work) merged at scan 0 unless the caller names scan 0.
    /// </summary>
    public static FSharpMap<int, FSharpSet<string>> resolveStimulus(ControlProjectIr ir, FSharpMap<int, FSharpSet<string>> externalStimulus)
    {
        if (externalStimulus.ContainsKey(0)) return externalStimulus;
        FSharpMap<int, FSharpSet<string>> merged = ResolveStartStates(ir, null);
        foreach (KeyValuePair<int, FSharpSet<string>> kv in externalStimulus)
            merged = merged.Add(kv.Key, merged.ContainsKey(kv.Key) ? SetModule.Union(merged[kv.Key], kv.Value) : kv.Value);
        return merged;
    }

    public static VerificationReport verifyIrAndStEquivalence(ControlProjectIr ir, int numScans, FSharpMap<string, int> initialTokens, bool runMutationHarness)
    {
        return verifyIrAndStEquivalenceWithStimulus(ir, numScans, initialTokens, MapModule.Empty<int, FSharpSet<string>>(), runMutationHarness);
    }

    public static Tuple<VerificationReport, ApiAdmissionReport> verifyWithApiAdmissionAndSdf(FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir, int numScans, bool adaptive, bool repeatDefault, FSharpMap<string, int> initialTokens, FSharpMap<int, FSharpSet<string>> externalStimulus, bool runMutationHarness, System.Threading.CancellationToken ct, FSharpFunc<Tuple<int, int>, Unit> onProgress)
    {
        return verifyWithApiAdmissionAndSdfWithPlan(sdfOpt, ir, numScans, adaptive, repeatDefault, null, initialTokens, externalStimulus, runMutationHarness, ct, onProgress);
    }

    /// <summary>
    /// The state before scan 0: every work as WorkStateInitializer builds it from the tokens, token
    /// works holding their product's initial fields. originBooted marks the origin boot as already
    /// done (stage 1) instead of pending (stage 0).
    /// </summary>
    public static ScanState initScanStateWithOriginBoot(ControlProjectIr ir, FSharpMap<string, int> initialTokens, bool originBooted)
    {
        FSharpMap<string, WorkRuntimeState> works = MapModule.OfList(ListModule.Map(new WorkStateInitializer(initialTokens, ClosedInitialGuard.productSpecOfCommandWork(ir)), ir.Works));
        FSharpMap<string, string> productCommandWorks = ClosedInitialGuard.productKindOfCommandWork(ir);
        var workTf = MapModule.Empty<string, FSharpMap<string, ScalarValue>>();
        var workOwn = MapModule.Empty<string, FSharpSet<string>>();
        int nextTokenId = 1;
        foreach (var kv in works)
        {
            int token = kv.Value.tokenRootIdValue;
            if (token <= 0) continue;
            nextTokenId = Math.Max(nextTokenId, token + 1);
            FSharpOption<string> product = MapModule.TryFind(kv.Key, productCommandWorks);
            if (product == null) continue;
            var fields = initProductWorkTokenState(ir, ClosedInitialGuard.environment(ir), product.Value);
            workTf = workTf.Add(kv.Key, fields.Item1);
            workOwn = workOwn.Add(kv.Key, fields.Item2);
        }
        return new ScanState(0, 0, 0, 0, nextTokenId, works, MapModule.Empty<int, FSharpList<int>>(), MapModule.Empty<int, FSharpList<int>>(), MapModule.Empty<int, FSharpList<int>>(), SetModule.Empty<int>(), SetModule.Empty<int>(), SetModule.Empty<int>(), MapModule.Empty<string, ScalarValue>(), workTf, workOwn, MapModule.Empty<string, FSharpSet<string>>(), MapModule.Empty<Tuple<int, string, int, int>, ForkBranchWrite>(), MapModule.Empty<int, Tuple<string, string>>(), originBooted ? 1 : 0);
    }

    /// <summary>One scan of the closed IR with the project's own guards; sensorInputs lets own sensors finish works.</summary>
    public static Tuple<ScanState, ScanSnapshot> stepScan1(ControlProjectIr ir, ScanState state, FSharpSet<string> starts, bool sensorInputs)
    {
        return stepScanCore(true, null, null, ir, state, starts, SetModule.Empty<string>(), MapModule.Empty<string, int>(), sensorInputs, true);
    }

    /// <summary>One MILS scan: guards, durations, completion and execution come from the settings.</summary>
    public static Tuple<ScanState, ScanSnapshot> stepMilsScan1(MilsScanSettings settings, ControlProjectIr ir, ScanState state, FSharpSet<string> starts)
    {
        return stepScanCore(true, FSharpOption<MilsScanSettings>.Some(settings), null, ir, state, starts, SetModule.Empty<string>(), MapModule.Empty<string, int>(), true, true);
    }

    /// <summary>
    /// One MILS scan with aborts, latch resumes and the global start gate; only the state is
    /// wanted, so no snapshot is built. The session's call ledger issues the calls (a target
    /// among the starts) and permits the callers' completion.
    /// </summary>
    public static ScanState stepMilsScan1GatedWithLatchResumesStateOnly(MilsScanSettings settings, ControlProjectIr ir, ScanState state, FSharpSet<string> starts, FSharpSet<string> aborts, FSharpMap<string, int> latchResumes, bool globalGate)
    {
        return stepScanCore(false, FSharpOption<MilsScanSettings>.Some(settings), null, ir, state, starts, aborts, latchResumes, true, globalGate, true).Item1;
    }

    /// <summary>A copy of s with the scan-varying fields replaced.</summary>
    internal static WorkRuntimeState WithScanFields(WorkRuntimeState s, Phase phase, int elapsedMs, int execId, int prevExecId, int tokenRoot, int tokenSpec, bool latchMem, bool outputIntent, int eligibleSince, int[] callPhases, int[] callTargetExec, int[] callCommandExec)
    {
        return new WorkRuntimeState(phase, s.initialFinishedFlag && phase.IsFinish, elapsedMs, execId, prevExecId, s.prevPermitFlag, tokenRoot, tokenSpec, latchMem, s.everDrivenFlag || outputIntent, s.prevLatchPermitFlag, s.latchResumeRequiredFlag, s.blockGenValue, eligibleSince, outputIntent, phase.IsFinish ? 1.0 : s.qCommittedValue, s.senseFlagsValue, s.senseTonMsValue, s.senseExecPrevValue, callPhases, callTargetExec, callCommandExec, s.callSenseFlagValues, s.callSenseTonMsValues, s.callSenseExecPrevValues, s.pulseEverOnFlag, s.pulseElapsedMsValue, s.pulseLockedOutFlag, s.pulseExpiredFlag, s.normalEverDrivenFlag, s.tailActiveFlag, s.tailElapsedMsValue);
    }

    /// <summary>
    /// One scan. Every stage reads the scan-start snapshot (snap) and writes the next states, as
    /// the RT kernel reads its current buffers and writes the next ones.
    /// </summary>
    internal static Tuple<ScanState, ScanSnapshot> stepScanCore(bool emitSnapshot, FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, FSharpSet<string> starts, FSharpSet<string> aborts, FSharpMap<string, int> latchResumes, bool sensorInputs, bool globalGate, bool ledgerCalls = false)
    {
        int dt = ir.ScanPeriodMs;
        FSharpMap<string, WorkRuntimeState> snap = state.works;
        var worksById = new Dictionary<string, IrWork>();
        foreach (IrWork w in ir.Works) if (snap.ContainsKey(w.Id)) worksById[w.Id] = w;
        var next = new Dictionary<string, WorkRuntimeState>();
        foreach (var kv in MapModule.Map(new AbortWorkReset(aborts, snap), snap)) next[kv.Key] = kv.Value;
        var resolvedCalls = new Dictionary<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>();
        foreach (IrWork w in worksById.Values) resolvedCalls[w.Id] = CodegenEngine.resolveCallSpecs(ir, w);
        var guardEnvLazy = new Lazy<GuardEnvironment>(() => ClosedInitialGuard.environment(ir));
        FSharpFunc<string, bool> finishOf = FuncConvert.FromFunc<string, bool>(wid => snap.ContainsKey(wid) && snap[wid].phaseValue.IsFinish);
        var workTf = new FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>>(state.workTokenFields);
        var workOwn = new FSharpRef<FSharpMap<string, FSharpSet<string>>>(state.workTokenOwned);
        var workWm = new FSharpRef<FSharpMap<string, FSharpSet<string>>>(state.workWriteMask);
        var recordedWrites = new List<Tuple<IrWork, int, FSharpList<Tuple<string, ScalarValue>>>>();
        var firedJoins = new List<Tuple<int, int>>();
        var pendingEdgeTf = new FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>>(MapModule.Empty<string, FSharpMap<string, ScalarValue>>());
        var pendingCallTf = new FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>>(MapModule.Empty<string, FSharpMap<string, ScalarValue>>());
        var observationOrdinal = new FSharpRef<int>(0);
        WorkIndex index = new WorkIndex(FSharpList<string>.Empty, MapModule.OfSeq(ListModule.Map(WorkIdPairer.Instance, ir.Works)), FSharpList<IrWork>.Empty, MapModule.Empty<string, int>(), MapModule.Empty<string, bool>(), MapModule.Empty<string, bool>(), MapModule.OfSeq(ListModule.Map(FuncConvert.FromFunc<IrWork, Tuple<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>>>(w => Tuple.Create(w.Id, resolvedCalls.TryGetValue(w.Id, out var c) ? c : FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>.Empty)), ir.Works)), MapModule.Empty<string, Tuple<FSharpList<Tuple<string, int, IrCallSpec>>, bool>>(), MapModule.Empty<string, ActionPolicy>(), FSharpList<IrWork>.Empty, FSharpList<IrWork>.Empty, FSharpList<Tuple<int, FSharpList<IrWork>>>.Empty, FSharpList<Tuple<string, string>>.Empty, MapModule.Empty<string, bool>(), MapModule.Empty<string, FSharpOption<Tuple<byte, byte, int, bool, bool>>>(), MapModule.Empty<string, FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>>(), new Dictionary<string, int>(), new Dictionary<string, int>(), new Dictionary<string, bool>(), MapModule.Empty<string, string>(), MapModule.Empty<string, int>(), SetModule.Empty<string>(), SetModule.Empty<string>(), SetModule.Empty<Tuple<string, string>>(), MapModule.Empty<string, FSharpList<string>>(), MapModule.Empty<string, int>(), FSharpList<IrScalarField>.Empty, new Lazy<bool>(() => false), new Lazy<FSharpList<ForkWriteTrack>>(() => ClosedInitialGuard.forkWriteProfile(guardEnvLazy.Value).Item2), new Dictionary<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(), FSharpList<Tuple<Tuple<string, string>, FSharpList<IrWork>>>.Empty, new Dictionary<string, bool>(), false, SetModule.Empty<string>(), FSharpList<string>.Empty);

        var completed = new HashSet<string>();
        var started = new HashSet<string>();
        var firedEdges = new HashSet<int>();
        var traceEvents = new List<PartTraceEvent>();
        FSharpMap<int, FSharpList<int>> edgeConsumed = state.edgeConsumed;
        FSharpSet<int> exitedRoots = state.traceExitedRoots;
        int exitCount = state.exitCount;
        int nextTokenId = state.nextTokenId;

        bool IsLatch(IrWork w) => CodegenEngine.effectiveWorkActionPolicy(ir, w) is ActionPolicy.ActionLatch;
        // Sink and scrap works of the product flows, and the token slots ProcessSinkWork reads and clears.
        FSharpSet<string> sinkWorks = ClosedInitialGuard.productCompleteSinkWorks(ir), scrapWorks = ClosedInitialGuard.productScrapSinkWorks(ir);
        FSharpMap<string, FSharpList<string>> forkPeers = ClosedInitialGuard.forkReachablePeerWorksBySink(ir);
        // A call target that is a product command work keeps its own token; any other borrows the caller's.
        FSharpMap<string, string> productCommandWorks = ClosedInitialGuard.productKindOfCommandWork(ir);
        FSharpSet<int> scrappedRoots = state.traceScrappedRoots;
        FSharpMap<string, int> TokenMap(bool spec) { var m = MapModule.Empty<string, int>(); foreach (var kv in next) m = m.Add(kv.Key, spec ? kv.Value.tokenSpecIdValue : kv.Value.tokenRootIdValue); return m; }
        void SinkRefs(out FSharpRef<int> exitRef, out FSharpRef<FSharpSet<int>> exitedRef, out FSharpRef<FSharpSet<int>> scrappedRef) { exitRef = new FSharpRef<int>(exitCount); exitedRef = new FSharpRef<FSharpSet<int>>(exitedRoots); scrappedRef = new FSharpRef<FSharpSet<int>>(scrappedRoots); }
        void ApplySinkRefs(FSharpRef<int> exitRef, FSharpRef<FSharpSet<int>> exitedRef, FSharpRef<FSharpSet<int>> scrappedRef, FSharpRef<FSharpMap<string, int>> tok, FSharpRef<FSharpMap<string, int>> tokSpec, string wid)
        {
            exitCount = exitRef.contents; exitedRoots = exitedRef.contents; scrappedRoots = scrappedRef.contents;
            WorkRuntimeState s = next[wid];
            if (tok.contents[wid] != s.tokenRootIdValue) next[wid] = WithScanFields(s, s.phaseValue, s.elapsedMsValue, s.execIdValue, s.prevExecIdValue, tok.contents[wid], tokSpec.contents[wid], s.latchMemFlag, s.outputIntentFlag, s.eligibleSinceScanValue, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
        }
        bool NextIs(string wid, Phase p) => next.TryGetValue(wid, out var s) && s.phaseValue.Equals(p);
        bool SnapPhase(string wid, Phase p) => snap.ContainsKey(wid) && snap[wid].phaseValue.Equals(p);

        // Timers and completion. A running call succeeds once its observed work has finished the
        // execution the call started; a Going work finishes when its duration has run out, every
        // call it issued has succeeded (or was bypassed) and, with sensorInputs, its own sensor
        // reports through its sensing step (immediate, delayed or latch) from the sensor slots of
        // the index: an unmeasured sensor is not valid, so the work does not finish.
        if (sensorInputs) index.OwnSensorMap = MapModule.OfList(ListModule.Map(new SensorConfigProjector(ir, index.ById), ListModule.OfSeq(worksById.Keys)));
        ValueTuple<byte, byte, int, int> SenseStep(Tuple<byte, byte, int, bool, bool> cfg, int execId, bool permit, byte flags, int tonMs, int execPrev)
        {
            bool goPrev = (flags & 1) != 0, gatePrev = (flags & 2) != 0, rawPrev = (flags & 4) != 0, held = (flags & 8) != 0, prevSv = (flags & 16) != 0;
            byte svBit = (byte)(cfg.Item4 ? 16 : 0);
            if (cfg.Item2 == 2) return ClosedInitialGuard.latchSensingStep(cfg.Item1, cfg.Item3, dt, cfg.Item4, cfg.Item5, false, true, execId, permit, false, tonMs, execPrev, goPrev, gatePrev, rawPrev, held, prevSv, svBit, null);
            if (cfg.Item2 == 1) return ClosedInitialGuard.delayedSensingStep(cfg.Item1, cfg.Item3, dt, cfg.Item4, cfg.Item5, true, execId, permit, false, false, tonMs, execPrev, goPrev, gatePrev, rawPrev, prevSv, svBit, null);
            return ClosedInitialGuard.immediateSensingStep(cfg.Item1, cfg.Item4, cfg.Item5, true, execId, false, rawPrev, held, prevSv, svBit, null);
        }
        // A call with its own sensor input (callEffectiveSensingConfig) is an incoming sensor of
        // the work it observes: while the call runs, that work finishes only once the sensor
        // reports, stepped in the caller's call sensor slots.
        var obsCallSensors = new Dictionary<string, List<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>>();
        if (sensorInputs) foreach (IrWork w in worksById.Values)
        {
            int ci = 0;
            foreach (var call in resolvedCalls[w.Id])
            {
                string observed = call.Item1.ObserveWorkIdOpt != null && snap.ContainsKey(call.Item1.ObserveWorkIdOpt.Value) ? call.Item1.ObserveWorkIdOpt.Value : call.Item2;
                if (ClosedInitialGuard.callHasSensorInput(call.Item1))
                {
                    ValueTuple<byte, byte, int> cfg = ClosedInitialGuard.callEffectiveSensingConfig(ir, call.Item1, index.ById[call.Item2]);
                    FSharpOption<bool> raw = ClosedInitialGuard.evaluateCallRawSensorSnapshotOverride(ir, call.Item1);
                    if (!obsCallSensors.ContainsKey(observed)) obsCallSensors[observed] = new List<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>();
                    obsCallSensors[observed].Add(Tuple.Create(w.Id, ci, cfg.Item1, cfg.Item2, cfg.Item3, raw != null, raw));
                }
                ci++;
            }
        }
        index.IncomingSensorMap = MapModule.OfList(ListModule.Map(new ObsCallSensorBucketHolder { obsCallSensorBuckets = obsCallSensors }, ListModule.OfSeq(worksById.Keys)));
        var incomingHeld = new HashSet<string>();
        var callSenseSlots = new Dictionary<string, Tuple<byte[], int[], int[]>>();
        foreach (var kv in sensorInputs ? index.IncomingSensorMap : MapModule.Empty<string, FSharpList<Tuple<string, int, byte, byte, int, bool, FSharpOption<bool>>>>())
        {
            foreach (var e in kv.Value)
            {
                WorkRuntimeState caller = next[e.Item1];
                if (e.Item2 >= caller.callPhasesValues.Length || caller.callPhasesValues[e.Item2] != 1 || !SnapPhase(kv.Key, Core.Phase.Going)) continue;
                if (!callSenseSlots.TryGetValue(e.Item1, out var slots))
                    callSenseSlots[e.Item1] = slots = Tuple.Create((byte[])caller.callSenseFlagValues.Clone(), (int[])caller.callSenseTonMsValues.Clone(), (int[])caller.callSenseExecPrevValues.Clone());
                bool permit = snap[kv.Key].elapsedMsValue + dt >= worksById[kv.Key].DurationMs;
                ValueTuple<byte, byte, int, int> sensedCall = SenseStep(Tuple.Create(e.Item3, e.Item4, e.Item5, e.Item6, e.Item7 != null && e.Item7.Value), caller.callTargetExecIdValues[e.Item2], permit, slots.Item1[e.Item2], slots.Item2[e.Item2], slots.Item3[e.Item2]);
                slots.Item1[e.Item2] = sensedCall.Item2; slots.Item2[e.Item2] = sensedCall.Item3; slots.Item3[e.Item2] = sensedCall.Item4;
                if (sensedCall.Item1 != 1) incomingHeld.Add(kv.Key);
            }
        }
        foreach (IrWork w in worksById.Values)
        {
            WorkRuntimeState s = next[w.Id];
            if (callSenseSlots.TryGetValue(w.Id, out var sensedSlots))
            {
                s = WithScanFields(s, s.phaseValue, s.elapsedMsValue, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, s.latchMemFlag, s.outputIntentFlag, s.eligibleSinceScanValue, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
                s.callSenseFlagValues = sensedSlots.Item1; s.callSenseTonMsValues = sensedSlots.Item2; s.callSenseExecPrevValues = sensedSlots.Item3;
            }
            int[] cp = (int[])s.callPhasesValues.Clone();
            int k = 0;
            foreach (var call in resolvedCalls[w.Id])
            {
                if (k >= cp.Length) break;
                string observed = call.Item1.ObserveWorkIdOpt != null && snap.ContainsKey(call.Item1.ObserveWorkIdOpt.Value) ? call.Item1.ObserveWorkIdOpt.Value : call.Item2;
                if (cp[k] == 1 && SnapPhase(observed, Core.Phase.Finish) && snap[observed].execIdValue == s.callTargetExecIdValues[k])
                {
                    cp[k] = 2;
                    // A target that is no product command work hands the fields it wrote back to
                    // the caller's token (the ST's call completion, EmitPhaseRegisterCode).
                    if (!productCommandWorks.ContainsKey(call.Item2))
                    {
                        FSharpMap<string, ScalarValue> ctf = ResolveWorkTf(state, workTf, w.Id), ttf = ResolveWorkTf(state, workTf, call.Item2);
                        FSharpSet<string> twm = ResolveWorkWm(workWm, call.Item2);
                        foreach (string f in twm) if (ttf.ContainsKey(f)) ctf = ctf.Add(f, ttf[f]);
                        workTf.contents = workTf.contents.Add(w.Id, ctf);
                        workWm.contents = workWm.contents.Add(w.Id, SetModule.Union(ResolveWorkWm(workWm, w.Id), twm));
                        workOwn.contents = workOwn.contents.Add(w.Id, SetModule.Union(ResolveWorkOwn(workOwn, w.Id), twm));
                    }
                }
                k++;
            }
            if (!s.phaseValue.IsGoing) { next[w.Id] = WithScanFields(s, s.phaseValue, s.elapsedMsValue, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, s.latchMemFlag, s.outputIntentFlag, s.eligibleSinceScanValue, cp, s.callTargetExecIdValues, s.callCommandExecIdValues); continue; }
            bool timePermitted = inputs == null || inputs.Value.durationPermitted.Contains(w.Id);
            int elapsed = timePermitted ? s.elapsedMsValue + dt : s.elapsedMsValue;
            FSharpOption<int> ownDuration = inputs != null ? MapModule.TryFind(w.Id, inputs.Value.ownDurations) : null;
            int duration = ownDuration != null ? ownDuration.Value : w.DurationMs;
            bool callsDone = ledgerCalls || ArrayModule.ForAll(PhaseCompletionCheck.SharedInstance, cp);
            bool completionPermitted = inputs == null || inputs.Value.completionPermitted.Contains(w.Id);
            FSharpOption<Tuple<byte, byte, int, bool, bool>> ownSensor = sensorInputs ? index.OwnSensorMap[w.Id] : null;
            ValueTuple<byte, byte, int, int> sensed = ownSensor == null ? default : SenseStep(ownSensor.Value, s.execIdValue, elapsed >= duration && callsDone && completionPermitted, s.senseFlagsValue, s.senseTonMsValue, s.senseExecPrevValue);
            if (elapsed >= duration && callsDone && completionPermitted && (ownSensor == null || sensed.Item1 == 1) && !incomingHeld.Contains(w.Id))
            {
                completed.Add(w.Id);
                next[w.Id] = WithScanFields(s, Core.Phase.Finish, elapsed, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, IsLatch(w), s.outputIntentFlag, -1, cp, s.callTargetExecIdValues, s.callCommandExecIdValues);
                // A finishing work applies its token assignments to the token it holds; at a sink or
                // scrap work the part leaves there (ProcessSinkWork).
                if (!w.TokenOps.IsEmpty || sinkWorks.Contains(w.Id) || scrapWorks.Contains(w.Id))
                {
                    FSharpMap<string, int> none = MapModule.Empty<string, int>().Add(w.Id, 0);
                    var tok = new FSharpRef<FSharpMap<string, int>>(TokenMap(false));
                    var tokSpec = new FSharpRef<FSharpMap<string, int>>(TokenMap(true));
                    SinkRefs(out var exitRef, out var exitedRef, out var scrappedRef);
                    ProcessSinkWork(state, guardEnvLazy.Value, finishOf, sinkWorks, scrapWorks, forkPeers, recordedWrites, traceEvents, new FSharpRef<FSharpMap<string, ScalarValue>>(state.tokenFields), workTf, workOwn, workWm, tok, tokSpec, exitRef, new FSharpRef<FSharpMap<int, FSharpList<int>>>(state.mergedSubRoots), new FSharpRef<FSharpMap<int, FSharpList<int>>>(state.batchSubRoots), exitedRef, scrappedRef, new FSharpRef<FSharpMap<string, int>>(MapModule.Empty<string, int>().Add(w.Id, s.execIdValue)), new FSharpRef<FSharpMap<string, int>>(none), new FSharpRef<FSharpMap<string, int>>(none), w);
                    ApplySinkRefs(exitRef, exitedRef, scrappedRef, tok, tokSpec, w.Id);
                }
            }
            else
                next[w.Id] = WithScanFields(s, s.phaseValue, elapsed, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, s.latchMemFlag, s.outputIntentFlag, s.eligibleSinceScanValue, cp, s.callTargetExecIdValues, s.callCommandExecIdValues);
            if (ownSensor != null)
            {
                WorkRuntimeState sensedState = next[w.Id];
                sensedState.senseFlagsValue = sensed.Item2;
                sensedState.senseTonMsValue = sensed.Item3;
                sensedState.senseExecPrevValue = sensed.Item4;
            }
        }

        // Batch arbitration over the snapshot: a candidate needs its guards (when, while,
        // interlocks, and with settings the execution permit), no mutex partner Going or started
        // this scan, and room in every zone it belongs to.
        bool Admissible(IrWork w) => CanAdmitWork(inputs, observer, ir, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, w);
        bool MutexClear(string wid)
        {
            foreach (IrMutex m in ir.Mutexes)
            {
                string peer = string.Equals(m.Left, wid) ? m.Right : string.Equals(m.Right, wid) ? m.Left : null;
                if (peer != null && (SnapPhase(peer, Core.Phase.Going) || started.Contains(peer))) return false;
            }
            foreach (IrZoneMutex z in ir.ZoneMutexes)
            {
                if (!ListModule.Contains(wid, z.Members)) continue;
                int active = 0;
                foreach (string mem in z.Members) if (SnapPhase(mem, Core.Phase.Going) || started.Contains(mem)) active++;
                if (active >= z.Capacity) return false;
            }
            return true;
        }
        void Start(string wid, int tokenRoot, int tokenSpec)
        {
            WorkRuntimeState s = next[wid];
            int execId = NextExecId(snap[wid].execIdValue);
            int n = s.callPhasesValues.Length;
            started.Add(wid);
            next[wid] = WithScanFields(s, Core.Phase.Going, 0, execId, snap[wid].execIdValue, tokenRoot, tokenSpec, false, true, -1, new int[n], new int[n], new int[n]);
        }
        // Start signals of this scan for the passive-peer checks (CanStartEdgeSafely, ReservedTargetCheck).
        FSharpRef<FSharpMap<string, bool>> Signals(Func<string, bool> f) => StartSignals(snap, f);
        bool PeersClear(IrEdgeGroup ed) => CanStartEdgeSafely(ir, snap, Signals(started.Contains), Signals(_ => false), Signals(_ => false), new FSharpRef<FSharpSet<string>>(new FSharpSet<string>(started)), ed);
        // A call's own when and while guards (requireCallGuardAt, requireCallWhileGuardAt); with
        // settings they come from their evaluator.
        bool CallGuardHolds(IrWork w, IrCallSpec call) => inputs != null
            ? EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, w.Id), w, "when", true, call.WhenExpr)
                && EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, w.Id), w, "while", true, call.WhileExpr)
            : ClosedInitialGuard.requireCallGuardAt(guardEnvLazy.Value, finishOf, ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, w.Id), w, call)
                && ClosedInitialGuard.requireCallWhileGuardAt(guardEnvLazy.Value, finishOf, ResolveGuardTf(state, workTf, pendingEdgeTf, pendingCallTf, w.Id), w, call);
        // A call's target starts through the guarded start stage on the caller's fields the call
        // lends it (IssueMilsCall's pendingCallTf), as the ST's and the RT's call dispatch read its guards.
        bool CallTargetAdmitted(IrWork w, string target)
        {
            if (!productCommandWorks.ContainsKey(target)) pendingCallTf.contents = pendingCallTf.contents.Add(target, ResolveWorkTf(state, workTf, w.Id));
            return Admissible(worksById[target]);
        }
        bool StartAllowed(IrWork w, bool rearm, FSharpMap<string, ScalarValue> edgeTf = null) => globalGate && !started.Contains(w.Id) && (rearm ? SnapPhase(w.Id, Core.Phase.Finish) : SnapPhase(w.Id, Core.Phase.Ready)) && MutexClear(w.Id)
            && (edgeTf == null ? Admissible(w) : CanAdmitWorkWithTransfer(inputs, observer, ir, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, edgeTf, w));
        FSharpMap<string, IrWork> worksByIdMap = MapModule.OfSeq(SeqModule.Map(FuncConvert.FromFunc<KeyValuePair<string, IrWork>, Tuple<string, IrWork>>(kv => Tuple.Create(kv.Key, kv.Value)), worksById));

        // Direct starts (the stimulus of this scan), by eligibility stamp then uid rank, as the ST
        // arbitrates them (buildCandidateOrderHelper over the index's order and uid ranks).
        index.OrderIds = ListModule.OfSeq(worksById.Keys);
        index.UidRanks = MapModule.OfSeq(ListModule.MapIndexed(FuncConvert.FromFunc<int, IrWork, Tuple<string, int>>((i, w) => Tuple.Create(w.Id, i)), ListModule.SortWith(FuncConvert.FromFunc<IrWork, IrWork, int>((a, b) => string.CompareOrdinal(a.Uid, b.Uid) != 0 ? string.CompareOrdinal(a.Uid, b.Uid) : string.CompareOrdinal(a.Id, b.Id)), ListModule.OfSeq(worksById.Values))));
        index.AllFalseFlags = MapModule.OfSeq(SeqModule.Map(FuncConvert.FromFunc<string, Tuple<string, bool>>(wid => Tuple.Create(wid, false)), worksById.Keys));
        var candidateOrder = buildCandidateOrderHelper(ir, index, snap, state.eligClock, starts, MapModule.Empty<int, bool>(), FuncConvert.FromFunc<string, bool>(_ => true));
        // A product command work Ready with no part takes a new one, its ids from 101 and its
        // fields at their initial values, as the ST seeds it (EmitTokenRootSeed), in work order.
        foreach (var kv in ir.Works.Where(w => productCommandWorks.ContainsKey(w.Id)).Select(w => new KeyValuePair<string, string>(w.Id, productCommandWorks[w.Id])))
            if (SnapPhase(kv.Key, Core.Phase.Ready) && next[kv.Key].tokenRootIdValue <= 0)
            {
                WorkRuntimeState s = next[kv.Key];
                nextTokenId = Math.Max(nextTokenId, 101);
                next[kv.Key] = WithScanFields(s, s.phaseValue, s.elapsedMsValue, s.execIdValue, s.prevExecIdValue, nextTokenId++, s.tokenSpecIdValue, s.latchMemFlag, s.outputIntentFlag, s.eligibleSinceScanValue, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
                var fields = initProductWorkTokenState(ir, guardEnvLazy.Value, kv.Value);
                workTf.contents = workTf.contents.Add(kv.Key, fields.Item1);
                workOwn.contents = workOwn.contents.Add(kv.Key, fields.Item2);
                workWm.contents = workWm.contents.Remove(kv.Key);
            }
        var directStarts = new List<IrWork>();
        foreach (IrWork w in worksById.Values) if (candidateOrder.Item1[w.Id]) directStarts.Add(w);
        directStarts.Sort((a, b) => Comparer<Tuple<EligStampKey, int, int, int>>.Default.Compare(candidateOrder.Item4.Invoke(a.Id), candidateOrder.Item4.Invoke(b.Id)));
        foreach (IrWork w in directStarts)
            if (StartAllowed(w, false)) Start(w.Id, next[w.Id].tokenRootIdValue, next[w.Id].tokenSpecIdValue);

        // Edges, by priority rank then index. An edge fires once per source execution: all its
        // sources Finished in the snapshot (a transfer's holding their part in a product flow, as
        // EdgeGroupAdmission's FlowTransferPredicateAlt and the ST's source term read them) and
        // not yet consumed, every non-exit target startable
        // (a self cycle re-arms its Finished target) and its passive peers idle. Firing consumes the sources' executions and
        // moves the token of the first token-holding source to the targets of a transfer edge.
        // A join whose parts differ in a join-match field is blocked and recorded.
        var heteroBlocked = new HashSet<int>();
        FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf = FuncConvert.FromFunc<string, FSharpMap<string, ScalarValue>>(wid => ResolveWorkTf(state, workTf, wid));
        FSharpFunc<string, FSharpSet<string>> ownOf = FuncConvert.FromFunc<string, FSharpSet<string>>(wid => ResolveWorkOwn(workOwn, wid));
        FSharpSet<Tuple<string, string>> productFlows = ClosedInitialGuard.productFlows(ir);
        BlockHeteroJoinEdges(ir, state, snap, productFlows, guardEnvLazy.Value.GuardProductFields, tfOf, ownOf, MapModule.Empty<Tuple<string, string>, bool>(), heteroBlocked, worksByIdMap, null);
        FSharpMap<int, Tuple<string, string>> heteroViolations = state.heteroViolations;
        foreach (IrEdgeGroup ed in ir.Edges)
            if (heteroBlocked.Contains(ed.EdgeIndex))
                heteroViolations = heteroViolations.Add(ed.EdgeIndex, checkHeteroJoinViolation(ir, guardEnvLazy.Value.GuardProductFields, worksByIdMap, ed, FuncConvert.FromFunc<string, int>(wid => snap[wid].tokenRootIdValue), ownOf, tfOf).Value);
        FSharpList<IrEdgeGroup> edges = ListModule.SortWith(FuncConvert.FromFunc<IrEdgeGroup, IrEdgeGroup, int>((a, b) => a.PriorityRank != b.PriorityRank ? a.PriorityRank.CompareTo(b.PriorityRank) : a.EdgeIndex.CompareTo(b.EdgeIndex)), ir.Edges);
        // A source feeds one transfer edge a scan (the ST's W_<src>_TRANSFER_CLAIMED, the RT's transferClaimed).
        var transferClaimed = new FSharpRef<FSharpSet<string>>(SetModule.Empty<string>());
        foreach (IrEdgeGroup ed in edges)
        {
            if (ed.IsExplicitReset || ed.Sources.IsEmpty || heteroBlocked.Contains(ed.EdgeIndex) || (ed.IsTransfer && !ListModule.ForAll(new NotTransferClaimedFilter(transferClaimed), ed.Sources))) continue;
            bool sourcesDone = true;
            foreach (EndpointItem src in ed.Sources) if (!SnapPhase(src.Ref, Core.Phase.Finish)) sourcesDone = false;
            if (!sourcesDone || !ListModule.ForAll(new FlowTransferPredicateAlt(snap, worksByIdMap, productFlows, MapModule.Empty<Tuple<string, string>, bool>(), ed), ed.Sources)) continue;
            FSharpList<int> execIds = ListModule.Map(FuncConvert.FromFunc<EndpointItem, int>(src => snap[src.Ref].execIdValue), ed.Sources);
            if (!isEdgeUnconsumed(edgeConsumed, ed.EdgeIndex, execIds)) continue;
            // The part handed on is the first source's holding one in the ST's source order
            // (GetSortedSources, as EmitTokenHandover picks it).
            int token = 0, spec = 0;
            foreach (EndpointItem src in CodegenEngine.GetSortedSources(ed))
                if (token == 0 && snap[src.Ref].tokenRootIdValue > 0) { token = snap[src.Ref].tokenRootIdValue; spec = snap[src.Ref].tokenSpecIdValue; }
            // A join's sources merge the fields their branches wrote; the targets of a transfer
            // are admitted on the fields it hands over (edgeCandidateTokenState: every source's
            // fields merged), once a source holds fields.
            string tfSrc = null;
            Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>> handed = null;
            if (ed.IsTransfer)
            {
                ScheduleForkWrites(state, index, worksByIdMap, workTf, workWm, ed);
                foreach (EndpointItem src in ed.Sources) if (tfSrc == null && workTf.contents.ContainsKey(src.Ref)) tfSrc = src.Ref;
                if (tfSrc != null) handed = edgeCandidateTokenState(index.FlowExitMap, ed, FuncConvert.FromFunc<string, int>(wid => snap[wid].tokenRootIdValue), FuncConvert.FromFunc<string, int>(wid => snap[wid].tokenSpecIdValue), tfOf, ownOf, FuncConvert.FromFunc<string, FSharpSet<string>>(wid => ResolveWorkWm(workWm, wid)));
            }
            bool targetsOk = true;
            foreach (EndpointItem tgt in ed.Targets)
            {
                if (IsExitFilter.Shared.Invoke(tgt)) continue;
                if (!worksById.TryGetValue(tgt.Ref, out IrWork tw) || !StartAllowed(tw, ed.IsSelfCycle, handed?.Item1)) { targetsOk = false; break; }
            }
            if (!targetsOk || !PeersClear(ed)) continue;
            if (ed.IsTransfer && token > 0)
            {
                ProcessJoinEdge(state, index, worksByIdMap, workTf, workWm, ed);
                if (ed.Sources.Length >= 2) firedJoins.Add(Tuple.Create(ed.EdgeIndex, token));
            }
            edgeConsumed = edgeConsumed.Add(ed.EdgeIndex, execIds);
            firedEdges.Add(ed.EdgeIndex);
            if (ed.IsTransfer) foreach (EndpointItem src in ed.Sources) transferClaimed.contents = transferClaimed.contents.Add(src.Ref);
            // The part's trace: the edge's transfer or exit with its source roots (merge lineage).
            if (ed.IsTransfer && token > 0)
            {
                bool exits = ListModule.Exists(IsExitFilter.Shared, ed.Targets);
                AddEdgeTraceEvent(state, traceEvents, ed, GetSourceRoots(snap, ed.Sources), FSharpList<int>.Empty, FSharpList<int>.Empty, GetSourceRoots(snap, ed.Sources), ListModule.Map(FuncConvert.FromFunc<EndpointItem, string>(t => t.Ref), ListModule.Filter(FuncConvert.FromFunc<EndpointItem, bool>(t => !IsExitFilter.Shared.Invoke(t)), ed.Targets)), exits ? FSharpList<int>.Cons(token, FSharpList<int>.Empty) : FSharpList<int>.Empty, execIds, new FSharpRef<FSharpMap<int, FSharpList<int>>>(state.mergedSubRoots), new FSharpRef<FSharpMap<int, FSharpList<int>>>(state.batchSubRoots), new FSharpRef<int>(token), exits ? "EXIT" : "TRANSFER");
            }
            foreach (EndpointItem tgt in ed.Targets)
            {
                if (IsExitFilter.Shared.Invoke(tgt))
                {
                    if (ed.IsTransfer && token > 0) { exitCount++; exitedRoots = exitedRoots.Add(token); }
                    continue;
                }
                Start(tgt.Ref, ed.IsTransfer ? token : next[tgt.Ref].tokenRootIdValue, ed.IsTransfer ? spec : next[tgt.Ref].tokenSpecIdValue);
                if (tfSrc != null)
                {
                    workTf.contents = workTf.contents.Add(tgt.Ref, handed.Item1);
                    workOwn.contents = workOwn.contents.Add(tgt.Ref, handed.Item2);
                    workWm.contents = workWm.contents.Add(tgt.Ref, ResolveWorkWm(workWm, tfSrc));
                }
            }
            if (ed.IsTransfer && token > 0)
                foreach (EndpointItem src in ed.Sources)
                {
                    WorkRuntimeState s = next[src.Ref];
                    if (started.Contains(src.Ref)) continue;
                    next[src.Ref] = WithScanFields(s, s.phaseValue, s.elapsedMsValue, s.execIdValue, s.prevExecIdValue, 0, 0, s.latchMemFlag, s.outputIntentFlag, s.eligibleSinceScanValue, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
                    workTf.contents = workTf.contents.Remove(src.Ref);
                    workOwn.contents = workOwn.contents.Remove(src.Ref);
                    workWm.contents = workWm.contents.Remove(src.Ref);
                }
        }

        // A work started this scan without duration, calls, own sensor or IR objection finishes in
        // its start scan (TryCompleteWork), leaving its part at a sink or scrap work.
        index.ForbidsInstantMap = MapModule.OfList(ListModule.Map(new ZeroScanInstantForbidder(ir, worksByIdMap), ListModule.OfSeq(started)));
        foreach (string wid in new List<string>(started))
        {
            if (inputs != null && !inputs.Value.completionPermitted.Contains(wid)) continue;
            WorkRuntimeState s = next[wid];
            FSharpRef<FSharpMap<string, int[]>> CallRef(Func<WorkRuntimeState, int[]> f) { var m = MapModule.Empty<string, int[]>(); foreach (var kv in next) m = m.Add(kv.Key, f(kv.Value)); return new FSharpRef<FSharpMap<string, int[]>>(m); }
            var tok = new FSharpRef<FSharpMap<string, int>>(TokenMap(false));
            var tokSpec = new FSharpRef<FSharpMap<string, int>>(TokenMap(true));
            var midPhase = new FSharpRef<FSharpMap<string, Core.Phase>>(MapModule.Empty<string, Core.Phase>().Add(wid, s.phaseValue));
            var completedNow = new FSharpRef<FSharpSet<string>>(SetModule.Empty<string>());
            SinkRefs(out var exitRef, out var exitedRef, out var scrappedRef);
            TryCompleteWork(ir, state, snap, index, guardEnvLazy.Value, finishOf, sinkWorks, scrapWorks, forkPeers, recordedWrites, index.ResolvedCallsMap, traceEvents, index.OrderIds, worksByIdMap, new FSharpRef<FSharpMap<string, ScalarValue>>(state.tokenFields), workTf, workOwn, workWm, tok, tokSpec, exitRef, new FSharpRef<FSharpMap<int, FSharpList<int>>>(state.mergedSubRoots), new FSharpRef<FSharpMap<int, FSharpList<int>>>(state.batchSubRoots), exitedRef, scrappedRef,
                CallRef(x => x.callPhasesValues), CallRef(x => x.callCommandExecIdValues), CallRef(x => x.callTargetExecIdValues), new FSharpRef<FSharpMap<string, bool>>(MapModule.Empty<string, bool>()), midPhase, new FSharpRef<FSharpMap<string, int>>(MapModule.Empty<string, int>().Add(wid, 0)), new FSharpRef<FSharpMap<string, int>>(MapModule.Empty<string, int>().Add(wid, s.execIdValue)),
                new FSharpRef<FSharpMap<string, int>>(MapModule.Empty<string, int>().Add(wid, s.tokenRootIdValue)), new FSharpRef<FSharpMap<string, int>>(MapModule.Empty<string, int>().Add(wid, s.tokenSpecIdValue)), new FSharpRef<FSharpMap<string, bool>>(MapModule.Empty<string, bool>()), new FSharpRef<FSharpSet<string>>(new FSharpSet<string>(started)), completedNow, worksById[wid]);
            if (!completedNow.contents.Contains(wid)) continue;
            completed.Add(wid);
            next[wid] = WithScanFields(s, Core.Phase.Finish, 0, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, IsLatch(worksById[wid]), s.outputIntentFlag, -1, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
            ApplySinkRefs(exitRef, exitedRef, scrappedRef, tok, tokSpec, wid);
        }

        // Two branches of a fork writing one field differently block their join (DS2-R501).
        FSharpMap<Tuple<int, string, int, int>, ForkBranchWrite> forkWrites = ClosedInitialGuard.trackForkWrites(ir, state.forkWrites, ListModule.OfSeq(firedJoins), ListModule.OfSeq(recordedWrites));

        // Resets: an explicit reset needs every source started this scan, a ds2/v2 token reset any
        // one of them; its Finished targets go back to Ready. A reset edge that fired this scan
        // also puts its Finished sources back to Ready (ControlInspection's reset transaction
        // writes its sources' phase), and so does a transfer edge for the sources that held no
        // part (TypedPlcIr's BuildWorkEnableExpression resets a work on the fire of a transfer
        // edge leaving it), so A => B => C; C =|> A repeats.
        bool isDs2V2 = string.Equals(ir.LanguageVersion, "ds2/v2");
        foreach (IrEdgeGroup ed in ir.Edges)
        {
            if ((ed.IsReset || ed.IsTransfer) && firedEdges.Contains(ed.EdgeIndex))
                foreach (EndpointItem src in ed.Sources)
                {
                    if (!NextIs(src.Ref, Core.Phase.Finish) || (!ed.IsReset && snap[src.Ref].tokenRootIdValue > 0)) continue;
                    WorkRuntimeState s = next[src.Ref];
                    next[src.Ref] = WithScanFields(s, Core.Phase.Ready, 0, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, false, false, state.scanIndex, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
                }
            if (!ed.IsExplicitReset && !ed.IsReset) continue;
            bool any = false, all = !ed.Sources.IsEmpty;
            foreach (EndpointItem src in ed.Sources) { if (started.Contains(src.Ref)) any = true; else all = false; }
            if (!(ed.IsReset && isDs2V2 ? any : all)) continue;
            foreach (EndpointItem tgt in ed.Targets)
            {
                if (IsExitFilter.Shared.Invoke(tgt) || !NextIs(tgt.Ref, Core.Phase.Finish)) continue;
                WorkRuntimeState s = next[tgt.Ref];
                next[tgt.Ref] = WithScanFields(s, Core.Phase.Ready, 0, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, false, false, state.scanIndex, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
            }
        }

        // Call dispatch: a Going caller issues a call once its predecessor calls have succeeded
        // and the target is Ready; the target starts and the call runs with both exec ids. The
        // calls go by eligibility (the scan their caller started), a caller started by a call after
        // it (its call height), then target (CallArbitration.order), as the session's ledger orders
        // them (CallSortKeySelector). Under a call ledger the ledger has issued them.
        var callSlots = new Dictionary<string, int[][]>();
        var allCalls = ListModule.Collect(FuncConvert.FromFunc<IrWork, FSharpList<Tuple<IrWork, int, Tuple<IrCallSpec, string, FSharpList<int>>>>>(w => ListModule.MapIndexed(FuncConvert.FromFunc<int, Tuple<IrCallSpec, string, FSharpList<int>>, Tuple<IrWork, int, Tuple<IrCallSpec, string, FSharpList<int>>>>((i, c) => Tuple.Create(w, i, c)), resolvedCalls[w.Id])), ListModule.OfSeq(worksById.Values));
        var heights = new Dictionary<string, int>();
        foreach (var (w, k, call) in ListModule.SortBy(FuncConvert.FromFunc<Tuple<IrWork, int, Tuple<IrCallSpec, string, FSharpList<int>>>, Tuple<int, int, Tuple<string, string, string>>>(c => Tuple.Create(SnapPhase(c.Item1.Id, Core.Phase.Going) ? state.scanIndex - 1 - snap[c.Item1.Id].elapsedMsValue / Math.Max(dt, 1) : state.scanIndex, -ComputeWorkHeight(worksByIdMap, index.ResolvedCallsMap, heights, new HashSet<string>(), c.Item1.Id), worksById.ContainsKey(c.Item3.Item2) ? CallArbitration.order(ir, c.Item3.Item2, c.Item3.Item1) : null)), allCalls))
        {
            if (ledgerCalls || !NextIs(w.Id, Core.Phase.Going)) continue;
            WorkRuntimeState s = next[w.Id];
            if (!callSlots.TryGetValue(w.Id, out int[][] slots)) callSlots[w.Id] = slots = new[] { (int[])s.callPhasesValues.Clone(), (int[])s.callTargetExecIdValues.Clone(), (int[])s.callCommandExecIdValues.Clone() };
            int[] cp = slots[0], te = slots[1], ce = slots[2];
            if (k >= cp.Length) continue;
            string target = call.Item2;
            bool predsDone = true;
            foreach (int p in call.Item3) if (p >= 0 && p < cp.Length && !PhaseCompletionCheck.SharedInstance.Invoke(cp[p])) predsDone = false;
            if (cp[k] == 0 && predsDone && next.ContainsKey(target) && NextIs(target, Core.Phase.Ready) && worksById.ContainsKey(target) && MutexClear(target) && CallTargetPeersClear(ir, snap, started, target) && CallGuardHolds(w, call.Item1) && CallTargetAdmitted(w, target))
            {
                Start(target, next[target].tokenRootIdValue, next[target].tokenSpecIdValue);
                te[k] = next[target].execIdValue;
                ce[k] = s.execIdValue;
                cp[k] = 1;
                next[w.Id] = WithScanFields(s, s.phaseValue, s.elapsedMsValue, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, s.latchMemFlag, s.outputIntentFlag, s.eligibleSinceScanValue, cp, te, ce);
                // The target borrows the caller's token fields, none written yet (the ST's call
                // issue, AppendTokenAssignments).
                if (!productCommandWorks.ContainsKey(target))
                {
                    workTf.contents = workTf.contents.Add(target, ResolveWorkTf(state, workTf, w.Id));
                    workWm.contents = workWm.contents.Add(target, SetModule.Empty<string>());
                }
            }
        }

        // Mutex peer reset (the RT plan's stage after the starts): a side started this scan, by a
        // start or a call, puts its Finished peer back to Ready, so A <|> B re-arms each other.
        foreach (IrMutex m in ir.Mutexes)
            foreach (var pair in new[] { Tuple.Create(m.Left, m.Right), Tuple.Create(m.Right, m.Left) })
            {
                if (!started.Contains(pair.Item1) || !NextIs(pair.Item2, Core.Phase.Finish)) continue;
                WorkRuntimeState s = next[pair.Item2];
                next[pair.Item2] = WithScanFields(s, Core.Phase.Ready, 0, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, false, false, state.scanIndex, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
            }

        // Output: a Going work drives its output, a pulse work only until its pulse has run out
        // (as the ST pulse block); a latch keeps it while Finished, until a latch resume hands
        // the work back. A work Going past its watchdog at scan start drives nothing (the ST's
        // HS03 fault kill-switch).
        foreach (IrWork w in worksById.Values) index.WatchdogMsMap[w.Id] = CodegenEngine.getWorkWatchdogMs(w);
        var watchdogFault = new IsGoingWorkAdvanced(snap, index);
        foreach (IrWork w in worksById.Values)
        {
            WorkRuntimeState s = next[w.Id];
            bool latch = IsLatch(w) && s.phaseValue.IsFinish && !latchResumes.ContainsKey(w.Id);
            bool pulseExpired = !s.phaseValue.IsReady && CodegenEngine.PulseDurationMs(ir, w) is int pulseMs && pulseMs > 0 && s.elapsedMsValue >= pulseMs;
            next[w.Id] = WithScanFields(s, s.phaseValue, s.elapsedMsValue, s.execIdValue, s.prevExecIdValue, s.tokenRootIdValue, s.tokenSpecIdValue, latch, ((s.phaseValue.IsGoing && !pulseExpired) || latch) && !watchdogFault.Invoke(w.Id), s.eligibleSinceScanValue, s.callPhasesValues, s.callTargetExecIdValues, s.callCommandExecIdValues);
            next[w.Id].pulseExpiredFlag = pulseExpired;
        }

        // Epilogue.
        FSharpMap<string, WorkRuntimeState> nextWorks = MapModule.OfSeq(SeqModule.Map(FuncConvert.FromFunc<KeyValuePair<string, WorkRuntimeState>, Tuple<string, WorkRuntimeState>>(kv => Tuple.Create(kv.Key, kv.Value)), next));
        foreach (var kv in next) if (kv.Value.tokenRootIdValue >= nextTokenId) nextTokenId = kv.Value.tokenRootIdValue + 1;
        int timeMs = state.timeMs + dt;
        var nextState = new ScanState(state.scanIndex + 1, state.eligClock + 1, timeMs, exitCount, nextTokenId, nextWorks, edgeConsumed, state.mergedSubRoots, state.batchSubRoots, state.traceDroppedRoots, exitedRoots, scrappedRoots, state.tokenFields, workTf.contents, workOwn.contents, workWm.contents, forkWrites, heteroViolations, state.originBootStage);
        if (!emitSnapshot) return Tuple.Create(nextState, (ScanSnapshot)null);
        var nextRef = new FSharpRef<FSharpMap<string, WorkRuntimeState>>(nextWorks);
        FSharpMap<string, bool> ids = MapModule.Map(FuncConvert.FromFunc<string, WorkRuntimeState, bool>((_, __) => false), nextWorks);
        FSharpMap<string, int> tokens = MapModule.Map(new WorkCountNSelector(nextRef), ids);
        var snapshot = new ScanSnapshot(state.scanIndex, timeMs, MapModule.Map(new WorkPhaseNameSelector(nextRef), ids), MapModule.Map(new WorkOutputFlagSelector(nextRef), ids), tokens, MapModule.Map(new WorkCountJSelector(nextRef), ids), MapModule.Map(new WorkRunCountSelector(nextRef), ids), new FSharpSet<string>(completed), state.tokenFields, MapModule.Map(new WorkWeightSelector(nextRef), ids), MapModule.Map(new WorkFlagJSelector(nextRef), ids), MapModule.Map(new WorkFlagLSelector(nextRef), ids), exitCount, state.mergedSubRoots, new FSharpSet<int>(firedEdges), partTraceFrame(ir.ProjectName, tokens, state.mergedSubRoots, SeqModule.ToList(traceEvents), state.traceDroppedRoots, exitedRoots, scrappedRoots));
        return Tuple.Create(nextState, snapshot);
    }
}
