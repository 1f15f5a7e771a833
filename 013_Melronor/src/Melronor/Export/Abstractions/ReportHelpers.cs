/*
 * Reads and checks option values from a JsonObject, and renders report content as HTML, markdown,
 * CSV and XML text. The typed getters wrap EngineeringCommon readers and turn their parse failures
 * into ArgumentException named after the offending key. bounded chains getReal, finite and an
 * inclusive range check. metadata, sourcePanel and sourceMarkdown all read the same three
 * provenance keys (sourceHash, sourceSha, buildCommit), each with an empty-string fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using AddressParsing;
using Melronor.Ir;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.Abstractions;

public static partial class ReportHelpers
{
    public static CultureInfo inv => CpmComparers.InvariantCulture;
    /// <summary>
    /// Keeps at most three decimals and drops trailing zeros, so 2.50 becomes "2.5", 3.0 becomes
    /// "3" and 1.23456 becomes "1.235".
    /// </summary>
    public static string fmt(double value) => value.ToString("0.###", inv);
    public static JsonNode strings(IEnumerable<string> values) => EngineeringCommon.array(values.Select(value => (JsonNode)JsonValue.Create(value)!));

    /// <summary>
    /// Walks the F# list node by node, where a null TailOrNull marks the empty list, and compares
    /// key with each head using ordinal string.Equals. For example, "a" in ["b"; "a"] skips "b" and
    /// then matches on the second node.
    /// </summary>
    internal static bool ListContains<T>(string key, T e, FSharpList<string> xs1)
    {
        while (true) {
            if (xs1.TailOrNull is null) {
                return false;
            } else {
                var source = xs1;
                var tail = source.TailOrNull;
                var head = source.HeadOrDefault;
                if (string.Equals(key, head)) {
                    return true;
                } else {
                    xs1 = tail;
                }
            }
        }
    }

    public static void allowedKeys(JsonObject options, FSharpList<string> allowed)
    {
        // The option keys missing from allowed are gathered into an F# list, and an empty result
        // (null tail) is the passing case; otherwise the message names both the unknown keys and
        // the allowed set.
        var unknown = SeqModule.ToList(options.Select(kv => kv.Key).Where(key => !ListContains(key, key, allowed)));
        EngineeringCommon.require(unknown.TailOrNull is null, "options",
                            $"Unknown option(s): {string.Join(", ", unknown)}; allowed: {string.Join(", ", allowed)}");
    }
    public static FSharpList<string> commonKeys => CpmComparers.SortKeys;
    public static int getInt(JsonObject options, string key, int fallback)
    {
        // Only the listed exception types are rewrapped, with the key as parameter name; any other
        // exception from EngineeringCommon.getInt propagates unchanged.
        try {
            return EngineeringCommon.getInt(options, key, fallback);
        }
        catch (Exception e) when (e is InvalidOperationException or FormatException or OverflowException) { throw new ArgumentException($"{key} must be an integer", key); }
    }

    public static string getText(JsonObject options, string key, string fallback)
    {
        try {
            return EngineeringCommon.getText(options, key, fallback);
        }
        catch (Exception e) when (e is InvalidOperationException or FormatException) { throw new ArgumentException($"{key} must be a string", key); }
    }

    public static double getReal(JsonObject options, string key, double fallback)
    {
        try {
            return EngineeringCommon.getReal(options, key, fallback);
        }
        catch (Exception e) when (e is InvalidOperationException or FormatException or OverflowException) { throw new ArgumentException($"{key} must be a number", key); }
    }

    /// <summary>
    /// A missing or JSON null key yields a new empty array; any other non-array value is rejected.
    /// </summary>
    public static JsonArray getArray(JsonObject options, string key)
    {
        var node = options[key];
        return node is null ? new JsonArray() : node is JsonArray arr ? arr : throw new ArgumentException($"{key} must be an array", key);
    }

    /// <summary>
    /// All three provenance accessors return "" when the key is absent.
    /// </summary>
    public static string sourceHash(JsonObject options) => getText(options, "sourceHash", "");
    public static string sourceSha(JsonObject options) => getText(options, "sourceSha", "");
    public static string buildCommit(JsonObject options) => getText(options, "buildCommit", "");

    public static JsonObject getObj(JsonObject options, string key)
    {
        var node = options[key];
        // Like getArray, a missing or JSON null key gives a fresh JsonObject that is not attached
        // to options, so writes to it do not reach options.
        return node is null ? new JsonObject() : node is JsonObject obj ? obj : throw new ArgumentException($"{key} must be an object", key);
    }

    public static double finite(string key, double value)
    {
        // Rejects NaN and both infinities and returns any other value unchanged.
        EngineeringCommon.require(double.IsFinite(value), key, $"{key} must be finite");
        return value;
    }

    public static double bounded(JsonObject options, string key, double fallback, double low, double high)
    {
        // The fallback passes through the same finite and range checks as a supplied value, and
        // both bounds are inclusive. The message formats the bounds like fmt, so a high of 0.1234
        // reads as "0.123".
        var value = finite(key, getReal(options, key, fallback));
        EngineeringCommon.require(value >= low && value <= high, key, $"{key} must be between {low.ToString("0.###", inv)} and {high.ToString("0.###", inv)}");
        return value;
    }

    /// <summary>
    /// sourceShaStatus is "PROVIDED" only when sourceSha is non-empty, so a missing key and an
    /// explicit "" both give "UNAVAILABLE_NOT_INFERRED". physicalExecution and productMutation are
    /// fixed values.
    /// </summary>
    public static JsonObject metadata(ControlProjectIr ir, JsonObject options, string kind) => EngineeringCommon.CreateJsonObject(ListModule.OfArray(new[] {
        Tuple.Create("schema", (JsonNode)JsonValue.Create($"melronor.engineering.{kind}/1")!),
        Tuple.Create("project", (JsonNode)JsonValue.Create(ir.ProjectName)!),
        Tuple.Create("projectUid", (JsonNode)JsonValue.Create(ir.ProjectUid)!),
        Tuple.Create("sourceHash", (JsonNode)JsonValue.Create(getText(options, "sourceHash", ""))!),
        Tuple.Create("sourceSha", (JsonNode)JsonValue.Create(getText(options, "sourceSha", ""))!),
        Tuple.Create("buildCommit", (JsonNode)JsonValue.Create(getText(options, "buildCommit", ""))!),
        Tuple.Create("sourceShaStatus", (JsonNode)JsonValue.Create(getText(options, "sourceSha", "") == "" ? "UNAVAILABLE_NOT_INFERRED" : "PROVIDED")!),
        Tuple.Create("physicalExecution", (JsonNode)JsonValue.Create("NOT_RUN")!), Tuple.Create("productMutation", (JsonNode)JsonValue.Create(false))}));

    /// <summary>
    /// Each value is HTML-encoded before it is embedded in the paragraph.
    /// </summary>
    public static string sourcePanel(JsonObject options) =>
        $"<p class=\"meta\">sourceHash: {WebUtility.HtmlEncode(getText(options, "sourceHash", ""))} · sourceSha: {WebUtility.HtmlEncode(getText(options, "sourceSha", ""))} · buildCommit: {WebUtility.HtmlEncode(getText(options, "buildCommit", ""))}</p>";

    /// <summary>
    /// Values go inside backticks without HTML encoding. The two trailing spaces before each "\n"
    /// form markdown hard line breaks, and the block ends with a blank line.
    /// </summary>
    public static string sourceMarkdown(JsonObject options) =>
        $"sourceHash: `{getText(options, "sourceHash", "")}`  \nsourceSha: `{getText(options, "sourceSha", "")}`  \nbuildCommit: `{getText(options, "buildCommit", "")}`  \nPhysical execution: NOT_RUN\n\n";

    /// <summary>
    /// Every header and cell is HTML-encoded, and an empty rows list yields an empty tbody.
    /// </summary>
    public static string table(FSharpList<string> headers, FSharpList<FSharpList<string>> rows) =>
        $"<table><thead><tr>{string.Concat(headers.Select(s => $"<th>{WebUtility.HtmlEncode(s)}</th>"))}</tr></thead><tbody>{string.Concat(rows.Select(cells => $"<tr>{string.Concat(cells.Select(s => $"<td>{WebUtility.HtmlEncode(s)}</td>"))}</tr>"))}</tbody></table>";

    /// <summary>
    /// Null becomes "". An apostrophe is prefixed when the first character is = + - @, tab, CR or
    /// LF, or when the text starts with a space and its first non-space character is one of = + -
    /// @. For example, " =1" becomes "' =1". The result is always quoted with inner quotes doubled,
    /// so a"b becomes "a""b".
    /// </summary>
    public static string csvCell(string value) { var text = value ?? ""; var start = text.TrimStart(' '); var formula = text.Length > 0 && ("=+-@\t\r\n".Contains(text[0]) || (start.Length > 0 && "=+-@".Contains(start[0])) && text[0] == ' '); var safe = formula ? "'" + text : text; return "\"" + safe.Replace("\"", "\"\"") + "\""; }

    /// <summary>
    /// Pipes are escaped and CR/LF become spaces so each cell stays on one row; "a|b\nc" becomes
    /// "a\|b c".
    /// </summary>
    internal static string FormatMarkdownRow(FSharpList<string> cells) => "| " + string.Join(" | ", cells.Select(value => value.Replace("|", "\\|").Replace("\r", " ").Replace("\n", " "))) + " |";

    /// <summary>
    /// A markdown table: the header row, a separator row, then one row per entry.
    /// </summary>
    public static string mdTable(FSharpList<string> headers, FSharpList<FSharpList<string>> rows) =>
        string.Join("\n", new[] { FormatMarkdownRow(headers), "|" + string.Concat(headers.Select(_ => " --- |")) }.Concat(rows.Select(FormatMarkdownRow)));

    /// <summary>
    /// RFC 4180 text: every cell through csvCell, cells joined by commas and rows by CRLF, with no
    /// line break after the last row.
    /// </summary>
    public static string csv(FSharpList<FSharpList<string>> rows) =>
        string.Join("\r\n", rows.Select(cells => string.Join(",", cells.Select(csvCell))));

    /// <summary>
    /// The declaration is prepended by hand, and it says utf-8 whatever encoding the caller later
    /// uses to write the string.
    /// </summary>
    public static string xmlText(XElement root) => "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + root.ToString();
}
