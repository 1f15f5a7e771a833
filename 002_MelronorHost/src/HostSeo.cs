/*
 * Builds server-rendered HTML for wiki pages from Markdown source. renderWikiHtml is the entry
 * point. It gets a title and description from extractWikiTitleAndDescription, turns the body into
 * HTML through renderMarkdownToSafeHtml and RenderMarkdownBody, and builds canonical, Open Graph,
 * Twitter and JSON-LD tags. It then splices all of these into a caller-supplied HTML template. On
 * the home page it also asks listPublicWikiSlugs for the wiki folder's Markdown files to append a
 * link list. No method here writes any shared field.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSeo
    {
        /// <summary>
        /// Expression-bodied, so each read fetches the encoder from Serialization.Utf8Settings
        /// again rather than caching it here.
        /// </summary>
        internal static UTF8Encoding utf8 => global::Serialization.Utf8Settings.Utf8Strict;

        /// <summary>
        /// Reduces one line of inline Markdown to plain text for descriptions, returning empty for
        /// null, empty or whitespace input. Images are handled before links, else the link pattern
        /// would match the bracket part of an image and leave a stray '!'. Double-star bold is
        /// handled before single-star italic, else '**a**' would keep stray stars. Example:
        /// '**Fast** [docs](x)' becomes 'Fast docs'.
        /// </summary>
        internal static string stripMarkdownInline(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return string.Empty;
            var t = raw;
            t = Regex.Replace(t, @"!\[([^\]]*)\]\([^)]*\)", "$1");
            t = Regex.Replace(t, @"\[([^\]]+)\]\([^)]*\)", "$1");
            t = Regex.Replace(t, @"`([^`]+)`", "$1");
            t = Regex.Replace(t, @"\*\*([^*]+)\*\*", "$1");
            t = Regex.Replace(t, @"__([^_]+)__", "$1");
            t = Regex.Replace(t, @"\*([^*]+)\*", "$1");
            // Tags become a space rather than nothing, so words on either side of a tag stay
            // apart; the next step then collapses whitespace runs to one space and trims.
            t = Regex.Replace(t, @"<[^>]+>", " ");
            t = Regex.Replace(t, @"\s+", " ").Trim();
            return t;
        }

        /// <summary>
        /// Line-based renderer for a Markdown subset. Three flags track open code, list and
        /// blockquote blocks. Each block type other than list items and quote lines closes any open
        /// list and quote first, so their tags never interleave. Precondition: md is non-null,
        /// which renderMarkdownToSafeHtml ensures.
        /// </summary>
        internal static string RenderMarkdownBody(string md)
        {
            var lines = md.Replace("\r\n", "\n").Split('\n');
            // Initial capacity is twice the input length, capped at 128 KiB; a 10,000-char input
            // reserves 20,000 chars. This only sizes the buffer, and output can still grow past
            // it.
            var sb = new StringBuilder(Math.Min(md.Length * 2, 128 * 1024));
            var inCode = false;
            var inList = false;
            var inBlockquote = false;
            // Counts headings, paragraphs, quote lines, list items, table rows and closed code
            // blocks. Once it reaches 400, every later line is skipped, though the end of the
            // method still closes whatever block was left open.
            var blocksRendered = 0;

            foreach (var rawLine in lines)
            {
                if (blocksRendered < 400)
                {
                    var line = rawLine;
                    var t = line.Trim();
                    // A fence toggles code mode: an opening fence emits the pre/code start, and
                    // the closing one ends it and counts as one block. Any text after the fence,
                    // such as a language name, is dropped.
                    if (t.StartsWith("```", StringComparison.Ordinal))
                    {
                        closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                        if (inCode)
                        {
                            sb.Append("</code></pre>\n");
                            inCode = false;
                            blocksRendered++;
                        }
                        else
                        {
                            sb.Append("<pre><code>");
                            inCode = true;
                        }
                    }
                    else if (inCode)
                    {
                        // Inside a code block the untrimmed line is kept so indentation survives,
                        // and it is HTML-encoded instead of inline-formatted.
                        sb.Append(htmlEnc(line)).Append('\n');
                    }
                    else if (string.IsNullOrEmpty(t))
                    {
                        // A blank line ends any open list or quote, so two lists split by a blank
                        // line become two ul elements.
                        closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                    }
                    else if (t.StartsWith("# ", StringComparison.Ordinal))
                    {
                        closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                        sb.Append("<h2>").Append(formatSafeInline(t.Substring(2).Trim())).Append("</h2>\n");
                        blocksRendered++;
                    }
                    else if (t.StartsWith("## ", StringComparison.Ordinal))
                    {
                        closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                        sb.Append("<h2>").Append(formatSafeInline(t.Substring(3).Trim())).Append("</h2>\n");
                        blocksRendered++;
                    }
                    else if (t.StartsWith("### ", StringComparison.Ordinal))
                    {
                        closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                        sb.Append("<h3>").Append(formatSafeInline(t.Substring(4).Trim())).Append("</h3>\n");
                        blocksRendered++;
                    }
                    else if (t.StartsWith("#### ", StringComparison.Ordinal))
                    {
                        closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                        sb.Append("<h4>").Append(formatSafeInline(t.Substring(5).Trim())).Append("</h4>\n");
                        blocksRendered++;
                    }
                    else if (t.StartsWith("> ", StringComparison.Ordinal))
                    {
                        // Consecutive '> ' lines share one blockquote, each as its own paragraph;
                        // a list item or any other block closes it.
                        closeList(sb, ref inList);
                        if (!inBlockquote) { sb.Append("<blockquote>"); inBlockquote = true; }
                        sb.Append("<p>").Append(formatSafeInline(t.Substring(2).Trim())).Append("</p>\n");
                        blocksRendered++;
                    }
                    else if (t.StartsWith("- ", StringComparison.Ordinal) || t.StartsWith("* ", StringComparison.Ordinal))
                    {
                        // The first bullet opens a ul and following items reuse it. '---' and
                        // '***' never reach here, because they lack a space after the first
                        // character.
                        closeQuote(sb, ref inBlockquote);
                        if (!inList) { sb.Append("<ul>\n"); inList = true; }
                        sb.Append("<li>").Append(formatSafeInline(t.Substring(2).Trim())).Append("</li>\n");
                        blocksRendered++;
                    }
                    else if (Regex.IsMatch(t, @"^\d+\.\s+"))
                    {
                        // Numbered items join the same unordered list as bullets, so '1. a'
                        // followed by '- b' gives one ul with two li.
                        closeQuote(sb, ref inBlockquote);
                        if (!inList) { sb.Append("<ul>\n"); inList = true; }
                        var stripped = Regex.Replace(t, @"^\d+\.\s+", "");
                        sb.Append("<li>").Append(formatSafeInline(stripped)).Append("</li>\n");
                        blocksRendered++;
                    }
                    else if (t.StartsWith("|", StringComparison.Ordinal) && t.EndsWith("|", StringComparison.Ordinal))
                    {
                        // Rows made only of pipes, spaces, colons and dashes are table separators;
                        // they are dropped without closing an open list or quote. Any other row
                        // becomes one paragraph with its cells joined by a middle dot, so '| a | b
                        // |' gives 'a · b'.
                        if (!Regex.IsMatch(t, @"^[\|\s:-]+$"))
                        {
                            closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                            var cells = t.Trim('|').Split('|');
                            var cellsFormatted = cells.Select(c => formatSafeInline(c.Trim())).ToArray();
                            sb.Append("<p>").Append(string.Join(" · ", cellsFormatted)).Append("</p>\n");
                            blocksRendered++;
                        }
                    }
                    else if (string.Equals(t, "---") || string.Equals(t, "***"))
                    {
                        // Horizontal rules do not count toward the 400-block limit.
                        closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                        sb.Append("<hr>\n");
                    }
                    else
                    {
                        // Any other non-blank line becomes its own paragraph; consecutive text
                        // lines are not merged.
                        closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
                        sb.Append("<p>").Append(formatSafeInline(t)).Append("</p>\n");
                        blocksRendered++;
                    }
                }
            }

            // A fence left unclosed, whether at the end of input or when the block limit was hit,
            // is closed here so the output stays balanced.
            if (inCode) sb.Append("</code></pre>\n");
            closeList(sb, ref inList); closeQuote(sb, ref inBlockquote);
            return sb.ToString();
        }

        public static string renderMarkdownToSafeHtml(string md)
        {
            // Null or whitespace-only input returns empty without rendering, which also keeps
            // RenderMarkdownBody from receiving null.
            if (string.IsNullOrWhiteSpace(md)) return string.Empty;
            return RenderMarkdownBody(md);
        }

        /// <summary>
        /// Returns (title, description) for page metadata. The title is the text of the first '# '
        /// line anywhere, even inside a code block, or the slug when there is none. The description
        /// joins up to three prose lines of at least 15 plain-text characters. Lines inside code,
        /// headings, table rows and lines starting with '---' are skipped. md must be non-null.
        /// </summary>
        public static Tuple<string, string> extractWikiTitleAndDescription(string slug, string md)
        {
            var lines = md.Replace("\r\n", "\n").Split('\n');
            var titleLine = lines
                .Select(line =>
                {
                    var t = line.Trim();
                    return t.StartsWith("# ", StringComparison.Ordinal) ? t.Substring(2).Trim() : null;
                })
                .FirstOrDefault(v => v != null);
            var inCode = false;
            var collected = new System.Collections.Generic.List<string>();
            foreach (var line in lines)
            {
                var t = line.Trim();
                if (t.StartsWith("```", StringComparison.Ordinal))
                {
                    // Fence lines only toggle the flag, so lines between fences are never
                    // collected.
                    inCode = !inCode;
                }
                else if (!inCode && collected.Count < 3)
                {
                    if (!string.IsNullOrWhiteSpace(t) && !t.StartsWith("#", StringComparison.Ordinal) && !t.StartsWith("|", StringComparison.Ordinal) && !t.StartsWith("---", StringComparison.Ordinal))
                    {
                        // Leading quote and bullet marks are trimmed before stripping. A short
                        // line like '- Yes' leaves 3 characters, fails the 15-character floor and
                        // is skipped.
                        var plain = stripMarkdownInline(t.TrimStart('>', '-', '*', ' '));
                        if (plain.Length >= 15) collected.Add(plain);
                    }
                }
            }
            var title = titleLine ?? slug;
            var joined = string.Join(" ", collected);
            string desc;
            // With nothing collected, a fixed sentence built from the title is used. A join longer
            // than 158 characters is cut to its first 155, trailing spaces are trimmed and an
            // ellipsis is added, so a 200-character join yields at most 156 characters. A join of
            // 158 or fewer passes through unchanged.
            if (string.IsNullOrWhiteSpace(joined))
                desc = $"{title} — ValleZo DS Platform (DSL & EVDAZA) 공식 기술 문서";
            else if (joined.Length > 158)
                desc = joined.Substring(0, 155).TrimEnd() + "…";
            else
                desc = joined;
            return new Tuple<string, string>(title, desc);
        }

        /// <summary>
        /// Lists wiki slugs from the Markdown files in repoRoot/wiki, leaving out names starting
        /// with writing_guide_for_ai or index_ and any containing upstream. A missing folder or any
        /// exception yields just 'home'. An existing folder with no matching files yields an empty
        /// list.
        /// </summary>
        public static FSharpList<string> listPublicWikiSlugs(string repoRoot)
        {
            var dir = Path.Combine(repoRoot, "wiki");
            if (!Directory.Exists(dir))
            {
                return FSharpList<string>.Cons("home", FSharpList<string>.Empty);
            }
            try
            {
                var names = Directory.GetFiles(dir, "*.md")
                    .Select(Path.GetFileNameWithoutExtension)
                    .Where(s =>
                        !(s.StartsWith("writing_guide_for_ai", StringComparison.Ordinal)
                          || s.StartsWith("index_", StringComparison.Ordinal)
                          || s.Contains("upstream", StringComparison.Ordinal)))
                    .OrderBy(name =>
                    {
                        // Sort key: six fixed slugs rank 0 to 5, slugs found in wikiMenuSpecs rank
                        // 10 plus their wikiMenuSlugOrder value, and all others rank 100. Equal
                        // ranks fall back to ordinal name order, so 'spec' sorts before any menu
                        // slug, and two unlisted slugs sort by name.
                        switch (name)
                        {
                            case "home": return 0;
                            case "glossary": return 1;
                            case "workflow": return 2;
                            case "active_api": return 3;
                            case "usecases": return 4;
                            case "spec": return 5;
                            default:
                                var other = name;
                                var spec = wikiMenuSpecs.FirstOrDefault(s => stringEqualsOrdinal(s.Item1, other));
                                return spec != null ? 10 + wikiMenuSlugOrder(spec.Item1) : 100;
                        }
                    })
                    .ThenBy(name => name, StringComparer.Ordinal);
                // The sort and filter run lazily here, inside the try, so an exception from the
                // sort key also falls back to 'home'.
                return ListModule.OfSeq(names);
            }
            catch (Exception)
            {
                return FSharpList<string>.Cons("home", FSharpList<string>.Empty);
            }
        }

        /// <summary>
        /// Fills wikiHtmlTemplate with the page's title, description, language, metadata and
        /// pre-rendered body. slugOpt and mdOpt are F# options, where None arrives as null, so a
        /// missing slug means 'home' and missing Markdown means an empty page. isNotFound overrides
        /// both and produces a noindex 404 page.
        /// </summary>
        public static string renderWikiHtml(string publicOrigin, string repoRoot, string wikiHtmlTemplate, string canonicalPath, string lang, FSharpOption<string> slugOpt, FSharpOption<string> mdOpt, bool isNotFound)
        {
            // Trailing slashes are trimmed, so joining with a canonicalPath that starts with '/'
            // gives exactly one slash; the root path maps to origin plus '/'.
            var origin = publicOrigin.TrimEnd('/');
            var canonicalUrl = string.Equals(canonicalPath, "/") ? origin + "/" : origin + canonicalPath;
            // Only en, de and ja pass through; anything else, including null, becomes ko. This
            // value sets the html lang attribute and the article's inLanguage.
            var safeLang = string.Equals(lang, "en") || string.Equals(lang, "de") || string.Equals(lang, "ja") ? lang : "ko";

            string pageTitle, metaDescription, ogType, jsonLd, bodyHtml;
            if (isNotFound)
            {
                pageTitle = "페이지를 찾을 수 없습니다 | ValleZo DS Platform Wiki";
                metaDescription = "요청하신 DS Platform Wiki 문서를 찾을 수 없습니다.";
                ogType = "website";
                jsonLd = "";
                bodyHtml = "<h2>404 — 문서를 찾을 수 없습니다</h2><p>요청하신 위키 페이지가 존재하지 않습니다. <a href=\"/\">DS Platform Wiki 홈</a>으로 이동해 주세요.</p>";
            }
            else
            {
                var slug = slugOpt != null ? slugOpt.Value : "home";
                var md = mdOpt != null ? mdOpt.Value : "";
                var (rawTitle, rawDesc) = extractWikiTitleAndDescription(slug, md);
                // A page counts as home when its slug is home or it is served at the root path,
                // whatever slug it carries.
                var isHome = string.Equals(slug, "home") || string.Equals(canonicalPath, "/");

                pageTitle = isHome ? "ValleZo DS Studio · 무료 PLC 제어 · AAS 3.0 · 3D 디지털 트윈 플랫폼 Wiki" : $"{rawTitle} · DS Platform Wiki | ValleZo";
                // On the home page only, a description shorter than 40 characters is replaced by a
                // fixed longer one; article pages keep theirs at any length.
                metaDescription =
                    isHome && rawDesc.Length < 40
                        ? "국제표준 AAS 3.0(.aasx), DS2 PLC 시퀀스 제어, 무료 1,345종 산업용 3D 설비 라이브러리, AI MCP 연동을 제공하는 ValleZo DS Platform 공식 가이드."
                        : rawDesc;
                ogType = isHome ? "website" : "article";
                if (isHome)
                {
                    // Home JSON-LD describes the organization and the website. Dynamic values go
                    // through jsonStr, while fixed ones are written as literal JSON.
                    jsonLd =
                        "{\"@context\":\"https://schema.org\",\"@graph\":[{\"@type\":\"Organization\",\"name\":\"ValleZo\",\"url\":\"https://www.vendor.example/\",\"logo\":"
                        + jsonStr("https://www.vendor.example/images/logo-512.png")
                        + ",\"sameAs\":[\"https://www.vendor.example/\",\"https://kr.vendor.example/\",\"https://glama.ai/mcp/connectors/ai.vallezo/aas\"]},{\"@type\":\"WebSite\",\"name\":\"ValleZo DS Studio\",\"url\":"
                        + jsonStr(origin + "/")
                        + ",\"inLanguage\":[\"ko\",\"en\",\"de\",\"ja\"],\"description\":"
                        + jsonStr(metaDescription)
                        + "}]}";
                }
                else
                {
                    // Article JSON-LD is a TechArticle plus a three-step breadcrumb: site root,
                    // then the /wiki index, then this page at its canonical URL.
                    jsonLd =
                        "{\"@context\":\"https://schema.org\",\"@graph\":[{\"@type\":\"TechArticle\",\"headline\":"
                        + jsonStr(rawTitle)
                        + ",\"description\":"
                        + jsonStr(metaDescription)
                        + ",\"url\":"
                        + jsonStr(canonicalUrl)
                        + ",\"image\":"
                        + jsonStr("https://www.vendor.example/images/logo-512.png")
                        + ",\"inLanguage\":"
                        + jsonStr(safeLang)
                        + ",\"author\":{\"@type\":\"Organization\",\"name\":\"ValleZo\",\"url\":\"https://www.vendor.example/\"},\"publisher\":{\"@type\":\"Organization\",\"name\":\"ValleZo\",\"url\":\"https://www.vendor.example/\",\"logo\":{\"@type\":\"ImageObject\",\"url\":"
                        + jsonStr("https://www.vendor.example/images/logo-512.png")
                        + "}}},{\"@type\":\"BreadcrumbList\",\"itemListElement\":[{\"@type\":\"ListItem\",\"position\":1,\"name\":\"ValleZo DS Studio\",\"item\":"
                        + jsonStr(origin + "/")
                        + "},{\"@type\":\"ListItem\",\"position\":2,\"name\":\"DS Platform Wiki\",\"item\":"
                        + jsonStr(origin + "/wiki")
                        + "},{\"@type\":\"ListItem\",\"position\":3,\"name\":"
                        + jsonStr(rawTitle)
                        + ",\"item\":"
                        + jsonStr(canonicalUrl)
                        + "}]}]}";
                }

                var rendered = renderMarkdownToSafeHtml(md);
                if (isHome)
                {
                    // The home body gets a link list of every other public slug, in
                    // listPublicWikiSlugs order. Each slug is HTML-encoded for both the href and
                    // the link text, and four fixed site links follow. The section is skipped when
                    // no other slug exists.
                    var recommended =
                        listPublicWikiSlugs(repoRoot)
                            .Where(s => !string.Equals(s, "home"))
                            .ToList();
                    var sb = new StringBuilder(rendered);
                    if (recommended.Count > 0)
                    {
                        sb.Append("\n<section aria-label=\"주요 위키 문서\"><h2>주요 기술 문서 바로가기</h2><ul>\n");
                        foreach (var rec in recommended)
                            sb.AppendFormat("<li><a href=\"/wiki/{0}\">{0}</a></li>\n", htmlEnc(rec));
                        sb.Append("<li><a href=\"/library/models\">무료 3D 산업 설비 모델 카탈로그 (GLB · AASX · DS2)</a></li>\n");
                        sb.Append("<li><a href=\"/plc-aasx\">LS ELECTRIC XG5000 PLC → AASX 역설계 변환기</a></li>\n");
                        sb.Append("<li><a href=\"/mcp-guide\">ValleZo MCP AI 연결 안내</a></li>\n");
                        sb.Append("<li><a href=\"/play\">DS Studio PLAY 무료 브라우저 스튜디오</a></li>\n");
                        sb.Append("</ul></section>\n");
                    }
                    bodyHtml = sb.ToString();
                }
                else
                {
                    bodyHtml = rendered;
                }
            }

            var metaBuilder = new StringBuilder();
            // The 404 page gets only a robots noindex tag; canonical, hreflang, social and JSON-LD
            // tags are emitted only for found pages.
            if (isNotFound)
            {
                metaBuilder.Append("  <meta name=\"robots\" content=\"noindex, follow\">\n");
            }
            else
            {
                metaBuilder.AppendFormat("  <link rel=\"canonical\" href=\"{0}\">\n", htmlEnc(canonicalUrl));
                metaBuilder.Append(buildHreflangLinks(canonicalUrl));
                metaBuilder.AppendFormat("  <meta property=\"og:type\" content=\"{0}\">\n", ogType);
                metaBuilder.Append("  <meta property=\"og:site_name\" content=\"ValleZo DS Studio\">\n");
                metaBuilder.AppendFormat("  <meta property=\"og:title\" content=\"{0}\">\n", htmlEnc(pageTitle));
                metaBuilder.AppendFormat("  <meta property=\"og:description\" content=\"{0}\">\n", htmlEnc(metaDescription));
                metaBuilder.AppendFormat("  <meta property=\"og:url\" content=\"{0}\">\n", htmlEnc(canonicalUrl));
                metaBuilder.AppendFormat("  <meta property=\"og:image\" content=\"{0}\">\n", htmlEnc("https://www.vendor.example/images/logo-512.png"));
                metaBuilder.Append("  <meta name=\"twitter:card\" content=\"summary_large_image\">\n");
                metaBuilder.AppendFormat("  <meta name=\"twitter:title\" content=\"{0}\">\n", htmlEnc(pageTitle));
                metaBuilder.AppendFormat("  <meta name=\"twitter:description\" content=\"{0}\">\n", htmlEnc(metaDescription));
                metaBuilder.AppendFormat("  <meta name=\"twitter:image\" content=\"{0}\">\n", htmlEnc("https://www.vendor.example/images/logo-512.png"));
                // The JSON-LD string goes into its script element as is, without HTML encoding.
                if (!string.IsNullOrWhiteSpace(jsonLd))
                    metaBuilder.AppendFormat("  <script type=\"application/ld+json\">{0}</script>\n", jsonLd);
            }

            var metadataTags = metaBuilder.ToString();
            var html = wikiHtmlTemplate;
            // The template's __INITIAL_SLUG__ placeholder gets 'not-found' for 404s, otherwise the
            // given slug or 'home'; every occurrence is replaced.
            var initialSlugOverride =
                isNotFound ? "not-found"
                : slugOpt != null ? slugOpt.Value : "home";
            html = html.Replace("__INITIAL_SLUG__", initialSlugOverride);
            // Each regex replace needs a matching element in the template, such as a double-quoted
            // lang attribute or a plain or self-closing description meta tag; with no match the
            // template text stays unchanged. The title pattern is lazy and single-line, so it
            // replaces every title element, even one spanning lines.
            html = Regex.Replace(html, @"<html\s+lang=""[^""]*""", $"<html lang=\"{safeLang}\"", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<title>.*?</title>", $"<title>{htmlEnc(pageTitle)}</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<meta\s+name=""description""\s+content=""[^""]*""\s*/?>", $"<meta name=\"description\" content=\"{htmlEnc(metaDescription)}\">", RegexOptions.IgnoreCase);

            if (!string.IsNullOrWhiteSpace(metadataTags))
            {
                // Metadata goes right before the first </head>, matched case-insensitively; a
                // template without one gets no metadata.
                var headCloseIdx = html.IndexOf("</head>", StringComparison.OrdinalIgnoreCase);
                if (headCloseIdx >= 0) html = html.Insert(headCloseIdx, metadataTags);
            }

            if (!string.IsNullOrWhiteSpace(bodyHtml))
            {
                // The rendered body replaces the first copy of the template's loading placeholder
                // paragraph. Both literals must stay identical, because the second one's length
                // sets how much text is cut. No placeholder means no body is inserted.
                var markerIdx = html.IndexOf("<p>가이드 문서를 불러오고 있습니다…</p>", StringComparison.Ordinal);
                if (markerIdx >= 0)
                {
                    var marker = "<p>가이드 문서를 불러오고 있습니다…</p>";
                    html = html.Substring(0, markerIdx) + bodyHtml + html.Substring(markerIdx + marker.Length);
                }
            }
            return html;
        }

        /// <summary>
        /// Formats a byte count with invariant culture: 1048576 and up as MB with two decimals,
        /// 1024 and up as KB with one, otherwise raw bytes. So 1536 gives '1.5 KB', 1048576 gives
        /// '1.00 MB' and 500 gives '500 B'.
        /// </summary>
        internal static string formatBytes(long b)
        {
            if (b >= 1024L * 1024L) return string.Format(CultureInfo.InvariantCulture, "{0:0.00} MB", b / (1024.0 * 1024.0));
            if (b >= 1024L) return string.Format(CultureInfo.InvariantCulture, "{0:0.0} KB", b / 1024.0);
            return $"{b} B";
        }
    }
}
