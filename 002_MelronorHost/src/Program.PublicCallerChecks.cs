/*
 * Checks and shapes data for public calls. strictCheckJsonArgType screens one argument's JSON node
 * against a catalog type name, and calls itself on each array item using the item type from
 * HostMcpSpecs. isValidVerifyFieldDotPath walks dotted paths through the shared allow-list sets
 * and map, and projectJsonObjectByDotPaths copies the chosen paths into a new object. Digest
 * normalization and artifact enrichment rewrite inline artifact entries. The remaining methods
 * read the caller peer and bearer token from per-context holders, compare that token with
 * MELRONOR_AUTH_TOKEN, and build busy messages and error payloads.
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

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            // Strict public JSON typing for MCP/shared_core identity arguments.
            // No coercion: e.g. "operation": 12 must error instead of
            // being accepted as melronor.model.convert.
            internal FSharpResult<Unit, string> strictCheckJsonArgType(string opName, string argName, string expectedType, JsonNode node)
            {
                // A missing node passes every expected type. Null array items and null
                // initialTokens values therefore pass too.
                if (node is null)
                {
                    return FSharpResult<Unit, string>.NewOk(null);
                }
                // string.Equals here is ordinal and case-sensitive, so "Boolean" matches no branch
                // and reaches the unconditional Ok at the end.
                if (string.Equals(expectedType, "boolean"))
                {
                    // The kind is the JSON token kind, so the string "true" reports String and is
                    // rejected.
                    switch (node.GetValueKind())
                    {
                        case JsonValueKind.True:
                        case JsonValueKind.False:
                            return FSharpResult<Unit, string>.NewOk(null);
                        default:
                            return FSharpResult<Unit, string>.NewError($"Argument '{argName}' for '{opName}' must have JSON type 'boolean' (true or false).");
                    }
                }
                else if (string.Equals(expectedType, "integer"))
                {
                    if (isStrictJsonInteger(node))
                    {
                        return FSharpResult<Unit, string>.NewOk(null);
                    }
                    return FSharpResult<Unit, string>.NewError($"Argument '{argName}' for '{opName}' must have strict JSON type 'integer' (number without '.' or exponent).");
                }
                else if (string.Equals(expectedType, "number"))
                {
                    // Any JSON number passes, including 1.5 and 1e3. Only the integer branch
                    // restricts the form.
                    if (node.GetValueKind() == JsonValueKind.Number)
                    {
                        return FSharpResult<Unit, string>.NewOk(null);
                    }
                    return FSharpResult<Unit, string>.NewError($"Argument '{argName}' for '{opName}' must have JSON type 'number'.");
                }
                else if (string.Equals(expectedType, "array"))
                {
                    if (node is JsonArray array)
                    {
                        // tags / files / fields have rich catalog meanings
                        // (non-empty tag strings, object items for multi-file,
                        // field path arrays). Their runtime parsers own those
                        // deeper semantics; here we only ensure the top-level
                        // container kind is a JSON array.
                        if (string.Equals(argName, "tags") || string.Equals(argName, "files") || string.Equals(argName, "fields"))
                        {
                            return FSharpResult<Unit, string>.NewOk(null);
                        }
                        // The catalog enforces item string/object types; without
                        // this check a list like ["ok", 123] slips through the
                        // array-only prescreen.
                        JsonObject itemSchemaObj = HostMcpSpecs.arrayItemsSchemaForArg(opName, argName);
                        string baseTypeString;
                        // The item type comes from the argument's catalog items schema. If "type"
                        // is missing or is not a JSON string, GetValue<string> throws and the
                        // items are checked as strings.
                        if (itemSchemaObj["type"] is JsonValue typeVal)
                        {
                            try
                            {
                                baseTypeString = typeVal.GetValue<string>();
                            }
                            catch (Exception)
                            {
                                baseTypeString = "string";
                            }
                        }
                        else
                        {
                            baseTypeString = "string";
                        }
                        // idx only labels the failing element. For example, ["ok", 123] with item
                        // type string fails at the second item with the message "Argument 'x[1]'
                        // ... must have JSON type 'string'."
                        int idx = 0;
                        foreach (JsonNode item in array)
                        {
                            FSharpResult<Unit, string> itemResult = strictCheckJsonArgType(opName, $"{argName}[{idx}]", baseTypeString, item);
                            if (itemResult.IsError)
                            {
                                // The scan stops at the first bad item, and that item's message is
                                // returned unchanged.
                                return FSharpResult<Unit, string>.NewError(itemResult.ErrorValue);
                            }
                            idx++;
                        }
                        return FSharpResult<Unit, string>.NewOk(null);
                    }
                    // Objects, strings, numbers and booleans all end here when an array is
                    // expected.
                    return FSharpResult<Unit, string>.NewError($"Argument '{argName}' for '{opName}' must have JSON type 'array'.");
                }
                else if (string.Equals(expectedType, "object"))
                {
                    if (node is JsonObject obj)
                    {
                        // Only initialTokens has its members inspected. Other objects pass
                        // whatever they contain.
                        if (string.Equals(argName, "initialTokens"))
                        {
                            foreach (KeyValuePair<string, JsonNode> kv in obj)
                            {
                                JsonNode itemNode = kv.Value;
                                if (itemNode is null)
                                {
                                    continue;
                                }
                                JsonValueKind kind = itemNode.GetValueKind();
                                bool isPrimitive =
                                    kind == JsonValueKind.True || kind == JsonValueKind.False
                                    || kind == JsonValueKind.Number || kind == JsonValueKind.String;
                                // For example, {"a": 1, "b": [1]} fails at key 'b', while {"a": 1,
                                // "b": "x"} passes.
                                if (!isPrimitive)
                                {
                                    return FSharpResult<Unit, string>.NewError($"Argument '{argName}' for '{opName}' key '{kv.Key}' must be a JSON primitive type (boolean, number, or string) rather than a nested container.");
                                }
                            }
                        }
                        // This Ok is reached by any object that was not rejected above, whatever
                        // its argument name.
                        return FSharpResult<Unit, string>.NewOk(null);
                    }
                    return FSharpResult<Unit, string>.NewError($"Argument '{argName}' for '{opName}' must have JSON type 'object'.");
                }
                else if (string.Equals(expectedType, "string"))
                {
                    // Profile/API string-bearing args accept only JSON strings.
                    // Exception: traceJson for preselect/import is a JSON
                    // object/array handoff (or string). Reject bool/number at
                    // strict preflight.
                    bool isPreselectTrace =
                        (string.Equals(opName, "melronor.evdaza.preselect")
                         || string.Equals(opName, "melronor.import.lift")
                         || string.Equals(opName, "melronor.model.import"))
                        && string.Equals(argName, "traceJson");
                    // For the three listed operations, traceJson accepts a string, object or array
                    // and rejects numbers and booleans. Every other string argument accepts only a
                    // JSON string.
                    if (isPreselectTrace)
                    {
                        if (node is JsonObject || node is JsonArray || node.GetValueKind() == JsonValueKind.String)
                        {
                            return FSharpResult<Unit, string>.NewOk(null);
                        }
                        return FSharpResult<Unit, string>.NewError($"Argument '{argName}' for '{opName}' must be a JSON string, object, or array.");
                    }
                    if (node.GetValueKind() == JsonValueKind.String)
                    {
                        return FSharpResult<Unit, string>.NewOk(null);
                    }
                    return FSharpResult<Unit, string>.NewError($"Argument '{argName}' for '{opName}' must have JSON type 'string'.");
                }
                // An expectedType that no branch recognizes performs no check and succeeds.
                return FSharpResult<Unit, string>.NewOk(null);
            }

            /// Canonical verify path syntax. Dotted segments must follow a finite
            /// allow-list (no wildcard). After a dynamic-key prefix
            /// (`io` / `externalBinaryHashes`) any further key is accepted;
            /// otherwise each segment must be a listed nested child.
            internal bool isValidVerifyFieldDotPath(string rawPath)
            {
                // Null, empty and whitespace-only paths are invalid before any splitting.
                if (string.IsNullOrWhiteSpace(rawPath))
                {
                    return false;
                }
                // Trim removes only the outer whitespace. "a..b", ".a" and "a." each produce an
                // empty segment and fail the next check.
                string[] parts = rawPath.Trim().Split('.');
                if (parts.Any(string.IsNullOrWhiteSpace))
                {
                    return false;
                }
                // A single segment is valid only when it is a listed top field.
                if (parts.Length == 1)
                {
                    return allowedVerifyTopFields.Contains(parts[0]);
                }
                string head = parts[0];
                bool ok = allowedVerifyTopFields.Contains(head);
                int idx = 1;
                // head grows into the full dotted prefix that has been accepted so far. The
                // children map is keyed by that prefix: "a.b.c" checks "b" under "a" and then "c"
                // under "a.b".
                while (ok && idx < parts.Length)
                {
                    // Once the accumulated prefix is a dynamic-key prefix, the rest of the path is
                    // accepted unchecked. For example, "io.x.y" is valid if "io" is both a top
                    // field and a dynamic prefix.
                    if (allowedVerifyDynamicObjectPrefixes.Contains(head))
                    {
                        // Dynamic-key prefix: every remaining segment is a
                        // valid key (io channel ids, SHA digests).
                        idx = parts.Length;
                    }
                    else
                    {
                        // TryFind returns None, which is null in this interop, when the prefix has
                        // no listed children. That case fails the path.
                        FSharpOption<FSharpList<string>> children = MapModule.TryFind(head, allowedVerifyNestedChildren);
                        if (children != null && ListContainsValue2(parts[idx], parts[idx], children.Value))
                        {
                            head = head + "." + parts[idx];
                            idx = idx + 1;
                        }
                        else
                        {
                            // Clearing ok ends the loop, so an unlisted segment makes the whole
                            // path invalid.
                            ok = false;
                        }
                    }
                }
                return ok;
            }

            /// Project a source JSON object through selected dot paths. A path
            /// identifies the EXACT subfield; materialize nested containers on the
            /// output so sibling keys outside the requested subfield are not
            /// retained.
            internal JsonObject projectJsonObjectByDotPaths(JsonObject srcObj, FSharpList<string> paths)
            {
                // Every path writes into this one fresh object, so srcObj itself is never modified
                // here.
                JsonObject result = new JsonObject();
                foreach (string path in paths)
                {
                    // "a.b.c" becomes the F# list ["a"; "b"; "c"]. Only the whole path is trimmed,
                    // not each segment.
                    FSharpList<string> segments = ArrayModule.ToList(path.Trim().Split('.'));
                    copyDotPathInto(srcObj, segments, result);
                }
                return result;
            }

            /// Normalized declared digest for an inline profile artifact entry.
            /// A 64-hex value (optionally prefixed with `sha256:`) is kept;
            /// anything else is hashed.
            internal string ensureSha256Digest(string raw)
            {
                if (string.IsNullOrWhiteSpace(raw))
                {
                    // A blank input does not fail. It yields "sha256:" followed by the hash of the
                    // empty string.
                    return "sha256:" + HostSerializers.computeSha256Hex("");
                }
                string trimmed = raw.Trim();
                // The prefix match ignores case, and Substring(7) drops exactly the seven
                // characters of "sha256:".
                string stripped =
                    trimmed.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase) ? trimmed.Substring(7) : trimmed;
                string candidate = stripped.ToLowerInvariant();
                // For example, "SHA256:" followed by 64 uppercase hex digits is kept as the
                // lowercased "sha256:…" value. "abc" has length 3, so it is hashed instead.
                if (candidate.Length == 64
                    && candidate.All(ch => (ch >= 'a' && ch <= 'f') || (ch >= '0' && ch <= '9')))
                {
                    return "sha256:" + candidate;
                }
                // The hash input is the trimmed original, with any prefix and its original case.
                // For example, "sha256:xyz" is hashed as that whole string.
                return "sha256:" + HostSerializers.computeSha256Hex(trimmed);
            }

            /// Every inline artifact entry gets an artifact_kind (from
            /// artifact_kind, kind, target or family, else "engineering").
            /// Adds artifact_digest / raw_digest mirrors of a declared digest and a
            /// reason when status != READY. Mutates itemObj in place.
            internal void enrichInlineArtifactEntry(JsonObject itemObj)
            {
                FSharpOption<string> kindOpt = TryGetStringValue(itemObj, "artifact_kind");
                if (kindOpt == null) kindOpt = TryGetStringValue(itemObj, "kind");
                if (kindOpt == null) kindOpt = TryGetStringValue(itemObj, "target");
                if (kindOpt == null) kindOpt = TryGetStringValue(itemObj, "family");
                string declaredKind = kindOpt != null ? kindOpt.Value : "engineering";
                // An existing artifact_kind key is never overwritten, whatever its value.
                // declaredKind is only written when the key is absent.
                if (!itemObj.ContainsKey("artifact_kind"))
                {
                    itemObj["artifact_kind"] = JsonValue.Create(declaredKind);
                }
                // Mirror a digest the caller already supplied.
                FSharpOption<string> declaredDigest = TryGetStringValue(itemObj, "sha256");
                // sha256 takes precedence over normalized_digest. The value is mirrored exactly as
                // given, without normalization by ensureSha256Digest.
                if (declaredDigest == null) declaredDigest = TryGetStringValue(itemObj, "normalized_digest");
                if (declaredDigest != null && !string.IsNullOrWhiteSpace(declaredDigest.Value))
                {
                    string value = declaredDigest.Value;
                    if (!itemObj.ContainsKey("artifact_digest")) itemObj["artifact_digest"] = JsonValue.Create(value);
                    // Each mirror key is filled independently, so an existing artifact_digest or
                    // raw_digest is kept.
                    if (!itemObj.ContainsKey("raw_digest")) itemObj["raw_digest"] = JsonValue.Create(value);
                }
                FSharpOption<string> statusOpt = TryGetStringValue(itemObj, "status");
                // A missing status counts as READY. The comparison is case-sensitive, so "ready"
                // gets the reason "Artifact status is ready."
                string status = statusOpt != null ? statusOpt.Value : "READY";
                if (!string.Equals(status, "READY") && !itemObj.ContainsKey("reason"))
                {
                    itemObj["reason"] = JsonValue.Create($"Artifact status is {status}.");
                }
            }

            internal int publicScansFor(int works)
            {
                // The allowance for a given amount of work comes from publicScanAllowance, which
                // receives the work-scan and cost budgets held on this state.
                return publicScanAllowance(publicWorkScanBudget, publicCostBudget, works);
            }

            /// callerPeer flows only from the transport/session auth context.
            internal string currentCallerPeer()
            {
                // A null or empty peer maps to the single label "unknown-peer", so all such
                // callers share one identity.
                string peer = publicCallerPeer.Value;
                if (peer == null || string.Equals(peer, ""))
                {
                    return "unknown-peer";
                }
                return peer;
            }

            /// Current HTTP/MCP session Bearer token. Like callerPeer, this is a
            /// transport-owned AsyncLocal and never syntax/catalog input.
            internal FSharpOption<string> currentHttpAuthToken()
            {
                // A whitespace-only token counts as absent, and a present token is returned
                // trimmed.
                FSharpOption<string> value = httpAuthTokenContext.Value;
                if (value != null && !string.IsNullOrWhiteSpace(value.Value))
                {
                    return FSharpOption<string>.Some(value.Value.Trim());
                }
                return FSharpOption<string>.None;
            }

            /// Local owner/admin is proven by the configured MELRONOR_AUTH_TOKEN.
            internal bool verifiedOwnerOf(FSharpOption<JsonObject> _payloadOpt)
            {
                // The variable is read on every call. When it is unset or blank, no caller is
                // treated as owner.
                string configured = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN");
                if (string.IsNullOrWhiteSpace(configured))
                {
                    return false;
                }
                FSharpOption<string> token = currentHttpAuthToken();
                if (token == null)
                {
                    return false;
                }
                // Both sides are trimmed and compared as UTF-8 bytes. The lengths are checked
                // first, and FixedTimeEquals does not stop at the first differing byte.
                byte[] expected = Encoding.UTF8.GetBytes(configured.Trim());
                byte[] actual = Encoding.UTF8.GetBytes(token.Value);
                return expected.Length == actual.Length
                    && CryptographicOperations.FixedTimeEquals(
                        new ReadOnlySpan<byte>(expected),
                        new ReadOnlySpan<byte>(actual));
            }

            internal string publicBusyMessage(PublicSlotResult result)
            {
                // Only the per-peer busy case gets the one-per-caller text. Every other result
                // gets the two-executions text.
                if (result.IsSlotBusyPeer)
                {
                    return "This caller already has a public execution running (one per caller); send the request again when it has finished. This is not a source defect.";
                }
                return "Two public executions are already running; send the same request again shortly. This is not a source defect.";
            }

            internal JsonObject publicExecutionError(string code, string message, bool retryable)
            {
                // The payload always marks sourceDefect false and preserveSource true. Only code,
                // message and retryable vary, and attachCatalogMetadata adds to the object before
                // it is returned.
                JsonObject error = new JsonObject();
                error["code"] = JsonValue.Create(code);
                error["message"] = JsonValue.Create(message);
                error["sourceDefect"] = JsonValue.Create(false);
                error["preserveSource"] = JsonValue.Create(true);
                error["retryable"] = JsonValue.Create(retryable);
                attachCatalogMetadata(error);
                return error;
            }
        }
    }
}
