using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

internal static partial class AasJsonXml
{
    /// <summary>The container with one {itemTypeName}(language, text) per JSON entry.</summary>
    internal static FSharpOption<XElement> BuildLangStringsContainer(XNamespace ns, string containerName, string itemTypeName, JsonArray arr, Unit unitVar)
    {
        var container = new XElement(ns + containerName);
        foreach (JsonObject ls in arr.OfType<JsonObject>())
        {
            container.Add(new XElement(ns + itemTypeName,
                new XElement(ns + "language", ls["language"]?.GetValue<string>() ?? ""),
                new XElement(ns + "text", ls["text"]?.GetValue<string>() ?? "")));
        }
        return FSharpOption<XElement>.Some(container);
    }

    /// <summary>Adds one key(type, value) element per JSON key object to keysEl.</summary>
    internal static void AppendKeyElements(XNamespace ns, JsonObject refObj, XElement keysEl, Unit unitVar)
    {
        if (refObj["keys"] is not JsonArray keys) return;
        foreach (JsonObject k in keys.OfType<JsonObject>())
        {
            keysEl.Add(new XElement(ns + "key",
                new XElement(ns + "type", k["type"]?.GetValue<string>() ?? ""),
                new XElement(ns + "value", k["value"]?.GetValue<string>() ?? "")));
        }
    }

    /// <summary>
    /// The embeddedDataSpecifications container: each entry's dataSpecification reference (the
    /// IEC 61360 template when absent) and its IEC 61360 content. None for anything but a
    /// non-empty array.
    /// </summary>
    internal static FSharpOption<XElement> jsonEmbeddedDataSpecificationsToXml(XNamespace ns, JsonNode node)
    {
        if (node is not JsonArray arr || arr.Count == 0) return null;
        var container = new XElement(ns + "embeddedDataSpecifications");
        foreach (JsonObject eds in arr.OfType<JsonObject>())
        {
            var edsEl = new XElement(ns + "embeddedDataSpecification");
            edsEl.Add(eds["dataSpecification"] is JsonObject ds ? jsonReferenceToXml(ns, "dataSpecification", ds) : CreateIec61360DataSpecification(ns, null));
            var iec = new XElement(ns + "dataSpecificationIec61360");
            if (eds["dataSpecificationContent"] is JsonObject content)
            {
                foreach (string ln in new[] { "preferredName", "shortName" })
                {
                    var ls = jsonLangStringsToXml(ns, ln, ln == "preferredName" ? "langStringPreferredNameTypeIec61360" : "langStringShortNameTypeIec61360", content[ln]);
                    if (ls != null) iec.Add(ls.Value);
                }
                AppendStringValue(ns, content, iec, "unit");
                if (content["unitId"] is JsonObject unitId) iec.Add(jsonReferenceToXml(ns, "unitId", unitId));
                AppendStringValue(ns, content, iec, "sourceOfDefinition");
                AppendStringValue(ns, content, iec, "symbol");
                AppendStringValue(ns, content, iec, "dataType");
                var def = jsonLangStringsToXml(ns, "definition", "langStringDefinitionTypeIec61360", content["definition"]);
                if (def != null) iec.Add(def.Value);
                AppendStringValue(ns, content, iec, "valueFormat");
                AppendStringValue(ns, content, iec, "value");
                AppendStringValue(ns, content, iec, "levelType");
            }
            edsEl.Add(new XElement(ns + "dataSpecificationContent", iec));
            container.Add(edsEl);
        }
        return FSharpOption<XElement>.Some(container);
    }
}
