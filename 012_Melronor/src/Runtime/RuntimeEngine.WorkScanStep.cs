/*
 * Provides the function objects the runtime engine's scan uses as F# function values: a formatter
 * that turns a call's action policy into a short text label, a per-work step that lays this scan's
 * mid-scan results over the scan-start snapshot, and small selectors and predicates over
 * endpoints, edges, work states and token roots. Objects that hold FSharpRef fields share those
 * mutable cells with the code that built them, so each call reads whatever the cell holds at that
 * moment. Plain map and set fields are fixed when the object is built. Closures with no captured
 * state are reused through a static Default instance.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime {
  public static partial class RuntimeEngine {

    internal sealed partial class ActionLabelFormatter : FSharpFunc<Tuple<string, int, IrCallSpec>, string> {
      /// <summary>
      /// Only the call spec in the third tuple item matters; the first two items are ignored. The
      /// result is one of "PULSE:n", "TAIL:n", "NORMAL" or "LATCH", where n is a positive
      /// millisecond count.
      /// </summary>
      public override string Invoke(Tuple<string, int, IrCallSpec> tupledArg) {
        IrCallSpec callSpec = tupledArg.Item3;
        // A call-level policy, when present, overrides the work-wide policy.
        // FSharpOption.get_IsSome is static, so a None option (null at run time) is handled
        // without a null dereference.
        ActionPolicy policy = FSharpOption<ActionPolicy>.get_IsSome(callSpec.ActionOpt) ? callSpec.ActionOpt.Value : WorkIr.ActionPolicy;
        if (policy is ActionPolicy.ActionPulse pulse) {
          // A pulse without a positive duration is not a pulse at all: a pulse of 250 gives
          // "PULSE:250", while a pulse of 0 or -5 falls through to "NORMAL".
          if (pulse.durationMs > 0) {
            int durationMs = pulse.durationMs;
            return string.Format("PULSE:{0}", durationMs);
          }
          return "NORMAL";
        }
        // Any policy that is neither a pulse nor a normal action is labelled "LATCH", so a new
        // policy case added later would also get that label unless it is matched above.
        if (!(policy is ActionPolicy.ActionNormal normal)) return "LATCH";
        // A normal action gets a tail label only when it carries a positive duration: Some 300
        // gives "TAIL:300", while None, Some 0 or a negative value gives "NORMAL".
        if (!FSharpOption<int>.get_IsNone(normal.durationMsOpt)) {
          FSharpOption<int> tailOpt = normal.durationMsOpt;
          if (tailOpt.Value > 0) {
            int tailMs = tailOpt.Value;
            return string.Format("TAIL:{0}", tailMs);
          }
        }
        return "NORMAL";
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkScanStep : FSharpFunc<string, Tuple<string, WorkRuntimeState>> {
      public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
      public ControlProjectIr ControlIr;
      public ScanState state;
      public FSharpMap<string, int> latchResumes;
      /// <summary>
      /// Scan-start state of every work. Invoke indexes it directly, so each id passed in must be a
      /// key here or the map indexer throws.
      /// </summary>
      public FSharpMap<string, WorkRuntimeState> snap;
      public WorkIndex index;
      public FSharpList<string> workOrder;
      public FSharpMap<string, IrWork> worksById;
      public bool globalGate;
      public int effOriginStage;
      public GuardEnvironment guardEnv;
      public FSharpFunc<string, bool> finishOf;
      public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
      public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
      public FSharpRef<int> observationOrdinal;
      public FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;
      public FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget;
      public FSharpRef<FSharpMap<string, int>> tokenNext;
      public FSharpRef<FSharpMap<string, int>> tokenSpecNext;
      public FSharpRef<FSharpMap<string, bool>> unlatchAuth;
      public FSharpRef<FSharpMap<string, int[]>> nextCallPhases;
      public FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec;
      public FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec;
      public FSharpRef<FSharpMap<string, byte[]>> nextCallSenseFlags;
      public FSharpRef<FSharpMap<string, int[]>> nextCallSenseTonMs;
      public FSharpRef<FSharpMap<string, int[]>> nextCallSenseExecPrev;
      public FSharpRef<FSharpMap<string, byte>> nextWorkSenseFlags;
      public FSharpRef<FSharpMap<string, int>> nextWorkSenseTonMs;
      public FSharpRef<FSharpMap<string, int>> nextWorkSenseExecPrev;
      /// <summary>
      /// These mid-scan cells are shared with the scan loop. Invoke reads their contents only when
      /// it is called, so a call made before the scan finishes writing returns only the values
      /// written so far.
      /// </summary>
      public FSharpRef<FSharpMap<string, Phase>> midPhase;
      public FSharpRef<FSharpMap<string, int>> midElapsed;
      public FSharpRef<FSharpMap<string, bool>> midInitFin;
      public FSharpRef<FSharpMap<string, int>> midExec;
      public FSharpRef<FSharpMap<string, bool>> midHs03;
      public FSharpRef<FSharpSet<string>> acceptedStarts;
      public FSharpRef<FSharpSet<string>> completedThisScan;
      public FSharpRef<FSharpSet<string>> skippedThisScan;
      /// <summary>
      /// Eligibility scan numbers are captured as a plain immutable map, not a cell, so later
      /// changes to the builder's variable are not seen here.
      /// </summary>
      public FSharpMap<string, int> eligScanNow;
      public bool anyHs03Now;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkScanStep(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr controlIr, ScanState state, FSharpMap<string, int> latchResumes, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index, FSharpList<string> workOrder, FSharpMap<string, IrWork> worksById, bool globalGate, int effOriginStage, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget, FSharpRef<FSharpMap<string, int>> tokenNext, FSharpRef<FSharpMap<string, int>> tokenSpecNext, FSharpRef<FSharpMap<string, bool>> unlatchAuth, FSharpRef<FSharpMap<string, int[]>> nextCallPhases, FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec, FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec, FSharpRef<FSharpMap<string, byte[]>> nextCallSenseFlags, FSharpRef<FSharpMap<string, int[]>> nextCallSenseTonMs, FSharpRef<FSharpMap<string, int[]>> nextCallSenseExecPrev, FSharpRef<FSharpMap<string, byte>> nextWorkSenseFlags, FSharpRef<FSharpMap<string, int>> nextWorkSenseTonMs, FSharpRef<FSharpMap<string, int>> nextWorkSenseExecPrev, FSharpRef<FSharpMap<string, Phase>> midPhase, FSharpRef<FSharpMap<string, int>> midElapsed, FSharpRef<FSharpMap<string, bool>> midInitFin, FSharpRef<FSharpMap<string, int>> midExec, FSharpRef<FSharpMap<string, bool>> midHs03, FSharpRef<FSharpSet<string>> acceptedStarts, FSharpRef<FSharpSet<string>> completedThisScan, FSharpRef<FSharpSet<string>> skippedThisScan, FSharpMap<string, int> eligScanNow, bool anyHs03Now) {
        this.observer = observer;
        this.ControlIr = controlIr;
        this.state = state;
        this.latchResumes = latchResumes;
        this.snap = snap;
        this.index = index;
        this.workOrder = workOrder;
        this.worksById = worksById;
        this.globalGate = globalGate;
        this.effOriginStage = effOriginStage;
        this.guardEnv = guardEnv;
        this.finishOf = finishOf;
        this.workTf = workTf;
        this.pendingEdgeTf = pendingEdgeTf;
        this.observationOrdinal = observationOrdinal;
        this.resolvedCallsByWork = resolvedCallsByWork;
        this.incomingCallSitesByTarget = incomingCallSitesByTarget;
        this.tokenNext = tokenNext;
        this.tokenSpecNext = tokenSpecNext;
        this.unlatchAuth = unlatchAuth;
        this.nextCallPhases = nextCallPhases;
        this.nextCallTgtExec = nextCallTgtExec;
        this.nextCallCmdExec = nextCallCmdExec;
        this.nextCallSenseFlags = nextCallSenseFlags;
        this.nextCallSenseTonMs = nextCallSenseTonMs;
        this.nextCallSenseExecPrev = nextCallSenseExecPrev;
        this.nextWorkSenseFlags = nextWorkSenseFlags;
        this.nextWorkSenseTonMs = nextWorkSenseTonMs;
        this.nextWorkSenseExecPrev = nextWorkSenseExecPrev;
        this.midPhase = midPhase;
        this.midElapsed = midElapsed;
        this.midInitFin = midInitFin;
        this.midExec = midExec;
        this.midHs03 = midHs03;
        this.acceptedStarts = acceptedStarts;
        this.completedThisScan = completedThisScan;
        this.skippedThisScan = skippedThisScan;
        this.eligScanNow = eligScanNow;
        this.anyHs03Now = anyHs03Now;
      }

      /// <summary>
      /// The work's state after this scan's steps: the mid-scan phase, elapsed time and exec id,
      /// the next token and call records where the scan wrote them, else the scan-start state.
      /// </summary>
      public override Tuple<string, WorkRuntimeState> Invoke(string wid) {
        // Throws KeyNotFoundException when wid is absent from the snapshot. Every other lookup
        // uses TryFind and falls back to the snapshot value.
        WorkRuntimeState s = snap[wid];
        FSharpOption<Phase> phaseOpt = MapModule.TryFind(wid, midPhase.contents);
        // An F# None option is null at run time, so the null checks in this method are the
        // Some/None tests.
        Phase phase = phaseOpt != null ? phaseOpt.Value : s.phaseValue;
        FSharpOption<int> elapsed = MapModule.TryFind(wid, midElapsed.contents);
        FSharpOption<int> exec = MapModule.TryFind(wid, midExec.contents);
        FSharpOption<int> token = MapModule.TryFind(wid, tokenNext.contents);
        FSharpOption<int> spec = MapModule.TryFind(wid, tokenSpecNext.contents);
        FSharpOption<int> elig = MapModule.TryFind(wid, eligScanNow);
        FSharpOption<int[]> cp = MapModule.TryFind(wid, nextCallPhases.contents);
        FSharpOption<int[]> te = MapModule.TryFind(wid, nextCallTgtExec.contents);
        FSharpOption<int[]> ce = MapModule.TryFind(wid, nextCallCmdExec.contents);
        // The execution id and the previous execution id move together. With snapshot exec 4 and
        // prev 3, a mid-scan exec of 5 gives exec 5 and prev 4. With no mid-scan exec, exec stays
        // 4 and prev stays 3. A mid-scan exec equal to 4 also keeps prev at 3.
        int execId = exec != null ? exec.Value : s.execIdValue;
        // The latch memory flag is always copied from the snapshot, and the going flag is derived
        // from the chosen phase rather than stored. Call phase and call exec arrays are taken as a
        // whole from the next-value maps when present, not merged element by element.
        return Tuple.Create(wid, WithScanFields(s, phase, elapsed != null ? elapsed.Value : s.elapsedMsValue, execId, execId != s.execIdValue ? s.execIdValue : s.prevExecIdValue, token != null ? token.Value : s.tokenRootIdValue, spec != null ? spec.Value : s.tokenSpecIdValue, s.latchMemFlag, phase.IsGoing, elig != null ? elig.Value : s.eligibleSinceScanValue, cp != null ? cp.Value : s.callPhasesValues, te != null ? te.Value : s.callTargetExecIdValues, ce != null ? ce.Value : s.callCommandExecIdValues));
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class EndpointTokenSelector3 : FSharpFunc<EndpointItem, int> {
      public FSharpMap<string, WorkRuntimeState> snap;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointTokenSelector3(FSharpMap<string, WorkRuntimeState> snap) {
        this.snap = snap;
      }
      public override int Invoke(EndpointItem s) {
        return snap[s.Ref].execIdValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class RootPositivityTest : FSharpFunc<int, bool> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RootPositivityTest() {
      }
      /// <summary>
      /// Zero and negative roots count as absent, so only strictly positive values pass.
      /// </summary>
      public override bool Invoke(int root) {
        return root > 0;
      }
      internal static readonly RuntimeEngine.RootPositivityTest Default = new RuntimeEngine.RootPositivityTest();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class EndpointTokenProjection : FSharpFunc<EndpointItem, int> {
      public FSharpMap<string, WorkRuntimeState> snap;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointTokenProjection(FSharpMap<string, WorkRuntimeState> snap) {
        this.snap = snap;
      }
        public override int Invoke(global::Melronor.Core.EndpointItem s)
        {
            return snap[s.Ref].tokenRootIdValue;
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class RootPositivityCheck : FSharpFunc<int, bool> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RootPositivityCheck() {
      }
      public override bool Invoke(int root) {
        return root > 0;
      }
      internal static readonly RuntimeEngine.RootPositivityCheck Default = new RuntimeEngine.RootPositivityCheck();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class MidTokenRootSelector : FSharpFunc<EndpointItem, int> {
      public FSharpRef<FSharpMap<string, int>> midTokenRoot;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal MidTokenRootSelector(FSharpRef<FSharpMap<string, int>> midTokenRoot) {
        this.midTokenRoot = midTokenRoot;
      }
        /// <summary>The token root assigned to the endpoint's work earlier in this scan.</summary>
        public override int Invoke(global::Melronor.Core.EndpointItem s)
        {
            // The map indexer throws if no root has yet been assigned for this endpoint's work in
            // the cell.
            return midTokenRoot.contents[s.Ref];
        }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class EdgeRootPairing : FSharpFunc<IrEdgeGroup, Tuple<int, int>> {
      public FSharpMap<string, WorkRuntimeState> snap;
      public FSharpRef<FSharpMap<string, int>> midTokenRoot;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeRootPairing(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, int>> midTokenRoot) {
        this.snap = snap;
        this.midTokenRoot = midTokenRoot;
      }
      public override Tuple<int, int> Invoke(IrEdgeGroup ed) {
        // Root rvelteria reads the snapshot and the current contents of the shared midTokenRoot
        // cell, so the result depends on when in the scan this runs.
        return new Tuple<int, int>(ed.EdgeIndex, RuntimeEngine.EdgeTokenRoot(this.snap, this.midTokenRoot, ed));
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class EdgeIndexSelector : FSharpFunc<IrEdgeGroup, int> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeIndexSelector() {
      }
      public override int Invoke(IrEdgeGroup ed) {
        return ed.EdgeIndex;
      }
      internal static readonly RuntimeEngine.EdgeIndexSelector Default = new RuntimeEngine.EdgeIndexSelector();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkStateLabel : OptimizedClosures.FSharpFunc<string, bool, string> {
      public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkStateLabel(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
        this.nextWorks = nextWorks;
      }
      /// <summary>
      /// The bool argument is ignored, and the label comes from the phase tag of the work's current
      /// next state. Tag 1 gives "Going", tag 2 gives "Finish", and any other tag, including 0,
      /// gives "Ready".
      /// </summary>
      public override string Invoke(string wid, bool _arg26) {
        // The lookup reads the nextWorks cell at call time and throws if wid has no entry there
        // yet.
        switch (nextWorks.contents[wid].phaseValue.Tag) {
          case 1:
            return "Going";
          case 2:
            return "Finish";
          default:
            return "Ready";
        }
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkFlagReader : OptimizedClosures.FSharpFunc<string, bool, bool> {
      public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkFlagReader(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
        this.nextWorks = nextWorks;
      }
      /// <summary>
      /// As with the other readers over nextWorks, the bool argument is ignored and the value comes
      /// from the cell's contents when the call is made.
      /// </summary>
      public override bool Invoke(string wid, bool _arg27) {
        return nextWorks.contents[wid].outputIntentFlag;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkCounterReader : OptimizedClosures.FSharpFunc<string, bool, int> {
      public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkCounterReader(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
        this.nextWorks = nextWorks;
      }
      public override int Invoke(string wid, bool _arg28) {
        // Returns the token root id from the next state, not from the scan-start snapshot.
        return nextWorks.contents[wid].tokenRootIdValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkDurationReader : OptimizedClosures.FSharpFunc<string, bool, int> {
      public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkDurationReader(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
        this.nextWorks = nextWorks;
      }
      public override int Invoke(string wid, bool _arg29) {
        // Returns the elapsed milliseconds stored in the next state for this work.
        return nextWorks.contents[wid].elapsedMsValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkTokenReader : OptimizedClosures.FSharpFunc<string, bool, int> {
      public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkTokenReader(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
        this.nextWorks = nextWorks;
      }
      public override int Invoke(string wid, bool _arg30) {
        // Despite the reader's name, this returns the execution id, not the token root id.
        return nextWorks.contents[wid].execIdValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkUnlatchReader : OptimizedClosures.FSharpFunc<string, bool, bool> {
      public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkUnlatchReader(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
        this.nextWorks = nextWorks;
      }
      public override bool Invoke(string wid, bool _arg31) {
        // Returns the pulse-expired flag of the next state.
        return nextWorks.contents[wid].pulseExpiredFlag;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkLatchReader : OptimizedClosures.FSharpFunc<string, bool, bool> {
      public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkLatchReader(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
        this.nextWorks = nextWorks;
      }
      public override bool Invoke(string wid, bool _arg32) {
        // Returns the tail-active flag of the next state.
        return nextWorks.contents[wid].tailActiveFlag;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkTimingReader : OptimizedClosures.FSharpFunc<string, bool, double> {
      public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkTimingReader(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
        this.nextWorks = nextWorks;
      }
      public override double Invoke(string wid, bool _arg33) {
        // Returns the committed quantity of the next state as a double.
        return nextWorks.contents[wid].qCommittedValue;
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class EdgeIndexSelectorAlt : FSharpFunc<IrEdgeGroup, int> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EdgeIndexSelectorAlt() {
      }
      public override int Invoke(IrEdgeGroup ed) {
        return ed.EdgeIndex;
      }
      internal static readonly RuntimeEngine.EdgeIndexSelectorAlt Default = new RuntimeEngine.EdgeIndexSelectorAlt();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkCounterSelector : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, int> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkCounterSelector() {
      }
      /// <summary>
      /// The map key is ignored, and the token root id is taken from the state value.
      /// </summary>
      public override int Invoke(string _arg34, WorkRuntimeState w) {
        return w.tokenRootIdValue;
      }
      internal static readonly RuntimeEngine.WorkCounterSelector Default = new RuntimeEngine.WorkCounterSelector();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class RootPositivityProbe : FSharpFunc<int, bool> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RootPositivityProbe() {
      }
      /// <summary>
      /// Filters out root ids that are zero or negative, keeping only strictly positive ones.
      /// </summary>
      public override bool Invoke(int r) {
        return r > 0;
      }
      internal static readonly RuntimeEngine.RootPositivityProbe Default = new RuntimeEngine.RootPositivityProbe();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkCounterPairSelector : FSharpFunc<Tuple<string, WorkRuntimeState>, int> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkCounterPairSelector() {
      }
      /// <summary>
      /// Same projection as WorkCounterSelector, but takes a key-state tuple instead of two curried
      /// arguments.
      /// </summary>
      public override int Invoke(Tuple<string, WorkRuntimeState> tupledArg) {
        WorkRuntimeState workState = tupledArg.Item2;
        return workState.tokenRootIdValue;
      }
      internal static readonly RuntimeEngine.WorkCounterPairSelector Default = new RuntimeEngine.WorkCounterPairSelector();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class DescendantRootLister : FSharpFunc<int, FSharpList<int>> {
      public FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DescendantRootLister(FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots) {
        this.mergedSubRoots = mergedSubRoots;
      }
      /// <summary>
      /// The result always starts with r itself, followed by whatever descendantRoots finds under r
      /// in the current contents of the merged sub-root cell. A root with no recorded children
      /// yields the one-element list [r], assuming descendantRoots returns an empty list in that
      /// case.
      /// </summary>
      public override FSharpList<int> Invoke(int r) {
        return FSharpList<int>.Cons(r, RuntimeEngine.descendantRoots(mergedSubRoots.contents, r));
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class ReachableRootTest : OptimizedClosures.FSharpFunc<int, FSharpList<int>, bool> {
      public FSharpSet<int> reachable;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ReachableRootTest(FSharpSet<int> reachable) {
        this.reachable = reachable;
      }
      /// <summary>
      /// The list argument is ignored, and only whether the key k is in the captured set decides
      /// the result. The set is immutable, so membership is fixed when the object is built.
      /// </summary>
      public override bool Invoke(int k, FSharpList<int> _arg36) {
        return SetModule.Contains<int>(k, this.reachable);
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class RootPositivityGate : FSharpFunc<int, bool> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal RootPositivityGate() {
      }
      /// <summary>
      /// Same strictly-positive test as the other positivity closures: 0 gives false and 1 gives
      /// true.
      /// </summary>
      public override bool Invoke(int r) {
        return r > 0;
      }
      internal static readonly RuntimeEngine.RootPositivityGate Default = new RuntimeEngine.RootPositivityGate();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class WorkCounterPairSelectorAlt : FSharpFunc<Tuple<string, WorkRuntimeState>, int> {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal WorkCounterPairSelectorAlt() {
      }
      /// <summary>
      /// Same tuple projection as WorkCounterPairSelector, returning the token root id of the
      /// state.
      /// </summary>
      public override int Invoke(Tuple<string, WorkRuntimeState> tupledArg) {
        WorkRuntimeState workState = tupledArg.Item2;
        return workState.tokenRootIdValue;
      }
      internal static readonly RuntimeEngine.WorkCounterPairSelectorAlt Default = new RuntimeEngine.WorkCounterPairSelectorAlt();
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed class BatchRootLister : FSharpFunc<int, FSharpList<int>> {
      public FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BatchRootLister(FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots) {
        this.batchSubRoots = batchSubRoots;
      }
      /// <summary>
      /// Mirrors DescendantRootLister but walks the batch sub-root cell. It reads the cell's
      /// contents at call time, so roots added to the batch later in the scan are included.
      /// </summary>
      public override FSharpList<int> Invoke(int r) {
        return FSharpList<int>.Cons(r, RuntimeEngine.descendantRoots(batchSubRoots.contents, r));
      }
    }

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    internal sealed partial class ReachableRootTestAlt : OptimizedClosures.FSharpFunc<int, FSharpList<int>, bool> {
      /// <summary>
      /// Set of reachable root ids, captured when the object is built and not changed through this
      /// field.
      /// </summary>
      public FSharpSet<int> reachable;
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal ReachableRootTestAlt(FSharpSet<int> reachable) {
        this.reachable = reachable;
      }
    }
  }
}
