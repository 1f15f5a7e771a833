using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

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
            /// <summary>
        /// Everything a repository import takes from an .aasx: the primary environment's shells,
        /// submodels and concept descriptions, the package files that are neither OPC parts nor
        /// product-managed, the authoritative DS2 source, and the twin-binding and UI-session
        /// texts. A package without a readable environment is E422; an id used twice is E409.
        /// </summary>
        public static FSharpResult<AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>>, Tuple<string, string>> extractFullEnvironmentFromAasx(byte[] aasxBytes)
        {
            FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>> read = readBoundedZipEntries(aasxBytes);
            if (read.IsError)
            {
                return FSharpResult<AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>>, Tuple<string, string>>.NewError(read.ErrorValue);
            }
            FSharpMap<string, byte[]> files = read.ResultValue;
            FSharpOption<JsonObject> envOpt = tryParsePrimaryEnvironmentJsonFromFiles(files);
            if (envOpt == null)
            {
                return FSharpResult<AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", "AASX 패키지 내 IDTA Environment(data.json 또는 data.xml)를 읽을 수 없습니다."));
            }
            JsonObject env = envOpt.Value;
            FSharpList<JsonObject> Section(string key) => env[key] is JsonArray arr ? ListModule.OfSeq(arr.OfType<JsonObject>().Select(o => (JsonObject)o.DeepClone())) : FSharpList<JsonObject>.Empty;
            FSharpList<JsonObject> shells = Section("assetAdministrationShells");
            FSharpList<JsonObject> submodels = Section("submodels");
            var ids = new HashSet<string>(StringComparer.Ordinal);
            foreach (JsonObject o in shells.Concat(submodels))
            {
                string id = GetJsonStringValue(o, "id");
                if (id.Length > 0 && !ids.Add(id))
                {
                    return FSharpResult<AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-REPO-E409_IDENTIFIABLE_ID_CONFLICT", "식별자 '" + id + "'가 패키지 안에서 두 번 사용되었습니다."));
                }
            }
            FSharpList<string> specPaths = discoverSpecPathsInArchive(files).Item1;
            var foreign = new List<Tuple<string, byte[]>>();
            foreach (KeyValuePair<string, byte[]> kv in files)
            {
                if (isOpcStructuralPath(kv.Key) || ListModule.Contains(kv.Key, specPaths) || isMelronorManagedSupplPath(kv.Key) || kv.Key == "aasx/ds_aasx_thumbnail_icon.png")
                {
                    continue;
                }
                foreign.Add(Tuple.Create(kv.Key, kv.Value));
            }
            FSharpOption<string> TextOf(string path)
            {
                FSharpOption<byte[]> b = MapModule.TryFind(path, files);
                return b == null ? null : FSharpOption<string>.Some(utf8NoBom.GetString(b.Value));
            }
            return FSharpResult<AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>>, Tuple<string, string>>.NewOk(
                new AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>>(
                    Section("conceptDescriptions"), ListModule.OfSeq(foreign), shells, resolveAuthoritativeDs2FromPackage(files, envOpt), submodels,
                    TextOf("aasx/files/00_source/twin.binding.json"), TextOf("aasx/files/00_source/ui-session.json")));
        }
            /// <summary>The (type, value) keys of a ReferenceElement's reference; none for a missing element.</summary>
        internal static FSharpList<Tuple<string, string>> ExtractReferenceKeys(FSharpOption<JsonObject> elementOpt)
        {
            if (elementOpt == null || elementOpt.Value["value"] is not JsonObject refObj)
            {
                return FSharpList<Tuple<string, string>>.Empty;
            }
            return AasType2Model.extractRefKeys(refObj);
        }

        /// <summary>
        /// A work reference as it is written inside flow flName: the system prefix is dropped, a
        /// work of this flow keeps its bare name, and a bare work of another flow of the system is
        /// qualified with that flow.
        /// </summary>
        internal static string NormalizeFlowRef(string sysName, FSharpMap<string, FSharpSet<string>> flowWorkNamesByFlow, string flName, string rawRef)
        {
            string r = rawRef.Trim();
            if (r.StartsWith(sysName + ".", StringComparison.Ordinal))
            {
                r = r.Substring(sysName.Length + 1);
            }
            if (r.Contains('.'))
            {
                return r;
            }
            FSharpOption<FSharpSet<string>> own = MapModule.TryFind(flName, flowWorkNamesByFlow);
            if (own != null && SetModule.Contains(r, own.Value))
            {
                return r;
            }
            foreach (KeyValuePair<string, FSharpSet<string>> kv in flowWorkNamesByFlow)
            {
                if (SetModule.Contains(r, kv.Value))
                {
                    return kv.Key + "." + r;
                }
            }
            return r;
        }

        /// <summary>
        /// One endpoint item written as text: a leading "drop " or "clone " gives that role, and
        /// the system prefix is dropped when one is given.
        /// </summary>
        internal static FSharpOption<EndpointItem> ParseEndpointItem(FSharpOption<string> stripSysPrefixOpt, string text, Unit unitVar)
        {
            string t = text.Trim();
            EndpointRole role = EndpointRole.NormalRole;
            if (t.StartsWith("drop ", StringComparison.OrdinalIgnoreCase))
            {
                role = EndpointRole.DropRole;
                t = t.Substring(5).Trim();
            }
            else if (t.StartsWith("clone ", StringComparison.OrdinalIgnoreCase))
            {
                role = EndpointRole.CloneRole;
                t = t.Substring(6).Trim();
            }
            if (stripSysPrefixOpt != null && t.StartsWith(stripSysPrefixOpt.Value + ".", StringComparison.Ordinal))
            {
                t = t.Substring(stripSysPrefixOpt.Value.Length + 1);
            }
            return t.Length == 0 ? null : FSharpOption<EndpointItem>.Some(new EndpointItem(t, role));
        }

        /// <summary>A system named "Reference" (any case), which only the generated library may hold.</summary>
        [Serializable]
        internal sealed class ReferenceSystemPredicate : FSharpFunc<SystemDecl, bool>
        {
            internal static readonly ReferenceSystemPredicate Instance = new ReferenceSystemPredicate();

            public override bool Invoke(SystemDecl s) => s.Name.Equals("Reference", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A system named "Preview" or "Joint" plus digits (any case).</summary>
        [Serializable]
        internal sealed class PreviewSystemPredicate : FSharpFunc<SystemDecl, bool>
        {
            internal static readonly PreviewSystemPredicate Instance = new PreviewSystemPredicate();

            public override bool Invoke(SystemDecl s) =>
                s.Name.Equals("Preview", StringComparison.OrdinalIgnoreCase) || System.Text.RegularExpressions.Regex.IsMatch(s.Name, "^Joint\\d+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
            /// <summary>
        /// Drops the shell's reference to the submodel the key names (its id, its idShort, or any
        /// Models3D submodel for a ":Models3D" key) and the submodel itself when no other shell
        /// still references it, then writes the package.
        /// </summary>
        internal static FSharpResult<byte[], Tuple<string, string>> RemoveSubmodelFromShell(string targetSmKey, FSharpMap<string, byte[]> files, JsonObject envObj, JsonArray shellsNode, JsonArray submodelsNode, FSharpOption<JsonObject> shOpt, Unit unitVar)
        {
            JsonObject shell = shOpt.Value;
            FSharpList<string> refIds = AasRepoEngine.extractShellSubmodelRefs(shell);
            FSharpOption<string> smIdOpt = null;
            foreach (JsonNode sm in submodelsNode)
            {
                if (sm is JsonObject && smIdOpt == null)
                {
                    smIdOpt = MatchSubmodelForTarget(targetSmKey, refIds, sm, null);
                }
            }
            if (smIdOpt == null)
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E404_SUBMODEL_REF_NOT_FOUND", "대상 System AAS에서 Submodel('" + targetSmKey + "') 참조를 찾을 수 없습니다."));
            }
            string smId = smIdOpt.Value;
            if (shell["submodels"] is JsonArray)
            {
                RemoveSubmodelsByKeyValue(shell, smId, null);
            }
            bool stillReferenced = shellsNode.OfType<JsonObject>().Any(sh => ListModule.Contains(smId, AasRepoEngine.extractShellSubmodelRefs(sh)));
            if (!stillReferenced)
            {
                for (int i = submodelsNode.Count - 1; i >= 0; i--)
                {
                    if (submodelsNode[i] is JsonObject o && string.Equals(GetJsonStringValue(o, "id"), smId, StringComparison.Ordinal))
                    {
                        submodelsNode.RemoveAt(i);
                    }
                }
            }
            return FSharpResult<byte[], Tuple<string, string>>.NewOk(finalizeModifiedAasxWorkingFiles(files, envObj, FSharpList<Tuple<string, byte[]>>.Empty));
        }
            /// <summary>
        /// No-qualifier mode: removes every "qualifiers" member from the tree, so the qualifier
        /// concept descriptions pruned after it are no longer referenced.
        /// </summary>
        internal static void edg(JsonNode node)
        {
            if (node is JsonObject o)
            {
                o.Remove("qualifiers");
                foreach (KeyValuePair<string, JsonNode> kv in o.ToList())
                {
                    if (kv.Value != null) edg(kv.Value);
                }
            }
            else if (node is JsonArray a)
            {
                foreach (JsonNode item in a)
                {
                    if (item != null) edg(item);
                }
            }
        }

        /// <summary>
        /// The snapshot environment text with the foreign concept descriptions added after its own;
        /// one whose id the environment already has is skipped.
        /// </summary>
        internal static string ect(FSharpList<JsonObject> foreignConceptDescriptions, string snapshotJson, Unit unitVar)
        {
            JsonObject env = JsonNode.Parse(snapshotJson).AsObject();
            if (env["conceptDescriptions"] is not JsonArray cds)
            {
                cds = new JsonArray();
                env["conceptDescriptions"] = cds;
            }
            var ids = new HashSet<string>(cds.OfType<JsonObject>().Select(c => GetJsonStringValue(c, "id")), StringComparer.Ordinal);
            foreach (JsonObject cd in foreignConceptDescriptions)
            {
                if (ids.Add(GetJsonStringValue(cd, "id")))
                {
                    cds.Add(cd.DeepClone());
                }
            }
            return env.ToJsonString(AasType2Model.SerializerOptions);
        }
    }
}
