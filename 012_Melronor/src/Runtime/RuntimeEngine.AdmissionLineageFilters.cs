/*
 * Provides small function objects, each an FSharpFunc subclass, that a runtime scan uses to filter
 * endpoints, read values from a snapshot of work states, test token-root lineage and apply curried
 * label functions one argument at a time. Most read the immutable snap map keyed by endpoint Ref,
 * or an FSharpRef cell whose contents are read fresh on every call, so a change made to the cell
 * between calls is seen by the next one. AdmissionFilter combines many of these inputs into one
 * yes/no decision per endpoint. It passes the edge check to DeferredEdgeCheck through
 * EvaluateOrDefault and leaves the final decision to IsWorkAdmissible. Several members index a map
 * with [], and the F# Map indexer throws KeyNotFoundException when the key is absent, so those
 * members expect the Ref to be present.
 */
namespace Melronor.Runtime {
  public static partial class RuntimeEngine
  {
    internal sealed partial class AdmissionFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      /// <summary>
      /// Stores every input for later Invoke calls. The FSharpRef arguments (workTf, pendingEdgeTf,
      /// observationOrdinal, startSig, tokenNext, admissionReserved) are cells shared with the
      /// caller, so updates made to them during the scan reach this filter. snap, worksById and the
      /// scalar arguments are fixed once the filter is built.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal AdmissionFilter(global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Core.FSharpFunc<ControlRuntimeDecision, global::Microsoft.FSharp.Core.Unit>> observer, global::Melronor.Ir.ControlProjectIr ir, ScanState state, global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap, RuntimeEngine.WorkIndex index, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.IrWork> worksById, bool globalGate, int effOriginStage, global::Melronor.Ir.GuardEnvironment guardEnv, global::Microsoft.FSharp.Core.FSharpFunc<string, bool> finishOf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> workTf, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>>> pendingEdgeTf, global::Microsoft.FSharp.Core.FSharpRef<int> observationOrdinal, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> startSig, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, int>> tokenNext, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<string>> admissionReserved, global::Melronor.Ir.IrEdgeGroup edgeGroup, bool srcReady, global::Microsoft.FSharp.Core.FSharpOption<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Melronor.Ir.ScalarValue>> candEdgeTfOpt) {
        this.observer = observer;
        this.ir = ir;
        this.state = state;
        this.snap = snap;
        this.index = index;
        this.worksById = worksById;
        this.globalGate = globalGate;
        this.effOriginStage = effOriginStage;
        this.guardEnv = guardEnv;
        this.finishOf = finishOf;
        this.workTf = workTf;
        this.pendingEdgeTf = pendingEdgeTf;
        this.observationOrdinal = observationOrdinal;
        this.startSig = startSig;
        this.tokenNext = tokenNext;
        this.admissionReserved = admissionReserved;
        this.edgeGroup = edgeGroup;
        this.srcReady = srcReady;
        this.candEdgeTfOpt = candEdgeTfOpt;
      }
      /// <summary>
      /// Decides per endpoint. Exit endpoints always pass. Endpoints whose Ref is missing from snap
      /// always fail. Every other endpoint must pass the phase, start-signal, reservation, token
      /// and call checks, and then IsWorkAdmissible.
      /// </summary>
      public override bool Invoke(global::Melronor.Core.EndpointItem endpoint) {
        global::Melronor.Core.EndpointRole role = endpoint.Role;
        global::Melronor.Core.EndpointRole exitRole = global::Melronor.Core.EndpointRole.ExitRole;
        // Exit endpoints return before any map lookup, so they need no snap, startSig or tokenNext
        // entry.
        if (role.Equals(exitRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
          return true;
        }
        // Only Refs present in snap go on, and the snap[...] indexing below depends on this check.
        // An absent Ref falls to the final else and yields false.
        if (global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string, WorkRuntimeState>(endpoint.Ref, snap)) {
          bool callsReady;
          global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> workOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Melronor.Ir.IrWork>(endpoint.Ref, worksById);
          global::Melronor.Core.Phase phase, readyPhase;
          // A null option is F# None. When no IrWork exists for the Ref there is nothing for a
          // deferred edge check to inspect, so callsReady is simply true.
          if (workOpt == null) {
            callsReady = true;
          }
          else {
            global::Melronor.Ir.IrWork work = workOpt.Value;
            bool startPending = false;
            // startPending stays false unless srcReady holds. Inside this branch,
            // startSig.contents is indexed, so a Ready work is expected to have a startSig entry.
            if (srcReady) {
              phase = snap[endpoint.Ref].phaseValue;
              readyPhase = global::Melronor.Core.Phase.Ready;
              if (phase.Equals(readyPhase, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
                startPending = !startSig.contents[endpoint.Ref];
              }
            }
            // A start signal is pending only when the source is ready, the work is in Ready phase
            // and its start flag is still false. That flag is handed to EvaluateOrDefault together with a
            // deferred edge check, so the edge check is built lazily rather than evaluated here.
            callsReady = RuntimeEngine.EvaluateOrDefault(startPending, new RuntimeEngine.DeferredEdgeCheck(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, edgeGroup, candEdgeTfOpt, work));
          }
          // Tokens constrain admission only for transfer edge groups. Every other kind of group
          // treats tokens as free.
          bool tokensFree;
          if (edgeGroup.IsTransfer) {
            // A positive tokenRootIdValue means the work already carries a root, so its tokens are
            // not free. Otherwise the tokenNext count for the Ref decides. For example, root 0
            // with tokenNext 0 gives true, root 0 with tokenNext 2 gives false, and root 3 gives
            // false whatever tokenNext holds.
            if (snap[endpoint.Ref].tokenRootIdValue <= 0) {
              tokensFree = tokenNext.contents[endpoint.Ref] <= 0;
            }
            else {
              tokensFree = false;
            }
          }
          else {
            tokensFree = true;
          }
          // phase is assigned above only inside the srcReady branch, so it must be read again here
          // before the unconditional Ready test.
          phase = snap[endpoint.Ref].phaseValue;
          readyPhase = global::Melronor.Core.Phase.Ready;
          // Every admission condition must hold before IsWorkAdmissible is consulted: Ready phase, no start
          // signal, no reservation from this scan, free tokens and ready calls. The checks run
          // left to right and stop at the first false one.
          if (phase.Equals(readyPhase, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && !startSig.contents[endpoint.Ref] && !admissionReserved.contents.Contains(endpoint.Ref) && tokensFree && callsReady) {
            // The last word belongs to IsWorkAdmissible, which is given the index, the global gate and the
            // effective origin stage for this Ref.
            return RuntimeEngine.IsWorkAdmissible(index, globalGate, effOriginStage, endpoint.Ref);
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }
      }
    }
    /// <summary>
    /// Keeps endpoints whose Ref is not yet in the transferClaimed set. The set is read from the
    /// cell on each call, so a Ref claimed after an earlier call is rejected from then on.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class NotTransferClaimedFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<string>> transferClaimed;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NotTransferClaimedFilter(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpSet<string>> transferClaimed) {
        this.transferClaimed = transferClaimed;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem source) {
        return !transferClaimed.contents.Contains(source.Ref);
      }
    }
    /// <summary>
    /// Tests only whether snap has an entry for workId. WorkGoingPredicate indexes snap directly,
    /// so the ids it receives need to pass a membership test like this one first.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class WorkInSnapshotPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal WorkInSnapshotPredicate(global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap) {
        this.snap = snap;
      }
      public override bool Invoke(string workId) {
        return global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string, WorkRuntimeState>(workId, snap);
      }
    }
    /// <summary>
    /// True only when the work's phase is Going. The snap[workId] indexer throws if workId has no
    /// entry.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class WorkGoingPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool> {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal WorkGoingPredicate(global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap) {
        this.snap = snap;
      }
      public override bool Invoke(string workId) {
        global::Melronor.Core.Phase phase = snap[workId].phaseValue;
        global::Melronor.Core.Phase goingPhase = global::Melronor.Core.Phase.Going;
        return phase.Equals(goingPhase, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
    }
    /// <summary>
    /// Holds the last stage of a curried label function and forwards a single int to it, returning
    /// the string.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class LabelFromIntClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LabelFromIntClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(int value) {
        return Inner.Invoke(value);
      }
    }
    /// <summary>
    /// Applies the wrapped function to one int and wraps the partial result in a
    /// LabelFromIntClosure, so the caller receives a one-argument function for the final int.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class LabelCurryTwoClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LabelCurryTwoClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = Inner.Invoke(value);
        return new LabelFromIntClosure(next);
      }
    }
    /// <summary>
    /// Applies the wrapped function to a string and wraps the result in a LabelCurryTwoClosure,
    /// which still waits for two ints.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class LabelCurryThreeClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LabelCurryThreeClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value) {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = Inner.Invoke(value);
        return new LabelCurryTwoClosure(next);
      }
    }
    /// <summary>
    /// Entry point of a four-argument chain taking int, string, int, int. Applying it to 1 yields a
    /// LabelCurryThreeClosure. Applying that to "a" yields a LabelCurryTwoClosure, then 2 yields a
    /// LabelFromIntClosure, and 3 finally returns Inner's string for (1, "a", 2, 3).
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class LabelCurryFourClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LabelCurryFourClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int value) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> next = Inner.Invoke(value);
        return new LabelCurryThreeClosure(next);
      }
    }
    /// <summary>
    /// Passes non-exit endpoints whose Ref has any entry in mutexOk, whether that entry is true or
    /// false. Exit endpoints always fail. An endpoint that passes here has a key, so
    /// mutexOk.contents[Ref] lookups in MutexOkLookupFilter or MutexOkValueSelector will find it.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class MutexOkNotExitFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> mutexOk;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MutexOkNotExitFilter(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> mutexOk) {
        this.mutexOk = mutexOk;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem endpoint) {
        global::Melronor.Core.EndpointRole role = endpoint.Role;
        global::Melronor.Core.EndpointRole exitRole = global::Melronor.Core.EndpointRole.ExitRole;
        if (!role.Equals(exitRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer)) {
          return global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string, bool>(endpoint.Ref, mutexOk.contents);
        }
        else {
          return false;
        }
      }
    }
    /// <summary>
    /// Returns the stored mutexOk flag for the endpoint's Ref. The map indexer throws if the Ref
    /// has no entry, so callers need the key to exist.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class MutexOkLookupFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> mutexOk;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MutexOkLookupFilter(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> mutexOk) {
        this.mutexOk = mutexOk;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem endpoint) {
        return mutexOk.contents[endpoint.Ref];
      }
    }
    /// <summary>
    /// Rejects only endpoints in the drop role. It holds no state, so the single Shared instance
    /// serves every caller.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class NotDropFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      internal static readonly NotDropFilter Shared = new NotDropFilter();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NotDropFilter() {
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem source) {
        global::Melronor.Core.EndpointRole role = source.Role;
        global::Melronor.Core.EndpointRole dropRole = global::Melronor.Core.EndpointRole.DropRole;
        return !role.Equals(dropRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
    }
    /// <summary>
    /// Projects the first component of an int pair. It holds no state and uses one Shared instance.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class FirstItemSelector2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, int>, int> {
      internal static readonly FirstItemSelector2 Shared = new FirstItemSelector2();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal FirstItemSelector2() {
      }
      public override int Invoke(global::System.Tuple<int, int> tupledArg) {
        return tupledArg.Item1;
      }
    }
    /// <summary>
    /// Accepts a pair only when its first component is positive and differs from Root. With Root =
    /// 5, (5, x) gives false, (7, x) gives true, and (0, x) or (-1, x) gives false.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class FirstItemNotRootPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, int>, bool> {
      public int Root;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal FirstItemNotRootPredicate(int root) {
        this.Root = root;
      }
      public override bool Invoke(global::System.Tuple<int, int> tupledArg) {
        int first = tupledArg.Item1;
        if (first > 0) {
          return !(first == Root);
        }
        else {
          return false;
        }
      }
    }
    /// <summary>
    /// Reads the snap entry for the endpoint twice to build the pair (tokenRootIdValue,
    /// tokenSpecIdValue). This pair has the same Tuple&lt;int, int&gt; shape that
    /// FirstItemSelector2, FirstItemNotRootPredicate and SomeFirstWhenSecondMatches take, and the
    /// Ref must be present in snap.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class TokenCountsSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, global::System.Tuple<int, int>> {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal TokenCountsSelector(global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap) {
        this.snap = snap;
      }
      public override global::System.Tuple<int, int> Invoke(global::Melronor.Core.EndpointItem source) {
        return new global::System.Tuple<int, int>(snap[source.Ref].tokenRootIdValue, snap[source.Ref].tokenSpecIdValue);
      }
    }
    /// <summary>
    /// Takes the first component of a pair, exactly as FirstItemSelector2 does, through its own
    /// Shared instance.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class FirstItemSelectorAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, int>, int> {
      internal static readonly FirstItemSelectorAlt Shared = new FirstItemSelectorAlt();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal FirstItemSelectorAlt() {
      }
      public override int Invoke(global::System.Tuple<int, int> tupledArg) {
        return tupledArg.Item1;
      }
    }
    /// <summary>
    /// Rejects Root itself. For any other child it fetches descendantRoots from the current
    /// mergedSubRoots contents and returns the negation of ContainsInt applied with Root and that
    /// list. Because the map is read through the cell on each call, merges recorded between calls
    /// are taken into account.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class NotDescendantOfRootPredicate : global::Microsoft.FSharp.Core.FSharpFunc<int, bool> {
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> mergedSubRoots;
      public int Root;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NotDescendantOfRootPredicate(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> mergedSubRoots, int root) {
        this.mergedSubRoots = mergedSubRoots;
        this.Root = root;
      }
      public override bool Invoke(int child) {
        if (child != Root) {
          global::Microsoft.FSharp.Collections.FSharpList<int> descendants = RuntimeEngine.descendantRoots(mergedSubRoots.contents, child);
          return !RuntimeEngine.ContainsInt<int>(Root, Root, descendants);
        }
        else {
          return false;
        }
      }
    }
    /// <summary>
    /// Returns Some first when Stage is positive and the second component equals Stage, and None
    /// otherwise, which fits it for a choose over pairs. With Stage = 2, (7, 2) gives Some 7 and
    /// (7, 3) gives None. With Stage = 0 every pair gives None.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class SomeFirstWhenSecondMatches : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, int>, global::Microsoft.FSharp.Core.FSharpOption<int>> {
      public int Stage;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SomeFirstWhenSecondMatches(int stage) {
        this.Stage = stage;
      }
      public override global::Microsoft.FSharp.Core.FSharpOption<int> Invoke(global::System.Tuple<int, int> tupledArg) {
        int first = tupledArg.Item1;
        int second = tupledArg.Item2;
        if ((Stage > 0) && (second == Stage)) {
          return global::Microsoft.FSharp.Core.FSharpOption<int>.Some(first);
        }
        else {
          return null;
        }
      }
    }
    /// <summary>
    /// Has the same shape as NotDescendantOfRootPredicate but reads batchSubRoots and tests with
    /// ContainsIntValue. Root itself is rejected, and other children are kept when the test on
    /// their descendantRoots list fails.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class NotBatchDescendantPredicate : global::Microsoft.FSharp.Core.FSharpFunc<int, bool> {
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> batchSubRoots;
      public int Root;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NotBatchDescendantPredicate(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>>> batchSubRoots, int root) {
        this.batchSubRoots = batchSubRoots;
        this.Root = root;
      }
      public override bool Invoke(int child) {
        if (child != Root) {
          global::Microsoft.FSharp.Collections.FSharpList<int> descendants = RuntimeEngine.descendantRoots(batchSubRoots.contents, child);
          return !RuntimeEngine.ContainsIntValue<int>(Root, Root, descendants);
        }
        else {
          return false;
        }
      }
    }
    /// <summary>
    /// Keeps only strictly positive root ids, the same &gt; 0 test that FirstItemNotRootPredicate
    /// applies to its first component. Zero and negative values are rejected.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class IsPositiveRootPredicate : global::Microsoft.FSharp.Core.FSharpFunc<int, bool> {
      internal static readonly IsPositiveRootPredicate Shared = new IsPositiveRootPredicate();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsPositiveRootPredicate() {
      }
      public override bool Invoke(int root) {
        return root > 0;
      }
    }
    [global::System.SerializableAttribute()]
    internal sealed partial class SnapshotTokenSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, int> {
      /// <summary>
      /// Maps an endpoint to the tokenRootIdValue of its snap entry. The Ref must be present in
      /// snap, or the indexer throws.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal SnapshotTokenSelector(global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap) {
        this.snap = snap;
      }
        public override int Invoke(global::Melronor.Core.EndpointItem s)
        {
            return snap[s.Ref].tokenRootIdValue;
        }
    }
    /// <summary>
    /// Performs the same drop-role rejection as NotDropFilter, through a separate Shared instance.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class NotDropFilterAlt : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      internal static readonly NotDropFilterAlt Shared = new NotDropFilterAlt();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NotDropFilterAlt() {
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem source) {
        global::Melronor.Core.EndpointRole role = source.Role;
        global::Melronor.Core.EndpointRole dropRole = global::Melronor.Core.EndpointRole.DropRole;
        return !role.Equals(dropRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
    }
    /// <summary>
    /// The exact complement of NotDropFilter: it passes only endpoints in the drop role.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class IsDropFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      internal static readonly IsDropFilter Shared = new IsDropFilter();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsDropFilter() {
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem source) {
        global::Melronor.Core.EndpointRole role = source.Role;
        global::Melronor.Core.EndpointRole dropRole = global::Melronor.Core.EndpointRole.DropRole;
        return role.Equals(dropRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
    }
    /// <summary>
    /// True for every value except Expected. With Expected = 4, an input of 4 gives false and any
    /// other int gives true.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class NotEqualToPredicate : global::Microsoft.FSharp.Core.FSharpFunc<int, bool> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public int Expected;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal NotEqualToPredicate(int expected) {
        this.Expected = expected;
      }
      public override bool Invoke(int value) {
        return !(Expected == value);
      }
    }
    /// <summary>
    /// Projects an endpoint to its Ref string, the key used by snap, mutexOk, startSig and the
    /// other maps here.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class RefSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, string> {
      internal static readonly RefSelector Shared = new RefSelector();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal RefSelector() {
      }
      public override string Invoke(global::Melronor.Core.EndpointItem endpoint) {
        return endpoint.Ref;
      }
    }
    /// <summary>
    /// Returns the mutexOk flag as a value rather than as a filter. The lookup is the same as in
    /// MutexOkLookupFilter and also needs the Ref to be present.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class MutexOkValueSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> mutexOk;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal MutexOkValueSelector(global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Collections.FSharpMap<string, bool>> mutexOk) {
        this.mutexOk = mutexOk;
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem endpoint) {
        return mutexOk.contents[endpoint.Ref];
      }
    }
    /// <summary>
    /// Passes only exit endpoints, the same role test that lets AdmissionFilter return true early.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class IsExitFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, bool> {
      internal static readonly IsExitFilter Shared = new IsExitFilter();
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal IsExitFilter() {
      }
      public override bool Invoke(global::Melronor.Core.EndpointItem endpoint) {
        global::Melronor.Core.EndpointRole role = endpoint.Role;
        global::Melronor.Core.EndpointRole exitRole = global::Melronor.Core.EndpointRole.ExitRole;
        return role.Equals(exitRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
      }
    }
    [global::System.SerializableAttribute()]
    internal sealed partial class LineageLookupFunction : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Collections.FSharpList<int>> {
      /// <summary>
      /// Holds the lineage map by value, fixed when the function is built. Unlike the
      /// FSharpRef-based predicates, it does not see later replacements of any cell the map came
      /// from. Invoke returns descendantRoots for the given root over this map.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>> lineage;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LineageLookupFunction(global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>> lineage) {
        this.lineage = lineage;
      }
        public override global::Microsoft.FSharp.Collections.FSharpList<int> Invoke(int r)
        {
            return RuntimeEngine.descendantRoots(lineage, r);
        }
    }
    [global::System.SerializableAttribute()]
    internal sealed partial class LineageLookupFunctionAlt : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Collections.FSharpList<int>> {
      /// <summary>
      /// Behaves like LineageLookupFunction: it returns descendantRoots over the map captured at
      /// construction.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>> lineage;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal LineageLookupFunctionAlt(global::Microsoft.FSharp.Collections.FSharpMap<int, global::Microsoft.FSharp.Collections.FSharpList<int>> lineage) {
        this.lineage = lineage;
      }
        public override global::Microsoft.FSharp.Collections.FSharpList<int> Invoke(int r)
        {
            return RuntimeEngine.descendantRoots(lineage, r);
        }
    }
    /// <summary>
    /// Maps an endpoint to the execIdValue of its snap entry. The Ref must be present in snap.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class TokenKindSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, int> {
      public global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal TokenKindSelector(global::Microsoft.FSharp.Collections.FSharpMap<string, WorkRuntimeState> snap) {
        this.snap = snap;
      }
      public override int Invoke(global::Melronor.Core.EndpointItem source) {
        return snap[source.Ref].execIdValue;
      }
    }
    /// <summary>
    /// Final stage of a curried string function. It forwards one string to Inner and returns the
    /// result.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class StringCurryOneClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, string> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringCurryOneClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }
      public override string Invoke(string value) {
        return Inner.Invoke(value);
      }
    }
    /// <summary>
    /// Applies Inner to one string and wraps the partial result in a StringCurryOneClosure, which
    /// waits for the last string.
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class StringCurryTwoClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringCurryTwoClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
        return new StringCurryOneClosure(next);
      }
    }
    /// <summary>
    /// Entry point of a three-argument chain taking int, string, string. Applying it to 1 yields a
    /// StringCurryTwoClosure, then "a" yields a StringCurryOneClosure, and "b" returns Inner's
    /// result for (1, "a", "b").
    /// </summary>
    [global::System.SerializableAttribute()]
    internal sealed class StringCurryThreeClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringCurryThreeClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(int value) {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = Inner.Invoke(value);
        return new StringCurryTwoClosure(next);
      }
    }
  }
}
