/*
 * For each work in the project IR, emits a COMPLETE_PULSE boolean variable and an assignment rung
 * that ANDs eight gating conditions, plus a CALLS_DONE variable and rung when the work has direct
 * call sites. Lookup dictionaries filled elsewhere (sids, going, elapsed, while/interlock, sense,
 * pulse snapshots) are read by work id. wCallsDone and wCompletePulse are written so that rungs
 * built later can refer to these symbols. Each condition that does not apply to a work becomes a
 * literal TRUE, so it drops out of the AND without changing its result.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
  /// <summary>
  /// Preconditions: workSid and wGoingSnap must hold every work id, or the indexers throw
  /// KeyNotFoundException. wPulseExpSnap and wPulseLockSnap must hold the id of every work that has
  /// a positive-pulse caller. Works are handled in list order, and that order sets the order of the
  /// added variables and rungs.
  /// </summary>
  internal static void BuildWorkRungs(global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string globalGateSym, global::System.Collections.Generic.Dictionary<string, string> workSid, global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::System.Collections.Generic.Dictionary<string, string> wElapsed, global::System.Collections.Generic.Dictionary<string, string> wDurSym, global::System.Collections.Generic.Dictionary<string, string> wWhileOk, global::System.Collections.Generic.Dictionary<string, string> wIlkOk, global::System.Collections.Generic.Dictionary<string, string> wSenseQual, global::System.Collections.Generic.Dictionary<string, string> wCallsDone, global::System.Collections.Generic.Dictionary<string, string> wCompletePulse, global::System.Collections.Generic.Dictionary<string, string> wPulseLockSnap, global::System.Collections.Generic.Dictionary<string, string> wPulseExpSnap, FSharpFunc<global::Melronor.Core.ActionPolicy, bool> isPosPulse, FSharpMap<string, FSharpList<global::Melronor.Core.ActionPolicy>> incomingCallPolsByTarget, FSharpSet<string> entrySet, string hmiAutoExecPermit, string hmiOrgExecPermit, FSharpSet<string> originReachableHelperIds, FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>> callSiteRecords, FSharpMap<string, FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>> callsByTarget, global::System.Collections.Generic.Dictionary<string, string> callPolOwnSym, global::System.Collections.Generic.Dictionary<string, string> callWhileOkByTarget, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    FSharpList<global::Melronor.Ir.IrWork> works = ir.Works;
    FSharpList<global::Melronor.Ir.IrWork> tailOrNull = works.TailOrNull;
    // Walks the F# list by hand: the empty-list node has a null TailOrNull, so the body runs once
    // per element and HeadOrDefault is never read on the empty node.
    while (tailOrNull != null) {
      global::Melronor.Ir.IrWork headOrDefault = works.HeadOrDefault;
      string sid = workSid[headOrDefault.Id];
      // Keeps the call-site records that CallSiteMatcher accepts for this work and turns each into
      // a boolean expression. Example: two matching records give a two-element list, and the
      // CALLS_DONE rung ANDs both.
      FSharpList<global::Melronor.Ir.ScalarExpression> directCalls = ListModule.Map<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Melronor.Ir.ScalarExpression>(TypedPlcIr.CallSiteConditions.TailBoolSingleton, ListModule.Filter<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>(new global::Melronor.Codegen.TypedPlcIr.CallSiteMatcher(headOrDefault), callSiteRecords));
      // Works with no matching call site get no CALLS_DONE variable or rung at all.
      if (directCalls.TailOrNull != null) {
        string snap = AddPlcVariable(usedNames, vars, $"W_{sid}_CALLS_DONE", "BOOL", "FALSE", "local", headOrDefault.QualifiedId, $"{headOrDefault.SourceName} · 하위호출 전체완료", "CALLS_DONE", (string)null, headOrDefault.Id);
        // The name returned by AddPlcVariable, which is checked against usedNames, is what gets
        // stored, so later references use the registered symbol rather than the requested pattern.
        wCallsDone[headOrDefault.Id] = snap;
        AddPlcRung(rungs, "B3", snap, sAndAll(directCalls), (FSharpOption<global::Melronor.Ir.ScalarExpression>)null, "ASSIGN", FSharpOption<global::Melronor.Ir.IrWork>.Some(headOrDefault), $"{headOrDefault.SourceName} 하위호출 전체완료");
      }
      global::Melronor.Ir.ScalarExpression durationAllowed = BuildDurationElapsedCondition(wElapsed, wDurSym, callsByTarget, headOrDefault);
      string snap3 = null;
      global::Melronor.Ir.ScalarExpression senseAllowed;
      // Without a sense-qualification symbol for this work, sensing does not restrict completion
      // (literal TRUE).
      if (wSenseQual.TryGetValue(headOrDefault.Id, out snap3)) {
        senseAllowed = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(snap3, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
      } else {
        senseAllowed = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(true));
      }
      global::Melronor.Ir.ScalarExpression senseQualAllowed = senseAllowed;
      snap3 = null;
      global::Melronor.Ir.ScalarExpression callsDone;
      // Finds an entry when the block above registered CALLS_DONE, or when the dictionary already
      // held one for this id. Otherwise the term is TRUE.
      if (wCallsDone.TryGetValue(headOrDefault.Id, out snap3)) {
        callsDone = global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(snap3, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
      } else {
        callsDone = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(true));
      }
      global::Melronor.Ir.ScalarExpression callsDoneAllowed = callsDone;
      global::Melronor.Ir.ScalarExpression callerReadyAllowed;
      // The caller-ready gate only applies when some incoming call policy for this work is a
      // positive pulse. Every other work gets TRUE.
      if (HasPositivePulseCaller(isPosPulse, incomingCallPolsByTarget, headOrDefault)) {
        global::Melronor.Ir.ScalarExpression callerReadyMemoryAndUnlock;
        // With a pulse duration, or with no conflicting caller actions, completion needs the
        // pulse-expired snapshot set and the pulse-lock snapshot clear.
        if (HasPulseDuration(headOrDefault.ActionPolicy) || !HasConflictingCallerActions(ir, entrySet, callsByTarget, headOrDefault)) {
          callerReadyMemoryAndUnlock = sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wPulseExpSnap[headOrDefault.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wPulseLockSnap[headOrDefault.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")));
        } else {
          FSharpList<global::Melronor.Ir.ScalarExpression> list;
          // A target with no callsByTarget entry yields an empty list, and so takes the TRUE
          // branch below.
          FSharpOption<FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>> source = MapModule.TryFind<string, FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>>(headOrDefault.Id, callsByTarget);
          if (source == null) {
            list = FSharpList<global::Melronor.Ir.ScalarExpression>.Empty;
          } else {
            FSharpOption<FSharpList<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>>> option = source;
            // CallPolicyChooser maps each call record to an optional expression using
            // callPolOwnSym. Records it rejects are dropped.
            list = ListModule.Choose<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string>>, global::Melronor.Ir.ScalarExpression>(new global::Melronor.Codegen.TypedPlcIr.CallPolicyChooser(ir, callPolOwnSym, headOrDefault), option.Value);
          }
          FSharpList<global::Melronor.Ir.ScalarExpression> hasCallers = list;
          if (hasCallers.TailOrNull == null) {
            callerReadyMemoryAndUnlock = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(true));
          } else {
            // Builds NOT(any caller expression) OR (expired AND NOT locked). Example: one caller
            // expression c gives NOT c OR (exp AND NOT lock). While c is false the gate is open;
            // once c is true the pulse snapshots decide.
            callerReadyMemoryAndUnlock = SimplifyOr(sNot(sOrAll(hasCallers)), sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wPulseExpSnap[headOrDefault.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wPulseLockSnap[headOrDefault.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"))));
          }
        }
        callerReadyAllowed = callerReadyMemoryAndUnlock;
      } else {
        callerReadyAllowed = global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(true));
      }
      global::Melronor.Ir.ScalarExpression requestAllowed = callerReadyAllowed;
      string snap4 = AddPlcVariable(usedNames, vars, $"W_{sid}_COMPLETE_PULSE", "BOOL", "FALSE", "local", headOrDefault.QualifiedId, $"{headOrDefault.SourceName} · 공정 완료 판정", "COMPLETE_PULSE", (string)null, headOrDefault.Id);
      wCompletePulse[headOrDefault.Id] = snap4;
      // COMPLETE_PULSE is assigned the AND of, in order: the going snapshot, the while/interlock
      // condition, the global gate, the HMI execution permit, elapsed duration, sense
      // qualification, calls-done and caller readiness. Any single false term keeps it FALSE.
      AddPlcRung(rungs, "B3", snap4, sAndAll(FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wGoingSnap[headOrDefault.Id], global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(BuildWhileOkCondition2(wWhileOk, wIlkOk, callWhileOkByTarget, headOrDefault.Id), FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(globalGateSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(BuildExecPermitCondition(hmiAutoExecPermit, hmiOrgExecPermit, originReachableHelperIds, headOrDefault), FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(durationAllowed, FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(senseQualAllowed, FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(callsDoneAllowed, FSharpList<global::Melronor.Ir.ScalarExpression>.Cons(requestAllowed, FSharpList<global::Melronor.Ir.ScalarExpression>.Empty))))))))), (FSharpOption<global::Melronor.Ir.ScalarExpression>)null, "ASSIGN", FSharpOption<global::Melronor.Ir.IrWork>.Some(headOrDefault), $"{headOrDefault.SourceName} 공정 완료 판정");
      // Advances to the next list node. The loop condition then re-reads the new tail.
      works = tailOrNull;
      tailOrNull = works.TailOrNull;
    }
  }
}
