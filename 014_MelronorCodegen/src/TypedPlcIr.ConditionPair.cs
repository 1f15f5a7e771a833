/*
 * Turns a guard expression tree into a pair of PLC scalar expressions: the first is meant to hold
 * when the guard is true, the second when it is false. BuildConditionPair dispatches on the
 * expression's case and recurses into sub-expressions. And, or, xor and not are built from the
 * children's pairs, for example by swapping or by De Morgan. Comparisons and plain values are
 * lowered through TranslateExpression and may be guarded by token and validity conditions. Range
 * and set tests are rewritten into simpler expressions and re-dispatched in the same loop. Every
 * collection and lookup argument is passed unchanged into each recursive call and helper.
 */
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using Expr = Melronor.Core.GuardExpressions.Expr;
using Reference = Melronor.Core.GuardExpressions.Reference;
using Token = Melronor.Core.GuardExpressions.Token;
using Value = Melronor.Core.GuardExpressions.Value;

namespace Melronor.Codegen;

[global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class TypedPlcIr
{
  /// <summary>
  /// Returns (whenTrue, whenFalse) for expr. When preserveExactAtoms is set, negations and and/or
  /// combiners build literal "not" nodes and alternative combiners instead of the sNot/sAnd style
  /// helpers. For guarded cases, whenFalse is not simply the negation of whenTrue: if the guard
  /// fails, neither side holds.
  /// </summary>
  internal static Tuple<ScalarExpression, ScalarExpression> BuildConditionPair(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, Dictionary<string, ScalarExpression> obsValidExprBySnapSym, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope, bool preserveExactAtoms, Expr expr)
  {
    Expr expr2 = expr;
    // The loop lets the Range and Set cases rewrite expr2 and re-dispatch with continue instead of
    // recursing. Every other case returns or breaks to the generic fallback below the switch.
    while (true)
    {
      switch (expr2)
      {
        case Expr.Literal literal:
          {
            // Only boolean literals are handled here; any other literal falls through to the
            // generic TranslateExpression fallback.
            if (!(literal.Item2 is Value.Boolean boolean))
            {
              break;
            }
            bool item = boolean.Item;
            ScalarExpression item2 = ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(item));
            bool flag = !item;
            // A literal true yields (true, false) and a literal false yields (false, true), so
            // both sides are constants.
            return new Tuple<ScalarExpression, ScalarExpression>(item2, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(flag)));
          }
        case Expr.Ref reference:
          {
            Reference item3 = reference.Item;
            string text = GuardExpressions.referenceText(item3);
            // References with the "token." prefix go to the dedicated token helper, with null as
            // its last argument. Every other reference is resolved as an ordinary scalar.
            if (text.StartsWith("token.", StringComparison.Ordinal))
            {
              return BuildTokenReferencePair(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, scope, text, null);
            }

            Tuple<ScalarExpression, ScalarKind> tuple = ResolveReferenceScalar(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, scope, text);
            ScalarExpression item4 = tuple.Item1;
            ScalarExpression scalarExpression3;
            // The false side is the negation of the resolved scalar, built either by sNot or as an
            // explicit "not" node when exact atoms must be kept.
            if (!preserveExactAtoms)
            {
              scalarExpression3 = sNot(item4);
            }
            else
            {
              scalarExpression3 = ScalarExpression.NewScalarUnary("not", item4);
            }

            ScalarExpression scalarExpression4 = scalarExpression3;
            // Bound references may have a validity expression recorded under their symbol. When
            // one exists, only the false side is guarded by it, so "not x" requires the
            // observation to be valid while "x" stays bare.
            if (item4 is ScalarExpression.ScalarBoundReference)
            {
              ScalarExpression.ScalarBoundReference scalarBoundReference = (ScalarExpression.ScalarBoundReference)item4;
              string item5 = scalarBoundReference.Item1;
              ScalarExpression value;
              if (obsValidExprBySnapSym.TryGetValue(item5, out value))
              {
                return new Tuple<ScalarExpression, ScalarExpression>(item4, sAnd(value, scalarExpression4));
              }
            }

            // No recorded validity for this symbol (or not a bound reference): the plain (x, not
            // x) pair is returned.
            return new Tuple<ScalarExpression, ScalarExpression>(item4, scalarExpression4);
          }
        case Expr.Unary unary:
          {
            string text2 = unary.Item2;
            string text3 = text2.ToLowerInvariant();
            // The operator is compared lower-cased, so "NOT", "Not" and "!" all count as negation.
            // Any other unary operator breaks to the generic fallback.
            if (string.Equals(text3, "not") || string.Equals(text3, "!"))
            {
              expr2 = unary.Item3;
              Tuple<ScalarExpression, ScalarExpression> tuple2 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, expr2);
              // Negation needs no new nodes: the operand's pair is built and its two sides are
              // swapped.
              return new Tuple<ScalarExpression, ScalarExpression>(tuple2.Item2, tuple2.Item1);
            }

            break;
          }
        case Expr.Binary binary:
          {
            // For binary nodes, Item2 is the operator, Item3 the left operand and Item4 the right
            // operand.
            Expr item17 = binary.Item4;
            string text4 = binary.Item2;
            Expr item18 = binary.Item3;
            string text5 = text4.ToLowerInvariant();
            // Both combiners are chosen once per binary node, so and/or use the exact-atom
            // variants when preserveExactAtoms is set. Xor and equality below use sAnd/SimplifyOr
            // either way.
            FSharpFunc<ScalarExpression, FSharpFunc<ScalarExpression, ScalarExpression>> fSharpFunc = (preserveExactAtoms ? AndCombiner2.Instance : AndExpressionFunc.AndInstance);
            FSharpFunc<ScalarExpression, FSharpFunc<ScalarExpression, ScalarExpression>> fSharpFunc2 = (preserveExactAtoms ? ExactAtomOrOps.OrBinaryInstance : OrExpressionFunc.OrExpressionInstance);
            if (string.Equals(text5, "and") || string.Equals(text5, "&") || string.Equals(text5, "&&"))
            {
              Tuple<ScalarExpression, ScalarExpression> tuple6 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, item18);
              ScalarExpression item24 = tuple6.Item1;
              ScalarExpression item25 = tuple6.Item2;
              Tuple<ScalarExpression, ScalarExpression> tuple7 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, item17);
              ScalarExpression item26 = tuple7.Item1;
              ScalarExpression item27 = tuple7.Item2;
              // True side is left-true AND right-true. By De Morgan, the false side is left-false
              // OR right-false, combined with the or-combiner.
              return new Tuple<ScalarExpression, ScalarExpression>(FSharpFunc<ScalarExpression, ScalarExpression>.InvokeFast(fSharpFunc, item24, item26), FSharpFunc<ScalarExpression, ScalarExpression>.InvokeFast(fSharpFunc2, item25, item27));
            }

            if (string.Equals(text5, "or") || string.Equals(text5, "||"))
            {
              Tuple<ScalarExpression, ScalarExpression> tuple18 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, item18);
              ScalarExpression item57 = tuple18.Item1;
              ScalarExpression item58 = tuple18.Item2;
              Tuple<ScalarExpression, ScalarExpression> tuple19 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, item17);
              ScalarExpression item59 = tuple19.Item1;
              ScalarExpression item60 = tuple19.Item2;
              // Mirror of the and case: true side is OR of the true sides, false side is AND of
              // the false sides.
              return new Tuple<ScalarExpression, ScalarExpression>(FSharpFunc<ScalarExpression, ScalarExpression>.InvokeFast(fSharpFunc2, item57, item59), FSharpFunc<ScalarExpression, ScalarExpression>.InvokeFast(fSharpFunc, item58, item60));
            }

            if (string.Equals(text5, "xor"))
            {
              Tuple<ScalarExpression, ScalarExpression> tuple8 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, item18);
              ScalarExpression item28 = tuple8.Item1;
              ScalarExpression item29 = tuple8.Item2;
              Tuple<ScalarExpression, ScalarExpression> tuple9 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, item17);
              ScalarExpression item30 = tuple9.Item1;
              ScalarExpression item31 = tuple9.Item2;
              // Xor is true when exactly one side is true: (lt ∧ rf) ∨ (lf ∧ rt). It is false when
              // both agree: (lt ∧ rt) ∨ (lf ∧ rf).
              return new Tuple<ScalarExpression, ScalarExpression>(SimplifyOr(sAnd(item28, item31), sAnd(item29, item30)), SimplifyOr(sAnd(item28, item30), sAnd(item29, item31)));
            }

            if (string.Equals(text5, "=") || string.Equals(text5, "==") || string.Equals(text5, "<>") || string.Equals(text5, "!="))
            {
              // item32 is true for "=" and "==" and false for "<>" and "!=". It selects which of
              // the two built conditions is the true side.
              bool item32 = string.Equals(text5, "=") || string.Equals(text5, "==");
              // Both operands are translated first, with false for the exact-atom flag, mainly to
              // learn their scalar kinds. That decides between logical and value equality.
              Tuple<ScalarExpression, ScalarKind> tuple10 = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, item18);
              ScalarKind item33 = tuple10.Item2;
              ScalarExpression item34 = tuple10.Item1;
              Tuple<ScalarExpression, ScalarKind> tuple11 = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, item17);
              ScalarKind item35 = tuple11.Item2;
              ScalarExpression item36 = tuple11.Item1;
              if (item33.Equals(ScalarKind.BooleanKind) && item35.Equals(ScalarKind.BooleanKind))
              {
                bool flag = false;
                Expr expr9 = null;
                // If one operand is a boolean literal, the comparison collapses to the other
                // operand's pair. The left side is checked first, so when both are literals the
                // left literal's value is used and the right one is recursed into.
                if (item18 is Expr.Literal literal2 && literal2.Item2 is Value.Boolean boolean2)
                {
                  flag = boolean2.Item;
                  expr9 = item17;
                }
                else if (item17 is Expr.Literal literal3 && literal3.Item2 is Value.Boolean boolean3)
                {
                  flag = boolean3.Item;
                  expr9 = item18;
                }

                if (expr9 != null)
                {
                  Tuple<ScalarExpression, ScalarExpression> tuple12 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, expr9);
                  ScalarExpression item44 = tuple12.Item1;
                  ScalarExpression item45 = tuple12.Item2;
                  // Literal equal to item32 keeps the pair: x == true and x != false both give
                  // (x-true, x-false). Example: x != true has flag = true and item32 = false, so
                  // the pair is swapped.
                  if (flag == item32)
                  {
                    return new Tuple<ScalarExpression, ScalarExpression>(item44, item45);
                  }

                  return new Tuple<ScalarExpression, ScalarExpression>(item45, item44);
                }

                Tuple<ScalarExpression, ScalarExpression> tuple13 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, item18);
                ScalarExpression item46 = tuple13.Item1;
                ScalarExpression item47 = tuple13.Item2;
                Tuple<ScalarExpression, ScalarExpression> tuple14 = BuildConditionPair(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, item17);
                ScalarExpression item48 = tuple14.Item1;
                ScalarExpression item49 = tuple14.Item2;
                // General boolean equality is xnor: scalarExpression5 holds when both sides agree.
                // scalarExpression6 holds when they differ, which is the xor form.
                ScalarExpression scalarExpression5 = SimplifyOr(sAnd(item46, item48), sAnd(item47, item49));
                ScalarExpression scalarExpression6 = SimplifyOr(sAnd(item46, item49), sAnd(item47, item48));
                if (item32)
                {
                  return new Tuple<ScalarExpression, ScalarExpression>(scalarExpression5, scalarExpression6);
                }
                return new Tuple<ScalarExpression, ScalarExpression>(scalarExpression6, scalarExpression5);
              }

              // For non-boolean equality, token references from both operands and validity
              // expressions from both operands are each de-duplicated separately. They are then
              // concatenated into one guard list.
              FSharpList<string> list3 = ListModule.Distinct<string>(ListModule.Append<string>(CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, item18), CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, item17)));
              FSharpList<ScalarExpression> list4 = ListModule.Distinct<ScalarExpression>(ListModule.Append<ScalarExpression>(CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, item18), CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, item17)));
              // Token references become guards through TokenBoolReference here. The ordering
              // comparisons below use MeasBoolReference instead.
              FSharpList<ScalarExpression> fSharpList2 = ListModule.Append<ScalarExpression>(ListModule.Map<string, ScalarExpression>(new TokenBoolReference(tokMeasByName), list3), list4);
              // If either side has real kind, equality and inequality go through lowerRealEquality
              // with the matching polarity. Otherwise a direct "=="/"!=" binary node is built, and
              // the false side uses the opposite operator.
              ScalarExpression item40 = ((!item33.Equals(ScalarKind.RealKind) && !item35.Equals(ScalarKind.RealKind)) ? ScalarExpression.NewScalarBinary((item32 ? "==" : "!="), item34, item36) : lowerRealEquality(item32, item34, item36));
              ScalarExpression item41 = ((!item33.Equals(ScalarKind.RealKind) && !item35.Equals(ScalarKind.RealKind)) ? ScalarExpression.NewScalarBinary((item32 ? "!=" : "=="), item34, item36) : lowerRealEquality(!item32, item34, item36));
              // An F# list whose tail is null is the empty list. With no guards the bare
              // comparison pair is returned.
              if (fSharpList2.TailOrNull == null)
              {
                return new Tuple<ScalarExpression, ScalarExpression>(item40, item41);
              }

              ScalarExpression scalarExpression8 = sAndAll(fSharpList2);
              // With guards, both sides are ANDed with the same conjunction. When a referenced
              // token or measurement is not valid, neither side of the pair is true.
              return new Tuple<ScalarExpression, ScalarExpression>(sAnd(scalarExpression8, item40), sAnd(scalarExpression8, item41));
            }

            if (string.Equals(text5, "<") || string.Equals(text5, "<=") || string.Equals(text5, ">") || string.Equals(text5, ">="))
            {
              // Ordering comparisons collect guards the same way as equality, but the two
              // operands' kinds are not inspected: no real-specific lowering is applied.
              FSharpList<string> list = ListModule.Distinct<string>(ListModule.Append<string>(CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, item18), CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, item17)));
              FSharpList<ScalarExpression> list2 = ListModule.Distinct<ScalarExpression>(ListModule.Append<ScalarExpression>(CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, item18), CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, item17)));
              FSharpList<ScalarExpression> fSharpList3 = ListModule.Append<ScalarExpression>(ListModule.Map<string, ScalarExpression>(new MeasBoolReference(tokMeasByName), list), list2);
              Tuple<ScalarExpression, ScalarKind> tuple3 = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, item18);
              ScalarExpression item20 = tuple3.Item1;
              Tuple<ScalarExpression, ScalarKind> tuple4 = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, item17);
              ScalarExpression item21 = tuple4.Item1;
              // text6 is the complementary operator for the false side: "<" becomes ">=", "<="
              // becomes ">", ">" becomes "<=", and ">=" becomes "<".
              string text6 = ((!text5.Equals("<")) ? ((!text5.Equals("<=")) ? ((!text5.Equals(">")) ? "<" : "<=") : ">") : ">=");
              ScalarExpression scalarExpression10 = ScalarExpression.NewScalarBinary(text5, item20, item21);
              ScalarExpression scalarExpression11 = ScalarExpression.NewScalarBinary(text6, item20, item21);
              // Empty guard list: return the comparison and its complement unguarded.
              if (fSharpList3.TailOrNull == null)
              {
                return new Tuple<ScalarExpression, ScalarExpression>(scalarExpression10, scalarExpression11);
              }

              ScalarExpression scalarExpression9 = sAndAll(fSharpList3);
              // Both sides are guarded by the same conjunction, as in the equality case.
              return new Tuple<ScalarExpression, ScalarExpression>(sAnd(scalarExpression9, scalarExpression10), sAnd(scalarExpression9, scalarExpression11));
            }

            // Binary operators not matched above fall to the generic translate-and-negate fallback
            // below the switch.
            break;
          }
        case Expr.Range range:
          {
            Expr item6 = range.Item2;
            Token item7 = range.Item1;
            Expr item8 = range.Item3;
            Expr item9 = range.Item4;
            // A range test on Item2 with bounds Item3 and Item4 is rewritten as (v >= lo) and (v
            // <= hi), keeping the same token. The loop then re-dispatches it through the and and
            // ordering cases. Example: v in 1..5 becomes v >= 1 and v <= 5.
            expr2 = Expr.NewBinary(item7, "and", Expr.NewBinary(item7, ">=", item6, item8), Expr.NewBinary(item7, "<=", item6, item9));
            continue;
          }
        case Expr.Set set:
          {
            Expr item10 = set.Item2;
            Token item11 = set.Item1;
            FSharpList<Expr> item12 = set.Item3;
            // Membership in an empty set is always false, so the pair is the constant (false,
            // true).
            if (item12.TailOrNull == null)
            {
              return new Tuple<ScalarExpression, ScalarExpression>(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(true)));
            }

            FSharpList<Expr> fSharpList = item12;
            FSharpList<Expr> item13 = fSharpList.TailOrNull;
            Expr headOrDefault = fSharpList.HeadOrDefault;
            // The seed is an "==" test of the value against the first member. The remaining
            // members are folded in with EqualityFold, and the combined expression is
            // re-dispatched through the loop.
            expr2 = ListModule.Fold<Expr, Expr>(new EqualityFold(item10, item11), Expr.NewBinary(item11, "==", item10, headOrDefault), item13);
            continue;
          }
        default:
          {
            // Any other expression kind is translated with exact atoms off and negated with sNot,
            // regardless of preserveExactAtoms.
            Tuple<ScalarExpression, ScalarKind> tuple17 = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, expr2);
            ScalarExpression item55 = tuple17.Item1;
            ScalarExpression item56 = sNot(item55);
            // Only validity expressions are gathered here, not token references. They guard both
            // sides when any exist.
            FSharpList<ScalarExpression> fSharpList4 = ListModule.Distinct<ScalarExpression>(CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, expr2));
            if (fSharpList4.TailOrNull == null)
            {
              return new Tuple<ScalarExpression, ScalarExpression>(item55, item56);
            }

            ScalarExpression scalarExpression12 = sAndAll(fSharpList4);
            return new Tuple<ScalarExpression, ScalarExpression>(sAnd(scalarExpression12, item55), sAnd(scalarExpression12, item56));
          }
      }

      // Generic fallback, reached from non-boolean literals, unrecognised unary operators and
      // unrecognised binary operators. Unlike the other TranslateExpression calls, it passes
      // preserveExactAtoms through, and it adds no validity guards.
      Tuple<ScalarExpression, ScalarKind> tuple5 = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, expr2);
      ScalarExpression item22 = tuple5.Item1;
      ScalarExpression item23 = item22;
      ScalarExpression scalarExpression13;
      // The negation form follows the same rule as for references: an explicit "not" node when
      // exact atoms are kept, sNot otherwise.
      if (!preserveExactAtoms)
      {
        scalarExpression13 = sNot(item22);
      }
      else
      {
        scalarExpression13 = ScalarExpression.NewScalarUnary("not", item22);
      }

      return new Tuple<ScalarExpression, ScalarExpression>(item23, scalarExpression13);
    }
  }
}
