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
            /// <summary>
        /// Checks the names of every SequenceControlData submodel: the system name, each flow,
        /// the works of each flow and the APIs, each unique (ignoring case) within its scope.
        /// All violations are reported together; a display name stands in for a missing name
        /// property.
        /// </summary>
        internal static FSharpResult<Unit, FSharpList<Tuple<string, string>>> validateSequenceControlDataNamingFromArray(JsonObject jEnv, Unit unitVar)
        {
            var errors = new List<Tuple<string, string>>();
            string NameOf(JsonObject o, string idShort)
            {
                JsonArray elems = GetValueArrayOrEmpty2(FSharpOption<JsonObject>.Some(o));
                FSharpOption<string> v = GetTrimmedElementValue(elems, idShort);
                if (v != null) return v.Value;
                FSharpOption<string> d = GetDisplayName(o);
                return d != null ? d.Value : GetJsonStringValue(o, "idShort");
            }
            foreach (JsonObject sm in jEnv["submodels"].AsArray().OfType<JsonObject>())
            {
                if (!AasRepoEngine.isSequenceControlSubmodelJson(sm)) continue;
                JsonArray top = sm["submodelElements"] as JsonArray ?? new JsonArray();
                FSharpOption<string> sysOpt = GetTrimmedElementValue(top, "SystemName");
                string sysName = sysOpt != null ? sysOpt.Value : GetJsonStringValue(sm, "idShort");
                ValidateNamingRules(errors, "System", "Project", null, sysName);
                var seenFlows = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (JsonObject flow in GetValueArrayOrEmpty2(FindElementByIdShort2(top, "Flows")).OfType<JsonObject>())
                {
                    string flowName = NameOf(flow, "FlowName");
                    ValidateNamingRules(errors, "Flow", sysName, FSharpOption<HashSet<string>>.Some(seenFlows), flowName);
                    var seenWorks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    JsonArray flowElems = GetValueArrayOrEmpty2(FSharpOption<JsonObject>.Some(flow));
                    foreach (JsonObject work in GetValueArrayOrEmpty2(FindElementByIdShort2(flowElems, "Works")).OfType<JsonObject>())
                    {
                        ValidateNamingRules(errors, "Work", sysName + "." + flowName, FSharpOption<HashSet<string>>.Some(seenWorks), NameOf(work, "WorkName"));
                    }
                }
                var seenApis = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (JsonObject api in GetValueArrayOrEmpty2(FindElementByIdShort2(top, "Apis")).OfType<JsonObject>())
                {
                    ValidateNamingRules(errors, "Api", sysName, FSharpOption<HashSet<string>>.Some(seenApis), NameOf(api, "ApiName"));
                }
            }
            return errors.Count == 0
                ? FSharpResult<Unit, FSharpList<Tuple<string, string>>>.NewOk(null)
                : FSharpResult<Unit, FSharpList<Tuple<string, string>>>.NewError(ListModule.OfSeq(errors));
        }
            internal static bool isOpcStructuralPath(string p) =>
            p == "[Content_Types].xml" || p == "aasx/data.json" || p == "aasx/data.xml" || p == "aasx/aasx-origin" || p.EndsWith(".rels", StringComparison.Ordinal);

        /// <summary>
        /// Writes an edited environment back into the package entries: data.json (and data.xml when
        /// the package carries one), the extra files, the manifest's spec hashes, the content
        /// types and the data.json relationships; then zips deterministically.
        /// </summary>
        internal static byte[] finalizeModifiedAasxWorkingFiles(FSharpMap<string, byte[]> files, JsonObject env, FSharpList<Tuple<string, byte[]>> extraFiles)
        {
            FSharpMap<string, byte[]> work = MapModule.Add("aasx/data.json", utf8NoBom.GetBytes(env.ToJsonString(AasType2Model.SerializerOptions)), files);
            if (MapModule.ContainsKey("aasx/data.xml", work))
            {
                work = MapModule.Add("aasx/data.xml", environmentJsonObjToIdtaXmlBytes(env), work);
            }
            foreach (Tuple<string, byte[]> f in extraFiles)
            {
                work = MapModule.Add(f.Item1.Replace('\\', '/').TrimStart('/'), f.Item2, work);
            }
            work = syncManifestSpecHashes(work);
            FSharpList<string> suppl = ListModule.OfSeq(work.Select(kv => kv.Key).Where(p => !isOpcStructuralPath(p)).OrderBy(p => p, StringComparer.Ordinal));
            work = MapModule.Add("[Content_Types].xml", utf8NoBom.GetBytes(buildOpcContentTypesXmlForEntries(FSharpList<string>.Cons("aasx/data.json", suppl))), work);
            work = MapModule.Add("aasx/_rels/data.json.rels", utf8NoBom.GetBytes(buildSpecSupplRelsXml(suppl)), work);
            var head = new[] { "[Content_Types].xml", "_rels/.rels", "aasx/aasx-origin", "aasx/_rels/aasx-origin.rels", "aasx/_rels/data.json.rels", "aasx/data.json" };
            var entries = new List<Tuple<string, byte[]>>();
            foreach (string p in head)
            {
                FSharpOption<byte[]> b = MapModule.TryFind(p, work);
                if (b != null) entries.Add(Tuple.Create(p, b.Value));
            }
            foreach (KeyValuePair<string, byte[]> kv in work.OrderBy(kv => kv.Key, StringComparer.Ordinal))
            {
                if (!head.Contains(kv.Key)) entries.Add(Tuple.Create(kv.Key, kv.Value));
            }
            return createDeterministicZip(ListModule.OfSeq(entries));
        }

        /// <summary>
        /// Puts the submodel (under its effective id) into the environment, replacing one with the
        /// same id, links it from the shell once, and writes the package with its files.
        /// </summary>
        internal static FSharpResult<byte[], Tuple<string, string>> ejm(JsonObject submodelJson, FSharpList<Tuple<string, byte[]>> supplementaryFiles, string rawSmId, FSharpMap<string, byte[]> files, JsonObject jEnv, JsonArray smsArr, JsonObject shell, string effectiveSmId, Unit unitVar)
        {
            JsonObject sm = (JsonObject)submodelJson.DeepClone();
            sm["id"] = effectiveSmId;
            for (int i = smsArr.Count - 1; i >= 0; i--)
            {
                if (smsArr[i] is JsonObject o && string.Equals(GetJsonStringValue(o, "id"), effectiveSmId, StringComparison.Ordinal))
                {
                    smsArr.RemoveAt(i);
                }
            }
            smsArr.Add(sm);
            if (shell["submodels"] is not JsonArray refs)
            {
                refs = new JsonArray();
                shell["submodels"] = refs;
            }
            bool linked = refs.OfType<JsonObject>().Any(r => r["keys"] is JsonArray ks && ks.OfType<JsonObject>().Any(k => GetJsonStringValue(k, "value") == effectiveSmId));
            if (!linked)
            {
                refs.Add(new JsonObject
                {
                    ["type"] = "ModelReference",
                    ["keys"] = new JsonArray(new JsonObject { ["type"] = "Submodel", ["value"] = effectiveSmId })
                });
            }
            return FSharpResult<byte[], Tuple<string, string>>.NewOk(finalizeModifiedAasxWorkingFiles(files, jEnv, supplementaryFiles));
        }

        /// <summary>True when a shell other than shellId already references smId.</summary>
        [Serializable]
        internal sealed class ShellSubmodelMatcher : FSharpFunc<JsonNode, bool>
        {
            public string shellId;
            public string smId;

            internal ShellSubmodelMatcher(string shellId, string smId)
            {
                this.shellId = shellId;
                this.smId = smId;
            }

            public override bool Invoke(JsonNode n)
            {
                if (n is not JsonObject sh || string.Equals(GetJsonStringValue(sh, "id"), shellId, StringComparison.Ordinal)) return false;
                return sh["submodels"] is JsonArray refs
                    && refs.OfType<JsonObject>().Any(r => r["keys"] is JsonArray ks && ks.OfType<JsonObject>().Any(k => string.Equals(GetJsonStringValue(k, "value"), smId, StringComparison.Ordinal)));
            }
        }
    }
}
