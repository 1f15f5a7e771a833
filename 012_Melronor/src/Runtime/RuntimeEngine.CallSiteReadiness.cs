/*
 * Predicates, written as F# function objects, that decide whether a runtime work and the call
 * sites feeding it may advance during a scan. WorkAdvanceCheck runs three checks in short-circuit
 * order: the work's own while guard, then its interlocks, then AllIncomingCallSitesSatisfied at
 * depth 0. CallSiteReadinessCheck judges one (caller work id, call index) site. When that site is
 * active for the target, it runs the same three checks on the caller with depth raised by one, so
 * readiness is tested up chains of callers. Per-work state lives in FSharpRef cells holding maps
 * keyed by work id, which the closures share by reference so each Invoke reads the latest
 * contents. Map lookups are unguarded, while per-call-slot arrays are bounds-checked.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using IrWork = Melronor.Ir.IrWork;
using IrCallSpec = Melronor.Ir.IrCallSpec;
using GuardEnvironment = Melronor.Ir.GuardEnvironment;

namespace Melronor.Runtime
{
    public static partial class RuntimeEngine
    {
        internal sealed partial class NextCallCheck : FSharpFunc<Tuple<string, int>, bool>
        {
            /// <summary>
            /// Tests one (work id, call index) site against the captured pair (cwid, idxC) and the
            /// shared nextCallPhases and midPhase cells, which are read afresh on every call.
            /// </summary>
            [DebuggerNonUserCode]
            internal NextCallCheck(FSharpRef<FSharpMap<string, int[]>> nextCallPhases, FSharpRef<FSharpMap<string, Melronor.Core.Phase>> midPhase,
                int idxC, string cwid)
            {
                this.nextCallPhases = nextCallPhases;
                this.midPhase = midPhase;
                this.idxC = idxC;
                this.cwid = cwid;
            }

            public override bool Invoke(Tuple<string, int> tupledArg)
            {
                string item = tupledArg.Item1;
                int item2 = tupledArg.Item2;
                // A site equal to the captured (cwid, idxC) pair always passes, so that one site
                // never constrains the result; string.Equals here is ordinal.
                if (string.Equals(item, cwid) && item2 == idxC)
                {
                    return true;
                }

                // Any other site constrains only while its slot in nextCallPhases holds 1, and
                // then it passes only if its work's midPhase is not Going. For example, slot value
                // 1 with caller phase Going gives false, while an index past the array end or any
                // slot value other than 1 gives true. A work id missing from either map throws
                // instead of passing.
                if (item2 < nextCallPhases.contents[item].Length && nextCallPhases.contents[item][item2] == 1)
                {
                    Melronor.Core.Phase left = midPhase.contents[item];
                    Melronor.Core.Phase right = Melronor.Core.Phase.Going;
                    return !left.Equals(right, LanguagePrimitives.GenericEqualityComparer);
                }

                return true;
            }
        }

        /// <summary>
        /// Passes an endpoint item whose Ref equals targetWid by ordinal comparison; two null
        /// strings also count as equal.
        /// </summary>
        [Serializable]
        internal sealed class EndpointTargetMatcher : FSharpFunc<Melronor.Core.EndpointItem, bool>
        {
            public string targetWid;
            [DebuggerNonUserCode]
            internal EndpointTargetMatcher(string targetWid)
            {
                this.targetWid = targetWid;
            }

            public override bool Invoke(Melronor.Core.EndpointItem s)
            {
                return string.Equals(s.Ref, targetWid);
            }
        }

        /// <summary>
        /// Same test as EndpointTargetMatcher: the item passes when its Ref equals the captured
        /// targetWid ordinally.
        /// </summary>
        [Serializable]
        internal sealed class EndpointTargetFilter : FSharpFunc<Melronor.Core.EndpointItem, bool>
        {
            public string targetWid;

            [DebuggerNonUserCode]
            internal EndpointTargetFilter(string targetWid)
            {
                this.targetWid = targetWid;
            }

            public override bool Invoke(Melronor.Core.EndpointItem s)
            {
                return string.Equals(s.Ref, targetWid);
            }
        }

        /// <summary>
        /// Same ordinal Ref comparison again, capturing its own targetWid.
        /// </summary>
        [Serializable]
        internal sealed class EndpointTargetSelector : FSharpFunc<Melronor.Core.EndpointItem, bool>
        {
            public string targetWid;

            [DebuggerNonUserCode]
            internal EndpointTargetSelector(string targetWid)
            {
                this.targetWid = targetWid;
            }

            public override bool Invoke(Melronor.Core.EndpointItem s)
            {
                return string.Equals(s.Ref, targetWid);
            }
        }

        [Serializable]
        internal sealed class PhaseCompletionCheck : FSharpFunc<int, bool>
        {
            /// <summary>
            /// The predicate captures no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly PhaseCompletionCheck SharedInstance = new PhaseCompletionCheck();

            [DebuggerNonUserCode]
            internal PhaseCompletionCheck()
            {
            }

            public override bool Invoke(int code)
            {
                // Only codes 2 and 4 pass; every other int, including 0 and negatives, gives
                // false.
                if (code == 2)
                {
                    return true;
                }

                return code == 4;
            }
        }

        [Serializable]
        internal sealed class HasResolvedCallsPredicate : FSharpFunc<IrWork, bool>
        {
            /// <summary>
            /// Keyed by work id; each entry lists that work's resolved calls in slot order as (call
            /// spec, string, int list) tuples.
            /// </summary>
            public FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;

            [DebuggerNonUserCode]
            internal HasResolvedCallsPredicate(FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork)
            {
                this.resolvedCallsByWork = resolvedCallsByWork;
            }

            public override bool Invoke(IrWork w)
            {
                // F# marks the empty list by a null tail, so this is true exactly when the work
                // has at least one resolved call. A work id absent from the map throws
                // KeyNotFoundException rather than returning false.
                return !object.Equals(resolvedCallsByWork[w.Id].TailOrNull, null);
            }
        }

        [Serializable]
        internal sealed class WorkFinishedPredicate : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Supplies WatchdogMsMap, the per-work time limit compared against midElapsed.
            /// </summary>
            public WorkIndex index;
            public FSharpRef<FSharpMap<string, Melronor.Core.Phase>> midPhase;

            public FSharpRef<FSharpMap<string, int>> midElapsed;
            public FSharpRef<FSharpMap<string, int>> midExec;
            public FSharpRef<FSharpMap<string, bool>> midHs03;

            [DebuggerNonUserCode]
            internal WorkFinishedPredicate(WorkIndex index, FSharpRef<FSharpMap<string, Melronor.Core.Phase>> midPhase, FSharpRef<FSharpMap<string, int>> midElapsed, FSharpRef<FSharpMap<string, int>> midExec, FSharpRef<FSharpMap<string, bool>> midHs03)
            {
                this.index = index;
                this.midPhase = midPhase;
                this.midElapsed = midElapsed;
                this.midExec = midExec;
                this.midHs03 = midHs03;
            }

            public override bool Invoke(string wid)
            {
                // A true midHs03 entry decides the result at once, before phase or timing is
                // looked at.
                if (midHs03.contents[wid])
                {
                    return true;
                }

                Melronor.Core.Phase left = midPhase.contents[wid];
                Melronor.Core.Phase right = Melronor.Core.Phase.Going;
                // Otherwise the work counts only while it is Going and has run at least once, and
                // then only after its elapsed time strictly exceeds its watchdog value. For
                // example, elapsed 1500 against a limit of 1000 gives true, and 1000 against 1000
                // gives false. Any other phase gives false.
                if (left.Equals(right, LanguagePrimitives.GenericEqualityComparer) && midExec.contents[wid] > 0)
                {
                    return midElapsed.contents[wid] > index.WatchdogMsMap[wid];
                }

                return false;
            }
        }

        [Serializable]
        internal sealed class CallSiteReadinessCheck : FSharpFunc<Tuple<string, int>, bool>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;

            public Melronor.Ir.ControlProjectIr ir;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ScanState state;

            public FSharpMap<string, WorkRuntimeState> snap;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public WorkIndex index;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public GuardEnvironment guardEnv;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, bool> finishOf;
            public FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;
            public FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget;
            public FSharpMap<string, IrWork> worksById;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpRef<int> observationOrdinal;
            /// <summary>
            /// Per-work arrays indexed by call slot. A phases value of 1 marks an active slot; the
            /// other two arrays hold the target exec and command exec that the slot is tied to.
            /// </summary>
            public FSharpRef<FSharpMap<string, int[]>> nextCallPhases;
            public FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec;
            public FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec;
            public FSharpRef<FSharpMap<string, Melronor.Core.Phase>> midPhase;
            public FSharpRef<FSharpMap<string, int>> midExec;
            public FSharpRef<FSharpSet<string>> acceptedStarts;
            /// <summary>
            /// Recursion depth of the incoming-site walk; each caller checked from Invoke is passed
            /// depth + 1.
            /// </summary>
            public int depth;
            /// <summary>
            /// The work whose incoming sites are being judged, with its exec count, current state,
            /// next phase and IR.
            /// </summary>
            public string targetId;
            public int targetExec;
            public WorkRuntimeState targetCur;
            public Melronor.Core.Phase targetNextPhase;
            public IrWork targetIr;
            /// <summary>
            /// Only its length is read here: a latching target with one or no sites may accept a
            /// site without a command-exec match.
            /// </summary>
            public FSharpList<Tuple<string, int>> sites;
            [DebuggerNonUserCode]
            internal CallSiteReadinessCheck(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, Melronor.Ir.ControlProjectIr ir, ScanState state, FSharpMap<string, WorkRuntimeState> snap, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget, FSharpMap<string, IrWork> worksById, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpRef<FSharpMap<string, int[]>> nextCallPhases, FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec, FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec, FSharpRef<FSharpMap<string, Melronor.Core.Phase>> midPhase, FSharpRef<FSharpMap<string, int>> midExec, FSharpRef<FSharpSet<string>> acceptedStarts, int depth, string targetId, int targetExec, WorkRuntimeState targetCur, Melronor.Core.Phase targetNextPhase, IrWork targetIr, FSharpList<Tuple<string, int>> sites)
            {
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.snap = snap;
                this.index = index;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.resolvedCallsByWork = resolvedCallsByWork;
                this.incomingCallSitesByTarget = incomingCallSitesByTarget;
                this.worksById = worksById;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.nextCallPhases = nextCallPhases;
                this.nextCallTgtExec = nextCallTgtExec;
                this.nextCallCmdExec = nextCallCmdExec;
                this.midPhase = midPhase;
                this.midExec = midExec;
                this.acceptedStarts = acceptedStarts;
                this.depth = depth;
                this.targetId = targetId;
                this.targetExec = targetExec;
                this.targetCur = targetCur;
                this.targetNextPhase = targetNextPhase;
                this.targetIr = targetIr;
                this.sites = sites;
            }

            public override bool Invoke(Tuple<string, int> tupledArg)
            {
                string item = tupledArg.Item1;
                int item2 = tupledArg.Item2;
                IrWork irWork = worksById[item];
                // item2 indexes the caller's resolved-call list, whose first tuple item is the
                // call spec; an index beyond the list raises an exception rather than being
                // skipped.
                Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>> tuple = resolvedCallsByWork[item][item2];
                IrCallSpec item3 = tuple.Item1;
                int[] array = nextCallPhases.contents[item];
                int[] array2 = nextCallTgtExec.contents[item];
                int[] array3 = nextCallCmdExec.contents[item];
                // The site is directly active when its slot phase is 1 and either a positive
                // command exec equals targetExec or the target exec equals targetExec. For
                // example, phases [1], cmdExec [0], tgtExec [3] with targetExec 3 matches through
                // the target-exec branch. The > 0 test keeps a command exec of 0 from matching a
                // targetExec of 0.
                bool flag = ((item2 < array.Length && array[item2] == 1) && ((item2 < array3.Length && array3[item2] > 0 && array3[item2] == targetExec) || ((item2 < array2.Length) && (array2[item2] == targetExec))));
                bool flag2 = false;
                // The latch fallback is considered only when the direct match failed and the
                // target's latchMemFlag is set.
                if (!flag && targetCur.latchMemFlag)
                {
                    Melronor.Core.Phase left = Melronor.Core.Phase.Going;
                    // The target must not be about to enter Going, must not already be in
                    // acceptedStarts, and the call's action, defaulting to the target's
                    // ActionPolicy, must be ActionLatch.
                    if (!targetNextPhase.Equals(left, LanguagePrimitives.GenericEqualityComparer) && !acceptedStarts.contents.Contains(targetId)
                        && Operators.DefaultArg(item3.ActionOpt, targetIr.ActionPolicy) is Melronor.Core.ActionPolicy.ActionLatch)
                    {
                        // With one or no sites the latch accepts outright. Otherwise this slot's
                        // command exec must equal targetExec, and an out-of-range slot fails.
                        flag2 = sites.Length <= 1 || (item2 < array3.Length && array3[item2] == targetExec);
                    }
                }

                bool flag3;
                // A site that is neither active nor a latch match on a Going caller places no
                // demand on its caller and counts as satisfied here. The call's own while guard is
                // still applied below.
                if (!flag && (!flag2 || !midPhase.contents[item].Equals(Melronor.Core.Phase.Going, LanguagePrimitives.GenericEqualityComparer)))
                {
                    flag3 = true;
                }
                else
                {
                    FSharpOption<string> whileExpr = irWork.WhileExpr;
                    // A caller with no while expression passes without EvaluateGuard being called;
                    // otherwise the guard is read with transfer fields from ResolveWorkTf.
                    bool flag4 = whileExpr == null || EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, ResolveWorkTf(state, workTf, item), irWork, "while", true, FSharpOption<string>.Some(whileExpr.Value));
                    // Short-circuits in order: guard, caller interlocks, then a recursive check of
                    // the caller's own incoming sites using the caller's midExec, snapshot state
                    // and midPhase as its target values.
                    flag3 = flag4
                        && AllWorkInterlocksHold(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, null, irWork)
                        && AllIncomingCallSitesSatisfied(observer, ir, state, snap, index, guardEnv, finishOf, resolvedCallsByWork, incomingCallSitesByTarget, worksById, workTf, pendingEdgeTf, observationOrdinal, nextCallPhases, nextCallTgtExec, nextCallCmdExec, midPhase, midExec, acceptedStarts, depth + 1, item, midExec.contents[item], snap[item], midPhase.contents[item], irWork);
                }

                // The call's own while guard defaults to passing and is evaluated only when the
                // site matched directly or through the latch.
                bool flag5 = true;
                FSharpOption<string> whileExpr2 = item3.WhileExpr;
                if (whileExpr2 != null)
                {
                    string value = whileExpr2.Value;
                    // On the latch path the guard is evaluated only if the expression does not
                    // reference a bound token; otherwise flag5 stays true.
                    bool flag6 = flag2 && !Melronor.Ir.ClosedInitialGuard.exprReferencesBoundToken(ir, value);
                    if (flag)
                    {
                        // A direct match reads transfer fields from ResolveWorkTf.
                        flag5 = EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, ResolveWorkTf(state, workTf, item), irWork, "while", true, FSharpOption<string>.Some(value));
                    }
                    else if (flag6)
                    {
                        // The latch path reads transfer fields from WorkTransferFields, which also
                        // receives pendingEdgeTf.
                        flag5 = EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, WorkTransferFields(state, workTf, pendingEdgeTf, irWork.Id), irWork, "while", true, FSharpOption<string>.Some(value));
                    }
                }

                // Both the caller-side result and the call-level guard must hold for the site to
                // pass.
                return flag3 && flag5;
            }
        }

        [Serializable]
        internal sealed class WorkAdvanceCheck : FSharpFunc<Unit, bool>
        {
            public FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer;
            public Melronor.Ir.ControlProjectIr ir;
            public ScanState state;
            public FSharpMap<string, WorkRuntimeState> snap;
            public WorkIndex index;
            public FSharpMap<string, IrWork> worksById;
            public GuardEnvironment guardEnv;
            public FSharpFunc<string, bool> finishOf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf;
            public FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf;
            public FSharpRef<int> observationOrdinal;
            public FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork;
            public FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget;
            public FSharpRef<FSharpMap<string, int[]>> nextCallPhases;
            public FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec;
            public FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec;
            public FSharpRef<FSharpMap<string, Melronor.Core.Phase>> midPhase;
            public FSharpRef<FSharpMap<string, int>> midExec;
            public FSharpRef<FSharpSet<string>> acceptedStarts;
            public string wid;
            public IrWork wIr;
            public WorkRuntimeState cur;
            public Melronor.Core.Phase nextPhase;
            public int nextExec;
            [DebuggerNonUserCode]
            internal WorkAdvanceCheck(
                FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer,
                Melronor.Ir.ControlProjectIr ir,
                ScanState state,
                FSharpMap<string, WorkRuntimeState> snap,
                WorkIndex index,
                FSharpMap<string, IrWork> worksById,
                GuardEnvironment guardEnv,
                FSharpFunc<string, bool> finishOf,
                FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> workTf,
                FSharpRef<FSharpMap<string, FSharpMap<string, Melronor.Ir.ScalarValue>>> pendingEdgeTf,
                FSharpRef<int> observationOrdinal,
                FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork,
                FSharpMap<string, FSharpList<Tuple<string, int>>> incomingCallSitesByTarget,
                FSharpRef<FSharpMap<string, int[]>> nextCallPhases,
                FSharpRef<FSharpMap<string, int[]>> nextCallTgtExec,
                FSharpRef<FSharpMap<string, int[]>> nextCallCmdExec,
                FSharpRef<FSharpMap<string, Melronor.Core.Phase>> midPhase,
                FSharpRef<FSharpMap<string, int>> midExec,
                FSharpRef<FSharpSet<string>> acceptedStarts,
                string wid,
                IrWork wIr,
                WorkRuntimeState cur,
                Melronor.Core.Phase nextPhase,
                int nextExec)
            {
                this.observer = observer;
                this.ir = ir;
                this.state = state;
                this.snap = snap;
                this.index = index;
                this.worksById = worksById;
                this.guardEnv = guardEnv;
                this.finishOf = finishOf;
                this.workTf = workTf;
                this.pendingEdgeTf = pendingEdgeTf;
                this.observationOrdinal = observationOrdinal;
                this.resolvedCallsByWork = resolvedCallsByWork;
                this.incomingCallSitesByTarget = incomingCallSitesByTarget;
                this.nextCallPhases = nextCallPhases;
                this.nextCallTgtExec = nextCallTgtExec;
                this.nextCallCmdExec = nextCallCmdExec;
                this.midPhase = midPhase;
                this.midExec = midExec;
                this.acceptedStarts = acceptedStarts;
                this.wid = wid;
                this.wIr = wIr;
                this.cur = cur;
                this.nextPhase = nextPhase;
                this.nextExec = nextExec;
            }

            public override bool Invoke(Unit unitVar0)
            {
                FSharpOption<string> whileExpr = wIr.WhileExpr;
                // The work's while option is passed on as is, even when absent. Because &&
                // short-circuits, interlocks are not evaluated when the while guard fails, and
                // incoming sites are checked only after both pass.
                if (EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, WorkTransferFields(state, workTf, pendingEdgeTf, wIr.Id), wIr, "while", true, whileExpr) && AllWorkInterlocksHold(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, null, wIr))
                {
                    // Starts the incoming-site walk at depth 0 with this work as target, using its
                    // prospective nextExec and nextPhase together with its current state.
                    return AllIncomingCallSitesSatisfied(observer, ir, state, snap, index, guardEnv, finishOf, resolvedCallsByWork, incomingCallSitesByTarget, worksById, workTf, pendingEdgeTf, observationOrdinal, nextCallPhases, nextCallTgtExec, nextCallCmdExec, midPhase, midExec, acceptedStarts, 0, wid, nextExec, cur, nextPhase, wIr);
                }

                return false;
            }
        }

        [Serializable]
        internal sealed partial class ActionLabelFormatter : FSharpFunc<Tuple<string, int, IrCallSpec>, string>
        {
            /// <summary>
            /// IR of the work captured at construction, kept for mapping a (string, int,
            /// IrCallSpec) triple to a label string.
            /// </summary>
            public IrWork WorkIr;
            [DebuggerNonUserCode]
            internal ActionLabelFormatter(IrWork wIr)
            {
                this.WorkIr = wIr;
            }
        }
    }
}
