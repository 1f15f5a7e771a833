using System;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // HTTP helpers that the host's routes call and no file held (002-start).
    public static partial class HostProgram
    {
        /// <summary>A JSON error answer {ok: false, code, message} with the given status.</summary>
        internal static Task WriteApiError(HttpContext ctx, int statusCode, string code, string message)
        {
            ctx.Response.StatusCode = statusCode;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            var err = new JsonObject();
            err["ok"] = JsonValue.Create(false);
            err["code"] = JsonValue.Create(code);
            err["message"] = JsonValue.Create(message);
            return ctx.Response.WriteAsync(err.ToJsonString(HostSerializers.jsonOptions), ctx.RequestAborted);
        }

        /// <summary>Whether a file name ends with the extension, compared without case.</summary>
        internal sealed class ArtifactExtensionMatcher : FSharpFunc<string, bool>
        {
            public string name;

            internal ArtifactExtensionMatcher(string name)
            {
                this.name = name;
            }

            public override bool Invoke(string ext) =>
                string.Equals(System.IO.Path.GetExtension(name ?? ""), ext, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The artifact preview/download route: serves the artifact the route's sha and name
        /// values name, as the owner when the request carries the configured auth token.
        /// </summary>
        internal sealed class DownloadHandler : FSharpFunc<HttpContext, Task>
        {
            public string defaultChannel;
            public HostStateModule.HostState state;
            public bool isDownload;

            internal DownloadHandler(string defaultChannel, HostStateModule.HostState state, bool isDownload)
            {
                this.defaultChannel = defaultChannel;
                this.state = state;
                this.isDownload = isDownload;
            }

            public override Task Invoke(HttpContext ctx)
            {
                string sha = ctx.Request.RouteValues.TryGetValue("sha", out object shaValue) && shaValue != null ? shaValue.ToString() : "";
                string name = ctx.Request.RouteValues.TryGetValue("name", out object nameValue) && nameValue != null ? nameValue.ToString() : "";
                bool isOwner = HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2;
                return ServeArtifact(defaultChannel, state, isDownload, ctx, sha, name, isOwner, null);
            }
        }
    }
}
