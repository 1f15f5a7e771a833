/*
 * Function objects that hold host settings and state, and pass each HTTP request or parsed JSON
 * body on to a HostProgram handler or to the repository held in that state. Route handlers take an
 * HttpContext and return the handler's Task unchanged. Three of them call HandleAasCollectionWrite
 * and differ only in the collection kind string they pass. The two JSON mappers turn a request
 * body into an FSharpResult by calling the repository with the If-Match header, which they read
 * from the stored context when they run. The last four classes build curried string functions that
 * take one string at a time.
 */
namespace Melronor.Host
{
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class HostProgram
{
    /// <summary>
    /// Two-argument handler. Deriving from OptimizedClosures.FSharpFunc lets F# callers pass the
    /// modifier and the context in one call, without first building a one-argument function. All
    /// four stored values go to GetSubmodelByModifier ahead of the per-call arguments, so one
    /// instance can serve many requests.
    /// </summary>
    [Serializable]
    internal sealed class AasRequestHandler : OptimizedClosures.FSharpFunc<string, HttpContext, Task>
    {
        public string defaultChannel;

        public HostStateModule.HostState state;

        /// <summary>
        /// FSharpSet is immutable, so every request this instance serves sees the same set of
        /// lowercase keys.
        /// </summary>
        public FSharpSet<string> sensitiveAasSourceKeysLower;

        /// <summary>
        /// Takes the request context first and returns the function that rewrites a JSON node for
        /// that request. It is passed on without being applied, so GetSubmodelByModifier decides
        /// when it runs and on which nodes.
        /// </summary>
        public FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp;

        [DebuggerNonUserCode]
        internal AasRequestHandler(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower, FSharpFunc<HttpContext, FSharpFunc<JsonNode, JsonNode>> redactAasNodeForHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            this.redactAasNodeForHttp = redactAasNodeForHttp;
        }

        public override Task Invoke(string modifier, HttpContext ctx)
        {
            // The Task is returned without awaiting, so completion and faults flow straight back
            // to the caller.
            return HostProgram.GetSubmodelByModifier(defaultChannel, state, this.sensitiveAasSourceKeysLower, this.redactAasNodeForHttp, modifier, ctx);
        }
    }

    /// <summary>
    /// Like AasRequestHandler, but the modifier is an FSharpOption and no redaction function is
    /// stored. None shows up as null in C#. The option reaches aasRepoHandleGetSubmodelElements
    /// unchanged, and that method decides what an absent modifier means.
    /// </summary>
    [Serializable]
    internal sealed class OptionalModifierRequestHandler : OptimizedClosures.FSharpFunc<FSharpOption<string>, HttpContext, Task>
    {
        public string defaultChannel;

        public HostStateModule.HostState state;

        public FSharpSet<string> sensitiveAasSourceKeysLower;

        [DebuggerNonUserCode]
        internal OptionalModifierRequestHandler(string defaultChannel, HostStateModule.HostState state, FSharpSet<string> sensitiveAasSourceKeysLower)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
        }

        public override Task Invoke(FSharpOption<string> modifierOpt, HttpContext ctx)
        {
            return HostProgram.aasRepoHandleGetSubmodelElements(this.defaultChannel, this.state, this.sensitiveAasSourceKeysLower, modifierOpt, ctx);
        }
    }

    /// <summary>
    /// Sends each write to HandleAasCollectionWrite with the collection kind fixed to "submodel".
    /// CorsPolicyHandler and CorsPolicyRequestHandler have the same fields and differ only in that
    /// string. A change to HandleAasCollectionWrite's parameters therefore means updating all
    /// three.
    /// </summary>
    [Serializable]
    internal sealed class CollectionRouteHandler : FSharpFunc<HttpContext, Task>
    {
        /// <summary>
        /// DebuggerBrowsable Never hides this field from debugger variable windows. It has no
        /// effect at run time.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string defaultChannel;

        public HostStateModule.HostState state;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string publicOrigin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpList<string> explicitOrigins;

        /// <summary>
        /// Passed through to HandleAasCollectionWrite together with the origin settings. This class
        /// never reads it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string localAgentExpectedToken;

        /// <summary>
        /// Chosen when the instance is built and passed as the last argument, so the same class
        /// serves both modes.
        /// </summary>
        public bool isPostCollection;

        /// <summary>
        /// DebuggerNonUserCode makes the debugger step over this constructor when Just My Code is
        /// on.
        /// </summary>
        [DebuggerNonUserCode]
        internal CollectionRouteHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
            this.isPostCollection = isPostCollection;
        }

        public override Task Invoke(HttpContext ctx)
        {
            return HostProgram.HandleAasCollectionWrite(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, ctx, "submodel", this.isPostCollection);
        }
    }

    /// <summary>
    /// Same as CollectionRouteHandler, except the kind string passed is "shell".
    /// </summary>
    [Serializable]
    internal sealed class CorsPolicyHandler : FSharpFunc<HttpContext, Task>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string defaultChannel;

        public HostStateModule.HostState state;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string publicOrigin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpList<string> explicitOrigins;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string localAgentExpectedToken;

        public bool isPostCollection;

        [DebuggerNonUserCode]
        internal CorsPolicyHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
            this.isPostCollection = isPostCollection;
        }

        public override Task Invoke(HttpContext ctx)
        {
            return HostProgram.HandleAasCollectionWrite(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, ctx, "shell", this.isPostCollection);
        }
    }

    /// <summary>
    /// Applies one parsed JSON element to the repository as a new submodel element. Ok carries a
    /// JSON node with a string, and Error carries an int with two strings. This mapper inspects
    /// neither.
    /// </summary>
    [Serializable]
    internal sealed class PostElementJsonMapper : FSharpFunc<JsonNode, FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>>
    {
        public HostStateModule.HostState state;

        /// <summary>
        /// The stored HttpContext ties each instance to a single request, so a mapper is built per
        /// request rather than shared.
        /// </summary>
        public HttpContext ctx;

        public string smId;

        /// <summary>
        /// None arrives as null and is handed straight to PostSubmodelElementJson. The repository
        /// decides where an element without a parent path goes.
        /// </summary>
        public FSharpOption<string> parentPathOpt;

        [DebuggerNonUserCode]
        internal PostElementJsonMapper(HostStateModule.HostState state, HttpContext ctx, string smId, FSharpOption<string> parentPathOpt)
        {
            this.state = state;
            this.ctx = ctx;
            this.smId = smId;
            this.parentPathOpt = parentPathOpt;
        }

        public override FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> Invoke(JsonNode elemNode)
        {
            // The If-Match header is read from the context on each Invoke, not at construction.
            // The repository's result is returned as is, so turning the error tuple into an HTTP
            // response is left to the caller.
            return this.state.aasRepo.PostSubmodelElementJson(this.smId, this.parentPathOpt, elemNode, HostProgram.ReadIfMatchHeader(this.ctx));
        }
    }

    /// <summary>
    /// Sends every request to HandleSubmodelElementRequest with the origin and token settings.
    /// Invoke checks nothing itself, and unlike the collection handlers it passes no kind string or
    /// mode flag.
    /// </summary>
    [Serializable]
    internal sealed class ServiceRequestHandler : FSharpFunc<HttpContext, Task>
    {
        public string defaultChannel;

        public HostStateModule.HostState state;

        public string publicOrigin;

        public FSharpList<string> explicitOrigins;

        public string localAgentExpectedToken;

        [DebuggerNonUserCode]
        internal ServiceRequestHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        public override Task Invoke(HttpContext ctx)
        {
            return HostProgram.HandleSubmodelElementRequest(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, ctx);
        }
    }

    /// <summary>
    /// Update counterpart of PostElementJsonMapper. The element is addressed by decodedPath, and
    /// isValOnly is handed to PatchSubmodelElementJson, which decides what the patch changes.
    /// </summary>
    [Serializable]
    internal sealed class PatchElementJsonMapper : FSharpFunc<JsonNode, FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>>>
    {
        public HostStateModule.HostState state;

        public HttpContext ctx;

        public string smId;

        public bool isValOnly;

        /// <summary>
        /// Used exactly as given. This class does no decoding or checking of the path.
        /// </summary>
        public string decodedPath;

        [DebuggerNonUserCode]
        internal PatchElementJsonMapper(HostStateModule.HostState state, HttpContext ctx, string smId, bool isValOnly, string decodedPath)
        {
            this.state = state;
            this.ctx = ctx;
            this.smId = smId;
            this.isValOnly = isValOnly;
            this.decodedPath = decodedPath;
        }

        public override FSharpResult<Tuple<JsonNode, string>, Tuple<int, string, string>> Invoke(JsonNode patchNode)
        {
            // The argument order differs from the post call: identifier, path, body, flag, then
            // the If-Match value read at call time.
            return this.state.aasRepo.PatchSubmodelElementJson(this.smId, this.decodedPath, patchNode, this.isValOnly, HostProgram.ReadIfMatchHeader(this.ctx));
        }
    }

    /// <summary>
    /// Sends each request to aasRepoHandlePatchSubmodelElementValueOnly. Its fields and constructor
    /// match ServiceRequestHandler and ForwardRequestHandler, so only the target method differs.
    /// </summary>
    [Serializable]
    internal sealed class ProxyRequestHandler : FSharpFunc<HttpContext, Task>
    {
        public string defaultChannel;

        public HostStateModule.HostState state;

        public string publicOrigin;

        public FSharpList<string> explicitOrigins;

        public string localAgentExpectedToken;

        [DebuggerNonUserCode]
        internal ProxyRequestHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        public override Task Invoke(HttpContext ctx)
        {
            return HostProgram.aasRepoHandlePatchSubmodelElementValueOnly(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, ctx);
        }
    }

    /// <summary>
    /// Sends each request to aasRepoHandlePatchSubmodelElementMetadata, the metadata counterpart of
    /// ProxyRequestHandler.
    /// </summary>
    [Serializable]
    internal sealed class ForwardRequestHandler : FSharpFunc<HttpContext, Task>
    {
        public string defaultChannel;

        public HostStateModule.HostState state;

        public string publicOrigin;

        public FSharpList<string> explicitOrigins;

        public string localAgentExpectedToken;

        [DebuggerNonUserCode]
        internal ForwardRequestHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        public override Task Invoke(HttpContext ctx)
        {
            return HostProgram.aasRepoHandlePatchSubmodelElementMetadata(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, ctx);
        }
    }

    /// <summary>
    /// Third router to HandleAasCollectionWrite, with the kind fixed to "conceptDescription".
    /// </summary>
    [Serializable]
    internal sealed class CorsPolicyRequestHandler : FSharpFunc<HttpContext, Task>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string defaultChannel;

        public HostStateModule.HostState state;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string publicOrigin;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpList<string> explicitOrigins;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string localAgentExpectedToken;

        public bool isPostCollection;

        [DebuggerNonUserCode]
        internal CorsPolicyRequestHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, FSharpList<string> explicitOrigins, string localAgentExpectedToken, bool isPostCollection)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
            this.isPostCollection = isPostCollection;
        }

        public override Task Invoke(HttpContext ctx)
        {
            return HostProgram.HandleAasCollectionWrite(this.defaultChannel, this.state, this.publicOrigin, this.explicitOrigins, this.localAgentExpectedToken, ctx, "conceptDescription", this.isPostCollection);
        }
    }

    /// <summary>
    /// Wraps a one-string function and forwards each call to it unchanged, so for any input it
    /// returns exactly what the wrapped function returns.
    /// </summary>
    [Serializable]
    internal sealed class FirstChainedStringFunction : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> SecondStage;

        [DebuggerNonUserCode]
        internal FirstChainedStringFunction(FSharpFunc<string, string> secondStage)
        {
            this.SecondStage = secondStage;
        }

        public override string Invoke(string arg20)
        {
            return this.SecondStage.Invoke(arg20);
        }
    }

    /// <summary>
    /// Curried two-string function built from another one. Invoke applies FirstStage to the first
    /// string and wraps the returned function in FirstChainedStringFunction. Called with "a" and
    /// then "b", it yields FirstStage("a")("b"), the same as FirstStage itself, except that each
    /// partial application comes back inside a new wrapper.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringComposer : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        [DebuggerNonUserCode]
        internal CurriedStringComposer(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
        {
            this.FirstStage = firstStage;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // A new wrapper is allocated on every call, even when the first string repeats.
            FSharpFunc<string, string> secondStage = this.FirstStage.Invoke(arg10);
            return new FirstChainedStringFunction(secondStage);
        }
    }

    /// <summary>
    /// Same forwarding wrapper as FirstChainedStringFunction, as a separate type with no behaviour
    /// of its own.
    /// </summary>
    [Serializable]
    internal sealed class ChainedStringFunction : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> SecondStage;

        [DebuggerNonUserCode]
        internal ChainedStringFunction(FSharpFunc<string, string> secondStage)
        {
            this.SecondStage = secondStage;
        }

        public override string Invoke(string arg20)
        {
            return this.SecondStage.Invoke(arg20);
        }
    }

    [Serializable]
    internal sealed partial class CurriedStringFunction3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// The field's type fixes it to take one string and return a function of a second string.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;

        [DebuggerNonUserCode]
        internal CurriedStringFunction3(FSharpFunc<string, FSharpFunc<string, string>> firstStage)
        {
            this.FirstStage = firstStage;
        }
    }
}
}
