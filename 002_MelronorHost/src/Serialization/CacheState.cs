using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using Melronor.Host;

namespace Serialization
{
    /// <summary>
    /// Shared values of HostSerializers: the JSON write options every tool response is
    /// serialized with, and the short-lived cache of EVDAZA preselect benchmark runs.
    /// </summary>
    internal static class CacheState
    {
        internal static readonly JsonSerializerOptions JsonWriteOptions;
        internal static JsonSerializerOptions DefaultJsonOptions;
        internal static readonly HostPrivacy.BoundedLruCache<string, Tuple<long, string>> EntryCache;

        static CacheState()
        {
            // Korean text and markup stay readable in responses instead of being \u-escaped.
            JsonWriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            DefaultJsonOptions = JsonWriteOptions;
            EntryCache = new HostPrivacy.BoundedLruCache<string, Tuple<long, string>>(16);
        }
    }
}
