/*
 * Builds AAS Type 2 ConceptDescription JSON for a concept URI and turns element JSON objects into
 * AasElementNode values. It also reads display names, semantic ids and qualifiers out of element
 * JSON. Most optional fields that are missing or JSON null fall back to fixed defaults such as
 * xs:string, an empty string, ModelReference or application/octet-stream. Readers check
 * ContainsKey and then non-null before reading, and return F# None as null. tryExtractSemanticId
 * checks that the field is an object, which TryExtractFirstKeyValue relies on. The property and
 * file builders always return Some; the reference builder returns None when the reference has no
 * keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    /// <summary>
    /// AasType2Model — AAS Type 2 (file-based) converter.
    /// </summary>
    public static partial class AasType2Model
    {
        // ===== JSON builders (Type 2 snapshot format) =====

        /// <summary>ConceptDescription JSON body built from a ConceptSpec.</summary>
        internal static JsonObject buildConceptDescriptionJson(string conceptUri)
        {
            // The short name is used only to build a fallback spec when no registered ConceptSpec
            // exists. The id and idShort that are emitted still come from conceptUri and the
            // chosen spec.
            string shortName;
            // One URI gets a hard-coded short name instead of going through ResolveConceptIdShort.
            if (string.Equals(conceptUri, "https://vallezo.com/smt/SequenceControlData/1/0"))
            {
                shortName = "SequenceControlData";
            }
            else
            {
                shortName = ResolveConceptIdShort(conceptUri, null);
            }

            // An F# None option arrives here as null, so a null check stands in for IsNone.
            FSharpOption<AasxSemantics.ConceptSpec> cspecOpt = AasxSemantics.tryGetConceptSpec(conceptUri);
            // When the URI has no registered spec, a spec is built from shortName. It uses
            // shortName for the id and all three names, generated en/de/ko definitions, STRING as
            // the data type, None for the fourth option and an empty list. Without a registered
            // spec the output has no isCaseOf entry.
            AasxSemantics.ConceptSpec cspec = (cspecOpt != null)
                ? cspecOpt.Value
                : new AasxSemantics.ConceptSpec(
                    shortName,
                    new Tuple<string, string, string>(shortName, shortName, shortName),
                    new Tuple<string, string, string>(
                        $"Semantic identifier for {shortName} in the ValleZo control model.",
                        $"Semantischer Bezeichner für {shortName} im ValleZo-Steuerungsmodell.",
                        $"ValleZo 제어 모델의 {shortName} 항목에 대한 시맨틱 정의."),
                    FSharpOption<string>.Some("STRING"),
                    null,
                    FSharpList<string>.Empty);

            // The emitted idShort is scoped with the "CD" prefix through makeScopedIdShort. The
            // unscoped cspec.idShort still goes into the IEC 61360 block below.
            string cdIdShort = makeScopedIdShort("CD", cspec.idShort);

            // Keys are written in a fixed order: modelType, id, idShort, administration,
            // displayName, description, embeddedDataSpecifications, and isCaseOf when present.
            var result = new JsonObject();
            result["modelType"] = JsonValue.Create("ConceptDescription");
            // The concept URI is used unchanged as the ConceptDescription id.
            result["id"] = JsonValue.Create(conceptUri);
            result["idShort"] = JsonValue.Create(cdIdShort);

            // administration: fixed version 1.0
            result["administration"] = buildAdministrationJson("1", "0", null);

            // displayName: multilanguage (en/de/ko)
            Tuple<string, string, string> dn = cspec.names;
            // The names tuple is read positionally: Item1 is English, Item2 German and Item3
            // Korean.
            string nameEn = dn.Item1;
            string nameDe = dn.Item2;
            string nameKo = dn.Item3;

            // Each entry of the array is an object of the form {"language": ..., "text": ...}, in
            // the order en, de, ko.
            var displayArr = new JsonArray();
            // The list is built by nested Cons, so its order is en, de, ko.
            FSharpList<Tuple<string, string>> dLangs = FSharpList<Tuple<string, string>>.Cons(
                new Tuple<string, string>("en", nameEn),
                FSharpList<Tuple<string, string>>.Cons(
                    new Tuple<string, string>("de", nameDe),
                    FSharpList<Tuple<string, string>>.Cons(
                        new Tuple<string, string>("ko", nameKo),
                        FSharpList<Tuple<string, string>>.Empty)));
            // dRem always runs one step ahead of dLangs. The loop ends when dLangs becomes the
            // empty list, whose TailOrNull is null. Tracing the three entries gives dRem values
            // [de,ko], then [ko], then [] (which is non-null), then null, so exactly three objects
            // are added.
            FSharpList<Tuple<string, string>> dRem = dLangs.TailOrNull;
            while (dRem != null)
            {
                // HeadOrDefault is read from dLangs, not from dRem. That is why the current head
                // is still the entry that has not yet been written.
                Tuple<string, string> head = dLangs.HeadOrDefault;
                string text = head.Item2;
                string lang = head.Item1;
                var langObj = new JsonObject();
                langObj["language"] = JsonValue.Create(lang);
                langObj["text"] = JsonValue.Create(text);
                displayArr.Add(langObj);
                // dLangs moves forward only after the head has been written. Moving it earlier
                // would skip "en".
                dLangs = dRem;
                dRem = dLangs.TailOrNull;
            }
            // The array is attached after it is filled, so the JSON always holds all three
            // languages, even when some texts are empty.
            result["displayName"] = displayArr;

            // description: multilanguage (en/de/ko)
            Tuple<string, string, string> desc = cspec.definitions;
            // The definitions tuple uses the same en/de/ko positions as names.
            string descEn = desc.Item1;
            string descDe = desc.Item2;
            string descKo = desc.Item3;

            var descArr = new JsonArray();
            FSharpList<Tuple<string, string>> descLangs = FSharpList<Tuple<string, string>>.Cons(
                new Tuple<string, string>("en", descEn),
                FSharpList<Tuple<string, string>>.Cons(
                    new Tuple<string, string>("de", descDe),
                    FSharpList<Tuple<string, string>>.Cons(
                        new Tuple<string, string>("ko", descKo),
                        FSharpList<Tuple<string, string>>.Empty)));
            // This uses the same one-step-ahead walk as the displayName loop, with the same trace
            // of three entries.
            FSharpList<Tuple<string, string>> descRem = descLangs.TailOrNull;
            while (descRem != null)
            {
                Tuple<string, string> head = descLangs.HeadOrDefault;
                string text = head.Item2;
                string lang = head.Item1;
                var langObj = new JsonObject();
                langObj["language"] = JsonValue.Create(lang);
                langObj["text"] = JsonValue.Create(text);
                descArr.Add(langObj);
                // As in the displayName loop, dLangs moves forward only after the entry is
                // written.
                descLangs = descRem;
                descRem = descLangs.TailOrNull;
            }
            // Definitions become the "description" language strings, and they are repeated as
            // definitions inside the IEC 61360 block.
            result["description"] = descArr;

            // embeddedDataSpecifications: IEC 61360 with full metadata
            Tuple<string, string, string> edNames = cspec.names;
            // Names, idShort, data type, unit and definitions are passed one by one to the IEC
            // 61360 builder. That builder receives the plain spec idShort, not the "CD"-scoped
            // one.
            string edNameEn = edNames.Item1;
            string edNameDe = edNames.Item2;
            string edNameKo = edNames.Item3;
            string edIdShort = cspec.idShort;
            // For the fallback spec this is Some("STRING").
            FSharpOption<string> edDataType = cspec.dataTypeOpt;
            FSharpOption<Tuple<string, string>> edUnit = cspec.unitOpt;
            Tuple<string, string, string> edDefs = cspec.definitions;
            string edDefEn = edDefs.Item1;
            string edDefDe = edDefs.Item2;
            string edDefKo = edDefs.Item3;
            result["embeddedDataSpecifications"] = buildIec61360EmbeddedDataSpecJsonFull(
                edNameEn, edNameDe, edNameKo, edIdShort, edDataType, edUnit, edDefEn, edDefDe, edDefKo);

            // isCaseOf: only when the concept lists any
            if (cspec.isCaseOf.TailOrNull != null)
            {
                // TailOrNull is non-null only for a non-empty F# list. When the list is empty, the
                // isCaseOf key is left out entirely rather than written as an empty array.
                result["isCaseOf"] = buildExternalRefListJson(cspec.isCaseOf);
            }

            // The returned object is new on every call, so callers can change it freely.
            return result;
        }

        // ===== Internal JSON helpers =====

        internal static FSharpOption<string> tryExtractDisplayName(JsonObject o)
        {
            // Returns the text of the first displayName entry only, whatever its language. An
            // empty array, a missing key, a JSON null or a first entry with no text all give None
            // (null).
            if (o.ContainsKey("displayName"))
            {
                JsonNode? dnNode = o["displayName"];
                if (dnNode != null)
                {
                    // The value is assumed to be a JSON array, and the first entry is assumed to
                    // be an object.
                    JsonArray arr = o["displayName"]!.AsArray();
                    if (arr.Count > 0)
                    {
                        JsonNode? textNode = arr[0]!["text"];
                        if (textNode != null)
                        {
                            // GetValue<string> expects the text to be a JSON string.
                            return FSharpOption<string>.Some(arr[0]!["text"]!.GetValue<string>());
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The caller must make sure o[fieldName] exists and is an object. This method calls
        /// AsObject on it without checking, which is what tryExtractSemanticId guards against.
        /// </summary>
        internal static FSharpOption<string> TryExtractFirstKeyValue(JsonObject o, string fieldName, Unit unitVar)
        {
            JsonObject sidObj = o[fieldName]!.AsObject();
            // Walks fieldName, then keys, then keys[0], then value, and returns the first key's
            // value. For example, {"keys":[{"type":"GlobalReference","value":"urn:x"}]} gives
            // Some("urn:x"). A missing keys field, an empty array, or a first key with no value
            // gives None.
            if (sidObj.ContainsKey("keys"))
            {
                JsonNode? keysNode = sidObj["keys"];
                if (keysNode != null)
                {
                    JsonNode valNode = sidObj["keys"]!;
                    // The pattern match also rejects a keys field that is not an array, so no
                    // exception is thrown for that case.
                    if (valNode is JsonArray sidKeysArr && sidKeysArr.Count > 0)
                    {
                        JsonNode? firstKeyNode = sidKeysArr[0];
                        if (firstKeyNode != null)
                        {
                            if (firstKeyNode is JsonObject)
                            {
                                JsonNode? valueNode = sidKeysArr[0]!["value"];
                                if (valueNode != null)
                                {
                                    return FSharpOption<string>.Some(sidKeysArr[0]!["value"]!.GetValue<string>());
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Entry point for reading semantic ids. It checks that the field is present, non-null and
        /// a JSON object, and only then delegates. Any other shape gives None.
        /// </summary>
        internal static FSharpOption<string> tryExtractSemanticId(JsonObject o, string fieldName)
        {
            if (o.ContainsKey(fieldName))
            {
                JsonNode? semIdNode = o[fieldName];
                if (semIdNode != null)
                {
                    JsonNode valNode = o[fieldName]!;
                    if (valNode is JsonObject)
                    {
                        return TryExtractFirstKeyValue(o, fieldName, null);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a sequence of zero or one (type, valueType, value) triple, so callers can
        /// flatten several qualifiers and have filtered ones drop out.
        /// </summary>
        internal static IEnumerable<Tuple<string, string, string>> ParseQualifier(JsonNode qNode, Unit unitVar)
        {
            JsonObject qObj = qNode.AsObject();
            string qType;
            // A missing or null type defaults to "ConceptQualifier".
            if (qObj.ContainsKey("type"))
            {
                JsonNode? typeNode = qObj["type"];
                if (typeNode != null)
                {
                    qType = qObj["type"]!.GetValue<string>();
                }
                else
                {
                    qType = "ConceptQualifier";
                }
            }
            else
            {
                qType = "ConceptQualifier";
            }

            string qTypeNorm;
            // Qualifier type "vallezo:origin" is stored as "melronor:origin". Every other type
            // passes through unchanged.
            if (string.Equals(qType, "vallezo:origin"))
            {
                // Only this one exact, case-sensitive type string is renamed.
                qTypeNorm = "melronor:origin";
            }
            else
            {
                qTypeNorm = qType;
            }

            // Skip Cardinality/AccessMode/AllowedValue qualifiers
            if (!string.Equals(qTypeNorm, "SMT/Cardinality") &&
                !string.Equals(qTypeNorm, "SMT/AccessMode") &&
                !string.Equals(qTypeNorm, "SMT/AllowedValue"))
            {
                string qValType;
                // A missing or null valueType defaults to "xs:string".
                if (qObj.ContainsKey("valueType"))
                {
                    JsonNode? vtNode = qObj["valueType"];
                    if (vtNode != null)
                    {
                        qValType = qObj["valueType"]!.GetValue<string>();
                    }
                    else
                    {
                        qValType = "xs:string";
                    }
                }
                else
                {
                    qValType = "xs:string";
                }

                string qVal;
                // A missing or null value becomes the empty string. A non-string JSON value would
                // make GetValue<string> throw.
                if (qObj.ContainsKey("value"))
                {
                    JsonNode? vNode = qObj["value"];
                    if (vNode != null)
                    {
                        qVal = qObj["value"]!.GetValue<string>();
                    }
                    else
                    {
                        qVal = "";
                    }
                }
                else
                {
                    qVal = "";
                }

                return SeqModule.Singleton(new Tuple<string, string, string>(qTypeNorm, qValType, qVal));
            }
            return SeqModule.Empty<Tuple<string, string, string>>();
        }

        internal static bool HasAnySupportedKey(JsonObject eo, FSharpSet<string> supported)
        {
            // Gives true when at least one key/value pair of eo does not satisfy the
            // NotInSupportedSet predicate built from supported. An empty object gives false,
            // because ForAll over no pairs is true.
            return !SeqModule.ForAll<KeyValuePair<string, JsonNode>>(new NotInSupportedSet(supported), eo);
        }

        /// <summary>
        /// Always returns Some, so a property node is produced even when valueType and value are
        /// missing.
        /// </summary>
        internal static FSharpOption<AasElementNode> TryBuildPropertyNode(JsonObject eo, FSharpOption<string> dOpt, string k, Unit unitVar)
        {
            string vtName;
            if (eo.ContainsKey("valueType"))
            {
                JsonNode? vtNode = eo["valueType"];
                if (vtNode != null)
                {
                    vtName = eo["valueType"]!.GetValue<string>();
                }
                else
                {
                    vtName = "xs:string";
                }
            }
            else
            {
                vtName = "xs:string";
            }

            AasValueType vt;
            // Recognises only five exact type names. Anything else falls back to XsString, so
            // "xs:float" is read as XsString.
            if (string.Equals(vtName, "xs:int"))
            {
                vt = AasValueType.XsInt;
            }
            else if (string.Equals(vtName, "xs:double"))
            {
                vt = AasValueType.XsDouble;
            }
            else if (string.Equals(vtName, "xs:boolean"))
            {
                vt = AasValueType.XsBoolean;
            }
            else if (string.Equals(vtName, "xs:anyURI"))
            {
                vt = AasValueType.XsAnyUri;
            }
            else
            {
                vt = AasValueType.XsString;
            }

            string valStr;
            if (eo.ContainsKey("value"))
            {
                JsonNode? vNode = eo["value"];
                if (vNode != null)
                {
                    valStr = eo["value"]!.GetValue<string>();
                }
                else
                {
                    valStr = "";
                }
            }
            else
            {
                valStr = "";
            }

            // isReadOnly: false (not the default) for Phase/ElapsedTime/OutputActive/TokenRootId/TimeoutFault
            bool isSpecial;
            // Besides the names in the comment above, ElapsedMs, CallState and Status are also
            // treated as special. All matches are exact and case-sensitive.
            if (string.Equals(k, "Phase") ||
                string.Equals(k, "ElapsedTime") ||
                string.Equals(k, "ElapsedMs") ||
                string.Equals(k, "OutputActive") ||
                string.Equals(k, "TokenRootId") ||
                string.Equals(k, "TimeoutFault") ||
                string.Equals(k, "CallState") ||
                string.Equals(k, "Status"))
            {
                isSpecial = true;
            }
            else
            {
                isSpecial = false;
            }

            // Read qualifiers array: if present, derive read-only from it.
            // If absent, fall back to isSpecial convention.
            bool isReadOnly;
            // When a non-null qualifiers array is present, read-only comes from that array alone
            // (a qualifier of type readOnly) and isSpecial is ignored. Without one, the value is
            // !isSpecial: the listed special names are not read-only and everything else is
            // read-only. An empty qualifiers array makes Exists return false.
            if (eo.ContainsKey("qualifiers"))
            {
                JsonNode? qualifiersNode = eo["qualifiers"];
                if (qualifiersNode != null)
                {
                    JsonArray qualifiersArr = eo["qualifiers"]!.AsArray();
                    // The qualifiers value is assumed to be an array. Each entry is tested with
                    // IsReadOnlyTypeNode, and the first match is enough.
                    isReadOnly = SeqModule.Exists<JsonNode>(IsReadOnlyTypeNode.Instance, qualifiersArr);
                }
                else
                {
                    isReadOnly = !isSpecial;
                }
            }
            else
            {
                isReadOnly = !isSpecial;
            }

            // k becomes the element's idShort-like key, and dOpt is passed through unchanged as
            // the display name option.
            AasElementNode result = AasElementNode.NewAasProp(k, dOpt, vt, valStr, isReadOnly);
            return FSharpOption<AasElementNode>.Some(result);
        }

        /// <summary>
        /// Reads eo["value"] as an object without checking, so the caller must already know the
        /// element holds a reference value.
        /// </summary>
        internal static FSharpOption<AasElementNode> TryBuildReferenceNode(JsonObject eo, FSharpOption<string> dOpt, string k, FSharpOption<string> semOpt, Unit unitVar)
        {
            JsonObject refObj = eo["value"]!.AsObject();
            string refType;
            // A missing or null reference type defaults to "ModelReference".
            if (refObj.ContainsKey("type"))
            {
                JsonNode? typeNode = refObj["type"];
                if (typeNode != null)
                {
                    refType = refObj["type"]!.GetValue<string>();
                }
                else
                {
                    refType = "ModelReference";
                }
            }
            else
            {
                refType = "ModelReference";
            }

            // The reference's own referredSemanticId is kept apart from semOpt, which is the
            // element's semanticId supplied by the caller.
            FSharpOption<string> refSidOpt = tryExtractSemanticId(refObj, "referredSemanticId");

            // Each parsed key is a (type, value) tuple, read as Item1 and Item2 below.
            FSharpList<Tuple<string, string>> parsedKeys = extractRefKeys(refObj);

            // A non-empty key list is required. A reference with no keys yields None rather than a
            // node.
            if (parsedKeys.TailOrNull != null)
            {
                // Simplified form: no metadata + single ModelReference key
                if (semOpt == null && refSidOpt == null &&
                    string.Equals(refType, "ModelReference") &&
                    parsedKeys.Length == 1)
                {
                    Tuple<string, string> onlyKey = parsedKeys.Head;
                    string keyVal = onlyKey.Item2;
                    string onlyKeyType = onlyKey.Item1;
                    return FSharpOption<AasElementNode>.Some(
                        AasElementNode.NewAasRef(k, dOpt, onlyKeyType, keyVal));
                }
                // Full form
                return FSharpOption<AasElementNode>.Some(
                    AasElementNode.NewAasRefFull(k, dOpt, semOpt, refType, refSidOpt, parsedKeys));
            }
            // Here None means the key list was empty.
            return null;
        }

        /// <summary>
        /// Always returns Some. contentType and value fall back to defaults when they are missing
        /// or null.
        /// </summary>
        internal static FSharpOption<AasElementNode> TryBuildFileNode(JsonObject eo, FSharpOption<string> dOpt, string k, Unit unitVar)
        {
            string mt;
            if (eo.ContainsKey("contentType"))
            {
                JsonNode? ctNode = eo["contentType"];
                if (ctNode != null)
                {
                    mt = eo["contentType"]!.GetValue<string>();
                }
                else
                {
                    mt = "application/octet-stream";
                }
            }
            else
            {
                // A missing or null contentType defaults to the generic binary MIME type.
                mt = "application/octet-stream";
            }

            string path;
            if (eo.ContainsKey("value"))
            {
                JsonNode? vNode = eo["value"];
                if (vNode != null)
                {
                    path = eo["value"]!.GetValue<string>();
                }
                else
                {
                    path = "";
                }
            }
            else
            {
                // A missing or null value gives an empty path.
                path = "";
            }

            // Direction from File qualifiers.
            string dirOpt;
            if (eo.ContainsKey("qualifiers"))
            {
                JsonNode? qualifiersNode = eo["qualifiers"];
                if (qualifiersNode != null)
                {
                    JsonArray qualifiersArr = eo["qualifiers"]!.AsArray();
                    // TryPick returns the first qualifier for which QualifierValueReader produces
                    // a value, and later qualifiers are ignored. If none match, dirOpt becomes the
                    // empty string, not None.
                    FSharpOption<string> qualDir = SeqModule.TryPick<JsonNode, string>(QualifierValueReader.Instance, qualifiersArr);
                    if (qualDir != null)
                    {
                        dirOpt = qualDir.Value;
                    }
                    else
                    {
                        dirOpt = "";
                    }
                }
                else
                {
                    dirOpt = "";
                }
            }
            else
            {
                dirOpt = "";
            }

            // The direction is passed as a plain string, with "" meaning that no direction
            // qualifier was found.
            return FSharpOption<AasElementNode>.Some(
                AasElementNode.NewAasFile(k, dOpt, mt, path, dirOpt));
        }
    }
}
