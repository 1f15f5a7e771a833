using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ForeignEnvelope = bno<Microsoft.FSharp.Collections.FSharpMap<string, string>, Microsoft.FSharp.Collections.FSharpMap<string, System.Text.Json.Nodes.JsonArray>, Microsoft.FSharp.Collections.FSharpMap<string, System.Text.Json.Nodes.JsonObject>, Microsoft.FSharp.Collections.FSharpMap<string, System.Text.Json.Nodes.JsonArray>, Microsoft.FSharp.Collections.FSharpMap<string, string>, Microsoft.FSharp.Collections.FSharpMap<string, System.Text.Json.Nodes.JsonArray>, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string, string>>, System.Collections.Generic.Dictionary<string, System.Text.Json.Nodes.JsonObject>, Microsoft.FSharp.Collections.FSharpList<string>, System.Collections.Generic.Dictionary<string, System.Xml.Linq.XElement>, Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, byte[]>>, System.Collections.Generic.Dictionary<string, System.Text.Json.Nodes.JsonObject>, Microsoft.FSharp.Collections.FSharpList<string>, System.Collections.Generic.Dictionary<string, System.Xml.Linq.XElement>, System.Collections.Generic.Dictionary<string, System.Text.Json.Nodes.JsonObject>, Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Collections.FSharpMap<string, Microsoft.FSharp.Collections.FSharpList<string>>, System.Collections.Generic.Dictionary<string, System.Xml.Linq.XElement>, bool, Microsoft.FSharp.Collections.FSharpList<string>>;

namespace Melronor.Aas
{
    /// <summary>
    /// Foreign package content: what a package holds beyond the product's own shells, submodels,
    /// concept descriptions and files, and how it is carried into a newly built package.
    /// </summary>
    public static partial class AasxPackageEngine
    {
        /// <summary>The mapping configurations of a product AIMC submodel, kept per system named in its id.</summary>
        internal static void CacheAimcMappings(Dictionary<string, JsonArray> baseAimcMappingsBySys, string smId, JsonArray elements, Unit unitVar)
        {
            FSharpOption<JsonObject> mappings = FindElementByIdShort(elements, "MappingConfigurations");
            if (mappings == null || mappings.Value["value"] is not JsonArray value) return;
            foreach (string sys in ParseSystemNames(smId))
            {
                if (!baseAimcMappingsBySys.ContainsKey(sys)) baseAimcMappingsBySys[sys] = (JsonArray)value.DeepClone();
            }
        }

        /// <summary>The first endpoint base ("base" property) of a product AID submodel, kept per system named in its id.</summary>
        internal static void CacheAidEndpoint(Dictionary<string, string> baseAidEndpointBySys, string smId, JsonArray elements, Unit unitVar)
        {
            string found = null;
            void Walk(JsonNode n)
            {
                if (found != null) return;
                if (n is JsonObject o)
                {
                    if (GetJsonStringValue(o, "modelType") == "Property" && GetJsonStringValue(o, "idShort") == "base")
                    {
                        string v = GetJsonStringValue(o, "value");
                        if (!string.IsNullOrWhiteSpace(v)) found = v;
                    }
                    if (o["value"] is JsonArray children) Walk(children);
                }
                else if (n is JsonArray a)
                {
                    foreach (JsonNode c in a) Walk(c);
                }
            }
            Walk(elements);
            if (found == null) return;
            foreach (string sys in ParseSystemNames(smId))
            {
                if (!baseAidEndpointBySys.ContainsKey(sys)) baseAidEndpointBySys[sys] = found;
            }
        }

        /// <summary>The UserAnnotations of a product submodel, kept under the submodel's SystemName ("*" without one).</summary>
        internal static void CacheUserAnnotations(Dictionary<string, JsonArray> baseUserAnnsBySys, JsonArray elements, Unit unitVar)
        {
            FSharpOption<JsonObject> anns = FindElementByIdShort(elements, "UserAnnotations");
            if (anns == null || anns.Value["value"] is not JsonArray value || value.Count == 0) return;
            FSharpOption<string> sys = FindTrimmedElementValue(elements, "SystemName");
            string key = sys != null ? sys.Value : "*";
            if (!baseUserAnnsBySys.ContainsKey(key)) baseUserAnnsBySys[key] = (JsonArray)value.DeepClone();
        }

        internal static bool isForeignFilePath(FSharpList<string> specPaths, string path) =>
            !isOpcStructuralPath(path) && !ListModule.Contains(path, specPaths) && !isMelronorManagedSupplPath(path) && path != "aasx/ds_aasx_thumbnail_icon.png";

        /// <summary>
        /// Splits a package's primary environment into the product's own parts (whose user data
        /// is kept per system) and the foreign shells, submodels, concept descriptions and files.
        /// </summary>
        internal static ForeignEnvelope extractForeignEnvelope(FSharpMap<string, byte[]> files)
        {
            var aidEndpoint = new Dictionary<string, string>(StringComparer.Ordinal);
            var aimcMappings = new Dictionary<string, JsonArray>(StringComparer.Ordinal);
            var shellAssetInfo = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
            var shellExtensions = new Dictionary<string, JsonArray>(StringComparer.Ordinal);
            var sysUids = new Dictionary<string, string>(StringComparer.Ordinal);
            var userAnns = new Dictionary<string, JsonArray>(StringComparer.Ordinal);
            var cdJson = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
            var cdOrder = new List<string>();
            var shellJson = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
            var shellOrder = new List<string>();
            var smJson = new Dictionary<string, JsonObject>(StringComparer.Ordinal);
            var smOrder = new List<string>();
            var refsBySys = new Dictionary<string, List<string>>(StringComparer.Ordinal);
            var primaryRefs = new List<string>();
            var seenPrimary = new HashSet<string>(StringComparer.Ordinal);
            Tuple<FSharpList<string>, FSharpList<Tuple<string, string, string>>> discovered = discoverSpecPathsInArchive(files);
            FSharpOption<JsonObject> envOpt = tryParsePrimaryEnvironmentJsonFromFiles(files);
            if (envOpt != null)
            {
                JsonObject env = envOpt.Value;
                int index = 0;
                foreach (JsonObject sh in (env["assetAdministrationShells"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    string id = GetJsonStringValue(sh, "id");
                    string globalAssetId = sh["assetInformation"] is JsonObject ai ? GetJsonStringValue(ai, "globalAssetId") : "";
                    if (isMelronorShellId(id, globalAssetId))
                    {
                        FSharpOption<string> sys = tryExtractSystemNameFromShell(id, GetJsonStringValue(sh, "idShort"));
                        CacheShellForSystem(shellAssetInfo, shellExtensions, sys, sh);
                        RegisterSystemUid(sysUids, id);
                        foreach (string r in AasRepoEngine.extractShellSubmodelRefs(sh))
                        {
                            RegisterSubmodelRef(primaryRefs, seenPrimary, refsBySys, sys, index == 0, r);
                        }
                    }
                    else if (id.Length > 0 && !shellJson.ContainsKey(id))
                    {
                        shellJson[id] = (JsonObject)sh.DeepClone();
                        shellOrder.Add(id);
                    }
                    index++;
                }
                foreach (JsonObject sm in (env["submodels"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    string id = GetJsonStringValue(sm, "id");
                    FSharpOption<string> sem = AasType2Model.tryExtractSemanticId(sm, "semanticId");
                    if (isMelronorSubmodelIdOrSemantic(id, sem == null ? "" : sem.Value))
                    {
                        ClassifySubmodelElements(userAnns, aimcMappings, aidEndpoint, sm);
                        RegisterSystemUid(sysUids, id);
                    }
                    else if (id.Length > 0 && !smJson.ContainsKey(id))
                    {
                        smJson[id] = (JsonObject)sm.DeepClone();
                        smOrder.Add(id);
                    }
                }
                foreach (JsonObject cd in (env["conceptDescriptions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    string id = GetJsonStringValue(cd, "id");
                    if (id.Length > 0 && !isMelronorConceptDescriptionId(id) && !cdJson.ContainsKey(id))
                    {
                        cdJson[id] = (JsonObject)cd.DeepClone();
                        cdOrder.Add(id);
                    }
                }
            }
            var foreignFiles = files.Where(kv => isForeignFilePath(discovered.Item1, kv.Key)).Select(kv => Tuple.Create(kv.Key, kv.Value));
            FSharpMap<string, T> ToMap<T>(Dictionary<string, T> d) => MapModule.OfSeq(d.Select(kv => Tuple.Create(kv.Key, kv.Value)));
            return new ForeignEnvelope(
                ToMap(aidEndpoint), ToMap(aimcMappings), ToMap(shellAssetInfo), ToMap(shellExtensions), ToMap(sysUids), ToMap(userAnns),
                discovered.Item2,
                cdJson, ListModule.OfSeq(cdOrder), new Dictionary<string, XElement>(StringComparer.Ordinal),
                ListModule.OfSeq(foreignFiles),
                shellJson, ListModule.OfSeq(shellOrder), new Dictionary<string, XElement>(StringComparer.Ordinal),
                smJson, ListModule.OfSeq(smOrder),
                MapModule.OfSeq(refsBySys.Select(kv => Tuple.Create(kv.Key, ListModule.OfSeq(kv.Value)))),
                new Dictionary<string, XElement>(StringComparer.Ordinal),
                envOpt != null,
                ListModule.OfSeq(primaryRefs));
        }

        /// <summary>Links each submodel id to the shell once (a ModelReference to a Submodel key).</summary>
        internal static void eij(JsonObject shObj, FSharpList<string> refIds, Unit unitVar)
        {
            if (shObj["submodels"] is not JsonArray refs)
            {
                refs = new JsonArray();
                shObj["submodels"] = refs;
            }
            FSharpList<string> linked = AasRepoEngine.extractShellSubmodelRefs(shObj);
            foreach (string id in refIds)
            {
                if (ListModule.Contains(id, linked)) continue;
                refs.Add(new JsonObject { ["type"] = "ModelReference", ["keys"] = new JsonArray(new JsonObject { ["type"] = "Submodel", ["value"] = id }) });
                linked = FSharpList<string>.Cons(id, linked);
            }
        }

        /// <summary>Models3D submodel: every element's organization semantic id in its registered spelling.</summary>
        internal static void ein(JsonObject smObj)
        {
            void Walk(JsonNode n)
            {
                if (n is JsonObject o)
                {
                    if (o["semanticId"] is JsonObject) NormalizeOrganizationSemanticId(o, null);
                    if (o["value"] is JsonArray children) Walk(children);
                }
                else if (n is JsonArray a)
                {
                    foreach (JsonNode c in a) Walk(c);
                }
            }
            Walk(smObj["submodelElements"]);
        }

        /// <summary>Nameplate 3.0 submodel: multi-language properties without any text are dropped.</summary>
        internal static void eiq(JsonObject smObj, string semIdNode, Unit unitVar)
        {
            JsonArray elems = smObj["submodelElements"].AsArray();
            for (int i = elems.Count - 1; i >= 0; i--)
            {
                if (elems[i] is JsonObject o && GetJsonStringValue(o, "modelType") == "MultiLanguageProperty" && string.IsNullOrWhiteSpace(GetFirstValueText(o)))
                {
                    elems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Carries the foreign content of the first package into the second: foreign shells,
        /// submodels and concept descriptions the target lacks, the foreign submodel references of
        /// each system shell, the kept user annotations and the foreign files. With nothing to
        /// carry, the target bytes come back as the same array.
        /// </summary>
        public static FSharpResult<byte[], Tuple<string, string>> mergeForeignAasx(byte[] foreignAasxBytes, byte[] targetAasxBytes)
        {
            FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>> foreignRead = readBoundedZipEntries(foreignAasxBytes);
            if (foreignRead.IsError) return FSharpResult<byte[], Tuple<string, string>>.NewError(foreignRead.ErrorValue);
            FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>> targetRead = readBoundedZipEntries(targetAasxBytes);
            if (targetRead.IsError) return FSharpResult<byte[], Tuple<string, string>>.NewError(targetRead.ErrorValue);
            FSharpMap<string, byte[]> targetFiles = targetRead.ResultValue;
            ForeignEnvelope fenv = extractForeignEnvelope(foreignRead.ResultValue);
            FSharpOption<JsonObject> targetEnvOpt = tryParsePrimaryEnvironmentJsonFromFiles(targetFiles);
            if (targetEnvOpt == null)
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewError(new Tuple<string, string>("AAS-E422_INVALID_AASX_PACKAGE", "AASX 패키지 내 IDTA Environment(data.json 또는 data.xml)를 읽을 수 없습니다."));
            }
            JsonObject tEnv = targetEnvOpt.Value;
            string before = tEnv.ToJsonString();
            JsonArray Section(string key)
            {
                if (tEnv[key] is not JsonArray arr)
                {
                    arr = new JsonArray();
                    tEnv[key] = arr;
                }
                return arr;
            }
            JsonArray shellsArr = Section("assetAdministrationShells");
            JsonArray smsArr = Section("submodels");
            JsonArray cdsArr = Section("conceptDescriptions");
            void AddMissing(JsonArray target, FSharpList<string> order, Dictionary<string, JsonObject> byId, bool normalize)
            {
                var have = new HashSet<string>(target.OfType<JsonObject>().Select(o => GetJsonStringValue(o, "id")), StringComparer.Ordinal);
                foreach (string id in order)
                {
                    if (!have.Add(id)) continue;
                    var clone = (JsonObject)byId[id].DeepClone();
                    if (normalize) NormalizeSubmodelIfPresent(clone);
                    target.Add(clone);
                }
            }
            RemoveNameplateSubmodelRefs(fenv, new EnvironmentSmIdPredicate(fenv), shellsArr, smsArr, null);
            AddMissing(shellsArr, fenv.ForeignShellOrder, fenv.ForeignShellJson, false);
            AddMissing(smsArr, fenv.ForeignSubmodelOrder, fenv.ForeignSubmodelJson, true);
            AddMissing(cdsArr, fenv.ForeignConceptDescriptionOrder, fenv.ForeignConceptDescriptionJson, false);
            var smIds = new HashSet<string>(smsArr.OfType<JsonObject>().Select(o => GetJsonStringValue(o, "id")), StringComparer.Ordinal);
            int index = 0;
            foreach (JsonObject sh in shellsArr.OfType<JsonObject>().ToList())
            {
                FSharpOption<string> sys = tryExtractSystemNameFromShell(GetJsonStringValue(sh, "id"), GetJsonStringValue(sh, "idShort"));
                FSharpOption<FSharpList<string>> bySys = sys == null ? null : MapModule.TryFind(sys.Value, fenv.ForeignSubmodelRefsBySystem);
                FSharpList<string> refs = bySys != null ? bySys.Value : (index == 0 ? fenv.PrimaryForeignSubmodelRefs : FSharpList<string>.Empty);
                LinkShellSubmodelRefs(sh, ListModule.Filter(FSharpFunc<string, bool>.FromConverter(smIds.Contains), refs));
                index++;
            }
            foreach (JsonObject sm in smsArr.OfType<JsonObject>())
            {
                if (sm["submodelElements"] is not JsonArray elems) continue;
                FSharpOption<JsonObject> anns = FindElementByIdShort(elems, "UserAnnotations");
                FSharpOption<string> sys = FindTrimmedElementValue(elems, "SystemName");
                FSharpOption<JsonArray> kept = MapModule.TryFind(sys != null ? sys.Value : "*", fenv.BaseUserAnnotationsBySystem);
                if (anns != null && kept != null && !(anns.Value["value"] is JsonArray cur && cur.Count > 0))
                {
                    anns.Value["value"] = kept.Value.DeepClone();
                }
            }
            var addedFiles = fenv.ForeignFiles.Where(f => !MapModule.ContainsKey(f.Item1, targetFiles)).ToList();
            if (addedFiles.Count == 0 && string.Equals(before, tEnv.ToJsonString(), StringComparison.Ordinal))
            {
                return FSharpResult<byte[], Tuple<string, string>>.NewOk(targetAasxBytes);
            }
            return FSharpResult<byte[], Tuple<string, string>>.NewOk(finalizeModifiedAasxWorkingFiles(targetFiles, tEnv, ListModule.OfSeq(addedFiles)));
        }

        /// <summary>Validates and collects the package path of every File element in the tree.</summary>
        internal static void RegisterReferencedAttachmentPaths(SortedSet<string> paths, FSharpRef<FSharpOption<Tuple<string, string>>> error, JsonNode node)
        {
            if (node is JsonObject o)
            {
                if (GetJsonStringValue(o, "modelType") == "File")
                {
                    ValidateAttachmentPath(paths, error, GetStringOrEmpty(o["value"]));
                }
                foreach (KeyValuePair<string, JsonNode> kv in o)
                {
                    if (kv.Value != null && kv.Key != "semanticId") RegisterReferencedAttachmentPaths(paths, error, kv.Value);
                }
            }
            else if (node is JsonArray a)
            {
                foreach (JsonNode item in a)
                {
                    if (item != null) RegisterReferencedAttachmentPaths(paths, error, item);
                }
            }
        }

        /// <summary>
        /// Every file the manifest's foreignFiles lists must be in the package with the listed size
        /// and sha256; a mismatch throws, and the caller reports the package as tampered.
        /// </summary>
        internal static void verifyStagedForeignFiles(FSharpMap<string, byte[]> attachments, JsonObject manifest, Unit unitVar)
        {
            foreach (JsonObject f in manifest["foreignFiles"].AsArray().OfType<JsonObject>())
            {
                string path = GetJsonStringValue(f, "path").Replace('\\', '/').TrimStart('/');
                FSharpOption<byte[]> bytes = MapModule.TryFind(path, attachments);
                if (bytes == null)
                {
                    throw new InvalidOperationException("Foreign file missing from package: " + path);
                }
                if (f["bytes"] is JsonValue len && len.GetValue<int>() != bytes.Value.Length)
                {
                    throw new InvalidOperationException("Foreign file length mismatch: " + path);
                }
                string sha = GetJsonStringValue(f, "sha256");
                if (sha.Length > 0 && !ShaDigestsMatch(sha256Tag(bytes.Value), sha))
                {
                    throw new InvalidOperationException("Foreign file hash mismatch: " + path);
                }
            }
        }

        /// <summary>
        /// Adds each identified foreign submodel the package lacks and links it from its system's
        /// shell (the first shell when the id names no system).
        /// </summary>
        internal static byte[] injectSubmodelsIntoZipEntries(FSharpList<Tuple<string, JsonObject>> identified, FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>> entriesResult, Unit unitVar)
        {
            FSharpMap<string, byte[]> files = entriesResult.ResultValue;
            FSharpOption<JsonObject> envOpt = tryParsePrimaryEnvironmentJsonFromFiles(files);
            if (envOpt == null)
            {
                return createDeterministicZip(MapModule.ToList(files));
            }
            JsonObject env = envOpt.Value;
            if (env["assetAdministrationShells"] is not JsonArray shells)
            {
                shells = new JsonArray();
                env["assetAdministrationShells"] = shells;
            }
            if (env["submodels"] is not JsonArray sms)
            {
                sms = new JsonArray();
                env["submodels"] = sms;
            }
            var have = new HashSet<string>(sms.OfType<JsonObject>().Select(o => GetJsonStringValue(o, "id")), StringComparer.Ordinal);
            foreach (Tuple<string, JsonObject> entry in identified)
            {
                if (!have.Add(entry.Item1)) continue;
                var clone = (JsonObject)entry.Item2.DeepClone();
                NormalizeSubmodelIfPresent(clone);
                sms.Add(clone);
                FSharpOption<JsonObject> shell = FindSystemSubmodel(shells, entry.Item1);
                if (shell != null) LinkShellSubmodelRefs(shell.Value, FSharpList<string>.Cons(entry.Item1, FSharpList<string>.Empty));
            }
            return finalizeModifiedAasxWorkingFiles(files, env, FSharpList<Tuple<string, byte[]>>.Empty);
        }

        /// <summary>
        /// Gives the built package the repository shell's identity: every id is moved from the built
        /// primary shell's namespace into the repository shell's (RemapTargetIdentifier), the
        /// primary shell takes the repository shell's id, names and asset information, product
        /// submodels pass through mergePhysicalSmFn, and the foreign submodels are added.
        /// </summary>
        internal static byte[] rewriteAasxWithRepositoryShell(JsonObject existingShellObj, string targetSmPrefix, FSharpFunc<JsonObject, JsonObject> mergePhysicalSmFn, FSharpList<JsonObject> foreignSubmodels, string existingShellId, FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>> existingFilesResult, Unit unitVar)
        {
            FSharpMap<string, byte[]> files = existingFilesResult.ResultValue;
            FSharpOption<JsonObject> envOpt = tryParsePrimaryEnvironmentJsonFromFiles(files);
            if (envOpt == null || envOpt.Value["assetAdministrationShells"] is not JsonArray shells || shells.Count == 0 || shells[0] is not JsonObject primary)
            {
                return injectSubmodelsIntoZipEntries(ListModule.Choose(IdentifiedObjectMapper.Instance, foreignSubmodels), existingFilesResult, null);
            }
            JsonObject env = envOpt.Value;
            FSharpList<string> primaryRefs = AasRepoEngine.extractShellSubmodelRefs(primary);
            var oldPrimaryShellId = new FSharpRef<string>(GetJsonStringValue(primary, "id"));
            string oldSeq = primaryRefs.FirstOrDefault(r => r.EndsWith(":SequenceControlData", StringComparison.Ordinal));
            string oldAid = primaryRefs.FirstOrDefault(r => r.StartsWith("urn:melronor:aas:aid:", StringComparison.Ordinal));
            var oldSeqOpt = new FSharpRef<FSharpOption<string>>(oldSeq == null ? null : FSharpOption<string>.Some(oldSeq));
            var oldAidOpt = new FSharpRef<FSharpOption<string>>(oldAid == null ? null : FSharpOption<string>.Some(oldAid));
            var oldSmPrefixOpt = new FSharpRef<FSharpOption<string>>(oldAid == null ? null : FSharpOption<string>.Some(oldAid.Substring("urn:melronor:aas:aid:".Length)));
            string targetPrimarySeqId = string.IsNullOrWhiteSpace(targetSmPrefix) ? (oldSeq ?? "") : "urn:melronor:aas:sm:system:" + targetSmPrefix + ":SequenceControlData";
            bool isPeer = existingShellId.StartsWith("urn:melronor:aas:shell:system:", StringComparison.Ordinal);
            FSharpFunc<string, string> remap = FSharpFunc<string, string>.FromConverter(v =>
                RemapTargetIdentifier(targetSmPrefix, existingShellId, isPeer, targetPrimarySeqId, oldPrimaryShellId, oldSeqOpt, oldAidOpt, oldSmPrefixOpt, v));
            rebindAasJsonIdentities(remap, env);
            primary["id"] = existingShellId;
            foreach (string key in new[] { "idShort", "displayName", "description", "assetInformation" })
            {
                if (existingShellObj[key] != null) primary[key] = existingShellObj[key].DeepClone();
            }
            if (env["submodels"] is JsonArray sms)
            {
                for (int i = 0; i < sms.Count; i++)
                {
                    if (sms[i] is JsonObject sm)
                    {
                        JsonObject merged = mergePhysicalSmFn.Invoke(sm);
                        if (!ReferenceEquals(merged, sm)) sms[i] = merged.Parent == null ? merged : merged.DeepClone();
                    }
                }
            }
            byte[] rewritten = finalizeModifiedAasxWorkingFiles(files, env, FSharpList<Tuple<string, byte[]>>.Empty);
            return injectForeignSubmodelsIntoBuiltAasx(foreignSubmodels, rewritten);
        }
    }
}
