using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// <summary>
    /// Descriptor reads, deletes, staging commit/discard and the binary reads (staged package,
    /// shell thumbnail, file attachments) of the AAS Part 2 API, over the committed store.
    /// </summary>
    public partial class TriPlaneAasRepository
    {
        private static FSharpResult<T, Tuple<int, string, string>> repoErr<T>(int status, string code, string msg) =>
            FSharpResult<T, Tuple<int, string, string>>.NewError(new Tuple<int, string, string>(status, code, msg));

        private FSharpOption<Tuple<JsonObject, string>> descriptorWithEtagUnsafe(System.Collections.Generic.Dictionary<string, string> store, string id)
        {
            if (id == null || !store.TryGetValue(id, out var raw) || !(JsonNode.Parse(raw) is JsonObject desc))
            {
                return null;
            }
            return FSharpOption<Tuple<JsonObject, string>>.Some(new Tuple<JsonObject, string>(desc, this.makeStrongEtag(raw)));
        }

        /// <summary>
        /// Writes the committed Part 2 state (shells, submodels, concept descriptions and the
        /// descriptors, each as its IDTA JSON) to part2.json in the cold-store directory, through a
        /// temp file moved over the target like index.json.
        /// </summary>
        internal void writePart2StateUnsafe(string dir)
        {
            var root = new JsonObject { ["schema"] = JsonValue.Create("melronor-aas-part2-state/1.0") };
            var shellsArr = new JsonArray();
            foreach (var kv in this.shells)
            {
                var sh = this.getShellJsonAndEtagUnsafe(kv.Key);
                if (sh != null) shellsArr.Add(sh.Value.Item1.DeepClone());
            }
            var smsArr = new JsonArray();
            foreach (var kv in this.submodels)
            {
                var sm = this.getSubmodelJsonAndEtagUnsafe(kv.Key, null);
                if (sm != null) smsArr.Add(sm.Value.Item1.DeepClone());
            }
            var cdArr = new JsonArray();
            foreach (var kv in this.rawConceptDescJsonById)
            {
                cdArr.Add(JsonNode.Parse(kv.Value));
            }
            var shellDescs = new JsonArray();
            foreach (var kv in this.shellDescriptors.OrderBy(kv => kv.Key, System.StringComparer.Ordinal)) shellDescs.Add(JsonNode.Parse(kv.Value));
            var smDescs = new JsonArray();
            foreach (var kv in this.submodelDescriptors.OrderBy(kv => kv.Key, System.StringComparer.Ordinal)) smDescs.Add(JsonNode.Parse(kv.Value));
            root["assetAdministrationShells"] = shellsArr;
            root["submodels"] = smsArr;
            root["conceptDescriptions"] = cdArr;
            root["shellDescriptors"] = shellDescs;
            root["submodelDescriptors"] = smDescs;
            var json = root.ToJsonString(this.jsonOpts).Replace("\r\n", "\n") + "\n";
            System.IO.Directory.CreateDirectory(dir);
            var tmp = System.IO.Path.Combine(dir, $"part2.{System.Guid.NewGuid().ToString("N")}.tmp");
            System.IO.File.WriteAllText(tmp, json, this.utf8NoBom);
            System.IO.File.Move(tmp, System.IO.Path.Combine(dir, "part2.json"), true);
        }

        /// <summary>
        /// Creates or replaces a shell from its IDTA JSON. A stale If-Match is 412; the stored JSON
        /// and its descriptor follow the new content.
        /// </summary>
        internal FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> UpsertShellJson(JsonObject shObj, FSharpOption<string> ifMatchOpt)
        {
            string id = AasRepoEngine.jStr(shObj, "id");
            if (string.IsNullOrWhiteSpace(id))
            {
                return repoErr<Tuple<JsonObject, FSharpOption<string>>>(400, "AAS-E400_MISSING_SHELL_ID", "AAS Shell JSON needs an id.");
            }
            lock (this.repoGate)
            {
                var current = this.getShellJsonAndEtagUnsafe(id);
                if (current != null && !AasRepositoryPreconditions.checkIfMatch(ifMatchOpt, FSharpOption<string>.Some(current.Value.Item2)))
                {
                    return repoErr<Tuple<JsonObject, FSharpOption<string>>>(412, "AAS-E412_ETAG_MISMATCH", "The AAS Shell changed since it was read (HTTP 412).");
                }
                var valid = this.validateShellJsonConstraints(shObj);
                if (valid.IsError)
                {
                    return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(valid.ErrorValue);
                }
                AasShellDoc doc = AasxPackageEngine.shellDocOfIdtaJson(shObj);
                string raw = this.toCanonicalRawJson(shObj);
                this.shells = MapModule.Add(id, doc, this.shells);
                this.rawShellJsonById = MapModule.Add(id, raw, this.rawShellJsonById);
                if (!ListModule.Contains(id, this.latestShellIds))
                {
                    this.latestShellIds = ListModule.Append(this.latestShellIds, FSharpList<string>.Cons(id, FSharpList<string>.Empty));
                }
                this.upsertDescriptorsForEnvironmentUnsafe(FSharpList<AasShellDoc>.Cons(doc, FSharpList<AasShellDoc>.Empty), FSharpList<AasSubmodelDoc>.Empty);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<JsonObject, FSharpOption<string>>((JsonObject)shObj.DeepClone(), FSharpOption<string>.Some(this.makeStrongEtag(raw))));
            }
        }

        /// <summary>Creates or replaces a submodel from its IDTA JSON, with the same rules as a shell.</summary>
        internal FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> UpsertSubmodelJson(JsonObject smObj, FSharpOption<string> ifMatchOpt)
        {
            string id = AasRepoEngine.jStr(smObj, "id");
            if (string.IsNullOrWhiteSpace(id))
            {
                return repoErr<Tuple<JsonObject, FSharpOption<string>>>(400, "AAS-E400_MISSING_SUBMODEL_ID", "Submodel JSON needs an id.");
            }
            lock (this.repoGate)
            {
                var current = this.getSubmodelJsonAndEtagUnsafe(id, null);
                if (current != null && !AasRepositoryPreconditions.checkIfMatch(ifMatchOpt, FSharpOption<string>.Some(current.Value.Item2)))
                {
                    return repoErr<Tuple<JsonObject, FSharpOption<string>>>(412, "AAS-E412_ETAG_MISMATCH", "The Submodel changed since it was read (HTTP 412).");
                }
                var valid = this.validateSubmodelJsonConstraints(smObj);
                if (valid.IsError)
                {
                    return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewError(valid.ErrorValue);
                }
                AasSubmodelDoc doc = AasxPackageEngine.submodelDocOfIdtaJson(smObj);
                string raw = this.toCanonicalRawJson(smObj);
                this.submodels = MapModule.Add(id, doc, this.submodels);
                this.rawSubmodelJsonById = MapModule.Add(id, raw, this.rawSubmodelJsonById);
                if (!ListModule.Contains(id, this.latestSubmodelIds))
                {
                    this.latestSubmodelIds = ListModule.Append(this.latestSubmodelIds, FSharpList<string>.Cons(id, FSharpList<string>.Empty));
                }
                this.upsertDescriptorsForEnvironmentUnsafe(FSharpList<AasShellDoc>.Empty, FSharpList<AasSubmodelDoc>.Cons(doc, FSharpList<AasSubmodelDoc>.Empty));
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>>.NewOk(new Tuple<JsonObject, FSharpOption<string>>((JsonObject)smObj.DeepClone(), FSharpOption<string>.Some(this.makeStrongEtag(raw))));
            }
        }

        /// <summary>Keeps a concept description by id, replacing an older one; one without an id is skipped.</summary>
        internal FSharpResult<Unit, Tuple<int, string, string>> UpsertConceptDescriptionJson(JsonObject cdObj)
        {
            string id = AasRepoEngine.jStr(cdObj, "id");
            if (!string.IsNullOrWhiteSpace(id))
            {
                lock (this.repoGate)
                {
                    this.rawConceptDescJsonById = MapModule.Add(id, this.toCanonicalRawJson(cdObj), this.rawConceptDescJsonById);
                    this.persistPart2IfConfiguredUnsafe();
                }
            }
            return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
        }

        private FSharpResult<bool, Tuple<int, string, string>> deleteDescriptor(System.Collections.Generic.Dictionary<string, string> store, string id, FSharpOption<string> ifMatchOpt)
        {
            lock (this.repoGate)
            {
                var current = this.descriptorWithEtagUnsafe(store, id);
                if (current == null)
                {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewOk(false);
                }
                if (!AasRepositoryPreconditions.checkIfMatch(ifMatchOpt, FSharpOption<string>.Some(current.Value.Item2)))
                {
                    return repoErr<bool>(412, "AAS-E412_ETAG_MISMATCH", "The descriptor changed since it was read (HTTP 412).");
                }
                store.Remove(id);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<bool, Tuple<int, string, string>>.NewOk(true);
            }
        }

        public FSharpOption<Tuple<JsonObject, string>> TryGetShellDescriptorWithEtag(string aasId)
        {
            lock (this.repoGate)
            {
                return this.descriptorWithEtagUnsafe(this.shellDescriptors, aasId);
            }
        }

        public FSharpOption<Tuple<JsonObject, string>> TryGetSubmodelDescriptorWithEtag(string smId)
        {
            lock (this.repoGate)
            {
                return this.descriptorWithEtagUnsafe(this.submodelDescriptors, smId);
            }
        }

        public FSharpResult<bool, Tuple<int, string, string>> DeleteShellDescriptorById(string aasId, FSharpOption<string> ifMatchOpt) =>
            this.deleteDescriptor(this.shellDescriptors, aasId, ifMatchOpt);

        public FSharpResult<bool, Tuple<int, string, string>> DeleteSubmodelDescriptorById(string smId, FSharpOption<string> ifMatchOpt) =>
            this.deleteDescriptor(this.submodelDescriptors, smId, ifMatchOpt);

        /// <summary>Ok(false) when the shell is absent, 412 on an If-Match mismatch.</summary>
        public FSharpResult<bool, Tuple<int, string, string>> DeleteShellById(string shellId, FSharpOption<string> ifMatchOpt)
        {
            lock (this.repoGate)
            {
                var current = this.getShellJsonAndEtagUnsafe(shellId);
                if (current == null)
                {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewOk(false);
                }
                if (!AasRepositoryPreconditions.checkIfMatch(ifMatchOpt, FSharpOption<string>.Some(current.Value.Item2)))
                {
                    return repoErr<bool>(412, "AAS-E412_ETAG_MISMATCH", "The shell changed since it was read (HTTP 412).");
                }
                this.shells = MapModule.Remove(shellId, this.shells);
                this.rawShellJsonById = MapModule.Remove(shellId, this.rawShellJsonById);
                this.shellDescriptors.Remove(shellId);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<bool, Tuple<int, string, string>>.NewOk(true);
            }
        }

        /// <summary>
        /// Ok(false) when the submodel is absent, 412 on an If-Match mismatch; the sealed
        /// SequenceControlData is deleted only by a compiler write.
        /// </summary>
        public FSharpResult<bool, Tuple<int, string, string>> DeleteSubmodelById(string smId, FSharpOption<string> ifMatchOpt, bool isCompilerWrite)
        {
            lock (this.repoGate)
            {
                var doc = MapModule.TryFind(smId, this.submodels);
                var current = doc == null ? null : this.getSubmodelJsonAndEtagUnsafe(smId, null);
                if (current == null)
                {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewOk(false);
                }
                if (!AasRepositoryPreconditions.checkIfMatch(ifMatchOpt, FSharpOption<string>.Some(current.Value.Item2)))
                {
                    return repoErr<bool>(412, "AAS-E412_ETAG_MISMATCH", "The submodel changed since it was read (HTTP 412).");
                }
                if (!isCompilerWrite && this.isSealedSequenceControlDoc(doc.Value))
                {
                    return repoErr<bool>(403, "AAS-E403_PROTECTED_SUBMODEL", "The compiler-owned SequenceControlData is sealed.");
                }
                this.submodels = MapModule.Remove(smId, this.submodels);
                this.rawSubmodelJsonById = MapModule.Remove(smId, this.rawSubmodelJsonById);
                this.submodelDescriptors.Remove(smId);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<bool, Tuple<int, string, string>>.NewOk(true);
            }
        }

        public bool DeleteConceptDescriptionById(string cdId)
        {
            lock (this.repoGate)
            {
                if (cdId == null || !MapModule.ContainsKey(cdId, this.rawConceptDescJsonById))
                {
                    return false;
                }
                this.rawConceptDescJsonById = MapModule.Remove(cdId, this.rawConceptDescJsonById);
                this.persistPart2IfConfiguredUnsafe();
                return true;
            }
        }

        /// <summary>Removes one element by idShort path and answers the submodel's new strong ETag.</summary>
        public FSharpResult<string, Tuple<int, string, string>> DeleteSubmodelElementJson(string smIdOrShort, string idShortPath, FSharpOption<string> ifMatchOpt)
        {
            var stepsOpt = this.trySplitIdShortPath(idShortPath);
            if (stepsOpt == null || stepsOpt.Value.IsEmpty)
            {
                return repoErr<string>(400, "AAS-E400_INVALID_ELEMENT_PATH", $"Invalid idShort path: {idShortPath}");
            }
            var steps = stepsOpt.Value;
            lock (this.repoGate)
            {
                var keyOpt = this.resolveSubmodelKeyUnsafe(smIdOrShort);
                var current = keyOpt == null ? null : this.getSubmodelJsonAndEtagUnsafe(keyOpt.Value, null);
                if (current == null)
                {
                    return repoErr<string>(404, "AAS-E404_SUBMODEL_NOT_FOUND", $"Submodel not found: {smIdOrShort}");
                }
                if (!AasRepositoryPreconditions.checkIfMatch(ifMatchOpt, FSharpOption<string>.Some(current.Value.Item2)))
                {
                    return repoErr<string>(412, "AAS-E412_ETAG_MISMATCH", "The submodel changed since it was read (HTTP 412).");
                }
                var smObj = (JsonObject)current.Value.Item1.DeepClone();
                if (this.isSealedSequenceControlJson(smObj) && !this.isZoneBSequencePath(steps))
                {
                    return repoErr<string>(403, "AAS-E403_PROTECTED_SUBMODEL", "The compiler-owned SequenceControlData is sealed outside Zone B.");
                }
                var container = smObj["submodelElements"] as JsonArray;
                foreach (var step in ListModule.Take(steps.Length - 1, steps))
                {
                    var child = container == null ? null : findChild(container, step);
                    var nextArr = child == null ? null : childArrayOf(child);
                    container = nextArr == null ? null : nextArr.Value;
                }
                var target = container == null ? null : findChild(container, ListModule.Last(steps));
                if (target == null)
                {
                    return repoErr<string>(404, "AAS-E404_SUBMODEL_ELEMENT_NOT_FOUND", $"Submodel element not found: {idShortPath}");
                }
                container.Remove(target);
                string raw = this.toCanonicalRawJson(smObj);
                this.rawSubmodelJsonById = MapModule.Add(keyOpt.Value, raw, this.rawSubmodelJsonById);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<string, Tuple<int, string, string>>.NewOk(this.makeStrongEtag(raw));
            }
        }

        /// <summary>Drops the shell's reference to the submodel; Ok(false) when the shell holds none.</summary>
        public FSharpResult<bool, Tuple<int, string, string>> DeleteShellSubmodelRef(string shellId, string submodelId)
        {
            lock (this.repoGate)
            {
                var current = this.getShellJsonAndEtagUnsafe(shellId);
                if (current == null)
                {
                    return repoErr<bool>(404, "AAS-E404_SHELL_NOT_FOUND", $"AAS Shell '{shellId}' not found.");
                }
                var shellObj = (JsonObject)current.Value.Item1.DeepClone();
                if (!(shellObj["submodels"] is JsonArray refs))
                {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewOk(false);
                }
                var hits = refs.Where(r => r?["keys"] is JsonArray keys
                    && keys.Any(k => k?["value"] is JsonValue v && v.TryGetValue(out string s) && string.Equals(s, submodelId, StringComparison.Ordinal))).ToList();
                if (hits.Count == 0)
                {
                    return FSharpResult<bool, Tuple<int, string, string>>.NewOk(false);
                }
                foreach (var hit in hits)
                {
                    refs.Remove(hit);
                }
                this.rawShellJsonById = MapModule.Add(shellId, this.toCanonicalRawJson(shellObj), this.rawShellJsonById);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<bool, Tuple<int, string, string>>.NewOk(true);
            }
        }

        private FSharpResult<StagedTxEntry, Tuple<int, string, string>> stagedEntryUnsafe(string txId)
        {
            if (txId == null || !this.txHistory.TryGetValue(txId, out var entry))
            {
                return repoErr<StagedTxEntry>(404, "AAS-E404_STAGING_TX_NOT_FOUND", $"Staging transaction '{txId}' not found.");
            }
            if (!string.Equals(entry.Status, "STAGED", StringComparison.Ordinal))
            {
                return repoErr<StagedTxEntry>(409, "AAS-E409_STAGING_TX_NOT_STAGED", $"Staging transaction '{txId}' is {entry.Status}.");
            }
            return FSharpResult<StagedTxEntry, Tuple<int, string, string>>.NewOk(entry);
        }

        private StagedTxEntry withStatus(StagedTxEntry e, string status) =>
            new StagedTxEntry(e.TxId, e.ShellId, e.StagingKind, e.StagingPath, status, e.CreatedAtUtc, e.Validation, e.PrimaryShell,
                e.AllShells, e.Submodels, e.RawShellJsons, e.RawSubmodelJsons, e.ConceptDescJsons, e.EnvironmentV3JsonOpt, e.AasxSha256Opt, e.AasxBytesOpt);

        /// <summary>Commits a STAGED transaction into the store: 404 unknown, 409 not STAGED, 422 invalid.</summary>
        public FSharpResult<JsonObject, Tuple<int, string, string>> CommitStagingTransaction(string txId)
        {
            lock (this.repoGate)
            {
                var found = this.stagedEntryUnsafe(txId);
                if (found.IsError)
                {
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(found.ErrorValue);
                }
                var entry = found.ResultValue;
                if (!entry.Validation.Valid)
                {
                    return repoErr<JsonObject>(422, "AAS-E422_STAGING_VALIDATION_FAILED", $"Staging transaction '{txId}' did not pass validation.");
                }
                this.commitDocsUnsafe(entry.AllShells, entry.Submodels, entry.EnvironmentV3JsonOpt);
                if (entry.EnvironmentV3JsonOpt != null)
                {
                    this.latestEnvironmentV3JsonOpt = entry.EnvironmentV3JsonOpt;
                }
                this.stagingArea = MapModule.Remove(entry.TxId, this.stagingArea);
                var committed = this.withStatus(entry, "COMMITTED");
                this.recordTxHistoryUnsafe(committed);
                this.persistPart2IfConfiguredUnsafe();
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(this.StagingEntryToJson(this.SummarizeEntryUnsafe(committed)));
            }
        }

        /// <summary>Discards a STAGED transaction: it leaves the staging area and is kept as DISCARDED.</summary>
        public FSharpResult<JsonObject, Tuple<int, string, string>> DeleteStagingTransaction(string txId)
        {
            lock (this.repoGate)
            {
                var found = this.stagedEntryUnsafe(txId);
                if (found.IsError)
                {
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(found.ErrorValue);
                }
                this.stagingArea = MapModule.Remove(found.ResultValue.TxId, this.stagingArea);
                var discarded = this.withStatus(found.ResultValue, "DISCARDED");
                this.recordTxHistoryUnsafe(discarded);
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(this.StagingEntryToJson(this.SummarizeEntryUnsafe(discarded)));
            }
        }

        /// <summary>The staged package bytes with their hash as stored.</summary>
        public FSharpOption<Tuple<string, byte[]>> TryGetStagingAasxBytes(string txId)
        {
            lock (this.repoGate)
            {
                if (txId == null || !this.txHistory.TryGetValue(txId, out var e) || e.AasxBytesOpt == null || e.AasxSha256Opt == null)
                {
                    return null;
                }
                return FSharpOption<Tuple<string, byte[]>>.Some(new Tuple<string, byte[]>(e.AasxSha256Opt.Value, e.AasxBytesOpt.Value));
            }
        }

        /// <summary>The summary of a staging transaction (any status) as JSON.</summary>
        public FSharpOption<JsonObject> TryGetStagingTransactionJson(string txId)
        {
            lock (this.repoGate)
            {
                if (txId == null || !this.txHistory.TryGetValue(txId, out var e))
                {
                    return null;
                }
                return FSharpOption<JsonObject>.Some(this.StagingEntryToJson(this.SummarizeEntryUnsafe(e)));
            }
        }

        /// <summary>The staged submodels of a transaction as IDTA JSON.</summary>
        public FSharpOption<JsonObject> TryGetStagingSubmodelsJson(string txId)
        {
            lock (this.repoGate)
            {
                if (txId == null || !this.txHistory.TryGetValue(txId, out var e))
                {
                    return null;
                }
                var arr = new JsonArray();
                foreach (var sm in e.Submodels)
                {
                    arr.Add(AasType2Model.submodelToIdtaJson(sm));
                }
                return FSharpOption<JsonObject>.Some(new JsonObject { ["txId"] = e.TxId, ["status"] = e.Status, ["submodels"] = arr });
            }
        }

        /// <summary>
        /// The shell's default thumbnail (bytes, content type) from its kept package files; None when
        /// the shell names none or it is not kept. The shell id arrives base64url-encoded.
        /// </summary>
        public FSharpResult<FSharpOption<Tuple<byte[], string>>, Tuple<int, string, string>> TryGetShellThumbnailBytes(string shellIdB64)
        {
            string shellId;
            try
            {
                var b64 = (shellIdB64 ?? "").Replace('-', '+').Replace('_', '/');
                shellId = Encoding.UTF8.GetString(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=')));
            }
            catch (FormatException)
            {
                return repoErr<FSharpOption<Tuple<byte[], string>>>(400, "AAS-E400_INVALID_ID_ENCODING", "Shell id is not base64url encoded.");
            }
            lock (this.repoGate)
            {
                var current = this.getShellJsonAndEtagUnsafe(shellId);
                if (current == null)
                {
                    return repoErr<FSharpOption<Tuple<byte[], string>>>(404, "AAS-E404_SHELL_NOT_FOUND", $"AAS Shell '{shellId}' not found.");
                }
                var thumb = current.Value.Item1["assetInformation"]?["defaultThumbnail"] as JsonObject;
                string path = ((string)thumb?["path"] ?? "").Replace('\\', '/').TrimStart('/');
                var perShell = MapModule.TryFind(shellId, this.studioForeignFiles);
                var hit = (perShell == null || path.Length == 0) ? null : MapModule.TryFind(path, perShell.Value);
                if (hit == null || hit.Value.Item3 == null)
                {
                    return FSharpResult<FSharpOption<Tuple<byte[], string>>, Tuple<int, string, string>>.NewOk(null);
                }
                string mime = (string)thumb["contentType"] ?? "image/png";
                return FSharpResult<FSharpOption<Tuple<byte[], string>>, Tuple<int, string, string>>.NewOk(
                    FSharpOption<Tuple<byte[], string>>.Some(new Tuple<byte[], string>(hit.Value.Item3.Value, mime)));
            }
        }

        /// <summary>The bytes of a File element (bytes, content type, file name) from the kept package files.</summary>
        public FSharpResult<Tuple<byte[], string, string>, Tuple<int, string, string>> TryReadAttachmentBytes(string smIdOrShort, string elementPath)
        {
            var el = this.TryGetSubmodelElementJson(smIdOrShort, elementPath, false);
            if (el == null || !(el.Value is JsonObject fileEl))
            {
                return repoErr<Tuple<byte[], string, string>>(404, "AAS-E404_SUBMODEL_ELEMENT_NOT_FOUND", $"Submodel element not found: {elementPath}");
            }
            string path = ((string)fileEl["value"] ?? "").Replace('\\', '/').TrimStart('/');
            if (path.Length == 0)
            {
                return repoErr<Tuple<byte[], string, string>>(404, "AAS-E404_ATTACHMENT_NOT_FOUND", $"Element '{elementPath}' holds no file.");
            }
            FSharpList<string> shellIds;
            lock (this.repoGate)
            {
                shellIds = ListModule.OfSeq(this.studioForeignFiles.Select(kv => kv.Key));
            }
            var read = this.ReadStudioForeignFilesAcrossShells(shellIds, FSharpList<string>.Cons(path, FSharpList<string>.Empty));
            if (read.IsError)
            {
                return FSharpResult<Tuple<byte[], string, string>, Tuple<int, string, string>>.NewError(read.ErrorValue);
            }
            string mime = (string)fileEl["contentType"] ?? "application/octet-stream";
            return FSharpResult<Tuple<byte[], string, string>, Tuple<int, string, string>>.NewOk(
                new Tuple<byte[], string, string>(read.ResultValue.Head.Item2, mime, path.Split('/').Last()));
        }
    }
}
