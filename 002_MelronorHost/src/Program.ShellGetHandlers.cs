/*
 * Serves the read side of the shell endpoints and the checks that gate writes to the AAS
 * repository. The shell GET handlers first resolve the route's shell id, answering 400 with the
 * resolver's code and message when that fails. They then look the shell up in the repository, copy
 * its ETag into the response headers, and write JSON, or binary data for the thumbnail, or a 404
 * error. SelectModifiedNodes maps a submodel to the one node a modifier asks for, and
 * MatchesSemanticFilter tests a submodel against a semantic-id filter. CheckMutationAuthorization
 * returns the status, code and message for a rejected write, or None when the write may go ahead.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProgram
{
    /// <summary>
    /// Expects semFilterOpt to be Some, because its Value is read without a check. The filter may
    /// be plain text or a JSON reference. For a reference such as {"keys":[{"value":"urn:a"}]}, the
    /// first key's value "urn:a" is used. A submodel matches when its semanticId, or any entry of
    /// its supplementalSemanticIds array, matches that value.
    /// </summary>
    internal static bool MatchesSemanticFilter(
        FSharpOption<string> semFilterOpt,
        JsonObject sm,
        Unit unitVar)
    {
        var filterVal = semFilterOpt.Value;
        string referenceVal;
        try
        {
            // Text that is not JSON, such as urn:a, makes Parse throw, and the catch below then
            // keeps the raw text as the value to compare.
            var refNode = JsonNode.Parse(filterVal, null, default);
            // Set before the object check, so JSON that parses to a non-object, such as a number
            // or a quoted string, is compared as the raw filter text.
            referenceVal = filterVal;
            if (refNode is JsonObject refObj)
            {
                var hasKeys = refObj.ContainsKey("keys")
                              && refObj["keys"] is JsonArray
                              && refObj["keys"].AsArray().Count > 0;
                // An empty keys array, or a first key that is not an object, leaves the raw filter
                // text as the value.
                if (hasKeys)
                {
                    var key0 = refObj["keys"].AsArray()[0];
                    if (key0 is JsonObject)
                        referenceVal = GetStringValue(key0.AsObject(), "value");
                }
            }
        }
        catch (Exception)
        {
            referenceVal = filterVal;
        }
        FSharpFunc<JsonNode, bool> isMatch = new ReferenceMatcher(referenceVal);
        // A submodel with neither property never matches. The supplemental ids only count when
        // they form an array.
        var semanticMatch = sm.ContainsKey("semanticId")
                            && ContainsSemanticKey(referenceVal, sm["semanticId"]);
        var supplMatch = sm.ContainsKey("supplementalSemanticIds")
                         && sm["supplementalSemanticIds"] is JsonArray
                         && SeqModule.Exists<JsonNode>(isMatch, sm["supplementalSemanticIds"].AsArray());
        return semanticMatch || supplMatch;
    }

    /// <summary>
    /// Always yields exactly one node. The submodel is redacted for HTTP first, so every modifier
    /// works on the redacted form and not on the stored one. The modifiers compare ordinally and
    /// are case-sensitive. An unrecognised modifier, or none at all, gets the same level and extent
    /// shaping.
    /// </summary>
    internal static IEnumerable<JsonNode> SelectModifiedNodes(
        HostStateModule.HostState state,
        FSharpSet<string> sensitiveAasSourceKeysLower,
        FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp,
        FSharpOption<string> modifierOpt,
        HttpContext ctx,
        string levelVal,
        string extentVal,
        JsonObject sm,
        Unit unitVar)
    {
        var surfaceNode = RedactSubmodelForHttp(sensitiveAasSourceKeysLower, ctx, sm);

        if (modifierOpt != null)
        {
            var modOpt = modifierOpt;
            if (string.Equals(modOpt.Value, "$metadata"))
            {
                // Returns a clone of the redacted submodel.
                return SeqModule.Singleton<JsonNode>(JsonCloneOrNull(surfaceNode));
            }
            else if (string.Equals(modOpt.Value, "$reference"))
            {
                var subId = GetStringValue(surfaceNode, "id");
                // Builds a reference of type Submodel from the submodel's id.
                return SeqModule.Singleton<JsonNode>(BuildModelReference("Submodel", subId));
            }
            else if (string.Equals(modOpt.Value, "$path"))
            {
                var pid = GetStringValue(surfaceNode, "idShort");
                // Falls back to the id when idShort is null or empty. For example, idShort "" with
                // id "urn:s1" gives "urn:s1".
                var pathVal = string.IsNullOrEmpty(pid) ? GetStringValue(surfaceNode, "id") : pid;
                return SeqModule.Singleton<JsonNode>(JsonValue.Create(pathVal));
            }
            else if (string.Equals(modOpt.Value, "$value"))
            {
                var subId = GetStringValue(surfaceNode, "id");
                // The value-only form is fetched from the repository under the decoded id, so it
                // is redacted here with the general AAS node redactor.
                var subIdtaVal = state.decodeIdtaIdentifier(subId);
                var valOpt = state.aasRepo.TryGetSubmodelValueOnlyJson(subIdtaVal);
                if (valOpt != null)
                {
                    var valJ = valOpt.Value;
                    return SeqModule.Singleton<JsonNode>(redactAasNodeForHttp.Invoke(ctx).Invoke(valJ));
                }
                else
                {
                    // A submodel with no value-only JSON in the repository yields an empty object
                    // instead of an error.
                    return SeqModule.Singleton<JsonNode>(new JsonObject());
                }
            }
            else
            {
                return SeqModule.Singleton<JsonNode>(ApplyLevelAndExtent(levelVal, extentVal, surfaceNode));
            }
        }
        else
        {
            return SeqModule.Singleton<JsonNode>(ApplyLevelAndExtent(levelVal, extentVal, surfaceNode));
        }
    }

    internal static FSharpFunc<HttpContext, Task> CreateModifierHandler(
        string defaultChannel,
        HostStateModule.HostState state,
        FSharpSet<string> sensitiveAasSourceKeysLower,
        FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp,
        FSharpOption<string> modifierOpt)
    {
        // The returned function object holds all five arguments. Each request it handles then
        // reuses the same state, redaction set and modifier.
        return new ModifierHandler(defaultChannel, state, sensitiveAasSourceKeysLower, redactAasNodeForHttp, modifierOpt);
    }

    /// <summary>
    /// Has three outcomes. If the parameter is missing, the result is Ok None. In strict-id mode,
    /// the trimmed value must decode as Base64URL UTF-8, or the result is an AAS-E400_INVALID_PARAM
    /// error. Otherwise the value goes through the IDTA identifier decoder, and a failure there
    /// gives no error result.
    /// </summary>
    internal static FSharpResult<FSharpOption<string>, Tuple<string, string>> ReadDecodedIdentifierParam(
        HostStateModule.HostState state,
        HttpContext ctx,
        string paramName)
    {
        if (ctx.Request.Query.ContainsKey(paramName))
        {
            // When the parameter is repeated, ToString joins the values with commas before
            // trimming.
            var b64 = ctx.Request.Query[paramName].ToString().Trim();
            if (IsStrictIdRequest(ctx))
            {
                var fsByHttp = state.tryDecodeBase64UrlUtf8(b64);
                if (fsByHttp != null)
                {
                    var idVal = fsByHttp.Value;
                    return FSharpResult<FSharpOption<string>, Tuple<string, string>>.NewOk(FSharpOption<string>.Some(idVal));
                }
                // The message names the parameter and not its value. For paramName "aasId" it
                // reads Invalid Base64URL 'aasId'.
                return FSharpResult<FSharpOption<string>, Tuple<string, string>>.NewError(
                    new Tuple<string, string>("AAS-E400_INVALID_PARAM", PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                        new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("Invalid Base64URL '%s'.")).Invoke(paramName)));
            }
            return FSharpResult<FSharpOption<string>, Tuple<string, string>>.NewOk(FSharpOption<string>.Some(state.decodeIdtaIdentifier(b64)));
        }
        return FSharpResult<FSharpOption<string>, Tuple<string, string>>.NewOk(null);
    }

    internal static FSharpOption<string> ReadIfMatchHeader(HttpContext ctx)
    {
        if (ctx.Request.Headers.ContainsKey("If-Match"))
        {
            var s = ctx.Request.Headers["If-Match"].ToString().Trim();
            // A header that is present but blank counts as absent.
            return string.IsNullOrEmpty(s) ? null : FSharpOption<string>.Some(s);
        }
        return null;
    }

    internal static bool IsCompilerWriteRequest(HttpContext ctx)
    {
        if (ctx.Request.Headers.ContainsKey("X-MELRONOR-Compiler-Write"))
        {
            var s = ctx.Request.Headers["X-MELRONOR-Compiler-Write"].ToString().Trim();
            // Only the exact trimmed value 1 counts. Values such as true or 01 return false.
            return string.Equals(s, "1");
        }
        return false;
    }

    /// <summary>
    /// Returns None when the write is allowed. Otherwise it returns a tuple of HTTP status, error
    /// code and message. The token setting is read from the environment on each call, so changing
    /// it takes effect without a restart. Authentication is checked before the zero-retention
    /// policy, so an unauthorised caller gets 403 and not 409.
    /// </summary>
    internal static FSharpOption<Tuple<int, string, string>> CheckMutationAuthorization(
        string publicOrigin,
        FSharpList<string> explicitOrigins,
        string localAgentExpectedToken,
        HttpContext ctx)
    {
        var authEnv = Environment.GetEnvironmentVariable("MELRONOR_AUTH_TOKEN");
        FSharpOption<Tuple<int, string, string>> authReject = null;
        // A value that is only whitespace counts as unset, and the request then falls through to
        // the local-agent rules.
        if (!string.IsNullOrWhiteSpace(authEnv))
        {
            var authEnvTrim = authEnv.Trim();
            var expBytes = System.Text.Encoding.UTF8.GetBytes(authEnvTrim);
            var tokenOpt = HostSils.ReadBearerToken(ctx);
            if (tokenOpt != null)
            {
                var presentedToken = tokenOpt.Value;
                var presBytes = System.Text.Encoding.UTF8.GetBytes(presentedToken);
                // The length test comes first. FixedTimeEquals then compares the equal-length byte
                // arrays in time that does not depend on where they differ.
                if (presBytes.Length != expBytes.Length
                    || !System.Security.Cryptography.CryptographicOperations.FixedTimeEquals(
                        new ReadOnlySpan<byte>(expBytes),
                        new ReadOnlySpan<byte>(presBytes)))
                {
                    authReject = FSharpOption<Tuple<int, string, string>>.Some(
                        new Tuple<int, string, string>(403, "HOST-E403_UNAUTHORIZED_PRINCIPAL",
                            "Invalid authentication token for AAS Repository mutation."));
                }
            }
            else
            {
                // With a token configured, a request without a bearer token is always rejected.
                // The loopback path is not tried in that case.
                authReject = FSharpOption<Tuple<int, string, string>>.Some(
                    new Tuple<int, string, string>(403, "HOST-E403_UNAUTHORIZED_PRINCIPAL",
                        "Authentication token required for AAS Repository mutation when MELRONOR_AUTH_TOKEN is configured."));
            }
        }
        else
        {
            // Any proxy forwarding header disqualifies the request from local-agent access, even
            // when the socket peer is loopback.
            var forwardedHeaders = ctx.Request.Headers.ContainsKey("X-Forwarded-For")
              || ctx.Request.Headers.ContainsKey("X-Real-IP")
              || ctx.Request.Headers.ContainsKey("Forwarded");
            var origVals = ctx.Request.Headers["Origin"];
            // An absent Origin passes. Exactly one Origin passes only if it is allowed. Two or
            // more Origin values fail.
            var originOk =
                (origVals.Count == 0)
                || (origVals.Count == 1 && IsAllowedOrigin(publicOrigin, explicitOrigins, origVals[0]));
            bool tokenOk;
            // With no expected agent token, the agent-token header is not checked at all.
            if (string.IsNullOrEmpty(localAgentExpectedToken))
            {
                tokenOk = true;
            }
            else
            {
                var provided = ctx.Request.Headers["X-Melronor-Agent-Token"].ToString().Trim();
                tokenOk = HostPrivacy.fixedTimeEqualsAscii(localAgentExpectedToken, provided);
            }
            // All five conditions must hold. For example, a loopback request in local-agent mode
            // that carries X-Real-IP is rejected.
            var localOk = HostPrivacy.isLocalAgentMode()
                          && HostPrivacy.isLoopbackRemoteIp(ctx)
                          && !forwardedHeaders
                          && originOk
                          && tokenOk;
            if (!localOk)
                authReject = FSharpOption<Tuple<int, string, string>>.Some(
                    new Tuple<int, string, string>(403, "HOST-E403_UNAUTHORIZED_PRINCIPAL",
                        "AAS Repository mutation requires configured MELRONOR_AUTH_TOKEN owner credentials (or --local-agent direct loopback with allowed Origin)."));
        }
        if (authReject != null)
            return authReject;
        // Runs only for authorised requests. It blocks persistent writes while the zero-retention
        // policy is active.
        if (HostPrivacy.isZeroRetentionActive())
            return FSharpOption<Tuple<int, string, string>>.Some(
                new Tuple<int, string, string>(409, "PRIVACY-E409_ZERO_RETENTION_PERSIST_FORBIDDEN",
                    "PRIVACY-E409_ZERO_RETENTION_PERSIST_FORBIDDEN: Persistent AAS Repository mutation is forbidden under zero-retention policy."));
        return null;
    }

    /// <summary>
    /// The caller must pass an Ok result, because ResultValue is read directly. A strict-id request
    /// that finds the shell in the repository gets the stored document and its ETag. Every other
    /// request is answered from state.TryGetShellByIdJson using the route value as given. A
    /// repository hit still sets the ETag in that case, and a miss in both places gives a 404.
    /// </summary>
    internal static Task WriteShellIdtaResponse(
        string defaultChannel,
        HostStateModule.HostState state,
        HttpContext ctx,
        FSharpResult<string, Tuple<string, string>> matchValue,
        Unit unitVar)
    {
        var shellId = matchValue.ResultValue;
        var found = state.aasRepo.TryGetShellIdtaWithEtag(state.decodeIdtaIdentifier(shellId));
        if (found != null && IsStrictIdRequest(ctx))
        {
            var js = found.Value.Item1;
            var et = found.Value.Item2;
            ctx.Response.Headers["ETag"] = et;
            return WriteJsonResponse(defaultChannel, state, 200, js.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        if (found != null)
        {
            // Set before the second lookup, so a non-strict response carries the repository's ETag
            // even though its body comes from a different source.
            ctx.Response.Headers["ETag"] = found.Value.Item2;
        }
        var sh = state.TryGetShellByIdJson(shellId);
        if (sh != null)
        {
            var shellJson = sh.Value;
            return WriteJsonResponse(defaultChannel, state, 200, shellJson.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        {
            var shellNotFound = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("AAS Shell '%s' not found.")).Invoke(shellId);
            var err = BuildErrorResponse("AAS-E404_SHELL_NOT_FOUND", shellNotFound);
            return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
    }

    internal static Task HandleGetShell(
        string defaultChannel,
        HostStateModule.HostState state,
        HttpContext ctx)
    {
        // A failed route-id resolution becomes a 400 response that carries the resolver's own code
        // and message.
        var resolveResult = GetDecodedRouteId(state, "shellId", ctx);
        if (resolveResult.Tag != FSharpResult<string, Tuple<string, string>>.Tags.Ok)
        {
            var errTuple = resolveResult.ErrorValue;
            var msg = errTuple.Item2;
            var code = errTuple.Item1;
            var node = BuildErrorResponse(code, msg);
            return WriteJsonResponse(defaultChannel, state, 400, node.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        return WriteShellIdtaResponse(defaultChannel, state, ctx, resolveResult, null);
    }

    internal static Task HandleGetShellDocument(
        string defaultChannel,
        HostStateModule.HostState state,
        HttpContext ctx)
    {
        var resolveResult = GetDecodedRouteId(state, "shellId", ctx);
        if (resolveResult.Tag != FSharpResult<string, Tuple<string, string>>.Tags.Ok)
        {
            var errTuple = resolveResult.ErrorValue;
            var msg = errTuple.Item2;
            var code = errTuple.Item1;
            var node = BuildErrorResponse(code, msg);
            return WriteJsonResponse(defaultChannel, state, 400, node.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        // Unlike HandleGetShell, this handler reads only the repository and ignores strict-id
        // mode. The resolved route value is passed once more through the IDTA identifier decoder.
        var b64 = resolveResult.ResultValue;
        var shell = state.decodeIdtaIdentifier(b64);
        var matchResult = state.aasRepo.TryGetShellIdtaWithEtag(shell);
        if (matchResult != null)
        {
            var js = matchResult.Value.Item1;
            var et = matchResult.Value.Item2;
            ctx.Response.Headers["ETag"] = et;
            return WriteJsonResponse(defaultChannel, state, 200, js.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var errMsg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("AAS Shell '%s' not found.")).Invoke(b64);
        var err = BuildErrorResponse("AAS-E404_SHELL_NOT_FOUND", errMsg);
        return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
    }

    internal static Task HandleGetShellEnvelope(
        string defaultChannel,
        HostStateModule.HostState state,
        HttpContext ctx)
    {
        var resolveResult = GetDecodedRouteId(state, "shellId", ctx);
        if (resolveResult.Tag != FSharpResult<string, Tuple<string, string>>.Tags.Ok)
        {
            var errTuple = resolveResult.ErrorValue;
            var msg = errTuple.Item2;
            var code = errTuple.Item1;
            var node = BuildErrorResponse(code, msg);
            return WriteJsonResponse(defaultChannel, state, 400, node.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var b64 = resolveResult.ResultValue;
        var shell = state.decodeIdtaIdentifier(b64);
        var matchResult = state.aasRepo.TryGetShellIdtaWithEtag(shell);
        if (matchResult != null)
        {
            var js = matchResult.Value.Item1;
            var et = matchResult.Value.Item2;
            ctx.Response.Headers["ETag"] = et;
            // The reference is built from the id stored in the shell document, not from the route
            // value. The ETag still belongs to the shell itself.
            var wrapper = BuildModelReference("AssetAdministrationShell", GetStringValue(js, "id"));
            return WriteJsonResponse(defaultChannel, state, 200, wrapper.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var errMsg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("AAS Shell '%s' not found.")).Invoke(b64);
        var err = BuildErrorResponse("AAS-E404_SHELL_NOT_FOUND", errMsg);
        return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
    }

    internal static Task HandleGetAssetInformation(
        string defaultChannel,
        HostStateModule.HostState state,
        HttpContext ctx)
    {
        var resolveResult = GetDecodedRouteId(state, "shellId", ctx);
        if (resolveResult.Tag != FSharpResult<string, Tuple<string, string>>.Tags.Ok)
        {
            var errTuple = resolveResult.ErrorValue;
            var msg = errTuple.Item2;
            var code = errTuple.Item1;
            var node = BuildErrorResponse(code, msg);
            return WriteJsonResponse(defaultChannel, state, 400, node.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var b64 = resolveResult.ResultValue;
        var shell = state.decodeIdtaIdentifier(b64);
        var matchResult = state.aasRepo.TryGetShellIdtaWithEtag(shell);
        if (matchResult != null)
        {
            var js = matchResult.Value.Item1;
            var et = matchResult.Value.Item2;
            ctx.Response.Headers["ETag"] = et;
            JsonObject info;
            if (js.ContainsKey("assetInformation") && js["assetInformation"] is JsonObject)
            {
                // The clone detaches the node from the stored shell document, so the response
                // object is not shared with it.
                info = js["assetInformation"].DeepClone().AsObject();
            }
            else
            {
                // A shell with no assetInformation object still answers 200, with assetKind
                // Instance as the only field.
                info = new JsonObject();
                info["assetKind"] = JsonValue.Create("Instance");
            }
            return WriteJsonResponse(defaultChannel, state, 200, info.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var errMsg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
            new PrintfFormat<FSharpFunc<string, string>, Unit, string, string>("AAS Shell '%s' not found.")).Invoke(b64);
        var err = BuildErrorResponse("AAS-E404_SHELL_NOT_FOUND", errMsg);
        return WriteJsonResponse(defaultChannel, state, 404, err.ToJsonString(HostSerializers.jsonOptions), ctx);
    }

    internal static Task HandleGetThumbnail(
        string defaultChannel,
        HostStateModule.HostState state,
        HttpContext ctx)
    {
        var resolveResult = GetDecodedRouteId(state, "shellId", ctx);
        if (resolveResult.Tag != FSharpResult<string, Tuple<string, string>>.Tags.Ok)
        {
            var errTuple = resolveResult.ErrorValue;
            var msg = errTuple.Item2;
            var code = errTuple.Item1;
            var node = BuildErrorResponse(code, msg);
            return WriteJsonResponse(defaultChannel, state, 400, node.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var b64 = resolveResult.ResultValue;
        // The resolved route value is handed to the repository without the IDTA identifier
        // decoding used by the other handlers.
        var res = state.aasRepo.TryGetShellThumbnailBytes(b64);
        if (res.Tag == FSharpResult<FSharpOption<Tuple<byte[], string>>, Tuple<int, string, string>>.Tags.Ok)
        {
            var found = res.ResultValue;
            if (found != null)
            {
                var bytes = found.Value.Item1;
                var mime = found.Value.Item2;
                // The file extension comes from the MIME type. For example, image/jpeg gives
                // thumbnail.jpg and image/svg+xml gives thumbnail.svg. Any other type, such as
                // image/gif, is named thumbnail.png while keeping its own MIME type.
                var ext = mime.Contains("jpeg", StringComparison.OrdinalIgnoreCase) ? "jpg" : mime.Contains("svg", StringComparison.OrdinalIgnoreCase) ? "svg" : "png";
                return WriteBinaryContent(defaultChannel, state, false, "thumbnail." + ext, mime, bytes, ctx);
            }
            else
            {
                // A shell with no thumbnail of its own gets the package engine's default PNG, not
                // a 404.
                var defaultPng = Melronor.Aas.AasxPackageEngine.defaultThumbnailPngBytes();
                return WriteBinaryContent(defaultChannel, state, false, "thumbnail.png", "image/png", defaultPng, ctx);
            }
        }
        else
        {
            // The error tuple is laid out as status, code and message. This order differs from the
            // code-then-message pairs used by the route-id errors above.
            var code = res.ErrorValue.Item1;
            var msg = res.ErrorValue.Item3;
            var httpCodeStr = res.ErrorValue.Item2;
            var node = BuildErrorResponse(httpCodeStr, msg);
            return WriteJsonResponse(defaultChannel, state, code, node.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
    }
}
