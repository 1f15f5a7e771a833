/*
 * Adapts host request handling to ASP.NET Core request delegates. Each nested class is built with
 * the default channel, the HostState and any other settings, and its Invoke(HttpContext) forwards
 * the request to a HostProgram method or to a supplied curried handler. Most routes wrap a handler
 * with HostProgram.CreateHandler. The shell collection routes pass a true or false strictness flag
 * to CreateShellCollectionHandler, and others call GetSubmodelWithExtent, GetSubmodelById,
 * GetSubmodelByModifier or HandleHashedSubmodelRequest. Constructors only copy their arguments,
 * and Invoke rereads them on every request. Many classes come in pairs with identical Invoke
 * bodies, so a change in behavior must be made in each twin.
 */
namespace Melronor.Host;

public static partial class HostProgram
{
    internal sealed partial class ModifierByIdReferenceRoute
    {
        /// <summary>
        /// Stores the three values that Invoke combines later. Nothing is validated: a null
        /// handleSubmodelModifierByIdHttp is accepted here and only throws when the first request
        /// calls Invoke on it.
        /// </summary>
        public ModifierByIdReferenceRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
        }

        /// <summary>
        /// Builds the request handler in two steps. Applying handleSubmodelModifierByIdHttp to
        /// "$reference" yields a HttpContext-to-Task function, and CreateHandler wraps that
        /// function with defaultChannel and state before the wrapped handler runs on this request.
        /// Both steps repeat on every request, so no handler is cached between calls.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            // If building the handler throws, the exception leaves Invoke synchronously instead of
            // arriving as a faulted Task, because nothing here catches it or wraps it in a Task.
            return HostProgram.CreateHandler(defaultChannel, state, handleSubmodelModifierByIdHttp.Invoke("$reference")).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Same shape as ModifierByIdReferenceRoute but fixes the modifier to "$path". One curried
    /// handler can therefore serve both routes, which differ only in the literal passed in Invoke.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class ModifierByIdPathRoute
    {
        /// <summary>
        /// Forwarded unchanged to CreateHandler on each request; this class never reads or alters
        /// it for its own purposes.
        /// </summary>
        public string defaultChannel;

        /// <summary>
        /// HostState handed to CreateHandler alongside the channel; whatever that method does with
        /// it happens on every request served by this route.
        /// </summary>
        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Curried handler: the first argument selects the modifier, and the result handles one
        /// HttpContext. Invoke always supplies "$path" as that first argument.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;

        /// <summary>
        /// Copies each argument into the public field of the same name. Because the fields are
        /// public and writable, a later assignment changes what the next request uses.
        /// </summary>
        public ModifierByIdPathRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
        }

        /// <summary>
        /// For a request, "$path" goes into handleSubmodelModifierByIdHttp, CreateHandler wraps the
        /// resulting handler with defaultChannel and state, and the wrapped handler then receives
        /// delegateArg0.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.CreateHandler(defaultChannel, state, handleSubmodelModifierByIdHttp.Invoke("$path")).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Wraps the elements collection handler, whose first parameter is an
    /// FSharpOption&lt;string&gt; rather than a fixed modifier string.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class ElementsCollectionRoute
    {
        /// <summary>
        /// Channel passed to CreateHandler together with state on every request.
        /// </summary>
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Takes an optional string, then the HttpContext. Invoke always supplies the empty option,
        /// so any branch the handler has for a present value is never reached through this route.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelElementsCollectionHttp;

        public ElementsCollectionRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelElementsCollectionHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.handleSubmodelElementsCollectionHttp = handleSubmodelElementsCollectionHttp;
        }

        /// <summary>
        /// Passing null for an FSharpOption&lt;string&gt; is how F# represents None, so the handler
        /// sees no value. CreateHandler then wraps the result with defaultChannel and state, as it
        /// does for the other CreateHandler routes.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.CreateHandler(defaultChannel, state, handleSubmodelElementsCollectionHttp.Invoke(null)).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Routes submodel element creation requests. The stored handler already takes a HttpContext,
    /// so no modifier step comes before CreateHandler.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class PostSubmodelElementRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Single-step handler from HttpContext to Task, handed to CreateHandler untouched.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handlePostSubmodelElementHttp;

        public PostSubmodelElementRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handlePostSubmodelElementHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.handlePostSubmodelElementHttp = handlePostSubmodelElementHttp;
        }

        /// <summary>
        /// CreateHandler is called on every request with the stored channel, state and handler, and
        /// its result is invoked at once with this request's context.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.CreateHandler(defaultChannel, state, handlePostSubmodelElementHttp).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Same forwarding pattern as PostSubmodelElementRoute; only the stored and wrapped HttpContext
    /// handler differs.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class SubmodelElementByPathRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Handler for requests addressed by element path; it receives the context only after
        /// CreateHandler has wrapped it.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelElementByPathHttp;

        public SubmodelElementByPathRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleSubmodelElementByPathHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.handleSubmodelElementByPathHttp = handleSubmodelElementByPathHttp;
        }

        /// <summary>
        /// Returns the Task from the wrapped handler directly, so a caller awaiting it waits for
        /// the whole request to finish inside that handler.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.CreateHandler(defaultChannel, state, handleSubmodelElementByPathHttp).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Another route built on the same CreateHandler pattern, here storing the mutation handler;
    /// its Invoke has the same form as the delete and path routes.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class MutateSubmodelElementRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Supplied HttpContext handler for changing an element; this class does not inspect the
        /// request method or body.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleMutateSubmodelElementByPathHttp;

        public MutateSubmodelElementRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleMutateSubmodelElementByPathHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.handleMutateSubmodelElementByPathHttp = handleMutateSubmodelElementByPathHttp;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.CreateHandler(defaultChannel, state, handleMutateSubmodelElementByPathHttp).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Wraps the delete handler with CreateHandler; apart from the stored handler, it matches
    /// MutateSubmodelElementRoute line for line.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class DeleteSubmodelElementRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Handler invoked for delete requests once CreateHandler has wrapped it with the channel
        /// and state.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleDeleteSubmodelElementByPathHttp;

        public DeleteSubmodelElementRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task> handleDeleteSubmodelElementByPathHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.handleDeleteSubmodelElementByPathHttp = handleDeleteSubmodelElementByPathHttp;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.CreateHandler(defaultChannel, state, handleDeleteSubmodelElementByPathHttp).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Builds a shell collection handler with the strictness flag set to true.
    /// StrictOriginFallbackRoute has the same fields and the same Invoke, so both registrations
    /// behave identically.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class StrictOriginRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// Origin string forwarded to CreateShellCollectionHandler; the comparison against a
        /// request's origin is made there, not here.
        /// </summary>
        public string publicOrigin;

        /// <summary>
        /// Immutable F# list of extra origins, passed through as is; an empty list is forwarded
        /// unchanged.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;

        /// <summary>
        /// Expected token forwarded with the origin settings; this class never compares it with
        /// anything.
        /// </summary>
        public string localAgentExpectedToken;

        public StrictOriginRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        /// <summary>
        /// Calls CreateShellCollectionHandler with the five stored values and true as the last
        /// argument, then runs the returned handler on this request. The handler is rebuilt per
        /// request, so edits to the public fields take effect on the next call.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.CreateShellCollectionHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, true).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Twin of StrictOriginRoute, with the same five settings and the same true flag.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class StrictOriginFallbackRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public string publicOrigin;

        public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;

        public string localAgentExpectedToken;

        public StrictOriginFallbackRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            // This call must stay in step with StrictOriginRoute.Invoke; a change made to only one
            // of them makes the two registrations respond differently.
            return HostProgram.CreateShellCollectionHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, true).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Forwards the request and a set of source keys to GetSubmodelWithExtent without building an
    /// intermediate handler.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class SensitiveKeysRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        /// <summary>
        /// F# set of key strings handed unchanged to the submodel lookup; this class does not
        /// lowercase or filter the entries.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;

        public SensitiveKeysRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
        }

        /// <summary>
        /// Passes delegateArg0 straight into GetSubmodelWithExtent and returns its Task; unlike the
        /// CreateHandler routes, there is no wrapping step.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.GetSubmodelWithExtent(defaultChannel, state, sensitiveAasSourceKeysLower, delegateArg0);
        }
    }

    /// <summary>
    /// Identical to SensitiveKeysRoute and also calls GetSubmodelWithExtent.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class SensitiveKeysFallbackRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;

        public SensitiveKeysFallbackRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.GetSubmodelWithExtent(defaultChannel, state, sensitiveAasSourceKeysLower, delegateArg0);
        }
    }

    /// <summary>
    /// Holds the same three fields as SensitiveKeysRoute but calls GetSubmodelById instead of
    /// GetSubmodelWithExtent, so its responses come from a different lookup.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class SensitiveKeysAltRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;

        public SensitiveKeysAltRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            // Only the target method differs from the other sensitive-key routes: channel, state,
            // key set and context are passed in the same order.
            return HostProgram.GetSubmodelById(defaultChannel, state, sensitiveAasSourceKeysLower, delegateArg0);
        }
    }

    /// <summary>
    /// Same inputs as StrictOriginRoute, but passes false as the strictness flag to
    /// CreateShellCollectionHandler.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class LenientOriginRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public string publicOrigin;

        public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;

        public string localAgentExpectedToken;

        public LenientOriginRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            // The trailing false is the only difference from StrictOriginRoute.Invoke; changing it
            // to true would make this route behave like the strict one.
            return HostProgram.CreateShellCollectionHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, false).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Twin of LenientOriginRoute, with the same settings and the same false flag.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class LenientOriginFallbackRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public string publicOrigin;

        public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;

        public string localAgentExpectedToken;

        public LenientOriginFallbackRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.CreateShellCollectionHandler(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, false).Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Carries the same origin and token settings as the shell collection routes but calls
    /// HandleHashedSubmodelRequest directly. No strictness flag is passed, and
    /// CreateShellCollectionHandler is not involved. StrictOriginTokenFallbackRoute behaves
    /// identically.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class StrictOriginTokenRoute
    {
        /// <summary>
        /// First argument to HandleHashedSubmodelRequest on every request.
        /// </summary>
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public string publicOrigin;

        /// <summary>
        /// Origin list forwarded with publicOrigin; this class does not merge or deduplicate the
        /// two.
        /// </summary>
        public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;

        public string localAgentExpectedToken;

        public StrictOriginTokenRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        /// <summary>
        /// The returned Task comes straight from HandleHashedSubmodelRequest, with delegateArg0 as
        /// the last argument after the five stored settings.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.HandleHashedSubmodelRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
        }
    }

    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class StrictOriginTokenFallbackRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public string publicOrigin;

        public global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins;

        public string localAgentExpectedToken;

        public StrictOriginTokenFallbackRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, string publicOrigin, global::Microsoft.FSharp.Collections.FSharpList<string> explicitOrigins, string localAgentExpectedToken)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.explicitOrigins = explicitOrigins;
            this.localAgentExpectedToken = localAgentExpectedToken;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            // Argument order matches StrictOriginTokenRoute: channel, state, origin, origin list,
            // token, then the context.
            return HostProgram.HandleHashedSubmodelRequest(defaultChannel, state, publicOrigin, explicitOrigins, localAgentExpectedToken, delegateArg0);
        }
    }

    /// <summary>
    /// Holds only the curried modifier handler. Unlike ModifierByIdReferenceRoute and
    /// ModifierByIdPathRoute, it has no channel or state and never passes through CreateHandler.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class MetadataModifierRoute
    {
        /// <summary>
        /// Curried handler that receives "$metadata" as its modifier; it is the only value this
        /// class stores.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;

        public MetadataModifierRoute(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp)
        {
            this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
        }

        /// <summary>
        /// Applies "$metadata" to get the context handler, then runs it on this request. Whatever
        /// CreateHandler adds for other routes is not applied here.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return handleSubmodelModifierByIdHttp.Invoke("$metadata").Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Twin of MetadataModifierRoute, which also applies "$metadata" without CreateHandler.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class MetadataModifierFallbackRoute
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;

        public MetadataModifierFallbackRoute(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp)
        {
            this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return handleSubmodelModifierByIdHttp.Invoke("$metadata").Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Serves the "$value" modifier through GetSubmodelByModifier and carries a redaction function
    /// in addition to the sensitive key set.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class ValueRedactionRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;

        /// <summary>
        /// Curried: it takes the HttpContext first and returns a JsonNode-to-JsonNode transform, so
        /// the transform can depend on the request. This class only passes it along.
        /// </summary>
        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::System.Text.Json.Nodes.JsonNode>> redactAasNodeForHttp;

        public ValueRedactionRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::System.Text.Json.Nodes.JsonNode>> redactAasNodeForHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            this.redactAasNodeForHttp = redactAasNodeForHttp;
        }

        /// <summary>
        /// Arguments go in the order channel, state, key set, redaction function, the literal
        /// "$value", then the context. The modifier is fixed here rather than read from the
        /// request.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.GetSubmodelByModifier(defaultChannel, state, sensitiveAasSourceKeysLower, redactAasNodeForHttp, "$value", delegateArg0);
        }
    }

    /// <summary>
    /// Same fields and the same GetSubmodelByModifier call as ValueRedactionRoute.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class ValueRedactionFallbackRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;

        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::System.Text.Json.Nodes.JsonNode>> redactAasNodeForHttp;

        public ValueRedactionFallbackRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::System.Text.Json.Nodes.JsonNode>> redactAasNodeForHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            this.redactAasNodeForHttp = redactAasNodeForHttp;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.GetSubmodelByModifier(defaultChannel, state, sensitiveAasSourceKeysLower, redactAasNodeForHttp, "$value", delegateArg0);
        }
    }

    /// <summary>
    /// Also identical to ValueRedactionRoute; unlike SensitiveKeysAltRoute, it does not switch to a
    /// different lookup method.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class ValueRedactionAltRoute
    {
        public string defaultChannel;

        public global::Melronor.Host.HostStateModule.HostState state;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower;

        public global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::System.Text.Json.Nodes.JsonNode>> redactAasNodeForHttp;

        public ValueRedactionAltRoute(string defaultChannel, global::Melronor.Host.HostStateModule.HostState state, global::Microsoft.FSharp.Collections.FSharpSet<string> sensitiveAasSourceKeysLower, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::System.Text.Json.Nodes.JsonNode>> redactAasNodeForHttp)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.sensitiveAasSourceKeysLower = sensitiveAasSourceKeysLower;
            this.redactAasNodeForHttp = redactAasNodeForHttp;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return HostProgram.GetSubmodelByModifier(defaultChannel, state, sensitiveAasSourceKeysLower, redactAasNodeForHttp, "$value", delegateArg0);
        }
    }

    /// <summary>
    /// Applies "$reference" like ModifierByIdReferenceRoute, but calls the handler directly,
    /// skipping CreateHandler and with it the channel and state.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class ReferenceModifierFallbackRoute
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;

        public ReferenceModifierFallbackRoute(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp)
        {
            this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
        }

        /// <summary>
        /// Two-step call: the modifier literal first, then the context. The Task returned by the
        /// inner handler is the route's result.
        /// </summary>
        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return handleSubmodelModifierByIdHttp.Invoke("$reference").Invoke(delegateArg0);
        }
    }

    /// <summary>
    /// Same body as ReferenceModifierFallbackRoute. Both bypass CreateHandler, while
    /// ModifierByIdReferenceRoute goes through it.
    /// </summary>
    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)6)]
    [global::System.Runtime.CompilerServices.SpecialName]
    internal sealed class ReferenceModifierAltRoute
    {
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp;

        public ReferenceModifierAltRoute(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.AspNetCore.Http.HttpContext, global::System.Threading.Tasks.Task>> handleSubmodelModifierByIdHttp)
        {
            this.handleSubmodelModifierByIdHttp = handleSubmodelModifierByIdHttp;
        }

        internal global::System.Threading.Tasks.Task Invoke(global::Microsoft.AspNetCore.Http.HttpContext delegateArg0)
        {
            return handleSubmodelModifierByIdHttp.Invoke("$reference").Invoke(delegateArg0);
        }
    }
}
