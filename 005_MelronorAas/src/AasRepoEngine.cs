/*
 * Holds the static JSON helpers that build and edit Asset Administration Shell documents held as
 * System.Text.Json nodes. Readers pull strings, lang strings, semantic ids and reference keys out
 * of loosely shaped JSON. On missing data they return "" or an F# None, which is null, so callers
 * can chain and test them cheaply. Writers change the passed JsonObject or JsonArray in place,
 * creating submodelElements, the ControlArtifacts collection and its value array when absent, and
 * then replace or insert Properties by idShort. Shared encoding, serializer options and the
 * protected artifact names come from AasRepositoryHelpers.RepoSharedState. Ownership predicates
 * decide which submodels and artifacts are treated as owned by id prefix and suffix, name set or
 * qualifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// AAS (Asset Administration Shell / Verwaltungsschale) 빌드 엔진
    public static partial class AasRepoEngine
    {
        // =========================================================================
        // Helpers
        // =========================================================================

        /// UTF-8 no BOM
        internal static UTF8Encoding utf8NoBom => AasRepositoryHelpers.RepoSharedState.Utf8NoBom;

        /// Compact JSON serializer options
        internal static JsonSerializerOptions compactJsonOpts => AasRepositoryHelpers.RepoSharedState.JsonOptions;

        /// <summary>
        /// Read-write view of the shared fallback serializer options. Unlike the getters above,
        /// assigning here replaces the value in RepoSharedState, so every later reader of the
        /// shared options sees the new instance.
        /// </summary>
        internal static JsonSerializerOptions SerializerOptions
        {
            get => AasRepositoryHelpers.RepoSharedState.FallbackJsonOptions;
            set => AasRepositoryHelpers.RepoSharedState.FallbackJsonOptions = value;
        }

        /// SHA-256 prefixed hash
        internal static string sha256PrefixedBytes(byte[] bytes)
        {
            // SHA256.HashData returns 32 bytes, so the result is "sha256:" plus 64 lowercase hex
            // characters, 71 characters in all. Lowercasing matters because Convert.ToHexString
            // emits uppercase, and the hashes are compared as plain strings.
            return "sha256:" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant();
        }

        /// <summary>
        /// Returns the string at key, or "" whenever it cannot. That covers a null object, a
        /// missing key, JSON null, an object or array node, or a non-string value, so {"n":5} gives
        /// "" for "n". The result is never null, so callers can call string methods on it directly.
        /// </summary>
        internal static string jStr(JsonObject o, string key)
        {
            if (o != null && o.ContainsKey(key) && o[key] != null)
            {
                JsonNode node = o[key];
                if (node is JsonValue jv)
                {
                    if (jv.TryGetValue<string>(out string s) && s != null)
                        return s;
                    return "";
                }
                return "";
            }
            return "";
        }

        /// Pick the text of the given language from an IEC 61360 LangString array
        internal static FSharpOption<string> TryFindByLanguage(JsonArray arr, string lang)
        {
            // Scans in array order and returns the first entry whose language matches exactly
            // (case-sensitive) and whose text is not blank. A matching entry with blank text is
            // skipped, so a later entry of the same language can still win. Non-null elements must
            // be objects, because AsObject throws otherwise.
            foreach (JsonNode node in arr)
            {
                if (node == null) continue;
                JsonObject item = node.AsObject();
                if (!item.ContainsKey("language") || !item.ContainsKey("text")) continue;
                string itemLang = jStr(item, "language");
                if (itemLang != lang) continue;
                string t = jStr(item, "text");
                if (!string.IsNullOrWhiteSpace(t)) return FSharpOption<string>.Some(t);
            }
            return FSharpOption<string>.None;
        }

        /// displayName LangString extraction (ko > en > first non-blank text)
        internal static FSharpOption<string> extractDisplayName(JsonObject o)
        {
            if (o != null && o.ContainsKey("displayName") && o["displayName"] != null && o["displayName"] is JsonArray)
            {
                JsonArray dArr = o["displayName"].AsArray();
                // FSharpOption None is null, so ?? falls through to the English lookup only when
                // no usable Korean text exists, and the null check below tests for None. For
                // [{en:"Pump"},{ko:...}], the Korean entry wins despite its position.
                FSharpOption<string> picked = TryFindByLanguage(dArr, "ko") ?? TryFindByLanguage(dArr, "en");
                if (picked != null) return picked;
                // This fallback ignores language entirely and takes the first non-blank text,
                // including from entries that have no language key.
                foreach (JsonNode node in dArr)
                {
                    if (node == null) continue;
                    JsonObject item = node.AsObject();
                    string t = jStr(item, "text");
                    if (!string.IsNullOrWhiteSpace(t)) return FSharpOption<string>.Some(t);
                }
                return FSharpOption<string>.None;
            }
            return FSharpOption<string>.None;
        }

        /// AAS 3.0 Display name array builder.
        internal static JsonArray buildLangArray(string text)
        {
            // Null becomes "" and whitespace is trimmed before clipping. The 128 limit therefore
            // applies to the trimmed text, counted in UTF-16 code units.
            string t = text == null ? "" : text.Trim();
            string clipped = t.Length > 128 ? t.Substring(0, 128) : t;
            // Any character in the Hangul compatibility jamo or Hangul syllables ranges tags the
            // whole text "ko", so one Hangul character in Latin text is enough. Everything else,
            // including empty text, is tagged "en".
            bool isKo = clipped.Any(c => c >= '\u3131' && c <= '\u318E' || c >= '\uAC00' && c <= '\uD7A3');
            JsonArray arr = new JsonArray();
            JsonObject langObj = new JsonObject();
            langObj["language"] = JsonValue.Create(isKo ? "ko" : "en");
            // Empty input yields [{"language":"en","text":"Asset"}], so the array never carries an
            // empty text.
            langObj["text"] = JsonValue.Create(clipped.Length == 0 ? "Asset" : clipped);
            arr.Add(langObj);
            return arr;
        }

        /// semanticId.keys[0].value 를 읽어서 반환한다.
        /// 경로: semanticId → keys[0] → value
        internal static string extractSemanticId(JsonObject smObj)
        {
            // Only the first key is read. Any shape mismatch, such as semanticId or keys not being
            // the expected object or array, or a non-string value, throws inside the try and
            // becomes "", the same result as a missing semanticId.
            if (smObj != null && smObj.ContainsKey("semanticId") && smObj["semanticId"] != null)
            {
                try
                {
                    JsonObject semId = smObj["semanticId"].AsObject();
                    if (semId.ContainsKey("keys") && semId["keys"] != null)
                    {
                        JsonArray keys = semId["keys"].AsArray();
                        if (keys.Count > 0 && keys[0] != null && keys[0]["value"] != null)
                            return keys[0]["value"].GetValue<string>();
                        return "";
                    }
                    return "";
                }
                catch (Exception)
                {
                    return "";
                }
            }
            return "";
        }

        /// DS2가 소유하는 AAS Submodel 판정
        /// Models3D, TechnicalData sub는 false
        public static bool isMelronorOwnedSubmodelId(string smId)
        {
            // Null, empty or whitespace ids are never owned.
            if (string.IsNullOrWhiteSpace(smId)) return false;
            // The excluded suffixes are checked first, so "urn:melronor:aas:sm:X:Models3D" returns
            // false even with an owned prefix. The suffixes ignore case; the prefixes are
            // case-sensitive.
            if (smId.EndsWith(":Models3D", StringComparison.OrdinalIgnoreCase)) return false;
            if (smId.EndsWith(":TechnicalData", StringComparison.OrdinalIgnoreCase)) return false;
            if (smId.StartsWith("urn:melronor:aas:sm:", StringComparison.Ordinal)) return true;
            // Ids under the aid prefix count as owned too, so "urn:melronor:aas:aid:Pump1" returns
            // true unless it ends with an excluded suffix.
            return smId.StartsWith("urn:melronor:aas:aid:", StringComparison.Ordinal);
        }

        /// Reference의 keys[0].value 를 trim 하여 추출 (비어 있으면 빈 시퀀스)
        internal static IEnumerable<string> ReadFirstKeyValue(JsonNode rNode, Unit unitVar)
        {
            // rNode must be a JSON object, because a null or non-object reference throws here. The
            // result always holds zero or one element.
            JsonObject rObj = rNode.AsObject();
            if (rObj.ContainsKey("keys") && rObj["keys"] != null && rObj["keys"] is JsonArray)
            {
                JsonArray arr = rObj["keys"].AsArray();
                if (arr.Count > 0 && arr[0] != null && arr[0]["value"] != null)
                {
                    // The value must be a JSON string, because GetValue<string> throws otherwise.
                    // A whitespace-only value trims to "" and yields an empty sequence.
                    string k = arr[0]["value"].GetValue<string>().Trim();
                    if (k.Length > 0) return new[] { k };
                    return Enumerable.Empty<string>();
                }
                return Enumerable.Empty<string>();
            }
            return Enumerable.Empty<string>();
        }

        /// Build a ModelReference JsonObject for a Submodel (value → keys format)
        internal static JsonObject buildSubmodelRefJson(string smId)
        {
            // For smId "urn:x" this yields
            // {"type":"ModelReference","keys":[{"type":"Submodel","value":"urn:x"}]}, the same
            // shape extractShellSubmodelRefs reads back.
            JsonObject refObj = new JsonObject();
            refObj["type"] = JsonValue.Create("ModelReference");
            JsonArray keysArr = new JsonArray();
            JsonObject keyObj = new JsonObject();
            keyObj["type"] = JsonValue.Create("Submodel");
            keyObj["value"] = JsonValue.Create(smId);
            keysArr.Add(keyObj);
            refObj["keys"] = keysArr;
            return refObj;
        }

        /// top-level Property upsert (idShort 일치 시 교체, 없으면 append)
        internal static void upsertTopLevelProperty(JsonObject smObj, string idShort, string valueType, string value)
        {
            JsonArray arr;
            // A missing, null or non-array submodelElements is replaced by a fresh empty array
            // stored on smObj, so the property always has a place to go.
            if (smObj.ContainsKey("submodelElements") && smObj["submodelElements"] != null && smObj["submodelElements"] is JsonArray)
            {
                arr = smObj["submodelElements"].AsArray();
            }
            else
            {
                JsonArray a = new JsonArray();
                smObj["submodelElements"] = a;
                arr = a;
            }
            // A new node is built on every call rather than editing the old one. When an existing
            // Property is replaced, its other members, such as semanticId or qualifiers, are
            // therefore dropped.
            JsonObject propObj = new JsonObject();
            propObj["modelType"] = JsonValue.Create("Property");
            propObj["idShort"] = JsonValue.Create(idShort);
            propObj["valueType"] = JsonValue.Create(valueType);
            propObj["value"] = JsonValue.Create(value == null ? "" : value);
            bool replaced = false;
            int last = arr.Count - 1;
            for (int i = 0; i <= last; i++)
            {
                if (!replaced)
                {
                    JsonNode eNode = arr[i];
                    if (eNode != null)
                    {
                        JsonObject eObj = eNode.AsObject();
                        // idShort matching ignores case. Only the first match is replaced, because
                        // the replaced flag stops further checks, so later duplicates stay as they
                        // are. Non-null elements must be objects for AsObject.
                        if (jStr(eObj, "idShort").Equals(idShort, StringComparison.OrdinalIgnoreCase))
                        {
                            arr[i] = propObj;
                            replaced = true;
                        }
                    }
                }
            }
            // With no match, the property is appended after all existing elements.
            if (!replaced)
                arr.Add(propObj);
        }

        /// ControlArtifacts 컬렉션 안의 Property upsert (idShort 일치 시 교체, 없으면 표준 bucket 앞에 삽입)
        internal static void upsertArtifactSourceProperty(JsonObject smObj, string idShort, string valueType, string value)
        {
            JsonArray arr;
            // The pattern also covers a missing key, because the indexer returns null and null is
            // never a JsonArray.
            if (smObj["submodelElements"] is JsonArray existing)
            {
                arr = existing;
            }
            else
            {
                arr = new JsonArray();
                smObj["submodelElements"] = arr;
            }
            // With no insert-before target, a missing ControlArtifacts collection is appended at
            // the end of submodelElements. An existing one is found by exact idShort and reused
            // whatever its semanticId.
            JsonObject ca = GetOrCreateCollection(arr, "ControlArtifacts", "https://vendor.example/smt/SequenceControlData/1/0/ControlArtifacts", null);
            JsonArray caArr;
            if (ca["value"] is JsonArray caValue)
            {
                caArr = caValue;
            }
            else
            {
                caArr = new JsonArray();
                ca["value"] = caArr;
            }
            JsonObject propObj = new JsonObject();
            propObj["modelType"] = JsonValue.Create("Property");
            propObj["idShort"] = JsonValue.Create(idShort);
            propObj["valueType"] = JsonValue.Create(valueType);
            propObj["value"] = JsonValue.Create(value == null ? "" : value);
            for (int i = 0; i < caArr.Count; i++)
            {
                // Unlike the top-level upsert, this loop returns on the first case-insensitive
                // match, and it skips non-object entries instead of failing on them.
                if (caArr[i] is JsonObject eObj && jStr(eObj, "idShort").Equals(idShort, StringComparison.OrdinalIgnoreCase))
                {
                    caArr[i] = propObj;
                    return;
                }
            }
            // A new property goes before the first standard bucket or Document_ entry, which keeps
            // plain properties ahead of those entries.
            InsertPropertyOrdered(caArr, propObj, null);
        }

        /// IDTA Part 2 경로용 식별자 인코딩: UTF-8 base64url, padding 없음
        internal static string encodeIdtaBase64Url(string id)
        {
            // Standard base64 becomes the URL-safe alphabet by mapping + to -, mapping / to _, and
            // dropping = padding. For example, "a" encodes to "YQ==" and then to "YQ". Null is
            // encoded as "".
            return Convert.ToBase64String(utf8NoBom.GetBytes(id ?? "")).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// 소문자 hex SHA-256 of UTF-8 bytes
        internal static string sha256HexUtf8(string s)
        {
            // Unlike sha256PrefixedBytes, this returns the bare 64-character digest with no
            // prefix, hashing the UTF-8 bytes without a BOM. Null hashes as the empty string.
            return Convert.ToHexString(SHA256.HashData(utf8NoBom.GetBytes(s ?? ""))).ToLowerInvariant();
        }

        /// Shell.submodels[*].keys 중 type=Submodel 인 key 의 value 목록 (순서 유지)
        internal static FSharpList<string> extractShellSubmodelRefs(JsonObject shellObj)
        {
            List<string> acc = new List<string>();
            // Every key of type Submodel in every reference is collected, not just the first key,
            // in shell order. Type matching is case-sensitive, values are trimmed, blanks are
            // dropped and duplicates are kept.
            if (shellObj != null && shellObj["submodels"] is JsonArray refs)
            {
                foreach (JsonNode r in refs)
                {
                    if (r is JsonObject refObj && refObj["keys"] is JsonArray keys)
                    {
                        foreach (JsonNode k in keys)
                        {
                            if (k is JsonObject kObj && jStr(kObj, "type") == "Submodel")
                            {
                                string v = jStr(kObj, "value").Trim();
                                if (v != "") acc.Add(v);
                            }
                        }
                    }
                }
            }
            return ListModule.OfSeq(acc);
        }

        /// semanticId 가 SequenceControlData IRI 묶음에 속하는 Submodel JSON 인지
        internal static bool isSequenceControlSubmodelJson(JsonObject smObj)
        {
            // A missing or malformed semanticId reaches the semantic check as "".
            return AasxSemantics.isSequenceControlDataSemanticUri(extractSemanticId(smObj));
        }

        /// id 가 DS2 소유 Submodel id 인 Submodel JSON 인지
        internal static bool isMelronorOwnedSubmodelJson(JsonObject smObj)
        {
            // Ownership is decided by the submodel's id alone, not by its semanticId.
            return isMelronorOwnedSubmodelId(jStr(smObj, "id"));
        }

        /// 비교용 지문: object key 를 ordinal 순으로 재귀 정렬한 사본 (배열 순서는 유지)
        internal static JsonNode fingerprintNode(JsonNode node)
        {
            // Objects are rebuilt with keys in ordinal order, so objects differing only in key
            // order serialize identically. For example, {"b":1,"a":2} becomes {"a":2,"b":1}.
            // Arrays keep their element order.
            if (node is JsonObject o)
            {
                JsonObject sorted = new JsonObject();
                foreach (KeyValuePair<string, JsonNode> kv in o.OrderBy(kv => kv.Key, StringComparer.Ordinal))
                    sorted[kv.Key] = fingerprintNode(kv.Value);
                return sorted;
            }
            if (node is JsonArray a)
            {
                JsonArray copy = new JsonArray();
                foreach (JsonNode item in a)
                    copy.Add(fingerprintNode(item));
                return copy;
            }
            // Leaf values are deep-cloned because a JsonNode can have only one parent, and adding
            // the original to the new tree would throw. Cloning also leaves the input untouched.
            return node == null ? null : node.DeepClone();
        }

        /// AAS ExternalReference semanticId builder
        /// {"type":"ExternalReference","keys":[{"type":"GlobalReference","value":uri}]}
        internal static JsonObject makeExternalSemRefJson(string uri)
        {
            JsonObject semObj = new JsonObject();
            semObj["type"] = JsonValue.Create("ExternalReference");
            JsonArray keys = new JsonArray();
            JsonObject keyObj = new JsonObject();
            keyObj["type"] = JsonValue.Create("GlobalReference");
            keyObj["value"] = JsonValue.Create(uri);
            keys.Add(keyObj);
            semObj["keys"] = keys;
            return semObj;
        }

        /// 새 SMC 생성 후 insertBefore 대상 앞에 삽입 (없으면 append)
        internal static JsonObject CreateSubmodelElementCollection(JsonArray parentArr, string smcShort, string semUri, FSharpOption<string> insertBeforeOpt, Unit unitVar)
        {
            JsonObject sc = new JsonObject();
            sc["modelType"] = JsonValue.Create("SubmodelElementCollection");
            sc["idShort"] = JsonValue.Create(smcShort);
            // The collection always carries an ExternalReference semanticId built from semUri and
            // starts with an empty value array.
            sc["semanticId"] = makeExternalSemRefJson(semUri);
            sc["value"] = new JsonArray();
            if (insertBeforeOpt != null)
            {
                string targetIdShort = insertBeforeOpt.Value;
                bool inserted = false;
                int last = parentArr.Count - 1;
                // The bound is fixed from the original count. After Insert the target shifts to
                // i+1, so without the inserted flag the next pass would match it again and insert
                // once more. The target comparison ignores case.
                for (int i = 0; i <= last; i++)
                {
                    if (!inserted)
                    {
                        JsonNode node = parentArr[i];
                        if (node != null && node is JsonObject)
                        {
                            JsonObject e = node.AsObject();
                            if (jStr(e, "idShort").Equals(targetIdShort, StringComparison.OrdinalIgnoreCase))
                            {
                                parentArr.Insert(i, sc);
                                inserted = true;
                            }
                        }
                    }
                }
                // A target that is not found falls back to appending.
                if (!inserted) parentArr.Add(sc);
            }
            else
            {
                parentArr.Add(sc);
            }
            return sc;
        }

        /// SMC 없으면 생성
        internal static JsonObject GetOrCreateCollection(JsonArray parentArr, string smcShort, string semUri, FSharpOption<string> insertBeforeOpt)
        {
            foreach (JsonNode node in parentArr)
            {
                if (node != null && node is JsonObject)
                {
                    JsonObject e = node.AsObject();
                    // Lookup uses exact, case-sensitive comparison, returns the first match, and
                    // ignores semUri and insertBeforeOpt. A case-only difference such as
                    // "controlartifacts" therefore leads to a second collection being created.
                    if (jStr(e, "idShort") == smcShort) return e;
                }
            }
            return CreateSubmodelElementCollection(parentArr, smcShort, semUri, insertBeforeOpt, null);
        }

        /// 표준 bucket 또는 Document_ 항목 앞에 삽입 (없으면 append)
        internal static void InsertPropertyOrdered(JsonArray caArr, JsonObject prop, Unit unitVar)
        {
            // Bucket names must match exactly, while the Document_ prefix check ignores case.
            HashSet<string> standardOrder = new HashSet<string> { "TwinInstances", "SourceAndTwinArtifacts", "RuntimeIrAndProofs", "PlcAndHmiDeliverables" };
            bool inserted = false;
            int last = caArr.Count - 1;
            for (int i = 0; i <= last; i++)
            {
                if (!inserted)
                {
                    JsonNode eNode = caArr[i];
                    if (eNode != null && eNode is JsonObject)
                    {
                        JsonObject eObj = eNode.AsObject();
                        string shortId = jStr(eObj, "idShort");
                        if (standardOrder.Contains(shortId) || shortId.StartsWith("Document_", StringComparison.OrdinalIgnoreCase))
                        {
                            // For [A, TwinInstances, Document_X], the new property lands at index
                            // 1, between A and TwinInstances. The flag stops it from being
                            // inserted again before the shifted entry.
                            caArr.Insert(i, prop);
                            inserted = true;
                        }
                    }
                }
            }
            if (!inserted)
                caArr.Add(prop);
        }

        /// submodelElement 배열 내 특정 Property의 값(value)을 탐색
        internal static FSharpOption<string> tryReadTopLevelProperty(JsonObject smObj, string idShort)
        {
            // Returns None when submodelElements is missing, null or not an array, as distinct
            // from Some("") for a found property with no value.
            if (smObj == null || !smObj.ContainsKey("submodelElements") ||
                smObj["submodelElements"] == null || !(smObj["submodelElements"] is JsonArray))
            {
                return FSharpOption<string>.None;
            }
            JsonArray seArr = smObj["submodelElements"].AsArray();
            foreach (JsonNode node in seArr)
            {
                if (node == null || !(node is JsonObject)) continue;
                JsonObject prop = node.AsObject();
                string mt = jStr(prop, "modelType");
                string id = jStr(prop, "idShort");
                // Only direct children are searched, and the idShort match is case-sensitive here,
                // unlike in FindPropertyValue. A Property without a value yields Some(""), and a
                // non-string value throws in GetValue<string>.
                if (mt == "Property" && id.Equals(idShort, StringComparison.Ordinal))
                {
                    if (prop.ContainsKey("value") && prop["value"] != null)
                        return FSharpOption<string>.Some(prop["value"].GetValue<string>());
                    return FSharpOption<string>.Some("");
                }
            }
            return FSharpOption<string>.None;
        }

        // ── Nested-SMC recursive property reader ──
        // Depth-first search through SubmodelElementCollection nodes for the target
        // idShort, returning the Property's "value" as a string (or empty string when the
        // property exists but value is absent — to mirror flat-path semantics).
        internal static FSharpOption<string> FindPropertyValue(string targetIdShort, JsonArray arr)
        {
            FSharpOption<string> found = FSharpOption<string>.None;
            int i = 0;
            // The loop runs while found is null, which is how F# None is represented, so it stops
            // at the first hit.
            while (found == null && i < arr.Count)
            {
                JsonNode node = arr[i];
                if (node != null && node is JsonObject)
                {
                    JsonObject prop = node.AsObject();
                    string mt = jStr(prop, "modelType");
                    string id = jStr(prop, "idShort");
                    if (string.Equals(mt, "Property") && id.Equals(targetIdShort, StringComparison.OrdinalIgnoreCase))
                    {
                        if (prop.ContainsKey("value") && prop["value"] != null)
                            found = FSharpOption<string>.Some(prop["value"].GetValue<string>());
                        else
                            found = FSharpOption<string>.Some("");
                    }
                    else if (string.Equals(mt, "SubmodelElementCollection") && prop.ContainsKey("value")
                             && prop["value"] != null && prop["value"] is JsonArray)
                    {
                        // The search is depth-first, so a match inside an earlier collection wins
                        // over a later one in the same array. For [SMC{X="1"}, Property X="2"],
                        // the result is "1". A None from the recursion keeps the outer scan going.
                        found = FindPropertyValue(targetIdShort, prop["value"].AsArray());
                    }
                }
                i = i + 1;
            }
            return found;
        }

        internal static FSharpOption<string> tryReadNestedProperty(JsonObject smObj, string targetIdShort)
        {
            if (smObj == null || !smObj.ContainsKey("submodelElements") ||
                smObj["submodelElements"] == null || !(smObj["submodelElements"] is JsonArray))
            {
                return FSharpOption<string>.None;
            }
            // After the same guard as the flat reader, this reader descends into collections and
            // ignores idShort case.
            return FindPropertyValue(targetIdShort, smObj["submodelElements"].AsArray());
        }

        /// DS2 Compiler-owned artifact child idShorts
        internal static FSharpSet<string> compilerControlArtifactChildNames => AasRepositoryHelpers.RepoSharedState.ProtectedFieldSet;

        /// Table-order list for compiler control artifacts
        internal static FSharpList<string> CompilerControlArtifactOrder => AasRepositoryHelpers.RepoSharedState.ProtectedFieldList;

        /// DS2 Compiler-owned artifact predicate:
        /// Document_DS2_ prefix, known compiler child idShort, or a Ds2CompilerOwner=true qualifier.
        internal static bool hasDs2CompilerOwnerQualifier(JsonObject eo)
        {
            string idShort = jStr(eo, "idShort");
            // Either name check marks the element as owned before any qualifier is examined. The
            // Document_DS2_ prefix is case-sensitive, and the name set comes from shared state.
            if (idShort.StartsWith("Document_DS2_", StringComparison.Ordinal) || compilerControlArtifactChildNames.Contains(idShort))
                return true;
            if (eo.ContainsKey("qualifiers") && eo["qualifiers"] != null && eo["qualifiers"] is JsonArray)
            {
                JsonArray qArr = eo["qualifiers"].AsArray();
                // One qualifier is enough. Its type must be exactly "Ds2CompilerOwner" and its
                // value "true" in any letter case, so "TRUE" counts but "1" does not.
                return qArr.Any(qNode =>
                {
                    if (qNode == null || !(qNode is JsonObject)) return false;
                    JsonObject qObj = qNode.AsObject();
                    if (jStr(qObj, "type") != "Ds2CompilerOwner") return false;
                    string qValue = jStr(qObj, "value");
                    return qValue == "true" || qValue.Equals("true", StringComparison.OrdinalIgnoreCase);
                });
            }
            // An element that failed the name checks and has no qualifiers array is not
            // compiler-owned.
            return false;
        }
    }
}
