/*
 * Holds the small function-object classes that HostLibrary uses for lazy bundle loading, the
 * dynamic build cache and string and JSON helpers. BackgroundLoader starts a long-running task,
 * and that task forces the shared lazy bundle and prints a READY or UNAVAILABLE line to stderr.
 * The dynamic-cache classes all hold the same references to one gate, dictionary, order queue,
 * byte total, in-flight map and semaphore. DynamicInFlightFactory wraps a build in a once-only
 * Lazy task, and DynamicCacheBuilder runs the builder and stores a successful entry.
 * BuildCompletionHandler turns the finished build task into the HTTP response.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Core;

namespace Melronor.Host {
  public static partial class HostLibrary {
    internal sealed partial class LazyBundleHolder {
      /// <summary>
      /// Reading bundle.Value runs the lazy load if it has not run yet and blocks until it
      /// finishes, so the stopwatch mostly measures that load; if another caller already forced it,
      /// the elapsed time is close to zero. For example, a bundle with 42 asset paths loaded in
      /// 3.14 seconds prints "READY: 42 models verified in 3.1s."
      /// </summary>
      internal void Invoke() {
        Stopwatch stopWatch = Stopwatch.StartNew();
        FSharpResult<Bundle, string> fSharpResult = bundle.Value;
        Bundle resultValue;
        FSharpFunc<int, FSharpFunc<double, Unit>> continuation;
        if (fSharpResult.IsOk) {
          resultValue = fSharpResult.ResultValue;
          PrintfFormat<FSharpFunc<int, FSharpFunc<double, Unit>>, TextWriter, Unit, Unit, Tuple<int, double>> format = new PrintfFormat<FSharpFunc<int, FSharpFunc<double, Unit>>, TextWriter, Unit, Unit, Tuple<int, double>>("[MELRONOR-LIBRARY] READY: %d models verified in %.1fs.");
          continuation = PrintfModule.PrintFormatLineToTextWriter(Console.Error, format);
          HostLibrary.CurriedDoubleAction report = new HostLibrary.CurriedDoubleAction(continuation);
          // The reported model count is the number of entries in assetPathSet, not a count of
          // files checked here.
          int modelCount = resultValue.assetPathSet.Count;
          TimeSpan elapsed = stopWatch.Elapsed;
          FSharpFunc<int, double>.InvokeFast(report, modelCount, elapsed.TotalSeconds);
        }
        else {
          // On the error branch the error string from the result is not printed, only the fixed
          // UNAVAILABLE line.
          PrintfFormat<Unit, TextWriter, Unit, Unit, Unit> format = new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("[MELRONOR-LIBRARY] UNAVAILABLE: no complete verified library package.");
          PrintfModule.PrintFormatLineToTextWriter(Console.Error, format);
        }
      }
    }

    /// <summary>
    /// Holds the same Lazy instance as the rest of the host, so once the background task has
    /// computed the result, every later reader gets that stored result without loading again.
    /// </summary>
    internal sealed class BackgroundLoader {
      public Lazy<FSharpResult<Bundle, string>> bundle;

      public BackgroundLoader(Lazy<FSharpResult<Bundle, string>> bundle) { this.bundle = bundle; }

      internal void Invoke() {
        // LongRunning hints that the scheduler may give this blocking load its own thread instead
        // of tying up a pool thread; the task is not awaited, so Invoke returns at once.
        Task task = Task.Factory.StartNew(new Action(new LazyBundleHolder(bundle).Invoke), TaskCreationOptions.LongRunning);
      }
    }

    /// <summary>
    /// Runs a cache-miss build for one key and, only on success, records the entry in the shared
    /// cache through StoreDynamicCacheEntry.
    /// </summary>
    internal sealed class DynamicCacheBuilder {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public object dynamicCacheGate;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, DynamicCacheEntry> dynamicCache;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Queue<string> dynamicCacheOrder;

      /// <summary>
      /// An FSharpRef is one mutable cell, so every holder of this reference sees and updates the
      /// same running byte total.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<long> dynamicCacheTotalBytes;

      public string cacheKey;

      public FSharpFunc<Unit, FSharpResult<DynamicCacheEntry, Tuple<int, string>>> builder;

      public DynamicCacheBuilder(object dynamicCacheGate, Dictionary<string, DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, FSharpRef<long> dynamicCacheTotalBytes, string cacheKey, FSharpFunc<Unit, FSharpResult<DynamicCacheEntry, Tuple<int, string>>> builder) {
        this.dynamicCacheGate = dynamicCacheGate;
        this.dynamicCache = dynamicCache;
        this.dynamicCacheOrder = dynamicCacheOrder;
        this.dynamicCacheTotalBytes = dynamicCacheTotalBytes;
        this.cacheKey = cacheKey;
        this.builder = builder;
      }

      /// <summary>
      /// The builder is called with null, which is the runtime value of F# unit. An error result
      /// goes back unchanged and leaves the cache untouched. A success is stored under cacheKey
      /// before the same result is returned, so callers never get an entry that was not yet offered
      /// to the cache.
      /// </summary>
      internal FSharpResult<DynamicCacheEntry, Tuple<int, string>> Invoke() {
        FSharpResult<DynamicCacheEntry, Tuple<int, string>> fSharpResult = builder.Invoke(null);
        FSharpResult<DynamicCacheEntry, Tuple<int, string>> fSharpResult2;
        if (fSharpResult.IsError) {
          fSharpResult2 = fSharpResult;
        }
        else {
          DynamicCacheEntry resultValue = fSharpResult.ResultValue;
          HostLibrary.StoreDynamicCacheEntry(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicCacheTotalBytes, cacheKey, resultValue);
          fSharpResult2 = fSharpResult;
        }

        return fSharpResult2;
      }
    }

    internal sealed partial class DynamicBuildContext {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public object dynamicCacheGate;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, DynamicCacheEntry> dynamicCache;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Queue<string> dynamicCacheOrder;

      /// <summary>
      /// Maps each cache key to a Lazy build task, so concurrent requests for the same key can
      /// share one build.
      /// </summary>
      public ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight;

      public SemaphoreSlim dynamicBuildSem;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<long> dynamicCacheTotalBytes;

      public string cacheKey;

      public FSharpFunc<Unit, FSharpResult<DynamicCacheEntry, Tuple<int, string>>> builder;

      public DynamicBuildContext(object dynamicCacheGate, Dictionary<string, DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, FSharpRef<long> dynamicCacheTotalBytes, string cacheKey, FSharpFunc<Unit, FSharpResult<DynamicCacheEntry, Tuple<int, string>>> builder) {
        this.dynamicCacheGate = dynamicCacheGate;
        this.dynamicCache = dynamicCache;
        this.dynamicCacheOrder = dynamicCacheOrder;
        this.dynamicInFlight = dynamicInFlight;
        this.dynamicBuildSem = dynamicBuildSem;
        this.dynamicCacheTotalBytes = dynamicCacheTotalBytes;
        this.cacheKey = cacheKey;
        this.builder = builder;
      }
    }

    internal sealed class DynamicInFlightFactory {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public object dynamicCacheGate;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, DynamicCacheEntry> dynamicCache;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Queue<string> dynamicCacheOrder;

      public ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight;

      public SemaphoreSlim dynamicBuildSem;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<long> dynamicCacheTotalBytes;

      public string cacheKey;

      public FSharpFunc<Unit, FSharpResult<DynamicCacheEntry, Tuple<int, string>>> builder;

      public DynamicInFlightFactory(object dynamicCacheGate, Dictionary<string, DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, FSharpRef<long> dynamicCacheTotalBytes, string cacheKey, FSharpFunc<Unit, FSharpResult<DynamicCacheEntry, Tuple<int, string>>> builder) {
        this.dynamicCacheGate = dynamicCacheGate;
        this.dynamicCache = dynamicCache;
        this.dynamicCacheOrder = dynamicCacheOrder;
        this.dynamicInFlight = dynamicInFlight;
        this.dynamicBuildSem = dynamicBuildSem;
        this.dynamicCacheTotalBytes = dynamicCacheTotalBytes;
        this.cacheKey = cacheKey;
        this.builder = builder;
      }

      /// <summary>
      /// The signature fits ConcurrentDictionary.GetOrAdd's value factory. The key argument is
      /// ignored and the captured cacheKey is used instead. GetOrAdd may call this factory more
      /// than once under a race, but a Lazy does nothing until Value is read, so discarded
      /// instances never start a build. ExecutionAndPublication makes the task factory run once
      /// even when many callers read Value together.
      /// </summary>
      internal Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>> Invoke(string key) {
        return new Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>(new Func<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>(new HostLibrary.DynamicBuildContext(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, dynamicCacheTotalBytes, cacheKey, builder).Invoke), LazyThreadSafetyMode.ExecutionAndPublication);
      }
    }

    [Serializable]
    internal sealed class StringTransform : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringTransform(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Wraps a two-argument curried string function. Applying the first string gives a
    /// StringTransform over the partly applied inner function, so the second string can be supplied
    /// later.
    /// </summary>
    [Serializable]
    internal sealed class CanonicalLinkFormatter : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal CanonicalLinkFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> result = new HostLibrary.StringTransform(Inner.Invoke(text));
        return result;
      }
    }

    /// <summary>
    /// Captures the per-request context, the release bundle, the requested path, the attachment
    /// name and the not-found flag, for use once the build task has finished.
    /// </summary>
    internal sealed class BuildCompletionHandler {
      public HttpContext ctx;

      public Bundle release;

      public string path;

      public string attachmentName;

      public bool notFoundOnError;

      public BuildCompletionHandler(HttpContext ctx, Bundle release, string path, string attachmentName, bool notFoundOnError) {
        this.ctx = ctx;
        this.release = release;
        this.path = path;
        this.attachmentName = attachmentName;
        this.notFoundOnError = notFoundOnError;
      }

      /// <summary>
      /// Runs after the build task ends. If the task was cancelled, nothing is written. If it
      /// faulted, a 503 with a fixed REJECTED JSON body is written. Otherwise the result goes to
      /// HandleBuildFailure. t.Result is read only in that last branch because reading it on a
      /// faulted or cancelled task would throw.
      /// </summary>
      internal Task Invoke(Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>> t) {
        Task result;
        if (t.IsCanceled) {
          result = Task.CompletedTask;
        }
        else if (t.IsFaulted) {
          // Once the response has started, the status and headers are already sent and cannot be
          // replaced, so the error body is skipped.
          if (ctx.Response.HasStarted) {
            result = Task.CompletedTask;
          }
          else {
            string contentType = "application/json; charset=utf-8";
            byte[] bytes = Utf8.GetBytes("{\"status\":\"REJECTED\",\"code\":\"BUNDLE_HASH_MISMATCH\"}");
            result = WriteResponse(ctx, 503, contentType, bytes);
          }
        }
        else {
          result = HandleBuildFailure(ctx, release, path, attachmentName, notFoundOnError, t.Result);
        }

        return result;
      }
    }

    [Serializable]
    internal sealed class StringPipe : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringPipe(FSharpFunc<string, string> inner) {
        this.Inner = inner;
      }

      public override string Invoke(string text) {
        return Inner.Invoke(text);
      }
    }

    /// <summary>
    /// Same curried pattern as CanonicalLinkFormatter, returning a StringPipe over the partly
    /// applied inner function.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPipe : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal CurriedStringPipe(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string text) {
        FSharpFunc<string, string> result = new HostLibrary.StringPipe(Inner.Invoke(text));
        return result;
      }
    }

    /// <summary>
    /// Used as a chooser over JSON nodes. It returns Some with the object when the node is a
    /// JsonObject whose "id" value equals factoryId by ordinal string comparison, and None
    /// otherwise.
    /// </summary>
    [Serializable]
    internal sealed class FactoryIdMatcher : FSharpFunc<JsonNode, FSharpOption<JsonObject>> {
      public string factoryId;

      [DebuggerNonUserCode]
      internal FactoryIdMatcher(string factoryId) { this.factoryId = factoryId; }

      public override FSharpOption<JsonObject> Invoke(JsonNode n) {
        FSharpOption<JsonObject> result;
        if (n is not null && n is JsonObject obj) {
          if (obj.ContainsKey("id")) {
            JsonNode node = ((JsonNode)obj)["id"];
            // A null "id" gives None. An "id" that is not a JSON string makes GetValue<string>
            // throw instead of returning None.
            if (node is not null && string.Equals(((JsonNode)obj)["id"].GetValue<string>(), factoryId)) {
              result = FSharpOption<JsonObject>.Some(obj);
              return result;
            }
            else
              result = default;
          }
          else {
            // default here is null, which is how FSharpOption represents None.
            result = default;
          }
        }
        else {
          result = default;
        }
        return result;
      }
    }

    [Serializable]
    internal sealed partial class AssetIdBytesMapper : FSharpFunc<JsonNode, FSharpOption<Tuple<string, byte[]>>> {
      /// <summary>
      /// The release bundle and the dependency list are held by reference for the mapping from JSON
      /// nodes to optional id and byte pairs.
      /// </summary>
      public Bundle release;

      public List<Asset> deps;

      [DebuggerNonUserCode]
      internal AssetIdBytesMapper(Bundle release, List<Asset> deps) {
        this.release = release;
        this.deps = deps;
      }
    }
  }
}
