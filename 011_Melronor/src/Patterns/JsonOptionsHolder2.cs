/*
 * Builds two JSON option sets once, in the static constructor: a plain default, and the emitter's
 * active options set to indented output with relaxed character escaping.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using Melronor.PlcReverse.Exporters;

namespace Patterns;

/// Shared JSON serializer options used when writing sidecar files.
internal static class JsonOptionsHolder2
{
    internal static readonly JsonSerializerOptions IndentedJsonOptions;

    /// <summary>
    /// Not readonly, so other code may replace it after initialization.
    /// </summary>
    internal static JsonSerializerOptions DefaultJsonOptions;

    static JsonOptionsHolder2()
    {
        DefaultJsonOptions = new JsonSerializerOptions();
        IoTagSidecarEmitter.ActiveJsonOptions.WriteIndented = true;
        IoTagSidecarEmitter.ActiveJsonOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        IndentedJsonOptions = IoTagSidecarEmitter.ActiveJsonOptions;
    }
}
