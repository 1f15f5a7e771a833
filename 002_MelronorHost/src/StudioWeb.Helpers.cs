using System.Threading.Tasks;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using CompilerServices = Microsoft.FSharp.Core.CompilerServices;

namespace Melronor.Host;

public static partial class StudioWeb
{
    /// <summary>Rejects malformed attachment metadata as 400 STUDIO_ATTACHMENT_INVALID; typed so it can stand in any expression.</summary>
    internal static T invalidAttachment<T>()
    {
        throw new HostWorkbench.InputError(400, "STUDIO_ATTACHMENT_INVALID", "Attachment name, type or content is invalid.", null);
    }

    /// <summary>A repository text file (UTF-8); a missing file reads as "", which marks the guidance not ready.</summary>
    internal static string ReadRepoFile(string repoRoot, string relative)
    {
        string path = Path.Combine(repoRoot, relative);
        return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : "";
    }

    internal sealed partial class CombineStep
    {
        public CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> task1;
        public CompilerServices.ResumableCode<TaskStateMachineData<JsonObject>, Unit> task2;
    }
}

public static partial class StudioWeb
{
    /// <summary>The presentation model modules (lib3d/presentation/models/*.mjs) of a repository, read once per root.</summary>
    internal static System.Tuple<Microsoft.FSharp.Collections.FSharpList<string>, Microsoft.FSharp.Collections.FSharpSet<string>> presentationModels(string repoRoot)
    {
        return presentationModelCache.GetOrAdd(repoRoot, root =>
        {
            string dir = Path.Combine(root, "lib3d", "presentation", "models");
            string[] names = Directory.Exists(dir)
                ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Select(Directory.GetFiles(dir, "*.mjs"), f => Path.GetFileName(f)), n => n, System.StringComparer.Ordinal))
                : new string[0];
            return System.Tuple.Create(Microsoft.FSharp.Collections.ListModule.OfArray(names), Microsoft.FSharp.Collections.SetModule.OfArray(names));
        });
    }

    internal static Microsoft.FSharp.Collections.FSharpSet<string> presentationModelFiles(string repoRoot) => presentationModels(repoRoot).Item2;

    [System.Serializable]
    internal sealed class MjsNameTrimmer : FSharpFunc<string, string>
    {
        internal static readonly MjsNameTrimmer Instance = new MjsNameTrimmer();
        public override string Invoke(string file) => file.EndsWith(".mjs", System.StringComparison.Ordinal) ? file.Substring(0, file.Length - 4) : file;
    }
}

public static partial class StudioWeb
{
    /// <summary>
    /// Writes the wiki page as HTML through the renderer installed at start-up (template, path,
    /// language, slug, Markdown, not-found flag); a missing page is a 404 page. Without an
    /// installed renderer the Markdown is shown through the safe Markdown renderer.
    /// </summary>
    static Task servePerSlugHtml(string wikiHtmlTemplate, Microsoft.AspNetCore.Http.HttpContext ctx, string lang, FSharpOption<System.Tuple<string, string>> resolvedMdOpt)
    {
        bool notFound = resolvedMdOpt is null;
        FSharpOption<string> slugOpt = notFound ? null : FSharpOption<string>.Some(resolvedMdOpt.Value.Item1);
        FSharpOption<string> mdOpt = notFound ? null : FSharpOption<string>.Some(resolvedMdOpt.Value.Item2);
        string path = ctx.Request.Path.Value ?? "/wiki";
        var renderer = wikiHtmlRenderer;
        string html = renderer != null
            ? renderer.Value.Invoke(wikiHtmlTemplate).Invoke(path).Invoke(lang).Invoke(slugOpt).Invoke(mdOpt).Invoke(notFound)
            : HostSeo.renderMarkdownToSafeHtml(notFound ? "# 404 — Wiki Page Not Found\n" : mdOpt.Value);
        ctx.Response.StatusCode = notFound ? Microsoft.AspNetCore.Http.StatusCodes.Status404NotFound : Microsoft.AspNetCore.Http.StatusCodes.Status200OK;
        ctx.Response.ContentType = "text/html; charset=utf-8";
        ctx.Response.Headers["Cache-Control"] = "no-cache";
        return Microsoft.AspNetCore.Http.HttpResponseWritingExtensions.WriteAsync(ctx.Response, html, ctx.RequestAborted);
    }
}

public static partial class StudioWeb
{
    /// <summary>
    /// Sends the prepared upstream request (with the JSON body when one was posted) and relays the
    /// answer: its status, the Content-Type, Cache-Control, ETag and X-Content-Type-Options headers,
    /// and the body (none for HEAD). Reading follows the caller's RequestAborted token.
    /// </summary>
    static async Task ForwardProxyRequestAsync(System.Net.Http.HttpClient client, string upstreamPath, Microsoft.AspNetCore.Http.HttpContext ctx, FSharpOption<string> postBodyOpt, System.Net.Http.HttpRequestMessage request)
    {
        if (postBodyOpt != null)
            request.Content = new System.Net.Http.StringContent(postBodyOpt.Value, Encoding.UTF8, "application/json");
        using System.Net.Http.HttpResponseMessage response = await client.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, ctx.RequestAborted);
        ctx.Response.StatusCode = (int)response.StatusCode;
        foreach (string name in new[] { "Content-Type", "Cache-Control", "ETag", "X-Content-Type-Options" })
        {
            if (response.Headers.TryGetValues(name, out var values) || response.Content.Headers.TryGetValues(name, out values))
                ctx.Response.Headers[name] = string.Join(", ", values);
        }
        if (Microsoft.AspNetCore.Http.HttpMethods.IsHead(ctx.Request.Method)) return;
        await response.Content.CopyToAsync(ctx.Response.Body, ctx.RequestAborted);
    }
}
