/*
 * Screens incoming HTTP requests and supplies the small F# function objects the host's request
 * handling uses. HostRequestMiddleware works out the caller's peer address and sorts the trimmed
 * path into groups. HILS stream paths get streaming headers and go straight on. MCP, host API and
 * listed JSON resource paths are handed to HandleMcpEntry together with the shared admission
 * state, and everything else passes through untouched. LocalAgentRoutingMiddleware rejects
 * local-agent paths when that mode is off, then picks RouteRequest or RouteStandardRequest. The
 * remaining classes wrap predicates, forwarding closures, decoding, no-store caching, an
 * owner-token check and JSON channel output.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// Holds per-host settings plus mutable admission state, and runs the path-based gate in
        /// front of the MCP and host endpoints.
        /// </summary>
        internal sealed class HostRequestMiddleware
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public FSharpSet<string> allowedOrigins;
            public int requestsPerMinute;
            public int perPeerConcurrent;
            public int totalConcurrent;
            /// <summary>
            /// The gate object, the clients dictionary and the activeMcpRequests ref are reference
            /// objects passed unchanged to HandleMcpEntry, so any change made through them is seen
            /// by every holder of the same instances.
            /// </summary>
            public object admissionGate;
            public Dictionary<string, Tuple<double, int, int>> clients;
            public FSharpRef<int> activeMcpRequests;
            public FSharpSet<string> allowedRequestHeaders;

            public HostRequestMiddleware(
                string defaultChannel,
                HostStateModule.HostState state,
                FSharpSet<string> allowedOrigins,
                int requestsPerMinute,
                int perPeerConcurrent,
                int totalConcurrent,
                object admissionGate,
                Dictionary<string, Tuple<double, int, int>> clients,
                FSharpRef<int> activeMcpRequests,
                FSharpSet<string> allowedRequestHeaders)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.allowedOrigins = allowedOrigins;
                this.requestsPerMinute = requestsPerMinute;
                this.perPeerConcurrent = perPeerConcurrent;
                this.totalConcurrent = totalConcurrent;
                this.admissionGate = admissionGate;
                this.clients = clients;
                this.activeMcpRequests = activeMcpRequests;
                this.allowedRequestHeaders = allowedRequestHeaders;
            }

            internal Task Invoke(HttpContext ctx, RequestDelegate next)
            {
                IPAddress remote = ctx.Connection.RemoteIpAddress;
                string peer;
                if (remote == null)
                    peer = "unknown-peer";
                else if (remote.IsIPv4MappedToIPv6)
                    peer = remote.MapToIPv4().ToString();
                else
                    peer = remote.ToString();
                // Stored in Items so handlers further down the pipeline can read the same peer key
                // without recomputing it.
                ctx.Items["melronor.mcp.peer"] = peer;

                // Trailing slashes are removed, so "/mcp/" matches "/mcp". A bare "/" becomes an
                // empty string here, unlike in LocalAgentRoutingMiddleware.
                string normPath = ctx.Request.Path.Value.TrimEnd('/');
                bool mcpPath =
                    string.Equals(normPath, "/mcp", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(normPath, "/mcp-exp", StringComparison.OrdinalIgnoreCase)
                    || HostPrivacy.isZeroRetentionMcpPath(normPath);
                bool apiHostPath =
                    string.Equals(normPath, "/api/host", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(normPath, "/api/host-exp", StringComparison.OrdinalIgnoreCase);
                // The trailing slash in the prefix means only sub-paths count. "/api/hils/" trims
                // to "/api/hils" and is not treated as a stream path.
                bool hilsStreamPath = normPath.StartsWith("/api/hils/", StringComparison.OrdinalIgnoreCase);
                bool hilsJsonResourcePath =
                    string.Equals(normPath, "/api/scada/render", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(normPath, "/api/scada/stage", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(normPath, "/api/studio/engine", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(normPath, "/api/studio/pc-control/plan", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(normPath, "/api/studio/pc-control/app-package", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(normPath, "/api/studio/capabilities", StringComparison.OrdinalIgnoreCase)
                    || normPath.StartsWith("/api/studio/demo/", StringComparison.OrdinalIgnoreCase)
                    || normPath.StartsWith("/api/studio/virtual-kit/", StringComparison.OrdinalIgnoreCase)
                    || normPath.StartsWith("/api/sils/", StringComparison.OrdinalIgnoreCase)
                    || normPath.StartsWith("/api/plc/", StringComparison.OrdinalIgnoreCase);

                // Stream paths return before HandleMcpEntry is reached. They skip the admission
                // checks and only gain headers that disable caching and proxy buffering and name
                // the channel.
                if (hilsStreamPath)
                {
                    ctx.Response.Headers["Cache-Control"] = "no-cache";
                    ctx.Response.Headers["X-Accel-Buffering"] = "no";
                    ctx.Response.Headers["X-Melronor-Channel"] = defaultChannel;
                    // A null FSharpOption is F# None, so X-Build-Commit is written only when a
                    // commit value is present.
                    FSharpOption<string> buildCommit = state.buildCommitOpt;
                    if (buildCommit != null)
                        ctx.Response.Headers["X-Build-Commit"] = buildCommit.Value;
                    return next.Invoke(ctx);
                }

                // Requests outside the MCP, host API and JSON resource groups reach the next
                // middleware with no headers added and no admission work done.
                if (!mcpPath && !apiHostPath && !hilsJsonResourcePath)
                    return next.Invoke(ctx);

                // mcpPath is not passed on. When both apiHostPath and hilsJsonResourcePath are
                // false, the request got here because it is an MCP path.
                return HandleMcpEntry(
                    defaultChannel,
                    state,
                    allowedOrigins,
                    requestsPerMinute,
                    perPeerConcurrent,
                    totalConcurrent,
                    admissionGate,
                    clients,
                    allowedRequestHeaders,
                    ctx,
                    next,
                    peer,
                    normPath,
                    apiHostPath,
                    hilsJsonResourcePath,
                    activeMcpRequests,
                    null);
            }
        }

        internal sealed class ExplicitOriginPredicate : FSharpFunc<string, bool>
        {
            public string norm;

            internal ExplicitOriginPredicate(string norm)
            {
                this.norm = norm;
            }

            public override bool Invoke(string origin)
            {
                return string.Equals(origin, norm, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// True only for strings containing a non-whitespace character. The shared Instance is
        /// reused because the predicate holds no state.
        /// </summary>
        internal sealed class NonBlankPredicate : FSharpFunc<string, bool>
        {
            internal NonBlankPredicate()
            {
            }

            public override bool Invoke(string value)
            {
                return !string.IsNullOrWhiteSpace(value);
            }

            internal static readonly NonBlankPredicate Instance = new NonBlankPredicate();
        }

        /// <summary>
        /// Flags a header whose name is in HostPrivacy.forbiddenGateFields and that carries a real
        /// value.
        /// </summary>
        internal sealed class ForbiddenGateHeaderPredicate : FSharpFunc<KeyValuePair<string, StringValues>, bool>
        {
            internal ForbiddenGateHeaderPredicate()
            {
            }

            public override bool Invoke(KeyValuePair<string, StringValues> kv)
            {
                // The name is trimmed and lower-cased before the lookup, so " X-Name " and
                // "x-name" hit the same entry.
                string key = kv.Key.Trim().ToLowerInvariant();
                if (HostPrivacy.forbiddenGateFields.Contains(key))
                {
                    // A forbidden header sent with only empty or whitespace values does not count.
                    // At least one value must be non-blank.
                    return SeqModule.Exists<string>(NonBlankPredicate.Instance, (IEnumerable<string>)kv.Value);
                }
                return false;
            }

            internal static readonly ForbiddenGateHeaderPredicate Instance = new ForbiddenGateHeaderPredicate();
        }

        /// <summary>
        /// Captures the context and next delegate so F# code can continue the pipeline later by
        /// calling it with unit. The Retry, Log, Trace, Audit and Metrics variants below do exactly
        /// the same.
        /// </summary>
        internal sealed class ForwardRequestClosure : FSharpFunc<Unit, Task>
        {
            public HttpContext ctx;
            public RequestDelegate next;

            internal ForwardRequestClosure(HttpContext ctx, RequestDelegate next)
            {
                this.ctx = ctx;
                this.next = next;
            }

            public override Task Invoke(Unit unit)
            {
                return next.Invoke(ctx);
            }
        }

        /// <summary>
        /// Same forwarding behaviour as ForwardRequestClosure, kept as its own type.
        /// </summary>
        internal sealed class ForwardRequestRetryClosure : FSharpFunc<Unit, Task>
        {
            public HttpContext ctx;
            public RequestDelegate next;

            internal ForwardRequestRetryClosure(HttpContext ctx, RequestDelegate next)
            {
                this.ctx = ctx;
                this.next = next;
            }

            public override Task Invoke(Unit unit)
            {
                return next.Invoke(ctx);
            }
        }

        /// <summary>
        /// Same forwarding behaviour as ForwardRequestClosure.
        /// </summary>
        internal sealed class ForwardRequestLogClosure : FSharpFunc<Unit, Task>
        {
            public HttpContext ctx;
            public RequestDelegate next;

            internal ForwardRequestLogClosure(HttpContext ctx, RequestDelegate next)
            {
                this.ctx = ctx;
                this.next = next;
            }

            public override Task Invoke(Unit unit)
            {
                return next.Invoke(ctx);
            }
        }

        /// <summary>
        /// Same forwarding behaviour as ForwardRequestClosure.
        /// </summary>
        internal sealed class ForwardRequestTraceClosure : FSharpFunc<Unit, Task>
        {
            public HttpContext ctx;
            public RequestDelegate next;

            internal ForwardRequestTraceClosure(HttpContext ctx, RequestDelegate next)
            {
                this.ctx = ctx;
                this.next = next;
            }

            public override Task Invoke(Unit unit)
            {
                return next.Invoke(ctx);
            }
        }

        internal sealed partial class OwnerRequestClosure : FSharpFunc<Unit, Task>
        {
            public HttpContext ctx;
            public RequestDelegate next;
            /// <summary>
            /// Captures the owner flag worked out for this request alongside the context and next
            /// delegate.
            /// </summary>
            public bool isOwnerReq;

            internal OwnerRequestClosure(HttpContext ctx, RequestDelegate next, bool isOwnerReq)
            {
                this.ctx = ctx;
                this.next = next;
                this.isOwnerReq = isOwnerReq;
            }
        }

        /// <summary>
        /// Same forwarding behaviour as ForwardRequestClosure.
        /// </summary>
        internal sealed class ForwardRequestAuditClosure : FSharpFunc<Unit, Task>
        {
            public HttpContext ctx;
            public RequestDelegate next;

            internal ForwardRequestAuditClosure(HttpContext ctx, RequestDelegate next)
            {
                this.ctx = ctx;
                this.next = next;
            }

            public override Task Invoke(Unit unit)
            {
                return next.Invoke(ctx);
            }
        }

        /// <summary>
        /// Same forwarding behaviour as ForwardRequestClosure.
        /// </summary>
        internal sealed class ForwardRequestMetricsClosure : FSharpFunc<Unit, Task>
        {
            public HttpContext ctx;
            public RequestDelegate next;

            internal ForwardRequestMetricsClosure(HttpContext ctx, RequestDelegate next)
            {
                this.ctx = ctx;
                this.next = next;
            }

            public override Task Invoke(Unit unit)
            {
                return next.Invoke(ctx);
            }
        }

        /// <summary>
        /// Routes requests when the host may run in local agent mode. It carries the public origin,
        /// extra allowed origins and the expected local-agent token for RouteRequest.
        /// </summary>
        internal sealed class LocalAgentRoutingMiddleware
        {
            public string publicOrigin;
            public FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;

            public LocalAgentRoutingMiddleware(string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext ctx, RequestDelegate next)
            {
                // A null path is treated as empty so the string checks below cannot throw.
                string rawPath = ctx.Request.Path.Value ?? "";
                // Trimming only when the path is longer than one character keeps a bare "/" as "/"
                // rather than emptying it.
                string normPath = rawPath.Length > 1 ? rawPath.TrimEnd('/') : rawPath;
                bool zeroOptIn = HostPrivacy.hasZeroRetentionOptIn(ctx);
                // Both conditions are needed. With local agent mode off, IsLocalAgentRoute is
                // never consulted.
                bool localAgentRoute = HostPrivacy.isLocalAgentMode() && IsLocalAgentRoute(normPath);
                // The HILS token is checked only for "/api/hils" and its sub-paths.
                // Short-circuiting skips the token lookup for every other path.
                bool hilsTokenValid =
                    (normPath.Equals("/api/hils", StringComparison.OrdinalIgnoreCase)
                     || normPath.StartsWith("/api/hils/", StringComparison.OrdinalIgnoreCase))
                    && HostHils.hasValidConfiguredHilsToken(ctx);

                // This test uses the raw path and a prefix with a trailing slash. "/local-agent"
                // alone does not match and falls through to standard routing.
                if (rawPath.StartsWith("/local-agent/", StringComparison.OrdinalIgnoreCase) && !HostPrivacy.isLocalAgentMode())
                {
                    return WriteApiError(ctx, 404, "LOCAL_AGENT_DISABLED", "Local agent endpoints are only active when started with --local-agent.");
                }

                // Only local-agent routes receive the origins and expected token.
                // RouteStandardRequest gets just the path, opt-in and HILS token flags.
                if (localAgentRoute)
                {
                    return RouteRequest(publicOrigin, explicitOrigins, localAgentExpectedToken, ctx, next, normPath, zeroOptIn, hilsTokenValid, null);
                }

                return RouteStandardRequest(ctx, next, normPath, zeroOptIn, hilsTokenValid, null);
            }
        }

        /// <summary>
        /// F# function object turning a byte array into text with the encoding captured at
        /// construction.
        /// </summary>
        internal sealed class BytesToTextDecoder : FSharpFunc<byte[], string>
        {
            public Encoding encoding;

            internal BytesToTextDecoder(Encoding encoding)
            {
                this.encoding = encoding;
            }

            public override string Invoke(byte[] bytes)
            {
                return encoding.GetString(bytes);
            }
        }

        /// <summary>
        /// Response-starting callback that forces Cache-Control back to no-store just before
        /// headers are sent.
        /// </summary>
        internal sealed class NoStoreHeaderCallback
        {
            public HttpContext ctx;

            public NoStoreHeaderCallback(HttpContext ctx)
            {
                this.ctx = ctx;
            }

            internal Task Invoke()
            {
                ctx.Response.Headers["Cache-Control"] = "no-store";
                return Task.CompletedTask;
            }
        }

        internal sealed class HandlerAdapter : FSharpFunc<HttpContext, Task>
        {
            public FSharpFunc<HttpContext, Task> handler;

            internal HandlerAdapter(FSharpFunc<HttpContext, Task> handler)
            {
                this.handler = handler;
            }

            public override Task Invoke(HttpContext ctx)
            {
                // Set now and again in OnStarting, so if the inner handler rewrites Cache-Control,
                // no-store still wins when headers go out.
                ctx.Response.Headers["Cache-Control"] = "no-store";
                ctx.Response.OnStarting(new Func<Task>(new NoStoreHeaderCallback(ctx).Invoke));
                // Only the second item of the auth check's tuple decides access. When it is false,
                // the wrapped handler never runs and a 403 API error is written instead.
                if (HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2)
                {
                    return handler.Invoke(ctx);
                }
                return WriteApiError(
                    ctx,
                    403,
                    "HOST-E403_UNAUTHORIZED_PRINCIPAL",
                    "Verified owner credentials are required to read private workspace exports or webhook events.");
            }
        }

        /// <summary>
        /// Two-argument optimized F# closure that writes a JSON node as the response for a named
        /// channel.
        /// </summary>
        internal sealed class ChannelJsonHandler : OptimizedClosures.FSharpFunc<string, JsonNode, Task>
        {
            public HostStateModule.HostState state;
            public HttpContext ctx;

            internal ChannelJsonHandler(HostStateModule.HostState state, HttpContext ctx)
            {
                this.state = state;
                this.ctx = ctx;
            }

            public override Task Invoke(string channelName, JsonNode node)
            {
                // Headers are set before serialization starts, because once the body begins
                // streaming the headers are already sent.
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.Headers["X-Melronor-Channel"] = channelName;
                SetBuildCommitHeader(state, ctx);
                // Uses the shared host JSON options. CancellationToken.None means an aborted
                // request does not cancel the serialization call itself.
                return JsonSerializer.SerializeAsync<JsonNode>(ctx.Response.Body, node, HostSerializers.jsonOptions, CancellationToken.None);
            }
        }

        /// <summary>
        /// Wraps another string-to-string F# function and calls it unchanged.
        /// </summary>
        internal sealed class ForwardStringFunction : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> inner;

            internal ForwardStringFunction(FSharpFunc<string, string> inner)
            {
                this.inner = inner;
            }

            public override string Invoke(string value)
            {
                return inner.Invoke(value);
            }
        }

        internal sealed partial class CurriedStringFunction2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Holds a curried function that takes two strings one at a time and returns a string.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
        }
    }
}
