/*
 * Holds the F# function objects that one scan of a MILS session passes to list, map and set
 * operations. Each object captures a MilsSession, or a guard, previous state or ledger, and reads
 * the session's ledger, work states and lookup maps. Some objects decide which guard terms fail,
 * which calls are ready, done or running, and which works may proceed under their interlocks.
 * Others compare the state after a step with the state captured before it, so only changed works,
 * calls and edge indexes are reported. Most lookups use map indexers, so the ids passed in must
 * already be keys.
 */
namespace Melronor.Runtime;

using System;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class MilsEngine {
  internal sealed partial class GuardTermFilter : FSharpFunc<ScalarExpression, FSharpOption<MilsGuardTerm>> {
    /// <summary>
    /// Returns only the guard terms that do not pass. A term that evaluates to true gives None, and
    /// a term whose evaluation errors is kept with the flag set to true. Each kept term also
    /// carries the distinct names it references, paired with their values from the captured
    /// environment. Distinct runs before the lookup, so a name used twice in the term appears once.
    /// </summary>
    public override FSharpOption<MilsGuardTerm> Invoke(ScalarExpression term) {
      FSharpList<Tuple<string, ScalarValue>> references = ListModule.Map<string, Tuple<string, ScalarValue>>(new EnvironmentLookup(environment), ListModule.Distinct<string>(CollectReferencedNames(term)));
      // The language version from the session's IR is passed along, so the same term can evaluate
      // differently under different versions.
      FSharpResult<bool, TypedInputError> outcome = TypedInput.evaluateExecutionGuard(Session.ir.LanguageVersion, environment, term);
      if (outcome.IsError) {
        return FSharpOption<MilsGuardTerm>.Some(new MilsGuardTerm(term, references, true));
      }
      if (outcome.ResultValue) {
        return null;
      }
      return FSharpOption<MilsGuardTerm>.Some(new MilsGuardTerm(term, references, false));
    }
  }

  /// <summary>
  /// Maps a call to the session's observation string for it.
  /// </summary>
  internal sealed class CallObserver : FSharpFunc<MilsCall, string> {
    public MilsSession Session;

    internal CallObserver(MilsSession session) {
      Session = session;
    }

    public override string Invoke(MilsCall call) {
      return Session.observeOf(call);
    }
  }

  /// <summary>
  /// A two-argument closure that returns the session's curried guard, bound to the captured scan
  /// input. The guard takes a work, a bool and an optional expression string.
  /// </summary>
  internal sealed class GuardAtScan : OptimizedClosures.FSharpFunc<FSharpOption<IrWork>, ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>> {
    public MilsSession Session;
    public MilsScanInput input;

    internal GuardAtScan(MilsSession session, MilsScanInput input) {
      Session = session;
      this.input = input;
    }

    public override FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> Invoke(FSharpOption<IrWork> fbOpt, ScanState s) {
      return Session.guardAt(fbOpt, s, input);
    }
  }

  /// <summary>
  /// Advances the scan state by one gated step and returns no snapshot.
  /// </summary>
  internal sealed class ScanStepper : OptimizedClosures.FSharpFunc<MilsScanSettings, ScanState, FSharpSet<string>, FSharpSet<string>, Tuple<ScanState, FSharpOption<ScanSnapshot>>> {
    public MilsSession Session;
    public FSharpOption<FSharpMap<string, int>> latchResumes;
    public bool globalGate;

    internal ScanStepper(MilsSession session, FSharpOption<FSharpMap<string, int>> latchResumes, bool globalGate) {
      Session = session;
      this.latchResumes = latchResumes;
      this.globalGate = globalGate;
    }

    public override Tuple<ScanState, FSharpOption<ScanSnapshot>> Invoke(MilsScanSettings settings, ScanState curSt, FSharpSet<string> st, FSharpSet<string> ab) {
      // A missing latch-resume map becomes an empty map, so the step never sees None.
      ScanState next = RuntimeEngine.stepMilsScan1GatedWithLatchResumesStateOnly(settings, Session.ir, curSt, st, ab, Operators.DefaultArg<FSharpMap<string, int>>(latchResumes, MapModule.Empty<string, int>()), globalGate);
      return new Tuple<ScanState, FSharpOption<ScanSnapshot>>(next, null);
    }
  }

  /// <summary>
  /// Reports whether the call with this ledger id is done. The id must be a key in the ledger, or
  /// the indexer throws KeyNotFoundException.
  /// </summary>
  internal sealed class IsCallDoneById : FSharpFunc<string, bool> {
    public MilsSession Session;

    internal IsCallDoneById(MilsSession session) {
      Session = session;
    }

    public override bool Invoke(string id) {
      return Session.callDone(Session.ledger[id]);
    }
  }

  /// <summary>
  /// Decides whether a call may start in this scan. Its caller must be Going and not in the abort
  /// set, and its ledger entry must be neither terminal nor "Running". Every predecessor must also
  /// be done, and a call with no predecessors passes that last check because ForAll on an empty
  /// list is true.
  /// </summary>
  internal sealed class IsCallReady : FSharpFunc<MilsCall, bool> {
    public MilsSession Session;
    /// <summary>
    /// The abort set is held through a ref cell and read at each invocation, so aborts added after
    /// construction take effect immediately.
    /// </summary>
    public FSharpRef<FSharpSet<string>> aborts;

    internal IsCallReady(MilsSession session, FSharpRef<FSharpSet<string>> aborts) {
      Session = session;
      this.aborts = aborts;
    }

    public override bool Invoke(MilsCall call) {
      WorkRuntimeState caller = Session.state.works[call.callerName];
      MilsCallState entry = Session.ledger[call.identifier];
      // The cheaper phase and set checks come first, and the predecessor walk runs only when they
      // all hold.
      if (caller.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer)
          && !aborts.contents.Contains(call.callerName)
          && !Session.callTerminal(entry)
          && !string.Equals(entry.phaseName, "Running")) {
        return ListModule.ForAll<string>(new IsCallDoneById(Session), call.predecessorList);
      }
      return false;
    }
  }

  /// <summary>
  /// Projects a call to its identifier. A single shared instance is kept because the closure
  /// captures nothing.
  /// </summary>
  internal sealed class CallIdSelector2 : FSharpFunc<MilsCall, string> {
    internal static readonly CallIdSelector2 Instance = new CallIdSelector2();

    internal CallIdSelector2() {
    }

    public override string Invoke(MilsCall call) {
      return call.identifier;
    }
  }

  /// <summary>
  /// Builds a key for a call: the scan it became eligible since, the target work's Uid, the target
  /// name, then the arbitration id. System.Tuple compares element by element. For example, two
  /// calls both eligible since scan 3 are ordered by Uid, and equal Uids fall through to the names.
  /// </summary>
  internal sealed class CallSortKeySelector : FSharpFunc<MilsCall, Tuple<int, string, string, string>> {
    public MilsSession Session;

    internal CallSortKeySelector(MilsSession session) {
      Session = session;
    }

    public override Tuple<int, string, string, string> Invoke(MilsCall call) {
      return new Tuple<int, string, string, string>(Session.eligibleSince[call.identifier], Session.byId[call.targetName].Uid, call.targetName, call.arbitrationId);
    }
  }

  /// <summary>
  /// Checks one (work, interlock) pair by calling the guard with that work, true, and the interlock
  /// expression.
  /// </summary>
  internal sealed class InterlockGuardTuple : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool> {
    public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;

    internal InterlockGuardTuple(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard) {
      this.guard = guard;
    }

    public override bool Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg) {
      IrWork work = tupledArg.Item1;
      IrInterlockSpec ilk = tupledArg.Item2;
      // InvokeFast supplies all three curried arguments in one call instead of applying them one
      // at a time.
      return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, work, true, FSharpOption<string>.Some(ilk.Expr));
    }
  }

  /// <summary>
  /// Checks an interlock against a fixed parent work rather than the work paired with it.
  /// </summary>
  internal sealed class InterlockGuardWithParent : FSharpFunc<IrInterlockSpec, bool> {
    public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;
    public IrWork parent;

    internal InterlockGuardWithParent(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard, IrWork parent) {
      this.guard = guard;
      this.parent = parent;
    }

    public override bool Invoke(IrInterlockSpec ilk) {
      return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, parent, true, FSharpOption<string>.Some(ilk.Expr));
    }
  }

  /// <summary>
  /// Checks one (work, interlock) pair the same way: guard(work, true, Some interlock expression).
  /// </summary>
  internal sealed class InterlockTupleGuard : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool> {
    public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;

    internal InterlockTupleGuard(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard) {
      this.guard = guard;
    }

    public override bool Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg) {
      IrWork work = tupledArg.Item1;
      IrInterlockSpec ilk = tupledArg.Item2;
      return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, work, true, FSharpOption<string>.Some(ilk.Expr));
    }
  }

  /// <summary>
  /// Reports whether a call is done, looking up its ledger entry by the call's identifier.
  /// </summary>
  internal sealed class IsCallDone : FSharpFunc<MilsCall, bool> {
    public MilsSession Session;

    internal IsCallDone(MilsSession session) {
      Session = session;
    }

    public override bool Invoke(MilsCall call) {
      return Session.callDone(Session.ledger[call.identifier]);
    }
  }

  /// <summary>
  /// Selects works that are not waiting on calls. A work with no entry in callGroups is always
  /// selected. A work with calls is selected only while it is Going and every call in its group is
  /// done.
  /// </summary>
  internal sealed class PendingWorkSelector : FSharpFunc<IrWork, FSharpOption<string>> {
    public MilsSession Session;

    internal PendingWorkSelector(MilsSession session) {
      Session = session;
    }

    public override FSharpOption<string> Invoke(IrWork work) {
      FSharpOption<FSharpList<MilsCall>> calls = MapModule.TryFind<string, FSharpList<MilsCall>>(work.Id, Session.callGroups);
      if (calls == null) {
        return FSharpOption<string>.Some(work.Id);
      }
      // The phase is read only when a group exists, so a work without calls is selected in any
      // phase.
      Phase phase = Session.state.works[work.Id].phaseValue;
      if (phase.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer) && ListModule.ForAll<MilsCall>(new IsCallDone(Session), calls.Value)) {
        return FSharpOption<string>.Some(work.Id);
      }
      return null;
    }
  }

  /// <summary>
  /// A call counts as running only when its ledger phase name is exactly "Running".
  /// </summary>
  internal sealed class IsCallRunning : FSharpFunc<MilsCall, bool> {
    public MilsSession Session;

    internal IsCallRunning(MilsSession session) {
      Session = session;
    }

    public override bool Invoke(MilsCall call) {
      return string.Equals(Session.ledger[call.identifier].phaseName, "Running");
    }
  }

  /// <summary>
  /// Returns the first call in list order that satisfies the predicate, or None.
  /// </summary>
  internal sealed class FirstMatchingCall2 : FSharpFunc<FSharpList<MilsCall>, FSharpOption<MilsCall>> {
    public FSharpFunc<MilsCall, bool> predicate;

    internal FirstMatchingCall2(FSharpFunc<MilsCall, bool> predicate) {
      this.predicate = predicate;
    }

    public override FSharpOption<MilsCall> Invoke(FSharpList<MilsCall> list) {
      return ListModule.TryFind<MilsCall>(predicate, list);
    }
  }

  /// <summary>
  /// Checks one (work, interlock) pair: guard(work, true, Some interlock expression).
  /// </summary>
  internal sealed class InterlockTupleCheck : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool> {
    public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;

    internal InterlockTupleCheck(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard) {
      this.guard = guard;
    }

    public override bool Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg) {
      IrWork work = tupledArg.Item1;
      IrInterlockSpec ilk = tupledArg.Item2;
      return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, work, true, FSharpOption<string>.Some(ilk.Expr));
    }
  }

  /// <summary>
  /// Checks an interlock against the captured parent work.
  /// </summary>
  internal sealed class InterlockParentCheck2 : FSharpFunc<IrInterlockSpec, bool> {
    public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;
    public IrWork parent;

    internal InterlockParentCheck2(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard, IrWork parent) {
      this.guard = guard;
      this.parent = parent;
    }

    public override bool Invoke(IrInterlockSpec ilk) {
      return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, parent, true, FSharpOption<string>.Some(ilk.Expr));
    }
  }

  /// <summary>
  /// Selects a work when its guards hold and its mode allows it.
  /// </summary>
  internal sealed class WorkReadyFilter : FSharpFunc<IrWork, FSharpOption<string>> {
    public MilsSession Session;
    public MilsScanInput input;
    public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard;

    internal WorkReadyFilter(MilsSession session, MilsScanInput input, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guard) {
      Session = session;
      this.input = input;
      this.guard = guard;
    }

    /// <summary>
    /// Guards matter only when some call targeting this work is running. That call's caller must
    /// then pass its own while expression, its effective interlocks, the call's while condition and
    /// the call's interlocks.
    /// </summary>
    public override FSharpOption<string> Invoke(IrWork work) {
      FSharpOption<FSharpList<MilsCall>> calls = MapModule.TryFind<string, FSharpList<MilsCall>>(work.Id, Session.callsByTarget);
      FSharpFunc<FSharpList<MilsCall>, FSharpOption<MilsCall>> findRunning = new FirstMatchingCall2(new IsCallRunning(Session));
      // A work absent from callsByTarget is treated the same as one with no running call.
      FSharpOption<MilsCall> running = calls == null ? null : findRunning.Invoke(calls.Value);

      bool guardsOk;
      if (running == null) {
        guardsOk = true;
      } else {
        MilsCall call = running.Value;
        IrWork caller = Session.byId[call.callerName];
        // Both interlock results are computed before the && chain, so every interlock guard runs
        // even when a while check later fails.
        bool workInterlocksOk = ListModule.ForAll<Tuple<IrWork, IrInterlockSpec>>(new InterlockTupleCheck(guard), Session.effectiveInterlocksByWorkId[caller.Id]);
        bool callInterlocksOk = ListModule.ForAll<IrInterlockSpec>(new InterlockParentCheck2(guard, caller), call.interlockList);
        guardsOk = FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, caller, true, caller.WhileExpr)
          && workInterlocksOk
          && FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guard, caller, true, call.whileCondition)
          && callInterlocksOk;
      }

      bool permitted;
      // With no mode filter, every work is permitted. With a running call, the filter judges the
      // caller's name rather than the target work's id.
      FSharpOption<FSharpFunc<string, bool>> mode = input.modePermitted;
      if (mode == null) {
        permitted = true;
      } else if (running != null) {
        permitted = mode.Value.Invoke(running.Value.callerName);
      } else {
        permitted = mode.Value.Invoke(work.Id);
      }

      if (guardsOk && permitted) {
        return FSharpOption<string>.Some(work.Id);
      }
      return null;
    }
  }

  /// <summary>
  /// Reports a work's view when its phase or exec id changed since the previous state, or when
  /// elapsed-time sampling is due. The id must exist in the previous state's works.
  /// </summary>
  internal sealed class WorkStateChanged : FSharpFunc<Tuple<string, WorkRuntimeState>, FSharpOption<MilsWorkState>> {
    public MilsSession Session;
    public ScanState previousState;

    internal WorkStateChanged(MilsSession session, ScanState previousState) {
      Session = session;
      this.previousState = previousState;
    }

    public override FSharpOption<MilsWorkState> Invoke(Tuple<string, WorkRuntimeState> tupledArg) {
      string id = tupledArg.Item1;
      WorkRuntimeState current = tupledArg.Item2;
      WorkRuntimeState previous = previousState.works[id];

      bool elapsedDue;
      FSharpOption<int> every = Session.sampleEveryScans;
      if (every == null) {
        elapsedDue = false;
      } else {
        int period = every.Value;
        // With a period of 5, sampling is due on scans 5, 10, 15 and so on. It is due only for a
        // Going work whose elapsed time differs from the value last published for it.
        elapsedDue = Session.scans % period == 0
          && current.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer)
          && !(current.elapsedMsValue == Session.publishedElapsed[id]);
      }

      if (!current.phaseValue.Equals(previous.phaseValue, LanguagePrimitives.GenericEqualityComparer) || current.execIdValue != previous.execIdValue || elapsedDue) {
        return FSharpOption<MilsWorkState>.Some(Session.workView(id, current));
      }
      return null;
    }
  }

  /// <summary>
  /// Returns a call's ledger entry when it differs structurally from the previous ledger's entry.
  /// The id must already be a key in the previous ledger.
  /// </summary>
  internal sealed class CallStateChanged : FSharpFunc<Tuple<string, MilsCallState>, FSharpOption<MilsCallState>> {
    public FSharpMap<string, MilsCallState> previousLedger;

    internal CallStateChanged(FSharpMap<string, MilsCallState> previousLedger) {
      this.previousLedger = previousLedger;
    }

    public override FSharpOption<MilsCallState> Invoke(Tuple<string, MilsCallState> tupledArg) {
      string id = tupledArg.Item1;
      MilsCallState current = tupledArg.Item2;
      MilsCallState previous = previousLedger[id];
      if (!current.Equals(previous, LanguagePrimitives.GenericEqualityComparer)) {
        return FSharpOption<MilsCallState>.Some(current);
      }
      return null;
    }
  }

  /// <summary>
  /// Returns an edge index whose consumed list changed. An index absent from the previous map
  /// counts as changed, because None never equals Some.
  /// </summary>
  internal sealed class ChangedIndexSelector : FSharpFunc<Tuple<int, FSharpList<int>>, FSharpOption<int>> {
    public ScanState previousState;

    internal ChangedIndexSelector(ScanState previousState) {
      this.previousState = previousState;
    }

    public override FSharpOption<int> Invoke(Tuple<int, FSharpList<int>> tupledArg) {
      int index = tupledArg.Item1;
      FSharpList<int> consumed = tupledArg.Item2;
      FSharpOption<FSharpList<int>> previous = MapModule.TryFind<int, FSharpList<int>>(index, previousState.edgeConsumed);
      FSharpOption<FSharpList<int>> current = FSharpOption<FSharpList<int>>.Some(consumed);
      // Comparing the two options structurally covers both cases: previous Some [1; 2] against
      // current [1; 2] gives None, while previous None gives Some index.
      if (!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<FSharpList<int>>>(previous, current)) {
        return FSharpOption<int>.Some(index);
      }
      return null;
    }
  }

  /// <summary>
  /// Treats a work as active when it is Going or its tail-active flag is set. The key argument is
  /// ignored.
  /// </summary>
  internal sealed class WorkActiveOrFlagged : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool> {
    internal static readonly WorkActiveOrFlagged Instance = new WorkActiveOrFlagged();

    internal WorkActiveOrFlagged() {
    }

    public override bool Invoke(string unusedId, WorkRuntimeState work) {
      if (work.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer)) {
        return true;
      }
      return work.tailActiveFlag;
    }
  }

  /// <summary>
  /// True when a work's elapsed time differs from the same id's value in the previous state. That
  /// id must exist there.
  /// </summary>
  internal sealed class ElapsedChanged : OptimizedClosures.FSharpFunc<string, WorkRuntimeState, bool> {
    public ScanState previousState;

    internal ElapsedChanged(ScanState previousState) {
      this.previousState = previousState;
    }

    public override bool Invoke(string id, WorkRuntimeState work) {
      return !(work.elapsedMsValue == previousState.works[id].elapsedMsValue);
    }
  }

  /// <summary>
  /// An endpoint counts as registered when its Ref is a key in the session's work states.
  /// </summary>
  internal sealed class EndpointRegistered : FSharpFunc<EndpointItem, bool> {
    public MilsSession Session;

    internal EndpointRegistered(MilsSession session) {
      Session = session;
    }

    public override bool Invoke(EndpointItem s) {
      return Session.state.works.ContainsKey(s.Ref);
    }
  }

  /// <summary>
  /// Matches endpoints whose Ref equals the captured id, using ordinal comparison.
  /// </summary>
  internal sealed class EndpointRefMatches : FSharpFunc<EndpointItem, bool> {
    public string id;

    internal EndpointRefMatches(string id) {
      this.id = id;
    }

    public override bool Invoke(EndpointItem s) {
      return string.Equals(s.Ref, id);
    }
  }
}
