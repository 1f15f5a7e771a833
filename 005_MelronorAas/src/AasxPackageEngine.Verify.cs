using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// <summary>
    /// The tail of package verification: the primary environment, the entry digests, and the
    /// VerifiedAasxPackage built from a checked lean or sealed package.
    /// </summary>
    public static partial class AasxPackageEngine
    {
        /// <summary>True for a required path that the package does not hold.</summary>
        [Serializable]
        internal sealed class MissingFilePathFilter : FSharpFunc<string, bool>
        {
            public FSharpMap<string, byte[]> files;

            internal MissingFilePathFilter(FSharpMap<string, byte[]> files)
            {
                this.files = files;
            }

            public override bool Invoke(string p) => !MapModule.ContainsKey(p, this.files);
        }

        /// <summary>True for a submodel whose AuthoringState says DRAFT.</summary>
        [Serializable]
        internal sealed class DraftAuthoringStateTest : FSharpFunc<JsonNode, bool>
        {
            internal static readonly DraftAuthoringStateTest SharedDraftAuthoringStateTest = new DraftAuthoringStateTest();

            public override bool Invoke(JsonNode n)
            {
                if (n is not JsonObject o) return false;
                FSharpOption<string> st = AasRepoEngine.tryReadTopLevelProperty(o, "AuthoringState") ?? AasRepoEngine.tryReadNestedProperty(o, "AuthoringState");
                return st != null && st.Value.Trim().Equals("DRAFT", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>True for the IDTA HandoverDocumentation submodel (lean file-hybrid architecture).</summary>
        [Serializable]
        internal sealed class ArchitectureChecks : FSharpFunc<JsonNode, bool>
        {
            internal static readonly ArchitectureChecks SharedHandoverDocumentationTest = new ArchitectureChecks();

            public override bool Invoke(JsonNode n)
            {
                if (n is not JsonObject o) return false;
                string idShort = AasRepoEngine.jStr(o, "idShort");
                FSharpOption<string> sem = AasType2Model.tryExtractSemanticId(o, "semanticId");
                return string.Equals(idShort, "HandoverDocumentation", StringComparison.Ordinal)
                    || (sem != null && sem.Value.Contains("HandoverDocumentation", StringComparison.Ordinal));
            }
        }

        /// <summary>
        /// The primary IDTA v3.0 Environment of a package: the first aas-spec part that parses as a
        /// JSON object, with its relative file paths rebased onto the package. None when no JSON
        /// spec part parses.
        /// </summary>
        internal static FSharpOption<JsonObject> tryParsePrimaryEnvironmentJsonFromFiles(FSharpMap<string, byte[]> files)
        {
            FSharpList<string> specPaths = discoverSpecPathsInArchive(files).Item1;
            foreach (string specPath in specPaths)
            {
                FSharpOption<byte[]> bytes = MapModule.TryFind(specPath, files);
                if (bytes == null || !specPath.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) continue;
                FSharpOption<JsonObject> obj = parseSafeJsonObj(bytes.Value);
                if (obj != null)
                {
                    return FSharpOption<JsonObject>.Some(rebaseRelativePackagePathsInJson(specPath, files, obj.Value));
                }
            }
            return null;
        }

        /// <summary>
        /// The relationships of one .rels part, as (Id, Type, resolved target) triples resolved
        /// against the source part. Unreadable XML gives no relationships.
        /// </summary>
        internal static FSharpList<Tuple<string, string, string>> parseOpcRelationships(byte[] relsBytes, string sourcePartPath)
        {
            try
            {
                System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Parse(decodeXmlBytes(relsBytes));
                var rels = doc.Root == null
                    ? Enumerable.Empty<System.Xml.Linq.XElement>()
                    : doc.Root.Elements().Where(e => e.Name.LocalName == "Relationship");
                return ListModule.OfSeq(rels.SelectMany(r => ParseOpcRelationship(sourcePartPath, r, null)));
            }
            catch (System.Xml.XmlException)
            {
                return FSharpList<Tuple<string, string, string>>.Empty;
            }
        }

        /// <summary>
        /// Rebases the package path fields ("value" of File elements, "path" of thumbnails) of every
        /// object in the tree onto the spec part's folder.
        /// </summary>
        internal static void RebaseJsonPackagePathsRecursive(string specPath, FSharpMap<string, byte[]> availableFiles, JsonNode node)
        {
            if (node is JsonObject o)
            {
                if (GetJsonStringValue(o, "modelType") == "File")
                {
                    RebaseJsonPackagePathField(specPath, availableFiles, o, "value");
                }
                if (o.ContainsKey("path") && o.ContainsKey("contentType"))
                {
                    RebaseJsonPackagePathField(specPath, availableFiles, o, "path");
                }
                foreach (KeyValuePair<string, JsonNode> kv in o.ToList())
                {
                    if (kv.Value != null) RebaseJsonPackagePathsRecursive(specPath, availableFiles, kv.Value);
                }
            }
            else if (node is JsonArray a)
            {
                foreach (JsonNode item in a)
                {
                    if (item != null) RebaseJsonPackagePathsRecursive(specPath, availableFiles, item);
                }
            }
        }

        internal static string sha256Tag(byte[] bytes) =>
            "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();

        internal static AasShellDoc shellDocOfIdtaJson(JsonObject o)
        {
            JsonObject ai = o["assetInformation"] as JsonObject;
            string assetType = ai != null ? AasRepoEngine.jStr(ai, "assetType") : "";
            string globalAssetId = ai != null ? AasRepoEngine.jStr(ai, "globalAssetId") : "";
            var refs = new List<string>();
            if (o["submodels"] is JsonArray arr)
            {
                foreach (JsonNode r in arr)
                {
                    if (r is JsonObject ro && ro["keys"] is JsonArray keys && keys.Count > 0 && keys[keys.Count - 1] is JsonObject k)
                    {
                        refs.Add(AasRepoEngine.jStr(k, "value"));
                    }
                }
            }
            return new AasShellDoc(AasRepoEngine.jStr(o, "id"), AasRepoEngine.jStr(o, "idShort"), AasType2Model.tryExtractDisplayName(o), assetType, globalAssetId, ListModule.OfSeq(refs));
        }

        /// <summary>
        /// A SubmodelElementCollection as its collection node (with its qualifiers) over its members;
        /// any other element as its raw IDTA JSON.
        /// </summary>
        internal static AasElementNode elementNodeOfIdtaJson(JsonObject eo)
        {
            if (!string.Equals(AasRepoEngine.jStr(eo, "modelType"), "SubmodelElementCollection", StringComparison.Ordinal))
                return DppTraceabilityEngine.wrapRaw((JsonObject)eo.DeepClone());
            FSharpList<AasElementNode> children = ListModule.OfSeq((eo["value"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(elementNodeOfIdtaJson));
            FSharpList<Tuple<string, string, string>> quals = ListModule.OfSeq((eo["qualifiers"] as JsonArray ?? new JsonArray()).Where(q => q != null).SelectMany(q => AasType2Model.ParseQualifier(q, null)));
            FSharpOption<string> label = AasType2Model.tryExtractDisplayName(eo);
            string idShort = AasRepoEngine.jStr(eo, "idShort");
            return quals.IsEmpty ? AasElementNode.NewAasSmc(idShort, label, children) : AasElementNode.NewAasSmcQual(idShort, label, quals, children);
        }

        /// <summary>
        /// Top-level Property values become the flat element map; a collection becomes its
        /// collection node, every other element is kept as its raw IDTA JSON.
        /// </summary>
        internal static AasSubmodelDoc submodelDocOfIdtaJson(JsonObject o)
        {
            FSharpMap<string, string> flat = MapModule.Empty<string, string>();
            var nodes = new List<AasElementNode>();
            if (o["submodelElements"] is JsonArray elems)
            {
                foreach (JsonNode e in elems)
                {
                    if (e is not JsonObject eo) continue;
                    if (string.Equals(AasRepoEngine.jStr(eo, "modelType"), "Property", StringComparison.Ordinal) && eo["value"] is JsonValue)
                    {
                        flat = MapModule.Add(AasRepoEngine.jStr(eo, "idShort"), eo["value"].ToString(), flat);
                    }
                    nodes.Add(elementNodeOfIdtaJson(eo));
                }
            }
            string summary = "";
            if (o["description"] is JsonArray desc && desc.Count > 0 && desc[0] is JsonObject d0)
            {
                summary = AasRepoEngine.jStr(d0, "text");
            }
            FSharpOption<string> sem = AasType2Model.tryExtractSemanticId(o, "semanticId");
            return new AasSubmodelDoc(AasRepoEngine.jStr(o, "id"), AasRepoEngine.jStr(o, "idShort"), AasType2Model.tryExtractDisplayName(o), sem == null ? "" : sem.Value, summary, flat, ListModule.OfSeq(nodes));
        }

        internal static Tuple<AasShellDoc, FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>> docsOfEnvironmentArrays(JsonArray shellsJsonArr, JsonArray smsJsonArr)
        {
            var shells = shellsJsonArr.OfType<JsonObject>().Select(shellDocOfIdtaJson).ToList();
            var sms = smsJsonArr.OfType<JsonObject>().Select(submodelDocOfIdtaJson).ToList();
            return Tuple.Create(shells[0], ListModule.OfSeq(shells.Skip(1)), ListModule.OfSeq(sms));
        }

        /// <summary>
        /// The shells and submodels of an environment as documents, with the environment's compact
        /// JSON; an environment without a shell is no product package.
        /// </summary>
        internal static FSharpResult<Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, string>, Tuple<string, string>> extractNativeEnvironmentElements(JsonObject env, Unit unitVar)
        {
            JsonArray shells = env["assetAdministrationShells"] as JsonArray ?? new JsonArray();
            JsonArray sms = env["submodels"] as JsonArray ?? new JsonArray();
            if (!shells.OfType<JsonObject>().Any())
            {
                return FSharpResult<Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, string>, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "IDTA Environment must contain >= 1 shell."));
            }
            var docs = docsOfEnvironmentArrays(shells, sms);
            return FSharpResult<Tuple<FSharpList<AasShellDoc>, FSharpList<AasSubmodelDoc>, string>, Tuple<string, string>>.NewOk(
                Tuple.Create(FSharpList<AasShellDoc>.Cons(docs.Item1, docs.Item2), docs.Item3, env.ToJsonString(jsonCompactOpts)));
        }

        /// <summary>Lean path: digests every stored entry, then checks the DS2 source.</summary>
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> elc(byte[] aasxBytes, FSharpMap<string, byte[]> files, JsonObject envDoc, JsonArray shellsJsonArr, JsonArray smsJsonArr, Unit unitVar)
        {
            var entries = new List<AasxEntryDigest>();
            foreach (KeyValuePair<string, byte[]> kv in files)
            {
                entries.Add(new AasxEntryDigest(kv.Key, inferMimeTypeForPath(kv.Key), kv.Value.Length, sha256Tag(kv.Value), ""));
            }
            return VerifyDslSourcePackage(aasxBytes, files, envDoc, shellsJsonArr, smsJsonArr, entries, null);
        }

        /// <summary>Lean path result: the checked source with the package's own environment.</summary>
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> ela(byte[] aasxBytes, FSharpMap<string, byte[]> files, JsonObject envDoc, JsonArray shellsJsonArr, JsonArray smsJsonArr, List<AasxEntryDigest> verifiedEntries, string normalizedSource, SdfDocument sdf, EnrichedSdfMetadata enrichedMeta, FSharpOption<string> boundTwinText, FSharpResult<Tuple<string, string>, Tuple<string, string>> twinRes, Unit unitVar)
        {
            var docs = docsOfEnvironmentArrays(shellsJsonArr, smsJsonArr);
            FSharpOption<byte[]> hmi = MapModule.TryFind("aasx/files/03_hmi_scada/hmi-tags.json", files);
            return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewOk(new VerifiedAasxPackage(
                sha256Tag(aasxBytes), aasxBytes.Length, sdf.Project.Name, sdf.Project.Uid, sdf.LanguageVersion,
                normalizedSource, enrichedMeta.Seal.SourceSha256, enrichedMeta.Seal.CanonicalDs2Sha256,
                twinRes.ResultValue.Item1, twinRes.ResultValue.Item2, enrichedMeta.Seal.SealDigest, "",
                envDoc.ToJsonString(), hmi == null ? "" : utf8NoBom.GetString(hmi.Value),
                docs.Item1, docs.Item2, docs.Item3, files, ListModule.OfSeq(verifiedEntries)));
        }

        /// <summary>
        /// Sealed path: every manifest-listed entry must be stored with the listed size and
        /// digest, and model.ds2 must pass static validation before the seal is compared.
        /// </summary>
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> elh(byte[] aasxBytes, FSharpMap<string, byte[]> files, JsonObject mDoc, Unit unitVar)
        {
            const string manifestPath = "aasx/files/04_proofs_and_docs/package_manifest.json";
            var parsedEntries = new List<AasxEntryDigest>();
            foreach (JsonNode n in mDoc["files"].AsArray())
            {
                JsonObject f = n.AsObject();
                string path = f["path"].GetValue<string>().TrimStart('/');
                int size = f["bytes"].GetValue<int>();
                string sha = f["sha256"].GetValue<string>();
                FSharpOption<byte[]> stored = MapModule.TryFind(path, files);
                if (stored == null || (!string.Equals(path, manifestPath, StringComparison.Ordinal) && (stored.Value.Length != size || sha256Tag(stored.Value) != sha)))
                {
                    return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "Package entry '" + path + "' does not match package_manifest.json."));
                }
                parsedEntries.Add(new AasxEntryDigest(path, f["contentType"].GetValue<string>(), size, sha, f["submodelBinding"] == null ? "" : f["submodelBinding"].GetValue<string>()));
            }
            byte[] rawModelBytes = files["aasx/files/00_source/model.ds2"];
            string raw = utf8NoBom.GetString(rawModelBytes);
            string sourceDs2 = normalizeLf(raw.StartsWith("\uFEFF", StringComparison.Ordinal) ? raw.Substring(1) : raw);
            FSharpResult<SdfDocument, Tuple<string, string>> parsed = ParseAnalyzeOrError(sourceDs2, null);
            if (parsed.IsError)
            {
                return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "Sealed model.ds2 failed static validation (" + parsed.ErrorValue.Item1 + ")."));
            }
            return VerifySealedCompilerOutput(aasxBytes, files, mDoc, parsedEntries, rawModelBytes, sourceDs2, parsed.ResultValue, null);
        }

        /// <summary>Sealed path result: the manifest's identity with the package's environment.</summary>
        internal static FSharpResult<VerifiedAasxPackage, Tuple<string, string>> ele(byte[] aasxBytes, FSharpMap<string, byte[]> files, JsonObject mDoc, List<AasxEntryDigest> parsedEntries, string sourceDs2, SdfDocument sdf, EnrichedSdfMetadata meta, string twinSha, string canonTwin, string hmiTagsText, string dataJsonText, JsonArray shellsJsonArr, JsonArray smsJsonArr, bool hasLean, Unit unitVar)
        {
            var docs = docsOfEnvironmentArrays(shellsJsonArr, smsJsonArr);
            string Field(string k, string dflt) => mDoc[k] is JsonValue v && v.TryGetValue(out string s) ? s : dflt;
            return FSharpResult<VerifiedAasxPackage, Tuple<string, string>>.NewOk(new VerifiedAasxPackage(
                sha256Tag(aasxBytes), aasxBytes.Length, Field("projectName", sdf.Project.Name), Field("projectUid", sdf.Project.Uid), Field("languageVersion", sdf.LanguageVersion),
                sourceDs2, meta.Seal.SourceSha256, meta.Seal.CanonicalDs2Sha256, canonTwin, twinSha, meta.Seal.SealDigest, Field("targetProfile", ""),
                dataJsonText, hmiTagsText, docs.Item1, docs.Item2, docs.Item3, files, ListModule.OfSeq(parsedEntries)));
        }
            /// <summary>
        /// Every call's TargetShellRef must name a shell of the environment or one of the extra
        /// known system shells; the first dangling reference fails the check.
        /// </summary>
        internal static FSharpResult<Unit, Tuple<string, string>> VerifyCallTargetShellRefsCore(FSharpMap<string, FSharpSet<string>> extraKnownSystemShellIds, JsonObject jEnv, Unit unitVar)
        {
            var known = new HashSet<string>(StringComparer.Ordinal);
            foreach (KeyValuePair<string, FSharpSet<string>> kv in extraKnownSystemShellIds) known.UnionWith(kv.Value);
            if (jEnv["assetAdministrationShells"] is JsonArray shArr)
            {
                foreach (JsonObject sh in shArr.OfType<JsonObject>()) known.Add(GetJsonStringValue(sh, "id"));
            }
            string dangling = null;
            void Walk(JsonArray elems)
            {
                foreach (JsonObject eo in elems.OfType<JsonObject>())
                {
                    if (dangling != null) return;
                    string mt = GetJsonStringValue(eo, "modelType");
                    if (mt == "ReferenceElement" && GetJsonStringValue(eo, "idShort") == "TargetShellRef" && eo["value"] is JsonObject rv && rv["keys"] is JsonArray keys)
                    {
                        foreach (JsonObject k in keys.OfType<JsonObject>())
                        {
                            string target = GetJsonStringValue(k, "value");
                            if (GetJsonStringValue(k, "type") == "AssetAdministrationShell" && !string.IsNullOrWhiteSpace(target) && !known.Contains(target))
                            {
                                dangling = target;
                            }
                        }
                    }
                    else if ((mt == "SubmodelElementCollection" || mt == "SubmodelElementList") && eo["value"] is JsonArray children)
                    {
                        Walk(children);
                    }
                }
            }
            if (jEnv["submodels"] is JsonArray smArr)
            {
                foreach (JsonObject sm in smArr.OfType<JsonObject>())
                {
                    if (sm["submodelElements"] is JsonArray elems) Walk(elems);
                }
            }
            if (dangling != null)
            {
                return FSharpResult<Unit, Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E404_SHELL_NOT_FOUND", "Call TargetShellRef points to shell '" + dangling + "' that is neither in the environment nor a known system shell."));
            }
            return FSharpResult<Unit, Tuple<string, string>>.NewOk(null);
        }
    }
}
