/*
 * Converts parts of Asset Administration Shell JSON, read with System.Text.Json.Nodes, into LINQ
 * to XML elements in a namespace the caller supplies. Results that may be absent are F# options,
 * and null stands for None, so callers test for null before reading Value. jsonAdministrationToXml
 * combines the others: it nests the embedded data specifications, copies scalar strings, and turns
 * a creator object into a reference through jsonReferenceToXml. The Append helpers add children to
 * an element they are given instead of returning one.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

/// <summary>
/// JSON→XML conversion utilities for AAS langStringSet, references,
/// administration and IEC 61360 data specification content.
/// </summary>
internal static partial class AasJsonXml
{
    /// <summary>Build a {container}/{itemTypeName} XML from a JSON array of objects with language/text.</summary>
    internal static FSharpOption<XElement>? jsonLangStringsToXml(
        XNamespace ns,
        string containerName,
        string itemTypeName,
        JsonNode? arrNode)
    {
        // A non-array, a null node or an empty array gives null (None), so no empty container
        // element is produced.
        return arrNode is JsonArray arr && arr.Count > 0
            ? BuildLangStringsContainer(ns, containerName, itemTypeName, arr, null)
            : null;
    }

    /// <summary>Build &lt;elemName&gt; XML from a JSON reference (keys[] + optional type).</summary>
    internal static XElement jsonReferenceToXml(XNamespace ns, string elemName, JsonObject refObj)
    {
        // A missing key and a JSON null type both fall back to "ExternalReference".
        var typeVal = refObj.ContainsKey("type")
            ? (refObj["type"]?.GetValue<string>() ?? "ExternalReference")
            : "ExternalReference";
        var keysEl = new XElement(ns + "keys");
        // The keys element is added at the end even when there are no keys, so every reference has
        // a keys child, possibly an empty one.
        if (refObj.ContainsKey("keys") && refObj["keys"] != null)
            AppendKeyElements(ns, refObj, keysEl, null);
        // The children come out in this order: type, then an optional referredSemanticId converted
        // by recursion, then keys.
        var refEl = new XElement(ns + elemName, new XElement(ns + "type", typeVal));
        if (refObj["referredSemanticId"] is JsonObject rsId)
            refEl.Add(jsonReferenceToXml(ns, "referredSemanticId", rsId));
        refEl.Add(keysEl);
        return refEl;
    }

    /// <summary>dataSpecification reference to the IEC 61360 data specification template.</summary>
    internal static XElement CreateIec61360DataSpecification(XNamespace ns, Unit unitVar0)
    {
        // Every call builds the same reference, with one GlobalReference key that points at the
        // IEC 61360 template URL.
        return new XElement(ns + "dataSpecification",
            new XElement(ns + "type", "ExternalReference"),
            new XElement(ns + "keys",
                new XElement(ns + "key",
                    new XElement(ns + "type", "GlobalReference"),
                    new XElement(ns + "value", "https://admin-shell.io/aas/3/0/DataSpecificationIEC61360"))));
    }

    /// <summary>Add a named JSON string child to the iec container.</summary>
    internal static void AppendStringValue(XNamespace ns, JsonObject content, XElement iec, string name)
    {
        // Only a JsonValue child is copied. An absent, null, object or array property is skipped.
        // The XML element takes the JSON property name.
        if (content[name] is JsonValue jv)
            iec.Add(new XElement(ns + name, jv.GetValue<string>()));
    }

    /// <summary>Convert AAS administration JSON object to XML (embeddedDataSpecifications, version, revision, creator, templateId).</summary>
    internal static FSharpOption<XElement>? jsonAdministrationToXml(XNamespace ns, JsonNode? node)
    {
        // A null node or a non-object node gives null (None).
        if (!(node is JsonObject administration))
            return null;

        var administrationXml = new XElement(ns + "administration");

        var embeddedDataSpecsOpt = jsonEmbeddedDataSpecificationsToXml(ns, administration["embeddedDataSpecifications"]);
        if (embeddedDataSpecsOpt != null)
            administrationXml.Add(embeddedDataSpecsOpt.Value);

        // Add version and revision
        var scalars = FSharpList<string>.Cons("version", FSharpList<string>.Cons("revision", FSharpList<string>.Empty));
        // The loop stops when the tail is null. For ["version"; "revision"], t1 is first
        // ["revision"], so version is handled. Then t1 is the empty list, which is not null, so
        // revision is handled. The tail of the empty list is null, and the loop ends.
        var t1 = scalars.TailOrNull;
        while (t1 != null)
        {
            var fieldName = scalars.HeadOrDefault;
            if (administration[fieldName] is JsonValue jv)
                administrationXml.Add(new XElement(ns + fieldName, jv.GetValue<string>()));
            scalars = t1;
            t1 = scalars.TailOrNull;
        }

        if (administration["creator"] is JsonObject creator)
            administrationXml.Add(jsonReferenceToXml(ns, "creator", creator));
        if (administration["templateId"] is JsonValue tid)
            administrationXml.Add(new XElement(ns + "templateId", tid.GetValue<string>()));

        // Any object input gives Some, even when no child elements were added.
        return FSharpOption<XElement>.Some(administrationXml);
    }

    /// <summary>Add IEC 61360 valueType/min/max properties to the data specification XML from JSON content element.</summary>
    internal static void AppendValueRange(XNamespace ns, JsonObject eo, XElement el, Unit unitVar)
    {
        // Absent or null valueType defaults to "xs:string". The min and max elements appear only
        // when their values are present and not null.
        var valueType = eo.ContainsKey("valueType")
            ? (eo["valueType"]?.GetValue<string>() ?? "xs:string")
            : "xs:string";
        el.Add(new XElement(ns + "valueType", valueType));
        if (eo.ContainsKey("min") && eo["min"] != null)
            el.Add(new XElement(ns + "min", eo["min"]!.GetValue<string>()));
        if (eo.ContainsKey("max") && eo["max"] != null)
            el.Add(new XElement(ns + "max", eo["max"]!.GetValue<string>()));
    }
}
