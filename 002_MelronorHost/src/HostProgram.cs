/*
 * Serves the host's public HTTP endpoints for guides, wiki pages, the start bundle, connector
 * verification and product downloads. Each handler takes the shared HostState and HttpContext and
 * writes the status, content type, headers and body directly. Guide handlers send an X-Tools-Hash
 * digest that depends on origin, channel and whether the request carries a valid configured auth
 * token, and most handlers add the build commit header. Download requests pass a filename check,
 * then a search through candidate directories, and fall back to a redirect or a JSON 404. Several
 * handlers check for HEAD and return before writing a body.
 */
namespace Melronor.Host
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Http.Json;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Text.RegularExpressions;
    using System.Threading.Channels;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.ResponseCompression;
    using Microsoft.AspNetCore.Server.Kestrel.Core;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Primitives;
    using Melronor.Codegen;
    using Melronor.Core;
    using Melronor.Export.Abstractions;
    using Melronor.Export.AasxBundle;
    using Melronor.Ir;
    public static partial class HostProgram
    {
        /// <summary>
        /// Renders the guide as HTML. The keyed flag from the auth check feeds both the digest
        /// header and the page builder, so both reflect the same access level.
        /// </summary>
        internal static Task WriteHtmlPageWithHash(HostStateModule.HostState state, string publicOrigin, string channelName, HttpContext ctx)
        {
            bool keyed = HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2;
            ctx.Response.Headers["X-Tools-Hash"] = ComputeMcpGuideDigest(publicOrigin, channelName, keyed);
            return WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", channelName, BuildGuidePage(publicOrigin, channelName, keyed), ctx);
        }

        /// <summary>
        /// Crawler requests get the HTML page through WriteHtmlPageWithHash. All other clients get
        /// Markdown with the same kind of digest header, computed the same way.
        /// </summary>
        internal static Task ServeGuideNegotiated(HostStateModule.HostState state, string publicOrigin, string channelName, HttpContext ctx)
        {
            if (IsAiCrawler(ctx))
            {
                return WriteHtmlPageWithHash(state, publicOrigin, channelName, ctx);
            }

            bool keyed = HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2;
            ctx.Response.Headers["X-Tools-Hash"] = ComputeMcpGuideDigest(publicOrigin, channelName, keyed);
            return WriteChannelResponse(state, publicOrigin, "text/markdown; charset=utf-8", channelName, BuildMcpGuideMarkdown(publicOrigin, channelName, keyed), ctx);
        }

        /// <summary>
        /// Fills a raw guide template by replacing the channel token and then the fixed origin
        /// string with publicOrigin. The digest is computed from origin, channel and key state, not
        /// from the substituted text.
        /// </summary>
        internal static Task ServeGuideTemplate(HostStateModule.HostState state, string publicOrigin, string guideRaw, string channelName, HttpContext ctx)
        {
            ctx.Response.Headers["X-Tools-Hash"] = ComputeMcpGuideDigest(publicOrigin, channelName, HostWorkbench.hasValidConfiguredAuthToken(ctx).Item2);
            return WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", channelName, guideRaw.Replace("__MELRONOR_CHANNEL__", channelName).Replace("https://vallezo.ai", publicOrigin), ctx);
        }

        /// <summary>
        /// Each Create* factory wraps its arguments in an F# function object, so routing code can
        /// register the handler as an FSharpFunc&lt;HttpContext, Task&gt;.
        /// </summary>
        internal static FSharpFunc<HttpContext, Task> CreateGuideHandler(HostStateModule.HostState state, string publicOrigin, string guideRaw, string channelName) => new AcceptNegotiationHandler(state, publicOrigin, guideRaw, channelName);

        internal static FSharpFunc<HttpContext, Task> CreateChannelHandler(HostStateModule.HostState state, string publicOrigin, string channelName) => new OriginChannelHandler(state, publicOrigin, channelName);

        /// <summary>
        /// Sends the issue-guide Markdown unchanged. The schema header marks the format version,
        /// and no-cache makes clients revalidate on each fetch.
        /// </summary>
        internal static Task ServeIssueGuideMarkdown(string defaultChannel, HostStateModule.HostState state, string issueGuideMd, HttpContext ctx)
        {
            ctx.Response.ContentType = "text/markdown; charset=utf-8";
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            ctx.Response.Headers["X-Melronor-Channel"] = defaultChannel;
            ctx.Response.Headers["X-Melronor-Issue-Schema"] = "melronor-issue/1.0";
            SetBuildCommitHeader(state, ctx);
            return HttpResponseWritingExtensions.WriteAsync(ctx.Response, issueGuideMd);
        }

        internal static FSharpFunc<HttpContext, Task> CreateHandlerWrapper(FSharpFunc<HttpContext, Task> handler) => new HandlerAdapter(handler);

        /// <summary>
        /// The lang query value is normalised before lookup. The "home" Markdown in that language
        /// becomes the meta description, and the canonical path is "/".
        /// </summary>
        internal static Task ServeWikiHomePage(string repoRoot, string defaultChannel, HostStateModule.HostState state, string publicOrigin, string wikiHtml, HttpContext ctx)
        {
            string lang = StudioWeb.normalizeWikiLang(ctx.Request.Query["lang"].ToString());
            FSharpOption<string> metaDesc = StudioWeb.resolveWikiMarkdownForRepoWithLang(repoRoot, lang, "home");
            return WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", defaultChannel, HostSeo.renderWikiHtml(publicOrigin, repoRoot, wikiHtml, "/", lang, FSharpOption<string>.Some("home"), metaDesc, false), ctx);
        }

        internal static FSharpFunc<HttpContext, Task> CreateChannelRouteHandler(HostStateModule.HostState state, string ch) => new ChannelRouteHandler(state, ch);

        /// <summary>
        /// Always answers 404 with a JSON explanation, so clients probing for OAuth discovery learn
        /// that this endpoint runs keyless and read-only. HEAD requests get the headers and no
        /// body.
        /// </summary>
        internal static Task ServeKeylessMcpDiscovery(HostStateModule.HostState state, HttpContext ctx)
        {
            ctx.Response.StatusCode = 404;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.Headers["Cache-Control"] = "no-store";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            SetBuildCommitHeader(state, ctx);
            if (HttpMethods.IsHead(ctx.Request.Method))
            {
                return Task.CompletedTask;
            }

            JsonObject payload = new JsonObject();
            payload["ok"] = JsonValue.Create(false);
            payload["authRequired"] = JsonValue.Create(false);
            payload["mode"] = JsonValue.Create("keyless-public-readonly");
            payload["message"] = JsonValue.Create("Public Web MCP is keyless read-only; OAuth discovery is not enabled on this endpoint.");
            return HttpResponseWritingExtensions.WriteAsync(ctx.Response, payload.ToJsonString(HostSerializers.jsonOptions), ctx.RequestAborted);
        }

        /// <summary>
        /// Returns null (None) for blank input, a trimmed UTF-8 body of more than 16384 bytes, text
        /// that fails to parse, or JSON whose root is not an object. For example, "[1]" parses but
        /// is rejected. On success it returns the trimmed text's bytes, not the raw input.
        /// </summary>
        internal static FSharpOption<byte[]> ParseVerificationJson(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return null;
            }

            string text = raw.Trim();
            byte[] body = Encoding.UTF8.GetBytes(text);
            if (body.Length == 0 || body.Length > 16384)
            {
                return null;
            }

            try
            {
                JsonNode node = JsonNode.Parse(text);
                if (node is not JsonObject)
                {
                    return null;
                }

                return FSharpOption<byte[]>.Some(body);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Precedence: the inline variable, then the file variable, then a built-in document. If
        /// either variable is set but yields nothing, the result is null, and the default is never
        /// used in that case.
        /// </summary>
        internal static FSharpOption<byte[]> LoadVerificationDocument(Unit unitVar0)
        {
            string rawInline = Environment.GetEnvironmentVariable("MELRONOR_GLAMA_VERIFICATION_JSON");
            if (!string.IsNullOrWhiteSpace(rawInline))
            {
                string trimmed = rawInline.Trim();
                // The words off, none or disabled (any case) turn publishing off on purpose. Any
                // other inline value must pass ParseVerificationJson.
                if (trimmed.Equals("off", StringComparison.OrdinalIgnoreCase) || trimmed.Equals("none", StringComparison.OrdinalIgnoreCase) || trimmed.Equals("disabled", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                return ParseVerificationJson(trimmed);
            }

            string pathRaw = Environment.GetEnvironmentVariable("MELRONOR_GLAMA_VERIFICATION_FILE");
            if (!string.IsNullOrWhiteSpace(pathRaw))
            {
                try
                {
                    FileInfo fi = new FileInfo(pathRaw.Trim());
                    if (fi.Exists)
                    {
                        FileAttributes attrs = fi.Attributes;
                        // Reparse points such as symlinks are skipped, and the size must be 1 to
                        // 16384 bytes. This matches the byte limit that ParseVerificationJson
                        // enforces on the text.
                        if (!attrs.HasFlag(FileAttributes.ReparsePoint) && fi.Length > 0L && fi.Length <= 16384L)
                        {
                            return ParseVerificationJson(File.ReadAllText(fi.FullName, Encoding.UTF8));
                        }
                    }
                }
                catch
                {
                }

                return null;
            }

            // Reached only when neither variable is set.
            return FSharpOption<byte[]>.Some(Encoding.UTF8.GetBytes("{\n  \"$schema\": \"https://glama.ai/mcp/schemas/connector.json\",\n  \"claim\": \"glama_claim_PLACEHOLDER\"\n}\n"));
        }

        /// <summary>
        /// Allows any origin, so browser pages elsewhere can fetch the document. A found document
        /// is cached for 300 seconds.
        /// </summary>
        internal static Task ServeGlamaVerification(HostStateModule.HostState state, HttpContext ctx)
        {
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.Headers["Access-Control-Allow-Origin"] = "*";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            SetBuildCommitHeader(state, ctx);
            FSharpOption<byte[]> glamaOpt = LoadVerificationDocument(null);
            if (glamaOpt != null)
            {
                byte[] bytes = glamaOpt.Value;
                ctx.Response.StatusCode = 200;
                ctx.Response.Headers["Cache-Control"] = "public, max-age=300";
                // ContentLength is set before the HEAD check, so HEAD responses report the real
                // size.
                ctx.Response.ContentLength = (long)bytes.Length;
                if (HttpMethods.IsHead(ctx.Request.Method))
                {
                    return Task.CompletedTask;
                }

                return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length, ctx.RequestAborted);
            }

            // The 404 uses no-store so a later configuration change takes effect at once.
            ctx.Response.StatusCode = 404;
            ctx.Response.Headers["Cache-Control"] = "no-store";
            if (HttpMethods.IsHead(ctx.Request.Method))
            {
                return Task.CompletedTask;
            }

            JsonObject payload = new JsonObject();
            payload["ok"] = JsonValue.Create(false);
            payload["code"] = JsonValue.Create("GLAMA_VERIFICATION_NOT_CONFIGURED");
            payload["message"] = JsonValue.Create("Configure MELRONOR_GLAMA_VERIFICATION_JSON or MELRONOR_GLAMA_VERIFICATION_FILE to publish Glama connector ownership verification.");
            return HttpResponseWritingExtensions.WriteAsync(ctx.Response, payload.ToJsonString(HostSerializers.jsonOptions), ctx.RequestAborted);
        }

        /// <summary>
        /// Example: ?lang=KO gives base + "?lang=ko#product-download". ?lang=fr, an empty value or
        /// a repeated lang parameter (Count 2) gives base + "#product-download".
        /// </summary>
        internal static string ResolveDownloadGuideUrl(string downloadGuideBase, HttpContext ctx)
        {
            string guideLang = ctx.Request.Query.TryGetValue("lang", out var lv) && lv.Count == 1 && !string.IsNullOrWhiteSpace(lv[0]) ? lv[0].Trim().ToLowerInvariant() : "";
            if (string.Equals(guideLang, "ko") || string.Equals(guideLang, "en") || string.Equals(guideLang, "de") || string.Equals(guideLang, "ja"))
            {
                return downloadGuideBase + "?lang=" + guideLang + "#product-download";
            }

            return downloadGuideBase + "#product-download";
        }

        /// <summary>
        /// 302 with no-store, so the redirect is not cached once a package is staged later.
        /// </summary>
        internal static Task RedirectToDownloadGuide(string downloadGuideBase, HttpContext ctx)
        {
            ctx.Response.StatusCode = 302;
            ctx.Response.Headers["Location"] = ResolveDownloadGuideUrl(downloadGuideBase, ctx);
            ctx.Response.Headers["Cache-Control"] = "no-store";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            return Task.CompletedTask;
        }

        /// <summary>
        /// Precondition: existingPathOpt must be Some. The caller passes it only after a path was
        /// resolved. The extension decides the content type: scripts, .json and .sha256 get text
        /// types, and everything else gets octet-stream.
        /// </summary>
        internal static Task ServeStagedDownloadFile(HttpContext ctx, string rawName, FSharpOption<string> existingPathOpt, Unit unitVar)
        {
            string fpath = existingPathOpt.Value;
            FileInfo fi = new FileInfo(fpath);
            string ext = Path.GetExtension(rawName).ToLowerInvariant();
            bool isScript = string.Equals(ext, ".ps1") || string.Equals(ext, ".cmd") || string.Equals(ext, ".sh");
            bool qDl = ctx.Request.Query.ContainsKey("dl") && string.Equals(ctx.Request.Query["dl"].ToString(), "1");
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = isScript ? "text/plain; charset=utf-8" : (string.Equals(ext, ".json") ? "application/json; charset=utf-8" : (string.Equals(ext, ".sha256") ? "text/plain; charset=utf-8" : "application/octet-stream"));
            ctx.Response.ContentLength = fi.Length;
            // Scripts (.ps1, .cmd, .sh) display inline as text unless ?dl=1 is given. Every other
            // file type is always sent as an attachment with its requested name.
            if (!isScript || qDl)
            {
                ctx.Response.Headers["Content-Disposition"] = new StringValues(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("attachment; filename=\"%s\"")).Invoke(rawName));
            }

            ctx.Response.Headers["Cache-Control"] = "no-cache";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            // Headers, including Content-Length, are already set, so HEAD stops here without
            // opening the file stream.
            if (HttpMethods.IsHead(ctx.Request.Method))
            {
                return Task.CompletedTask;
            }

            return SendFileResponseExtensions.SendFileAsync(ctx.Response, fpath, ctx.RequestAborted);
        }

        internal static Task ServeProductDownload(string repoRoot, string downloadGuideBase, HttpContext ctx, string rawName, Unit unitVar)
        {
            // List order sets precedence. The first directory for which CandidatePathFinder yields
            // a path wins, starting with MELRONOR_DOWNLOAD_DIR.
            FSharpList<string> downloadDirs = ListModule.Filter<string>(DownloadDirectoryFilter.Instance, FSharpList<string>.Cons(Environment.GetEnvironmentVariable("MELRONOR_DOWNLOAD_DIR"), FSharpList<string>.Cons(Path.Combine(repoRoot, "wwwroot", "download"), FSharpList<string>.Cons(Path.Combine(AppContext.BaseDirectory, "wwwroot", "download"), FSharpList<string>.Cons(Path.Combine(repoRoot, "obj", "product-downloads"), FSharpList<string>.Cons(Path.Combine(repoRoot, "scripts", "install"), FSharpList<string>.Cons(Path.Combine(AppContext.BaseDirectory, "scripts", "install"), FSharpList<string>.Empty)))))));
            // TryPick stops at the first directory that yields a path.
            FSharpOption<string> resolvedOpt = ListModule.TryPick<string, string>(new CandidatePathFinder(rawName), downloadDirs);
            if (resolvedOpt != null)
            {
                return ServeStagedDownloadFile(ctx, rawName, resolvedOpt, null);
            }

            // Browsers, whose Accept header includes text/html, go to the human guide. API and CLI
            // clients get a machine-readable 404 that includes the same guide URL.
            string accept = ctx.Request.Headers["Accept"].ToString();
            if (accept.Contains("text/html", StringComparison.OrdinalIgnoreCase))
            {
                return RedirectToDownloadGuide(downloadGuideBase, ctx);
            }

            ctx.Response.StatusCode = 404;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.Headers["Cache-Control"] = "no-store";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            JsonObject payload = new JsonObject();
            payload["ok"] = JsonValue.Create(false);
            payload["code"] = JsonValue.Create("DOWNLOAD_PACKAGE_NOT_STAGED");
            payload["guideUrl"] = JsonValue.Create(ResolveDownloadGuideUrl(downloadGuideBase, ctx));
            payload["message"] = JsonValue.Create("Release installer is not staged on this host yet. Follow /mcp-guide#product-download for local product & IDE setup.");
            return HttpResponseWritingExtensions.WriteAsync(ctx.Response, payload.ToJsonString(HostSerializers.jsonOptions), ctx.RequestAborted);
        }

        /// <summary>
        /// The name must start with a letter or digit, be at most 128 characters from
        /// [A-Za-z0-9._-], contain no "..", and have an extension in the allowed set (compared in
        /// lower case). Example: "setup.PS1" passes if ".ps1" is allowed, but "-x.zip" and
        /// "a..b.zip" get a 400.
        /// </summary>
        internal static Task ServeDownloadByFileName(string repoRoot, string downloadGuideBase, FSharpSet<string> allowedDownloadExtensions, HttpContext ctx)
        {
            object fileNameObj;
            string rawName = ctx.Request.RouteValues.TryGetValue("fileName", out fileNameObj) && fileNameObj != null ? fileNameObj.ToString().Trim() : "";
            if (!(Regex.IsMatch(rawName, "^[A-Za-z0-9][A-Za-z0-9._-]{0,127}$") && !rawName.Contains("..") && allowedDownloadExtensions.Contains(Path.GetExtension(rawName).ToLowerInvariant())))
            {
                return WriteApiError(ctx, 400, "INVALID_DOWNLOAD_FILENAME", "Invalid release package filename.");
            }

            return ServeProductDownload(repoRoot, downloadGuideBase, ctx, rawName, null);
        }

        /// <summary>
        /// A build error becomes a 503 with "code: reason". On success the plain or HTML form is
        /// chosen, and the header carries the precomputed SHA-256 for that form only.
        /// </summary>
        internal static Task ServeAiStartBundle(HostStateModule.HostState state, string publicOrigin, bool plain, HttpContext ctx, bool headOnly, Unit unitVar)
        {
            FSharpResult<HostDocsEngine.AiStartBundle, Tuple<string, string>> bundleRes = HostDocsEngine.buildAiStartBundle(state.buildCommitOpt, new AiStartDocSource(state), publicOrigin);
            if (bundleRes.IsError)
            {
                var (code, reason) = bundleRes.ErrorValue;
                ctx.Response.StatusCode = 503;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                if (headOnly)
                {
                    return Task.CompletedTask;
                }

                return HttpResponseWritingExtensions.WriteAsync(ctx.Response, code + ": " + reason + "\n");
            }

            HostDocsEngine.AiStartBundle bundle = bundleRes.ResultValue;
            string primaryHash = null;
            byte[] body;
            if (plain)
            {
                body = bundle.plainBytes;
                primaryHash = bundle.plainSha256;
            }
            else
            {
                body = Encoding.UTF8.GetBytes(bundle.html);
                primaryHash = bundle.htmlSha256;
            }

            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = plain ? "text/plain; charset=utf-8" : "text/html; charset=utf-8";
            ctx.Response.ContentLength = (long)body.Length;
            ctx.Response.Headers["X-Content-SHA256"] = primaryHash;
            if (plain)
            {
                ctx.Response.Headers["Content-Disposition"] = "inline; filename=\"melronor-ai-start.txt\"";
            }
            else
            {
                // The HTML form allows inline styles only. No scripts, framing, base URI changes
                // or form posts are allowed.
                ctx.Response.Headers["Content-Security-Policy"] = "default-src 'none'; style-src 'unsafe-inline'; script-src 'none'; base-uri 'none'; form-action 'none'; frame-ancestors 'none'";
            }

            // Status, length, hash and policy headers are already set at this point, so HEAD sees
            // the same metadata as GET.
            if (headOnly)
            {
                return Task.CompletedTask;
            }

            return ctx.Response.Body.WriteAsync(body, 0, body.Length);
        }

        internal static Task ServeAiStartDocument(HostStateModule.HostState state, string publicOrigin, bool plain, HttpContext ctx)
        {
            // These headers are set before any branch, so both the 400 and the success responses
            // carry them.
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
            FSharpOption<string> commOpt = state.buildCommitOpt;
            if (commOpt != null)
            {
                string c = commOpt.Value;
                ctx.Response.Headers["X-Build-Commit"] = c;
            }

            bool headOnly = string.Equals(ctx.Request.Method, "HEAD", StringComparison.OrdinalIgnoreCase);
            // Any query parameter at all is rejected with 400. The bundle is served only for the
            // bare URL.
            if (ctx.Request.Query.Count != 0)
            {
                ctx.Response.StatusCode = 400;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                if (headOnly)
                {
                    return Task.CompletedTask;
                }

                return HttpResponseWritingExtensions.WriteAsync(ctx.Response, "This public document bundle accepts no query arguments. No source was compiled or stored.\n");
            }

            return ServeAiStartBundle(state, publicOrigin, plain, ctx, headOnly, null);
        }

        /// <summary>
        /// metaDescOpt holds the wiki slug to render, and null means not found. An empty docQ maps
        /// to "home". Otherwise a leading "wiki/" is stripped, and the slug is kept if it validates
        /// and has Korean Markdown. If not, a readable scoped document maps to "home" and a failed
        /// read gives 404.
        /// </summary>
        internal static Task ServeWikiDocument(string repoRoot, HostStateModule.HostState state, string publicOrigin, string wikiHtml, HttpContext ctx, string docQ, string secQ, Unit unitVar)
        {
            FSharpOption<string> metaDescOpt;
            if (string.IsNullOrEmpty(docQ))
            {
                metaDescOpt = FSharpOption<string>.Some("home");
            }
            else
            {
                string maybeSlug = docQ.StartsWith("wiki/", StringComparison.OrdinalIgnoreCase) ? docQ.Substring(5) : docQ;
                FSharpOption<string> validWikiSlug = StudioWeb.tryValidateWikiSlug(false, maybeSlug);
                // Existence is checked against the "ko" Markdown, whatever language the request
                // asks for.
                if (validWikiSlug != null && StudioWeb.resolveWikiMarkdownForRepoWithLang(repoRoot, "ko", validWikiSlug.Value) != null)
                {
                    metaDescOpt = FSharpOption<string>.Some(validWikiSlug.Value);
                }
                else
                {
                    FSharpResult<JsonObject, Tuple<string, string>> docRes = state.ReadDocJsonForScope(true, docQ, secQ, "");
                    metaDescOpt = docRes.IsError ? null : FSharpOption<string>.Some("home");
                }
            }

            if (metaDescOpt != null)
            {
                string desc = metaDescOpt.Value;
                string slug = ctx.Request.Query["lang"].ToString();
                string langNorm = StudioWeb.normalizeWikiLang(slug);
                FSharpOption<string> metaMd = StudioWeb.resolveWikiMarkdownForRepoWithLang(repoRoot, langNorm, desc);
                // Example: slug "a b" gives canonical path "/wiki/a%20b", and "home" gives "/".
                string wikiC = string.Equals(desc, "home") ? "/" : ("/wiki/" + Uri.EscapeDataString(desc));
                string html = HostSeo.renderWikiHtml(publicOrigin, repoRoot, wikiHtml, wikiC, langNorm, FSharpOption<string>.Some(desc), metaMd, false);
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = "text/html; charset=utf-8";
                ctx.Response.Headers["Cache-Control"] = "no-cache";
                SetBuildCommitHeader(state, ctx);
                return HttpResponseWritingExtensions.WriteAsync(ctx.Response, html);
            }

            // The not-found page is rendered in Korean at "/wiki", and X-Robots-Tag asks search
            // engines not to index it.
            string notFoundBody = HostSeo.renderWikiHtml(publicOrigin, repoRoot, wikiHtml, "/wiki", "ko", FSharpOption<string>.None, FSharpOption<string>.None, true);
            ctx.Response.StatusCode = 404;
            ctx.Response.ContentType = "text/html; charset=utf-8";
            ctx.Response.Headers["Cache-Control"] = "no-cache";
            ctx.Response.Headers["X-Robots-Tag"] = "noindex, nofollow";
            SetBuildCommitHeader(state, ctx);
            return HttpResponseWritingExtensions.WriteAsync(ctx.Response, notFoundBody);
        }
    }
}
