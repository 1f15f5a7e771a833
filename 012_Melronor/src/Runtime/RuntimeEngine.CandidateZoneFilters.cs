/*
 * Closures built during a scan decide whether a work or an edge group may be admitted. Zone
 * filters compare counts of busy members with a zone's Capacity, and mutex and peer predicates
 * reject a candidate while a paired work is busy. Sort-key mappers tag works and edge groups so
 * both can share one keyed list, endpoint selectors read finish and counter state, and two thunks
 * defer an admission check until they are called. Every closure reads the same immutable snapshot
 * map of WorkRuntimeState together with FSharpRef cells for start and reset signals, self-rearm
 * flags and the reserved set. Those cells are read when a closure is invoked, so updates made
 * between building and calling a closure change its answer. Several closures build another per
 * call: ReservedTargetCheck builds PeerBlockingPredicate, ZoneAdmissionFilter builds
 * MemberActivePredicate, CandidateContext builds MutexCandidateFilter and ZoneHasRoomForCandidate
 * builds MemberBlockingCheck.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Passes a zone mutex when the members accepted by MemberActivePredicate, each counted
        /// once, number no more than Capacity; with Capacity 2, Members [A; B; A; C] and A, B
        /// accepted, the filtered list [A; B; A] has 2 distinct ids and 2 &lt;= 2 passes, while
        /// accepting C too gives 3 and fails.
        /// </summary>
        [Serializable]
        internal sealed class ZoneAdmissionFilter : FSharpFunc<IrZoneMutex, bool>
        {
            /// <summary>
            /// An immutable F# Map, so the state it holds is fixed when this object is built.
            /// </summary>
            public FSharpMap<string, WorkRuntimeState> snap;
            /// <summary>
            /// The FSharpRef fields are shared mutable cells: their contents are read on each
            /// Invoke, so signals or reservations recorded after construction still take effect.
            /// </summary>
            public FSharpRef<FSharpMap<string, bool>> startSig;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpSet<string>> admissionReserved;
            /// <summary>
            /// Handed unchanged to every MemberActivePredicate this filter builds.
            /// </summary>
            public FSharpSet<string> targets;

            [DebuggerNonUserCode]
            internal ZoneAdmissionFilter(
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> startSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm,
                FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> admissionReserved,
                FSharpSet<string> targets)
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
                // Filter keeps list order and duplicates, so an id listed twice in Members passes
                // through twice here.
                FSharpList<string> mf
                    = Microsoft.FSharp.Collections.ListModule.Filter(
                        new MemberActivePredicate(snap, startSig, resetSig, selfRearm, admissionReserved, targets),
                        zone.Members);

                // Distinct removes those duplicates before counting; the test is <=, so a zone
                // filled exactly to Capacity still passes.
                return Microsoft.FSharp.Collections.ListModule.Distinct(
                        mf).Length <= zone.Capacity;
            }
        }

        /// <summary>
        /// Answers, for one peer of target, whether that peer leaves target clear: true only if the
        /// peer is outside targets, not Going, not tail-active, has no hold conflict, is not
        /// reserved, has no start signal and is not re-armed without a reset.
        /// </summary>
        [Serializable]
        internal sealed class PeerBlockingPredicate : FSharpFunc<IrWork, bool>
        {
            public ControlProjectIr ControlIr;
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, bool>> startSig;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpSet<string>> admissionReserved;
            public FSharpSet<string> targets;
            /// <summary>
            /// Used only in the allowsHoldHandoff query, which pairs it with each peer.
            /// </summary>
            public string target;

            [DebuggerNonUserCode]
            internal PeerBlockingPredicate(
                ControlProjectIr ir,
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> startSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm,
                FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> admissionReserved,
                FSharpSet<string> targets,
                string target)
            {
                this.ControlIr = ir;
                this.snap = snap;
                this.startSig = startSig;
                this.resetSig = resetSig;
                this.selfRearm = selfRearm;
                this.admissionReserved = admissionReserved;
                this.targets = targets;
                this.target = target;
            }

            public override bool Invoke(IrWork peer)
            {
                // Because && short-circuits, a peer in targets is never looked up in snap; any
                // other id must be a key of snap, or the F# Map indexer throws
                // KeyNotFoundException.
                if (!targets.Contains(peer.Id)
                    && !object.Equals(snap[peer.Id].phaseValue, Phase.Going)
                    && !snap[peer.Id].tailActiveFlag)
                {
                    // The conflict is set only when allowsHoldHandoff is false for (target, peer)
                    // and the peer has latchMemFlag or outputIntentFlag; with handoff false and
                    // latchMemFlag true the peer conflicts and the method returns false.
                    var conflict
                        = (PassiveSystemResources.allowsHoldHandoff(
                                 ControlIr,
                                 target,
                                 peer.Id)
                           || (!(snap[peer.Id].latchMemFlag)
                               && !(snap[peer.Id].outputIntentFlag))) ?
                                  false
                                  : true;

                    // startSig and selfRearm are indexed directly, so peer.Id must be a key in
                    // both; resetSig is read only when selfRearm is true, and a re-armed peer
                    // counts as clear once its reset signal is set.
                    return !(conflict)
                           && !admissionReserved.contents.Contains(peer.Id)
                           && !startSig.contents[peer.Id]
                           && !(selfRearm.contents[peer.Id]
                                && !resetSig.contents[peer.Id]);
                }

                // Peers in targets, Going or tail-active land here, so a single such peer is
                // enough to fail ReservedTargetCheck.
                return false;
            }
        }

        /// <summary>
        /// A target passes when every peer that PassiveSystemResources.peers lists for it satisfies
        /// PeerBlockingPredicate; a target with no peers passes, because ForAll on an empty list is
        /// true.
        /// </summary>
        [Serializable]
        internal sealed class ReservedTargetCheck : FSharpFunc<string, bool>
        {
            public ControlProjectIr ControlIr;
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, bool>> startSig;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpSet<string>> admissionReserved;
            public FSharpSet<string> targets;

            [DebuggerNonUserCode]
            internal ReservedTargetCheck(
                ControlProjectIr ir,
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> startSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm,
                FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> admissionReserved,
                FSharpSet<string> targets)
            {
                this.ControlIr = ir;
                this.snap = snap;
                this.startSig = startSig;
                this.resetSig = resetSig;
                this.selfRearm = selfRearm;
                this.admissionReserved = admissionReserved;
                this.targets = targets;
            }

            public override bool Invoke(string target)
            {
                // Each call builds a fresh predicate bound to this target; ForAll stops at the
                // first peer that fails.
                return Microsoft.FSharp.Collections.ListModule.ForAll(
                    new PeerBlockingPredicate(ControlIr, snap, startSig, resetSig, selfRearm, admissionReserved, targets, target),
                    PassiveSystemResources.peers(ControlIr, target));
            }
        }

        /// <summary>
        /// Takes the key tuple out of the (item, key) pairs that WorkSortKeyMapper and
        /// EdgeSortKeyMapper produce, so works and edge groups can be ordered by one shared key
        /// type.
        /// </summary>
        [Serializable]
        internal sealed class SortKeySelector2 : FSharpFunc<
            Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>>,
            Tuple<EligStampKey, int, int, int>>
        {
            [DebuggerNonUserCode]
            internal SortKeySelector2()
            {
            }

            public override Tuple<EligStampKey, int, int, int> Invoke(
                Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>> tupledArg)
            {
                return tupledArg.Item2;
            }

            /// <summary>
            /// The selector holds no state, so this single shared instance serves every caller.
            /// </summary>
            internal static readonly SortKeySelector2 Identity = new SortKeySelector2();
        }

        /// <summary>
        /// Tags a work as Choice1Of2 and pairs it with workSortKey applied to its Id, which gives
        /// works the same element type as the edge groups that EdgeSortKeyMapper tags as
        /// Choice2Of2.
        /// </summary>
        [Serializable]
        internal sealed class WorkSortKeyMapper : FSharpFunc<IrWork,
            Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>>>
        {
            public FSharpFunc<string, Tuple<EligStampKey, int, int, int>> workSortKey;

            [DebuggerNonUserCode]
            internal WorkSortKeyMapper(FSharpFunc<string, Tuple<EligStampKey, int, int, int>> workSortKey)
            {
                this.workSortKey = workSortKey;
            }

            public override Tuple<
                FSharpChoice<IrWork, IrEdgeGroup>,
                Tuple<EligStampKey, int, int, int>> Invoke(IrWork w)
            {
                // The key is computed once here, at mapping time, not again during sorting.
                return new Tuple<
                    FSharpChoice<IrWork, IrEdgeGroup>,
                    Tuple<EligStampKey, int, int, int>>(
                        FSharpChoice<IrWork, IrEdgeGroup>.NewChoice1Of2(w),
                        workSortKey.Invoke(w.Id));
            }
        }

        /// <summary>
        /// Counterpart of WorkSortKeyMapper for edge groups, which take Choice2Of2; here the key
        /// function receives the whole group rather than an id.
        /// </summary>
        [Serializable]
        internal sealed class EdgeSortKeyMapper : FSharpFunc<IrEdgeGroup,
            Tuple<FSharpChoice<IrWork, IrEdgeGroup>, Tuple<EligStampKey, int, int, int>>>
        {
            public FSharpFunc<IrEdgeGroup, Tuple<EligStampKey, int, int, int>> edgeSortKey;

            [DebuggerNonUserCode]
            internal EdgeSortKeyMapper(FSharpFunc<IrEdgeGroup, Tuple<EligStampKey, int, int, int>> edgeSortKey)
            {
                this.edgeSortKey = edgeSortKey;
            }

            public override Tuple<
                FSharpChoice<IrWork, IrEdgeGroup>,
                Tuple<EligStampKey, int, int, int>> Invoke(IrEdgeGroup ed)
            {
                return new Tuple<
                    FSharpChoice<IrWork, IrEdgeGroup>,
                    Tuple<EligStampKey, int, int, int>>(
                        FSharpChoice<IrWork, IrEdgeGroup>.NewChoice2Of2(ed),
                        edgeSortKey.Invoke(ed));
            }
        }

        [Serializable]
        internal sealed partial class CandidateContext : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// Works tested by this predicate are checked against candidate; the other state is
            /// handed to each MutexCandidateFilter it creates.
            /// </summary>
            public ControlProjectIr ControlIr;
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpSet<string>> admissionReserved;
            public IrWork candidate;

            [DebuggerNonUserCode]
            internal CandidateContext(
                ControlProjectIr ir,
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm,
                FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> admissionReserved,
                IrWork candidate)
            {
                this.ControlIr = ir;
                this.snap = snap;
                this.resetSig = resetSig;
                this.selfRearm = selfRearm;
                this.admissionReserved = admissionReserved;
                this.candidate = candidate;
            }
            /// <summary>True when work w does not hold the candidate back through a mutex pair.</summary>
            public override bool Invoke(IrWork w)
            {
                // Every mutex is scanned on each call; one naming candidate and w in either order
                // counts as a pair, and when no mutex pairs them the method returns true.
                foreach (IrMutex m in ControlIr.Mutexes)
                {
                    bool pairs = (string.Equals(m.Left, candidate.Id) && string.Equals(m.Right, w.Id)) || (string.Equals(m.Right, candidate.Id) && string.Equals(m.Left, w.Id));
                    // The filter resolves the peer on its own side, which for a pairing mutex is
                    // w; the first pair that blocks ends the loop with false.
                    if (pairs && !new MutexCandidateFilter(snap, resetSig, selfRearm, admissionReserved, candidate).Invoke(m)) return false;
                }
                return true;
            }
        }

        [Serializable]
        internal sealed partial class MutexCandidateFilter : FSharpFunc<IrMutex, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpSet<string>> admissionReserved;
            public IrWork candidate;

            [DebuggerNonUserCode]
            internal MutexCandidateFilter(
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm,
                FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> admissionReserved,
                IrWork candidate)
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
                // The peer is whichever side is not matched first: Left is tested before Right, so
                // a mutex with both sides equal to candidate yields the candidate itself, and a
                // mutex that does not name candidate yields null.
                string peer = string.Equals(m.Left, candidate.Id) ? m.Right : string.Equals(m.Right, candidate.Id) ? m.Left : null;
                // A mutex without the candidate, or a peer missing from snap, never blocks.
                if (peer == null || !snap.ContainsKey(peer)) return true;
                WorkRuntimeState s = snap[peer];
                // A Finished peer blocks only while tokenRootIdValue > 0; a Finished peer with 0
                // falls through to the rearm test.
                if (s.phaseValue.IsGoing || s.tailActiveFlag || (s.phaseValue.IsFinish && s.tokenRootIdValue > 0) || admissionReserved.contents.Contains(peer)) return false;
                // Blocks a peer re-armed without a reset; selfRearm is indexed directly, so a peer
                // present in snap must also be a key of that map.
                return !(selfRearm.contents[peer] && !resetSig.contents[peer]);
            }
        }

        /// <summary>
        /// Marks a zone member as occupying a slot when it is Going, reserved, or re-armed without
        /// a reset; tail-active and Finished states are not tested here, and ids missing from snap
        /// are not counted.
        /// </summary>
        [Serializable]
        internal sealed class MemberBlockingCheck : FSharpFunc<string, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpSet<string>> admissionReserved;

            [DebuggerNonUserCode]
            internal MemberBlockingCheck(
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm,
                FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> admissionReserved)
            {
                this.snap = snap;
                this.resetSig = resetSig;
                this.selfRearm = selfRearm;
                this.admissionReserved = admissionReserved;
            }

            public override bool Invoke(string memberId)
            {
                if (snap.ContainsKey(memberId))
                {
                    // || short-circuits, so the rearm maps are indexed only for members that are
                    // neither Going nor reserved.
                    return object.Equals(snap[memberId].phaseValue, Phase.Going)
                           || admissionReserved.contents.Contains(memberId)
                           || (selfRearm.contents[memberId]
                               && !resetSig.contents[memberId]);
                }

                return false;
            }
        }

        /// <summary>
        /// Passes a zone for candidate when the zone leaves a free slot for it; a zone that does
        /// not list candidate never restricts it.
        /// </summary>
        [Serializable]
        internal sealed class ZoneHasRoomForCandidate : FSharpFunc<IrZoneMutex, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpSet<string>> admissionReserved;
            public IrWork candidate;

            [DebuggerNonUserCode]
            internal ZoneHasRoomForCandidate(
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> resetSig,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, bool>> selfRearm,
                FSharpRef<Microsoft.FSharp.Collections.FSharpSet<string>> admissionReserved,
                IrWork candidate)
            {
                this.snap = snap;
                this.resetSig = resetSig;
                this.selfRearm = selfRearm;
                this.admissionReserved = admissionReserved;
                this.candidate = candidate;
            }

            public override bool Invoke(IrZoneMutex zone)
            {
                var candidateId = candidate.Id;
                var members = zone.Members;

                // ContainsText receives the candidate id twice along with the member list; a false
                // result lets the zone pass at once.
                if (!RuntimeEngine.ContainsText<string>(candidateId, candidateId, members))
                {
                    return true;
                }

                // The test is strict, so one slot stays free for candidate: with Capacity 2,
                // members A, B and candidate, A Going and B reserved give 2 < 2, which fails,
                // while A alone gives 1 < 2, which passes; a Going or reserved candidate counts
                // against itself.
                return Microsoft.FSharp.Collections.ListModule.Filter(
                    new MemberBlockingCheck(snap, resetSig, selfRearm, admissionReserved),
                    Microsoft.FSharp.Collections.ListModule.Distinct(
                        zone.Members)).Length < zone.Capacity;
            }
        }

        /// <summary>
        /// Keeps endpoints whose Ref is a key of snap; applying it first stops
        /// EndpointCounterSelector and EndpointFinishCheck, which index snap directly, from
        /// throwing on an unknown Ref.
        /// </summary>
        [Serializable]
        internal sealed class EndpointKnownFilter : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [DebuggerNonUserCode]
            internal EndpointKnownFilter(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override bool Invoke(EndpointItem s)
            {
                return MapModule.ContainsKey(s.Ref, snap);
            }
        }

        [Serializable]
        internal sealed class EndpointCounterSelector : FSharpFunc<EndpointItem, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [DebuggerNonUserCode]
            internal EndpointCounterSelector(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(EndpointItem s)
            {
                // Throws KeyNotFoundException if s.Ref is absent from snap.
                return snap[s.Ref].execIdValue;
            }
        }

        /// <summary>
        /// Tells whether an endpoint work counts as finished for EdgeGroup: it must be in Finish,
        /// and a transfer group further requires a non-origin producing work to hold a token from a
        /// non-initial finish.
        /// </summary>
        [Serializable]
        internal sealed class EndpointFinishCheck : FSharpFunc<EndpointItem, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpMap<string, IrWork> worksById;
            public FSharpSet<Tuple<string, string>> productFlows;
            public FSharpMap<Tuple<string, string>, bool> anyTokenByFlow;
            public IrEdgeGroup EdgeGroup;

            [DebuggerNonUserCode]
            internal EndpointFinishCheck(
                FSharpMap<string, WorkRuntimeState> snap,
                FSharpMap<string, IrWork> worksById,
                FSharpSet<Tuple<string, string>> productFlows,
                FSharpMap<Tuple<string, string>, bool> anyTokenByFlow,
                IrEdgeGroup ed)
            {
                this.snap = snap;
                this.worksById = worksById;
                this.productFlows = productFlows;
                this.anyTokenByFlow = anyTokenByFlow;
                this.EdgeGroup = ed;
            }

            public override bool Invoke(EndpointItem s)
            {
                // Both lookups throw if s.Ref is missing from worksById or from snap.
                var row = worksById[s.Ref];
                var mf = snap[s.Ref];
                var skey = row.SystemName;
                var flow = row.FlowName;
                var fkey = Tuple.Create(skey, flow);
                // The flow produces when (SystemName, FlowName) is in productFlows or is mapped to
                // true in anyTokenByFlow; TryFind returns null for a missing key, so an absent
                // entry counts as false, and the value is computed even when the phase test fails.
                var hasProduce = productFlows.Contains(fkey)
                                 || MapModule.TryFind(fkey, anyTokenByFlow) is { } hasProdOpt && hasProdOpt.Value;

                // Any phase other than Finish fails at once.
                if (!object.Equals(mf.phaseValue, Phase.Finish))
                {
                    return false;
                }

                // For a transfer group, a non-origin work in a producing flow fails when its
                // finish is the initial one or tokenRootIdValue <= 0; a work with tokenRootIdValue
                // 3 and no initial finish passes.
                if (EdgeGroup.IsTransfer && !row.IsOriginWork && hasProduce
                    && (mf.initialFinishedFlag || mf.tokenRootIdValue <= 0))
                {
                    return false;
                }

                return true;
            }
        }

        [Serializable]
        internal sealed class WorkTokenCountSelector2 : FSharpFunc<string, int>
        {
            public FSharpMap<string, WorkRuntimeState> snap;

            [DebuggerNonUserCode]
            internal WorkTokenCountSelector2(FSharpMap<string, WorkRuntimeState> snap)
            {
                this.snap = snap;
            }

            public override int Invoke(string sWid)
            {
                // Throws for an id that is not a key of snap.
                return snap[sWid].tokenRootIdValue;
            }
        }

        /// <summary>
        /// Defers one CanAdmitWork call until it is invoked with unit; nothing is cached, so each
        /// Invoke runs the check again against the current contents of the ref cells.
        /// </summary>
        [Serializable]
        internal sealed class ScanStepThunk : FSharpFunc<Microsoft.FSharp.Core.Unit, bool>
        {
            public FSharpOption<MilsScanSettings> inputs;
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Microsoft.FSharp.Core.Unit>> observer;
            public ControlProjectIr ControlIr;
            public ScanState state;
            public WorkIndex index;
            /// <summary>
            /// Passed on unevaluated; whether it gets forced depends on CanAdmitWork.
            /// </summary>
            public Lazy<GuardEnvironment> guardEnvLazy;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;
            public FSharpRef<int> observationOrdinal;
            public IrWork Work;

            [DebuggerNonUserCode]
            internal ScanStepThunk(
                FSharpOption<MilsScanSettings> inputs,
                FSharpOption<FSharpFunc<ControlRuntimeDecision, Microsoft.FSharp.Core.Unit>> observer,
                ControlProjectIr ir,
                ScanState state,
                WorkIndex index,
                Lazy<GuardEnvironment> guardEnvLazy,
                FSharpFunc<string, bool> finishOf,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue>>> workTf,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue>>> pendingEdgeTf,
                FSharpRef<Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpMap<string, ScalarValue>>> pendingCallTf,
                FSharpRef<int> observationOrdinal,
                IrWork w)
            {
                this.inputs = inputs;
                this.observer = observer;
                this.ControlIr = ir;
                this.state = state;
                this.index = index;
                this.guardEnvLazy = guardEnvLazy;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.pendingCallTf = pendingCallTf;
                this.observationOrdinal = observationOrdinal;
                this.Work = w;
            }

            public override bool Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                return RuntimeEngine.CanAdmitWork(
                    inputs,
                    observer,
                    ControlIr,
                    state,
                    index,
                    guardEnvLazy,
                    finishOf,
                    workTf,
                    pendingEdgeTf,
                    pendingCallTf,
                    observationOrdinal,
                    Work);
            }
        }

        [Serializable]
        internal sealed partial class EdgeWorkPredicate : FSharpFunc<Microsoft.FSharp.Core.Unit, bool>
        {
            public FSharpOption<MilsScanSettings> inputs;
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Microsoft.FSharp.Core.Unit>> observer;
            public ControlProjectIr ControlIr;
            public ScanState state;
            public WorkIndex index;
            public Lazy<GuardEnvironment> guardEnvLazy;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf;
            public FSharpRef<int> observationOrdinal;
            public IrEdgeGroup EdgeGroup;
            /// <summary>
            /// Null is how F# stores None, so a null value means there is no candidate transfer
            /// map.
            /// </summary>
            public FSharpOption<FSharpMap<string, ScalarValue>> candEdgeTfOpt;
            public IrWork Work;
            /// <summary>
            /// Admission of one edge target: with a candidate transfer the edge hands this work, its guards
            /// read the transferred fields; otherwise the plain CanAdmitWork check.
            /// </summary>
            public override bool Invoke(Microsoft.FSharp.Core.Unit unitVar0)
            {
                // Both conditions are needed: with no candidate map, or with an edge that does not
                // transfer to this work, control falls to the plain check below.
                if (candEdgeTfOpt != null && RuntimeEngine.EdgeTransfersToWork(EdgeGroup, Work))
                    return RuntimeEngine.CanAdmitWorkWithTransfer(inputs, observer, ControlIr, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, candEdgeTfOpt.Value, Work);
                return RuntimeEngine.CanAdmitWork(inputs, observer, ControlIr, state, index, guardEnvLazy, finishOf, workTf, pendingEdgeTf, pendingCallTf, observationOrdinal, Work);
            }
        }
    }
}
