/*
 * Closure classes derived from FSharpFunc that supply RuntimeEngine's start checks with their
 * predicates, selectors and guard thunks. WorkReadyGate combines a work's start trigger, its mutex
 * result, IsWorkAdmissible and CanStartWork into one yes or no for a work id. The guard thunks
 * defer EvaluateGuard until they are invoked. The peer, member and zone checks decide mutex and
 * zone exclusion from the snapshot, the mid-scan phase maps and the set of accepted starts. Shared
 * mutable state arrives in FSharpRef cells, and every closure reads `.contents` when it is
 * invoked, not when it is built, so changes the caller makes between calls are seen.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Phase = Melronor.Core.Phase;
using EndpointItem = Melronor.Core.EndpointItem;
using ControlProjectIr = Melronor.Ir.ControlProjectIr;
using GuardEnvironment = Melronor.Ir.GuardEnvironment;
using IrWork = Melronor.Ir.IrWork;
using IrMutex = Melronor.Ir.IrMutex;
using IrZoneMutex = Melronor.Ir.IrZoneMutex;
using ScalarValue = Melronor.Ir.ScalarValue;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        /// <summary>
        /// Curry adapter: applying a string to the wrapped function yields a function that is
        /// wrapped again in StringCurryThreeClosure, so the result keeps that wrapping at each
        /// later step.
        /// </summary>
        [Serializable]
        internal sealed class StringPartialClosure : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            /// <summary>
            /// Wrapped curried function; each Invoke applies it to one argument and leaves the
            /// remaining arguments to the returned closure.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal StringPartialClosure(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
            {
                // The inner function is applied first, and only its partial result is wrapped, so
                // any work it does happens here on every call.
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg20);
                return new StringCurryThreeClosure(next);
            }
        }

        /// <summary>
        /// Outermost adapter of the chain: an int is applied here, and the partial result is handed
        /// to StringPartialClosure, which then wraps its own output in StringCurryThreeClosure.
        /// </summary>
        [Serializable]
        internal sealed class IntPartialClosure : FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            internal IntPartialClosure(FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(int arg10)
            {
                FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> next = Inner.Invoke(arg10);
                // Wrapping the result keeps the same adapter chain for the next string argument
                // instead of returning the inner function as it is.
                return new StringPartialClosure(next);
            }
        }

        [Serializable]
        internal sealed partial class ExecIdFormatter : FSharpFunc<int, string>
        {
            internal ExecIdFormatter()
            {
            }

            /// <summary>
            /// Stateless, so a single shared instance serves all callers.
            /// </summary>
            internal static readonly ExecIdFormatter Instance = new ExecIdFormatter();
            public override string Invoke(int x)
            {
                // Invariant culture keeps the text the same on every machine; for example, -5
                // always becomes "-5" whatever the current culture's negative sign is.
                return x.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Projects an endpoint to its Ref string; stateless, so it is used through the shared
        /// Instance.
        /// </summary>
        [Serializable]
        internal sealed class EndpointRefSelector4 : FSharpFunc<EndpointItem, string>
        {
            internal EndpointRefSelector4()
            {
            }

            public override string Invoke(EndpointItem s)
            {
                return s.Ref;
            }

            internal static readonly EndpointRefSelector4 Instance = new EndpointRefSelector4();
        }

        [Serializable]
        internal sealed class WorkReadyGate : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Optional sink for runtime decisions; it is passed on to CanStartWork unchanged.
            /// </summary>
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ControlProjectIr ControlIr;
            public ScanState state;
            /// <summary>
            /// Immutable snapshot of work states; Invoke reads the phase of the scanned id from it.
            /// </summary>
            public FSharpMap<string, WorkRuntimeState> snap;
            public WorkIndex index;
            public FSharpMap<string, IrWork> worksById;
            public bool globalGate;
            public int effOriginStage;
            public GuardEnvironment guardEnv;
            public FSharpFunc<string, bool> finishOf;
            /// <summary>
            /// Ref cells up to mutexOk are read at Invoke time, so values the caller stores between
            /// calls affect later decisions.
            /// </summary>
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<int> observationOrdinal;
            public FSharpRef<FSharpMap<string, bool>> startSig;
            public FSharpRef<FSharpMap<string, bool>> resetSig;
            public FSharpRef<FSharpMap<string, bool>> selfRearm;
            public FSharpRef<FSharpMap<string, bool>> mutexOk;

            internal WorkReadyGate(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr controlIr, ScanState state, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index, FSharpMap<string, IrWork> worksById, bool globalGate, int effOriginStage, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpMap<string, bool>> mutexOk)
            {
                this.observer = observer;
                this.ControlIr = controlIr;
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
                this.resetSig = resetSig;
                this.selfRearm = selfRearm;
                this.mutexOk = mutexOk;
            }

            /// <summary>
            /// Decides whether a ready step may start this scan. It needs a start trigger (Ready
            /// phase with a start signal, or a self-rearm not cancelled by a reset), a passing
            /// mutex result, and the IsWorkAdmissible gate; only then does it run the full CanStartWork check.
            /// The key lookups into snap and the signal maps throw if wid is absent, so every
            /// scanned id must have an entry in each.
            /// </summary>
            public override bool Invoke(string wid)
            {
                // Throws KeyNotFoundException if wid has no snapshot entry.
                Phase phase = snap[wid].phaseValue;
                bool c;
                // startSig is consulted only for a Ready phase because && short-circuits. A Ready
                // work without a start signal still falls through to the self-rearm branch.
                if (phase.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer) && startSig.contents[wid])
                {
                    c = true;
                }
                else if (selfRearm.contents[wid])
                {
                    // A reset cancels a self-rearm. For example, selfRearm true and resetSig true
                    // give c = false; selfRearm true and resetSig false give c = true.
                    c = !resetSig.contents[wid];
                }
                else
                {
                    c = false;
                }
                // The cheap map and admissibility tests run first, so CanStartWork, which receives
                // the observer, is reached only when all of them hold.
                if (c && mutexOk.contents[wid] && RuntimeEngine.IsWorkAdmissible(index, globalGate, effOriginStage, wid))
                {
                    // worksById[wid] throws if the id is missing, but only on this path.
                    return RuntimeEngine.CanStartWork(observer, ControlIr, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, worksById[wid]);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true exactly for the codes 2 and 4; every other int, including 0 and negatives,
        /// gives false.
        /// </summary>
        [Serializable]
        internal sealed class CodeTwoOrFourTest : FSharpFunc<int, bool>
        {
            internal CodeTwoOrFourTest()
            {
            }

            public override bool Invoke(int code)
            {
                if (code == 2)
                {
                    return true;
                }
                return code == 4;
            }

            /// <summary>
            /// Stateless, so one shared instance is reused.
            /// </summary>
            internal static readonly CodeTwoOrFourTest Instance = new CodeTwoOrFourTest();
        }

        /// <summary>
        /// Tests whether an endpoint's Ref is in the current accepted-start set; the set is read
        /// from the ref cell on each call, so starts accepted earlier in the scan are included.
        /// </summary>
        [Serializable]
        internal sealed class AcceptedStartFilter : FSharpFunc<EndpointItem, bool>
        {
            public FSharpRef<FSharpSet<string>> acceptedStarts;

            internal AcceptedStartFilter(FSharpRef<FSharpSet<string>> acceptedStarts)
            {
                this.acceptedStarts = acceptedStarts;
            }

            public override bool Invoke(EndpointItem source)
            {
                return acceptedStarts.contents.Contains(source.Ref);
            }
        }

        /// <summary>
        /// Same membership test as AcceptedStartFilter, kept as a separate class; an empty set
        /// rejects every endpoint.
        /// </summary>
        [Serializable]
        internal sealed class AcceptedStartMatcher : FSharpFunc<EndpointItem, bool>
        {
            public FSharpRef<FSharpSet<string>> acceptedStarts;

            internal AcceptedStartMatcher(FSharpRef<FSharpSet<string>> acceptedStarts)
            {
                this.acceptedStarts = acceptedStarts;
            }

            public override bool Invoke(EndpointItem source)
            {
                return acceptedStarts.contents.Contains(source.Ref);
            }
        }

        /// <summary>
        /// Third copy of the same Ref membership test against the shared accepted-start cell.
        /// </summary>
        [Serializable]
        internal sealed class AcceptedStartChecker : FSharpFunc<EndpointItem, bool>
        {
            public FSharpRef<FSharpSet<string>> acceptedStarts;

            internal AcceptedStartChecker(FSharpRef<FSharpSet<string>> acceptedStarts)
            {
                this.acceptedStarts = acceptedStarts;
            }

            public override bool Invoke(EndpointItem source)
            {
                return acceptedStarts.contents.Contains(source.Ref);
            }
        }

        /// <summary>
        /// Thunk for a work's when guard; taking Unit delays the evaluation until the caller
        /// invokes it, so it can be skipped entirely.
        /// </summary>
        [Serializable]
        internal sealed class WhenGuardCheck : FSharpFunc<Unit, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ScanState state;
            public GuardEnvironment guardEnv;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<int> observationOrdinal;
            /// <summary>
            /// The work whose WhenExpr, Id and other data are passed to EvaluateGuard.
            /// </summary>
            public IrWork WorkIr;

            internal WhenGuardCheck(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ScanState state, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, IrWork workIr)
            {
                this.observer = observer;
                this.state = state;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.WorkIr = workIr;
            }

            public override bool Invoke(Unit unitVar0)
            {
                FSharpOption<string> whenExpr = WorkIr.WhenExpr;
                // Transfer fields are rebuilt on each call from the current workTf and
                // pendingEdgeTf contents for this work's Id. The label "when" and the boolean true
                // are the only arguments that differ from the skip-when call.
                return RuntimeEngine.EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, RuntimeEngine.WorkTransferFields(state, workTf, pendingEdgeTf, WorkIr.Id), WorkIr, "when", true, whenExpr);
            }
        }

        /// <summary>
        /// Thunk for the skip-when guard; it matches WhenGuardCheck except for the expression, the
        /// label "skip-when" and the boolean false.
        /// </summary>
        [Serializable]
        internal sealed class SkipWhenGuardCheck : FSharpFunc<Unit, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ScanState state;
            public GuardEnvironment guardEnv;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<int> observationOrdinal;
            public IrWork WorkIr;

            internal SkipWhenGuardCheck(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ScanState state, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, IrWork workIr)
            {
                this.observer = observer;
                this.state = state;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.WorkIr = workIr;
            }

            public override bool Invoke(Unit unitVar0)
            {
                FSharpOption<string> skipWhenExpr = WorkIr.SkipWhenExpr;
                // The same per-call transfer-field lookup as the when guard, so both guards see
                // the same cell contents if they are invoked without changes in between.
                return RuntimeEngine.EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, RuntimeEngine.WorkTransferFields(state, workTf, pendingEdgeTf, WorkIr.Id), WorkIr, "skip-when", false, skipWhenExpr);
            }
        }

        /// <summary>
        /// Thunk for the while guard. Unlike the other two, it also requires every work interlock
        /// to hold, so it carries ControlIr and the WorkIndex.
        /// </summary>
        [Serializable]
        internal sealed class WhileGuardCheck : FSharpFunc<Unit, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public ControlProjectIr ControlIr;
            public ScanState state;
            public WorkIndex index;
            public GuardEnvironment guardEnv;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf;
            public FSharpRef<int> observationOrdinal;
            public IrWork WorkIr;

            internal WhileGuardCheck(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr controlIr, ScanState state, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, IrWork workIr)
            {
                this.observer = observer;
                this.ControlIr = controlIr;
                this.state = state;
                this.index = index;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.WorkIr = workIr;
            }

            public override bool Invoke(Unit unitVar0)
            {
                FSharpOption<string> whileExpr = WorkIr.WhileExpr;
                // The while expression is evaluated first; AllWorkInterlocksHold is called only
                // when it passes, so a failing guard never triggers the interlock evaluation.
                if (RuntimeEngine.EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, RuntimeEngine.WorkTransferFields(state, workTf, pendingEdgeTf, WorkIr.Id), WorkIr, "while", true, whileExpr))
                {
                    // null is passed for one argument here, while the other arguments are the ones
                    // captured by this closure.
                    return RuntimeEngine.AllWorkInterlocksHold(observer, ControlIr, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, null, WorkIr);
                }
                return false;
            }
        }

        /// <summary>
        /// Same 2-or-4 test as CodeTwoOrFourTest, but on the code stored at an index of the
        /// captured array.
        /// </summary>
        [Serializable]
        internal sealed class CodeArrayTest : FSharpFunc<int, bool>
        {
            public int[] cpArr;

            internal CodeArrayTest(int[] cpArr)
            {
                this.cpArr = cpArr;
            }

            public override bool Invoke(int pIdx)
            {
                // pIdx must lie within cpArr; an index outside 0..Length-1 throws
                // IndexOutOfRangeException.
                int code = cpArr[pIdx];
                if (code == 2)
                {
                    return true;
                }
                return code == 4;
            }
        }

        /// <summary>
        /// For a mutex pair, returns the other work when the pair involves targetWid, or None
        /// (null) otherwise, so a choose-style traversal can collect every partner.
        /// </summary>
        [Serializable]
        internal sealed class MutexPartnerLookup : FSharpFunc<IrMutex, FSharpOption<string>>
        {
            public string targetWid;

            internal MutexPartnerLookup(string targetWid)
            {
                this.targetWid = targetWid;
            }

            public override FSharpOption<string> Invoke(IrMutex pair)
            {
                // string.Equals compares ordinally. Left is checked first, so a pair whose sides
                // are both targetWid yields Right, which is targetWid itself.
                if (string.Equals(pair.Left, targetWid))
                {
                    // Example: the pair (A, B) with target A gives Some B; with target B it gives
                    // Some A; with target C it gives None.
                    return FSharpOption<string>.Some(pair.Right);
                }
                if (string.Equals(pair.Right, targetWid))
                {
                    return FSharpOption<string>.Some(pair.Left);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns true only for a peer that is idle on every view: not Going in the snapshot or
        /// mid-scan phase, no tail active on either side, no tokens pending if it is in Finish, and
        /// not accepted to start in this scan. Any other case returns false.
        /// </summary>
        [Serializable]
        internal sealed class PeerBlockedCheck : FSharpFunc<string, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, int>> tokenNext;
            public FSharpRef<FSharpMap<string, Phase>> midPhase;
            public FSharpRef<FSharpMap<string, bool>> midTailActive;
            public FSharpRef<FSharpSet<string>> acceptedStarts;

            internal PeerBlockedCheck(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, int>> tokenNext, FSharpRef<FSharpMap<string, Phase>> midPhase, FSharpRef<FSharpMap<string, bool>> midTailActive, FSharpRef<FSharpSet<string>> acceptedStarts)
            {
                this.snap = snap;
                this.tokenNext = tokenNext;
                this.midPhase = midPhase;
                this.midTailActive = midTailActive;
                this.acceptedStarts = acceptedStarts;
            }

            public override bool Invoke(string peer)
            {
                // The snapshot, midPhase and midTailActive are indexed directly, so a peer missing
                // from any of them throws rather than counting as idle.
                Phase phase = snap[peer].phaseValue;
                if (!phase.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer))
                {
                    phase = midPhase.contents[peer];
                    // Both tail flags must be false; the snapshot flag is checked first and the
                    // mid-scan flag only when the snapshot one is clear.
                    if (!phase.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer) && !snap[peer].tailActiveFlag && !midTailActive.contents[peer])
                    {
                        phase = snap[peer].phaseValue;
                        bool snapDrained;
                        // A peer in Finish counts as drained only when tokenRootIdValue is 0 or
                        // less. For example, Finish with 3 returns false, while Ready counts as
                        // drained whatever the value.
                        if (phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
                        {
                            snapDrained = snap[peer].tokenRootIdValue <= 0;
                        }
                        else
                        {
                            snapDrained = true;
                        }
                        if (snapDrained)
                        {
                            phase = midPhase.contents[peer];
                            bool midDrained;
                            // tokenNext is looked up only when the mid-scan phase is Finish, so a
                            // peer missing from tokenNext throws only in that case.
                            if (phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
                            {
                                midDrained = tokenNext.contents[peer] <= 0;
                            }
                            else
                            {
                                midDrained = true;
                            }
                            if (midDrained)
                            {
                                // A start already accepted in this scan makes the peer not idle,
                                // even if every other view says it is idle.
                                return !acceptedStarts.contents.Contains(peer);
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Counts a zone member as occupying capacity if it is Going in the snapshot, Going in the
        /// mid-scan phases, or already accepted to start in this scan.
        /// </summary>
        [Serializable]
        internal sealed class MemberGoingCheck : FSharpFunc<string, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, Phase>> midPhase;
            public FSharpRef<FSharpSet<string>> acceptedStarts;

            internal MemberGoingCheck(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, Phase>> midPhase, FSharpRef<FSharpSet<string>> acceptedStarts)
            {
                this.snap = snap;
                this.midPhase = midPhase;
                this.acceptedStarts = acceptedStarts;
            }

            public override bool Invoke(string memberId)
            {
                // TryFind, unlike the direct indexing in PeerBlockedCheck, treats an id missing
                // from the snapshot as not Going instead of throwing.
                FSharpOption<WorkRuntimeState> found = MapModule.TryFind<string, WorkRuntimeState>(memberId, snap);
                bool going = found != null && found.Value.phaseValue.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer);
                if (going)
                {
                    return true;
                }
                FSharpOption<Phase> mid = MapModule.TryFind<string, Phase>(memberId, midPhase.contents);
                // Structural equality on the option, so None or any phase other than Going fails
                // this test.
                if (LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<Phase>>(mid, FSharpOption<Phase>.Some(Phase.Going)))
                {
                    return true;
                }
                return acceptedStarts.contents.Contains(memberId);
            }
        }

        /// <summary>
        /// Zone admission test for targetWid: zones that do not list it always pass, and zones that
        /// list it pass only while occupied members stay below Capacity.
        /// </summary>
        [Serializable]
        internal sealed class ZoneCapacityCheck2 : FSharpFunc<IrZoneMutex, bool>
        {
            public FSharpMap<string, WorkRuntimeState> snap;
            public FSharpRef<FSharpMap<string, Phase>> midPhase;
            public FSharpRef<FSharpSet<string>> acceptedStarts;
            public string targetWid;

            internal ZoneCapacityCheck2(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, Phase>> midPhase, FSharpRef<FSharpSet<string>> acceptedStarts, string targetWid)
            {
                this.snap = snap;
                this.midPhase = midPhase;
                this.acceptedStarts = acceptedStarts;
                this.targetWid = targetWid;
            }

            public override bool Invoke(IrZoneMutex zone)
            {
                // targetWid is passed as both of the first two arguments, the same value each
                // time.
                if (!RuntimeEngine.ListContainsWork<string>(targetWid, targetWid, zone.Members))
                {
                    return true;
                }
                // Distinct keeps a member listed twice from being counted twice. Example: Capacity
                // 2 and members [a, b, a, c], with a Going and c accepted, count 2, and 2 < 2
                // fails. targetWid itself is counted if it is already Going or accepted.
                return ListModule.Filter<string>(new MemberGoingCheck(snap, midPhase, acceptedStarts), ListModule.Distinct<string>(zone.Members)).Length < zone.Capacity;
            }
        }

        [Serializable]
        internal sealed partial class NextCallCheck : FSharpFunc<Tuple<string, int>, bool>
        {
            /// <summary>
            /// Captured per-work state; the two maps are held in ref cells, so reads see the
            /// contents at the time of invocation, while idxC and cwid are fixed when the closure
            /// is built.
            /// </summary>
            public FSharpRef<FSharpMap<string, int[]>> nextCallPhases;
            public FSharpRef<FSharpMap<string, Phase>> midPhase;
            public int idxC;
            public string cwid;
        }
    }
}
