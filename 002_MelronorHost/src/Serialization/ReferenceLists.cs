using System;
using System.Collections.Concurrent;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Serialization;

/// <summary>Shared state and reference sets of the studio web layer (StudioWeb).</summary>
internal static class ReferenceLists
{
    /// <summary>Presentation model files per repository root: (sorted .mjs names, the same names as a set).</summary>
    internal static readonly ConcurrentDictionary<string, Tuple<FSharpList<string>, FSharpSet<string>>> PatternCache =
        new ConcurrentDictionary<string, Tuple<FSharpList<string>, FSharpSet<string>>>(StringComparer.Ordinal);

    /// <summary>The wiki page renderer, installed once at start-up; None until then.</summary>
    internal static FSharpOption<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<FSharpOption<string>, FSharpFunc<FSharpOption<string>, FSharpFunc<bool, string>>>>>>> Formatter;

    /// <summary>The nine device kinds a 3D scene hint may name (the SCADA asset kinds other than Generic).</summary>
    internal static readonly FSharpList<string> ComponentKeywords = ListModule.OfArray(new[]
    {
        "clamp", "gate", "cylinder", "robot", "inspector", "spindle", "buffer", "conveyor", "welder"
    });

    /// <summary>Studio routes that stream progress lines (application/x-ndjson): the AI generation route.</summary>
    internal static readonly FSharpSet<string> ApiPaths = SetModule.OfArray(new[] { "/api/studio/propose" });

    /// <summary>Attachment extensions served as text/plain when no usable type is declared.</summary>
    internal static readonly FSharpSet<string> TextExtensions = SetModule.OfArray(new[]
    {
        ".txt", ".md", ".csv", ".tsv", ".json", ".ds2", ".xml", ".yaml", ".yml", ".log", ".st", ".scl"
    });
}
