/*
 * Builds JSON io entries for a control program's IR, and defines two immutable records for
 * expression fragments and owner-scoped state slots. Entry parses one raw io line with a regex
 * supplied by the caller, while IopEntry builds the same twelve fields from an address that is
 * already declared. Both entries leave unit and safeValue null and set two fixed status strings,
 * so execution binding and driver binding stay unresolved at this stage.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

/// <summary>
/// Deterministic IR slices: io entries plus the expression and state
/// nodes of a control program.
/// </summary>
public static partial class ControlInspection
{
    // Matches `raw` against the io pattern; groups are direction, data
    // type, JSON-quoted address and the comparison/assignment tail.
    internal static FSharpOption<JsonNode> Entry<T>(Regex ioPattern, string owner, T index, string origin, string raw)
    {
        var m = ioPattern.Match(raw);

        // When the pattern does not match the line, the result is None instead of an entry or an
        // exception.
        if (!m.Success) return FSharpOption<JsonNode>.None;

        // Group 3 holds the address as a JSON string literal, so deserializing it strips the
        // quotes and unescapes the text. Text that is not valid JSON throws JsonException.
        var addr = JsonSerializer.Deserialize<String>(m.Groups[3].Value);

        // Formattable indexes are formatted with the invariant culture, so the id does not depend
        // on the current locale. For example, 1.5 stays "1.5" and does not become "1,5". A null
        // index gives an empty last segment, as in "io/owner/".
        var indexText = index is IFormattable formattable
            ? formattable.ToString(null, CultureInfo.InvariantCulture) ?? ""
            : index?.ToString() ?? "";

        return FSharpOption<JsonNode>.Some(obj(ListModule.OfArray(new Tuple<string, JsonNode?>[] {
            Tuple.Create("id", s($"io/{owner}/{indexText}")),
            Tuple.Create("ownerId", s(owner)),
            Tuple.Create("direction", s(m.Groups[1].Value)),
            Tuple.Create("dataType", s(m.Groups[2].Value)),
            Tuple.Create("address", s(addr)),
            Tuple.Create("source", s(origin)),
            Tuple.Create("raw", s(raw)),
            Tuple.Create("comparisonOrAssignment", s(m.Groups[4].Value.Trim().TrimEnd(';').Trim())),
            Tuple.Create("unit", (JsonNode?)null),
            Tuple.Create("safeValue", (JsonNode?)null),
            Tuple.Create("safeValueStatus", s("REQUIRES_EXECUTION_BINDING")),
            Tuple.Create("physicalBindingStatus", s("DECLARED_NOT_DRIVER_VERIFIED")) })));
    }

    // io entry for a declared address; it carries no raw text and no
    // comparison or assignment.
    internal static JsonNode IopEntry(string owner, FSharpOption<ScalarKind> dataType, string address, string origin)
    {
        // An F# None option is null at runtime, so a missing data type becomes a JSON null value.
        var dt = dataType != null ? s(kind(dataType.Value)) : null;

        return obj(ListModule.OfArray(new Tuple<string, JsonNode?>[] {
            Tuple.Create("id", s($"io/{owner}/iop/{address}")),
            Tuple.Create("ownerId", s(owner)),
            Tuple.Create("direction", s(address[0] == 'I' ? "input" : "output")),
            Tuple.Create("dataType", dt),
            Tuple.Create("address", s(address)),
            Tuple.Create("source", s(origin)),
            Tuple.Create("raw", (JsonNode?)null),
            Tuple.Create("comparisonOrAssignment", (JsonNode?)null),
            Tuple.Create("unit", (JsonNode?)null),
            Tuple.Create("safeValue", (JsonNode?)null),
            Tuple.Create("safeValueStatus", s("REQUIRES_EXECUTION_BINDING")),
            Tuple.Create("physicalBindingStatus", s("DECLARED_NOT_DRIVER_VERIFIED")) }));
    }

    // Expression fragment node.
    internal sealed class ExpressionNode
    {
        /// <summary>
        /// All properties are get-only and are set once in the constructor, so the node never
        /// changes after it is built.
        /// </summary>
        public string Id { get; }
        public string Op { get; }
        public string DataType { get; }
        public FSharpOption<string> Reference { get; }
        public FSharpOption<ScalarValue> Literal { get; }
        public FSharpList<string> Children { get; }

        public ExpressionNode(string id, string op, string dataType, FSharpOption<string> reference,
            FSharpOption<ScalarValue> literal, FSharpList<string> children)
        {
            Id = id;
            Op = op;
            DataType = dataType;
            Reference = reference;
            Literal = literal;
            Children = children;
        }
    }

    // State slot node — owner-scoped state declaration.
    internal sealed class StateSlot
    {
        public string Id { get; }
        public string OwnerId { get; }
        public string Name { get; }
        public string Kind { get; }
        public string DataType { get; }
        /// <summary>
        /// Initial is optional, and None means the slot declares no initial value.
        /// </summary>
        public FSharpOption<ScalarValue> Initial { get; }
        public string Writer { get; }
        public string RetentionPolicy { get; }

        public StateSlot(string id, string ownerId, string name, string kind, string dataType,
            FSharpOption<ScalarValue> initial, string writer, string retentionPolicy)
        {
            Id = id;
            OwnerId = ownerId;
            Name = name;
            Kind = kind;
            DataType = dataType;
            Initial = initial;
            Writer = writer;
            RetentionPolicy = retentionPolicy;
        }
    }
}
