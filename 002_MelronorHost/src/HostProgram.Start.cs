using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostProgram
    {
        /// <summary>
        /// The HTTP server: the local agent routing step, MCP JSON-RPC on POST /mcp, the channel
        /// health document on /health, and the routes of the library, SEO, studio task and
        /// production modules, bound to host:port.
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
            HostLibrary.mapRoutes(app);
            HostSeo.mapRoutes(app, repoRoot, HostLibrary.resolvePublicOrigin(), null);
            StudioTasks.mapRoutes(app, repoRoot, channel);
            HostProduction.mapRoutes(app, repoRoot, state.productionLedger, new AasRepositoryProvider(state));
            Console.Error.WriteLine($"[Melronor.Host] listening on http://{urlHost}:{port} (channel {channel})");
            app.Run();
            return 0;
        }

        /// <summary>
        /// One MCP HTTP request: a single JSON-RPC message or a batch, run under the caller's
        /// bearer token and peer. A lone notification is answered 202 with no body.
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
                    reply = new AuthScopedBatch(state, ctx, channel, batch.Item, tokenOpt, GetMcpPeer(ctx)).Invoke();
                    break;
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
