/*
 * Lists the scan image's work entries that match a given root as string/number pairs, ordered by a
 * string key.
 */
using System;
using Microsoft.FSharp.Collections;

namespace Melronor.Runtime;

public static partial class SilsAssemblyProduction
{
    internal static FSharpList<Tuple<string, int>> ListRootedWorkStates(int root, ScanState image)
    {
        // The works map becomes a list of key/state tuples; OwnerRootMatcher keeps and converts
        // matching entries, then SortBy stably orders them.
        return ListModule.SortBy<Tuple<string, int>, string>(TupleFirstSelector.Instance, ListModule.Choose<Tuple<string, WorkRuntimeState>, Tuple<string, int>>(new OwnerRootMatcher(root), MapModule.ToList<string, WorkRuntimeState>(image.works)));
    }
}
