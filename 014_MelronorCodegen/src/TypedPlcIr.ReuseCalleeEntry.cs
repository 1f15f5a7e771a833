/*
 * Emits PLC variables and rungs for one call branch. BuildReuseGuard decides whether an observed
 * work's finished state can stand in for running the target again. BuildCalleeEntryCondition
 * assembles the callee's entry condition from its when, while and interlock terms. Both methods
 * append to the caller-owned vars and rungs lists and register names through usedNames, so the
 * order in which they are called fixes the order of the emitted rungs. BuildReuseGuard returns the
 * negated capture bit for the caller to combine. BuildCalleeEntryCondition returns an expression,
 * and any condition that still contains arithmetic after rewriting is first stored in a boolean
 * variable through EmitConditionalAssign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using Melronor.Ir;
namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Dictionary indexers are used here, not TryGetValue, so wFinishSnap and wMidFinish must hold
    /// entries for both tid and obsWork.Id. wMidExec must hold obsWork.Id whenever
    /// obsWork.InitialFinished is set. A missing key throws KeyNotFoundException before any
    /// variable or rung is added.
    /// </summary>
    internal static ScalarExpression BuildReuseGuard(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, FSharpOption<string> hmiClosedVerifyModeOpt, ScalarExpression closedVerifyExpr, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wLatchMem, Dictionary<string, List<ScalarExpression>> originSkipObsTerms, Dictionary<string, string> wCausalAcc, Dictionary<string, string> wCallAcc, Dictionary<string, string> wMidFinish, Dictionary<string, string> wMidExec, IrWork caller, IrCallSpec cb, IrWork targetCmd, string reqSym, IrWork obsWork, string doneSym, string actSym, string tid, string tag, FSharpList<ScalarExpression> currSensorReq, Unit unitVar)
    {
      FSharpList<ScalarExpression> source;
      // A work that starts finished needs its DINT execution counter above 1 before its finish
      // state counts. For example, a counter of 2 passes and a counter of 1 fails.
      if (obsWork.InitialFinished)
      {
        source = FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(wMidExec[obsWork.Id], ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(1))), FSharpList<ScalarExpression>.Empty);
      }
      else
        source = FSharpList<ScalarExpression>.Empty;
      FSharpList<ScalarExpression> fsharpList1 = source;
      FSharpList<ScalarExpression> fsharpList2;
      string strB;
      // The latch bit is optional: works without an entry in wLatchMem add no term.
      if (wLatchMem.TryGetValue(obsWork.Id, out strB))
        fsharpList2 = FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(strB, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty);
      else
        fsharpList2 = FSharpList<ScalarExpression>.Empty;
      // sensorTerms keeps a fixed order: the counter test, then the latch bit, then the current
      // sensor requirements. It is empty only when all three sources are empty.
      FSharpList<ScalarExpression> sensorTerms = ListModule.Append<ScalarExpression>(fsharpList1, ListModule.Append<ScalarExpression>(fsharpList2, currSensorReq));
      // Base conjunction of six terms: the finish snapshot and mid-finish bit of both tid and
      // obsWork must be TRUE, and neither work may have an active causal or call accumulator.
      FSharpList<ScalarExpression> list = FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wFinishSnap[tid], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wMidFinish[tid], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wFinishSnap[obsWork.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(wMidFinish[obsWork.Id], ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(TypedPlcIr.sNot(TypedPlcIr.AccumulatorActiveExpr(wCausalAcc, wCallAcc, tid)), FSharpList<ScalarExpression>.Cons(TypedPlcIr.sNot(TypedPlcIr.AccumulatorActiveExpr(wCausalAcc, wCallAcc, obsWork.Id)), FSharpList<ScalarExpression>.Empty))))));
      ScalarExpression andAll;
      // There are three shapes. With no sensor terms, only the base conjunction is used. With an
      // HMI closed-verify mode set, the sensor terms are ANDed together and ORed with
      // closedVerifyExpr as one extra term, so closedVerifyExpr alone can satisfy the sensor side.
      // Otherwise each sensor term is appended directly.
      if (ListModule.IsEmpty<ScalarExpression>(sensorTerms))
        andAll = TypedPlcIr.sAndAll(list);
      else if (hmiClosedVerifyModeOpt != null)
        andAll = TypedPlcIr.sAndAll(ListModule.Append<ScalarExpression>(list, FSharpList<ScalarExpression>.Cons(TypedPlcIr.SimplifyOr(closedVerifyExpr, TypedPlcIr.sAndAll(sensorTerms)), FSharpList<ScalarExpression>.Empty)));
      else
        andAll = TypedPlcIr.sAndAll(ListModule.Append<ScalarExpression>(list, sensorTerms));
      HashSet<string> hashSet = usedNames;
      List<PlcVarSpec> list1 = vars;
      // Every later rung refers to the name that AddPlcVariable returns (strB1), not to unqName.
      string unqName = "C_" + tag + "_REUSE";
      string unqType = "BOOL";
      string initialValue = "FALSE";
      string unqScope = "local";
      string sourceCallId = cb.CallId;
      FSharpFunc<string, FSharpFunc<string, string>> fsharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s → %s · 완료상태 재사용"));
      // The variable is attributed to caller.Id, and its label names the caller and the observed
      // work.
      string strB1 = TypedPlcIr.AddPlcVariable(hashSet, list1, unqName, unqType, initialValue, unqScope, sourceCallId, FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.ReuseCaptureLabel(fsharpFunc), caller.SourceName, obsWork.SourceName), "BRANCH_CAPTURE", null, caller.Id);
      List<PlcRungSpec> list2 = rungs;
      string comment = "B4";
      string target = strB1;
      // Capture rung: the bit is assigned reqSym AND the guard, so it can only be TRUE while the
      // request symbol is TRUE.
      ScalarExpression expr = TypedPlcIr.sAnd(ScalarExpression.NewScalarBoundReference(reqSym, ScalarKind.BooleanKind, "BOOL"), andAll);
      string sequenceGroup = "BRANCH_CAPTURE";
      FSharpOption<IrWork> some1 = FSharpOption<IrWork>.Some(caller);
      fsharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s → %s 완료상태 재사용 판정"));
      TypedPlcIr.AddPlcRung(list2, comment, target, expr, null, sequenceGroup, some1, FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.ReuseJudgeLabel(fsharpFunc), caller.SourceName, obsWork.SourceName));
      // This runs only for origin works in closed-verify mode. It records closedVerifyExpr AND the
      // capture bit under the observed work's id, creating the list on first use. Repeated calls
      // for the same obsWork add to that list instead of replacing it.
      if (caller.IsOriginWork && hmiClosedVerifyModeOpt != null)
      {
        List<ScalarExpression> list3;
        if (!originSkipObsTerms.TryGetValue(obsWork.Id, out list3))
        {
          List<ScalarExpression> scalarExpressionList = new List<ScalarExpression>();
          originSkipObsTerms[obsWork.Id] = scalarExpressionList;
          list3 = scalarExpressionList;
        }
        list3.Add(TypedPlcIr.sAnd(closedVerifyExpr, ScalarExpression.NewScalarBoundReference(strB1, ScalarKind.BooleanKind, "BOOL")));
      }
      List<PlcRungSpec> list4 = rungs;
      string comment1 = "B4";
      string target1 = doneSym;
      // Assigns doneSym TRUE, with the capture bit given as the optional guard argument. This rung
      // is added after the capture rung, so in rung order it sees the bit's value from the same
      // scan.
      ScalarExpression literal = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true));
      FSharpOption<ScalarExpression> some2 = FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(strB1, ScalarKind.BooleanKind, "BOOL"));
      string sequenceGroup1 = "ASSIGN";
      FSharpOption<IrWork> some3 = FSharpOption<IrWork>.Some(caller);
      fsharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s → %s 재사용 완료 확정"));
      // The labels of the two ASSIGN rungs name targetCmd, whereas the capture rung's label names
      // obsWork.
      TypedPlcIr.AddPlcRung(list4, comment1, target1, literal, some2, sequenceGroup1, some3, FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.ReuseConfirmLabel(fsharpFunc), caller.SourceName, targetCmd.SourceName));
      List<PlcRungSpec> list5 = rungs;
      string comment2 = "B4";
      string target2 = actSym;
      // Companion to the done assignment: the same capture bit drives actSym to FALSE.
      ScalarExpression literal1 = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false));
      FSharpOption<ScalarExpression> some4 = FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(strB1, ScalarKind.BooleanKind, "BOOL"));
      string sequenceGroup2 = "ASSIGN";
      FSharpOption<IrWork> some5 = FSharpOption<IrWork>.Some(caller);
      fsharpFunc = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s → %s 재사용 완료 해제"));
      TypedPlcIr.AddPlcRung(list5, comment2, target2, literal1, some4, sequenceGroup2, some5, FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.ReuseReleaseLabel(fsharpFunc), caller.SourceName, targetCmd.SourceName));
      // The result is TRUE only while the reuse capture is FALSE, so a caller that ANDs it into a
      // start condition blocks that start whenever the reuse path has fired.
      return TypedPlcIr.sNot(ScalarExpression.NewScalarBoundReference(strB1, ScalarKind.BooleanKind, "BOOL"));
    }

    /// <summary>
    /// The result is when ∧ (while ∧ interlocks). gateExpr only gates the materialized variables
    /// and never appears in the returned expression. For example, a when term W, a while term H and
    /// interlocks I1 and I2 give W ∧ (H ∧ I1 ∧ I2). The mathStepSeq and globalGateSymbolOpt refs
    /// are passed on to EmitConditionalAssign and to the interlock closure.
    /// </summary>
    internal static ScalarExpression BuildCalleeEntryCondition(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, Dictionary<string, string> wWhenOk, Dictionary<string, string> wWhileOk, Dictionary<string, string> wIlkOk, Dictionary<string, ScalarExpression> compiledWhenMap, Dictionary<string, ScalarExpression> compiledWhileMap, Dictionary<string, FSharpList<Tuple<IrInterlockSpec, ScalarExpression>>> compiledEffWorkIlkMap, FSharpSet<string> globalTokRefs, Dictionary<string, FSharpList<string>> wIlkClauseSyms, IrWork caller, IrCallSpec cb, IrWork targetCmd, string tid, string tag, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, ScalarExpression gateExpr, string suffixTag, FSharpFunc<ScalarExpression, ScalarExpression> rewriteFn)
    {
      ScalarExpression a;
      string strB;
      FSharpFunc<string, FSharpFunc<string, string>> fsharpFunc1;
      ScalarExpression scalarExpression;
      // The compiled when condition is used only when it references a global token or contains
      // arithmetic. In every other case, including a missing entry, the method falls back to the
      // precomputed when symbol from wWhenOk.
      if (compiledWhenMap.TryGetValue(tid, out a) && (TypedPlcIr.ReferencesAnyTarget(globalTokRefs, a) || TypedPlcIr.HasArithmetic(a)))
      {
        ScalarExpression expr = rewriteFn.Invoke(a);
        // Arithmetic that survives rewriteFn is not inlined. It is evaluated into its own
        // C_<tag>_TWHEN<suffix> boolean, so the math error symbols and measurement gates can be
        // attached.
        if (TypedPlcIr.HasArithmetic(expr))
        {
          HashSet<string> hashSet = usedNames;
          List<PlcVarSpec> list1 = vars;
          fsharpFunc1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("C_%s_TWHEN%s"));
          string unqName = FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.StringCurryC(fsharpFunc1), tag, suffixTag);
          string unqType = "BOOL";
          string initialValue = "FALSE";
          string unqScope = "local";
          string sourceCallId = cb.CallId;
          fsharpFunc1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s → %s · 피호출 입장 토큰조건"));
          strB = TypedPlcIr.AddPlcVariable(hashSet, list1, unqName, unqType, initialValue, unqScope, sourceCallId, FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.CalleeEntryLabel(fsharpFunc1), caller.SourceName, targetCmd.SourceName), "BRANCH_CAPTURE", null, targetCmd.Id);
          // This unconditional FALSE reset comes before the conditional assignment. In rung order,
          // the bit therefore stays FALSE on any scan where gateExpr blocks the assignment.
          TypedPlcIr.AddPlcRung(rungs, "B4", strB, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), null, "ASSIGN", FSharpOption<IrWork>.Some(targetCmd), targetCmd.SourceName + " 피호출 입장 토큰조건 초기화");
          TypedPlcIr.EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B4", strB, expr, FSharpOption<ScalarExpression>.Some(gateExpr), "ASSIGN", FSharpOption<IrWork>.Some(targetCmd), targetCmd.SourceName + " 피호출 입장 토큰조건", true);
          scalarExpression = ScalarExpression.NewScalarBoundReference(strB, ScalarKind.BooleanKind, "BOOL");
        }
        else
        {
          // The rewritten expression has no arithmetic left, so it is returned inline and no
          // variable or rung is created.
          scalarExpression = expr;
        }
      }
      else
      {
        scalarExpression = TypedPlcIr.GetWhenCondition(wWhenOk, tid);
      }
      // left, which is gateExpr ∧ when, becomes the gate for materializing the while condition. A
      // while variable can therefore only turn TRUE on scans where the gate and the when term both
      // hold.
      ScalarExpression left = TypedPlcIr.sAnd(gateExpr, scalarExpression);
      ScalarExpression scalarExpression1;
      // This is the same eligibility test as the when branch: a compiled entry that references a
      // global token or contains arithmetic. An option is produced only when both the lookup and
      // the test succeed.
      FSharpOption<ScalarExpression> some = compiledWhileMap.TryGetValue(tid, out scalarExpression1) && (TypedPlcIr.ReferencesAnyTarget(globalTokRefs, scalarExpression1) || TypedPlcIr.HasArithmetic(scalarExpression1)) ? FSharpOption<ScalarExpression>.Some(scalarExpression1) : null;
      ScalarExpression t;
      if (some != null)
      {
        ScalarExpression expr = rewriteFn.Invoke(some.Value);
        if (TypedPlcIr.HasArithmetic(expr))
        {
          HashSet<string> hashSet = usedNames;
          List<PlcVarSpec> list2 = vars;
          fsharpFunc1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("C_%s_TWH%s"));
          // The while variable uses the C_<tag>_TWH<suffix> pattern, which keeps it distinct from
          // the TWHEN name for the same tag and suffix.
          string unqName = FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.StringCurryE(fsharpFunc1), tag, suffixTag);
          string unqType = "BOOL";
          string initialValue = "FALSE";
          string unqScope = "local";
          string sourceCallId = cb.CallId;
          fsharpFunc1 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("%s → %s · 피호출 유지 토큰조건"));
          strB = TypedPlcIr.AddPlcVariable(hashSet, list2, unqName, unqType, initialValue, unqScope, sourceCallId, FSharpFunc<string, string>.InvokeFast<string>(new TypedPlcIr.CalleeHoldLabel(fsharpFunc1), caller.SourceName, targetCmd.SourceName), "BRANCH_CAPTURE", null, targetCmd.Id);
          TypedPlcIr.AddPlcRung(rungs, "B4", strB, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), null, "ASSIGN", FSharpOption<IrWork>.Some(targetCmd), targetCmd.SourceName + " 피호출 유지 토큰조건 초기화");
          TypedPlcIr.EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B4", strB, expr, FSharpOption<ScalarExpression>.Some(left), "ASSIGN", FSharpOption<IrWork>.Some(targetCmd), targetCmd.SourceName + " 피호출 유지 토큰조건", true);
          t = ScalarExpression.NewScalarBoundReference(strB, ScalarKind.BooleanKind, "BOOL");
        }
        else
          t = expr;
      }
      else
      {
        // Fallback to the precomputed while symbol from wWhileOk when no eligible compiled while
        // condition exists.
        ScalarExpression scalarExpression2 = TypedPlcIr.GetWhileCondition(wWhileOk, tid);
        t = scalarExpression2;
      }
      ScalarExpression scalarExpression3 = t;
      // left1, which is gateExpr ∧ when ∧ while, is handed to the interlock closure as its gate
      // for any interlock terms that need materializing.
      ScalarExpression left1 = TypedPlcIr.sAnd(left, scalarExpression3);
      ScalarExpression left2 = scalarExpression;
      FSharpList<Tuple<IrInterlockSpec, ScalarExpression>> tuples;
      ScalarExpression right;
      // Per-interlock expansion requires three things: an entry exists, its list is non-empty, and
      // at least one interlock passes InterlockGateFilter. If any of these fails, the single
      // precomputed interlock check from wIlkOk is used.
      if (compiledEffWorkIlkMap.TryGetValue(tid, out tuples) && !ListModule.IsEmpty<Tuple<IrInterlockSpec, ScalarExpression>>(tuples) && ListModule.Exists<Tuple<IrInterlockSpec, ScalarExpression>>(new TypedPlcIr.InterlockGateFilter(globalTokRefs), tuples))
      {
        FSharpList<Tuple<IrInterlockSpec, ScalarExpression>> cellData = tuples;
        List<ScalarExpression> checkExprs = new List<ScalarExpression>();
        // CommandPlanClosure maps each interlock tuple, by index, to one term. It shares the same
        // name set, variable list, rung list and step counter, so any variables or rungs it emits
        // are appended in list order.
        FSharpList<ScalarExpression> source = ListModule.MapIndexed<Tuple<IrInterlockSpec, ScalarExpression>, ScalarExpression>(new TypedPlcIr.CommandPlanClosure(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, globalTokRefs, wIlkClauseSyms, caller, cb, targetCmd, tid, tag, mathStepSeq, globalGateSymbolOpt, suffixTag, rewriteFn, left1, checkExprs), cellData);
        // The while term leads the conjunction, followed by one term for each interlock in its
        // original order.
        right = TypedPlcIr.sAndAll(FSharpList<ScalarExpression>.Cons(scalarExpression3, source));
      }
      else
        right = TypedPlcIr.AndInterlockOk(wIlkOk, scalarExpression3, tid);
      // The when term (scalarExpression, renamed left2) goes on the left. Whether it is an inline
      // expression or a bound variable, it is the same value that gated the while and interlock
      // materialization.
      return TypedPlcIr.sAnd(left2, right);
    }
  }
}
