/*
 * Type-checks and evaluates scalar expressions. The compile methods parse the source, bind its
 * references against a scope and bindings, then run kindAllowing over the bound tree, which throws
 * InputFailure on a type error; inferKindWith hands that check to protect, whose result carries
 * either the kind or a TypedInputError. Any failure is rebuilt with the original source text
 * attached, and the guard variants also require a Boolean kind. The language profile picks the
 * modulo flag: "ds2/v1" rejects "%" and "ds2/v2" allows it. The evaluation helpers (unary,
 * arithmetic, floats, relational) compute values, throw InputFailure for type and range errors,
 * and return NotApplicableValue in some mismatched or undefined cases.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir
{
    public static partial class TypedInput
    {
        /// <summary>
        /// Recursively computes an expression's kind, or throws InputFailure at the first node that
        /// fails. allowModulo only affects binary "%"; every other rule is the same in both
        /// profiles.
        /// </summary>
        internal static ScalarKind kindAllowing(bool allowModulo, ScalarExpression expression)
        {
            switch (expression)
            {
                case ScalarExpression.ScalarLiteral literal:
                {
                    // A literal's kind comes from kindOf on the known value; when kindOf returns
                    // None, the literal has no scalar type and checking fails.
                    FSharpOption<ScalarKind> literalKind = kindOf(known("", literal.Item));
                    if (literalKind != null)
                    {
                        return literalKind.Value;
                    }
                    throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "A scalar type is required", "", ""));
                }
                case ScalarExpression.ScalarReference reference:
                    // An unbound reference means binding did not run or did not resolve the name;
                    // the name is carried as the error reference.
                    throw new InputFailure(new TypedInputError("TYPED_INPUT_UNKNOWN_REFERENCE", "Reference must be bound before type checking", reference.Item, ""));
                case ScalarExpression.ScalarBoundReference boundReference:
                    // A bound reference's kind is the one recorded at bind time (Item2), so
                    // checking never looks the name up again.
                    return boundReference.Item2;
                case ScalarExpression.ScalarUnary unaryExpression:
                {
                    // A "not" or "REAL_TO_LREAL" whose operand has the wrong kind is not rejected
                    // in its own branch. It falls through to the generic "Invalid unary operand"
                    // error below, as does any unknown operator.
                    string unaryOp = unaryExpression.Item1;
                    if (unaryOp == "not")
                    {
                        if (kindAllowing(allowModulo, unaryExpression.Item2).Equals(ScalarKind.BooleanKind))
                        {
                            return ScalarKind.BooleanKind;
                        }
                    }
                    else if (unaryOp == "REAL_TO_LREAL")
                    {
                        // REAL_TO_LREAL is the only conversion between kinds; it accepts exactly
                        // Real and yields LReal.
                        if (kindAllowing(allowModulo, unaryExpression.Item2).Equals(ScalarKind.RealKind))
                        {
                            return ScalarKind.LRealKind;
                        }
                    }
                    else if (unaryOp == "+" || unaryOp == "-" || unaryOp == "ABS")
                    {
                        // Unary "+", "-" and ABS keep the operand kind, so -x on an Integer stays
                        // Integer.
                        ScalarKind operandKind = kindAllowing(allowModulo, unaryExpression.Item2);
                        if (isNumericKind(operandKind))
                        {
                            return operandKind;
                        }
                        throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Numeric unary operand required", "", ""));
                    }
                    throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Invalid unary operand", "", ""));
                }
                case ScalarExpression.ScalarBinary binary:
                {
                    string op = binary.Item1;
                    // Both operands are checked before the operator is examined. A type error
                    // inside the left operand therefore wins over one in the right, and either
                    // wins over an unknown operator.
                    ScalarKind leftKind = kindAllowing(allowModulo, binary.Item2);
                    ScalarKind rightKind = kindAllowing(allowModulo, binary.Item3);

                    if (op == "and"
                        && leftKind.Equals(ScalarKind.BooleanKind)
                        && rightKind.Equals(ScalarKind.BooleanKind))
                    {
                        return ScalarKind.BooleanKind;
                    }
                    if (op == "or"
                        && leftKind.Equals(ScalarKind.BooleanKind)
                        && rightKind.Equals(ScalarKind.BooleanKind))
                    {
                        return ScalarKind.BooleanKind;
                    }
                    // Operand kinds must match exactly, with no implicit widening: Real + LReal
                    // reaches the final throw, while REAL_TO_LREAL(a) + b with b an LReal passes.
                    if ((op == "+" || op == "-" || op == "*")
                        && leftKind.Equals(rightKind)
                        && isNumericKind(leftKind))
                    {
                        return leftKind;
                    }
                    // Modulo needs the flag and two Integer operands; with the flag off, "%" ends
                    // at the incompatible-types error with "%" as the reference.
                    if (allowModulo && op == "%"
                        && leftKind.Equals(ScalarKind.IntegerKind)
                        && rightKind.Equals(ScalarKind.IntegerKind))
                    {
                        return ScalarKind.IntegerKind;
                    }
                    // Division keeps the operand kind, so Integer / Integer is Integer (evaluated
                    // with truncating division in arithmetic).
                    if (op == "/"
                        && leftKind.Equals(rightKind)
                        && isNumericKind(leftKind))
                    {
                        return leftKind;
                    }
                    // Equality accepts any two matching kinds, Boolean and string-like kinds
                    // included, while ordering below is limited to numeric kinds.
                    if ((op == "==" || op == "!=") && leftKind.Equals(rightKind))
                    {
                        return ScalarKind.BooleanKind;
                    }
                    if ((op == "<" || op == "<=" || op == ">" || op == ">=")
                        && leftKind.Equals(rightKind)
                        && isNumericKind(leftKind))
                    {
                        return ScalarKind.BooleanKind;
                    }
                    // The operator text is reported as the error reference so the failing operator
                    // can be identified.
                    throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Operator has incompatible scalar types", op, ""));
                }
            }
            // Reached only when the expression is none of the four handled cases.
            throw new ArgumentOutOfRangeException(nameof(expression));
        }

        internal static FSharpResult<ScalarKind, TypedInputError> inferKindWith(bool allowModulo, ScalarExpression expression)
        {
            return protect(FSharpFunc<Unit, ScalarKind>.FromConverter(_ => kindAllowing(allowModulo, expression)));
        }

        /// <summary>
        /// Maps a language profile to the allowModulo flag. The source argument is used only to
        /// fill the error; any other version string, including an empty one, is rejected.
        /// </summary>
        internal static FSharpResult<bool, TypedInputError> executionMode(string languageVersion, string source)
        {
            switch (languageVersion)
            {
                case "ds2/v1":
                    return FSharpResult<bool, TypedInputError>.NewOk(false);
                case "ds2/v2":
                    return FSharpResult<bool, TypedInputError>.NewOk(true);
                default:
                    return FSharpResult<bool, TypedInputError>.NewError(
                        new TypedInputError(
                            "TYPED_INPUT_UNSUPPORTED_LANGUAGE",
                            "Explicit ds2/v1 or ds2/v2 execution profile required",
                            languageVersion,
                            source));
            }
        }

        /// <summary>
        /// The expression's rendered text stands in as the error source here, because no raw source
        /// is available at this level.
        /// </summary>
        public static FSharpResult<ScalarKind, TypedInputError> inferExecutionKind(string languageVersion, ScalarExpression expression)
        {
            FSharpResult<bool, TypedInputError> mode = executionMode(languageVersion, expressionText(expression));
            if (mode.IsError)
            {
                return FSharpResult<ScalarKind, TypedInputError>.NewError(mode.ErrorValue);
            }
            return inferKindWith(mode.ResultValue, expression);
        }

        /// <summary>
        /// Always binds with the "ds2/v1" profile and checks with modulo disallowed, so "%" fails
        /// here even if the parser accepts it.
        /// </summary>
        public static FSharpResult<ScalarExpression, TypedInputError> compile(string scope, FSharpList<ScalarBinding> bindings, string source)
        {
            FSharpResult<ScalarExpression, TypedInputError> parsed = parse(source);
            // Each stage runs only if the previous one succeeded; the first error is carried
            // forward unchanged until the rewrite below.
            FSharpResult<ScalarExpression, TypedInputError> bound = parsed.IsError
                ? FSharpResult<ScalarExpression, TypedInputError>.NewError(parsed.ErrorValue)
                : bindWithLanguage("ds2/v1", scope, bindings, parsed.ResultValue);

            FSharpResult<ScalarExpression, TypedInputError> result;
            if (bound.IsError)
            {
                result = FSharpResult<ScalarExpression, TypedInputError>.NewError(bound.ErrorValue);
            }
            else
            {
                FSharpResult<ScalarKind, TypedInputError> kind = inferKindWith(false, bound.ResultValue);
                result = kind.IsError
                    ? FSharpResult<ScalarExpression, TypedInputError>.NewError(kind.ErrorValue)
                    : FSharpResult<ScalarExpression, TypedInputError>.NewOk(bound.ResultValue);
            }

            // Parse, bind and kind errors are rebuilt with the caller's source text as the last
            // field, keeping code, message and reference. This way every failure from this method
            // points at the full input text.
            if (result.IsError)
            {
                TypedInputError error = result.ErrorValue;
                return FSharpResult<ScalarExpression, TypedInputError>.NewError(
                    new TypedInputError(error.Code, error.Message, error.Reference, source));
            }
            return result;
        }

        /// <summary>
        /// Runs compile and then checks the kind a second time on the bound expression, because
        /// compile returns the expression but not its kind. A second failure is unlikely since
        /// compile already checked the same tree.
        /// </summary>
        public static FSharpResult<ScalarExpression, TypedInputError> compileGuard(string scope, FSharpList<ScalarBinding> bindings, string source)
        {
            FSharpResult<ScalarExpression, TypedInputError> compiled = compile(scope, bindings, source);
            if (compiled.IsError)
            {
                return FSharpResult<ScalarExpression, TypedInputError>.NewError(compiled.ErrorValue);
            }
            ScalarExpression expression = compiled.ResultValue;
            FSharpResult<ScalarKind, TypedInputError> kind = inferKindWith(false, expression);
            if (kind.IsError)
            {
                return FSharpResult<ScalarExpression, TypedInputError>.NewError(kind.ErrorValue);
            }
            // Only a Boolean kind is accepted; for example, "x + 1" on an Integer x compiles but
            // is rejected here as a guard.
            if (kind.ResultValue.Equals(ScalarKind.BooleanKind))
            {
                return FSharpResult<ScalarExpression, TypedInputError>.NewOk(expression);
            }
            return FSharpResult<ScalarExpression, TypedInputError>.NewError(
                new TypedInputError(
                    "TYPED_INPUT_TYPE",
                    "A guard must have Boolean type",
                    "",
                    source));
        }

        /// <summary>
        /// The same pipeline as compile, but with the caller's profile used for parsing, binding
        /// and kind checking. An unsupported profile is reported by the first stage that rejects
        /// it.
        /// </summary>
        public static FSharpResult<ScalarExpression, TypedInputError> compileExecution(string languageVersion, string scope, FSharpList<ScalarBinding> bindings, string source)
        {
            FSharpResult<ScalarExpression, TypedInputError> parsed = parseExecution(languageVersion, source);
            FSharpResult<ScalarExpression, TypedInputError> bound = parsed.IsError
                ? FSharpResult<ScalarExpression, TypedInputError>.NewError(parsed.ErrorValue)
                : bindWithLanguage(languageVersion, scope, bindings, parsed.ResultValue);

            FSharpResult<ScalarExpression, TypedInputError> result;
            if (bound.IsError)
            {
                result = FSharpResult<ScalarExpression, TypedInputError>.NewError(bound.ErrorValue);
            }
            else
            {
                // inferExecutionKind checks the profile again and derives the modulo flag from it,
                // so "ds2/v2" accepts integer "%" here.
                FSharpResult<ScalarKind, TypedInputError> kind = inferExecutionKind(languageVersion, bound.ResultValue);
                result = kind.IsError
                    ? FSharpResult<ScalarExpression, TypedInputError>.NewError(kind.ErrorValue)
                    : FSharpResult<ScalarExpression, TypedInputError>.NewOk(bound.ResultValue);
            }

            // A profile error from inferExecutionKind carries the expression text; this rewrite
            // replaces it with the raw source, like every other error.
            if (result.IsError)
            {
                TypedInputError error = result.ErrorValue;
                return FSharpResult<ScalarExpression, TypedInputError>.NewError(
                    new TypedInputError(error.Code, error.Message, error.Reference, source));
            }
            return result;
        }

        /// <summary>
        /// The guard variant of compileExecution, with the same profile handling and the
        /// Boolean-kind requirement of compileGuard.
        /// </summary>
        public static FSharpResult<ScalarExpression, TypedInputError> compileExecutionGuard(string languageVersion, string scope, FSharpList<ScalarBinding> bindings, string source)
        {
            FSharpResult<ScalarExpression, TypedInputError> compiled = compileExecution(languageVersion, scope, bindings, source);
            if (compiled.IsError)
            {
                return FSharpResult<ScalarExpression, TypedInputError>.NewError(compiled.ErrorValue);
            }
            ScalarExpression expression = compiled.ResultValue;
            FSharpResult<ScalarKind, TypedInputError> kind = inferExecutionKind(languageVersion, expression);
            if (kind.IsError)
            {
                return FSharpResult<ScalarExpression, TypedInputError>.NewError(kind.ErrorValue);
            }
            if (kind.ResultValue.Equals(ScalarKind.BooleanKind))
            {
                return FSharpResult<ScalarExpression, TypedInputError>.NewOk(expression);
            }
            return FSharpResult<ScalarExpression, TypedInputError>.NewError(
                new TypedInputError(
                    "TYPED_INPUT_TYPE",
                    "A guard must have Boolean type",
                    "",
                    source));
        }

        /// <summary>
        /// Unwraps a Boolean value; any other variant, NotApplicableValue included, is a type
        /// error.
        /// </summary>
        internal static bool boolean(ScalarValue value)
        {
            if (value is ScalarValue.BooleanValue booleanValue)
            {
                return booleanValue.Item;
            }
            throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Boolean value required", "", ""));
        }

        /// <summary>
        /// Rejects NaN and both infinities as range errors, so float32 arithmetic never yields a
        /// non-finite value; for example, float.MaxValue * 2 gives +∞ and throws here.
        /// </summary>
        internal static ScalarValue ensureFloat32(float number)
        {
            if (float.IsFinite(number))
            {
                return ScalarValue.NewRealValue(number);
            }
            throw new InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Non-finite float32 arithmetic result", "", ""));
        }

        /// <summary>
        /// The float64 counterpart of ensureFloat32, also used after widening from Real.
        /// </summary>
        internal static ScalarValue ensureFloat64(double number)
        {
            if (double.IsFinite(number))
            {
                return ScalarValue.NewLRealValue(number);
            }
            throw new InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Non-finite float64 arithmetic result", "", ""));
        }

        /// <summary>
        /// Takes the exact 64-bit result of a 32-bit operation: int.MaxValue + 1 becomes 2147483648
        /// as a long, which is out of range and throws. Even int.MinValue * int.MinValue (2^62)
        /// fits in a long, so the long math itself cannot wrap.
        /// </summary>
        private static ScalarValue ensureInt32Result(long number)
        {
            if (number >= int.MinValue && number <= int.MaxValue)
            {
                return ScalarValue.NewIntegerValue((int)number);
            }
            throw new InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Integer arithmetic overflow", "", ""));
        }

        /// <summary>
        /// Evaluates a unary operator, following the same rules as the unary case of kindAllowing.
        /// Every unmatched operator or operand variant breaks out to the type error at the end.
        /// </summary>
        internal static ScalarValue unary(string op, ScalarValue value)
        {
            switch (op)
            {
                case "not":
                    return ScalarValue.NewBooleanValue(!boolean(value));
                case "-":
                    switch (value)
                    {
                        case ScalarValue.IntegerValue negatedInteger:
                            // checked makes negating int.MinValue throw OverflowException instead
                            // of wrapping back to int.MinValue.
                            return ScalarValue.NewIntegerValue(checked(-negatedInteger.Item));
                        case ScalarValue.RealValue negatedReal:
                            return ensureFloat32(-negatedReal.Item);
                        case ScalarValue.LRealValue negatedLReal:
                            return ensureFloat64(-negatedLReal.Item);
                    }
                    break;
                case "+":
                    if (value is ScalarValue.IntegerValue || value is ScalarValue.RealValue || value is ScalarValue.LRealValue)
                    {
                        // Unary plus returns the same value for any numeric variant, with no copy
                        // or conversion.
                        return value;
                    }
                    break;
                case "REAL_TO_LREAL":
                    if (value is ScalarValue.RealValue widenedReal)
                    {
                        // Every finite float maps to a finite double, so the check here only
                        // passes the value through and wraps it as LReal.
                        return ensureFloat64(widenedReal.Item);
                    }
                    break;
                case "ABS":
                    switch (value)
                    {
                        case ScalarValue.IntegerValue absInteger:
                            // Math.Abs throws OverflowException for int.MinValue (-2147483648 has
                            // no positive int counterpart), so that case is reported as a range
                            // error first.
                            if (absInteger.Item == int.MinValue)
                            {
                                throw new InputFailure(new TypedInputError("TYPED_INPUT_RANGE", "Integer abs overflow", "", ""));
                            }
                            return ScalarValue.NewIntegerValue(Math.Abs(absInteger.Item));
                        case ScalarValue.RealValue absReal:
                            return ensureFloat32(MathF.Abs(absReal.Item));
                        case ScalarValue.LRealValue absLReal:
                            return ensureFloat64(Math.Abs(absLReal.Item));
                    }
                    break;
            }
            throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Invalid unary operand", op, ""));
        }

        /// <summary>
        /// Evaluates binary operators other than comparisons. "and" and "or" use three-valued
        /// logic, in which NotApplicableValue acts as unknown.
        /// </summary>
        internal static ScalarValue arithmetic(bool allowModulo, string op, ScalarValue left, ScalarValue right)
        {
            if (op == "and")
            {
                // A false on either side decides "and" before the other operand's type is checked:
                // false and 5 gives false, while true and 5 throws below.
                if (left is ScalarValue.BooleanValue { Item: false } || right is ScalarValue.BooleanValue { Item: false })
                {
                    return ScalarValue.NewBooleanValue(false);
                }
                if (left is ScalarValue.BooleanValue { Item: true } && right is ScalarValue.BooleanValue { Item: true })
                {
                    return ScalarValue.NewBooleanValue(true);
                }
                // Mixed known and unknown operands give unknown: true and NotApplicable gives
                // NotApplicable, but false and NotApplicable already gave false above.
                if ((left is ScalarValue.BooleanValue || left.IsNotApplicableValue)
                    && (right is ScalarValue.BooleanValue || right.IsNotApplicableValue))
                {
                    return ScalarValue.NotApplicableValue;
                }
                throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Boolean value required", "", ""));
            }

            if (op == "or")
            {
                // Mirror of "and": a true on either side decides the result, and false or
                // NotApplicable gives NotApplicable.
                if (left is ScalarValue.BooleanValue { Item: true } || right is ScalarValue.BooleanValue { Item: true })
                {
                    return ScalarValue.NewBooleanValue(true);
                }
                if (left is ScalarValue.BooleanValue { Item: false } && right is ScalarValue.BooleanValue { Item: false })
                {
                    return ScalarValue.NewBooleanValue(false);
                }
                if ((left is ScalarValue.BooleanValue || left.IsNotApplicableValue)
                    && (right is ScalarValue.BooleanValue || right.IsNotApplicableValue))
                {
                    return ScalarValue.NotApplicableValue;
                }
                throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Boolean value required", "", ""));
            }

            // A zero divisor is caught for each numeric variant before any computation, so 1f / 0f
            // throws here instead of producing infinity. Since -0.0 == 0, a negative-zero divisor
            // is caught as well.
            if (op == "/"
                && (right is ScalarValue.IntegerValue { Item: 0 }
                    || (right is ScalarValue.RealValue zeroReal && zeroReal.Item == 0f)
                    || (right is ScalarValue.LRealValue zeroLReal && zeroLReal.Item == 0d)))
            {
                throw new InputFailure(new TypedInputError("TYPED_INPUT_DIVIDE_BY_ZERO", "Division by zero", "", ""));
            }

            // Modulo by zero throws when modulo is enabled; otherwise it yields
            // NotApplicableValue.
            if (op == "%" && right is ScalarValue.IntegerValue { Item: 0 })
            {
                if (allowModulo)
                {
                    throw new InputFailure(new TypedInputError("TYPED_INPUT_DIVIDE_BY_ZERO", "Modulo by zero", "", ""));
                }
                return ScalarValue.NotApplicableValue;
            }

            // Integer "+", "-" and "*" are computed in 64 bits and reported as a range error when
            // the result leaves the int range.
            if (left is ScalarValue.IntegerValue leftInteger && right is ScalarValue.IntegerValue rightInteger)
            {
                int l = leftInteger.Item;
                int r = rightInteger.Item;
                switch (op)
                {
                    case "+": return ensureInt32Result((long)l + r);
                    case "-": return ensureInt32Result((long)l - r);
                    case "*": return ensureInt32Result((long)l * r);
                    // Integer division truncates toward zero (7 / -2 is -3), and the remainder
                    // takes the dividend's sign (-7 % 3 is -1).
                    case "/": return ScalarValue.NewIntegerValue(l / r);
                    case "%": return ScalarValue.NewIntegerValue(l % r);
                }
            }
            else if (left is ScalarValue.RealValue leftReal && right is ScalarValue.RealValue rightReal)
            {
                float l = leftReal.Item;
                float r = rightReal.Item;
                switch (op)
                {
                    case "+": return ensureFloat32(l + r);
                    case "-": return ensureFloat32(l - r);
                    case "*": return ensureFloat32(l * r);
                    // Division by a nonzero float can still overflow to infinity, for example
                    // float.MaxValue / 0.5f, which ensureFloat32 turns into a range error.
                    case "/": return ensureFloat32(l / r);
                }
            }
            else if (left is ScalarValue.LRealValue leftLReal && right is ScalarValue.LRealValue rightLReal)
            {
                double l = leftLReal.Item;
                double r = rightLReal.Item;
                switch (op)
                {
                    case "+": return ensureFloat64(l + r);
                    case "-": return ensureFloat64(l - r);
                    case "*": return ensureFloat64(l * r);
                    case "/": return ensureFloat64(l / r);
                }
            }

            // Mismatched variants, such as Integer with Real, and operators with no case for the
            // variant yield NotApplicableValue instead of an error.
            return ScalarValue.NotApplicableValue;
        }

        /// <summary>
        /// The first float parameter is bound to right and the second to left, so callers must pass
        /// them in that order. If either value is non-finite, only "!=" is true.
        /// </summary>
        internal static ScalarValue floats(string op, float right, float left)
        {
            if (!(float.IsFinite(left) && float.IsFinite(right)))
            {
                return ScalarValue.NewBooleanValue(op == "!=");
            }

            switch (op)
            {
                // Equality is tolerant: the difference is taken in double and compared with 1e-6.
                // For example, 1.0f and 1.0000005f (stored near 1.00000048) differ by about
                // 4.8e-7, so they are equal, yet "<" between them is also true because the
                // orderings below compare exactly.
                case "==": return ScalarValue.NewBooleanValue(Math.Abs((double)left - (double)right) <= 1.0e-6);
                case "!=": return ScalarValue.NewBooleanValue(!(Math.Abs((double)left - (double)right) <= 1.0e-6));
                case "<": return ScalarValue.NewBooleanValue(left < right);
                case "<=": return ScalarValue.NewBooleanValue(left <= right);
                case ">": return ScalarValue.NewBooleanValue(left > right);
                // Any operator not listed above, not only ">=", falls into this default.
                default: return ScalarValue.NewBooleanValue(left >= right);
            }
        }

        /// <summary>
        /// Compares by reducing both operands to a three-way integer. Strings and Booleans support
        /// only "==" and "!="; integers support all six operators; every other pairing, including a
        /// string ordering, throws.
        /// </summary>
        internal static ScalarValue relational(string op, ScalarValue left, ScalarValue right)
        {
            int compared;
            if (left is ScalarValue.StringValue leftString && right is ScalarValue.StringValue rightString && (op == "==" || op == "!="))
            {
                // Ordinal comparison works on the UTF-16 code units, so it is culture-independent
                // and case-sensitive: "a" and "A" are not equal.
                compared = string.CompareOrdinal(leftString.Item, rightString.Item);
            }
            else if (left is ScalarValue.BooleanValue leftBoolean && right is ScalarValue.BooleanValue rightBoolean && (op == "==" || op == "!="))
            {
                // Booleans map to 1 and 0, so true compared with false gives 1 and false with true
                // gives -1; only the zero test matters for equality.
                compared = (leftBoolean.Item ? 1 : 0) - (rightBoolean.Item ? 1 : 0);
            }
            else if (left is ScalarValue.IntegerValue leftInteger && right is ScalarValue.IntegerValue rightInteger)
            {
                compared = leftInteger.Item.CompareTo(rightInteger.Item);
            }
            else
            {
                throw new InputFailure(new TypedInputError("TYPED_INPUT_TYPE", "Comparison operands have incompatible types", op, ""));
            }

            switch (op)
            {
                case "==": return ScalarValue.NewBooleanValue(compared == 0);
                case "!=": return ScalarValue.NewBooleanValue(compared != 0);
                case "<": return ScalarValue.NewBooleanValue(compared < 0);
                case "<=": return ScalarValue.NewBooleanValue(compared <= 0);
                case ">": return ScalarValue.NewBooleanValue(compared > 0);
                // As in floats, any unlisted operator is treated as ">=".
                default: return ScalarValue.NewBooleanValue(compared >= 0);
            }
        }
    }
}
