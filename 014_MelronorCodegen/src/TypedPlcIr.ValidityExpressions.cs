/*
 * Walks a guard expression tree and gathers, left to right, the validity expressions of the
 * observation snapshots its references resolve to. Unary and edge nodes are unwrapped in a loop,
 * while range, set and binary nodes recurse into each operand and concatenate the results. Every
 * call passes the same lookup tables through unchanged. Duplicates are kept: a snapshot read twice
 * contributes its validity expression twice.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Core;
using static Melronor.Core.GuardExpressions;

namespace Melronor.Codegen
{
    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Collects the validity expressions of the observation snapshots that a guard
        /// expression reads. Token references contribute nothing.
        /// </summary>
        internal static FSharpList<ScalarExpression> CollectValidityExpressions(
            ControlProjectIr ir,
            HashSet<string> usedNames,
            List<PlcVarSpec> vars,
            Dictionary<string, string> tokSymToMeasSym,
            HashSet<string> notApplicableOrUnmeasuredFields,
            Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName,
            HashSet<string> productFieldIsTriBool,
            Dictionary<string, string> tokMeasByName,
            Dictionary<string, string> wFinishSnap,
            Dictionary<string, ScalarExpression> obsValidExprBySnapSym,
            FSharpList<SymEntry> allEntries,
            FSharpList<IrWork> orderedWorksForRef,
            string scope,
            Expr e)
        {
            // The loop stands in for recursion on single-operand nodes: reassigning e and
            // continuing walks down unary and edge chains without growing the stack.
            while (true)
            {
                switch (e)
                {
                    case Expr.Ref refExpr:
                    {
                        // The reference is turned into text once, and that text is used both for
                        // the token check and for resolution.
                        string refText = referenceText(refExpr.Item);
                        // Token references are excluded before rvelteria, so ieh is never called
                        // for them and they add no validity condition.
                        if (refText.StartsWith("token.", StringComparison.Ordinal))
                        {
                            return FSharpList<ScalarExpression>.Empty;
                        }

                        // Resolution uses the same tables and scope as the caller; only its scalar
                        // expression is inspected here, and its kind is ignored.
                        Tuple<ScalarExpression, ScalarKind> resolved = ResolveReferenceScalar(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, scope, refText);
                        // Only a bound reference names a snapshot symbol; literals or other
                        // resolved forms add no condition.
                        if (resolved.Item1 is ScalarExpression.ScalarBoundReference boundRef)
                        {
                            ScalarExpression validExpr;
                            // A bound symbol with no entry in the validity table, such as a plain
                            // variable rather than an observation snapshot, falls through to the
                            // empty result.
                            if (obsValidExprBySnapSym.TryGetValue(boundRef.Item1, out validExpr))
                            {
                                return FSharpList<ScalarExpression>.Cons(validExpr, FSharpList<ScalarExpression>.Empty);
                            }
                        }
                        // Reached both when resolution yields something other than a bound
                        // reference and when the bound symbol has no validity entry.
                        return FSharpList<ScalarExpression>.Empty;
                    }

                    // Only the operand carries references; the operator in the other items does
                    // not affect validity.
                    case Expr.Unary unary:
                        e = unary.Item3;
                        continue;

                    // An edge node is treated like a unary one: its validity is that of the
                    // expression it watches.
                    case Expr.Edge edge:
                        e = edge.Item3;
                        continue;

                    // Results keep operand order Item2, Item3, Item4, so for a range x in lo..hi
                    // over snapshots Vx, Vlo, Vhi the list is [Vx; Vlo; Vhi].
                    case Expr.Range range:
                        return ListModule.Append(
                            CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, range.Item2),
                            ListModule.Append(
                                CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, range.Item3),
                                CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, range.Item4)));

                    case Expr.Set set:
                    {
                        // The mapper receives every table except the scope, which is supplied
                        // later through Invoke(scope) so each set element is handled in the
                        // current scope.
                        FSharpFunc<string, FSharpFunc<Expr, FSharpList<ScalarExpression>>> mapper =
                            new ScopedExprMapper(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef);
                        // The tested expression's validity comes first, followed by that of each
                        // set element in list order, joined by Collect.
                        return ListModule.Append(
                            CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, set.Item2),
                            ListModule.Collect(mapper.Invoke(scope), set.Item3));
                    }

                    // For a op b with snapshots Va and Vb the result is [Va; Vb], left operand
                    // first.
                    case Expr.Binary binary:
                        return ListModule.Append(
                            CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, binary.Item3),
                            CollectValidityExpressions(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, obsValidExprBySnapSym, allEntries, orderedWorksForRef, scope, binary.Item4));

                    // Node kinds not listed here, such as literals, contribute no validity
                    // condition.
                    default:
                        return FSharpList<ScalarExpression>.Empty;
                }
            }
        }
    }
}
