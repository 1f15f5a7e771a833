/*
 * Sets up JSON serializer options once, on first use of the holder, switching the pipeline's
 * override options to indented output with relaxed escaping and exposing that same object here.
 */
global using Melronor.PlcReverse;
namespace Patterns {
    using System.Text.Json;
    internal static class JsonOptionsHolder {
        internal static readonly JsonSerializerOptions PipelineJsonOptions;
        internal static JsonSerializerOptions DefaultJsonOptions;
        internal static int SettingsRevision;
        static JsonOptionsHolder() {
            DefaultJsonOptions = new JsonSerializerOptions();
            // These changes apply to the pipeline's own options object, so anything else that
            // reads the override sees them too.
            PlcReversePipeline.JsonOptionsOverride.WriteIndented = true;
            PlcReversePipeline.JsonOptionsOverride.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            PipelineJsonOptions = PlcReversePipeline.JsonOptionsOverride;
        }
    }
}
