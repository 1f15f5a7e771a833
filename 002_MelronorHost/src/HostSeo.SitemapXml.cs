/*
 * Builds the public SEO surface as strings: a paged HTML catalogue page for the equipment library,
 * a sitemap index, a core sitemap and a library sitemap. A shared writer then sends such bytes
 * with a content-hash ETag. The paged page calls BuildLibraryPageUrl for its canonical, prev/next
 * and pager links, so every page link follows one URL scheme. The core sitemap emits each entry
 * through AppendSitemapUrl, while the library sitemap writes its entries inline from the catalogue
 * returned by HostLibrary.tryGetSeoCatalog. Each sitemap builder stamps every lastmod with the
 * current UTC date at call time, not a stored modification time.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSeo
    {
        /// <summary>
        /// Stylesheet inlined into the index page's style element, so the page renders without a
        /// separate CSS request; it is a constant and is not encoded before insertion.
        /// </summary>
        private const string IndexPageCss =
            "body{margin:0;background:#0e121a;color:#e7edf7;font:15px/1.6 -apple-system,BlinkMacSystemFont,\"Segoe UI\",\"Noto Sans KR\",sans-serif}\n" +
            "a{color:#7cb2ff;text-decoration:none}a:hover{text-decoration:underline}\n" +
            ".top{display:flex;flex-wrap:wrap;gap:14px;align-items:center;justify-content:space-between;padding:14px 24px;border-bottom:1px solid #243045;background:#121824}\n" +
            ".brand{font-weight:700;color:#fff;font-size:16px}.nav{display:flex;flex-wrap:wrap;gap:14px;font-size:14px}\n" +
            ".wrap{max-width:1080px;margin:0 auto;padding:24px 20px 56px}\n" +
            ".bc{font-size:13px;color:#93a4bd;margin-bottom:16px}.bc span{margin:0 6px}\n" +
            ".hero{display:grid;grid-template-columns:280px 1fr;gap:28px;align-items:start;background:#151c29;border:1px solid #26334a;border-radius:14px;padding:24px}\n" +
            "@media(max-width:740px){.hero{grid-template-columns:1fr}}\n" +
            ".thumb{width:100%;max-width:280px;aspect-ratio:1/1;object-fit:contain;border-radius:10px;background:#0c1018;border:1px solid #233046}\n" +
            ".badges{display:flex;flex-wrap:wrap;gap:8px;margin:8px 0 14px}\n" +
            ".badge{display:inline-block;padding:3px 10px;border-radius:999px;font-size:12px;background:#1d2a42;color:#b8d4ff;border:1px solid #2f456b}\n" +
            "h1{margin:0 0 8px;font-size:26px;line-height:1.25}h2{margin:28px 0 12px;font-size:19px}\n" +
            ".cta{display:flex;flex-wrap:wrap;gap:10px;margin-top:16px}\n" +
            ".btn{display:inline-block;padding:10px 16px;border-radius:8px;font-weight:600;font-size:14px;border:1px solid #35507d;background:#1b2840;color:#fff}\n" +
            ".btn.pri{background:#2b63f1;border-color:#2b63f1}.btn:hover{text-decoration:none;filter:brightness(1.08)}\n" +
            ".specs{width:100%;border-collapse:collapse;background:#151c29;border:1px solid #26334a;border-radius:10px;overflow:hidden}\n" +
            ".specs th,.specs td{padding:10px 14px;border-bottom:1px solid #222e43;text-align:left;font-size:14px}\n" +
            ".specs th{width:220px;color:#9eb0c9;background:#111723;font-weight:600}\n" +
            ".grid{display:grid;grid-template-columns:repeat(auto-fill,minmax(210px,1fr));gap:14px}\n" +
            ".card{display:block;background:#151c29;border:1px solid #26334a;border-radius:10px;padding:12px;color:#e7edf7}\n" +
            ".card:hover{border-color:#4b7be5;text-decoration:none}\n" +
            ".card img{width:100%;aspect-ratio:1/1;object-fit:contain;border-radius:6px;background:#0c1018;margin-bottom:8px}\n" +
            ".card strong{display:block;font-size:14px;line-height:1.35;margin-bottom:4px}.card small{color:#8fa1bc;font-size:12px}\n" +
            ".cats{display:flex;flex-wrap:wrap;gap:8px;margin:14px 0 20px}\n" +
            ".pager{display:flex;gap:12px;align-items:center;justify-content:center;margin-top:26px}\n" +
            ".foot{margin-top:40px;padding-top:18px;border-top:1px solid #233046;font-size:13px;color:#8fa1bc}";

        /// <summary>
        /// Returns a site-relative path, not an absolute URL; callers prepend the origin where an
        /// absolute link is needed. For example, category Some "Robot Arm" with p=3 gives
        /// /library/models?category=Robot%20Arm&amp;page=3, and None with p=2 gives
        /// /library/models?page=2.
        /// </summary>
        internal static string BuildLibraryPageUrl(FSharpOption<string> catOpt, int p)
        {
            string basePath;
            // A None option or a blank category both fall back to the unfiltered listing.
            if (catOpt != null && !string.IsNullOrWhiteSpace(catOpt.Value))
                basePath = "/library/models?category=" + Uri.EscapeDataString(catOpt.Value);
            else
                basePath = "/library/models";

            // Page 1 and any lower or zero value get no page parameter, so page 1 has exactly one
            // URL and matches the canonical of the first page.
            if (p <= 1)
                return basePath;

            // Picks & or ? depending on whether a category query string is already present.
            if (basePath.Contains("?"))
                return basePath + "&page=" + p.ToString(CultureInfo.InvariantCulture);
            return basePath + "?page=" + p.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Renders one page of the equipment catalogue. rows holds (slug, name, category,
        /// hasThumbnail) for the current page only, total counts all matching models, and
        /// categories holds (name, count) pairs for the filter badges.
        /// </summary>
        public static string renderEquipmentIndexHtml(
            string publicOrigin,
            FSharpOption<string> catOpt,
            int page,
            int pageSize,
            int total,
            FSharpList<Tuple<string, string, string, bool>> rows,
            FSharpList<Tuple<string, int>> categories)
        {
            // The trailing slash is stripped so concatenating a path that begins with / never
            // yields a double slash.
            string origin = publicOrigin.TrimEnd('/');
            // Ceiling division with a floor of one. For example, total=45 and pageSize=20 give
            // (45+19)/20 = 3, and total=0 still gives 1 so the pager reads 1 / 1.
            int totalPages = Math.Max(1, (total + pageSize - 1) / pageSize);
            string canonical = string.Concat(origin, BuildLibraryPageUrl(catOpt, page));

            string heading;
            if (catOpt != null && !string.IsNullOrWhiteSpace(catOpt.Value))
                heading = catOpt.Value + " — 무료 3D 산업 설비 카탈로그";
            else
                heading = "무료 3D 산업 설비 카탈로그 (" + total.ToString(CultureInfo.InvariantCulture) + "종 · GLB · AASX · DS2)";

            string title;
            // Pages after the first add a page/total marker to the title, which keeps titles
            // distinct across pages. The heading and h1 do not change.
            if (page > 1)
                title = heading + " (" + page.ToString(CultureInfo.InvariantCulture) + "/" + totalPages.ToString(CultureInfo.InvariantCulture) + "페이지) | Vendorco 3D Library";
            else
                title = heading + " | Vendorco 3D Library";

            string description =
                "Vendorco 무료 키리스(CC0) 산업용 3D 설비 " + total.ToString(CultureInfo.InvariantCulture) +
                "종 카탈로그. 6축 로봇, 컨베이어, CNC, AGV, 센서, 제어반 GLB·IDTA AASX·DS2 모델을 브라우저에서 바로 확인하고 다운로드하세요.";

            // Each row is mapped together with its index through ListItemJsonLd, which is given
            // page, pageSize and origin. The resulting strings are joined with commas into the
            // itemListElement array.
            FSharpList<string> listItems = ListModule.MapIndexed(new ListItemJsonLd(page, pageSize, origin), rows);
            string itemListJson = string.Join(",", listItems);

            // numberOfItems is the overall total, not the number of rows on this page.
            string jsonLd =
                "{\"@context\":\"https://schema.org\",\"@type\":\"CollectionPage\",\"name\":" + jsonStr(heading) +
                ",\"description\":" + jsonStr(description) +
                ",\"url\":" + jsonStr(canonical) +
                ",\"mainEntity\":{\"@type\":\"ItemList\",\"numberOfItems\":" + total.ToString(CultureInfo.InvariantCulture) +
                ",\"itemListElement\":[" + itemListJson + "]}}";

            var sb = new StringBuilder(8192);
            sb.Append("<!doctype html>\n<html lang=\"ko\">\n<head>\n");
            sb.Append("  <meta charset=\"utf-8\">\n  <meta name=\"viewport\" content=\"width=device-width,initial-scale=1\">\n");
            sb.AppendFormat("  <title>{0}</title>\n", htmlEnc(title));
            sb.AppendFormat("  <meta name=\"description\" content=\"{0}\">\n", htmlEnc(description));
            sb.AppendFormat("  <link rel=\"canonical\" href=\"{0}\">\n", htmlEnc(canonical));
            // The head link elements use absolute URLs, while the pager links further down use
            // relative paths from the same helper. The prev link is only emitted after page 1, and
            // the next link only before the last computed page.
            if (page > 1)
                sb.AppendFormat("  <link rel=\"prev\" href=\"{0}\">\n", htmlEnc(string.Concat(origin, BuildLibraryPageUrl(catOpt, page - 1))));
            if (page < totalPages)
                sb.AppendFormat("  <link rel=\"next\" href=\"{0}\">\n", htmlEnc(string.Concat(origin, BuildLibraryPageUrl(catOpt, page + 1))));
            sb.Append("  <meta property=\"og:type\" content=\"website\">\n  <meta property=\"og:site_name\" content=\"Vendorco DS Studio\">\n");
            sb.AppendFormat("  <meta property=\"og:title\" content=\"{0}\">\n", htmlEnc(title));
            sb.AppendFormat("  <meta property=\"og:description\" content=\"{0}\">\n", htmlEnc(description));
            sb.AppendFormat("  <meta property=\"og:url\" content=\"{0}\">\n", htmlEnc(canonical));
            sb.AppendFormat("  <meta property=\"og:image\" content=\"{0}\">\n", htmlEnc("https://vendorco.example/images/vendorco-logo-512.png"));
            sb.Append("  <meta name=\"twitter:card\" content=\"summary_large_image\">\n");
            // The JSON-LD is inserted without HTML encoding because entities are not decoded
            // inside a script element and would corrupt the JSON. The heading, description and
            // canonical pass through jsonStr.
            sb.AppendFormat("  <script type=\"application/ld+json\">{0}</script>\n", jsonLd);
            sb.AppendFormat("  <style>{0}</style>\n", IndexPageCss);
            sb.Append("</head>\n<body>\n");
            sb.Append(renderHeaderNav()).Append("\n<main class=\"wrap\">\n");
            sb.AppendFormat("<h1>{0}</h1>\n<p>{1}</p>\n", htmlEnc(heading), htmlEnc(description));
            sb.Append("<div class=\"cta\"><a class=\"btn pri\" href=\"/ui/library/\">인터랙티브 3D 뷰어 열기</a><a class=\"btn\" href=\"/ui/library/line-workbench.html\">3D 라인예제 10선</a><a class=\"btn\" href=\"/play\">DS Studio PLAY</a></div>\n");
            sb.Append("<nav class=\"cats\" aria-label=\"산업 분류\">");
            sb.Append("<a class=\"badge\" href=\"/library/models\">전체 보기</a>");
            // The All link always comes first. Categories with a blank name are skipped, and the
            // name is URL-escaped in the href and passed through htmlEnc in the visible text.
            foreach (Tuple<string, int> category in categories)
            {
                string name = category.Item1;
                int count = category.Item2;
                if (!string.IsNullOrWhiteSpace(name))
                    sb.AppendFormat("<a class=\"badge\" href=\"/library/models?category={0}\">{1} ({2})</a>", Uri.EscapeDataString(name), htmlEnc(name), count);
            }
            sb.Append("</nav>\n<div class=\"grid\">\n");
            // Each card links to the model's detail path built from the URL-escaped slug.
            foreach (Tuple<string, string, string, bool> row in rows)
            {
                string slug = row.Item1;
                string name = row.Item2;
                string category = row.Item3;
                bool hasThumbnail = row.Item4;
                sb.AppendFormat("<a class=\"card\" href=\"/library/models/{0}\">", Uri.EscapeDataString(slug));
                // The image is only emitted when the row's flag is set. Its path is derived from
                // the slug, so no thumbnail URL is carried in the row.
                if (hasThumbnail)
                    sb.AppendFormat("<img src=\"/ui/library/thumbnails/{0}.png\" alt=\"{1} 3D 설비\" loading=\"lazy\" width=\"180\" height=\"180\">", Uri.EscapeDataString(slug), htmlEnc(name));
                sb.AppendFormat("<strong>{0}</strong><small>{1} · {2}</small></a>\n", htmlEnc(name), htmlEnc(slug), htmlEnc(category));
            }
            sb.Append("</div>\n<nav class=\"pager\" aria-label=\"페이지 이동\">");
            if (page > 1)
                sb.AppendFormat("<a class=\"btn\" href=\"{0}\">← 이전 페이지</a>", htmlEnc(BuildLibraryPageUrl(catOpt, page - 1)));
            // The page number is printed as given, even when it exceeds totalPages. In that case
            // no next link appears.
            sb.AppendFormat("<span>{0} / {1} 페이지 (총 {2}종)</span>", page, totalPages, total);
            if (page < totalPages)
                sb.AppendFormat("<a class=\"btn\" href=\"{0}\">다음 페이지 →</a>", htmlEnc(BuildLibraryPageUrl(catOpt, page + 1)));
            sb.Append("</nav>\n<footer class=\"foot\">Vendorco Public 3D Equipment Library · <a href=\"/sitemap.xml\">Sitemap</a> · <a href=\"/mcp-guide\">MCP AI 연결</a></footer>\n</main>\n</body>\n</html>\n");
            return sb.ToString();
        }

        /// <summary>
        /// Sends a prebuilt body with caching headers and conditional-GET support. The security,
        /// cache, ETag and optional robots and build-commit headers are set before the status is
        /// decided, so a 304 reply carries them too.
        /// </summary>
        internal static Task writeCachedBytes(
            HttpContext ctx,
            int statusCode,
            string contentType,
            string cacheControl,
            FSharpOption<string> buildCommitOpt,
            byte[] bytes,
            bool extraNoIndex)
        {
            // The ETag is the quoted lowercase hex SHA-256 of the exact bytes. Identical content
            // therefore always yields the same tag, and any change to the body yields a new one.
            string etag = "\"" + Convert.ToHexString(SHA256.HashData(bytes)).ToLowerInvariant() + "\"";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            ctx.Response.Headers["Cache-Control"] = cacheControl;
            ctx.Response.Headers["ETag"] = etag;
            if (extraNoIndex)
                ctx.Response.Headers["X-Robots-Tag"] = "noindex, nofollow";
            if (buildCommitOpt != null)
                ctx.Response.Headers["X-Build-Commit"] = buildCommitOpt.Value;

            // Only a 200 response can turn into a 304; error or other statuses are always sent in
            // full.
            if (statusCode == 200)
            {
                string ifNoneMatch = ctx.Request.Headers["If-None-Match"].ToString();
                // This is an ordinal comparison of the whole header. A match therefore needs the
                // client to send back exactly this one quoted tag, and a list of tags or a weak W/
                // form does not match. On a match, no content type, length or body is set.
                if (string.Equals(ifNoneMatch, etag))
                {
                    ctx.Response.StatusCode = 304;
                    return Task.CompletedTask;
                }
            }

            // The status, content type and length are set before the body is written, because
            // headers can no longer change once the body starts.
            ctx.Response.StatusCode = statusCode;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength = bytes.Length;
            // A HEAD request gets the same headers and Content-Length as a GET, but no body.
            if (HttpMethods.IsHead(ctx.Request.Method))
                return Task.CompletedTask;
            // The write is tied to RequestAborted, so a disconnected client cancels it; the
            // returned Task is the caller's to await.
            return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length, ctx.RequestAborted);
        }

        /// <summary>
        /// Produces a sitemap index that points at the core and library sitemaps under the origin.
        /// The origin is passed through xmlEnc once, since it is inserted straight into the loc
        /// elements.
        /// </summary>
        public static string buildSitemapIndexXml(string publicOrigin)
        {
            string safeOrigin = xmlEnc(publicOrigin.TrimEnd('/'));
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var sb = new StringBuilder(512);
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            sb.Append("<sitemapindex xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">\n");
            sb.AppendFormat("  <sitemap>\n    <loc>{0}/sitemap-core.xml</loc>\n    <lastmod>{1}</lastmod>\n  </sitemap>\n", safeOrigin, today);
            sb.AppendFormat("  <sitemap>\n    <loc>{0}/sitemap-library.xml</loc>\n    <lastmod>{1}</lastmod>\n  </sitemap>\n", safeOrigin, today);
            sb.Append("</sitemapindex>\n");
            return sb.ToString();
        }

        /// <summary>
        /// Appends one url element. relPath is expected to start with /, and the whole URL is
        /// encoded here, which is why callers pass the origin without xmlEnc. priority and
        /// changefreq are inserted verbatim, so they must already be valid XML text.
        /// </summary>
        internal static void AppendSitemapUrl(
            string safeOrigin,
            string today,
            StringBuilder sb,
            string relPath,
            string priority,
            string changefreq,
            bool multilingual)
        {
            string url = string.Equals(relPath, "/")
                ? string.Concat(safeOrigin, "/")
                : string.Concat(safeOrigin, relPath);

            sb.Append("  <url>\n");
            sb.AppendFormat("    <loc>{0}</loc>\n", xmlEnc(url));
            sb.AppendFormat("    <lastmod>{0}</lastmod>\n", today);
            sb.AppendFormat("    <changefreq>{0}</changefreq>\n", changefreq);
            sb.AppendFormat("    <priority>{0}</priority>\n", priority);
            // Adds ko, en, de and ja alternates, each as the URL plus ?lang=code, and an x-default
            // pointing at the bare URL. This relies on the enclosing urlset declaring the xhtml
            // namespace. For example, origin plus /play yields /play?lang=ko, /play?lang=en and so
            // on, plus /play itself as x-default.
            if (multilingual)
            {
                foreach (string lang in new[] { "ko", "en", "de", "ja" })
                    sb.AppendFormat("    <xhtml:link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}?lang={0}\" />\n", lang, xmlEnc(url));
                sb.AppendFormat("    <xhtml:link rel=\"alternate\" hreflang=\"x-default\" href=\"{0}\" />\n", xmlEnc(url));
            }
            sb.Append("  </url>\n");
        }

        /// <summary>
        /// Lists the fixed site pages in a set order with hand-chosen priorities, then one entry
        /// per public wiki slug. The xhtml namespace is declared on the urlset because several
        /// entries are multilingual.
        /// </summary>
        public static string buildCoreSitemapXml(string publicOrigin, string repoRoot)
        {
            // This origin is left unencoded because AppendSitemapUrl encodes the full URL;
            // encoding it here as well would double-escape characters such as &.
            string safeOrigin = publicOrigin.TrimEnd('/');
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var sb = new StringBuilder(4096);
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            sb.Append("<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\" xmlns:xhtml=\"http://www.w3.org/1999/xhtml\">\n");
            AppendSitemapUrl(safeOrigin, today, sb, "/", "1.0", "weekly", true);
            AppendSitemapUrl(safeOrigin, today, sb, "/play", "1.0", "weekly", true);
            AppendSitemapUrl(safeOrigin, today, sb, "/ui/library/", "0.95", "weekly", true);
            AppendSitemapUrl(safeOrigin, today, sb, "/library/models", "0.95", "weekly", false);
            AppendSitemapUrl(safeOrigin, today, sb, "/ui/library/line-workbench.html", "0.90", "weekly", false);
            AppendSitemapUrl(safeOrigin, today, sb, "/plc-aasx", "0.90", "weekly", true);
            AppendSitemapUrl(safeOrigin, today, sb, "/mcp-guide", "0.90", "weekly", true);
            AppendSitemapUrl(safeOrigin, today, sb, "/tutorial", "0.85", "monthly", true);
            AppendSitemapUrl(safeOrigin, today, sb, "/docs", "0.80", "weekly", false);
            // The slug order follows listPublicWikiSlugs. The slug "home" is skipped, and every
            // other slug is URL-escaped and emitted as a multilingual entry.
            foreach (string slug in listPublicWikiSlugs(repoRoot))
            {
                if (!string.Equals(slug, "home"))
                    AppendSitemapUrl(safeOrigin, today, sb, string.Concat("/wiki/", Uri.EscapeDataString(slug)), "0.80", "weekly", true);
            }
            sb.Append("</urlset>\n");
            return sb.ToString();
        }

        /// <summary>
        /// Lists the library's static pages and one entry per model slug. The buffer starts large
        /// because the model list can be long.
        /// </summary>
        public static string buildLibrarySitemapXml(string publicOrigin)
        {
            string origin = publicOrigin.TrimEnd('/');
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            var sb = new StringBuilder(65536);
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
            sb.Append("<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\">\n");
            // Only the first two parts of the catalogue tuple, model slugs and library page paths,
            // are read here.
            FSharpOption<Tuple<FSharpList<string>, FSharpList<string>, FSharpList<Tuple<string, int>>, string>> catalog = HostLibrary.tryGetSeoCatalog();
            // When no catalogue is returned, the result is still a well-formed but empty urlset.
            if (catalog != null)
            {
                FSharpList<string> modelSlugs = catalog.Value.Item1;
                FSharpList<string> libraryPages = catalog.Value.Item2;
                // Page paths are passed through xmlEnc but not URL-escaped, so they must already
                // be valid path text.
                foreach (string pagePath in libraryPages)
                    sb.AppendFormat("  <url><loc>{0}/ui/library/{1}</loc><lastmod>{2}</lastmod><changefreq>monthly</changefreq><priority>0.85</priority></url>\n", xmlEnc(origin), xmlEnc(pagePath), today);
                // Slugs are URL-escaped first and then passed through xmlEnc, which matches the
                // detail links on the index page.
                foreach (string slug in modelSlugs)
                    sb.AppendFormat("  <url><loc>{0}/library/models/{1}</loc><lastmod>{2}</lastmod><changefreq>monthly</changefreq><priority>0.75</priority></url>\n", xmlEnc(origin), xmlEnc(Uri.EscapeDataString(slug)), today);
            }
            sb.Append("</urlset>\n");
            return sb.ToString();
        }
    }
}
