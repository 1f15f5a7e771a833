/*
 * Serves the files of a release bundle over HTTP: static assets get per-page cache and security
 * headers, and AASX and DS2 downloads are built on demand. ServeAssetRequest is the entry point,
 * and ServeLibraryAsset checks the path and query string before choosing a static or generated
 * response. Generated downloads go from ServeFactoryAasx or ServeModelBuild into
 * ServeDynamicBuild, which passes a cache key and builder to lln. HandleBuildFailure turns a
 * failed build result into a 429, 503 or 404 response and passes a successful one to
 * ServeDynamicCacheEntry. The cache gate, dictionary, order queue, in-flight map, semaphore and
 * byte total are not held in this file; the caller passes them through every call.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostLibrary
    {
        /// <summary>
        /// Writes a complete response in one step: status, content type and length, then the bytes.
        /// </summary>
        internal static Task WriteResponse(Microsoft.AspNetCore.Http.HttpContext ctx, int status, string mime, byte[] bytes)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = mime;
            // The length is set before the HEAD check, so a HEAD response reports the same
            // Content-Length a GET would carry, even though no body is sent.
            ctx.Response.ContentLength = (long)bytes.Length;
            if (HttpMethods.IsHead(ctx.Request.Method))
            {
                return Task.CompletedTask;
            }
            else
            {
                // Passing RequestAborted lets a client disconnect cancel the write instead of
                // finishing it.
                return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length, ctx.RequestAborted);
            }
        }

        /// <summary>
        /// Builds the 429 "busy" reply, a JSON object with status, code and message, marked
        /// no-store so the rejection is not cached.
        /// </summary>
        internal static Task WriteRejection(Microsoft.AspNetCore.Http.HttpContext ctx, int retryAfterSec, string code, string message)
        {
            ctx.Response.Headers["Cache-Control"] = "no-store";
            // Invariant culture keeps the seconds as plain ASCII digits whatever the server locale
            // is.
            ctx.Response.Headers["Retry-After"] = new StringValues((retryAfterSec).ToString(CultureInfo.InvariantCulture));
            var body = new JsonObject();
            body["status"] = JsonValue.Create("REJECTED");
            body["code"] = JsonValue.Create(code);
            body["message"] = JsonValue.Create(message);
            return WriteResponse(ctx, 429, "application/json; charset=utf-8", ((System.Text.Encoding)Utf8).GetBytes((body.ToJsonString(null))));
        }

        /// <summary>
        /// Picks a Cache-Control value in three tiers. A versioned URL never changes, so it may be
        /// cached for a year (31536000 s) as immutable. The three named HTML pages and any alias
        /// path must be checked again after 60 s. Everything else gets 5 minutes, plus 10 minutes
        /// of stale serving while revalidating.
        /// </summary>
        internal static string CacheControlFor(bool isVersioned, string path, Bundle release)
        {
            bool flag1;
            if (isVersioned)
            {
                return "public,max-age=31536000,immutable";
            }
            else
            {
                if (string.Equals(path, "index.html") || string.Equals(path, "line-workbench.html") || string.Equals(path, "v2-executor.html"))
                {
                    flag1 = true;
                }
                else
                {
                    // Alias pages are treated like the named HTML pages because each one carries
                    // its own per-page policy in release.aliases.
                    flag1 = release.aliases.ContainsKey(path);
                }
                if (flag1)
                {
                    return "public,max-age=60,must-revalidate";
                }
                else
                {
                    return "public,max-age=300,stale-while-revalidate=600";
                }
            }
        }

        /// <summary>
        /// Adds cache, CSP, framing, canonical-link and ETag headers for a static asset. The
        /// branches are tested in order, so a path matching an earlier one never reaches a later
        /// one. A path matching none of them gets only Cache-Control and ETag.
        /// </summary>
        internal static void ApplySecurityHeaders(Microsoft.AspNetCore.Http.HttpContext ctx, string path, Bundle release, bool embed, string etag)
        {
            // The Cache-Control value depends only on whether a "v" key is present in the query;
            // its value is checked elsewhere before this runs.
            ctx.Response.Headers["Cache-Control"] = CacheControlFor(ctx.Request.Query.ContainsKey("v"), path, release);
            if (string.Equals(path, "index.html"))
            {
                IHeaderDictionary headers = ctx.Response.Headers;
                string headerName = "Content-Security-Policy";
                StringValues policy;
                // In embed mode the release CSP is rewritten from frame-ancestors 'none' to *, so
                // other sites may frame the index page. The text must match exactly, or the policy
                // stays unchanged.
                if (embed)
                {
                    policy = release.prefix2.Replace("frame-ancestors 'none'", "frame-ancestors *");
                }
                else
                {
                    policy = release.prefix2;
                }
                headers[headerName] = policy;
                if (embed)
                {
                    // Removes any X-Frame-Options already on the response, since that header could
                    // still block framing after the CSP allows it.
                    var _ = ctx.Response.Headers.Remove("X-Frame-Options");
                }
                // The canonical link points at the public origin's library root rather than at
                // index.html itself.
                ctx.Response.Headers["Link"] = new StringValues($"<{resolvePublicOrigin()}/ui/library/>; rel=\"canonical\"");
            }
            else if (string.Equals(path, "line-workbench.html"))
            {
                ctx.Response.Headers["Content-Security-Policy"] = release.lineScriptPolicy;
                ctx.Response.Headers["Link"] = new StringValues($"<{resolvePublicOrigin()}/ui/library/line-workbench.html>; rel=\"canonical\"");
            }
            else if (release.aliases.ContainsKey(path))
            {
                ctx.Response.Headers["Content-Security-Policy"] = release.aliases[path];
                // Scene pages under line-examples/scenes/ are limited to same-origin framing and
                // get no canonical link; other alias pages get a canonical link to their own path
                // instead.
                if (path.StartsWith("line-examples/scenes/", StringComparison.Ordinal))
                {
                    ctx.Response.Headers["X-Frame-Options"] = "SAMEORIGIN";
                }
                else
                {
                    ctx.Response.Headers["Link"] = new StringValues($"<{resolvePublicOrigin()}/ui/library/{path}>; rel=\"canonical\"");
                }
            }
            else if (string.Equals(path, "v2-executor.html"))
            {
                // The executor page uses a fixed policy that allows scripts from the same origin
                // and from blob: URLs, and framing only by the same origin.
                ctx.Response.Headers["Content-Security-Policy"] = "default-src 'self'; script-src 'self' blob:; connect-src 'self'; object-src 'none'; base-uri 'none'; form-action 'none'; frame-ancestors 'self'";
            }
            ctx.Response.Headers["ETag"] = new StringValues(etag);
        }

        /// <summary>
        /// Sends a successfully built entry, and expects builtRes to hold a value rather than an
        /// error. The query must be empty or exactly one "v" equal to entry.Path; anything else is
        /// answered with 404.
        /// </summary>
        internal static Task ServeDynamicCacheEntry(Microsoft.AspNetCore.Http.HttpContext ctx, Bundle release, string path, string attachmentName, FSharpResult<DynamicCacheEntry, Tuple<int, string>> builtRes, Unit unitVar)
        {
            DynamicCacheEntry entry = builtRes.ResultValue;
            bool flag;
            if (ctx.Request.Query.Count != 0)
            {
                bool flag1;
                if (ctx.Request.Query.Count == 1)
                {
                    var versionValues = ctx.Request.Query["v"];
                    if (versionValues.Count == 1)
                    {
                        var version = ctx.Request.Query["v"];
                        // Example: a lone query "v=abc" passes only if entry.Path is "abc". A
                        // repeated "v=abc&v=abc" fails because versionValues.Count is then 2.
                        flag1 = string.Equals(version.ToString(), entry.Path);
                    }
                    else
                    {
                        flag1 = false;
                    }
                }
                else
                {
                    flag1 = false;
                }
                flag = !flag1;
            }
            else
            {
                flag = false;
            }
            if (flag)
            {
                return WriteResponse(ctx, 404, "text/plain; charset=utf-8", ((System.Text.Encoding)Utf8).GetBytes(("Library asset not found.")));
            }
            ctx.Response.Headers["Cache-Control"] = CacheControlFor(ctx.Request.Query.ContainsKey("v"), path, release);
            ctx.Response.Headers["Content-Disposition"] = new StringValues($"attachment; filename=\"{attachmentName}\"");
            // The ETag is entry.Path in double quotes, the same value a versioned URL must carry
            // in "v".
            string entityTag = $"\"{entry.Path}\"";
            ctx.Response.Headers["ETag"] = new StringValues(entityTag);
            var ifNoneMatch = ctx.Request.Headers["If-None-Match"];
            // If-None-Match is compared as a whole string, so only a single exact tag gives 304; a
            // list of tags or a weak tag falls through to a full 200.
            if (string.Equals(ifNoneMatch.ToString(), entityTag))
            {
                ctx.Response.StatusCode = 304;
                return Task.CompletedTask;
            }
            else
            {
                // The body is entry.Checksum written with entry.MimeValue as the content type.
                return WriteResponse(ctx, 200, entry.MimeValue, entry.Checksum);
            }
        }

        /// <summary>
        /// Maps a build result to a response: an error code of 429 gives a retry-later rejection,
        /// 503 gives a JSON 503, and any other code gives 404 or 503 depending on notFoundOnError.
        /// A success is handed to ServeDynamicCacheEntry.
        /// </summary>
        internal static Task HandleBuildFailure(Microsoft.AspNetCore.Http.HttpContext ctx, Bundle release, string path, string attachmentName, bool notFoundOnError, FSharpResult<DynamicCacheEntry, Tuple<int, string>> builtRes)
        {
            if (builtRes.IsError)
            {
                switch (builtRes.ErrorValue.Item1 - 429)
                {
                    case 0:
                        // Retry-After is fixed at 5 seconds, and the error's own string becomes
                        // the JSON "code".
                        return WriteRejection(ctx, 5, builtRes.ErrorValue.Item2, "Public 3D library AASX generator is busy; retry shortly.");
                }
                switch (builtRes.ErrorValue.Item1 - 503)
                {
                    case 0:
                        // Headers can no longer be changed once the response has started, so the
                        // task then completes without writing anything.
                        if (ctx.Response.HasStarted)
                        {
                            return Task.CompletedTask;
                        }
                        else
                        {
                            return WriteResponse(ctx, 503, "application/json; charset=utf-8", ((System.Text.Encoding)Utf8).GetBytes(("{\"status\":\"REJECTED\",\"code\":\"BUNDLE_HASH_MISMATCH\"}")));
                        }
                }
                // Only factory downloads pass notFoundOnError as true, so for them an unknown
                // error code shows up as a missing asset.
                if (notFoundOnError)
                {
                    return WriteResponse(ctx, 404, "text/plain; charset=utf-8", ((System.Text.Encoding)Utf8).GetBytes("Library asset not found."));
                }
                if (ctx.Response.HasStarted)
                {
                    return Task.CompletedTask;
                }
                else
                {
                    return WriteResponse(ctx, 503, "application/json; charset=utf-8", ((System.Text.Encoding)Utf8).GetBytes(("{\"status\":\"REJECTED\",\"code\":\"BUNDLE_HASH_MISMATCH\"}")));
                }
            }
            else
            {
                return ServeDynamicCacheEntry(ctx, release, path, attachmentName, builtRes, null);
            }
        }

        /// <summary>
        /// Asks lln for the entry under cacheKey, passing the shared cache structures, the
        /// request's abort token and the builder. The continuation runs whatever the outcome of
        /// that task. Unwrap flattens the Task&lt;Task&gt; so the caller waits for the response
        /// write itself, not just for the build.
        /// </summary>
        internal static Task ServeDynamicBuild(System.Object dynamicCacheGate, Dictionary<string,DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string,Lazy<Task<FSharpResult<DynamicCacheEntry,Tuple<int,string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, FSharpRef<long> dynamicCacheTotalBytes, Microsoft.AspNetCore.Http.HttpContext ctx, Bundle release, string path, string cacheKey, string attachmentName, bool notFoundOnError, FSharpFunc<Unit,FSharpResult<DynamicCacheEntry,Tuple<int,string>>> builder)
        {
            var task = lln(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, dynamicCacheTotalBytes, cacheKey, ctx.RequestAborted, builder);
            return (task.ContinueWith<Task>((new Func<Task<FSharpResult<DynamicCacheEntry,Tuple<int,string>>>,Task>(new BuildCompletionHandler(ctx, release, path, attachmentName, notFoundOnError).Invoke)), TaskScheduler.Default)).Unwrap();
        }

        internal static Task ServeFactoryAasx(System.Object dynamicCacheGate, Dictionary<string,DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string,Lazy<Task<FSharpResult<DynamicCacheEntry,Tuple<int,string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, FSharpRef<long> dynamicCacheTotalBytes, Microsoft.AspNetCore.Http.HttpContext ctx, Bundle release, string path, string factoryId)
        {
            // The cache key starts with the manifest hash, so entries from different releases
            // never share a key. For example, hash "abc" and factory "f1" give
            // "abc|factory-aasx|f1" and the download name "f1.aasx".
            string cacheKey = $"{release.manifestSha256}|factory-aasx|{factoryId}";
            FSharpFunc<Unit,FSharpResult<DynamicCacheEntry,Tuple<int,string>>> builder = new FactoryBuilder(release, factoryId);
            return ServeDynamicBuild(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, dynamicCacheTotalBytes, ctx, release, path, cacheKey, $"{factoryId}.aasx", true, builder);
        }

        internal static Task ServeModelBuild(System.Object dynamicCacheGate, Dictionary<string,DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string,Lazy<Task<FSharpResult<DynamicCacheEntry,Tuple<int,string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, FSharpRef<long> dynamicCacheTotalBytes, Microsoft.AspNetCore.Http.HttpContext ctx, Bundle release, string path, bool isAasx, string id, JsonObject catalogItem)
        {
            // Model builds add an output kind to the key, so the AASX and DS2 builds of one
            // catalog id are cached apart. For example, "abc|model-aasx|m7" and
            // "abc|model-v2-ds2|m7".
            string cacheKey = $"{release.manifestSha256}|{(isAasx ? "model-aasx" : "model-v2-ds2")}|{id}";
            FSharpFunc<Unit,FSharpResult<DynamicCacheEntry,Tuple<int,string>>> builder = new CatalogItemBuilder(release, isAasx, id, catalogItem);
            return ServeDynamicBuild(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, dynamicCacheTotalBytes, ctx, release, path, cacheKey, $"{id}{(isAasx ? ".aasx" : ".v2.ds2")}", false, builder);
        }

        /// <summary>
        /// Routes a library path: a listed static asset with an acceptable query is served by llt,
        /// and otherwise the path is tested against the factory and model download patterns, with
        /// 404 for anything left.
        /// </summary>
        internal static Task ServeLibraryAsset(System.Object dynamicCacheGate, Dictionary<string,DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string,Lazy<Task<FSharpResult<DynamicCacheEntry,Tuple<int,string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, Microsoft.AspNetCore.Http.HttpContext ctx, Bundle release, string path, FSharpRef<long> dynamicCacheTotalBytes, Unit unitVar)
        {
            // validViewQuery returns a pair: whether the query is a default embed view, and
            // whether embed headers should be used.
            var matchValue = validViewQuery(ctx, release);
            bool isDefaultEmbed = matchValue.Item1;
            bool embed = matchValue.Item2;
            var matchValue_1 = release.assetsByPath.TryFind(path);
            if (matchValue_1 != null)
            {
                bool flag;
                if (safePath(path))
                {
                    // With no query string a safe static asset is always served. Otherwise the
                    // query must fit one of the page-specific checks below or be a single "v"
                    // equal to the asset's sha256.
                    if (ctx.Request.Query.Count != 0)
                    {
                        bool flag1;
                        if (String.Equals(path, "index.html"))
                        {
                            flag1 = isDefaultEmbed;
                        }
                        else
                        {
                            flag1 = false;
                        }
                        if (!flag1)
                        {
                            bool flag2;
                            if (String.Equals(path, "line-workbench.html"))
                            {
                                flag2 = validLineQuery(ctx, release, matchValue_1.Value);
                            }
                            else
                            {
                                flag2 = false;
                            }
                            if (!flag2)
                            {
                                bool flag3;
                                if (release.aliases.ContainsKey(path))
                                {
                                    flag3 = validLineDocQuery(ctx);
                                }
                                else
                                {
                                    flag3 = false;
                                }
                                if (!flag3)
                                {
                                    bool flag4;
                                    if (ctx.Request.Query.Count == 1)
                                    {
                                        var versionValues = ctx.Request.Query["v"];
                                        if (versionValues.Count == 1)
                                        {
                                            var version = ctx.Request.Query["v"];
                                            // Example: an asset whose sha256 is "d41f" is served
                                            // for "?v=d41f" but not for "?v=d41f&x=1" or
                                            // "?v=other".
                                            flag4 = string.Equals(version.ToString(), matchValue_1.Value.sha256);
                                        }
                                        else
                                        {
                                            flag4 = false;
                                        }
                                    }
                                    else
                                    {
                                        flag4 = false;
                                    }
                                    flag = flag4;
                                }
                                else
                                {
                                    flag = true;
                                }
                            }
                            else
                            {
                                flag = true;
                            }
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        flag = true;
                    }
                }
                else
                {
                    flag = false;
                }
                // A static asset whose query is rejected is not answered with 404 here. It falls
                // through to the generated-download patterns, which usually end in 404.
                if (flag)
                {
                    var asset = matchValue_1.Value;
                    return llt(ctx, path, release, embed, asset);
                }
            }
            // The prefix "aasx/factory/" is 13 characters and ".aasx" is 5, and they cannot
            // overlap, so the substring length is never negative. For example,
            // "aasx/factory/f1.aasx" (20 chars) gives Substring(13, 2) = "f1".
            if (safePath(path) && (path.StartsWith("aasx/factory/", StringComparison.Ordinal) && path.EndsWith(".aasx", StringComparison.Ordinal)))
            {
                return ServeFactoryAasx(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, dynamicCacheTotalBytes, ctx, release, path, path.Substring(13, path.Length - 13 - 5));
            }
            else if (safePath(path) && ((path.StartsWith("aasx/models/", StringComparison.Ordinal) && path.EndsWith(".aasx", StringComparison.Ordinal)) || (path.StartsWith("dsl/models/", StringComparison.Ordinal) && path.EndsWith(".v2.ds2", StringComparison.Ordinal))))
            {
                bool isAasx = path.EndsWith(".aasx", StringComparison.Ordinal);
                // "aasx/models/" is 12 characters and "dsl/models/" is 11, and ".v2.ds2" is 7. For
                // example, "dsl/models/m7.v2.ds2" (20 chars) gives Substring(11, 2) = "m7". A path
                // such as "aasx/models/.aasx" gives an empty id, which then has to be found in
                // catalogById.
                string id = isAasx ? path.Substring(12, path.Length - 12 - 5) : path.Substring(11, path.Length - 11 - 7);
                var matchValue_2 = release.catalogById.TryFind(id);
                // Unlike factory ids, a model id must exist in the release catalog before any
                // build is started.
                if (matchValue_2 == null)
                {
                    return WriteResponse(ctx, 404, "text/plain; charset=utf-8", ((System.Text.Encoding)Utf8).GetBytes(("Library asset not found.")));
                }
                else
                {
                    return ServeModelBuild(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, dynamicCacheTotalBytes, ctx, release, path, isAasx, id, matchValue_2.Value);
                }
            }
            else
            {
                return WriteResponse(ctx, 404, "text/plain; charset=utf-8", ((System.Text.Encoding)Utf8).GetBytes(("Library asset not found.")));
            }
        }

        /// <summary>
        /// The "api/assets" path is handled by llu; every other path goes through library asset
        /// routing.
        /// </summary>
        internal static Task ServeAssetRequest(System.Object dynamicCacheGate, Dictionary<string,DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string,Lazy<Task<FSharpResult<DynamicCacheEntry,Tuple<int,string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, FSharpRef<long> dynamicCacheTotalBytes, Microsoft.AspNetCore.Http.HttpContext ctx, Bundle release, string path)
        {
            if (String.Equals(path, "api/assets"))
            {
                return llu(ctx, release);
            }
            return ServeLibraryAsset(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, ctx, release, path, dynamicCacheTotalBytes, null);
        }

        /// <summary>
        /// Walks an F# list and reports whether any element equals requested by ordinal string
        /// comparison. The loop stops at the empty list, whose TailOrNull is null, and returns
        /// false. The second parameter is carried through each step unchanged.
        /// </summary>
        internal static bool ListContains<T>(string requested, T e, FSharpList<string> xs1)
        {
            while (true)
            {
                if (xs1.TailOrNull != null)
                {
                    var matchValue = xs1;
                    var xss = matchValue.TailOrNull;
                    var x = matchValue.HeadOrDefault;
                    if (string.Equals(requested, x))
                    {
                        return true;
                    }
                    else
                    {
                        var name = requested;
                        var element = e;
                        xs1 = xss;
                        e = element;
                        requested = name;
                        continue;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
