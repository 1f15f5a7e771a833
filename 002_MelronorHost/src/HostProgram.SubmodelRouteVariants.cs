/*
 * Holds small route objects that capture configuration values in their constructors and, when
 * `Invoke` receives an `HttpContext`, hand the request to a `HostProgram` handler or a captured F#
 * function, returning that handler's Task unchanged. They follow three patterns. Some wrap a
 * ready-made `FSharpFunc<HttpContext, Task>`. Some keep a channel and a state and call a static
 * `HostProgram` method with the context. Others first build a handler through
 * `CreateSubmodelCollectionHandler` or `CreateHandler` and then apply it to the context. Many
 * types come in pairs whose fields and forwarding call are identical, and no `Invoke` reads or
 * writes the request itself.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.FSharp.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;

namespace Melronor.Host {
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class HostProgram {
    /// <summary>
    /// The same attribute block sits on every route type. `LayoutKind.Auto` lets the runtime order
    /// the fields and `CharSet` matters only for interop marshaling, so neither changes what
    /// `Invoke` does. This type wraps one request function and adds no logic around it.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasxSubmodelV1Route : global::System.Object {
      /// <summary>
      /// The function that serves the request. It is public and mutable, but inside these classes
      /// only the constructor writes it.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelV1AasxHttp;
      /// <summary>
      /// Stores the function with no null check. A null argument is accepted here and only fails
      /// later, as a NullReferenceException when `Invoke` calls through it.
      /// </summary>
      public AasxSubmodelV1Route(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelV1AasxHttp) {
        this.handleSubmodelV1AasxHttp = handleSubmodelV1AasxHttp;
      }
      /// <summary>
      /// Returns the wrapped function's Task directly instead of awaiting it. An exception the
      /// function throws synchronously therefore reaches the caller before any Task exists, while a
      /// faulted Task is passed back as it is.
      /// </summary>
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        return this.handleSubmodelV1AasxHttp.Invoke(context);
      }
    }

    /// <summary>
    /// Same shape as the Aasx wrapper, but it holds the Sdf function. It has a twin type further
    /// down with the same field and the same forwarding.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class SdfSubmodelV1Route : global::System.Object {
      /// <summary>
      /// The Sdf request function. It is set once by the constructor and read on every call to
      /// `Invoke`.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelV1SdfHttp;
      /// <summary>
      /// Takes the function as given. Whatever `FSharpFunc` is passed here decides the entire
      /// response, since this class contributes nothing else.
      /// </summary>
      public SdfSubmodelV1Route(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelV1SdfHttp) {
        this.handleSubmodelV1SdfHttp = handleSubmodelV1SdfHttp;
      }
      /// <summary>
      /// Pure pass-through: the context goes in unchanged and the Task comes back unchanged, so
      /// headers, status and body all come from the wrapped function.
      /// </summary>
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        return this.handleSubmodelV1SdfHttp.Invoke(context);
      }
    }

    /// <summary>
    /// Field, constructor and `Invoke` match `SdfSubmodelV1Route` exactly. Which Sdf function ends
    /// up serving a request depends only on the value handed to this constructor.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class SdfSubmodelV1RouteAlt : global::System.Object {
      /// <summary>
      /// Holds the same kind of Sdf handler as the twin type. Nothing here ties the two instances
      /// to the same function.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelV1SdfHttp;
      public SdfSubmodelV1RouteAlt(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelV1SdfHttp) {
        this.handleSubmodelV1SdfHttp = handleSubmodelV1SdfHttp;
      }
      /// <summary>
      /// Forwards exactly as the twin does. A synchronous throw from the function escapes before a
      /// Task is returned.
      /// </summary>
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        return this.handleSubmodelV1SdfHttp.Invoke(context);
      }
    }

    /// <summary>
    /// Wraps the reconstructed-submodel handler in the same way as the Aasx and Sdf wrappers. It
    /// has no twin type in this file.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ReconstructedSubmodelV1Route : global::System.Object {
      /// <summary>
      /// The captured handler, invoked once per request. Its name is kept as it stands.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelV1ReconstructedDs2Http;
      /// <summary>
      /// The constructor is the only place in this class that assigns the handler, so an instance
      /// must be fully constructed before it can serve requests.
      /// </summary>
      public ReconstructedSubmodelV1Route(global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelV1ReconstructedDs2Http) {
        this.handleSubmodelV1ReconstructedDs2Http = handleSubmodelV1ReconstructedDs2Http;
      }
      /// <summary>
      /// Hands over the context and returns the handler's Task with no await, so completion and
      /// errors belong entirely to the handler.
      /// </summary>
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        return this.handleSubmodelV1ReconstructedDs2Http.Invoke(context);
      }
    }

    /// <summary>
    /// Captures five values and, on each request, builds the submodel collection handler from them.
    /// The only difference from `AasSubmodelRouteOpen` is the last argument, `true` here and
    /// `false` there.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteSecured : global::System.Object {
      /// <summary>
      /// Three of the five captured fields are strings (`defaultChannel`, `publicOrigin`,
      /// `localAgentExpectedToken`). They reach `CreateSubmodelCollectionHandler` purely by
      /// position, so swapping two of them would still compile; the order in the call must be kept
      /// by hand.
      /// </summary>
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      /// <summary>
      /// An F# immutable list. An empty list is a real value (`FSharpList.Empty`), not null, and is
      /// passed on unchanged.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      /// <summary>
      /// Copies the five arguments into fields without checking them. Any validation of channel,
      /// origins or token happens in the handler that receives them.
      /// </summary>
      public AasSubmodelRouteSecured(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // `CreateSubmodelCollectionHandler` is called inside `Invoke`, so it runs on every request
        // rather than once at construction, and the returned function is applied to the context
        // immediately. Example: one request runs `CreateSubmodelCollectionHandler(defaultChannel,
        // state, publicOrigin, explicitOrigins, localAgentExpectedToken, true)`, and the result's
        // `Invoke(context)` supplies the Task.
        return HostProgram.CreateSubmodelCollectionHandler(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, true).Invoke(context);
      }
    }

    /// <summary>
    /// Identical fields and forwarding to `AasSubmodelRouteSecured`, including the `true` flag, so
    /// the two types behave the same for equal constructor arguments.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteSecuredAlt : global::System.Object {
      /// <summary>
      /// The same five values as the twin type, in the same order. They are passed through without
      /// change on each call.
      /// </summary>
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      /// <summary>
      /// Plain field assignment. Nothing here keeps these values in step with any other route
      /// instance.
      /// </summary>
      public AasSubmodelRouteSecuredAlt(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Builds the collection handler per request with the flag set to `true`, then invokes it.
        // The extra work of building the handler is repeated on every call.
        return HostProgram.CreateSubmodelCollectionHandler(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, true).Invoke(context);
      }
    }

    /// <summary>
    /// Needs only the channel and the state, and calls a static `HostProgram` method directly, with
    /// no intermediate function to build or store.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PlainChannelRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// Both values are stored as given. Null or empty channels are not rejected here.
      /// </summary>
      public PlainChannelRoute(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      /// <summary>
      /// The context is passed as the third argument in one direct call, so this route creates
      /// nothing per request.
      /// </summary>
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // `HandleGetShell` receives the captured channel and state together with the live context.
        // Whatever Task it returns is the route's result.
        return HostProgram.HandleGetShell(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Same fields and the same `HandleGetShell` call as `PlainChannelRoute`, so equal constructor
    /// arguments give identical behaviour.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PlainChannelRouteAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public PlainChannelRouteAlt(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Direct forwarding to `HandleGetShell`. As with the other non-async `Invoke` methods, a
        // synchronous throw escapes before a Task exists.
        return HostProgram.HandleGetShell(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Channel-and-state route whose only target is `HandleGetShellDocument`. It has no twin type
    /// in this file.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelQueryRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// Captures the channel and state used on every request to this route.
      /// </summary>
      public ChannelQueryRoute(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // One direct call with no handler built in between. The document handler decides the whole
        // response.
        return HostProgram.HandleGetShellDocument(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Channel-and-state route that forwards to `HandleGetShellEnvelope`. Its twin below does
    /// exactly the same.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelReadRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// Stores the two values unchecked. They are read unchanged on each call.
      /// </summary>
      public ChannelReadRoute(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Passes the context straight to `HandleGetShellEnvelope` and returns its Task without
        // awaiting.
        return HostProgram.HandleGetShellEnvelope(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Twin of `ChannelReadRoute`, with the same two fields and the same envelope handler.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelReadRouteAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public ChannelReadRouteAlt(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Identical forwarding to `HandleGetShellEnvelope`.
        return HostProgram.HandleGetShellEnvelope(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Channel-and-state route whose `Invoke` calls `HandleGetAssetInformation`. Go by that call
    /// when deciding what this route serves.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelStreamRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// Captures the channel and state handed to the asset-information handler.
      /// </summary>
      public ChannelStreamRoute(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Direct call to `HandleGetAssetInformation`; the Task comes back unchanged.
        return HostProgram.HandleGetAssetInformation(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Twin of `ChannelStreamRoute`, also ending in `HandleGetAssetInformation`.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelStreamRouteAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public ChannelStreamRouteAlt(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Same forwarding as the twin, with no logic of its own.
        return HostProgram.HandleGetAssetInformation(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Channel-and-state route whose target is `HandleGetThumbnail`. The handler it calls, not its
    /// name, defines what it returns.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelTextRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// Stores the values passed on to the thumbnail handler.
      /// </summary>
      public ChannelTextRoute(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // One direct call to `HandleGetThumbnail` with the captured channel, state and live
        // context.
        return HostProgram.HandleGetThumbnail(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Twin of `ChannelTextRoute`, with identical fields and the same `HandleGetThumbnail` call.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelTextRouteAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public ChannelTextRouteAlt(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Forwards to `HandleGetThumbnail` exactly as the twin does.
        return HostProgram.HandleGetThumbnail(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Captures the same five values as the Secured routes and calls the same factory. It passes
    /// `false` as the final flag instead of `true`.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteOpen : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// The public origin string handed to the factory. It sits between two other strings in the
      /// argument order.
      /// </summary>
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      /// <summary>
      /// Plain copy of the five values. The constructor adds no defaults or checks.
      /// </summary>
      public AasSubmodelRouteOpen(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Same per-request build-and-invoke as the Secured route, with the final boolean set to
        // `false`. That flag is the only difference between the two call sites.
        return HostProgram.CreateSubmodelCollectionHandler(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, false).Invoke(context);
      }
    }

    /// <summary>
    /// Twin of `AasSubmodelRouteOpen`, also passing `false`.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteOpenAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      /// <summary>
      /// Same constructor signature and field order as the other five-value routes, so an argument
      /// order that works for one works for all.
      /// </summary>
      public AasSubmodelRouteOpenAlt(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Builds the collection handler with `false` on every request, then applies it to the
        // context.
        return HostProgram.CreateSubmodelCollectionHandler(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, false).Invoke(context);
      }
    }

    /// <summary>
    /// Takes the same five values but makes a single direct call to `DeleteShellById` with the
    /// context as a sixth argument. Unlike the Secured and Open routes, it builds no intermediate
    /// handler.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteBare : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      /// <summary>
      /// Stores the five values for `DeleteShellById`. Their order here matches the order used in
      /// the call.
      /// </summary>
      public AasSubmodelRouteBare(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // All captured values plus the context go to `DeleteShellById` in one call, and its Task
        // is returned as-is.
        return HostProgram.DeleteShellById(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, context);
      }
    }

    /// <summary>
    /// Twin of `AasSubmodelRouteBare`, making the same single call to `DeleteShellById`.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteBareAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      public AasSubmodelRouteBareAlt(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Identical forwarding. There is no per-request handler construction on this path.
        return HostProgram.DeleteShellById(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, context);
      }
    }

    /// <summary>
    /// Channel-and-state route whose `Invoke` targets `GetShellById`. That call defines the
    /// behaviour, whatever the class name suggests.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelDeleteRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// Captures the two values `GetShellById` receives.
      /// </summary>
      public ChannelDeleteRoute(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Direct call to `GetShellById` with channel, state and context.
        return HostProgram.GetShellById(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Twin of `ChannelDeleteRoute`, also calling `GetShellById`.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class ChannelDeleteRouteAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public ChannelDeleteRouteAlt(string defaultChannel, HostStateModule.HostState state) {
        this.defaultChannel = defaultChannel;
        this.state = state;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Same single call as the twin.
        return HostProgram.GetShellById(this.defaultChannel, this.state, context);
      }
    }

    /// <summary>
    /// Five-value route that calls `HandleFlaggedSubmodelRequest` directly with the context
    /// appended, building nothing per request.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteFlagged : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      /// <summary>
      /// The argument order must match the parameter order of `HandleFlaggedSubmodelRequest`. Three
      /// of the parameters are strings, so the compiler cannot catch a swap.
      /// </summary>
      public AasSubmodelRouteFlagged(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Returns the flagged handler's Task unchanged.
        return HostProgram.HandleFlaggedSubmodelRequest(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, context);
      }
    }

    /// <summary>
    /// Twin of `AasSubmodelRouteFlagged`, with the same fields and the same target.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteFlaggedAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      public AasSubmodelRouteFlaggedAlt(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Same direct call to `HandleFlaggedSubmodelRequest`.
        return HostProgram.HandleFlaggedSubmodelRequest(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, context);
      }
    }

    /// <summary>
    /// Five-value route whose target is `HandleHashedSubmodelRequest`. Its fields and order match
    /// the other five-value routes.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteHashed : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      /// <summary>
      /// Stores the values unchecked. Any token or origin comparison happens inside the hashed
      /// handler.
      /// </summary>
      public AasSubmodelRouteHashed(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Direct call with the context last; the Task is returned without awaiting.
        return HostProgram.HandleHashedSubmodelRequest(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, context);
      }
    }

    /// <summary>
    /// Twin of `AasSubmodelRouteHashed`, forwarding to the same handler.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class AasSubmodelRouteHashedAlt : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      public string publicOrigin;
      public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
      public string localAgentExpectedToken;
      public AasSubmodelRouteHashedAlt(string defaultChannel, HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.publicOrigin = publicOrigin;
        this.explicitOrigins = explicitOrigins;
        this.localAgentExpectedToken = localAgentExpectedToken;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Identical forwarding to `HandleHashedSubmodelRequest`.
        return HostProgram.HandleHashedSubmodelRequest(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, context);
      }
    }

    /// <summary>
    /// Combines a captured request function with the channel and state through `CreateHandler`,
    /// then runs the result for each request.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class SubmodelByIdRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// The request function handed to `CreateHandler`, which decides how channel and state
      /// surround it.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handlePart2SubmodelByIdHttp;
      public SubmodelByIdRoute(string defaultChannel, HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handlePart2SubmodelByIdHttp) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.handlePart2SubmodelByIdHttp = handlePart2SubmodelByIdHttp;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // `CreateHandler` is called on every request, and the `FSharpFunc<HttpContext, Task>` it
        // returns is invoked at once with the context. Nothing is cached between calls in this
        // class.
        return HostProgram.CreateHandler(this.defaultChannel, this.state, this.handlePart2SubmodelByIdHttp).Invoke(context);
      }
    }

    /// <summary>
    /// Fixes the modifier argument of a curried handler to `"$metadata"` before wrapping it with
    /// `CreateHandler`.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class SubmodelMetadataRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// A curried function: it first takes a modifier string and returns a function that takes the
      /// context and yields a Task.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;
      public SubmodelMetadataRoute(string defaultChannel, HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // `Invoke("$metadata")` applies only the first argument and yields an
        // `FSharpFunc<HttpContext, Task>` tied to that modifier. `CreateHandler` wraps that
        // function with channel and state, and the result receives the context. Trace:
        // `"$metadata"`, then the bound function, then the `CreateHandler` result, then
        // `Invoke(context)`, then the Task. All of this is repeated for each request.
        return HostProgram.CreateHandler(this.defaultChannel, this.state, this.handleSubmodelModifierByIdHttp.Invoke("$metadata")).Invoke(context);
      }
    }

    /// <summary>
    /// Same construction as `SubmodelMetadataRoute`, except that the modifier fixed before
    /// `CreateHandler` is `"$value"`.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class SubmodelValueRoute : global::System.Object {
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// The same curried modifier function type as the metadata route. Only the string passed to
      /// it differs.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;
      public SubmodelValueRoute(string defaultChannel, HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp) {
        this.defaultChannel = defaultChannel;
        this.state = state;
        this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
      }
      internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext context) {
        // Applies `"$value"` to the curried function, wraps the result with `CreateHandler`, and
        // invokes it with the context, all on each request.
        return HostProgram.CreateHandler(this.defaultChannel, this.state, this.handleSubmodelModifierByIdHttp.Invoke("$value")).Invoke(context);
      }
    }

    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed partial class ModifierByIdReferenceRoute : global::System.Object {
      /// <summary>
      /// Holds the same three values as the `$metadata` and `$value` routes: the channel, the state
      /// and the curried modifier function.
      /// </summary>
      public string defaultChannel;
      public HostStateModule.HostState state;
      /// <summary>
      /// The curried modifier handler. Like the others, it expects a modifier string before it can
      /// accept a context.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;
    }
  }
}
