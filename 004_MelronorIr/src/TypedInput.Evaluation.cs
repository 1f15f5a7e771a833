/*
 * Evaluates typed scalar expression trees against a map from input names to scalar values,
 * returning either a value or a typed error. evaluateNode walks the tree recursively and looks up
 * references. It passes unary nodes to unary and binary nodes to applyBinary, or to applyMissing
 * when missing-value mode sees a non-applicable operand. Each public entry point first runs
 * inferKindWith and evaluates only if that succeeds, then rebuilds any error so that its last
 * field holds the expression text. The execution variants first get a modulo flag from
 * executionMode, and only evaluateExecutionGuard turns on non-applicable propagation, counting a
 * non-applicable result as a false guard. inspectGuard pairs the guard outcome with one
 * observation per subexpression of a separate parse of the source.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Typed evaluation of scalar expressions against the scalar values of a
/// signed state snapshot.
/// </summary>
public static partial class TypedInput
{
    // Typed missing-value handling used by execution guards. With Kleene
    // evaluation enabled, a non-applicable snapshot entry yields a
    // non-applicable value, unary operators pass it through, and binary
    // operators with a non-applicable operand use the missing-value table.

    internal static ScalarValue applyBinary(bool allowModulo, string op, ScalarValue left, ScalarValue right, Unit unitVar)
    {
        // The first case whose label and guard both match wins, so the same-kind integer, REAL and
        // LREAL pairs are tried before the generic comparison fallback. An arithmetic operator on
        // mixed kinds, for example "+" with an integer and a REAL, matches no guarded case and is
        // not a comparison label, so it reaches the unsupported-operator error; "%" does the same
        // when allowModulo is false.
        switch (op)
        {
            // "and" and "or" read both operands, which are already evaluated, so neither side
            // short-circuits evaluation. A non-Boolean operand fails inside boolean.
            case "and":
                {
                    bool leftFlag = boolean(left);
                    bool rightFlag = boolean(right);
                    return ScalarValue.NewBooleanValue(leftFlag && rightFlag);
                }
            case "or":
                {
                    bool leftFlag = boolean(left);
                    bool rightFlag = boolean(right);
                    return ScalarValue.NewBooleanValue(leftFlag || rightFlag);
                }
            // The checked context covers the int addition inside the call, so overflow raises
            // OverflowException instead of wrapping, for example int.MaxValue + 1.
            case "+" when left is ScalarValue.IntegerValue lhs && right is ScalarValue.IntegerValue rhs:
                return checked(ScalarValue.NewIntegerValue(lhs.Item + rhs.Item));
            case "-" when left is ScalarValue.IntegerValue lhs && right is ScalarValue.IntegerValue rhs:
                return checked(ScalarValue.NewIntegerValue(lhs.Item - rhs.Item));
            case "*" when left is ScalarValue.IntegerValue lhs && right is ScalarValue.IntegerValue rhs:
                return checked(ScalarValue.NewIntegerValue(lhs.Item * rhs.Item));
            case "/" when left is ScalarValue.IntegerValue lhs && right is ScalarValue.IntegerValue rhs:
                // The zero divisor is rejected with its own error code before dividing, so the
                // runtime DivideByZeroException is never reached.
                if (rhs.Item == 0) throw new InputFailure(new TypedInputError("TYPED_INPUT_DIVIDE_BY_ZERO", "Division by zero", "", ""));
                // int.MinValue / -1 would be +2147483648, which does not fit in an int, so this
                // single pair is rejected as a range error. Every other quotient with a non-zero
                // divisor fits.
                if (lhs.Item == int.MinValue && rhs.Item == -1) throw new InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Integer division overflow", "", ""));
                return ScalarValue.NewIntegerValue(lhs.Item / rhs.Item);
            // This case can match only in modes where executionMode allows modulo; every other
            // path into applyBinary passes false.
            case "%" when allowModulo && left is ScalarValue.IntegerValue lhs && right is ScalarValue.IntegerValue rhs:
                if (rhs.Item == 0) throw new InputFailure(new TypedInputError("TYPED_INPUT_DIVIDE_BY_ZERO", "Modulo by zero", "", ""));
                // Widening to long keeps int.MinValue % -1 from overflowing: the long remainder is
                // 0, and any long remainder has a smaller magnitude than the int divisor, so the
                // cast back to int never loses bits.
                return ScalarValue.NewIntegerValue((int)((long)lhs.Item % rhs.Item));
            // REAL arithmetic is done in float and the result goes through ensureFloat32, which
            // builds the returned value.
            case "+" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                return ensureFloat32(lhs.Item + rhs.Item);
            case "-" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                return ensureFloat32(lhs.Item - rhs.Item);
            case "*" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                return ensureFloat32(lhs.Item * rhs.Item);
            case "/" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                // The test 0.0f == -0.0f is true, so a negative zero divisor is also reported as
                // division by zero.
                if (rhs.Item == 0.0f) throw new InputFailure(new TypedInputError("TYPED_INPUT_DIVIDE_BY_ZERO", "Division by zero", "", ""));
                return ensureFloat32(lhs.Item / rhs.Item);
            case "==" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                // The operands are handed to floats as right then left, the reverse of the
                // LREAL branch below, which compares left to right inline.
                return floats(op, rhs.Item, lhs.Item);
            case "!=" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                return floats(op, rhs.Item, lhs.Item);
            case "<" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                return floats(op, rhs.Item, lhs.Item);
            case "<=" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                return floats(op, rhs.Item, lhs.Item);
            case ">" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                return floats(op, rhs.Item, lhs.Item);
            case ">=" when left is ScalarValue.RealValue lhs && right is ScalarValue.RealValue rhs:
                return floats(op, rhs.Item, lhs.Item);
            case "+" when left is ScalarValue.LRealValue lhs && right is ScalarValue.LRealValue rhs:
                return ensureFloat64(lhs.Item + rhs.Item);
            case "-" when left is ScalarValue.LRealValue lhs && right is ScalarValue.LRealValue rhs:
                return ensureFloat64(lhs.Item - rhs.Item);
            case "*" when left is ScalarValue.LRealValue lhs && right is ScalarValue.LRealValue rhs:
                return ensureFloat64(lhs.Item * rhs.Item);
            case "/" when left is ScalarValue.LRealValue lhs && right is ScalarValue.LRealValue rhs:
                if (rhs.Item == 0.0) throw new InputFailure(new TypedInputError("TYPED_INPUT_DIVIDE_BY_ZERO", "Division by zero", "", ""));
                return ensureFloat64(lhs.Item / rhs.Item);
            // Any non-finite operand, NaN or an infinity, makes every operator false except "!=",
            // which is true. For example, 1.0 < +infinity gives false and NaN != NaN gives true.
            case "==" or "!=" or "<" or "<=" or ">" or ">=" when left is ScalarValue.LRealValue lhs && right is ScalarValue.LRealValue rhs:
                {
                    double leftValue = lhs.Item;
                    double rightValue = rhs.Item;
                    bool result;
                    if (!double.IsFinite(leftValue) || !double.IsFinite(rightValue))
                    {
                        // This gives "!=" the opposite result of "==" when an operand is not
                        // finite, matching the finite branch where "!=" negates "==".
                        result = op == "!=";
                    }
                    else
                    {
                        result = op switch
                        {
                            "==" => leftValue == rightValue,
                            "!=" => !(leftValue == rightValue),
                            "<" => leftValue < rightValue,
                            "<=" => leftValue <= rightValue,
                            ">" => leftValue > rightValue,
                            _ => leftValue >= rightValue,
                        };
                    }
                    return ScalarValue.NewBooleanValue(result);
                }
            // The mixed and other-kind comparisons that reach this point go to relational. The
            // real and LREAL pairs are matched earlier.
            case "==":
            case "!=":
            case "<":
            case "<=":
            case ">":
            case ">=":
                return relational(op, left, right);
            default:
                throw new InputFailure(new TypedInputError("TYPED_INPUT_UNSUPPORTED", "Unsupported operator", op, ""));
        }
    }

    /// <summary>
    /// Recursively evaluates one node. Operands are evaluated before their operator, left before
    /// right, and any InputFailure thrown along the way ends the whole evaluation.
    /// </summary>
    internal static ScalarValue evaluateNode(bool allowModulo, bool allowNaKleene, FSharpMap<string, ScalarValue> environment, ScalarExpression expression)
    {
        switch (expression.Tag)
        {
            // A plain reference is looked up by name. If the name is absent, the missing-value
            // error is raised, even in missing-value mode.
            case 1:
                {
                    string name = ((ScalarExpression.ScalarReference)expression).Item;
                    FSharpOption<ScalarValue> found = MapModule.TryFind(name, environment);
                    if (found != null)
                    {
                        // Only with allowNaKleene set does a non-applicable entry come back
                        // unchanged; otherwise it is handed to known like any other entry.
                        if (allowNaKleene && found.Value.IsNotApplicableValue)
                        {
                            return ScalarValue.NotApplicableValue;
                        }
                        return known(name, found.Value);
                    }
                    throw new InputFailure(new TypedInputError("TYPED_INPUT_MISSING_VALUE", "Declared input has no value in this snapshot", name, ""));
                }
            // A bound reference carries the kind its declaration expects, and the found value must
            // have exactly that kind.
            case 2:
                {
                    var boundReference = (ScalarExpression.ScalarBoundReference)expression;
                    string name = boundReference.Item1;
                    ScalarKind boundKind = boundReference.Item2;
                    FSharpOption<ScalarValue> found = MapModule.TryFind(name, environment);
                    if (found != null)
                    {
                        if (allowNaKleene && found.Value.IsNotApplicableValue)
                        {
                            return ScalarValue.NotApplicableValue;
                        }
                        ScalarValue value = known(name, found.Value);
                        // kindOf returns an option, so a value with no kind yields None, which
                        // never equals Some(boundKind) and so reports a type mismatch.
                        FSharpOption<ScalarKind> actualKind = kindOf(value);
                        FSharpOption<ScalarKind> expectedKind = FSharpOption<ScalarKind>.Some(boundKind);
                        if (!object.Equals(actualKind, expectedKind)) throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Snapshot value does not match the bound scalar type", name, ""));
                        return value;
                    }
                    throw new InputFailure(new TypedInputError("TYPED_INPUT_MISSING_VALUE", "Declared input has no value in this snapshot", name, ""));
                }
            case 3:
                {
                    var unaryNode = (ScalarExpression.ScalarUnary)expression;
                    string op = unaryNode.Item1;
                    ScalarValue operand = evaluateNode(allowModulo, allowNaKleene, environment, unaryNode.Item2);
                    // Only these unary operators pass a non-applicable operand through. Any other
                    // unary operator still receives it in unary.
                    if (allowNaKleene && operand.IsNotApplicableValue
                        && (op == "not" || op == "-" || op == "+" || op == "REAL_TO_LREAL" || op == "ABS"))
                    {
                        return ScalarValue.NotApplicableValue;
                    }
                    return unary(op, operand);
                }
            // Both operands are always evaluated before the non-applicable check, so an error in
            // either side is raised even when the other side is non-applicable.
            case 4:
                {
                    var binary = (ScalarExpression.ScalarBinary)expression;
                    string op = binary.Item1;
                    ScalarValue left = evaluateNode(allowModulo, allowNaKleene, environment, binary.Item2);
                    ScalarValue right = evaluateNode(allowModulo, allowNaKleene, environment, binary.Item3);
                    // With missing-value mode on, one non-applicable operand sends the pair to
                    // applyMissing. The check uses structural equality through the F# generic
                    // comparer instead of the IsNotApplicableValue property.
                    if (allowNaKleene && (left.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer) || right.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer))) return applyMissing(allowModulo, op, left, right, null);
                    return applyBinary(allowModulo, op, left, right, null);
                }
            // Every tag not listed above is treated as a literal and cast as one. The empty name
            // is what known receives for values that come from the expression itself and not from
            // the snapshot.
            default:
                {
                    var literal = ((ScalarExpression.ScalarLiteral)expression).Item;
                    return known("", literal);
                }
        }
    }

    /// <summary>
    /// Bundles the flags, snapshot and expression into a KleeneEvaluation and hands it to protect,
    /// whose Result is what every public evaluation entry point goes on to use.
    /// </summary>
    internal static FSharpResult<ScalarValue, TypedInputError> evaluateRawWithKleene(bool allowModulo, bool allowNaKleene, FSharpMap<string, ScalarValue> environment, ScalarExpression expression) { return protect<ScalarValue>(new KleeneEvaluation(allowModulo, allowNaKleene, environment, expression)); }

    /// <summary>
    /// Evaluate a scalar expression against a typed snapshot. Errors carry
    /// the text of the evaluated expression.
    /// </summary>
    public static FSharpResult<ScalarValue, TypedInputError> evaluate(FSharpMap<string, ScalarValue> environment, ScalarExpression expression)
    {
        // Kind inference runs with modulo disallowed, so an expression containing "%" never
        // reaches evaluation through this path.
        FSharpResult<ScalarKind, TypedInputError> kind = inferKindWith(false, expression);
        FSharpResult<ScalarValue, TypedInputError> result = kind.IsError
            ? FSharpResult<ScalarValue, TypedInputError>.NewError(kind.ErrorValue)
            : evaluateRawWithKleene(false, false, environment, expression);
        // The error keeps its code, message and reference, and only its last field is replaced
        // with the text of the whole expression.
        if (result.IsError)
        {
            TypedInputError error = result.ErrorValue;
            return FSharpResult<ScalarValue, TypedInputError>.NewError(new TypedInputError(error.Code, error.Message, error.Reference, expressionText(expression)));
        }
        return FSharpResult<ScalarValue, TypedInputError>.NewOk(result.ResultValue);
    }

    /// <summary>
    /// Evaluate a guard expression against a typed signed snapshot.
    /// Only name→value lookup is permitted. The declared type must
    /// match the value's runtime type. Integer overflow, division by zero,
    /// modulo by zero, and div overflow are explicit errors.
    /// </summary>
    public static FSharpResult<bool, TypedInputError> evaluateGuard(FSharpMap<string, ScalarValue> environment, ScalarExpression expression)
    {
        // Guards share evaluate, so they get the same kind check, disallowed modulo and disabled
        // missing-value mode.
        FSharpResult<ScalarValue, TypedInputError> result = evaluate(environment, expression);
        if (result.IsError)
        {
            return FSharpResult<bool, TypedInputError>.NewError(result.ErrorValue);
        }
        if (result.ResultValue is ScalarValue.BooleanValue flag)
        {
            return FSharpResult<bool, TypedInputError>.NewOk(flag.Item);
        }
        // This error has an empty reference because no single input is at fault; a well-typed
        // expression of another kind, such as an integer sum, ends here.
        return FSharpResult<bool, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_TYPE", "A guard must evaluate to Boolean", "", expressionText(expression)));
    }

    /// <summary>
    /// Execute a scalar expression under the execution mode of the given
    /// language version.
    /// </summary>
    public static FSharpResult<ScalarValue, TypedInputError> evaluateExecution(string languageVersion, FSharpMap<string, ScalarValue> environment, ScalarExpression expression)
    {
        // The Boolean that executionMode returns is used as the modulo permission for both kind
        // inference and evaluation.
        FSharpResult<bool, TypedInputError> mode = executionMode(languageVersion, expressionText(expression));
        FSharpResult<ScalarValue, TypedInputError> result;
        if (mode.IsError)
        {
            result = FSharpResult<ScalarValue, TypedInputError>.NewError(mode.ErrorValue);
        }
        else
        {
            // Missing-value mode stays off here, so a non-applicable entry is handed to known like
            // any other value.
            bool allowModulo = mode.ResultValue;
            FSharpResult<ScalarKind, TypedInputError> kind = inferKindWith(allowModulo, expression);
            result = kind.IsError
                ? FSharpResult<ScalarValue, TypedInputError>.NewError(kind.ErrorValue)
                : evaluateRawWithKleene(allowModulo, false, environment, expression);
        }
        if (result.IsError)
        {
            TypedInputError error = result.ErrorValue;
            return FSharpResult<ScalarValue, TypedInputError>.NewError(new TypedInputError(error.Code, error.Message, error.Reference, expressionText(expression)));
        }
        return FSharpResult<ScalarValue, TypedInputError>.NewOk(result.ResultValue);
    }

    /// <summary>
    /// Evaluate a guard expression under the execution mode of the given
    /// language version with typed missing-value semantics (a non-applicable
    /// result counts as a failed guard).
    /// </summary>
    public static FSharpResult<bool, TypedInputError> evaluateExecutionGuard(string languageVersion, FSharpMap<string, ScalarValue> environment, ScalarExpression expression)
    {
        // This matches evaluateExecution step for step, except that evaluation runs with
        // missing-value mode turned on.
        FSharpResult<bool, TypedInputError> mode = executionMode(languageVersion, expressionText(expression));
        FSharpResult<ScalarValue, TypedInputError> result;
        if (mode.IsError)
        {
            result = FSharpResult<ScalarValue, TypedInputError>.NewError(mode.ErrorValue);
        }
        else
        {
            bool allowModulo = mode.ResultValue;
            FSharpResult<ScalarKind, TypedInputError> kind = inferKindWith(allowModulo, expression);
            result = kind.IsError
                ? FSharpResult<ScalarValue, TypedInputError>.NewError(kind.ErrorValue)
                : evaluateRawWithKleene(allowModulo, true, environment, expression);
        }
        if (result.IsError)
        {
            TypedInputError error = result.ErrorValue;
            return FSharpResult<bool, TypedInputError>.NewError(new TypedInputError(error.Code, error.Message, error.Reference, expressionText(expression)));
        }
        // A Boolean result is returned as it is; any other kind is checked next.
        ScalarValue value = result.ResultValue;
        if (value is ScalarValue.BooleanValue flag)
        {
            return FSharpResult<bool, TypedInputError>.NewOk(flag.Item);
        }
        // A non-applicable result counts as a failed guard and is returned as Ok(false), not as an
        // error.
        if (value.IsNotApplicableValue)
        {
            return FSharpResult<bool, TypedInputError>.NewOk(false);
        }
        return FSharpResult<bool, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_TYPE", "A guard must evaluate to Boolean", "", expressionText(expression)));
    }

    /// <summary>
    /// Lists a node and all its descendants in pre-order: the node first, then the left subtree,
    /// then the right. For example, (a + 1) &lt; b gives [&lt;, +, a, 1, b].
    /// </summary>
    internal static FSharpList<ScalarExpression> subexpressions(ScalarExpression expression)
    {
        FSharpList<ScalarExpression> children;
        // Tags other than unary and binary are leaves and contribute only themselves.
        switch (expression.Tag)
        {
            case 3:
                children = subexpressions(((ScalarExpression.ScalarUnary)expression).Item2);
                break;
            case 4:
                {
                    var binary = (ScalarExpression.ScalarBinary)expression;
                    children = ListModule.Append(subexpressions(binary.Item2), subexpressions(binary.Item3));
                    break;
                }
            default:
                children = FSharpList<ScalarExpression>.Empty;
                break;
        }
        // Putting the node ahead of its children makes the first element the root.
        return FSharpList<ScalarExpression>.Cons(expression, children);
    }

    /// <summary>
    /// Inspect a guard: compile and evaluate it against the snapshot, and
    /// record an observation for every subexpression of the parsed source.
    /// </summary>
    public static GuardEvaluationReport inspectGuard(string scope, FSharpList<ScalarBinding> bindings, FSharpMap<string, ScalarValue> environment, string source)
    {
        // Compilation resolves the source against the scope and bindings, and the guard is
        // evaluated only if it compiles.
        FSharpResult<ScalarExpression, TypedInputError> compiled = compileGuard(scope, bindings, source);
        FSharpResult<bool, TypedInputError> evaluated = compiled.IsError
            ? FSharpResult<bool, TypedInputError>.NewError(compiled.ErrorValue)
            : evaluateGuard(environment, compiled.ResultValue);
        FSharpResult<bool, TypedInputError> outcome;
        if (evaluated.IsError)
        {
            TypedInputError error = evaluated.ErrorValue;
            // The error's last field is set to the raw source text, replacing the expression text
            // that evaluateGuard put there.
            outcome = FSharpResult<bool, TypedInputError>.NewError(new TypedInputError(error.Code, error.Message, error.Reference, source));
        }
        else
        {
            outcome = FSharpResult<bool, TypedInputError>.NewOk(evaluated.ResultValue);
        }

        // Observations come from a separate parse of the source, not from the compiled tree, so
        // compilation can fail while observations are still produced, and the reverse.
        FSharpResult<ScalarExpression, TypedInputError> parsed = parse(source);
        FSharpList<ScalarObservation> observations;
        // When parsing fails, the only observation is the whole source with a null value, which F#
        // reads as None, and the parse error.
        if (parsed.IsError)
        {
            TypedInputError error = parsed.ErrorValue;
            observations = FSharpList<ScalarObservation>.Cons(
                new ScalarObservation(source, null, FSharpOption<TypedInputError>.Some(new TypedInputError(error.Code, error.Message, error.Reference, source))),
                FSharpList<ScalarObservation>.Empty);
        }
        else
        {
            // SubexpressionObservation is applied to every subexpression in pre-order, so the list
            // starts with the whole expression.
            observations = ListModule.Map<ScalarExpression, ScalarObservation>(new SubexpressionObservation(scope, bindings, environment), subexpressions(parsed.ResultValue));
        }
        return new GuardEvaluationReport(source, outcome, observations);
    }

    /// <summary>
    /// Maps four type names to scalar kinds. Matching is exact and case-sensitive, so "Bool" or "
    /// int32" is not recognised.
    /// </summary>
    internal static FSharpOption<ScalarKind> parseKind(string _arg1)
    {
        if (_arg1 == "bool")
        {
            return FSharpOption<ScalarKind>.Some(ScalarKind.BooleanKind);
        }
        else if (_arg1 == "int32")
        {
            return FSharpOption<ScalarKind>.Some(ScalarKind.IntegerKind);
        }
        else if (_arg1 == "float32")
        {
            return FSharpOption<ScalarKind>.Some(ScalarKind.RealKind);
        }
        else if (_arg1 == "string")
        {
            return FSharpOption<ScalarKind>.Some(ScalarKind.StringKind);
        }
        else
        {
            // A null return is F# None, the result for any name not listed above.
            return null;
        }
    }

    /// <summary>
    /// Validate a runtime input value against its field declaration.
    /// </summary>
    public static FSharpResult<ScalarValue, TypedInputError> validateFieldValue(IrScalarField field, ScalarValue value) { return protect<ScalarValue>(new FieldValueValidation(field, value)); }
}
