/*
 * Generates PLC variables and rungs for two output behaviours. The first is an extended "tail"
 * output that can keep a work's output on after it completes, with an elapsed-time counter. The
 * second is a seal-in hold that keeps a call's output owned by the calling work. Both builders
 * declare their own local symbols through AddPlcVariable and append rungs to the shared rungs list
 * in a fixed order. They read per-work symbol names from dictionaries keyed by work id.
 * BuildTailOutputCondition returns the resulting output condition; BuildCallOutputHoldSymbol
 * returns the hold symbol and also stores it in callOwnerHoldSyms.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Every per-work dictionary here is indexed with w.Id, so each one must contain this work
        /// or the lookup throws KeyNotFoundException. The tail counter is built from wTailEtSnap
        /// plus the scan delta, and the state rungs compare live values against their Snap
        /// counterparts.
        /// </summary>
        internal static ScalarExpression BuildTailOutputCondition(HashSet<string> usedNames, List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string scanDtSym, string globalGateSym, Dictionary<string, string> workSid, Dictionary<string, string> wGoing, Dictionary<string, string> wExecId, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wExecSnap, Dictionary<string, string> wNormDrv, Dictionary<string, string> wNormDrvSnap, Dictionary<string, string> wTailActive, Dictionary<string, string> wTailSnap, Dictionary<string, string> wTailEt, Dictionary<string, string> wTailEtSnap, Dictionary<string, string> wNormDoneNow, string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, Dictionary<string, string> callWhileOkByTarget, IrWork w, ScalarExpression polActiveExpr, ScalarExpression targetTailMsExpr)
        {
            string sid = workSid[w.Id];
            // The permit is the AND of five terms: policy active, exec permit, while/interlock OK,
            // global gate, and no wFaultHs03 fault. If any one of them drops, the tail stops
            // advancing.
            string tailPermitSym = AddPlcVariable(usedNames, vars, "W_" + sid + "_TAIL_PRM", "BOOL", "FALSE", "local", w.QualifiedId, w.SourceName + " · 연장출력 허가", "BRANCH_CAPTURE", null, w.Id);
            AddPlcRung(rungs, "B5", tailPermitSym, sAndAll(FSharpList<ScalarExpression>.Cons(polActiveExpr, FSharpList<ScalarExpression>.Cons(BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, w), FSharpList<ScalarExpression>.Cons(BuildWhileOkCondition2(wWhileOk, wIlkOk, callWhileOkByTarget, w.Id), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(globalGateSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wFaultHs03[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Empty)))))), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 허용 조건");
            string tailNextEtSym = AddPlcVariable(usedNames, vars, "W_" + sid + "_TAIL_NXT_ET", "DINT", "0", "local", w.QualifiedId, w.SourceName + " · 연장출력 다음경과(ms)", "TAIL_STATE", null, w.Id);
            // Candidate elapsed value for this scan, e.g. a snapshot of 30 ms plus a scan delta of
            // 10 ms gives 40 ms.
            AddPlcRung(rungs, "B5", tailNextEtSym, ScalarExpression.NewScalarBinary("+", ScalarExpression.NewScalarBoundReference(wTailEtSnap[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarBoundReference(scanDtSym, ScalarKind.IntegerKind, "DINT")), null, "ASSIGN", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 다음경과 계산");
            // Built once and reused: "changed" feeds the tail-start branch and "unchanged" feeds
            // the normal-drive hold.
            ScalarExpression execIdChanged = ScalarExpression.NewScalarBinary("!=", ScalarExpression.NewScalarBoundReference(wExecId[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarBoundReference(wExecSnap[w.Id], ScalarKind.IntegerKind, "DINT"));
            ScalarExpression execIdUnchanged = ScalarExpression.NewScalarBinary("==", ScalarExpression.NewScalarBoundReference(wExecId[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarBoundReference(wExecSnap[w.Id], ScalarKind.IntegerKind, "DINT"));
            // These two comparisons are exact complements, so for a given candidate value exactly
            // one of them is true; they split the permitted case into advancing and capping.
            ScalarExpression tailBelowTarget = ScalarExpression.NewScalarBinary("<", ScalarExpression.NewScalarBoundReference(tailNextEtSym, ScalarKind.IntegerKind, "DINT"), targetTailMsExpr);
            ScalarExpression tailAtTarget = ScalarExpression.NewScalarBinary(">=", ScalarExpression.NewScalarBoundReference(tailNextEtSym, ScalarKind.IntegerKind, "DINT"), targetTailMsExpr);
            // While the work is going, the normal drive stays on if the tail permit holds. It also
            // stays on without the permit when it was already on and the exec id has not changed.
            // A new exec id with no permit therefore drops it.
            AddPlcRung(rungs, "B5", wNormDrv[w.Id], sAndAll(FSharpList<ScalarExpression>.Cons(polActiveExpr, FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wGoing[w.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(SimplifyOr(ScalarExpression.NewScalarBoundReference(tailPermitSym, ScalarKind.BooleanKind, "BOOL"), sAnd(execIdUnchanged, ScalarExpression.NewScalarBoundReference(wNormDrvSnap[w.Id], ScalarKind.BooleanKind, "BOOL"))), FSharpList<ScalarExpression>.Empty)))), null, "ASSIGN", FSharpOption<IrWork>.Some(w), w.SourceName + " 정상 출력 이력 유지");
            // Tail state is only ever true when the work is not going. It can start at completion
            // (normDoneNow) if the permit holds and either the exec id changed or the normal drive
            // was on. It can continue from tailSnap while permitted and still below target.
            // Example: target 50, snapshot 30, delta 10 gives next 40, so the tail stays active; a
            // snapshot of 40 gives next 50, which ends it.
            AddPlcRung(rungs, "B5", wTailActive[w.Id], sAndAll(FSharpList<ScalarExpression>.Cons(polActiveExpr, FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wGoing[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(SimplifyOr(sAndAll(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wNormDoneNow[w.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(SimplifyOr(execIdChanged, ScalarExpression.NewScalarBoundReference(wNormDrvSnap[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(tailPermitSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty)))), sAndAll(FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wNormDoneNow[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wTailSnap[w.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(tailPermitSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(tailBelowTarget, FSharpList<ScalarExpression>.Empty)))))), FSharpList<ScalarExpression>.Empty)))), null, "ASSIGN", FSharpOption<IrWork>.Some(w), w.SourceName + " 완료 후 연장출력 상태");
            string tailHoldEtSym = AddPlcVariable(usedNames, vars, "W_" + sid + "_TAIL_HOLD_ET", "BOOL", "FALSE", "local", w.QualifiedId, w.SourceName + " · 연장출력 경과보존", "BRANCH_CAPTURE", null, w.Id);
            // Freeze case: the tail was active, but the permit is now false. The counter keeps its
            // snapshot value instead of resetting to zero.
            AddPlcRung(rungs, "B5", tailHoldEtSym, sAndAll(FSharpList<ScalarExpression>.Cons(polActiveExpr, FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wGoing[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wNormDoneNow[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wTailSnap[w.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(tailPermitSym, ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Empty)))))), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 경과 보존 조건");
            string tailAdvEtSym = AddPlcVariable(usedNames, vars, "W_" + sid + "_TAIL_ADV_ET", "BOOL", "FALSE", "local", w.QualifiedId, w.SourceName + " · 연장출력 경과가산", "BRANCH_CAPTURE", null, w.Id);
            // Advance case: the tail was active, the permit holds, and the next value is still
            // under target, so the counter takes the candidate value.
            AddPlcRung(rungs, "B5", tailAdvEtSym, sAndAll(FSharpList<ScalarExpression>.Cons(polActiveExpr, FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wGoing[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wNormDoneNow[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wTailSnap[w.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(tailPermitSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(tailBelowTarget, FSharpList<ScalarExpression>.Empty))))))), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 경과 가산 조건");
            string tailCapEtSym = AddPlcVariable(usedNames, vars, "W_" + sid + "_TAIL_CAP_ET", "BOOL", "FALSE", "local", w.QualifiedId, w.SourceName + " · 연장출력 경과포화", "BRANCH_CAPTURE", null, w.Id);
            // Cap case: identical to advance except that the candidate value has reached or passed
            // the target.
            AddPlcRung(rungs, "B5", tailCapEtSym, sAndAll(FSharpList<ScalarExpression>.Cons(polActiveExpr, FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wGoing[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(wNormDoneNow[w.Id], ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wTailSnap[w.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(tailPermitSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(tailAtTarget, FSharpList<ScalarExpression>.Empty))))))), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 경과 포화 조건");
            // The unconditional zero is added before the three guarded assignments. Their guards
            // are mutually exclusive, because hold needs the permit false while advance and cap
            // need it true and split on below/at target. So at most one guarded rung applies, and
            // with none of them the counter stays at 0.
            AddPlcRung(rungs, "B5", wTailEt[w.Id], ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)), null, "ASSIGN", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 경과 초기화");
            AddPlcRung(rungs, "B5", wTailEt[w.Id], ScalarExpression.NewScalarBoundReference(wTailEtSnap[w.Id], ScalarKind.IntegerKind, "DINT"), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(tailHoldEtSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 경과 보존");
            AddPlcRung(rungs, "B5", wTailEt[w.Id], ScalarExpression.NewScalarBoundReference(tailNextEtSym, ScalarKind.IntegerKind, "DINT"), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(tailAdvEtSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 경과 가산");
            // Writing the target rather than the candidate value stops overshoot. For example, a
            // snapshot of 45 with a delta of 10 and a target of 50 gives next 55, but 50 is
            // stored.
            AddPlcRung(rungs, "B5", wTailEt[w.Id], targetTailMsExpr, FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(tailCapEtSym, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), w.SourceName + " 연장출력 경과 포화");
            // Output is on while going with the permit, or during the post-completion tail.
            return SimplifyOr(sAnd(ScalarExpression.NewScalarBoundReference(wGoing[w.Id], ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(tailPermitSym, ScalarKind.BooleanKind, "BOOL")), ScalarExpression.NewScalarBoundReference(wTailActive[w.Id], ScalarKind.BooleanKind, "BOOL"));
        }

        /// <summary>
        /// The record for callId must exist in callRecordById, because the map indexer throws
        /// otherwise. The caller's id must also be in workSid, and the target's id must be in
        /// wGoing, wStartedAcc and wOutputIntent.
        /// </summary>
        internal static string BuildCallOutputHoldSymbol(HashSet<string> usedNames, List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string hmiPbEstop, Dictionary<string, string> workSid, Dictionary<string, string> wGoing, Dictionary<string, string> wStartedAcc, Dictionary<string, string> wOutputIntent, Dictionary<string, string> wLatchMem, FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> callsByTarget, FSharpMap<string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> callRecordById, Dictionary<string, string> callOwnerHoldSyms, string callId, Unit unitVar)
        {
            // Record layout as used here: Item1 caller, Item2 call spec, Item3 target, Item4 bound
            // work, Item5 request symbol, Item6 active symbol.
            Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>> callRecord = callRecordById[callId];
            IrWork targetWork = callRecord.Item3;
            IrWork boundWork = callRecord.Item4;
            string callReqSym = callRecord.Item5;
            IrWork callerWork = callRecord.Item1;
            IrCallSpec callSpec = callRecord.Item2;
            string callActiveSym = callRecord.Item6;
            string callerSid = workSid[callerWork.Id];
            // Named C_<callerSid>_<CallIndex>_OUT_HOLD, so two calls from the same caller with
            // different call indexes get distinct symbols. The variable is attributed to the
            // caller's work id.
            string holdSym = AddPlcVariable(usedNames, vars, FSharpFunc<string, int>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>("C_%s_%d_OUT_HOLD")), callerSid, callSpec.CallIndex), "BOOL", "FALSE", "local", callId, FSharpFunc<string, string>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s → %s · 호출출력 소유유지")), callerWork.SourceName, targetWork.SourceName), "BRANCH_CAPTURE", null, callerWork.Id);
            // Looks up every call registered against the same target work, to find other requests
            // that should take ownership away from this hold.
            FSharpOption<FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>> targetCalls = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>>(targetWork.Id, callsByTarget);
            ScalarExpression sameCallFlags;
            if (targetCalls != null)
            {
                FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>> calls = targetCalls.Value;
                // Keeps only the entries that CallIdMatchFilter accepts for this call spec,
                // expands each through FlagPairOp into expressions, and ORs them all together.
                sameCallFlags = sOrAll(ListModule.Collect<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>, ScalarExpression>(FlagPairReferences.FlagPairOp, ListModule.Filter<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string>>>(new CallIdMatchFilter(callSpec), calls)));
            }
            else
            {
                // If the target has no registered calls, this term is false, so its negation never
                // blocks the hold.
                sameCallFlags = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
            }
            string latchMemSym;
            ScalarExpression targetOutputExpr;
            // A target with latch memory counts as outputting while either its intent or its
            // latched bit is set.
            if (wLatchMem.TryGetValue(targetWork.Id, out latchMemSym))
            {
                targetOutputExpr = SimplifyOr(ScalarExpression.NewScalarBoundReference(wOutputIntent[targetWork.Id], ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(latchMemSym, ScalarKind.BooleanKind, "BOOL"));
            }
            else
            {
                targetOutputExpr = ScalarExpression.NewScalarBoundReference(wOutputIntent[targetWork.Id], ScalarKind.BooleanKind, "BOOL");
            }
            ScalarExpression holdOutputExpr;
            // When the bound work is not the target itself, the call's own active flag also counts
            // as target output, keeping the hold alive.
            if (!string.Equals(boundWork.Id, targetWork.Id))
            {
                holdOutputExpr = SimplifyOr(targetOutputExpr, ScalarExpression.NewScalarBoundReference(callActiveSym, ScalarKind.BooleanKind, "BOOL"));
            }
            else
            {
                holdOutputExpr = targetOutputExpr;
            }
            // Seal-in latch. It sets when the call is active or requested while the target is
            // going or has started. It then stays set only while its own value, the target output,
            // the absence of same-call flags and the absence of E-stop all hold. Losing any one of
            // these releases it on that scan.
            AddPlcRung(rungs, "B5", holdSym, SimplifyOr(sAnd(SimplifyOr(ScalarExpression.NewScalarBoundReference(callActiveSym, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(callReqSym, ScalarKind.BooleanKind, "BOOL")), SimplifyOr(ScalarExpression.NewScalarBoundReference(wGoing[targetWork.Id], ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(wStartedAcc[targetWork.Id], ScalarKind.BooleanKind, "BOOL"))), sAndAll(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(holdSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(holdOutputExpr, FSharpList<ScalarExpression>.Cons(sNot(sameCallFlags), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(hmiPbEstop, ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Empty)))))), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(callerWork), FSharpFunc<string, string>.InvokeFast<string>(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s → %s 호출출력 소유유지")), callerWork.SourceName, targetWork.SourceName));
            // Each callId maps to one hold symbol; calling this again for the same id overwrites
            // the entry.
            callOwnerHoldSyms[callId] = holdSym;
            return holdSym;
        }
    }
}
