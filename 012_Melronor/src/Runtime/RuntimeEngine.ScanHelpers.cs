using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>Token roots, lineage and call issue helpers of the scan.</summary>
public static partial class RuntimeEngine
{
    /// <summary>
    /// The token root an edge carries: the first positive root its sources hold in the snapshot,
    /// else the highest root assigned to them earlier in this scan (0 when none).
    /// </summary>
    internal static int EdgeTokenRoot(FSharpMap<string, WorkRuntimeState> snap, FSharpRef<FSharpMap<string, int>> midTokenRoot, IrEdgeGroup ed)
    {
        FSharpList<int> snapRoots = ListModule.Filter(RootPositivityCheck.Default, ListModule.Map(new EndpointTokenProjection(snap), ed.Sources));
        if (!snapRoots.IsEmpty) return snapRoots.Head;
        FSharpList<int> midRoots = ListModule.Map(new MidTokenRootSelector(midTokenRoot), ed.Sources);
        return midRoots.IsEmpty ? 0 : Math.Max(0, ListModule.Max(midRoots));
    }

    /// <summary>The merged sub-roots below the given roots, distinct and sorted.</summary>
    internal static FSharpList<int> MergedSubRootsOf(FSharpRef<FSharpMap<int, FSharpList<int>>> mergedSubRoots, FSharpList<int> roots)
    {
        return ListModule.Sort(ListModule.Distinct(ListModule.Collect(new LineageLookupFunction(mergedSubRoots.contents), roots)));
    }

    /// <summary>The batch sub-roots below the given roots, distinct and sorted.</summary>
    internal static FSharpList<int> BatchSubRootsOf(FSharpRef<FSharpMap<int, FSharpList<int>>> batchSubRoots, FSharpList<int> roots)
    {
        return ListModule.Sort(ListModule.Distinct(ListModule.Collect(new LineageLookupFunctionAlt(batchSubRoots.contents), roots)));
    }

    /// <summary>
    /// Issues call idxC of a Going caller (MILS): once its predecessor calls have succeeded, the
    /// call is unissued and the target is Ready with no start signal, and the call's own guards
    /// hold on the caller's fields, the target is signalled to start, the call runs against the
    /// target's next execution, and a target that is no product command work borrows the caller's
    /// token fields for its guards.
    /// </summary>
    internal static void IssueMilsCall(FSharpOption<MilsScanSettings> inputs, FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, FSharpMap<string, WorkRuntimeState> snap, Lazy<GuardEnvironment> guardEnvLazy, FSharpFunc<string, bool> finishOf, FSharpMap<string, string> productCommandWorks, string wid, IrWork wIr, WorkRuntimeState cSnap, int[] cpArr, int[] teArr, int idxC, IrCallSpec cb, string targetWid, FSharpList<int> predIndices, string obsWid, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingCallTf, FSharpRef<FSharpMap<string, Tuple<string, string>>> pendingCallBorrow, FSharpRef<int> observationOrdinal, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpSet<string>> nonEdgeStarts, Unit unitVar)
    {
        if (idxC < 0 || idxC >= cpArr.Length || cpArr[idxC] != 0) return;
        foreach (int p in predIndices)
            if (p >= 0 && p < cpArr.Length && !PhaseCompletionCheck.SharedInstance.Invoke(cpArr[p])) return;
        if (!snap.ContainsKey(targetWid) || !snap[targetWid].phaseValue.IsReady) return;
        if (MapModule.TryFind(targetWid, startSig.contents) is FSharpOption<bool> signalled && signalled.Value) return;
        FSharpMap<string, ScalarValue> tf = ResolveWorkTf(state, workTf, wid);
        if (!EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, tf, wIr, "call-when", true, cb.WhenExpr)) return;
        if (!EvaluateGuardCondition(inputs, observer, state, guardEnvLazy, finishOf, observationOrdinal, tf, wIr, "call-while", true, cb.WhileExpr)) return;
        startSig.contents = startSig.contents.Add(targetWid, true);
        nonEdgeStarts.contents = nonEdgeStarts.contents.Add(targetWid);
        cpArr[idxC] = 1;
        teArr[idxC] = NextExecId(snap[targetWid].execIdValue);
        if (cSnap.tokenRootIdValue > 0 && !productCommandWorks.ContainsKey(targetWid))
        {
            pendingCallTf.contents = pendingCallTf.contents.Add(targetWid, tf);
            pendingCallBorrow.contents = pendingCallBorrow.contents.Add(targetWid, Tuple.Create(wid, obsWid));
        }
    }
}
