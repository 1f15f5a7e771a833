using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The request pipeline steps that HostRequestMiddleware, LocalAgentRoutingMiddleware and
    // RouteRequest (HostProgram.15, Program.H6.8) call and no file held: the admission gate of
    // the protocol paths, the local agent route test and its CORS/token step, and the standard
    // route step that runs the rest of the pipeline under the caller's privacy scope (002-start).
    public static partial class HostProgram
    {
        /// <summary>The local agent's own routes: /local-agent and /api/hils with their subpaths.</summary>
        internal static bool IsLocalAgentRoute(string normPath) =>
            normPath.Equals("/local-agent", StringComparison.OrdinalIgnoreCase)
            || normPath.StartsWith("/local-agent/", StringComparison.OrdinalIgnoreCase)
            || normPath.Equals("/api/hils", StringComparison.OrdinalIgnoreCase)
            || normPath.StartsWith("/api/hils/", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Runs the rest of the pipeline: under Zero-Retention when the request opted in, and as
        /// the verified owner when it carries the owner credentials or an authorized HILS token.
        /// </summary>
        internal static Task RouteStandardRequest(HttpContext ctx, RequestDelegate next, string normPath, bool zeroOptIn, bool isHilsAuthorizedRoute, Unit unitVar)
        {
            bool isOwnerReq = isHilsAuthorizedRoute || HostPrivacy.isAuthorizedOwnerHttpRequest(ctx);
            return HostPrivacy.withZeroRetention<Task>(zeroOptIn, new OwnerRequestClosure(ctx, next, isOwnerReq));
        }

        internal sealed partial class OwnerRequestClosure
        {
            /// <summary>
            /// Runs the next step with the verified-owner flag of the flow set for an owner
            /// request; the flag is given back when the step has been started.
            /// </summary>
            public override Task Invoke(Unit unit)
            {
                bool prev = HostPrivacy.verifiedOwnerLocal.Value;
                HostPrivacy.verifiedOwnerLocal.Value = prev || isOwnerReq;
                try
                {
                    return next.Invoke(ctx);
                }
                finally
                {
                    HostPrivacy.verifiedOwnerLocal.Value = prev;
                }
            }
        }

        /// <summary>
        /// A local agent route other than /api/hils: the (already allowed) Origin is echoed for
        /// CORS, a preflight is answered 204, the agent token is required when one is configured,
        /// and the request then takes the standard route.
        /// </summary>
        internal static Task HandleLocalAgentRequest(string localAgentExpectedToken, HttpContext ctx, RequestDelegate next, string normPath, bool zeroOptIn, bool isHilsAuthorizedRoute, StringValues originVals, Unit unitVar)
        {
            if (originVals.Count == 1)
            {
                ctx.Response.Headers["Access-Control-Allow-Origin"] = originVals[0];
                ctx.Response.Headers["Vary"] = "Origin";
                ctx.Response.Headers["Access-Control-Allow-Methods"] = "GET, POST, OPTIONS";
                ctx.Response.Headers["Access-Control-Allow-Headers"] = "Content-Type, Authorization, X-Melronor-Agent-Token";
            }
            if (HttpMethods.IsOptions(ctx.Request.Method))
            {
                ctx.Response.StatusCode = 204;
                return Task.CompletedTask;
            }
            if (!string.IsNullOrEmpty(localAgentExpectedToken)
                && !HostPrivacy.fixedTimeEqualsAscii(localAgentExpectedToken, ctx.Request.Headers["X-Melronor-Agent-Token"].ToString().Trim()))
            {
                return WriteApiError(ctx, 401, "LOCAL_AGENT_TOKEN_REQUIRED", "Valid X-Melronor-Agent-Token header is required for local agent execution.");
            }
            return RouteStandardRequest(ctx, next, normPath, zeroOptIn, isHilsAuthorizedRoute, null);
        }

        /// <summary>
        /// The admission gate of the MCP, host-API and JSON resource paths: a browser Origin must
        /// be allowed (its CORS headers are echoed, a preflight answered 204), only allow-listed
        /// request headers may carry sensitive gate fields, and each peer gets requestsPerMinute
        /// requests a minute and perPeerConcurrent at a time, the host totalConcurrent at a time
        /// (429 with Retry-After beyond that). The counters are released when the request ends.
        /// </summary>
        internal static async Task HandleMcpEntry(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> allowedOrigins, int requestsPerMinute, int perPeerConcurrent, int totalConcurrent, object admissionGate, Dictionary<string, Tuple<double, int, int>> clients, FSharpSet<string> allowedRequestHeaders, HttpContext ctx, RequestDelegate next, string peer, string normPath, bool apiHostPath, bool hilsJsonResourcePath, FSharpRef<int> activeMcpRequests, Unit unitVar)
        {
            StringValues origins = ctx.Request.Headers["Origin"];
            if (origins.Count > 1 || (origins.Count == 1 && !allowedOrigins.Contains(origins[0].Trim().TrimEnd('/'))))
            {
                await WriteApiError(ctx, 403, "HOST-E403_ORIGIN_FORBIDDEN", "Origin is not allowed.");
                return;
            }
            if (origins.Count == 1)
            {
                ctx.Response.Headers["Access-Control-Allow-Origin"] = origins[0];
                ctx.Response.Headers["Vary"] = "Origin";
                ctx.Response.Headers["Access-Control-Allow-Methods"] = "GET, POST, OPTIONS";
                ctx.Response.Headers["Access-Control-Allow-Headers"] = string.Join(", ", allowedRequestHeaders);
            }
            if (HttpMethods.IsOptions(ctx.Request.Method))
            {
                ctx.Response.StatusCode = 204;
                return;
            }
            foreach (KeyValuePair<string, StringValues> header in ctx.Request.Headers)
            {
                if (!new HeaderAllowlistFilter(allowedRequestHeaders).Invoke(header.Key.ToLowerInvariant()) && ForbiddenGateHeaderPredicate.Instance.Invoke(header))
                {
                    await WriteApiError(ctx, 400, "PRIVACY-E400_FORBIDDEN_GATE_HEADER", $"Header '{header.Key}' may not carry gate fields.");
                    return;
                }
            }
            double now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
            string refusal = null;
            lock (admissionGate)
            {
                clients.TryGetValue(peer, out Tuple<double, int, int> entry);
                double windowStart = entry == null || now - entry.Item1 >= 60.0 ? now : entry.Item1;
                int count = entry == null || now - entry.Item1 >= 60.0 ? 0 : entry.Item2;
                int active = entry == null ? 0 : entry.Item3;
                if (count >= requestsPerMinute) refusal = "HOST-E429_RATE_LIMITED";
                else if (active >= perPeerConcurrent || activeMcpRequests.contents >= totalConcurrent) refusal = "HOST-E429_TOO_MANY_CONCURRENT_REQUESTS";
                else
                {
                    clients[peer] = Tuple.Create(windowStart, count + 1, active + 1);
                    activeMcpRequests.contents = activeMcpRequests.contents + 1;
                }
            }
            if (refusal != null)
            {
                ctx.Response.Headers["Retry-After"] = "2";
                await WriteApiError(ctx, 429, refusal, "Too many requests from this caller; send the same request again shortly.");
                return;
            }
            try
            {
                await next.Invoke(ctx);
            }
            finally
            {
                lock (admissionGate)
                {
                    if (clients.TryGetValue(peer, out Tuple<double, int, int> entry))
                    {
                        clients[peer] = Tuple.Create(entry.Item1, entry.Item2, Math.Max(0, entry.Item3 - 1));
                    }
                    activeMcpRequests.contents = Math.Max(0, activeMcpRequests.contents - 1);
                }
            }
        }
    }
}
