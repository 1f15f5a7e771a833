using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class StudioWeb
    {
        // Upstream request for a proxied path: same method, the upstream path resolved against the
        // base URI with the caller's query string carried over. The request is disposed once the
        // forwarding step has finished, whatever its outcome.
        private static async Task ProxyRequestAsync(
            HttpClient client,
            string upstreamPath,
            HttpContext ctx,
            Uri baseUri,
            FSharpOption<string> postBodyOpt)
        {
            // QueryString.Value already carries its leading "?" or is empty, so plain
            // concatenation works; Uri rvelteria drops the base path's last segment unless it
            // ends in "/", and a leading "/" in upstreamPath replaces the whole base path.
            using var request = new HttpRequestMessage(
                new HttpMethod(ctx.Request.Method),
                new Uri(baseUri, upstreamPath + ctx.Request.QueryString.Value));
            // Awaiting here keeps the request alive until forwarding finishes; returning the task
            // unawaited would dispose it mid-send.
            await ForwardProxyRequestAsync(client, upstreamPath, ctx, postBodyOpt, request);
        }
    }
}
