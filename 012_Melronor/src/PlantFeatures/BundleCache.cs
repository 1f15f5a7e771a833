/*
 * Holds process-wide shared state for compiled real bundles: a lock object, a first-in-first-out
 * queue of string keys, a bundle dictionary and an integer counter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using System.Text.Json;
using System.Text.Json.Serialization;
using Melronor.Core;
using Melronor.Rt;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Runtime;
namespace PlantFeatures;

// ---------------- Cache ----------------
internal static class BundleCache
{
    /// <summary>
    /// Queue and Dictionary are not thread-safe themselves, so concurrent access needs a common
    /// lock.
    /// </summary>
    internal static readonly object SyncRoot = new object();
    internal static readonly Queue<string> EvictionQueue = new Queue<string>();
    /// <summary>
    /// Ordinal comparison matches keys by exact character codes, so "A" and "a" are different
    /// entries.
    /// </summary>
    internal static readonly Dictionary<string, DsRealControlRuntime.CompiledRealBundle> Bundles =
        new Dictionary<string, DsRealControlRuntime.CompiledRealBundle>(StringComparer.Ordinal);
    internal static int Generation = 0;
}
