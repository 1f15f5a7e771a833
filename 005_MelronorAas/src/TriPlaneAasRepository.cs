/*
 * Turns decoded shell and submodel documents into AAS v3 descriptor JSON and stores it in the
 * repository's descriptor maps. It also keeps a bounded transaction history, decides which JSON
 * paths may be staged in Zone B, recognises SequenceControlData submodels, and checks XSD lexical
 * values. upsertDescriptorsForEnvironmentUnsafe merges the repository's submodels with the staged
 * ones, then fills submodelDescriptors and shellDescriptors. It does this through
 * buildDefaultSubmodelDescriptorJson and buildDefaultShellDescriptorJson, which both use
 * buildEndpointObj and toCanonicalRawJson. Shared state includes submodels, submodelDescriptors,
 * shellDescriptors, txHistory, txHistoryOrder and sealedControlArtifactChildren.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public partial class TriPlaneAasRepository
    {
        // --- SDK HELPERS ---

        /// <summary>Builds a minimal AAS v3 endpoint descriptor JSON object.</summary>
        internal JsonObject buildEndpointObj(string ifaceName, string href)
        {
            // A new object is built on every call because a System.Text.Json node can belong to
            // only one parent. Reusing one endpoint node across descriptors would throw when it is
            // added a second time.
            var ep = new JsonObject();
            ep["interface"] = JsonValue.Create(ifaceName);
            var pi = new JsonObject();
            pi["href"] = JsonValue.Create(href);
            pi["endpointProtocol"] = JsonValue.Create("HTTP");
            var versions = new JsonArray();
            // The protocol version is written as a one-element array, not a plain string.
            versions.Add(JsonValue.Create("1.1"));
            pi["endpointProtocolVersion"] = versions;
            ep["protocolInformation"] = pi;
            return ep;
        }

        /// Generates a default submodel descriptor JSON object for a sealed submodel.
        internal string buildDefaultSubmodelDescriptorJson(AasSubmodelDoc sm)
        {
            var self = this;
            var jObj = new JsonObject();
            jObj["modelType"] = JsonValue.Create("SubmodelDescriptor");
            jObj["id"] = JsonValue.Create(sm.idValue);
            // An idShort that is null or whitespace is left out entirely rather than written as an
            // empty value.
            if (!string.IsNullOrWhiteSpace(sm.idShortValue))
            {
                jObj["idShort"] = JsonValue.Create(sm.idShortValue);
            }
            // The semantic id becomes an ExternalReference with a single GlobalReference key
            // holding the raw string. extractJsonSemanticId reads back keys[0].value, so that is
            // the shape it expects.
            if (!string.IsNullOrWhiteSpace(sm.semanticIdValue))
            {
                var semId = new JsonObject();
                semId["type"] = JsonValue.Create("ExternalReference");
                var keys = new JsonArray();
                var key = new JsonObject();
                key["type"] = JsonValue.Create("GlobalReference");
                key["value"] = JsonValue.Create(sm.semanticIdValue);
                keys.Add(key);
                semId["keys"] = keys;
                jObj["semanticId"] = semId;
            }
            var eps = new JsonArray();
            // The href is a relative path under /submodels with the id passed through
            // encodeB64Url, so ids containing slashes or colons stay one path segment.
            eps.Add(self.buildEndpointObj("SUBMODEL-3.0", $"/submodels/{self.encodeB64Url(sm.idValue)}"));
            jObj["endpoints"] = eps;
            // The result is a canonical string, not a node. Callers store it directly, and the
            // shell builder parses it again to embed it.
            return self.toCanonicalRawJson(jObj);
        }

        /// Generates a default shell descriptor JSON object for a sealed shell.
        internal string buildDefaultShellDescriptorJson(AasShellDoc sh, FSharpMap<string, AasSubmodelDoc> submodelMap)
        {
            var self = this;
            var jObj = new JsonObject();
            jObj["modelType"] = JsonValue.Create("AssetAdministrationShellDescriptor");
            jObj["id"] = JsonValue.Create(sh.idValue);
            if (!string.IsNullOrWhiteSpace(sh.idShortValue))
            {
                jObj["idShort"] = JsonValue.Create(sh.idShortValue);
            }
            // assetKind is always Instance, whatever the shell holds.
            jObj["assetKind"] = JsonValue.Create("Instance");
            // The raw asset type is normalised first. If normalisation yields a blank value, the
            // top-level assetType is left out.
            var assetType = AasxSemantics.normalizeMelronorAssetType(sh.assetTypeValue);
            if (!string.IsNullOrWhiteSpace(assetType))
            {
                jObj["assetType"] = JsonValue.Create(assetType);
            }
            if (!string.IsNullOrWhiteSpace(sh.globalAssetIdValue))
            {
                jObj["globalAssetId"] = JsonValue.Create(sh.globalAssetIdValue);
            }
            var specIds = new JsonArray();
            var specId = new JsonObject();
            specId["name"] = JsonValue.Create("melronorAssetType");
            var canonAssetType = assetType;
            // specificAssetIds always holds one melronorAssetType entry; when the shell has no
            // usable asset type, the normalised CompositeProjectLine value is used. The top-level
            // assetType field is still left out in that case.
            if (string.IsNullOrWhiteSpace(canonAssetType)) { canonAssetType = AasxSemantics.normalizeMelronorAssetType("CompositeProjectLine"); }
            specId["value"] = JsonValue.Create(canonAssetType);
            specIds.Add(specId);
            jObj["specificAssetIds"] = specIds;
            var eps = new JsonArray();
            eps.Add(self.buildEndpointObj("AAS-3.0", $"/shells/{self.encodeB64Url(sh.idValue)}"));
            jObj["endpoints"] = eps;
            var submods = new JsonArray();
            // Embedded submodel descriptors follow the order of the shell's submodelRefs. An id
            // repeated in that list yields a repeated entry.
            foreach (var smId in sh.submodelRefsValue)
            {
                var smOpt = MapModule.TryFind(smId, submodelMap);
                // A reference with no matching submodel in the map is skipped silently, so a
                // dangling id leaves no entry instead of failing the shell.
                if (smOpt == null) { continue; }
                var targetSm = smOpt.Value;
                var smJsonStr = self.buildDefaultSubmodelDescriptorJson(targetSm);
                // The submodel descriptor string is parsed back into a node. If parsing throws,
                // that one entry is dropped and the rest continue.
                try
                {
                    submods.Add(JsonNode.Parse(smJsonStr));
                }
                catch (Exception)
                {
                }
            }
            // submodelDescriptors is always written, as an empty array when nothing matched.
            jObj["submodelDescriptors"] = submods;
            return self.toCanonicalRawJson(jObj);
        }

        /// Checks if a submodel matches the expected sealed one by IdShort (sealed or legacy alias), SemanticId URL, or Id suffix.
        internal bool submodelMatchesRole(AasSubmodelDoc sm, string canonShort, string legacyShort, string semId)
        {
            // All three checks are exact ordinal comparisons, so case differences do not match.
            if (string.Equals(sm.idShortValue, canonShort, StringComparison.Ordinal) ||
                string.Equals(sm.idShortValue, legacyShort, StringComparison.Ordinal) ||
                string.Equals(sm.semanticIdValue, semId, StringComparison.Ordinal))
            {
                return true;
            }
            // The fallback accepts an id ending in a colon plus the canonical idShort. For
            // example, "urn:x:Nameplate" matches canonShort "Nameplate", while "urn:xNameplate"
            // does not.
            return sm.idValue.EndsWith(":" + canonShort, StringComparison.Ordinal);
        }

        // --- ENVIRONMENT UPSERT HELPERS (U9) ---
        
        /// Upserts automatic descriptors for both shells and submodels in a staged SOM.
        internal void upsertDescriptorsForEnvironmentUnsafe(FSharpList<AasShellDoc> candidateShells, FSharpList<AasSubmodelDoc> candidateSubmodels)
        {
            var self = this;
            // Build combined map of submodels for rvelteria
            var submodelMap = ListModule.Fold(
                FuncConvert.FromFunc<FSharpMap<string, AasSubmodelDoc>, AasSubmodelDoc, FSharpMap<string, AasSubmodelDoc>>((acc, sub) => MapModule.Add(sub.idValue, sub, acc)),
                this.submodels,
                candidateSubmodels);

            // 1. Regenerate submodel descriptors 
            foreach (var sm in candidateSubmodels)
            {
                // Submodels with a blank id get no descriptor.
                if (string.IsNullOrWhiteSpace(sm.idValue)) continue; 
                // An existing descriptor for the same id is overwritten.
                this.submodelDescriptors[sm.idValue] = self.buildDefaultSubmodelDescriptorJson(sm);
            }
            // 2. Regenerate shell descriptors
            foreach (var sh in candidateShells)
            {
                if (string.IsNullOrWhiteSpace(sh.idValue)) continue;
                // Shell descriptors are rebuilt from the merged map, not from submodelDescriptors.
                // A shell that references a stored but unstaged submodel still embeds its
                // descriptor.
                this.shellDescriptors[sh.idValue] = self.buildDefaultShellDescriptorJson(sh, submodelMap);
            }
        }

        // --- TX HISTORY & ZONE B HELPERS (U8) ---

        /// Records a successful transaction in bounded history (128 max, FIFO eviction).
        internal void recordTxHistoryUnsafe(StagedTxEntry entry)
        {
            // Only a TxId not seen before takes a slot in txHistoryOrder. Recording an existing id
            // replaces its entry but keeps its place in the eviction order.
            if (!txHistory.ContainsKey(entry.TxId))
            {
                // With 128 ids held, the oldest (index 0) is removed from both structures before
                // the new one is appended, so the count never exceeds 128. For example, the 129th
                // distinct id evicts the first.
                if (txHistoryOrder.Count >= 128)
                {
                    var evictedId = txHistoryOrder[0];
                    txHistoryOrder.RemoveAt(0);
                    txHistory.Remove(evictedId);
                }
                txHistoryOrder.Add(entry.TxId);
            }
            txHistory[entry.TxId] = entry;
        }

        /// Allowlist of JSON roots and children whitelisted to stage in Zone B.
        internal bool isZoneBSequencePath(FSharpList<FSharpChoice<string, int>> steps)
        {
            // A path needs at least two steps. A one-step path such as ["UserAnnotations"] has an
            // empty tail and is rejected.
            if (steps.TailOrNull != null && !steps.TailOrNull.IsEmpty)
            {
                var root = steps;
                var firstChoice = root.HeadOrDefault;
                if (firstChoice.IsChoice1Of2)
                {
                    var rootKey = ((FSharpChoice<string, int>.Choice1Of2)firstChoice).Item;
                    // Any path of two or more steps under UserAnnotations is accepted, whatever
                    // follows.
                    if (string.Equals(rootKey, "UserAnnotations"))
                    {
                        // UserAnnotations is entirely whitelisted
                        return true;
                    }
                    else if (string.Equals(rootKey, "ControlArtifacts"))
                    {
                        // ControlArtifacts: only allow certain child keys
                        if (root.TailOrNull.TailOrNull != null)
                        {
                            var secondChoice = root.TailOrNull;
                            // An integer index as the second step is rejected, so
                            // ["ControlArtifacts", 0] returns false.
                            if (secondChoice.HeadOrDefault.IsChoice1Of2)
                            {
                                var childKey = ((FSharpChoice<string, int>.Choice1Of2)secondChoice.HeadOrDefault).Item;
                                // Membership in sealedControlArtifactChildren is an exact ordinal
                                // match. The Document_DS2_ prefix is tested case-insensitively, so
                                // "document_ds2_x" also passes.
                                var isSealed = SetModule.Exists(FuncConvert.FromFunc<string, bool>(c => string.Equals(c, childKey, StringComparison.Ordinal)), sealedControlArtifactChildren);
                                if (isSealed || childKey.StartsWith("Document_DS2_", StringComparison.OrdinalIgnoreCase))
                                {
                                    // childKey safely written or is Document_DS2_*
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Reached for any other root name, an integer root, or a ControlArtifacts child
            // outside the allowlist.
            return false;
        }

        /// Extracts the actual semantic URL from a JSON object by navigating nested properties
        internal string extractJsonSemanticId(JsonObject smObj)
        {
            // Only keys[0].value is read; any further keys are ignored. An absent or null
            // semanticId yields "".
            if (smObj.ContainsKey("semanticId") && smObj["semanticId"] != null)
            {
                try
                {
                    var semObj = smObj["semanticId"].AsObject();
                    if (semObj.ContainsKey("keys") && semObj["keys"] != null)
                    {
                        var keys = semObj["keys"].AsArray();
                        if (keys.Count > 0 && keys[0] != null)
                        {
                            if (keys[0]["value"] != null)
                            {
                                return keys[0]["value"].GetValue<string>();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore parsing errors
                }
            }
            return "";
        }

        /// Identifies if an unstructured JSON submodel object is a sealed sequence control artifact
        internal bool isSealedSequenceControlJson(JsonObject smObj)
        {
            // A missing or null id or idShort becomes "", so the checks below run on empty
            // strings.
            var id = smObj.ContainsKey("id") && smObj["id"] != null ? smObj["id"].GetValue<string>() : "";
            var idShort = smObj.ContainsKey("idShort") && smObj["idShort"] != null ? smObj["idShort"].GetValue<string>() : "";
            var semId = this.extractJsonSemanticId(smObj);
            
            // Matching is case-insensitive. An idShort equal to SequenceControlData or an id
            // ending in ":SequenceControlData" qualifies, e.g. "urn:a:sequencecontroldata".
            if (idShort.Equals("SequenceControlData", StringComparison.OrdinalIgnoreCase) || id.EndsWith(":SequenceControlData", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            
            // The semantic id only has to contain the word anywhere, so a URL with it in any path
            // segment counts.
            if (semId.Contains("SequenceControlData", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            
            return false;
        }

        /// Identifies if a decoded submodel is a sealed sequence control artifact
        internal bool isSealedSequenceControlDoc(AasSubmodelDoc sm)
        {
            // These are the same rules as the JSON variant, applied to a decoded document. Only
            // the semantic id is guarded against null here.
            if (sm.idShortValue.Equals("SequenceControlData", StringComparison.OrdinalIgnoreCase) || sm.idValue.EndsWith(":SequenceControlData", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            
            if (sm.semanticIdValue != null && sm.semanticIdValue.Contains("SequenceControlData", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            
            return false;
        }

        /// Checks if a given integer calendar triplet is a valid Gregorian calendar date (`xs:date`)
        internal bool isValidCalendarDate(int y, int m, int d)
        {
            // The year is unrestricted. Months must be 1 to 12 and days at least 1.
            if (m < 1 || m > 12 || d < 1)
            {
                return false;
            }
            // Gregorian leap rule: 2024 and 2000 are leap years, while 1900 is not (divisible by
            // 100 but not by 400), so its February allows 28 days.
            bool isLeapYear = (y % 4 == 0 && y % 100 != 0) || (y % 400 == 0);
            var mLimits = new int[] { 31, isLeapYear ? 29 : 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            return d <= mLimits[m - 1];
        }

        /// Checks if a given lexical value satisfies the restrictions of the XSD primitive type
        internal bool isValidXsdLexicalValue(string valueType, string raw)
        {
            // Null is rejected for every type, including xs:string.
            if (raw == null)
            {
                return false;
            }
            // Strings and URIs accept any non-null text, including whitespace, without trimming.
            if (string.Equals(valueType, "xs:string") || string.Equals(valueType, "xs:anyURI"))
            {
                return true;
            }
            var t = raw.Trim();
            // Blank text after trimming is valid only for the two binary types. Every other type
            // rejects it.
            if (t.Length == 0)
            {
                if (string.Equals(valueType, "xs:hexBinary")) return true;
                return string.Equals(valueType, "xs:base64Binary");
            }
            if (string.Equals(valueType, "xs:boolean"))
            {
                // Only lowercase true and false, or 1 and 0, are accepted; "True" fails.
                return string.Equals(t, "true") || string.Equals(t, "false") || string.Equals(t, "1") || string.Equals(t, "0");
            }
            if (string.Equals(valueType, "xs:integer") || string.Equals(valueType, "xs:long") || string.Equals(valueType, "xs:int") || string.Equals(valueType, "xs:short") || string.Equals(valueType, "xs:byte") || string.Equals(valueType, "xs:nonNegativeInteger") || string.Equals(valueType, "xs:positiveInteger") || string.Equals(valueType, "xs:unsignedLong") || string.Equals(valueType, "xs:unsignedInt") || string.Equals(valueType, "xs:unsignedShort") || string.Equals(valueType, "xs:unsignedByte") || string.Equals(valueType, "xs:nonPositiveInteger") || string.Equals(valueType, "xs:negativeInteger"))
            {
                // The integer family is delegated to the range check with the trimmed text.
                return AasRepositoryHelpers.AasFunctions.IsValueInXsdRange(valueType, t, null);
            }
            if (string.Equals(valueType, "xs:decimal"))
            {
                // An optional sign, digits with an optional fraction, or a leading-dot fraction
                // are allowed. ".5" passes, while "5." and exponents fail.
                return Regex.IsMatch(t, @"^[+-]?(?:[0-9]+(?:\.[0-9]+)?|\.[0-9]+)$");
            }
            if (string.Equals(valueType, "xs:float") || string.Equals(valueType, "xs:double"))
            {
                // Adds an optional exponent such as "1.5e-3", and the specials INF, +INF, -INF and
                // unsigned NaN.
                return Regex.IsMatch(t, @"^(?:[+-]?(?:[0-9]+(?:\.[0-9]+)?|\.[0-9]+)(?:[eE][+-]?[0-9]+)?|[+-]?INF|NaN)$");
            }
            if (string.Equals(valueType, "xs:date"))
            {
                // The year has at least four digits, and a leading minus is matched but not
                // captured. The optional timezone offset is not range-checked.
                var m = Regex.Match(t, @"^-?([0-9]{4,})-([0-9]{2})-([0-9]{2})(?:Z|[+-][0-9]{2}:[0-9]{2})?$");
                if (!m.Success) return false;
                int year, month, day;
                bool pY = int.TryParse(m.Groups[1].Value, out year);
                bool pM = int.TryParse(m.Groups[2].Value, out month);
                bool pD = int.TryParse(m.Groups[3].Value, out day);
                // A year too long for int fails TryParse and returns false. A well-formed but
                // impossible date such as "2023-02-29" fails the calendar check.
                if (pY && pM && pD)
                {
                    return isValidCalendarDate(year, month, day);
                }
                return false;
            }
            if (string.Equals(valueType, "xs:dateTime"))
            {
                var m = Regex.Match(t, @"^-?([0-9]{4,})-([0-9]{2})-([0-9]{2})T([0-9]{2}):([0-9]{2}):([0-9]{2})(?:\.[0-9]+)?(?:Z|[+-][0-9]{2}:[0-9]{2})?$");
                if (!m.Success) return false;
                int year, month, day, hour, minute, second;
                bool pY = int.TryParse(m.Groups[1].Value, out year);
                bool pM = int.TryParse(m.Groups[2].Value, out month);
                bool pD = int.TryParse(m.Groups[3].Value, out day);
                bool pH = int.TryParse(m.Groups[4].Value, out hour);
                bool pMi = int.TryParse(m.Groups[5].Value, out minute);
                bool pS = int.TryParse(m.Groups[6].Value, out second);
                if (pY && pM && pD && pH && pMi && pS)
                {
                    if (!isValidCalendarDate(year, month, day)) return false;
                    // 24:00:00 is accepted as end of day. Fractional seconds are not captured, so
                    // they play no part in these checks.
                    if (hour == 24 && minute == 0 && second == 0) return true;
                    // Seconds stop at 59, so a value of 60 is rejected.
                    if (hour >= 0 && hour <= 23 && minute >= 0 && minute <= 59 && second >= 0 && second <= 59)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            // Types not listed above, such as xs:time, xs:duration or non-blank binary values, are
            // accepted without any check.
            return true;
        }
    }
}
