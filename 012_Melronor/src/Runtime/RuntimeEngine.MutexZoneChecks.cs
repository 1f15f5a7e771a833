/*
 * Holds the closure objects the runtime scan uses to decide whether works and edge groups may be
 * admitted: mutex-pair and zone-capacity checks, endpoint filters and selectors, sort-key adapters
 * and deferred start checks. Most of them read one immutable snapshot map of WorkRuntimeState
 * keyed by work id, together with FSharpRef cells for start signals, reset signals, self re-arm
 * flags and the set reserved during the current scan. The cells are read through contents at each
 * Invoke, so a write made through a shared cell after construction is seen by every closure built
 * over it. There are two families of admission checks: one tests a whole target set, with zones
 * allowed up to capacity, and one tests a single candidate, with zones needing a free slot.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    internal sealed partial class MutexAdmissionCheck : FSharpFunc<IrMutex, bool>
    {
        /// <summary>
        /// Stores the snapshot and the shared cells as given; the refs themselves are kept, not
        /// their contents, so each Invoke sees the cell values current at call time.
        /// </summary>
        [DebuggerNonUserCode]
        internal MutexAdmissionCheck(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpSet<string>> admissionReserved, FSharpSet<string> targets)
        {
            this.snap = snap;
            this.startSig = startSig;
            this.resetSig = resetSig;
            this.selfRearm = selfRearm;
            this.admissionReserved = admissionReserved;
            this.targets = targets;
        }

        /// <summary>
        /// Returns true when the pair does not block the target set: each side that is a target
        /// requires the opposite side to pass IsMutexPeerClear, and a pair with neither side in
        /// targets passes without any lookup.
        /// </summary>
        public override bool Invoke(IrMutex pair)
        {
            // A target on the left needs its right-hand peer clear; failing that the pair blocks
            // at once and the right side is never examined.
            if (targets.Contains(pair.Left) && !IsMutexPeerClear(snap, targets, startSig, resetSig, selfRearm, admissionReserved, pair.Right))
            {
                return false;
            }
            // Reached when the left side is not a target or its peer was clear, so a non-target
            // right side leaves nothing more to check.
            if (!targets.Contains(pair.Right))
            {
                return true;
            }
            // Reached only with the right side a target, so here the left side is its peer; when
            // both sides are targets, both peers have now been tested.
            return IsMutexPeerClear(snap, targets, startSig, resetSig, selfRearm, admissionReserved, pair.Left);
        }
    }

    /// <summary>
    /// Decides whether a zone member counts against the zone's capacity. A member counts when it is
    /// Going, is one of the targets, is reserved this scan, has its start signal set, or is self
    /// re-armed with no reset signal. Members missing from the snapshot never count.
    /// </summary>
    [Serializable]
    internal sealed class MemberEligibilityPredicate : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Immutable per-work state for this scan; a member id absent from it is not counted.
        /// </summary>
        public FSharpMap<string, WorkRuntimeState> snap;

        /// <summary>
        /// The signal maps are indexed directly, so any member that reaches one of these lookups
        /// must have an entry or Invoke throws KeyNotFoundException.
        /// </summary>
        public FSharpRef<FSharpMap<string, bool>> startSig;

        public FSharpRef<FSharpMap<string, bool>> resetSig;

        public FSharpRef<FSharpMap<string, bool>> selfRearm;

        public FSharpRef<FSharpSet<string>> admissionReserved;

        /// <summary>
        /// Works being admitted together; they count against each zone as if already running.
        /// </summary>
        public FSharpSet<string> targets;

        [DebuggerNonUserCode]
        internal MemberEligibilityPredicate(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpSet<string>> admissionReserved, FSharpSet<string> targets)
        {
            this.snap = snap;
            this.startSig = startSig;
            this.resetSig = resetSig;
            this.selfRearm = selfRearm;
            this.admissionReserved = admissionReserved;
            this.targets = targets;
        }

        /// <summary>
        /// Example: a Ready member that is not a target, not reserved, has startSig false,
        /// selfRearm true and resetSig false returns true; the same member with resetSig true
        /// returns false.
        /// </summary>
        public override bool Invoke(string memberId)
        {
            if (snap.ContainsKey(memberId))
            {
                Phase eth = snap[memberId].phaseValue;
                Phase tag = Phase.Going;
                // A Going member counts outright, so none of the signal maps is consulted for it.
                if (!eth.Equals(tag, LanguagePrimitives.GenericEqualityComparer))
                {
                    // Any one of target, reserved or start-signalled is enough to count, and the
                    // start signal is only looked up once the two set checks have failed.
                    if (!targets.Contains(memberId) && !admissionReserved.contents.Contains(memberId) && !startSig.contents[memberId])
                    {
                        // The last case that can still count is a self re-armed member whose reset
                        // has not been signalled; every other member falls through to false.
                        if (selfRearm.contents[memberId])
                        {
                            return !resetSig.contents[memberId];
                        }
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Passes a zone when the members that MemberEligibilityPredicate counts, the targets included,
    /// do not exceed its capacity.
    /// </summary>
    [Serializable]
    internal sealed class ZoneCapacityCheck : FSharpFunc<IrZoneMutex, bool>
    {
        public FSharpMap<string, WorkRuntimeState> snap;

        public FSharpRef<FSharpMap<string, bool>> startSig;

        public FSharpRef<FSharpMap<string, bool>> resetSig;

        public FSharpRef<FSharpMap<string, bool>> selfRearm;

        public FSharpRef<FSharpSet<string>> admissionReserved;

        public FSharpSet<string> targets;

        [DebuggerNonUserCode]
        internal ZoneCapacityCheck(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpSet<string>> admissionReserved, FSharpSet<string> targets)
        {
            this.snap = snap;
            this.startSig = startSig;
            this.resetSig = resetSig;
            this.selfRearm = selfRearm;
            this.admissionReserved = admissionReserved;
            this.targets = targets;
        }

        public override bool Invoke(IrZoneMutex zone)
        {
            // Filtering runs before Distinct, so a member listed twice in the zone is counted once
            // if it qualifies.
            FSharpList<string> fSharpList = ListModule.Filter(new MemberEligibilityPredicate(snap, startSig, resetSig, selfRearm, admissionReserved, targets), zone.Members);
            // Uses <= because the targets are already inside the count. Example: capacity 2,
            // members A Going, B a target and C idle with no signals gives 2 <= 2, so the zone
            // passes; had C been reserved the count of 3 would fail it.
            return ListModule.Distinct(fSharpList).Length <= zone.Capacity;
        }
    }

    /// <summary>
    /// Projects a tagged (item, key) pair onto its four-part key, so works and edge groups held in
    /// one list can be ordered by the same key.
    /// </summary>
    [Serializable]
    internal sealed class SortKeySelector : FSharpFunc<Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>>, Tuple<EligStampKey, int, int, int>>
    {
        /// <summary>
        /// One shared stateless instance, created by the static constructor.
        /// </summary>
        internal static readonly SortKeySelector Instance;

        [DebuggerNonUserCode]
        internal SortKeySelector()
        {
        }

        public override Tuple<EligStampKey, int, int, int> Invoke(Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>> tupledArg)
        {
            // Only the key is returned; the Choice payload plays no part in ordering.
            return tupledArg.Item2;
        }

        static SortKeySelector()
        {
            Instance = new SortKeySelector();
        }
    }

    /// <summary>
    /// Tags a work as the first Choice case and pairs it with the key that workSortKey gives for
    /// its id.
    /// </summary>
    [Serializable]
    internal sealed class WorkToSortKey : FSharpFunc<IrWork, Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>>>
    {
        public FSharpFunc<string, Tuple<EligStampKey, int, int, int>> workSortKey;

        [DebuggerNonUserCode]
        internal WorkToSortKey(FSharpFunc<string, Tuple<EligStampKey, int, int, int>> workSortKey)
        {
            this.workSortKey = workSortKey;
        }

        public override Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>> Invoke(IrWork w)
        {
            // The key is looked up by w.Id, not by the work object, so two works with the same id
            // receive the same key.
            return new Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>>(FSharpChoice<IrWork, IrEdgeGroup>.NewChoice1Of2(w), workSortKey.Invoke(w.Id));
        }
    }

    /// <summary>
    /// Tags an edge group as the second Choice case and pairs it with the key from edgeSortKey,
    /// which takes the whole group.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupToSortKey : FSharpFunc<IrEdgeGroup, Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>>>
    {
        public FSharpFunc<IrEdgeGroup, Tuple<EligStampKey, int, int, int>> edgeSortKey;

        [DebuggerNonUserCode]
        internal EdgeGroupToSortKey(FSharpFunc<IrEdgeGroup, Tuple<EligStampKey, int, int, int>> edgeSortKey)
        {
            this.edgeSortKey = edgeSortKey;
        }

        public override Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>> Invoke(IrEdgeGroup ed)
        {
            // Choice2Of2 lets a consumer tell edge groups apart from works after the mixed list
            // has been ordered.
            return new Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>>(FSharpChoice<IrWork, IrEdgeGroup>.NewChoice2Of2(ed), edgeSortKey.Invoke(ed));
        }
    }

    [Serializable]
    internal sealed partial class CandidateMutexFilter : FSharpFunc<IrMutex, bool>
    {
        public FSharpMap<string, WorkRuntimeState> snap;

        public FSharpRef<FSharpMap<string, bool>> resetSig;

        public FSharpRef<FSharpMap<string, bool>> selfRearm;

        public FSharpRef<FSharpSet<string>> admissionReserved;

        /// <summary>
        /// The work being tested; only its Id is read, to find which side of each pair it sits on.
        /// </summary>
        public IrWork candidate;

        [DebuggerNonUserCode]
        internal CandidateMutexFilter(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpSet<string>> admissionReserved, IrWork candidate)
        {
            this.snap = snap;
            this.resetSig = resetSig;
            this.selfRearm = selfRearm;
            this.admissionReserved = admissionReserved;
            this.candidate = candidate;
        }
        /// <summary>
        /// A mutex pair blocks the candidate while its peer is busy: Going or tail active, Finished
        /// holding a token, reserved this scan, or re-armed without a reset. Pairs without the
        /// candidate never block.
        /// </summary>
        public override bool Invoke(global::Melronor.Ir.IrMutex m)
        {
            // The candidate matches Left before Right, so a pair naming the candidate on both
            // sides yields the candidate itself as its own peer.
            string peer = string.Equals(m.Left, candidate.Id) ? m.Right : string.Equals(m.Right, candidate.Id) ? m.Left : null;
            // A pair that does not involve the candidate, or whose peer has no state in the
            // snapshot, never blocks.
            if (peer == null || !snap.ContainsKey(peer)) return true;
            WorkRuntimeState s = snap[peer];
            // Any one busy condition on the peer blocks the candidate; a Finished peer blocks only
            // while its tokenRootIdValue is positive.
            if (s.phaseValue.IsGoing || s.tailActiveFlag || (s.phaseValue.IsFinish && s.tokenRootIdValue > 0) || admissionReserved.contents.Contains(peer)) return false;
            // Unlike the target-set check, the start signal is not consulted; a peer that is self
            // re-armed and not yet reset still blocks.
            return !(selfRearm.contents[peer] && !resetSig.contents[peer]);
        }
    }

    /// <summary>
    /// Decides whether a zone member already holds a slot when a single candidate is tested: it
    /// holds one if it is Going, reserved this scan, or self re-armed with no reset signal. Start
    /// signals and target membership are not considered here.
    /// </summary>
    [Serializable]
    internal sealed class AdmissionEligibilityPredicate : FSharpFunc<string, bool>
    {
        public FSharpMap<string, WorkRuntimeState> snap;

        public FSharpRef<FSharpMap<string, bool>> resetSig;

        public FSharpRef<FSharpMap<string, bool>> selfRearm;

        public FSharpRef<FSharpSet<string>> admissionReserved;

        [DebuggerNonUserCode]
        internal AdmissionEligibilityPredicate(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpSet<string>> admissionReserved)
        {
            this.snap = snap;
            this.resetSig = resetSig;
            this.selfRearm = selfRearm;
            this.admissionReserved = admissionReserved;
        }

        /// <summary>
        /// Missing from the snapshot gives false, Going gives true, reserved gives true, and
        /// otherwise the outcome rests on selfRearm and resetSig, both of which must then contain
        /// the id.
        /// </summary>
        public override bool Invoke(string memberId)
        {
            if (snap.ContainsKey(memberId))
            {
                Phase eth = snap[memberId].phaseValue;
                Phase tag = Phase.Going;
                if (!eth.Equals(tag, LanguagePrimitives.GenericEqualityComparer))
                {
                    // Reservation is checked before the signal maps, so a reserved member never
                    // needs entries in them.
                    if (!admissionReserved.contents.Contains(memberId))
                    {
                        if (selfRearm.contents[memberId])
                        {
                            return !resetSig.contents[memberId];
                        }
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Passes a zone unless it contains the candidate and its occupied slots already reach
    /// capacity; zones without the candidate never restrict it.
    /// </summary>
    [Serializable]
    internal sealed class CandidateZoneCapacityCheck : FSharpFunc<IrZoneMutex, bool>
    {
        public FSharpMap<string, WorkRuntimeState> snap;

        public FSharpRef<FSharpMap<string, bool>> resetSig;

        public FSharpRef<FSharpMap<string, bool>> selfRearm;

        public FSharpRef<FSharpSet<string>> admissionReserved;

        public IrWork candidate;

        [DebuggerNonUserCode]
        internal CandidateZoneCapacityCheck(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpSet<string>> admissionReserved, IrWork candidate)
        {
            this.snap = snap;
            this.resetSig = resetSig;
            this.selfRearm = selfRearm;
            this.admissionReserved = admissionReserved;
            this.candidate = candidate;
        }

        public override bool Invoke(IrZoneMutex zone)
        {
            string id = candidate.Id;
            FSharpList<string> members = zone.Members;
            string y = id;
            // Only zones that list the candidate's id can block it.
            if (ContainsString(id, y, members))
            {
                // Distinct runs before filtering here, which gives the same count as filtering
                // first, since eligibility depends only on the id.
                FSharpList<string> source = ListModule.Distinct(zone.Members);
                // Strict < leaves room for the candidate. Example: capacity 1 and one other member
                // Going gives 1 < 1, false, so the candidate is held back; with that member idle
                // and unsignalled the count is 0 and it passes.
                return ListModule.Filter<string>(new AdmissionEligibilityPredicate(snap, resetSig, selfRearm, admissionReserved), source).Length < zone.Capacity;
            }
            // A zone that does not list the candidate always passes.
            return true;
        }
    }

    /// <summary>
    /// Keeps only the endpoints whose Ref has state in the snapshot.
    /// </summary>
    [Serializable]
    internal sealed class KnownEndpointFilter : FSharpFunc<EndpointItem, bool>
    {
        public FSharpMap<string, WorkRuntimeState> snap;

        [DebuggerNonUserCode]
        internal KnownEndpointFilter(FSharpMap<string, WorkRuntimeState> snap)
        {
            this.snap = snap;
        }

        public override bool Invoke(EndpointItem s)
        {
            // Selectors such as EndpointTokenSelector2 index the snapshot directly, and applying
            // them only to endpoints kept here avoids a KeyNotFoundException.
            return snap.ContainsKey(s.Ref);
        }
    }

    /// <summary>
    /// Maps an endpoint to the execIdValue of the work it refers to.
    /// </summary>
    [Serializable]
    internal sealed class EndpointTokenSelector2 : FSharpFunc<EndpointItem, int>
    {
        public FSharpMap<string, WorkRuntimeState> snap;

        [DebuggerNonUserCode]
        internal EndpointTokenSelector2(FSharpMap<string, WorkRuntimeState> snap)
        {
            this.snap = snap;
        }

        public override int Invoke(EndpointItem s)
        {
            // The snapshot indexer throws KeyNotFoundException for a Ref with no state.
            return snap[s.Ref].execIdValue;
        }
    }

    /// <summary>
    /// Keeps the source endpoints that count as finished for an edge group. The source work must be
    /// in the Finish phase, and a non-origin source of a transfer edge in a flow that carries
    /// tokens must also hold a positive token root and must not be initially finished.
    /// </summary>
    [Serializable]
    internal sealed class FinishedEndpointFilter : FSharpFunc<EndpointItem, bool>
    {
        public FSharpMap<string, WorkRuntimeState> snap;

        public FSharpMap<string, IrWork> worksById;

        /// <summary>
        /// System and flow name pairs that always count as carrying tokens.
        /// </summary>
        public FSharpSet<Tuple<string, string>> productFlows;

        /// <summary>
        /// Per-flow flag for the other flows; a flow with no entry counts as carrying none.
        /// </summary>
        public FSharpMap<Tuple<string, string>, bool> anyTokenByFlow;

        public IrEdgeGroup edgeGroup;

        [DebuggerNonUserCode]
        internal FinishedEndpointFilter(FSharpMap<string, WorkRuntimeState> snap, FSharpMap<string, IrWork> worksById, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<Tuple<string, string>, bool> anyTokenByFlow, IrEdgeGroup edgeGroup)
        {
            this.snap = snap;
            this.worksById = worksById;
            this.productFlows = productFlows;
            this.anyTokenByFlow = anyTokenByFlow;
            this.edgeGroup = edgeGroup;
        }

        public override bool Invoke(EndpointItem s)
        {
            // worksById is indexed directly, so every endpoint Ref must name a known work or
            // Invoke throws.
            IrWork irWork = worksById[s.Ref];
            string systemName = irWork.SystemName;
            string flowName = irWork.FlowName;
            Tuple<string, string> item = new Tuple<string, string>(systemName, flowName);
            bool flag;
            // Outside productFlows, TryFind returning None, which is null, gives false; a stored
            // false also gives false.
            if (!productFlows.Contains(item))
            {
                FSharpOption<bool> fSharpOption = MapModule.TryFind(item, anyTokenByFlow);
                flag = ((!(fSharpOption != null)) ? false : fSharpOption.Value);
            }
            else
            {
                flag = true;
            }
            bool flag2 = flag;
            Phase eth = snap[s.Ref].phaseValue;
            Phase tag = Phase.Finish;
            // A source that is not Finish is rejected whatever the edge kind.
            if (!eth.Equals(tag, LanguagePrimitives.GenericEqualityComparer))
            {
                return false;
            }
            // Only transfer edges from non-origin works in token-carrying flows need the token
            // test; every other Finished source is accepted.
            if (edgeGroup.IsTransfer && !irWork.IsOriginWork && flag2)
            {
                bool flag3;
                if (!snap[s.Ref].initialFinishedFlag)
                {
                    // Reached only when the work was not initially finished. Example:
                    // tokenRootIdValue 0 rejects the source, while 3 keeps it.
                    flag3 = snap[s.Ref].tokenRootIdValue <= 0;
                }
                else
                {
                    flag3 = true;
                }
                // An initially finished source is rejected here even if it holds a token root.
                if (flag3)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Maps a work id to its tokenRootIdValue in the snapshot; the lookup throws for an id with no
    /// state.
    /// </summary>
    [Serializable]
    internal sealed class TokenCountSelector2 : FSharpFunc<string, int>
    {
        public FSharpMap<string, WorkRuntimeState> snap;

        [DebuggerNonUserCode]
        internal TokenCountSelector2(FSharpMap<string, WorkRuntimeState> snap)
        {
            this.snap = snap;
        }

        public override int Invoke(string sWid)
        {
            return snap[sWid].tokenRootIdValue;
        }
    }

    /// <summary>
    /// Holds every argument CanStartWork needs so the start test can run later, when Invoke is
    /// called with unit. Each call runs the check again.
    /// </summary>
    [Serializable]
    internal sealed class DeferredWorkCheck : FSharpFunc<Unit, bool>
    {
        public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

        public ControlProjectIr ir;

        public ScanState state;

        public WorkIndex index;

        public GuardEnvironment guardEnv;

        public FSharpFunc<string, bool> finishOf;

        /// <summary>
        /// Shared cells passed to CanStartWork as refs, so it works on whatever they hold when the
        /// deferred check runs, not at construction time.
        /// </summary>
        public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

        public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

        public FSharpRef<int> observationOrdinal;

        public IrWork work;

        [DebuggerNonUserCode]
        internal DeferredWorkCheck(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, IrWork work)
        {
            this.observer = observer;
            this.ir = ir;
            this.state = state;
            this.index = index;
            this.guardEnv = guardEnv;
            this.finishOf = finishOf;
            this.workTf = workTf;
            this.pendingEdgeTf = pendingEdgeTf;
            this.observationOrdinal = observationOrdinal;
            this.work = work;
        }

        public override bool Invoke(Unit _unitVar0)
        {
            // Every captured value is forwarded unchanged and in the same order as CanStartWork's
            // parameters.
            return CanStartWork(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, work);
        }
    }

    /// <summary>
    /// Deferred start test for a work reached through an edge group, which chooses between the
    /// plain and the transfer-aware start check when invoked.
    /// </summary>
    [Serializable]
    internal sealed class DeferredEdgeCheck : FSharpFunc<Unit, bool>
    {
        public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

        public ControlProjectIr ir;

        public ScanState state;

        public WorkIndex index;

        public GuardEnvironment guardEnv;

        public FSharpFunc<string, bool> finishOf;

        public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

        public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

        public FSharpRef<int> observationOrdinal;

        public IrEdgeGroup edgeGroup;

        /// <summary>
        /// Values the edge would carry into the work; null means None, and in that case no transfer
        /// variant is used.
        /// </summary>
        public FSharpOption<FSharpMap<string, ScalarValue>> candEdgeTfOpt;

        public IrWork work;

        [DebuggerNonUserCode]
        internal DeferredEdgeCheck(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, IrEdgeGroup edgeGroup, FSharpOption<FSharpMap<string, ScalarValue>> candEdgeTfOpt, IrWork work)
        {
            this.observer = observer;
            this.ir = ir;
            this.state = state;
            this.index = index;
            this.guardEnv = guardEnv;
            this.finishOf = finishOf;
            this.workTf = workTf;
            this.pendingEdgeTf = pendingEdgeTf;
            this.observationOrdinal = observationOrdinal;
            this.edgeGroup = edgeGroup;
            this.candEdgeTfOpt = candEdgeTfOpt;
            this.work = work;
        }

        public override bool Invoke(Unit _unitVar0)
        {
            // The transfer variant is used only when values exist and EdgeTransfersToWork holds
            // for this edge and work; otherwise the plain CanStartWork test decides.
            if (candEdgeTfOpt == null || !EdgeTransfersToWork(edgeGroup, work))
            {
                return CanStartWork(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, work);
            }
            FSharpOption<FSharpMap<string, ScalarValue>> fSharpOption = candEdgeTfOpt;
            FSharpMap<string, ScalarValue> candTf = fSharpOption.Value;
            // The unwrapped values are passed as candTf, just before the work, alongside the same
            // shared cells the plain check receives.
            return CanStartWorkWithTransfer(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, candTf, work);
        }
    }

    [Serializable]
    internal sealed partial class AdmissionFilter : FSharpFunc<EndpointItem, bool>
    {
        /// <summary>
        /// Optional ControlRuntimeDecision sink of the same type that the deferred checks pass to
        /// CanStartWork; null stands for None.
        /// </summary>
        public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

        public ControlProjectIr ir;

        public ScanState state;

        /// <summary>
        /// Immutable per-work state, the same kind of snapshot the zone, mutex and endpoint
        /// closures read.
        /// </summary>
        public FSharpMap<string, WorkRuntimeState> snap;

        public WorkIndex index;

        public FSharpMap<string, IrWork> worksById;

        public bool globalGate;

        public int effOriginStage;

        public GuardEnvironment guardEnv;

        public FSharpFunc<string, bool> finishOf;

        public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;

        public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;

        public FSharpRef<int> observationOrdinal;

        /// <summary>
        /// startSig, tokenNext and admissionReserved are ref cells, so a write through any of them
        /// is seen by every closure holding the same cell, the capacity and mutex checks included.
        /// </summary>
        public FSharpRef<FSharpMap<string, bool>> startSig;

        public FSharpRef<FSharpMap<string, int>> tokenNext;

        public FSharpRef<FSharpSet<string>> admissionReserved;

        public IrEdgeGroup edgeGroup;

        public bool srcReady;

        /// <summary>
        /// Optional edge values of the same type DeferredEdgeCheck takes; null stands for None.
        /// </summary>
        public FSharpOption<FSharpMap<string, ScalarValue>> candEdgeTfOpt;
    }
}
