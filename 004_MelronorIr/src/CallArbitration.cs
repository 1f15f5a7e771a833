using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

/// <summary>
/// Call arbitration for the fractal schedule. Contended callers of one shared target are ordered into
/// permutation layers, and each schedule entry carries the per-output arbitration UID.
/// </summary>
public static partial class CallArbitration
{
    public static string arbitrationUid(ControlProjectIr ir, IrCallSpec call)
    {
        // This throws when no work has azg equal to the call's ayk.
        var work = ListModule.Find<IrWork>(FuncConvert.FromFunc((IrWork w) => string.Equals(w.Id, call.CallerWorkId)), ir.Works);
        var pref = ir.ProjectName + ".";
        // The project prefix is dropped only when it is present, so the UID input stays the same
        // however the work id was qualified.
        string shortId = work.QualifiedId.StartsWith(pref, StringComparison.Ordinal) ? work.QualifiedId.Substring(pref.Length) : work.QualifiedId;
        // The call number is formatted with the invariant culture, so the UID does not depend on
        // the machine's locale.
        return CoreEngine.computeUid("call", shortId + ".call" + call.CallIndex.ToString(CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// These tables are keyed by the IR instance, so cached sets go away with their IR. A changed
    /// IR must be a new instance for its sets to be recomputed.
    /// </summary>
    internal static ConditionalWeakTable<ControlProjectIr, FSharpSet<string>> sharedCache { get; } = new ConditionalWeakTable<ControlProjectIr, FSharpSet<string>>();
    internal static ConditionalWeakTable<ControlProjectIr, FSharpSet<string>> contendedCache { get; } = new ConditionalWeakTable<ControlProjectIr, FSharpSet<string>>();
    /// <summary>Shared resolved targets reached by more than one distinct work (the arbitration candidates).</summary>
    internal static FSharpSet<string> sharedFresh(ControlProjectIr ir)
    {
        var multi = ListModule.Collect(FuncConvert.FromFunc((IrWork w) => ListModule.Map(FuncConvert.FromFunc((IrCallSpec call) => new Tuple<string, string>(call.TargetWorkId, w.Id)), w.CallBindings)), ir.Works);
        var shared = ListModule.Choose(
            FuncConvert.FromFunc((Tuple<string, FSharpList<Tuple<string, string>>> g) =>
                ListModule.Distinct(ListModule.Map(FuncConvert.FromFunc((Tuple<string, string> x) => x.Item2), g.Item2)).Length > 1
                    ? FSharpOption<string>.Some(g.Item1)
                    : null),
            ListModule.GroupBy(FuncConvert.FromFunc((Tuple<string, string> x) => x.Item1), multi));
        return new FSharpSet<string>(shared);
    }
    /// <summary>A shared target is contended when (a) it is a bound reached by two or more calls, (b) some
    /// mutex or zone links it to another bound, or (c) one of its passive-system peers is itself a bound.</summary>
    internal static FSharpSet<string> contendedFresh(ControlProjectIr ir)
    {
        var multi = ListModule.ToArray(
            ListModule.Collect(FuncConvert.FromFunc((IrWork w) => ListModule.Map(FuncConvert.FromFunc((IrCallSpec call) => new Tuple<string, string>(call.TargetWorkId, w.Id)), w.CallBindings)), ir.Works));
        // Unlike sharedFresh, this counts every call, including repeated calls from the same work.
        var boundCounts = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc((Tuple<string, FSharpList<Tuple<string, string>>> g) => new Tuple<string, int>(g.Item1, g.Item2.Length)), ListModule.GroupBy(FuncConvert.FromFunc((Tuple<string, string> x) => x.Item1), ListModule.OfArray(multi))));
        var boundSet = new FSharpSet<string>(SeqModule.Map(FuncConvert.FromFunc((Tuple<string, int> kv) => kv.Item1), MapModule.ToSeq(boundCounts)));
        return SetModule.Filter<string>(FuncConvert.FromFunc((string tid) =>
            (MapModule.TryFind(tid, boundCounts) is var cnt && cnt != null && cnt.Value > 1)
            || ListModule.Exists(FuncConvert.FromFunc((IrMutex m) =>
                   (string.Equals(m.Left, tid, StringComparison.Ordinal) && !string.Equals(m.Right, tid, StringComparison.Ordinal) && boundSet.Contains(m.Right))
                   || (string.Equals(m.Right, tid, StringComparison.Ordinal) && !string.Equals(m.Left, tid, StringComparison.Ordinal) && boundSet.Contains(m.Left))),
                   ir.Mutexes)
            || ListModule.Exists(FuncConvert.FromFunc((IrZoneMutex z) => z.Members.Contains(tid)
                   && ListModule.Filter<string>(FuncConvert.FromFunc<string, bool>(boundSet.Contains), ListModule.Distinct(z.Members)).Length > 1), ir.ZoneMutexes)
            || ListModule.Exists(FuncConvert.FromFunc((IrWork p) => boundSet.Contains(p.Id)), PassiveSystemResources.peers(ir, tid))),
            boundSet);
    }
    /// <summary>The contended call targets of the project (see contendedFresh), computed once per project.</summary>
    internal static FSharpSet<string> contendedTargets(ControlProjectIr ir) => contendedCache.GetValue(ir, contendedFresh);

    /// <summary>Arbitration key for a call into a shared target: the target work's identity and the call's arbitration UID.</summary>
    public static Tuple<string, string, string> order(ControlProjectIr ir, string targetId, IrCallSpec call)
    {
        // This throws when targetId names no work in the IR.
        var work = ListModule.Find<IrWork>(FuncConvert.FromFunc((IrWork w) => string.Equals(w.Id, targetId)), ir.Works);
        return new Tuple<string, string, string>(work.Uid, work.Id, arbitrationUid(ir, call));
    }

    /// <summary>Memoized layer and shared depth of a resolved call. The layer is one more than the highest layer
    /// among its call edges (0 when it has none); the shared depth is the highest shared depth among its edges,
    /// plus one when the callee itself is a shared target.</summary>
    internal static Tuple<int, int> fractalLayerFor(FSharpSet<string> shared, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> resolved, int[] topoMemo, int[] sharedDepthMemo, int idx)
    {
        // Each edge is an index into the same resolved list and is resolved through the same memo
        // arrays, so every call in a caller's list is computed at most once.
        FSharpFunc<int, Tuple<int, int>> resolve = FuncConvert.FromFunc((int i) => fractalLayerFor(shared, resolved, topoMemo, sharedDepthMemo, i));
        // A memo value of -1 means not yet computed, so both arrays must be created filled with
        // -1. The recursion has no cycle guard: edges that lead back to idx recurse until the
        // stack overflows.
        if (topoMemo[idx] >= 0) return new Tuple<int, int>(topoMemo[idx], sharedDepthMemo[idx]);
        var callee = resolved[idx].Item2;
        var edges = resolved[idx].Item3;
        int layer;
        int sharedDepth;
        if (edges.IsEmpty)
        {
            // Starting at -1 lets the shared "layer += 1" below make a leaf call layer 0, while a
            // call with edges becomes one more than its deepest edge.
            layer = -1; // +1 => 0
            sharedDepth = 0;
        }
        else
        {
            var mapped = ListModule.Map(resolve, edges);
            layer = ListModule.Max(ListModule.Map(FuncConvert.FromFunc((Tuple<int, int> t) => t.Item1), mapped));
            sharedDepth = ListModule.Max(ListModule.Map(FuncConvert.FromFunc((Tuple<int, int> t) => t.Item2), mapped));
        }
        layer += 1;
        // Shared depth counts how many shared callees lie on the deepest chain ending here. For
        // example, if the edges give depths 1 and 2 and this callee is shared, the result is 3.
        sharedDepth = shared.Contains(callee) ? (sharedDepth + 1) : sharedDepth;
        topoMemo[idx] = layer;
        sharedDepthMemo[idx] = sharedDepth;
        return new Tuple<int, int>(layer, sharedDepth);
    }

    /// <summary>Fractal schedule on the commitment graph. When no caller of the stratum reaches a contended target,
    /// calls are listed in caller order. Otherwise every call is ordered by shared depth, then by whether its
    /// target is contended, then by its arbitration key, caller, layer and position.</summary>
    public static FSharpOption<FSharpList<Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>>> fractalStratumSchedule(ControlProjectIr ir, FSharpList<IrWork> stratumCallers, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork)
    {
        var shared = contendedTargets(ir);
        // The fast path applies when nothing is contended or no caller in this stratum calls a
        // contended target. Every caller must be present in resolvedCallsByWork, or the lookup
        // throws.
        if (!(!shared.IsEmpty && ListModule.Exists(FuncConvert.FromFunc((IrWork w) => ListModule.Exists(FuncConvert.FromFunc((Tuple<IrCallSpec, string, FSharpList<int>> c) => shared.Contains(c.Item2)), resolvedCallsByWork[w.Id])), stratumCallers)))
        {
            // Callers are sorted by (azf, azg), and each keeps its calls in their original order,
            // with the index recorded.
            return FSharpOption<FSharpList<Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>>>.Some(
                ListModule.Collect(FuncConvert.FromFunc((IrWork w) => ListModule.MapIndexed(FuncConvert.FromFunc((int idxC, Tuple<IrCallSpec, string, FSharpList<int>> c) => new Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>(w, idxC, c.Item1, c.Item2, c.Item3)), resolvedCallsByWork[w.Id])), ListModule.SortBy(FuncConvert.FromFunc((IrWork w) => new Tuple<string, string>(w.Uid, w.Id)), stratumCallers)));
        }
        var all = ListModule.Collect(FuncConvert.FromFunc((IrWork w) =>
        {
            var resolved = resolvedCallsByWork[w.Id];
            var nTargets = resolved.Length;
            // The memo arrays are scoped to one caller, because the edge indices only refer to
            // positions within that caller's own resolved list.
            var topoMemo = ArrayModule.Create(nTargets, -1);
            var sharedDepthMemo = ArrayModule.Create(nTargets, -1);
            return ListModule.MapIndexed<Tuple<IrCallSpec, string, FSharpList<int>>, Tuple<Tuple<int, int, Tuple<string, string, string>, string, string, int, int>, Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>>>(
                FuncConvert.FromFunc((int idxC, Tuple<IrCallSpec, string, FSharpList<int>> c) =>
                {
                    var targetId = c.Item2;
                    var resolvedLayerAndSharedDepth = fractalLayerFor(shared, resolved, topoMemo, sharedDepthMemo, idxC);
                    var layer = resolvedLayerAndSharedDepth.Item1;
                    var sharedDepth = resolvedLayerAndSharedDepth.Item2;
                    // Calls into uncontended targets all get the same empty key. Among them, order
                    // falls through to caller, layer and position.
                    var arb = shared.Contains(targetId) ? order(ir, targetId, c.Item1) : new Tuple<string, string, string>("", "", "");
                    // Rank 0 sorts before 1, so at equal shared depth the calls into contended
                    // targets come first.
                    var sharedRank = shared.Contains(targetId) ? 0 : 1;
                    // The sort key compares shared depth, rank, arbitration key, caller azf,
                    // caller azg, layer and call index in that order. The final index makes every
                    // key unique within a caller, so the order is fully determined.
                    return new Tuple<Tuple<int, int, Tuple<string, string, string>, string, string, int, int>, Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>>(new Tuple<int, int, Tuple<string, string, string>, string, string, int, int>(sharedDepth, sharedRank, arb, w.Uid, w.Id, layer, idxC), new Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>(w, idxC, c.Item1, c.Item2, c.Item3));
                }), resolved);
        }), stratumCallers);
        // Only the payload is returned; the sort key is dropped once the list is ordered.
        return FSharpOption<FSharpList<Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>>>.Some(ListModule.Map(FuncConvert.FromFunc((Tuple<Tuple<int, int, Tuple<string, string, string>, string, string, int, int>, Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>> x) => x.Item2), ListModule.SortBy(FuncConvert.FromFunc((Tuple<Tuple<int, int, Tuple<string, string, string>, string, string, int, int>, Tuple<IrWork, int, IrCallSpec, string, FSharpList<int>>> x) => x.Item1), all)));
    }
}
