/*
 * Keeps process-wide statics read elsewhere: seven export format names, a lazy value that runs
 * registry startup on first use, and the UTF-8 encoding and JSON options used when manifests are
 * hashed and written.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace ArtifactCatalog;

internal static class FormatNameList
{
    internal static readonly FSharpList<string> FormatNames = ListModule.OfArray(new[]
    {
        "scene3d-html",
        "film",
        "timing",
        "optimizer",
        "io-bom",
        "safety",
        "shadow",
    });
}

internal static class InitializationHolder
{
    /// <summary>
    /// The first read of Value runs RegistryStartup; later reads reuse that result.
    /// </summary>
    internal static readonly Lazy<Unit> InitializedLazy =
        Microsoft.FSharp.Control.LazyExtensions.Create<Unit>(Melronor.Export.Registry.RegistryInitialization.RegistryStartup.Instance);
}

internal static class JsonOptionsHolder
{
    internal static readonly System.Text.UTF8Encoding Utf8NoBom;

    internal static readonly System.Text.Json.JsonSerializerOptions RelaxedJsonOptions;

    internal static readonly System.Text.Json.JsonSerializerOptions IndentedJsonOptions;

    internal static System.Text.Json.JsonSerializerOptions MutableJsonOptions;

    static JsonOptionsHolder()
    {
        Utf8NoBom = new System.Text.UTF8Encoding(false);
        MutableJsonOptions = new System.Text.Json.JsonSerializerOptions();
        MutableJsonOptions.WriteIndented = true;
        // All three options fields end up as this one instance, indented with relaxed escaping;
        // reassigning MutableJsonOptions later leaves the two readonly fields on this instance.
        IndentedJsonOptions = MutableJsonOptions;
        IndentedJsonOptions.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        RelaxedJsonOptions = IndentedJsonOptions;
    }
}
