/*
 * Closure objects in this part of the runtime engine decide which edge groups may fire during a
 * scan and whether works may start alongside their mutex peers. EdgeActivationEvaluator maps an
 * edge group to its EdgeIndex and a ready flag. It rejects the group early on source, reset,
 * consumption or hetero-block checks. Otherwise it tests the single looping work of a self-cycle,
 * or every target through ReadyEndpointPredicate. WorkReadinessPredicate and WorkEvaluationThunk
 * run the same admission steps for one work id, while MutexStartCheck and MemberActivePredicate
 * read start, reset, rearm and reservation maps. The FSharpRef fields are shared mutable cells, so
 * their contents are read as they stand at each Invoke and any writes made through them by the
 * helpers called here reach the code that created the closures.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Per-target test applied to every target of a non-self-cycle edge group. Exit-role
        /// targets pass unconditionally. Any other target must exist in snap and be in Phase.Ready.
        /// For a transfer edge it must also hold no token. Its work, if known, must pass the
        /// candidate scan, and the target must then pass IsWorkAdmissible.
        /// </summary>
        [Serializable]
        internal sealed class ReadyEndpointPredicate : FSharpFunc<EndpointItem, bool>
        {
            public FSharpOption<MilsScanSettings> inputs;
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ControlProjectIr ControlIr;
            public ScanState state;
            /// <summary>
            /// Snapshot of work states by work id, read for each target's phase and token root.
            /// </summary>
            public FSharpMap<string, WorkRuntimeState> snap;
            public WorkIndex index;
            public FSharpMap<string, IrWork> worksById;
            public bool globalGate;
            public int effOriginStage;
            public Lazy<GuardEnvironment> guardEnvLazy;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;
            public FSharpRef<int> observationOrdinal;
            /// <summary>
            /// Next-token counter per work id, read only for transfer edges; such a target's Ref
            /// must be a key in the map or the indexer throws.
            /// </summary>
            public FSharpRef<FSharpMap<string, int>> tokenNext;
            public IrEdgeGroup EdgeGroup;
            /// <summary>
            /// Edge transform prepared by EdgeActivationEvaluator; it is None (null in F#) when
            /// scan settings were supplied. It is handed unchanged to CandidateScanInvoker.
            /// </summary>
            public FSharpOption<FSharpMap<string, ScalarValue>> candEdgeTfOpt;

            internal ReadyEndpointPredicate(
                FSharpOption<MilsScanSettings> inputs,
                FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
                ControlProjectIr controlIr,
                ScanState state,
                FSharpMap<string, WorkRuntimeState> snap,
                WorkIndex index,
                FSharpMap<string, IrWork> worksById,
                bool globalGate,
                int effOriginStage,
                Lazy<GuardEnvironment> guardEnvLazy,
                FSharpFunc<string, bool> finishOf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf,
                FSharpRef<int> observationOrdinal,
                FSharpRef<FSharpMap<string, int>> tokenNext,
                IrEdgeGroup edgeGroup,
                FSharpOption<FSharpMap<string, ScalarValue>> candEdgeTfOpt)
            {
                this.inputs = inputs;
                this.observer = observer;
                this.ControlIr = controlIr;
                this.state = state;
                this.snap = snap;
                this.index = index;
                this.worksById = worksById;
                this.globalGate = globalGate;
                this.effOriginStage = effOriginStage;
                this.guardEnvLazy = guardEnvLazy;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.pendingCallTf = pendingCallTf;
                this.observationOrdinal = observationOrdinal;
                this.tokenNext = tokenNext;
                this.EdgeGroup = edgeGroup;
                this.candEdgeTfOpt = candEdgeTfOpt;
            }

            public override bool Invoke(EndpointItem target)
            {
                // Exit endpoints need no state, so an edge whose targets are all exits is ready as
                // soon as its sources passed the evaluator's checks.
                if (target.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
                    return true;
                // An unknown target makes this return false, and because ListModule.ForAll stops
                // at the first false, the whole edge group is not ready.
                if (!MapModule.ContainsKey<string, WorkRuntimeState>(target.Ref, snap))
                    return false;

                WorkRuntimeState current = snap[target.Ref];
                FSharpOption<IrWork> found = MapModule.TryFind<string, IrWork>(target.Ref, worksById);
                // A target with no IrWork entry (TryFind gives None, represented as null) counts
                // as work-ready. The || short-circuit keeps found.Value from being read in that
                // case. Otherwise the candidate scan runs with false passed as EvaluateOrDefault's
                // default.
                bool workOk = (object)found == null
                    || EvaluateOrDefault(false, new CandidateScanInvoker(inputs, observer, ControlIr, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, EdgeGroup, candEdgeTfOpt, found.Value));
                // Non-transfer edges skip the token test entirely. Transfer edges require both the
                // current token root and the next token to be zero or negative, for example values
                // 0 and 0 pass but 0 and 3 fail.
                bool tokenOk = !EdgeGroup.IsTransfer
                    || (current.tokenRootIdValue <= 0 && tokenNext.contents[target.Ref] <= 0);

                // workOk is computed before the phase test, so the candidate scan is invoked for
                // every target present in snap, including ones that are not Ready.
                // IsWorkAdmissible runs last, only once phase, token and work checks all hold.
                if (current.phaseValue.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer) && tokenOk && workOk)
                    return IsWorkAdmissible(index, globalGate, effOriginStage, target.Ref);
                return false;
            }
        }

        /// <summary>
        /// Maps an edge group to a tuple of its EdgeIndex and whether it can activate now. Every
        /// return path carries the group's own index, so callers can pair results with groups.
        /// </summary>
        [Serializable]
        internal sealed class EdgeActivationEvaluator : FSharpFunc<IrEdgeGroup, Tuple<int, bool>>
        {
            public FSharpOption<MilsScanSettings> inputs;
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ControlProjectIr ControlIr;
            public ScanState state;
            public FSharpMap<string, WorkRuntimeState> snap;
            public WorkIndex index;
            public FSharpMap<string, IrWork> worksById;
            public bool globalGate;
            public int effOriginStage;
            public Lazy<GuardEnvironment> guardEnvLazy;
            public FSharpFunc<string, bool> finishOf;
            /// <summary>
            /// Flow pairs passed to FinishPhaseEndpointFilterAlt together with anyTokenByFlow when
            /// sources are checked.
            /// </summary>
            public FSharpSet<Tuple<string, string>> productFlows;
            /// <summary>
            /// Exit specs per flow, used only when building the edge transform.
            /// </summary>
            public FSharpMap<string, int> flowExitSpecs;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpFunc<string, FSharpMap<string, ScalarValue>> TransformOf;
            public FSharpFunc<string, FSharpSet<string>> OwnedOf;
            public FSharpFunc<string, FSharpSet<string>> WriteMembersOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;
            public FSharpRef<int> observationOrdinal;
            public FSharpRef<FSharpMap<string, int>> tokenNext;
            public FSharpMap<Tuple<string, string>, bool> anyTokenByFlow;
            public FSharpFunc<string, int> TokenOf;
            public FSharpFunc<string, int> specOf;
            /// <summary>
            /// Edge indexes that must not activate in this snapshot; membership alone rejects the
            /// group.
            /// </summary>
            public HashSet<int> snapHeteroBlocked;

            internal EdgeActivationEvaluator(
                FSharpOption<MilsScanSettings> inputs,
                FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
                ControlProjectIr controlIr,
                ScanState state,
                FSharpMap<string, WorkRuntimeState> snap,
                WorkIndex index,
                FSharpMap<string, IrWork> worksById,
                bool globalGate,
                int effOriginStage,
                Lazy<GuardEnvironment> guardEnvLazy,
                FSharpFunc<string, bool> finishOf,
                FSharpSet<Tuple<string, string>> productFlows,
                FSharpMap<string, int> flowExitSpecs,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf,
                FSharpFunc<string, FSharpMap<string, ScalarValue>> transformOf,
                FSharpFunc<string, FSharpSet<string>> ownedOf,
                FSharpFunc<string, FSharpSet<string>> writeMembersOf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf,
                FSharpRef<int> observationOrdinal,
                FSharpRef<FSharpMap<string, int>> tokenNext,
                FSharpMap<Tuple<string, string>, bool> anyTokenByFlow,
                FSharpFunc<string, int> tokenOf,
                FSharpFunc<string, int> specOf,
                HashSet<int> snapHeteroBlocked)
            {
                this.inputs = inputs;
                this.observer = observer;
                this.ControlIr = controlIr;
                this.state = state;
                this.snap = snap;
                this.index = index;
                this.worksById = worksById;
                this.globalGate = globalGate;
                this.effOriginStage = effOriginStage;
                this.guardEnvLazy = guardEnvLazy;
                this.finishOf = finishOf;
                this.productFlows = productFlows;
                this.flowExitSpecs = flowExitSpecs;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.TransformOf = transformOf;
                this.OwnedOf = ownedOf;
                this.WriteMembersOf = writeMembersOf;
                this.pendingCallTf = pendingCallTf;
                this.observationOrdinal = observationOrdinal;
                this.tokenNext = tokenNext;
                this.anyTokenByFlow = anyTokenByFlow;
                this.TokenOf = tokenOf;
                this.specOf = specOf;
                this.snapHeteroBlocked = snapHeteroBlocked;
            }

            public override Tuple<int, bool> Invoke(IrEdgeGroup EdgeGroup)
            {
                // First gate: every source must pass SnapshotKnownFilter over snap, and
                // explicit-reset groups are always reported not ready here. A group with no
                // sources passes the ForAll part, since ForAll on an empty list is true.
                if (!ListModule.ForAll<EndpointItem>(new SnapshotKnownFilter(snap), EdgeGroup.Sources) || EdgeGroup.IsExplicitReset)
                    return new Tuple<int, bool>(EdgeGroup.EdgeIndex, false);

                // Source indexes are derived only after the first gate, so EtkSelector is applied
                // to sources that passed SnapshotKnownFilter.
                FSharpList<int> sourceIndexes = ListModule.Map<EndpointItem, int>(new EtkSelector(snap), EdgeGroup.Sources);
                // The group is rejected if isEdgeUnconsumed reports the edge consumed for these
                // source indexes in state.edgeConsumed, or if its index is hetero-blocked.
                if (!isEdgeUnconsumed(state.edgeConsumed, EdgeGroup.EdgeIndex, sourceIndexes) || snapHeteroBlocked.Contains(EdgeGroup.EdgeIndex))
                    return new Tuple<int, bool>(EdgeGroup.EdgeIndex, false);

                // Each source must also satisfy the finish-phase filter built from snap,
                // worksById, the product flows and the per-flow token flags.
                if (!ListModule.ForAll<EndpointItem>(new FinishPhaseEndpointFilterAlt(snap, worksById, productFlows, anyTokenByFlow, EdgeGroup), EdgeGroup.Sources))
                    return new Tuple<int, bool>(EdgeGroup.EdgeIndex, false);

                // The transform is built only when no scan settings were given and the group is
                // not a self-cycle. The self-cycle branch never uses it, and with settings present
                // the targets see None.
                FSharpOption<FSharpMap<string, ScalarValue>> edgeTf =
                    (object)inputs == null && !EdgeGroup.IsSelfCycle
                        ? FSharpOption<FSharpMap<string, ScalarValue>>.Some(BuildEdgeTf(flowExitSpecs, TransformOf, OwnedOf, WriteMembersOf, TokenOf, specOf, EdgeGroup))
                        : null;

                int edgeIndex = EdgeGroup.EdgeIndex;
                bool ready;
                // A self-cycle is judged only by the work named by the first source. Targets,
                // phase, tokens and the edge transform play no part, and ScanWorkInvoker replaces
                // the candidate scan. Sources.Head throws on an empty list, so self-cycle groups
                // need at least one source.
                if (EdgeGroup.IsSelfCycle)
                {
                    string wid = EdgeGroup.Sources.Head.Ref;
                    FSharpOption<IrWork> found = MapModule.TryFind<string, IrWork>(wid, worksById);
                    bool workOk = (object)found == null
                        || EvaluateOrDefault(false, new ScanWorkInvoker(inputs, observer, ControlIr, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, found.Value));
                    ready = workOk && IsWorkAdmissible(index, globalGate, effOriginStage, wid);
                }
                else
                {
                    // All targets must pass ReadyEndpointPredicate. An empty target list yields
                    // ready = true.
                    ready = ListModule.ForAll<EndpointItem>(
                        new ReadyEndpointPredicate(inputs, observer, ControlIr, state, snap, index, worksById, globalGate, effOriginStage, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, tokenNext, EdgeGroup, edgeTf),
                        EdgeGroup.Targets);
                }
                return new Tuple<int, bool>(edgeIndex, ready);
            }
        }

        /// <summary>
        /// Deferred CanAdmitWork call for one work id, wrapped as a unit function so
        /// EvaluateOrDefault controls when it runs. The worksById[WorkId] lookup happens inside
        /// Invoke, so a missing id surfaces there, not at construction.
        /// </summary>
        [Serializable]
        internal sealed class WorkEvaluationThunk : FSharpFunc<Unit, bool>
        {
            public FSharpOption<MilsScanSettings> inputs;
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ControlProjectIr ControlIr;
            public ScanState state;
            public WorkIndex index;
            public FSharpMap<string, IrWork> worksById;
            public Lazy<GuardEnvironment> guardEnvLazy;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;
            public FSharpRef<int> observationOrdinal;
            public string WorkId;

            internal WorkEvaluationThunk(
                FSharpOption<MilsScanSettings> inputs,
                FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
                ControlProjectIr controlIr,
                ScanState state,
                WorkIndex index,
                FSharpMap<string, IrWork> worksById,
                Lazy<GuardEnvironment> guardEnvLazy,
                FSharpFunc<string, bool> finishOf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf,
                FSharpRef<int> observationOrdinal,
                string workId)
            {
                this.inputs = inputs;
                this.observer = observer;
                this.ControlIr = controlIr;
                this.state = state;
                this.index = index;
                this.worksById = worksById;
                this.guardEnvLazy = guardEnvLazy;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.pendingCallTf = pendingCallTf;
                this.observationOrdinal = observationOrdinal;
                this.WorkId = workId;
            }

            public override bool Invoke(Unit unitVar)
            {
                // Runs CanAdmitWork with the shared ref cells; observationOrdinal and the
                // transform maps it receives are the same cells the creator holds.
                return CanAdmitWork(inputs, observer, ControlIr, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, worksById[WorkId]);
            }
        }

        /// <summary>
        /// Per-work-id readiness test: the work must pass the admission thunk, with false given as
        /// the default, and then IsWorkAdmissible under the global gate and origin stage. Unlike
        /// the edge paths, an id missing from worksById is not treated as ready; its lookup happens
        /// in the thunk.
        /// </summary>
        [Serializable]
        internal sealed class WorkReadinessPredicate : FSharpFunc<string, bool>
        {
            public FSharpOption<MilsScanSettings> inputs;
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ControlProjectIr ControlIr;
            public ScanState state;
            public WorkIndex index;
            public FSharpMap<string, IrWork> worksById;
            public bool globalGate;
            public int effOriginStage;
            public Lazy<GuardEnvironment> guardEnvLazy;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;
            public FSharpRef<int> observationOrdinal;

            internal WorkReadinessPredicate(
                FSharpOption<MilsScanSettings> inputs,
                FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
                ControlProjectIr controlIr,
                ScanState state,
                WorkIndex index,
                FSharpMap<string, IrWork> worksById,
                bool globalGate,
                int effOriginStage,
                Lazy<GuardEnvironment> guardEnvLazy,
                FSharpFunc<string, bool> finishOf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf,
                FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf,
                FSharpRef<int> observationOrdinal)
            {
                this.inputs = inputs;
                this.observer = observer;
                this.ControlIr = controlIr;
                this.state = state;
                this.index = index;
                this.worksById = worksById;
                this.globalGate = globalGate;
                this.effOriginStage = effOriginStage;
                this.guardEnvLazy = guardEnvLazy;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.pendingCallTf = pendingCallTf;
                this.observationOrdinal = observationOrdinal;
            }

            public override bool Invoke(string wid)
            {
                // IsWorkAdmissible is reached only when the thunk evaluation returns true, so the
                // cheaper gate check never runs for works that fail admission.
                if (EvaluateOrDefault(false, new WorkEvaluationThunk(inputs, observer, ControlIr, state, index, worksById, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, wid)))
                    return IsWorkAdmissible(index, globalGate, effOriginStage, wid);
                return false;
            }
        }

        /// <summary>
        /// Stateless projection of an endpoint to its Ref. The shared Instance avoids allocating a
        /// new closure per use.
        /// </summary>
        [Serializable]
        internal sealed class EndpointNameSelector : FSharpFunc<EndpointItem, string>
        {
            internal EndpointNameSelector()
            {
            }

            public override string Invoke(EndpointItem target)
            {
                return target.Ref;
            }

            internal static readonly EndpointNameSelector Instance = new EndpointNameSelector();
        }

        /// <summary>
        /// True when the endpoint's Ref has an entry in snap, whatever its phase.
        /// </summary>
        [Serializable]
        internal sealed class ActiveTargetFilter : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            internal ActiveTargetFilter(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(EndpointItem target)
            {
                return MapModule.ContainsKey<string, WorkRuntimeState>(target.Ref, snap);
            }
        }

        /// <summary>
        /// Mutex test over one pair, for the batch of works in targets. When Left is a target,
        /// Right must be clear. When Right is a target, Left must be clear. A pair touching no
        /// target passes. Example: Left in targets and Right not, then Right is checked; if clear,
        /// the second test returns true without checking Left.
        /// </summary>
        [Serializable]
        internal sealed class MutexStartCheck : FSharpFunc<IrMutex, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            /// <summary>
            /// Start, reset and self-rearm flags by work id, shared with the caller and read
            /// through IsMutexPeerClear at each call.
            /// </summary>
            public FSharpRef<FSharpMap<string, bool>> startSig;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            /// <summary>
            /// Work ids already reserved for admission, read through IsMutexPeerClear along with
            /// the signal maps.
            /// </summary>
            public FSharpRef<FSharpSet<string>> admissionReserved;
            /// <summary>
            /// Work ids being considered for start together, against which both sides of each pair
            /// are matched.
            /// </summary>
            public FSharpSet<string> targets;

            internal MutexStartCheck(
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<FSharpMap<string, bool>> startSig,
                FSharpRef<FSharpMap<string, bool>> resetSig,
                FSharpRef<FSharpMap<string, bool>> selfRearm,
                FSharpRef<FSharpSet<string>> admissionReserved,
                FSharpSet<string> targets)
            {
                this.snap = snap;
                this.startSig = startSig;
                this.resetSig = resetSig;
                this.selfRearm = selfRearm;
                this.admissionReserved = admissionReserved;
                this.targets = targets;
            }

            public override bool Invoke(IrMutex pair)
            {
                // A failed check on the right peer ends the test at once, so the left peer is not
                // examined.
                if (targets.Contains(pair.Left) && !IsMutexPeerClear(snap, targets, startSig, resetSig, selfRearm, admissionReserved, pair.Right))
                    return false;
                if (!targets.Contains(pair.Right))
                    return true;
                return IsMutexPeerClear(snap, targets, startSig, resetSig, selfRearm, admissionReserved, pair.Left);
            }
        }

        /// <summary>
        /// Decides whether a mutex member counts as active. It does if it is Going, in targets,
        /// reserved or has a start signal. Otherwise, a member flagged for self-rearm is active
        /// unless it has a reset signal. The map indexers require the member to be a key in each
        /// map they reach, or they throw.
        /// </summary>
        [Serializable]
        internal sealed class MemberActivePredicate : FSharpFunc<string, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, bool>> startSig;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpSet<string>> admissionReserved;
            public FSharpSet<string> targets;

            internal MemberActivePredicate(
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<FSharpMap<string, bool>> startSig,
                FSharpRef<FSharpMap<string, bool>> resetSig,
                FSharpRef<FSharpMap<string, bool>> selfRearm,
                FSharpRef<FSharpSet<string>> admissionReserved,
                FSharpSet<string> targets)
            {
                this.snap = snap;
                this.startSig = startSig;
                this.resetSig = resetSig;
                this.selfRearm = selfRearm;
                this.admissionReserved = admissionReserved;
                this.targets = targets;
            }

            public override bool Invoke(string memberId)
            {
                // Members absent from snap are never active, and none of the signal maps are read
                // for them.
                if (!MapModule.ContainsKey<string, WorkRuntimeState>(memberId, snap))
                    return false;
                // Conditions are tested left to right, so startSig is indexed only when the member
                // is not Going, not a target and not reserved.
                if (snap[memberId].phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer)
                    || targets.Contains(memberId)
                    || admissionReserved.contents.Contains(memberId)
                    || startSig.contents[memberId])
                    return true;
                // Example: a Ready member that is not targeted, not reserved and has startSig
                // false. With selfRearm true and resetSig false it counts as active, while with
                // resetSig true it does not.
                if (selfRearm.contents[memberId])
                    return !resetSig.contents[memberId];
                return false;
            }
        }
    }
}
