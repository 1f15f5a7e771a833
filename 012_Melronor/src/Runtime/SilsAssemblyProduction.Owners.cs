using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsAssemblyProduction
{
    /// <summary>
    /// Records every started execution that holds one of the given roots as owned by that root,
    /// keyed by (work id, execution id). Owners once recorded stay, so a root's earlier executions
    /// keep counting for its closed-call proof.
    /// </summary>
    internal static void RecordWorkExecOwners(FSharpSet<int> rootIds, FSharpRef<FSharpMap<Tuple<string, int>, int>> owners, ScanState kernel)
    {
        foreach (KeyValuePair<string, WorkRuntimeState> w in kernel.works)
        {
            if (w.Value.tokenRootIdValue > 0 && w.Value.execIdValue > 0 && rootIds.Contains(w.Value.tokenRootIdValue))
                owners.contents = owners.contents.Add(Tuple.Create(w.Key, w.Value.execIdValue), w.Value.tokenRootIdValue);
        }
    }
}
