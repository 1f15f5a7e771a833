/*
 * Holds shared static state: a thread-safe map from string keys to a flag with a timestamp, a
 * 60-second period and an integer counter.
 */
namespace Serialization
{
    static class FlagCache
    {
        /// <summary>
        /// The ordinal ignore-case comparer makes "Key" and "KEY" one entry.
        /// </summary>
        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<string, System.Tuple<bool, System.DateTimeOffset>> Entries
            = new System.Collections.Concurrent.ConcurrentDictionary<string, System.Tuple<bool, System.DateTimeOffset>>(System.StringComparer.OrdinalIgnoreCase);
        internal static readonly System.TimeSpan ValidityPeriod = System.TimeSpan.FromSeconds(60);
        internal static int Generation;
    }
}
