/*
 * Generates, for one work, the helper variables and ordered rungs of two gating mechanisms, and
 * returns for each a boolean expression that is true while that gate lets the work run. The latch
 * gate raises a resume request when the latch permit is lost during a cycle and holds it until an
 * HMI resume command matches the current block generation. The pulse gate runs one timed pulse per
 * execution round, tracking on, lockout and expiry flags and an elapsed time in milliseconds. Both
 * methods append to shared variable and rung lists in order, and later rungs read values written
 * by earlier ones, so the call order inside each method matters. Every dictionary is indexed by
 * w.Id and must contain it, or the indexer throws.
 */
namespace Melronor.Codegen;

using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Core;

public static partial class TypedPlcIr
{
    /// <summary>
    /// Returns NOT wLatchResumeReq, so the work is held whenever a resume request is pending.
    /// latchMem names the boolean that marks the latch as engaged.
    /// </summary>
    internal static ScalarExpression BuildLatchResumeRungs(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string globalGateSym, string hmiStHold, string hmiModeManual, Dictionary<string, string> workSid, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wStartedAcc, Dictionary<string, string> wFaultHs03, string hmiTrFault, Dictionary<string, string> wEverDriven, Dictionary<string, string> wLatchResumeReq, Dictionary<string, string> wLatchResumeCmd, Dictionary<string, string> wBlockGen, Dictionary<string, string> wPrevLatchPermit, Dictionary<string, string> callWhileOkByTarget, IrWork w, string latchMem)
    {
        // sid is embedded in each generated variable name so that every work gets its own symbols.
        string sid = workSid[w.Id];
        ScalarExpression latchMemExpr = ScalarExpression.NewScalarBoundReference(latchMem, ScalarKind.BooleanKind, "BOOL");
        // A fresh cycle means the latch is engaged but the started flag is still clear. Everything
        // below is forced inactive or reset outside such a cycle.
        ScalarExpression freshCycle = sAnd(latchMemExpr, sNot(ScalarExpression.NewScalarBoundReference(wStartedAcc[w.Id], ScalarKind.BooleanKind, "BOOL")));
        // The permit requires all of the following: the while and interlock conditions, the global
        // gate, no HS03 fault, no HMI hold, no manual mode and no HMI trip fault. A single false
        // term withdraws it.
        ScalarExpression currentLatchPermit = sAndAll(ListModule.OfSeq(new[] { BuildWhileOkCondition2(wWhileOk, wIlkOk, callWhileOkByTarget, w.Id), ScalarExpression.NewScalarBoundReference(globalGateSym, ScalarKind.BooleanKind, "BOOL"), sNot(ScalarExpression.NewScalarBoundReference(wFaultHs03[w.Id], ScalarKind.BooleanKind, "BOOL")), sNot(ScalarExpression.NewScalarBoundReference(hmiStHold, ScalarKind.BooleanKind, "BOOL")), sNot(ScalarExpression.NewScalarBoundReference(hmiModeManual, ScalarKind.BooleanKind, "BOOL")), sNot(ScalarExpression.NewScalarBoundReference(hmiTrFault, ScalarKind.BooleanKind, "BOOL")) }));
        string resumePermitNow = AddPlcVariable(usedNames, vars, $"W_{sid}_LATCH_PERMIT_NOW", "BOOL", "FALSE", "local", w.QualifiedId, $"{w.SourceName} · 래치 현재 허가", "BRANCH_CAPTURE", null, w.Id);
        AddPlcRung(rungs, "B5", resumePermitNow, currentLatchPermit, null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 래치 현재 허가 판정");
        string dropEdge = AddPlcVariable(usedNames, vars, $"W_{sid}_LATCH_DROP_EDGE", "BOOL", "FALSE", "local", w.QualifiedId, $"{w.SourceName} · 래치 허가 상실 에지", "BRANCH_CAPTURE", null, w.Id);
        AddPlcRung(rungs, "B5", dropEdge, sAndAll(ListModule.OfSeq(new[] { freshCycle, ScalarExpression.NewScalarBoundReference(wEverDriven[w.Id], ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(wPrevLatchPermit[w.Id], ScalarKind.BooleanKind, "BOOL"), sNot(ScalarExpression.NewScalarBoundReference(resumePermitNow, ScalarKind.BooleanKind, "BOOL")) })), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 래치 허가 이탈 에지 판정");
        // Outside a fresh cycle the block generation returns to 0, so each new cycle counts drops
        // from zero.
        AddPlcRung(rungs, "B5", wBlockGen[w.Id], ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)), FSharpOption<ScalarExpression>.Some(sNot(freshCycle)), "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 래치 차단 세대 초기화");
        // Each drop edge advances the generation. For example, the first drop in a cycle gives 1
        // and a second drop gives 2.
        AddPlcRung(rungs, "B5", wBlockGen[w.Id], ScalarExpression.NewScalarBinary("+", ScalarExpression.NewScalarBoundReference(wBlockGen[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(1))), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(dropEdge, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 래치 차단 세대 증가");
        // Authority to demand a resume comes from the drop edge itself, or from the permit still
        // being absent in a fresh cycle of a driven work.
        ScalarExpression resumeAuthority = SimplifyOr(ScalarExpression.NewScalarBoundReference(dropEdge, ScalarKind.BooleanKind, "BOOL"), sAndAll(ListModule.OfSeq(new[] { freshCycle, ScalarExpression.NewScalarBoundReference(wEverDriven[w.Id], ScalarKind.BooleanKind, "BOOL"), sNot(ScalarExpression.NewScalarBoundReference(resumePermitNow, ScalarKind.BooleanKind, "BOOL")) })));
        // A resume is accepted only when the permit is back, no drop occurs on this pass, and the
        // command is positive and equals the current generation. For example, with wBlockGen = 2,
        // a command of 1 issued after the first drop no longer matches and is ignored.
        ScalarExpression hmiResumePending = sAndAll(ListModule.OfSeq(new[] { freshCycle, sNot(ScalarExpression.NewScalarBoundReference(dropEdge, ScalarKind.BooleanKind, "BOOL")), ScalarExpression.NewScalarBoundReference(resumePermitNow, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(wLatchResumeCmd[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0))), ScalarExpression.NewScalarBinary("==", ScalarExpression.NewScalarBoundReference(wLatchResumeCmd[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarBoundReference(wBlockGen[w.Id], ScalarKind.IntegerKind, "DINT")) }));
        // The request is self-holding: it stays set through the fresh cycle until a matching
        // resume is pending. It is cleared as soon as the cycle ends, because freshCycle becomes
        // false.
        AddPlcRung(rungs, "B5", wLatchResumeReq[w.Id], SimplifyOr(resumeAuthority, sAndAll(ListModule.OfSeq(new[] { freshCycle, ScalarExpression.NewScalarBoundReference(wLatchResumeReq[w.Id], ScalarKind.BooleanKind, "BOOL"), sNot(hmiResumePending) }))), null, "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 래치 인터록 이탈 후 재개승인 요구");
        AddPlcRung(rungs, "B5", wPrevLatchPermit[w.Id], sAnd(latchMemExpr, ScalarExpression.NewScalarBoundReference(resumePermitNow, ScalarKind.BooleanKind, "BOOL")), null, "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 래치 직전 허가 상태 갱신");
        return sNot(ScalarExpression.NewScalarBoundReference(wLatchResumeReq[w.Id], ScalarKind.BooleanKind, "BOOL"));
    }

    /// <summary>
    /// Returns true while the pulse may drive the output: permitted, not locked out, not expired,
    /// and either not yet on or still below targetPulseMsExpr.
    /// </summary>
    internal static ScalarExpression BuildPulseRungs(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string scanDtSym, string globalGateSym, Dictionary<string, string> workSid, Dictionary<string, string> wGoing, Dictionary<string, string> wFinish, Dictionary<string, string> wExecId, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wExecSnap, Dictionary<string, string> wPulseOn, Dictionary<string, string> wPulseOnSnap, Dictionary<string, string> wPulseEt, Dictionary<string, string> wPulseEtSnap, Dictionary<string, string> wPulseLock, Dictionary<string, string> wPulseLockSnap, Dictionary<string, string> wPulseExp, Dictionary<string, string> wPulseExpSnap, Dictionary<string, string> callWhileOkByTarget, IrWork w, ScalarExpression polActiveExpr, ScalarExpression activeAutoGoing, ScalarExpression targetPulseMsExpr)
    {
        string sid = workSid[w.Id];
        string pulsePrm = AddPlcVariable(usedNames, vars, $"W_{sid}_PULSE_PRM",               "BOOL",  "FALSE",  "local", w.QualifiedId, $"{w.SourceName} · 펄스 구동허가",       "BRANCH_CAPTURE", null, w.Id);
        // Drive permission combines the policy-active flag, the active auto-going condition, the
        // while/interlock condition, the global gate and the absence of an HS03 fault.
        AddPlcRung(rungs, "B5", pulsePrm, sAndAll(ListModule.OfSeq(new[] { polActiveExpr, activeAutoGoing, BuildWhileOkCondition2(wWhileOk, wIlkOk, callWhileOkByTarget, w.Id), ScalarExpression.NewScalarBoundReference(globalGateSym, ScalarKind.BooleanKind, "BOOL"), sNot(ScalarExpression.NewScalarBoundReference(wFaultHs03[w.Id], ScalarKind.BooleanKind, "BOOL")) })), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 구동 허가");

        string pulseRst = AddPlcVariable(usedNames, vars, $"W_{sid}_PULSE_RST",               "BOOL",  "FALSE",  "local", w.QualifiedId, $"{w.SourceName} · 펄스 상태초기화",     "BRANCH_CAPTURE", null, w.Id);
        // A new round starts when the policy is inactive, when the execution id differs from its
        // snapshot, or when the work is neither going nor finished.
        AddPlcRung(rungs, "B5", pulseRst, SimplifyOr(sNot(polActiveExpr), SimplifyOr(ScalarExpression.NewScalarBinary("!=", ScalarExpression.NewScalarBoundReference(wExecId[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarBoundReference(wExecSnap[w.Id], ScalarKind.IntegerKind, "DINT")), sAnd(sNot(ScalarExpression.NewScalarBoundReference(wGoing[w.Id], ScalarKind.BooleanKind, "BOOL")), sNot(ScalarExpression.NewScalarBoundReference(wFinish[w.Id], ScalarKind.BooleanKind, "BOOL"))))), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 상태 초기화 조건");

        string pulseKeep = AddPlcVariable(usedNames, vars, $"W_{sid}_PULSE_KEEP",             "BOOL",  "FALSE",  "local", w.QualifiedId, $"{w.SourceName} · 펄스 회차유지",       "BRANCH_CAPTURE", null, w.Id);
        // Every kept* term below is masked by pulseKeep, so a reset makes all snapshot state read
        // as false.
        AddPlcRung(rungs, "B5", pulseKeep, sNot(ScalarExpression.NewScalarBoundReference(pulseRst, ScalarKind.BooleanKind, "BOOL")), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 동일 회차 유지");

        string pulseNxtEt = AddPlcVariable(usedNames, vars, $"W_{sid}_PULSE_NXT_ET",          "DINT",  "0",      "local", w.QualifiedId, $"{w.SourceName} · 펄스 다음경과(ms)",   "PULSE_STATE", null, w.Id);
        AddPlcRung(rungs, "B5", pulseNxtEt, ScalarExpression.NewScalarBoundReference(scanDtSym, ScalarKind.IntegerKind, "DINT"), null, "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 다음경과 초기화");
        AddPlcRung(rungs, "B5", pulseNxtEt, ScalarExpression.NewScalarBinary("+", ScalarExpression.NewScalarBoundReference(wPulseEtSnap[w.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarBoundReference(scanDtSym, ScalarKind.IntegerKind, "DINT")), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(pulseKeep, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 다음경과 가산");

        ScalarExpression keptSnap = sAnd(ScalarExpression.NewScalarBoundReference(pulseKeep, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(wPulseOnSnap[w.Id], ScalarKind.BooleanKind, "BOOL"));
        ScalarExpression keptLockSnap = sAnd(ScalarExpression.NewScalarBoundReference(pulseKeep, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(wPulseLockSnap[w.Id], ScalarKind.BooleanKind, "BOOL"));
        ScalarExpression keptExpSnap = sAnd(ScalarExpression.NewScalarBoundReference(pulseKeep, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(wPulseExpSnap[w.Id], ScalarKind.BooleanKind, "BOOL"));
        // ltGuard and geGuard are exact complements. Only one of the advance and saturation rungs
        // can therefore fire on a pass.
        ScalarExpression ltGuard = ScalarExpression.NewScalarBinary("<", ScalarExpression.NewScalarBoundReference(pulseNxtEt, ScalarKind.IntegerKind, "DINT"), targetPulseMsExpr);
        ScalarExpression geGuard = ScalarExpression.NewScalarBinary(">=", ScalarExpression.NewScalarBoundReference(pulseNxtEt, ScalarKind.IntegerKind, "DINT"), targetPulseMsExpr);

        // Once on within a round the pulse stays on. Otherwise it ignites when permitted and
        // neither locked out nor expired.
        AddPlcRung(rungs, "B5", wPulseOn[w.Id], SimplifyOr(keptSnap, sAndAll(ListModule.OfSeq(new[] { sNot(keptLockSnap), sNot(keptExpSnap), ScalarExpression.NewScalarBoundReference(pulsePrm, ScalarKind.BooleanKind, "BOOL") }))), null, "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 착화 유지");
        // Losing permission while the pulse is on latches a lockout, unless the pulse has already
        // expired.
        AddPlcRung(rungs, "B5", wPulseLock[w.Id], SimplifyOr(keptLockSnap, sAndAll(ListModule.OfSeq(new[] { sNot(keptExpSnap), keptSnap, sNot(ScalarExpression.NewScalarBoundReference(pulsePrm, ScalarKind.BooleanKind, "BOOL")) }))), null, "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 잠금(Lockout) 판정");
        // Expiry latches when a permitted, on, unlocked pulse reaches the target.
        AddPlcRung(rungs, "B5", wPulseExp[w.Id], SimplifyOr(keptExpSnap, sAndAll(ListModule.OfSeq(new[] { sNot(keptLockSnap), keptSnap, ScalarExpression.NewScalarBoundReference(pulsePrm, ScalarKind.BooleanKind, "BOOL"), geGuard }))), null, "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 만료 판정");

        string pulseHoldEt = AddPlcVariable(usedNames, vars, $"W_{sid}_PULSE_HOLD_ET",        "BOOL",  "FALSE",  "local", w.QualifiedId, $"{w.SourceName} · 펄스 경과보존",      "BRANCH_CAPTURE", null, w.Id);
        // Elapsed time is frozen once the pulse is locked out or expired, or when it is on but has
        // lost permission.
        AddPlcRung(rungs, "B5", pulseHoldEt, sAnd(ScalarExpression.NewScalarBoundReference(pulseKeep, ScalarKind.BooleanKind, "BOOL"), sOrAll(ListModule.OfSeq(new[] { keptLockSnap, keptExpSnap, sAnd(keptSnap, sNot(ScalarExpression.NewScalarBoundReference(pulsePrm, ScalarKind.BooleanKind, "BOOL"))) }))), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 경과 보존 조건");

        string pulseAdvEt = AddPlcVariable(usedNames, vars, $"W_{sid}_PULSE_ADV_ET",         "BOOL",  "FALSE",  "local", w.QualifiedId, $"{w.SourceName} · 펄스 경과가산",      "BRANCH_CAPTURE", null, w.Id);
        // Advancing requires a pulse that was already on in the snapshot. On the ignition pass
        // keptSnap is false, so the elapsed time stays at 0 and accumulation starts on the next
        // pass.
        AddPlcRung(rungs, "B5", pulseAdvEt, sAndAll(ListModule.OfSeq(new[] { sNot(keptLockSnap), sNot(keptExpSnap), keptSnap, ScalarExpression.NewScalarBoundReference(pulsePrm, ScalarKind.BooleanKind, "BOOL"), ltGuard })), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 경과 가산 조건");

        string pulseCapEt = AddPlcVariable(usedNames, vars, $"W_{sid}_PULSE_CAP_ET",         "BOOL",  "FALSE",  "local", w.QualifiedId, $"{w.SourceName} · 펄스 경과포화",      "BRANCH_CAPTURE", null, w.Id);
        AddPlcRung(rungs, "B5", pulseCapEt, sAndAll(ListModule.OfSeq(new[] { sNot(keptLockSnap), sNot(keptExpSnap), keptSnap, ScalarExpression.NewScalarBoundReference(pulsePrm, ScalarKind.BooleanKind, "BOOL"), geGuard })), null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 경과 포화 조건");

        // The unconditional 0 comes first, and the guarded rungs after it override it. Hold,
        // advance and saturation are mutually exclusive, so at most one of them applies, and 0
        // remains when none does.
        AddPlcRung(rungs, "B5", wPulseEt[w.Id], ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)), null, "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 경과 초기화");
        AddPlcRung(rungs, "B5", wPulseEt[w.Id], ScalarExpression.NewScalarBoundReference(wPulseEtSnap[w.Id], ScalarKind.IntegerKind, "DINT"), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(pulseHoldEt, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 경과 보존");
        AddPlcRung(rungs, "B5", wPulseEt[w.Id], ScalarExpression.NewScalarBoundReference(pulseNxtEt, ScalarKind.IntegerKind, "DINT"), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(pulseAdvEt, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 경과 가산");
        AddPlcRung(rungs, "B5", wPulseEt[w.Id], targetPulseMsExpr, FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(pulseCapEt, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), $"{w.SourceName} 펄스 경과 포화");

        // On the saturation pass keptSnap is true and ltGuard is false. The gate therefore closes
        // in the same pass as expiry, before the expiry snapshot is seen.
        return sAndAll(ListModule.OfSeq(new[] { sNot(keptLockSnap), sNot(keptExpSnap), ScalarExpression.NewScalarBoundReference(pulsePrm, ScalarKind.BooleanKind, "BOOL"), SimplifyOr(sNot(keptSnap), ltGuard) }));
    }
}
