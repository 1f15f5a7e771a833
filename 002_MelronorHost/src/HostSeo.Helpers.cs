// Helpers of HostSeo that the page and sitemap builders call and no file held (002-state).
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSeo
    {
        // Text for an HTML text node or a quoted attribute value; null gives "".
        internal static string htmlEnc(string s) => WebUtility.HtmlEncode(s ?? "");

        // Text for an XML text node or attribute value; null gives "".
        internal static string xmlEnc(string s) => System.Security.SecurityElement.Escape(s ?? "");

        // A quoted JSON string literal; the default encoder escapes <, > and & as well, so the
        // literal can stand inside a script element.
        internal static string jsonStr(string s) => JsonSerializer.Serialize(s ?? "");

        internal static bool stringEqualsOrdinal(string a, string b) => string.Equals(a, b, StringComparison.Ordinal);

        internal static void closeList(StringBuilder sb, ref bool inList)
        {
            if (inList) { sb.Append("</ul>\n"); inList = false; }
        }

        internal static void closeQuote(StringBuilder sb, ref bool inBlockquote)
        {
            if (inBlockquote) { sb.Append("</blockquote>\n"); inBlockquote = false; }
        }

        // Inline markdown of one line as HTML: the text is HTML-encoded first, then code spans,
        // bold, italics and links are turned into tags. Only http(s) targets and targets without
        // a scheme become links.
        internal static string formatSafeInline(string text)
        {
            var t = htmlEnc(text);
            t = Regex.Replace(t, @"`([^`]+)`", "<code>$1</code>");
            t = Regex.Replace(t, @"\*\*([^*]+)\*\*", "<strong>$1</strong>");
            t = Regex.Replace(t, @"__([^_]+)__", "<strong>$1</strong>");
            t = Regex.Replace(t, @"\*([^*]+)\*", "<em>$1</em>");
            t = Regex.Replace(t, @"\[([^\]]+)\]\((https?://[^)\s]+|[^):\s]+)\)", MatchAnchorRenderer.Invoke);
            return t;
        }

        // The site header of the public pages (classes top/brand/nav of the page CSS).
        internal static string renderHeaderNav() =>
            "<header class=\"top\"><a class=\"brand\" href=\"/\">ValleZo DS Studio</a><nav class=\"nav\" aria-label=\"주요 메뉴\">"
            + "<a href=\"/wiki\">DS Platform Wiki</a><a href=\"/library/models\">3D 설비 라이브러리</a><a href=\"/plc-aasx\">PLC → AASX</a>"
            + "<a href=\"/mcp-guide\">MCP</a><a href=\"/play\">PLAY</a></nav></header>";

        // The alternate-language links of a wiki page, the same set the core sitemap lists:
        // ko, en, de, ja as ?lang= variants and x-default without the parameter.
        internal static string buildHreflangLinks(string canonicalUrl)
        {
            var sb = new StringBuilder();
            foreach (string lang in new[] { "ko", "en", "de", "ja" })
                sb.AppendFormat("  <link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}?lang={0}\">\n", lang, htmlEnc(canonicalUrl));
            sb.AppendFormat("  <link rel=\"alternate\" hreflang=\"x-default\" href=\"{0}\">\n", htmlEnc(canonicalUrl));
            return sb.ToString();
        }

        // The wiki pages of the docs catalog in catalog order: (slug, title).
        internal static FSharpList<Tuple<string, string>> wikiMenuSpecs =>
            ListModule.OfSeq(
                HostDocsEngine.getDiataxisCatalogDescriptorsForScope(false)
                    .Where(d => d.Item5.StartsWith("wiki/", StringComparison.Ordinal) && d.Item5.EndsWith(".md", StringComparison.Ordinal))
                    .Select(d => Tuple.Create(d.Item5.Substring(5, d.Item5.Length - 8), d.Item2)));

        // Position of a slug in the wiki menu; 0 when it is not listed.
        internal static int wikiMenuSlugOrder(string slug)
        {
            var i = wikiMenuSpecs.ToList().FindIndex(s => stringEqualsOrdinal(s.Item1, slug));
            return i < 0 ? 0 : i;
        }
    }
}
