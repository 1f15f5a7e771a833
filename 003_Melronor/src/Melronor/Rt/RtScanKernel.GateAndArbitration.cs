/*
 * Decides, once per batch, which works start and which edges fire. It runs a per-work gate check,
 * then a readiness pass over edges that marks pre-eligible works, then eligibility stamping, then
 * an ordered pass over work and edge candidates. That last pass rejects candidates that conflict
 * with passive peers, mutex pairs or zone caps. Each acceptance writes startSig, selfRearm,
 * transferClaimed and edgeFire immediately, so every later candidate in the sorted order sees the
 * starts and claims made before it. A separate latch step computes one work's next latch flags and
 * counter and reports whether it unlatches automatically.
 */
namespace Melronor.Rt;

public sealed partial class RtScanKernel
{
    /// <summary>
    /// Returns 1 when the work may act. A zero effGate blocks every work, and boot stage 2 or above
    /// opens every work. Below stage 2, only works flagged nonzero in WorkNeedsAutoPermitData stay
    /// blocked, and an index past that array counts as unflagged.
    /// </summary>
    internal byte workGate(byte effGate, int w)
    {
        if (effGate == 0) return 0;
        if (originBootStage >= 2u) return 1;
        if (w >= plan.WorkNeedsAutoPermitData.Length || plan.WorkNeedsAutoPermitData[w] == 0) return 1;
        return 0;
    }

    /// <summary>
    /// Results go into startSig, acceptedStarts, edgeFire, transferClaimed, selfRearm and the guard
    /// bytes instead of a return value. On entry startSig holds the requested direct starts; on
    /// exit it holds only the accepted ones.
    /// </summary>
    internal void batchArbitrate(int nw, int ne, bool includePassive, byte effGate, byte[] pS, byte[] ifS, int[] tokS, int[] tokN, int[] specS, int[] exS, byte[] latS, byte[] outS, long[] eligS, byte[] tActS)
    {
        for (int w = 0; w < nw; w++)
        {
            // directStarts keeps the incoming requests because startSig is cleared before the
            // candidate pass.
            directStarts[w] = startSig[w];
            // A work is pre-eligible for a direct start only when pS is 0, the start is requested,
            // both guards hold and the gate is open. Ready edges may add more pre-eligible works
            // below.
            preElig[w] = (byte)(pS[w] == 0 && startSig[w] == 1 && guardWhen[w] == 1 && guardWhile[w] == 1 && workGate(effGate, w) == 1 ? 1 : 0);
        }

        for (int ei = 0; ei < ne; ei++)
        {
            edgeFire[ei] = 0;
            // Explicit-reset edges never get a base OK, so both later passes skip them.
            if (plan.edgeIsExplicitReset[ei] == 1)
            {
                edgeBaseOk[ei] = 0;
                continue;
            }
            int sb = plan.edgeSrcStart[ei];
            int sl = plan.edgeSrcLen[ei];
            int tb = plan.edgeTgtStart[ei];
            int tl = plan.edgeTgtLen[ei];
            byte isXfer = plan.edgeIsTransfer[ei];
            // With no sources both flags start at 0, so a sourceless edge can never be ready; each
            // source can only clear them.
            byte srcTok = (byte)(sl > 0 ? 1 : 0);
            byte srcExec = (byte)(sl > 0 ? 1 : 0);
            for (int k = 0; k < sl; k++)
            {
                int srcFlow = sb + k;
                int srcW = plan.edgeSrcWorkIdx[srcFlow];
                int srcEi = srcW < plan.WorkFlowIdxData.Length ? plan.WorkFlowIdxData[srcW] : -1;
                // A source holds a token when its flow is a product flow or its flowTokBuf entry
                // is set. A work with no flow index (-1) holds none.
                bool srcHasTok = srcEi >= 0 && ((srcEi < plan.FlowIsProductData.Length && plan.FlowIsProductData[srcEi] == 1) || (srcEi < flowTokBuf.Length && flowTokBuf[srcEi] == 1));
                // An unfinished source blocks the edge unless it already gave its token through a
                // transfer.
                if (pS[srcW] != 2 && !(isXfer == 1 && transferClaimed[srcW] == 1))
                    srcTok = 0;
                else if (isXfer == 1 && srcHasTok && (ifS[srcW] == 1 || tokS[srcW] <= 0))
                    srcTok = 0;
                // Every source must have executed more times than this source flow last consumed.
                // For example, exS 3 against edgeConsumedExec 3 blocks the edge, while 4 passes.
                if (exS[srcW] <= edgeConsumedExec[srcFlow]) srcExec = 0;
            }

            // Multi-source transfer edges that pass the per-source checks still need
            // evalHeteroJoinOk over the token counts to accept the join.
            if (srcTok == 1 && srcExec == 1 && plan.edgeIsSelfCycle[ei] == 0 && isXfer == 1 && sl >= 2 && evalHeteroJoinOk(sb, sl, tokS) == 0)
                srcTok = 0;

            // Scratch data is built only when fCount is positive and the sources are ready, so the
            // target guard re-evaluation below reads data for this edge.
            if (fCount > 0 && srcTok == 1 && srcExec == 1 && plan.edgeIsSelfCycle[ei] == 0)
                buildEdgeScratchTf(ei, tokS, specS);

            byte baseOk = 1;
            // A self-cycle checks only its first source's guards and gate and ignores the target
            // list.
            if (plan.edgeIsSelfCycle[ei] == 1)
            {
                int w = plan.edgeSrcWorkIdx[sb];
                if (guardWhen[w] == 0 || guardWhile[w] == 0 || workGate(effGate, w) == 0) baseOk = 0;
            }
            else
            {
                for (int k = 0; k < tl; k++)
                {
                    int fi = tb + k;
                    // Exit targets name no work, so they impose no condition.
                    if (plan.edgeTgtIsExit[fi] == 1) continue;
                    int w = plan.edgeTgtWorkIdx[fi];
                    // Data-carrying targets have their guards re-evaluated against the edge
                    // scratch instead of the cached guardWhen and guardWhile bytes.
                    bool usePerInst = fCount > 0 && srcTok == 1 && srcExec == 1 && fi < plan.EdgeTgtCarriesTfData.Length && plan.EdgeTgtCarriesTfData[fi] == 1;
                    byte gWhenVal = usePerInst ? evalGuardByteAt(plan.GuardWhenCodeData, w, plan.whenOk[w], pS, edgeScratchTf, edgeScratchMeas, 0) : guardWhen[w];
                    byte gWhileVal = usePerInst ? evalGuardByteAt(plan.GuardWhileCodeData, w, plan.whileOk[w], pS, edgeScratchTf, edgeScratchMeas, 0) : guardWhile[w];
                    // A transfer can pay only into a target with no token now or next (tokS and
                    // tokN both at most 0). Non-transfer edges always pay.
                    bool pay = isXfer == 0 || (tokS[w] <= 0 && tokN[w] <= 0);
                    // One blocked target fails the whole edge.
                    if (pS[w] != 0 || !pay || gWhenVal == 0 || gWhileVal == 0 || workGate(effGate, w) == 0)
                    {
                        baseOk = 0;
                        break;
                    }
                }
            }

            edgeBaseOk[ei] = (byte)(srcTok == 1 && srcExec == 1 && baseOk == 1 ? 1 : 0);
            // Targets of a ready edge become pre-eligible so they receive an eligibility stamp
            // below, even if they were not requested directly.
            if (edgeBaseOk[ei] == 1)
            {
                if (plan.edgeIsSelfCycle[ei] == 1)
                    preElig[plan.edgeSrcWorkIdx[sb]] = 1;
                else
                    for (int k = 0; k < tl; k++)
                    {
                        int fi = tb + k;
                        if (plan.edgeTgtIsExit[fi] == 0)
                            preElig[plan.edgeTgtWorkIdx[fi]] = 1;
                    }
            }
        }

        // Stamps use the scan counter reduced modulo 2147483645, keeping them inside int range.
        // For example, scan 2147483650 stamps 5.
        long effNow = scanCounter % 2147483645L;
        for (int w = 0; w < nw; w++)
            eligScanNow[w] = preElig[w] == 0 ? -1L : (eligS[w] < 0 ? effNow : eligS[w]);

        for (int ei = 0; ei < ne; ei++)
        {
            // long.MaxValue marks an edge that cannot fire.
            if (plan.edgeIsExplicitReset[ei] == 1 || edgeBaseOk[ei] == 0)
            {
                edgeEligScratch[ei] = long.MaxValue;
                continue;
            }
            if (plan.edgeIsSelfCycle[ei] == 1)
            {
                int w = plan.edgeSrcWorkIdx[plan.edgeSrcStart[ei]];
                edgeEligScratch[ei] = eligScanNow[w] >= 0 ? eligScanNow[w] : effNow;
                continue;
            }
            int tb = plan.edgeTgtStart[ei];
            int tl = plan.edgeTgtLen[ei];
            bool found = false;
            long mx = long.MaxValue;
            for (int k = 0; k < tl; k++)
            {
                int fi = tb + k;
                if (plan.edgeTgtIsExit[fi] == 1) continue;
                long e = eligScanNow[plan.edgeTgtWorkIdx[fi]];
                long eNow = e >= 0 ? e : effNow;
                // The edge takes whichever stamp eligStampBeats prefers among its non-exit
                // targets. An edge with only exit targets falls back to effNow.
                if (!found || eligStampBeats(eNow, mx)) { mx = eNow; found = true; }
            }
            edgeEligScratch[ei] = found ? mx : effNow;
        }

        for (int w = 0; w < nw; w++)
        {
            // From here on startSig records only starts accepted in this pass, which later
            // candidates check to avoid double starts.
            startSig[w] = 0;
            candOrderScratch[w] = w;
        }
        // Edges are stored as negative values (edge 0 as -1, edge 2 as -3), so one array orders
        // works and edges together.
        for (int ei = 0; ei < ne; ei++)
            candOrderScratch[nw + ei] = -ei - 1;
        int candCount = nw + ne;
        // Candidates are processed in this sorted order, and earlier acceptances block later
        // candidates that conflict with them.
        sortCandidatesByOrder(candOrderScratch, candCount);

        for (int ci = 0; ci < candCount; ci++)
        {
            int cand = candOrderScratch[ci];
            if (cand >= 0)
            {
                int w = cand;
                // A work candidate is considered only if it was directly requested and no earlier
                // edge in the order has already started it.
                if (pS[w] != 0 || directStarts[w] != 1 || startSig[w] != 0 || guardWhen[w] != 1 || guardWhile[w] != 1 || workGate(effGate, w) != 1) continue;
                bool workAccept = true;

                if (includePassive)
                {
                    for (int li = 0; li < plan.passivePeers[w].Length; li++)
                    {
                        int v = plan.passivePeers[w][li];
                        // A passive peer blocks if its pS is 1, tActS is set, it started this
                        // pass, or it is re-arming (selfRearm without resetSig). It also blocks if
                        // it is latched or outputting without a handoff hold for this pair.
                        if (pS[v] == 1 || tActS[v] == 1 || startSig[v] == 1 || (selfRearm[v] == 1 && resetSig[v] == 0) || ((latS[v] == 1 || outS[v] == 1) && plan.passiveHoldHandoff[w][li] == 0)) { workAccept = false; break; }
                    }
                }

                for (int ai = 0; ai < plan.mutexLeft.Length; ai++)
                {
                    // Each mutex pair is matched in both directions; mPeer is -1 when w is on
                    // neither side.
                    int mPeer = plan.mutexLeft[ai] == w ? plan.mutexRight[ai] : plan.mutexRight[ai] == w ? plan.mutexLeft[ai] : -1;
                    // Unlike a passive peer, a mutex peer with pS 2 that still holds tokens also
                    // blocks.
                    if (mPeer >= 0 && (pS[mPeer] == 1 || tActS[mPeer] == 1 || (pS[mPeer] == 2 && tokS[mPeer] > 0) || startSig[mPeer] == 1 || (selfRearm[mPeer] == 1 && resetSig[mPeer] == 0))) { workAccept = false; break; }
                }

                // In each zone, members with pS 1, a start this pass, or an active re-arm count as
                // occupied.
                for (int gi = 0; gi < plan.zmCap.Length; gi++)
                {
                    bool isMem = false;
                    int eff = 0;
                    for (int mk = 0; mk < plan.zmMemLen[gi]; mk++)
                    {
                        int mem = plan.zmMembers[plan.zmMemStart[gi] + mk];
                        if (mem == w) isMem = true;
                        if (pS[mem] != 1 && startSig[mem] != 1 && !(selfRearm[mem] == 1 && resetSig[mem] == 0)) continue;
                        eff += 1;
                    }
                    // The limit is reached only if w is a member of the zone. For example, cap 2
                    // with two occupied members rejects w.
                    if (isMem && eff >= plan.zmCap[gi]) { workAccept = false; break; }
                }

                if (workAccept)
                {
                    // Setting startSig at once makes this start visible to the peer, mutex and
                    // zone checks of every later candidate.
                    acceptedStarts[w] = 1;
                    startSig[w] = 1;
                }
                continue;
            }

            int ei = -cand - 1;
            // Edges reuse the base OK from the readiness pass; it is not recomputed.
            if (plan.edgeIsExplicitReset[ei] == 1 || edgeBaseOk[ei] == 0) continue;
            int srcB = plan.edgeSrcStart[ei], srcLen = plan.edgeSrcLen[ei];
            int tgtB = plan.edgeTgtStart[ei], tgtL = plan.edgeTgtLen[ei];
            byte isXfer = plan.edgeIsTransfer[ei];
            bool accept = true;

            // A transfer source can be claimed by only one edge, so the first accepted transfer in
            // sorted order wins. Claims are not cleared in this method.
            if (isXfer == 1)
                for (int k = 0; k < srcLen; k++)
                    if (transferClaimed[plan.edgeSrcWorkIdx[srcB + k]] == 1)
                    {
                        accept = false;
                        break;
                    }

            if (accept && plan.edgeIsSelfCycle[ei] == 1)
            {
                int srcW = plan.edgeSrcWorkIdx[srcB];
                // A self-cycle whose source is already re-arming is not fired again.
                if (selfRearm[srcW] == 1)
                {
                    accept = false;
                }
            }

            if (accept && plan.edgeIsSelfCycle[ei] == 0)
            {
                for (int k = 0; k < tgtL; k++)
                {
                    int fi = tgtB + k;
                    if (plan.edgeTgtIsExit[fi] == 1) continue;
                    int tw = plan.edgeTgtWorkIdx[fi];
                    // A target already started this pass, directly or by an earlier edge, rejects
                    // the edge.
                    if (startSig[tw] == 1) { accept = false; break; }
                    for (int ai = 0; ai < plan.mutexLeft.Length; ai++)
                    {
                        int mPeer = plan.mutexLeft[ai] == tw ? plan.mutexRight[ai] : plan.mutexRight[ai] == tw ? plan.mutexLeft[ai] : -1;
                        if (mPeer < 0) continue;
                        // A mutex peer that this same edge would also start is a conflict, because
                        // both sides would start together.
                        bool peerHasNext = false;
                        for (int kk = 0; kk < tgtL; kk++)
                        {
                            int fi2 = tgtB + kk;
                            if (plan.edgeTgtIsExit[fi2] == 0 && plan.edgeTgtWorkIdx[fi2] == mPeer) { peerHasNext = true; break; }
                        }
                        // A pending peer (started this pass or re-arming) blocks only if its
                        // guards and gate would actually let it run.
                        if (peerHasNext || pS[mPeer] == 1 || tActS[mPeer] == 1 || (pS[mPeer] == 2 && tokS[mPeer] > 0) || (((pS[mPeer] == 0 && startSig[mPeer] == 1) || (selfRearm[mPeer] == 1 && resetSig[mPeer] == 0)) && guardWhen[mPeer] == 1 && guardWhile[mPeer] == 1 && workGate(effGate, mPeer) == 1)) { accept = false; break; }
                    }
                    if (includePassive)
                    {
                        for (int pp = 0; pp < plan.passivePeers[tw].Length; pp++)
                        {
                            int v = plan.passivePeers[tw][pp];
                            bool peerHasNext = false;
                            for (int kk = 0; kk < tgtL; kk++)
                            {
                                int fi2 = tgtB + kk;
                                if (plan.edgeTgtIsExit[fi2] == 0 && plan.edgeTgtWorkIdx[fi2] == v) { peerHasNext = true; break; }
                            }
                            // Passive peers follow the mutex rules above, but a peer holding
                            // tokens with pS 2 does not block. Instead, a latched or outputting
                            // peer blocks unless the pair has a handoff hold.
                            if (peerHasNext || pS[v] == 1 || tActS[v] == 1 || ((latS[v] == 1 || outS[v] == 1) && plan.passiveHoldHandoff[tw][pp] == 0) || (((pS[v] == 0 && startSig[v] == 1) || (selfRearm[v] == 1 && resetSig[v] == 0)) && guardWhen[v] == 1 && guardWhile[v] == 1 && workGate(effGate, v) == 1)) { accept = false; break; }
                        }
                    }
                }
            }

            if (accept)
                for (int gi = 0; gi < plan.zmCap.Length; gi++)
                {
                    int eff = 0;
                    for (int mk = 0; mk < plan.zmMemLen[gi]; mk++)
                    {
                        int mem = plan.zmMembers[plan.zmMemStart[gi] + mk];
                        bool hasNext = false;
                        for (int kk = 0; kk < tgtL; kk++)
                        {
                            int fi = tgtB + kk;
                            if (plan.edgeTgtIsExit[fi] == 0 && plan.edgeTgtWorkIdx[fi] == mem) { hasNext = true; break; }
                        }
                        // Members this edge would start count as occupied, alongside running and
                        // pending ones. Because the edge's own targets are included, the test is
                        // eff > cap; for example, cap 2 with one running member plus two targets
                        // gives 3 and rejects.
                        if (!hasNext && pS[mem] != 1 && !(((pS[mem] == 0 && startSig[mem] == 1) || (selfRearm[mem] == 1 && resetSig[mem] == 0)) && guardWhen[mem] == 1 && guardWhile[mem] == 1 && workGate(effGate, mem) == 1)) continue;
                        eff += 1;
                    }
                    if (eff > plan.zmCap[gi]) accept = false;
                }

            // Every edge's edgeFire was reset in the readiness pass, so rejected edges stay 0.
            edgeFire[ei] = (byte)(accept ? 1 : 0);
            if (accept)
            {
                if (isXfer == 1)
                    for (int k = 0; k < srcLen; k++)
                        transferClaimed[plan.edgeSrcWorkIdx[srcB + k]] = 1;
                // A self-cycle re-arms its source instead of setting startSig. While resetSig is
                // set it still fires but does not re-arm.
                if (plan.edgeIsSelfCycle[ei] == 1)
                {
                    int srcW = plan.edgeSrcWorkIdx[srcB];
                    if (resetSig[srcW] == 0)
                        selfRearm[srcW] = 1;
                }
                else
                {
                    for (int k = 0; k < tgtL; k++)
                    {
                        int fi = tgtB + k;
                        if (plan.edgeTgtIsExit[fi] == 0)
                        {
                            int tw = plan.edgeTgtWorkIdx[fi];
                            startSig[tw] = 1;
                            if (fCount > 0 && fi < plan.EdgeTgtCarriesTfData.Length && plan.EdgeTgtCarriesTfData[fi] == 1)
                            {
                                // The guards of data-carrying targets were evaluated per instance
                                // above and may differ from the cached bytes. They are forced to 1
                                // so the start is not blocked by the cached values.
                                guardWhen[tw] = 1;
                                guardWhile[tw] = 1;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Computes work w's next latch-defense state from the current-state arrays (S suffix) into the
    /// next-state arrays (N suffix) and returns the auto-unlatch flag.
    /// </summary>
    internal byte applyLatchDefensePreOutput(int w, byte lm, byte whl, byte effGate,
        int[] exS, int[] exN, byte[] latS, byte[] edS, byte[] edN, byte[] plS, byte[] plN,
        byte[] lrS, byte[] lrN, int[] bgS, int[] bgN)
    {
        // With lm 0 every next-state value is cleared and no unlatch is requested.
        if (lm == 0)
        {
            edN[w] = 0;
            plN[w] = 0;
            lrN[w] = 0;
            bgN[w] = 0;
            return 0;
        }
        // State carries over only while w is latched, its execution count is positive and
        // unchanged from current to next, and there is no unlatchAuth. Otherwise rise, rlNow, rr
        // and bg restart at 0.
        bool acqNow = exS[w] > 0 && exN[w] == exS[w] && latS[w] == 1 && unlatchAuth[w] == 0;
        byte rise = acqNow ? edS[w] : (byte)0;
        byte rlNow = acqNow ? plS[w] : (byte)0;
        byte rr = acqNow ? lrS[w] : (byte)0;
        int bg = acqNow ? bgS[w] : 0;
        // triggerMet needs whl 1, an open gate and no faultHs03 on w.
        bool triggerMet = whl == 1 && effGate == 1 && faultHs03[w] == 0;
        // fire means a carried-over rising flag persisted while the trigger is not met.
        bool fire = acqNow && rise == 1 && !triggerMet;
        // bg counts fires only when rlNow is set and saturates at int.MaxValue; for example, 7
        // becomes 8, while int.MaxValue stays.
        int bgPlus = fire && rlNow == 1 ? (bg >= int.MaxValue - 1 ? int.MaxValue : bg + 1) : bg;
        int resumeTokSnap = resumeTokScratch[w];
        // sameTick is set when the resume snapshot is positive and equals the updated count, the
        // trigger is met, and there was no fire. For example, snapshot 8, bgPlus 8 and triggerMet
        // give sameTick.
        bool sameTick = resumeTokSnap > 0 && resumeTokSnap == bgPlus && triggerMet && !fire;
        // By precedence this is (rr and not sameTick) or fire, so a fire always unlatches and
        // sameTick only suppresses a carried-over rr.
        byte autoUnlatch = (byte)(rr == 1 && !sameTick || fire ? 1 : 0);
        edN[w] = rise;
        // The next-state value records whether the trigger was met this time.
        plN[w] = (byte)(triggerMet ? 1 : 0);
        lrN[w] = autoUnlatch;
        bgN[w] = bgPlus;
        return autoUnlatch;
    }
}
