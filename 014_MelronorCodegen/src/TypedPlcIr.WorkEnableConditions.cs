/*
 * Builds the boolean scalar expressions that decide when a work may start, when it may complete in
 * zero scans and when it resets, and decides whether two arbitration candidates conflict.
 * BuildWorkEnableCondition gathers guards from the edge groups whose target is the work, and reset
 * triggers from the HMI home-reset and abort symbols. It folds these into a single blocking term
 * and ANDs that with the per-work symbol tables for going, when, while, interlock, fault and
 * reservation. CollectResetConditions rebuilds the reset triggers alone, adding latch-memory
 * handling for managed-latch works. The symbol dictionaries map a work id to a PLC symbol name,
 * and lookups by indexer need the key to be present.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Returns literal false unless every zero-scan precondition holds. When they hold, it
        /// returns literal true for a work whose ActionPolicy is not ActionNormal(null). For a
        /// normal work it returns NOT(OR of its call clauses), and literal true if none of the
        /// target's calls yields a clause.
        /// </summary>
        internal static ScalarExpression BuildZeroScanCompletionGuard(ControlProjectIr ir, Dictionary<string, string> wSenseQual, Dictionary<string, string> wCallsDone, FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> callsByTarget, IrWork w)
        {
            // The work qualifies only if all five hold: its effective closed duration is zero or
            // negative, it has no pulse duration, the IR does not forbid instant completion for
            // it, and it has no sense-qualifier symbol and no calls-done symbol.
            bool flag = ClosedInitialGuard.effectiveClosedDurationMs(w) <= 0 && !TypedPlcIr.HasPulseDuration(w.ActionPolicy) && !ClosedInitialGuard.workForbidsZeroScanInstantCompleteWithIr(ir, w) && !wSenseQual.ContainsKey(w.Id) && !wCallsDone.ContainsKey(w.Id);
            ScalarExpression result;
            if (flag)
            {
                // Every policy other than the exact ActionNormal(null) value skips the call-clause
                // check and completes unconditionally.
                bool flag2 = !w.ActionPolicy.Equals(ActionPolicy.NewActionNormal(null), LanguagePrimitives.GenericEqualityComparer);
                if (flag2)
                {
                    result = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
                }
                else
                {
                    // callsByTarget is keyed by work id, and a missing key gives an empty list.
                    // CallClauseGuard can drop entries, so a work that has calls can still end up
                    // with no clauses.
                    FSharpList<ScalarExpression> fsharpList = (callsByTarget.TryGetValue(w.Id, out var value) ? ListModule.Choose<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, ScalarExpression>(new CallClauseGuard(ir, w), value) : FSharpList<ScalarExpression>.Empty);
                    // An F# list has a null tail only when it is empty, so this is the empty-list
                    // test used throughout this file.
                    bool flag3 = fsharpList.TailOrNull is null;
                    if (flag3)
                    {
                        result = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
                    }
                    else
                    {
                        // Any call clause that is true blocks zero-scan completion.
                        result = TypedPlcIr.sNot(TypedPlcIr.sOrAll(fsharpList));
                    }
                }
            }
            else
            {
                result = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
            }
            return result;
        }
        /// <summary>
        /// The result is the AND of eight terms: not going, the when condition, the while condition
        /// combined with the interlock, the global gate, the exec permit, not faulted, not
        /// reserved, and a term x. x is NOT(OR of the blocking list), or literal true when that
        /// list is empty. For a token-bearing, non-origin work with edge guards e1 and e2, the
        /// blocking list is [(H OR A) AND tok&lt;=0, (e1 OR e2) AND tok&lt;=0], where H is the
        /// home-reset pulse, A is abort-stop and tok is the token root.
        /// </summary>
        internal static ScalarExpression BuildWorkEnableCondition(ControlProjectIr ir, OriginPostureSummary originSummary, string globalGateSym, FSharpOption<string> hmiClosedVerifyModeOpt, ScalarExpression closedVerifyExpr, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wTokenRoot, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wFaultHs03, FSharpSet<string> tokenBearingWorkIds, FSharpMap<string, IrWork> byWorkId, string hmiAbortStop, string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, FSharpSet<string> originTouchedPassiveSet, string hmiHomResetPulse, Dictionary<string, string> reserved, string target, Unit unitVar)
        {
            // These are the guards of edge groups that EdgeTargetFilter keeps for this target,
            // built by EdgeGroupGuard with the reservation map. Groups for which it yields nothing
            // are dropped.
            FSharpList<ScalarExpression> fsharpList = ListModule.Choose<IrEdgeGroup, ScalarExpression>(new EdgeGroupGuard(ir, reserved), ListModule.Filter<IrEdgeGroup>(new EdgeTargetFilter(target), ir.Edges));
            // FSharpMap's indexer throws KeyNotFoundException for an unknown id, so target must be
            // a known work.
            IrWork irWork = byWorkId[target];
            FSharpList<ScalarExpression> fsharpList3;
            bool flag3 = originSummary.ManagedLatchWorkIds2.Contains(target);
            if (flag3)
            {
                // A managed-latch work is blocked only while it is already going and either
                // home-reset or abort-stop is active, so a single combined term replaces the
                // separate H and A terms.
                fsharpList3 = FSharpList<ScalarExpression>.Cons(
                    sAnd(
                        SimplifyOr(
                            ScalarExpression.NewScalarBoundReference(hmiHomResetPulse, ScalarKind.BooleanKind, "BOOL"),
                            ScalarExpression.NewScalarBoundReference(hmiAbortStop, ScalarKind.BooleanKind, "BOOL")
                        ),
                        ScalarExpression.NewScalarBoundReference(wGoingSnap[target], ScalarKind.BooleanKind, "BOOL")
                    ),
                    FSharpList<ScalarExpression>.Empty
                );
            }
            else
            {
                // An untouched passive work gets no reset-based blocking terms at all.
                bool flag5 = TypedPlcIr.IsUntouchedPassiveWork(originTouchedPassiveSet, irWork);
                if (flag5)
                {
                    fsharpList3 = FSharpList<ScalarExpression>.Empty;
                }
                else
                {
                    bool flag4 = irWork.InitialFinished;
                    bool flag6;
                    if (flag4)
                    {
                        SystemKind systemKind = irWork.SystemKind;
                        SystemKind systemKind2 = SystemKind.PassiveSystem;
                        bool systemKind3 = systemKind.Equals(systemKind2, LanguagePrimitives.GenericEqualityComparer);
                        // Closed-verify applies only to an initially finished passive system work
                        // that is not the origin, and only when a closed-verify HMI mode symbol
                        // exists.
                        flag6 = systemKind3 && !irWork.IsOriginWork && hmiClosedVerifyModeOpt is not null;
                    }
                    else
                    {
                        flag6 = false;
                    }
                    if (flag6)
                    {
                        // In closed-verify mode, home-reset blocks only while the closed-verify
                        // expression is false, while abort-stop still blocks unconditionally.
                        fsharpList3 = FSharpList<ScalarExpression>.Cons(
                            sAnd(
                                ScalarExpression.NewScalarBoundReference(hmiHomResetPulse, ScalarKind.BooleanKind, "BOOL"),
                                TypedPlcIr.sNot(closedVerifyExpr)
                            ),
                            FSharpList<ScalarExpression>.Cons(
                                ScalarExpression.NewScalarBoundReference(hmiAbortStop, ScalarKind.BooleanKind, "BOOL"),
                                FSharpList<ScalarExpression>.Empty
                            )
                        );
                    }
                    else
                    {
                        fsharpList3 = FSharpList<ScalarExpression>.Cons(
                            ScalarExpression.NewScalarBoundReference(hmiHomResetPulse, ScalarKind.BooleanKind, "BOOL"),
                            FSharpList<ScalarExpression>.Cons(
                                ScalarExpression.NewScalarBoundReference(hmiAbortStop, ScalarKind.BooleanKind, "BOOL"),
                                FSharpList<ScalarExpression>.Empty
                            )
                        );
                    }
                }
            }
            FSharpList<ScalarExpression> fsharpList4 = fsharpList3;
            FSharpList<ScalarExpression> fsharpList5;
            if (fsharpList4.TailOrNull is null)
            {
                fsharpList5 = FSharpList<ScalarExpression>.Empty;
            }
            else
            {
                // Origin works and non-token works keep the reset terms as separate entries.
                bool flag2 = !irWork.IsOriginWork;
                bool flag8;
                if (flag2)
                {
                    flag8 = tokenBearingWorkIds.Contains(target);
                }
                else
                {
                    flag8 = false;
                }
                if (flag8)
                {
                    // For a token-bearing work, the reset terms collapse into one entry that
                    // blocks only while the token root integer is zero or below. The wTokenRoot
                    // lookup happens only on this path.
                    fsharpList5 = FSharpList<ScalarExpression>.Cons(
                        sAnd(
                            TypedPlcIr.sOrAll(fsharpList4),
                            ScalarExpression.NewScalarBinary("<=", ScalarExpression.NewScalarBoundReference(wTokenRoot[target], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)))
                        ),
                        FSharpList<ScalarExpression>.Empty
                    );
                }
                else
                {
                    fsharpList5 = fsharpList4;
                }
            }
            FSharpList<ScalarExpression> fsharpList6 = fsharpList5;
            FSharpList<ScalarExpression> fsharpList7;
            // When no edge guards exist, the blocking list is just the reset terms.
            if (fsharpList.TailOrNull is null)
            {
                fsharpList7 = fsharpList6;
            }
            else
            {
                bool flag9 = !irWork.IsOriginWork;
                if (flag9)
                {
                    // For a non-origin work, the edge guards are ORed and gated by the token root
                    // being zero or below. This lookup needs wTokenRoot to have an entry for any
                    // non-origin work that has edge guards, even one that is not token-bearing.
                    fsharpList7 = Operators.op_Append<ScalarExpression>(fsharpList6, FSharpList<ScalarExpression>.Cons(
                        sAnd(
                            TypedPlcIr.sOrAll(fsharpList),
                            ScalarExpression.NewScalarBinary("<=", ScalarExpression.NewScalarBoundReference(wTokenRoot[target], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)))
                        ),
                        FSharpList<ScalarExpression>.Empty
                    ));
                }
                else
                {
                    // An origin work appends its edge guards ungated, each as its own blocking
                    // entry.
                    fsharpList7 = Operators.op_Append<ScalarExpression>(fsharpList6, fsharpList);
                }
            }
            FSharpList<ScalarExpression> fsharpList8 = fsharpList7;
            ScalarExpression x;
            if (fsharpList8.TailOrNull is null)
            {
                // With nothing to block, x is literal true, so only the other seven terms decide
                // enablement.
                x = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
            }
            else
            {
                x = TypedPlcIr.sNot(TypedPlcIr.sOrAll(fsharpList8));
            }
            ScalarExpression x2 = x;
            // Each Dictionary indexer here, like wGoingSnap, wFaultHs03 and reserved, throws
            // KeyNotFoundException if the target is missing from it.
            return TypedPlcIr.sAndAll(FSharpList<ScalarExpression>.Cons(
                TypedPlcIr.sNot(ScalarExpression.NewScalarBoundReference(wGoingSnap[target], ScalarKind.BooleanKind, "BOOL")),
                FSharpList<ScalarExpression>.Cons(
                    TypedPlcIr.GetWhenCondition(wWhenOk, target),
                    FSharpList<ScalarExpression>.Cons(
                        TypedPlcIr.AndInterlockOk(wIlkOk, TypedPlcIr.GetWhileCondition(wWhileOk, target), target),
                        FSharpList<ScalarExpression>.Cons(
                            ScalarExpression.NewScalarBoundReference(globalGateSym, ScalarKind.BooleanKind, "BOOL"),
                            FSharpList<ScalarExpression>.Cons(
                                TypedPlcIr.BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, byWorkId[target]),
                                FSharpList<ScalarExpression>.Cons(
                                    TypedPlcIr.sNot(ScalarExpression.NewScalarBoundReference(wFaultHs03[target], ScalarKind.BooleanKind, "BOOL")),
                                    FSharpList<ScalarExpression>.Cons(
                                        TypedPlcIr.sNot(ScalarExpression.NewScalarBoundReference(reserved[target], ScalarKind.BooleanKind, "BOOL")),
                                        FSharpList<ScalarExpression>.Cons(
                                            x2,
                                            FSharpList<ScalarExpression>.Empty
                                        )
                                    )
                                )
                            )
                        )
                    )
                )
            ));
        }
        /// <summary>
        /// Decides whether two arbitration candidates, each either a work or an edge group,
        /// conflict. Two edge groups are passed to EdgeGroupsConflict2, and two works to
        /// WorkConflictsStrict. A work compared with itself by id never conflicts.
        /// </summary>
        internal static bool HaveConflict(
            FSharpMap<string, IrWork> byWorkId,
            FSharpMap<string, FSharpList<string>> mutexPeersById,
            FSharpMap<string, FSharpList<IrWork>> passivePeersById,
            FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb,
            FSharpChoice<IrWork, IrEdgeGroup> a,
            FSharpChoice<IrWork, IrEdgeGroup> b
        )
        {
            if (a is FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2 leftChoice && b is FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2 rightChoice)
            {
                var left = leftChoice.Item;
                var right = rightChoice.Item;
                return TypedPlcIr.EdgeGroupsConflict2(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, left, right);
            }
            if (a is FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2 workChoiceA && b is FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2 workChoiceB)
            {
                var wA = workChoiceA.Item;
                var wB = workChoiceB.Item;
                // Equal ids mean the same work, which returns false instead of being reported as a
                // conflict with itself.
                if (!String.Equals(wA.Id, wB.Id))
                    return TypedPlcIr.WorkConflictsStrict(mutexPeersById, passivePeersById, zonesIndexedForArb, wA, wB);
                return false;
            }
            // Only the mixed case, with one work and one edge group, reaches this point. The
            // checks run in order and stop at the first that finds a conflict.
            var leftSet = TypedPlcIr.ChoiceWorkIds(byWorkId, a);
            var rightSet = TypedPlcIr.ChoiceWorkIds(byWorkId, b);
            // Any work id that appears on both sides is a direct overlap.
            if (!SetModule.Intersect<string>(leftSet, rightSet).IsEmpty)
                return true;
            // Ids that ChoiceSharedIds returns for both candidates also count as a conflict when
            // any of them match.
            if (!SetModule.Intersect<string>(TypedPlcIr.ChoiceSharedIds<IrWork>(a), TypedPlcIr.ChoiceSharedIds<IrWork>(b)).IsEmpty)
                return true;
            // Next, any left-side work that PeerConflictPredicate finds in conflict with the
            // right-side set through mutex peers, passive peers or zones.
            if (SetModule.Exists<string>(new PeerConflictPredicate(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, rightSet), leftSet))
                return true;
            // Last, any indexed arbitration zone that ZoneConflictPredicate2 accepts for the two
            // id sets. If no zone matches, the candidates do not conflict.
            return ListModule.Exists<Tuple<int, int, FSharpList<string>>>(
                new ZoneConflictPredicate2(leftSet, rightSet),
                zonesIndexedForArb
            );
        }

        /// <summary>
        /// Returns one fire expression for each edge group that EdgeSourceFilter keeps for w.
        /// EdgeFireExpression can drop groups, for example when it finds no symbol for them in
        /// edgeFireSym, which is keyed by int.
        /// </summary>
        internal static FSharpList<ScalarExpression> CollectIncomingEdgeFires(
            ControlProjectIr ir,
            Dictionary<int, string> edgeFireSym,
            IrWork w
        )
        {
            return ListModule.Choose<IrEdgeGroup, ScalarExpression>(
                new EdgeFireExpression(edgeFireSym),
                ListModule.Filter<IrEdgeGroup>(new EdgeSourceFilter(w), ir.Edges)
            );
        }

        /// <summary>
        /// Returns the reset triggers for w, always with at least two entries. The first is
        /// home-reset, narrowed by the closed-verify condition when it applies. The last is the
        /// abort-stop trigger, which for a managed-latch work with a latch-memory symbol is also
        /// guarded by that symbol. Unlike the enable condition, it has no untouched-passive case
        /// and no token-root gating.
        /// </summary>
        internal static FSharpList<ScalarExpression> CollectResetConditions(
            OriginPostureSummary originSummary,
            FSharpOption<string> hmiClosedVerifyModeOpt,
            ScalarExpression closedVerifyExpr,
            Dictionary<string, string> wGoingSnap,
            string hmiAbortStop,
            string hmiHomResetPulse,
            Dictionary<string, string> wLatchMem,
            IrWork w,
            Unit unitVar)
        {
            FSharpList<ScalarExpression> fsharpList;
            bool isSystemResetInitialFinishClosedVerify = w.InitialFinished;
            bool canUseClosedVerify = false;
            // The same closed-verify rule as in BuildWorkEnableCondition: an initially finished
            // passive system work that is not the origin, with a closed-verify mode present.
            if (isSystemResetInitialFinishClosedVerify)
            {
                bool isPassiveSystem = w.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer);
                canUseClosedVerify = isPassiveSystem && !w.IsOriginWork && hmiClosedVerifyModeOpt is not null;
            }

            if (canUseClosedVerify)
            {
                fsharpList = FSharpList<ScalarExpression>.Cons(
                    sAnd(
                        ScalarExpression.NewScalarBoundReference(hmiHomResetPulse, ScalarKind.BooleanKind, "BOOL"),
                        TypedPlcIr.sNot(closedVerifyExpr)
                    ),
                    FSharpList<ScalarExpression>.Empty
                );
            }
            else
            {
                fsharpList = FSharpList<ScalarExpression>.Cons(
                    ScalarExpression.NewScalarBoundReference(hmiHomResetPulse, ScalarKind.BooleanKind, "BOOL"),
                    FSharpList<ScalarExpression>.Empty
                );
            }
            FSharpList<ScalarExpression> fsharpList2 = fsharpList;
            // Only managed-latch works take the latch path. All other works get the home-reset
            // entry followed by a plain abort-stop reference.
            if (originSummary.ManagedLatchWorkIds2.Contains(w.Id))
            {
                // The reference cell is shared with GoingSnapGuardBuilder, so it has to hold the
                // latch symbol before the Map call runs.
                FSharpRef<string> wGoingIsEntered = new FSharpRef<string>(null);

                if (wLatchMem.TryGetValue(w.Id, out var latchSym))
                {
                    wGoingIsEntered.contents = latchSym;
                    // Each home-reset entry is rewritten by GoingSnapGuardBuilder. Abort-stop then
                    // resets only when the latch memory is false or the work is going, which is
                    // NOT latch OR goingSnap.
                    return Operators.op_Append(
                        ListModule.Map<ScalarExpression, ScalarExpression>(
                            new GoingSnapGuardBuilder(wGoingSnap, w, wGoingIsEntered),
                            fsharpList2
                        ),
                        FSharpList<ScalarExpression>.Cons(
                            sAnd(
                                ScalarExpression.NewScalarBoundReference(hmiAbortStop, ScalarKind.BooleanKind, "BOOL"),
                                SimplifyOr(
                                    sNot(ScalarExpression.NewScalarBoundReference(wGoingIsEntered.contents, ScalarKind.BooleanKind, "BOOL")),
                                    ScalarExpression.NewScalarBoundReference(wGoingSnap[w.Id], ScalarKind.BooleanKind, "BOOL")
                                )
                            ),
                            FSharpList<ScalarExpression>.Empty
                        )
                    );
                }

                // A managed-latch work with no latch-memory symbol falls back to the unguarded
                // abort-stop reference.
                return Operators.op_Append(
                    fsharpList2,
                    FSharpList<ScalarExpression>.Cons(
                        ScalarExpression.NewScalarBoundReference(hmiAbortStop, ScalarKind.BooleanKind, "BOOL"),
                        FSharpList<ScalarExpression>.Empty
                    )
                );
            }

            return Operators.op_Append(
                fsharpList2,
                FSharpList<ScalarExpression>.Cons(
                    ScalarExpression.NewScalarBoundReference(hmiAbortStop, ScalarKind.BooleanKind, "BOOL"),
                    FSharpList<ScalarExpression>.Empty
                )
            );
        }
    }
}
