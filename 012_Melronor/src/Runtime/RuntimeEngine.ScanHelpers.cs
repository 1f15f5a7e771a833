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

public static partial class RuntimeEngine
{
    /// <summary>
    /// The token state an edge hands its targets: the representative source's fields, and for a
    /// join of two or more sources three passes, each able to overwrite the last: fields the
    /// representative does not own come from the first source owning them, then the fields the
    /// other sources wrote, then the fields the representative wrote.
    /// </summary>
    internal static Tuple<FSharpMap<string, ScalarValue>, FSharpSet<string>> mergeEdgeSourceTokenState(FSharpMap<string, int> flowExitSpecs, IrEdgeGroup ed, FSharpFunc<string, int> tokOf, FSharpFunc<string, int> specOf, FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf, FSharpFunc<string, FSharpSet<string>> ownOf, FSharpFunc<string, FSharpSet<string>> wmOf, FSharpList<EndpointItem> sortedSrcs, Unit unitVar)
    {
        FSharpOption<int> rep = selectRepresentativeSourceIndex(flowExitSpecs, tokOf, specOf, ed, sortedSrcs);
        int ci = rep != null ? rep.Value : 0;
        string repRef = ListModule.Item(ci, sortedSrcs).Ref;
        FSharpMap<string, ScalarValue> tf = tfOf.Invoke(repRef);
        FSharpSet<string> own = ownOf.Invoke(repRef);
        if (sortedSrcs.Length >= 2)
        {
            void Take(string src, string field)
            {
                FSharpOption<ScalarValue> v = MapModule.TryFind(field, tfOf.Invoke(src));
                if (v != null) tf = tf.Add(field, v.Value);
                own = own.Add(field);
            }
            foreach (EndpointItem s in sortedSrcs)
                foreach (string f in ownOf.Invoke(s.Ref))
                    if (!own.Contains(f)) Take(s.Ref, f);
            int k = 0;
            foreach (EndpointItem s in sortedSrcs)
            {
                if (k++ != ci)
                    foreach (string f in wmOf.Invoke(s.Ref)) Take(s.Ref, f);
            }
            foreach (string f in wmOf.Invoke(repRef)) Take(repRef, f);
        }
        return Tuple.Create(tf, own);
    }

    /// <summary>
    /// At a join that no fork track covers, every source takes the fields the other sources wrote
    /// in this execution (in source order) and their write masks, so whichever source carries
    /// the token on holds the joined fields.
    /// </summary>
    internal static void MergeJoinSourceFields(ScanState state, FSharpList<EndpointItem> sources, FSharpMap<string, IrWork> worksById, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpSet<string>>> workWm, Unit unitVar)
    {
        FSharpMap<string, ScalarValue> written = MapModule.Empty<string, ScalarValue>();
        FSharpSet<string> mask = SetModule.Empty<string>();
        foreach (EndpointItem s in sources)
        {
            FSharpMap<string, ScalarValue> tf = ResolveWorkTf(state, workTf, s.Ref);
            foreach (string f in ResolveWorkWm(workWm, s.Ref))
            {
                FSharpOption<ScalarValue> v = MapModule.TryFind(f, tf);
                if (v != null) written = written.Add(f, v.Value);
                mask = mask.Add(f);
            }
        }
        foreach (EndpointItem s in sources)
        {
            if (!worksById.ContainsKey(s.Ref)) continue;
            FSharpMap<string, ScalarValue> tf = ResolveWorkTf(state, workTf, s.Ref);
            foreach (var kv in written) tf = tf.Add(kv.Key, kv.Value);
            workTf.contents = workTf.contents.Add(s.Ref, tf);
            workWm.contents = workWm.contents.Add(s.Ref, SetModule.Union(ResolveWorkWm(workWm, s.Ref), mask));
        }
    }
}

public static partial class RuntimeEngine
{
    /// <summary>
    /// A work's call height: 0 for a work that calls nothing, else one more than the highest of
    /// the works its calls start or observe. A work met again on the current path (a call cycle)
    /// counts 0 there. Heights are memoised in heightMemo.
    /// </summary>
    internal static int ComputeWorkHeight(FSharpMap<string, IrWork> byId, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, System.Collections.Generic.Dictionary<string, int> heightMemo, System.Collections.Generic.HashSet<string> heightVisiting, string wid)
    {
        if (heightMemo.TryGetValue(wid, out int memo)) return memo;
        if (!heightVisiting.Add(wid)) return 0;
        int height = 0;
        FSharpOption<FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> calls = MapModule.TryFind(wid, resolvedCallsByWork);
        if (calls != null)
            foreach (string target in ListModule.Collect(new CallEndpointResolver(byId), calls.Value))
                if (byId.ContainsKey(target) && !string.Equals(target, wid))
                    height = Math.Max(height, 1 + ComputeWorkHeight(byId, resolvedCallsByWork, heightMemo, heightVisiting, target));
        heightVisiting.Remove(wid);
        heightMemo[wid] = height;
        return height;
    }
}
