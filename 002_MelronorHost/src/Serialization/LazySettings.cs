/*
 * Keeps a JSON settings node that is built lazily on first use, plus a revision number, both
 * hidden from debugger views.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Melronor.Host.StudioLibraryAuthoring;
using Microsoft.FSharp.Control;

namespace Serialization;

internal static class LazySettings
{
    /// <summary>
    /// Reading Value for the first time runs the factory, and later reads return the same node.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly Lazy<JsonNode> SettingsNode = LazyExtensions.Create<JsonNode>(ReferenceFactory.Instance);

    /// <summary>
    /// Starts at zero and is not readonly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Revision;
}
