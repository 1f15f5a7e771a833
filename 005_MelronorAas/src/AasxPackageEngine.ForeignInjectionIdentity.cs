/*
 * Gathers attachment paths referenced by AAS JSON roots, checks staged foreign files against an
 * optional package manifest, and overlays foreign concept descriptions, files and submodels onto
 * the bytes of an already built AASX zip. Failures are reported as F# Result values carrying an
 * error code and message pair. Most injection methods first test for empty input or an unreadable
 * package and then either return the original bytes or an error before building an overlay zip and
 * passing it to mergeForeignAasx. RemapTargetIdentifier rewrites staged identifiers into the
 * target repository's naming, and two small builders create Property and MultiLanguageProperty
 * element objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>Returns repository-relative referenced paths (including AAS assetInformation.defaultThumbnail).</summary>
        public static Microsoft.FSharp.Core.FSharpResult<
            Microsoft.FSharp.Collections.FSharpList<string>,
            Tuple<string, string>> referencedForeignFilePaths(
            Microsoft.FSharp.Collections.FSharpList<JsonObject> roots)
        {
            // An ordinal SortedSet removes duplicate paths and gives the Ok result a stable,
            // culture-independent order; for example "b/x.png" and "a/y.pdf" come out as
            // "a/y.pdf", "b/x.png".
            var allPaths = new SortedSet<string>(StringComparer.Ordinal);
            // Mutable error cell shared by both path registrars, which write into it; it starts as
            // None, and the error is only checked after every root has been walked.
            var registryError =
                new Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>>>(
                    (Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>>)null);

            foreach (var root in roots)
            {
                // A missing or non-object assetInformation or defaultThumbnail is skipped rather
                // than treated as an error.
                var assetInfo = root["assetInformation"] as JsonObject;
                if (assetInfo != null)
                {
                    var defThumb = assetInfo["defaultThumbnail"] as JsonObject;
                    if (defThumb != null)
                        ValidateAttachmentPath(allPaths, registryError, GetStringOrEmpty(defThumb["path"]));
                }

                // Runs for every root, whether or not a thumbnail was present.
                RegisterReferencedAttachmentPaths(allPaths, registryError, root);
            }

            // Any error recorded during the walk wins, and the collected paths are then discarded.
            var err = registryError.contents;
            if (err != null)
                return Microsoft.FSharp.Core.FSharpResult<
                    Microsoft.FSharp.Collections.FSharpList<string>,
                    Tuple<string, string>>.NewError(err.Value);

            return Microsoft.FSharp.Core.FSharpResult<
                Microsoft.FSharp.Collections.FSharpList<string>,
                Tuple<string, string>>.NewOk(
                Microsoft.FSharp.Collections.ListModule.OfSeq(allPaths));
        }

        /// <summary>Extract the foreign files of the staged package and verify them against the package manifest.</summary>
        internal static Microsoft.FSharp.Core.FSharpResult<
            Microsoft.FSharp.Collections.FSharpList<Tuple<string, byte[]>>,
            Tuple<string, string>> checkedForeignFiles(
            Microsoft.FSharp.Collections.FSharpMap<string, byte[]> files)
        {
            var envelope = extractForeignEnvelope(files);
            var attachments = envelope.ForeignFiles;
            // Converts the attachment list to a map keyed by path for the manifest check; with F#
            // Map.ofList a repeated path keeps its last entry.
            var attMap = Microsoft.FSharp.Collections.MapModule.OfList(attachments);
            Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>> error =
                (Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>>)null;

            // The manifest is optional: when this exact entry is absent, the attachments are
            // returned without a manifest check.
            var manifestOpt = Microsoft.FSharp.Collections.MapModule.TryFind(
                "aasx/files/04_proofs_and_docs/package_manifest.json", files);

            if (manifestOpt != null)
            {
                try
                {
                    var manifestBytes = manifestOpt.Value;
                    // Parsing, the AsObject cast and verification all run inside the try, so
                    // malformed JSON, a non-object root or a thrown verification failure all end
                    // in the same tampered-package error.
                    var jsonNode = JsonNode.Parse(manifestBytes).AsObject();
                    // A manifest without a foreignFiles key leaves the attachments unverified, and
                    // they are still returned as Ok.
                    if (jsonNode.ContainsKey("foreignFiles"))
                    {
                        verifyStagedForeignFiles(attMap, jsonNode, null);
                    }
                }
                catch
                {
                    // The bare catch discards the exception detail; callers only see the fixed
                    // E403 code and message.
                    error = Microsoft.FSharp.Core.FSharpOption<Tuple<string, string>>.Some(
                        Tuple.Create(
                            "AAS-E403_PACKAGE_TAMPERED",
                            "Invalid foreignFiles manifest or attachment hash/length mismatch."));
                }
            }

            var err = error;
            if (err != null)
                return Microsoft.FSharp.Core.FSharpResult<
                    Microsoft.FSharp.Collections.FSharpList<Tuple<string, byte[]>>,
                    Tuple<string, string>>.NewError(err.Value);

            return Microsoft.FSharp.Core.FSharpResult<
                Microsoft.FSharp.Collections.FSharpList<Tuple<string, byte[]>>,
                Tuple<string, string>>.NewOk(attachments);
        }

        /// <summary>Add top-level conceptDescriptions to data.json inside the built AASX.</summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Microsoft.FSharp.Core.FSharpResult<byte[], Tuple<string, string>>
        injectForeignConceptDescriptionsIntoBuiltAasx(
            Microsoft.FSharp.Collections.FSharpList<JsonObject> conceptDescriptions,
            byte[] aasxBytes)
        {
            // An empty F# list has a null TailOrNull, so no concept descriptions means the package
            // bytes come back unchanged.
            if (conceptDescriptions.TailOrNull == null)
                return Microsoft.FSharp.Core.FSharpResult<byte[], Tuple<string, string>>.NewOk(aasxBytes);

            var env = new JsonObject();
            var cdArray = new JsonArray();
            for (var cur = conceptDescriptions;
                 cur.TailOrNull != null;
                 cur = cur.TailOrNull)
            {
                // DeepClone is needed because a System.Text.Json node can belong to only one
                // parent, and the caller's objects may already sit inside another tree.
                cdArray.Add(cur.HeadOrDefault.DeepClone());
            }
            env["conceptDescriptions"] = cdArray;

            // The overlay holds one aasx/data.json entry that contains only the
            // conceptDescriptions array, written as UTF-8 without a BOM.
            var overlayFiles = new[] { Tuple.Create(
                "aasx/data.json",
                utf8NoBom.GetBytes(env.ToJsonString(jsonIndentedOpts))) };
            var overlay = createDeterministicZip(
                Microsoft.FSharp.Collections.ListModule.OfSeq(overlayFiles));
            // Combining this partial data.json with the package's existing one is left entirely to
            // mergeForeignAasx.
            return mergeForeignAasx(overlay, aasxBytes);
        }

        /// <summary>Merge verified foreignFiles into a built AASX.</summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        public static Microsoft.FSharp.Core.FSharpResult<byte[], Tuple<string, string>>
        injectForeignFilesIntoBuiltAasx(
            Microsoft.FSharp.Collections.FSharpList<Tuple<string, byte[]>> files,
            byte[] aasxBytes)
        {
            // Returns immediately when there are no files, which skips reading the zip.
            if (files.TailOrNull == null)
                return Microsoft.FSharp.Core.FSharpResult<byte[], Tuple<string, string>>.NewOk(aasxBytes);

            var zipEntriesResult = readBoundedZipEntries(aasxBytes);
            // An FSharpResult Tag other than 0 is the Error case, and the bounded-read error is
            // passed through unchanged.
            if (zipEntriesResult.Tag != 0)
                return Microsoft.FSharp.Core.FSharpResult<byte[], Tuple<string, string>>.NewError(
                    zipEntriesResult.ErrorValue);
            var existing = zipEntriesResult.ResultValue;

            // Only the first file that ChangedPartPredicate matches against the existing entries
            // is named in the conflict error, and the whole injection is then refused.
            var collision = Microsoft.FSharp.Collections.ListModule.TryFind<Tuple<string, byte[]>>(
                new ChangedPartPredicate(existing), files);
            if (collision != null)
                return Microsoft.FSharp.Core.FSharpResult<byte[], Tuple<string, string>>.NewError(
                    Tuple.Create(
                        "AAS-E409_ATTACHMENT_PATH_CONFLICT",
                        "Attachment collides with generated OPC part '" + collision.Value.Item1 + "'."));

            // Keeps only the files that NewPartPredicate accepts against the existing entries.
            var sanitized = Microsoft.FSharp.Collections.ListModule.Filter<Tuple<string, byte[]>>(
                new NewPartPredicate(existing), files);
            // If filtering leaves nothing, the original bytes are returned instead of merging an
            // empty overlay.
            if (sanitized.TailOrNull == null)
                return Microsoft.FSharp.Core.FSharpResult<byte[], Tuple<string, string>>.NewOk(aasxBytes);

            var overlay = createDeterministicZip(sanitized);
            return mergeForeignAasx(overlay, aasxBytes);
        }

        /// <summary>Finds the shell of the system named in a submodel id; falls back to the first shell.</summary>
        internal static Microsoft.FSharp.Core.FSharpOption<JsonObject> FindSystemSubmodel(JsonArray shArr, string smId)
        {
            // An empty shell array yields None before the id is examined.
            if (shArr.Count == 0)
                return null;

            // Takes the segment between ":system:" and the next colon;
            // "urn:melronor:aas:sm:system:pump1:X" gives "pump1", but an id ending right after the
            // name has no closing colon, so it does not match.
            var match = Regex.Match(smId, ":system:([^:]+):");
            Microsoft.FSharp.Core.FSharpOption<string> systemName =
                match.Success && !string.IsNullOrWhiteSpace(match.Groups[1].Value)
                    ? Microsoft.FSharp.Core.FSharpOption<string>.Some(match.Groups[1].Value)
                    : null;

            // When no system name was found, or no shell matches it, the code falls through to the
            // first shell.
            Microsoft.FSharp.Core.FSharpOption<JsonObject> found = systemName != null
                ? Microsoft.FSharp.Collections.SeqModule.TryPick<JsonNode, JsonObject>(
                    new TargetSystemShellMatcher(systemName.Value), shArr)
                : null;
            if (found != null)
                return found;

            // The fallback is used only when the first element is a JSON object; a null or
            // non-object entry gives None.
            if (shArr[0] != null && shArr[0] is JsonObject)
                return Microsoft.FSharp.Core.FSharpOption<JsonObject>.Some(shArr[0].AsObject());
            return null;
        }

        /// <summary>Injects identified foreign submodels into a built AASX; returns the input unchanged when nothing applies.</summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        public static byte[] injectForeignSubmodelsIntoBuiltAasx(
            Microsoft.FSharp.Collections.FSharpList<JsonObject> foreignSubmodels,
            byte[] melronorAasxBytes)
        {
            // Choose drops submodels for which IdentifiedObjectMapper returns None, and distinctBy
            // then keeps the first submodel seen for each id.
            var identified = Microsoft.FSharp.Collections.ListModule.DistinctBy<Tuple<string, JsonObject>, string>(
                EntryIdSelector.Instance,
                Microsoft.FSharp.Collections.ListModule.Choose<JsonObject, Tuple<string, JsonObject>>(
                    IdentifiedObjectMapper.Instance, foreignSubmodels));
            if (identified.TailOrNull == null)
                return melronorAasxBytes;

            var entriesResult = readBoundedZipEntries(melronorAasxBytes);
            // Unlike the file injector, an unreadable package does not raise an error here; the
            // input bytes are simply returned.
            if (entriesResult.Tag != 0)
                return melronorAasxBytes;

            return injectSubmodelsIntoZipEntries(identified, entriesResult, null);
        }

        /// <summary>Returns the first key value of a reference when it names a SequenceControlData submodel.</summary>
        internal static Microsoft.FSharp.Core.FSharpOption<string> FindSequenceControlDataKey(
            JsonNode rNode, Microsoft.FSharp.Core.Unit unitVar)
        {
            // AsObject throws when the reference node is not a JSON object, so callers must pass
            // object nodes.
            var smObj = rNode.AsObject();
            // Each step guards against a missing, null or wrongly typed keys array, first key or
            // value; only the first key is inspected.
            if (smObj.ContainsKey("keys") && smObj["keys"] != null
                && smObj["keys"] is JsonArray ka && ka.Count > 0
                && ka[0] != null && ka[0] is JsonObject k0
                && k0["value"] != null)
            {
                // GetValue<string> throws when the first key's value is not a JSON string.
                var kv = ka[0]["value"].GetValue<string>();
                // An ordinal suffix test: "urn:melronor:aas:sm:system:s:SequenceControlData"
                // matches, while a value ending in ":sequencecontroldata" does not.
                if (kv.EndsWith(":SequenceControlData", StringComparison.Ordinal))
                    return Microsoft.FSharp.Core.FSharpOption<string>.Some(kv);
            }
            return (Microsoft.FSharp.Core.FSharpOption<string>)null;
        }

        /// <summary>
        /// Maps one identifier from the staged package into the target repository's naming. Rules
        /// are tried in order and the first match wins. With a blank targetSmPrefix, only the final
        /// shell-id rewrite can change the value. Example: with old prefix "a" and target "b",
        /// "urn:melronor:aas:sm:a:x" becomes "urn:melronor:aas:sm:b:x".
        /// </summary>
        internal static string RemapTargetIdentifier(
            string targetSmPrefix,
            string targetShellId,
            bool isPeerSystemShell,
            string targetPrimarySeqId,
            Microsoft.FSharp.Core.FSharpRef<string> oldPrimaryShellId,
            Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> oldPrimarySeqIdOpt,
            Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> oldAidIdOpt,
            Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> oldSmPrefixOpt,
            string value)
        {
            string mapped;

            // Comparing the option with Some(value) means an unknown old id (None) never matches,
            // so these first two rules only fire when that old id was recorded.
            if (!string.IsNullOrWhiteSpace(targetSmPrefix)
                && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                    oldPrimarySeqIdOpt.contents,
                    Microsoft.FSharp.Core.FSharpOption<string>.Some(value)))
            {
                mapped = targetPrimarySeqId;
            }
            else if (!string.IsNullOrWhiteSpace(targetSmPrefix)
                && Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                    oldAidIdOpt.contents,
                    Microsoft.FSharp.Core.FSharpOption<string>.Some(value)))
            {
                mapped = "urn:melronor:aas:aid:" + targetSmPrefix;
            }
            else
            {
                // When the old submodel prefix is unknown, system submodel ids can still be nested
                // under the target prefix by the branch below.
                var osm = oldSmPrefixOpt.contents;
                if (osm != null)
                {
                    var oldSmStr = osm.Value;
                    if (!string.IsNullOrWhiteSpace(targetSmPrefix))
                    {
                        var osmPrefix = oldSmStr;
                        var opfx = "urn:melronor:aas:sm:" + osmPrefix + ":";
                        var seqIdOldSm = "urn:melronor:aas:sm:system:" + osmPrefix + ":SequenceControlData";
                        var aidIdOldSm = "urn:melronor:aas:aid:" + osmPrefix;

                        // The exact old-prefix SequenceControlData id must be tested before the
                        // opfx prefix test, because "urn:melronor:aas:sm:system:a:..." does not
                        // start with "urn:melronor:aas:sm:a:" and would otherwise reach the system
                        // branch.
                        if (string.Equals(value, seqIdOldSm))
                            mapped = targetPrimarySeqId;
                        else if (value.StartsWith(opfx, StringComparison.Ordinal))
                            mapped = "urn:melronor:aas:sm:" + targetSmPrefix + ":" + value.Substring(opfx.Length);
                        else if (value.StartsWith("urn:melronor:aas:sm:system:", StringComparison.Ordinal))
                        {
                            // A peer system shell keeps its system submodel ids unchanged. Any
                            // other shell nests them under the target prefix, so
                            // "urn:melronor:aas:sm:system:s:X" becomes
                            // "urn:melronor:aas:sm:b:system:s:X" when targetSmPrefix is "b".
                            mapped = isPeerSystemShell
                                ? value
                                : ("urn:melronor:aas:sm:" + targetSmPrefix + ":system:"
                                    + value.Substring("urn:melronor:aas:sm:system:".Length));
                        }
                        else if (string.Equals(value, aidIdOldSm))
                            mapped = "urn:melronor:aas:aid:" + targetSmPrefix;
                        else
                            mapped = value;
                    }
                    else
                    {
                        mapped = value;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(targetSmPrefix)
                    && !isPeerSystemShell
                    && value.StartsWith("urn:melronor:aas:sm:system:", StringComparison.Ordinal))
                {
                    // Example with targetSmPrefix "b": "urn:melronor:aas:sm:system:s:X" becomes
                    // "urn:melronor:aas:sm:b:system:s:X".
                    mapped = "urn:melronor:aas:sm:" + targetSmPrefix + ":system:"
                        + value.Substring("urn:melronor:aas:sm:system:".Length);
                }
                else
                {
                    mapped = value;
                }
            }

            // The shell rewrite applies to the already mapped value and is a plain prefix
            // replacement. Old shell "urn:melronor:aas:shell:a" with target
            // "urn:melronor:aas:shell:b" turns "urn:melronor:aas:shell:a:x" into
            // "urn:melronor:aas:shell:b:x". Peer shells are rewritten here too.
            if (!string.IsNullOrWhiteSpace(oldPrimaryShellId.contents)
                && mapped.StartsWith(oldPrimaryShellId.contents, StringComparison.Ordinal))
            {
                return targetShellId + mapped.Substring(oldPrimaryShellId.contents.Length);
            }

            // Reached only when the old-shell rewrite did not apply. Target
            // "urn:melronor:aas:shell:b" turns "urn:melronor:aas:shell:system:s" into
            // "urn:melronor:aas:shell:b:system:s".
            if (!string.IsNullOrWhiteSpace(targetShellId) && !isPeerSystemShell
                && mapped.StartsWith("urn:melronor:aas:shell:system:", StringComparison.Ordinal))
            {
                return targetShellId + ":system:"
                    + mapped.Substring("urn:melronor:aas:shell:system:".Length);
            }

            return mapped;
        }

        /// <summary>
        /// Linear membership test of parentName against an F# list, using ordinal string equality.
        /// </summary>
        internal static bool ListContainsName<T>(
            string parentName, T e, Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            for (var cur = xs1; ; cur = cur.TailOrNull)
            {
                // The list's terminating empty node has a null TailOrNull, so reaching it means
                // the name is absent, and an empty list returns false immediately.
                if (cur.TailOrNull == null)
                    return false;
                var hd1 = cur.HeadOrDefault;
                if (string.Equals(parentName, hd1))
                    return true;
            }
        }

        /// <summary>Inject foreign submodels while keeping the repository's existing shell identity.</summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
        public static byte[] preserveRepositoryShellIdentityInAasx(
            JsonObject existingShellObj,
            string targetSmPrefix,
            Microsoft.FSharp.Core.FSharpFunc<JsonObject, JsonObject> mergePhysicalSmFn,
            Microsoft.FSharp.Collections.FSharpList<JsonObject> foreignSubmodels,
            byte[] melronorAasxBytes)
        {
            string existingShellId;
            // The id is trimmed before use; GetValue<string> throws if the id is present but is
            // not a JSON string.
            if (existingShellObj?.ContainsKey("id") == true && existingShellObj["id"] != null)
                existingShellId = existingShellObj["id"].GetValue<string>().Trim();
            else
                existingShellId = "";

            // Without a usable shell id, the plain injection path runs instead and does not keep
            // the repository shell identity.
            if (string.IsNullOrWhiteSpace(existingShellId))
                return injectForeignSubmodelsIntoBuiltAasx(foreignSubmodels, melronorAasxBytes);

            var existingFilesResult = readBoundedZipEntries(melronorAasxBytes);
            // A package that cannot be read also falls back to the plain path, which then returns
            // the input bytes unchanged.
            if (existingFilesResult.Tag != 0)
                return injectForeignSubmodelsIntoBuiltAasx(foreignSubmodels, melronorAasxBytes);

            // The read entries and the trimmed shell id are passed on, so
            // rewriteAasxWithRepositoryShell does not read or parse them again.
            return rewriteAasxWithRepositoryShell(
                existingShellObj, targetSmPrefix, mergePhysicalSmFn, foreignSubmodels,
                existingShellId, existingFilesResult, null);
        }

        /// <summary>Builds a minimal Property element JsonObject.</summary>
        internal static JsonObject BuildPropertyElementJson(
            string idShort, string semUri, string valType, string valStr)
        {
            // Keys are added in this order, and JsonObject keeps insertion order when serialized,
            // so modelType comes first in the output.
            var res = new JsonObject();
            res["modelType"] = JsonValue.Create("Property");
            res["idShort"] = JsonValue.Create(idShort);
            res["semanticId"] = AasType2Model.buildExternalSemanticIdJson(semUri);
            res["valueType"] = JsonValue.Create(valType);
            // The value is always stored as a JSON string, whatever valType names.
            res["value"] = JsonValue.Create(valStr);
            return res;
        }

        /// <summary>Builds a minimal MultiLanguageProperty element JsonObject.</summary>
        internal static JsonObject BuildMultiLanguagePropertyJson(
            string idShort, string semUri, string lang, string txt)
        {
            var res = new JsonObject();
            res["modelType"] = JsonValue.Create("MultiLanguageProperty");
            res["idShort"] = JsonValue.Create(idShort);
            res["semanticId"] = AasType2Model.buildExternalSemanticIdJson(semUri);
            // The value is an array holding a single language and text pair; for example "en" and
            // "Pump" give [{"language":"en","text":"Pump"}].
            var valArr = new JsonArray();
            var valObj = new JsonObject();
            valObj["language"] = JsonValue.Create(lang);
            valObj["text"] = JsonValue.Create(txt);
            valArr.Add(valObj);
            res["value"] = valArr;
            return res;
        }
    }
}
