/*
 * Holds the shared static state for a download cache: a lock object, an insertion-ordered key
 * queue, an ordinal-keyed entry map, a sequence counter, an active count, a thirty-minute expiry
 * window and JSON settings, all set once in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Melronor.Host;

namespace Serialization
{
    /// <summary>
    /// File-backed download cache state used by the PLC reverse-codegen endpoints.
    /// </summary>
    internal static class DownloadCache
    {
        internal static readonly UTF8Encoding Utf8NoBom;

        internal static readonly JsonSerializerOptions JsonOptions;

        internal static JsonSerializerOptions DefaultJsonOptions;

        internal static readonly TimeSpan ExpiryWindow;

        internal static readonly object SyncLock;

        internal static readonly Queue<string> PendingKeys;

        internal static readonly Dictionary<string, HostPlcReverse.CachedDownloadPayloads> Entries;

        internal static long Sequence;

        internal static int ActiveCount;

        static DownloadCache()
        {
            // Passing false means encoded output carries no byte-order mark.
            Utf8NoBom = new UTF8Encoding(false);
            DefaultJsonOptions = new JsonSerializerOptions();
            // Settings are applied to the shared HostPlcReverse instance in place, so JsonOptions
            // below is that same object; System.Text.Json rejects changes once an options instance
            // has been used.
            HostPlcReverse.ActiveJsonOptions.WriteIndented = false;
            HostPlcReverse.ActiveJsonOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            JsonOptions = HostPlcReverse.ActiveJsonOptions;
            ExpiryWindow = TimeSpan.FromMinutes(30d);
            SyncLock = new object();
            PendingKeys = new Queue<string>();
            // Ordinal comparison treats keys differing only in case as distinct entries.
            Entries = new Dictionary<string, HostPlcReverse.CachedDownloadPayloads>(StringComparer.Ordinal);
            Sequence = 0L;
        }
    }
}
