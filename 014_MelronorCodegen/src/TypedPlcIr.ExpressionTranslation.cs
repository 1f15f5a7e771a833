/*
 * Translates guard expression trees into typed scalar expressions for PLC output by walking
 * literal, reference, unary, edge, range, set and binary nodes and pairing each result with a
 * ScalarKind. Translation has side effects: edge nodes add BOOL variables through usedNames and
 * vars and queue edge-detect rung builders in edgePulseB0Rungs, deduplicated through edgePulseMap,
 * so every recursive call must receive the same shared collections. CollectTokenReferences walks
 * the same tree shape separately and returns the distinct token field names that are both in
 * notApplicableOrUnmeasuredFields and keys of tokMeasByName.
 */
namespace Melronor.Codegen
{
    using System;
    using System.Collections.Generic;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Melronor.Core;
    using Melronor.Ir;
    using Expr = Melronor.Core.GuardExpressions.Expr;
    using Value = Melronor.Core.GuardExpressions.Value;

    public static partial class TypedPlcIr
    {
        /// <summary>
        /// Dispatches on the node case in a fixed order, and any node that matches none of the
        /// earlier cases is cast to Binary. When preserveExactAtoms is true, not/and/or become
        /// plain unary or binary nodes instead of going through the sNot, sAnd and SimplifyOr
        /// helpers. Binary nodes pass the flag on to their operands, but the operands of edge,
        /// range and set nodes are always translated with it turned off.
        /// </summary>
        internal static Tuple<ScalarExpression, ScalarKind> TranslateExpression(ControlProjectIr ir, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> tokSymToMeasSym, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, HashSet<string> productFieldIsTriBool, Dictionary<string, string> tokMeasByName, Dictionary<string, string> wFinishSnap, FSharpList<SymEntry> allEntries, FSharpList<IrWork> orderedWorksForRef, List<FSharpFunc<Unit, Unit>> edgePulseB0Rungs, Dictionary<string, string> edgePulseMap, string scope, bool preserveExactAtoms, Expr expr)
        {
            Tuple<ScalarExpression, ScalarKind> tuple;
            if (expr.IsLiteral)
            {
                Expr.Literal literal = (Expr.Literal)expr;
                Value value = literal.Item2;
                if (value.IsBoolean)
                {
                    bool booleanValue = ((Value.Boolean)value).Item;
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(booleanValue)), ScalarKind.BooleanKind);
                }
                else if (value.IsInteger)
                {
                    long integerValue = ((Value.Integer)value).Item;
                    // Literals must fit a signed 32-bit DINT before the cast below. For example,
                    // 3000000000 is greater than 2147483647, so it raises
                    // NumericProfileUnsupported with the value and both bounds in the message
                    // instead of wrapping around.
                    if (integerValue < -2147483648L || integerValue > 2147483647L)
                    {
                        FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>> rangeMessage = PrintfModule.PrintFormatToStringThen<FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>>(
                            new PrintfFormat<FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<long, int, int>>("Integer literal %d exceeds signed DINT [%d..%d] range."));
                        throw new NumericProfileUnsupported(FSharpFunc<long, int>.InvokeFast<int, string>(rangeMessage, integerValue, int.MinValue, int.MaxValue));
                    }
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue((int)integerValue)), ScalarKind.IntegerKind);
                }
                else if (value.IsReal)
                {
                    float realValue = ((Value.Real)value).Item;
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarLiteral(ScalarValue.NewRealValue(realValue)), ScalarKind.RealKind);
                }
                else
                {
                    // Text literals become integer ids looked up in the I/O plan's string table,
                    // and any text not in LiteralToId gets id 0. The value is built as an integer,
                    // but the kind is reported as StringKind so that later comparisons can tell it
                    // apart from numbers.
                    string textValue = ((Value.Text)value).Item;
                    FSharpOption<int> valueToTry = MapModule.TryFind<string, int>(textValue, ioPlan.StringTable.LiteralToId);
                    int literalId;
                    if (valueToTry != null)
                    {
                        literalId = valueToTry.Value;
                    }
                    else
                    {
                        literalId = 0;
                    }
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(literalId)), ScalarKind.StringKind);
                }
            }
            else if (expr.IsRef)
            {
                GuardExpressions.Reference reference = ((Expr.Ref)expr).Item;
                tuple = ResolveReferenceScalar(ir, usedNames, vars, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, scope, GuardExpressions.referenceText(reference));
            }
            else if (expr.IsUnary)
            {
                Expr.Unary unary = (Expr.Unary)expr;
                string operator1 = unary.Item2;
                Expr operand = unary.Item3;
                // The source "-2147483648" arrives as unary minus applied to the literal
                // 2147483648, which is one above the DINT maximum and would throw in the literal
                // branch. This pattern is caught before the operand is translated and emitted
                // directly as int.MinValue.
                if (string.Equals(operator1, "-") && operand.IsLiteral && ((Expr.Literal)operand).Item2.IsInteger && ((Value.Integer)((Expr.Literal)operand).Item2).Item == 2147483648L)
                {
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(int.MinValue)), ScalarKind.IntegerKind);
                }
                else
                {
                    Tuple<ScalarExpression, ScalarKind> compiledOperand = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, operand);
                    ScalarExpression value4 = compiledOperand.Item1;
                    ScalarKind item = compiledOperand.Item2;
                    // Lowercasing means "NOT", "Not" and "not" all match, while the symbol
                    // operators are unaffected.
                    string normalized = operator1.ToLowerInvariant();
                    if (string.Equals(normalized, "not") || string.Equals(normalized, "!"))
                    {
                        if (preserveExactAtoms)
                        {
                            tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarUnary("not", value4), ScalarKind.BooleanKind);
                        }
                        else
                        {
                            // With preserveExactAtoms off, negation goes through the sNot helper
                            // instead of building a literal "not" node.
                            tuple = new Tuple<ScalarExpression, ScalarKind>(sNot(value4), ScalarKind.BooleanKind);
                        }
                    }
                    else if (string.Equals(normalized, "-"))
                    {
                        // Negation keeps the operand's kind, so a negated real stays RealKind.
                        tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarUnary("-", value4), item);
                    }
                    else if (string.Equals(normalized, "+"))
                    {
                        // Unary plus adds no node; the translated operand is returned as it is.
                        tuple = new Tuple<ScalarExpression, ScalarKind>(value4, item);
                    }
                    else
                    {
                        // Any other unary operator is reported through fail with the lowercased
                        // operator text.
                        tuple = fail<Tuple<ScalarExpression, ScalarKind>>("Unsupported unary operator " + normalized);
                    }
                }
            }
            else if (expr.IsEdge)
            {
                Expr.Edge edge = (Expr.Edge)expr;
                string edgeKind = edge.Item2;
                // The operand is translated with preserveExactAtoms off, so the edge key below is
                // built from the simplified operand text.
                Tuple<ScalarExpression, ScalarKind> compiled = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, edge.Item3);
                ScalarExpression operandValue = compiled.Item1;
                // The deduplication key combines the lowercased edge kind and the operand's
                // expression text, for example "rise:" followed by the text. A second edge of the
                // same kind on identical operand text reuses the existing pulse variable and adds
                // no further variables or rungs.
                string edgeText = edgeKind.ToLowerInvariant() + ":" + TypedInput.expressionText(operandValue);
                string edgeVarName;
                if (!edgePulseMap.TryGetValue(edgeText, out edgeVarName))
                {
                    // The index is one more than the number of edges already registered, so the
                    // first new edge gets 1 and produces EDGE_PREV_1. This numbering relies on
                    // edgePulseMap growing only through this branch.
                    int index = edgePulseMap.Count + 1;
                    // This BOOL variable, local and initialised to FALSE, holds the operand's
                    // value from the previous scan. The name returned by AddPlcVariable is the one
                    // passed to the rung.
                    string edgeMemoryVarName = AddPlcVariable(usedNames, vars, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("EDGE_PREV_%d")).Invoke(index), "BOOL", "FALSE", "local", edgeText, PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("에지 직전상태 #%d")).Invoke(index), "EDGE_MEM", null, "");
                    FSharpFunc<string, FSharpFunc<int, string>> pulseNameFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("EDGE_%s_%d"));
                    // The pulse variable name uses the uppercased edge kind, so kind "rise" with
                    // index 1 gives "EDGE_RISE_1".
                    string pulseName = FSharpFunc<string, int>.InvokeFast<string>(pulseNameFormat, edgeKind.ToUpperInvariant(), index);
                    FSharpFunc<string, FSharpFunc<int, string>> pulseLabelFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s 에지 펄스 #%d"));
                    // The comparison is case-sensitive on the raw edge kind. Only the exact text
                    // "rise" gets the rising label, and every other value gets the falling label.
                    string edgeDirection = string.Equals(edgeKind, "rise") ? "상승" : "하강";
                    string edgePulseVarName = AddPlcVariable(usedNames, vars, pulseName, "BOOL", "FALSE", "local", edgeText, FSharpFunc<string, int>.InvokeFast<string>(pulseLabelFormat, edgeDirection, index), "EDGE_PULSE", null, "");
                    // The edge-detect rung is added as a deferred function that holds the rungs
                    // list, the operand and both variable names. This method only queues it and
                    // does not invoke it.
                    edgePulseB0Rungs.Add(new EdgeDetectRung(rungs, edgeKind, operandValue, index, edgeMemoryVarName, edgePulseVarName));
                    // The map stores the name that AddPlcVariable returned, which may differ from
                    // pulseName, so later lookups and the result below both use the registered
                    // name.
                    edgePulseMap[edgeText] = edgePulseVarName;
                    edgeVarName = edgePulseVarName;
                }
                // The edge expression is replaced by a BOOL reference to its pulse variable, and
                // the operand itself does not appear in the result.
                tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBoundReference(edgeVarName, ScalarKind.BooleanKind, "BOOL"), ScalarKind.BooleanKind);
            }
            else if (expr.IsRange)
            {
                Expr.Range range = (Expr.Range)expr;
                Tuple<ScalarExpression, ScalarKind> compiled = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, range.Item2);
                Tuple<ScalarExpression, ScalarKind> compiledMin = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, range.Item3);
                Tuple<ScalarExpression, ScalarKind> compiledMax = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, range.Item4);
                // A range test becomes value >= min AND value <= max, with the translated value
                // appearing twice. For example, x in [1..10] with x = 5 gives 5 >= 1 and 5 <= 10,
                // which is true.
                tuple = new Tuple<ScalarExpression, ScalarKind>(sAnd(ScalarExpression.NewScalarBinary(">=", compiled.Item1, compiledMin.Item1), ScalarExpression.NewScalarBinary("<=", compiled.Item1, compiledMax.Item1)), ScalarKind.BooleanKind);
            }
            else if (expr.IsSet)
            {
                Expr.Set valueSet = (Expr.Set)expr;
                Tuple<ScalarExpression, ScalarKind> compiled = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, false, valueSet.Item2);
                // Each set item is converted by GuardExprConverter, which receives the compared
                // expression and its kind. sOrAll then joins the converted items, so x in {1, 2}
                // becomes a disjunction over the two item results.
                FSharpList<ScalarExpression> items = ListModule.Map<Expr, ScalarExpression>(new GuardExprConverter(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, compiled.Item2, compiled.Item1), valueSet.Item3);
                tuple = new Tuple<ScalarExpression, ScalarKind>(sOrAll(items), ScalarKind.BooleanKind);
            }
            else
            {
                Expr.Binary binary = (Expr.Binary)expr;
                string op = binary.Item2;
                Expr leftExpr = binary.Item3;
                Expr rightExpr = binary.Item4;
                // Both sides are translated before the operator is examined. Any edge variables or
                // rungs inside the operands are therefore registered even if the operator is
                // unsupported.
                Tuple<ScalarExpression, ScalarKind> compiledLeft = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, leftExpr);
                Tuple<ScalarExpression, ScalarKind> compiledRight = TranslateExpression(ir, ioPlan, usedNames, vars, rungs, tokSymToMeasSym, notApplicableOrUnmeasuredFields, productFieldsByName, productFieldIsTriBool, tokMeasByName, wFinishSnap, allEntries, orderedWorksForRef, edgePulseB0Rungs, edgePulseMap, scope, preserveExactAtoms, rightExpr);
                ScalarExpression left = compiledLeft.Item1;
                ScalarExpression right = compiledRight.Item1;
                string normalized = op.ToLowerInvariant();
                if (string.Equals(normalized, "and") || string.Equals(normalized, "&") || string.Equals(normalized, "&&"))
                {
                    ScalarExpression value5;
                    if (preserveExactAtoms)
                    {
                        value5 = ScalarExpression.NewScalarBinary("and", left, right);
                    }
                    else
                    {
                        value5 = sAnd(left, right);
                    }
                    tuple = new Tuple<ScalarExpression, ScalarKind>(value5, ScalarKind.BooleanKind);
                }
                else if (string.Equals(normalized, "or") || string.Equals(normalized, "||"))
                {
                    ScalarExpression value5;
                    if (preserveExactAtoms)
                    {
                        value5 = ScalarExpression.NewScalarBinary("or", left, right);
                    }
                    else
                    {
                        value5 = SimplifyOr(left, right);
                    }
                    tuple = new Tuple<ScalarExpression, ScalarKind>(value5, ScalarKind.BooleanKind);
                }
                else if (string.Equals(normalized, "xor"))
                {
                    // XOR is expanded to (left AND NOT right) OR (NOT left AND right) from raw
                    // nodes, whatever the preserveExactAtoms setting.
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBinary("or", ScalarExpression.NewScalarBinary("and", left, ScalarExpression.NewScalarUnary("not", right)), ScalarExpression.NewScalarBinary("and", ScalarExpression.NewScalarUnary("not", left), right)), ScalarKind.BooleanKind);
                }
                else if (string.Equals(normalized, "=") || string.Equals(normalized, "=="))
                {
                    // Equality first tries the tri-state token guard lowering on the untranslated
                    // expressions. Only when that returns no value is the generic equality
                    // lowering applied to the translated sides and their kinds.
                    FSharpOption<ScalarExpression> productFieldEqualityOption = LowerTriBoolTokenGuard(productFieldsByName, productFieldIsTriBool, tokMeasByName, leftExpr, rightExpr, true);
                    if (productFieldEqualityOption == null)
                    {
                        tuple = LowerEqualityExpression(compiledLeft.Item2, left, compiledRight.Item2, right, null);
                    }
                    else
                    {
                        FSharpOption<ScalarExpression> comparisonOption = productFieldEqualityOption;
                        tuple = new Tuple<ScalarExpression, ScalarKind>(comparisonOption.Value, ScalarKind.BooleanKind);
                    }
                }
                else if (string.Equals(normalized, "<>") || string.Equals(normalized, "!="))
                {
                    // Inequality hands both the raw expressions, in right-then-left order, and the
                    // translated sides to LowerTokenBooleanComparison, which produces the complete
                    // result.
                    tuple = LowerTokenBooleanComparison(productFieldsByName, productFieldIsTriBool, tokMeasByName, rightExpr, leftExpr, compiledLeft.Item2, left, compiledRight.Item2, right, null);
                }
                else if (string.Equals(normalized, "<") || string.Equals(normalized, "<=") || string.Equals(normalized, ">") || string.Equals(normalized, ">="))
                {
                    // Relational operators keep their lowercased symbol and always yield
                    // BooleanKind.
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBinary(normalized, left, right), ScalarKind.BooleanKind);
                }
                else if (string.Equals(normalized, "+") || string.Equals(normalized, "-") || string.Equals(normalized, "*") || string.Equals(normalized, "/"))
                {
                    // The result kind of arithmetic is taken from the left operand only, and the
                    // right operand's kind is not checked here.
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBinary(normalized, left, right), compiledLeft.Item2);
                }
                else if (string.Equals(normalized, "mod") || string.Equals(normalized, "%"))
                {
                    // "mod" and "%" are both emitted as "%" and typed as IntegerKind.
                    tuple = new Tuple<ScalarExpression, ScalarKind>(ScalarExpression.NewScalarBinary("%", left, right), ScalarKind.IntegerKind);
                }
                else
                {
                    // Any other binary operator is reported through fail with the lowercased
                    // operator text.
                    tuple = fail<Tuple<ScalarExpression, ScalarKind>>("Unsupported binary operator " + normalized);
                }
            }
            return tuple;
        }

        /// <summary>
        /// Recurses through the same node cases as TranslateExpression, and only reference nodes
        /// add names. Literal nodes and any unmatched case contribute nothing.
        /// </summary>
        internal static FSharpList<string> CollectTokenReferences(HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokMeasByName, Expr e)
        {
            // The mapper is used only for set items; every other child is reached by calling this
            // method directly.
            FSharpFunc<Expr, FSharpList<string>> mapper = new GuardNameCollector(notApplicableOrUnmeasuredFields, tokMeasByName);
            FSharpList<string> references;
            if (e.IsRef)
            {
                string refText = GuardExpressions.referenceText(((Expr.Ref)e).Item);
                // The prefix test is ordinal and case-sensitive, so "Token.x" is not collected.
                if (refText.StartsWith("token.", StringComparison.Ordinal))
                {
                    // Removes the six-character "token." prefix, so "token.weight" yields
                    // "weight".
                    string fieldName = refText.Substring(6);
                    // A field is collected only when it is both marked not-applicable or
                    // unmeasured and has an entry in tokMeasByName.
                    if (notApplicableOrUnmeasuredFields.Contains(fieldName) && tokMeasByName.ContainsKey(fieldName))
                    {
                        references = FSharpList<string>.Cons(fieldName, FSharpList<string>.Empty);
                    }
                    else
                    {
                        references = FSharpList<string>.Empty;
                    }
                }
                else
                {
                    references = FSharpList<string>.Empty;
                }
            }
            else if (e.IsUnary)
            {
                references = CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, ((Expr.Unary)e).Item3);
            }
            else if (e.IsEdge)
            {
                references = CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, ((Expr.Edge)e).Item3);
            }
            else if (e.IsRange)
            {
                Expr.Range range = (Expr.Range)e;
                references = Operators.op_Append<string>(CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, range.Item2), Operators.op_Append<string>(CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, range.Item3), CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, range.Item4)));
            }
            else if (e.IsSet)
            {
                Expr.Set valueSet = (Expr.Set)e;
                // The compared operand is handled by direct recursion, while each item goes
                // through the GuardNameCollector mapper, and the resulting lists are concatenated.
                references = Operators.op_Append<string>(CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, valueSet.Item2), ListModule.Collect<Expr, string>(mapper, valueSet.Item3));
            }
            else if (e.IsBinary)
            {
                Expr.Binary binary = (Expr.Binary)e;
                references = Operators.op_Append<string>(CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, binary.Item3), CollectTokenReferences(notApplicableOrUnmeasuredFields, tokMeasByName, binary.Item4));
            }
            else
            {
                references = FSharpList<string>.Empty;
            }
            // List.Distinct keeps the first occurrence of each name in its original order, so a
            // field that is referenced more than once appears only once.
            return ListModule.Distinct<string>(references);
        }
    }
}
