/*
 * Generates PLC variables and rungs that write one work's token assignments into product-data
 * fields while a capture condition holds. The single method first creates a per-work BOOL driven
 * by condExpr. It then walks the work's indexed token operations and compiles each expression
 * against the work's input scope. Each result is assigned to the product field and, where
 * configured, to the work's own local copy of that field. All output is appended to the shared
 * vars and rungs lists, so call order is emission order. Each assignment's validity result gates
 * the flag rungs added after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Returns nothing; all results go into vars and rungs. Preconditions: workSid must contain
    /// w.Id. Wherever wTokField contains (w.Id, field), wTokOwn, wTokMeas and wTokWm must contain
    /// the same key, or their indexers throw KeyNotFoundException. tag goes into every generated
    /// variable name, and stage is passed to every rung.
    /// </summary>
    internal static void AppendWorkTokenRungs(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, Dictionary<string, string> workSid, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, FSharpList<Tuple<string, ScalarKind, string>> declaredProductFieldList, bool hasStaticTokenFields, Dictionary<Tuple<string, string>, string> wTokField, Dictionary<Tuple<string, string>, string> wTokOwn, Dictionary<Tuple<string, string>, string> wTokMeas, Dictionary<Tuple<string, string>, string> wTokWm, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string stage, string tag, ScalarExpression condExpr, IrWork w) {
      // An empty F# list has a null TailOrNull, so a work with no token operations adds no
      // variable and no rung.
      if (w.TokenOps.TailOrNull == null) {
        return;
      }
      // sid is the work's short id used in generated names; for example, sid "S3" with tag "A"
      // gives the condition variable W_S3_TOK_A.
      var sid = workSid[w.Id];
      var workScope = IrInputBindings.workScope(w);
      // cWork starts FALSE. Every assignment rung below references it, so no field write for this
      // work can fire unless condExpr holds.
      string cWork = AddPlcVariable(usedNames, vars, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("W_%s_TOK_%s")), sid, tag), "BOOL", "FALSE", "local", w.QualifiedId, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · 제품데이터 기록조건(%s)")), w.SourceName, tag), "BRANCH_CAPTURE", null, w.Id);
      // The null gate means cWork is written from condExpr alone, with no extra enabling
      // condition.
      AddPlcRung(rungs, stage, cWork, condExpr, null, "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s 제품 필드 기록 조건(%s)")), w.SourceName, tag));
      // Built once per work and reused for every operation in the loop below.
      var tokFieldOverride = BuildTokenFieldOverrides(tokMeasByName, declaredProductFieldList, hasStaticTokenFields, wTokField, wTokMeas, w.Id);
      // Pairs each operation with its zero-based position; the index is used only in the names of
      // the tri-bool helper variables, keeping them distinct per operation.
      var ops = ListModule.Indexed(w.TokenOps);
      FSharpList<Tuple<int, TokenAssignOp>> tail = ops.TailOrNull;
      // Manual list walk: ops is the current node and tail its successor. The loop stops when the
      // current node is the empty list, so HeadOrDefault is read only from non-empty nodes.
      while (tail != null) {
        var head = ops.HeadOrDefault;
        var op = head.Item2;
        var idx = head.Item1;
        Tuple<ScalarKind, string> tup = null;
        // An operation whose field is not a declared product field produces no output and no
        // error; it is skipped.
        if (productFieldsByName.TryGetValue(op.Field, out tup)) {
          string field = tup.Item2;
          var fieldKind = tup.Item1;
          // The expression is compiled against the field's declared kind and this work's input
          // scope, so symbol rvelteria is relative to the step.
          var exprAnn = CompileScalarOrGuardText(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, workScope, fieldKind, op.ExprText);
          // The compiled expression is rewritten through the override table built above, so its
          // symbols resolve through this work's token-field mappings.
          var exprRaw = RemapSymbols(tokFieldOverride, exprAnn);
          ScalarExpression candValue;
          // Tri-bool fields receive an integer value, so a boolean result must be mapped to a
          // number before the field assignment below.
          if (productFieldIsTriBool.Contains(op.Field)) {
            // The cast is guarded by both checks, so only a constant true or false reaches it.
            // That constant folds directly to 1 or 0 with no helper variables or rungs.
            if (exprRaw.IsScalarLiteral && ((ScalarExpression.ScalarLiteral)exprRaw).Item.IsBooleanValue) {
              var bl = ((ScalarValue.BooleanValue)((ScalarExpression.ScalarLiteral)exprRaw).Item).Item;
              int ti;
              if (bl) {
                ti = 1;
              } else {
                ti = 0;
              }
              candValue = ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(ti));
            } else {
              // A non-constant expression needs two helpers per operation: a BOOL capture and a
              // DINT result. idx keeps the names apart; for example, idx 2 with sid S3 and tag A
              // gives W_S3_TOK_A_BCAP_2 and W_S3_TOK_A_DCAP_2.
              string cBintv = AddPlcVariable(usedNames, vars, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("W_%s_TOK_%s_BCAP_%d")), sid, tag, idx), "BOOL", "FALSE", "local", w.QualifiedId, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · %s 불리언 판정")), w.SourceName, op.Field), "BRANCH_CAPTURE", null, w.Id);
              string cDintv = AddPlcVariable(usedNames, vars, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("W_%s_TOK_%s_DCAP_%d")), sid, tag, idx), "DINT", "0", "local", w.QualifiedId, FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · %s 3치 변환")), w.SourceName, op.Field), "BRANCH_CAPTURE", null, w.Id);
              // The boolean expression is evaluated into the BOOL capture under the cWork gate,
              // using the same math-error symbols as the field write further down.
              EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, cBintv, exprRaw, FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(cWork, ScalarKind.BooleanKind, "BOOL")), "BRANCH_CAPTURE", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · token.%s 평가")), w.SourceName, op.Field), false);
              // The 0 rung is placed before the 1 rung. With cWork true, a false capture leaves
              // the DINT at 0. A true capture makes both rungs fire, and the later write of 1
              // stands.
              AddPlcRung(rungs, stage, cDintv, ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(cWork, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · token.%s 0")), w.SourceName, op.Field));
              AddPlcRung(rungs, stage, cDintv, ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(1)), FSharpOption<ScalarExpression>.Some(sAnd(ScalarExpression.NewScalarBoundReference(cWork, ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBoundReference(cBintv, ScalarKind.BooleanKind, "BOOL"))), "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · token.%s 1")), w.SourceName, op.Field));
              // The field assignment then reads the DINT helper instead of the boolean expression.
              candValue = ScalarExpression.NewScalarBoundReference(cDintv, ScalarKind.IntegerKind, "DINT");
            }
          } else {
            // Fields that are not tri-bool take the remapped expression unchanged.
            candValue = exprRaw;
          }
          // The returned expression is used as the gate of the measured-flag rung just below. The
          // write itself is again conditioned on cWork.
          var validExpr = EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, field, candValue, FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(cWork, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · token.%s 기록")), w.SourceName, op.Field), false);
          string tmsym = null;
          // Only fields listed in tokMeasByName have a measured flag. This method only ever drives
          // that flag to TRUE and never clears it.
          if (tokMeasByName.TryGetValue(op.Field, out tmsym)) {
            AddPlcRung(rungs, stage, tmsym, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)), validExpr, "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · token_meas.%s 기록")), w.SourceName, op.Field));
          }
          // The local copy requires both the global hasStaticTokenFields switch and an entry for
          // this exact work and field. It receives the same candValue as the product field but
          // gets its own validity result.
          if (hasStaticTokenFields && wTokField.ContainsKey(new Tuple<string, string>(w.Id, op.Field))) {
            var localValidExpr = EmitConditionalAssign(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, stage, wTokField[new Tuple<string, string>(w.Id, op.Field)], candValue, FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(cWork, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · 로컬 token.%s 기록")), w.SourceName, op.Field), false);
            // The own, meas and wm flags are all driven TRUE under localValidExpr, and all three
            // are looked up with the same (w.Id, op.Field) key as the local field.
            AddPlcRung(rungs, stage, wTokOwn[new Tuple<string, string>(w.Id, op.Field)], ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)), localValidExpr, "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · 로컬 token.%s 보유")), w.SourceName, op.Field));
            AddPlcRung(rungs, stage, wTokMeas[new Tuple<string, string>(w.Id, op.Field)], ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)), localValidExpr, "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · 로컬 token.%s 측정")), w.SourceName, op.Field));
            AddPlcRung(rungs, stage, wTokWm[new Tuple<string, string>(w.Id, op.Field)], ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)), localValidExpr, "ASSIGN", FSharpOption<IrWork>.Some(w), FSharpFunc<string, string>.InvokeFast(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s · 로컬 token.%s 마스크")), w.SourceName, op.Field));
          }
        }
        // Advance to the next node; the tail is read again so the loop condition sees the new
        // node's successor.
        ops = tail;
        tail = ops.TailOrNull;
      }
    }
  }
}
