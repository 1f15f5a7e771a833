/*
 * Validates a parsed JSON request envelope and builds the data-projection block of a response.
 * ParseRequestBody turns the body text into a JsonObject and checks the shape of 'payload' and
 * 'arguments'. Validation then runs as a chain: ValidateTargetObject,
 * ValidateTargetProjectAndRevision, ValidateAsyncFlag, ValidateIdempotencyAndBaseRevision and
 * ValidateVerbosityFieldsAndExport. Each step returns the message of the first failed check, or
 * hands the same request and rule sets to the next step. An F# None (null in .NET) at the end of
 * the chain means the request passed. BuildDataProjection writes 'data_projection' onto an output
 * object, with duplicates and blank entries removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        internal static void BuildDataProjection(
            JsonObject output,
            FSharpList<string> omittedRefs,
            FSharpOption<string> verbOpt,
            FSharpOption<FSharpList<string>> fieldsListOpt)
        {
            var projection = new JsonObject();
            // When the caller supplies no verbosity, "standard" is written. The value is copied as
            // given, so any checking must happen before this call.
            projection["verbosity"] = JsonValue.Create(verbOpt != null ? verbOpt.Value : "standard");

            var fields = new JsonArray();
            // Ordinal comparison makes deduplication case-sensitive, so "Name" and "name" are both
            // kept.
            var seenFields = new HashSet<string>(StringComparer.Ordinal);
            var fieldsList = fieldsListOpt != null ? fieldsListOpt.Value : FSharpList<string>.Empty;
            foreach (var field in fieldsList)
            {
                var trimmed = field.Trim();
                // Entries are trimmed before the duplicate test, so "a" and " a " count as one
                // field. The first spelling wins and order is preserved. A missing list gives an
                // empty array, never an absent key.
                if (!string.IsNullOrEmpty(trimmed) && seenFields.Add(trimmed))
                {
                    fields.Add(JsonValue.Create(trimmed));
                }
            }
            projection["fields"] = fields;

            var omitted = new JsonArray();
            var seenRefs = new HashSet<string>(StringComparer.Ordinal);
            foreach (var reference in omittedRefs)
            {
                // Unlike fields, references are not trimmed: whitespace-only entries are dropped,
                // but " x" and "x" stay distinct.
                if (!string.IsNullOrWhiteSpace(reference) && seenRefs.Add(reference))
                {
                    omitted.Add(JsonValue.Create(reference));
                }
            }
            projection["omitted_resource_refs"] = omitted;

            output["data_projection"] = projection;
        }

        internal static FSharpResult<JsonObject, string> ParseRequestBody(string json)
        {
            try
            {
                // Parse throws on malformed text, and the catch below turns that into an error
                // result rather than letting it escape.
                var node = JsonNode.Parse(json, new JsonNodeOptions?(), default(JsonDocumentOptions));
                // The literal JSON text "null" parses to a null node, so it is rejected here along
                // with arrays and scalars.
                if (node == null || !(node is JsonObject))
                {
                    return FSharpResult<JsonObject, string>.NewError("Request body must be a JSON object.");
                }

                var obj = node.AsObject();

                // An explicit "payload": null passes. Only a present, non-null, non-object value
                // is an error.
                if (obj.ContainsKey("payload") && obj["payload"] != null && !(obj["payload"] is JsonObject))
                {
                    return FSharpResult<JsonObject, string>.NewError("Request 'payload' field must be a JSON object when provided.");
                }

                if (obj.ContainsKey("arguments") && obj["arguments"] != null && !(obj["arguments"] is JsonObject))
                {
                    return FSharpResult<JsonObject, string>.NewError("Request 'arguments' field must be a JSON object when provided.");
                }

                return FSharpResult<JsonObject, string>.NewOk(obj);
            }
            catch (Exception ex)
            {
                return FSharpResult<JsonObject, string>.NewError($"Invalid JSON request body: {ex.Message}");
            }
        }

        internal static FSharpOption<string> ReadStringValue(JsonNode node)
        {
            // Only JSON strings yield Some. Numbers, booleans, objects and a null node all yield
            // None, so 5 is never coerced to "5". Callers treat None as both absent and
            // wrong-typed.
            if (node is JsonValue v && v.GetValueKind() == JsonValueKind.String)
            {
                if (v.TryGetValue<string>(out var s))
                {
                    return FSharpOption<string>.Some(s);
                }
                return null;
            }
            return null;
        }

        internal static FSharpOption<string> ValidateVerbosityFieldsAndExport(
            JsonObject reqNode,
            Regex fieldPathRx,
            string opStr)
        {
            // verbosity check
            if (reqNode.ContainsKey("verbosity"))
            {
                var s = ReadStringValue(reqNode["verbosity"]);
                bool validVerbosity =
                    s != null
                    && (string.Equals(s.Value, "summary", StringComparison.Ordinal)
                        || string.Equals(s.Value, "standard", StringComparison.Ordinal)
                        || string.Equals(s.Value, "diagnostic", StringComparison.Ordinal)
                        || string.Equals(s.Value, "full", StringComparison.Ordinal));
                if (!validVerbosity)
                {
                    return FSharpOption<string>.Some("Canonical envelope 'verbosity' must be one of: summary, standard, diagnostic, full.");
                }
            }

            // fields shape check
            if (reqNode.ContainsKey("fields"))
            {
                bool isInvalid;
                if (reqNode["fields"] is JsonArray arr)
                {
                    var seen = new HashSet<string>(StringComparer.Ordinal);
                    // Any stops at the first bad element. The seen set compares trimmed values, so
                    // ["a.b", " a.b"] fails as a duplicate even though the raw strings differ.
                    isInvalid =
                        arr.Any(node =>
                        {
                            if (node is JsonValue v && v.GetValueKind() == JsonValueKind.String)
                            {
                                if (v.TryGetValue<string>(out var s))
                                {
                                    var t = s.Trim();
                                    return string.IsNullOrEmpty(t)
                                        || !fieldPathRx.IsMatch(t)
                                        || !seen.Add(t);
                                }
                                return true;
                            }
                            return true;
                        });
                }
                else
                {
                    isInvalid = true;
                }
                if (isInvalid)
                {
                    return FSharpOption<string>.Some("Canonical envelope 'fields' must be an array of unique dotted field identifiers.");
                }
            }

            // targets check for artifact.export
            if (string.Equals(opStr, "melronor.artifact.export", StringComparison.Ordinal))
            {
                var argsNode = reqNode["arguments"].AsObject();
                if (argsNode.ContainsKey("targets"))
                {
                    if (argsNode["targets"] is JsonArray targets
                        && targets.Count >= 1
                        && targets.All(n => HasNonEmptyValue.Instance.Invoke(n)))
                    {
                        return null;
                    }
                    return FSharpOption<string>.Some("melronor.artifact.export 'arguments.targets' must be a non-empty array of non-empty strings.");
                }
                return null;
            }
            return null;
        }

        internal static FSharpOption<string> ValidateIdempotencyAndBaseRevision(
            JsonObject reqNode,
            FSharpSet<string> canonicalExpectedBaseRevOps,
            Regex revRefRx,
            Regex fieldPathRx,
            string opStr)
        {
            // idempotency_key format check
            if (reqNode.ContainsKey("idempotency_key"))
            {
                var k = ReadStringValue(reqNode["idempotency_key"]);
                // A present key with an explicit null reads as None and is rejected here, as is
                // any non-string value or a string that IsValidToken refuses.
                if (k == null || !IsValidToken(k.Value))
                {
                    return FSharpOption<string>.Some("Canonical envelope 'idempotency_key' must be a non-empty printable ASCII string (1..128 chars).");
                }
            }

            // expected_base_revision presence + format
            if (canonicalExpectedBaseRevOps.Contains(opStr))
            {
                if (!reqNode.ContainsKey("expected_base_revision")
                    || reqNode["expected_base_revision"] == null)
                {
                    return FSharpOption<string>.Some($"Canonical envelope for operation '{opStr}' requires 'expected_base_revision'.");
                }
            }

            // expected_base_revision format check (applies to all ops)
            if (reqNode.ContainsKey("expected_base_revision"))
            {
                var r = ReadStringValue(reqNode["expected_base_revision"]);
                if (r == null || !revRefRx.IsMatch(r.Value))
                {
                    return FSharpOption<string>.Some("Canonical envelope 'expected_base_revision' must match sha256:<hex64> or rev-<id>.");
                }
            }

            return ValidateVerbosityFieldsAndExport(reqNode, fieldPathRx, opStr);
        }

        internal static FSharpOption<string> ValidateAsyncFlag(
            JsonObject reqNode,
            bool asyncRequested,
            FSharpSet<string> canonicalIdempOps,
            FSharpSet<string> canonicalExpectedBaseRevOps,
            FSharpSet<string> canonicalAsyncOps,
            Regex revRefRx,
            Regex fieldPathRx,
            string opStr)
        {
            // async type check
            if (reqNode.ContainsKey("async"))
            {
                var n = reqNode["async"];
                // The null test must come first, because GetValueKind is called on the node.
                // Strings such as "true" and numbers such as 1 are rejected.
                if (n == null
                    || (n.GetValueKind() != JsonValueKind.True && n.GetValueKind() != JsonValueKind.False))
                {
                    return FSharpOption<string>.Some("Canonical envelope 'async' must have strict JSON type 'boolean' (true or false).");
                }
            }

            // async op-kind check
            if (asyncRequested && !canonicalAsyncOps.Contains(opStr))
            {
                return FSharpOption<string>.Some($"Operation '{opStr}' does not support async=true.");
            }

            // idempotency_key presence
            if (canonicalIdempOps.Contains(opStr))
            {
                // This only checks presence. The format of the key is checked in the next step, so
                // an idempotent operation fails here first when the key is missing.
                if (!reqNode.ContainsKey("idempotency_key")
                    || reqNode["idempotency_key"] == null)
                {
                    return FSharpOption<string>.Some($"Canonical envelope for operation '{opStr}' requires 'idempotency_key'.");
                }
            }

            return ValidateIdempotencyAndBaseRevision(reqNode, canonicalExpectedBaseRevOps, revRefRx, fieldPathRx, opStr);
        }

        internal static FSharpOption<string> ValidateTargetProjectAndRevision(
            JsonObject reqNode,
            bool asyncRequested,
            FSharpSet<string> canonicalIdempOps,
            FSharpSet<string> canonicalExpectedBaseRevOps,
            FSharpSet<string> canonicalAsyncOps,
            Regex revRefRx,
            Regex fieldPathRx,
            string opStr,
            FSharpOption<string> scopeValOpt,
            FSharpOption<string> projIdOpt,
            FSharpOption<string> modRevOpt,
            bool needsProjectId)
        {
            // A model revision passes if it matches revRefRx or is exactly one of the three
            // aliases, for example "latest". "LATEST" fails.
            if (modRevOpt != null)
            {
                var m = modRevOpt.Value;
                if (!revRefRx.IsMatch(m)
                    && !string.Equals(m, "latest", StringComparison.Ordinal)
                    && !string.Equals(m, "latest_head", StringComparison.Ordinal)
                    && !string.Equals(m, "stage_head", StringComparison.Ordinal))
                {
                    return FSharpOption<string>.Some($"target.model_revision '{m}' is not a valid revisionRef or mutable alias.");
                }
            }

            // Example: scope "project" with no project_id fails here. Scope "global" with no
            // project_id passes this check and then depends on needsProjectId.
            if (projIdOpt == null
                && !(scopeValOpt != null && string.Equals(scopeValOpt.Value, "global", StringComparison.Ordinal)))
            {
                return FSharpOption<string>.Some("target requires either 'project_id' or scope='global'.");
            }

            // Example: scope "global" without project_id succeeds for melronor.catalog.list, where
            // needsProjectId is false. For any other operation it fails here.
            if (needsProjectId && projIdOpt == null)
            {
                return FSharpOption<string>.Some($"Operation '{opStr}' requires target.project_id.");
            }

            return ValidateAsyncFlag(reqNode, asyncRequested, canonicalIdempOps, canonicalExpectedBaseRevOps, canonicalAsyncOps, revRefRx, fieldPathRx, opStr);
        }

        internal static FSharpOption<string> ValidateTargetObject(
            JsonObject reqNode,
            bool asyncRequested,
            FSharpSet<string> canonicalIdempOps,
            FSharpSet<string> canonicalExpectedBaseRevOps,
            FSharpSet<string> canonicalAsyncOps,
            Regex revRefRx,
            Regex fieldPathRx,
            string opStr,
            JsonObject tObj,
            FSharpOption<string> badTVal)
        {
            // badTVal is worked out by the caller and names the offending target member. It is
            // reported before any other target check.
            if (badTVal != null)
            {
                return FSharpOption<string>.Some($"target.{badTVal.Value} must be a non-empty string.");
            }

            // A non-string scope, project_id or model_revision reads as None, so at this stage it
            // is treated as if it were absent.
            var scopeValOpt = tObj.ContainsKey("scope") ? ReadStringValue(tObj["scope"]) : null;
            var projIdOpt = tObj.ContainsKey("project_id") ? ReadStringValue(tObj["project_id"]) : null;
            var modRevOpt = tObj.ContainsKey("model_revision") ? ReadStringValue(tObj["model_revision"]) : null;
            // Only the capabilities and catalog listing operations may omit project_id. Every
            // other operation name, including unknown ones, requires it.
            bool needsProjectId =
                !string.Equals(opStr, "melronor.capabilities.get", StringComparison.Ordinal)
                && !string.Equals(opStr, "melronor.catalog.list", StringComparison.Ordinal);

            // Scope is checked before project and revision rules, so a bad scope such as "org" is
            // reported even when project_id is also missing.
            if (scopeValOpt != null
                && !string.Equals(scopeValOpt.Value, "global", StringComparison.Ordinal)
                && !string.Equals(scopeValOpt.Value, "project", StringComparison.Ordinal))
            {
                return FSharpOption<string>.Some($"target.scope must be 'global' or 'project' (got '{scopeValOpt.Value}').");
            }

            return ValidateTargetProjectAndRevision(
                reqNode, asyncRequested,
                canonicalIdempOps, canonicalExpectedBaseRevOps, canonicalAsyncOps,
                revRefRx, fieldPathRx, opStr,
                scopeValOpt, projIdOpt, modRevOpt, needsProjectId);
        }
    }
}
