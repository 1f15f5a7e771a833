using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using AasRepositoryHelpers;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// <summary>
    /// Core store operations of the repository: package ingest and lookup, registration from the
    /// IR, staging, element mutation and the non-core package files kept per shell.
    /// </summary>
    public partial class TriPlaneAasRepository
    {
        /// <summary>Runs the work while holding the repository lock.</summary>
        public T WithRepositoryLock<T>(FSharpFunc<Unit, T> work)
        {
            lock (this.repoGate)
            {
                return work.Invoke(null);
            }
        }

        public FSharpOption<AasSubmodelDoc> TryGetSubmodel(string smIdOrShort)
        {
            lock (this.repoGate)
            {
                var key = this.resolveSubmodelKeyUnsafe(smIdOrShort);
                return key == null ? null : MapModule.TryFind(key.Value, this.submodels);
            }
        }

        internal string coldPackagePath(string dir, string shaHex) =>
            Path.Combine(dir, "packages", shaHex + ".aasx");

        /// <summary>
        /// The stored package bytes with their bare hex hash. A blank hash means the latest
        /// package. Packages not held in memory are read from the cold store when one is set.
        /// </summary>
        public FSharpOption<Tuple<string, byte[]>> TryGetPackageBytes(FSharpOption<string> shaOrLatestOpt)
        {
            lock (this.repoGate)
            {
                FSharpOption<string> keyOpt = (shaOrLatestOpt == null || string.IsNullOrWhiteSpace(shaOrLatestOpt.Value))
                    ? this.latestPackageShaOpt
                    : this.normalizeShaHex(shaOrLatestOpt.Value);
                if (keyOpt == null)
                {
                    return null;
                }
                string key = keyOpt.Value;
                if (this.inMemoryPackages.TryGetValue(key, out var bytes))
                {
                    return FSharpOption<Tuple<string, byte[]>>.Some(new Tuple<string, byte[]>(key, bytes));
                }
                if (this.coldStoreDirOpt != null)
                {
                    string path = this.coldPackagePath(this.coldStoreDirOpt.Value, key);
                    if (File.Exists(path))
                    {
                        return FSharpOption<Tuple<string, byte[]>>.Some(new Tuple<string, byte[]>(key, File.ReadAllBytes(path)));
                    }
                }
                return null;
            }
        }

        internal string nextTxIdUnsafe()
        {
            this.txCounter = this.txCounter + 1;
            return $"tx-{DateTime.UtcNow:yyyyMMddHHmmss}-{this.txCounter:D4}";
        }

        /// <summary>Puts shells and submodels into the committed maps, keeping their raw JSON.</summary>
        internal void commitDocsUnsafe(FSharpList<AasShellDoc> allShells, FSharpList<AasSubmodelDoc> subs, FSharpOption<string> envJsonOpt)
        {
            foreach (var sh in allShells)
            {
                this.shells = MapModule.Add(sh.idValue, sh, this.shells);
                this.rawShellJsonById = MapModule.Remove(sh.idValue, this.rawShellJsonById);
            }
            foreach (var sm in subs)
            {
                this.submodels = MapModule.Add(sm.idValue, sm, this.submodels);
                this.rawSubmodelJsonById = MapModule.Remove(sm.idValue, this.rawSubmodelJsonById);
            }
            if (envJsonOpt != null && JsonNode.Parse(envJsonOpt.Value) is JsonObject env)
            {
                foreach (var (arrName, isShell) in new[] { ("assetAdministrationShells", true), ("submodels", false), ("conceptDescriptions", false) })
                {
                    if (env[arrName] is JsonArray arr)
                    {
                        foreach (var item in arr)
                        {
                            if (item is JsonObject o && o["id"] is JsonValue idv && idv.TryGetValue(out string id))
                            {
                                string raw = this.toCanonicalRawJson(o);
                                if (arrName == "conceptDescriptions")
                                    this.rawConceptDescJsonById = MapModule.Add(id, raw, this.rawConceptDescJsonById);
                                else if (isShell && MapModule.ContainsKey(id, this.shells))
                                    this.rawShellJsonById = MapModule.Add(id, raw, this.rawShellJsonById);
                                else if (!isShell && MapModule.ContainsKey(id, this.submodels))
                                    this.rawSubmodelJsonById = MapModule.Add(id, raw, this.rawSubmodelJsonById);
                            }
                        }
                    }
                }
            }
            this.latestShellIds = ListModule.Map(AasFunctions.ShellIdExtractor.Instance, allShells);
            this.latestSubmodelIds = ListModule.Map(AasFunctions.SubmodelIdExtractor.Instance, subs);
            this.upsertDescriptorsForEnvironmentUnsafe(allShells, subs);
        }

        /// <summary>
        /// Verifies the package, commits its shells and submodels, keeps the bytes and, when asked,
        /// writes them to the cold store. The package's HMI tags (for a lean package, those of a
        /// build of its source) become the hot HMI slot.
        /// </summary>
        internal FSharpResult<AasxIngestResult, Tuple<string, string>> IngestAasxWithPersistence(byte[] aasxBytes, bool persist)
        {
            var verified = AasxPackageEngine.inspectAndVerify(aasxBytes);
            if (verified.IsError)
            {
                return FSharpResult<AasxIngestResult, Tuple<string, string>>.NewError(verified.ErrorValue);
            }
            var v = verified.ResultValue;
            string sha = this.fileSha(aasxBytes);
            var allShells = FSharpList<AasShellDoc>.Cons(v.PrimaryShell, v.ChildShells);
            AasxIngestResult result;
            lock (this.repoGate)
            {
                string txId = this.nextTxIdUnsafe();
                this.commitDocsUnsafe(allShells, v.Submodels, string.IsNullOrWhiteSpace(v.EnvironmentV3Json) ? null : FSharpOption<string>.Some(v.EnvironmentV3Json));
                if (!this.inMemoryPackages.ContainsKey(sha))
                {
                    this.inMemoryOrder.Add(sha);
                }
                this.inMemoryPackages[sha] = aasxBytes;
                if (!this.packageSummaries.ContainsKey(sha))
                {
                    this.packageOrder.Add(sha);
                }
                this.packageSummaries[sha] = new AasxPackageSummary("sha256:" + sha, aasxBytes.Length, v.ProjectName, v.ProjectUid, v.PrimaryShell.idValue, v.SourceSha256, v.TwinBindingSha256, v.SealDigest, v.TargetProfile, v.Entries.Length);
                this.latestPackageShaOpt = FSharpOption<string>.Some(sha);
                this.latestEnvironmentV3JsonOpt = string.IsNullOrWhiteSpace(v.EnvironmentV3Json) ? null : FSharpOption<string>.Some(v.EnvironmentV3Json);
                bool persisted = false;
                string stagingPath = "memory://aasx/" + sha;
                if (persist && this.coldStoreDirOpt != null)
                {
                    string dir = this.coldStoreDirOpt.Value;
                    string path = this.coldPackagePath(dir, sha);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, aasxBytes);
                    this.writeColdIndexUnsafe(dir);
                    this.persistPart2IfConfiguredUnsafe();
                    persisted = true;
                    stagingPath = path;
                }
                result = new AasxIngestResult(txId, "sha256:" + sha, v.PrimaryShell.idValue, stagingPath, "COMMITTED", persisted, v.PrimaryShell, v.ChildShells, v.Submodels, v.Entries.Length, aasxBytes.Length);
            }
            // A lean package (a studio save) carries no hmi-tags.json: its tags are those of a build
            // of its verified source.
            string hmiTags = v.HmiTagsJson;
            if (string.IsNullOrWhiteSpace(hmiTags))
            {
                var rebuilt = AasxPackageEngine.buildPackage(v.SourceDs2, null, null, 10, null, null);
                hmiTags = rebuilt.IsOk ? rebuilt.ResultValue.HmiTagsJson : "";
            }
            if (!string.IsNullOrWhiteSpace(hmiTags))
            {
                lock (this.hotWriteGate)
                {
                    int next = 1 - System.Threading.Volatile.Read(ref this.activeHotHmiIdx);
                    this.hotHmiBuffers[next] = FSharpOption<string>.Some(hmiTags);
                    System.Threading.Volatile.Write(ref this.activeHotHmiIdx, next);
                }
            }
            return FSharpResult<AasxIngestResult, Tuple<string, string>>.NewOk(result);
        }

        /// <summary>Builds the type 2 environment from the IR and commits it.</summary>
        internal AasRegistrationResult RegisterType2Model(FSharpOption<Melronor.Core.SdfDocument> sdfOpt, ControlProjectIr ir, VerificationReport report)
        {
            var promo = SandboxPolicy.computeSandboxPromotion(ir, report);
            var env = AasType2Model.buildType2Environment(sdfOpt, ir, report, promo, null, null, null, null, null, null, 0, null, MapModule.Empty<string, FSharpList<Tuple<string, string, string, string>>>());
            var allShells = FSharpList<AasShellDoc>.Cons(env.Item1, env.Item2);
            var subs = ListModule.Append(env.Item3, env.Item4);
            lock (this.repoGate)
            {
                string txId = this.nextTxIdUnsafe();
                this.commitDocsUnsafe(allShells, subs, null);
                this.persistPart2IfConfiguredUnsafe();
                return new AasRegistrationResult(txId, env.Item1.idValue, "memory://type2/" + txId, "REGISTERED", env.Item1, subs);
            }
        }

        /// <summary>
        /// Writes the promotion outcome onto the project's committed SequenceControlData
        /// submodels and gives how many were updated.
        /// </summary>
        internal int ApplyPromotion(string projectName, SandboxPromotionResult promotion)
        {
            lock (this.repoGate)
            {
                int updated = 0;
                foreach (var kv in this.submodels.ToList())
                {
                    var sm = kv.Value;
                    var nameOpt = MapModule.TryFind("ProjectName", sm.elementsValue);
                    if (string.Equals(sm.idShortValue, "SequenceControlData", StringComparison.Ordinal) && nameOpt != null && string.Equals(nameOpt.Value, projectName, StringComparison.Ordinal))
                    {
                        var elems = MapModule.Add("SandboxPromoted", promotion.promoted ? "true" : "false",
                            MapModule.Add("SandboxTargetVersion", promotion.targetVersion ?? "",
                            MapModule.Add("SandboxPromotionReason", promotion.reason ?? "", sm.elementsValue)));
                        this.submodels = MapModule.Add(kv.Key, new AasSubmodelDoc(sm.idValue, sm.idShortValue, sm.displayNameValue, sm.semanticIdValue, sm.summaryValue, elems, sm.structuredElementsValue), this.submodels);
                        this.rawSubmodelJsonById = MapModule.Remove(kv.Key, this.rawSubmodelJsonById);
                        updated = updated + 1;
                    }
                }
                return updated;
            }
        }

        /// <summary>
        /// Decodes a package into a transaction row without touching the committed store. A
        /// "STAGED" row also enters the staging area until it is committed.
        /// </summary>
        internal FSharpResult<JsonObject, Tuple<int, string, string>> StageAasxTransactionInternal(byte[] aasxBytes, FSharpOption<string> explicitTxIdOpt, string status)
        {
            var verified = AasxPackageEngine.inspectAndVerify(aasxBytes);
            if (verified.IsError)
            {
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(422, verified.ErrorValue.Item1, verified.ErrorValue.Item2));
            }
            var v = verified.ResultValue;
            string sha = this.fileSha(aasxBytes);
            var allShells = FSharpList<AasShellDoc>.Cons(v.PrimaryShell, v.ChildShells);
            var failures = new List<string>();
            if (v.Submodels.IsEmpty) failures.Add("Package holds no submodels.");
            var shellIds = new HashSet<string>(StringComparer.Ordinal);
            foreach (var sh in allShells)
            {
                if (!shellIds.Add(sh.idValue)) failures.Add($"Shell id repeats: {sh.idValue}");
            }
            var validation = new AasStagingValidation(failures.Count == 0, true, !v.Submodels.IsEmpty, true, failures.Count == 0, true, true, ListModule.OfSeq(failures));
            lock (this.repoGate)
            {
                string txId = (explicitTxIdOpt != null && !string.IsNullOrWhiteSpace(explicitTxIdOpt.Value)) ? explicitTxIdOpt.Value.Trim() : this.nextTxIdUnsafe();
                var entry = new StagedTxEntry(txId, v.PrimaryShell.idValue, "AASX", "staging://" + txId, status,
                    DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture),
                    validation, FSharpOption<AasShellDoc>.Some(v.PrimaryShell), allShells, v.Submodels,
                    FSharpList<Tuple<string, string>>.Empty, FSharpList<Tuple<string, string>>.Empty, FSharpList<Tuple<string, string>>.Empty,
                    string.IsNullOrWhiteSpace(v.EnvironmentV3Json) ? null : FSharpOption<string>.Some(v.EnvironmentV3Json),
                    FSharpOption<string>.Some("sha256:" + sha), FSharpOption<byte[]>.Some(aasxBytes));
                this.recordTxHistoryUnsafe(entry);
                if (string.Equals(status, "STAGED", StringComparison.Ordinal))
                {
                    this.stagingArea = MapModule.Add(txId, new Tuple<AasShellDoc, FSharpList<AasSubmodelDoc>>(v.PrimaryShell, v.Submodels), this.stagingArea);
                }
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(this.StagingEntryToJson(this.SummarizeEntryUnsafe(entry)));
            }
        }

        /// <summary>Every committed submodel as IDTA JSON with its strong ETag, in id order.</summary>
        public FSharpList<Tuple<JsonObject, string>> ListSubmodelsIdtaWithEtag(bool withHotOverlay)
        {
            var hot = withHotOverlay ? this.hotBuffers[System.Threading.Volatile.Read(ref this.activeHotIdx)] : null;
            lock (this.repoGate)
            {
                return ListModule.Choose(FSharpFunc<string, FSharpOption<Tuple<JsonObject, string>>>.FromConverter(id => this.getSubmodelJsonAndEtagUnsafe(id, hot)),
                    ListModule.OfSeq(this.submodels.Select(kv => kv.Key)));
            }
        }

        /// <summary>
        /// Serializes the committed store (optionally only the given shells and submodels) as a
        /// snapshot package. The stored files of the latest package go along as supplementary
        /// files; with includeConceptDescriptions the stored concept descriptions are added.
        /// </summary>
        internal FSharpOption<Tuple<string, byte[]>> TrySerializeEnvironmentAasxWithOptions(FSharpList<string> aasIdsFilter, FSharpList<string> submodelIdsFilter, bool includeConceptDescriptions)
        {
            FSharpList<AasShellDoc> selShells;
            FSharpList<AasSubmodelDoc> selSubs;
            FSharpList<JsonObject> cds;
            lock (this.repoGate)
            {
                var shellSet = new HashSet<string>(aasIdsFilter ?? FSharpList<string>.Empty, StringComparer.Ordinal);
                var smSet = new HashSet<string>(submodelIdsFilter ?? FSharpList<string>.Empty, StringComparer.Ordinal);
                selShells = ListModule.OfSeq(this.shells.Select(kv => kv.Value).Where(s => shellSet.Count == 0 || shellSet.Contains(s.idValue)));
                selSubs = ListModule.OfSeq(this.submodels.Select(kv => kv.Value).Where(s => smSet.Count == 0 || smSet.Contains(s.idValue)));
                cds = includeConceptDescriptions
                    ? ListModule.OfSeq(this.rawConceptDescJsonById.Select(kv => JsonNode.Parse(kv.Value) as JsonObject).Where(o => o != null))
                    : FSharpList<JsonObject>.Empty;
            }
            if (selShells.IsEmpty)
            {
                return null;
            }
            var latest = this.TryGetPackageBytes(null);
            FSharpMap<string, byte[]> files = MapModule.Empty<string, byte[]>();
            if (latest != null)
            {
                var entries = AasxPackageEngine.readBoundedZipEntries(latest.Value.Item2);
                if (entries.IsOk) files = entries.ResultValue;
            }
            return FSharpOption<Tuple<string, byte[]>>.Some(AasxPackageEngine.serializeType2SnapshotAasxWithConceptDescriptions(selShells, selSubs, cds, files));
        }

        internal static FSharpOption<JsonArray> childArrayOf(JsonObject el)
        {
            if (el["value"] is JsonArray v) return FSharpOption<JsonArray>.Some(v);
            if (el["statements"] is JsonArray st) return FSharpOption<JsonArray>.Some(st);
            return null;
        }

        internal static JsonObject findChild(JsonArray arr, FSharpChoice<string, int> step)
        {
            if (step is FSharpChoice<string, int>.Choice2Of2 idx)
            {
                return (idx.Item >= 0 && idx.Item < arr.Count) ? arr[idx.Item] as JsonObject : null;
            }
            string name = ((FSharpChoice<string, int>.Choice1Of2)step).Item;
            return arr.OfType<JsonObject>().FirstOrDefault(o => o["idShort"] is JsonValue iv && iv.TryGetValue(out string s) && string.Equals(s, name, StringComparison.Ordinal));
        }

        /// <summary>
        /// Patches (or, with isInsert, appends) one submodel element addressed by its idShort path
        /// and stores the submodel's new raw JSON. Returns the element and the new ETag.
        /// </summary>
        internal FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> MutateSubmodelElementInternal(string smIdOrShort, string idShortPath, JsonNode patchNode, bool valueOnlyPatch, FSharpOption<string> ifMatchOpt, bool isInsert)
        {
            var err = new Func<int, string, string, FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>>((c, code, msg) =>
                FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(c, code, msg)));
            var stepsOpt = this.trySplitIdShortPath(idShortPath);
            if (stepsOpt == null || stepsOpt.Value.IsEmpty)
            {
                return err(400, "AAS-E400_INVALID_ELEMENT_PATH", $"Invalid idShort path: {idShortPath}");
            }
            var steps = stepsOpt.Value;
            lock (this.repoGate)
            {
                var keyOpt = this.resolveSubmodelKeyUnsafe(smIdOrShort);
                var current = keyOpt == null ? null : this.getSubmodelJsonAndEtagUnsafe(keyOpt.Value, null);
                if (current == null)
                {
                    return err(404, "AAS-E404_SUBMODEL_NOT_FOUND", $"Submodel not found: {smIdOrShort}");
                }
                if (!AasRepositoryPreconditions.checkIfMatch(ifMatchOpt, FSharpOption<string>.Some(current.Value.Item2)))
                {
                    return err(412, "AAS-E412_ETAG_MISMATCH", "The submodel changed since it was read (HTTP 412).");
                }
                var smObj = (JsonObject)current.Value.Item1.DeepClone();
                if (this.isSealedSequenceControlJson(smObj) && !this.isZoneBSequencePath(steps))
                {
                    return err(403, "AAS-E403_PROTECTED_SUBMODEL", "The compiler-owned SequenceControlData is sealed outside Zone B.");
                }
                if (!(smObj["submodelElements"] is JsonArray container))
                {
                    container = new JsonArray();
                    smObj["submodelElements"] = container;
                }
                var parentSteps = ListModule.Take(steps.Length - 1, steps);
                foreach (var step in parentSteps)
                {
                    var child = findChild(container, step);
                    var nextArr = child == null ? null : childArrayOf(child);
                    if (nextArr == null)
                    {
                        return err(404, "AAS-E404_SUBMODEL_ELEMENT_NOT_FOUND", $"Submodel element not found: {idShortPath}");
                    }
                    container = nextArr.Value;
                }
                var last = ListModule.Last(steps);
                var target = findChild(container, last);
                JsonNode resultNode;
                if (isInsert)
                {
                    if (target != null)
                    {
                        return err(409, "AAS-E409_SUBMODEL_ELEMENT_EXISTS", $"Submodel element already exists: {idShortPath}");
                    }
                    resultNode = patchNode.DeepClone();
                    container.Add(resultNode);
                }
                else
                {
                    if (target == null)
                    {
                        return err(404, "AAS-E404_SUBMODEL_ELEMENT_NOT_FOUND", $"Submodel element not found: {idShortPath}");
                    }
                    if (valueOnlyPatch)
                    {
                        target["value"] = patchNode?.DeepClone();
                    }
                    else if (patchNode is JsonObject patchObj)
                    {
                        foreach (var kv in patchObj.ToList())
                        {
                            target[kv.Key] = kv.Value?.DeepClone();
                        }
                    }
                    else
                    {
                        return err(400, "AAS-E400_INVALID_PATCH_PAYLOAD", "PATCH body must be a SubmodelElement JSON object.");
                    }
                    resultNode = target;
                }
                var valid = this.validateSubmodelJsonConstraints(smObj);
                if (valid.IsError)
                {
                    return FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewError(valid.ErrorValue);
                }
                string raw = this.toCanonicalRawJson(smObj);
                this.rawSubmodelJsonById = MapModule.Add(keyOpt.Value, raw, this.rawSubmodelJsonById);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>.NewOk(new Tuple<JsonNode, string>(resultNode.DeepClone(), this.makeStrongEtag(raw)));
            }
        }

        /// <summary>
        /// Checks that files can be kept for a shell: every path must be a safe relative package
        /// path, and a path already kept for the shell with other bytes is a conflict.
        /// </summary>
        internal FSharpResult<Unit, Tuple<int, string, string>> CheckStudioForeignFilesImport(string shellId, FSharpList<Tuple<string, byte[]>> files)
        {
            lock (this.repoGate)
            {
                var existing = MapModule.TryFind(shellId ?? "", this.studioForeignFiles);
                foreach (var f in files)
                {
                    string path = (f.Item1 ?? "").Replace('\\', '/').TrimStart('/');
                    if (string.IsNullOrEmpty(path) || Array.IndexOf(path.Split('/'), "..") >= 0)
                    {
                        return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(422, "AAS-E422_INVALID_AASX_PACKAGE", $"Attachment path is not allowed: {f.Item1}"));
                    }
                    var kept = existing == null ? null : MapModule.TryFind(path, existing.Value);
                    if (kept != null && !string.Equals(kept.Value.Item1, this.fileSha(f.Item2 ?? Array.Empty<byte>()), StringComparison.Ordinal))
                    {
                        return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(409, "AAS-E409_ATTACHMENT_PATH_CONFLICT", $"Attachment path already holds other content: {path}"));
                    }
                }
                return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
            }
        }

        /// <summary>Keeps non-core package files for a shell, keyed by path, replacing older bytes.</summary>
        internal FSharpResult<Unit, Tuple<int, string, string>> StoreStudioForeignFiles(string shellId, FSharpList<Tuple<string, byte[]>> files)
        {
            lock (this.repoGate)
            {
                var perShell = MapModule.TryFind(shellId ?? "", this.studioForeignFiles);
                var map = perShell == null ? MapModule.Empty<string, Tuple<string, int, FSharpOption<byte[]>>>() : perShell.Value;
                foreach (var f in files)
                {
                    string path = (f.Item1 ?? "").Replace('\\', '/').TrimStart('/');
                    if (string.IsNullOrEmpty(path) || Array.IndexOf(path.Split('/'), "..") >= 0)
                    {
                        return FSharpResult<Unit, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(422, "AAS-E422_INVALID_AASX_PACKAGE", $"Attachment path is not allowed: {f.Item1}"));
                    }
                    var bytes = f.Item2 ?? Array.Empty<byte>();
                    map = MapModule.Add(path, new Tuple<string, int, FSharpOption<byte[]>>(this.fileSha(bytes), bytes.Length, FSharpOption<byte[]>.Some(bytes)), map);
                }
                this.studioForeignFiles = MapModule.Add(shellId ?? "", map, this.studioForeignFiles);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
            }
        }

        /// <summary>
        /// Reads kept files by path, looking in the given shells in order; the first shell holding
        /// a path wins. A path no shell holds is a 404.
        /// </summary>
        internal FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>> ReadStudioForeignFilesAcrossShells(FSharpList<string> shellIds, FSharpList<string> paths)
        {
            lock (this.repoGate)
            {
                if (this.studioForeignFilesLoadError != null)
                {
                    return FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(500, "AAS-E500_ATTACHMENT_STORE_UNREADABLE", this.studioForeignFilesLoadError.Value));
                }
                var found = new List<Tuple<string, byte[]>>();
                foreach (var raw in paths)
                {
                    string path = (raw ?? "").Replace('\\', '/').TrimStart('/');
                    byte[] data = null;
                    foreach (var shellId in shellIds)
                    {
                        var perShell = MapModule.TryFind(shellId ?? "", this.studioForeignFiles);
                        var hit = perShell == null ? null : MapModule.TryFind(path, perShell.Value);
                        if (hit != null && hit.Value.Item3 != null)
                        {
                            data = hit.Value.Item3.Value;
                            break;
                        }
                    }
                    if (data == null)
                    {
                        return FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(404, "AAS-E404_ATTACHMENT_NOT_FOUND", $"Attachment not found: {path}"));
                    }
                    found.Add(new Tuple<string, byte[]>(path, data));
                }
                return FSharpResult<FSharpList<Tuple<string, byte[]>>, Tuple<int, string, string>>.NewOk(ListModule.OfSeq(found));
            }
        }

        /// <summary>The kept files of one shell as (path, sha256, bytes) rows in path order.</summary>
        internal JsonArray StudioForeignFileIndex(string shellId)
        {
            lock (this.repoGate)
            {
                var arr = new JsonArray();
                var perShell = MapModule.TryFind(shellId ?? "", this.studioForeignFiles);
                if (perShell != null)
                {
                    foreach (var kv in perShell.Value)
                    {
                        arr.Add(new JsonObject { ["path"] = kv.Key, ["sha256"] = "sha256:" + kv.Value.Item1, ["bytes"] = kv.Value.Item2 });
                    }
                }
                return arr;
            }
        }
    }
}
