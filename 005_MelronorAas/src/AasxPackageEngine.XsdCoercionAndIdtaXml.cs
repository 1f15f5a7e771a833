/*
 * Property values are normalized against their declared XSD types, duplicate language strings and
 * qualifiers are pruned, package thumbnail relationships and manifest hashes are fixed up,
 * environment JSON is converted to IDTA XML, and shells are matched against a requested system.
 * Type and value coercion lives in CoerceXsdValue, reached through
 * normalizeXsdPropertyValueAndType by both the XML path (sanitizeXElementInPlace, then
 * NormalizePropertyValueElement) and the JSON path (NormalizeJsonPropertyValue). XML and JSON
 * nodes are edited in place. Package content is an immutable FSharpMap from archive path to bytes,
 * so the package steps return a new map with one entry added or replaced.
 * matchesTargetSystemOrShell handles wildcard targets and otherwise hands off to
 * ShellMatchesSystem.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Security.Cryptography;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasxPackageEngine
    {
        /// <summary>
        /// Returns a (valueType, value) pair in which the type may be demoted to xs:double or
        /// xs:string when the text does not parse for the declared type. The value is the caller's
        /// untrimmed text in every branch except recognized booleans, which become canonical
        /// lowercase. For example, ("xs:boolean", " TRUE ") gives ("xs:boolean", "true"), while
        /// ("xs:boolean", "yes") gives ("xs:string", "yes").
        /// </summary>
        internal static Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>> CoerceXsdValue(string vt, string v, Unit unitVar)
        {
            // The trimmed copy is only used for the tests; surrounding whitespace survives in the
            // returned value of the non-boolean branches.
            var v2 = v.Trim();

            if (string.Equals(vt, "xs:boolean"))
            {
                if (v2.Equals("true", StringComparison.OrdinalIgnoreCase)) return Tuple.Create("xs:boolean", Microsoft.FSharp.Core.FSharpOption<string>.Some("true"));
                if (v2.Equals("false", StringComparison.OrdinalIgnoreCase)) return Tuple.Create("xs:boolean", Microsoft.FSharp.Core.FSharpOption<string>.Some("false"));
                // AASX workaround for boolean values like "1" and "0"
                if (string.Equals(v2, "1") || string.Equals(v2, "0")) return Tuple.Create("xs:boolean", Microsoft.FSharp.Core.FSharpOption<string>.Some(v2));
                // Unrecognized boolean text keeps its original untrimmed form and is re-typed as a
                // plain string.
                return Tuple.Create("xs:string", Microsoft.FSharp.Core.FSharpOption<string>.Some(v));
            }

            // For the whole integer family, the only check is whether the text parses as a signed
            // 64-bit integer; sign and width of the specific subtype are not checked, so "-5"
            // stays xs:unsignedInt.
            if (string.Equals(vt, "xs:int") || string.Equals(vt, "xs:integer") || string.Equals(vt, "xs:long") ||
                string.Equals(vt, "xs:short") || string.Equals(vt, "xs:byte") || string.Equals(vt, "xs:unsignedInt") ||
                string.Equals(vt, "xs:unsignedLong") || string.Equals(vt, "xs:unsignedShort") || string.Equals(vt, "xs:unsignedByte") ||
                string.Equals(vt, "xs:positiveInteger") || string.Equals(vt, "xs:nonNegativeInteger") ||
                string.Equals(vt, "xs:negativeInteger") || string.Equals(vt, "xs:nonPositiveInteger"))
            {
                long gl;
                if (long.TryParse(v2, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out gl))
                    return Tuple.Create(vt, Microsoft.FSharp.Core.FSharpOption<string>.Some(v));
                double gd;
                // Reached when the long parse fails, for example "2.5" under xs:int, which yields
                // ("xs:double", "2.5"). It is also reached by integers beyond the long range such
                // as "18446744073709551615", which likewise come back as xs:double.
                if (double.TryParse(v2, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out gd))
                    return Tuple.Create("xs:double", Microsoft.FSharp.Core.FSharpOption<string>.Some(v));
                return Tuple.Create("xs:string", Microsoft.FSharp.Core.FSharpOption<string>.Some(v));
            }

            if (string.Equals(vt, "xs:double") || string.Equals(vt, "xs:float") || string.Equals(vt, "xs:decimal"))
            {
                // The XSD special literals are matched case-sensitively and exactly, before the
                // numeric parse is attempted.
                if (string.Equals(v2, "INF") || string.Equals(v2, "-INF") || string.Equals(v2, "NaN"))
                    return Tuple.Create(vt, Microsoft.FSharp.Core.FSharpOption<string>.Some(v));

                double gd = 0.0;
                // xs:decimal is validated with a double parse under NumberStyles.Float, so
                // exponent forms such as "1e3" are accepted and keep the xs:decimal type.
                if (double.TryParse(v2, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out gd))
                    return Tuple.Create(vt, Microsoft.FSharp.Core.FSharpOption<string>.Some(v));

                return Tuple.Create("xs:string", Microsoft.FSharp.Core.FSharpOption<string>.Some(v));
            }

            // Any other type, such as xs:string or xs:dateTime, is passed through without
            // validation.
            return Tuple.Create(vt, Microsoft.FSharp.Core.FSharpOption<string>.Some(v));
        }

        /// <summary>
        /// Defaults a blank type to xs:string and trims it, then coerces only non-empty values. An
        /// absent value (a null option) comes back absent, and an empty string keeps the declared
        /// type instead of being demoted, so ("xs:int", "") stays ("xs:int", "").
        /// </summary>
        internal static Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>> normalizeXsdPropertyValueAndType(string rawType, Microsoft.FSharp.Core.FSharpOption<string> rawValOpt)
        {
            var valTypeRaw = string.IsNullOrWhiteSpace(rawType) ? "xs:string" : rawType.Trim();

            if (rawValOpt == null)
                return new Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>>(valTypeRaw, null);

            var valRaw = rawValOpt.Value;
            if (string.IsNullOrEmpty(valRaw))
                return new Tuple<string, Microsoft.FSharp.Core.FSharpOption<string>>(valTypeRaw, Microsoft.FSharp.Core.FSharpOption<string>.Some(valRaw));

            return CoerceXsdValue(valTypeRaw, valRaw, null);
        }

        /// <summary>
        /// Reads the valueType and value children through xChild, runs them through the shared
        /// coercion, and writes back only the texts that changed. With no valueType child the type
        /// is taken as xs:string, which coercion passes through unchanged.
        /// </summary>
        internal static void NormalizePropertyValueElement(XElement el, Unit unitVar)
        {
            var valueTypeEl = xChild(el, "valueType");
            var valueEl = xChild(el, "value");

            Microsoft.FSharp.Core.FSharpOption<string> valTypeOpt;
            if (valueTypeEl != null) valTypeOpt = Microsoft.FSharp.Core.FSharpOption<string>.Some(valueTypeEl.Value.Value);
            else valTypeOpt = null;

            string valTypeStr;
            if (valTypeOpt != null) valTypeStr = valTypeOpt.Value;
            else valTypeStr = "xs:string";

            Microsoft.FSharp.Core.FSharpOption<string> valValOpt;
            if (valueEl != null) valValOpt = Microsoft.FSharp.Core.FSharpOption<string>.Some(valueEl.Value.Value);
            else valValOpt = null;

            Microsoft.FSharp.Core.FSharpOption<string> finalValueOpt = valValOpt;

            var normalizedTuple = normalizeXsdPropertyValueAndType(valTypeStr, finalValueOpt);
            string fixedValTypeStr = normalizedTuple.Item1;
            Microsoft.FSharp.Core.FSharpOption<string> fixedValOpt = normalizedTuple.Item2;

            // A missing valueType element is never created here; only an existing one is
            // rewritten, for example "xs:int" becoming "xs:double" for the value "2.5".
            if (valueTypeEl != null)
            {
                if (!string.Equals(valueTypeEl.Value.Value, fixedValTypeStr)) valueTypeEl.Value.Value = fixedValTypeStr;
            }

            if (valueEl != null && fixedValOpt != null)
            {
                var fixedVal = fixedValOpt.Value;
                // Assigning XElement.Value replaces all content of the value element with this
                // single text node.
                if (!string.Equals(valueEl.Value.Value, fixedVal)) valueEl.Value.Value = fixedVal;
            }
        }

/// <summary>
/// Walks a snapshot list of the child elements, so removing nodes during the walk does not disturb
/// iteration. In language-string containers the first entry per language is kept and later ones are
/// removed. Under qualifiers the first qualifier per type is kept. Every other child is recursed
/// into, but language containers and qualifiers themselves are not descended further. Property
/// normalization runs after the children of a property element are handled.
/// </summary>
static void sanitizeXElementInPlace(XElement el)
        {
            var container = (XContainer) el;
            var children = Microsoft.FSharp.Collections.SeqModule.ToList(container.Elements());

            // An empty F# list has a null TailOrNull, so the loop stops after the last real head.
            while (children.TailOrNull != null)
            {
                var child = children.HeadOrDefault;
                string childName = child.Name.LocalName;

                var descriptionTags = new FSharpSet<string>(Microsoft.FSharp.Collections.FSharpList<string>.Cons("displayName", Microsoft.FSharp.Collections.FSharpList<string>.Cons("description", Microsoft.FSharp.Collections.FSharpList<string>.Cons("preferredName", Microsoft.FSharp.Collections.FSharpList<string>.Cons("shortName", Microsoft.FSharp.Collections.FSharpList<string>.Cons("definition", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))));

                // The value of a multiLanguageProperty also holds language strings, so it gets the
                // same per-language pruning as the description-like tags.
                if (descriptionTags.Contains(childName) || (childName == "value" && el.Name.LocalName == "multiLanguageProperty"))
                {
                    var seenLangs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    var innerInner = Microsoft.FSharp.Collections.SeqModule.ToList(child.Elements());

                    while (innerInner.TailOrNull != null)
                    {
                        var lsEl = innerInner.HeadOrDefault;
                        var langOpt = xChildVal(lsEl, "language");
                        // An entry without a language counts as "en". It therefore collides with
                        // an explicit "en" entry, and whichever of the two comes first is kept.
                        string langVal = langOpt == null ? "en" : langOpt.Value;

                        string langKey = langVal.Trim();
                        // The key is trimmed and compared case-insensitively, so "EN" and "en "
                        // are both duplicates of an earlier "en".
                        if (!seenLangs.Add(langKey))
                        {
                            lsEl.Remove();
                        }
                        innerInner = innerInner.TailOrNull;
                    }
                }
                else if (childName == "qualifiers")
                {
                    // Qualifier types are compared ordinally, so "Unit" and "unit" are both kept.
                    var seenQualTypes = new HashSet<string>(StringComparer.Ordinal);
                    var innerInner = Microsoft.FSharp.Collections.SeqModule.ToList(child.Elements());

                    while (innerInner.TailOrNull != null)
                    {
                        var qel = innerInner.HeadOrDefault;
                        if (qel.Name.LocalName == "qualifier")
                        {
                            var qtypeOpt = xChildVal(qel, "type");
                            string qtypeVal = qtypeOpt == null ? "" : qtypeOpt.Value;
                            string qType = qtypeVal;
                            
                            // Qualifiers with a missing or empty type are never treated as
                            // duplicates and always remain.
                            if (!string.IsNullOrEmpty(qType))
                            {
                                if (!seenQualTypes.Add(qType))
                                {
                                    qel.Remove();
                                }
                            }
                        }
                        innerInner = innerInner.TailOrNull;
                    }
                }
                else
                {
                    sanitizeXElementInPlace(child);
                }

                children = children.TailOrNull;
            }

            if (el.Name.LocalName == "property")
            {
                NormalizePropertyValueElement(el, null);
            }
        }

        // --------- Dedupe displayName/description/definition languages within a JsonArray in-place ----------
        internal static void DeduplicateLanguageEntries(JsonArray arr)
        {
            // Keeps the first entry per language, trimmed and compared case-insensitively; a
            // missing or null language counts as "en", and non-object items are skipped and kept.
            // The index advances only when an item is kept, because RemoveAt shifts the next item
            // into slot i. For example, [en, EN, de] removes EN at i=1, leaving [en, de], and de
            // is then checked at the same index.
            var seenLangs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int i = 0;
            while (i < arr.Count)
            {
                var item = arr[i];
                var langNode = item as JsonObject;
                if (langNode != null)
                {
                    var lObj = langNode;
                    string lang;
                    if (lObj.ContainsKey("language") && lObj["language"] != null)
                        lang = lObj["language"].GetValue<string>().Trim();
                    else
                        lang = "en";

                    if (!seenLangs.Add(lang))
                    {
                        arr.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Only a string-typed "value" is coerced; numeric, boolean or object values leave valRaw
        /// absent, so the value itself is never touched and only the type may be rewritten.
        /// </summary>
        internal static void NormalizeJsonPropertyValue(JsonObject obj, Unit unitVar)
        {
            // 1. valueType & value normalization
            // Standardized default: "xs:string"
            string valType;
            if (obj.ContainsKey("valueType") && obj["valueType"] != null) valType = obj["valueType"].GetValue<string>();
            else valType = "xs:string";

            Microsoft.FSharp.Core.FSharpOption<string> valRaw;
            if (obj.ContainsKey("value") && obj["value"] != null && obj["value"] is JsonValue vNode && vNode.TryGetValue<string>(out var vStr))
            {
                valRaw = Microsoft.FSharp.Core.FSharpOption<string>.Some(vStr);
            }
            else valRaw = null;

            var normalizedTuple = normalizeXsdPropertyValueAndType(valType, valRaw);
            string fixedValType = normalizedTuple.Item1;
            Microsoft.FSharp.Core.FSharpOption<string> fixedValValOpt = normalizedTuple.Item2;

            // The type is written when it is missing or null, giving an explicit "xs:string", or
            // when coercion changed it. A padded type such as " xs:int " is therefore replaced by
            // its trimmed form.
            if (!obj.ContainsKey("valueType") || obj["valueType"] == null || !string.Equals(fixedValType, valType, StringComparison.Ordinal))
            {
                obj["valueType"] = JsonValue.Create(fixedValType);
            }

            if (valRaw != null && fixedValValOpt != null)
            {
                var rawStr = valRaw.Value;
                var fixedValStr = fixedValValOpt.Value;
                // Because most coercion branches return the original text, this rewrite mainly
                // fires for booleans, for example "TRUE" becoming "true".
                if (!string.Equals(rawStr, fixedValStr, StringComparison.Ordinal))
                {
                    obj["value"] = JsonValue.Create(fixedValStr);
                }
            }
        }

        internal static Microsoft.FSharp.Core.FSharpOption<string> primaryThumbnailPath(FSharpMap<string, byte[]> files)
        {
            var rootJObjOpt = tryParsePrimaryEnvironmentJsonFromFiles(files);
            if (rootJObjOpt == null) return null;

            try
            {
                var rootObj = rootJObjOpt.Value;
                var thumbNode = rootObj["assetAdministrationShells"][0]["assetInformation"]["defaultThumbnail"];
                var targetPath = thumbNode["path"].GetValue<string>();
                var contentType = thumbNode["contentType"].GetValue<string>();

                if (!contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                    return null;

                bool isMalformedUri = System.Text.RegularExpressions.Regex.IsMatch(targetPath, @"^[A-Za-z][A-Za-z0-9+.-]*:") && !targetPath.StartsWith("file:///", StringComparison.OrdinalIgnoreCase);
                if (isMalformedUri) return null;

                string baseUri = "";
                var normalizedTargetUri = targetPath.StartsWith("file:///", StringComparison.OrdinalIgnoreCase) ? targetPath.Substring(8) : targetPath;
                return Microsoft.FSharp.Core.FSharpOption<string>.Some(resolveOpcTarget(baseUri, normalizedTargetUri));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the root relationships part from the relationships derived by
        /// discoverSpecPathsInArchive, filtered with a ThumbnailEntryMatcher built from the primary
        /// thumbnail path. A thumbnail relationship is appended only when none survives the filter
        /// and the primary path exists as a file in the map. The input map is left unchanged; the
        /// result replaces any existing _rels/.rels entry.
        /// </summary>
        internal static FSharpMap<string, byte[]> alignPrimaryThumbnail(FSharpMap<string, byte[]> files)
        {
            var deriveTup = discoverSpecPathsInArchive(files);
            var derivedPackageRels = deriveTup.Item2;

            var primaryThumbOpt = primaryThumbnailPath(files);

            var filteredPkgRels = Microsoft.FSharp.Collections.ListModule.Filter(new AasxPackageEngine.ThumbnailEntryMatcher(primaryThumbOpt), derivedPackageRels);

            FSharpList<Tuple<string, string, string>> pkgRels;
            FSharpList<Tuple<string, string, string>> builtPkgRels;
            if (Microsoft.FSharp.Collections.ListModule.Exists<Tuple<string, string, string>>(AasxPackageEngine.ThumbnailRelationshipPredicate.Instance, filteredPkgRels))
            {
                builtPkgRels = filteredPkgRels;
            }
            else if (primaryThumbOpt != null && Microsoft.FSharp.Collections.MapModule.ContainsKey(primaryThumbOpt.Value, files))
            {
                string tPath = primaryThumbOpt.Value;
                // Tuples are (id, relationship type, target); the appended entry uses the fixed id
                // SHELL_THUMBNAIL with the package thumbnail relationship type.
                builtPkgRels = Microsoft.FSharp.Core.Operators.op_Append(filteredPkgRels, Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Cons(new Tuple<string, string, string>("SHELL_THUMBNAIL", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail", tPath), Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>>.Empty));
            }
            else
            {
                builtPkgRels = filteredPkgRels;
            }
            pkgRels = builtPkgRels;

            var rootRelsBytes = utf8NoBom.GetBytes(buildRootRelsXmlWithExtras(pkgRels));
            return files.Add("_rels/.rels", rootRelsBytes);
        }

        /// <summary>
        /// matchValue must hold the manifest bytes, since its Value is read unconditionally;
        /// syncManifestSpecHashes is the caller that guarantees this. A manifest that does not
        /// parse, or that has neither hash member, is left untouched and the same map is returned.
        /// </summary>
        internal static FSharpMap<string, byte[]> RefreshManifestSpecHashes(FSharpMap<string, byte[]> files, Microsoft.FSharp.Core.FSharpOption<byte[]> matchValue, Unit unitVar)
        {
            var envBytes = matchValue.Value;
            var rootObjOpt = parseSafeJsonObj(envBytes);
            if (rootObjOpt == null) return files;

            var rootObj = rootObjOpt.Value;
            if (!rootObj.ContainsKey("specXmlSha256") && !rootObj.ContainsKey("specJsonSha256"))
                return files;

            var xmlFileOpt = Microsoft.FSharp.Collections.MapModule.TryFind("aasx/data.xml", files);
            if (xmlFileOpt != null)
            {
                var xmlBytes = xmlFileOpt.Value;
                // The hash is stored as "sha256:" followed by 64 lowercase hex digits of the
                // current data.xml bytes.
                rootObj["specXmlSha256"] = JsonValue.Create("sha256:" + Convert.ToHexString(SHA256.HashData(xmlBytes)).ToLowerInvariant());
            }
            else
            {
                // When data.xml is absent its hash member is dropped. When data.json is absent,
                // specJsonSha256 is left as it was.
                bool removed = rootObj.Remove("specXmlSha256");
            }

            var jsonFileOpt = Microsoft.FSharp.Collections.MapModule.TryFind("aasx/data.json", files);
            if (jsonFileOpt != null)
            {
                var jsonBytes = jsonFileOpt.Value;
                rootObj["specJsonSha256"] = JsonValue.Create("sha256:" + Convert.ToHexString(SHA256.HashData(jsonBytes)).ToLowerInvariant());
            }

            // Line endings are forced to LF and a trailing newline is added, so the manifest bytes
            // do not depend on the platform's newline convention.
            var newEnvStr = rootObj.ToJsonString(jsonIndentedOpts).Replace("\r\n", "\n") + "\n";

            var newEnvBytes = utf8NoBom.GetBytes(newEnvStr);
            return files.Add("aasx/files/04_proofs_and_docs/package_manifest.json", newEnvBytes);
        }

        internal static FSharpMap<string, byte[]> syncManifestSpecHashes(FSharpMap<string, byte[]> files)
        {
            // With no manifest the map is returned unchanged; the manifest is the only entry this
            // path rewrites.
            var envFileOpt = Microsoft.FSharp.Collections.MapModule.TryFind("aasx/files/04_proofs_and_docs/package_manifest.json", files);
            if (envFileOpt == null) return files;
            return RefreshManifestSpecHashes(files, envFileOpt, null);
        }

        /// <summary>Applies <paramref name="rewriteIdentity"/> only when the JSON member is a string (preserves JSON types).</summary>
        internal static void RewriteJsonIdentityValue(FSharpFunc<string, string> rewriteIdentity, JsonObject owner, string key)
        {
            // A missing key gives null and a non-string node fails TryGetValue, so numbers,
            // booleans, objects and arrays are left as they are.
            var valueNode = owner[key];
            if (valueNode is JsonValue jsonValue
                && jsonValue.TryGetValue<string>(out var xs)
                && xs is var x)
                owner[key] = JsonValue.Create(rewriteIdentity.Invoke(x));
        }

        /// <summary>
        /// Performs a linear ordinal scan that returns true on the first exact match, and false for
        /// an empty list.
        /// </summary>
        internal static bool ListContainsModelType<T>(string modelType, T e, FSharpList<string> xs1)
        {
            var xs = xs1;
            while (xs.TailOrNull != null)
            {
                if (string.Equals(modelType, xs.HeadOrDefault)) return true;
                xs = xs.TailOrNull;
            }
            return false;
        }

        [CompilationArgumentCounts(new int[] { 1, 1 })]
        internal static void rebindAasJsonIdentities(FSharpFunc<string, string> rewriteIdentity, JsonNode node)
        {
            RewriteJsonIdentitiesRecursive(rewriteIdentity, node);
        }

        /// <summary>
        /// Both variants build the same XDocument from the environment JSON and differ only in
        /// serializer: serializeXDocLf for the indented form, serializeCompactXDocLf for the
        /// compact one.
        /// </summary>
        internal static byte[] environmentJsonObjToIdtaXmlBytes(JsonObject env)
      {
            var doc = buildIdtaEnvironmentXDoc(env);
            return serializeXDocLf(doc);
        }

        internal static byte[] environmentJsonObjToIdtaCompactXmlBytes(JsonObject env)
        {
            var doc = buildIdtaEnvironmentXDoc(env);
            return serializeCompactXDocLf(doc);
        }

        /// <summary>
        /// Returns true when the shell's id equals the target exactly, or when idShort equals the
        /// target or its URN-segment form, bare or with an "AAS_System_" or "System_" prefix,
        /// ignoring case. A displayName array entry accepted by TextMatchPredicate also matches.
        /// For example, target "Pump1" matches idShort "aas_system_pump1". A system name extracted
        /// from id and idShort is the last fallback.
        /// </summary>
        internal static bool ShellMatchesSystem(JsonObject shObj, string target, Unit unitVar)
        {
            string id;
            if (shObj.ContainsKey("id") && shObj["id"] != null) id = shObj["id"].GetValue<string>();
            else id = "";
            string idShort;
            if (shObj.ContainsKey("idShort") && shObj["idShort"] != null) idShort = shObj["idShort"].GetValue<string>();
            else idShort = "";

            // makeUrnSegment derives a second candidate spelling of the target that is accepted
            // wherever the raw target is.
            string systemSegTarget = AasType2Model.makeUrnSegment("System", target);

            bool match = false;

            if (shObj != null && shObj.ContainsKey("displayName") && shObj["displayName"] != null)
            {
                var dnode = shObj["displayName"];
                // displayName counts only when it is a JSON array; any other node leaves match
                // false.
                if (dnode is JsonArray dArr) match = Microsoft.FSharp.Collections.SeqModule.Exists<JsonNode>(new AasxPackageEngine.TextMatchPredicate(target), dArr);
            }

            if (id.Equals(target, StringComparison.Ordinal) ||
                idShort.Equals(target, StringComparison.OrdinalIgnoreCase) ||
                idShort.Equals(systemSegTarget, StringComparison.OrdinalIgnoreCase) ||
                idShort.Equals("AAS_System_" + target, StringComparison.OrdinalIgnoreCase) ||
                idShort.Equals("AAS_System_" + systemSegTarget, StringComparison.OrdinalIgnoreCase) ||
                idShort.Equals("System_" + target, StringComparison.OrdinalIgnoreCase) ||
                idShort.Equals("System_" + systemSegTarget, StringComparison.OrdinalIgnoreCase) ||
                match) return true;

            // Tried only after every direct comparison has failed; both the target and its
            // URN-segment form are accepted here, ignoring case.
            var sysNameOpt = tryExtractSystemNameFromShell(id, idShort);
            if (sysNameOpt != null)
            {
                var sNameVal = sysNameOpt.Value;
                if (sNameVal.Equals(target, StringComparison.OrdinalIgnoreCase)) return true;
                if (sNameVal.Equals(systemSegTarget, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        internal static bool matchesTargetSystemOrShell(string targetSystemOrShellId, JsonObject shObj, bool isFirstShell)
        {
            string target = targetSystemOrShellId == null ? "" : targetSystemOrShellId.Trim();
            if (string.IsNullOrWhiteSpace(target) || string.Equals(target, "*") || target.Equals("active", StringComparison.OrdinalIgnoreCase)) return isFirstShell;
            return ShellMatchesSystem(shObj, target, null);
        }
    }
}
