/*
 * Builds project fingerprints and rewrites AAS identifiers when submodels move from one project
 * prefix to another, all under the urn:melronor:aas namespace. studioProjectEtag gathers a shell's
 * submodel ids from three sources, serializes shell, submodels and attachments into one JSON tree
 * and hashes it into a quoted ETag string. rewriteSubmodelPrefix derives the old and new prefix
 * sets from a project name and target shell, then rebinds ids on a copy of a submodel.
 * RewriteSystemIdentifier is the per-string rule for that rewrite: system-scoped URNs are checked
 * against existing mappings first, and other values pass through a fixed chain of prefix
 * replacements. BuildNameplateSubmodel creates a nameplate submodel whose asset id is derived from
 * the target shell id.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasRepoEngine
    {
        /// <summary>
        /// Computes a content ETag for a shell and the submodels it owns, so any change to the
        /// shell JSON, a referenced submodel, the set of ids or the attachment index yields a
        /// different hash.
        /// </summary>
        internal static string studioProjectEtag(
            FSharpOption<TriPlaneAasRepository> builtinRepoOpt,
            bool remote,
            JsonObject shObj,
            FSharpMap<string, JsonObject> sms)
        {
            var refsRaw = extractShellSubmodelRefs(shObj);
            // The prefix comes from the shell id and its refs, and every URN built below depends
            // on it, so the same shell always produces the same id set.
            var shellIdShort = deriveStablePrefixForShell(jStr(shObj, "id"), refsRaw);
            var sCurPfx = "urn:melronor:aas:sm:" + shellIdShort + ":";
            var shellAidId = "urn:melronor:aas:aid:" + shellIdShort;
            var shellSerialNpId = "urn:melronor:aas:sm:" + shellIdShort + ":SequenceControlData";
            
            // Reads existing system identity mappings from the shell's SequenceControlData
            // submodel, when sms has one under that id.
            var extMap = extractExistingSystemIdentityMap(MapModule.TryFind(shellSerialNpId, sms));
            var systemMappings = ListModule.Choose(new SubmodelIdFilter(sms), MapModule.ToList(extMap));
            // Picks ids from sms itself through AidPrefixMatcher with the shell's submodel prefix
            // and AID id, so submodels under this prefix are included even if the shell does not
            // reference them.
            var fallbackRefs = ListModule.Choose(new AidPrefixMatcher(sCurPfx, shellAidId), MapModule.ToList(sms));
            // The three sources can overlap, so they are deduplicated; ordinal sorting makes the
            // hash independent of the order in which refs appear in the shell.
            var refs = ListModule.SortWith(OrdinalStringComparer.Instance, 
                ListModule.Distinct(
                    ListModule.Append(
                        ListModule.Filter(OwnedSubmodelFilter.Instance, refsRaw), 
                        ListModule.Append(systemMappings, fallbackRefs)
                    )
                )
            );

            var root = new JsonObject();
            root["schema"] = JsonValue.Create("melronor-studio-project-revision/1");
            // A JsonNode can belong to only one parent, so the shell is deep-cloned rather than
            // attached, which also leaves the caller's shObj unchanged.
            root["shell"] = shObj.DeepClone();
            var ownedColdArray = new JsonArray();
            var curr = refs;
            var next = curr.TailOrNull;
            // An F# list's empty tail has a null TailOrNull, so the loop stops after the last real
            // element and visits each id once; an empty refs list adds no items.
            while (next != null)
            {
                var k = curr.HeadOrDefault;
                var itemObj = new JsonObject();
                itemObj["id"] = JsonValue.Create(k);
                // An id with no matching submodel is still listed with a null document, so a
                // submodel later appearing under that id changes the ETag.
                if (MapModule.TryFind(k, sms) is var opt && opt != null)
                {
                    var v = opt.Value;
                    itemObj["document"] = projectScopedSliceSubmodel(remote, v);
                }
                else
                {
                    itemObj["document"] = null;
                }
                ownedColdArray.Add(itemObj);
                curr = next;
                next = curr.TailOrNull;
            }
            root["ownedColdSubmodels"] = ownedColdArray;
            if (builtinRepoOpt != null && builtinRepoOpt.Value is var repo)
            {
                var attachments = repo.StudioForeignFileIndex(jStr(shObj, "id"));
                // The key is added only when there are attachments, so an empty index hashes the
                // same as having no built-in repository.
                if (attachments.Count > 0)
                {
                    root["ownedAttachments"] = attachments;
                }
            }

            // In remote mode the tree goes through fingerprintNode before hashing; locally the raw
            // tree is hashed.
            JsonNode rootCanon = remote ? fingerprintNode(root) : root;
            // Hashes the compact UTF-8 JSON and wraps the result in double quotes, as HTTP ETags
            // are quoted.
            return "\"melronor-project-v1:sha256:" + sha256HexUtf8(rootCanon.ToJsonString(compactJsonOpts)) + "\"";
        }

        /// <summary>
        /// Returns false for a null object, a missing or null submodelElements or a non-array
        /// value; otherwise true if any element passes ControlArtifactsFilter.
        /// </summary>
        internal static bool hasControlArtifactsJson(JsonObject smObj)
        {
            if (smObj != null && smObj.ContainsKey("submodelElements") && smObj["submodelElements"] != null && smObj["submodelElements"] is JsonArray submodelElements)
            {
                return SeqModule.Exists<JsonNode>(ControlArtifactsFilter.Instance, submodelElements);
            }
            return false;
        }

        internal static Microsoft.FSharp.Core.FSharpFunc<string, string> MakePrefixRewriter(string oldPrefix, string newPrefix)
        {
            return new PrefixRewriter(oldPrefix, newPrefix);
        }

        internal static string RewriteSystemIdentifier(
            FSharpMap<string, Tuple<string, string>> existingSystemIds,
            string oldSmPrefix,
            string oldSmSegPrefix,
            string newSmPrefix,
            string newSysSmPrefix,
            string oldAidId,
            string oldAidSegId,
            string newAidId,
            string oldSysShellPrefix,
            string oldSysShellSegPrefix,
            string newSysShellPrefix,
            string value,
            Microsoft.FSharp.Core.Unit unitVar)
        {
            // System shell URNs are handled before any prefix rewrite. Example:
            // urn:melronor:aas:shell:system:Pump1 with no usable mapping and newSysShellPrefix
            // urn:melronor:aas:shell:P2:system: becomes urn:melronor:aas:shell:P2:system:Pump1.
            if (value.StartsWith("urn:melronor:aas:shell:system:", StringComparison.Ordinal))
            {
                var rk = value.Substring("urn:melronor:aas:shell:system:".Length);
                var sSafe = cmt(rk);
                var exIdOpt = cmu(existingSystemIds, sSafe);
                // An existing mapping is used only when its shell URN (Item1) is not blank;
                // otherwise the id is rebuilt under the new prefix.
                if (exIdOpt != null && exIdOpt.Value.Item1 is var urnStr && !string.IsNullOrWhiteSpace(urnStr))
                {
                    return urnStr;
                }
                return newSysShellPrefix + rk;
            }
            if (value.StartsWith("urn:melronor:aas:sm:system:", StringComparison.Ordinal))
            {
                var rk = value.Substring("urn:melronor:aas:sm:system:".Length);
                var sSafe = cmt(rk);
                var exIdOpt = cmu(existingSystemIds, sSafe);
                if (exIdOpt != null)
                {
                    var urnStr = exIdOpt.Value.Item2;
                    // For submodel ids the mapped URN (Item2) is used only for a
                    // SequenceControlData submodel; every other system submodel gets the new
                    // system prefix even when a mapping exists.
                    if (!string.IsNullOrWhiteSpace(urnStr) && rk.EndsWith(":SequenceControlData", StringComparison.Ordinal))
                    {
                        return urnStr;
                    }
                }
                return newSysSmPrefix + rk;
            }

            // Each step works on the previous result, so the raw-name prefix is tried before the
            // cleaned-segment form, and submodel prefixes are tried before system shell prefixes.
            var step1 = MakePrefixRewriter(oldSmPrefix, newSmPrefix).Invoke(value);
            var step2 = MakePrefixRewriter(oldSmSegPrefix, newSmPrefix).Invoke(step1);
            var step3 = MakePrefixRewriter(oldSysShellPrefix, newSysShellPrefix).Invoke(step2);
            var step4 = MakePrefixRewriter(oldSysShellSegPrefix, newSysShellPrefix).Invoke(step3);
            // AID ids are matched by exact ordinal equality, not by prefix, after the prefix
            // steps; either the raw or the cleaned old AID id maps to newAidId.
            if (string.Equals(step4, oldAidId) || string.Equals(step4, oldAidSegId))
                return newAidId;
            return step4;
        }

        internal static JsonObject rewriteSubmodelPrefix(
            string oldProjectName,
            string oldPrimaryShellId,
            string oldPrimarySeqId,
            FSharpMap<string, Tuple<string, string>> existingSystemIds,
            string targetShellId,
            string targetPrefix,
            JsonObject smObj)
        {
            var isTargetSharedShell = targetShellId.StartsWith("urn:melronor:aas:shell:system:", StringComparison.Ordinal);
            // Old ids may have been built from the raw project name or from its makeUrnSegment
            // form, so both spellings get their own prefix variants below.
            var cleanOld = AasType2Model.makeUrnSegment("Project", oldProjectName);
            var oldSmPrefix = "urn:melronor:aas:sm:" + oldProjectName + ":";
            var oldSmSegPrefix = "urn:melronor:aas:sm:" + cleanOld + ":";
            var newSmPrefix = "urn:melronor:aas:sm:" + targetPrefix + ":";
            // A target shell id under shell:system: is treated as shared, and system ids then go
            // to the global system namespace instead of one nested under the target prefix.
            var newSysSmPrefix = isTargetSharedShell ? "urn:melronor:aas:sm:system:" : "urn:melronor:aas:sm:" + targetPrefix + ":system:";
            var oldAidId = "urn:melronor:aas:aid:" + oldProjectName;
            var oldAidSegId = "urn:melronor:aas:aid:" + cleanOld;
            var newAidId = "urn:melronor:aas:aid:" + targetPrefix;
            var oldSysShellPrefix = "urn:melronor:aas:shell:" + oldProjectName + ":system:";
            var oldSysShellSegPrefix = "urn:melronor:aas:shell:" + cleanOld + ":system:";
            var newSysShellPrefix = isTargetSharedShell ? "urn:melronor:aas:shell:system:" : (targetShellId + ":system:");
            // Example: a shared target with targetPrefix Pump1 gives
            // urn:melronor:aas:sm:system:Pump1:SequenceControlData; targetPrefix system:Pump1 or a
            // non-shared P2 just prepends urn:melronor:aas:sm: before the suffix.
            var targetSeqId = isTargetSharedShell && !targetPrefix.StartsWith("system:", StringComparison.Ordinal)
                ? ("urn:melronor:aas:sm:system:" + targetPrefix + ":SequenceControlData")
                : ("urn:melronor:aas:sm:" + targetPrefix + ":SequenceControlData");
            FSharpFunc<string, string> rebindValue = new SubmodelIdRewriter(
                oldPrimaryShellId, oldPrimarySeqId, existingSystemIds, targetShellId,
                oldSmPrefix, oldSmSegPrefix, newSmPrefix, newSysSmPrefix, oldAidId, oldAidSegId, newAidId,
                oldSysShellPrefix, oldSysShellSegPrefix, newSysShellPrefix, targetSeqId);

            // Rebinding is applied to a deep copy, which is the object returned, so the caller's
            // smObj keeps its original ids.
            var rewritten = smObj.DeepClone().AsObject();
            AasxPackageEngine.rebindAasJsonIdentities(rebindValue, rewritten);
            return rewritten;
        }

        internal static JsonObject BuildNameplateSubmodel(string targetShellId, string smPrefix, string label, string serialHint)
        {
            // Shell URNs in this namespace map to the matching asset URN. Example:
            // urn:melronor:aas:shell:P1 becomes urn:melronor:aas:asset:P1. Any other id gets /asset
            // appended.
            var targetAssetAidId = targetShellId.StartsWith("urn:melronor:aas:shell:", StringComparison.Ordinal)
                ? ("urn:melronor:aas:asset:" + targetShellId.Substring("urn:melronor:aas:shell:".Length))
                : (targetShellId + "/asset");
            // Shell id urn:melronor:aas:shell:P1 gives asset id urn:melronor:aas:asset:P1;
            // example.org/shells/P1 gives example.org/shells/P1/asset.
            var targetAssetAid = targetAssetAidId;
            // The product designation is tagged ko if any character of label passes
            // HangulCharPredicate, else en; the other text values use fixed literals tagged en.
            var lang = SeqModule.Exists<char>(HangulCharPredicate.SharedInstance, label) ? "ko" : "en";
            // The order code takes at most the first eight characters of serialHint, upper-cased:
            // ab12cd34ef gives MELRONOR-AB12CD34, x9 gives MELRONOR-X9 and an empty hint gives
            // MELRONOR-. The manufacturer, address and year values are constants and do not come
            // from the inputs.
            var doc = new AasSubmodelDoc(
                "urn:melronor:aas:nameplate:" + smPrefix,
                "Nameplate",
                FSharpOption<string>.Some("Digital Nameplate"),
                "https://admin-shell.io/idta/nameplate/3/0/Nameplate",
                "IDTA 02006-3-0 Digital Nameplate (User-Owned Asset Identity for " + label + ")",
                MapModule.Empty<string, string>(),
                FSharpList<AasElementNode>.Cons(
                    AasElementNode.NewAasProp("URIOfTheProduct", FSharpOption<string>.Some("URI of the product"), AasValueType.XsAnyUri, targetAssetAid, false),
                    FSharpList<AasElementNode>.Cons(
                        AasElementNode.NewAasMlp("ManufacturerName", FSharpOption<string>.Some("Manufacturer name"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", "ValleZo"), FSharpList<Tuple<string, string>>.Empty)),
                        FSharpList<AasElementNode>.Cons(
                            AasElementNode.NewAasMlp("ManufacturerProductDesignation", FSharpOption<string>.Some("Manufacturer product designation"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>(lang, label), FSharpList<Tuple<string, string>>.Empty)),
                            FSharpList<AasElementNode>.Cons(
                                AasElementNode.NewAasSmc("AddressInformation", FSharpOption<string>.Some("Address information"), FSharpList<AasElementNode>.Cons(
                                    AasElementNode.NewAasMlp("Street", FSharpOption<string>.Some("Street"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", "ValleZo Digital Twin Campus"), FSharpList<Tuple<string, string>>.Empty)),
                                    FSharpList<AasElementNode>.Cons(
                                        AasElementNode.NewAasMlp("Zipcode", FSharpOption<string>.Some("Zipcode"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", "00000"), FSharpList<Tuple<string, string>>.Empty)),
                                        FSharpList<AasElementNode>.Cons(
                                            AasElementNode.NewAasMlp("CityTown", FSharpOption<string>.Some("City or town"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", "Seoul"), FSharpList<Tuple<string, string>>.Empty)),
                                            FSharpList<AasElementNode>.Cons(
                                                AasElementNode.NewAasMlp("NationalCode", FSharpOption<string>.Some("National code"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en", "KR"), FSharpList<Tuple<string, string>>.Empty)),
                                                FSharpList<AasElementNode>.Empty))))),
                            FSharpList<AasElementNode>.Cons(
                                AasElementNode.NewAasProp("OrderCodeOfManufacturer", FSharpOption<string>.Some("Order code of manufacturer"), AasValueType.XsString, "MELRONOR-" + serialHint.Substring(0, Math.Min(8, serialHint.Length)).ToUpperInvariant(), false),
                                FSharpList<AasElementNode>.Cons(
                                    AasElementNode.NewAasProp("SerialNumber", FSharpOption<string>.Some("Serial number"), AasValueType.XsString, serialHint, false),
                                    FSharpList<AasElementNode>.Cons(
                                        AasElementNode.NewAasProp("YearOfConstruction", FSharpOption<string>.Some("Year of construction"), AasValueType.XsString, "2026", false),
                                        FSharpList<AasElementNode>.Empty))))))));
            // The element list is built in display order, and submodelToIdtaJson turns the whole
            // document into IDTA JSON.
            return AasType2Model.submodelToIdtaJson(doc);
        }
    }
}
