using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        /// <summary>
        /// Builds one project submodel: the properties become its flat elements, and the file
        /// references bound under its idShort follow the structured elements as artifact files.
        /// </summary>
        internal static AasSubmodelDoc makeSubmodelDoc(FSharpMap<string, FSharpList<Tuple<string, string, string, string>>> fileRefsBySmBinding, string id, string idShort, FSharpOption<string> displayNameOpt, string semanticId, string summary, FSharpList<Tuple<string, string>> props, FSharpList<AasElementNode> structured)
        {
            FSharpOption<FSharpList<Tuple<string, string, string, string>>> fileRefs = MapModule.TryFind(idShort, fileRefsBySmBinding);
            FSharpList<AasElementNode> fileNodes = fileRefs != null
                ? ListModule.Map(ArtifactFileNodeMapper.Instance, fileRefs.Value)
                : FSharpList<AasElementNode>.Empty;
            return new AasSubmodelDoc(id, idShort, displayNameOpt, semanticId, summary, MapModule.OfList(props), ensureUniqueSiblings(ListModule.Append(structured, fileNodes)));
        }

        /// <summary>
        /// Collects the first key value of every semanticId below a JSON node, in document order.
        /// </summary>
        internal static void collectSemanticIdValues(JsonNode node, List<string> acc)
        {
            if (node is JsonObject o)
            {
                foreach (var kv in o)
                {
                    if (string.Equals(kv.Key, "semanticId", StringComparison.Ordinal) && kv.Value is JsonObject)
                    {
                        FSharpOption<string> v = tryExtractSemanticId(o, "semanticId");
                        if (v != null && !string.IsNullOrWhiteSpace(v.Value))
                        {
                            acc.Add(v.Value.Trim());
                        }
                    }
                    else if (kv.Value != null)
                    {
                        collectSemanticIdValues(kv.Value, acc);
                    }
                }
            }
            else if (node is JsonArray a)
            {
                foreach (var item in a)
                {
                    if (item != null)
                    {
                        collectSemanticIdValues(item, acc);
                    }
                }
            }
        }

        /// <summary>
        /// The IDTA v3.0 environment of the given shells and submodels. Every semantic id used by
        /// the submodels that names one of the product's own concepts gets a ConceptDescription,
        /// once, in order of first use.
        /// </summary>
        internal static JsonObject environmentToIdtaJsonObject(FSharpList<AasShellDoc> shells, FSharpList<AasSubmodelDoc> submodels)
        {
            var shellArr = new JsonArray();
            foreach (var sh in shells)
            {
                shellArr.Add(shellToIdtaJson(sh));
            }
            var smArr = new JsonArray();
            foreach (var sm in submodels)
            {
                smArr.Add(submodelToIdtaJson(sm));
            }
            var used = new List<string>();
            collectSemanticIdValues(smArr, used);
            var seen = new HashSet<string>(StringComparer.Ordinal);
            var cdArr = new JsonArray();
            foreach (var uri in used)
            {
                if (seen.Add(uri) && AasxSemantics.isBuiltInOrValleZoCdId(uri) && AasxSemantics.tryGetConceptSpec(uri) != null)
                {
                    cdArr.Add(buildConceptDescriptionJson(uri));
                }
            }
            var env = new JsonObject();
            env["assetAdministrationShells"] = shellArr;
            env["submodels"] = smArr;
            env["conceptDescriptions"] = cdArr;
            return env;
        }

        public static string environmentToIdtaJson(FSharpList<AasShellDoc> shells, FSharpList<AasSubmodelDoc> submodels)
        {
            return environmentToIdtaJsonObject(shells, submodels).ToJsonString(SerializerOptions);
        }

        public static byte[] environmentToIdtaJsonUtf8Bytes(FSharpList<AasShellDoc> shells, FSharpList<AasSubmodelDoc> submodels)
        {
            return utf8NoBom.GetBytes(environmentToIdtaJson(shells, submodels));
        }
    }
}
