/*
 * Holds a string-to-string F# map built on demand; the static constructor wraps a shared loader
 * function in a Lazy, so the map is built only when AkaMap.Value is first read.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Lookup
{
    internal static class LazyLookupTable
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Lazy<FSharpMap<string, string>> AkaMap;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Revision;

        static LazyLookupTable()
        {
            // The cast expects the shared loader to be an F# function taking unit, and the Lazy
            // caches the map it returns.
            AkaMap = LazyExtensions.Create<FSharpMap<string, string>>((FSharpFunc<Unit, FSharpMap<string, string>>)Melronor.Export.CadTwinMedia.OfflineBuildShowEmitter.CoreLibAssetMapLoader.Shared);
        }
    }
}
