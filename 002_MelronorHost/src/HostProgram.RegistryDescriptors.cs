/*
 * HTTP handlers for the registry side of the host: export download with content negotiation,
 * commit and delete of staging transactions, reading and deleting shell and submodel descriptors,
 * reading bundle query options and the checked environment JSON, plus factories that wrap handler
 * state in route closures. Every handler reads and changes data only through the shared HostState,
 * mostly its aasRepo, and ends by writing through WriteJsonResponse or WriteBinaryContent.
 * Mutating handlers keep a fixed order: CheckMutationAuthorization first, then route id decoding,
 * then the repository call. Repository errors arrive as (status, code, detail) tuples and are
 * turned into JSON error bodies with that status.
 */
using System;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProgram
{
    /// <summary>
    /// Serves an export that is already built: matchValue carries the digest as Item1 and the
    /// package bytes as Item2, and the caller must pass a populated option because Value is read
    /// without a check. The response format is chosen from the format query value, the Accept
    /// header and the request Content-Type.
    /// </summary>
    internal static Task ServeExport(string defaultChannel, HostStateModule.HostState state, HttpContext ctx, bool includeCds, FSharpOption<Tuple<string, byte[]>> matchValue, Unit unitVar)
    {
        var digest = matchValue.Value.Item1;
        var body = matchValue.Value.Item2;
        // The digest header is set before the format is chosen, so JSON and AASX responses both
        // carry it.
        ctx.Response.Headers["X-Content-SHA256"] = digest;
        string format = (ctx.Request.Query.ContainsKey("format") ? ctx.Request.Query["format"].ToString().Trim().ToLowerInvariant() : "");
        string accept = (ctx.Request.Headers.ContainsKey("Accept") ? ctx.Request.Headers["Accept"].ToString() : "");
        string contentType = (ctx.Request.ContentType == null ? "" : ctx.Request.ContentType);
        // Matching is by case-insensitive substring, so any Accept value containing "package" or
        // "aasx" counts as an AASX request. For example, "Accept: application/json,
        // application/aas+zip" sets wantsAasx, which then blocks the Accept/Content-Type route to
        // JSON.
        bool wantsAasx = string.Equals(format, "aasx")
            || accept.IndexOf("application/aas+zip", StringComparison.OrdinalIgnoreCase) >= 0
            || accept.IndexOf("package", StringComparison.OrdinalIgnoreCase) >= 0
            || accept.IndexOf("aasx", StringComparison.OrdinalIgnoreCase) >= 0;
        // An explicit format=json wins even when the Accept header asks for a package, because
        // this flag is checked first below. Without it, JSON is picked only when no AASX signal is
        // present and Accept or the request Content-Type mentions application/json.
        bool wantsJson = string.Equals(format, "json")
            || (!wantsAasx
                && (accept.IndexOf("application/json", StringComparison.OrdinalIgnoreCase) >= 0
                    || contentType.IndexOf("application/json", StringComparison.OrdinalIgnoreCase) >= 0));
        // Every other case, including an empty Accept header and no format value, falls through to
        // the binary AASX download.
        if (wantsJson)
            return ServeExportJson(defaultChannel, state, ctx, includeCds, body, null);
        // The bytes are sent as an attachment named export.aasx, with the content type resolved
        // from the request.
        return WriteBinaryContent(defaultChannel, state, true, "export.aasx", ResolveAasContentType(ctx), body, ctx);
    }

    /// <summary>
    /// Wraps the channel, state and latestDefault flag in a handler object so routing can call it
    /// per request.
    /// </summary>
    internal static FSharpFunc<HttpContext, Task> CreateLatestDefaultRouteHandler(string defaultChannel, HostStateModule.HostState state, bool latestDefault)
    {
        return new LatestDefaultRouteHandler(defaultChannel, state, latestDefault);
    }

    /// <summary>
    /// Returns the trimmed txId route value with percent-escapes decoded, e.g. "tx%2F1" becomes
    /// "tx/1". If decoding throws, the trimmed raw text is returned. A missing or null route value
    /// gives "", which callers reject as a missing id.
    /// </summary>
    internal static string GetTransactionId(HttpContext ctx)
    {
        object tx;
        if (ctx.Request.RouteValues.TryGetValue("txId", out tx) && !object.Equals(tx, null))
        {
            var txId = tx.ToString().Trim();
            try
            {
                return Uri.UnescapeDataString(txId);
            }
            catch (Exception)
            {
                return txId;
            }
        }
        return "";
    }

    /// <summary>
    /// Captures the authorization inputs and the kind string in a handler object, and the route
    /// table calls that object for each request.
    /// </summary>
    internal static FSharpFunc<HttpContext, Task> CreateAuthorizedRouteHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, string kind)
    {
        return new AuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, kind);
    }

    /// <summary>
    /// Commits a staging transaction only after the mutation check passes and a non-blank
    /// transaction id is found. An authorization failure returns before the route is read, so an
    /// unauthorized caller gets the forbidden response even when the id is missing.
    /// </summary>
    internal static Task CommitStagingTransaction(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx)
    {
        FSharpOption<Tuple<int, string, string>> forbidden = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
        if (forbidden != null)
        {
            // The error tuple holds the HTTP status as Item1, the error code as Item2 and the
            // detail text as Item3.
            var status = forbidden.Value.Item1;
            var detail = forbidden.Value.Item3;
            var err = forbidden.Value.Item2;
            var body = BuildErrorResponse(err, detail);
            return WriteJsonResponse(defaultChannel, state, status, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var txId = GetTransactionId(ctx);
        if (string.IsNullOrWhiteSpace(txId))
        {
            var body = BuildErrorResponse("AAS-E400_MISSING_TX_ID", "Staging transaction id is required.");
            return WriteJsonResponse(defaultChannel, state, 400, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        // The repository reports failures with its own status, and that status is passed on
        // unchanged. On success it returns a JsonObject that is sent back with 200.
        FSharpResult<JsonObject, Tuple<int, string, string>> matchValue = state.aasRepo.CommitStagingTransaction(txId);
        if (matchValue.IsError)
        {
            var status = matchValue.ErrorValue.Item1;
            var detail = matchValue.ErrorValue.Item3;
            var err = matchValue.ErrorValue.Item2;
            var body = BuildErrorResponse(err, detail);
            return WriteJsonResponse(defaultChannel, state, status, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var payload = matchValue.ResultValue;
        return WriteJsonResponse(defaultChannel, state, 200, payload.ToJsonString(HostSerializers.jsonOptions), ctx);
    }

    /// <summary>
    /// Works the same way as the commit handler, with the same authorization, id check and error
    /// mapping. Only the repository call differs.
    /// </summary>
    internal static Task DeleteStagingTransaction(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx)
    {
        FSharpOption<Tuple<int, string, string>> forbidden = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
        if (forbidden != null)
        {
            var status = forbidden.Value.Item1;
            var detail = forbidden.Value.Item3;
            var err = forbidden.Value.Item2;
            var body = BuildErrorResponse(err, detail);
            return WriteJsonResponse(defaultChannel, state, status, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var txId = GetTransactionId(ctx);
        if (string.IsNullOrWhiteSpace(txId))
        {
            var body = BuildErrorResponse("AAS-E400_MISSING_TX_ID", "Staging transaction id is required.");
            return WriteJsonResponse(defaultChannel, state, 400, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        FSharpResult<JsonObject, Tuple<int, string, string>> matchValue = state.aasRepo.DeleteStagingTransaction(txId);
        if (matchValue.IsError)
        {
            var status = matchValue.ErrorValue.Item1;
            var detail = matchValue.ErrorValue.Item3;
            var err = matchValue.ErrorValue.Item2;
            var body = BuildErrorResponse(err, detail);
            return WriteJsonResponse(defaultChannel, state, status, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var payload = matchValue.ResultValue;
        return WriteJsonResponse(defaultChannel, state, 200, payload.ToJsonString(HostSerializers.jsonOptions), ctx);
    }

    /// <summary>
    /// A read-only lookup, so it has no mutation authorization step. A route id that cannot be
    /// decoded yields 400 with the code and message from GetDecodedRouteId.
    /// </summary>
    internal static Task GetShellDescriptor(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
    {
        FSharpResult<string, Tuple<string, string>> matchValue = GetDecodedRouteId(state, "aasId", ctx);
        if (matchValue.IsError)
        {
            var message = matchValue.ErrorValue.Item2;
            var code = matchValue.ErrorValue.Item1;
            var errorBody = BuildErrorResponse(code, message);
            return WriteJsonResponse(defaultChannel, state, 400, errorBody.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var aasId = matchValue.ResultValue;
        // The repository returns the descriptor together with its ETag, or no value when the id is
        // unknown.
        FSharpOption<Tuple<JsonObject, string>> descOpt = state.aasRepo.TryGetShellDescriptorWithEtag(aasId);
        if (descOpt != null)
        {
            var etag = descOpt.Value.Item2;
            var desc = descOpt.Value.Item1;
            // The ETag header is set before the body is written so that it is part of the 200
            // response.
            ctx.Response.Headers["ETag"] = etag;
            return WriteJsonResponse(defaultChannel, state, 200, desc.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        // F# printf formatting with %s replaced by the decoded id, e.g. "ShellDescriptor 'urn:x'
        // not found."
        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("ShellDescriptor '%s' not found.")).Invoke(aasId);
        var body = BuildErrorResponse("AAS-E404_SHELL_DESCRIPTOR_NOT_FOUND", msg);
        return WriteJsonResponse(defaultChannel, state, 404, body.ToJsonString(HostSerializers.jsonOptions), ctx);
    }

    /// <summary>
    /// isPostCollection is stored in the handler object unchanged, with the authorization inputs it
    /// needs for mutations.
    /// </summary>
    internal static FSharpFunc<HttpContext, Task> CreateShellDescriptorsRouteHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
    {
        return new CollectionHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, isPostCollection);
    }

    /// <summary>
    /// Deletes a shell descriptor conditionally: the If-Match header value goes to the repository,
    /// which can refuse with its own status through the error branch.
    /// </summary>
    internal static Task DeleteShellDescriptor(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx)
    {
        FSharpOption<Tuple<int, string, string>> forbidden = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
        if (forbidden != null)
        {
            var status = forbidden.Value.Item1;
            var detail = forbidden.Value.Item3;
            var err = forbidden.Value.Item2;
            var body = BuildErrorResponse(err, detail);
            return WriteJsonResponse(defaultChannel, state, status, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        FSharpResult<string, Tuple<string, string>> matchValue = GetDecodedRouteId(state, "aasId", ctx);
        if (matchValue.IsError)
        {
            var message = matchValue.ErrorValue.Item2;
            var code = matchValue.ErrorValue.Item1;
            var body = BuildErrorResponse(code, message);
            return WriteJsonResponse(defaultChannel, state, 400, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var aasId = matchValue.ResultValue;
        // The result separates three outcomes: an error carrying a status, Ok false for an unknown
        // id, which becomes 404, and Ok true for a completed delete.
        FSharpResult<bool, Tuple<int, string, string>> deleted = state.aasRepo.DeleteShellDescriptorById(aasId, ReadIfMatchHeader(ctx));
        if (deleted.IsError)
        {
            var status = deleted.ErrorValue.Item1;
            var detail = deleted.ErrorValue.Item3;
            var err = deleted.ErrorValue.Item2;
            var body = BuildErrorResponse(err, detail);
            return WriteJsonResponse(defaultChannel, state, status, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        if (!deleted.ResultValue)
        {
            string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("ShellDescriptor '%s' not found.")).Invoke(aasId);
            var body = BuildErrorResponse("AAS-E404_SHELL_DESCRIPTOR_NOT_FOUND", msg);
            return WriteJsonResponse(defaultChannel, state, 404, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        // A successful delete answers 204 with no body. No write helper is called on this path, so
        // the status and build-commit header are set here and the task completes at once.
        ctx.Response.StatusCode = 204;
        SetBuildCommitHeader(state, ctx);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Mirrors GetShellDescriptor for submodel descriptors, taking the id from the smId route
    /// value.
    /// </summary>
    internal static Task GetSubmodelDescriptor(string defaultChannel, HostStateModule.HostState state, HttpContext ctx)
    {
        FSharpResult<string, Tuple<string, string>> matchValue = GetDecodedRouteId(state, "smId", ctx);
        if (matchValue.IsError)
        {
            var message = matchValue.ErrorValue.Item2;
            var code = matchValue.ErrorValue.Item1;
            var errorBody = BuildErrorResponse(code, message);
            return WriteJsonResponse(defaultChannel, state, 400, errorBody.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var smId = matchValue.ResultValue;
        FSharpOption<Tuple<JsonObject, string>> descOpt = state.aasRepo.TryGetSubmodelDescriptorWithEtag(smId);
        if (descOpt != null)
        {
            var etag = descOpt.Value.Item2;
            var desc = descOpt.Value.Item1;
            ctx.Response.Headers["ETag"] = etag;
            return WriteJsonResponse(defaultChannel, state, 200, desc.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SubmodelDescriptor '%s' not found.")).Invoke(smId);
        var body = BuildErrorResponse("AAS-E404_SUBMODEL_DESCRIPTOR_NOT_FOUND", msg);
        return WriteJsonResponse(defaultChannel, state, 404, body.ToJsonString(HostSerializers.jsonOptions), ctx);
    }

    /// <summary>
    /// Same shape as the shell descriptor factory, but it builds the submodel collection handler.
    /// </summary>
    internal static FSharpFunc<HttpContext, Task> CreateSubmodelDescriptorsRouteHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
    {
        return new CollectionRouteHandler2(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, isPostCollection);
    }

    /// <summary>
    /// Mirrors DeleteShellDescriptor for submodel descriptors: authorization first, then the smId
    /// route id, then a delete that honours If-Match, giving 204, 404 or the repository's error
    /// status.
    /// </summary>
    internal static Task DeleteSubmodelDescriptor(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx)
    {
        FSharpOption<Tuple<int, string, string>> forbidden = CheckMutationAuthorization(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx);
        if (forbidden != null)
        {
            var status = forbidden.Value.Item1;
            var detail = forbidden.Value.Item3;
            var err = forbidden.Value.Item2;
            var body = BuildErrorResponse(err, detail);
            return WriteJsonResponse(defaultChannel, state, status, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        FSharpResult<string, Tuple<string, string>> matchValue = GetDecodedRouteId(state, "smId", ctx);
        if (matchValue.IsError)
        {
            var message = matchValue.ErrorValue.Item2;
            var code = matchValue.ErrorValue.Item1;
            var body = BuildErrorResponse(code, message);
            return WriteJsonResponse(defaultChannel, state, 400, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        var smId = matchValue.ResultValue;
        FSharpResult<bool, Tuple<int, string, string>> deleted = state.aasRepo.DeleteSubmodelDescriptorById(smId, ReadIfMatchHeader(ctx));
        if (deleted.IsError)
        {
            var status = deleted.ErrorValue.Item1;
            var detail = deleted.ErrorValue.Item3;
            var err = deleted.ErrorValue.Item2;
            var body = BuildErrorResponse(err, detail);
            return WriteJsonResponse(defaultChannel, state, status, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        if (!deleted.ResultValue)
        {
            string msg = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SubmodelDescriptor '%s' not found.")).Invoke(smId);
            var body = BuildErrorResponse("AAS-E404_SUBMODEL_DESCRIPTOR_NOT_FOUND", msg);
            return WriteJsonResponse(defaultChannel, state, 404, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        ctx.Response.StatusCode = 204;
        SetBuildCommitHeader(state, ctx);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Turns the source and doc query values into optional arguments for the bundle lookup. A key
    /// present with an empty value becomes Some(""), which is different from an absent key (None).
    /// </summary>
    internal static FSharpResult<Melronor.Aas.Ds2AasSubmodel1.AasSubmodel1Bundle, string> ReadBundleQuery(HostStateModule.HostState state, HttpContext ctx)
    {
        var query = ctx.Request.Query;
        FSharpOption<string> sourceOpt = query.ContainsKey("source")
            ? FSharpOption<string>.Some(query["source"].ToString() ?? "")
            : null;
        // When both are present, "doc" is used before "documentId", so ?doc=a&documentId=b selects
        // "a".
        FSharpOption<string> docOpt = query.ContainsKey("doc")
            ? FSharpOption<string>.Some(query["doc"].ToString() ?? "")
            : (query.ContainsKey("documentId")
                ? FSharpOption<string>.Some(query["documentId"].ToString() ?? "")
                : null);
        return state.GetDs2AasSubmodel1Bundle(sourceOpt, docOpt);
    }

    /// <summary>
    /// Errors from the checked environment build are always sent as 422, whatever code they carry.
    /// On success the whole Result is passed on, with the set of sensitive source keys, for
    /// WriteCheckedEnvironmentJson to write.
    /// </summary>
    internal static Task GetAasEnvironmentV3Json(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, HttpContext ctx)
    {
        FSharpResult<string, Tuple<string, string>> matchValue = state.GetAasEnvironmentV3JsonChecked();
        if (matchValue.IsError)
        {
            var message = matchValue.ErrorValue.Item2;
            var code = matchValue.ErrorValue.Item1;
            var body = BuildErrorResponse(code, message);
            return WriteJsonResponse(defaultChannel, state, 422, body.ToJsonString(HostSerializers.jsonOptions), ctx);
        }
        return WriteCheckedEnvironmentJson(defaultChannel, state, sensitiveAasSourceKeysLower, ctx, matchValue, null);
    }

    /// <summary>
    /// Reads the peer label from the request Items under "melronor.mcp.peer". A missing entry, a
    /// value that is not a string, or an empty string all give "unknown-peer".
    /// </summary>
    internal static string GetMcpPeer(HttpContext ctx)
    {
        object peerValue;
        if (ctx.Items.TryGetValue("melronor.mcp.peer", out peerValue) && peerValue is string peer && !string.IsNullOrEmpty(peer))
            return peer;
        return "unknown-peer";
    }

    /// <summary>
    /// Binds one channel name and the shared state into a handler object, so each channel route
    /// gets its own closure.
    /// </summary>
    internal static FSharpFunc<HttpContext, Task> CreateChannelRouteHandler2(HostStateModule.HostState state, string ch)
    {
        return new ChannelRouteClosure(state, ch);
    }
}
