/*
 * Turns scalar expressions from the IR into Structured Text source strings and into JSON trees,
 * maps PLC type names to and from scalar kinds, and checks global symbol addresses and names for
 * collisions. validateAddressCollisions runs four independent checks over the lowered globals and
 * returns either unit or every problem found. exprJson is recursive: it first infers the node's
 * kind through expressionKind, then builds each node with JsonObjectFromFields and ToJsonNode, and
 * uses expressionText for each node's "text" field. Unsupported types, literals and kinds go to
 * ThrowUnsupported instead of yielding a value.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen;
public static partial class PlcProgram
{
    public static FSharpResult<Unit, FSharpList<Tuple<string, string, string, string>>> validateAddressCollisions(FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir)
{
    // All address checks run on the lowered form of the IR, so they see the symbols that
    // lowerForAddressValidation produces rather than the raw ir.globals.
    var normalized = VendorUserFbIr.lowerForAddressValidation(sdfOpt, ir);
    var inv = System.Globalization.CultureInfo.InvariantCulture;
    // The three address patterns share a prefix of %, an area letter I, Q or M, and a size letter
    // X, B, W, D or L. They differ only in how many dot-separated numbers follow: three here, two
    // in byteBitRx, one in byteRx.
    var bitRx = new Regex(@"^%([IQM])([XBWDL])(\d+)\.(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
    var byteBitRx = new Regex(@"^%([IQM])([XBWDL])(\d+)\.(\d+)$", RegexOptions.CultureInvariant);
    var byteRx = new Regex(@"^%([IQM])([XBWDL])(\d+)$", RegexOptions.CultureInvariant);
    // This pattern has no size letter and requires a bit number from 0 to 7, for example %I0.3. It
    // is passed only to the type validator.
    var inputBit0Rx = new Regex(@"^%([IQM])(\d+)\.([0-7])$", RegexOptions.CultureInvariant);
    // The symbol list is computed once here and then reused by the duplicate, span and type checks
    // below.
    var symbols = ListModule.Choose(ExplicitHardwareSelector.Instance, normalized.globals);
    // Symbols are grouped by an address key, the predicate keeps some groups, and each kept group
    // may yield a report tuple through Choose.
    var duplicates = ListModule.Choose(CollisionReporter.Instance, ListModule.Filter(DuplicateAddressPredicate.Instance, ListModule.GroupBy(AddressKeySelector.Instance, symbols)));
    // The span parser gets the invariant culture and the three address regexes. Choose keeps only
    // the symbols it parses into a span.
    var spans = ListModule.Choose(new AddressSpanParser(inv, bitRx, byteBitRx, byteRx), symbols);
    // Collect flattens the results, so one span group can add zero or several messages.
    var overlaps = ListModule.Collect(CollisionMessageBuilder.Instance, ListModule.GroupBy(SpanAddressKey.Instance, spans));
    var invalidTypes = ListModule.Choose(new AddressTypeValidator(inputBit0Rx), symbols);
    // Name collisions use every global, including ones the hardware selector dropped, because this
    // check starts again from normalized.globals.
    var caseCollisions = ListModule.Map(CaseCollisionMessage.Instance, ListModule.Filter(CaseCollisionCheck.Instance, ListModule.GroupBy(NameKeySelector.Instance, ListModule.Map(GlobalSymbolName.Instance, normalized.globals))));
    // The order of reports is fixed: duplicates first, then overlaps, then type problems, then
    // name collisions.
    var invalidFinal = ListModule.Append(duplicates, ListModule.Append(overlaps, ListModule.Append(invalidTypes, caseCollisions)));
    // Ok carries null as the F# unit value. Any single report turns the whole result into Error
    // with the full list.
    return invalidFinal.IsEmpty ? FSharpResult<Unit, FSharpList<Tuple<string, string, string, string>>>.NewOk(null) : FSharpResult<Unit, FSharpList<Tuple<string, string, string, string>>>.NewError(invalidFinal);
}
    /// <summary>
    /// Null becomes a JSON null. String, bool, int and long become JsonValue directly, and every
    /// other type, including float and double, goes through JsonSerializer.SerializeToNode.
    /// </summary>
    internal static JsonNode ToJsonNode<a>(a v)
{
object? o = v;
if (o is null) { return null; }
if (o is string s)
    return JsonValue.Create(s);
if (o is bool b)
    return JsonValue.Create(b);
if (o is int i)
    return JsonValue.Create(i);
if (o is long l)
    return JsonValue.Create(l);
{
    return System.Text.Json.JsonSerializer.SerializeToNode(v);
}
}

internal static JsonObject JsonObjectFromFields(FSharpList<Tuple<string, JsonNode>> fields)
{
    var result = new JsonObject();
    // An empty F# list has a null TailOrNull, so the loop visits every cons cell and stops at the
    // terminating empty node. Later fields with a repeated name overwrite earlier ones through the
    // indexer.
    for (var cursor = fields; cursor.TailOrNull is not null; cursor = cursor.TailOrNull)
    {
        var field = cursor.HeadOrDefault;
        result[field.Item1] = field.Item2;
    }
    return result;
}

internal static JsonNode JsonArrayFrom<a>(FSharpList<a> items)
where a : JsonNode
{
    // Each item is mapped through JsonItemConverter and the results are copied into an array, so
    // the JsonArray keeps the list order.
    return new JsonArray(ListModule.ToArray(ListModule.Map<a, JsonNode>(JsonItemConverter<a>.Instance, items)));
}

internal static JsonNode StringsToJson<a>(FSharpList<a> items)
{
    // Items are first turned into JsonNode values by JsonNodeConverter and then passed on to
    // JsonArrayFrom.
    return JsonArrayFrom(ListModule.Map<a, JsonNode>(JsonNodeConverter<a>.Instance, items));
}

/// <summary>
/// The comparison is ordinal and case-sensitive, so "bool" is not accepted. INT and DINT both map
/// to IntegerKind, and any other name is sent to ThrowUnsupported.
/// </summary>
internal static ScalarKind ParseScalarKind(string _arg1)
{
    if (!string.Equals(_arg1, "BOOL"))
    {
        if (!string.Equals(_arg1, "INT"))
        {
            if (!string.Equals(_arg1, "DINT"))
            {
                if (string.Equals(_arg1, "REAL"))
                {
                    return ScalarKind.RealKind;
                }
                else
                {
                    if (string.Equals(_arg1, "LREAL"))
                    {
                        return ScalarKind.LRealKind;
                    }
                    else
                    {
                        return ThrowUnsupported<ScalarKind>("Unsupported PLC type " + _arg1);
                    }
                }
            }
            else
            {
                return ScalarKind.IntegerKind;
            }
        }
        else
        {
            return ScalarKind.IntegerKind;
        }
    }
    else
    {
        return ScalarKind.BooleanKind;
    }
}

/// <summary>
/// Only four kinds have names here, and IntegerKind always becomes "DINT". A type parsed from "INT"
/// therefore comes back as "DINT".
/// </summary>
internal static string typeName(ScalarKind _arg1)
{
    if (_arg1.IsBooleanKind)
    {
        return "BOOL";
    }
    else
    {
        if (_arg1.IsIntegerKind)
        {
            return "DINT";
        }
        else
        {
            if (_arg1.IsRealKind)
            {
                return "REAL";
            }
            else
            {
                if (_arg1.IsLRealKind)
                {
                    return "LREAL";
                }
                else
                {
                    return ThrowUnsupported<string>("STRING is outside the numeric program profile");
                }
            }
        }
    }
}

internal static string literalText(ScalarValue _arg1)
{
    ScalarValue.LRealValue n_3;
    ScalarValue.RealValue n_2;
    ScalarValue.IntegerValue n_1;
    ScalarValue.BooleanValue n;
    // Each literal kind has its own spelling: booleans as TRUE/FALSE, integers in invariant
    // culture, REAL as a bare float, and LREAL with an LREAL# prefix.
    if ((n = _arg1 as ScalarValue.BooleanValue) is not null)
    {
        var b = n.Item;
        if (b)
        {
            return "TRUE";
        }
        else
        {
            return "FALSE";
        }
    }
    else
    {
        if ((n_1 = _arg1 as ScalarValue.IntegerValue) is not null)
        {
            var value = n_1.Item;
            return value.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            // A non-finite REAL does not match here. It falls through the LREAL test and reaches
            // the unsupported-literal branch.
            if (((n_2 = _arg1 as ScalarValue.RealValue) is not null) && float.IsFinite(n_2.Item))
            {
                var f = n_2.Item;
                // The "R" format can yield an integral form such as "3". Adding ".0" makes it
                // "3.0", so the literal stays a real number. Exponent text such as "1E+20" is kept
                // as it is.
                var text = f.ToString("R", global::System.Globalization.CultureInfo.InvariantCulture);
                if ((text.Contains('.') || text.Contains('E')))
                {
                    return text;
                }
                else
                {
                    return string.Concat(text, ".0");
                }
            }
            else
            {
                if (((n_3 = _arg1 as ScalarValue.LRealValue) is not null) && double.IsFinite(n_3.Item))
                {
                    var f_1 = n_3.Item;
                    var text_1 = f_1.ToString("R", global::System.Globalization.CultureInfo.InvariantCulture);
                    // The LREAL test also accepts a lowercase 'e' before adding ".0". For example,
                    // 2.5 renders as "LREAL#2.5" and 4.0 as "LREAL#4.0".
                    var rendered = (text_1.Contains('.') || text_1.Contains('E') || text_1.Contains('e')) ? text_1 : string.Concat(text_1, ".0");
                    return string.Concat("LREAL#", rendered);
                }
                else
                {
                    return ThrowUnsupported<string>("Only finite BOOL/DINT/REAL/LREAL literals are supported");
                }
            }
        }
    }
}

public static string expressionText(ScalarExpression _arg1)
{
    ScalarExpression.ScalarUnary n_3;
    ScalarExpression.ScalarReference n_2;
    ScalarExpression.ScalarBoundReference n_1;
    ScalarExpression.ScalarLiteral n;
    if ((n = _arg1 as ScalarExpression.ScalarLiteral) is not null)
    {
        var value = n.Item;
        return literalText(value);
    }
    else
    {
        if ((n_1 = _arg1 as ScalarExpression.ScalarBoundReference) is not null)
        {
            // Only the first field of a bound reference is printed.
            var text = n_1.Item1;
            return text;
        }
        else
        {
            if ((n_2 = _arg1 as ScalarExpression.ScalarReference) is not null)
            {
                var text_1 = n_2.Item;
                return text_1;
            }
            else
            {
                if ((n_3 = _arg1 as ScalarExpression.ScalarUnary) is not null)
                {
                    var unary = n_3.Item2;
                    var unaryOp = n_3.Item1;
                    // These two operators print as function calls with no space. Other unary
                    // operators get a space, with "not" mapped to "NOT", so not b becomes "NOT
                    // (b)".
                    if (string.Equals(unaryOp, "REAL_TO_LREAL") || string.Equals(unaryOp, "ABS"))
                    {
                        return string.Concat(unaryOp, "(", expressionText(unary), ")");
                    }
                    var nativeOp = (string.Equals(unaryOp, "not")) ? "NOT" : unaryOp;
                    return string.Concat(nativeOp, " (", expressionText(unary), ")");
                }
                else
                {
                    // Every case not matched above is treated as a binary node.
                    var binary = _arg1 as ScalarExpression.ScalarBinary;
                    var leftExpression = binary.Item2;
                    var rightExpression = binary.Item3;
                    var operation = binary.Item1;
                    // The source spellings and, or, ==, != and % map to AND, OR, =, <> and MOD.
                    // Any other operator is copied unchanged.
                    var nativeOp_1 = (string.Equals(operation, "and")) ? "AND" : ((string.Equals(operation, "or")) ? "OR" : ((string.Equals(operation, "==")) ? "=" : ((string.Equals(operation, "!=")) ? "<>" : ((string.Equals(operation, "%")) ? "MOD" : operation))));
                    // Every binary node is fully parenthesised, so precedence is never needed in
                    // the output. For example, a and not b renders as "(a AND NOT (b))".
                    return string.Concat(new[] {"(", expressionText(leftExpression), " ", nativeOp_1, " ", expressionText(rightExpression), ")"});
                }
            }
        }
    }
}

/// <summary>
/// Collects referenced names from left to right and keeps duplicates. A unary node is unwrapped in
/// place by the loop rather than by recursion, and literals contribute nothing.
/// </summary>
internal static FSharpList<string> refs(ScalarExpression _arg1)
{
    while (true)
    {
        ScalarExpression.ScalarBinary n_4;
        ScalarExpression.ScalarUnary n_3;
        ScalarExpression.ScalarReference n_2;
        ScalarExpression.ScalarBoundReference n_1;
        if ((n_1 = _arg1 as ScalarExpression.ScalarBoundReference) is not null)
        {
            var text = n_1.Item1;
            return FSharpList<string>.Cons(text, FSharpList<string>.Empty);
        }
        else if ((n_2 = _arg1 as ScalarExpression.ScalarReference) is not null)
        {
            var text_1 = n_2.Item;
            return FSharpList<string>.Cons(text_1, FSharpList<string>.Empty);
        }
        else if ((n_3 = _arg1 as ScalarExpression.ScalarUnary) is not null)
        {
            _arg1 = n_3.Item2;
        }
        else if ((n_4 = _arg1 as ScalarExpression.ScalarBinary) is not null)
        {
            var left = n_4.Item2;
            var right = n_4.Item3;
            return ListModule.Append(refs(left), refs(right));
        }
        else
        {
            return FSharpList<string>.Empty;
        }
    }
}

internal static ScalarKind expressionKind(ScalarExpression e)
{
    // The fixed profile string is passed as is to kind inference. An inference error becomes a
    // message built from the error code and text.
    var _target1 = TypedInput.inferExecutionKind("ds2/v2", e);
    if (_target1.IsOk)
    {
        var kind2 = _target1.ResultValue;
        return kind2;
    }
    else
    {
        var error = _target1.ErrorValue;
        return ThrowUnsupported<ScalarKind>(string.Concat(error.Code, ": ", error.Message));
    }
}

internal static JsonNode exprJson(ScalarExpression e)
{
    // The kind is inferred before the node's shape is inspected, so an expression that cannot be
    // typed fails even if it is a bare literal or reference. Each child's kind is inferred again
    // in the recursive calls.
    var ty = typeName(expressionKind(e));
    ScalarExpression.ScalarBinary n_3;
    ScalarExpression.ScalarUnary n_2;
    ScalarExpression.ScalarReference n_1;
    ScalarExpression.ScalarBoundReference n_0;
    ScalarExpression.ScalarLiteral n;
    if ((n = e as ScalarExpression.ScalarLiteral) is not null)
    {
        var v = n.Item;
        {
            // If the literal is none of the four known value cases, value stays null and the
            // "value" field is written as a JSON null.
            JsonNode value = null;
            if (v is ScalarValue.BooleanValue b)
            {
                value = ToJsonNode(b.Item);
            }
            else
            {
                if (v is ScalarValue.IntegerValue value_1)
                {
                    value = ToJsonNode(value_1.Item);
                }
                else
                {
                    if (v is ScalarValue.RealValue value_2)
                    {
                        value = ToJsonNode(value_2.Item);
                    }
                    else
                    {
                        if (v is ScalarValue.LRealValue value_3)
                        {
                            value = ToJsonNode(value_3.Item);
                        }
                    }
                }
            }
            var valueNode = value;
            return JsonObjectFromFields(ListModule.OfArray(new[] {new Tuple<string, JsonNode>("kind", ToJsonNode("literal")), new Tuple<string, JsonNode>("dataType", ToJsonNode(ty)), new Tuple<string, JsonNode>("value", valueNode), new Tuple<string, JsonNode>("text", ToJsonNode(expressionText(e)))}));
        }
    }
    else
    {
        // Both reference forms are read into one name. For a bound reference only its first field
        // is used, matching expressionText.
        string reference = (n_1 = e as ScalarExpression.ScalarReference) is not null ? n_1.Item : (n_0 = e as ScalarExpression.ScalarBoundReference) is not null ? n_0.Item1 : default!;
        if (e is ScalarExpression.ScalarReference || e is ScalarExpression.ScalarBoundReference)
        {
            // For references, "text" is the bare name, the same string expressionText returns for
            // them.
            return JsonObjectFromFields(ListModule.OfArray(new[] {new Tuple<string, JsonNode>("kind", ToJsonNode("reference")), new Tuple<string, JsonNode>("dataType", ToJsonNode(ty)), new Tuple<string, JsonNode>("reference", ToJsonNode(reference)), new Tuple<string, JsonNode>("text", ToJsonNode(reference))}));
        }
        else
        {
            if ((n_2 = e as ScalarExpression.ScalarUnary) is not null)
            {
                var unary = n_2;
                {
                    var childEx = unary.Item2;
                    var op = unary.Item1;
                    // Unary and binary nodes list their operands under "children" in order and
                    // keep the source operator in "op". The mapped spelling appears only inside
                    // "text".
                    return JsonObjectFromFields(ListModule.OfArray(new[] {new Tuple<string, JsonNode>("kind", ToJsonNode("unary")), new Tuple<string, JsonNode>("dataType", ToJsonNode(ty)), new Tuple<string, JsonNode>("op", ToJsonNode(op)), new Tuple<string, JsonNode>("children", JsonArrayFrom(ListModule.OfArray(new[] {exprJson(childEx)}))), new Tuple<string, JsonNode>("text", ToJsonNode(expressionText(e)))}));
                }
            }
            else
            {
                if ((n_3 = e as ScalarExpression.ScalarBinary) is not null)
                {
                    var binary = n_3;
                    {
                        var right = binary.Item3;
                        var left = binary.Item2;
                        var op_1 = binary.Item1;
                        return JsonObjectFromFields(ListModule.OfArray(new[] {new Tuple<string, JsonNode>("kind", ToJsonNode("binary")), new Tuple<string, JsonNode>("dataType", ToJsonNode(ty)), new Tuple<string, JsonNode>("op", ToJsonNode(op_1)), new Tuple<string, JsonNode>("children", JsonArrayFrom(ListModule.OfArray(new[] {exprJson(left), exprJson(right)}))), new Tuple<string, JsonNode>("text", ToJsonNode(expressionText(e)))}));
                    }
                }
                else
                {
                    // An expression that matches none of the known cases yields null instead of an
                    // object.
                    return null;
                }
            }
        }
    }
}

/// <summary>
/// The ranks are OR 1, XOR 2, AND 3, comparisons 4, + and - 5, and *, /, MOD and % 6. Both
/// spellings of equality and inequality rank the same, and any unrecognised operator gets 0.
/// </summary>
internal static int OperatorPrecedence(string _arg1)
{
    if (!string.Equals(_arg1, "OR"))
    {
        if (string.Equals(_arg1, "XOR"))
        {
            return 2;
        }
        else
        {
            if (string.Equals(_arg1, "AND"))
            {
                return 3;
            }
            else
            {
                if ((((!string.Equals(_arg1, "=")) && (!string.Equals(_arg1, "==")) && (!string.Equals(_arg1, "<>"))) && (!string.Equals(_arg1, "!=")) && (!string.Equals(_arg1, "<")) && (!string.Equals(_arg1, "<=")) && (!string.Equals(_arg1, ">")) && (!string.Equals(_arg1, ">="))))
                {
                    if ((!string.Equals(_arg1, "+")) && (!string.Equals(_arg1, "-")))
                    {
                        if ((!string.Equals(_arg1, "*")) && (!string.Equals(_arg1, "/")) && (!string.Equals(_arg1, "MOD")) && (!string.Equals(_arg1, "%")))
                        {
                            return 0;
                        }
                        else
                        {
                            return 6;
                        }
                    }
                    else
                    {
                        return 5;
                    }
                }
                else
                {
                    return 4;
                }
            }
        }
    }
    else
    {
        return 1;
    }
}
}
