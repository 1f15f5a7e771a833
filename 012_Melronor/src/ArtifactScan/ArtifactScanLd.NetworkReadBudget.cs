/*
 * Records top-level network reads into an optional list, capped by the budget's second value, and
 * counts the reads that do not fit; the counters are F# refs the caller shares across calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.ArtifactScan
{
public static partial class ArtifactScanLd
{
    internal static void TryStoreNetworkRead(FSharpOption<Tuple<int, int>> budget, bool isTopLevel, FSharpOption<List<ArtifactOperandRead>> netReads, FSharpRef<int> readSequence, FSharpRef<int> storedReads, FSharpRef<int> droppedReads, FSharpRef<int> netDroppedReads, int localId, string sym, ScalarValue value)
    {
        if (isTopLevel) {
            // A None option is null here, so without a budget nothing is numbered or counted.
            if (budget != null) {
                Tuple<int, int> limits = budget.Value; int readLimit = limits.Item2;
                int sequence = readSequence.contents;
                // The sequence advances even for dropped reads, so stored reads keep their
                // original positions.
                readSequence.contents = readSequence.contents + 1;
                // With a limit of 2, the third call finds storedReads at 2 and drops the read; a
                // missing list also drops it.
                if (netReads != null && storedReads.contents < readLimit) {
                    List<ArtifactOperandRead> reads = netReads.Value;
                    reads.Add(new ArtifactOperandRead(sequence, "ld_network", FSharpList<int>.Cons(localId, FSharpList<int>.Empty), sym, value));
                    storedReads.contents = storedReads.contents + 1;
                }
                else {
                    netDroppedReads.contents = netDroppedReads.contents + 1;
                    droppedReads.contents = droppedReads.contents + 1;
                }
            }
        }
    }
}
}
