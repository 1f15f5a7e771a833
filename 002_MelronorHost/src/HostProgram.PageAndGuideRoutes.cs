/*
 * Adapts host routes to request handlers: small classes store route settings (host state, a
 * channel name, page HTML, folder roots or captured F# functions) in public fields, and their
 * Invoke takes the HttpContext and forwards it to a shared HostProgram helper or a captured
 * function. Channel preflight handlers answer with headers and status 204 but no body. The page
 * classes pick experimental or standard HTML by comparing the configured channel with
 * "experimental". CandidatePathFinder resolves a requested name against a download folder and
 * accepts it only if it stays inside that folder and names an existing file. Several groups of
 * classes behave identically and differ only in name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostProgram
{
    // ---- experimental MCP doc page ----

    internal sealed class McpExpDocBinding
    {
        /// <summary>
        /// The captured F# function does all the work; Invoke applies it to the context unchanged,
        /// so any headers, status or body come from that function, not from this class.
        /// </summary>
        public FSharpFunc<HttpContext, Task> writeMcpExpDoc;

        public McpExpDocBinding(FSharpFunc<HttpContext, Task> writeMcpExpDoc)
        {
            this.writeMcpExpDoc = writeMcpExpDoc;
        }

        internal Task Invoke(HttpContext ctx) => writeMcpExpDoc.Invoke(ctx);
    }

    internal sealed class McpExpDocEndpoint
    {
        /// <summary>
        /// Same shape and behavior as McpExpDocBinding.writeMcpExpDoc; both classes can wrap the
        /// same function and give the same response.
        /// </summary>
        public FSharpFunc<HttpContext, Task> writeMcpExpDoc;

        public McpExpDocEndpoint(FSharpFunc<HttpContext, Task> writeMcpExpDoc)
        {
            this.writeMcpExpDoc = writeMcpExpDoc;
        }

        internal Task Invoke(HttpContext ctx) => writeMcpExpDoc.Invoke(ctx);
    }

    // ---- channel preflight ----

    internal sealed class ChannelRouteHandler : FSharpFunc<HttpContext, Task>
    {
        /// <summary>
        /// Handed to SetBuildCommitHeader together with the context on every preflight request;
        /// nothing else here reads it.
        /// </summary>
        public HostStateModule.HostState state;
        /// <summary>
        /// Copied verbatim into the X-Melronor-Channel response header, so the client can read
        /// which channel answered the preflight.
        /// </summary>
        public string channel;

        internal ChannelRouteHandler(HostStateModule.HostState state, string channel)
        {
            this.state = state;
            this.channel = channel;
        }

        /// <summary>
        /// Answers without a body and returns a completed task, since nothing is written
        /// asynchronously. The Access-Control-Allow-Origin value "*" lets pages from any origin
        /// read the response. no-store keeps caches from holding it. nosniff stops browsers from
        /// guessing a content type.
        /// </summary>
        public override Task Invoke(HttpContext ctx)
        {
            ctx.Response.Headers["Access-Control-Allow-Origin"] = (StringValues)"*";
            ctx.Response.Headers["X-Melronor-Channel"] = (StringValues)channel;
            ctx.Response.Headers["Cache-Control"] = (StringValues)"no-store";
            ctx.Response.Headers["X-Content-Type-Options"] = (StringValues)"nosniff";
            // The build commit header comes from SetBuildCommitHeader and the shared state, after
            // the fixed headers and before the status code is set.
            SetBuildCommitHeader(state, ctx);
            ctx.Response.StatusCode = 204;
            return Task.CompletedTask;
        }
    }

    internal sealed class DefaultChannelRoute
    {
        /// <summary>
        /// Passed to CreateChannelRouteHandler on every request, because Invoke calls that factory
        /// again each time rather than building the handler once at construction.
        /// </summary>
        public string defaultChannel;
        public HostStateModule.HostState state;

        public DefaultChannelRoute(string defaultChannel, HostStateModule.HostState state)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
        }

        /// <summary>
        /// Builds the channel handler for the configured default channel and applies it to this
        /// request; DefaultChannelEndpoint and DefaultChannelHandler do exactly the same with the
        /// same fields.
        /// </summary>
        internal Task Invoke(HttpContext ctx) => CreateChannelRouteHandler(state, defaultChannel).Invoke(ctx);
    }

    internal sealed class DefaultChannelEndpoint
    {
        public string defaultChannel;
        public HostStateModule.HostState state;

        public DefaultChannelEndpoint(string defaultChannel, HostStateModule.HostState state)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
        }

        internal Task Invoke(HttpContext ctx) => CreateChannelRouteHandler(state, defaultChannel).Invoke(ctx);
    }

    internal sealed class DefaultChannelHandler
    {
        public string defaultChannel;
        public HostStateModule.HostState state;

        public DefaultChannelHandler(string defaultChannel, HostStateModule.HostState state)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
        }

        internal Task Invoke(HttpContext ctx) => CreateChannelRouteHandler(state, defaultChannel).Invoke(ctx);
    }

    internal sealed class ExperimentalChannelRoute
    {
        public HostStateModule.HostState state;

        public ExperimentalChannelRoute(HostStateModule.HostState state)
        {
            this.state = state;
        }

        /// <summary>
        /// Same path as DefaultChannelRoute, but the channel is fixed to the literal
        /// "experimental", so no configured value is involved; ExperimentalChannelEndpoint is
        /// identical.
        /// </summary>
        internal Task Invoke(HttpContext ctx) => CreateChannelRouteHandler(state, "experimental").Invoke(ctx);
    }

    internal sealed class ExperimentalChannelEndpoint
    {
        public HostStateModule.HostState state;

        public ExperimentalChannelEndpoint(HostStateModule.HostState state)
        {
            this.state = state;
        }

        internal Task Invoke(HttpContext ctx) => CreateChannelRouteHandler(state, "experimental").Invoke(ctx);
    }

    // ---- discovery and verification ----

    internal sealed class StateQueryRoute
    {
        /// <summary>
        /// Passed with the context to ServeKeylessMcpDiscovery, which produces the whole response;
        /// StateQueryEndpoint forwards in exactly the same way.
        /// </summary>
        public HostStateModule.HostState state;

        public StateQueryRoute(HostStateModule.HostState state)
        {
            this.state = state;
        }

        internal Task Invoke(HttpContext ctx) => ServeKeylessMcpDiscovery(state, ctx);
    }

    internal sealed class StateQueryEndpoint
    {
        public HostStateModule.HostState state;

        public StateQueryEndpoint(HostStateModule.HostState state)
        {
            this.state = state;
        }

        internal Task Invoke(HttpContext ctx) => ServeKeylessMcpDiscovery(state, ctx);
    }

    internal sealed class StatusRoute
    {
        /// <summary>
        /// Passed with the context to ServeGlamaVerification, which produces the whole response;
        /// StatusEndpoint is identical.
        /// </summary>
        public HostStateModule.HostState state;

        public StatusRoute(HostStateModule.HostState state)
        {
            this.state = state;
        }

        internal Task Invoke(HttpContext ctx) => ServeGlamaVerification(state, ctx);
    }

    internal sealed class StatusEndpoint
    {
        public HostStateModule.HostState state;

        public StatusEndpoint(HostStateModule.HostState state)
        {
            this.state = state;
        }

        internal Task Invoke(HttpContext ctx) => ServeGlamaVerification(state, ctx);
    }

    internal sealed class McpGuideRoute
    {
        public string defaultChannel;
        /// <summary>
        /// Curried F# function: applying it to the channel name yields a second function that takes
        /// the context. Invoke therefore makes two calls per request, channel first, then context.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<HttpContext, Task>> writeMcpGuide;

        public McpGuideRoute(string defaultChannel, FSharpFunc<string, FSharpFunc<HttpContext, Task>> writeMcpGuide)
        {
            this.defaultChannel = defaultChannel;
            this.writeMcpGuide = writeMcpGuide;
        }

        internal Task Invoke(HttpContext ctx) => writeMcpGuide.Invoke(defaultChannel).Invoke(ctx);
    }

    // ---- downloads ----

    internal sealed class DownloadDirectoryFilter : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Holds no state, so the single shared Instance below serves every caller.
        /// </summary>
        internal DownloadDirectoryFilter()
        {
        }

        /// <summary>
        /// Keeps a directory entry only if it contains at least one non-whitespace character; null,
        /// "" and "   " are all rejected.
        /// </summary>
        public override bool Invoke(string d) => !string.IsNullOrWhiteSpace(d);

        internal static readonly DownloadDirectoryFilter Instance = new DownloadDirectoryFilter();
    }

    internal sealed class CandidatePathFinder : FSharpFunc<string, FSharpOption<string>>
    {
        /// <summary>
        /// The requested name, joined unchanged to each folder passed to Invoke. It may contain
        /// ".." segments or be rooted, and the containment check in Invoke handles both.
        /// </summary>
        public string rawName;

        internal CandidatePathFinder(string rawName)
        {
            this.rawName = rawName;
        }

        /// <summary>
        /// Returns Some(full path) on a match, otherwise null, which F# reads as None.
        /// </summary>
        public override FSharpOption<string> Invoke(string d)
        {
            try {
                // GetFullPath resolves a relative folder against the current directory. It throws
                // for null or empty input, and the catch below turns such throws into None.
                string basePath = Path.GetFullPath(d);
                // Path.Combine returns rawName alone when it is rooted, and GetFullPath collapses
                // ".." segments, so the check below sees the real target. Example: folder
                // "/srv/dl" with name "../etc/x" gives "/srv/etc/x", which fails the prefix
                // "/srv/dl/".
                string candidate = Path.GetFullPath(Path.Combine(basePath, rawName));
                // The separator is appended, unless already present, so a sibling such as
                // /srv/dl2/a.zip does not pass as inside /srv/dl, and so the base folder itself
                // never matches. The comparison ignores case, so /SRV/DL/a.zip counts as inside
                // /srv/dl.
                string sep = Path.DirectorySeparatorChar.ToString();
                string prefix = basePath.EndsWith(sep, StringComparison.Ordinal) ? basePath : basePath + sep;
                bool insideBase = candidate.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
                // File.Exists is false for directories and for missing files, so only an existing
                // file is returned. Because && short-circuits, no path outside the folder is ever
                // probed on disk.
                return insideBase && File.Exists(candidate) ? FSharpOption<string>.Some(candidate) : null;
            } catch (Exception) {
                // Any exception while resolving or probing the path yields None instead of failing
                // the request.
                return null;
            }
        }
    }

    internal sealed class DownloadGuideRoute
    {
        /// <summary>
        /// Base passed to RedirectToDownloadGuide on every request; RepoDownloadRoute also passes
        /// its own copy to ServeDownloadByFileName.
        /// </summary>
        public string downloadGuideBase;

        public DownloadGuideRoute(string downloadGuideBase)
        {
            this.downloadGuideBase = downloadGuideBase;
        }

        internal Task Invoke(HttpContext ctx) => RedirectToDownloadGuide(downloadGuideBase, ctx);
    }

    internal sealed class RepoDownloadRoute
    {
        public string repoRoot;
        public string downloadGuideBase;
        /// <summary>
        /// Handed unchanged to ServeDownloadByFileName; this class does no extension check itself.
        /// An F# set is immutable, so sharing one instance across routes cannot alter it.
        /// </summary>
        public FSharpSet<string> allowedDownloadExtensions;

        public RepoDownloadRoute(string repoRoot, string downloadGuideBase, FSharpSet<string> allowedDownloadExtensions)
        {
            this.repoRoot = repoRoot;
            this.downloadGuideBase = downloadGuideBase;
            this.allowedDownloadExtensions = allowedDownloadExtensions;
        }

        internal Task Invoke(HttpContext ctx) => ServeDownloadByFileName(repoRoot, downloadGuideBase, allowedDownloadExtensions, ctx);
    }

    // ---- PLC / AASX page ----

    internal sealed class PlcAasxPageRoute
    {
        public string defaultChannel;
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string plcAasxHtml;
        public string plcAasxExpHtml;

        public PlcAasxPageRoute(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string plcAasxHtml, string plcAasxExpHtml)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.plcAasxHtml = plcAasxHtml;
            this.plcAasxExpHtml = plcAasxExpHtml;
        }

        /// <summary>
        /// Calls WriteChannelResponse directly, without CreateHandlerWrapper, unlike PlcAasxRoute
        /// and PlcAasxEndpoint, which build a handler and wrap it.
        /// </summary>
        internal Task Invoke(HttpContext ctx)
        {
            // string.Equals here is ordinal and case-sensitive: only "experimental" selects
            // plcAasxExpHtml. Any other value, including null or "Experimental", selects
            // plcAasxHtml.
            string html = string.Equals(defaultChannel, "experimental") ? plcAasxExpHtml : plcAasxHtml;
            // The configured channel, not a literal, goes to WriteChannelResponse, so the standard
            // page is written with whatever default channel was set.
            return WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", defaultChannel, html, ctx);
        }
    }

    internal sealed class PlcAasxExpPage : FSharpFunc<HttpContext, Task>
    {
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string plcAasxExpHtml;

        internal PlcAasxExpPage(HostStateModule.HostState state, string publicOrigin, string plcAasxExpHtml)
        {
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.plcAasxExpHtml = plcAasxExpHtml;
        }

        /// <summary>
        /// Always writes plcAasxExpHtml under the channel "experimental", whatever the host's
        /// default channel is.
        /// </summary>
        public override Task Invoke(HttpContext ctx)
            => WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", "experimental", plcAasxExpHtml, ctx);
    }

    internal sealed class PlcAasxExpRoute
    {
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string plcAasxExpHtml;

        public PlcAasxExpRoute(HostStateModule.HostState state, string publicOrigin, string plcAasxExpHtml)
        {
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.plcAasxExpHtml = plcAasxExpHtml;
        }

        /// <summary>
        /// Builds a new PlcAasxExpPage and wrapper on each request and runs the wrapper on the
        /// context. Whatever CreateHandlerWrapper adds therefore applies here, but not to
        /// PlcAasxPageRoute.
        /// </summary>
        internal Task Invoke(HttpContext ctx)
            => CreateHandlerWrapper(new PlcAasxExpPage(state, publicOrigin, plcAasxExpHtml)).Invoke(ctx);
    }

    internal sealed class PlcAasxPageHandler : FSharpFunc<HttpContext, Task>
    {
        public string defaultChannel;
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string plcAasxHtml;
        public string plcAasxExpHtml;

        internal PlcAasxPageHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string plcAasxHtml, string plcAasxExpHtml)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.plcAasxHtml = plcAasxHtml;
            this.plcAasxExpHtml = plcAasxExpHtml;
        }

        public override Task Invoke(HttpContext ctx)
        {
            // Same channel test as PlcAasxPageRoute.Invoke and PlcAasxPageResponder.Invoke. A
            // change to the rule must be made in all three places, or the routes will pick
            // different pages.
            string html = string.Equals(defaultChannel, "experimental") ? plcAasxExpHtml : plcAasxHtml;
            return WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", defaultChannel, html, ctx);
        }
    }

    internal sealed class PlcAasxRoute
    {
        public string defaultChannel;
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string plcAasxHtml;
        public string plcAasxExpHtml;

        public PlcAasxRoute(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string plcAasxHtml, string plcAasxExpHtml)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.plcAasxHtml = plcAasxHtml;
            this.plcAasxExpHtml = plcAasxExpHtml;
        }

        /// <summary>
        /// Wraps a fresh PlcAasxPageHandler through CreateHandlerWrapper on every request;
        /// PlcAasxEndpoint does the same with PlcAasxPageResponder, which behaves identically.
        /// </summary>
        internal Task Invoke(HttpContext ctx)
            => CreateHandlerWrapper(new PlcAasxPageHandler(defaultChannel, state, publicOrigin, plcAasxHtml, plcAasxExpHtml)).Invoke(ctx);
    }

    internal sealed class PlcAasxPageResponder : FSharpFunc<HttpContext, Task>
    {
        public string defaultChannel;
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string plcAasxHtml;
        public string plcAasxExpHtml;

        internal PlcAasxPageResponder(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string plcAasxHtml, string plcAasxExpHtml)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.plcAasxHtml = plcAasxHtml;
            this.plcAasxExpHtml = plcAasxExpHtml;
        }

        public override Task Invoke(HttpContext ctx)
        {
            string html = string.Equals(defaultChannel, "experimental") ? plcAasxExpHtml : plcAasxHtml;
            return WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", defaultChannel, html, ctx);
        }
    }

    internal sealed class PlcAasxEndpoint
    {
        public string defaultChannel;
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string plcAasxHtml;
        public string plcAasxExpHtml;

        public PlcAasxEndpoint(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string plcAasxHtml, string plcAasxExpHtml)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.plcAasxHtml = plcAasxHtml;
            this.plcAasxExpHtml = plcAasxExpHtml;
        }

        internal Task Invoke(HttpContext ctx)
            => CreateHandlerWrapper(new PlcAasxPageResponder(defaultChannel, state, publicOrigin, plcAasxHtml, plcAasxExpHtml)).Invoke(ctx);
    }

    // ---- tutorial page ----

    internal sealed class TutorialRoute
    {
        public string defaultChannel;
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string tutorialHtml;
        public string tutorialExpHtml;

        public TutorialRoute(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string tutorialHtml, string tutorialExpHtml)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.tutorialHtml = tutorialHtml;
            this.tutorialExpHtml = tutorialExpHtml;
        }

        /// <summary>
        /// Picks tutorialExpHtml only for the exact value "experimental" and writes directly,
        /// without CreateHandlerWrapper, unlike TutorialExpRoute and TutorialEndpoint.
        /// </summary>
        internal Task Invoke(HttpContext ctx)
        {
            string html = string.Equals(defaultChannel, "experimental") ? tutorialExpHtml : tutorialHtml;
            return WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", defaultChannel, html, ctx);
        }
    }

    internal sealed class TutorialExpPage : FSharpFunc<HttpContext, Task>
    {
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string tutorialExpHtml;

        internal TutorialExpPage(HostStateModule.HostState state, string publicOrigin, string tutorialExpHtml)
        {
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.tutorialExpHtml = tutorialExpHtml;
        }

        /// <summary>
        /// Fixed to the experimental HTML and channel "experimental", independent of any configured
        /// default channel.
        /// </summary>
        public override Task Invoke(HttpContext ctx)
            => WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", "experimental", tutorialExpHtml, ctx);
    }

    internal sealed class TutorialExpRoute
    {
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string tutorialExpHtml;

        public TutorialExpRoute(HostStateModule.HostState state, string publicOrigin, string tutorialExpHtml)
        {
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.tutorialExpHtml = tutorialExpHtml;
        }

        /// <summary>
        /// A new TutorialExpPage and wrapper are built per request, then the wrapper runs on the
        /// context.
        /// </summary>
        internal Task Invoke(HttpContext ctx)
            => CreateHandlerWrapper(new TutorialExpPage(state, publicOrigin, tutorialExpHtml)).Invoke(ctx);
    }

    internal sealed class TutorialPageHandler : FSharpFunc<HttpContext, Task>
    {
        public string defaultChannel;
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string tutorialHtml;
        public string tutorialExpHtml;

        internal TutorialPageHandler(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string tutorialHtml, string tutorialExpHtml)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.tutorialHtml = tutorialHtml;
            this.tutorialExpHtml = tutorialExpHtml;
        }

        public override Task Invoke(HttpContext ctx)
        {
            // Same test as TutorialRoute.Invoke; both must change together to keep the wrapped and
            // unwrapped tutorial routes consistent.
            string html = string.Equals(defaultChannel, "experimental") ? tutorialExpHtml : tutorialHtml;
            return WriteChannelResponse(state, publicOrigin, "text/html; charset=utf-8", defaultChannel, html, ctx);
        }
    }

    internal sealed class TutorialEndpoint
    {
        public string defaultChannel;
        public HostStateModule.HostState state;
        public string publicOrigin;
        public string tutorialHtml;
        public string tutorialExpHtml;

        public TutorialEndpoint(string defaultChannel, HostStateModule.HostState state, string publicOrigin, string tutorialHtml, string tutorialExpHtml)
        {
            this.defaultChannel = defaultChannel;
            this.state = state;
            this.publicOrigin = publicOrigin;
            this.tutorialHtml = tutorialHtml;
            this.tutorialExpHtml = tutorialExpHtml;
        }

        /// <summary>
        /// Wraps a fresh TutorialPageHandler through CreateHandlerWrapper on every request, so this
        /// route gets what the wrapper adds and TutorialRoute does not.
        /// </summary>
        internal Task Invoke(HttpContext ctx)
            => CreateHandlerWrapper(new TutorialPageHandler(defaultChannel, state, publicOrigin, tutorialHtml, tutorialExpHtml)).Invoke(ctx);
    }

    // ---- raw MCP and asset paths ----

    internal sealed class McpRawRoute
    {
        public string defaultChannel;
        /// <summary>
        /// Curried like McpGuideRoute.writeMcpGuide: the channel name is applied first, then the
        /// returned function is applied to the context.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<HttpContext, Task>> writeMcpRaw;

        public McpRawRoute(string defaultChannel, FSharpFunc<string, FSharpFunc<HttpContext, Task>> writeMcpRaw)
        {
            this.defaultChannel = defaultChannel;
            this.writeMcpRaw = writeMcpRaw;
        }

        internal Task Invoke(HttpContext ctx) => writeMcpRaw.Invoke(defaultChannel).Invoke(ctx);
    }

    /// <summary>
    /// Exposes the host state's resolver as an F# function object, so it can be passed wherever an
    /// FSharpFunc&lt;string, string&gt; is expected.
    /// </summary>
    internal sealed class AiStartDocSource : FSharpFunc<string, string>
    {
        /// <summary>
        /// Only resolveRepoAssetPath is read from this state, once per call to Invoke.
        /// </summary>
        public HostStateModule.HostState state;

        internal AiStartDocSource(HostStateModule.HostState state)
        {
            this.state = state;
        }

        /// <summary>
        /// Maps a repository-relative document path to the location resolved by the host state.
        /// Rvelteria is left entirely to state.
        /// </summary>
        public override string Invoke(string relPath) => state.resolveRepoAssetPath(relPath);
    }
}
