/*
 * Wraps request handlers, each with the host settings it needs, in small sealed objects whose
 * Invoke method takes only an HttpContext and returns a Task, the shape of an ASP.NET Core request
 * delegate. Each class receives its values through its constructor, keeps them in public fields,
 * and on every call passes them, with the context, to one target. That target is either a curried
 * F# function held in a field or a HostProgram method such as HandleSubmodelElementRequest,
 * HandleTokenRequest or CreateRequestHandler. Most classes come in pairs or triples that differ
 * only in name and make the same call with the same arguments. The objects keep no state other
 * than their fields, and any field reassigned after construction is used from the next call on.
 */
namespace Melronor.Host
{
    using System;
    using Microsoft.FSharp.Core;

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class HostProgram
    {
        /// <summary>
        /// Holds a curried handler whose first argument is a string. Invoke always supplies the
        /// fixed text "$path" for that argument and then the request context, so nothing read from
        /// the request reaches that first parameter at this step.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelModifierByIdRoute
        {
            /// <summary>
            /// Applying this function to a string gives a second function that takes the
            /// HttpContext and returns the Task. If the field is null, Invoke throws
            /// NullReferenceException on its first call rather than at construction.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;
            /// <summary>
            /// Stores the function exactly as given, with no null check, so a bad value only shows
            /// up when a request arrives.
            /// </summary>
            public SubmodelModifierByIdRoute(FSharpFunc<string, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp)
            {
                this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
            }
            /// <summary>
            /// Makes two calls in order. The first applies "$path" and returns a partly applied
            /// handler, and the second runs that handler with the context. The resulting Task is
            /// returned without being awaited, so its completion and any fault reach whoever awaits
            /// it.
            /// </summary>
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return handleSubmodelModifierByIdHttp.Invoke("$path").Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Has the same field type and the same Invoke as SubmodelModifierByIdRoute, including the
        /// fixed "$path" argument. The two classes share no code, so a change to one has to be
        /// repeated in the other to keep them alike.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelModifierByIdRouteAlias
        {
            public FSharpFunc<string, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;
            public SubmodelModifierByIdRouteAlias(FSharpFunc<string, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp)
            {
                this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return handleSubmodelModifierByIdHttp.Invoke("$path").Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Holds a curried handler whose first argument is an F# string option. Invoke passes null,
        /// which is how F# represents None at runtime, so the handler runs with an absent value
        /// before it receives the context.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelElementsCollectionRoute
        {
            /// <summary>
            /// Typing the first parameter as FSharpOption&lt;string&gt; lets the handler tell "no
            /// value" (None) apart from a supplied string. Through this class it is only ever
            /// called with None.
            /// </summary>
            public FSharpFunc<FSharpOption<string>, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelElementsCollectionHttp;
            public SubmodelElementsCollectionRoute(FSharpFunc<FSharpOption<string>, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelElementsCollectionHttp)
            {
                this.handleSubmodelElementsCollectionHttp = handleSubmodelElementsCollectionHttp;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // Here null is None: F# code that pattern-matches on the option sees the empty
                // case, not a null string inside Some.
                return handleSubmodelElementsCollectionHttp.Invoke(null).Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Identical in fields and behaviour to SubmodelElementsCollectionRoute: it stores the same
        /// function type and also calls it with None followed by the context.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelElementsCollectionRouteAlias
        {
            public FSharpFunc<FSharpOption<string>, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelElementsCollectionHttp;
            public SubmodelElementsCollectionRouteAlias(FSharpFunc<FSharpOption<string>, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelElementsCollectionHttp)
            {
                this.handleSubmodelElementsCollectionHttp = handleSubmodelElementsCollectionHttp;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return handleSubmodelElementsCollectionHttp.Invoke(null).Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Third copy of the same None-then-context call. It is kept as a separate type, so each of
        /// the three can be bound on its own.
        /// </summary>
        [Serializable]
        internal sealed class SubmodelElementsCollectionRouteSecond
        {
            public FSharpFunc<FSharpOption<string>, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelElementsCollectionHttp;
            public SubmodelElementsCollectionRouteSecond(FSharpFunc<FSharpOption<string>, FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelElementsCollectionHttp)
            {
                this.handleSubmodelElementsCollectionHttp = handleSubmodelElementsCollectionHttp;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return handleSubmodelElementsCollectionHttp.Invoke(null).Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Captures five host settings (channel, HostState, public origin, explicit origin list and
        /// expected local agent token) and forwards them with the context to
        /// HandleSubmodelElementRequest on every call. Three of these values are strings, so the
        /// argument order in Invoke must match the method's parameter order: a swap would still
        /// compile.
        /// </summary>
        [Serializable]
        internal sealed class OriginAwareRoute
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            /// <summary>
            /// An F# list that F# code builds as the Empty instance when it has no items, not as
            /// null. It is passed on as is and never read or changed here.
            /// </summary>
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            /// <summary>
            /// Assigns every parameter to the field of the same name. Nothing is validated or
            /// normalised, so an empty or null origin or token goes on to the handler unchanged.
            /// </summary>
            public OriginAwareRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // Plain forwarding: this class itself checks neither the origin nor the token
                // before calling HandleSubmodelElementRequest.
                return HandleSubmodelElementRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        /// <summary>
        /// Same five fields and the same HandleSubmodelElementRequest call as OriginAwareRoute. A
        /// change to the argument list there must be repeated here.
        /// </summary>
        [Serializable]
        internal sealed class OriginAwareRouteAlias
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public OriginAwareRouteAlias(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return HandleSubmodelElementRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        /// <summary>
        /// Third class with the same five settings and the same target. It differs from the other
        /// two only in type name.
        /// </summary>
        [Serializable]
        internal sealed class OriginAwareRouteSecond
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public OriginAwareRouteSecond(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return HandleSubmodelElementRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        /// <summary>
        /// Captures only the channel, the HostState and a string set, and forwards them with the
        /// context to HandleSubmodelRequest. Unlike the origin-aware classes, it carries no origin
        /// list and no token.
        /// </summary>
        [Serializable]
        internal sealed class SensitiveKeysRoute2
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            /// <summary>
            /// An FSharpSet keeps each string once, so duplicates collapse when the set is built.
            /// Its lookups use ordinal string comparison, which is case-sensitive, so the exact
            /// casing of the stored strings decides what matches.
            /// </summary>
            public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;
            public SensitiveKeysRoute2(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // Passes the three captured values in constructor order, followed by the context.
                return HandleSubmodelRequest(defaultChannel, state, sensitiveAasSourceKeysLower, delegateArg0);
            }
        }
        /// <summary>
        /// Same three fields and the same HandleSubmodelRequest call as SensitiveKeysRoute2.
        /// </summary>
        [Serializable]
        internal sealed class SensitiveKeysRouteAlias
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;
            public SensitiveKeysRouteAlias(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return HandleSubmodelRequest(defaultChannel, state, sensitiveAasSourceKeysLower, delegateArg0);
            }
        }
        /// <summary>
        /// Third copy of the HandleSubmodelRequest forwarder, differing only in type name.
        /// </summary>
        [Serializable]
        internal sealed class SensitiveKeysRouteSecond
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;
            public SensitiveKeysRouteSecond(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return HandleSubmodelRequest(defaultChannel, state, sensitiveAasSourceKeysLower, delegateArg0);
            }
        }
        /// <summary>
        /// This forwards the five host settings to aasRepoHandlePatchSubmodelElementMetadata (PUT of one element).
        /// PublicOriginRouteAlias is a copy of it with the same behaviour.
        /// </summary>
        [Serializable]
        internal sealed class PublicOriginRoute
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public PublicOriginRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // Receives the same five values, in the same order, as the OriginAwareRoute
                // classes, but calls a different target method with them.
                return aasRepoHandlePatchSubmodelElementMetadata(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        [Serializable]
        internal sealed class PublicOriginRouteAlias
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public PublicOriginRouteAlias(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return aasRepoHandlePatchSubmodelElementMetadata(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        /// <summary>
        /// Forwards the five host settings with the context to HandleTokenRequest. The expected
        /// local agent token is handed to that method unchanged, and this class does no comparison
        /// of its own.
        /// </summary>
        [Serializable]
        internal sealed class TokenRoute
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            /// <summary>
            /// A single origin string kept beside the explicitOrigins list. Both go to the target
            /// method untouched.
            /// </summary>
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public TokenRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // Arguments follow the constructor's parameter order, with the context added last.
                return HandleTokenRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        /// <summary>
        /// Identical to TokenRoute in fields and in its HandleTokenRequest call.
        /// </summary>
        [Serializable]
        internal sealed class TokenRouteAlias
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public TokenRouteAlias(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return HandleTokenRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        /// <summary>
        /// Unlike the direct forwarders, this class builds a handler for each request.
        /// CreateRequestHandler receives the five settings plus the literal true, and the function
        /// it returns is then applied to the context. That true is the only difference from
        /// StateRouteWithoutFlag, which passes false.
        /// </summary>
        [Serializable]
        internal sealed class StateRouteWithFlag
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public StateRouteWithFlag(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // CreateRequestHandler runs again on every request, so any work it does before
                // returning its inner function is repeated per call instead of being done once at
                // construction.
                return CreateRequestHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, true).Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Same as StateRouteWithFlag, including the literal true passed to CreateRequestHandler.
        /// </summary>
        [Serializable]
        internal sealed class StateRouteWithFlagAlias
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public StateRouteWithFlagAlias(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return CreateRequestHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, true).Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Needs only the channel and the HostState. HandleGetConceptDescription gets no origin
        /// list or token from this class.
        /// </summary>
        [Serializable]
        internal sealed class ChannelStateRoute
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            /// <summary>
            /// Stores the two values unchecked. A null state is passed straight to the handler.
            /// </summary>
            public ChannelStateRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // Passes the channel first, then the state, then the context.
                return HandleGetConceptDescription(defaultChannel, state, delegateArg0);
            }
        }
        /// <summary>
        /// Same two fields and the same HandleGetConceptDescription call as ChannelStateRoute.
        /// </summary>
        [Serializable]
        internal sealed class ChannelStateRouteAlias
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public ChannelStateRouteAlias(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return HandleGetConceptDescription(defaultChannel, state, delegateArg0);
            }
        }
        /// <summary>
        /// Builds a handler per request like StateRouteWithFlag, but passes false as the last
        /// argument to CreateRequestHandler. That boolean is the only difference between the two
        /// families.
        /// </summary>
        [Serializable]
        internal sealed class StateRouteWithoutFlag
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public StateRouteWithoutFlag(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // Two steps per request: build the handler with false, then apply it to the
                // context and return its Task unawaited.
                return CreateRequestHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, false).Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Same as StateRouteWithoutFlag, including the literal false.
        /// </summary>
        [Serializable]
        internal sealed class StateRouteWithoutFlagAlias
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public StateRouteWithoutFlagAlias(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return CreateRequestHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, false).Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Invoke forwards the five host settings and the context to
        /// HandleDeleteConceptDescription. The target depends only on the method called in Invoke,
        /// not on the class name.
        /// </summary>
        [Serializable]
        internal sealed class UpdateRoute
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public UpdateRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // Argument order matches the origin-aware forwarders, so the three string fields
                // have to stay in the same positions.
                return HandleDeleteConceptDescription(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        /// <summary>
        /// Same five fields and the same HandleDeleteConceptDescription call as UpdateRoute.
        /// </summary>
        [Serializable]
        internal sealed class UpdateRouteAlias
        {
            public string defaultChannel;
            public global::Melronor.Host.HostStateModule.HostState state;
            public string publicOrigin;
            public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;
            public string localAgentExpectedToken;
            public UpdateRouteAlias(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.explicitOrigins = explicitOrigins;
                this.localAgentExpectedToken = localAgentExpectedToken;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return HandleDeleteConceptDescription(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
            }
        }
        /// <summary>
        /// Holds a one-step handler from HttpContext to Task, so Invoke applies the context
        /// directly with no leading argument, unlike the curried SubmodelModifier and
        /// SubmodelElementsCollection classes.
        /// </summary>
        [Serializable]
        internal sealed class Type2SerializationRoute
        {
            public FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleType2SerializationHttp;
            public Type2SerializationRoute(FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleType2SerializationHttp)
            {
                this.handleType2SerializationHttp = handleType2SerializationHttp;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                // A single application of the stored function. The Task comes back unawaited.
                return handleType2SerializationHttp.Invoke(delegateArg0);
            }
        }
        /// <summary>
        /// Same field type and the same direct call as Type2SerializationRoute.
        /// </summary>
        [Serializable]
        internal sealed class Type2SerializationRouteAlias
        {
            public FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleType2SerializationHttp;
            public Type2SerializationRouteAlias(FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleType2SerializationHttp)
            {
                this.handleType2SerializationHttp = handleType2SerializationHttp;
            }
            internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
            {
                return handleType2SerializationHttp.Invoke(delegateArg0);
            }
        }
        [Serializable]
        internal sealed partial class Type2SerializationHandler
        {
            /// <summary>
            /// Has the same function type as the field in the two Type2Serialization route classes.
            /// As a public field it can be set or replaced directly, and a null value fails only
            /// when it is applied.
            /// </summary>
            public FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleType2SerializationHttp;
        }
    }
}
