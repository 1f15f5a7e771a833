/*
 * Emits PLC variables and rungs, every one of them tagged "B4", for three jobs: minting a new
 * token for a work, choosing how a call's completion condition is represented, and finishing a
 * call at once when its origin posture already holds. All three methods append to the shared
 * usedNames, vars and rungs collections. Within each method, rungs are added in the order they are
 * emitted, and later rungs reference the BOOL variable created by an earlier one. The mathStepSeq
 * and globalGateSymbolOpt refs are passed through to the helpers so they can be updated.
 * BuildOriginPostureGate also grows originSkipObsTerms across calls that share the same observed
 * work.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Numerics;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Emits the token-minting rungs for work w and returns the name of the BOOL flag that drives
    /// all of them. The caller supplies the flag name (mintVarName) and the gate expression. The
    /// lookups use the indexer, so wTokenRoot must hold w.Id or a KeyNotFoundException is thrown;
    /// wTokenSpec is checked with ContainsKey before use.
    /// </summary>
    internal static string BuildWorkTokenRungs(global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, global::System.Collections.Generic.Dictionary<string, string> tokSymToMeasSym, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> mathResMeasGate, global::System.Collections.Generic.Dictionary<string, string> tokMeasByName, global::System.Collections.Generic.Dictionary<string, string> wTokenRoot, global::System.Collections.Generic.Dictionary<string, string> wWhileOk, global::System.Collections.Generic.Dictionary<string, string> wIlkOk, global::System.Collections.Generic.Dictionary<string, string> wSkipWhen, global::Microsoft.FSharp.Core.FSharpOption<string> nextTokenIdSymOpt, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, global::Melronor.Ir.ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> wTokField, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> wTokOwn, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> wTokMeas, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> wTokWm, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, global::System.Tuple<global::Melronor.Ir.ScalarExpression, bool, bool>> wTokInitExpr, global::Microsoft.FSharp.Collections.FSharpMap<string, int> productCommandSpecs, global::System.Collections.Generic.Dictionary<string, string> wTokenSpec, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> compiledWhenMap, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> compiledWhileMap, global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<global::Melronor.Ir.IrInterlockSpec, global::Melronor.Ir.ScalarExpression>>> compiledEffWorkIlkMap, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> compiledSkipMap, global::Microsoft.FSharp.Collections.FSharpSet<string> globalTokRefs, global::System.Collections.Generic.Dictionary<string, global::Microsoft.FSharp.Collections.FSharpList<string>> wIlkClauseSyms, global::Microsoft.FSharp.Core.FSharpRef<int> mathStepSeq, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> globalGateSymbolOpt, string mintVarName, global::Melronor.Ir.ScalarExpression gateExpr, global::Melronor.Ir.IrWork w, string descPrefix)
    {
      // The returned name, not mintVarName, is used from here on, because AddPlcVariable receives
      // usedNames and its result is the symbol that was actually registered.
      string result = global::Melronor.Codegen.TypedPlcIr.AddPlcVariable(usedNames, vars, mintVarName, "BOOL", "FALSE", "local", w.QualifiedId, w.SourceName + " · 신규 토큰 발급 조건", "BRANCH_CAPTURE", null, w.Id);
      // The mint flag is gateExpr AND tokenRoot <= 0, so a new token is issued only while the work
      // holds no positive token id; a root of 0 or below counts as empty. This rung must come
      // before every rung below, since they all use the flag as their condition.
      global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B4", result, sAnd(gateExpr, global::Melronor.Ir.ScalarExpression.NewScalarBinary("<=", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(wTokenRoot[w.Id], global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(0)))), null, "BRANCH_CAPTURE", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(w), descPrefix + " 신규 토큰 발급 판정");
      // When no next-id counter symbol exists, neither the root assignment nor the increment is
      // emitted, and the root is left unchanged by this method.
      if ((object)nextTokenIdSymOpt != null)
      {
        string nextTokenIdSym = nextTokenIdSymOpt.Value;
        // The assignment comes before the increment, so the work takes the counter's current
        // value. For example, with the counter at 7 and the flag TRUE, the root becomes 7 and the
        // counter then becomes 8.
        global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B4", wTokenRoot[w.Id], global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(nextTokenIdSym, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(result, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(w), descPrefix + " 신규 토큰 생성");
        // Advances the shared counter under the same flag, so each mint uses a different id from
        // the one before it.
        global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B4", nextTokenIdSym, global::Melronor.Ir.ScalarExpression.NewScalarBinary("+", global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(nextTokenIdSym, global::Melronor.Ir.ScalarKind.IntegerKind, "DINT"), global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(1))), global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(result, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(w), w.SourceName + " 토큰 ID 증가");
      }
      if (wTokenSpec.ContainsKey(w.Id))
      {
        // The product spec value comes from productCommandSpecs keyed by work id. A work that has
        // a spec symbol but no map entry is assigned 0.
        FSharpOption<int> fSharpOption = global::Microsoft.FSharp.Collections.MapModule.TryFind(w.Id, productCommandSpecs);
        int num = ((fSharpOption != null) ? fSharpOption.Value : 0);
        global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B4", wTokenSpec[w.Id], global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewIntegerValue(num)), global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(result, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(w), w.SourceName + " 제품 스펙 발급");
      }
      if (hasStaticTokenFields)
      {
        // Initialises the product token's field values under the mint flag. The trailing null is
        // passed through to EmitProductTokenInitRungs as its final argument.
        global::Melronor.Codegen.TypedPlcIr.EmitProductTokenInitRungs(rungs, tokMeasByName, declaredProductFieldList, wTokField, wTokOwn, wTokMeas, wTokWm, wTokInitExpr, w, result, null);
      }
      // Interlock rungs are emitted only when HasGlobalTokenGate reports that the work's when,
      // while, interlock or skip conditions involve global token references. They are also keyed
      // to the mint flag and the "B4" section.
      if (global::Melronor.Codegen.TypedPlcIr.HasGlobalTokenGate(hasStaticTokenFields, compiledWhenMap, compiledWhileMap, compiledEffWorkIlkMap, compiledSkipMap, globalTokRefs, w.Id))
      {
        global::Melronor.Codegen.TypedPlcIr.EmitWorkInterlocks(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, tokMeasByName, wWhileOk, wIlkOk, wSkipWhen, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, compiledWhileMap, compiledEffWorkIlkMap, compiledSkipMap, globalTokRefs, wIlkClauseSyms, mathStepSeq, globalGateSymbolOpt, "B4", result, w, w.Id);
      }
      return result;
    }

    /// <summary>
    /// Returns the expression to use as a call's completion gate, or null (None) when there is
    /// none. rawRes0 and checkedRes0 act as "present" flags for rawE and checkedRes1. The raw
    /// expression takes priority, but only when it needs remapping or contains arithmetic; in every
    /// other case the checked expression is used, or null if checkedRes0 is false.
    /// </summary>
    internal static FSharpOption<ScalarExpression> EmitCallCompletionGate(global::Melronor.Ir.IoBindingPlanV2 ioPlan, global::System.Collections.Generic.HashSet<string> usedNames, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, global::System.Collections.Generic.List<global::Melronor.Codegen.TypedPlcIr.PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, global::System.Collections.Generic.Dictionary<string, string> tokSymToMeasSym, global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.ScalarExpression> mathResMeasGate, global::Microsoft.FSharp.Collections.FSharpSet<string> globalTokRefs, global::Melronor.Ir.IrWork caller, global::Melronor.Ir.IrCallSpec cb, string tag, global::Microsoft.FSharp.Collections.FSharpMap<string, string> cTokMap, string cPreSym, global::Microsoft.FSharp.Core.FSharpRef<int> mathStepSeq, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> globalGateSymbolOpt, string suffix, string desc, bool rawRes0, global::Melronor.Ir.ScalarExpression rawE, bool checkedRes0, global::Melronor.Ir.ScalarExpression checkedRes1)
    {
      if (rawRes0)
      {
        bool flag;
        // The raw path is taken when the call has a token remap and rawE refers to a global token,
        // or failing that, when rawE contains arithmetic. With a non-empty cTokMap but no global
        // reference, only the arithmetic test decides.
        if (!cTokMap.IsEmpty && global::Melronor.Codegen.TypedPlcIr.ReferencesAnyTarget(globalTokRefs, rawE))
        {
          flag = true;
        }
        else
        {
          flag = global::Melronor.Codegen.TypedPlcIr.HasArithmetic(rawE);
        }
        if (flag)
        {
          ScalarExpression rawBool;
          // An empty cTokMap leaves rawE as it is; otherwise its symbols are rewritten through the
          // map before any further test.
          if (cTokMap.IsEmpty)
          {
            rawBool = rawE;
          }
          else
          {
            rawBool = global::Melronor.Codegen.TypedPlcIr.RemapSymbols(cTokMap, rawE);
          }
          global::Melronor.Ir.ScalarExpression scalarExpression = rawBool;
          // Arithmetic is checked again on the remapped expression. A remapped expression without
          // arithmetic is returned inline, and no variable or rung is emitted for it.
          if (global::Melronor.Codegen.TypedPlcIr.HasArithmetic(scalarExpression))
          {
            // The capture variable is named "C_" + tag + "_" + suffix. It is attributed to the
            // call id, while the work it belongs to is the caller.
            string text = global::Melronor.Codegen.TypedPlcIr.AddPlcVariable(usedNames, vars, "C_" + tag + "_" + suffix, "BOOL", "FALSE", "local", cb.CallId, desc, "BRANCH_CAPTURE", null, caller.Id);
            // The unconditional FALSE rung comes first so that the variable does not carry a TRUE
            // from an earlier scan when the conditional assignment below does not fire.
            global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B4", text, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), null, "ASSIGN", FSharpOption<global::Melronor.Ir.IrWork>.Some(caller), desc + " 초기화");
            // The arithmetic expression is evaluated through EmitConditionalAssign, which receives
            // the math error symbols. It is assigned only while the cPreSym BOOL is TRUE.
            global::Melronor.Codegen.TypedPlcIr.EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B4", text, scalarExpression, FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(cPreSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<global::Melronor.Ir.IrWork>.Some(caller), desc, true);
            // The caller gets a reference to the captured BOOL rather than the arithmetic
            // expression itself.
            return FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(text, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
          }
          return FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(scalarExpression);
        }
      }
      if (checkedRes0)
      {
        return FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(checkedRes1);
      }
      return null;
    }

    /// <summary>
    /// Builds the rungs that mark a call complete at once when the observed work already shows the
    /// required posture. It returns NOT of the skip flag so the caller can block its normal request
    /// path. The reuse branch reads wFinishSnap and wMidFinish with the indexer, so both must hold
    /// entries for tid and obsWork.Id.
    /// </summary>
    internal static ScalarExpression BuildOriginPostureGate(HashSet<string> usedNames, List<global::Melronor.Codegen.TypedPlcIr.PlcVarSpec> vars, List<PlcRungSpec> rungs, FSharpOption<string> hmiClosedVerifyModeOpt, ScalarExpression closedVerifyExpr, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wLatchMem, Dictionary<string, List<ScalarExpression>> originSkipObsTerms, Dictionary<string, string> wCausalAcc, Dictionary<string, string> wCallAcc, Dictionary<string, string> wMidFinish, IrWork caller, IrCallSpec cb, IrWork targetCmd, string reqSym, IrWork obsWork, string doneSym, string actSym, string tid, string tag, FSharpList<ScalarExpression> currSensorReq, global::Melronor.Codegen.TypedPlcIr.OriginPostureCallInfo oc, Unit unitVar)
    {
      FSharpList<ScalarExpression> observeLatchReadyCond;
      // A latch term is added only when the call info asks for the observed work's action latch
      // and wLatchMem has an entry for that work. Otherwise the list stays empty and no latch
      // condition applies.
      if (oc.ObsIsActionLatchValue)
      {
        if (wLatchMem.TryGetValue(obsWork.Id, out var value))
        {
          observeLatchReadyCond = FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(value, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty);
        }
        else
        {
          observeLatchReadyCond = FSharpList<ScalarExpression>.Empty;
        }
      }
      else
      {
        observeLatchReadyCond = FSharpList<ScalarExpression>.Empty;
      }
      FSharpList<ScalarExpression> itemConds = observeLatchReadyCond;
      // Maps each mutex peer id through LatchNegationLookup2 over wLatchMem. Choose drops the ids
      // for which the lookup returns None, so those peers add no term.
      FSharpList<ScalarExpression> source = ListModule.Choose((FSharpFunc<string, FSharpOption<ScalarExpression>>)new global::Melronor.Codegen.TypedPlcIr.LatchNegationLookup2(wLatchMem), oc.MutexLatchPeerIdsValue);
      // The base condition is one conjunction of the current sensor requirements, then the
      // observed latch term, then the peer terms, in that order.
      var cond = sAndAll(Operators.op_Append(currSensorReq, Operators.op_Append(itemConds, source)));
      ScalarExpression completionCond;
      // The alternative branch is added only when the call reuses completed results and an HMI
      // closed-verify mode is set. In that case the call also counts as complete when closed
      // verification passes and both the target (tid) and the observed work have finish-snapshot
      // and mid-finish set with neither accumulator active.
      if (cb.ReuseCompleted && (object)hmiClosedVerifyModeOpt != null)
      {
        completionCond = SimplifyOr(cond, sAndAll(FSharpList<ScalarExpression>.Cons(closedVerifyExpr, FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wFinishSnap[tid], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wMidFinish[tid], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wFinishSnap[obsWork.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wMidFinish[obsWork.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(sNot(global::Melronor.Codegen.TypedPlcIr.AccumulatorActiveExpr(wCausalAcc, wCallAcc, tid)), FSharpList<ScalarExpression>.Cons(sNot(global::Melronor.Codegen.TypedPlcIr.AccumulatorActiveExpr(wCausalAcc, wCallAcc, obsWork.Id)), FSharpList<ScalarExpression>.Empty)))))))));
      }
      else
      {
        completionCond = cond;
      }
      var completionCond2 = completionCond;
      // The skip flag is named "C_" + tag + "_OSKIP" and its description is formatted with the
      // caller and observed work names.
      var text = global::Melronor.Codegen.TypedPlcIr.AddPlcVariable(usedNames, vars, "C_" + tag + "_OSKIP", "BOOL", "FALSE", "local", cb.CallId, FSharpFunc<string, string>.InvokeFast((FSharpFunc<string, FSharpFunc<string, string>>)new global::Melronor.Codegen.TypedPlcIr.OriginSkipDescriber(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s · 원점 센서 즉시완료"))), caller.SourceName, obsWork.SourceName), "BRANCH_CAPTURE", null, caller.Id);
      // The skip flag is the request symbol AND the completion condition, so the flag cannot be
      // TRUE unless the call is being requested.
      global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B4", text, sAnd(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(reqSym, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), completionCond2), null, "BRANCH_CAPTURE", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(caller), FSharpFunc<string, string>.InvokeFast((FSharpFunc<string, FSharpFunc<string, string>>)new global::Melronor.Codegen.TypedPlcIr.OriginSensorDoneDescriber(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 원점 센서 완료 판정"))), caller.SourceName, obsWork.SourceName));
      List<ScalarExpression> scalarExpressions;
      // Each observed work keeps one list of skip flags, created on first use and extended by
      // every later call that observes the same work. Entries are only added here, never removed.
      if (originSkipObsTerms.TryGetValue(obsWork.Id, out var value2))
      {
        scalarExpressions = value2;
      }
      else
      {
        List<ScalarExpression> list = new List<ScalarExpression>();
        originSkipObsTerms[obsWork.Id] = list;
        scalarExpressions = list;
      }
      List<ScalarExpression> list2 = scalarExpressions;
      list2.Add(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(text, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
      // While the skip flag is TRUE, the done symbol is set TRUE. Unlike the earlier descriptions,
      // this one names the target command instead of the observed work.
      global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B4", doneSym, global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(true)), global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(text, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(caller), FSharpFunc<string, string>.InvokeFast((FSharpFunc<string, FSharpFunc<string, string>>)new global::Melronor.Codegen.TypedPlcIr.OriginImmediateDoneDescriber(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 원점 즉시완료 확정"))), caller.SourceName, targetCmd.SourceName));
      // Under the same flag, the action symbol is forced FALSE, so the command is not left active
      // for a call that has already been marked done.
      global::Melronor.Codegen.TypedPlcIr.AddPlcRung(rungs, "B4", actSym, global::Melronor.Ir.ScalarExpression.NewScalarLiteral(global::Melronor.Ir.ScalarValue.NewBooleanValue(false)), global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.ScalarExpression>.Some(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(text, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL")), "ASSIGN", global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>.Some(caller), FSharpFunc<string, string>.InvokeFast((FSharpFunc<string, FSharpFunc<string, string>>)new global::Melronor.Codegen.TypedPlcIr.OriginImmediateReleaseDescriber(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>)new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 원점 즉시완료 해제"))), caller.SourceName, targetCmd.SourceName));
      // The negated flag is returned instead of the flag itself, so a TRUE result means the origin
      // shortcut did not fire.
      var result = sNot(global::Melronor.Ir.ScalarExpression.NewScalarBoundReference(text, global::Melronor.Ir.ScalarKind.BooleanKind, "BOOL"));
      return result;
    }
  }
}
