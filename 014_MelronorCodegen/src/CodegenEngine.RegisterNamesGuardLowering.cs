/*
 * Turns the control project IR into PLC-facing text and checks that it can. It gathers
 * commissioning preflight advisories and rejects projects with unsupported open-loop stub paths.
 * It builds register names for Work and edge fields. It lowers guard scalar expressions into
 * Structured Text-style boolean and comparison text. LowerGuardExpression recurses over the
 * expression tree, resolves names through ResolveWorkAlias and the caller's token-register
 * function, and uses InferExecutionKind to decide how equality is written. Any construct it cannot
 * lower ends in a GuardInputUnavailableException.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class CodegenEngine
{
    /// <summary>
    /// Fails fast on the first open-loop stub advisory, in list order, and does nothing when the
    /// list is empty.
    /// </summary>
    public static void requireOpenLoopStubPathsSupported(ControlProjectIr ir)
    {
        var stubs = findUnsupportedOpenLoopStubAdvisories(ir);
        if (stubs.IsEmpty)
        {
            return;
        }
        // Only the head advisory is reported; any further stub advisories are not named in the
        // exception message.
        var h = stubs.Head;
        throw new GuardInputUnavailableException($"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: STUB_CONDITIONAL_PATH_UNSUPPORTED [{h.Target}] {h.Message}", h.Target, "");
    }

    /// <summary>
    /// Returns advisories in a fixed order: missing complementary mutexes, dropped passive token
    /// writes, unsupported PLC calls, then unsupported open-loop stubs.
    /// </summary>
    public static FSharpList<CommissioningAdvisory> findPreflightAdvisories(ControlProjectIr ir)
    {
        var mutex = CommissioningPreflight.findMissingComplementaryMutexes(ir);
        FSharpList<CommissioningAdvisory> clear;
        // If projecting for PLC codegen or scanning for dropped writes throws any exception, that
        // group becomes empty and the other three groups are still returned.
        try
        {
            var degir = projectForPlcCodegen(ir);
            var dropped = ClosedInitialGuard.findDroppedPassiveTokenWrites(ir, degir);
            // DistinctBy keeps the first dropped write for each key chosen by
            // AdvisoryTargetKeySelector before each is mapped to an advisory.
            clear = ListModule.Map(
                AdvisoryMapper.Instance,
                ListModule.DistinctBy(AdvisoryTargetKeySelector.Instance, dropped));
        }
        catch (Exception)
        {
            clear = FSharpList<CommissioningAdvisory>.Empty;
        }
        var dropped2 = clear;
        var unsupported = findUnsupportedPlcCallAdvisories(ir);
        var stubs = findUnsupportedOpenLoopStubAdvisories(ir);
        return Operators.op_Append(mutex, Operators.op_Append(dropped2, Operators.op_Append(unsupported, stubs)));
    }

    public static FSharpList<string> resolveCallTargets(ControlProjectIr ir, IrWork callerWork)
    {
        // Keeps the second tuple element of each resolved call spec and removes repeats, so each
        // target appears once in first-seen order.
        return ListModule.Distinct(ListModule.Map(
            FuncConvert.FromFunc((Tuple<IrCallSpec, string, FSharpList<int>> resolved) => resolved.Item2),
            resolveCallSpecs(ir, callerWork)));
    }

    /// <summary>
    /// The field goes through safeStId but sid is inserted as given; for example sid "S1" gives
    /// "W_S1_TF_" followed by safeStId of the field.
    /// </summary>
    internal static string stWorkTokenRegister(string sid, string field_) =>
        $"W_{sid}_TF_{safeStId(field_)}";

    internal static string stWorkOwnRegister(string sid, string field_) =>
        $"W_{sid}_OWN_{safeStId(field_)}";

    internal static string stWorkMeasRegister(string sid, string field_) =>
        $"W_{sid}_MEAS_{safeStId(field_)}";

    internal static string stWorkWriteMaskRegister(string sid, string field_) =>
        $"W_{sid}_WM_{safeStId(field_)}";

    /// <summary>
    /// The edge index is formatted with the invariant culture, so index 12 always yields
    /// "E_12_TF_..." whatever the machine locale is.
    /// </summary>
    internal static string stEdgeTokenRegister(int eidx, string field_) =>
        $"E_{eidx.ToString(CultureInfo.InvariantCulture)}_TF_{safeStId(field_)}";

    internal static string stEdgeOwnRegister(int eidx, string field_) =>
        $"E_{eidx.ToString(CultureInfo.InvariantCulture)}_OWN_{safeStId(field_)}";

    internal static string stEdgeMeasRegister(int eidx, string field_) =>
        $"E_{eidx.ToString(CultureInfo.InvariantCulture)}_MEAS_{safeStId(field_)}";

    /// <summary>
    /// Integer values use invariant digits, and any value that is neither boolean nor integer
    /// becomes "0" rather than raising an error.
    /// </summary>
    internal static string stScalarLiteral(ScalarValue value) =>
        value.IsBooleanValue ? (((ScalarValue.BooleanValue)value).Item ? "TRUE" : "FALSE") : (value.IsIntegerValue ? ((ScalarValue.IntegerValue)value).Item.ToString(CultureInfo.InvariantCulture) : "0");

    /// <summary>
    /// If inference returns the Error case (tag 1), the kind defaults to BooleanKind, so an operand
    /// that cannot be typed is lowered as boolean.
    /// </summary>
    internal static ScalarKind InferExecutionKind(ControlProjectIr ir, ScalarExpression node)
    {
        var inferred = Melronor.Ir.TypedInput.inferExecutionKind(ir.LanguageVersion, node);
        return (inferred.Tag == 1 ? ScalarKind.BooleanKind : inferred.ResultValue);
    }

    /// <summary>
    /// An alias in the guard environment wins over a Work whose Id equals the name; a plain Work
    /// match returns that Work's Id, and no match returns null (None).
    /// </summary>
    internal static FSharpOption<string> ResolveWorkAlias(ControlProjectIr ir, GuardEnvironment env, string name)
    {
        var matchValue = MapModule.TryFind(name, env.GuardWorkAliases);
        if (matchValue == null)
        {
            var matchValue2 = ListModule.TryFind(FuncConvert.FromFunc((IrWork work) => object.Equals(work.Id, name)), ir.Works);
            return (matchValue2 == null ? null : FSharpOption<string>.Some(matchValue2.Value.Id));
        }
        else
        {
            FSharpOption<string> work = matchValue;
            return FSharpOption<string>.Some(work.Value);
        }
    }

    /// <summary>
    /// Always throws; the generic return type lets callers use it where a value of type T is
    /// expected.
    /// </summary>
    internal static T ThrowUnsupportedGuard<T>(string reference, string detail) =>
        throw new GuardInputUnavailableException($"GUARD-E422_UNSUPPORTED_OR_UNMEASURED: GUARD_EXPRESSION_UNSUPPORTED [{reference}] {detail}.", reference, "");

    /// <summary>
    /// Recursive lowering; reference is used only in error messages, and tokenReg maps a token
    /// field name to its register text.
    /// </summary>
    internal static string LowerGuardExpression(ControlProjectIr ir, GuardEnvironment env, string reference, FSharpFunc<string, string> tokenReg, ScalarExpression node)
    {
        if (node.IsScalarLiteral)
        {
            var literal = ((ScalarExpression.ScalarLiteral)node).Item;
            if (literal.IsBooleanValue)
            {
                return ((ScalarValue.BooleanValue)literal).Item ? "TRUE" : "FALSE";
            }
            if (literal.IsIntegerValue)
            {
                return ((ScalarValue.IntegerValue)literal).Item.ToString(CultureInfo.InvariantCulture);
            }

            // Literals other than bool and int throw here, unlike stScalarLiteral, which falls
            // back to "0".
            return ThrowUnsupportedGuard<string>(reference, "only bool and int32 literals are lowered");
        }
        if (node.IsScalarReference)
        {
            var name = ((ScalarExpression.ScalarReference)node).Item;
            // Unbound references are always rejected; only bound references can be lowered.
            return ThrowUnsupportedGuard<string>(reference, $"{name} is unbound");
        }
        if (node.IsScalarBoundReference)
        {
            var name = ((ScalarExpression.ScalarBoundReference)node).Item1;
            // The Work and alias check runs before the token prefix check, so a Work or alias
            // named like "token.x" is treated as a Work.
            var matchValue = ResolveWorkAlias(ir, env, name);
            if (matchValue != null)
            {
                FSharpOption<string> item = matchValue;
                // A Work reference becomes a test that its phase snapshot register equals 2, for
                // example "(W_" + safeStId("Fill") + "_PHASE_SNAP = 2)".
                return $"(W_{safeStId(item.Value)}_PHASE_SNAP = 2)";
            }
            else if (name.StartsWith("token.", StringComparison.Ordinal))
            {
                // Substring(6) strips the six-character "token." prefix, so "token.ready" is
                // passed on as "ready".
                return tokenReg.Invoke(name.Substring(6));
            }
            else
            {
                return ThrowUnsupportedGuard<string>(reference, $"{name} is not a Work, observe alias or written token field");
            }
        }
        if (node.IsScalarUnary)
        {
            var unary = ((ScalarExpression.ScalarUnary)node);
            // Only the exact operator text "not" is supported; any other unary operator throws.
            if (string.Equals(unary.Item1, "not"))
            {
                var node2 = unary.Item2;
                return $"NOT ({LowerGuardExpression(ir, env, reference, tokenReg, node2)})";
            }
            else
            {
                var op = unary.Item1;
                return ThrowUnsupportedGuard<string>(reference, $"unary operator {op}");
            }
        }
        if (node.IsScalarBinary)
        {
            var binary = ((ScalarExpression.ScalarBinary)node);
            var lhs = binary.Item2;
            var op = binary.Item1;
            var rhs = binary.Item3;
            Func<ScalarExpression, string> lower = expr => LowerGuardExpression(ir, env, reference, tokenReg, expr);
            if (string.Equals(op, "and"))
            {
                // Each binary result is parenthesized so nested AND and OR keep the tree's
                // grouping in the output text.
                return $"({lower.Invoke(lhs)} AND {lower.Invoke(rhs)})";
            }
            else if (string.Equals(op, "or"))
            {
                return $"({lower.Invoke(lhs)} OR {lower.Invoke(rhs)})";
            }
            else if (string.Equals(op, "==") && object.Equals(InferExecutionKind(ir, lhs), ScalarKind.BooleanKind))
            {
                var rhs2 = rhs;
                var lhs2 = lhs;
                bool isBool;
                // Normalizes so the boolean literal sits in rhs2 and the other operand in lhs2;
                // the left side is checked first, so "true == x" becomes x compared with true.
                if (lhs.IsScalarLiteral
                    && ((ScalarExpression.ScalarLiteral)lhs).Item.IsBooleanValue)
                {
                    isBool = true;
                    rhs2 = lhs;
                    lhs2 = rhs;
                }
                else if (rhs.IsScalarLiteral
                         && ((ScalarExpression.ScalarLiteral)rhs).Item.IsBooleanValue)
                {
                    isBool = true;
                    lhs2 = lhs;
                    rhs2 = rhs;
                }
                else
                {
                    isBool = false;
                }
                if (isBool)
                {
                    bool value;
                    if (rhs2.IsScalarLiteral)
                    {
                        var flag = (ScalarValue.BooleanValue)((ScalarExpression.ScalarLiteral)rhs2).Item;
                        value = flag.Item;
                    }
                    else
                    {
                        value = false;
                    }
                    var expr = lhs2;
                    // "x == true" lowers to x, and "x == false" lowers to NOT (x), with no literal
                    // written.
                    return value
                        ? $"{lower.Invoke(expr)}"
                        : $"NOT ({lower.Invoke(expr)})";
                }
                else
                {
                    var left = lower.Invoke(lhs);
                    var right = lower.Invoke(rhs);
                    // Equality of two non-literal booleans is written out with AND, OR and NOT;
                    // each side's text appears twice, for example ((a AND b) OR (NOT (a) AND NOT
                    // (b))).
                    return $"(({left} AND {right}) OR (NOT ({left}) AND NOT ({right})))";
                }
            }
            else if (string.Equals(op, "!=") && object.Equals(InferExecutionKind(ir, lhs), ScalarKind.BooleanKind))
            {
                var rhs2 = rhs;
                var lhs2 = lhs;
                bool isBool;
                if (lhs.IsScalarLiteral
                    && ((ScalarExpression.ScalarLiteral)lhs).Item.IsBooleanValue)
                {
                    isBool = true;
                    rhs2 = lhs;
                    lhs2 = rhs;
                }
                else if (rhs.IsScalarLiteral
                         && ((ScalarExpression.ScalarLiteral)rhs).Item.IsBooleanValue)
                {
                    isBool = true;
                    lhs2 = lhs;
                    rhs2 = rhs;
                }
                else
                {
                    isBool = false;
                }
                if (isBool)
                {
                    bool value;
                    if (rhs2.IsScalarLiteral)
                    {
                        var flag = (ScalarValue.BooleanValue)((ScalarExpression.ScalarLiteral)rhs2).Item;
                        value = flag.Item;
                    }
                    else
                    {
                        value = false;
                    }
                    var expr = lhs2;
                    // The inverse of the == case: "x != true" gives NOT (x), and "x != false"
                    // gives x.
                    return value
                        ? $"NOT ({lower.Invoke(expr)})"
                        : $"{lower.Invoke(expr)}";
                }
                var left = lower.Invoke(lhs);
                var right = lower.Invoke(rhs);
                // Inequality of two non-literal booleans is written as an expanded exclusive-or,
                // for example ((a AND NOT (b)) OR (NOT (a) AND b)).
                return $"(({left} AND NOT ({right})) OR (NOT ({left}) AND {right}))";
            }
            else
            {
                // Non-boolean comparisons map == to = and != to <>, while any other operator text
                // passes through unchanged, so "x >= 3" gives "(x >= 3)".
                var left = lower.Invoke(lhs);
                var right = lower.Invoke(rhs);
                var cmp = string.Equals(op, "==")
                    ? "="
                    : ((string.Equals(op, "!=")) ? "<>"
                    : op);
                return $"({left} {cmp} {right})";
            }
        }
        else
        {
            // Any expression case not handled above raises a match failure.
            throw new MatchFailureException("D:\\AI\\DS2v6\\obj\\wt-live-autodeploy\\src\\Melronor.Codegen\\Codegen.fs", 1953, 18);
        }
    }
}
