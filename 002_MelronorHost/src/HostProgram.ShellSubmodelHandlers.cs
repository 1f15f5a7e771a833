/*
 * Serves the HTTP handlers for reading and deleting AAS submodels and shells, and for deleting a
 * shell's submodel reference, writing every answer through WriteJsonResponse. The read handlers
 * share one path: GetDecodedRouteId decodes the route id, ParseQueryOptions parses the query,
 * state.aasRepo returns the submodel with its ETag, CheckAccessPolicy may deny it, and
 * RedactSubmodelForHttp redacts it before level, extent or a modifier shapes the output. Each
 * failure becomes a BuildErrorResponse body, with a status taken from the failing step or fixed at
 * 400 or 404. Shell and submodel deletes pass the If-Match header to the repository, and all three
 * delete handlers answer 204 with a build-commit header when the repository reports a removal. The
 * two factory methods bundle the shared settings into handler objects for the collection routes.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProgram
{
    /// <summary>
    /// Answers a submodel lookup that has already found a tagged hit: check access, then set the
    /// ETag and write either a level/extent-shaped view or a re-read copy. The caller must pass
    /// matchValue as Some; unitVar is not read.
    /// </summary>
    internal static Task RespondSubmodelWithEtag(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, HttpContext ctx, string submodelId, string levelVal, string extentVal, FSharpOption<Tuple<JsonObject, string>> matchValue, Unit unitVar)
    {
        // An F# None option is null, so a None here would make the .Value reads below throw.
        // GetSubmodelWithExtent calls this method only after its null check.
        var tagged = matchValue;
        var jo = tagged.Value.Item1;
        var curEtag = tagged.Value.Item2;
        // A null result means access is allowed. A non-null result carries the denial as (status
        // code, slug, message).
        var onMatch = CheckAccessPolicy(jo, ctx);
        if (onMatch is not null)
        {
            // The tuple order is code, slug, message. The locals are read out of order, but each
            // one takes its matching item.
            var code = onMatch.Value.Item1;
            var msg = onMatch.Value.Item3;
            var slug = onMatch.Value.Item2;
            var err = BuildErrorResponse(slug, msg);
            return WriteJsonResponse(defaultChannel, state, code, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        else
        {
            // The header is set before the body is chosen, so both 200 branches below carry the
            // current ETag.
            ctx.Response.Headers["ETag"] = curEtag;
            // The submodel is shaped only when the id must be matched strictly or the query names
            // level or extent. Otherwise the code takes the re-read path further down.
            if ((IsStrictIdRequest(ctx) || ctx.Request.Query.ContainsKey("level")) || ctx.Request.Query.ContainsKey("extent"))
            {
                // Redaction runs before ApplyLevelAndExtent, so level and extent trim a tree that
                // has already been redacted.
                var node = ApplyLevelAndExtent(levelVal, extentVal, RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, jo));
                return WriteJsonResponse(defaultChannel, state, 200, node.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            else
            {
                // This looks up the undecoded route id through state.TryGetSubmodelByIdJson
                // instead of reusing jo. The copy is redacted but not shaped, and
                // CheckAccessPolicy is not run on it again.
                var fallback = state.TryGetSubmodelByIdJson(submodelId);
                if (fallback is not null)
                {
                    var submodel = fallback.Value;
                    return WriteJsonResponse(defaultChannel, state, 200, RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, submodel).ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                else
                {
                    // The F# format fills %s with the route id. For example, id "sm-1" gives "AAS
                    // Submodel 'sm-1' not found."
                    var msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("AAS Submodel '%s' not found.")).Invoke(submodelId);
                    var err = BuildErrorResponse("AAS-E404_SUBMODEL_NOT_FOUND", msg);
                    return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
            }
        }
    }

    /// <summary>
    /// Handles a submodel GET that honours level and extent. If the ETag-tagged repository lookup
    /// misses, it falls back to a plain JSON lookup by the route id.
    /// </summary>
    internal static Task GetSubmodelWithExtent(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, HttpContext ctx)
    {
        // A route id that fails to decode is a client error, so the slug and message from the
        // Result go out with a fixed 400.
        var idResult = GetDecodedRouteId(state, "submodelId", ctx);
        if (idResult.IsError)
        {
            var e2 = idResult.ErrorValue;
            var msg = e2.Item2;
            var slug = e2.Item1;
            var err = BuildErrorResponse(slug, msg);
            return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        else
        {
            var submodelId = idResult.ResultValue;
            // Both flags are true here, the same values GetSubmodelFromResolvedId passes. A
            // malformed query also ends in 400.
            var optionsResult = ParseQueryOptions(state, ctx, true, true);
            if (optionsResult.IsError)
            {
                var e2 = optionsResult.ErrorValue;
                var msg = e2.Item2;
                var slug = e2.Item1;
                var err = BuildErrorResponse(slug, msg);
                return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            else
            {
                // Only the third and fourth items of the parsed options, level and extent, are
                // used by this handler.
                var levelVal = optionsResult.ResultValue.Item3;
                var extentVal = optionsResult.ResultValue.Item4;
                // The route id is decoded a second time with decodeIdtaIdentifier for the
                // repository key. The fallback lookup and the 404 message still use submodelId as
                // it came from the route.
                var decodedId = state.decodeIdtaIdentifier(submodelId);
                var tagged = state.aasRepo.TryGetSubmodelIdtaWithEtag(decodedId, true);
                if (tagged is not null)
                {
                    // tagged has just been checked for null, which meets RespondSubmodelWithEtag's
                    // precondition. unitVar is passed as null because that method never reads it.
                    return RespondSubmodelWithEtag(defaultChannel, state, sensitiveAasSourceKeysLower, ctx, submodelId, levelVal, extentVal, tagged, null);
                }
                else
                {
                    // The fallback answer sets no ETag header and ignores level and extent. It is
                    // still checked against the access policy and redacted before it is written.
                    var fallback = state.TryGetSubmodelByIdJson(submodelId);
                    if (fallback is not null)
                    {
                        var v2 = fallback.Value;
                        // A denial keeps the status code chosen by CheckAccessPolicy and builds
                        // the error body from its slug (Item2) and message (Item3).
                        var denial = CheckAccessPolicy(v2, ctx);
                        if (denial is not null)
                        {
                            var err = BuildErrorResponse(denial.Value.Item2, denial.Value.Item3);
                            return WriteJsonResponse(defaultChannel, state, denial.Value.Item1, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                        }
                        return WriteJsonResponse(defaultChannel, state, 200, RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, v2).ToJsonString(HostSerializers.jsonOptions), ctx);
                    }
                    else
                    {
                        // The 404 is reached only when both the tagged lookup and the fallback
                        // lookup find nothing.
                        var msg3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("AAS Submodel '%s' not found.")).Invoke(submodelId);
                        var err3 = BuildErrorResponse("AAS-E404_SUBMODEL_NOT_FOUND", msg3);
                        return WriteJsonResponse(defaultChannel, state, 404, err3.ToJsonString(HostSerializers.jsonOptions), ctx);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Serves a submodel whose route id is already known to have decoded. It always applies level
    /// and extent and has no fallback lookup.
    /// </summary>
    internal static Task GetSubmodelFromResolvedId(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, HttpContext ctx, FSharpResult<string, Tuple<string, string>> matchValue, Unit unitVar)
    {
        // The caller must pass an Ok result. ResultValue holds the decoded route id, which is
        // decoded again for the repository key below.
        var submodelId = matchValue.ResultValue;
        var optionsResult = ParseQueryOptions(state, ctx, true, true);
        if (optionsResult.IsError)
        {
            var e2 = optionsResult.ErrorValue;
            var msg = e2.Item2;
            var slug = e2.Item1;
            var err = BuildErrorResponse(slug, msg);
            return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        else
        {
            var levelVal = optionsResult.ResultValue.Item3;
            var extentVal = optionsResult.ResultValue.Item4;
            var decodedId = state.decodeIdtaIdentifier(submodelId);
            // The second argument is true in every repository call in this file, and the same
            // lookup feeds the other read handlers.
            var tagged = state.aasRepo.TryGetSubmodelIdtaWithEtag(decodedId, true);
            if (tagged is not null)
            {
                var submodel = tagged.Value.Item1;
                var curEtag = tagged.Value.Item2;
                var denial = CheckAccessPolicy(submodel, ctx);
                if (denial is not null)
                {
                    var code = denial.Value.Item1;
                    var slug2 = denial.Value.Item2;
                    var msg2 = denial.Value.Item3;
                    var err = BuildErrorResponse(slug2, msg2);
                    return WriteJsonResponse(defaultChannel, state, code, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
                else
                {
                    // The ETag is set only after access is granted. Denied requests therefore get
                    // an error body with no ETag header.
                    ctx.Response.Headers["ETag"] = curEtag;
                    // The submodel is redacted first and then trimmed by level and extent, the
                    // same order RespondSubmodelWithEtag uses.
                    var node = ApplyLevelAndExtent(levelVal, extentVal, RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, submodel));
                    return WriteJsonResponse(defaultChannel, state, 200, node.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
            }
            else
            {
                // A miss in the tagged repository lookup is final here and gives a 404 naming the
                // route id.
                var msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("AAS Submodel '%s' not found.")).Invoke(submodelId);
                var err = BuildErrorResponse("AAS-E404_SUBMODEL_NOT_FOUND", msg);
                return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }
    }

    /// <summary>
    /// Returns 400 for an undecodable submodel route id. Otherwise it passes the whole Ok result to
    /// GetSubmodelFromResolvedId, which unwraps it.
    /// </summary>
    internal static Task GetSubmodelById(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, HttpContext ctx)
    {
        var idResult = GetDecodedRouteId(state, "submodelId", ctx);
        if (idResult.IsError)
        {
            var e2 = idResult.ErrorValue;
            var msg = e2.Item2;
            var slug = e2.Item1;
            var err = BuildErrorResponse(slug, msg);
            return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        else
        {
            return GetSubmodelFromResolvedId(defaultChannel, state, sensitiveAasSourceKeysLower, ctx, idResult, null);
        }
    }

    /// <summary>
    /// Serves the modifier routes. "$metadata" and "$reference" derive compact JSON from the
    /// redacted submodel, "$path" lists element paths, and any other modifier, "$value" included,
    /// returns the value-only JSON from the repository.
    /// </summary>
    internal static Task GetSubmodelByModifier(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp, string modifier, HttpContext ctx)
    {
        // These two flags go to ParseQueryOptions. "$value" gives (true, true), "$path" gives
        // (true, false), and every other modifier gives (false, false).
        var wantsModel = string.Equals(modifier, "$value") || string.Equals(modifier, "$path");
        var omitCiModelingTemplates = string.Equals(modifier, "$value");
        var idResult = GetDecodedRouteId(state, "submodelId", ctx);
        if (idResult.IsError)
        {
            var e2 = idResult.ErrorValue;
            var msg = e2.Item2;
            var slug = e2.Item1;
            var err = BuildErrorResponse(slug, msg);
            return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        else
        {
            var submodelId = idResult.ResultValue;
            // Query options are parsed before the lookup, so a bad query gives 400 even for a
            // submodel that does not exist.
            var optionsResult = ParseQueryOptions(state, ctx, wantsModel, omitCiModelingTemplates);
            if (optionsResult.IsError)
            {
                var e2 = optionsResult.ErrorValue;
                var msg = e2.Item2;
                var slug = e2.Item1;
                var err = BuildErrorResponse(slug, msg);
                return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            else
            {
                // Only the level option is read. The "$path" branch uses it to limit path
                // collection, and the other modifiers ignore it.
                var levelVal = optionsResult.ResultValue.Item3;
                var decodedId = state.decodeIdtaIdentifier(submodelId);
                // A hit gives the submodel object and its ETag. A miss skips every modifier and
                // answers 404.
                var tagged = state.aasRepo.TryGetSubmodelIdtaWithEtag(decodedId, true);
                if (tagged is not null)
                {
                    var submodel = tagged.Value.Item1;
                    var curEtag = tagged.Value.Item2;
                    var denial = CheckAccessPolicy(submodel, ctx);
                    if (denial is not null)
                    {
                        var code = denial.Value.Item1;
                        var slug2 = denial.Value.Item2;
                        var msg2 = denial.Value.Item3;
                        var err = BuildErrorResponse(slug2, msg2);
                        return WriteJsonResponse(defaultChannel, state, code, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                    }
                    else
                    {
                        // The ETag is set once, before the modifier branch, so each successful
                        // modifier response carries it.
                        ctx.Response.Headers["ETag"] = curEtag;
                        // The full submodel is redacted before any modifier reads it, so metadata,
                        // reference and paths all come from the redacted tree.
                        var full = RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, submodel);
                        if (string.Equals(modifier, "$metadata"))
                        {
                            var meta = BuildSubmodelMetadata(full);
                            return WriteJsonResponse(defaultChannel, state, 200, meta.ToJsonString(HostSerializers.jsonOptions), ctx);
                        }
                        else if (string.Equals(modifier, "$reference"))
                        {
                            // The reference is built from the "id" field of the redacted submodel,
                            // not from the route id.
                            var sid = GetStringValue(full, "id");
                            var reference = BuildModelReference("Submodel", sid);
                            return WriteJsonResponse(defaultChannel, state, 200, reference.ToJsonString(HostSerializers.jsonOptions), ctx);
                        }
                        else if (string.Equals(modifier, "$path"))
                        {
                            JsonArray effective;
                            // A missing or non-array "submodelElements" is replaced by an empty
                            // array, so CollectElementPaths always gets a JsonArray.
                            var elementsNode = full.ContainsKey("submodelElements") ? full["submodelElements"] : null;
                            if (elementsNode is JsonArray)
                            {
                                effective = full["submodelElements"].AsArray();
                            }
                            else
                            {
                                effective = new JsonArray(default(System.Nullable<JsonNodeOptions>));
                            }
                            var arr = effective;
                            // Path collection starts from an empty prefix and uses the parsed
                            // level. The result is an F# list of strings.
                            var paths = CollectElementPaths("", levelVal, arr);
                            var outArr = new JsonArray(default(System.Nullable<JsonNodeOptions>));
                            // An F# list ends in an empty node whose TailOrNull is null. The loop
                            // therefore visits each real element once and stops on that empty
                            // node. An empty list adds nothing, and the answer is [].
                            for (var cursor = paths; cursor.TailOrNull is not null; cursor = cursor.TailOrNull)
                            {
                                var path = cursor.HeadOrDefault;
                                outArr.Add((JsonNode)JsonValue.Create(path, default(System.Nullable<JsonNodeOptions>)));
                            }
                            return WriteJsonResponse(defaultChannel, state, 200, outArr.ToJsonString(HostSerializers.jsonOptions), ctx);
                        }
                        else
                        {
                            // The value-only form is looked up with the decoded id. It is redacted
                            // through the passed-in redactAasNodeForHttp function, not
                            // RedactSubmodelForHttp.
                            var valueOnly = state.aasRepo.TryGetSubmodelValueOnlyJson(decodedId);
                            if (valueOnly is not null)
                            {
                                var visVal = valueOnly.Value;
                                // InvokeFast applies the curried F# function to the context and
                                // the node in one call.
                                var redV = FSharpFunc<HttpContext, JsonNode>.InvokeFast<JsonNode>(redactAasNodeForHttp, ctx, visVal);
                                return WriteJsonResponse(defaultChannel, state, 200, ((JsonNode)redV).ToJsonString(HostSerializers.jsonOptions), ctx);
                            }
                            else
                            {
                                // This 404 fires when the tagged submodel exists but has no
                                // value-only form. The ETag header was already set before this
                                // branch.
                                var msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("AAS Submodel '%s' not found.")).Invoke(submodelId);
                                var err = BuildErrorResponse("AAS-E404_SUBMODEL_NOT_FOUND", msg);
                                return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                            }
                        }
                    }
                }
                else
                {
                    // The tagged lookup missed, so no modifier is applied and the route id is
                    // named in the 404 message.
                    var msg3 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("AAS Submodel '%s' not found.")).Invoke(submodelId);
                    var err3 = BuildErrorResponse("AAS-E404_SUBMODEL_NOT_FOUND", msg3);
                    return WriteJsonResponse(defaultChannel, state, 404, err3.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
            }
        }
    }

    /// <summary>
    /// Bundles the shared origin and token settings with isPostCollection into a
    /// CollectionRouteHandler, returned as an F# function from context to Task.
    /// </summary>
    internal static FSharpFunc<HttpContext, Task> CreateSubmodelCollectionHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
    {
        return new CollectionRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, isPostCollection);
    }

    /// <summary>
    /// Deletes a shell by route id. Mutation authorization runs first, so an unauthorized request
    /// is rejected before its id is decoded.
    /// </summary>
    internal static Task DeleteShellById(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx)
    {
        // A non-null result is a rejection tuple of (status code, slug, message) taken from the
        // origin and token checks.
        var matchValue = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
        if (matchValue is not null)
        {
            var code = matchValue.Value.Item1;
            var slug2 = matchValue.Value.Item2;
            var msg2 = matchValue.Value.Item3;
            var err = BuildErrorResponse(slug2, msg2);
            return WriteJsonResponse(defaultChannel, state, code, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        else
        {
            // The shell id is decoded only after authorization has passed. A decoding error gives
            // 400.
            var idResult = GetDecodedRouteId(state, "shellId", ctx);
            if (idResult.IsError)
            {
                var e2 = idResult.ErrorValue;
                var msg = e2.Item2;
                var slug = e2.Item1;
                var err = BuildErrorResponse(slug, msg);
                return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
            else
            {
                var shellId = idResult.ResultValue;
                // The raw If-Match value goes to the repository, which decides whether the delete
                // may proceed. A refusal comes back as an Error carrying its own status.
                var deleteResult = state.aasRepo.DeleteShellById(shellId, ReadIfMatchHeader(ctx));
                if (deleteResult.IsOk)
                {
                    // Ok(true) means a shell was removed, and Ok(false) means none matched the id.
                    if (deleteResult.ResultValue)
                    {
                        // A 204 has no body, so the status and build-commit header are set
                        // directly and no JSON is written.
                        ctx.Response.StatusCode = 204;
                        SetBuildCommitHeader(state, ctx);
                        return Task.CompletedTask;
                    }
                    else
                    {
                        // The 404 message names the shell id as it came from the route.
                        var msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("AAS Shell '%s' not found.")).Invoke(shellId);
                        var err = BuildErrorResponse("AAS-E404_SHELL_NOT_FOUND", msg);
                        return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                    }
                }
                else
                {
                    // Repository failures keep their own status code, with the slug in Item2 and
                    // the message in Item3.
                    var failure = deleteResult.ErrorValue;
                    var code = failure.Item1;
                    var msg = failure.Item3;
                    var slug = failure.Item2;
                    var err = BuildErrorResponse(slug, msg);
                    return WriteJsonResponse(defaultChannel, state, code, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
            }
        }
    }

    /// <summary>
    /// Returns 400 for an undecodable shell id. Otherwise it passes the Ok result to
    /// WriteShellIdtaResponse to write the shell.
    /// </summary>
    internal static Task GetShellById(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
    {
        var idResult = GetDecodedRouteId(state, "shellId", ctx);
        if (idResult.IsError)
        {
            var e2 = idResult.ErrorValue;
            var msg = e2.Item2;
            var slug = e2.Item1;
            var err = BuildErrorResponse(slug, msg);
            return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        else
        {
            return WriteShellIdtaResponse(defaultChannel, state, ctx, idResult, null);
        }
    }

    /// <summary>
    /// Pulls the submodel id out of a ModelReference JSON object. A "keys" array takes precedence
    /// over a plain "value" field, and the result is trimmed.
    /// </summary>
    internal static FSharpResult<string, string> ParseModelReferenceValue(JsonObject ro, Unit unitVar)
    {
        // When "keys" is present but is not an array, it is ignored and the "value" field is tried
        // instead.
        var keysNode = ro.ContainsKey("keys") ? ro["keys"] : null;
        if (keysNode is JsonArray)
        {
            var keys = ro["keys"].AsArray();
            // When "keys" is an array, the first entry must hold a "value". An empty array gives
            // an error and does not fall back to a top-level "value".
            if (keys.Count > 0 && keys[0] is not null && keys[0]["value"] is not null)
            {
                // For example, {"keys":[{"value":" sm-1 "}]} gives Ok "sm-1". GetValue<string>
                // throws if the value is not a JSON string.
                return FSharpResult<string, string>.NewOk(keys[0]["value"].GetValue<string>().Trim());
            }
            else
            {
                return FSharpResult<string, string>.NewError("ModelReference.keys[0].value is required.");
            }
        }
        // The plain form {"value":"sm-1"} is used only when "keys" is not an array.
        var valueNode = ro.ContainsKey("value") ? ro["value"] : null;
        if (valueNode is not null)
        {
            return FSharpResult<string, string>.NewOk(ro["value"].GetValue<string>().Trim());
        }
        else
        {
            // An object with neither a usable "keys" array nor a "value" field gives this error
            // text.
            return FSharpResult<string, string>.NewError("Submodel ModelReference JSON object is required.");
        }
    }

    /// <summary>
    /// Removes one submodel reference from a shell, using both ids from the route. No If-Match
    /// value is passed.
    /// </summary>
    internal static Task DeleteShellSubmodelReference(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, Unit unitVar)
    {
        // Both ids are decoded before either is checked. If both fail, the shell id error is
        // reported, because it is tested first.
        var shellIdResult = GetDecodedRouteId(state, "shellId", ctx);
        var submodelIdResult = GetDecodedRouteId(state, "submodelId", ctx);
        if (!shellIdResult.IsError)
        {
            if (!submodelIdResult.IsError)
            {
                var submodelId = submodelIdResult.ResultValue;
                var shellId = shellIdResult.ResultValue;
                // Ok(false) means the shell has no reference to that submodel, and it becomes a
                // 404. Errors keep the status code from the repository.
                var deleteResult = state.aasRepo.DeleteShellSubmodelRef(shellId, submodelId);
                if (deleteResult.IsOk)
                {
                    if (deleteResult.ResultValue)
                    {
                        ctx.Response.StatusCode = 204;
                        SetBuildCommitHeader(state, ctx);
                        return Task.CompletedTask;
                    }
                    else
                    {
                        var err = BuildErrorResponse("AAS-E404_SUBMODEL_REF_NOT_FOUND", "Submodel reference not found on Shell.");
                        return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                    }
                }
                else
                {
                    var failure = deleteResult.ErrorValue;
                    var code = failure.Item1;
                    var msg = failure.Item3;
                    var slug = failure.Item2;
                    var err = BuildErrorResponse(slug, msg);
                    return WriteJsonResponse(defaultChannel, state, code, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
            }
            else
            {
                var e = submodelIdResult.ErrorValue;
                var msg = e.Item2;
                var slug = e.Item1;
                var err = BuildErrorResponse(slug, msg);
                return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }
        else
        {
            var e = shellIdResult.ErrorValue;
            var msg = e.Item2;
            var slug = e.Item1;
            var err = BuildErrorResponse(slug, msg);
            return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
    }

    /// <summary>
    /// Bundles the same settings as CreateSubmodelCollectionHandler into a CorsPolicyHandler for
    /// the shell collection routes.
    /// </summary>
    internal static FSharpFunc<HttpContext, Task> CreateShellCollectionHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
    {
        return new CorsPolicyHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, isPostCollection);
    }

    /// <summary>
    /// Deletes a submodel by route id. It returns 204 when something was removed, 404 when nothing
    /// matched, and the repository's own status on failure.
    /// </summary>
    internal static Task DeleteSubmodelById(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, Unit unitVar)
    {
        var idResult = GetDecodedRouteId(state, "submodelId", ctx);
        if (idResult.IsError)
        {
            var e2 = idResult.ErrorValue;
            var msg = e2.Item2;
            var slug = e2.Item1;
            var err = BuildErrorResponse(slug, msg);
            return WriteJsonResponse(defaultChannel, state, 400, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        else
        {
            var submodelId = idResult.ResultValue;
            // Besides the If-Match value, the repository gets the result of IsCompilerWriteRequest
            // for this request.
            var deleteResult = state.aasRepo.DeleteSubmodelById(submodelId, ReadIfMatchHeader(ctx), IsCompilerWriteRequest(ctx));
            if (deleteResult.IsOk)
            {
                if (deleteResult.ResultValue)
                {
                    ctx.Response.StatusCode = 204;
                    SetBuildCommitHeader(state, ctx);
                    return Task.CompletedTask;
                }
                else
                {
                    var msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("AAS Submodel '%s' not found.")).Invoke(submodelId);
                    var err = BuildErrorResponse("AAS-E404_SUBMODEL_NOT_FOUND", msg);
                    return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
                }
            }
            else
            {
                var failure = deleteResult.ErrorValue;
                var code = failure.Item1;
                var msg = failure.Item3;
                var slug = failure.Item2;
                var err = BuildErrorResponse(slug, msg);
                return WriteJsonResponse(defaultChannel, state, code, err.ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }
    }
}
