/*
 * Serves sitemap XML and model-listing pages through small handler objects, each capturing the
 * public origin and an optional build commit at construction and forwarding every request to a
 * HostSeo builder or renderer. The three sitemap handlers share one shape. They rebuild their XML
 * string on each request, encode it as UTF-8, and pass the bytes to writeCachedBytes. The two page
 * handlers leave the whole response to rendering methods. ListItemJsonLd is a two-argument F#
 * function object that turns an index and a tuple into one JSON-LD ListItem string.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostSeo
    {
        /// One schema.org ListItem for a paged model listing.
        internal sealed class ListItemJsonLd : OptimizedClosures.FSharpFunc<int, Tuple<string, string, string, bool>, string>
        {
            /// <summary>
            /// Position numbering follows the formula below, so page 1 starts item positions at 1.
            /// </summary>
            public int page;
            public int pageSize;
            /// <summary>
            /// Concatenated directly before "/library/models/", so a trailing slash here yields a
            /// double slash in every item URL.
            /// </summary>
            public string safeOrigin;

            internal ListItemJsonLd(int page, int pageSize, string safeOrigin)
            {
                this.page = page;
                this.pageSize = pageSize;
                this.safeOrigin = safeOrigin;
            }

            /// <summary>
            /// Reads only the tuple's first two fields as slug and name, and returns a compact JSON
            /// object with no surrounding comma or array brackets.
            /// </summary>
            public override string Invoke(int idx, Tuple<string, string, string, bool> item)
            {
                string slug = item.Item1;
                string name = item.Item2;
                // Turns the index within a page into an absolute rank, e.g. page 3, pageSize 20,
                // idx 0 gives 2*20+0+1 = 41.
                int position = (page - 1) * pageSize + idx + 1;
                // EscapeDataString percent-encodes the whole slug, so a slash or space in it
                // becomes %2F or %20 instead of starting a new path segment.
                string url = safeOrigin + "/library/models/" + Uri.EscapeDataString(slug);
                // Name and url are quoted and escaped by jsonStr, while position is formatted with
                // the invariant culture so the number does not depend on the server locale.
                return "{\"@type\":\"ListItem\",\"position\":"
                    + position.ToString(CultureInfo.InvariantCulture)
                    + ",\"name\":" + HostSeo.jsonStr(name)
                    + ",\"url\":" + HostSeo.jsonStr(url)
                    + "}";
            }
        }

        /// <summary>
        /// Stores settings captured once, and the index XML is rebuilt from publicOrigin on every
        /// request rather than kept here.
        /// </summary>
        internal sealed class SitemapIndexHandler
        {
            public string publicOrigin;
            public FSharpOption<string> buildCommitOpt;

            public SitemapIndexHandler(string publicOrigin, FSharpOption<string> buildCommitOpt)
            {
                this.publicOrigin = publicOrigin;
                this.buildCommitOpt = buildCommitOpt;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // Replies 200 with a UTF-8 XML content type and a public cache lifetime of 600
                // seconds (ten minutes), passing the build commit and a false flag through
                // unchanged.
                return HostSeo.writeCachedBytes(
                    ctx,
                    200,
                    "application/xml; charset=utf-8",
                    "public, max-age=600",
                    buildCommitOpt,
                    HostSeo.utf8.GetBytes(HostSeo.buildSitemapIndexXml(publicOrigin)),
                    false);
            }
        }

        internal sealed class CoreSitemapHandler
        {
            public string repoRoot;
            public string publicOrigin;
            public FSharpOption<string> buildCommitOpt;

            public CoreSitemapHandler(string repoRoot, string publicOrigin, FSharpOption<string> buildCommitOpt)
            {
                this.repoRoot = repoRoot;
                this.publicOrigin = publicOrigin;
                this.buildCommitOpt = buildCommitOpt;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // Same response shape as the index handler, except that repoRoot also goes to the
                // core sitemap builder alongside the origin.
                return HostSeo.writeCachedBytes(
                    ctx,
                    200,
                    "application/xml; charset=utf-8",
                    "public, max-age=600",
                    buildCommitOpt,
                    HostSeo.utf8.GetBytes(HostSeo.buildCoreSitemapXml(publicOrigin, repoRoot)),
                    false);
            }
        }

        internal sealed class LibrarySitemapHandler
        {
            public string publicOrigin;
            public FSharpOption<string> buildCommitOpt;

            public LibrarySitemapHandler(string publicOrigin, FSharpOption<string> buildCommitOpt)
            {
                this.publicOrigin = publicOrigin;
                this.buildCommitOpt = buildCommitOpt;
            }

            internal Task Invoke(HttpContext ctx)
            {
                return HostSeo.writeCachedBytes(
                    ctx,
                    200,
                    "application/xml; charset=utf-8",
                    "public, max-age=600",
                    buildCommitOpt,
                    HostSeo.utf8.GetBytes(HostSeo.buildLibrarySitemapXml(publicOrigin)),
                    false);
            }
        }

        internal sealed class LibraryModelsPageHandler
        {
            public string publicOrigin;
            public FSharpOption<string> buildCommitOpt;

            public LibraryModelsPageHandler(string publicOrigin, FSharpOption<string> buildCommitOpt)
            {
                this.publicOrigin = publicOrigin;
                this.buildCommitOpt = buildCommitOpt;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // Leaves the whole response to RenderEquipmentIndex, called with the captured
                // origin and commit.
                return HostSeo.RenderEquipmentIndex(publicOrigin, buildCommitOpt, ctx);
            }
        }

        internal sealed class BuildCommitHandler
        {
            public string publicOrigin;
            public FSharpOption<string> buildCommitOpt;

            public BuildCommitHandler(string publicOrigin, FSharpOption<string> buildCommitOpt)
            {
                this.publicOrigin = publicOrigin;
                this.buildCommitOpt = buildCommitOpt;
            }

            internal Task Invoke(HttpContext ctx)
            {
                // Hands the request straight to RenderEquipmentDetail with the captured origin and
                // commit.
                return HostSeo.RenderEquipmentDetail(publicOrigin, buildCommitOpt, ctx);
            }
        }
    }
}
