// HostStateModule closures and helpers that the MCP request path (HandleMcpJsonRpc, tools/list,
// the docs catalog) calls and no file held (002-state).
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        internal sealed partial class HostStateBinding
        {
            public override string Invoke(string relPath)
            {
                return Host.resolveRepoAssetPath(relPath);
            }
        }

        /// <summary>
        /// Remote resource filter: keeps every advertised resource except the SDF schema contract.
        /// </summary>
        [Serializable]
        internal sealed class SdfUrnMismatchFilter : FSharpFunc<Tuple<string, string, string, string>, bool>
        {
            internal SdfUrnMismatchFilter()
            {
            }

            public override bool Invoke(Tuple<string, string, string, string> entry)
            {
                return !string.Equals(entry.Item1, "urn:melronor:contract:sdf", StringComparison.Ordinal);
            }

            internal static readonly SdfUrnMismatchFilter Instance = new SdfUrnMismatchFilter();
        }

        /// <summary>Matches the resource entry whose URI is exactly the requested one.</summary>
        [Serializable]
        internal sealed class UriMatchFilter : FSharpFunc<Tuple<string, string, string, string>, bool>
        {
            public string uri;

            internal UriMatchFilter(string uri)
            {
                this.uri = uri;
            }

            public override bool Invoke(Tuple<string, string, string, string> entry)
            {
                return string.Equals(entry.Item1, uri, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Text of a PLC convert/analyze response: the response JSON without the inline base64
        /// packages of its result, which stay in the structured content.
        /// </summary>
        internal static string RenderDocumentText(JsonObject hostResp, Unit unitVar)
        {
            JsonObject clone = hostResp.DeepClone().AsObject();
            JsonObject result = clone["result"].AsObject();
            bool removed = result.Remove("aasxBase64");
            removed = result.Remove("deviceBundleZipBase64") || removed;
            if (removed)
            {
                result["inlineContentInStructuredContent"] = true;
            }
            string text = clone.ToJsonString(HostSerializers.jsonOptions);
            return text.Length <= 25000000 ? text : SerializeTrimmedResponse(hostResp, null);
        }

        /// <summary>
        /// Gives every array schema under a tool's input schema an "items" schema (the one
        /// HostMcpSpecs.arrayItemsSchemaForArg names for its argument) where it has none.
        /// </summary>
        internal static void iyt(string opName, FSharpOption<string> propKeyOpt, JsonNode node)
        {
            if (node is not JsonObject o)
            {
                return;
            }
            if (o["type"] is JsonValue t && t.TryGetValue<string>(out var typeName) && typeName == "array" && !o.ContainsKey("items"))
            {
                o["items"] = HostMcpSpecs.arrayItemsSchemaForArg(opName, propKeyOpt == null ? "" : propKeyOpt.Value);
            }
            if (o["properties"] is JsonObject props)
            {
                foreach (var kv in props)
                {
                    iyt(opName, FSharpOption<string>.Some(kv.Key), kv.Value);
                }
            }
            iyt(opName, propKeyOpt, o["items"]);
            iyt(opName, propKeyOpt, o["additionalProperties"]);
        }
    }
}
