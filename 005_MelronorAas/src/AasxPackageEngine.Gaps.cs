using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Rewrites every identity of the tree through rewriteIdentity: the id of shells, submodels
        /// and concept descriptions, globalAssetId, and the value of every reference key.
        /// </summary>
        internal static void RewriteJsonIdentitiesRecursive(FSharpFunc<string, string> rewriteIdentity, JsonNode node)
        {
            if (node is JsonObject o)
            {
                string modelType = GetJsonStringValue(o, "modelType");
                var identifiables = FSharpList<string>.Cons("AssetAdministrationShell", FSharpList<string>.Cons("Submodel", FSharpList<string>.Cons("ConceptDescription", FSharpList<string>.Empty)));
                if (o.ContainsKey("id") && ListContainsModelType(modelType, o, identifiables))
                {
                    RewriteJsonIdentityValue(rewriteIdentity, o, "id");
                }
                if (o.ContainsKey("globalAssetId"))
                {
                    RewriteJsonIdentityValue(rewriteIdentity, o, "globalAssetId");
                }
                if (o["keys"] is JsonArray keys)
                {
                    foreach (JsonObject k in keys.OfType<JsonObject>())
                    {
                        RewriteJsonIdentityValue(rewriteIdentity, k, "value");
                    }
                }
                foreach (KeyValuePair<string, JsonNode> kv in o.ToList())
                {
                    if (kv.Key != "keys" && kv.Value != null) RewriteJsonIdentitiesRecursive(rewriteIdentity, kv.Value);
                }
            }
            else if (node is JsonArray a)
            {
                foreach (JsonNode item in a)
                {
                    if (item != null) RewriteJsonIdentitiesRecursive(rewriteIdentity, item);
                }
            }
        }
    }
}
