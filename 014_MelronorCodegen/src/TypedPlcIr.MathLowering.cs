/*
 * Turns scalar expressions that contain arithmetic into PLC variables and rungs, so that an
 * arithmetic error blocks or fails safe the assignment it feeds. LowerMathExpression is the shared
 * entry point. It gives each arithmetic step a name from the shared mathStepSeq counter, adds a
 * BOOL catch flag and a rung that resets it, then hands the expression to LowerScalarExpression.
 * EmitGuardedAssign and EmitConditionalAssign use the catch flags to gate the target write, add a
 * FALSE rung where needed, latch errMathFaultSym and, outside stage "B0", clear the global gate.
 * All of them append to the same usedNames, vars and rungs collections, in call order.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Returns the rewritten expression and the name of its catch flag, or the input unchanged
        /// with no flag when it holds no arithmetic. The two gate options go straight to
        /// LowerScalarExpression; callers supply at most one of them.
        /// </summary>
        internal static Tuple<ScalarExpression, FSharpOption<string>> LowerMathExpression(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, FSharpRef<int> mathStepSeq, string stage, FSharpOption<IrWork> ownerOpt, string ownerWid, string labelPrefix, FSharpOption<ScalarExpression> evalGateOpt, FSharpOption<ScalarExpression> faultLatchGateOpt, ScalarExpression expr)
        {
            string stepMark;
            string catchVarName;
            // Expressions without arithmetic need no step, so no variable, rung or counter change
            // is made for them.
            if (HasArithmetic(expr))
            {
            }
            else
            {
                return new Tuple<ScalarExpression, FSharpOption<string>>(expr, null);
            }
            // The counter is shared by every caller and is incremented before use, so the first
            // step in a run is M1 and no two steps share a mark.
            mathStepSeq.contents = mathStepSeq.contents + 1;
            stepMark = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("M%d")).Invoke(mathStepSeq.contents);
            // The flag is a local BOOL that starts FALSE, for example MATH_ERR_M3. The name
            // AddPlcVariable returns is the one used from here on, because usedNames is passed in
            // with the requested name.
            catchVarName = AddPlcVariable(usedNames, vars, PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("MATH_ERR_%s")).Invoke(stepMark), "BOOL", "FALSE", "local", "", string.Concat(labelPrefix, " 단계 산술오류"), "BRANCH_CAPTURE", null, ownerWid);
            // This reset rung is added before LowerScalarExpression adds the step's own rungs, so
            // each evaluation of the step starts with its flag cleared.
            AddPlcRung(rungs, stage, catchVarName, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), null, "BRANCH_CAPTURE", ownerOpt, string.Concat(labelPrefix, " 단계 산술오류 초기화"));
            // Each step starts a fresh local index at 0, so numbering inside one step does not
            // depend on earlier steps.
            FSharpRef<int> localIdx = new FSharpRef<int>(0);
            return new Tuple<ScalarExpression, FSharpOption<string>>(LowerScalarExpression(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, tokSymToMeasSym, mathResMeasGate, stage, ownerOpt, ownerWid, labelPrefix, evalGateOpt, faultLatchGateOpt, stepMark, catchVarName, localIdx, expr), FSharpOption<string>.Some(catchVarName));
        }

        /// <summary>
        /// Writes expr to target in a way that an arithmetic fault cannot leave a computed value in
        /// it. faultGate is passed as the fault-latch gate for the lowered math.
        /// </summary>
        internal static void EmitGuardedAssign(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string stage, string target, ScalarExpression expr, ScalarExpression faultGate, FSharpOption<IrWork> ownerOpt, string titleKo)
        {
            FSharpOption<string> v;
            string ownerId;
            ScalarExpression evalGateExpr;
            string evalGateSym;
            FSharpOption<string> opt;
            if (HasArithmetic(expr))
            {
            }
            else
            {
                // A purely logical expression needs no error handling, so a single plain ASSIGN
                // rung is enough.
                AddPlcRung(rungs, stage, target, expr, null, "ASSIGN", ownerOpt, titleKo);
                return;
            }
            // With no owner, the owner id becomes the empty string for the variables created
            // below.
            v = ownerOpt != null ? FSharpOption<string>.Some(ownerOpt.Value.Id) : null;
            ownerId = v == null ? "" : v.Value;
            // A literal or an existing bound reference is passed through as it is. Any other gate
            // expression is first captured into its own BOOL, so the lowered math refers to one
            // symbol.
            if (faultGate.IsScalarLiteral || faultGate.IsScalarBoundReference)
            {
                evalGateExpr = faultGate;
            }
            else
            {
                // This uses the same counter as LowerMathExpression. With a compound gate and a
                // counter at 0, the gate becomes MATH_FG_M1 and the math step that follows becomes
                // M2.
                mathStepSeq.contents = mathStepSeq.contents + 1;
                evalGateSym = AddPlcVariable(usedNames, vars, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("MATH_FG_M%d")).Invoke(mathStepSeq.contents), "BOOL", "FALSE", "local", "", string.Concat(titleKo, " 평가결정 게이트"), "BRANCH_CAPTURE", null, ownerId);
                AddPlcRung(rungs, stage, evalGateSym, faultGate, null, "BRANCH_CAPTURE", ownerOpt, string.Concat(titleKo, " 평가결정 게이트"));
                evalGateExpr = ScalarExpression.NewScalarBoundReference(evalGateSym, ScalarKind.BooleanKind, "BOOL");
            }
            // No evaluation gate is given here. The captured fault gate goes in as the fault-latch
            // gate, and titleKo serves as the label prefix.
            Tuple<ScalarExpression, FSharpOption<string>> lowered = LowerMathExpression(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, stage, ownerOpt, ownerId, titleKo, null, FSharpOption<ScalarExpression>.Some(evalGateExpr), expr);
            opt = lowered.Item2;
            ScalarExpression plainExpr = lowered.Item1;
            if (opt != null)
            {
                string catchVarName = opt.Value;
                // The computed value is written only while the step's catch flag is FALSE.
                AddPlcRung(rungs, stage, target, plainExpr, FSharpOption<ScalarExpression>.Some(sNot(ScalarExpression.NewScalarBoundReference(catchVarName, ScalarKind.BooleanKind, "BOOL"))), "ASSIGN", ownerOpt, titleKo);
                // When the catch flag is set, target is forced to FALSE instead of keeping a stale
                // or bad value.
                AddPlcRung(rungs, stage, target, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), FSharpOption<ScalarExpression>.Some(ScalarExpression.NewScalarBoundReference(catchVarName, ScalarKind.BooleanKind, "BOOL")), "ASSIGN", ownerOpt, string.Concat(titleKo, " 산술오류 안전차단"));
                // The combined fault symbol is recomputed as the OR of the division-by-zero,
                // overflow and non-finite symbols after every guarded write.
                AddPlcRung(rungs, stage, errMathFaultSym, sOrAll(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathDiv0Sym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathOverflowSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathNonFiniteSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty)))), null, "ASSIGN", ownerOpt, "산술 오류 종합 래치");
                FSharpOption<string> gateSymOpt = globalGateSymbolOpt.contents;
                if (gateSymOpt != null)
                {
                    // In stage "B0" the global gate is left alone. In every other stage it is
                    // cleared once a fault exists.
                    if (!string.Equals(stage, "B0"))
                    {
                        string allRungsSym = gateSymOpt.Value;
                        // The new value ANDs in the gate's own current value, so this rung can
                        // clear the gate but never set it.
                        AddPlcRung(rungs, stage, allRungsSym, sAnd(ScalarExpression.NewScalarBoundReference(allRungsSym, ScalarKind.BooleanKind, "BOOL"), sNot(ScalarExpression.NewScalarBoundReference(errMathFaultSym, ScalarKind.BooleanKind, "BOOL"))), null, "ASSIGN", ownerOpt, "산술 오류 시 전역 안전 게이트 즉시 차단");
                    }
                }
            }
            else
            {
                AddPlcRung(rungs, stage, target, plainExpr, null, "ASSIGN", ownerOpt, titleKo);
            }
        }

        /// <summary>
        /// Writes expr to target with the given rung kind. The write is conditioned on an optional
        /// guard and on both the guard's and the expression's catch flags. The final write
        /// condition is returned so callers can reuse it, or null when the write is unconditional.
        /// </summary>
        internal static FSharpOption<ScalarExpression> EmitConditionalAssign(IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string errMathDiv0Sym, string errMathOverflowSym, string errMathNonFiniteSym, string errMathFaultSym, Dictionary<string, string> tokSymToMeasSym, Dictionary<string, ScalarExpression> mathResMeasGate, FSharpRef<int> mathStepSeq, FSharpRef<FSharpOption<string>> globalGateSymbolOpt, string stage, string target, ScalarExpression expr, FSharpOption<ScalarExpression> guard, string kind, FSharpOption<IrWork> ownerOpt, string titleKo, bool failSafeBoolTarget)
        {
            FSharpOption<string> t;
            string ownerId;
            t = ownerOpt != null ? FSharpOption<string>.Some(ownerOpt.Value.Id) : null;
            ownerId = t == null ? "" : t.Value;
            FSharpOption<ScalarExpression> loweredGuardOpt;
            FSharpOption<string> guardErrOpt = null;
            if (guard != null)
            {
                // The guard is lowered first, with a " 가드" label suffix and no gates of its own,
                // so its step number comes before the expression's. guardErrOpt stays null when
                // the guard has no arithmetic.
                Tuple<ScalarExpression, FSharpOption<string>> loweredGuard = LowerMathExpression(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, stage, ownerOpt, ownerId, string.Concat(titleKo, " 가드"), null, null, guard.Value);
                loweredGuardOpt = FSharpOption<ScalarExpression>.Some(loweredGuard.Item1);
                guardErrOpt = loweredGuard.Item2;
            }
            else
            {
                loweredGuardOpt = null;
            }
            // The expression's math is evaluated only where the guard holds and the guard itself
            // computed without error. Without a guard there is no evaluation gate.
            FSharpOption<ScalarExpression> evalGateOpt;
            if (loweredGuardOpt == null)
            {
                evalGateOpt = null;
            }
            else if (guardErrOpt == null)
            {
                evalGateOpt = FSharpOption<ScalarExpression>.Some(loweredGuardOpt.Value);
            }
            else
            {
                evalGateOpt = FSharpOption<ScalarExpression>.Some(sAnd(loweredGuardOpt.Value, sNot(ScalarExpression.NewScalarBoundReference(guardErrOpt.Value, ScalarKind.BooleanKind, "BOOL"))));
            }
            Tuple<ScalarExpression, FSharpOption<string>> loweredExpr = LowerMathExpression(ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, stage, ownerOpt, ownerId, titleKo, evalGateOpt, null, expr);
            FSharpOption<string> opt = loweredExpr.Item2;
            ScalarExpression plainExpr = loweredExpr.Item1;
            FSharpOption<ScalarExpression> whenOpt;
            // The write condition ANDs together whichever of these exist: the guard, NOT the
            // expression's flag, and NOT the guard's flag. For example, with guard step M1 and
            // expression step M2, the condition is guard AND NOT MATH_ERR_M2 AND NOT MATH_ERR_M1.
            if (loweredGuardOpt != null)
            {
                ScalarExpression guardExpr = loweredGuardOpt.Value;
                if (opt != null)
                {
                    if (guardErrOpt == null)
                    {
                        whenOpt = FSharpOption<ScalarExpression>.Some(sAnd(guardExpr, sNot(ScalarExpression.NewScalarBoundReference(opt.Value, ScalarKind.BooleanKind, "BOOL"))));
                    }
                    else
                    {
                        whenOpt = FSharpOption<ScalarExpression>.Some(sAndAll(FSharpList<ScalarExpression>.Cons(guardExpr, FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(opt.Value, ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Cons(sNot(ScalarExpression.NewScalarBoundReference(guardErrOpt.Value, ScalarKind.BooleanKind, "BOOL")), FSharpList<ScalarExpression>.Empty)))));
                    }
                }
                else if (guardErrOpt == null)
                {
                    whenOpt = FSharpOption<ScalarExpression>.Some(guardExpr);
                }
                else
                {
                    whenOpt = FSharpOption<ScalarExpression>.Some(sAnd(guardExpr, sNot(ScalarExpression.NewScalarBoundReference(guardErrOpt.Value, ScalarKind.BooleanKind, "BOOL"))));
                }
            }
            else if (opt != null)
            {
                if (guardErrOpt == null)
                {
                    whenOpt = FSharpOption<ScalarExpression>.Some(sNot(ScalarExpression.NewScalarBoundReference(opt.Value, ScalarKind.BooleanKind, "BOOL")));
                }
                else
                {
                    whenOpt = FSharpOption<ScalarExpression>.Some(sAnd(sNot(ScalarExpression.NewScalarBoundReference(opt.Value, ScalarKind.BooleanKind, "BOOL")), sNot(ScalarExpression.NewScalarBoundReference(guardErrOpt.Value, ScalarKind.BooleanKind, "BOOL"))));
                }
            }
            else if (guardErrOpt != null)
            {
                whenOpt = FSharpOption<ScalarExpression>.Some(sNot(ScalarExpression.NewScalarBoundReference(guardErrOpt.Value, ScalarKind.BooleanKind, "BOOL")));
            }
            else
            {
                // With no guard and no arithmetic anywhere, the assignment is unconditional.
                whenOpt = null;
            }
            AddPlcRung(rungs, stage, target, plainExpr, whenOpt, kind, ownerOpt, titleKo);
            // A fail-safe FALSE write applies only to BOOL targets chosen by the caller, and only
            // when some catch flag exists to trigger it.
            if (failSafeBoolTarget && ((opt != null) || (guardErrOpt != null)))
            {
                ScalarExpression failSafeExpr;
                // When both a guard and an expression flag exist, an expression error counts only
                // where the guard held. In the M1/M2 example the FALSE write fires on MATH_ERR_M1
                // OR (guard AND MATH_ERR_M2).
                if ((loweredGuardOpt != null) && (opt != null))
                {
                    if (guardErrOpt != null)
                    {
                        failSafeExpr = SimplifyOr(ScalarExpression.NewScalarBoundReference(guardErrOpt.Value, ScalarKind.BooleanKind, "BOOL"), sAnd(loweredGuardOpt.Value, ScalarExpression.NewScalarBoundReference(opt.Value, ScalarKind.BooleanKind, "BOOL")));
                    }
                    else
                    {
                        failSafeExpr = sAnd(loweredGuardOpt.Value, ScalarExpression.NewScalarBoundReference(opt.Value, ScalarKind.BooleanKind, "BOOL"));
                    }
                }
                else
                {
                    // Otherwise, Choose keeps whichever of the two flag names are present, and
                    // their references are ORed. Because of the check above, at least one is
                    // present.
                    failSafeExpr = sOrAll(ListModule.Map<string, ScalarExpression>(BoolReferenceFactory.BoolReferenceInstance, ListModule.Choose<FSharpOption<string>, string>(OptionIdentity.IdentityInstance, FSharpList<FSharpOption<string>>.Cons(opt, FSharpList<FSharpOption<string>>.Cons(guardErrOpt, FSharpList<FSharpOption<string>>.Empty)))));
                }
                // This uses the caller's rung kind and not always ASSIGN, so the fail-safe write
                // matches how the normal write was emitted.
                AddPlcRung(rungs, stage, target, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), FSharpOption<ScalarExpression>.Some(failSafeExpr), kind, ownerOpt, string.Concat(titleKo, " 산술오류 안전차단"));
            }
            // The fault latch and the global gate clearing follow the same rules as in
            // EmitGuardedAssign. They are emitted whenever either step produced a catch flag, even
            // when the target is not fail-safe.
            if ((opt != null) || (guardErrOpt != null))
            {
                AddPlcRung(rungs, stage, errMathFaultSym, sOrAll(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathDiv0Sym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathOverflowSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(errMathNonFiniteSym, ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty)))), null, "ASSIGN", ownerOpt, "산술 오류 종합 래치");
                FSharpOption<string> gateSymOpt = globalGateSymbolOpt.contents;
                if (gateSymOpt != null)
                {
                    if (!string.Equals(stage, "B0"))
                    {
                        string allRungsSym = gateSymOpt.Value;
                        AddPlcRung(rungs, stage, allRungsSym, sAnd(ScalarExpression.NewScalarBoundReference(allRungsSym, ScalarKind.BooleanKind, "BOOL"), sNot(ScalarExpression.NewScalarBoundReference(errMathFaultSym, ScalarKind.BooleanKind, "BOOL"))), null, "ASSIGN", ownerOpt, "산술 오류 시 전역 안전 게이트 즉시 차단");
                    }
                }
            }
            return whenOpt;
        }

        /// <summary>
        /// ORs items into one expression while keeping at most 16 operands per OR. Longer lists are
        /// folded level by level through OrChunkReducer.
        /// </summary>
        internal static ScalarExpression ReduceOrChunked(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string stage, string prefix, string labelPrefix, FSharpList<ScalarExpression> items)
        {
            while (true)
            {
                FSharpList<ScalarExpression> xs = items;
                // A list of 16 or fewer items, including an empty one, is combined directly with
                // sOrAll.
                if (ListModule.Length(xs) <= 16)
                {
                    return sOrAll(items);
                }
                // Each group of up to 16 items becomes one expression, and the loop repeats on the
                // results. For 300 items, the first pass gives 19 chunks and the second pass gives
                // 2, and those 2 are ORed directly.
                FSharpList<ScalarExpression> chunks = ListModule.MapIndexed<FSharpList<ScalarExpression>, ScalarExpression>(new OrChunkReducer(usedNames, vars, rungs, stage, prefix, labelPrefix), ListModule.ChunkBySize(16, items));
                // The prefix is extended before the next level, so each level hands the reducer a
                // different prefix, for example P, then P_TOP.
                prefix = prefix + "_TOP";
                items = chunks;
                continue;
            }
        }

        /// <summary>
        /// The AND counterpart of ReduceOrChunked. It uses the same 16-operand limit, the same
        /// level-by-level folding and the same "_TOP" suffix per level, through AndChunkReducer and
        /// sAndAll.
        /// </summary>
        internal static ScalarExpression ReduceAndChunked(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, string stage, string prefix, string labelPrefix, FSharpList<ScalarExpression> items)
        {
            while (true)
            {
                FSharpList<ScalarExpression> xs = items;
                if (ListModule.Length(xs) <= 16)
                {
                    return sAndAll(items);
                }
                // For 40 items this gives three chunks of 16, 16 and 8, and the three results are
                // then ANDed directly because 3 is within the limit.
                FSharpList<ScalarExpression> chunks = ListModule.MapIndexed<FSharpList<ScalarExpression>, ScalarExpression>(new AndChunkReducer(usedNames, vars, rungs, stage, prefix, labelPrefix), ListModule.ChunkBySize(16, items));
                prefix = prefix + "_TOP";
                items = chunks;
                continue;
            }
        }

        /// <summary>
        /// Returns a copy of expr in which every reference name found in symMap is replaced by its
        /// mapped name. It recurses through unary and binary nodes, and names not in the map stay
        /// as they are.
        /// </summary>
        internal static ScalarExpression RemapSymbols(FSharpMap<string, string> symMap, ScalarExpression expr)
        {
            // An empty map makes every rewrite a no-op, so the original tree is returned without
            // walking it.
            if (symMap.IsEmpty)
            {
                return expr;
            }
            switch (expr.Tag)
            {
                case ScalarExpression.Tags.ScalarReference:
                {
                    ScalarExpression.ScalarReference reference = (ScalarExpression.ScalarReference)expr;
                    string s = reference.Item;
                    FSharpOption<string> opt = MapModule.TryFind(s, symMap);
                    FSharpOption<string> r;
                    if (opt != null)
                    {
                        r = opt;
                        // A plain reference carries only its name, so only the name is replaced.
                        return ScalarExpression.NewScalarReference(r.Value);
                    }
                    else
                    {
                        return expr;
                    }
                }
                case ScalarExpression.Tags.ScalarBoundReference:
                {
                    ScalarExpression.ScalarBoundReference boundRef = (ScalarExpression.ScalarBoundReference)expr;
                    ScalarKind kind = boundRef.Item2;
                    string s = boundRef.Item1;
                    string name = boundRef.Item3;
                    FSharpOption<string> opt = MapModule.TryFind(s, symMap);
                    FSharpOption<string> r;
                    if (opt != null)
                    {
                        r = opt;
                        // A bound reference keeps its kind and its third field, and only the
                        // symbol name is swapped.
                        return ScalarExpression.NewScalarBoundReference(r.Value, kind, name);
                    }
                    else
                    {
                        return expr;
                    }
                }
                case ScalarExpression.Tags.ScalarUnary:
                {
                    ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)expr;
                    string op = unary.Item1;
                    ScalarExpression e = unary.Item2;
                    // The operator string is kept, and only the operand is remapped.
                    return ScalarExpression.NewScalarUnary(op, RemapSymbols(symMap, e));
                }
                case ScalarExpression.Tags.ScalarBinary:
                {
                    ScalarExpression.ScalarBinary binary = (ScalarExpression.ScalarBinary)expr;
                    ScalarExpression r = binary.Item3;
                    string op = binary.Item1;
                    ScalarExpression l = binary.Item2;
                    // Both sides are remapped with the same map, and the operator and operand
                    // order are kept.
                    return ScalarExpression.NewScalarBinary(op, RemapSymbols(symMap, l), RemapSymbols(symMap, r));
                }
                // Every other node form, such as a literal, is returned unchanged, without looking
                // inside it.
                default:
                {
                    return expr;
                }
            }
        }
    }
}
