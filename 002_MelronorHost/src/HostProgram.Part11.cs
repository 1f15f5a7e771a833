/*
 * Sorts a parsed JSON request into envelope mode or plain payload mode, validates it, and either
 * builds a REJECTED response or returns the resolved call parameters. ResolveEnvelope first reads
 * operation, request_id, kind, contract_version, target and async, and runs either full envelope
 * validation or kind/version validation. If that passes, it gathers the tool arguments, auth token
 * and view options, and in envelope mode also checks field paths and the canonical target. The
 * first choice case carries a finished response plus whether it is envelope-shaped. The second
 * carries the resolved values for the call.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// Reads parsedReqRes.ResultValue without checking the tag, so callers must pass an Ok
        /// parse result.
        /// </summary>
        internal static FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>> ResolveEnvelope(HostStateModule.HostState state, FSharpSet<string> canonicalDiagCategories, FSharpFunc<JsonNode, FSharpFunc<FSharpList<string>, bool>> hasJsonDotPath, FSharpSet<string> canonicalSummaryHeavyKeys, string ch, HttpContext ctx, FSharpResult<JsonObject, string> parsedReqRes, Unit unitVar)
        {
            JsonObject a = parsedReqRes.ResultValue;
            bool hasPayload = a.ContainsKey("payload");
            // Any one of these four keys makes the body look like an envelope, but payloadOnly
            // below can override that.
            bool hasEnvelopeKeys = a.ContainsKey("kind") || a.ContainsKey("contract_version") || a.ContainsKey("target") || a.ContainsKey("arguments");
            bool payloadOnly = hasPayload && !a.ContainsKey("contract_version") && !a.ContainsKey("target") && !a.ContainsKey("arguments");
            // Envelope mode needs an envelope key and must not be payload-only. For example,
            // {"payload":{},"kind":"x"} is payload-only because kind alone does not count there,
            // so flag is false. {"kind":"x"} with no payload gives flag true.
            bool flag = !payloadOnly && hasEnvelopeKeys;

            FSharpOption<string> operationOption = null;
            if (a.ContainsKey("operation") && a["operation"] != null)
            {
                operationOption = ReadStringValue(a["operation"]);
            }
            // Defaults to "melronor.ping" when operation is missing, null, or yields no string.
            string operation = operationOption != null ? operationOption.Value : "melronor.ping";

            FSharpOption<FSharpResult<string, string>> requestIdResult = null;
            if (a.ContainsKey("request_id"))
            {
                // Numbers, booleans, objects and JSON null all fall to the error branch; only a
                // JSON string becomes Ok.
                JsonValue requestIdValue = a["request_id"] as JsonValue;
                string s;
                if (requestIdValue != null && requestIdValue.GetValueKind() == JsonValueKind.String && requestIdValue.TryGetValue<string>(out s))
                {
                    requestIdResult = FSharpOption<FSharpResult<string, string>>.Some(FSharpResult<string, string>.NewOk(s));
                }
                else
                {
                    requestIdResult = FSharpOption<FSharpResult<string, string>>.Some(FSharpResult<string, string>.NewError("Envelope request_id must be a non-empty printable ASCII string (1..128 chars, 0x21..0x7E)."));
                }
            }

            // A mutable cell, so ValidateRequestEnvelope can read the request_id problem found
            // here and receive it by reference.
            FSharpRef<FSharpOption<string>> reasonRef = new FSharpRef<FSharpOption<string>>(null);
            string requestId;
            // Whenever request_id is absent or rejected, "req-http" is used instead, so even
            // rejection responses always carry some request_id.
            if (requestIdResult == null)
            {
                reasonRef.contents = null;
                requestId = "req-http";
            }
            else
            {
                FSharpResult<string, string> requestIdParsed = requestIdResult.Value;
                // Tag 0 is the Ok case; any other tag is the Error built above.
                if (requestIdParsed.Tag != 0)
                {
                    reasonRef.contents = FSharpOption<string>.Some(requestIdParsed.ErrorValue);
                    requestId = "req-http";
                }
                else if (IsValidToken(requestIdParsed.ResultValue))
                {
                    reasonRef.contents = null;
                    requestId = requestIdParsed.ResultValue;
                }
                else
                {
                    reasonRef.contents = FSharpOption<string>.Some("Envelope request_id must be printable ASCII without whitespace (1..128 chars, ^[!-~]{1,128}$).");
                    requestId = "req-http";
                }
            }

            FSharpOption<string> kindOption = null;
            if (a.ContainsKey("kind") && a["kind"] != null)
            {
                FSharpOption<string> rawKind = ReadStringValue(a["kind"]);
                if (rawKind != null)
                {
                    // kind and contract_version are trimmed before validation, so surrounding
                    // whitespace is not treated as an error.
                    kindOption = FSharpOption<string>.Some(rawKind.Value.Trim());
                }
            }

            FSharpOption<string> contractVersionOption = null;
            if (a.ContainsKey("contract_version") && a["contract_version"] != null)
            {
                FSharpOption<string> rawVersion = ReadStringValue(a["contract_version"]);
                if (rawVersion != null)
                {
                    contractVersionOption = FSharpOption<string>.Some(rawVersion.Value.Trim());
                }
            }

            FSharpOption<JsonObject> targetOption = null;
            if (a.ContainsKey("target") && a["target"] != null && a["target"] is JsonObject)
            {
                // Deep-cloned so the target kept and returned here is detached from the request
                // tree.
                targetOption = FSharpOption<JsonObject>.Some(a["target"].AsObject().DeepClone().AsObject());
            }

            // Only a JSON literal true turns async on; the string "true" or the number 1 leave it
            // false.
            bool asyncEnvelope = a.ContainsKey("async") && a["async"] != null && a["async"].GetValueKind() == JsonValueKind.True;

            FSharpOption<string> contractTaskEarlyOption;
            // Envelope mode runs full validation. In plain mode a request_id problem wins over
            // kind/version checks, and those checks run only when request_id was fine.
            if (flag)
            {
                contractTaskEarlyOption = ValidateRequestEnvelope(a, operationOption, asyncEnvelope, reasonRef, null);
            }
            else if (reasonRef.contents != null)
            {
                contractTaskEarlyOption = FSharpOption<string>.Some(reasonRef.contents.Value);
            }
            else
            {
                contractTaskEarlyOption = ValidateKindAndVersion(kindOption, contractVersionOption, null);
            }

            if (contractTaskEarlyOption != null)
            {
                JsonObject rejected = new JsonObject();
                rejected["protocol"] = JsonValue.Create("urn:melronor:mcp:host:1.0");
                rejected["kind"] = JsonValue.Create("response");
                rejected["request_id"] = JsonValue.Create(requestId);
                rejected["operation"] = JsonValue.Create(operation);
                rejected["status"] = JsonValue.Create("REJECTED");
                rejected["channel"] = JsonValue.Create(ch);
                JsonObject envelopeError = new JsonObject();
                envelopeError["code"] = JsonValue.Create("HOST-E422_INVALID_ENVELOPE");
                envelopeError["message"] = JsonValue.Create(contractTaskEarlyOption.Value);
                rejected["error"] = envelopeError;
                JsonObject sync;
                // Only envelope-mode rejections go through ToHostEnvelope. The flag returned alongside tells
                // the caller which form it got.
                if (flag)
                {
                    sync = ToHostEnvelope(state, canonicalDiagCategories, hasJsonDotPath, canonicalSummaryHeavyKeys, operation, requestId, targetOption, asyncEnvelope, rejected, null);
                }
                else
                {
                    sync = rejected;
                }
                return FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>>.NewChoice1Of2(new Tuple<JsonObject, bool>(sync, flag));
            }

            FSharpOption<FSharpSet<string>> allowedKeys = null;
            // An operation with no tool spec leaves allowedKeys as None rather than an empty set.
            FSharpOption<HostMcpSpecs.ToolSpec> toolSpecOption = MapModule.TryFind<string, HostMcpSpecs.ToolSpec>(operation, HostMcpSpecs.toolSpecMap);
            if (toolSpecOption != null)
            {
                HostMcpSpecs.ToolSpec toolSpec = toolSpecOption.Value;
                // Each allowed-argument triple is reduced to one key string by
                // AllowedKeyFormatter.
                FSharpList<string> allowedKeyList = ListModule.Map<Tuple<string, string, string>, string>(HostProgram.AllowedKeyFormatter.Instance, toolSpec.AllowedArgsValue);
                allowedKeys = FSharpOption<FSharpSet<string>>.Some(new FSharpSet<string>(allowedKeyList));
            }

            bool hasPayloadObject = a.ContainsKey("payload") && a["payload"] != null && a["payload"] is JsonObject;
            bool hasArgumentsObject = a.ContainsKey("arguments") && a["arguments"] != null && a["arguments"] is JsonObject;

            JsonObject nestedArgsForMcp;
            // When both payload and arguments are objects, payload wins and arguments is ignored.
            // Either is cloned so later additions do not touch the request.
            if (hasPayloadObject)
            {
                nestedArgsForMcp = a["payload"].AsObject().DeepClone().AsObject();
            }
            else if (hasArgumentsObject)
            {
                nestedArgsForMcp = a["arguments"].AsObject().DeepClone().AsObject();
            }
            else
            {
                nestedArgsForMcp = new JsonObject();
            }

            FSharpOption<string> verbosityOption = null;
            // verbosity and fields are read only in envelope mode; plain requests never produce
            // view options.
            if (flag && a.ContainsKey("verbosity") && a["verbosity"] != null)
            {
                FSharpOption<string> rawVerbosity = ReadStringValue(a["verbosity"]);
                if (rawVerbosity != null)
                {
                    // Normalised by trimming and lower-casing, so " Full " and "full" give the
                    // same value.
                    verbosityOption = FSharpOption<string>.Some(rawVerbosity.Value.Trim().ToLowerInvariant());
                }
            }

            FSharpOption<FSharpList<string>> fieldsOption = null;
            if (flag && a.ContainsKey("fields") && a["fields"] != null)
            {
                JsonArray fieldsArray = a["fields"] as JsonArray;
                // A non-array fields value is ignored rather than rejected, leaving fieldsOption
                // as None.
                if (fieldsArray != null)
                {
                    fieldsOption = FSharpOption<FSharpList<string>>.Some(SeqModule.ToList<string>(SeqModule.Choose<JsonNode, string>(HostProgram.FieldPathSelector.Instance, fieldsArray)));
                }
            }

            // Which copy helper gets the argument object depends on the mode. Envelope mode also
            // passes target, async, allowed keys and verbosity.
            if (flag)
            {
                CopyForwardedFields(a, targetOption, asyncEnvelope, allowedKeys, nestedArgsForMcp, verbosityOption, null);
            }
            else
            {
                CopyIdempotencyFields(a, allowedKeys, nestedArgsForMcp, null);
            }

            FSharpOption<string> headerToken = HostSils.ReadBearerToken(ctx);
            FSharpOption<string> authToken;
            // A bearer token from the HTTP headers takes precedence over an auth object in the
            // body. The body is consulted only when the header yields none.
            if (headerToken != null)
            {
                authToken = FSharpOption<string>.Some(headerToken.Value);
            }
            else if (a.ContainsKey("auth") && a["auth"] != null && a["auth"] is JsonObject)
            {
                authToken = ResolveAuthToken(a, null);
            }
            else
            {
                authToken = null;
            }

            FSharpOption<JsonObject> payloadGuard;
            // Arguments become None only when neither payload nor arguments was an object and the
            // argument object is still empty after the copy step. A supplied empty payload object
            // still gives Some({}).
            if (nestedArgsForMcp.Count == 0 && !hasPayloadObject && !hasArgumentsObject)
            {
                payloadGuard = null;
            }
            else
            {
                payloadGuard = FSharpOption<JsonObject>.Some(nestedArgsForMcp);
            }

            FSharpOption<string> unknownField = null;
            // Field paths are checked per operation only when the tool spec does not list "fields"
            // itself and the list is non-empty.
            if (flag && !IsFieldAllowed(allowedKeys, "fields") && fieldsOption != null && !fieldsOption.Value.IsEmpty)
            {
                unknownField = FindAllowedField(operation, fieldsOption.Value, null);
            }

            FSharpOption<Tuple<string, string>> schemaTripleEarlyErr;
            if (!flag)
            {
                // Plain mode skips both the field check and canonical target validation.
                schemaTripleEarlyErr = null;
            }
            else if (unknownField != null)
            {
                schemaTripleEarlyErr = FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>("HOST-E422_INVALID_ARGUMENT", $"Unsupported or unknown dot-path '{unknownField.Value}' in 'fields' for '{operation}'."));
            }
            else
            {
                FSharpOption<string> projectId = null;
                FSharpOption<string> modelRevision = null;
                // project_id and model_revision are read only from an object target. Otherwise
                // both stay None for ValidateCanonicalTarget.
                if (targetOption != null)
                {
                    JsonObject target = targetOption.Value;
                    if (target.ContainsKey("project_id"))
                    {
                        projectId = ReadStringValue(target["project_id"]);
                    }
                    if (target.ContainsKey("model_revision"))
                    {
                        modelRevision = ReadStringValue(target["model_revision"]);
                    }
                }
                schemaTripleEarlyErr = state.ValidateCanonicalTarget(projectId, modelRevision, payloadGuard);
            }

            // These errors carry their own code (for example HOST-E422_INVALID_ARGUMENT) instead
            // of the envelope code used earlier.
            if (schemaTripleEarlyErr != null)
            {
                JsonObject errTail = new JsonObject();
                errTail["protocol"] = JsonValue.Create("urn:melronor:mcp:host:1.0");
                errTail["kind"] = JsonValue.Create("response");
                errTail["request_id"] = JsonValue.Create(requestId);
                errTail["operation"] = JsonValue.Create(operation);
                errTail["status"] = JsonValue.Create("REJECTED");
                errTail["channel"] = JsonValue.Create(ch);
                JsonObject schemaErrObj = new JsonObject();
                schemaErrObj["code"] = JsonValue.Create(schemaTripleEarlyErr.Value.Item1);
                schemaErrObj["message"] = JsonValue.Create(schemaTripleEarlyErr.Value.Item2);
                errTail["error"] = schemaErrObj;
                // This path is reached only in envelope mode, so the response is always wrapped by
                // ToHostEnvelope and the flag is always true.
                return FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>>.NewChoice1Of2(new Tuple<JsonObject, bool>(ToHostEnvelope(state, canonicalDiagCategories, hasJsonDotPath, canonicalSummaryHeavyKeys, operation, requestId, targetOption, asyncEnvelope, errTail, null), true));
            }

            FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>> viewOptions;
            if (flag)
            {
                bool hasFieldsKey = IsFieldAllowed(allowedKeys, "fields");
                // The verbosity setting counts as allowed when the spec lists either "verbosity"
                // or "view".
                bool hasVerbosityKey = IsFieldAllowed(allowedKeys, "verbosity") || IsFieldAllowed(allowedKeys, "view");
                viewOptions = FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>.Some(new Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>(verbosityOption, fieldsOption, hasFieldsKey, hasVerbosityKey));
            }
            else
            {
                viewOptions = null;
            }

            // kind is used only for validation and is not part of the result. The last tuple pairs
            // the auth token with the view options, which are None in plain mode.
            return FSharpChoice<Tuple<JsonObject, bool>, Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>>.NewChoice2Of2(new Tuple<string, FSharpOption<JsonObject>, string, FSharpOption<string>, FSharpOption<JsonObject>, bool, bool, Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>>(operation, payloadGuard, requestId, contractVersionOption, targetOption, flag, asyncEnvelope, new Tuple<FSharpOption<string>, FSharpOption<Tuple<FSharpOption<string>, FSharpOption<FSharpList<string>>, bool, bool>>>(authToken, viewOptions)));
        }
    }
}
