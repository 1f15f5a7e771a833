/*
 * Builds System.Text.Json fragments for a model document from C# strings and F# options and lists:
 * display-name language strings, qualifiers, model and external references, and administration
 * blocks. Each builder is a static function that returns a new JsonObject or JsonArray and touches
 * no shared state, so the builders can be called in any order. The reference builders repeat one
 * nested shape, an ExternalReference whose keys hold GlobalReference entries.
 * buildSmtQualifierJson and buildExternalRefListJson build that shape through
 * buildExternalSemanticIdJson. An F# None arrives as a null option, and F# lists are walked until
 * TailOrNull is null, which marks the empty list.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class AasType2Model
    {
        // ── DisplayName JSON emitter ──────────────────

        /// <summary>
        /// Produces a JsonArray containing exactly one language string { language, text }
        /// for a display name, or None when the supplied label is missing/blank.
        /// The text is trimmed and cut to at most 128 characters.
        /// </summary>
        internal static FSharpOption<JsonArray> buildDisplayNameJson(FSharpOption<string> labelOpt)
        {
            // F# represents None as null, so this null test is the None check, and returning null
            // hands None back to F# callers.
            if (labelOpt == null) return null;
            var labelRaw = labelOpt.Value;
            if (string.IsNullOrWhiteSpace(labelRaw)) return null;

            // At most 128 chars.
            var text = labelRaw.Trim();
            // Trimming runs before the cut, so surrounding whitespace never uses up the
            // 128-character budget. For example, a 140-character label padded with spaces keeps
            // its first 128 non-padding characters.
            var trimmed = text.Length > 128 ? text.Substring(0, 128) : text;

            // Hangul detection selects the language code.
            bool hasHangul = trimmed.Any(c => c >= 0xAC00 && c <= 0xD7A3);

            // The language test runs on the cut text. Any character in U+AC00–U+D7A3, the
            // precomposed Hangul syllable block, makes it "ko", so "Pump 펌프" gets "ko" and "Pump"
            // gets "en".
            var arr = new JsonArray();
            arr.Add(new JsonObject
            {
                ["language"] = JsonValue.Create(hasHangul ? "ko" : "en"),
                ["text"]     = JsonValue.Create(trimmed),
            });
            // The result is always a one-element array wrapped in Some. Blank or missing labels
            // have already returned None.
            return FSharpOption<JsonArray>.Some(arr);
        }

        // ── Qualifier JSON emitter ──────────────────────────────────

        /// <summary>
        /// Qualifier shape:
        ///   {
        ///     "semanticId": { "type":"ExternalReference",
        ///                     "keys":[ { "type":"GlobalReference", "value":"<semantic-URI>" } ] },  // optional
        ///     "kind":      "ConceptQualifier" | "ValueQualifier",  // optional
        ///     "type":      "<qualifier-name>",
        ///     "valueType": "<value-type>",
        ///     "value":     "<value-string>"
        ///   }
        ///
        /// type="melronor:owner"            → ConceptQualifier
        /// type="melronor:origin"/"vallezo:origin" → ConceptQualifier, type normalized to "melronor:origin"
        /// type="sha256"                → ValueQualifier
        /// type="readOnly"              → ConceptQualifier
        /// type="DataSource"            → ValueQualifier
        /// Other types pass through without semanticId and kind.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new[] { 1, 1, 1 })]
        internal static JsonObject buildQualifierJson(string qType, string valType, string qVal)
        {
            // Known types get a fixed kind and semantic IRI. Both origin spellings collapse to
            // "melronor:origin", so the output type can differ from the input qType.
            string type; string kind; string semUri;
            // The string == comparison is ordinal and case-sensitive, so "Sha256" or "readonly"
            // fall through to the pass-through branch.
            if (qType == "melronor:owner")
            {
                type = "melronor:owner"; kind = "ConceptQualifier";
                semUri = "https://vallezo.example/aas/qualifier/1/0/melronor_owner";
            }
            else if (qType == "melronor:origin" || qType == "vallezo:origin")
            {
                type = "melronor:origin"; kind = "ConceptQualifier";
                semUri = "https://vallezo.example/aas/qualifier/1/0/melronor_origin";
            }
            else if (qType == "sha256")
            {
                type = "sha256"; kind = "ValueQualifier";
                semUri = "https://vallezo.example/aas/qualifier/1/0/sha256";
            }
            else if (qType == "readOnly")
            {
                type = "readOnly"; kind = "ConceptQualifier";
                semUri = "https://vallezo.example/aas/qualifier/1/0/readOnly";
            }
            else if (qType == "DataSource")
            {
                type = "DataSource"; kind = "ValueQualifier";
                semUri = "https://vallezo.example/aas/qualifier/1/0/DataSource";
            }
            else
            {
                // An unrecognised type gets no kind and no semanticId and keeps its name
                // unchanged. For example, ("batch", "xs:string", "7") yields only type, valueType
                // and value.
                type = qType; kind = null; semUri = null;
            }

            var obj = new JsonObject();
            // semanticId is inserted first because JsonObject keeps insertion order. Output
            // properties therefore appear as semanticId, kind, type, valueType, value.
            if (semUri != null)
            {
                obj["semanticId"] = new JsonObject
                {
                    ["type"] = JsonValue.Create("ExternalReference"),
                    ["keys"] = new JsonArray { new JsonObject
                    {
                        ["type"]  = JsonValue.Create("GlobalReference"),
                        ["value"] = JsonValue.Create(semUri),
                    }},
                };
            }
            if (kind != null) obj["kind"] = JsonValue.Create(kind);
            obj["type"]      = JsonValue.Create(type);
            // valueType and value are copied as given, with no check that the value fits the
            // declared type.
            obj["valueType"] = JsonValue.Create(valType);
            obj["value"]     = JsonValue.Create(qVal);
            return obj;
        }

        // ── ModelReference JSON emitter ────────────────

        /// <summary>
        /// { type:"ModelReference", keys:[ { type: refType, value: targetId } ] }.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new[] { 1, 1 })]
        internal static JsonObject buildModelRefJson(string refType, string targetId)
        {
            // Unlike buildFullRefJson, refType is not defaulted here, so a blank refType is
            // written as is.
            var obj = new JsonObject
            {
                ["type"] = JsonValue.Create("ModelReference"),
                ["keys"] = new JsonArray { new JsonObject
                {
                    ["type"]  = JsonValue.Create(refType),
                    ["value"] = JsonValue.Create(targetId),
                }},
            };
            return obj;
        }

        // ── Full reference JSON emitter ────

        /// <summary>
        /// Reference with optional referredSemanticId and one key per (type, value) pair.
        /// `type` field defaults to "ModelReference" when the caller passes a blank value.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new[] { 1, 1, 1 })]
        internal static JsonObject buildFullRefJson(
            string refType,
            FSharpOption<string> referredSemOpt,
            FSharpList<Tuple<string, string>> keyPairs)
        {
            var o = new JsonObject();
            // Whitespace-only or null refType becomes "ModelReference", while any other string is
            // kept. For example, "ExternalReference" stays as it is.
            o["type"] = JsonValue.Create(string.IsNullOrWhiteSpace(refType) ? "ModelReference" : refType);

            // referredSemanticId — only emit when caller supplied a non-blank IRI.
            FSharpOption<string> referredSemOpt2 =
                (referredSemOpt != null && !string.IsNullOrWhiteSpace(referredSemOpt.Value))
                    ? referredSemOpt : null;
            // referredSemOpt2 is null both for None and for Some of a blank string, so in either
            // case the referredSemanticId block is left out.
            if (referredSemOpt2 != null)
            {
                var referredSem = referredSemOpt2.Value;
                o["referredSemanticId"] = new JsonObject
                {
                    ["type"] = JsonValue.Create("ExternalReference"),
                    ["keys"] = new JsonArray { new JsonObject
                    {
                        ["type"]  = JsonValue.Create("GlobalReference"),
                        ["value"] = JsonValue.Create(referredSem),
                    }},
                };
            }

            // keys[] — one entry per (type, value) pair.
            var keys = new JsonArray();
            var ls = keyPairs;
            // Each cons cell is visited in order, so keys keep the caller's list order. An empty
            // list skips the loop entirely.
            while (ls.TailOrNull is not null)
            {
                // Item1 is the key type and Item2 the value. For example, ("Submodel", "urn:x")
                // becomes { type:"Submodel", value:"urn:x" }. Blank pairs are not filtered here.
                var kp = ls.HeadOrDefault;
                var kpValue = kp.Item2;
                var kpType  = kp.Item1;
                keys.Add(new JsonObject
                {
                    ["type"]  = JsonValue.Create(kpType),
                    ["value"] = JsonValue.Create(kpValue),
                });
                ls = ls.TailOrNull;
            }
            // keys is always set, even when the input list was empty, giving "keys": [].
            o["keys"] = keys;

            return o;
        }

        // ── ExternalReference emitters ─────────────────────────
        /// <summary>ExternalReference wrapper { type, keys:[{type:GlobalReference,value:&lt;IRI/URN&gt;}] }.</summary>
        internal static JsonObject buildExternalSemanticIdJson(string iri)
        {
            // No blank check happens here. The list builders filter blank IRIs before calling this
            // method.
            return new JsonObject
            {
                ["type"] = JsonValue.Create("ExternalReference"),
                ["keys"] = new JsonArray { new JsonObject
                {
                    ["type"]  = JsonValue.Create("GlobalReference"),
                    ["value"] = JsonValue.Create(iri),
                }},
            };
        }

        /// <summary>One ExternalReference per non-blank IRI.</summary>
        internal static JsonArray buildExternalRefListJson(FSharpList<string> iris)
        {
            var arr = new JsonArray();

            var remaining = iris;
            while (remaining.TailOrNull is not null)
            {
                var iri = remaining.HeadOrDefault;
                // Blank entries are skipped, so the array can be shorter than the input. For
                // example, ["a", " ", "b"] gives two references.
                if (!string.IsNullOrWhiteSpace(iri))
                    arr.Add(buildExternalSemanticIdJson(iri));
                remaining = remaining.TailOrNull;
            }
            return arr;
        }

        /// <summary>
        /// Each inner list becomes one ExternalReference carrying several GlobalReference keys,
        /// where buildExternalRefListJson makes one reference per IRI. For example, [["a", "b"], ["
        /// "], ["c"]] yields two references: the first with keys a and b, the second with key c.
        /// </summary>
        internal static JsonArray buildExternalRefKeyGroupsJson(FSharpList<FSharpList<string>> groups)
        {
            var arr = new JsonArray();
            var remainingGroups = groups;
            while (remainingGroups.TailOrNull is not null)
            {
                var filtered = ListModule.Filter(
                    FSharpFunc<string, bool>.FromConverter(iri => !string.IsNullOrWhiteSpace(iri)),
                    remainingGroups.HeadOrDefault);
                // A group that is empty or blank-only after filtering produces no entry, so empty
                // ExternalReferences with keys [] are never emitted.
                if (filtered.TailOrNull is not null)
                {
                    var group = new JsonObject
                    {
                        ["type"] = JsonValue.Create("ExternalReference"),
                    };
                    var keys = new JsonArray();
                    var remain = filtered;
                    while (remain.TailOrNull is not null)
                    {
                        keys.Add(new JsonObject
                        {
                            ["type"]  = JsonValue.Create("GlobalReference"),
                            ["value"] = JsonValue.Create(remain.HeadOrDefault),
                        });
                        remain = remain.TailOrNull;
                    }
                    group["keys"] = keys;
                    arr.Add(group);
                }
                remainingGroups = remainingGroups.TailOrNull;
            }
            return arr;
        }

        // ── administration { version, revision, templateId? } ──
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new[] { 1, 1, 1 })]
        internal static JsonObject buildAdministrationJson(string ver, string rev, FSharpOption<string> templateIdOpt)
        {
            var o = new JsonObject
            {
                ["version"]  = JsonValue.Create(ver),
                ["revision"] = JsonValue.Create(rev),
            };
            // templateId is added only for Some of a non-blank string, while version and revision
            // are always written as given.
            var tmpl = (templateIdOpt != null && !string.IsNullOrWhiteSpace(templateIdOpt.Value))
                ? templateIdOpt : null;
            if (tmpl != null)
            {
                var tmpl2 = tmpl.Value;
                o["templateId"] = JsonValue.Create(tmpl2);
            }
            return o;
        }

        // ── SMT qualifier with ExternalReference semanticId; kind defaults to ConceptQualifier. ──
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new[] { 1, 1, 1, 1 })]
        internal static JsonObject buildSmtQualifierJson(string qKind, string semUri, string qType, string qVal)
        {
            var o = new JsonObject();
            // semUri is not checked for blank, so a blank IRI still produces a semanticId with an
            // empty or whitespace key value.
            o["semanticId"] = buildExternalSemanticIdJson(semUri);
            // A blank or null qKind falls back to "ConceptQualifier", and valueType is fixed to
            // xs:string whatever qVal holds.
            o["kind"]      = JsonValue.Create(string.IsNullOrWhiteSpace(qKind) ? "ConceptQualifier" : qKind);
            o["type"]      = JsonValue.Create(qType);
            o["valueType"] = JsonValue.Create("xs:string");
            o["value"]     = JsonValue.Create(qVal);
            return o;
        }
    }
}
