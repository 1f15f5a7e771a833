using System;
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen;

public static partial class PlcProgram
{
    /// <summary>
    /// Estimated drawn width of a text: the sum of GetCharWidth over its characters.
    /// </summary>
    internal static double estDisplayWidth(string text)
    {
        double width = 0.0;
        foreach (char ch in text ?? "")
        {
            width += GetCharWidth(ch);
        }
        return width;
    }

    /// <summary>
    /// A wire as JSON: its source node and port, its target node and port, and its route points.
    /// </summary>
    internal static JsonObject wireJson(Wire wire)
    {
        return JsonObjectFromFields(ListModule.OfArray(new[]
        {
            new Tuple<string, JsonNode>("fromId", ToJsonNode<string>(wire.FromNode.ToString(CultureInfo.InvariantCulture))),
            new Tuple<string, JsonNode>("fromPort", ToJsonNode<string>(wire.FromPortName)),
            new Tuple<string, JsonNode>("toId", ToJsonNode<string>(wire.ToNode.ToString(CultureInfo.InvariantCulture))),
            new Tuple<string, JsonNode>("toPort", ToJsonNode<string>(wire.ToPortName)),
            new Tuple<string, JsonNode>("route", JsonArrayFrom(ListModule.Map(PointToJsonConverter.PointJsonMapper, wire.Route))),
        }));
    }
}
