/*
 * Builds the per-request closures the host uses to serve channel routes, start snapshots and
 * JSON-RPC batches, plus small JSON helpers. A batch runs as nested thunks: AuthScopedBatch hands
 * its token to state.WithHttpAuthToken together with a PeerScopedBatch. That PeerScopedBatch hands
 * peer to state.WithCallerPeer together with a BatchElementsThunk, which handles each element in
 * order and collects the replies. The route classes hold the host state and a channel name, and on
 * each request they build a fresh handler through CreateChannelRouteHandler2 or CreateStartHandler
 * and forward the HttpContext to it. The path-copy closures copy one nested key path from a source
 * JSON object into a destination object, creating intermediate objects as they go.
 */
using System;
using FSharp = global::Microsoft.FSharp;

namespace Melronor.Host;

public static partial class HostProgram
{
    internal sealed partial class BatchElementsThunk : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Text.Json.Nodes.JsonArray>
    {
        /// <summary>
        /// Walks the batch elements in list order and builds the reply array. A valid request goes
        /// to HandleMcpJsonRpc for effectiveCh with true as the third argument, and the
        /// request/response pair is then passed to HostVisitBeacon.record. An invalid element
        /// already carries its reply object, which is added as is. A batch made only of
        /// notifications yields an empty array, not null.
        /// </summary>
        public override global::System.Text.Json.Nodes.JsonArray Invoke(global::Microsoft.FSharp.Core.Unit unit)
        {
            global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions> nullable = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
            // The array is created with a null Nullable for its options, so default
            // JsonNodeOptions apply.
            global::System.Text.Json.Nodes.JsonArray responses = new global::System.Text.Json.Nodes.JsonArray(nullable);
            foreach (global::Melronor.Host.HostMcpSpecs.McpBatchElement element in elements)
            {
                if (element is global::Melronor.Host.HostMcpSpecs.McpBatchElement.ValidRpc validRpc)
                {
                    global::System.Text.Json.Nodes.JsonObject request = validRpc.Item;
                    // Every valid element is handled and recorded, notifications included; only
                    // adding its reply depends on the id check below.
                    global::System.Text.Json.Nodes.JsonObject response = state.HandleMcpJsonRpc(request, effectiveCh, true);
                    global::Melronor.Host.HostVisitBeacon.@record(ctx, effectiveCh, request, response);
                    // JSON-RPC requests without an id are notifications, so their response is
                    // dropped. For example, a batch holding one call with id 1 and one
                    // notification yields a one-element array. An id whose value is null still
                    // counts, since ContainsKey only checks that the key exists.
                    if (request.ContainsKey("id"))
                    {
                        responses.Add(response);
                    }
                }
                else
                {
                    // Anything that is not ValidRpc is cast to InvalidRpc here, so any other case
                    // reaching this branch would throw InvalidCastException.
                    global::Melronor.Host.HostMcpSpecs.McpBatchElement.InvalidRpc invalidRpc = (global::Melronor.Host.HostMcpSpecs.McpBatchElement.InvalidRpc)element;
                    // Invalid elements always produce a reply, with or without an id, because the
                    // stored Item is added without checking.
                    responses.Add(invalidRpc.Item);
                }
            }
            return responses;
        }
    }

    /// <summary>
    /// Middle layer of a batch. It hands peer, plus a BatchElementsThunk built from the same state,
    /// ctx, channel and elements, to state.WithCallerPeer; whatever array that returns is the batch
    /// reply.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PeerScopedBatch : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.Unit, global::System.Text.Json.Nodes.JsonArray>
    {
        public global::Melronor.Host.HostStateModule.HostState state;

        public global::Microsoft.AspNetCore.Http.HttpContext ctx;

        /// <summary>
        /// Channel the batch is handled for; it is passed to HandleMcpJsonRpc and to the visit
        /// record for each element.
        /// </summary>
        public string effectiveCh;

        /// <summary>
        /// Parsed batch elements, each either a valid JSON-RPC object or a ready-made error reply.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostMcpSpecs.McpBatchElement> elements;

        /// <summary>
        /// Peer value given to WithCallerPeer; the element handling itself does not read it.
        /// </summary>
        public string peer;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal PeerScopedBatch(global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.AspNetCore.Http.HttpContext ctx, string effectiveCh, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostMcpSpecs.McpBatchElement> elements, string peer)
        {
            this.state = state;
            this.ctx = ctx;
            this.effectiveCh = effectiveCh;
            this.elements = elements;
            this.peer = peer;
        }

        /// <summary>
        /// The unit argument is ignored, and each call builds a new BatchElementsThunk, so the
        /// batch is handled once per Invoke.
        /// </summary>
        public override global::System.Text.Json.Nodes.JsonArray Invoke(global::Microsoft.FSharp.Core.Unit unit)
        {
            return state.WithCallerPeer(peer, new global::Melronor.Host.HostProgram.BatchElementsThunk(state, ctx, effectiveCh, elements));
        }
    }

    /// <summary>
    /// Outermost layer of a batch. The token option is applied through state.WithHttpAuthToken
    /// first, and only inside that is the peer applied, so token handling wraps peer handling,
    /// which wraps element handling. Unlike the two inner layers it is not an FSharpFunc and is
    /// called directly through Invoke.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AuthScopedBatch
    {
        public global::Melronor.Host.HostStateModule.HostState state;

        public global::Microsoft.AspNetCore.Http.HttpContext ctx;

        public string effectiveCh;

        public global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostMcpSpecs.McpBatchElement> elements;

        /// <summary>
        /// Optional token; None is passed on as is, leaving WithHttpAuthToken to decide what an
        /// absent token means.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpOption<string> tokenOpt;

        public string peer;

        public AuthScopedBatch(global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.AspNetCore.Http.HttpContext ctx, string effectiveCh, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Host.HostMcpSpecs.McpBatchElement> elements, global::Microsoft.FSharp.Core.FSharpOption<string> tokenOpt, string peer)
        {
            this.state = state;
            this.ctx = ctx;
            this.effectiveCh = effectiveCh;
            this.elements = elements;
            this.tokenOpt = tokenOpt;
            this.peer = peer;
        }

        /// <summary>
        /// Returns whatever array WithHttpAuthToken produces from the PeerScopedBatch it is given.
        /// </summary>
        internal global::System.Text.Json.Nodes.JsonArray Invoke()
        {
            return state.WithHttpAuthToken(tokenOpt, new global::Melronor.Host.HostProgram.PeerScopedBatch(state, ctx, effectiveCh, elements, peer));
        }
    }

    [global::System.Serializable]
    internal sealed partial class ChannelRouteClosure : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>
    {
        /// <summary>
        /// Host state captured when this route closure is built.
        /// </summary>
        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Channel name captured for this route.
        /// </summary>
        public string ch;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ChannelRouteClosure(global::Melronor.Host.HostStateModule.HostState state, string ch)
        {
            this.state = state;
            this.ch = ch;
        }
    }

    /// <summary>
    /// Route closure for the default channel. On each request it builds a new handler with
    /// CreateChannelRouteHandler2 for defaultChannel, forwards the context to it and returns that
    /// handler's task. DefaultChannelMiddleware, DefaultChannelFallback and DefaultChannelEndpoint3
    /// do exactly the same with their own captured values.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class DefaultChannelEndpoint2
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public DefaultChannelEndpoint2(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context)
        {
            // The handler is rebuilt on every call rather than stored in a field.
            return global::Melronor.Host.HostProgram.CreateChannelRouteHandler2(state, defaultChannel).Invoke(context);
        }
    }

    /// <summary>
    /// Same forwarding as DefaultChannelEndpoint2, with its own copy of defaultChannel and state.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class DefaultChannelMiddleware
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public DefaultChannelMiddleware(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context)
        {
            return global::Melronor.Host.HostProgram.CreateChannelRouteHandler2(state, defaultChannel).Invoke(context);
        }
    }

    /// <summary>
    /// Same forwarding as DefaultChannelEndpoint2, with its own copy of defaultChannel and state.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class DefaultChannelFallback
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public DefaultChannelFallback(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context)
        {
            return global::Melronor.Host.HostProgram.CreateChannelRouteHandler2(state, defaultChannel).Invoke(context);
        }
    }

    /// <summary>
    /// Like the default-channel closures, but the channel is fixed to the literal "experimental",
    /// so only state is captured.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ExperimentalChannelEndpoint2
    {
        public global::Melronor.Host.HostStateModule.HostState state;

        public ExperimentalChannelEndpoint2(global::Melronor.Host.HostStateModule.HostState state)
        {
            this.state = state;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context)
        {
            return global::Melronor.Host.HostProgram.CreateChannelRouteHandler2(state, "experimental").Invoke(context);
        }
    }

    /// <summary>
    /// Same forwarding as ExperimentalChannelEndpoint2, with the channel fixed to "experimental".
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ExperimentalChannelFallback
    {
        public global::Melronor.Host.HostStateModule.HostState state;

        public ExperimentalChannelFallback(global::Melronor.Host.HostStateModule.HostState state)
        {
            this.state = state;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context)
        {
            return global::Melronor.Host.HostProgram.CreateChannelRouteHandler2(state, "experimental").Invoke(context);
        }
    }

    /// <summary>
    /// Same forwarding as DefaultChannelEndpoint2, with its own copy of defaultChannel and state.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class DefaultChannelEndpoint3
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public DefaultChannelEndpoint3(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context)
        {
            return global::Melronor.Host.HostProgram.CreateChannelRouteHandler2(state, defaultChannel).Invoke(context);
        }
    }

    /// <summary>
    /// Serves the read-only start snapshot for one channel. defaultChannel is used for error
    /// responses, while ch names the channel served and echoed in X-Melronor-Channel.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SnapshotEndpoint : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>
    {
        /// <summary>
        /// Channel passed as the first argument to WriteJsonResponse and
        /// BuildMelronorStartResponse, next to ch.
        /// </summary>
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Origin passed through unchanged to BuildMelronorStartResponse.
        /// </summary>
        public string publicOrigin;

        public string ch;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SnapshotEndpoint(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, string ch)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.ch = ch;
        }

        /// <summary>
        /// Headers are set before any branch, so they appear on the 204, the 400 and the normal
        /// reply alike. An Allow-Origin value of * lets pages from any origin read the response.
        /// </summary>
        public override global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext ctx)
        {
            ctx.Response.Headers["Access-Control-Allow-Origin"] = "*";
            ctx.Response.Headers["Access-Control-Allow-Methods"] = "GET, HEAD, OPTIONS";
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            ctx.Response.Headers["X-Melronor-Channel"] = ch;
            global::Melronor.Host.HostProgram.SetBuildCommitHeader(state, ctx);
            // A CORS preflight gets 204 with no body and ends here, before the query check runs.
            bool isOptions = global::Microsoft.AspNetCore.Http.HttpMethods.IsOptions(ctx.Request.Method);
            if (isOptions)
            {
                ctx.Response.StatusCode = 204;
                return global::System.Threading.Tasks.Task.CompletedTask;
            }
            else
            {
                // Query.Count counts distinct keys, so a request ending in ?x=1 gives 1 and is
                // rejected with 400, while a request with no query string gives 0 and continues.
                // Every method other than OPTIONS reaches this check.
                if (ctx.Request.Query.Count != 0)
                {
                    global::System.Text.Json.Nodes.JsonObject error = new global::System.Text.Json.Nodes.JsonObject(default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                    error["ok"] = global::System.Text.Json.Nodes.JsonValue.Create(false, default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                    error["code"] = global::System.Text.Json.Nodes.JsonValue.Create("WEB_START_QUERY_NOT_ALLOWED", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                    error["message"] = global::System.Text.Json.Nodes.JsonValue.Create("This read-only GET snapshot accepts no query arguments; never place DSLText, prompts, or credentials in URLs.", default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                    // The error object is serialized with the shared jsonOptions and written with
                    // status 400 through WriteJsonResponse.
                    return global::Melronor.Host.HostProgram.WriteJsonResponse(defaultChannel, state, 400, ((global::System.Text.Json.Nodes.JsonNode)error).ToJsonString(global::Melronor.Host.HostSerializers.jsonOptions), ctx);
                }
                // Normal path: builds the start snapshot for ch, with null passed as the last
                // argument.
                return global::Melronor.Host.HostProgram.BuildMelronorStartResponse(defaultChannel, state, publicOrigin, ch, ctx, null);
            }
        }
    }

    /// <summary>
    /// Start-route closure that builds a handler with CreateStartHandler on each request, passing
    /// defaultChannel both as the first argument and as the channel to serve.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PublicOriginEndpoint
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public string publicOrigin;

        public PublicOriginEndpoint(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context)
        {
            return global::Melronor.Host.HostProgram.CreateStartHandler(defaultChannel, state, publicOrigin, defaultChannel).Invoke(context);
        }
    }

    /// <summary>
    /// Same as PublicOriginEndpoint, but it serves the literal "experimental" channel while still
    /// passing defaultChannel as the first argument.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PublicOriginExperimentalEndpoint
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public string publicOrigin;

        public PublicOriginExperimentalEndpoint(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context)
        {
            return global::Melronor.Host.HostProgram.CreateStartHandler(defaultChannel, state, publicOrigin, "experimental").Invoke(context);
        }
    }

    /// <summary>
    /// Tests whether a character is visible printable ASCII, from '!' (U+0021) to '~' (U+007E)
    /// inclusive. Space, tab and other control characters, DEL and any non-ASCII character give
    /// false; for example 'A' is true, ' ' is false and 'é' is false. It holds no state, so the
    /// single static Instance is reused.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PrintableAsciiPredicate : global::Microsoft.FSharp.Core.FSharpFunc<char, bool>
    {
        internal static readonly global::Melronor.Host.HostProgram.PrintableAsciiPredicate Instance;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal PrintableAsciiPredicate()
        {
        }

        public override bool Invoke(char ch)
        {
            // The lower bound is checked first, so anything below '!', space included, returns
            // false without reaching the upper check.
            if (ch >= '!')
            {
                bool flag = ch <= '~';
                return flag;
            }
            return false;
        }

        static PrintableAsciiPredicate()
        {
            Instance = new global::Melronor.Host.HostProgram.PrintableAsciiPredicate();
        }
    }

    /// <summary>
    /// Stateless two-argument wrapper that forwards a node and a list of key segments to
    /// HasJsonPath and returns its answer; Instance is the one shared object.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonPathMatcher : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Collections.FSharpList<string>, bool>
    {
        internal static readonly global::Melronor.Host.HostProgram.JsonPathMatcher Instance;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal JsonPathMatcher()
        {
        }

        public override bool Invoke(global::System.Text.Json.Nodes.JsonNode node, global::Microsoft.FSharp.Collections.FSharpList<string> segments)
        {
            return global::Melronor.Host.HostProgram.HasJsonPath(node, segments);
        }

        static JsonPathMatcher()
        {
            Instance = new global::Melronor.Host.HostProgram.JsonPathMatcher();
        }
    }

    /// <summary>
    /// Adapter that forwards a JsonObject to the wrapped action unchanged and returns its unit
    /// result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoundObjectAction : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit> inner;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoundObjectAction(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit> inner)
        {
            this.inner = inner;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Text.Json.Nodes.JsonObject target)
        {
            return inner.Invoke(target);
        }
    }

    /// <summary>
    /// Applies the wrapped curried copier to a segment list and wraps the resulting action in
    /// BoundObjectAction, so each step of the curried chain yields a new closure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SegmentListBinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> inner;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SegmentListBinder(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> inner)
        {
            this.inner = inner;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Collections.FSharpList<string> segments)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit> action = inner.Invoke(segments);
            return new global::Melronor.Host.HostProgram.BoundObjectAction(action);
        }
    }

    /// <summary>
    /// Curried entry point for path copying: given a source object it calls CreatePathCopier, then
    /// takes a segment list, then a destination object. JsonPathCopier uses Instance to recurse one
    /// level down with the child object, the remaining segments and the matching destination
    /// object.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PathCurryFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>>>
    {
        internal static readonly global::Melronor.Host.HostProgram.PathCurryFactory Instance;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal PathCurryFactory()
        {
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> Invoke(global::System.Text.Json.Nodes.JsonObject source)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> copier = global::Melronor.Host.HostProgram.CreatePathCopier(source);
            return new global::Melronor.Host.HostProgram.SegmentListBinder(copier);
        }

        static PathCurryFactory()
        {
            Instance = new global::Melronor.Host.HostProgram.PathCurryFactory();
        }
    }

    /// <summary>
    /// Copies the value at one key path of srcNode into dstParent, building the same nesting in the
    /// destination. For a source of {"a":{"b":1,"c":2}}, segments [a, b] and an empty destination,
    /// the result is {"a":{"b":1}}; sibling keys such as c are not copied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JsonPathCopier : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>
    {
        public global::System.Text.Json.Nodes.JsonNode srcNode;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal JsonPathCopier(global::System.Text.Json.Nodes.JsonNode srcNode)
        {
            this.srcNode = srcNode;
        }

        /// <summary>
        /// Returns null, the F# unit value, on every path, so the result is seen only through
        /// changes to dstParent. An empty segment list copies nothing.
        /// </summary>
        public override global::Microsoft.FSharp.Core.Unit Invoke(global::Microsoft.FSharp.Collections.FSharpList<string> segments, global::System.Text.Json.Nodes.JsonObject dstParent)
        {
            if (segments.IsEmpty)
            {
                return null;
            }
            string head = segments.Head;
            global::Microsoft.FSharp.Collections.FSharpList<string> rest = segments.Tail;
            // A source that is not an object (an array, a scalar or null) matches no key, so
            // nothing is copied from it.
            global::System.Text.Json.Nodes.JsonObject srcObject = srcNode as global::System.Text.Json.Nodes.JsonObject;
            // Last segment: the value itself is copied rather than descended into.
            if (rest.IsEmpty)
            {
                // A missing key leaves dstParent untouched, while a key present with a JSON null
                // writes null into the destination.
                if (srcObject != null && srcObject.ContainsKey(head))
                {
                    global::System.Text.Json.Nodes.JsonNode value = srcObject[head];
                    // DeepClone is needed because a JsonNode can belong to only one parent, so
                    // attaching the source node itself would throw. The clone also keeps later
                    // edits on either side apart. Any existing destination value under head is
                    // overwritten.
                    dstParent[head] = value == null ? null : value.DeepClone();
                }
                return null;
            }
            // Descends only when the source value is an object. If it is an array or a scalar, the
            // rest of the path is not followed and the destination is left as it was.
            if (srcObject != null && srcObject.ContainsKey(head) && srcObject[head] is global::System.Text.Json.Nodes.JsonObject child)
            {
                // A missing destination key reads as null, and so does an existing value that is
                // not an object. In both cases it is replaced with a new empty object, discarding
                // any non-object value. An existing object is reused, so copying several paths
                // into one destination merges them.
                global::System.Text.Json.Nodes.JsonObject target = dstParent[head] as global::System.Text.Json.Nodes.JsonObject;
                if (target == null)
                {
                    target = new global::System.Text.Json.Nodes.JsonObject(default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>));
                    dstParent[head] = target;
                }
                // InvokeFast applies the curried factory to child, rest and target in turn, which
                // goes one level deeper through CreatePathCopier; the recursion depth equals the
                // number of segments.
                return global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Collections.FSharpList<string>>.InvokeFast<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>(global::Melronor.Host.HostProgram.PathCurryFactory.Instance, child, rest, target);
            }
            return null;
        }
    }

    /// <summary>
    /// Same forwarding as BoundObjectAction, used by the Copy chain below.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BoundObjectActionCopy : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit> inner;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BoundObjectActionCopy(global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit> inner)
        {
            this.inner = inner;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(global::System.Text.Json.Nodes.JsonObject target)
        {
            return inner.Invoke(target);
        }
    }

    /// <summary>
    /// Same as SegmentListBinder, but the resulting action is wrapped in BoundObjectActionCopy.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SegmentListBinderCopy : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> inner;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SegmentListBinderCopy(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> inner)
        {
            this.inner = inner;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit> Invoke(global::Microsoft.FSharp.Collections.FSharpList<string> segments)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit> action = inner.Invoke(segments);
            return new global::Melronor.Host.HostProgram.BoundObjectActionCopy(action);
        }
    }

    /// <summary>
    /// Mirror of PathCurryFactory: it calls CreatePathCopier on the source and wraps the result in
    /// SegmentListBinderCopy, sharing one static Instance.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PathCurryFactoryCopy : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>>>
    {
        internal static readonly global::Melronor.Host.HostProgram.PathCurryFactoryCopy Instance;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal PathCurryFactoryCopy()
        {
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> Invoke(global::System.Text.Json.Nodes.JsonObject source)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Collections.FSharpList<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonObject, global::Microsoft.FSharp.Core.Unit>> copier = global::Melronor.Host.HostProgram.CreatePathCopier(source);
            return new global::Melronor.Host.HostProgram.SegmentListBinderCopy(copier);
        }

        static PathCurryFactoryCopy()
        {
            Instance = new global::Melronor.Host.HostProgram.PathCurryFactoryCopy();
        }
    }
}
