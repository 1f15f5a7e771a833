/*
 * Normalizes the JSON environment of a studio-saved AASX package and builds the final save result.
 * RemoveNameplateSubmodelRefs removes nameplate submodel references from shells that have
 * nameplate authority, then drops the matching submodels. NormalizeSubmodel patches 3D-model and
 * nameplate submodels in place, using the semantic-id and supplemental-id helpers.
 * buildStudioSavePackageWithBase merges a base package into the fresh export and rehashes the
 * result. ValidateAttachmentPath collects package-relative attachment paths into a sorted set, or
 * records an error for unsafe ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        internal static void RemoveNameplateSubmodelRefs(
            bno<FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpMap<string, JsonObject>, FSharpMap<string, JsonArray>, FSharpMap<string, string>, FSharpMap<string, JsonArray>, FSharpList<Tuple<string, string, string>>, Dictionary<string, JsonObject>, FSharpList<string>, Dictionary<string, XElement>, FSharpList<Tuple<string, byte[]>>, Dictionary<string, JsonObject>, FSharpList<string>, Dictionary<string, XElement>, Dictionary<string, JsonObject>, FSharpList<string>, FSharpMap<string, FSharpList<string>>, Dictionary<string, XElement>, bool, FSharpList<string>> env,
            FSharpFunc<string, bool> isNameplateSubmodelId,
            JsonArray shellsArr,
            JsonArray smsArr,
            Unit unitVar)
        {
            // Every system's foreign ids are flattened into one set so that AssignedSysRefsFilter
            // can test the primary foreign refs against all of them.
            FSharpMap<string, FSharpList<string>> refsBySystem = env.ForeignSubmodelRefsBySystem;
            FSharpSet<string> foreignIdSet = new FSharpSet<string>(
                SeqModule.Collect<KeyValuePair<string, FSharpList<string>>, FSharpList<string>, string>(KeyValueListSelector.Instance, refsBySystem));
            bool nameplateAuthorityPresent = ListModule.Exists<string>(new AssignedSysRefsFilter(env, foreignIdSet), env.PrimaryForeignSubmodelRefs);
            HashSet<string> dedupedNameplateIds = new HashSet<string>(StringComparer.Ordinal);
            for (int shellIdx = 0; shellIdx <= shellsArr.Count - 1; shellIdx++)
            {
                if (shellsArr[shellIdx] != null)
                {
                    JsonObject shObj = shellsArr[shellIdx].AsObject();
                    string shId = "";
                    if (shObj.ContainsKey("id") && shObj["id"] != null)
                    {
                        shId = shObj["id"].GetValue<string>();
                    }
                    string shIdShort = "";
                    if (shObj.ContainsKey("idShort") && shObj["idShort"] != null)
                    {
                        shIdShort = shObj["idShort"].GetValue<string>();
                    }
                    // shId and shIdShort stay "" when the shell lacks them, so the lookup still
                    // runs on shells without ids.
                    FSharpOption<string> shellSysOpt = tryExtractSystemNameFromShell(shId, shIdShort);
                    bool nameplateOnShell = false;
                    if (shellSysOpt != null)
                    {
                        FSharpOption<FSharpList<string>> sysNameForFilter = MapModule.TryFind(shellSysOpt.Value, env.ForeignSubmodelRefsBySystem);
                        if (sysNameForFilter != null)
                        {
                            nameplateOnShell = ListModule.Exists(isNameplateSubmodelId, sysNameForFilter.Value);
                        }
                    }
                    // A shell has authority when its own system lists a nameplate submodel id. The
                    // first shell (index 0) also gets it when the package-wide authority flag is
                    // set, so a shell with no resolvable system can still be cleaned.
                    bool authorityForShell =
                        nameplateOnShell
                        || ((shellIdx == 0) && nameplateAuthorityPresent);
                    if (authorityForShell && shObj.ContainsKey("submodels") && shObj["submodels"] != null)
                    {
                        JsonArray refsArrOnShell = shObj["submodels"].AsArray();
                        // Walking backwards keeps RemoveAt from shifting the references not yet
                        // visited.
                        for (int refIdx = refsArrOnShell.Count - 1; refIdx >= 0; refIdx--)
                        {
                            JsonNode refElem = refsArrOnShell[refIdx];
                            if (refElem != null)
                            {
                                JsonObject refElemObj = refElem.AsObject();
                                if (refElemObj.ContainsKey("keys") && refElemObj["keys"] != null)
                                {
                                    JsonArray keysArr = refElemObj["keys"].AsArray();
                                    // Only the first key is examined, and GetValue<string> throws
                                    // if that value is not a JSON string.
                                    if (keysArr.Count > 0 && keysArr[0] != null && keysArr[0]["value"] != null)
                                    {
                                        string refValue = keysArr[0]["value"].GetValue<string>();
                                        if (refValue.StartsWith("urn:melronor:aas:nameplate:", StringComparison.Ordinal))
                                        {
                                            // The set is ordinal, so the same nameplate id removed
                                            // from several shells is recorded once.
                                            dedupedNameplateIds.Add(refValue);
                                            refsArrOnShell.RemoveAt(refIdx);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Each submodel whose id was removed from a shell is deleted. For example, a reference
            // to "urn:melronor:aas:nameplate:x" removed above also deletes the submodel with id
            // "urn:melronor:aas:nameplate:x". Submodels without an "id" are kept.
            if (dedupedNameplateIds.Count > 0)
            {
                for (int _idx = smsArr.Count - 1; _idx >= 0; _idx--)
                {
                    JsonNode elem = smsArr[_idx];
                    if (elem != null)
                    {
                        JsonNode idNode = elem["id"];
                        if (idNode != null)
                        {
                            string smId = elem["id"].GetValue<string>();
                            if (dedupedNameplateIds.Contains(smId))
                            {
                                smsArr.RemoveAt(_idx);
                            }
                        }
                    }
                }
            }
        }

        internal static void LinkShellSubmodelRefs(JsonObject shObj, FSharpList<string> refIds)
        {
            // An F# empty list has a null tail, so this test skips eij when refIds is empty.
            if (refIds.TailOrNull != null)
            {
                eij(shObj, refIds, null);
            }
        }

        /// <summary>
        /// Requires smObj["semanticId"] to be a JSON object, because AsObject throws otherwise.
        /// Returns the first key's value, or "" when "keys" is missing, not an array, empty, or its
        /// first entry has no value.
        /// </summary>
        internal static string GetSemanticIdValue(JsonObject smObj, Unit unitVar)
        {
            JsonObject semId = smObj["semanticId"].AsObject();
            if (semId.ContainsKey("keys") && semId["keys"] is JsonArray)
            {
                JsonArray keysArr = semId["keys"].AsArray();
                if (keysArr.Count > 0 && keysArr[0] is JsonObject && keysArr[0]["value"] != null)
                {
                    return keysArr[0]["value"].GetValue<string>();
                }
                return "";
            }
            return "";
        }

        internal static void NormalizeOrganizationSemanticId(JsonObject o, Unit unitVar)
        {
            // The same precondition as GetSemanticIdValue applies: "semanticId" must be present
            // and be an object.
            JsonObject semIdNode = o["semanticId"].AsObject();
            if (semIdNode.ContainsKey("keys") && semIdNode["keys"] is JsonArray)
            {
                JsonArray keysArr = semIdNode["keys"].AsArray();
                if (keysArr.Count > 0 && keysArr[0] is JsonObject && keysArr[0]["value"] != null)
                {
                    string semKeyVal = keysArr[0]["value"].GetValue<string>();
                    // Only an exact, ordinal match is rewritten to the double-slash form. Any
                    // other value, including one that is already rewritten, is left as it is, so a
                    // second call changes nothing.
                    if (string.Equals(semKeyVal, "https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/ProvidingOrganization/OrganizationOfficialName/1/0"))
                    {
                        keysArr[0]["value"] = JsonValue.Create("https://admin-shell.io/idta/Models3D/Model3D/File/FileVersion/ProvidingOrganization//OrganizationOfficialName/1/0");
                    }
                }
            }
        }

        internal static void RemoveLegacyVersionSupplementalIds(JsonObject smObj, Unit unitVar)
        {
            JsonArray supplemArr = smObj["supplementalSemanticIds"].AsArray();
            // Iterates backwards so that removing an entry does not skip the next one. Only
            // entries whose first key value exactly equals the listed code are removed.
            for (int _k = supplemArr.Count - 1; _k >= 0; _k--)
            {
                JsonNode supElem = supplemArr[_k];
                if (supElem is JsonObject)
                {
                    JsonObject supObj = supplemArr[_k].AsObject();
                    if (supObj.ContainsKey("keys") && supObj["keys"] is JsonArray)
                    {
                        JsonArray innerKeys = supObj["keys"].AsArray();
                        if (innerKeys.Count > 0 && innerKeys[0] is JsonObject && innerKeys[0]["value"] != null)
                        {
                            if (string.Equals(innerKeys[0]["value"].GetValue<string>(), "0173-1#01-AGZ672#001"))
                            {
                                supplemArr.RemoveAt(_k);
                            }
                        }
                    }
                }
            }
            // An array left empty, whether it started empty or all of its entries matched, is
            // removed entirely rather than saved as [].
            if (supplemArr.Count == 0)
            {
                smObj.Remove("supplementalSemanticIds");
            }
        }

        /// <summary>
        /// Reads the "text" of the first entry of a "value" array. Returns "" when "value" is
        /// absent or not an array, or when the first entry is not an object with text.
        /// </summary>
        internal static string GetFirstValueText(JsonObject o)
        {
            if (o.ContainsKey("value") && o["value"] is JsonArray)
            {
                JsonArray valArr = o["value"].AsArray();
                if (valArr.Count > 0 && valArr[0] is JsonObject && valArr[0]["text"] != null)
                {
                    return valArr[0]["text"].GetValue<string>();
                }
                return "";
            }
            return "";
        }

        internal static void NormalizeSubmodel(JsonObject smObj, Unit unitVar)
        {
            string smIdNode = "";
            if (smObj.ContainsKey("id") && smObj["id"] != null)
            {
                smIdNode = smObj["id"].GetValue<string>();
            }
            string semIdNode = "";
            // semIdNode stays "" unless "semanticId" is an object, which also meets
            // GetSemanticIdValue's precondition.
            if (smObj.ContainsKey("semanticId") && smObj["semanticId"] is JsonObject)
            {
                semIdNode = GetSemanticIdValue(smObj, null);
            }
            if (semIdNode.Equals("https://admin-shell.io/idta/Models3D/1/0", StringComparison.OrdinalIgnoreCase) || semIdNode.StartsWith("https://admin-shell.io/idta/Models3D/", StringComparison.OrdinalIgnoreCase))
            {
                JsonObject adm;
                if (smObj.ContainsKey("administration") && smObj["administration"] is JsonObject)
                {
                    adm = smObj["administration"].AsObject();
                }
                else
                {
                    JsonObject admNode = new JsonObject();
                    admNode["version"] = JsonValue.Create("1");
                    admNode["revision"] = JsonValue.Create("0");
                    smObj["administration"] = admNode;
                    adm = admNode;
                }
                // An existing templateId is never overwritten. The template id is only added when
                // it is absent or null.
                if (!adm.ContainsKey("templateId") || adm["templateId"] == null)
                {
                    adm["templateId"] = JsonValue.Create("https://admin-shell.io/idta/SubmodelTemplate/ProvisionOf3DModels/1/0");
                }
                ein(smObj);
            }
            else if (smIdNode.StartsWith("urn:melronor:aas:nameplate:", StringComparison.Ordinal) && semIdNode.StartsWith("https://admin-shell.io/idta/nameplate/3/0/", StringComparison.Ordinal))
            {
                if (smObj.ContainsKey("supplementalSemanticIds") && smObj["supplementalSemanticIds"] is JsonArray)
                {
                    RemoveLegacyVersionSupplementalIds(smObj, null);
                }
                if (smObj.ContainsKey("submodelElements") && smObj["submodelElements"] is JsonArray)
                {
                    eiq(smObj, semIdNode, null);
                }
            }
        }

        internal static void NormalizeSubmodelIfPresent(JsonObject smObj)
        {
            if (smObj != null)
            {
                NormalizeSubmodel(smObj, null);
            }
        }

        internal static StudioAasxSaveResult BuildSaveResultWithHash(StudioAasxSaveResult baseRes, byte[] mergedBytes, Unit unitVar)
        {
            int mergedSuppC;
            int mergedSmC;
            FSharpResult<FSharpMap<string, byte[]>, Tuple<string, string>> zipResult = readBoundedZipEntries(mergedBytes);
            // A non-zero tag is the Error case. If the merged bytes cannot be read back as a zip,
            // the counts from the unmerged export are kept while the hash still covers the merged
            // bytes.
            if (zipResult.Tag != 0)
            {
                mergedSuppC = baseRes.SupplementaryCount;
                mergedSmC = baseRes.SubmodelCount;
            }
            else
            {
                FSharpMap<string, byte[]> entryMap = zipResult.ResultValue;
                FSharpOption<JsonObject> probeEnv = tryParsePrimaryEnvironmentJsonFromFiles(entryMap);
                // Falls back to the base submodel count when no primary environment parses or when
                // it has no "submodels" array.
                int mergedSmCount = baseRes.SubmodelCount;
                if (probeEnv != null && probeEnv.Value.ContainsKey("submodels") && probeEnv.Value["submodels"] != null)
                {
                    mergedSmCount = probeEnv.Value["submodels"].AsArray().Count;
                }
                // The supplementary count is the number of zip entries that NonRelsPartFilter
                // accepts.
                mergedSuppC = SeqModule.Length(SeqModule.Filter<Tuple<string, byte[]>>(NonRelsPartFilter.Instance, MapModule.ToSeq(entryMap)));
                mergedSmC = mergedSmCount;
            }
            // Gives "sha256:" followed by 64 lowercase hex characters from the 32-byte digest of
            // the exact merged bytes.
            string sha = "sha256:" + Convert.ToHexString(SHA256.HashData(mergedBytes)).ToLowerInvariant();
            return new StudioAasxSaveResult(mergedBytes, sha, baseRes.PackageProfile, baseRes.ProjectName, mergedSuppC, mergedSmC);
        }

        public static StudioAasxSaveResult buildStudioSavePackageWithBase(string rawSource, FSharpOption<string> documentNameOpt, FSharpOption<string> twinBindingJsonOpt, FSharpOption<string> uiSessionJsonOpt, FSharpOption<string> targetProfileOpt, int scanPeriodMs, FSharpOption<byte[]> baseAasxBytesOpt)
        {
            // The fresh export is always built first. Every early return below hands it back
            // unchanged, with its own bytes and hash.
            StudioAasxSaveResult __base = buildStudioSavePackageWithSdf(rawSource, documentNameOpt, twinBindingJsonOpt, uiSessionJsonOpt, targetProfileOpt, scanPeriodMs, null);
            // A missing, null or zero-length base package means there is nothing to merge.
            if (baseAasxBytesOpt == null || baseAasxBytesOpt.Value == null || baseAasxBytesOpt.Value.Length == 0)
            {
                return __base;
            }
            byte[] baseBytes = baseAasxBytesOpt.Value;
            FSharpResult<byte[], Tuple<string, string>> mergeResult = mergeForeignAasx(baseBytes, __base.AasxBytes);
            // A failed merge falls back silently to the unmerged export instead of failing the
            // save.
            if (mergeResult.Tag != 0)
            {
                return __base;
            }
            byte[] mergedBytes = mergeResult.ResultValue;
            // The merge can hand back the same array instance. Reference equality then skips
            // recounting and rehashing, because the base result already describes those bytes.
            if (object.ReferenceEquals(mergedBytes, __base.AasxBytes))
            {
                return __base;
            }
            return BuildSaveResultWithHash(__base, mergedBytes, null);
        }

        internal static string GetStringOrEmpty(JsonNode node)
        {
            // Returns "" for null, for arrays and objects, and for JSON values that are not
            // strings, such as the number 5.
            if (node is JsonValue __jv)
            {
                string s;
                if (__jv.TryGetValue<string>(out s))
                {
                    return s;
                }
                return "";
            }
            return "";
        }

        internal static void ValidateAttachmentPath(SortedSet<string> paths, FSharpRef<FSharpOption<Tuple<string, string>>> error, string raw)
        {
            string normalized;
            if (raw != null && raw.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
            {
                normalized = raw.Substring(8);
            }
            else
            {
                normalized = raw;
            }
            // Null or blank values, and values that start with a URI scheme such as "https:", are
            // not package paths and are skipped.
            if (!string.IsNullOrWhiteSpace(normalized) && !Regex.IsMatch(normalized, "^[A-Za-z][A-Za-z0-9+.-]*:"))
            {
                // Backslashes become forward slashes and leading slashes are trimmed. For example,
                // "\\docs\\a.pdf" becomes "docs/a.pdf" before the checks.
                string pathPart = normalized.Replace('\\', '/').TrimStart('/');
                // Any ".." in the text triggers the error, even "a..b.pdf". Each unsafe path
                // overwrites error.contents, so the last one is the one reported.
                if (pathPart.Contains("..", StringComparison.Ordinal) || Path.IsPathRooted(pathPart))
                {
                    error.contents = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("AAS-E403_PACKAGE_TAMPERED", "Unsafe referenced OPC attachment path."));
                }
                else if (!isMelronorManagedSupplPath(pathPart) && !string.Equals(pathPart, DsAasxThumbnail.EntryPath, StringComparison.Ordinal))
                {
                    // The package's own thumbnail is rebuilt into every export (as
                    // isForeignFilePath keeps it out of the foreign files), so it is no attachment.
                    paths.Add(pathPart);
                }
            }
        }
    }
}
