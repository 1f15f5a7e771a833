using System;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// Admission helpers of the batch arbitration: guarded evaluation, the origin boot gate, mutex
/// peers, the transfer start check and eligibility stamps.
/// </summary>
public static partial class RuntimeEngine
{
    /// <summary>
    /// Runs a deferred guard check; a guard that faults (arithmetic fault, token write conflict)
    /// gives the fallback instead.
    /// </summary>
    internal static bool EvaluateOrDefault(bool fallback, FSharpFunc<Unit, bool> evaluate)
    {
        FSharpOption<bool> result = TryEvaluateGuarded(evaluate);
        return result != null ? result.Value : fallback;
    }

    /// <summary>
    /// The permit gate of one work: a closed global gate blocks every work; once the origin boot
    /// is done (stage 2) an open gate passes every work, before that only the works an origin
    /// reaches.
    /// </summary>
    internal static bool IsWorkAdmissible(WorkIndex index, bool globalGate, int effOriginStage, string wid)
    {
        if (!globalGate) return false;
        return effOriginStage >= 2 || index.OriginReachableIds.Contains(wid);
    }

    /// <summary>
    /// A mutex peer lets a candidate start while it is idle: not Going or tail active, not
    /// Finished holding a token, not a target or reserved this scan, not signalled to start and not
    /// re-armed without a reset. A peer the snapshot does not know never blocks.
    /// </summary>
    internal static bool IsMutexPeerClear(FSharpMap<string, WorkRuntimeState> snap, FSharpSet<string> targets, FSharpRef<FSharpMap<string, bool>> startSig, FSharpRef<FSharpMap<string, bool>> resetSig, FSharpRef<FSharpMap<string, bool>> selfRearm, FSharpRef<FSharpSet<string>> admissionReserved, string peer)
    {
        if (!snap.ContainsKey(peer)) return true;
        WorkRuntimeState s = snap[peer];
        if (s.phaseValue.IsGoing || s.tailActiveFlag || (s.phaseValue.IsFinish && s.tokenRootIdValue > 0)) return false;
        if (targets.Contains(peer) || admissionReserved.contents.Contains(peer)) return false;
        if (MapModule.TryFind(peer, startSig.contents) is FSharpOption<bool> started && started.Value) return false;
        bool rearmed = MapModule.TryFind(peer, selfRearm.contents) is FSharpOption<bool> r && r.Value;
        bool reset = MapModule.TryFind(peer, resetSig.contents) is FSharpOption<bool> rs && rs.Value;
        return !(rearmed && !reset);
    }

    /// <summary>
    /// CanStartWork for a work an edge is handing a token: its guards read the fields the edge
    /// transfers, and its interlocks see them as the work's own.
    /// </summary>
    internal static bool CanStartWorkWithTransfer(FSharpOption<FSharpFunc<ControlRuntimeDecision, Unit>> observer, ControlProjectIr ir, ScanState state, WorkIndex index, GuardEnvironment guardEnv, FSharpFunc<string, bool> finishOf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> workTf, FSharpRef<FSharpMap<string, FSharpMap<string, ScalarValue>>> pendingEdgeTf, FSharpRef<int> observationOrdinal, FSharpMap<string, ScalarValue> edgeTf, IrWork work)
    {
        return EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, edgeTf, work, "when", true, work.WhenExpr)
            && EvaluateGuard(observer, state, guardEnv, finishOf, observationOrdinal, edgeTf, work, "while", true, work.WhileExpr)
            && AllWorkInterlocksHold(observer, ir, state, index, guardEnv, finishOf, workTf, pendingEdgeTf, observationOrdinal, FSharpOption<Tuple<string, FSharpMap<string, ScalarValue>>>.Some(Tuple.Create(work.Id, edgeTf)), work);
    }

    /// <summary>The token fields an edge would hand its targets (see edgeCandidateTokenState).</summary>
    internal static FSharpMap<string, ScalarValue> BuildEdgeTf(FSharpMap<string, int> flowExitSpecs, FSharpFunc<string, FSharpMap<string, ScalarValue>> tfOf, FSharpFunc<string, FSharpSet<string>> ownOf, FSharpFunc<string, FSharpSet<string>> wmOf, FSharpFunc<string, int> tokOf, FSharpFunc<string, int> specOf, IrEdgeGroup ed)
    {
        return edgeCandidateTokenState(flowExitSpecs, ed, tokOf, specOf, tfOf, ownOf, wmOf).Item1;
    }

    /// <summary>A work's sort key: its eligibility stamp (-1, no stamp, when not eligible) and its declaration rank.</summary>
    internal static Tuple<EligStampKey, int> EligStampAndRank(FSharpMap<string, int> uidRank, FSharpMap<string, int> eligScanNow, string wid)
    {
        return Tuple.Create(EligStampKey.NewEligStampKey(eligScanNow[wid]), uidRank[wid]);
    }

    /// <summary>
    /// An edge's eligibility stamp: none when it cannot fire; a self cycle takes its work's stamp;
    /// otherwise the earliest stamp among its eligible non-exit targets, the current clock when
    /// there is none.
    /// </summary>
    internal static EligStampKey ComputeEligStamp(int eligClock, FSharpMap<int, bool> edgeBaseOk, FSharpMap<string, int> eligScanNow, IrEdgeGroup ed)
    {
        FSharpOption<bool> baseOk = MapModule.TryFind(ed.EdgeIndex, edgeBaseOk);
        if (ed.IsExplicitReset || baseOk == null || !baseOk.Value) return EligStampKey.NewEligStampKey(-1);
        if (ed.IsSelfCycle)
        {
            FSharpOption<int> own = MapModule.TryFind(ed.Sources.Head.Ref, eligScanNow);
            return EligStampKey.NewEligStampKey(own != null && own.Value >= 0 ? own.Value : eligClock);
        }
        FSharpList<EligStampKey> stamps = ListModule.Map(new EndpointStampSelector(eligClock, eligScanNow), ListModule.Filter(new EligibleTargetFilter(eligScanNow), ed.Targets));
        if (stamps.IsEmpty) return EligStampKey.NewEligStampKey(eligClock);
        EligStampKey best = stamps.Head;
        foreach (EligStampKey k in stamps.Tail) if (k.CompareTo(best) < 0) best = k;
        return best;
    }

    /// <summary>The lowest declaration rank among an edge's non-exit targets; int.MaxValue when none is ranked.</summary>
    internal static int MinTargetRank(FSharpMap<string, int> uidRank, IrEdgeGroup ed)
    {
        FSharpList<int> ranks = ListModule.Choose(new EndpointRankLookup(uidRank), ed.Targets);
        return ranks.IsEmpty ? int.MaxValue : ListModule.Min(ranks);
    }
}
