/*
 * Serves a read-only file library over HTTP under two route prefixes, backed by a lazily built
 * bundle of pinned files. Each Asset records a file's root, relative path, length, lowercase hex
 * SHA-256 and last-write time. It hands out content either from cached bytes while a cheap stat
 * check holds, or from a hashed stream that throws if the pin no longer matches. mapRoutes creates
 * the lazy bundle and one set of rate, download and dynamic-cache state, and every handler it
 * registers shares that state. RouteLibraryRequest redirects a path without a trailing slash;
 * HandleLibraryRequest answers preflights, reports a failed bundle as 503 and otherwise hands off
 * to lme.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostLibrary
{
	[Serializable]
	[CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
	internal sealed class Asset : IEquatable<Asset>, IStructuralEquatable, IComparable<Asset>, IComparable, IStructuralComparable
	{
		/// <summary>
		/// Together with relativePath, locates the file through checkedPath on every stat or open,
		/// so the file is resolved again each time rather than held open.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string rootPath;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string relativePath;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal long length;

		/// <summary>
		/// Lowercase hex digest, compared ordinally against Convert.ToHexString output lowered with
		/// ToLowerInvariant in OpenVerified.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string sha256;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string contentType2;

		/// <summary>
		/// UTC last-write ticks recorded with the pin; IsStatUnchanged trusts the pin only while
		/// the file still reports exactly this value.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal long cachedMtimeTicks;

		/// <summary>
		/// None when no in-memory copy is kept; OpenVerifiedPayload then streams from disk even
		/// when the stat check passes.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpOption<byte[]> cachedBytes;

		[DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Asset))]
		internal Asset(string root, string relative, long length, string sha256, string contentType, long cachedMtimeTicks, FSharpOption<byte[]> cachedBytes)
		{
			rootPath = root;
			relativePath = relative;
			this.length = length;
			this.sha256 = sha256;
			contentType2 = contentType;
			this.cachedMtimeTicks = cachedMtimeTicks;
			this.cachedBytes = cachedBytes;
		}

		[CompilationMapping(SourceConstructFlags.Field, 0)]
		internal string Root => rootPath;

		[CompilationMapping(SourceConstructFlags.Field, 1)]
		internal string Relative => relativePath;

		[CompilationMapping(SourceConstructFlags.Field, 2)]
		internal long Length => length;

		[CompilationMapping(SourceConstructFlags.Field, 3)]
		internal string Sha256 => sha256;

		[CompilationMapping(SourceConstructFlags.Field, 4)]
		internal string ContentType => contentType2;

		[CompilationMapping(SourceConstructFlags.Field, 5)]
		internal long CachedMtimeTicks => cachedMtimeTicks;

		[CompilationMapping(SourceConstructFlags.Field, 6)]
		internal FSharpOption<byte[]> CachedBytes => cachedBytes;

		public override string ToString()
		{
			// Uses F# %+A structured formatting, so the output lists every field, including the
			// cached byte array when present.
			return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Asset, string>>(new PrintfFormat<FSharpFunc<Asset, string>, Unit, string, string, Asset>("%+A")).Invoke(this);
		}

		public int CompareTo(Asset obj)
		{
			// A null argument sorts before any asset, giving 1 rather than throwing.
			if (obj is null)
			{
				return 1;
			}
			// Ordering is ordinal by root, then by relative path; only assets that tie on both
			// reach CompareAssets for the remaining fields.
			int c = string.CompareOrdinal(rootPath, obj.rootPath);
			if (c != 0)
			{
				return c;
			}
			c = string.CompareOrdinal(relativePath, obj.relativePath);
			if (c != 0)
			{
				return c;
			}
			return CompareAssets(this, obj, null);
		}

		public int CompareTo(object obj)
		{
			return CompareTo((Asset)obj);
		}

		public int CompareTo(object obj, IComparer comp)
		{
			// The cast throws InvalidCastException for a non-Asset argument, but a null argument
			// still reaches the null check and returns 1.
			Asset asset = (Asset)obj;
			if (asset is null)
			{
				return 1;
			}
			int c = string.CompareOrdinal(rootPath, asset.rootPath);
			if (c != 0)
			{
				return c;
			}
			c = string.CompareOrdinal(relativePath, asset.relativePath);
			if (c != 0)
			{
				return c;
			}
			return CompareAssetsWithComparer(comp, this, asset, null);
		}

		public int GetHashCode(IEqualityComparer comp)
		{
			return HashAsset(comp, this, null);
		}

		public sealed override int GetHashCode()
		{
			return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
		}

		internal bool Equals(Asset obj, IEqualityComparer comp)
		{
			// Compares all seven fields; the optional byte arrays go through the supplied
			// comparer, so two distinct arrays can still compare equal when their contents match
			// under it.
			return obj is not null
				&& string.Equals(rootPath, obj.rootPath)
				&& string.Equals(relativePath, obj.relativePath)
				&& length == obj.length
				&& string.Equals(sha256, obj.sha256)
				&& string.Equals(contentType2, obj.contentType2)
				&& cachedMtimeTicks == obj.cachedMtimeTicks
				&& LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, cachedBytes, obj.cachedBytes);
		}

		public bool Equals(object obj, IEqualityComparer comp)
		{
			if (obj is Asset asset)
			{
				return Equals(asset, comp);
			}
			return false;
		}

		internal bool IsStatUnchanged()
		{
			// A file modified within the last two seconds is treated as changed even when length
			// and mtime match, so a recent write that kept the same timestamp and length is still
			// rehashed.
			string path = checkedPath(rootPath, relativePath);
			FileInfo fileInfo = new FileInfo(path);
			if (fileInfo.Exists && fileInfo.Length == length)
			{
				DateTime lastWriteTimeUtc = fileInfo.LastWriteTimeUtc;
				if (lastWriteTimeUtc.Ticks == cachedMtimeTicks)
				{
					DateTime utcNow = DateTime.UtcNow;
					// 20,000,000 ticks of 100 ns is two seconds. Example: mtime at tick T and now
					// at T + 15,000,000 gives false, so the caller falls back to a full hash.
					return utcNow.Ticks - cachedMtimeTicks >= 20000000;
				}
			}
			return false;
		}

		internal FileStream OpenVerified()
		{
			string path = checkedPath(rootPath, relativePath);
			// Opened with a 64 KiB buffer and sequential-scan hint, because the whole file is read
			// once by the hash.
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, FileOptions.SequentialScan);
			try
			{
				// The length is checked first, so a size change fails without hashing; otherwise
				// the whole stream is hashed and compared with the pinned digest.
				if (fileStream.Length != length || !string.Equals(Convert.ToHexString(SHA256.HashData(fileStream)).ToLowerInvariant(), sha256))
				{
					throw new InvalidOperationException("Library asset pin changed.");
				}
				// Hashing leaves the position at the end, so the stream is rewound before the
				// caller reads it.
				fileStream.Position = 0L;
				return fileStream;
			}
			catch
			{
				// On a mismatch or any read failure the handle is released before rethrowing, so
				// only a verified stream ever leaves this method.
				fileStream.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns either the cached array or an open stream that the caller must dispose; both
		/// branches are taken only after either the stat check or a full hash has passed.
		/// </summary>
		internal FSharpChoice<byte[], FileStream> OpenVerifiedPayload()
		{
			Asset asset = this;
			if (asset.IsStatUnchanged())
			{
				FSharpOption<byte[]> fSharpOption = cachedBytes;
				if (fSharpOption is not null)
				{
					// The cached array is returned itself, not a copy, so every caller shares the
					// same buffer.
					return FSharpChoice<byte[], FileStream>.NewChoice1Of2(fSharpOption.Value);
				}
				string path = checkedPath(rootPath, relativePath);
				FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 65536, FileOptions.SequentialScan);
				// The stat check passed, yet the opened file's size differs, so it changed in
				// between; the stream is dropped and OpenVerified rechecks the length and throws.
				if (fileStream.Length != length)
				{
					fileStream.Dispose();
					return FSharpChoice<byte[], FileStream>.NewChoice2Of2(asset.OpenVerified());
				}
				// Stat unchanged with no cache: the stream is returned unhashed and positioned at
				// the start.
				return FSharpChoice<byte[], FileStream>.NewChoice2Of2(fileStream);
			}
			return FSharpChoice<byte[], FileStream>.NewChoice2Of2(asset.OpenVerified());
		}

		/// <summary>
		/// The pinned content: the cached bytes while the stat check holds, else the file read
		/// through OpenVerifiedPayload, which throws when the pin no longer holds.
		/// </summary>
		internal byte[] Bytes
		{
			get
			{
				FSharpChoice<byte[], FileStream> payload = OpenVerifiedPayload();
				if (payload is FSharpChoice<byte[], FileStream>.Choice1Of2 cached)
				{
					// Cache hit: no disk read happens at all.
					return cached.Item;
				}
				using FileStream stream = ((FSharpChoice<byte[], FileStream>.Choice2Of2)payload).Item;
				using MemoryStream buffer = new MemoryStream();
				// A stream payload is copied fully into memory and disposed when the getter
				// returns.
				stream.CopyTo(buffer);
				return buffer.ToArray();
			}
		}

		/// <summary>
		/// Throws when the file no longer matches its pinned length and hash; a file whose stat
		/// check holds is not rehashed.
		/// </summary>
		internal void VerifyUnchanged()
		{
			if (!IsStatUnchanged())
			{
				// Opening runs the full length and hash check; the stream is disposed at once
				// because only the exception matters.
				OpenVerified().Dispose();
			}
		}

		public bool Equals(Asset obj)
		{
			// Same field-by-field rule as the comparer overload, but the byte arrays use F# ER
			// equality, which compares array contents element by element.
			return obj is not null
				&& string.Equals(rootPath, obj.rootPath)
				&& string.Equals(relativePath, obj.relativePath)
				&& length == obj.length
				&& string.Equals(sha256, obj.sha256)
				&& string.Equals(contentType2, obj.contentType2)
				&& cachedMtimeTicks == obj.cachedMtimeTicks
				&& LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(cachedBytes, obj.cachedBytes);
		}

		public sealed override bool Equals(object obj)
		{
			if (obj is Asset asset)
			{
				return Equals(asset);
			}
			return false;
		}
	}

	[Serializable]
	[CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
	internal sealed partial class Bundle : IEquatable<Bundle>, IStructuralEquatable
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpMap<string, Asset> assetsByPath;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpSet<string> assetPathSet;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal int count;

		/// <summary>
		/// Optional count kept beside count; None means no value was supplied for it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpOption<int> ds2Count;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string manifestSha256;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal JsonObject manifest2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal JsonArray catalogItems;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpMap<string, JsonObject> catalogById;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpMap<string, Asset> assetsByRelativePath;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpMap<string, JsonObject> indexByPath;

		/// <summary>
		/// Ordered list of (category, count) pairs, kept as a list rather than a map so its order
		/// is preserved.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpList<Tuple<string, int>> categoryCounts;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string health;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string prefix2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal string lineScriptPolicy;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpMap<string, string> aliases;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpSet<string> allowedExtensions;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpSet<string> excludedPaths;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpSet<string> ignoredPaths;

		/// <summary>
		/// None when the bundle carries no fallback manifest object.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FSharpOption<JsonObject> fallbackManifest;
	}

	[Serializable]
	internal sealed class PathSegmentFilter : FSharpFunc<string, bool>
	{
		/// <summary>
		/// Shared stateless instance; the filter holds no fields, so one object serves every
		/// caller.
		/// </summary>
		internal static readonly PathSegmentFilter Instance = new PathSegmentFilter();

		[DebuggerNonUserCode]
		internal PathSegmentFilter()
		{
		}

		/// <summary>
		/// Accepts a path segment only if it is non-empty, not "." or "..", and does not start with
		/// a dot. Example: "docs" passes, while ".env", ".." and "" are all rejected.
		/// </summary>
		public override bool Invoke(string part)
		{
			if (!string.Equals(part, "") && !string.Equals(part, ".") && !string.Equals(part, ".."))
			{
				return !part.StartsWith('.');
			}
			return false;
		}
	}

	internal static Task HandleLibraryRequest(Lazy<FSharpResult<Bundle, string>> bundle, int rateLimitPerMin, int bulkRateLimitPerMin, int maxConcurrentDownloads, bool rateLimitLoopback, object rateGate, Dictionary<string, Tuple<double, int, int>> rateTable, object dynamicCacheGate, Dictionary<string, DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, FSharpRef<int> activeDownloads, FSharpRef<long> dynamicCacheTotalBytes, HttpContext ctx)
	{
		JsonNodeOptions? jsonNodeOptions = default(JsonNodeOptions?);
		// These headers are set before any branch, so preflights, 503 errors and content responses
		// all carry no-store, nosniff and the CORS headers.
		ctx.Response.Headers["Cache-Control"] = "no-store";
		ctx.Response.Headers["X-Content-Type-Options"] = "nosniff";
		ctx.Response.Headers["Access-Control-Allow-Origin"] = "*";
		ctx.Response.Headers["Access-Control-Allow-Methods"] = "GET, HEAD, OPTIONS";
		ctx.Response.Headers["Access-Control-Allow-Headers"] = "Accept, Content-Type, If-None-Match, Range";
		ctx.Response.Headers["Access-Control-Expose-Headers"] = "Content-Length, Content-Type, ETag, Retry-After";
		if (HttpMethods.IsOptions(ctx.Request.Method))
		{
			StringValues stringValues = ctx.Request.Headers["Access-Control-Request-Method"];
			string text = stringValues.ToString();
			HttpResponse response = ctx.Response;
			int statusCode;
			// A preflight without a requested method gets 204; one asking for GET or HEAD gets
			// 204; any other method, for example PUT, gets 405.
			if (!string.Equals(text, ""))
			{
				FSharpList<string> source = FSharpList<string>.Cons("GET", FSharpList<string>.Cons("HEAD", FSharpList<string>.Empty));
				statusCode = ((!ListContains(text, text, source)) ? 405 : 204);
			}
			else
			{
				statusCode = 204;
			}
			response.StatusCode = statusCode;
			// A preflight response has no body, so the length is pinned to zero.
			ctx.Response.ContentLength = 0L;
			return Task.CompletedTask;
		}
		// Reading Value forces the lazy bundle build when nothing has forced it yet. Preflights
		// return above, so they never wait on a bundle load.
		FSharpResult<Bundle, string> fSharpResult = bundle.Value;
		if (!fSharpResult.IsOk)
		{
			string errorValue = fSharpResult.ErrorValue;
			JsonObject jsonObject = new JsonObject(jsonNodeOptions)
			{
				["status"] = JsonValue.Create("UNAVAILABLE", jsonNodeOptions),
				["code"] = JsonValue.Create("LIBRARY_PACKAGE_NOT_INSTALLED", jsonNodeOptions),
				["message"] = JsonValue.Create(errorValue, jsonNodeOptions)
			};
			// A failed load becomes a 503 JSON body whose message carries the load error text; the
			// failure is cached in the Lazy, so every later request gets the same answer.
			return WriteResponse(ctx, 503, "application/json; charset=utf-8", Utf8.GetBytes(jsonObject.ToJsonString()));
		}
		return lme(rateLimitPerMin, bulkRateLimitPerMin, maxConcurrentDownloads, rateLimitLoopback, rateGate, rateTable, dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, ctx, fSharpResult, activeDownloads, dynamicCacheTotalBytes, null);
	}

	internal static Task RouteLibraryRequest(Lazy<FSharpResult<Bundle, string>> bundle, int rateLimitPerMin, int bulkRateLimitPerMin, int maxConcurrentDownloads, bool rateLimitLoopback, object rateGate, Dictionary<string, Tuple<double, int, int>> rateTable, object dynamicCacheGate, Dictionary<string, DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, string prefix, FSharpRef<int> activeDownloads, FSharpRef<long> dynamicCacheTotalBytes, HttpContext ctx)
	{
		PathString path = ctx.Request.Path;
		// Any non-OPTIONS request whose path lacks a trailing slash is redirected. OPTIONS is let
		// through so that preflights are answered directly.
		if (!path.Value.EndsWith("/", StringComparison.Ordinal) && !HttpMethods.IsOptions(ctx.Request.Method))
		{
			// 308 keeps the request method on the redirect, so a HEAD stays a HEAD.
			ctx.Response.StatusCode = 308;
			ctx.Response.Headers["Cache-Control"] = "no-store";
			ctx.Response.Headers["Access-Control-Allow-Origin"] = "*";
			IHeaderDictionary headers = ctx.Response.Headers;
			QueryString queryString = ctx.Request.QueryString;
			// The target is built from the prefix, not the request path, with the query kept.
			// Example: prefix "/library" and query "?q=x" give Location "/library/?q=x".
			headers["Location"] = new StringValues(prefix + "/" + queryString.Value);
			return Task.CompletedTask;
		}
		return HandleLibraryRequest(bundle, rateLimitPerMin, bulkRateLimitPerMin, maxConcurrentDownloads, rateLimitLoopback, rateGate, rateTable, dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, activeDownloads, dynamicCacheTotalBytes, ctx);
	}

	public static void mapRoutes(WebApplication app)
	{
		string text = resolveRoot();
		// The bundle is built lazily from the resolved root; the same Lazy instance is shared by
		// both route prefixes.
		Lazy<FSharpResult<Bundle, string>> build = getOrCreateBundleLazy(text);
		// BackgroundLoader receives the lazy bundle once the host reports it has started, after
		// routes are mapped.
		app.Lifetime.ApplicationStarted.Register(new BackgroundLoader(build).Invoke);
		// The limits are read once at mapping time through configuredPositiveInt, each with its
		// own two numeric arguments; changing them later needs a restart.
		int num = configuredPositiveInt("MELRONOR_LIBRARY_RATE_LIMIT_PER_MIN", 1200, 1000000);
		int num2 = configuredPositiveInt("MELRONOR_LIBRARY_BULK_RATE_LIMIT_PER_MIN", 60, 100000);
		int num3 = configuredPositiveInt("MELRONOR_LIBRARY_MAX_CONCURRENT_DOWNLOADS", 64, 2048);
		int num4 = configuredPositiveInt("MELRONOR_LIBRARY_MAX_CONCURRENT_AASX", 4, 32);
		bool isLoopback = configuredBool("MELRONOR_LIBRARY_RATE_LIMIT_LOOPBACK", false);
		object rateGate = new object();
		// Keyed ordinally and guarded by rateGate; each entry holds a double and two ints whose
		// use lies in the request path.
		Dictionary<string, Tuple<double, int, int>> rateTable = new Dictionary<string, Tuple<double, int, int>>(StringComparer.Ordinal);
		// FSharpRef cells let every handler instance read and update one shared counter instead of
		// its own copy.
		FSharpRef<int> activeDownloads = new FSharpRef<int>(0);
		object dynamicCacheGate = new object();
		// dynamicCache, dynamicCacheOrder and dynamicCacheTotalBytes belong together under
		// dynamicCacheGate.
		Dictionary<string, DynamicCacheEntry> dynamicCache = new Dictionary<string, DynamicCacheEntry>(StringComparer.Ordinal);
		Queue<string> dynamicCacheOrder = new Queue<string>();
		FSharpRef<long> dynamicCacheTotalBytes = new FSharpRef<long>(0L);
		// Holds one Lazy task per key, so concurrent requests for the same key can share a single
		// build.
		ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight = new ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>>(StringComparer.Ordinal);
		// Initial and maximum counts are both the configured AASX limit, so at most that many
		// holders of the semaphore run at once.
		SemaphoreSlim dynamicBuildSem = new SemaphoreSlim(num4, num4);
		foreach (string item in ListModule.OfArray(new string[2]
		{
			"/ui/library",
			"/library"
		}))
		{
			// The bare prefix gets HostRequestHandler, which is the only handler given the prefix
			// string; the shared state passed here is the same objects for both prefixes.
			app.MapMethods(item, new string[3] { "GET", "HEAD", "OPTIONS" }, new Func<HttpContext, Task>(new HostRequestHandler(build, num, num2, num3, isLoopback, rateGate, rateTable, activeDownloads, dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicCacheTotalBytes, dynamicInFlight, dynamicBuildSem, item).Invoke));
			// The catch-all {**asset} route captures the rest of the path under the prefix and
			// uses PlainRequestHandler with the same shared state but no prefix.
			app.MapMethods(item + "/{**asset}", new string[3] { "GET", "HEAD", "OPTIONS" }, new Func<HttpContext, Task>(new PlainRequestHandler(build, num, num2, num3, isLoopback, rateGate, rateTable, activeDownloads, dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicCacheTotalBytes, dynamicInFlight, dynamicBuildSem).Invoke));
		}
	}
}
