/*
 * Serves server-rendered HTML pages for a 3D equipment catalog and registers the sitemap and
 * catalog routes. The index handler reads the category and page query values, fetches a 48-item
 * slice from HostLibrary and renders it. The detail handler reads the route id and renders one
 * model with its related models. Both handlers set a script-free Content-Security-Policy first and
 * fall back to an uncached noindex page when the library returns nothing. mapRoutes binds each
 * path, for GET and HEAD, to a handler object that carries the origin and build commit, and the
 * nested FSharpFunc classes are stateless helpers for headings, topic ordering and id filtering.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

/// <summary>
/// SEO + sitemap routes.
/// </summary>
public static partial class HostSeo
{
    // ===== Equipment index/detail page route handlers =====
    internal static Task RenderEquipmentIndex(string publicOrigin, FSharpOption<string> buildCommitOpt, HttpContext ctx)
    {
        // The header is set before any branch, so the 503 page gets it as well; it blocks scripts,
        // plugins, framing and form posts but allows inline styles and https images.
        ctx.Response.Headers["Content-Security-Policy"] = new StringValues("default-src 'self'; style-src 'unsafe-inline'; img-src 'self' https:; script-src 'none'; object-src 'none'; base-uri 'none'; frame-ancestors 'none'; form-action 'none'");
        var category = ctx.Request.Query["category"].ToString().Trim();
        // A blank or whitespace-only category becomes None, which means no category filter.
        var categoryOpt = string.IsNullOrWhiteSpace(category) ? null : FSharpOption<string>.Some(category);
        // An unparsable page or one outside 1..1000 falls back to 1; for example, page=3 gives an
        // offset of (3-1)*48 = 96.
        var page = int.TryParse(ctx.Request.Query["page"].ToString(), out var parsed) && parsed >= 1 && parsed <= 1000
            ? parsed : 1;
        var dataOpt = HostLibrary.listSeoModelSummaries(categoryOpt, (page - 1) * 48, 48);
        // None means the library data is unavailable, so the 503 is sent with no-store to keep
        // caches from holding the outage page.
        if (dataOpt is not { } _)
        {
            return writeCachedBytes(ctx, 503, "text/html; charset=utf-8", "no-store", buildCommitOpt,
                utf8.GetBytes("<!doctype html><html lang=\"ko\"><head><meta charset=\"utf-8\"><meta name=\"robots\" content=\"noindex\"><title>3D Library Unavailable</title></head><body><h1>3D Library package is not installed.</h1></body></html>\n"),
                true);
        }

        var (total, models, categoryCounts, _) = dataOpt.Value;
        var html = renderEquipmentIndexHtml(publicOrigin, categoryOpt, page, 48, total, models, categoryCounts);
        // Public caches may keep the page for 300 seconds and serve it stale for another 600 while
        // revalidating.
        return writeCachedBytes(ctx, 200, "text/html; charset=utf-8", "public, max-age=300, stale-while-revalidate=600", buildCommitOpt, utf8.GetBytes(html), false);
    }

    internal static Task RenderEquipmentDetail(string publicOrigin, FSharpOption<string> buildCommitOpt, HttpContext ctx)
    {
        ctx.Response.Headers["Content-Security-Policy"] = new StringValues("default-src 'self'; style-src 'unsafe-inline'; img-src 'self' https:; script-src 'none'; object-src 'none'; base-uri 'none'; frame-ancestors 'none'; form-action 'none'");
        // A missing or null id route value becomes an empty string, which is still passed to the
        // lookup.
        var id = ctx.Request.RouteValues.TryGetValue("id", out var idRaw) && idRaw is { } idVal
            ? idVal.ToString()!.Trim()
            : "";
        var resultOpt = HostLibrary.tryGetSeoModel(id);
        // An unknown id yields a 404 marked noindex, nofollow and no-store.
        if (resultOpt is not { } _)
        {
            return writeCachedBytes(ctx, 404, "text/html; charset=utf-8", "no-store", buildCommitOpt,
                utf8.GetBytes("<!doctype html><html lang=\"ko\"><head><meta charset=\"utf-8\"><meta name=\"robots\" content=\"noindex, nofollow\"><title>설비를 찾을 수 없습니다 | ValleZo 3D Library</title></head><body><h1>404 — 요청하신 3D 설비를 찾을 수 없습니다.</h1><p><a href=\"/library/models\">전체 3D 설비 카탈로그로 이동</a></p></body></html>\n"),
                true);
        }

        var (model, relatedModels, _) = resultOpt.Value;
        var html = renderEquipmentDetailHtml(publicOrigin, model, relatedModels);
        return writeCachedBytes(ctx, 200, "text/html; charset=utf-8", "public, max-age=300, stale-while-revalidate=600", buildCommitOpt, utf8.GetBytes(html), false);
    }

    public static void mapRoutes(WebApplication app, string repoRoot, string publicOrigin, FSharpOption<string> buildCommitOpt)
    {
        app.MapMethods("/sitemap.xml", ["GET", "HEAD"], new Func<HttpContext, Task>(new SitemapIndexHandler(publicOrigin, buildCommitOpt).Invoke));
        app.MapMethods("/sitemap-core.xml", ["GET", "HEAD"], new Func<HttpContext, Task>(new CoreSitemapHandler(repoRoot, publicOrigin, buildCommitOpt).Invoke));
        app.MapMethods("/sitemap-library.xml", ["GET", "HEAD"], new Func<HttpContext, Task>(new LibrarySitemapHandler(publicOrigin, buildCommitOpt).Invoke));
        foreach (var path in new[] { "/library/models", "/ui/library/models" })
        {
            // The plain and /ui-prefixed paths each get their own handler instance with the same
            // settings.
            app.MapMethods(path, ["GET", "HEAD"], new Func<HttpContext, Task>(new LibraryModelsPageHandler(publicOrigin, buildCommitOpt).Invoke));
        }

        foreach (var path in new[] { "/library/models/{id}", "/ui/library/models/{id}" })
        {
            app.MapMethods(path, ["GET", "HEAD"], new Func<HttpContext, Task>(new BuildCommitHandler(publicOrigin, buildCommitOpt).Invoke));
        }
    }

    // Renders a link match as an anchor: group 2 is the target, group 1 the text.
    internal static class MatchAnchorRenderer
    {
        internal static string Invoke(Match m)
        {
            var text = m.Groups[1].Value;
            var href = m.Groups[2].Value;
            return $"<a href=\"{href}\">{text}</a>";
        }
    }

    // Text of a "# " heading line with inline markup removed; null when the line is no heading or the text is blank.
    internal sealed class HeadingPicker : FSharpFunc<string, FSharpOption<string>>
    {
        /// <summary>
        /// Holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly HeadingPicker Instance = new();

        public override FSharpOption<string> Invoke(string l)
        {
            var trimmed = l.Trim();
            // After trimming, only a line that begins with "# " counts, so "## x" and "#x" yield
            // None. The two-character marker is dropped and the rest goes through
            // stripMarkdownInline, and an empty result also yields None.
            return trimmed.StartsWith("# ", StringComparison.Ordinal) ? stripMarkdownInline(trimmed.Substring(2)) is var s && string.IsNullOrWhiteSpace(s) ? null : FSharpOption<string>.Some(s) : null;
        }
    }

    // Sort key of a topic name: "home" first (0), everything else after it (1).
    internal sealed class HomeFlagParser : FSharpFunc<string, Tuple<int, string>>
    {
        internal static readonly HomeFlagParser Instance = new();

        /// <summary>
        /// string.Equals is ordinal and case-sensitive, so "Home" gets 1. Ordering by this tuple
        /// puts exactly "home" first and then sorts the rest by name.
        /// </summary>
        public override Tuple<int, string> Invoke(string s) =>
            new(string.Equals(s, "home") ? 0 : 1, s);
    }

    // A catalog-visible id: not blank and not hidden behind a leading underscore.
    internal sealed class NonUnderscoreFilter : FSharpFunc<string, bool>
    {
        internal static readonly NonUnderscoreFilter Instance = new();

        /// <summary>
        /// For example, "_draft" and "  " are rejected, while "a_b" is kept because only a leading
        /// underscore counts.
        /// </summary>
        public override bool Invoke(string s) =>
            !string.IsNullOrWhiteSpace(s) && !s.StartsWith("_", StringComparison.Ordinal);
    }
}
