/*
 * Evaluates compiled expression trees against a flat array of value slots, and reports errors
 * through a shared fault reference instead of exceptions. evalFastExprInPlace walks the tree
 * recursively. Variables read their slot by index, literals return their stored value, and unary
 * and binary nodes evaluate their operands first, then pass the values to operator routines chosen
 * by numeric op code. evalFastBinaryOpInPlace matches the op code and both operand cases together,
 * so only operands of the same type are combined. Whenever a fault is recorded, the returned value
 * is the shared boolFalse, and callers must check faultRef before using the result.
 */
namespace Melronor.ArtifactScan;

using System;
using System.Globalization;
using Melronor.Ir;
using Microsoft.FSharp.Core;

public static partial class ArtifactScanSt
{
    /// <summary>
    /// Selects a case from the op code together with the runtime case of both operands. There is no
    /// implicit widening: INT with REAL, or REAL with LREAL, falls to the default type-mismatch
    /// fault. Comparisons return the shared boolTrue or boolFalse. On success faultRef is left
    /// untouched, and opLower is used only in the mismatch message.
    /// </summary>
    internal static ScalarValue evalFastBinaryOpInPlace(int opCode, string opLower, ScalarValue lv, ScalarValue rv, ref FSharpOption<ArtifactScanFault> faultRef)
    {
        switch (opCode, lv, rv)
        {
            // Both operands were already evaluated by the caller, so AND and OR do not
            // short-circuit here. A fault in the right operand is raised even when the left value
            // alone decides the result.
            case (0, ScalarValue.BooleanValue { Item: var l }, ScalarValue.BooleanValue { Item: var r }):
                return l && r ? boolTrue : boolFalse;
            case (1, ScalarValue.BooleanValue { Item: var l }, ScalarValue.BooleanValue { Item: var r }):
                return l || r ? boolTrue : boolFalse;
            // For booleans, code 2 is true exactly when the operands differ, which gives the same
            // result as code 4 for booleans.
            case (2, ScalarValue.BooleanValue { Item: var l }, ScalarValue.BooleanValue { Item: var r }):
                return l != r ? boolTrue : boolFalse;
            case (3, ScalarValue.BooleanValue { Item: var l }, ScalarValue.BooleanValue { Item: var r }):
                return l == r ? boolTrue : boolFalse;
            case (3, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
                return l == r ? boolTrue : boolFalse;
            // Floating equality is IEEE equality: NaN == NaN is false, so code 4 reports NaN !=
            // NaN as true.
            case (3, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
                return l == r ? boolTrue : boolFalse;
            case (3, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
                return l == r ? boolTrue : boolFalse;
            // Ordinal comparison is case-sensitive and does not depend on culture, so "abc" and
            // "ABC" are not equal.
            case (3, ScalarValue.StringValue { Item: var l }, ScalarValue.StringValue { Item: var r }):
                return string.Equals(l, r, StringComparison.Ordinal) ? boolTrue : boolFalse;
            case (4, ScalarValue.BooleanValue { Item: var l }, ScalarValue.BooleanValue { Item: var r }):
                return l != r ? boolTrue : boolFalse;
            case (4, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
                return l != r ? boolTrue : boolFalse;
            case (4, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
                return l != r ? boolTrue : boolFalse;
            case (4, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
                return l != r ? boolTrue : boolFalse;
            case (4, ScalarValue.StringValue { Item: var l }, ScalarValue.StringValue { Item: var r }):
                return !string.Equals(l, r, StringComparison.Ordinal) ? boolTrue : boolFalse;
            // Ordering codes 5 to 8 have no boolean or string cases, so those operand pairs end in
            // the type-mismatch fault. Any comparison with a NaN operand returns boolFalse.
            case (5, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
                return l < r ? boolTrue : boolFalse;
            case (5, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
                return l < r ? boolTrue : boolFalse;
            case (5, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
                return l < r ? boolTrue : boolFalse;
            case (6, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
                return l <= r ? boolTrue : boolFalse;
            case (6, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
                return l <= r ? boolTrue : boolFalse;
            case (6, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
                return l <= r ? boolTrue : boolFalse;
            case (7, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
                return l > r ? boolTrue : boolFalse;
            case (7, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
                return l > r ? boolTrue : boolFalse;
            case (7, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
                return l > r ? boolTrue : boolFalse;
            case (8, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
                return l >= r ? boolTrue : boolFalse;
            case (8, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
                return l >= r ? boolTrue : boolFalse;
            case (8, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
                return l >= r ? boolTrue : boolFalse;
            case (9, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
            {
                // Widening to long gives the exact sum, which can then be range-checked. For
                // example, 2147483647 + 1 = 2147483648 exceeds int.MaxValue and is reported as a
                // fault instead of wrapping to int.MinValue.
                long s = (long)l + (long)r;
                if (s > int.MaxValue || s < int.MinValue)
                {
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewIntOverflowFault(string.Create(CultureInfo.InvariantCulture, $"DINT addition overflow: {l} + {r}")));
                    // The value returned with a fault is only a placeholder; callers detect the
                    // error through faultRef.
                    return boolFalse;
                }
                int sI = (int)s;
                // Results 0 and 1 reuse the shared intZero and intOne values rather than creating
                // a new IntegerValue.
                if (sI == 0) return intZero;
                if (sI == 1) return intOne;
                return ScalarValue.NewIntegerValue(sI);
            }
            case (10, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
            {
                // For example, int.MinValue - 1 = -2147483649 in long arithmetic, which is below
                // int.MinValue and therefore faults.
                long s = (long)l - (long)r;
                if (s > int.MaxValue || s < int.MinValue)
                {
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewIntOverflowFault(string.Create(CultureInfo.InvariantCulture, $"DINT subtraction overflow: {l} - {r}")));
                    return boolFalse;
                }
                int sI = (int)s;
                if (sI == 0) return intZero;
                if (sI == 1) return intOne;
                return ScalarValue.NewIntegerValue(sI);
            }
            case (11, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
            {
                // The largest possible product, (-2^31) * (-2^31) = 2^62, still fits in a long, so
                // the range check sees the exact value.
                long s = (long)l * (long)r;
                if (s > int.MaxValue || s < int.MinValue)
                {
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewIntOverflowFault(string.Create(CultureInfo.InvariantCulture, $"DINT multiplication overflow: {l} * {r}")));
                    return boolFalse;
                }
                int sI = (int)s;
                if (sI == 0) return intZero;
                if (sI == 1) return intOne;
                return ScalarValue.NewIntegerValue(sI);
            }
            case (12, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
            {
                // Integer division by zero would throw, so the divisor is checked first and turned
                // into a fault.
                if (r == 0)
                {
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewDivByZeroFault("DINT division by zero"));
                    return boolFalse;
                }
                // int.MinValue / -1 = 2147483648 cannot be represented as an int, and the runtime
                // throws for this pair. It is therefore reported as an overflow fault.
                if (l == int.MinValue && r == -1)
                {
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewIntOverflowFault("DINT division overflow (MinValue / -1)"));
                    return boolFalse;
                }
                int s = l / r;
                if (s == 0) return intZero;
                if (s == 1) return intOne;
                return ScalarValue.NewIntegerValue(s);
            }
            case (13, ScalarValue.IntegerValue { Item: var l }, ScalarValue.IntegerValue { Item: var r }):
            {
                if (r == 0)
                {
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewDivByZeroFault("DINT modulo by zero"));
                    return boolFalse;
                }
                // The true remainder of int.MinValue % -1 is 0, but the runtime throws for this
                // pair. The known result is returned directly, without a fault.
                if (l == int.MinValue && r == -1)
                {
                    return intZero;
                }
                // The C# remainder takes the sign of the dividend: -7 % 3 = -1 and 7 % -3 = 1.
                int s = l % r;
                if (s == 0) return intZero;
                if (s == 1) return intOne;
                return ScalarValue.NewIntegerValue(s);
            }
            case (9, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
            {
                // A NaN operand passes through as a NaN value with no fault. Only a non-finite
                // result from non-NaN inputs faults. For example, float.MaxValue + float.MaxValue
                // gives +Infinity, and +Infinity + -Infinity gives NaN, and both record the fault.
                if (float.IsNaN(l) || float.IsNaN(r)) return ScalarValue.NewRealValue(float.NaN);
                float s = l + r;
                if (float.IsFinite(s)) return ScalarValue.NewRealValue(s);
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("REAL addition overflow/NaN"));
                return boolFalse;
            }
            case (10, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
            {
                // The same rules apply as for addition. For example, -float.MaxValue -
                // float.MaxValue gives -Infinity and faults.
                if (float.IsNaN(l) || float.IsNaN(r)) return ScalarValue.NewRealValue(float.NaN);
                float s = l - r;
                if (float.IsFinite(s)) return ScalarValue.NewRealValue(s);
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("REAL subtraction overflow/NaN"));
                return boolFalse;
            }
            case (11, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
            {
                if (float.IsNaN(l) || float.IsNaN(r)) return ScalarValue.NewRealValue(float.NaN);
                float s = l * r;
                if (float.IsFinite(s)) return ScalarValue.NewRealValue(s);
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("REAL multiplication overflow/NaN"));
                return boolFalse;
            }
            case (12, ScalarValue.RealValue { Item: var l }, ScalarValue.RealValue { Item: var r }):
            {
                // The zero check comes before the NaN check, so NaN / 0 faults instead of
                // returning NaN. Because -0.0f == 0.0f, a negative zero divisor also faults.
                if (r == 0.0f)
                {
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewDivByZeroFault("REAL division by zero"));
                    return boolFalse;
                }
                if (float.IsNaN(l) || float.IsNaN(r)) return ScalarValue.NewRealValue(float.NaN);
                // For example, 1e30f / 1e-30f = 1e60 is beyond the float range, becomes Infinity
                // and faults.
                float s = l / r;
                if (float.IsFinite(s)) return ScalarValue.NewRealValue(s);
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("REAL division overflow/NaN"));
                return boolFalse;
            }
            case (9, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
            {
                // LREAL arithmetic follows the REAL rules using double, so it overflows only
                // beyond the double range. For example, 1e300 * 1e300 faults.
                if (double.IsNaN(l) || double.IsNaN(r)) return ScalarValue.NewLRealValue(double.NaN);
                double s = l + r;
                if (double.IsFinite(s)) return ScalarValue.NewLRealValue(s);
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("LREAL addition overflow/NaN"));
                return boolFalse;
            }
            case (10, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
            {
                if (double.IsNaN(l) || double.IsNaN(r)) return ScalarValue.NewLRealValue(double.NaN);
                double s = l - r;
                if (double.IsFinite(s)) return ScalarValue.NewLRealValue(s);
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("LREAL subtraction overflow/NaN"));
                return boolFalse;
            }
            case (11, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
            {
                if (double.IsNaN(l) || double.IsNaN(r)) return ScalarValue.NewLRealValue(double.NaN);
                double s = l * r;
                if (double.IsFinite(s)) return ScalarValue.NewLRealValue(s);
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("LREAL multiplication overflow/NaN"));
                return boolFalse;
            }
            case (12, ScalarValue.LRealValue { Item: var l }, ScalarValue.LRealValue { Item: var r }):
            {
                // As with REAL, a zero divisor (including -0.0) is checked before NaN, so NaN /
                // 0.0 faults.
                if (r == 0.0)
                {
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewDivByZeroFault("LREAL division by zero"));
                    return boolFalse;
                }
                if (double.IsNaN(l) || double.IsNaN(r)) return ScalarValue.NewLRealValue(double.NaN);
                double s = l / r;
                if (double.IsFinite(s)) return ScalarValue.NewLRealValue(s);
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("LREAL division overflow/NaN"));
                return boolFalse;
            }
            // This catches unknown op codes and every unlisted pair of operand cases, such as
            // IntegerValue with RealValue, or BooleanValue with code 9.
            default:
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewTypeMismatchFault("Type mismatch in binary op: " + opLower));
                return boolFalse;
        }
    }

    /// <summary>
    /// Recursion depth equals the tree depth. Operands are evaluated left before right, and
    /// evaluation stops at the first fault. The checks treat any non-null faultRef as a fault (None
    /// is null for F# options), so a fault already set on entry makes every composite node return
    /// boolFalse.
    /// </summary>
    internal static ScalarValue evalFastExprInPlace(ScalarValue[] slots, ref FSharpOption<ArtifactScanFault> faultRef, FastExpr expr)
    {
        switch (expr)
        {
            case FastExpr.FVar variable:
            {
                // A negative slot marks a name that was not resolved to a slot. A non-negative
                // slot is read directly, so slots must be long enough for every index in the tree.
                if (variable._slot >= 0) return slots[variable._slot];
                faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewMissingSymbolFault("Undefined ST variable: " + variable._name));
                return boolFalse;
            }
            case FastExpr.FUnary unary:
            {
                ScalarValue evaluated = evalFastExprInPlace(slots, ref faultRef, unary._inner);
                // The operator is skipped once the operand has faulted, so the first fault message
                // is kept rather than overwritten.
                if (faultRef != null) return boolFalse;
                return evalFastUnaryOpInPlace(unary._opCode, unary._opLower, evaluated, ref faultRef);
            }
            case FastExpr.FBinary binary:
            {
                // The right operand is evaluated only when the left one produced no fault.
                ScalarValue lv = evalFastExprInPlace(slots, ref faultRef, binary._lhs);
                if (faultRef != null) return boolFalse;
                ScalarValue rv = evalFastExprInPlace(slots, ref faultRef, binary._rhs);
                if (faultRef != null) return boolFalse;
                return evalFastBinaryOpInPlace(binary._opCode, binary._opLower, lv, rv, ref faultRef);
            }
            default:
            {
                // Any node that is not a variable, unary or binary node is cast to LiteralExpr. A
                // different FastExpr subclass would throw InvalidCastException here.
                var literal = (FastExpr.LiteralExpr)expr;
                return literal.item;
            }
        }
    }
}
