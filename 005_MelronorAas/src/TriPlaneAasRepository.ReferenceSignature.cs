/*
 * Validates a JSON reference against the AAS reference-type and key constraints and, when it
 * passes, reduces it to a signature string built from its keys. normalizeReferenceSignature first
 * checks the reference type and the key array. It then walks the keys in order, recording each
 * accepted key type so that a later key can be checked against the one before it. Finally it
 * validates any referredSemanticId by calling itself. The result is an F# result: Ok with no value
 * for a null node, Ok with the joined signature, or Error carrying an HTTP status, an error code
 * and a message, and only the first violation found is reported.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using ReferenceResult = Microsoft.FSharp.Core.FSharpResult<Microsoft.FSharp.Core.FSharpOption<string>, System.Tuple<int, string, string>>;

namespace Melronor.Aas
{
    // ======================
    // Constraint Validation
    // ======================

    public partial class TriPlaneAasRepository
    {
        internal ReferenceResult normalizeReferenceSignature(JsonNode refNode)
        {
            // A missing reference is not an error: Ok holds null, which is how F# represents None.
            if (refNode == null)
                return ReferenceResult.NewOk(null);

            if (!(refNode is JsonObject r))
                return ReferenceResult.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_REFERENCE", "Reference must be a JSON object."));

            // An absent or JSON-null type becomes the empty string, which fails the next check and
            // appears as '' in the message.
            string refType = r.ContainsKey("type") && r["type"] != null
                ? r["type"].GetValue<string>().Trim()
                : "";

            if (refType != "ExternalReference" && refType != "ModelReference")
                return ReferenceResult.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_REFERENCE_TYPE", $"Reference.type '{refType}' is not a valid ReferenceTypes enum ('ExternalReference' | 'ModelReference')."));

            if (!(r.ContainsKey("keys") && r["keys"] != null && r["keys"] is JsonArray && r["keys"].AsArray().Count > 0))
                return ReferenceResult.NewError(new Tuple<int, string, string>(400, "AAS-E400_INVALID_REFERENCE_KEYS", "Reference.keys must be a non-empty array."));

            JsonArray keys = r["keys"].AsArray();
            // Once set, firstError makes every later iteration skip, so the error reported is the
            // one for the lowest failing key index.
            Tuple<int, string, string> firstError = null;
            var signatureParts = new List<string>();
            var keyRawTypes = new List<string>();

            for (int index = 0; index <= keys.Count - 1; index++)
            {
                if (firstError != null)
                    continue;

                var k = keys[index] as JsonObject;
                if (k == null)
                {
                    firstError = new Tuple<int, string, string>(400, "AAS-E400_INVALID_REFERENCE_KEY", "Each Reference key must be a JSON object.");
                    continue;
                }

                string keyType = k.ContainsKey("type") && k["type"] != null
                    ? k["type"].GetValue<string>().Trim()
                    : "";
                string keyValue = k.ContainsKey("value") && k["value"] != null
                    ? k["value"].GetValue<string>().Trim()
                    : "";

                // The checks run from the most basic to the most specific: key type enum, then
                // non-blank value, then the position-dependent AASd rules.
                if (!validKeyTypes.Contains(keyType))
                {
                    firstError = new Tuple<int, string, string>(400, "AAS-E400_INVALID_KEY_TYPE", $"Reference key type '{keyType}' is not a valid KeyTypes enum.");
                }
                else if (string.IsNullOrWhiteSpace(keyValue))
                {
                    firstError = new Tuple<int, string, string>(400, "AAS-E400_EMPTY_KEY_VALUE", "Reference key value must be a non-empty string.");
                }
                else
                {
                    // For the first key, AASd-121 is checked before AASd-122 and AASd-123, so a
                    // key type outside globallyIdentifiables is reported as 121 whatever the
                    // reference type.
                    if (index == 0)
                    {
                        if (!globallyIdentifiables.Contains(keyType))
                            firstError = new Tuple<int, string, string>(400, "AAS-E400_AASd_121_FIRST_KEY_NOT_GLOBALLY_IDENTIFIABLE", $"Constraint AASd-121: Reference.keys[0].type '{keyType}' must be a GloballyIdentifiable.");
                        else if (refType == "ExternalReference" && !genericGloballyIdentifiables.Contains(keyType))
                            firstError = new Tuple<int, string, string>(400, "AAS-E400_AASd_122_EXTERNAL_REF_FIRST_KEY", $"Constraint AASd-122: ExternalReference keys[0].type must be 'GlobalReference', got '{keyType}'.");
                        else if (refType == "ModelReference" && !aasIdentifiables.Contains(keyType))
                            firstError = new Tuple<int, string, string>(400, "AAS-E400_AASd_123_MODEL_REF_FIRST_KEY", $"Constraint AASd-123: ModelReference keys[0].type must be an AasIdentifiable, got '{keyType}'.");
                    }
                    else if (refType == "ExternalReference" && !genericGloballyIdentifiables.Contains(keyType) && !genericFragmentKeys.Contains(keyType))
                    {
                        firstError = new Tuple<int, string, string>(400, "AAS-E400_AASd_124_EXTERNAL_REF_KEY_TYPE", $"Constraint AASd-124: ExternalReference keys[{index}].type '{keyType}' must be GlobalReference or FragmentReference.");
                    }
                    else if (refType == "ModelReference" && !fragmentKeys.Contains(keyType))
                    {
                        firstError = new Tuple<int, string, string>(400, "AAS-E400_AASd_125_MODEL_REF_KEY_TYPE", $"Constraint AASd-125: ModelReference keys[{index}].type '{keyType}' must be a FragmentKey.");
                    }

                    // AASd-126 allows a fragment key only at the last index; with three keys, a
                    // fragment key at index 0 or 1 fails and one at index 2 passes.
                    if (firstError == null && genericFragmentKeys.Contains(keyType) && index < (keys.Count - 1))
                        firstError = new Tuple<int, string, string>(400, "AAS-E400_AASd_126_FRAGMENT_KEY_NOT_LAST", "Constraint AASd-126: FragmentReference must be the last key in Reference.keys.");

                    if (firstError == null && refType == "ModelReference" && keyType == "FragmentReference")
                    {
                        // keyRawTypes[index - 1] is always the previous key's type here, because a
                        // failure on any earlier key would have stopped this iteration.
                        string prevKeyRawType = index > 0 ? keyRawTypes[index - 1] : "";
                        if (prevKeyRawType != "File" && prevKeyRawType != "Blob")
                            firstError = new Tuple<int, string, string>(400, "AAS-E400_AASd_127_FRAGMENT_PRECEDING_KEY", $"Constraint AASd-127: FragmentReference in ModelReference must be preceded by File or Blob, got '{prevKeyRawType}'.");
                    }

                    if (firstError == null && refType == "ModelReference" && index > 0 && keyRawTypes[index - 1] == "SubmodelElementList")
                    {
                        // The pattern accepts only canonical non-negative integers: "0" and "12"
                        // pass, while "01", "-1" and "1.0" fail.
                        if (!Regex.IsMatch(keyValue, @"^(?:0|[1-9][0-9]*)$"))
                            firstError = new Tuple<int, string, string>(400, "AAS-E400_AASd_128_SML_INDEX_KEY_VALUE", $"Constraint AASd-128: Key value after SubmodelElementList must be a non-negative integer index, got '{keyValue}'.");
                    }

                    // A type is recorded only after its key has passed every check, which keeps
                    // keyRawTypes aligned with the key indices used above.
                    keyRawTypes.Add(keyType);
                    signatureParts.Add($"{keyType}:{keyValue}");
                }
            }

            // Validate the referred semantic id
            if (firstError == null && r.ContainsKey("referredSemanticId") && r["referredSemanticId"] != null)
            {
                // The nested reference goes through the same rules, but only its error is used;
                // its signature is discarded. This check runs only when every key passed.
                ReferenceResult referred = this.normalizeReferenceSignature(r["referredSemanticId"]);
                if (referred.IsError)
                    firstError = referred.ErrorValue;
            }

            if (firstError != null)
                return ReferenceResult.NewError(firstError);

            // Each accepted key contributes "type:value", joined with "|", so keys Submodel/urn:x
            // then Property/Temp give "Submodel:urn:x|Property:Temp".
            return ReferenceResult.NewOk(FSharpOption<string>.Some(string.Join("|", signatureParts)));
        }
    }
}
