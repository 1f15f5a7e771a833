/*
 * Validates and builds System.Text.Json nodes for an F#-shaped caller. Failures raised through
 * invalid throw InvalidOperationException with a fixed prefix, so text can pass them through while
 * converting other read errors. The other helpers cast nodes, compare an object's key set, read
 * non-blank strings and test list membership.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Ir;

public static class PlantIrLegacy
{
    internal static T invalid<T>(string message)
    {
        var msg = "PLANT_IR_LEGACY_INVALID: " + message;
        throw new InvalidOperationException(msg);
    }

    internal static JsonObject obj(FSharpList<Tuple<string, JsonNode>> items)
    {
        var o = new JsonObject();
        foreach (var item in items)
        {
            // Each value is deep-cloned because a JsonNode can belong to only one parent; null
            // stays null, and a repeated key keeps its last value.
            o[item.Item1] = item.Item2?.DeepClone();
        }

        return o;
    }

    internal static void exact(string label, FSharpList<string> keys, JsonObject node)
    {
        // Comparing sets ignores key order and duplicates in keys; a null node always fails.
        if (node == null || !new FSharpSet<string>(node.Select(pair => pair.Key)).Equals(new FSharpSet<string>(keys)))
        {
            invalid<Unit>(label + " fields mismatch");
        }
    }

    internal static JsonObject asObject(string label, JsonNode node) =>
        node is JsonObject obj ? obj : invalid<JsonObject>(label + " must be an object");

    internal static JsonArray asArray(string label, JsonNode node) =>
        node is JsonArray arr ? arr : invalid<JsonArray>(label + " must be an array");

    internal static string text(JsonNode node)
    {
        if (node == null)
        {
            invalid<Unit>("Missing string");
        }

        // The filter lets prefixed errors such as "Empty string" through unchanged, while other
        // InvalidOperationExceptions from GetValue become "Expected string".
        try
        {
            var value = node.GetValue<string>();
            if (string.IsNullOrWhiteSpace(value))
            {
                invalid<Unit>("Empty string");
            }

            return value;
        }
        catch (InvalidOperationException ex) when (!ex.Message.StartsWith("PLANT_IR_"))
        {
            return invalid<string>("Expected string");
        }
    }

    internal static bool chr<TItem>(string role, TItem e, FSharpList<string> xs1)
    {
        while (true)
        {
            // Each pass compares role with the head and moves to the tail; for role "b" and
            // ["a","b"], the second pass returns true.
            if (xs1.TailOrNull is null)
            {
                return false;
            }

            var list = xs1;
            var xs = list.TailOrNull;
            var head = list.HeadOrDefault;
            if (string.Equals(role, head))
            {
                return true;
            }

            TItem element = e;
            var roleArg = role;
            xs1 = xs;
            e = element;
            role = roleArg;
        }
    }
}
