/*
 * Sets camel-case names and relaxed escaping on the shared HostStudioViewsHtml serializer options
 * on first use of JsonOptions, and exposes that same instance as Options.
 */
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Melronor.Host;

namespace Serialization {
  static class JsonOptions {
    internal static readonly JsonSerializerOptions Options;
    internal static JsonSerializerOptions DefaultOptions =
      new JsonSerializerOptions();
    internal static readonly object SyncRoot = new object();
    internal static FSharpOption<Tuple<string, string, string>>
      CachedTriple = null;
    internal static int Generation = 0;

    /// <summary>
    /// Changes the shared instance itself, so every other user of it sees these settings too.
    /// </summary>
    static JsonOptions() {
      HostStudioViewsHtml.SerializerOptions.PropertyNamingPolicy =
        JsonNamingPolicy.CamelCase;
      HostStudioViewsHtml.SerializerOptions.Encoder =
        JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
      Options = HostStudioViewsHtml.SerializerOptions;
    }
  }
}
