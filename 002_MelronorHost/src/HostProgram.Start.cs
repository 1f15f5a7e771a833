using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// The HTTP server: the local agent routing step, MCP JSON-RPC on POST /mcp (and /mcp-exp
        /// and the zero-retention MCP paths), the channel health document on /health, the routes
        /// of the library, SEO, studio task and production modules, and the host API routes
        /// (MapHostApiRoutes), bound to host:port.
        /// Returns 0 when the server stops.
        /// </summary>
        internal static int runHttpServer(string repoRoot, string host, int port, string channel)
        {
            var state = new HostStateModule.HostState(repoRoot, null);
            var builder = WebApplication.CreateBuilder();
            // An IPv6 literal needs brackets inside a URL.
            string urlHost = host.Contains(':') && !host.StartsWith("[", StringComparison.Ordinal) ? "[" + host + "]" : host;
            builder.WebHost.UseUrls($"http://{urlHost}:{port}");
            var app = builder.Build();
            // The local agent routes (/local-agent, /api/hils) answer only loopback callers with an
            // allowed Origin and, when --agent-token set one, the agent token.
            string localAgentExpectedToken = Environment.GetEnvironmentVariable("MELRONOR_LOCAL_AGENT_TOKEN") ?? "";
            var localAgentRouting = new LocalAgentRoutingMiddleware(HostLibrary.resolvePublicOrigin(), FSharpList<string>.Empty, localAgentExpectedToken);
            app.Use(new Func<HttpContext, RequestDelegate, Task>(localAgentRouting.Invoke));
            app.MapGet("/health", new Func<HttpContext, Task>(CreateChannelHandler(state, channel).Invoke));
            app.MapPost("/mcp", new Func<HttpContext, Task>(ctx => ServeMcpPost(state, channel, ctx)));
            app.MapPost("/mcp-exp", new Func<HttpContext, Task>(ctx => ServeMcpPost(state, "experimental", ctx)));
            app.MapPost("/mcp/zero-retention", new Func<HttpContext, Task>(ctx => ServeMcpPost(state, channel, ctx)));
            app.MapPost("/mcp-zr", new Func<HttpContext, Task>(ctx => ServeMcpPost(state, channel, ctx)));
            app.MapPost("/mcp-exp/zero-retention", new Func<HttpContext, Task>(ctx => ServeMcpPost(state, "experimental", ctx)));
            HostLibrary.mapRoutes(app);
            HostSeo.mapRoutes(app, repoRoot, HostLibrary.resolvePublicOrigin(), null);
            StudioTasks.mapRoutes(app, repoRoot, channel);
            HostProduction.mapRoutes(app, repoRoot, state.productionLedger, new AasRepositoryProvider(state));
            // The DS-HILS / DS-REAL routes under /api/hils
            HostHils.mapRoutes(app, repoRoot);
            MapHostApiRoutes(app, repoRoot, state, channel, HostLibrary.resolvePublicOrigin(), localAgentExpectedToken);
            Console.Error.WriteLine($"[Melronor.Host] listening on http://{urlHost}:{port} (channel {channel})");
            app.Run();
            return 0;
        }

        /// <summary>
        /// The host request API (/api/host, /api/host-exp), the studio AAS repository endpoint, the
        /// PLC conversion artifact downloads, the artifact preview/download and published-link routes,
        /// the SCADA render and stage views, the camera relay, the IEC 61406 identification link,
        /// the AASX packages, and the AAS Part 2 (IDTA-01002-3-0) write, descriptor, element and
        /// staging routes under /api/v3.0, and the pages the sitemap links (/wiki, /mcp-guide,
        /// /docs).
        /// </summary>
        internal static void MapHostApiRoutes(WebApplication app, string repoRoot, HostStateModule.HostState state, string channel, string publicOrigin, string token)
        {
            FSharpList<string> origins = FSharpList<string>.Empty;
            FSharpSet<string> noKeys = SetModule.Empty<string>();
            app.MapPost("/api/host", new Func<HttpContext, Task>(new DefaultChannelHandler2(channel, state, noKeys, JsonPathMatcher.Instance, noKeys).Invoke));
            app.MapPost("/api/host-exp", new Func<HttpContext, Task>(new ExperimentalChannelHandler2(state, noKeys, JsonPathMatcher.Instance, noKeys).Invoke));
            app.MapPost("/api/studio/aas-repo", new Func<HttpContext, Task>(new RepoRequestHandler(repoRoot, state).Invoke));
            app.MapMethods("/api/plc/artifact/{id}/{kind}", new[] { "GET", "HEAD" }, new Func<HttpContext, Task>(new ArtifactDownloadHandler(channel, state).Invoke));
            app.MapGet("/api/artifact/preview/{sha}/{name}", new Func<HttpContext, Task>(CreateDownloadHandler(channel, state, false).Invoke));
            app.MapGet("/api/artifact/download/{sha}/{name}", new Func<HttpContext, Task>(CreateDownloadHandler(channel, state, true).Invoke));
            app.MapGet("/api/artifact/public/{linkId}/{name}", new Func<HttpContext, Task>(ctx => ServePublicArtifactLink(channel, state, ctx)));
            app.MapMethods("/api/rtsp/stream", new[] { "POST", "OPTIONS" }, new Func<HttpContext, Task>(ctx => HostRtspRelay.handleRtspStream(HostWorkbench.isLoopbackOwner(ctx), ctx)));
            app.MapPost("/api/scada/render", new Func<HttpContext, Task>(async ctx =>
            {
                FSharpOption<string> source = ExtractSourceField(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
                if (source == null) { await WriteErrorResponse(channel, state, 400, "HOST-E422_MISSING_REQUIRED_ARGUMENT", "JSON body with a 'source' string is required.", ctx); return; }
                await WriteJsonResponse(channel, state, 200, RenderSourceSafely(source.Value).ToJsonString(HostSerializers.jsonOptions), ctx);
            }));
            app.MapPost("/api/scada/stage", new Func<HttpContext, Task>(async ctx =>
            {
                var request = ParseScanRequestBody(repoRoot, state, HostWorkbench.isLoopbackOwner(ctx), await new StreamReader(ctx.Request.Body).ReadToEndAsync());
                if (request.IsError) { await WriteErrorResponse(channel, state, request.ErrorValue.Item1, request.ErrorValue.Item2, request.ErrorValue.Item3, ctx); return; }
                await WriteJsonResponse(channel, state, 200, BuildStageResponse(request.ResultValue.Item1, request.ResultValue.Item2, request.ResultValue.Item3).ToJsonString(HostSerializers.jsonOptions), ctx);
            }));
            app.MapGet("/api/id/{project}/{regime}/{productKey}", new Func<HttpContext, Task>(ctx => HandleIdentificationLink(channel, state, publicOrigin, ctx)));
            app.MapGet("/api/aas/packages", new Func<HttpContext, Task>(new AasPackagesHandler(channel, state).Invoke));
            app.MapGet("/api/aas/packages/{sha}/project.aasx", new Func<HttpContext, Task>(new FlaggedHandlerOn(channel, state).Invoke));
            const string v3 = "/api/v3.0";
            app.MapGet(v3 + "/shell-descriptors", new Func<HttpContext, Task>(ctx => ListShellDescriptors(channel, state, ctx)));
            app.MapPost(v3 + "/shell-descriptors", new Func<HttpContext, Task>(CreateShellDescriptorsRouteHandler(channel, state, publicOrigin, origins, token, true).Invoke));
            app.MapGet(v3 + "/shell-descriptors/{aasId}", new Func<HttpContext, Task>(ctx => GetShellDescriptor(channel, state, ctx)));
            app.MapPut(v3 + "/shell-descriptors/{aasId}", new Func<HttpContext, Task>(CreateShellDescriptorsRouteHandler(channel, state, publicOrigin, origins, token, false).Invoke));
            app.MapDelete(v3 + "/shell-descriptors/{aasId}", new Func<HttpContext, Task>(ctx => DeleteShellDescriptor(channel, state, publicOrigin, origins, token, ctx)));
            app.MapGet(v3 + "/submodel-descriptors", new Func<HttpContext, Task>(ctx => ListSubmodelDescriptors(channel, state, ctx)));
            app.MapPost(v3 + "/submodel-descriptors", new Func<HttpContext, Task>(CreateSubmodelDescriptorsRouteHandler(channel, state, publicOrigin, origins, token, true).Invoke));
            app.MapGet(v3 + "/submodel-descriptors/{smId}", new Func<HttpContext, Task>(ctx => GetSubmodelDescriptor(channel, state, ctx)));
            app.MapPut(v3 + "/submodel-descriptors/{smId}", new Func<HttpContext, Task>(CreateSubmodelDescriptorsRouteHandler(channel, state, publicOrigin, origins, token, false).Invoke));
            app.MapDelete(v3 + "/submodel-descriptors/{smId}", new Func<HttpContext, Task>(ctx => DeleteSubmodelDescriptor(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPost(v3 + "/shells", new Func<HttpContext, Task>(CreateShellCollectionHandler(channel, state, publicOrigin, origins, token, true).Invoke));
            app.MapGet(v3 + "/shells/{shellId}", new Func<HttpContext, Task>(ctx => GetShellById(channel, state, ctx)));
            app.MapPut(v3 + "/shells/{shellId}", new Func<HttpContext, Task>(CreateShellCollectionHandler(channel, state, publicOrigin, origins, token, false).Invoke));
            app.MapDelete(v3 + "/shells/{shellId}", new Func<HttpContext, Task>(ctx => DeleteShellById(channel, state, publicOrigin, origins, token, ctx)));
            app.MapDelete(v3 + "/shells/{shellId}/submodel-refs/{submodelId}", new Func<HttpContext, Task>(ctx => HandleFlaggedSubmodelRequest(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPost(v3 + "/submodels", new Func<HttpContext, Task>(CreateSubmodelCollectionHandler(channel, state, publicOrigin, origins, token, true).Invoke));
            app.MapPut(v3 + "/submodels/{submodelId}", new Func<HttpContext, Task>(CreateSubmodelCollectionHandler(channel, state, publicOrigin, origins, token, false).Invoke));
            app.MapDelete(v3 + "/submodels/{submodelId}", new Func<HttpContext, Task>(ctx => HandleHashedSubmodelRequest(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPost(v3 + "/submodels/{submodelId}/submodel-elements", new Func<HttpContext, Task>(ctx => HandleSubmodelElementRequest(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPost(v3 + "/submodels/{submodelId}/submodel-elements/{idShortPath}", new Func<HttpContext, Task>(ctx => HandleSubmodelElementRequest(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPatch(v3 + "/submodels/{submodelId}/submodel-elements/{idShortPath}", new Func<HttpContext, Task>(ctx => aasRepoHandlePatchSubmodelElementMetadata(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPatch(v3 + "/submodels/{submodelId}/submodel-elements/{idShortPath}/$value", new Func<HttpContext, Task>(ctx => aasRepoHandlePatchSubmodelElementValueOnly(channel, state, publicOrigin, origins, token, ctx)));
            app.MapDelete(v3 + "/submodels/{submodelId}/submodel-elements/{idShortPath}", new Func<HttpContext, Task>(ctx => HandleTokenRequest(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPost(v3 + "/concept-descriptions", new Func<HttpContext, Task>(CreateRequestHandler(channel, state, publicOrigin, origins, token, true).Invoke));
            app.MapGet(v3 + "/concept-descriptions/{cdId}", new Func<HttpContext, Task>(ctx => HandleGetConceptDescription(channel, state, ctx)));
            app.MapPut(v3 + "/concept-descriptions/{cdId}", new Func<HttpContext, Task>(CreateRequestHandler(channel, state, publicOrigin, origins, token, false).Invoke));
            app.MapDelete(v3 + "/concept-descriptions/{cdId}", new Func<HttpContext, Task>(ctx => HandleDeleteConceptDescription(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPost(v3 + "/staging", new Func<HttpContext, Task>(ctx => HandleStagingTransaction(channel, state, publicOrigin, origins, token, ctx)));
            app.MapPost(v3 + "/staging/{txId}", new Func<HttpContext, Task>(ctx => HandleStagingTransaction(channel, state, publicOrigin, origins, token, ctx)));
            // The AAS Part 2 reads and the AASX package upload
            app.MapGet(v3 + "/shells", new Func<HttpContext, Task>(new AssetRequestHandler(channel, state, false).Invoke));
            app.MapGet(v3 + "/submodels", new Func<HttpContext, Task>(CreateModifierHandler(channel, state, noKeys, new SensitiveKeyRedactor(noKeys), null).Invoke));
            app.MapGet(v3 + "/submodels/{submodelId}", new Func<HttpContext, Task>(ctx => GetSubmodelById(channel, state, noKeys, ctx)));
            app.MapGet(v3 + "/submodels/{submodelId}/submodel-elements", new Func<HttpContext, Task>(ctx => aasRepoHandleGetSubmodelElements(channel, state, noKeys, null, ctx)));
            app.MapGet(v3 + "/submodels/{submodelId}/submodel-elements/{**idShortPath}", new Func<HttpContext, Task>(ctx => HandleSubmodelRequest(channel, state, noKeys, ctx)));
            app.MapGet(v3 + "/concept-descriptions", new Func<HttpContext, Task>(ctx => ListConceptDescriptions(channel, state, ctx)));
            app.MapPost("/api/aas/packages", new Func<HttpContext, Task>(new OriginHandler(channel, state, publicOrigin, origins, token).Invoke));
            // pages the sitemap links; the HTML templates of /, /plc-aasx and /tutorial are not in
            // the project, so those stay unmapped; the wiki and docs pages are rendered into the
            // embedded page template.
            string wikiTemplate = System.Text.Encoding.UTF8.GetString(HostIntake.embedded("Melronor.Host.wiki.html"));
            StudioWeb.wikiHtmlRenderer = FSharpOption<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<bool, string>>>>>>>.Some(
                FuncConvert.FromFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<bool, string>>>>>>(template =>
                    FuncConvert.FromFunc<string, string, FSharpOption<string>, FSharpOption<string>, bool, string>((path, lang, slugOpt, mdOpt, notFound) =>
                        HostSeo.renderWikiHtml(publicOrigin, repoRoot, template, path, lang, slugOpt, mdOpt, notFound))));
            app.MapGet("/wiki", new Func<HttpContext, Task>(ctx => StudioWeb.ServeWikiPageAsync(repoRoot, wikiTemplate, true, "", ctx)));
            app.MapGet("/wiki/{slug}", new Func<HttpContext, Task>(ctx => StudioWeb.ServeWikiPageAsync(repoRoot, wikiTemplate, false, ctx.Request.RouteValues["slug"]?.ToString() ?? "", ctx)));
            app.MapGet("/mcp-guide", new Func<HttpContext, Task>(new ChannelRouteHandler2(channel, state, publicOrigin).Invoke));
            app.MapGet("/docs", new Func<HttpContext, Task>(new DocumentHandler(repoRoot, channel, state, publicOrigin, wikiTemplate).Invoke));
        }

        /// <summary>
        /// One MCP HTTP request: a single JSON-RPC message or a batch, run under the caller's
        /// bearer token and peer. A lone notification, or a batch of notifications only, is answered
        /// 202 with no body.
        /// </summary>
        internal static async Task ServeMcpPost(HostStateModule.HostState state, string channel, HttpContext ctx)
        {
            string text;
            using (var reader = new StreamReader(ctx.Request.Body))
            {
                text = await reader.ReadToEndAsync();
            }
            FSharpOption<string> tokenOpt = HostSils.ReadBearerToken(ctx);
            JsonNode reply;
            switch (HostMcpSpecs.parseMcpRequestOrBatch(text))
            {
                case HostMcpSpecs.McpBatchParseResult.SingleRpc single:
                {
                    var response = new AuthTokenRpcThunk(state, ctx, channel, single.Item, tokenOpt).Invoke();
                    if (!single.Item.ContainsKey("id"))
                    {
                        ctx.Response.StatusCode = 202;
                        return;
                    }
                    reply = response;
                    break;
                }
                case HostMcpSpecs.McpBatchParseResult.BatchRpc batch:
                {
                    JsonArray answers = new AuthScopedBatch(state, ctx, channel, batch.Item, tokenOpt, GetMcpPeer(ctx)).Invoke();
                    if (answers.Count == 0)
                    {
                        ctx.Response.StatusCode = 202;
                        return;
                    }
                    reply = answers;
                    break;
                }
                case HostMcpSpecs.McpBatchParseResult.BatchTooLarge tooLarge:
                    reply = HostMcpSpecs.mcpProtocolError(-32600, $"Batch of {tooLarge.Item} requests is too large.", null);
                    break;
                case HostMcpSpecs.McpBatchParseResult.TopLevelProtocolError protocolError:
                    reply = protocolError.Item;
                    break;
                default:
                    reply = HostMcpSpecs.mcpProtocolError(-32700, "Parse error", null);
                    break;
            }
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(reply.ToJsonString(HostSerializers.jsonOptions));
        }

        /// <summary>
        /// The self-test: runs the host checks of HostSelfTest against a fresh host state on the
        /// repository root (docs, probe and verify trace through the dispatcher, then the AAS
        /// ingest and save package layout). Prints PASS and returns 0, or prints the first failure
        /// and returns 1.
        /// </summary>
        internal static int RunSelfTestCommand(string repoRoot, Unit unitVar)
        {
            try
            {
                var stHost = new HostStateModule.HostState(repoRoot, null);
                var searchArgs = new JsonObject { ["query"] = JsonValue.Create("DSLText") };
                JsonObject docSearchResp = stHost.DispatchOperationWithContext("docs_search", FSharpOption<JsonObject>.Some(searchArgs), "st-docs-search", false, false);
                HostSelfTest.VerifyDocsAndTraceBehaviour(stHost, docSearchResp, null);
                HostSelfTest.RunAasIngestAndSaveChecks();
                Console.WriteLine("[Melronor.Host] self-test PASS");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[Melronor.Host] self-test FAIL: {ex.Message}");
                return 1;
            }
        }

        /// <summary>
        /// Whether the tool's argument list names the key; with no known spec (None) nothing is
        /// allowed.
        /// </summary>
        internal static bool IsFieldAllowed(FSharpOption<FSharpSet<string>> specAllowedOpt, string key)
        {
            return specAllowedOpt != null && specAllowedOpt.Value.Contains(key);
        }
    }
}
