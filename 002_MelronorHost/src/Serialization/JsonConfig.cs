/*
 * Builds the JSON serializer options and a strict UTF-8 encoding once, in the static constructor.
 * The camel-case and bounded options are HostWorkbench's own instances, configured in place; the
 * default and reader options are new instances with default settings.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;

namespace Serialization;

internal static class JsonConfig
{
    internal static readonly JsonSerializerOptions CamelCaseOptions;
    internal static JsonSerializerOptions DefaultOptions;

    internal static readonly JsonSerializerOptions BoundedOptions;
    internal static JsonSerializerOptions ReaderOptions;

    internal static readonly System.Text.UTF8Encoding StrictUtf8;
    internal static int Revision;

    static JsonConfig()
    {
        DefaultOptions = new JsonSerializerOptions();
        // Setting the policy here also changes the options HostWorkbench itself uses.
        Melronor.Host.HostWorkbench.ActiveJsonOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
        CamelCaseOptions = Melronor.Host.HostWorkbench.ActiveJsonOptions;
        ReaderOptions = new JsonSerializerOptions();
        Melronor.Host.HostWorkbench.ActivePageJsonOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
        Melronor.Host.HostWorkbench.ActivePageJsonOptions.MaxDepth = 512;
        BoundedOptions = Melronor.Host.HostWorkbench.ActivePageJsonOptions;
        // No byte order mark is written, and invalid bytes throw instead of being replaced.
        StrictUtf8 = new System.Text.UTF8Encoding(false, true);
    }
}
