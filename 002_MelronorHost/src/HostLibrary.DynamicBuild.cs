using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostLibrary
{
    /// <summary>
    /// A cached entry is answered at once; otherwise one in-flight build per key is shared by all
    /// callers (DynamicInFlightFactory). A caller that goes away stops waiting, the build goes on.
    /// </summary>
    internal static Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>> lln(object dynamicCacheGate, Dictionary<string, DynamicCacheEntry> dynamicCache, Queue<string> dynamicCacheOrder, ConcurrentDictionary<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>> dynamicInFlight, SemaphoreSlim dynamicBuildSem, FSharpRef<long> dynamicCacheTotalBytes, string cacheKey, CancellationToken cancellationToken, FSharpFunc<Unit, FSharpResult<DynamicCacheEntry, Tuple<int, string>>> builder)
    {
        lock (dynamicCacheGate)
        {
            if (dynamicCache.TryGetValue(cacheKey, out DynamicCacheEntry cached))
            {
                return Task.FromResult(FSharpResult<DynamicCacheEntry, Tuple<int, string>>.NewOk(cached));
            }
        }
        Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>> build = dynamicInFlight.GetOrAdd(cacheKey, new Func<string, Lazy<Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>>>(new DynamicInFlightFactory(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicInFlight, dynamicBuildSem, dynamicCacheTotalBytes, cacheKey, builder).Invoke));
        return build.Value.WaitAsync(cancellationToken);
    }

    internal sealed partial class DynamicBuildContext
    {
        /// <summary>
        /// Waits for a build slot (dynamicBuildSem), runs the build off the request thread and, when
        /// it ends either way, frees the slot and drops the key from the in-flight table.
        /// </summary>
        internal async Task<FSharpResult<DynamicCacheEntry, Tuple<int, string>>> Invoke()
        {
            await dynamicBuildSem.WaitAsync().ConfigureAwait(false);
            try
            {
                return await Task.Run(new Func<FSharpResult<DynamicCacheEntry, Tuple<int, string>>>(new DynamicCacheBuilder(dynamicCacheGate, dynamicCache, dynamicCacheOrder, dynamicCacheTotalBytes, cacheKey, builder).Invoke)).ConfigureAwait(false);
            }
            finally
            {
                dynamicBuildSem.Release();
                dynamicInFlight.TryRemove(cacheKey, out _);
            }
        }
    }
}
