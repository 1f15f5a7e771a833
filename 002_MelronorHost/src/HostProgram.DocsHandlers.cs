/*
 * Serves the documentation endpoints: the start page, channel routes, discovery text, the full LLM
 * text, single documents, the docs catalog and docs search. Each handler class takes host state
 * and settings in its constructor and exposes Invoke(HttpContext), which forwards to shared
 * HostProgram methods such as ServeAiStartDocument, CreateChannelHandler, ServeWikiDocument,
 * ServeGuideNegotiated and CreateChannelJsonHandler. The wrapper classes adapt curried F#
 * functions so callers can apply several arguments through InvokeFast. The JSON wrappers let a
 * writer that takes a JsonNode accept the JsonObject payloads built by the catalog and search
 * handlers.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// Serves the start document through ServeAiStartDocument with false as the third argument,
        /// which is its only difference from HostPageHandlerAlt.
        /// </summary>
        internal sealed class HostPageHandler
        {
            public HostStateModule.HostState state;
            public string publicOrigin;

            public HostPageHandler(HostStateModule.HostState state, string publicOrigin)
            {
                this.state = state;
                this.publicOrigin = publicOrigin;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return ServeAiStartDocument(state, publicOrigin, false, ctx);
            }
        }

        /// <summary>
        /// Same as HostPageHandler, except that it passes true as the third argument to
        /// ServeAiStartDocument.
        /// </summary>
        internal sealed class HostPageHandlerAlt
        {
            public HostStateModule.HostState state;
            public string publicOrigin;

            public HostPageHandlerAlt(HostStateModule.HostState state, string publicOrigin)
            {
                this.state = state;
                this.publicOrigin = publicOrigin;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return ServeAiStartDocument(state, publicOrigin, true, ctx);
            }
        }

        /// <summary>
        /// Builds a new channel handler from CreateChannelHandler on every request and runs it at
        /// once, so nothing is cached between requests.
        /// </summary>
        internal sealed class ChannelRouteHandler2
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public string publicOrigin;

            public ChannelRouteHandler2(string defaultChannel, HostStateModule.HostState state, string publicOrigin)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return CreateChannelHandler(state, publicOrigin, defaultChannel).Invoke(ctx);
            }
        }

        /// <summary>
        /// Same behaviour as ChannelRouteHandler2: a fresh CreateChannelHandler result for each
        /// request, bound to defaultChannel.
        /// </summary>
        internal sealed class ChannelRouteHandlerAlt
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public string publicOrigin;

            public ChannelRouteHandlerAlt(string defaultChannel, HostStateModule.HostState state, string publicOrigin)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return CreateChannelHandler(state, publicOrigin, defaultChannel).Invoke(ctx);
            }
        }

        /// <summary>
        /// Last stage of the curried string chain; it forwards the value to Inner unchanged and
        /// returns Inner's string.
        /// </summary>
        internal sealed class StringFuncWrapper2 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFuncWrapper2(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        internal sealed class StringPairFuncWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringPairFuncWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Applies one argument and wraps the partial result, so every later stage also passes
            /// through a wrapper.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                return new StringFuncWrapper2(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Outer stage of a three-string curried function; each Invoke peels off one string and
        /// returns the next wrapper down.
        /// </summary>
        internal sealed class StringTripleFuncWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal StringTripleFuncWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                return new StringPairFuncWrapper(Inner.Invoke(value));
            }
        }

        /// <summary>
        /// Writes discovery text by applying writeDiscoveryText to the content type, defaultChannel
        /// and robots, then to the request context.
        /// </summary>
        internal sealed class DiscoveryTextHandler
        {
            public string defaultChannel;
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<HttpContext, Task>>>> writeDiscoveryText;
            public string robots;

            public DiscoveryTextHandler(
                string defaultChannel,
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<HttpContext, Task>>>> writeDiscoveryText,
                string robots)
            {
                this.defaultChannel = defaultChannel;
                this.writeDiscoveryText = writeDiscoveryText;
                this.robots = robots;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // InvokeFast applies the three string arguments to the curried function in one
                // call and yields the HttpContext-to-Task stage, which runs on ctx.
                return FSharpFunc<string, string>
                    .InvokeFast<string, FSharpFunc<HttpContext, Task>>(writeDiscoveryText, "text/plain; charset=utf-8", defaultChannel, robots)
                    .Invoke(ctx);
            }
        }

        /// <summary>
        /// Returns the full LLM markdown for the host, in a variant that depends on whether the
        /// request carries a valid configured auth token.
        /// </summary>
        internal sealed class LlmsFullTextHandler
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public string publicOrigin;

            public LlmsFullTextHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // Only the second item of the auth check's tuple is used; it selects both the
                // markdown variant and the digest below.
                bool authorized = HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2;
                // Replaces every occurrence of the fixed origin in the generated markdown with
                // publicOrigin, so links point at the host that served the page.
                string body = state.BuildLlmsFullMarkdownForScope(true, authorized).Replace("https://vallezo.ai", publicOrigin);
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.Headers["Cache-Control"] = new StringValues("no-cache");
                // The digest is computed with the same authorized flag as the body, so the header
                // matches the variant that was written.
                ctx.Response.Headers["X-Tools-Hash"] = new StringValues(ComputeMcpGuideDigest(publicOrigin, defaultChannel, authorized));
                ctx.Response.Headers["X-Melronor-Channel"] = new StringValues(defaultChannel);
                // Headers and the content type are all set before WriteAsync, because they cannot
                // change once the body has started.
                SetBuildCommitHeader(state, ctx);
                return ctx.Response.WriteAsync(body, CancellationToken.None);
            }
        }

        /// <summary>
        /// Picks one of three responses: raw markdown for a named document, a wiki HTML page, or
        /// the negotiated guide when no document is named and HTML is not wanted.
        /// </summary>
        internal sealed class DocumentHandler
        {
            public string repoRoot;
            public string defaultChannel;
            public HostStateModule.HostState state;
            public string publicOrigin;
            public string wikiHtml;

            public DocumentHandler(string repoRoot, string defaultChannel, HostStateModule.HostState state, string publicOrigin, string wikiHtml)
            {
                this.repoRoot = repoRoot;
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.wikiHtml = wikiHtml;
            }

            internal Task Invoke(HttpContext ctx)
            {
                string raw = ctx.Request.Query["raw"].ToString();
                string documentId = ctx.Request.Query["document_id"].ToString();
                // A non-blank document_id wins over doc. Missing query keys give empty strings, so
                // doc is never null here.
                string doc = string.IsNullOrWhiteSpace(documentId)
                    ? ctx.Request.Query["doc"].ToString().Trim()
                    : documentId.Trim();
                string section = ctx.Request.Query["section"].ToString().Trim();
                string accept = ctx.Request.Headers["Accept"].ToString();
                // HTML is chosen only when Accept contains text/html and raw is neither exactly
                // "1" nor "true" in any case. For example, a browser Accept header with raw=1
                // still gets markdown, and raw=TRUE does as well.
                bool wantsHtml =
                    !string.Equals(raw, "1")
                    && !raw.Equals("true", StringComparison.OrdinalIgnoreCase)
                    && accept.Contains("text/html", StringComparison.OrdinalIgnoreCase);

                // Raw markdown needs a document name and no HTML. With an empty doc and a non-HTML
                // Accept, control falls through to the guide.
                if (!string.IsNullOrEmpty(doc) && !wantsHtml)
                {
                    // Reads the document and section with scope flag true. The last argument is
                    // always empty from this handler.
                    FSharpResult<JsonObject, Tuple<string, string>> result = state.ReadDocJsonForScope(true, doc, section, "");
                    if (result.IsError)
                    {
                        // Only the message item of the error tuple reaches the client, as a
                        // markdown heading with status 404. The code item is dropped.
                        string message = result.ErrorValue.Item2;
                        ctx.Response.StatusCode = 404;
                        ctx.Response.ContentType = "text/markdown; charset=utf-8";
                        ctx.Response.Headers["Cache-Control"] = new StringValues("no-cache");
                        SetBuildCommitHeader(state, ctx);
                        return ctx.Response.WriteAsync("# 404 — " + message + "\n", CancellationToken.None);
                    }

                    JsonObject json = result.ResultValue;
                    ctx.Response.ContentType = "text/markdown; charset=utf-8";
                    ctx.Response.Headers["Cache-Control"] = new StringValues("no-cache");
                    SetBuildCommitHeader(state, ctx);
                    // Writes only the content property of the document JSON as the markdown body.
                    // The handler expects it to be a string.
                    return ctx.Response.WriteAsync(json["content"].GetValue<string>(), CancellationToken.None);
                }

                if (wantsHtml)
                {
                    // Browsers get the wiki page even when doc is empty, and the section is passed
                    // through as given.
                    return ServeWikiDocument(repoRoot, state, publicOrigin, wikiHtml, ctx, doc, section, null);
                }

                return ServeGuideNegotiated(state, publicOrigin, defaultChannel, ctx);
            }
        }

        /// <summary>
        /// Narrows the input from JsonNode to JsonObject. Since JsonObject derives from JsonNode,
        /// the object is passed to Inner as is.
        /// </summary>
        internal sealed class JsonObjectTaskFunc : FSharpFunc<JsonObject, Task>
        {
            public FSharpFunc<JsonNode, Task> Inner;

            internal JsonObjectTaskFunc(FSharpFunc<JsonNode, Task> inner)
            {
                Inner = inner;
            }

            public override Task Invoke(JsonObject json)
            {
                return Inner.Invoke(json);
            }
        }

        /// <summary>
        /// Channel stage: applies the channel name to the writer and wraps the result so the next
        /// stage accepts a JsonObject.
        /// </summary>
        internal sealed class JsonStringToTaskFunc : FSharpFunc<string, FSharpFunc<JsonObject, Task>>
        {
            public FSharpFunc<string, FSharpFunc<JsonNode, Task>> Inner;

            internal JsonStringToTaskFunc(FSharpFunc<string, FSharpFunc<JsonNode, Task>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<JsonObject, Task> Invoke(string channel)
            {
                return new JsonObjectTaskFunc(Inner.Invoke(channel));
            }
        }

        /// <summary>
        /// For each request context, calls CreateChannelJsonHandler with the stored state and wraps
        /// it as a curried context-to-channel-to-JsonObject function.
        /// </summary>
        internal sealed class ContextBoundFunc : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
        {
            public HostStateModule.HostState state;

            internal ContextBoundFunc(HostStateModule.HostState state)
            {
                this.state = state;
            }

            public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext ctx)
            {
                return new JsonStringToTaskFunc(CreateChannelJsonHandler(state, ctx));
            }
        }

        /// <summary>
        /// Returns the docs catalog as JSON through the channel JSON writer, tagged with
        /// defaultChannel.
        /// </summary>
        internal sealed class DocsCatalogHandler
        {
            public string defaultChannel;
            public HostStateModule.HostState state;

            public DocsCatalogHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // The catalog is fetched on every request with scope flag true. InvokeFast then
                // applies the context, the channel and the catalog object in one call.
                return FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(
                    new ContextBoundFunc(state), ctx, defaultChannel, state.GetDocsCatalogJsonForScope(true));
            }
        }

        /// <summary>
        /// Same forwarding as JsonObjectTaskFunc; DocsSearchHandler's success path uses this B
        /// chain.
        /// </summary>
        internal sealed class JsonObjectTaskFuncB : FSharpFunc<JsonObject, Task>
        {
            public FSharpFunc<JsonNode, Task> Inner;

            internal JsonObjectTaskFuncB(FSharpFunc<JsonNode, Task> inner)
            {
                Inner = inner;
            }

            public override Task Invoke(JsonObject json)
            {
                return Inner.Invoke(json);
            }
        }

        /// <summary>
        /// Channel stage of the B chain: applies the channel and wraps the result for JsonObject
        /// input.
        /// </summary>
        internal sealed class JsonStringToTaskFuncB : FSharpFunc<string, FSharpFunc<JsonObject, Task>>
        {
            public FSharpFunc<string, FSharpFunc<JsonNode, Task>> Inner;

            internal JsonStringToTaskFuncB(FSharpFunc<string, FSharpFunc<JsonNode, Task>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<JsonObject, Task> Invoke(string channel)
            {
                return new JsonObjectTaskFuncB(Inner.Invoke(channel));
            }
        }

        /// <summary>
        /// Builds the B chain from CreateChannelJsonHandler for each request context.
        /// </summary>
        internal sealed class ContextBoundFuncB : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
        {
            public HostStateModule.HostState state;

            internal ContextBoundFuncB(HostStateModule.HostState state)
            {
                this.state = state;
            }

            public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext ctx)
            {
                return new JsonStringToTaskFuncB(CreateChannelJsonHandler(state, ctx));
            }
        }

        /// <summary>
        /// Same forwarding as JsonObjectTaskFunc; the search error response uses this C chain.
        /// </summary>
        internal sealed class JsonObjectTaskFuncC : FSharpFunc<JsonObject, Task>
        {
            public FSharpFunc<JsonNode, Task> Inner;

            internal JsonObjectTaskFuncC(FSharpFunc<JsonNode, Task> inner)
            {
                Inner = inner;
            }

            public override Task Invoke(JsonObject json)
            {
                return Inner.Invoke(json);
            }
        }

        /// <summary>
        /// Channel stage of the C chain, with the same wrapping as the other channel stages.
        /// </summary>
        internal sealed class JsonStringToTaskFuncC : FSharpFunc<string, FSharpFunc<JsonObject, Task>>
        {
            public FSharpFunc<string, FSharpFunc<JsonNode, Task>> Inner;

            internal JsonStringToTaskFuncC(FSharpFunc<string, FSharpFunc<JsonNode, Task>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<JsonObject, Task> Invoke(string channel)
            {
                return new JsonObjectTaskFuncC(Inner.Invoke(channel));
            }
        }

        /// <summary>
        /// Builds the C chain from CreateChannelJsonHandler for each request context.
        /// </summary>
        internal sealed class ContextBoundFuncC : FSharpFunc<HttpContext, FSharpFunc<string, FSharpFunc<JsonObject, Task>>>
        {
            public HostStateModule.HostState state;

            internal ContextBoundFuncC(HostStateModule.HostState state)
            {
                this.state = state;
            }

            public override FSharpFunc<string, FSharpFunc<JsonObject, Task>> Invoke(HttpContext ctx)
            {
                return new JsonStringToTaskFuncC(CreateChannelJsonHandler(state, ctx));
            }
        }

        /// <summary>
        /// Searches the docs and writes the hits or an error as JSON through the channel JSON
        /// writer, tagged with defaultChannel.
        /// </summary>
        internal sealed class DocsSearchHandler
        {
            public string defaultChannel;
            public HostStateModule.HostState state;

            public DocsSearchHandler(string defaultChannel, HostStateModule.HostState state)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
            }

            internal Task Invoke(HttpContext ctx)
            {
                string queryRaw = ctx.Request.Query["query"].ToString();
                // A non-blank query parameter wins over q. Both are trimmed, so a blank search
                // arrives as an empty string.
                string query = string.IsNullOrWhiteSpace(queryRaw)
                    ? ctx.Request.Query["q"].ToString().Trim()
                    : queryRaw.Trim();
                string versionRaw = ctx.Request.Query["version"].ToString();
                string version = string.IsNullOrWhiteSpace(versionRaw) ? "" : versionRaw.Trim();
                // The category is trimmed and lowercased, so Guides and guides match the same way.
                string category = ctx.Request.Query["category"].ToString().Trim().ToLowerInvariant();
                // Clamps limit to the range 1 to 50. For example, limit=100 gives 50 and limit=0
                // or -5 gives 1. A missing, non-numeric or repeated limit (repeated values join
                // with commas) fails to parse and gives 15.
                int limit = int.TryParse(ctx.Request.Query["limit"].ToString(), out int parsed)
                    ? Math.Max(1, Math.Min(50, parsed))
                    : 15;

                FSharpResult<JsonObject, Tuple<string, string>> result = state.SearchDocsJsonForScope(true, query, version, category, limit);
                if (result.IsError)
                {
                    string message = result.ErrorValue.Item2;
                    string code = result.ErrorValue.Item1;
                    // The 404 status is set before the JSON body is written, and the error is
                    // still sent through the channel JSON writer.
                    ctx.Response.StatusCode = 404;
                    // The error body has ok false plus the code and message from the error tuple,
                    // so clients can tell failures apart.
                    JsonObject error = new JsonObject();
                    error["ok"] = JsonValue.Create(false);
                    error["code"] = JsonValue.Create(code);
                    error["message"] = JsonValue.Create(message);
                    return FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(
                        new ContextBoundFuncC(state), ctx, defaultChannel, error);
                }

                JsonObject found = result.ResultValue;
                // Adds ok true to the object the search returned, changing it in place before it
                // is written.
                found["ok"] = JsonValue.Create(true);
                return FSharpFunc<HttpContext, string>.InvokeFast<JsonObject, Task>(
                    new ContextBoundFuncB(state), ctx, defaultChannel, found);
            }
        }
    }
}
