/*
 * Serves a wiki page by slug as either raw Markdown or HTML. httpServeWikiSlug validates the slug,
 * normalizes the lang query value and resolves the Markdown body. It then picks the format from
 * the raw query value and the Accept header, and hands the same resolved page option to whichever
 * writer it picks.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class StudioWeb
{
    /// Writes the resolved Markdown page, or a Markdown 404 when no page was found.
    static Task serveResolvedMarkdownAsync(
        string wikiHtmlTemplate,
        HttpContext ctx,
        string lang,
        FSharpOption<System.Tuple<string, string>>? resolvedMdOpt)
    {
        // F# None arrives as null, so this covers both a rejected slug and a page with no
        // Markdown; even the 404 body is Markdown.
        if (resolvedMdOpt is null)
        {
            ctx.Response.StatusCode = StatusCodes.Status404NotFound;
            ctx.Response.ContentType = "text/markdown; charset=utf-8";
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            return ctx.Response.WriteAsync("# 404 — Wiki Page Not Found\n", ctx.RequestAborted);
        }

        var (slugUsed, mdBody) = resolvedMdOpt.Value;
        ctx.Response.StatusCode = StatusCodes.Status200OK;
        ctx.Response.ContentType = "text/markdown; charset=utf-8";
        ctx.Response.Headers["Cache-Control"] = "no-cache";

        return ctx.Response.WriteAsync(mdBody, ctx.RequestAborted);
    }

    static async Task httpServeWikiSlug(
        string repoRoot,
        HttpContext ctx,
        string wikiHtmlTemplate,
        bool allowEmptyDefaultHome,
        string rawSlug)
    {
        var slugOpt = tryValidateWikiSlug(allowEmptyDefaultHome, rawSlug);
        var lang = normalizeWikiLang(ctx.Request.Query["lang"].ToString());

        // Stays null when validation or resolution fails; otherwise pairs the validated slug with
        // the resolver's body (Item2).
        FSharpOption<System.Tuple<string, string>>? resolvedMdOpt = null;
        if (slugOpt is not null)
        {
            var slug = slugOpt.Value;
            var mdOpt = resolveWikiMarkdownWithActualLangForRepo(repoRoot, lang, slug);
            if (mdOpt is not null)
                resolvedMdOpt = FSharpOption<System.Tuple<string, string>>.Some(
                    new System.Tuple<string, string>(slug, mdOpt.Value.Item2));
        }

        var raw = ctx.Request.Query["raw"].ToString();
        var accept = ctx.Request.Headers["Accept"].ToString();
        // Example: raw=TRUE selects Markdown, raw=01 does not; Accept "text/markdown, text/html"
        // falls back to HTML because any mention of text/html wins.
        var wantsMarkdown =
            string.Equals(raw, "1") ||
            raw.Equals("true", StringComparison.OrdinalIgnoreCase) ||
            (accept.Contains("text/markdown", StringComparison.OrdinalIgnoreCase) &&
             !accept.Contains("text/html", StringComparison.OrdinalIgnoreCase));

        if (wantsMarkdown)
        {
            await serveResolvedMarkdownAsync(wikiHtmlTemplate, ctx, lang, resolvedMdOpt);
            return;
        }

        // A missing page reaches the HTML writer as a null option here, so its not-found case is
        // handled there.
        await servePerSlugHtml(
            wikiHtmlTemplate,
            ctx,
            lang,
            resolvedMdOpt);
    }
}
