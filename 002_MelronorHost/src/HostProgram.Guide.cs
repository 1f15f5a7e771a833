using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The MCP guide text and its X-Tools-Hash digest (HostProgram.cs, Program.cs, HostProgram.17)
    // and the tools/list summary of the GET start snapshot (HostProgram.8), which no file held
    // (002-start).
    public static partial class HostProgram
    {
        /// <summary>
        /// The MCP connection guide for a remote caller, keyed or keyless, with the channel token
        /// and the built-in origin replaced by the serving channel and origin.
        /// </summary>
        internal static string BuildMcpGuideMarkdown(string publicOrigin, string channelName, bool isOwner)
        {
            return HostMcpSpecs.mcpGuideMarkdownFor(true, isOwner)
                .Replace("__MELRONOR_CHANNEL__", channelName)
                .Replace("https://vallezo.ai", publicOrigin);
        }

        /// <summary>The sha256 of the guide text the same origin, channel and key state get.</summary>
        internal static string ComputeMcpGuideDigest(string publicOrigin, string channelName, bool isOwner)
        {
            return HostSerializers.computeSha256Hex(BuildMcpGuideMarkdown(publicOrigin, channelName, isOwner));
        }

        /// <summary>
        /// Adds every tool name of a tools/list result to toolNames, and the input schema of each
        /// key tool to keyToolSchemas under its name.
        /// </summary>
        internal static void CollectToolSummaries(JsonArray toolNames, JsonObject keyToolSchemas, FSharpSet<string> keyTools, JsonObject listResult, Unit unitVar)
        {
            if (listResult["tools"] is not JsonArray tools) return;
            foreach (JsonNode tool in tools)
            {
                if (tool is not JsonObject t || t["name"] is not JsonValue nameNode || !nameNode.TryGetValue<string>(out string name)) continue;
                toolNames.Add(JsonValue.Create(name));
                if (keyTools.Contains(name) && t["inputSchema"] is JsonNode schema)
                {
                    keyToolSchemas[name] = schema.DeepClone();
                }
            }
        }
    
        /// <summary>Whether the request's Accept header mentions text/html (plain substring match).</summary>
        internal static bool AcceptsHtml(HttpContext ctx) =>
            ctx.Request.Headers["Accept"].ToString().Contains("text/html", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The guide route with an HTML template: a browser asking for HTML gets the template,
        /// everyone else the negotiated guide.
        /// </summary>
        internal sealed class AcceptNegotiationHandler : FSharpFunc<HttpContext, Task>
        {
            public HostStateModule.HostState state;
            public string publicOrigin;
            public string guideRaw;
            public string channelName;

            internal AcceptNegotiationHandler(HostStateModule.HostState state, string publicOrigin, string guideRaw, string channelName)
            {
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.guideRaw = guideRaw;
                this.channelName = channelName;
            }

            public override Task Invoke(HttpContext ctx) =>
                AcceptsHtml(ctx)
                    ? ServeGuideTemplate(state, publicOrigin, guideRaw, channelName, ctx)
                    : ServeGuideNegotiated(state, publicOrigin, channelName, ctx);
        }

        /// <summary>
        /// The channel guide route: a browser asking for HTML gets the guide page, everyone else
        /// the negotiated guide.
        /// </summary>
        internal sealed class OriginChannelHandler : FSharpFunc<HttpContext, Task>
        {
            public HostStateModule.HostState state;
            public string publicOrigin;
            public string channelName;

            internal OriginChannelHandler(HostStateModule.HostState state, string publicOrigin, string channelName)
            {
                this.state = state;
                this.publicOrigin = publicOrigin;
                this.channelName = channelName;
            }

            public override Task Invoke(HttpContext ctx) =>
                AcceptsHtml(ctx)
                    ? WriteHtmlPageWithHash(state, publicOrigin, channelName, ctx)
                    : ServeGuideNegotiated(state, publicOrigin, channelName, ctx);
        }
}
}
