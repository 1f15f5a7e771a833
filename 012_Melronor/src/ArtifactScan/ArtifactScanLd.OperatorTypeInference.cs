/*
 * Infers result type names for ladder-diagram operators and standard blocks, and checks
 * connections, input pins and input values for an artifact scan. Type inference returns an F#
 * Result: Ok carries an upper-case type name, and Error carries a message. Block inference handles
 * its own cases and passes the rest to operator inference. Operator inference in turn passes
 * anything it cannot settle to ResolveOperatorResultType. The connection and input checks report
 * failures by throwing InvalidOperationException with an ARTIFACT_SCAN_ prefixed code. The port
 * and value lookups return an F# option, and None (null) means nothing was found.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanLd
{
    internal static Microsoft.FSharp.Core.FSharpResult<string, string> InferOperatorType(string tyUpper, Microsoft.FSharp.Collections.FSharpList<string> argTypes, Microsoft.FSharp.Core.Unit unitVar)
    {
        // Each branch below handles only the exact arity and types it recognises. Any other shape
        // falls through to ResolveOperatorResultType, so that call decides the outcome for unusual
        // operand lists.
        if (string.Equals(tyUpper, "XOR"))
        {
            // For example, XOR(BOOL, BOOL) gives BOOL, while XOR(INT, INT) is passed to the
            // fallback.
            if (argTypes.Length == 2 && string.Equals(argTypes.HeadOrDefault, "BOOL") && string.Equals(argTypes.TailOrNull.HeadOrDefault, "BOOL"))
                return FSharpResult<string, string>.NewOk("BOOL");
            return ResolveOperatorResultType(tyUpper, argTypes, null);
        }

        // Equality accepts any operand pair for which commonAnyType finds a shared type. A pair
        // with no shared type returns an error here instead of using the fallback.
        if (string.Equals(tyUpper, "EQ") || string.Equals(tyUpper, "NE"))
        {
            if (argTypes.Length != 2)
                return ResolveOperatorResultType(tyUpper, argTypes, null);
            string left = argTypes.HeadOrDefault;
            string right = argTypes.TailOrNull.HeadOrDefault;
            if (commonAnyType(left, right) != null)
                return FSharpResult<string, string>.NewOk("BOOL");
            return FSharpResult<string, string>.NewError($"{tyUpper} requires matching operand types, got {left} and {right}");
        }

        // Ordering comparisons need a common numeric type, which is stricter than the common type
        // used for EQ/NE. For example, with LT and a failing pair, the error reads "LT requires
        // matching numeric operand types, got BOOL and BOOL".
        if (string.Equals(tyUpper, "LT") || string.Equals(tyUpper, "LE") || string.Equals(tyUpper, "GT") || string.Equals(tyUpper, "GE"))
        {
            if (argTypes.Length != 2)
                return ResolveOperatorResultType(tyUpper, argTypes, null);
            string left = argTypes.HeadOrDefault;
            string right = argTypes.TailOrNull.HeadOrDefault;
            if (commonNumericType(left, right) != null)
                return FSharpResult<string, string>.NewOk("BOOL");
            return FSharpResult<string, string>.NewError($"{tyUpper} requires matching numeric operand types, got {left} and {right}");
        }

        // Only the single operand REAL is widened here. Any other operand list goes to the
        // fallback.
        if (string.Equals(tyUpper, "REAL_TO_LREAL"))
        {
            if (argTypes.Length == 1 && string.Equals(argTypes.HeadOrDefault, "REAL"))
                return FSharpResult<string, string>.NewOk("LREAL");
            return ResolveOperatorResultType(tyUpper, argTypes, null);
        }

        // ABS keeps its operand's type, except that ANY_INT becomes DINT. For example, ABS(REAL)
        // gives REAL and ABS(ANY_INT) gives DINT. A type outside the five listed names goes to the
        // fallback.
        if (string.Equals(tyUpper, "ABS"))
        {
            if (argTypes.Length == 1)
            {
                string operand = argTypes.HeadOrDefault;
                FSharpList<string> numericTypes = FSharpList<string>.Cons("INT", FSharpList<string>.Cons("DINT", FSharpList<string>.Cons("REAL", FSharpList<string>.Cons("LREAL", FSharpList<string>.Cons("ANY_INT", FSharpList<string>.Empty)))));
                if (ListContainsTarget<string>(operand, operand, numericTypes))
                    return FSharpResult<string, string>.NewOk(string.Equals(operand, "ANY_INT") ? "DINT" : operand);
            }
            return ResolveOperatorResultType(tyUpper, argTypes, null);
        }

        // ADD and MUL take two or more operands. With fewer than two, the fallback decides the
        // result.
        if (string.Equals(tyUpper, "ADD") || string.Equals(tyUpper, "MUL"))
        {
            if (argTypes.Length < 2)
                return ResolveOperatorResultType(tyUpper, argTypes, null);
            string first = argTypes.HeadOrDefault;
            FSharpList<string> rest = argTypes.TailOrNull;
            FSharpList<string> numericTypes = FSharpList<string>.Cons("INT", FSharpList<string>.Cons("DINT", FSharpList<string>.Cons("REAL", FSharpList<string>.Cons("LREAL", FSharpList<string>.Cons("ANY_INT", FSharpList<string>.Empty)))));
            // The seed is Some(first) only if the first type is one of the five numeric names.
            // Otherwise the seed is None, which the folder receives as null.
            FSharpOption<string> seed = ListContainsValue<string>(first, first, numericTypes) ? FSharpOption<string>.Some(first) : null;
            // CommonNumericFolder combines the running option with each remaining operand from
            // left to right. If the fold ends in None, the operands are reported as incompatible.
            FSharpOption<string> common = ListModule.Fold<string, FSharpOption<string>>(CommonNumericFolder.Instance, seed, rest);
            if (common != null)
            {
                string resultType = common.Value;
                return FSharpResult<string, string>.NewOk(string.Equals(resultType, "ANY_INT") ? "DINT" : resultType);
            }
            // The error message lists every operand type, joined with ", ", including the first.
            return FSharpResult<string, string>.NewError($"{tyUpper} requires compatible numeric operands, got {string.Join(", ", argTypes)}");
        }

        return ResolveOperatorResultType(tyUpper, argTypes, null);
    }

    internal static Microsoft.FSharp.Core.FSharpResult<string, string> inferStandardBlockType(string tyUpper, Microsoft.FSharp.Collections.FSharpList<string> argTypes)
    {
        // Each block case returns directly only for its exact expected shape. Every other case
        // goes to InferOperatorType, so an unmatched name or shape goes through operator inference
        // before reaching the final fallback.
        if (string.Equals(tyUpper, "MOVE"))
        {
            // MOVE with one operand passes that operand's type through unchanged, whatever the
            // type is.
            if (argTypes.Length == 1)
                return FSharpResult<string, string>.NewOk(argTypes.HeadOrDefault);
            return InferOperatorType(tyUpper, argTypes, null);
        }

        if (string.Equals(tyUpper, "NOT"))
        {
            if (argTypes.Length == 1 && string.Equals(argTypes.HeadOrDefault, "BOOL"))
                return FSharpResult<string, string>.NewOk("BOOL");
            return InferOperatorType(tyUpper, argTypes, null);
        }

        if (string.Equals(tyUpper, "AND"))
        {
            // AND needs at least two operands, and every one must satisfy BoolTypeMatcher.
            if (argTypes.Length >= 2 && ListModule.ForAll<string>(BoolTypeMatcher.Instance, argTypes))
                return FSharpResult<string, string>.NewOk("BOOL");
            return InferOperatorType(tyUpper, argTypes, null);
        }

        if (string.Equals(tyUpper, "OR"))
        {
            // OR has the same shape as AND but uses BoolTypeMatcherAlt. When the check fails,
            // control falls to the shared call below.
            if (argTypes.Length >= 2 && ListModule.ForAll<string>(BoolTypeMatcherAlt.Instance, argTypes))
                return FSharpResult<string, string>.NewOk("BOOL");
        }

        return InferOperatorType(tyUpper, argTypes, null);
    }

    /// <summary>
    /// Every connection in the list must refer to a localId that exists in byId. The first one that
    /// does not causes an exception naming the POU and network ordinal. An empty list passes.
    /// </summary>
    internal static void ThrowIfDanglingConnection(ParsedPouDef pou, int netOrd, IDictionary<int, LdElement> byId, string desc, Microsoft.FSharp.Collections.FSharpList<InConn> cs)
    {
        foreach (InConn x in cs)
        {
            if (!byId.ContainsKey(x.LocalIdValue))
                throw new InvalidOperationException(
                    $"ARTIFACT_SCAN_XML_INVALID: Dangling refLocalId={x.LocalIdValue} on {desc} in POU {pou.pouName} network {netOrd}");
        }
    }

    internal static Microsoft.FSharp.Core.FSharpOption<string> FirstConnectionPortType(ParsedPouDef pou, int netOrd, IDictionary<int, LdElement> byId, Dictionary<Tuple<int, string>, string> portTypes, string desc, Microsoft.FSharp.Collections.FSharpList<InConn> cs)
    {
        // All connections are validated before the lookup, so a dangling reference throws even
        // though only the first connection is used.
        ThrowIfDanglingConnection(pou, netOrd, byId, desc, cs);
        // An empty F# list has a null tail, so this check returns None when there are no
        // connections.
        if (cs.TailOrNull == null)
            return null;
        InConn first = cs.HeadOrDefault;
        // Port types are keyed by the pair (localId, parameter text). A missing entry gives None
        // instead of an error.
        if (portTypes.TryGetValue(new Tuple<int, string>(first.LocalIdValue, first.ParamText), out string portType))
            return Microsoft.FSharp.Core.FSharpOption<string>.Some(portType);
        return null;
    }

    /// <summary>
    /// The match ignores case because the name is upper-cased first. "in" matches, and so does "IN"
    /// followed by one or more characters that each pass DigitCharTest. For example, "in3" becomes
    /// "IN3", and its remainder "3" is tested. "INPUT" depends on DigitCharTest accepting "PUT".
    /// </summary>
    internal static bool IsInputPinName(string p)
    {
        string upper = p.ToUpperInvariant();
        if (string.Equals(upper, "IN"))
            return true;
        if (upper.StartsWith("IN", StringComparison.OrdinalIgnoreCase) && upper.Length > 2)
        {
            string rest = upper.Substring(2);
            return SeqModule.ForAll<char>(DigitCharTest.Instance, rest);
        }
        return false;
    }

    /// <summary>
    /// This is an ordinal, case-sensitive linear search over xs1. An empty list returns false.
    /// </summary>
    internal static bool ContainsTypeName<a>(string ty, a e, Microsoft.FSharp.Collections.FSharpList<string> xs1)
    {
        foreach (string x in xs1)
        {
            if (string.Equals(ty, x))
                return true;
        }
        return false;
    }

    internal static bool isExternalWritableInput(string name, string dir)
    {
        // The negated conjunction amounts to an OR. The result is true when dir is exactly "input"
        // (case-sensitive), or when the name matches one of the listed exact names or prefixes,
        // ignoring case. It is also true for a W_ name ending in _CMD_START or _LATCH_RESUME_TOK,
        // or an API_ name ending in _CMD_IN. For example, "w_pump_cmd_start" with dir "output"
        // gives true.
        if (!string.Equals(dir, "input") && !name.Equals("HMI_HEARTBEAT_IN", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("HMI_PB_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("HMI_JOG_REQ_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("HMI_WR_REQ_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("HMI_WR_VAL_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("HMI_WP_REQ_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("HMI_WP_VAL_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("IO_I_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("IO_IN_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("INPUT_", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("IO_V_", StringComparison.OrdinalIgnoreCase) && !name.Equals("MODE_DRIVE_PERMITS_SNAP", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("CMD_START_", StringComparison.OrdinalIgnoreCase) && !((name.StartsWith("W_", StringComparison.OrdinalIgnoreCase) && (name.EndsWith("_CMD_START", StringComparison.OrdinalIgnoreCase) || name.EndsWith("_LATCH_RESUME_TOK", StringComparison.OrdinalIgnoreCase))) || (name.StartsWith("API_", StringComparison.OrdinalIgnoreCase) && name.EndsWith("_CMD_IN", StringComparison.OrdinalIgnoreCase))))
            return false;
        return true;
    }

    internal static bool isFiniteInputValue(ScalarValue value)
    {
        switch (value)
        {
            // NaN and both infinities are rejected for REAL and LREAL. Every other kind of value
            // counts as finite.
            case ScalarValue.RealValue vF:
                return float.IsFinite(vF.Item);
            case ScalarValue.LRealValue vD:
                return double.IsFinite(vD.Item);
            default:
                return true;
        }
    }

    internal static void checkLdInputTypeMatch(string name, string dtUpper, ScalarValue v)
    {
        // Each declared type accepts only its matching ScalarValue case. Any mismatch, and any
        // declared type not listed here, reaches the throw at the end.
        string upper = dtUpper.ToUpperInvariant();
        switch (upper)
        {
            case "BOOL":
                if (v.IsBooleanValue)
                    return;
                break;
            case "INT":
                if (v is ScalarValue.IntegerValue intValue)
                {
                    int n = intValue.Item;
                    // INT also has a range check. For example, 40000 raises the out-of-range
                    // error, not the generic type error. DINT below accepts any IntegerValue.
                    if (n < -32768 || n > 32767)
                        throw new InvalidOperationException(
                            $"ARTIFACT_SCAN_INPUT_TYPE: INT input {name} value {n} out of range (-32768..32767)");
                    return;
                }
                break;
            case "DINT":
                if (v.IsIntegerValue)
                    return;
                break;
            case "REAL":
                if (v.IsRealValue)
                    return;
                break;
            case "LREAL":
                if (v.IsLRealValue)
                    return;
                break;
            case "STRING":
                if (v.IsStringValue)
                    return;
                break;
        }
        throw new InvalidOperationException($"ARTIFACT_SCAN_INPUT_TYPE: Symbol {name} expects {upper}");
    }

    /// <summary>
    /// Pins are first filtered with EnFlagFilter. Each remaining pin is then paired with a
    /// three-int key built by InputSpecParserAlt from the pin and its index after filtering. The
    /// pairs are sorted by that key, which F#'s List.sortBy does stably, and finally the key is
    /// dropped.
    /// </summary>
    internal static Microsoft.FSharp.Collections.FSharpList<Tuple<string, Microsoft.FSharp.Collections.FSharpList<InConn>>> sortFormalInputPins(Microsoft.FSharp.Collections.FSharpList<Tuple<string, Microsoft.FSharp.Collections.FSharpList<InConn>>> pins) =>
        ListModule.Map<Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>, Tuple<string, FSharpList<InConn>>>(
            SecondItemSelector.Default,
            ListModule.SortBy<Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>, Tuple<int, int, int>>(
                FirstItemSelector.Default,
                ListModule.MapIndexed<Tuple<string, FSharpList<InConn>>, Tuple<Tuple<int, int, int>, Tuple<string, FSharpList<InConn>>>>(
                    InputSpecParserAlt.Default,
                    ListModule.Filter<Tuple<string, FSharpList<InConn>>>(
                        EnFlagFilter.Default,
                        pins))));

    internal static Microsoft.FSharp.Core.FSharpOption<ScalarValue> LookupScalarValue(Dictionary<string, ScalarValue> working, Dictionary<string, ScalarValue> vars, bool isTopLevel, string name)
    {
        // On a duplicate name, vars takes precedence over working. The working dictionary is
        // consulted only when isTopLevel is false.
        if (vars.TryGetValue(name, out ScalarValue varValue))
            return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(varValue);
        if (!isTopLevel)
        {
            if (working.TryGetValue(name, out ScalarValue workingValue))
                return Microsoft.FSharp.Core.FSharpOption<ScalarValue>.Some(workingValue);
            return null;
        }
        return null;
    }

    internal static bool AnyPortHasValue(Dictionary<Tuple<int, string>, Microsoft.FSharp.Core.FSharpOption<ScalarValue>> portValues, Microsoft.FSharp.Collections.FSharpList<InConn> conns)
    {
        if (conns.TailOrNull == null)
            return false;
        // This returns true if ActiveInputPredicate, bound to portValues, accepts at least one
        // connection.
        return ListModule.Exists<InConn>(new ActiveInputPredicate(portValues), conns);
    }

    internal static Microsoft.FSharp.Core.FSharpOption<ScalarValue> FirstPortValue(Dictionary<Tuple<int, string>, Microsoft.FSharp.Core.FSharpOption<ScalarValue>> portValues, Microsoft.FSharp.Collections.FSharpList<InConn> conns)
    {
        if (conns.TailOrNull == null)
            return null;
        InConn first = conns.HeadOrDefault;
        // The stored option is returned as is. This means a port recorded with None and a port
        // that is missing both give None. Only the first connection is consulted.
        if (portValues.TryGetValue(new Tuple<int, string>(first.LocalIdValue, first.ParamText), out Microsoft.FSharp.Core.FSharpOption<ScalarValue> firstValue))
            return firstValue;
        return null;
    }
}
