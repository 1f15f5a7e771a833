/*
 * Wraps host request handling and studio compile validation in small objects, most of them
 * subclasses of FSharpFunc, so they can be passed where F# function values are expected. Each
 * handler takes the shared HostState at construction, and the webhook handlers also take a queue
 * list and a lock object. On each request, a handler forwards the HttpContext to a static
 * HostProgram handler. StudioValidationBuilder sends a source string through the
 * "melronor.compile" operation and reshapes the reply into a validation summary. The adapter pairs
 * turn curried handlers that take a JsonNode into handlers that take a JsonObject, so a
 * channel-keyed JSON handler can be bound per request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Melronor.Aas;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// Holds no state and sends every request to HandleStudioCompile.
        /// </summary>
        internal static class RequestHandlerInvoker
        {
            internal static Task Invoke(HttpContext ctx) => HandleStudioCompile(ctx);
        }

        /// <summary>
        /// Captures the repo root and host state so HandleRepoRequest can be used as a request
        /// delegate that takes only the context.
        /// </summary>
        internal sealed class RepoRequestHandler
        {
            public string repoRoot;
            public HostStateModule.HostState state;

            public RepoRequestHandler(string repoRoot, HostStateModule.HostState state)
            {
                this.repoRoot = repoRoot;
                this.state = state;
            }

            internal Task Invoke(HttpContext ctx) => HandleRepoRequest(repoRoot, state, ctx);
        }

        /// <summary>
        /// Returns state.aasRepo read on each call, not at construction, so it gives whatever
        /// repository the state holds when invoked.
        /// </summary>
        internal sealed class AasRepositoryProvider : FSharpFunc<Unit, TriPlaneAasRepository>
        {
            public HostStateModule.HostState state;

            internal AasRepositoryProvider(HostStateModule.HostState state)
            {
                this.state = state;
            }

            public override TriPlaneAasRepository Invoke(Unit unitVar0) => state.aasRepo;
        }

        /// <summary>
        /// Behaves the same as AasRepositoryProvider and returns the repository from the captured
        /// state at call time.
        /// </summary>
        internal sealed class AasRepositoryLookup : FSharpFunc<Unit, TriPlaneAasRepository>
        {
            public HostStateModule.HostState state;

            internal AasRepositoryLookup(HostStateModule.HostState state)
            {
                this.state = state;
            }

            public override TriPlaneAasRepository Invoke(Unit unitVar0) => state.aasRepo;
        }

        /// <summary>
        /// True only when "severity" is present and its string value is exactly "error"
        /// (case-sensitive). A missing key gives false, and a non-string severity makes GetValue
        /// throw. The single instance is shared because it holds no state.
        /// </summary>
        internal sealed class ErrorSeverityFilter : FSharpFunc<JsonNode, bool>
        {
            internal static readonly ErrorSeverityFilter Instance = new ErrorSeverityFilter();

            internal ErrorSeverityFilter()
            {
            }

            public override bool Invoke(JsonNode item) =>
                item["severity"] is not null && string.Equals(item["severity"].GetValue<string>(), "error");
        }

        /// <summary>
        /// Matches "warning" exactly under the same rules as ErrorSeverityFilter.
        /// </summary>
        internal sealed class WarningSeverityFilter : FSharpFunc<JsonNode, bool>
        {
            internal static readonly WarningSeverityFilter Instance = new WarningSeverityFilter();

            internal WarningSeverityFilter()
            {
            }

            public override bool Invoke(JsonNode item) =>
                item["severity"] is not null && string.Equals(item["severity"].GetValue<string>(), "warning");
        }

        internal sealed class StudioValidationBuilder : FSharpFunc<string, JsonObject>
        {
            /// <summary>
            /// Fields copied from the compile result when present; a missing key is skipped rather
            /// than written as null.
            /// </summary>
            private static readonly string[] CopiedResultKeys =
            {
                "sourceSha256", "canonicalDs2Sha256", "sealDigest", "workCount", "edgeCount", "diagnostics",
            };

            public HostStateModule.HostState state;

            internal StudioValidationBuilder(HostStateModule.HostState state)
            {
                this.state = state;
            }

            /// <summary>
            /// Compiles the source through the "melronor.compile" operation in summary view and
            /// reshapes the response. The response must carry a string "status", otherwise reading
            /// it throws.
            /// </summary>
            public override JsonObject Invoke(string source)
            {
                var args = new JsonObject();
                args["source"] = JsonValue.Create(source);
                args["view"] = JsonValue.Create("summary");

                // Each validation gets its own request id: "studio-validate-" followed by a
                // 32-character hex GUID with no dashes.
                JsonObject response = state.DispatchOperationWithContext(
                    "melronor.compile",
                    FSharpOption<JsonObject>.Some(args),
                    "studio-validate-" + Guid.NewGuid().ToString("N"),
                    false,
                    true);

                var result = new JsonObject();
                // Only the exact status "OK" counts as valid, so any other status, such as
                // "ERROR", yields valid false and validationStage "REJECTED".
                bool valid = string.Equals(response["status"].GetValue<string>(), "OK");
                // The node is cloned because a JsonNode can have only one parent, and attaching
                // the response's own node here would throw.
                result["status"] = response["status"].DeepClone();
                result["valid"] = JsonValue.Create(valid);
                // Hash of the UTF-8 bytes of the source as lowercase hex with a "sha256:" prefix.
                // A "sourceSha256" in the compile result is copied later and replaces this value.
                result["sourceSha256"] = JsonValue.Create(
                    "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source))).ToLowerInvariant());
                result["validationStage"] = JsonValue.Create(valid ? "COMPILED" : "REJECTED");
                result["scope"] = JsonValue.Create("SYNTAX_AND_STATIC_RULES");
                FSharpOption<string> buildCommit = state.buildCommitOpt;
                // An F# None option is represented as null, so an absent build commit becomes a
                // JSON null.
                result["buildCommit"] = buildCommit is null ? null : JsonValue.Create(buildCommit.Value);

                if (response["result"] is not null)
                {
                    // AsObject throws if "result" is not a JSON object.
                    JsonObject compileResult = response["result"].AsObject();
                    foreach (string key in CopiedResultKeys)
                    {
                        if (compileResult[key] is not null)
                        {
                            result[key] = compileResult[key].DeepClone();
                        }
                    }
                }

                // Runs after the result copy, so diagnostics under the error replace any
                // diagnostics taken from the result.
                if (response["error"] is not null)
                {
                    result["error"] = response["error"].DeepClone();
                    if (response["error"]["diagnostics"] is not null)
                    {
                        result["diagnostics"] = response["error"]["diagnostics"].DeepClone();
                    }
                }

                // Counts come from whatever diagnostics ended up on the result; if there are none,
                // or they are not an array, both counts are 0. Example: severities ["error",
                // "warning", "error", "info"] give errorCount 2 and warningCount 1, and "info" is
                // counted in neither.
                JsonArray diagnostics = result["diagnostics"] as JsonArray ?? new JsonArray();
                result["errorCount"] = JsonValue.Create(diagnostics.Count(ErrorSeverityFilter.Instance.Invoke));
                result["warningCount"] = JsonValue.Create(diagnostics.Count(WarningSeverityFilter.Instance.Invoke));
                return result;
            }
        }

        /// <summary>
        /// Runs HostStudioStage.runFromSource with a fresh, empty options object on each call, so
        /// calls do not share options.
        /// </summary>
        internal sealed class RunFromSourceInvoker : FSharpFunc<string, JsonObject>
        {
            internal static readonly RunFromSourceInvoker Instance = new RunFromSourceInvoker();

            internal RunFromSourceInvoker()
            {
            }

            public override JsonObject Invoke(string source) =>
                HostStudioStage.runFromSource(source, new JsonObject());
        }

        /// <summary>
        /// Narrows a handler that takes a JsonNode to one that takes a JsonObject; since every
        /// JsonObject is a JsonNode, the body is passed through unchanged.
        /// </summary>
        internal sealed class ObjectHandlerAdapter : FSharpFunc<JsonObject, Task>
        {
            public FSharpFunc<JsonNode, Task> Handler;

            internal ObjectHandlerAdapter(FSharpFunc<JsonNode, Task> handler)
            {
                Handler = handler;
            }

            public override Task Invoke(JsonObject body) => Handler.Invoke(body);
        }

        /// <summary>
        /// Applies the string key to the inner curried handler first, then wraps the resulting body
        /// handler so it accepts a JsonObject.
        /// </summary>
        internal sealed class StringToHandlerAdapter : FSharpFunc<string, FSharpFunc<JsonObject, Task>>
        {
            public FSharpFunc<string, FSharpFunc<JsonNode, Task>> Handler;

            internal StringToHandlerAdapter(FSharpFunc<string, FSharpFunc<JsonNode, Task>> handler)
            {
                Handler = handler;
            }

            public override FSharpFunc<JsonObject, Task> Invoke(string key) =>
                new ObjectHandlerAdapter(Handler.Invoke(key));
        }

        /// <summary>
        /// On each request, builds the channel JSON handler from the captured state and the
        /// context, then adapts it. The resulting chain is context, then channel string, then
        /// JsonObject body, then Task.
        /// </summary>
        internal sealed class WebhookRouteBinder : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
        {
            public HostStateModule.HostState state;

            internal WebhookRouteBinder(HostStateModule.HostState state)
            {
                this.state = state;
            }

            public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext ctx) =>
                new StringToHandlerAdapter(CreateChannelJsonHandler(state, ctx));
        }

        internal sealed partial class WebhookRequestHandler : FSharpFunc<HttpContext, Task>
        {
            /// <summary>
            /// The queue and lock are the caller's instances held by reference, so every handler
            /// built with the same pair shares them.
            /// </summary>
            public string defaultChannel;
            public HostStateModule.HostState state;
            public List<JsonNode> webhookQueue;
            public object webhookLock;

            internal WebhookRequestHandler(string defaultChannel, HostStateModule.HostState state, List<JsonNode> webhookQueue, object webhookLock)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.webhookQueue = webhookQueue;
                this.webhookLock = webhookLock;
            }
        }

        /// <summary>
        /// Captures the same four values as WebhookRequestHandler and forwards each POST, with the
        /// context, to HandleStudioWebhookEventsPost.
        /// </summary>
        internal sealed class WebhookEndpointBinding
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public List<JsonNode> webhookQueue;
            public object webhookLock;

            public WebhookEndpointBinding(string defaultChannel, HostStateModule.HostState state, List<JsonNode> webhookQueue, object webhookLock)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.webhookQueue = webhookQueue;
                this.webhookLock = webhookLock;
            }

            internal Task Invoke(HttpContext ctx) =>
                HandleStudioWebhookEventsPost(defaultChannel, state, webhookQueue, webhookLock, ctx);
        }

        /// <summary>
        /// Exposes a stored F# request function as a plain method so it can be used as a request
        /// delegate.
        /// </summary>
        internal sealed class GetWebhookEventsEndpoint
        {
            public FSharpFunc<HttpContext, Task> handleGetWebhookEvents;

            public GetWebhookEventsEndpoint(FSharpFunc<HttpContext, Task> handleGetWebhookEvents)
            {
                this.handleGetWebhookEvents = handleGetWebhookEvents;
            }

            internal Task Invoke(HttpContext ctx) => handleGetWebhookEvents.Invoke(ctx);
        }

        /// <summary>
        /// Does the same narrowing as ObjectHandlerAdapter, from a JsonNode handler to a JsonObject
        /// handler.
        /// </summary>
        internal sealed class WebhookJsonObjectAdapter : FSharpFunc<JsonObject, Task>
        {
            public FSharpFunc<JsonNode, Task> Handler;

            internal WebhookJsonObjectAdapter(FSharpFunc<JsonNode, Task> handler)
            {
                Handler = handler;
            }

            public override Task Invoke(JsonObject body) => Handler.Invoke(body);
        }

        /// <summary>
        /// Does the same currying step as StringToHandlerAdapter: it applies the key, then wraps
        /// the result in WebhookJsonObjectAdapter.
        /// </summary>
        internal sealed class WebhookStringHandlerAdapter : FSharpFunc<string, FSharpFunc<JsonObject, Task>>
        {
            public FSharpFunc<string, FSharpFunc<JsonNode, Task>> Handler;

            internal WebhookStringHandlerAdapter(FSharpFunc<string, FSharpFunc<JsonNode, Task>> handler)
            {
                Handler = handler;
            }

            public override FSharpFunc<JsonObject, Task> Invoke(string key) =>
                new WebhookJsonObjectAdapter(Handler.Invoke(key));
        }

        internal sealed partial class HostRouteHandler : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
        {
            /// <summary>
            /// The host state captured for this route handler.
            /// </summary>
            public HostStateModule.HostState state;
        }
    }
}
