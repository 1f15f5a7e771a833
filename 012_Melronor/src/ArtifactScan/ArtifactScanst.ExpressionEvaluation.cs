/*
 * Evaluates scalar expressions against a name-to-value state and orders fast expression nodes.
 * evalExpr walks a ScalarExpression tree recursively. It resolves references from the state
 * dictionary and reports each read to callbacks, along with an operand path built by ExtendPath.
 * Once a node's operands are evaluated, it hands the operator to evalUnaryOp or evalBinaryOp, and
 * evalBinaryOp in turn wraps the fast binary evaluator. Unary operators exist in two forms:
 * evalUnaryOp matches the lowercased name and returns a result, while evalFastUnaryOpInPlace
 * matches an integer code, reports faults through a ref slot and reuses cached values. Both forms
 * fault on Int32.MinValue overflow and on infinite REAL or LREAL operands, and both let NaN pass
 * through.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanSt
{
    /// <summary>
    /// Orders two FastExpr nodes by comparing their fields in sequence, so the first field that
    /// differs decides the result.
    /// </summary>
    internal static int CompareFastExprs(ArtifactScanSt.FastExpr @this, ArtifactScanSt.FastExpr obj, Unit unitVar)
    {
        // Passed into the nested CompareTo calls so that inner expressions and literal values are
        // ordered with the same generic comparer.
        IComparer comparer = LanguagePrimitives.GenericComparer;
        // Only @this's tag is switched on and obj is cast to the same case, so callers must pass
        // nodes with equal tags; a node of a different case makes the cast throw
        // InvalidCastException.
        switch (@this.Tag) {
            case 1: {
                ArtifactScanSt.FastExpr.FVar leftVar = (ArtifactScanSt.FastExpr.FVar)@this;
                ArtifactScanSt.FastExpr.FVar rightVar = (ArtifactScanSt.FastExpr.FVar)obj;
                int leftSlot = leftVar._slot;
                int rightSlot = rightVar._slot;
                // Yields -1, 0 or 1 without subtracting, so extreme slot numbers cannot overflow;
                // for example, slots 3 and 5 give 0 - 1 = -1.
                int slotOrder = ((leftSlot > rightSlot) ? 1 : 0) - ((leftSlot < rightSlot) ? 1 : 0);
                if (slotOrder != 0) {
                    return slotOrder;
                }
                // Variables in the same slot are ordered by an ordinal, culture-independent
                // comparison of their names.
                return string.CompareOrdinal(leftVar._name, rightVar._name);
            }
            case 2: {
                ArtifactScanSt.FastExpr.FUnary leftUnary = (ArtifactScanSt.FastExpr.FUnary)@this;
                ArtifactScanSt.FastExpr.FUnary rightUnary = (ArtifactScanSt.FastExpr.FUnary)obj;
                int leftCode = leftUnary._opCode;
                int rightCode = rightUnary._opCode;
                int codeOrder = ((leftCode > rightCode) ? 1 : 0) - ((leftCode < rightCode) ? 1 : 0);
                if (codeOrder != 0) {
                    return codeOrder;
                }
                // When the operator codes match, the lowercased operator text breaks the tie
                // before the operands are compared.
                int opOrder = string.CompareOrdinal(leftUnary._opLower, rightUnary._opLower);
                if (opOrder != 0) {
                    return opOrder;
                }
                ArtifactScanSt.FastExpr leftInner = leftUnary._inner;
                ArtifactScanSt.FastExpr rightInner = rightUnary._inner;
                // Recurses into the operands, so nested unary chains are compared node by node
                // down to their first difference.
                return leftInner.CompareTo((object)rightInner, comparer);
            }
            case 3: {
                // Binary nodes are compared by CompareBinary.
                return CompareBinary(@this, obj, null);
            }
            default: {
                ArtifactScanSt.FastExpr.LiteralExpr leftLit = (ArtifactScanSt.FastExpr.LiteralExpr)@this;
                ArtifactScanSt.FastExpr.LiteralExpr rightLit = (ArtifactScanSt.FastExpr.LiteralExpr)obj;
                ScalarValue leftValue = leftLit.item;
                ScalarValue rightValue = rightLit.item;
                // Literals are ordered by ScalarValue's own comparison.
                return leftValue.CompareTo((object)rightValue, comparer);
            }
        }
    }

    /// <summary>
    /// Applies a unary operator, chosen by its lowercased name, to an evaluated operand. It returns
    /// Ok with a new value, or Error with an overflow, non-finite or type-mismatch fault.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpResult<ScalarValue, ArtifactScanFault> evalUnaryOp(string opLower, ScalarValue v)
    {
        // string.Equals here is ordinal and case-sensitive, so opLower must already be lowercased;
        // evalExpr does this with ToLowerInvariant.
        if (string.Equals(opLower, "not")) {
            // NOT accepts only BooleanValue (tag 0); any other tag falls through to the
            // unsupported-operation error at the end.
            if (v.Tag == 0) {
                bool flag = ((ScalarValue.BooleanValue)v).Item;
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewBooleanValue(!flag));
            }
        }
        else if (string.Equals(opLower, "+")) {
            // Unary plus rebuilds a value of the same numeric type; booleans fall through to the
            // type-mismatch error.
            switch (v.Tag) {
                case 1:
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewIntegerValue(((ScalarValue.IntegerValue)v).Item));
                case 2:
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewRealValue(((ScalarValue.RealValue)v).Item));
                case 3:
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewLRealValue(((ScalarValue.LRealValue)v).Item));
            }
        }
        else if (string.Equals(opLower, "-")) {
            switch (v.Tag) {
                case 1: {
                    int intValue = ((ScalarValue.IntegerValue)v).Item;
                    // Negating Int32.MinValue wraps back to itself in unchecked arithmetic
                    // (-(-2147483648) gives -2147483648), so it is reported as an overflow
                    // instead.
                    if (intValue == int.MinValue) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewIntOverflowFault("Unary negation overflow on Int32.MinValue"));
                    }
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewIntegerValue(-intValue));
                }
                case 2: {
                    float realValue = ((ScalarValue.RealValue)v).Item;
                    // NaN is passed through as NaN instead of being treated as a non-finite fault.
                    if (float.IsNaN(realValue)) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewRealValue(float.NaN));
                    }
                    float negated = -realValue;
                    // The negation is finite exactly when the input is finite, so this check turns
                    // positive or negative infinity into a fault.
                    if (float.IsFinite(negated)) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewRealValue(negated));
                    }
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL unary negation"));
                }
                case 3: {
                    double lrealValue = ((ScalarValue.LRealValue)v).Item;
                    if (double.IsNaN(lrealValue)) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewLRealValue(double.NaN));
                    }
                    double negated = -lrealValue;
                    if (double.IsFinite(negated)) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewLRealValue(negated));
                    }
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite LREAL unary negation"));
                }
            }
        }
        else if (string.Equals(opLower, "real_to_lreal")) {
            // Only a REAL operand is accepted; INT or LREAL input falls through to the
            // type-mismatch error.
            if (v.Tag == 2) {
                float realValue = ((ScalarValue.RealValue)v).Item;
                if (float.IsNaN(realValue)) {
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewLRealValue(double.NaN));
                }
                if (float.IsFinite(realValue)) {
                    // Widening float to double is exact, so every finite REAL keeps its value as
                    // an LREAL.
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewLRealValue((double)realValue));
                }
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL_TO_LREAL operand"));
            }
        }
        else if (string.Equals(opLower, "abs")) {
            switch (v.Tag) {
                case 1: {
                    int intValue = ((ScalarValue.IntegerValue)v).Item;
                    // Math.Abs throws OverflowException for Int32.MinValue; this check reports
                    // that case as a fault result instead.
                    if (intValue == int.MinValue) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewIntOverflowFault("ABS overflow on Int32.MinValue"));
                    }
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewIntegerValue(System.Math.Abs(intValue)));
                }
                case 2: {
                    float realValue = ((ScalarValue.RealValue)v).Item;
                    if (float.IsNaN(realValue)) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewRealValue(float.NaN));
                    }
                    if (float.IsFinite(realValue)) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewRealValue(System.MathF.Abs(realValue)));
                    }
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL ABS operand"));
                }
                case 3: {
                    double lrealValue = ((ScalarValue.LRealValue)v).Item;
                    if (double.IsNaN(lrealValue)) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewLRealValue(double.NaN));
                    }
                    if (double.IsFinite(lrealValue)) {
                        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewLRealValue(System.Math.Abs(lrealValue)));
                    }
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewRealNonFiniteFault("Non-finite LREAL ABS operand"));
                }
            }
        }
        // Reached both by unknown operator names and by a known operator applied to an unsupported
        // tag, such as "not" on IntegerValue 5.
        return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewTypeMismatchFault($"Unsupported unary operation: {opLower}"));
    }

    /// <summary>
    /// The operand path of a child: path followed by the child index, built only when a read
    /// observer exists.
    /// </summary>
    internal static FSharpList<int> ExtendPath(FSharpOption<FSharpFunc<FSharpList<int>, FSharpFunc<string, FSharpFunc<ScalarValue, Unit>>>> onRead, FSharpList<int> path, int index)
    {
        // F# None is represented as null here, so without an observer the path is returned
        // unchanged and no list is allocated.
        if ((object)onRead == null) return path;
        // Appends the index at the end, so path [2] with index 1 becomes [2; 1]; each call copies
        // the existing path, so the cost grows with nesting depth.
        return ListModule.Append(path, FSharpList<int>.Cons(index, FSharpList<int>.Empty));
    }

    /// <summary>
    /// Applies a binary operator through the same table as the fast evaluator; a fault it raises
    /// becomes the error result.
    /// </summary>
    internal static FSharpResult<ScalarValue, ArtifactScanFault> evalBinaryOp(string opLower, ScalarValue lv, ScalarValue rv)
    {
        // Starts as None and is set only if the fast evaluator raises a fault, so its state after
        // the call decides between Error and Ok.
        FSharpOption<ArtifactScanFault> fault = null;
        ScalarValue result = evalFastBinaryOpInPlace(fastBinaryOpCode(opLower), opLower, lv, rv, ref fault);
        if ((object)fault != null) return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(fault.Value);
        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(result);
    }

    /// <summary>
    /// Recursively evaluates an expression against state, with path marking the node's position in
    /// the tree. onFirstRead receives every successfully read value, and onRead (when present) also
    /// receives the path and the variable name.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    internal static FSharpResult<ScalarValue, ArtifactScanFault> evalExpr(
        Dictionary<string, ScalarValue> state,
        FSharpFunc<ScalarValue, Unit> onFirstRead,
        FSharpOption<FSharpFunc<FSharpList<int>, FSharpFunc<string, FSharpFunc<ScalarValue, Unit>>>> onRead,
        FSharpList<int> path,
        ScalarExpression expr)
    {
        switch (expr.Tag) {
            case 1:
            case 2: {
                // Plain and bound references are both resolved only by name; any other data on a
                // bound reference plays no part here.
                string name = expr.Tag == 2
                    ? ((ScalarExpression.ScalarBoundReference)expr).Item1
                    : ((ScalarExpression.ScalarReference)expr).Item;
                ScalarValue value = null;
                if (state.TryGetValue(name, out value)) {
                    // Called on every successful lookup, including repeated reads of the same
                    // name, and never when the lookup fails.
                    onFirstRead.Invoke(value);
                    if ((object)onRead != null) {
                        FSharpFunc<FSharpList<int>, string>.InvokeFast<ScalarValue, Unit>(onRead.Value, path, name, value);
                    }
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(value);
                }
                // A name missing from state is reported as a fault instead of being given a
                // default value.
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault($"Undefined ST variable: {name}"));
            }
            case 3: {
                ScalarExpression.ScalarUnary unary = (ScalarExpression.ScalarUnary)expr;
                string opName = unary.Item1;
                ScalarExpression inner = unary.Item2;
                // The single operand of a unary node sits at child index 0 of the current path.
                FSharpResult<ScalarValue, ArtifactScanFault> res = evalExpr(state, onFirstRead, onRead, ExtendPath(onRead, path, 0), inner);
                if (res.Tag != 0) {
                    // The error is rebuilt as a result of the same type and passed up unchanged.
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(res.ErrorValue);
                }
                ScalarValue innerVal = res.ResultValue;
                // Lowercasing makes operator names case-insensitive, so "NOT" and "not" both reach
                // the "not" branch of evalUnaryOp.
                return evalUnaryOp(opName.ToLowerInvariant(), innerVal);
            }
            case 4: {
                ScalarExpression.ScalarBinary binary = (ScalarExpression.ScalarBinary)expr;
                ScalarExpression right = binary.Item3;
                string opName = binary.Item1;
                ScalarExpression left = binary.Item2;
                // Both operands are evaluated before either result is checked, so reads on the
                // right side are still reported when the left side fails; if both sides fail, the
                // left error is returned.
                FSharpResult<ScalarValue, ArtifactScanFault> leftRes = evalExpr(state, onFirstRead, onRead, ExtendPath(onRead, path, 0), left);
                FSharpResult<ScalarValue, ArtifactScanFault> rightRes = evalExpr(state, onFirstRead, onRead, ExtendPath(onRead, path, 1), right);
                if (leftRes.Tag != 0) {
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(leftRes.ErrorValue);
                }
                if (rightRes.Tag != 0) {
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(rightRes.ErrorValue);
                }
                ScalarValue rv = rightRes.ResultValue;
                ScalarValue lv = leftRes.ResultValue;
                // The operator text is lowercased here for the same reason as in the unary case.
                return evalBinaryOp(opName.ToLowerInvariant(), lv, rv);
            }
            default: {
                ScalarExpression.ScalarLiteral literal = (ScalarExpression.ScalarLiteral)expr;
                // Literals are returned as they are and trigger no read callbacks.
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(literal.Item);
            }
        }
    }

    /// <summary>
    /// Applies a unary operator by its code; codes 0 to 4 follow the same rules as evalUnaryOp's
    /// "not", "+", "-", "real_to_lreal" and "abs". On a fault it sets faultRef and returns v only
    /// as a placeholder. faultRef is never cleared on success, so the caller must start it at None
    /// and check it after each call.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static ScalarValue evalFastUnaryOpInPlace(int opCode, string opLower, ScalarValue v, ref FSharpOption<ArtifactScanFault> faultRef)
    {
        switch (opCode) {
            case 0: {
                if (v.Tag == 0) {
                    if (((ScalarValue.BooleanValue)v).Item) {
                        // Returns the shared cached booleans instead of allocating a new value.
                        return boolFalse;
                    }
                    return boolTrue;
                }
                break;
            }
            case 1: {
                if (v.Tag == 1 || v.Tag == 2 || v.Tag == 3) {
                    // Unary plus returns the same instance, whereas evalUnaryOp builds a new
                    // value.
                    return v;
                }
                break;
            }
            case 2: {
                switch (v.Tag) {
                    case 1: {
                        int intValue = ((ScalarValue.IntegerValue)v).Item;
                        if (intValue == int.MinValue) {
                            faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewIntOverflowFault("Unary negation overflow on Int32.MinValue"));
                            return v;
                        }
                        int negated = -intValue;
                        // Results of 0 and 1 reuse the cached integers; for example, v = -1
                        // negates to 1 and returns intOne.
                        if (negated == 0) {
                            return intZero;
                        }
                        if (negated == 1) {
                            return intOne;
                        }
                        return ScalarValue.NewIntegerValue(negated);
                    }
                    case 2: {
                        float realValue = ((ScalarValue.RealValue)v).Item;
                        if (float.IsNaN(realValue)) {
                            // NaN returns the input instance itself, since negation leaves it NaN.
                            return v;
                        }
                        float negated = -realValue;
                        if (float.IsFinite(negated)) {
                            return ScalarValue.NewRealValue(negated);
                        }
                        // An infinite input gives an infinite negation, which is recorded as a
                        // fault.
                        faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL unary negation"));
                        return v;
                    }
                    case 3: {
                        double lrealValue = ((ScalarValue.LRealValue)v).Item;
                        if (double.IsNaN(lrealValue)) {
                            return v;
                        }
                        double negated = -lrealValue;
                        if (double.IsFinite(negated)) {
                            return ScalarValue.NewLRealValue(negated);
                        }
                        faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("Non-finite LREAL unary negation"));
                        return v;
                    }
                }
                break;
            }
            case 3: {
                if (v.Tag == 2) {
                    float realValue = ((ScalarValue.RealValue)v).Item;
                    if (float.IsNaN(realValue)) {
                        // NaN widens to an LREAL NaN instead of faulting, matching evalUnaryOp.
                        return ScalarValue.NewLRealValue(double.NaN);
                    }
                    if (float.IsFinite(realValue)) {
                        return ScalarValue.NewLRealValue((double)realValue);
                    }
                    faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL_TO_LREAL operand"));
                    return v;
                }
                break;
            }
            case 4: {
                switch (v.Tag) {
                    case 1: {
                        int intValue = ((ScalarValue.IntegerValue)v).Item;
                        if (intValue == int.MinValue) {
                            faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewIntOverflowFault("ABS overflow on Int32.MinValue"));
                            return v;
                        }
                        int absolute = System.Math.Abs(intValue);
                        // As with negation, absolute values of 0 and 1 are served from the cache.
                        if (absolute == 0) {
                            return intZero;
                        }
                        if (absolute == 1) {
                            return intOne;
                        }
                        return ScalarValue.NewIntegerValue(absolute);
                    }
                    case 2: {
                        float realValue = ((ScalarValue.RealValue)v).Item;
                        if (float.IsNaN(realValue)) {
                            return v;
                        }
                        if (float.IsFinite(realValue)) {
                            return ScalarValue.NewRealValue(System.MathF.Abs(realValue));
                        }
                        faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("Non-finite REAL ABS operand"));
                        return v;
                    }
                    case 3: {
                        double lrealValue = ((ScalarValue.LRealValue)v).Item;
                        if (double.IsNaN(lrealValue)) {
                            return v;
                        }
                        if (double.IsFinite(lrealValue)) {
                            return ScalarValue.NewLRealValue(System.Math.Abs(lrealValue));
                        }
                        faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewRealNonFiniteFault("Non-finite LREAL ABS operand"));
                        return v;
                    }
                }
                break;
            }
        }
        // opLower is used only in this message; an unknown code, or a code applied to an
        // unsupported tag, both end here with a type-mismatch fault.
        faultRef = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewTypeMismatchFault($"Unsupported unary operation: {opLower}"));
        return v;
    }
}
