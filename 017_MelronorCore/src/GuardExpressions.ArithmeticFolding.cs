/*
 * Folds constant arithmetic in guard expressions and checks constant ranges and set literals,
 * where every check returns either a pair of scalar type and optional known constant, or a
 * Problem. Int32Result and Float32Result wrap a computed number after checking the int32 range or
 * finiteness, and FoldArithmetic sends each folded sum, difference, product or quotient through
 * them. When either operand has no known constant, or the operands differ in kind, FoldArithmetic
 * passes the left type through with no constant. CheckRangeBounds and CheckDistinctSetValues
 * inspect constants that were already evaluated and yield Bool with no constant when they pass. No
 * state is kept between calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core;

public static partial class GuardExpressions
{
/// <summary>
/// Wraps a folded float as a Float32 constant. NaN and both infinities are rejected as a Type
/// problem, so a fold such as 1.0 / 0.0, which yields positive infinity, becomes an error here.
/// </summary>
internal static FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> Float32Result(Token token, float value)
{
    if (!float.IsFinite(value))
    {
        return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewError(new Problem(ProblemKind.Type, token, "Float32 result must be finite."));
    }

    return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewOk(new Tuple<ScalarType, FSharpOption<Value>>(ScalarType.Float32, FSharpOption<Value>.Some(
                Value.NewReal(value))));
}

/// <summary>
/// Takes a long so that a sum, difference, product, quotient or remainder computed in 64 bits can
/// be range-checked before narrowing. For example, 2147483647 + 1 gives 2147483648 and returns a
/// Bounds problem.
/// </summary>
internal static FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> Int32Result(Token token, long value)
{
    if (value < -2147483648L || value > 2147483647L)
    {
        return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewError(new Problem(ProblemKind.Bounds, token, "Integer literal is outside the int32 range -2147483648..2147483647."));
    }

    return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewOk(new Tuple<ScalarType, FSharpOption<Value>>(ScalarType.Int32, FSharpOption<Value>.Some(
                Value.NewInteger(value))));
}

/// <summary>
/// Walks the F# list node by node; the last node of an F# list is the empty list, whose TailOrNull
/// is null, so the loop ends there and returns false when op matched no element.
/// </summary>
internal static bool ContainsOperator1<T>(string op, T state, FSharpList<string> operators)
{
    while (operators.TailOrNull != null)
    {
        if (string.Equals(op, operators.HeadOrDefault))
        {
            return true;
        }

        operators = operators.TailOrNull;
    }

    return false;
}

/// <summary>
/// Same linear list walk: returns true as soon as an element equals op by ordinal string
/// comparison.
/// </summary>
internal static bool ContainsOperator2<T>(string op, T state, FSharpList<string> operators)
{
    while (operators.TailOrNull != null)
    {
        if (string.Equals(op, operators.HeadOrDefault))
        {
            return true;
        }

        operators = operators.TailOrNull;
    }

    return false;
}

/// <summary>
/// Same linear list walk over operators, returning false for an empty list.
/// </summary>
internal static bool ContainsOperator3<T>(string op, T state, FSharpList<string> operators)
{
    while (operators.TailOrNull != null)
    {
        if (string.Equals(op, operators.HeadOrDefault))
        {
            return true;
        }

        operators = operators.TailOrNull;
    }

    return false;
}

/// <summary>
/// Same linear list walk over operators, stopping at the empty-list node.
/// </summary>
internal static bool ContainsOperator4<T>(string op, T state, FSharpList<string> operators)
{
    while (operators.TailOrNull != null)
    {
        if (string.Equals(op, operators.HeadOrDefault))
        {
            return true;
        }

        operators = operators.TailOrNull;
    }

    return false;
}

/// <summary>
/// The right operand's value comes before the left one in the parameter list, so callers must pass
/// them in that order. Folding happens only when both values are known and both are Integer or both
/// are Real.
/// </summary>
internal static FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> FoldArithmetic(Token t, string op, FSharpOption<Value> rv, FSharpOption<Value> lv, ScalarType lt, Unit unitVar)
{
    if (lv != null && rv != null)
    {
        // Integer operands are combined as longs, so a result that leaves int32 is caught by
        // Int32Result instead of wrapping at 32 bits.
        if (lv.Value is Value.Integer leftInteger && rv.Value is Value.Integer rightInteger)
        {
            var left = leftInteger.item;
            var right = rightInteger.item;
            switch (op)
            {
                case "+":
                    return Int32Result(t, left + right);
                case "-":
                    return Int32Result(t, left - right);
                case "*":
                    return Int32Result(t, left * right);
                // Long division truncates toward zero: 7 / 2 gives 3 and -7 / 2 gives -3.
                case "/":
                    return Int32Result(t, left / right);
                // The remainder takes the sign of the left operand: -7 MOD 2 gives -1.
                case "MOD":
                    return Int32Result(t, left % right);
                default:
                    return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewError(new Problem(ProblemKind.Type, t, "Unknown arithmetic operator."));
            }
        }

        // Real operands support only the four basic operators; MOD on reals falls to the default
        // case and is reported as an unknown operator.
        if (lv.Value is Value.Real leftReal && rv.Value is Value.Real rightReal)
        {
            var left = leftReal.item;
            var right = rightReal.item;
            switch (op)
            {
                case "+":
                    return Float32Result(t, left + right);
                case "-":
                    return Float32Result(t, left - right);
                case "*":
                    return Float32Result(t, left * right);
                case "/":
                    return Float32Result(t, left / right);
                default:
                    return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewError(new Problem(ProblemKind.Type, t, "Unknown float32 operator."));
            }
        }
    }

    // Reached when a value is unknown, when kinds are mixed (Integer with Real) or when the values
    // are Boolean or Text; the expression keeps the left type and carries no constant.
    return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewOk(new Tuple<ScalarType, FSharpOption<Value>>(lt, null));
}

/// <summary>
/// Fails only when both bounds are known constants of the same kind and low is strictly greater
/// than high, so 5..5 passes and 6..5 fails. A range check always has type Bool.
/// </summary>
internal static FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> CheckRangeBounds(Token t, FSharpOption<Value> lv, FSharpOption<Value> hv, Unit unitVar)
{
    if (lv != null && hv != null)
    {
        if (lv.Value is Value.Integer lowInteger && hv.Value is Value.Integer highInteger && lowInteger.item > highInteger.item)
        {
            return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewError(new Problem(ProblemKind.Bounds, t, "Range lower bound exceeds upper bound."));
        }

        if (lv.Value is Value.Real lowReal && hv.Value is Value.Real highReal && lowReal.item > highReal.item)
        {
            return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewError(new Problem(ProblemKind.Bounds, t, "Range lower bound exceeds upper bound."));
        }
    }

    return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewOk(new Tuple<ScalarType, FSharpOption<Value>>(ScalarType.Bool, null));
}

/// <summary>
/// Pairs each set element with its evaluated result and reports the first constant that repeats an
/// earlier one. Elements whose result is an error or carries no constant are skipped.
/// </summary>
internal static FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> CheckDistinctSetValues(FSharpList<Expr> xs, FSharpList<FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>> results, Unit unitVar)
{
    var seen = new HashSet<string>();
    FSharpOption<Token> duplicate = null;
    var pairs = ListModule.Zip(xs, results);
    var rest = pairs.TailOrNull;
    // pairs is the current node and rest its tail; a non-null rest means pairs still holds an
    // element.
    while (rest != null)
    {
        var pair = pairs.HeadOrDefault;
        var result = pair.Item2;
        var expr = pair.Item1;
        // Once a duplicate is found, later elements are no longer keyed, so the token reported
        // belongs to the first repeat seen.
        if (duplicate == null && result.IsOk && result.ResultValue.Item2 != null)
        {
            var value = result.ResultValue.Item2.Value;
            string key;
            // Keys carry a kind prefix so values of different kinds never collide; integer 1 gives
            // "I:1" while text "1" gives "S:1".
            switch (value)
            {
                case Value.Boolean boolean:
                    {
                        var encoded = PrintfModule.PrintFormatToStringThen<FSharpFunc<bool, string>>(
                            new PrintfFormat<FSharpFunc<bool, string>, Unit, string, string, bool>(
                                "B:%b")).Invoke(boolean.item);
                        key = encoded;
                        break;
                    }
                case Value.Integer integer:
                    {
                        var encoded = PrintfModule.PrintFormatToStringThen<FSharpFunc<long, string>>(
                            new PrintfFormat<FSharpFunc<long, string>, Unit, string, string, long>(
                                "I:%d")).Invoke(integer.item);
                        key = encoded;
                        break;
                    }
                case Value.Real real:
                    {
                        var number = real.item;
                        float normalized;
                        // The test is also true for negative zero, so -0.0 and 0.0 both become
                        // +0.0 and share the key "F:0"; without it their bit patterns differ and
                        // they would count as distinct.
                        if (number == 0f)
                        {
                            normalized = 0f;
                        }
                        else
                        {
                            normalized = number;
                        }

                        // Reals are keyed by their exact 32-bit pattern, so two floats match only
                        // when bit-identical after zero normalisation.
                        var encoded = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(
                            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                "F:%d")).Invoke(BitConverter.SingleToInt32Bits(normalized));
                        key = encoded;
                        break;
                    }
                default:
                    {
                        var text = (Value.Text)value;
                        var encoded = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                                "S:%s")).Invoke(text.item);
                        key = encoded;
                        break;
                    }
            }

            if (!seen.Add(key))
            {
                // The reported token is that of the later, repeating element, not of the first
                // occurrence.
                duplicate = FSharpOption<Token>.Some(tokenOf(expr));
            }
        }

        pairs = rest;
        rest = pairs.TailOrNull;
    }

    if (duplicate != null)
    {
        return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewError(new Problem(ProblemKind.Bounds, duplicate.Value, "Set values must not contain duplicates."));
    }

    return FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem>.NewOk(new Tuple<ScalarType, FSharpOption<Value>>(ScalarType.Bool, null));
}

}
