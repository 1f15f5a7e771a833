/*
 * Configures a shared JSON serializer options object in the static constructor and wraps a
 * registration action so it runs later.
 */
namespace ExportSettings;

using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using Melronor.Export.AasxBundle;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

internal static class JsonSettings
{
    internal static readonly JsonSerializerOptions SharedJsonOptions;
    internal static JsonSerializerOptions DefaultJsonOptions;
    internal static readonly Lazy<Unit> DeferredStartup;
    internal static int Counter;

    static JsonSettings()
    {
        DefaultJsonOptions = new JsonSerializerOptions();
        // These settings must be applied before the options are first used to serialize, because
        // the options object is locked after first use.
        AasxEngineeringArtifacts.JsonDefaultOptions.WriteIndented = true;
        AasxEngineeringArtifacts.JsonDefaultOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        SharedJsonOptions = AasxEngineeringArtifacts.JsonDefaultOptions;
        // Creating the Lazy does not run the action. It runs once, when DeferredStartup.Value is
        // first read.
        DeferredStartup = LazyExtensions.Create<Unit>(AasxEngineeringArtifacts.RegisterProviderAction.Instance);
    }
}
