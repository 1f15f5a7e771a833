using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostLibrary
{
    /// <summary>Dynamic builds kept in memory at most; the oldest entries are evicted first.</summary>
    internal const long DynamicCacheMaxBytes = 256L * 1024 * 1024;

    internal const int DynamicCacheMaxEntries = 256;

    /// <summary>
    /// Serves one library request once the bundle is loaded: a per-client rate limit over a fixed
    /// one-minute window (bulk downloads — AASX, GLB and DSL files — have their own, lower limit;
    /// loopback callers are exempt unless configured), then a cap on concurrent downloads, then
    /// the asset routes.
    /// </summary>
    internal static async Task lme(int rateLimitPerMin, int bulkRateLimitPerMin, int maxConcurrentDownloads, bool rateLimitLoopback, object rateGate,
        Dictionary<string, Tuple<double, int, int>> rateTable, object dynamicCacheGate, Dictionary<string, DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder,
        ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, HttpContext ctx,
        FSharpResult<Bundle, string> bundleResult, FSharpRef<int> activeDownloads, FSharpRef<long> dynamicCacheTotalBytes, Unit unitVar)
    {
        Bundle release = bundleResult.ResultValue;
        string path = (ctx.Request.RouteValues["asset"] as string ?? "").TrimStart('/');
        if (string.Equals(path, "")) path = "index.html";
        bool bulk = path.EndsWith(".aasx", StringComparison.Ordinal) || path.EndsWith(".glb", StringComparison.Ordinal) || path.EndsWith(".ds2", StringComparison.Ordinal);
        IPAddress remote = ctx.Connection.RemoteIpAddress;
        bool exempt = !rateLimitLoopback && remote != null && IPAddress.IsLoopback(remote.IsIPv4MappedToIPv6 ? remote.MapToIPv4() : remote);
        if (!exempt)
        {
            string client = remote == null ? "unknown" : (remote.IsIPv4MappedToIPv6 ? remote.MapToIPv4() : remote).ToString();
            double now = Stopwatch.GetTimestamp() / (double)Stopwatch.Frequency;
            int retryAfter = 0;
            lock (rateGate)
            {
                if (rateTable.Count > 100000)
                {
                    foreach (string stale in rateTable.Where(kv => now - kv.Value.Item1 >= 60.0).Select(kv => kv.Key).ToList()) rateTable.Remove(stale);
                }
                Tuple<double, int, int> window = rateTable.TryGetValue(client, out Tuple<double, int, int> w) && now - w.Item1 < 60.0 ? w : Tuple.Create(now, 0, 0);
                int count = window.Item2 + 1;
                int bulkCount = window.Item3 + (bulk ? 1 : 0);
                if (count > rateLimitPerMin || bulkCount > bulkRateLimitPerMin)
                    retryAfter = Math.Max(1, (int)Math.Ceiling(60.0 - (now - window.Item1)));
                else
                    rateTable[client] = Tuple.Create(window.Item1, count, bulkCount);
            }
            if (retryAfter > 0)
            {
                await WriteRejection(ctx, retryAfter, "LIBRARY_RATE_LIMITED", "Too many library requests; retry after the indicated delay.");
                return;
            }
        }
        bool admitted;
        lock (rateGate)
        {
            admitted = activeDownloads.contents < maxConcurrentDownloads;
            if (admitted) activeDownloads.contents = activeDownloads.contents + 1;
        }
        if (!admitted)
        {
            await WriteRejection(ctx, 2, "LIBRARY_BUSY", "Too many concurrent library downloads; retry shortly.");
            return;
        }
        try
        {
            await ServeAssetRequest(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, dynamicCacheTotalBytes, ctx, release, path);
        }
        finally
        {
            lock (rateGate)
            {
                activeDownloads.contents = activeDownloads.contents - 1;
            }
        }
    }

    /// <summary>One pinned static asset: 304 for a matching ETag, else the verified bytes with the path's security headers.</summary>
    internal static async Task llt(HttpContext ctx, string path, Bundle release, bool embed, Asset asset)
    {
        string etag = "\"" + asset.sha256 + "\"";
        ApplySecurityHeaders(ctx, path, release, embed, etag);
        string ifNoneMatch = ctx.Request.Headers["If-None-Match"].ToString();
        if (!string.Equals(ifNoneMatch, "") && ifNoneMatch.Split(',').Any(t => string.Equals(t.Trim(), etag, StringComparison.Ordinal)))
        {
            ctx.Response.StatusCode = 304;
            return;
        }
        FSharpChoice<byte[], FileStream> payload;
        try
        {
            payload = asset.OpenVerifiedPayload();
        }
        catch (Exception e) when (e is IOException || e is InvalidOperationException || e is UnauthorizedAccessException)
        {
            await WriteResponse(ctx, 503, "text/plain; charset=utf-8", Utf8.GetBytes("Library asset is being updated; retry shortly."));
            return;
        }
        if (payload is FSharpChoice<byte[], FileStream>.Choice1Of2 cached)
        {
            await WriteResponse(ctx, 200, asset.contentType2, cached.Item);
            return;
        }
        using FileStream stream = ((FSharpChoice<byte[], FileStream>.Choice2Of2)payload).Item;
        ctx.Response.StatusCode = 200;
        ctx.Response.ContentType = asset.contentType2;
        ctx.Response.ContentLength = asset.length;
        if (!HttpMethods.IsHead(ctx.Request.Method))
            await stream.CopyToAsync(ctx.Response.Body, 65536, ctx.RequestAborted);
    }

    /// <summary>GET api/assets: every pinned file with its size and digest.</summary>
    internal static Task llu(HttpContext ctx, Bundle release)
    {
        var assets = new JsonArray();
        foreach (KeyValuePair<string, Asset> kv in release.assetsByPath) assets.Add(buildAssetDescriptor(kv.Value));
        var body = new JsonObject
        {
            ["status"] = "OK",
            ["manifestSha256"] = release.manifestSha256,
            ["count"] = assets.Count,
            ["assets"] = assets
        };
        return WriteResponse(ctx, 200, "application/json; charset=utf-8", Utf8.GetBytes(body.ToJsonString()));
    }

    /// <summary>Caches a finished dynamic build, evicting the oldest entries beyond the entry and byte budgets.</summary>
    internal static void StoreDynamicCacheEntry(object dynamicCacheGate, Dictionary<string, DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, FSharpRef<long> dynamicCacheTotalBytes, string cacheKey, DynamicCacheEntry entry)
    {
        lock (dynamicCacheGate)
        {
            if (dynamicCache.TryGetValue(cacheKey, out DynamicCacheEntry previous))
            {
                dynamicCacheTotalBytes.contents -= previous.Bytes.Length;
            }
            else
            {
                dynamicCacheOrder.Enqueue(cacheKey);
            }
            dynamicCache[cacheKey] = entry;
            dynamicCacheTotalBytes.contents += entry.Bytes.Length;
            while ((dynamicCache.Count > DynamicCacheMaxEntries || dynamicCacheTotalBytes.contents > DynamicCacheMaxBytes) && dynamicCacheOrder.Count > 0)
            {
                string oldest = dynamicCacheOrder.Dequeue();
                if (string.Equals(oldest, cacheKey) && dynamicCache.Count == 1) break;
                if (dynamicCache.Remove(oldest, out DynamicCacheEntry evicted))
                    dynamicCacheTotalBytes.contents -= evicted.Bytes.Length;
            }
        }
    }

    /// <summary>The READY summary of a loaded bundle: model counts, categories, manifest digest and health.</summary>
    internal static JsonObject buildReadyLibrarySummary(JsonObject b, FSharpResult<Bundle, string> bundleResult, Unit unitVar)
    {
        Bundle release = bundleResult.ResultValue;
        b["status"] = "READY";
        b["models"] = release.count;
        if (release.ds2Count != null) b["ds2Models"] = release.ds2Count.Value;
        b["manifestSha256"] = release.manifestSha256;
        var categories = new JsonArray();
        foreach (Tuple<string, int> c in release.categoryCounts)
            categories.Add(new JsonObject { ["category"] = c.Item1, ["count"] = c.Item2 });
        b["categories"] = categories;
        b["health"] = release.health;
        return b;
    }

    internal sealed partial class AssetMatchFilter
    {
        /// <summary>An asset matches when its category passes the filter and every search word occurs in its id, name, category or description.</summary>
        public override bool Invoke(JsonNode asset)
        {
            FSharpFunc<string, string> text = textOrEmpty.Invoke(asset);
            if (!MatchesCategory(wantedCategory, text.Invoke("category"))) return false;
            string hay = NormalizeSearchText(string.Join(" ", new[] { text.Invoke("id"), text.Invoke("name"), text.Invoke("category"), text.Invoke("description") }));
            return words.All(w => hay.Contains(w, StringComparison.Ordinal));
        }
    }
}
