using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;
using HandlerResult = System.Tuple<int, System.Text.Json.Nodes.JsonObject>;

namespace Melronor.Host;

public static partial class HostHils
{
    /// <summary>A HILS error answer: {status: ERROR, error: {code, message}} with the given HTTP status.</summary>
    internal static Task writeError(HttpContext ctx, int status, string code, string message, Unit unitVar)
        => StudioTasks.WriteJson(ctx, status, makeErrorJson(code, message, null));

    /// <summary>The snapshot file's JPEG bytes; files over 8 MiB or that cannot be opened give None.</summary>
    internal static FSharpOption<byte[]> TryReadJpegFile(string path)
    {
        try
        {
            using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            if (fs.Length < 4 || fs.Length > 8 * 1024 * 1024) return null;
            return ReadJpegBytes(fs, null);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            return null;
        }
    }

    static async Task<bool> Admit(HttpContext ctx)
    {
        FSharpOption<Tuple<int, string, string>> denied = ValidateHilsAccess(ctx);
        if (denied != null)
        {
            await writeError(ctx, denied.Value.Item1, denied.Value.Item2, denied.Value.Item3, null);
            return false;
        }
        applyHilsCorsHeaders(ctx);
        if (HttpMethods.IsOptions(ctx.Request.Method))
        {
            ctx.Response.StatusCode = 204;
            return false;
        }
        return true;
    }

    internal sealed partial class HttpHandlerAdapter
    {
        /// <summary>Access check and CORS first, then the handler's (status, body).</summary>
        public override Task Invoke(HttpContext ctx) => Run(ctx);

        async Task Run(HttpContext ctx)
        {
            if (!await Admit(ctx)) return;
            HandlerResult result = handler.Invoke(ctx);
            await StudioTasks.WriteJson(ctx, result.Item1, result.Item2);
        }
    }

    internal sealed partial class JsonHandlerAdapter
    {
        /// <summary>Access check and CORS first; the request body must be one JSON object.</summary>
        public override Task Invoke(HttpContext ctx) => Run(ctx);

        async Task Run(HttpContext ctx)
        {
            if (!await Admit(ctx)) return;
            JsonObject body;
            try { body = await JsonNode.ParseAsync(ctx.Request.Body, cancellationToken: ctx.RequestAborted) as JsonObject; }
            catch (JsonException) { body = null; }
            if (body == null)
            {
                await writeError(ctx, 400, "HILS_BAD_REQUEST", "Request body must be a JSON object.", null);
                return;
            }
            HandlerResult result = handler.Invoke(body);
            await StudioTasks.WriteJson(ctx, result.Item1, result.Item2);
        }
    }
}
