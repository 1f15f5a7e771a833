/*
 * Defines the closure objects that the engine's scheduling code passes to F# collection functions
 * as choosers, predicates, key selectors and projections over works, calls and interlock specs.
 * Each class keeps its constructor arguments in public fields and does its work in Invoke, so one
 * instance can be applied to every element of a list, set or map. Classes that hold FSharpRef
 * cells read .contents on each Invoke, so they see ledger, work-state and counter values written
 * after construction. Interlock checks evaluate an interlock expression through a curried guard
 * function. The scan-state variants first rebuild a ScanState snapshot from those cells through
 * SnapshotScanState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Rt;

namespace Melronor.Runtime {

public static partial class MilsEngine {

    /// <summary>
    /// Chooser over works. It yields Some(work Id) when CanWorkStart allows the work and None
    /// otherwise, so mapping it across works keeps only the Ids that may start. Every field is
    /// handed unchanged to CanWorkStart on each Invoke.
    /// </summary>
    [Serializable]
    internal sealed class PermittedWorkIdSelector : FSharpFunc<IrWork, FSharpOption<string>> {
        public FSharpMap<string, IrWork> byId;
        public FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId;
        public FSharpSet<string> aborts;
        public bool globalGate;
        public FSharpOption<FSharpFunc<string, bool>> modePermitted;
        public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur;
        /// <summary>
        /// This is the same dictionary instance on every Invoke, so CanWorkStart sees any entries
        /// the surrounding code adds between calls.
        /// </summary>
        public Dictionary<string, MilsCall> runningOwnerByTarget;
        /// <summary>
        /// Only permitMemo and runningOwnerByTarget persist across Invoke calls. Anything
        /// CanWorkStart stores in permitMemo while checking one work is still there when a later
        /// work is checked through this instance.
        /// </summary>
        public Dictionary<string, bool> permitMemo;

        internal PermittedWorkIdSelector(
            FSharpMap<string, IrWork> byId,
            FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> effectiveInterlocksByWorkId,
            FSharpSet<string> aborts,
            bool globalGate,
            FSharpOption<FSharpFunc<string, bool>> modePermitted,
            FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur,
            Dictionary<string, MilsCall> runningOwnerByTarget,
            Dictionary<string, bool> permitMemo) {
            this.byId = byId;
            this.effectiveInterlocksByWorkId = effectiveInterlocksByWorkId;
            this.aborts = aborts;
            this.globalGate = globalGate;
            this.modePermitted = modePermitted;
            this.guardCur = guardCur;
            this.runningOwnerByTarget = runningOwnerByTarget;
            this.permitMemo = permitMemo;
        }

        public override FSharpOption<string> Invoke(IrWork w) {
            // A new ordinal visiting set per Invoke keeps one work's check from seeing Ids reached
            // while checking an earlier work. Cross-call state lives only in the two dictionaries.
            var visiting = new HashSet<string>(StringComparer.Ordinal);
            if (CanWorkStart(byId, effectiveInterlocksByWorkId, aborts, globalGate, modePermitted, guardCur, runningOwnerByTarget, permitMemo, visiting, w.Id)) {
                return FSharpOption<string>.Some(w.Id);
            }
            // F# represents None as null, so this is the None case of the returned option.
            return null;
        }
    }

    /// <summary>
    /// True when the ledger entry under the call's identifier is succeeded or bypassed. The F# Map
    /// indexer throws KeyNotFoundException when the identifier has no entry rather than returning
    /// false.
    /// </summary>
    [Serializable]
    internal sealed class CallLedgerCheck : FSharpFunc<MilsCall, bool> {
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

        internal CallLedgerCheck(FSharpRef<FSharpMap<string, MilsCallState>> nextLedger) {
            this.nextLedger = nextLedger;
        }

        public override bool Invoke(MilsCall c) {
            // contents is read at call time, so a ledger map swapped into the ref after
            // construction is the one consulted.
            return IsSucceededOrBypassed(nextLedger.contents[c.identifier]);
        }
    }

    /// <summary>
    /// Evaluates one (work, interlock spec) pair through the curried guardCur, passing the work,
    /// the flag true and Some(spec.Expr). The guard's verdict is returned unchanged.
    /// </summary>
    [Serializable]
    internal sealed class InterlockGuardCheck2 : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool> {
        public FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur;

        internal InterlockGuardCheck2(FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>> guardCur) {
            this.guardCur = guardCur;
        }

        public override bool Invoke(Tuple<IrWork, IrInterlockSpec> pair) {
            IrWork work = pair.Item1;
            IrInterlockSpec spec = pair.Item2;
            // InvokeFast supplies all three curried arguments at once, using guardCur's
            // multi-argument path where it has one instead of allocating intermediate closures.
            return FSharpFunc<IrWork, bool>.InvokeFast<FSharpOption<string>, bool>(guardCur, work, true, FSharpOption<string>.Some(spec.Expr));
        }
    }

    /// <summary>
    /// Projects a call to its callerName field. The class keeps no state, so the shared Instance
    /// serves every use.
    /// </summary>
    [Serializable]
    internal sealed class CallTargetSelector : FSharpFunc<MilsCall, string> {
        internal CallTargetSelector() {
        }

        public override string Invoke(MilsCall c) {
            return c.callerName;
        }

        internal static readonly CallTargetSelector Instance = new CallTargetSelector();
    }

    [Serializable]
    internal sealed class CallsByCallerLookup : FSharpFunc<IrWork, FSharpList<MilsCall>> {
        public FSharpMap<string, FSharpList<MilsCall>> callsByCaller;

        internal CallsByCallerLookup(FSharpMap<string, FSharpList<MilsCall>> callsByCaller) {
            this.callsByCaller = callsByCaller;
        }

        /// <summary>
        /// A work with no entry in callsByCaller gets the empty list, so absence and an empty call
        /// list look the same to callers.
        /// </summary>
        public override FSharpList<MilsCall> Invoke(IrWork cw) {
            FSharpOption<FSharpList<MilsCall>> found = MapModule.TryFind(cw.Id, callsByCaller);
            return found != null ? found.Value : FSharpList<MilsCall>.Empty;
        }
    }

    [Serializable]
    internal sealed class CallLedgerIdCheck : FSharpFunc<string, bool> {
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

        internal CallLedgerIdCheck(FSharpRef<FSharpMap<string, MilsCallState>> nextLedger) {
            this.nextLedger = nextLedger;
        }

        public override bool Invoke(string id) {
            return IsSucceededOrBypassed(nextLedger.contents[id]);
        }
    }

    /// <summary>
    /// Decides whether a call may be admitted now. Its caller must be in phase Going and not in
    /// aborts, the call's ledger state must be neither terminal nor named "Running", and every
    /// predecessor id must be succeeded or bypassed.
    /// </summary>
    [Serializable]
    internal sealed class CallReadinessCheck : FSharpFunc<MilsCall, bool> {
        public FSharpSet<string> aborts;
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal CallReadinessCheck(FSharpSet<string> aborts, FSharpRef<FSharpMap<string, MilsCallState>> nextLedger, FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.aborts = aborts;
            this.nextLedger = nextLedger;
            this.nextWorks = nextWorks;
        }

        public override bool Invoke(MilsCall call) {
            // Both lookups run before any condition is tested. A caller missing from the work map
            // or an identifier missing from the ledger throws KeyNotFoundException instead of
            // yielding false.
            WorkRuntimeState caller = nextWorks.contents[call.callerName];
            MilsCallState state = nextLedger.contents[call.identifier];
            // The && chain stops at the first failure. For example, a caller in Going and not
            // aborted, whose call state is not terminal and not "Running", with predecessors a
            // (succeeded) and b (still pending), passes this test but fails the ForAll on b, so
            // the result is false.
            if (caller.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer)
                && !aborts.Contains(call.callerName)
                && !IsCallTerminal(state)
                && !string.Equals(state.phaseName, "Running")) {
                // ListModule.ForAll on an empty list is true, so a call with no predecessors is
                // admitted as soon as the four conditions above hold.
                return ListModule.ForAll(new CallLedgerIdCheck(nextLedger), call.predecessorList);
            }
            return false;
        }
    }

    /// <summary>
    /// Turns a call into (elig count for its identifier, target work Uid, target name, arbitration
    /// id). Both lookups throw KeyNotFoundException when the identifier is absent from elig or the
    /// target name is absent from byId.
    /// </summary>
    [Serializable]
    internal sealed class CallRecordProjection : FSharpFunc<MilsCall, Tuple<int, string, string, string>> {
        public FSharpMap<string, IrWork> byId;
        public Dictionary<string, int> elig;

        internal CallRecordProjection(FSharpMap<string, IrWork> byId, Dictionary<string, int> elig) {
            this.byId = byId;
            this.elig = elig;
        }

        public override Tuple<int, string, string, string> Invoke(MilsCall c) {
            return new Tuple<int, string, string, string>(elig[c.identifier], byId[c.targetName].Uid, c.targetName, c.arbitrationId);
        }
    }

    /// <summary>
    /// Evaluates a (work, spec) pair with guardAt, giving no parent work (None) and a ScanState
    /// built fresh from the ref cells at the moment of the check.
    /// </summary>
    [Serializable]
    internal sealed class InterlockScanGuard : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool> {
        public FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt;
        public ScanState next0;
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
        public FSharpRef<FSharpMap<string, ScalarValue>> nextTokenFields;
        public FSharpRef<int> nextExitCount;
        public FSharpRef<int> nextTokenId;

        internal InterlockScanGuard(
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            ScanState next0,
            FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks,
            FSharpRef<FSharpMap<string, ScalarValue>> nextTokenFields,
            FSharpRef<int> nextExitCount,
            FSharpRef<int> nextTokenId) {
            this.guardAt = guardAt;
            this.next0 = next0;
            this.nextWorks = nextWorks;
            this.nextTokenFields = nextTokenFields;
            this.nextExitCount = nextExitCount;
            this.nextTokenId = nextTokenId;
        }

        public override bool Invoke(Tuple<IrWork, IrInterlockSpec> pair) {
            IrWork work = pair.Item1;
            IrInterlockSpec spec = pair.Item2;
            // The snapshot is taken per pair, not once per instance, so an interlock checked after
            // earlier updates to the works, token fields, exit count or token id sees those
            // updates.
            ScanState current = SnapshotScanState(next0, nextWorks, nextTokenFields, nextExitCount, nextTokenId, null);
            // The null first argument is F# None for the optional parent work. The remaining
            // arguments mirror InterlockGuardCheck2: the work, true and Some(spec.Expr).
            return FSharpFunc<FSharpOption<IrWork>, ScanState>.InvokeFast<IrWork, bool, FSharpOption<string>, bool>(guardAt, null, current, work, true, FSharpOption<string>.Some(spec.Expr));
        }
    }

    /// <summary>
    /// Evaluates one interlock spec against the captured parent work itself, with no enclosing
    /// parent passed (None) and a fresh ScanState snapshot per spec.
    /// </summary>
    [Serializable]
    internal sealed class ParentInterlockCheck : FSharpFunc<IrInterlockSpec, bool> {
        public FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt;
        public ScanState next0;
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
        public FSharpRef<FSharpMap<string, ScalarValue>> nextTokenFields;
        public FSharpRef<int> nextExitCount;
        public FSharpRef<int> nextTokenId;
        public IrWork parent;

        internal ParentInterlockCheck(
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            ScanState next0,
            FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks,
            FSharpRef<FSharpMap<string, ScalarValue>> nextTokenFields,
            FSharpRef<int> nextExitCount,
            FSharpRef<int> nextTokenId,
            IrWork parent) {
            this.guardAt = guardAt;
            this.next0 = next0;
            this.nextWorks = nextWorks;
            this.nextTokenFields = nextTokenFields;
            this.nextExitCount = nextExitCount;
            this.nextTokenId = nextTokenId;
            this.parent = parent;
        }

        public override bool Invoke(IrInterlockSpec ilk) {
            ScanState current = SnapshotScanState(next0, nextWorks, nextTokenFields, nextExitCount, nextTokenId, null);
            return FSharpFunc<FSharpOption<IrWork>, ScanState>.InvokeFast<IrWork, bool, FSharpOption<string>, bool>(guardAt, null, current, parent, true, FSharpOption<string>.Some(ilk.Expr));
        }
    }

    /// <summary>
    /// Same check as InterlockScanGuard, except guardAt receives Some(parent) as the optional
    /// parent work. The work being guarded still comes from the pair.
    /// </summary>
    [Serializable]
    internal sealed class ParentedInterlockScan : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool> {
        public FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt;
        public ScanState next0;
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
        public FSharpRef<FSharpMap<string, ScalarValue>> nextTokenFields;
        public FSharpRef<int> nextExitCount;
        public FSharpRef<int> nextTokenId;
        public IrWork parent;

        internal ParentedInterlockScan(
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            ScanState next0,
            FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks,
            FSharpRef<FSharpMap<string, ScalarValue>> nextTokenFields,
            FSharpRef<int> nextExitCount,
            FSharpRef<int> nextTokenId,
            IrWork parent) {
            this.guardAt = guardAt;
            this.next0 = next0;
            this.nextWorks = nextWorks;
            this.nextTokenFields = nextTokenFields;
            this.nextExitCount = nextExitCount;
            this.nextTokenId = nextTokenId;
            this.parent = parent;
        }

        public override bool Invoke(Tuple<IrWork, IrInterlockSpec> pair) {
            IrWork work = pair.Item1;
            IrInterlockSpec spec = pair.Item2;
            ScanState current = SnapshotScanState(next0, nextWorks, nextTokenFields, nextExitCount, nextTokenId, null);
            return FSharpFunc<FSharpOption<IrWork>, ScanState>.InvokeFast<IrWork, bool, FSharpOption<string>, bool>(guardAt, FSharpOption<IrWork>.Some(parent), current, work, true, FSharpOption<string>.Some(spec.Expr));
        }
    }

    /// <summary>
    /// Same test as CallLedgerCheck: the call's ledger entry must be succeeded or bypassed, and a
    /// missing identifier throws.
    /// </summary>
    [Serializable]
    internal sealed class CallSettledCheck : FSharpFunc<MilsCall, bool> {
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

        internal CallSettledCheck(FSharpRef<FSharpMap<string, MilsCallState>> nextLedger) {
            this.nextLedger = nextLedger;
        }

        public override bool Invoke(MilsCall c) {
            return IsSucceededOrBypassed(nextLedger.contents[c.identifier]);
        }
    }

    /// <summary>
    /// Same evaluation as InterlockScanGuard: None for the parent, a fresh snapshot per pair, and
    /// Some(spec.Expr) as the expression.
    /// </summary>
    [Serializable]
    internal sealed class UnparentedInterlockGuard : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool> {
        public FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt;
        public ScanState next0;
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
        public FSharpRef<FSharpMap<string, ScalarValue>> nextTokenFields;
        public FSharpRef<int> nextExitCount;
        public FSharpRef<int> nextTokenId;

        internal UnparentedInterlockGuard(
            FSharpFunc<FSharpOption<IrWork>, FSharpFunc<ScanState, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, bool>>>>> guardAt,
            ScanState next0,
            FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks,
            FSharpRef<FSharpMap<string, ScalarValue>> nextTokenFields,
            FSharpRef<int> nextExitCount,
            FSharpRef<int> nextTokenId) {
            this.guardAt = guardAt;
            this.next0 = next0;
            this.nextWorks = nextWorks;
            this.nextTokenFields = nextTokenFields;
            this.nextExitCount = nextExitCount;
            this.nextTokenId = nextTokenId;
        }

        public override bool Invoke(Tuple<IrWork, IrInterlockSpec> pair) {
            IrWork work = pair.Item1;
            IrInterlockSpec spec = pair.Item2;
            ScanState current = SnapshotScanState(next0, nextWorks, nextTokenFields, nextExitCount, nextTokenId, null);
            return FSharpFunc<FSharpOption<IrWork>, ScanState>.InvokeFast<IrWork, bool, FSharpOption<string>, bool>(guardAt, null, current, work, true, FSharpOption<string>.Some(spec.Expr));
        }
    }

    /// <summary>
    /// True when the named work's token root differs from the current value in newTokRoot. For
    /// example, with newTokRoot holding 7, a work whose tokenRootIdValue is 7 gives false and one
    /// with 3 gives true.
    /// </summary>
    [Serializable]
    internal sealed class WorkNotAtRootCheck : FSharpFunc<string, bool> {
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;
        public FSharpRef<int> newTokRoot;

        internal WorkNotAtRootCheck(FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks, FSharpRef<int> newTokRoot) {
            this.nextWorks = nextWorks;
            this.newTokRoot = newTokRoot;
        }

        public override bool Invoke(string u) {
            // Both cells are read at call time, and a name missing from the work map throws
            // KeyNotFoundException.
            return nextWorks.contents[u].tokenRootIdValue != newTokRoot.contents;
        }
    }

    /// <summary>
    /// Projects a call to its identifier, the key under which its state is stored in the ledger. It
    /// keeps no state, so the shared Instance is reused.
    /// </summary>
    [Serializable]
    internal sealed class CallLedgerKeySelector : FSharpFunc<MilsCall, string> {
        internal CallLedgerKeySelector() {
        }

        public override string Invoke(MilsCall c) {
            return c.identifier;
        }

        internal static readonly CallLedgerKeySelector Instance = new CallLedgerKeySelector();
    }

    /// <summary>
    /// Applied to predecessor ids. It is true when the ledger entry for the id is succeeded or
    /// bypassed, and it throws when the id has no entry.
    /// </summary>
    [Serializable]
    internal sealed class ParentSettledCheck : FSharpFunc<string, bool> {
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;

        internal ParentSettledCheck(FSharpRef<FSharpMap<string, MilsCallState>> nextLedger) {
            this.nextLedger = nextLedger;
        }

        public override bool Invoke(string pid) {
            return IsSucceededOrBypassed(nextLedger.contents[pid]);
        }
    }

    /// <summary>
    /// Applies exactly the conditions of CallReadinessCheck: caller in Going and not aborted, call
    /// state neither terminal nor "Running", and all predecessors settled. An empty predecessor
    /// list counts as settled.
    /// </summary>
    [Serializable]
    internal sealed class CallAdmissionCheck : FSharpFunc<MilsCall, bool> {
        public FSharpSet<string> aborts;
        public FSharpRef<FSharpMap<string, MilsCallState>> nextLedger;
        public FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks;

        internal CallAdmissionCheck(FSharpSet<string> aborts, FSharpRef<FSharpMap<string, MilsCallState>> nextLedger, FSharpRef<FSharpMap<string, WorkRuntimeState>> nextWorks) {
            this.aborts = aborts;
            this.nextLedger = nextLedger;
            this.nextWorks = nextWorks;
        }

        public override bool Invoke(MilsCall call) {
            // As in CallReadinessCheck, both lookups happen before the conditions, so missing keys
            // throw rather than return false.
            WorkRuntimeState caller = nextWorks.contents[call.callerName];
            MilsCallState state = nextLedger.contents[call.identifier];
            if (caller.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer)
                && !aborts.Contains(call.callerName)
                && !IsCallTerminal(state)
                && !string.Equals(state.phaseName, "Running")) {
                return ListModule.ForAll(new ParentSettledCheck(nextLedger), call.predecessorList);
            }
            return false;
        }
    }

    /// <summary>
    /// Pairs a work with its Id, giving (Id, work) tuples in the shape a map keyed by Id is built
    /// from. The class keeps no state, so the shared Instance is reused.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdPairing : FSharpFunc<IrWork, Tuple<string, IrWork>> {
        internal WorkIdPairing() {
        }

        public override Tuple<string, IrWork> Invoke(IrWork work) {
            return new Tuple<string, IrWork>(work.Id, work);
        }

        internal static readonly WorkIdPairing Instance = new WorkIdPairing();
    }

    [Serializable]
    internal sealed partial class CallTargetMapper : FSharpFunc<MilsCall, Tuple<string, string>> {
        /// <summary>
        /// Holds the works-by-id map passed to the constructor as byId.
        /// </summary>
        public FSharpMap<string, IrWork> WorkById;

        internal CallTargetMapper(FSharpMap<string, IrWork> byId) {
            this.WorkById = byId;
        }
    }
}

} // namespace Melronor.Runtime
