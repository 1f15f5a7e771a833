/*
 * Holds process-wide shared state. Authoring results and checkpoints are kept in concurrent
 * dictionaries keyed by string, each with a concurrent queue of keys beside it, plus a shared
 * integer counter.
 */
using System;
using System.Collections.Concurrent;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;

namespace Serialization;

internal static class ProjectCaches
{
    /// <summary>
    /// Keys are compared ordinally, so lookups are exact and case-sensitive. Checkpoints below uses
    /// the default string comparer.
    /// </summary>
    internal static readonly ConcurrentDictionary<string, Tuple<AuthoringResult, SdfDocument, ControlProjectIr>> AuthoringResults = new ConcurrentDictionary<string, Tuple<AuthoringResult, SdfDocument, ControlProjectIr>>(StringComparer.Ordinal);

    internal static readonly ConcurrentQueue<string> KeyOrder = new ConcurrentQueue<string>();

    internal static readonly ConcurrentDictionary<string, MilsCheckpoint> Checkpoints = new ConcurrentDictionary<string, MilsCheckpoint>();

    internal static readonly ConcurrentQueue<string> CheckpointOrder = new ConcurrentQueue<string>();

    /// <summary>
    /// Unlike the other members, this field is mutable and not readonly.
    /// </summary>
    internal static int Sequence;
}
