/*
 * Routes local-agent requests and writes channel responses for the host. RouteRequest first
 * rejects callers that are not on loopback. On /api/hils routes it then checks the agent token
 * header; on all other routes it checks the Origin header instead. It then passes the request to
 * RouteStandardRequest or HandleLocalAgentRequest. WriteChannelResponse sets the discovery,
 * build-commit and channel headers and the byte length before writing the body, or writes no body
 * for HEAD. IsAiCrawler classifies callers by their User-Agent.
 */
using System;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Host.HostStateModule;

namespace Melronor.Host;

public static partial class HostProgram
{
    internal static Task RouteRequest(string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, HttpContext ctx, RequestDelegate next, string normPath, bool zeroOptIn, bool isHilsAuthorizedRoute, Unit unitVar)
    {
        bool num;
        // The exact path or the "/api/hils/" prefix counts as an agent route, so a path like
        // "/api/hilsx" falls through to the Origin check instead.
        if (normPath.Equals("/api/hils", StringComparison.OrdinalIgnoreCase))
        {
            num = true;
        }
        else
        {
            num = normPath.StartsWith("/api/hils/", StringComparison.OrdinalIgnoreCase);
        }

        bool isHilsAgentRoute = num;
        // This loopback check comes before the route split, so it applies to agent routes as well
        // as all others.
        if (!HostPrivacy.isLoopbackRemoteIp(ctx))
        {
            return WriteApiError(ctx, 403, "LOCAL_AGENT_LOOPBACK_ONLY", "Local agent only accepts loopback connections.");
        }

        if (isHilsAgentRoute)
        {
            // An empty configured token turns off the token check. OPTIONS requests skip it even
            // when a token is set, so preflights get through without the header.
            if (!String.IsNullOrEmpty(localAgentExpectedToken) && !HttpMethods.IsOptions(ctx.Request.Method))
            {
                StringValues rawToken = ctx.Request.Headers["X-Melronor-Agent-Token"];
                // The header value is trimmed before comparison, so surrounding whitespace does
                // not cause a 401.
                string line = rawToken.ToString().Trim();
                if (!HostPrivacy.fixedTimeEqualsAscii(localAgentExpectedToken, line))
                {
                    return WriteApiError(ctx, 401, "LOCAL_AGENT_TOKEN_REQUIRED", "Valid X-Melronor-Agent-Token header is required for local agent execution.");
                }

                return RouteStandardRequest(ctx, next, normPath, zeroOptIn, isHilsAuthorizedRoute, null);
            }

            return RouteStandardRequest(ctx, next, normPath, zeroOptIn, isHilsAuthorizedRoute, null);
        }

        var originVals = ctx.Request.Headers["Origin"];
        switch (originVals.Count)
        {
            // No Origin header passes, because non-browser local clients send none. Exactly one
            // value must be allowed. Two or more values always fall to the default case and get a
            // 403.
            case <= 1 when (originVals.Count != 1) || IsAllowedOrigin(publicOrigin, explicitOrigins, originVals[0]):
                break;
            default:
                return WriteApiError(ctx, 403, "LOCAL_AGENT_ORIGIN_FORBIDDEN", "Origin is not allowed for the local agent.");
        }

        return HandleLocalAgentRequest(localAgentExpectedToken, ctx, next, normPath, zeroOptIn, isHilsAuthorizedRoute, originVals, null);
    }

    internal static void SetBuildCommitHeader(HostState state, HttpContext ctx)
    {
        var buildCommitOpt = state.buildCommitOpt;
        // buildCommitOpt is an F# option, and null is its None case, so the header is simply left
        // off.
        if (buildCommitOpt == null)
        {
            return;
        }

        string build = buildCommitOpt.Value;
        ctx.Response.Headers["X-Build-Commit"] = build;
    }

    internal static FSharpFunc<HttpContext, Task> WrapHandler(FSharpFunc<HttpContext, Task> handler)
    {
        return new HandlerAdapter(handler);
    }

    internal static FSharpFunc<string, FSharpFunc<JsonNode, Task>> CreateChannelJsonHandler(HostState state, HttpContext ctx)
    {
        return new ChannelJsonHandler(state, ctx);
    }

    internal static void SetDiscoveryHeaders(HostState state, string publicOrigin, HttpContext ctx)
    {
        // All three links put a path straight after publicOrigin, so an origin ending in "/" would
        // produce a double slash.
        ctx.Response.Headers["Link"] = string.Format("<{0}/llms.txt>; rel=\"describedby\"; type=\"text/markdown\", <{1}/mcp.md>; rel=\"alternate\"; type=\"text/markdown\", <{2}/docs>; rel=\"help\"", publicOrigin, publicOrigin, publicOrigin);
        ctx.Response.Headers["Cache-Control"] = "no-cache";
        SetBuildCommitHeader(state, ctx);
    }

    internal static Task WriteChannelResponse(HostState state, string publicOrigin, string contentType, string channelName, string body, HttpContext ctx)
    {
        SetDiscoveryHeaders(state, publicOrigin, ctx);
        ctx.Response.ContentType = contentType;
        ctx.Response.Headers["X-Melronor-Channel"] = channelName;
        // The length is the UTF-8 byte count, not the character count; for example, "é" counts as
        // 2. It is set before the HEAD check so HEAD reports the same length as GET.
        ctx.Response.ContentLength = Encoding.UTF8.GetByteCount(body);
        if (HttpMethods.IsHead(ctx.Request.Method))
        {
            return Task.CompletedTask;
        }

        // The default token means the write is never cancelled by this code.
        CancellationToken ct = default(System.Threading.CancellationToken);
        return HttpResponseWritingExtensions.WriteAsync(ctx.Response, body, ct);
    }

    internal static bool IsAiCrawler(HttpContext ctx)
    {
        StringValues raw = ctx.Request.Headers["User-Agent"];
        string ua = raw.ToString();
        string ua_ = ua;
        // Only "Google" is an exact match; the others are case-insensitive substrings. That means
        // any agent containing "-User" or "-Web" also counts.
        if (!(ua_.Equals("Google", StringComparison.OrdinalIgnoreCase) || (ua.Contains("Google-Extended", StringComparison.OrdinalIgnoreCase) || (ua.Contains("GoogleOther", StringComparison.OrdinalIgnoreCase) || (ua.Contains("Googlebot", StringComparison.OrdinalIgnoreCase) || (ua.Contains("OAI-SearchBot", StringComparison.OrdinalIgnoreCase) || (ua.Contains("Perplexity", StringComparison.OrdinalIgnoreCase) || (ua.Contains("ExaSearchBot", StringComparison.OrdinalIgnoreCase) || (ua.Contains("-User", StringComparison.OrdinalIgnoreCase) || (ua.Contains("-Web", StringComparison.OrdinalIgnoreCase)))))))))))
        {
            return false;
        }

        return true;
    }
}
