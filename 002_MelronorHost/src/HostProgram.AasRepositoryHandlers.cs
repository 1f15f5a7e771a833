/*
 * Turns values captured when routes are set up into per-request HTTP handlers that each take an
 * HttpContext and return the Task of the work they hand off. Each handler class stores either a
 * ready-made F# function or a set of configuration values: the default channel, the HostState, the
 * public origin, the explicit origin list and the local agent token. Invoke either calls the
 * stored function or calls a static HostProgram method with the stored values plus the current
 * context. No handler keeps state of its own between requests. The only shared state is the
 * HostState reference passed to each handler, which is read when a request arrives, not when the
 * handler is built. Several classes come in plain and Alt pairs whose Invoke bodies are identical,
 * so either one serves a request the same way.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        internal sealed partial class Type2SerializationHandler
        {
            /// <summary>
            /// Stores the F# function that does the real work, so the route table can keep an
            /// object with an Invoke method instead of an F# function value.
            /// </summary>
            public Type2SerializationHandler(FSharpFunc<HttpContext, Task> handleType2SerializationHttp)
            {
                this.handleType2SerializationHttp = handleType2SerializationHttp;
            }

            /// <summary>
            /// Forwards the context unchanged to the stored function. Whatever Task that function
            /// returns, completed or faulted, goes straight back to the pipeline.
            /// </summary>
            internal Task Invoke(HttpContext delegateArg0)
            {
                return handleType2SerializationHttp.Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Serves the hot HMI tags as JSON. The tags are read from the HostState on every request,
        /// so each response shows the current tag values, not the values at startup.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class HotHmiTagsHandler
        {
            /// <summary>
            /// Channel passed to WriteJsonResponse with every response this handler writes.
            /// </summary>
            public string defaultChannel;

            /// <summary>
            /// The HostState is held by reference, so changes made to it elsewhere show up in later
            /// responses.
            /// </summary>
            public HostStateModule.HostState state;

            public HotHmiTagsHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            /// <summary>
            /// Always replies with status 200 and the string from GetHotHmiTagsJson. It checks
            /// nothing on the request, and any failure comes from the state call or from the
            /// writer.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                // The JSON is fetched before WriteJsonResponse runs, so an exception from
                // GetHotHmiTagsJson is thrown synchronously from Invoke instead of inside the
                // returned Task.
                return HostProgram.WriteJsonResponse(defaultChannel, state, 200, state.GetHotHmiTagsJson(), ctx);
            }
        }

        /// <summary>
        /// Serves the AAS package list as JSON. Unlike the hot-tags handler, it gets a JSON node
        /// from the state and serializes it itself before writing.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class AasPackagesHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public AasPackagesHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            /// <summary>
            /// The reply is always status 200. The body is built from the package list as it stands
            /// in the HostState at the moment of the request.
            /// </summary>
            internal Task Invoke(HttpContext ctx)
            {
                // The cast to JsonNode lets ToJsonString run with the shared
                // HostSerializers.jsonOptions, so this body is formatted the same way as other
                // output using those options. If GetAasPackagesJson returns something other than a
                // JsonNode, the cast throws InvalidCastException before anything is written.
                return HostProgram.WriteJsonResponse(defaultChannel, state, 200, ((System.Text.Json.Nodes.JsonNode)state.GetAasPackagesJson()).ToJsonString(HostSerializers.jsonOptions), ctx);
            }
        }

        /// <summary>
        /// Serves the latest default route with the flag set to true. The plain and Alt classes
        /// with this flag have identical bodies.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class FlaggedHandlerOn
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public FlaggedHandlerOn(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // The route handler is created and wrapped again on every request, not once at
                // construction. For example, with channel "c" and state S, each call runs
                // CreateLatestDefaultRouteHandler("c", S, true), passes the result through
                // WrapHandler and invokes that with the context. So changes to the fields take
                // effect on the next request.
                return HostProgram.WrapHandler(HostProgram.CreateLatestDefaultRouteHandler(defaultChannel, state, true)).Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Same behaviour as FlaggedHandlerOn: it also passes true. A second class lets the same
        /// logic be registered a second time as its own handler object.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class FlaggedHandlerOnAlt
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public FlaggedHandlerOnAlt(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Builds and wraps a fresh route handler per request, as FlaggedHandlerOn does,
                // with the flag set to true.
                return HostProgram.WrapHandler(HostProgram.CreateLatestDefaultRouteHandler(defaultChannel, state, true)).Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Counterpart of the flagged handlers that passes false. It shares the channel and state
        /// inputs with them and differs only in that one argument.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class FlaggedHandlerOff
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public FlaggedHandlerOff(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // The only difference from the On variants is the false argument. Otherwise the
                // handler is built, wrapped and invoked per request in the same way.
                return HostProgram.WrapHandler(HostProgram.CreateLatestDefaultRouteHandler(defaultChannel, state, false)).Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Sends origin-scoped requests to HandleOriginScopedRequest, handing on all five captured
        /// configuration values. The origin and token checks live in that method, not here.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class OriginHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            /// <summary>
            /// Public origin handed on to HandleOriginScopedRequest unchanged.
            /// </summary>
            public string publicOrigin;

            /// <summary>
            /// Explicit origin list handed on as an F# list. This class neither reads nor changes
            /// it.
            /// </summary>
            public FSharpList<string> explicitOrigins;

            /// <summary>
            /// Expected local agent token handed on for the called method to compare. This class
            /// never looks at it.
            /// </summary>
            public string localAgentExpectedToken;

            public OriginHandler(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Arguments go in the order channel, state, origin, origin list, token, context.
                // Swapping the two string arguments would still compile, so keep this order in
                // step with HandleOriginScopedRequest.
                return HostProgram.HandleOriginScopedRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }

        /// <summary>
        /// Identical in fields and behaviour to OriginHandler. It lets the same origin-scoped logic
        /// be registered as a second handler object.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class OriginHandlerAlt
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public OriginHandlerAlt(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Same call as OriginHandler.Invoke, with the captured values in the same order.
                return HostProgram.HandleOriginScopedRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }

        /// <summary>
        /// Wraps the function that handles GET requests for a staging transaction. The function is
        /// supplied by the caller and already carries whatever it needs.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class StagingTxHandler
        {
            /// <summary>
            /// The function that receives every request. The handler adds nothing before or after
            /// the call.
            /// </summary>
            public FSharpFunc<HttpContext, Task> handleGetStagingTxHttp;

            public StagingTxHandler(FSharpFunc<HttpContext, Task> handleGetStagingTxHttp)
            {
                this.handleGetStagingTxHttp = handleGetStagingTxHttp;
            }

            /// <summary>
            /// Pure pass-through. The Task returned here is whatever the staging transaction
            /// function produces.
            /// </summary>
            internal Task Invoke(HttpContext delegateArg0)
            {
                return handleGetStagingTxHttp.Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Second pass-through to the same kind of staging-transaction function, behaving exactly
        /// like StagingTxHandler.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class StagingTxHandlerAlt
        {
            public FSharpFunc<HttpContext, Task> handleGetStagingTxHttp;

            public StagingTxHandlerAlt(FSharpFunc<HttpContext, Task> handleGetStagingTxHttp)
            {
                this.handleGetStagingTxHttp = handleGetStagingTxHttp;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return handleGetStagingTxHttp.Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Pass-through for the function that reads the submodels of a staging transaction.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class StagingTxSubmodelsHandler
        {
            public FSharpFunc<HttpContext, Task> handleGetStagingTxSubmodelsHttp;

            public StagingTxSubmodelsHandler(FSharpFunc<HttpContext, Task> handleGetStagingTxSubmodelsHttp)
            {
                this.handleGetStagingTxSubmodelsHttp = handleGetStagingTxSubmodelsHttp;
            }

            /// <summary>
            /// Hands the context on unchanged and returns that function's Task as is.
            /// </summary>
            internal Task Invoke(HttpContext delegateArg0)
            {
                return handleGetStagingTxSubmodelsHttp.Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Duplicate of StagingTxSubmodelsHandler with an identical body, for a second
        /// registration.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class StagingTxSubmodelsHandlerAlt
        {
            public FSharpFunc<HttpContext, Task> handleGetStagingTxSubmodelsHttp;

            public StagingTxSubmodelsHandlerAlt(FSharpFunc<HttpContext, Task> handleGetStagingTxSubmodelsHttp)
            {
                this.handleGetStagingTxSubmodelsHttp = handleGetStagingTxSubmodelsHttp;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return handleGetStagingTxSubmodelsHttp.Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Authorized route for the "submodels" resource kind. The kind string picks which resource
        /// CreateAuthorizedRouteHandler deals with, and the other inputs feed its authorization
        /// checks.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class SubmodelsHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public SubmodelsHandler(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // A new authorized handler is built for each request from the current field values
                // and the literal "submodels", then invoked at once. A typo in the literal would
                // send requests down another resource path without any compile error.
                return HostProgram.CreateAuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, "submodels").Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Same as SubmodelsHandler. It also passes "submodels".
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class SubmodelsHandlerAlt
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public SubmodelsHandlerAlt(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Identical to SubmodelsHandler.Invoke, including the per-request build of the
                // authorized handler.
                return HostProgram.CreateAuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, "submodels").Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Authorized route for a single submodel. It uses the singular kind "submodel", as
        /// distinct from the plural used by SubmodelsHandler.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class SubmodelHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public SubmodelHandler(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Per request, builds the authorized handler for kind "submodel" from the five
                // captured values and runs it with the context.
                return HostProgram.CreateAuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, "submodel").Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Duplicate of SubmodelHandler that also passes "submodel".
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class SubmodelHandlerAlt
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public SubmodelHandlerAlt(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return HostProgram.CreateAuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, "submodel").Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Authorized route for the "shell" resource kind, built on the same
        /// CreateAuthorizedRouteHandler as the submodel routes.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ShellHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public ShellHandler(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Differs from the submodel handlers only in the kind literal "shell".
                // Authorization inputs and the per-request build are the same.
                return HostProgram.CreateAuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, "shell").Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Duplicate of ShellHandler with the same "shell" kind and inputs.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ShellHandlerAlt
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public ShellHandlerAlt(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return HostProgram.CreateAuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, "shell").Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Authorized route for the "conceptDescription" resource kind. The literal is camel-cased
        /// and must match exactly what CreateAuthorizedRouteHandler expects.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ConceptDescriptionHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public ConceptDescriptionHandler(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Builds and runs the authorized handler for "conceptDescription" on every
                // request.
                return HostProgram.CreateAuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, "conceptDescription").Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Duplicate of ConceptDescriptionHandler with an identical body.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ConceptDescriptionHandlerAlt
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public ConceptDescriptionHandlerAlt(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return HostProgram.CreateAuthorizedRouteHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, "conceptDescription").Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Pass-through for the function that serves a staging transaction as an AASX package.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class StagingTxAasxHandler
        {
            public FSharpFunc<HttpContext, Task> handleGetStagingTxAasxHttp;

            public StagingTxAasxHandler(FSharpFunc<HttpContext, Task> handleGetStagingTxAasxHttp)
            {
                this.handleGetStagingTxAasxHttp = handleGetStagingTxAasxHttp;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Returns the stored function's Task directly. Content type and body are entirely
                // up to that function.
                return handleGetStagingTxAasxHttp.Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Duplicate AASX pass-through that behaves exactly like StagingTxAasxHandler.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class StagingTxAasxHandlerAlt
        {
            public FSharpFunc<HttpContext, Task> handleGetStagingTxAasxHttp;

            public StagingTxAasxHandlerAlt(FSharpFunc<HttpContext, Task> handleGetStagingTxAasxHttp)
            {
                this.handleGetStagingTxAasxHttp = handleGetStagingTxAasxHttp;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return handleGetStagingTxAasxHttp.Invoke(delegateArg0);
            }
        }

        /// <summary>
        /// Despite its name, every request goes to HandleStagingTransaction, with the five
        /// configuration values and the context.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DefaultEndpointHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public DefaultEndpointHandler(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // All staging-transaction logic, including any origin or token checks, sits in
                // HandleStagingTransaction. This method only supplies its arguments.
                return HostProgram.HandleStagingTransaction(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }

        /// <summary>
        /// Duplicate of DefaultEndpointHandler that also calls HandleStagingTransaction.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class DefaultEndpointHandlerAlt
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public DefaultEndpointHandlerAlt(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return HostProgram.HandleStagingTransaction(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }

        /// <summary>
        /// Despite its name, this handler commits a staging transaction: it calls
        /// CommitStagingTransaction with the same five values as the other staging handlers.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ProxyHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public ProxyHandler(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Commit goes through the same argument list as HandleStagingTransaction and
                // DeleteStagingTransaction, so all three get the same origin and token
                // configuration.
                return HostProgram.CommitStagingTransaction(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }

        /// <summary>
        /// Duplicate of ProxyHandler, so it also commits through CommitStagingTransaction.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class ProxyHandlerAlt
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public ProxyHandlerAlt(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                return HostProgram.CommitStagingTransaction(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }

        /// <summary>
        /// Despite its name, this handler deletes a staging transaction: every request goes to
        /// DeleteStagingTransaction.
        /// </summary>
        [Serializable]
        [System.Runtime.CompilerServices.SpecialName]
        [CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class FallbackHandler
        {
            public string defaultChannel;

            public HostStateModule.HostState state;

            public string publicOrigin;

            public FSharpList<string> explicitOrigins;

            public string localAgentExpectedToken;

            public FallbackHandler(
                string defaultChannel,
                HostStateModule.HostState state,
                string publicOrigin,
                FSharpList<string> explicitOrigins,
                string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }

            internal Task Invoke(HttpContext delegateArg0)
            {
                // Passes the captured configuration and context to DeleteStagingTransaction and
                // returns its Task. This class does no checking of its own before the delete path
                // runs.
                return HostProgram.DeleteStagingTransaction(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
    }
}
