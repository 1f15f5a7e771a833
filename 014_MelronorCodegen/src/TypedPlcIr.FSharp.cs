/*
 * Generates the "B3" rung block that decides when each work's outgoing calls have finished and
 * when the work itself completes. EmitCallSiteRungs walks bottomUpWorks in the given order. For
 * each call-site record it resets the call's flags while the caller is idle, captures completion
 * of the observed work for the matching execution id, moves token fields under that capture,
 * latches done and clears progress. Each work then gets CALLS_DONE and COMPLETE_PULSE flags,
 * stored in wCallsDone and wCompletePulse. The pulse is read back by later works that observe this
 * one and gates the work's token rungs.
 */
using CallSiteRecord = global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>;

namespace Melronor.Codegen {
  using System;
  using System.Collections.Generic;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;
  using Melronor.Core;
  using Melronor.Ir;

  public static partial class TypedPlcIr {
    /// <summary>
    /// The method writes wCallsDone, wCompletePulse and wTokAppliedInB3 directly. It hands vars,
    /// rungs and usedNames to AddPlcVariable, AddPlcRung and the token helpers, and reads the other
    /// tables as lookups keyed by work id or call id.
    /// </summary>
    internal static void EmitCallSiteRungs(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, string globalGateSym, Dictionary<string, string> workSid, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wElapsed, Dictionary<string, string> wDurSym, Dictionary<string, string> wExecId, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, string> wSenseQual, Dictionary<string, string> wCallsDone, Dictionary<string, string> wCompletePulse, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wPulseLockSnap, Dictionary<string, string> wPulseExpSnap, FSharpFunc<ActionPolicy, bool> isPosPulse, FSharpMap<string, FSharpList<ActionPolicy>> incomingCallPolsByTarget, FSharpSet<string> entrySet, FSharpMap<string, string> productCommandWorks, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokOwn, Dictionary<Tuple<string, string>, string> wTokMeas, Dictionary<Tuple<string, string>, string> wTokWm, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, FSharpList<CallSiteRecord> callSiteRecords, Dictionary<string, string> callTgtExecSym, Dictionary<string, string> callExecLaunchedSym, FSharpMap<string, FSharpList<CallSiteRecord>> callsByTarget, FSharpList<IrWork> bottomUpWorks, Dictionary<string, string> callPolOwnSym, Dictionary<string, string> callWhileOkByTarget, HashSet<string> wTokAppliedInB3, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, Unit unitVar) {
      // References pair a ScalarKind with the PLC type text: BOOL for flags and DINT for the
      // execution ids compared in the capture and launch conditions.
      static ScalarExpression BoolRef(string sym) => ScalarExpression.NewScalarBoundReference(sym, ScalarKind.BooleanKind, "BOOL");
      static ScalarExpression DintRef(string sym) => ScalarExpression.NewScalarBoundReference(sym, ScalarKind.IntegerKind, "DINT");
      static ScalarExpression BoolLit(bool value) => ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(value));
      // Builds a curried two-string formatter; InvokeFast fills the work name and the callee or
      // observed name into the Korean labels of rungs and variables.
      static FSharpFunc<string, FSharpFunc<string, string>> Sprintf2(string format) =>
        PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(format));

      // Order matters here: a call's finish condition can use the observed work's COMPLETE_PULSE
      // only if that work was handled in an earlier iteration of this loop.
      foreach (IrWork work in bottomUpWorks) {
        string sid = workSid[work.Id];
        // Only the records selected by CallSiteMatchFilter for this work are emitted. An empty
        // result skips both the per-call rungs and the CALLS_DONE flag.
        FSharpList<CallSiteRecord> workCalls = ListModule.Filter<CallSiteRecord>(new CallSiteMatchFilter(work), callSiteRecords);

        // Callee and observed work may differ. Launch confirmation checks the callee's execution
        // id, while completion capture checks the observed work's id and finish state.
        foreach (CallSiteRecord record in workCalls) {
          IrWork callee = record.Item3;
          IrWork observed = record.Item4;
          string doneSym = record.Rest.Item1;
          IrCallSpec callSpec = record.Item2;
          string progressSym = record.Item7;

          // While the calling work is not going, this call's progress and done flags are forced
          // FALSE, so a new run of the caller starts with the call neither in progress nor
          // complete.
          AddPlcRung(rungs, "B3", progressSym, BoolLit(false), FSharpOption<ScalarExpression>.Some(sNot(BoolRef(wGoingSnap[work.Id]))), "ASSIGN", FSharpOption<IrWork>.Some(work),
            FSharpFunc<string, string>.InvokeFast<string>(new NotStartedResetLabel(Sprintf2("%s → %s 비활성 호출 진행 리셋")), work.SourceName, callee.SourceName));
          AddPlcRung(rungs, "B3", doneSym, BoolLit(false), FSharpOption<ScalarExpression>.Some(sNot(BoolRef(wGoingSnap[work.Id]))), "ASSIGN", FSharpOption<IrWork>.Some(work),
            FSharpFunc<string, string>.InvokeFast<string>(new NotStartedDoneResetLabel(Sprintf2("%s → %s 비활성 호출 완료 리셋")), work.SourceName, callee.SourceName));

          string calleeCompletePulse = null;
          ScalarExpression finishCondition;
          // wCompletePulse is filled at the end of each work's iteration. When the observed work
          // already has an entry, its completion pulse is ORed with its finish snapshot; otherwise
          // only the snapshot counts.
          if (wCompletePulse.TryGetValue(observed.Id, out calleeCompletePulse)) {
            finishCondition = SimplifyOr(BoolRef(wFinishSnap[observed.Id]), BoolRef(calleeCompletePulse));
          } else {
            finishCondition = BoolRef(wFinishSnap[observed.Id]);
          }

          // The requested name is C_<sid>_<CallIndex>_B3_DONE; for sid W3 and CallIndex 2 it is
          // C_W3_2_B3_DONE. The symbol returned by AddPlcVariable is the one used afterwards.
          FSharpFunc<string, FSharpFunc<int, string>> captureNameFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("C_%s_%d_B3_DONE"));
          string captureName = FSharpFunc<string, int>.InvokeFast<string>(new CaptureSymbolFormatter(captureNameFormat), sid, callSpec.CallIndex);
          string captureSym = AddPlcVariable(usedNames, vars, captureName, "BOOL", "FALSE", "local", callSpec.CallId,
            FSharpFunc<string, string>.InvokeFast<string>(new CaptureObservedLabel(Sprintf2("%s → %s · 반스텝1 호출완료 포착")), work.SourceName, observed.SourceName), "BRANCH_CAPTURE", null, work.Id);

          // Capture needs four things: the caller going, the call in progress, the observed work
          // finished, and the observed work's execution id equal to the id recorded for this call
          // in callTgtExecSym. A finish from another execution of the observed work is therefore
          // not taken as this call's completion.
          ScalarExpression captureCondition = sAndAll(ListModule.OfArray(new[] {
            BoolRef(wGoingSnap[work.Id]),
            BoolRef(progressSym),
            finishCondition,
            ScalarExpression.NewScalarBinary("==", DintRef(wExecId[observed.Id]), DintRef(callTgtExecSym[callSpec.CallId]))
          }));
          // This rung has no guard option (null is F#'s None), so the capture flag takes the value
          // of the condition itself each time the rung runs.
          AddPlcRung(rungs, "B3", captureSym, captureCondition, null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(work),
            FSharpFunc<string, string>.InvokeFast<string>(new StepOneDoneLabel(Sprintf2("%s → %s 반스텝1 완료 관측")), work.SourceName, observed.SourceName));

          // Token-field rungs for this call are gated by captureSym and given the suffix
          // <CallIndex>_B3, for example 2_B3 for CallIndex 2.
          string stepSuffix = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("%d_B3")).Invoke(callSpec.CallIndex);
          PropagateTokenFields(usedNames, vars, rungs, workSid, productFieldIsTriBool, tokMeasByName, productCommandWorks, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokOwn, wTokMeas, wTokWm, "B3", stepSuffix, captureSym, work, callee, observed);

          // These two rungs follow the capture rung, so in rung order the capture reads progress
          // before it is cleared. Done then stays TRUE until the caller stops going and the reset
          // above clears it.
          AddPlcRung(rungs, "B3", doneSym, BoolLit(true), FSharpOption<ScalarExpression>.Some(BoolRef(captureSym)), "ASSIGN", FSharpOption<IrWork>.Some(work),
            FSharpFunc<string, string>.InvokeFast<string>(new CallsCompletedLabel(Sprintf2("%s → %s 호출 완료 확정")), work.SourceName, callee.SourceName));
          AddPlcRung(rungs, "B3", progressSym, BoolLit(false), FSharpOption<ScalarExpression>.Some(BoolRef(captureSym)), "ASSIGN", FSharpOption<IrWork>.Some(work),
            FSharpFunc<string, string>.InvokeFast<string>(new CallProgressReleaseLabel(Sprintf2("%s → %s 호출 진행 해제")), work.SourceName, callee.SourceName));

          // The launched flag is TRUE while the call is in progress and the callee's current
          // execution id matches the one recorded for this call.
          ScalarExpression launchedCondition = sAnd(BoolRef(progressSym), ScalarExpression.NewScalarBinary("==", DintRef(wExecId[callee.Id]), DintRef(callTgtExecSym[callSpec.CallId])));
          AddPlcRung(rungs, "B3", callExecLaunchedSym[callSpec.CallId], launchedCondition, null, "ASSIGN", FSharpOption<IrWork>.Some(work),
            FSharpFunc<string, string>.InvokeFast<string>(new CalleeStartedLabel(Sprintf2("%s → %s 피호출 착수 유지확인")), work.SourceName, callee.SourceName));
        }

        // CALLS_DONE is the AND of the references that CallEntryMapper.TailBoolSingletonAlt
        // produces for this work's records. It is created only for works with at least one call.
        if (!workCalls.IsEmpty) {
          FSharpList<ScalarExpression> callDoneRefs = ListModule.Map<CallSiteRecord, ScalarExpression>(CallEntryMapper.TailBoolSingletonAlt, workCalls);
          string callsDoneSym = AddPlcVariable(usedNames, vars, string.Concat("W_", sid, "_CALLS_DONE"), "BOOL", "FALSE", "local", work.QualifiedId, string.Concat(work.SourceName, " · 하위호출 전체완료"), "CALLS_DONE", null, work.Id);
          wCallsDone[work.Id] = callsDoneSym;
          AddPlcRung(rungs, "B3", callsDoneSym, sAndAll(callDoneRefs), null, "ASSIGN", FSharpOption<IrWork>.Some(work), string.Concat(work.SourceName, " 하위호출 전체완료"));
        }

        // The duration, sense and calls-done terms each fall back to TRUE when the work has no
        // entry, so a missing table entry never holds completion back.
        ScalarExpression durationCondition = BuildDurationElapsedCondition(wElapsed, wDurSym, callsByTarget, work);

        string senseQualSym = null;
        ScalarExpression senseCondition;
        if (wSenseQual.TryGetValue(work.Id, out senseQualSym)) {
          senseCondition = BoolRef(senseQualSym);
        } else {
          senseCondition = BoolLit(true);
        }

        string callsDoneRefSym = null;
        ScalarExpression callsDoneCondition;
        if (wCallsDone.TryGetValue(work.Id, out callsDoneRefSym)) {
          callsDoneCondition = BoolRef(callsDoneRefSym);
        } else {
          callsDoneCondition = BoolLit(true);
        }

        ScalarExpression pulseCondition;
        // There are three cases. Without a positive-pulse caller, the term is TRUE. If the work's
        // own policy has a pulse duration, or callers' actions don't conflict, completion waits
        // for the pulse-expired snapshot with the pulse lock snapshot FALSE. Otherwise that wait
        // applies only while some caller policy symbol is TRUE.
        if (!HasPositivePulseCaller(isPosPulse, incomingCallPolsByTarget, work)) {
          pulseCondition = BoolLit(true);
        } else if (HasPulseDuration(work.ActionPolicy) || !HasConflictingCallerActions(ir, entrySet, callsByTarget, work)) {
          pulseCondition = sAnd(BoolRef(wPulseExpSnap[work.Id]), sNot(BoolRef(wPulseLockSnap[work.Id])));
        } else {
          FSharpOption<FSharpList<CallSiteRecord>> callers = MapModule.TryFind<string, FSharpList<CallSiteRecord>>(work.Id, callsByTarget);
          // TryFind returns null for None, so a target with no callers yields an empty list. In
          // that case the pulse term below is TRUE.
          FSharpList<ScalarExpression> callerPolicies = callers == null
            ? FSharpList<ScalarExpression>.Empty
            : ListModule.Choose<CallSiteRecord, ScalarExpression>(new CallPolicyChooser2(ir, callPolOwnSym, work), callers.Value);
          if (callerPolicies.IsEmpty) {
            pulseCondition = BoolLit(true);
          } else {
            // Take caller policy symbols P1 and P2. If both are FALSE, NOT(P1 OR P2) is TRUE and
            // the work may complete without the pulse. If P1 is TRUE, the expired-and-not-locked
            // term decides.
            pulseCondition = SimplifyOr(sNot(sOrAll(callerPolicies)), sAnd(BoolRef(wPulseExpSnap[work.Id]), sNot(BoolRef(wPulseLockSnap[work.Id]))));
          }
        }

        // The pulse is registered in wCompletePulse so that later iterations whose calls observe
        // this work can OR it into their finish condition.
        string completePulseSym = AddPlcVariable(usedNames, vars, string.Concat("W_", sid, "_COMPLETE_PULSE"), "BOOL", "FALSE", "local", work.QualifiedId, string.Concat(work.SourceName, " · 공정 완료 판정"), "COMPLETE_PULSE", null, work.Id);
        wCompletePulse[work.Id] = completePulseSym;
        // The work completes only when all nine terms hold: going, the while/interlock condition,
        // the global gate, the HMI execution permit, wFaultHs03 FALSE, duration, sense
        // qualification, calls done, and the pulse term.
        ScalarExpression completeCondition = sAndAll(ListModule.OfArray(new[] {
          BoolRef(wGoingSnap[work.Id]),
          BuildWhileOkCondition2(wWhileOk, wIlkOk, callWhileOkByTarget, work.Id),
          BoolRef(globalGateSym),
          BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, work),
          sNot(BoolRef(wFaultHs03[work.Id])),
          durationCondition,
          senseCondition,
          callsDoneCondition,
          pulseCondition
        }));
        AddPlcRung(rungs, "B3", completePulseSym, completeCondition, null, "ASSIGN", FSharpOption<IrWork>.Some(work), string.Concat(work.SourceName, " 공정 완료 판정"));

        // Token operations are applied on COMPLETE_PULSE. The work id is then added to
        // wTokAppliedInB3 to mark that its token rungs were emitted in this block.
        if (!work.TokenOps.IsEmpty) {
          AppendWorkTokenRungs(ir, ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, workSid, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokOwn, wTokMeas, wTokWm, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, mathStepSeq, globalGateSymbolOpt, "B3", "B3", BoolRef(completePulseSym), work);
          wTokAppliedInB3.Add(work.Id);
        }
      }
    }
  }
}
