using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// <summary>
    /// The IDTA v3.0 XML side of the environment: JSON to XML for data.xml, the XML reference and
    /// data-specification readers, and the data-specification repair.
    /// </summary>
    public static partial class AasxPackageEngine
    {
        internal static readonly XNamespace AasXmlNs = "https://admin-shell.io/aas/3/0";

        /// <summary>Item element names of the IDTA XML containers that are no element lists.</summary>
        internal static string xmlItemNameFor(string containerName, string parentName)
        {
            switch (containerName)
            {
                case "assetAdministrationShells": return "assetAdministrationShell";
                case "conceptDescriptions": return "conceptDescription";
                case "submodels": return parentName == "environment" ? "submodel" : "reference";
                case "displayName": return "langStringNameType";
                case "description": return "langStringTextType";
                case "keys": return "key";
                case "qualifiers": return "qualifier";
                case "extensions": return "extension";
                case "specificAssetIds": return "specificAssetId";
                case "supplementalSemanticIds":
                case "isCaseOf":
                case "refersTo":
                case "dataSpecifications": return "reference";
                case "inputVariables":
                case "outputVariables":
                case "inoutputVariables": return "operationVariable";
                default: return null;
            }
        }

        internal static string lowerFirst(string s) => string.IsNullOrEmpty(s) ? s : char.ToLowerInvariant(s[0]) + s.Substring(1);

        /// <summary>One JSON member as its IDTA XML element (null for members XML does not carry).</summary>
        internal static XElement jsonMemberToXml(string name, JsonNode node, string parentName)
        {
            XNamespace ns = AasXmlNs;
            if (node == null || name == "modelType") return null;
            if (name == "administration") return AasJsonXml.jsonAdministrationToXml(ns, node)?.Value;
            if (name == "embeddedDataSpecifications") return AasJsonXml.jsonEmbeddedDataSpecificationsToXml(ns, node)?.Value;
            if ((name == "displayName" || name == "description") && node is JsonArray) return AasJsonXml.jsonLangStringsToXml(ns, name, xmlItemNameFor(name, parentName), node)?.Value;
            if (node is JsonObject o)
            {
                if (o.ContainsKey("keys")) return AasJsonXml.jsonReferenceToXml(ns, name, o);
                var el = new XElement(ns + name);
                foreach (var kv in o)
                {
                    XElement child = jsonMemberToXml(kv.Key, kv.Value, name);
                    if (child != null) el.Add(child);
                }
                return el;
            }
            if (node is JsonArray arr)
            {
                var container = new XElement(ns + name);
                string itemName = xmlItemNameFor(name, parentName);
                foreach (JsonNode item in arr)
                {
                    if (item is JsonObject io)
                    {
                        if (itemName == "operationVariable")
                        {
                            var ov = new XElement(ns + "operationVariable");
                            if (io["value"] is JsonObject inner) ov.Add(jsonElementToXml(inner));
                            container.Add(ov);
                        }
                        else if (itemName == "reference" || (itemName == null && io.ContainsKey("keys") && !io.ContainsKey("modelType")))
                        {
                            container.Add(AasJsonXml.jsonReferenceToXml(ns, itemName ?? "reference", io));
                        }
                        else if (itemName == "langStringTextType" || (itemName == null && io.ContainsKey("language") && io.ContainsKey("text")))
                        {
                            container.Add(new XElement(ns + (itemName ?? "langStringTextType"), new XElement(ns + "language", io["language"]?.ToString()), new XElement(ns + "text", io["text"]?.ToString())));
                        }
                        else if (itemName != null)
                        {
                            var el = new XElement(ns + itemName);
                            foreach (var kv in io)
                            {
                                XElement child = jsonMemberToXml(kv.Key, kv.Value, itemName);
                                if (child != null) el.Add(child);
                            }
                            container.Add(el);
                        }
                        else
                        {
                            container.Add(jsonElementToXml(io));
                        }
                    }
                    else if (item is JsonValue iv)
                    {
                        container.Add(new XElement(ns + "valueReferencePair", iv.ToString()));
                    }
                }
                return container;
            }
            string text = node is JsonValue v && v.TryGetValue(out bool b) ? (b ? "true" : "false") : node.ToString();
            return new XElement(ns + name, text);
        }

        /// <summary>A submodel element (or identifiable) as the XML element named after its modelType.</summary>
        internal static XElement jsonElementToXml(JsonObject o)
        {
            string modelType = GetJsonStringValue(o, "modelType");
            string elName = lowerFirst(string.IsNullOrEmpty(modelType) ? "submodelElement" : modelType);
            var el = new XElement(AasXmlNs + elName);
            foreach (var kv in o)
            {
                XElement child = jsonMemberToXml(kv.Key, kv.Value, elName);
                if (child != null) el.Add(child);
            }
            return el;
        }

        /// <summary>The IDTA v3.0 XML environment for a JSON environment object.</summary>
        internal static XDocument buildIdtaEnvironmentXDoc(JsonObject env)
        {
            var root = new XElement(AasXmlNs + "environment");
            foreach (string section in new[] { "assetAdministrationShells", "submodels", "conceptDescriptions" })
            {
                if (env[section] is JsonArray arr && arr.Count > 0)
                {
                    root.Add(jsonMemberToXml(section, arr, "environment"));
                }
            }
            return new XDocument(new XDeclaration("1.0", "utf-8", null), root);
        }

        internal static byte[] serializeXDocWith(XDocument doc, bool indent)
        {
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = indent, NewLineChars = "\n", NewLineHandling = NewLineHandling.Replace };
            using var ms = new MemoryStream();
            using (var w = XmlWriter.Create(ms, settings))
            {
                doc.Save(w);
            }
            return ms.ToArray();
        }

        /// <summary>Indented UTF-8 (no BOM) XML with LF line ends.</summary>
        internal static byte[] serializeXDocLf(XDocument doc) => serializeXDocWith(doc, true);

        /// <summary>Unindented UTF-8 (no BOM) XML.</summary>
        internal static byte[] serializeCompactXDocLf(XDocument doc) => serializeXDocWith(doc, false);

        /// <summary>An XML reference as its IDTA JSON form (type, referredSemanticId, keys).</summary>
        internal static JsonObject xmlReferenceToJson(XElement refEl)
        {
            var o = new JsonObject();
            FSharpOption<string> type = xChildVal(refEl, "type");
            o["type"] = type != null ? type.Value : "ExternalReference";
            FSharpOption<XElement> rsid = xChild(refEl, "referredSemanticId");
            if (rsid != null) o["referredSemanticId"] = xmlReferenceToJson(rsid.Value);
            var keys = new JsonArray();
            FSharpOption<XElement> keysEl = xChild(refEl, "keys");
            if (keysEl != null)
            {
                foreach (XElement k in keysEl.Value.Elements().Where(e => e.Name.LocalName == "key"))
                {
                    FSharpOption<string> kt = xChildVal(k, "type");
                    FSharpOption<string> kv = xChildVal(k, "value");
                    keys.Add(new JsonObject { ["type"] = kt != null ? kt.Value : "", ["value"] = kv != null ? kv.Value : "" });
                }
            }
            o["keys"] = keys;
            return o;
        }

        /// <summary>
        /// The embeddedDataSpecifications of an XML element as JSON; IEC 61360 language-string
        /// members become language arrays, other members strings. None without the container.
        /// </summary>
        internal static FSharpOption<JsonArray> xmlEmbeddedDataSpecificationsToJson(XElement parent)
        {
            FSharpOption<XElement> container = xChild(parent, "embeddedDataSpecifications");
            if (container == null) return null;
            var arr = new JsonArray();
            foreach (XElement eds in container.Value.Elements().Where(e => e.Name.LocalName == "embeddedDataSpecification"))
            {
                var o = new JsonObject();
                FSharpOption<XElement> ds = xChild(eds, "dataSpecification");
                if (ds != null) o["dataSpecification"] = xmlReferenceToJson(ds.Value);
                FSharpOption<XElement> content = xChild(eds, "dataSpecificationContent");
                XElement iec = content?.Value.Elements().FirstOrDefault();
                if (iec != null)
                {
                    var c = new JsonObject { ["modelType"] = "DataSpecificationIec61360" };
                    foreach (XElement m in iec.Elements())
                    {
                        var langItems = m.Elements().Where(e => xChild(e, "language") != null).ToList();
                        if (langItems.Count > 0)
                        {
                            var ls = new JsonArray();
                            foreach (XElement li in langItems)
                            {
                                ls.Add(new JsonObject { ["language"] = xChildVal(li, "language").Value, ["text"] = xChildVal(li, "text")?.Value ?? "" });
                            }
                            c[m.Name.LocalName] = ls;
                        }
                        else if (m.Name.LocalName == "unitId" || m.Name.LocalName == "valueId")
                        {
                            c[m.Name.LocalName] = xmlReferenceToJson(m);
                        }
                        else if (!m.HasElements)
                        {
                            c[m.Name.LocalName] = m.Value;
                        }
                    }
                    o["dataSpecificationContent"] = c;
                }
                arr.Add(o);
            }
            return FSharpOption<JsonArray>.Some(arr);
        }

        /// <summary>
        /// Gives every embeddedDataSpecification that lacks its dataSpecification reference the IEC
        /// 61360 template reference. Text that does not parse as XML comes back unchanged.
        /// </summary>
        internal static string FixMissingDataSpecificationsCore(string xmlText, Unit unitVar)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(xmlText, LoadOptions.PreserveWhitespace);
            }
            catch (XmlException)
            {
                return xmlText;
            }
            bool changed = false;
            foreach (XElement eds in doc.Descendants().Where(e => e.Name.LocalName == "embeddedDataSpecification").ToList())
            {
                if (!eds.Elements().Any(e => e.Name.LocalName == "dataSpecification"))
                {
                    eds.AddFirst(AasJsonXml.CreateIec61360DataSpecification(eds.Name.Namespace, null));
                    changed = true;
                }
            }
            if (!changed) return xmlText;
            return (doc.Declaration != null ? doc.Declaration + "\n" : "") + doc.Root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
