/*
 * Turns captured host settings into ASP.NET Core request delegates and builds the layered MCP
 * JSON-RPC call. Each handler class stores a channel name and a HostState, plus a public origin,
 * an explicit origin list and a local agent token in some classes. Its Invoke passes those values
 * and the incoming HttpContext to one HostProgram method. Several classes share a target and
 * differ only in name, so different routes get the same behavior. The thunk classes nest so that a
 * JSON-RPC node reaches HandleMcpJsonRpc only through WithHttpAuthToken and then WithCallerPeer.
 */
using System;

using System.Text.Json.Nodes;

using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;

using Microsoft.FSharp.Collections;

using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostProgram
  {
    /// <summary>
    /// Request delegate target that sends every request to DeleteStagingTransaction with all five
    /// stored values and the context, so that method gets the origin settings and the expected
    /// token as well as the channel and state. It keeps no per-request data; the same instance can
    /// serve any number of requests.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class RootRequestHandler
    {
      /// <summary>
      /// Channel name passed first to the target; this class never reads or changes it.
      /// </summary>
      public string defaultChannel;
      /// <summary>
      /// Host state object handed to the target on each call; requests served by this handler all
      /// get the same reference.
      /// </summary>
      public HostStateModule.HostState state;
      /// <summary>
      /// Origin value forwarded unchanged; no comparison with the request's headers happens in this
      /// class.
      /// </summary>
      public string publicOrigin;
      /// <summary>
      /// Immutable F# list of origins, forwarded as is; an empty list is passed on like any other.
      /// </summary>
      public FSharpList<string> explicitOrigins;
      /// <summary>
      /// Token forwarded to the target without being checked here, so any check of a request
      /// credential against it lives in DeleteStagingTransaction.
      /// </summary>
      public string localAgentExpectedToken;

      /// <summary>
      /// Stores the arguments without validation; a null passed here reaches the target on every
      /// request.
      /// </summary>
      public RootRequestHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      /// <summary>
      /// Has the shape of a RequestDelegate (HttpContext in, Task out) and returns the target's
      /// Task directly instead of awaiting it.
      /// </summary>
      internal Task Invoke(HttpContext delegateArg0)
      {
        return DeleteStagingTransaction(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
      }
    }

    /// <summary>
    /// Sends each request to ListShellDescriptors with only the channel and state.
    /// ChannelStatusHandler and ChannelInfoHandler have the same fields and call the same method,
    /// so all three give identical results for the same request.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ChannelRequestHandler2
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      /// <summary>
      /// Keeps the two values for later requests; nothing is computed at construction.
      /// </summary>
      public ChannelRequestHandler2(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      /// <summary>
      /// No origin list or token is captured, so the call carries only the channel, state and
      /// context.
      /// </summary>
      internal Task Invoke(HttpContext delegateArg0)
      {
        return ListShellDescriptors(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Same behavior as ChannelRequestHandler2: stores channel and state and forwards to
    /// ListShellDescriptors.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ChannelStatusHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public ChannelStatusHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      /// <summary>
      /// Returns the Task from ListShellDescriptors unchanged.
      /// </summary>
      internal Task Invoke(HttpContext delegateArg0)
      {
        return ListShellDescriptors(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Third class with the ListShellDescriptors forwarding; only the type name differs from
    /// ChannelStatusHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ChannelInfoHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public ChannelInfoHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return ListShellDescriptors(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Calls CreateShellDescriptorsRouteHandler with all five stored values and a final argument of
    /// true, then invokes the resulting handler with the context. TrustedOriginProbeHandler does
    /// the same. UntrustedOriginHandler and UntrustedOriginProbeHandler differ only by passing
    /// false.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class TrustedOriginHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      /// <summary>
      /// Captures the full set of settings because the factory method needs all of them, unlike the
      /// list and get handlers.
      /// </summary>
      public TrustedOriginHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // The factory runs again on every request, and its result is used once and then dropped.
        // The literal true is the only difference from the Untrusted handlers.
        return CreateShellDescriptorsRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, true).Invoke(delegateArg0);
      }
    }

    /// <summary>
    /// Same factory call with true as TrustedOriginHandler, so the two give the same result for the
    /// same request.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class TrustedOriginProbeHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public TrustedOriginProbeHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // Builds the route handler and invokes it with the context in one expression; its Task is
        // returned unawaited.
        return CreateShellDescriptorsRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, true).Invoke(delegateArg0);
      }
    }

    /// <summary>
    /// Sends each request to GetShellDescriptor with the channel and state.
    /// ChannelJsonStatusHandler and ChannelJsonInfoHandler do exactly the same.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ChannelJsonHandler3
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public ChannelJsonHandler3(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // Any identifier for the descriptor must come from the context, because the handler passes
        // nothing else.
        return GetShellDescriptor(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Same GetShellDescriptor forwarding as ChannelJsonHandler3.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ChannelJsonStatusHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public ChannelJsonStatusHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return GetShellDescriptor(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Third copy of the GetShellDescriptor forwarding; only the class name differs.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ChannelJsonInfoHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public ChannelJsonInfoHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return GetShellDescriptor(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Like TrustedOriginHandler but passes false as the last argument to
    /// CreateShellDescriptorsRouteHandler, so the factory receives the same settings with the flag
    /// cleared.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class UntrustedOriginHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public UntrustedOriginHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // false here is what separates this route from the pair that passes true; everything else
        // in the call is identical.
        return CreateShellDescriptorsRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, false).Invoke(delegateArg0);
      }
    }

    /// <summary>
    /// Same factory call with false as UntrustedOriginHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class UntrustedOriginProbeHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public UntrustedOriginProbeHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return CreateShellDescriptorsRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, false).Invoke(delegateArg0);
      }
    }

    /// <summary>
    /// Sends each request to DeleteShellDescriptor with the channel, state, origin settings, token
    /// and context. AuthorizedStatusHandler has the same body.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class AuthorizedRequestHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public AuthorizedRequestHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // Origins and token are passed along with the context, so any origin or token decision for
        // the delete is made inside DeleteShellDescriptor.
        return DeleteShellDescriptor(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
      }
    }

    /// <summary>
    /// Same DeleteShellDescriptor forwarding as AuthorizedRequestHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class AuthorizedStatusHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public AuthorizedStatusHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return DeleteShellDescriptor(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
      }
    }

    /// <summary>
    /// Submodel counterpart of ChannelRequestHandler2: sends the channel, state and context to
    /// ListSubmodelDescriptors. McpChannelStatusHandler and McpChannelInfoHandler behave the same.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class McpChannelHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public McpChannelHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // Returns the listing Task unawaited, so its completion and faults stay on that Task.
        return ListSubmodelDescriptors(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Same ListSubmodelDescriptors forwarding as McpChannelHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class McpChannelStatusHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public McpChannelStatusHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return ListSubmodelDescriptors(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Third ListSubmodelDescriptors forwarder with the same two captured values.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class McpChannelInfoHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public McpChannelInfoHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return ListSubmodelDescriptors(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Calls CreateSubmodelDescriptorsRouteHandler with all five values and true, then runs the
    /// result with the context. TrustedMcpOriginProbeHandler matches it, and the UntrustedMcp pair
    /// passes false.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class TrustedMcpOriginHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public TrustedMcpOriginHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // A new submodel route handler is built on every request before it is invoked.
        return CreateSubmodelDescriptorsRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, true).Invoke(delegateArg0);
      }
    }

    /// <summary>
    /// Same factory call with true as TrustedMcpOriginHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class TrustedMcpOriginProbeHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public TrustedMcpOriginProbeHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return CreateSubmodelDescriptorsRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, true).Invoke(delegateArg0);
      }
    }

    /// <summary>
    /// Sends each request to GetSubmodelDescriptor with channel and state. McpRpcStatusHandler and
    /// McpRpcInfoHandler do exactly the same, and none of the three calls HandleMcpJsonRpc.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class McpRpcHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public McpRpcHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // Only channel and state are captured, so anything that selects the submodel must be read
        // from the context by the target.
        return GetSubmodelDescriptor(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Same GetSubmodelDescriptor forwarding as McpRpcHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class McpRpcStatusHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public McpRpcStatusHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return GetSubmodelDescriptor(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Third GetSubmodelDescriptor forwarder; no origin or token data is captured.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class McpRpcInfoHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;

      public McpRpcInfoHandler(string defaultChannel, HostStateModule.HostState state)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return GetSubmodelDescriptor(defaultChannel, state, delegateArg0);
      }
    }

    /// <summary>
    /// Passes false to CreateSubmodelDescriptorsRouteHandler, which is the only difference from
    /// TrustedMcpOriginHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class UntrustedMcpOriginHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public UntrustedMcpOriginHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // The flag false goes to the factory; the context goes to the handler the factory returns.
        return CreateSubmodelDescriptorsRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, false).Invoke(delegateArg0);
      }
    }

    /// <summary>
    /// Same factory call with false as UntrustedMcpOriginHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class UntrustedMcpOriginProbeHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public UntrustedMcpOriginProbeHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return CreateSubmodelDescriptorsRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, false).Invoke(delegateArg0);
      }
    }

    /// <summary>
    /// Sends each request to DeleteSubmodelDescriptor with all five values and the context.
    /// AuthorizedMcpProbeHandler has the same body.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class AuthorizedMcpHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public AuthorizedMcpHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        // Origin list and token travel with the delete request, matching the shell-descriptor
        // delete handlers.
        return DeleteSubmodelDescriptor(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
      }
    }

    /// <summary>
    /// Same DeleteSubmodelDescriptor forwarding as AuthorizedMcpHandler.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class AuthorizedMcpProbeHandler
    {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;

      public AuthorizedMcpProbeHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
      {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }

      internal Task Invoke(HttpContext delegateArg0)
      {
        return DeleteSubmodelDescriptor(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
      }
    }

    /// <summary>
    /// Innermost layer of the JSON-RPC chain. As an F# function from unit to JsonObject, it delays
    /// the HandleMcpJsonRpc call until whoever holds it invokes it.
    /// </summary>
    [Serializable]
    internal sealed class RpcNodeThunk : FSharpFunc<Unit, JsonObject>
    {
      public HostStateModule.HostState state;
      public string effectiveCh;
      /// <summary>
      /// Parsed request object handed to HostState; this class neither reads nor changes it.
      /// </summary>
      public JsonObject rpcNode;

      internal RpcNodeThunk(HostStateModule.HostState state, string effectiveCh, JsonObject rpcNode)
      {
        this.state = state;
        this.effectiveCh = effectiveCh;
        this.rpcNode = rpcNode;
      }

      /// <summary>
      /// Ignores its unit argument and always passes true as the third argument, so requests
      /// reaching HostState this way all use that setting.
      /// </summary>
      public override JsonObject Invoke(Unit unitVar0)
      {
        return state.HandleMcpJsonRpc(rpcNode, effectiveCh, true);
      }
    }

    /// <summary>
    /// Middle layer: when invoked, looks up the caller's peer from the context and runs the inner
    /// RpcNodeThunk through WithCallerPeer.
    /// </summary>
    [Serializable]
    internal sealed class CallerPeerRpcThunk : FSharpFunc<Unit, JsonObject>
    {
      public HostStateModule.HostState state;
      /// <summary>
      /// The context is kept only so GetMcpPeer can read it later, at invocation time rather than
      /// at construction.
      /// </summary>
      public HttpContext ctx;
      public string effectiveCh;
      public JsonObject rpcNode;

      internal CallerPeerRpcThunk(HostStateModule.HostState state, HttpContext ctx, string effectiveCh, JsonObject rpcNode)
      {
        this.state = state;
        this.ctx = ctx;
        this.effectiveCh = effectiveCh;
        this.rpcNode = rpcNode;
      }

      /// <summary>
      /// GetMcpPeer runs on every invocation and a fresh RpcNodeThunk is built each time, so
      /// invoking this twice repeats both the lookup and the inner call.
      /// </summary>
      public override JsonObject Invoke(Unit unitVar0)
      {
        return state.WithCallerPeer<JsonObject>(GetMcpPeer(ctx), new RpcNodeThunk(state, effectiveCh, rpcNode));
      }
    }

    /// <summary>
    /// Outermost layer: a plain class with a parameterless Invoke, not an F# function, that starts
    /// the chain by passing a CallerPeerRpcThunk to WithHttpAuthToken with the captured token.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class AuthTokenRpcThunk
    {
      public HostStateModule.HostState state;
      public HttpContext ctx;
      public string effectiveCh;
      public JsonObject rpcNode;
      /// <summary>
      /// F# option: None is represented as null at runtime, and either case goes straight to
      /// WithHttpAuthToken, which decides how an absent token is handled.
      /// </summary>
      public FSharpOption<string> tokenOpt;

      public AuthTokenRpcThunk(HostStateModule.HostState state, HttpContext ctx, string effectiveCh, JsonObject rpcNode, FSharpOption<string> tokenOpt)
      {
        this.state = state;
        this.ctx = ctx;
        this.effectiveCh = effectiveCh;
        this.rpcNode = rpcNode;
        this.tokenOpt = tokenOpt;
      }

      /// <summary>
      /// Builds the chain from the outside in. HandleMcpJsonRpc is reached only through
      /// WithHttpAuthToken and then WithCallerPeer, and only if each invokes the function it
      /// receives.
      /// </summary>
      internal JsonObject Invoke()
      {
        return state.WithHttpAuthToken<JsonObject>(tokenOpt, new CallerPeerRpcThunk(state, ctx, effectiveCh, rpcNode));
      }
    }

    [Serializable]
    internal sealed partial class BatchElementsThunk : FSharpFunc<Unit, JsonArray>
    {
      /// <summary>
      /// Batch counterpart of the single-request thunks. It holds the same state, context and
      /// channel plus the list of batch elements, and as an F# function from unit to JsonArray it
      /// yields one JSON array.
      /// </summary>
      public HostStateModule.HostState state;
      public HttpContext ctx;
      public string effectiveCh;
      /// <summary>
      /// Immutable F# list of parsed batch elements; an empty list is stored like any other.
      /// </summary>
      public FSharpList<HostMcpSpecs.McpBatchElement> elements;

      /// <summary>
      /// Stores the four values without validation; no element is processed during construction.
      /// </summary>
      internal BatchElementsThunk(HostStateModule.HostState state, HttpContext ctx, string effectiveCh, FSharpList<HostMcpSpecs.McpBatchElement> elements)
      {
        this.state = state;
        this.ctx = ctx;
        this.effectiveCh = effectiveCh;
        this.elements = elements;
      }
    }
  }
}
