/*
 * Converts between the IR's ScalarValue cases and System.Text.Json nodes, and splits a command
 * string into a program name and its argument list. The two converters are independent.
 * splitCommandLine trims and rejects blank input before handing the text to TokenizeCommandLine,
 * which does the actual splitting. Absent results are returned as null, which F# reads as None.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

/// <summary>
/// JSON value converters and command-line splitting.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class ArtifactScanExternalIec
{
    /// <summary>
    /// Builds a JSON object from an F# list of name and node pairs, keeping list order. A repeated
    /// name overwrites the earlier value, so the last pair wins.
    /// </summary>
    internal static JsonObject @record(FSharpList<Tuple<string, JsonNode>> fields)
    {
        var obj = new JsonObject();
        FSharpList<Tuple<string, JsonNode>> fsharpList = fields;
        // The loop runs while the current cell has a tail, so it stops at the empty list without
        // reading its head.
        for (FSharpList<Tuple<string, JsonNode>> tailOrNull = fsharpList.TailOrNull; tailOrNull != null; tailOrNull = fsharpList.TailOrNull)
        {
            Tuple<string, JsonNode> headOrDefault = fsharpList.HeadOrDefault;
            obj[headOrDefault.Item1] = headOrDefault.Item2;
            fsharpList = tailOrNull;
        }
        return obj;
    }

    /// <summary>
    /// Maps each supported ScalarValue case to a JSON value node; any other tag yields null rather
    /// than throwing.
    /// </summary>
    public static JsonNode scalarToJsonNode(ScalarValue sv)
    {
        switch (sv.Tag)
        {
            case ScalarValue.Tags.BooleanValue:
            {
                ScalarValue.BooleanValue booleanValue = (ScalarValue.BooleanValue)(object)sv;
                return JsonSerializer.SerializeToNode(booleanValue.Item, (JsonSerializerOptions)null);
            }
            case ScalarValue.Tags.IntegerValue:
            {
                ScalarValue.IntegerValue integerValue = (ScalarValue.IntegerValue)(object)sv;
                return JsonSerializer.SerializeToNode(integerValue.Item, (JsonSerializerOptions)null);
            }
            case ScalarValue.Tags.RealValue:
            {
                ScalarValue.RealValue realValue = (ScalarValue.RealValue)(object)sv;
                float item = realValue.Item;
                // RealValue is widened to double before serializing, so the node shows the
                // double's digits: 0.1f becomes 0.10000000149011612.
                return JsonSerializer.SerializeToNode((double)item, (JsonSerializerOptions)null);
            }
            case ScalarValue.Tags.LRealValue:
            {
                ScalarValue.LRealValue lRealValue = (ScalarValue.LRealValue)(object)sv;
                return JsonSerializer.SerializeToNode(lRealValue.Item, (JsonSerializerOptions)null);
            }
            case ScalarValue.Tags.StringValue:
            {
                ScalarValue.StringValue stringValue = (ScalarValue.StringValue)(object)sv;
                return JsonSerializer.SerializeToNode(stringValue.Item, (JsonSerializerOptions)null);
            }
            default:
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Reverses scalarToJsonNode, returning None for null, objects, arrays, or values of no tried
    /// type.
    /// </summary>
    public static FSharpOption<ScalarValue> jsonNodeToScalar(JsonNode n)
    {
        if (n == null)
        {
            return null;
        }
        if (n is JsonValue value)
        {
            bool boolValue;
            // The order of tries decides the case: bool first, then int, so 7 becomes IntegerValue
            // rather than a real.
            if (value.TryGetValue<bool>(out boolValue))
            {
                return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(boolValue));
            }
            int intValue;
            if (value.TryGetValue<int>(out intValue))
            {
                return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(intValue));
            }
            double doubleValue;
            // A number that does not fit in int, such as 2.5 or 3000000000, lands here; it becomes
            // RealValue when a float holds it exactly and LRealValue otherwise, so no precision is lost.
            if (value.TryGetValue<double>(out doubleValue))
            {
                if ((double)(float)doubleValue == doubleValue)
                {
                    return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue((float)doubleValue));
                }
                return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue(doubleValue));
            }
            string stringValue;
            if (value.TryGetValue<string>(out stringValue))
            {
                return FSharpOption<ScalarValue>.Some(ScalarValue.NewStringValue(stringValue));
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// Splits on unquoted whitespace, and double quotes only toggle quoting and are dropped. For
    /// run "a b" c the result is ("run", ["a b"; "c"]). Text on both sides of a quote joins into
    /// one token, so x"y z" gives the single token xy z. An unmatched quote keeps the rest of the
    /// line in one token.
    /// </summary>
    internal static FSharpOption<Tuple<string, FSharpList<string>>> TokenizeCommandLine(string trimmed, Unit unitVar)
    {
        List<string> tokens = new List<string>();
        StringBuilder current = new StringBuilder();
        bool inQuotes = false;
        int num = trimmed.Length - 1;
        for (int i = 0; i <= num; i++)
        {
            char c = trimmed[i];
            if (c == '"')
            {
                inQuotes = !inQuotes;
                continue;
            }
            if (char.IsWhiteSpace(c) && !inQuotes)
            {
                // Empty tokens are never emitted, so a bare "" or repeated spaces add nothing.
                if (current.Length > 0)
                {
                    tokens.Add(current.ToString());
                    current.Clear();
                }
                continue;
            }
            current.Append(c);
        }
        if (current.Length > 0)
        {
            tokens.Add(current.ToString());
        }
        if (tokens.Count == 0)
        {
            return null;
        }
        // The first token is the command and the rest become the F# argument list.
        return FSharpOption<Tuple<string, FSharpList<string>>>.Some(new Tuple<string, FSharpList<string>>(tokens[0], SeqModule.ToList(SeqModule.Skip(1, tokens))));
    }

    public static FSharpOption<Tuple<string, FSharpList<string>>> splitCommandLine(string cmd)
    {
        string text = cmd.Trim();
        // A command that is only whitespace yields None before tokenizing.
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        return TokenizeCommandLine(text, null);
    }
}
