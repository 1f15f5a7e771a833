using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class MilsEngine
  {
    /// <summary>
    /// One MILS run held between scans: the prepared IR, the call ledger, the scan state and the
    /// recorded frames. Each Step advances the run by one scan with the inputs given for it.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class MilsSession
    {
      internal ControlProjectIr ir;
      internal FSharpMap<string, int> ownDurations;
      internal FSharpList<MilsCall> calls;
      internal FSharpMap<string, string> observeTargets;
      internal FSharpList<string> entryWorks;
      internal FSharpSet<string> activeScope;
      internal FSharpOption<int> sampleEveryScans;
      internal MilsFrameRetention retention;
      internal FSharpMap<string, IrWork> byId;
      internal FSharpMap<string, FSharpList<MilsCall>> callGroups;
      internal FSharpMap<string, FSharpList<MilsCall>> callsByTarget;
      internal FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId;
      internal FSharpMap<string, string> observeByCallId;
      internal FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindings;
      internal MilsTokenContext tokCtx;
      internal Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>> compiled;
      internal FSharpList<IrEdgeGroup> scopedEdges;
      internal FSharpSet<string> terminals;
      internal ScanState state;
      internal FSharpMap<string, MilsCallState> ledger;
      internal int scans;
      internal List<MilsFrame> frames;
      internal Dictionary<string, int> publishedElapsed;
      internal Dictionary<string, int> eligibleSince;
      internal ScalarValue boolTrue;
      internal ScalarValue boolFalse;
      internal IrWork[] worksArr;
      internal IrScopedVariable[] varsArr;
      internal IrScopedObserve[] allObservesArr;
      internal Tuple<string, string>[] observeAliasPairs;
      internal FSharpMap<string, ScalarValue> cachedEnv;
      internal FSharpOption<FSharpMap<string, WorkRuntimeState>> cachedWorksRef;
      internal HashSet<string> cachedFinishIds;

      public MilsSession(ControlProjectIr ir, FSharpMap<string, int> ownDurations, FSharpList<MilsCall> calls, FSharpMap<string, string> observeTargets, FSharpList<string> entryWorks, FSharpSet<string> activeScope, FSharpOption<int> sampleEveryScans, MilsFrameRetention retention)
      {
        this.ir = ir;
        this.ownDurations = ownDurations;
        this.calls = calls;
        this.observeTargets = observeTargets;
        this.entryWorks = entryWorks;
        this.activeScope = activeScope;
        this.sampleEveryScans = sampleEveryScans;
        this.retention = retention;
        this.byId = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdMapper2.Instance, ir.Works));
        // Calls are grouped once by the work that issues them and once by the work they start.
        this.callGroups = MapModule.OfList<string, FSharpList<MilsCall>>(ListModule.GroupBy<MilsCall, string>(CallSourceIdSelector.Instance, calls));
        this.callsByTarget = MapModule.OfList<string, FSharpList<MilsCall>>(ListModule.GroupBy<MilsCall, string>(CallSinkIdSelector.Instance, calls));
        this.effectiveInterlocksByWorkId = MapModule.OfList<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>(ListModule.Map<IrWork, Tuple<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>>(new WorkInterlockPairMapper { @this = this }, ir.Works));
        this.observeByCallId = MapModule.OfList<string, string>(ListModule.Map<MilsCall, Tuple<string, string>>(new CallObserveWorkPairMapper { @this = this }, calls));
        this.bindings = bindingsForMils(ir);
        this.tokCtx = buildTokenContext(ir);
        this.compiled = new Dictionary<string, FSharpResult<ScalarExpression, TypedInputError>>(StringComparer.Ordinal);
        this.scopedEdges = ListModule.Filter<IrEdgeGroup>(new ScopedEdgeFilter(activeScope), ir.Edges);
        // Terminal works are the scoped works reachable from an entry that feed no further
        // non-exit target; the run has reached its end when all of them are finished.
        FSharpSet<string> feeding = new FSharpSet<string>(ListModule.Collect<IrEdgeGroup, string>(SourceRefListMapper.Instance, ListModule.Filter<IrEdgeGroup>(HasNonExitTargetPredicate.Instance, this.scopedEdges)));
        this.terminals = SetModule.Intersect<string>(activeScope, CollectReachableWorks(this, SetModule.Empty<string>(), entryWorks)) - feeding;
        this.state = RuntimeEngine.initScanStateWithOriginBoot(ir, MapModule.Empty<string, int>(), false);
        this.ledger = MapModule.OfList<string, MilsCallState>(ListModule.Map<MilsCall, Tuple<string, MilsCallState>>(UnissuedCallEntryMapper.Instance, calls));
        this.scans = 0;
        this.frames = new List<MilsFrame>();
        this.publishedElapsed = new Dictionary<string, int>(StringComparer.Ordinal);
        this.eligibleSince = new Dictionary<string, int>(StringComparer.Ordinal);
        this.boolTrue = ScalarValue.NewBooleanValue(true);
        this.boolFalse = ScalarValue.NewBooleanValue(false);
        this.worksArr = ListModule.ToArray<IrWork>(ir.Works);
        this.varsArr = ListModule.ToArray<IrScopedVariable>(preparedVariables(ir));
        this.allObservesArr = ListModule.ToArray<IrScopedObserve>(ir.Observes);
        this.observeAliasPairs = MapModule.ToArray<string, string>(observeTargets);
        this.cachedFinishIds = new HashSet<string>(StringComparer.Ordinal);
        this.cachedWorksRef = null;
        // The base environment: every work unfinished, observes and variables at their declared
        // defaults (unmeasured when none is declared).
        FSharpMap<string, ScalarValue> env = MapModule.Empty<string, ScalarValue>();
        foreach (IrWork work in this.worksArr)
        {
          env = env.Add(work.QualifiedId, this.boolFalse);
          this.publishedElapsed[work.Id] = 0;
        }
        foreach (IrScopedObserve observe in this.allObservesArr)
          env = env.Add(observe.QualifiedName, Operators.DefaultArg<ScalarValue>(observe.Field.DefaultValue, ScalarValue.UnmeasuredValue));
        foreach (IrScopedVariable variable in this.varsArr)
          env = env.Add(variable.QualifiedName, Operators.DefaultArg<ScalarValue>(variable.Field.DefaultValue, ScalarValue.UnmeasuredValue));
        this.cachedEnv = env;
      }

      public FSharpList<MilsCall> Calls => this.calls;

      public int Scans => this.scans;

      public ScanState State => this.state;

      /// <summary>
      /// The retained frames, copied so later scans do not change the returned list.
      /// </summary>
      public FSharpList<MilsFrame> Frames => SeqModule.ToList<MilsFrame>(this.frames);

      public MilsFrame FullFrame(FSharpList<int> fired) => this.fullFrame(this.scans, fired);

      /// <summary>
      /// Evaluates one guard against the current state and the given inputs. No expression gives
      /// the fallback; an input that cannot be measured, or an arithmetic fault, comes back as
      /// Error with its message instead of being read as false.
      /// </summary>
      public FSharpResult<bool, string> TryGuard(MilsScanInput input, IrWork work, bool fallback, FSharpOption<string> expression)
      {
        try
        {
          return FSharpResult<bool, string>.NewOk(FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(this.guardFor(this.state, input), work, fallback, expression));
        }
        catch (GuardInputUnavailableException ex)
        {
          return FSharpResult<bool, string>.NewError(ex.Message);
        }
      }

      /// <summary>
      /// The conjuncts of a guard that do not hold now, each with the values it read. A missing
      /// expression or one that does not compile gives no terms.
      /// </summary>
      public FSharpList<MilsGuardTerm> GuardTerms(MilsScanInput input, IrWork work, FSharpOption<string> expression)
      {
        if (expression == null)
          return FSharpList<MilsGuardTerm>.Empty;
        FSharpResult<ScalarExpression, TypedInputError> ast = this.astFor(work, expression.Value);
        if (ast.IsError)
          return FSharpList<MilsGuardTerm>.Empty;
        FSharpMap<string, ScalarValue> environment = this.environmentFor(this.state, input);
        return ListModule.Choose<ScalarExpression, MilsGuardTerm>(new GuardTermFilter(this, environment), SplitConjuncts(ast.ResultValue));
      }

      /// <summary>
      /// Sets the elapsed time of a work, so a watchdog that watches it trips at the next scan.
      /// An unknown work id is ignored.
      /// </summary>
      public void ForceWatchdog(string workId, int elapsedMs)
      {
        FSharpOption<WorkRuntimeState> found = MapModule.TryFind<string, WorkRuntimeState>(workId, this.state.works);
        if (found == null)
          return;
        WorkRuntimeState w = found.Value;
        WorkRuntimeState forced = new WorkRuntimeState(w.phaseValue, w.initialFinishedFlag, elapsedMs, w.execIdValue, w.prevExecIdValue, w.prevPermitFlag, w.tokenRootIdValue, w.tokenSpecIdValue, w.latchMemFlag, w.everDrivenFlag, w.prevLatchPermitFlag, w.latchResumeRequiredFlag, w.blockGenValue, w.eligibleSinceScanValue, w.outputIntentFlag, w.qCommittedValue, w.senseFlagsValue, w.senseTonMsValue, w.senseExecPrevValue, w.callPhasesValues, w.callTargetExecIdValues, w.callCommandExecIdValues, w.callSenseFlagValues, w.callSenseTonMsValues, w.callSenseExecPrevValues, w.pulseEverOnFlag, w.pulseElapsedMsValue, w.pulseLockedOutFlag, w.pulseExpiredFlag, w.normalEverDrivenFlag, w.tailActiveFlag, w.tailElapsedMsValue);
        ScanState s = this.state;
        this.state = new ScanState(s.scanIndex, s.eligClock, s.timeMs, s.exitCount, s.nextTokenId, s.works.Add(workId, forced), s.edgeConsumed, s.mergedSubRoots, s.batchSubRoots, s.traceDroppedRoots, s.traceExitedRoots, s.traceScrappedRoots, s.tokenFields, s.workTokenFields, s.workTokenOwned, s.workWriteMask, s.forkWrites, s.heteroViolations, s.originBootStage);
      }

      /// <summary>
      /// Runs one scan. Calls whose caller is Going and whose predecessors are done are issued in
      /// the order they became eligible, one per target; the scan kernel then advances the works
      /// under the permissions worked out here, and the ledger is settled against the new state;
      /// a caller the kernel started issues its calls in the same scan.
      /// A guard input that cannot be measured stops the scan before anything changes and is
      /// reported as Blocked.
      /// </summary>
      public MilsStepOutcome Step(MilsScanInput input, FSharpOption<FSharpMap<string, int>> latchResumes = null)
      {
        ScanState previousState = this.state;
        FSharpMap<string, MilsCallState> previousLedger = this.ledger;
        Dictionary<string, int> previousEligible = new Dictionary<string, int>(this.eligibleSince, StringComparer.Ordinal);
        FSharpRef<FSharpSet<string>> aborts = new FSharpRef<FSharpSet<string>>(input.aborts);
        ScanState next;
        try
        {
          FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard = this.guardFor(previousState, input);
          // A running call whose caller is aborted is cancelled, and the abort reaches its target.
          foreach (MilsCall call in this.calls)
          {
            MilsCallState entry = this.ledger[call.identifier];
            if (aborts.contents.Contains(call.callerName) && string.Equals(entry.phaseName, "Running"))
            {
              this.ledger = this.ledger.Add(call.identifier, new MilsCallState(entry.callKey, entry.callerWork, entry.targetWork, "Cancelled", entry.callerExec, entry.targetExec));
              aborts.contents = aborts.contents.Add(call.targetName);
            }
          }
          FSharpList<MilsCall> ready = ListModule.Filter<MilsCall>(new IsCallReady(this, aborts), this.calls);
          FSharpSet<string> readyIds = new FSharpSet<string>(ListModule.Map<MilsCall, string>(CallIdSelector2.Instance, ready));
          // A call keeps the scan it became eligible in only while it stays eligible.
          foreach (string id in new List<string>(this.eligibleSince.Keys))
          {
            if (!readyIds.Contains(id))
              this.eligibleSince.Remove(id);
          }
          foreach (MilsCall call in ready)
          {
            if (!this.eligibleSince.ContainsKey(call.identifier))
              this.eligibleSince[call.identifier] = this.scans;
          }
          FSharpSet<string> starts = input.starts;
          HashSet<string> claimed = new HashSet<string>(StringComparer.Ordinal);
          Dictionary<string, MilsCallState> issuedFrom = new Dictionary<string, MilsCallState>(StringComparer.Ordinal);
          // Issues the ready calls, the longest eligible first; their callers' executions are those of callers.
          void Issue(FSharpList<MilsCall> readyCalls, ScanState callers)
          {
          foreach (MilsCall call in ListModule.SortBy<MilsCall, Tuple<int, string, string, string>>(new CallSortKeySelector(this), readyCalls))
          {
            IrWork caller = this.byId[call.callerName];
            string observeId = this.observeOf(call);
            WorkRuntimeState observed = previousState.works[observeId];
            MilsCallState entry = this.ledger[call.identifier];
            // A call that may reuse a completed target is done at once when its observed work
            // has already finished.
            if (call.reuseFlag && observed.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
            {
              this.ledger = this.ledger.Add(call.identifier, new MilsCallState(entry.callKey, entry.callerWork, entry.targetWork, "Bypassed", callers.works[call.callerName].execIdValue, observed.execIdValue));
              this.eligibleSince.Remove(call.identifier);
              continue;
            }
            // One call per target and scan, only onto a Ready target whose passive peers are idle
            // and not claimed this scan (ReservedTargetCheck).
            if (claimed.Contains(call.targetName) || !previousState.works[call.targetName].phaseValue.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer) || !callers.works[call.targetName].phaseValue.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer)
              || !RuntimeEngine.CallTargetPeersClear(this.ir, previousState.works, claimed, call.targetName))
              continue;
            bool permitted = FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, caller, true, caller.WhileExpr)
              && ListModule.ForAll<Tuple<IrWork, IrInterlockSpec>>(new InterlockGuardTuple(guard), this.effectiveInterlocksByWorkId[caller.Id])
              && FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, caller, true, call.whenCondition)
              && FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, caller, true, call.whileCondition)
              && ListModule.ForAll<IrInterlockSpec>(new InterlockGuardWithParent(guard, caller), call.interlockList);
            if (!permitted)
              continue;
            claimed.Add(call.targetName);
            starts = starts.Add(call.targetName);
            this.eligibleSince.Remove(call.identifier);
            issuedFrom[call.identifier] = entry;
            // The call succeeds when its observed work finishes in the execution that follows
            // the one it has now.
            this.ledger = this.ledger.Add(call.identifier, new MilsCallState(entry.callKey, entry.callerWork, entry.targetWork, "Running", callers.works[call.callerName].execIdValue, observed.execIdValue + 1));
          }
          }
          Issue(ready, previousState);
          // A target a call starts does not finish in its start scan: the kernel's call dispatch
          // comes after its start-scan finishes.
          FSharpSet<string> completionPermitted = new FSharpSet<string>(ListModule.Choose<IrWork, string>(new PendingWorkSelector(this), this.ir.Works)) - new FSharpSet<string>(claimed);
          // A running call with its own sensor input holds the work it observes until the sensor
          // reports, as the kernel's call sensors do (callHasSensorInput).
          foreach (MilsCall call in this.calls)
            if (string.Equals(this.ledger[call.identifier].phaseName, "Running") && ListModule.Exists(FuncConvert.FromFunc<IrCallSpec, bool>(cb => string.Equals(cb.TargetWorkId, call.targetName) && ClosedInitialGuard.callHasSensorInput(cb)
                && !Equals(ClosedInitialGuard.evaluateCallRawSensorSnapshotOverride(this.ir, cb), FSharpOption<bool>.Some(true))), this.byId[call.callerName].CallBindings))
              completionPermitted = completionPermitted.Remove(this.observeOf(call));
          FSharpSet<string> runnable = new FSharpSet<string>(ListModule.Choose<IrWork, string>(new WorkReadyFilter(this, input, guard), this.ir.Works));
          MilsScanSettings settings = new MilsScanSettings(guard, this.ownDurations, completionPermitted, runnable, runnable, input.resets);
          next = new ScanStepper(this, latchResumes, input.globalGate).Invoke(settings, previousState, starts, aborts.contents).Item1;
          this.ledger = AdvanceCallStates(this.calls, this.byId, this.observeByCallId, next, this.ledger, this.eligibleSince);
          // A caller the kernel started in this scan issues its calls in this scan, as the kernel's
          // call dispatch does after its starts: the scan runs again with their targets started,
          // down a chain of calls.
          while (true)
          {
            this.state = next;
            FSharpList<MilsCall> late = ListModule.Filter<MilsCall>(FuncConvert.FromFunc<MilsCall, bool>(c => next.works[c.callerName].execIdValue != previousState.works[c.callerName].execIdValue), ListModule.Filter<MilsCall>(new IsCallReady(this, aborts), this.calls));
            this.state = previousState;
            foreach (MilsCall call in late)
              this.eligibleSince[call.identifier] = this.scans;
            FSharpSet<string> issuedStarts = starts;
            Issue(late, next);
            if (starts.Equals(issuedStarts))
              break;
            settings = new MilsScanSettings(guard, this.ownDurations, completionPermitted - new FSharpSet<string>(claimed), runnable, runnable, input.resets);
            next = new ScanStepper(this, latchResumes, input.globalGate).Invoke(settings, previousState, starts, aborts.contents).Item1;
            this.ledger = AdvanceCallStates(this.calls, this.byId, this.observeByCallId, next, this.ledger, this.eligibleSince);
          }
          // A call whose target the scan did not start (a peer of it still Going) is issued again
          // once it can start, as the kernel's call dispatch waits for it.
          foreach (MilsCall call in this.calls)
            if (issuedFrom.TryGetValue(call.identifier, out MilsCallState was) && next.works[call.targetName].execIdValue == previousState.works[call.targetName].execIdValue)
              this.ledger = this.ledger.Add(call.identifier, was);
        }
        catch (GuardInputUnavailableException ex)
        {
          // Nothing of the refused scan is kept.
          this.ledger = previousLedger;
          this.eligibleSince = previousEligible;
          return new MilsStepOutcome(this.scans, FSharpOption<string>.Some(ex.Message), false, false, false, false, false, false, false, false, FSharpList<int>.Empty, false);
        }
        this.state = next;
        this.scans = this.scans + 1;
        FSharpList<MilsWorkState> changedWorks = ListModule.Choose<Tuple<string, WorkRuntimeState>, MilsWorkState>(new WorkStateChanged(this, previousState), MapModule.ToList<string, WorkRuntimeState>(next.works));
        FSharpList<MilsCallState> changedCalls = ListModule.Choose<Tuple<string, MilsCallState>, MilsCallState>(new CallStateChanged(previousLedger), MapModule.ToList<string, MilsCallState>(this.ledger));
        FSharpList<int> fired = ListModule.Choose<Tuple<int, FSharpList<int>>, int>(new ChangedIndexSelector(previousState), MapModule.ToList<int, FSharpList<int>>(next.edgeConsumed));
        foreach (MilsWorkState work in changedWorks)
          this.publishedElapsed[work.workKey] = work.elapsedMillis;
        bool stateTransition = !changedWorks.IsEmpty || !changedCalls.IsEmpty;
        if (stateTransition || !fired.IsEmpty)
        {
          this.frames.Add(new MilsFrame(this.scans, this.scans * this.ir.ScanPeriodMs, false, changedWorks, changedCalls, fired));
          this.trimFrames();
        }
        bool changed = stateTransition || !fired.IsEmpty || MapModule.Exists<string, WorkRuntimeState>(new ElapsedChanged(previousState), next.works);
        bool running = MapModule.Exists<string, WorkRuntimeState>(WorkActiveOrFlagged.Instance, next.works) || ListModule.Exists<MilsCall>(new IsCallRunning(this), this.calls);
        bool terminalFinished = !this.terminals.IsEmpty;
        foreach (string id in this.terminals)
        {
          if (!next.works[id].phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
            terminalFinished = false;
        }
        // An edge is pending when all its sources are known and finished and the kernel has not
        // consumed it for their current executions.
        bool pendingEdges = false;
        foreach (IrEdgeGroup edge in this.scopedEdges)
        {
          if (pendingEdges || !ListModule.ForAll<EndpointItem>(new EndpointRegistered(this), edge.Sources))
            continue;
          bool allFinished = true;
          FSharpList<int> execIds = FSharpList<int>.Empty;
          foreach (EndpointItem source in ListModule.Reverse<EndpointItem>(edge.Sources))
          {
            WorkRuntimeState w = next.works[source.Ref];
            allFinished = allFinished && w.phaseValue.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer);
            execIds = FSharpList<int>.Cons(w.execIdValue, execIds);
          }
          pendingEdges = allFinished && RuntimeEngine.isEdgeUnconsumed(next.edgeConsumed, edge.EdgeIndex, execIds);
        }
        return new MilsStepOutcome(this.scans, null, false, changed, running, terminalFinished, pendingEdges, false, false, stateTransition, fired, false);
      }
    }

    /// <summary>
    /// Builds the guard environment for one snapshot and input when the lazy value is first read.
    /// </summary>
    [Serializable]
    internal sealed class EnvironmentProvider : FSharpFunc<Unit, FSharpMap<string, ScalarValue>>
    {
      public MilsSession Session;
      public ScanState snapshot;
      public MilsScanInput input;

      internal EnvironmentProvider(MilsSession session, ScanState snapshot, MilsScanInput input)
      {
        this.Session = session;
        this.snapshot = snapshot;
        this.input = input;
      }

      public override FSharpMap<string, ScalarValue> Invoke(Unit unitVar) => Session.environmentFor(snapshot, input);
    }
  }
}
