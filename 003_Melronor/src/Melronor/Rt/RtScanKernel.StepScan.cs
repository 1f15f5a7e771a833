using System;
using System.Threading;

namespace Melronor.Rt;

public sealed partial class RtScanKernel
{
    /// <summary>
    /// Builds a kernel for a compiled plan: every buffer is allocated here, once, at the size the
    /// plan's tables give, and the state is reset to the plan's initial values. Scans allocate
    /// nothing after this.
    /// </summary>
    internal static RtScanKernel create(ExecPlan plan)
    {
        var k = new RtScanKernel();
        k.plan = plan;
        int nw = plan.WorkCount, ne = plan.EdgeCount;
        k.wCount = nw;
        k.cCount = plan.callCallerIdx.Length;
        k.srcTotal = plan.edgeSrcWorkIdx.Length;
        k.flwCount = plan.FlowCount;
        k.fCount = plan.TokenFieldInitData.Length;
        k.fStride = k.fCount;
        k.phaseBuf0 = new byte[nw]; k.phaseBuf1 = new byte[nw]; k.initFinBuf0 = new byte[nw]; k.initFinBuf1 = new byte[nw];
        k.outputBuf0 = new byte[nw]; k.outputBuf1 = new byte[nw]; k.latchBuf0 = new byte[nw]; k.latchBuf1 = new byte[nw];
        k.elapsedBuf0 = new long[nw]; k.elapsedBuf1 = new long[nw]; k.tokenBuf0 = new int[nw]; k.tokenBuf1 = new int[nw];
        k.tokSpecBuf0 = new int[nw]; k.tokSpecBuf1 = new int[nw]; k.execIdBuf0 = new int[nw]; k.execIdBuf1 = new int[nw];
        k.prevExecIdBuf0 = new int[nw]; k.prevExecIdBuf1 = new int[nw]; k.permitBuf0 = new byte[nw]; k.permitBuf1 = new byte[nw];
        k.everDrivenBuf0 = new byte[nw]; k.everDrivenBuf1 = new byte[nw]; k.prevLatchPermBuf0 = new byte[nw]; k.prevLatchPermBuf1 = new byte[nw];
        k.latchReqBuf0 = new byte[nw]; k.latchReqBuf1 = new byte[nw]; k.blockGenBuf0 = new int[nw]; k.blockGenBuf1 = new int[nw];
        k.eligScanBuf0 = new long[nw]; k.eligScanBuf1 = new long[nw]; k.pulseOnBuf0 = new byte[nw]; k.pulseOnBuf1 = new byte[nw];
        k.pulseEtBuf0 = new long[nw]; k.pulseEtBuf1 = new long[nw]; k.pulseLockBuf0 = new byte[nw]; k.pulseLockBuf1 = new byte[nw];
        k.pulseExpBuf0 = new byte[nw]; k.pulseExpBuf1 = new byte[nw]; k.normDrvBuf0 = new byte[nw]; k.normDrvBuf1 = new byte[nw];
        k.tailActBuf0 = new byte[nw]; k.tailActBuf1 = new byte[nw]; k.tailEtBuf0 = new long[nw]; k.tailEtBuf1 = new long[nw];
        k.wSnsFlagsBuf0 = new byte[nw]; k.wSnsFlagsBuf1 = new byte[nw]; k.wSnsTonBuf0 = new int[nw]; k.wSnsTonBuf1 = new int[nw];
        k.wSnsExBuf0 = new int[nw]; k.wSnsExBuf1 = new int[nw];
        k.startSig = new byte[nw]; k.transferClaimed = new byte[nw]; k.directStarts = new byte[nw]; k.acceptedStarts = new byte[nw];
        k.resetSig = new byte[nw]; k.selfRearm = new byte[nw]; k.mutexOk = new byte[nw]; k.callsDone = new byte[nw];
        k.unlatchAuth = new byte[nw]; k.faultHs03 = new byte[nw]; k.sysTokBuf = new byte[nw];
        k.tokMid = new int[nw]; k.tokSpecMid = new int[nw];
        k.guardWhen = new byte[nw]; k.guardSkip = new byte[nw]; k.guardWhile = new byte[nw];
        k.preElig = new byte[nw]; k.eligScanNow = new long[nw]; k.resumeTokScratch = new int[nw]; k.zmOrderScratch = new int[nw];
        k.doneNow = new byte[nw]; k.normDoneNow = new byte[nw]; k.midTailAct = new byte[nw];
        k.edgeFire = new byte[ne]; k.edgeBaseOk = new byte[ne]; k.edgeEligScratch = new long[ne];
        k.edgeConsumedExec = new int[k.srcTotal];
        k.candOrderScratch = new int[nw + ne];
        k.zmActive = new int[plan.ZoneMutexCount];
        k.callPhaseBuf = new byte[k.cCount]; k.callTgtExecBuf = new int[k.cCount]; k.callCmdExecBuf = new int[k.cCount];
        k.cSenseFlagsBuf = new byte[k.cCount]; k.cSenseTonMsBuf = new int[k.cCount]; k.cSenseExecPrevBuf = new int[k.cCount];
        k.guardCall = new byte[k.cCount]; k.guardCallWhile = new byte[k.cCount];
        k.flowTokBuf = new byte[k.flwCount];
        k.tokenFields = new int[k.fCount];
        k.workTokenFields = new int[nw * k.fStride]; k.workWriteMask = new byte[nw * k.fStride];
        k.workFieldOwn = new byte[nw * k.fStride]; k.workFieldMeas = new byte[nw * k.fStride];
        k.edgeScratchTf = new int[k.fCount]; k.edgeScratchOwn = new byte[k.fCount]; k.edgeScratchMeas = new byte[k.fCount];
        k.evalStack = new int[plan.GuardStackDepth + 1]; k.evalMeasStack = new byte[plan.GuardStackDepth + 1];
        k.cmdRing = new long[64]; k.mailboxRing = new long[16]; k.ackRing = new long[16]; k.evtRing = new long[128];
        k.resetState();
        return k;
    }

    /// <summary>
    /// True when every call slot of caller w has succeeded; a work without calls is always done.
    /// </summary>
    internal bool ownCallsSucceeded(int w)
    {
        for (int k = 0; k < cCount; k++)
            if (plan.callCallerIdx[k] == w && callPhaseBuf[k] != (byte)CallPhase.Succeeded) return false;
        return true;
    }

    /// <summary>
    /// One sensing step of a sensor slot (kind 2 latch, 1 delayed, 0 immediate), as the IR's
    /// timer stage steps it; flags pack execution, gate, raw, hold and validity (16).
    /// </summary>
    internal (byte, byte, int, int) senseStep(byte contact, byte kind, int delayMs, bool sv, bool raw, int execId, bool permit, byte flags, int tonMs, int execPrev)
    {
        bool goPrev = (flags & 1) != 0, gatePrev = (flags & 2) != 0, rawPrev = (flags & 4) != 0, held = (flags & 8) != 0, prevSv = (flags & 16) != 0;
        byte svBit = (byte)(sv ? 16 : 0);
        int dtMs = (int)(plan.scanPeriodNs / 1000000L);
        if (kind == 2) return Melronor.Ir.ClosedInitialGuard.latchSensingStep(contact, delayMs, dtMs, sv, raw, false, true, execId, permit, false, tonMs, execPrev, goPrev, gatePrev, rawPrev, held, prevSv, svBit, null);
        if (kind == 1) return Melronor.Ir.ClosedInitialGuard.delayedSensingStep(contact, delayMs, dtMs, sv, raw, true, execId, permit, false, false, tonMs, execPrev, goPrev, gatePrev, rawPrev, prevSv, svBit, null);
        return Melronor.Ir.ClosedInitialGuard.immediateSensingStep(contact, sv, raw, true, execId, false, rawPrev, held, prevSv, svBit, null);
    }

    /// <summary>
    /// Steps Going work w's own sensor and the inputs of the running calls that observe it; true
    /// while one of them has not reported (an unmeasured input never does), so w does not finish.
    /// </summary>
    internal bool sensorsHold(int w, bool permit, bool timeUp, int ex, bool c0)
    {
        bool hold = false;
        if (plan.WorkHasOwnSensorData[w] == 1)
        {
            byte[] fS = c0 ? wSnsFlagsBuf0 : wSnsFlagsBuf1, fN = c0 ? wSnsFlagsBuf1 : wSnsFlagsBuf0;
            int[] tS = c0 ? wSnsTonBuf0 : wSnsTonBuf1, tN = c0 ? wSnsTonBuf1 : wSnsTonBuf0, xS = c0 ? wSnsExBuf0 : wSnsExBuf1, xN = c0 ? wSnsExBuf1 : wSnsExBuf0;
            var r = senseStep(plan.WorkSenseContactData[w], plan.WorkSenseKindData[w], plan.WorkSenseDelayMsData[w], plan.WorkSensorSvData[w] == 1, plan.WorkSensorRawData[w] == 1, ex, permit, fS[w], tS[w], xS[w]);
            fN[w] = r.Item2; tN[w] = r.Item3; xN[w] = r.Item4;
            hold = r.Item1 != 1;
        }
        for (int j = 0; j < plan.WorkObsCallLenData[w]; j++)
        {
            int k = plan.ObsCallSlotsData[plan.WorkObsCallStartData[w] + j];
            if (callPhaseBuf[k] != (byte)CallPhase.Running) continue;
            var r = senseStep(plan.CallSenseContactData[k], plan.CallSenseKindData[k], plan.CallSenseDelayMsData[k], plan.CallSensorSnapModeData[k] != 0, plan.CallSensorSnapModeData[k] == 2, callTgtExecBuf[k], timeUp, cSenseFlagsBuf[k], cSenseTonMsBuf[k], cSenseExecPrevBuf[k]);
            cSenseFlagsBuf[k] = r.Item2; cSenseTonMsBuf[k] = r.Item3; cSenseExecPrevBuf[k] = r.Item4;
            if (r.Item1 != 1) hold = true;
        }
        return hold;
    }

    /// <summary>
    /// Puts work w into Going in the next-state buffers with a fresh execution id, and clears its
    /// call slots so the new execution issues its calls again.
    /// </summary>
    internal void startWork(int w, int[] exS, byte[] pN, long[] elN, int[] exN, byte[] ifN)
    {
        pN[w] = 1; elN[w] = 0L; exN[w] = exS[w] + 1; ifN[w] = 0;
        for (int k = 0; k < cCount; k++)
            if (plan.callCallerIdx[k] == w) callPhaseBuf[k] = (byte)CallPhase.Unissued;
    }

    /// <summary>
    /// Work w, started by this scan's start freeze (a fresh execution id, Going), finishes in its
    /// start scan as the IR's TryCompleteWork finishes it: without duration, own sensor or calls and
    /// not barred by the IR (WorkForbidInstant); at a sink or scrap work its part leaves there.
    /// </summary>
    internal void completeAtStart(int w, int[] exS, int[] exN, byte[] pS, byte[] pN, long[] elN, int[] tokN, int[] specN)
    {
        if (pN[w] != 1 || exN[w] == exS[w] || plan.durationNs[w] > 0L || plan.WorkForbidInstantData[w] == 1 || plan.WorkHasOwnSensorData[w] == 1 || !ownCallsSucceeded(w)) return;
        pN[w] = 2; elN[w] = 0L; doneNow[w] = 1;
        completeWorkEffects(w, pS, tokN, specN, false);
    }

    /// <summary>
    /// A fired transfer edge whose source holds a part (selectEdgeRep) hands it over as the IR
    /// does: the other sources' written fields merge into the representative's, every non-exit
    /// target takes its token and fields, an exit target counts an exit, and the sources not
    /// started again give theirs up. With no part held (a round with no product) the targets
    /// take the first source's fields only (buildEdgeScratchTf's fallback).
    /// </summary>
    internal void handOverEdgeToken(int e, int[] tokS, int[] specS, int[] tokN, int[] specN)
    {
        var (bi, bt, bs) = selectEdgeRep(e, tokS, specS);
        int a = plan.EdgeChosenStartData[e], l = plan.EdgeChosenLenData[e];
        if (l == 0) return;
        int rep = plan.EdgeChosenWorkIdxData[a + Math.Max(bi, 0)];
        for (int k = 0; k < l; k++) copyWmFilteredTf(plan.EdgeChosenWorkIdxData[a + k], rep);
        for (int k = 0; k < plan.edgeTgtLen[e]; k++)
        {
            int fi = plan.edgeTgtStart[e] + k, t = plan.edgeTgtWorkIdx[fi];
            if (plan.edgeTgtIsExit[fi] == 1) { if (bi >= 0) exitCounter = exitCounter >= int.MaxValue - 1 ? int.MaxValue : exitCounter + 1; continue; }
            if (bi >= 0) { tokN[t] = bt; specN[t] = bs; }
            copyFullTf(rep, t, false);
        }
        if (bi < 0) return;
        for (int k = 0; k < l; k++)
        {
            int sw = plan.EdgeChosenWorkIdxData[a + k];
            if (startSig[sw] == 1 || selfRearm[sw] == 1) continue;
            tokN[sw] = 0; specN[sw] = 0;
            resetWorkTokenFieldsToInit(sw);
        }
    }

    /// <summary>
    /// When work s has started this scan (a fresh execution id, Going or already finished in its
    /// start scan), its Finished mutex peer p goes back to Ready.
    /// </summary>
    internal void resetFinishedMutexPeer(int s, int p, int[] exS, int[] exN, byte[] pN, long[] elN)
    {
        if (exN[s] != exS[s] && pN[p] == 2) { pN[p] = 0; elN[p] = 0L; }
    }

    /// <summary>
    /// Runs one scan: the plan's instruction stream is walked in order, every stage reading the
    /// current buffers as the snapshot and writing the next ones, which become current at the
    /// epilogue. The system-token steps evaluate each work's guards, a fired transfer hands its part
    /// over (handOverEdgeToken), a started side re-arms its mutex peer; stages this profile gives no
    /// state of their own (the mutex and zone pair steps, which the batch arbitration already
    /// enforces) pass through.
    /// </summary>
    internal void stepScan()
    {
        bool c0 = Volatile.Read(ref curBuf) == 0;
        byte[] pS = c0 ? phaseBuf0 : phaseBuf1, pN = c0 ? phaseBuf1 : phaseBuf0;
        byte[] ifS = c0 ? initFinBuf0 : initFinBuf1, ifN = c0 ? initFinBuf1 : initFinBuf0;
        byte[] outS = c0 ? outputBuf0 : outputBuf1, outN = c0 ? outputBuf1 : outputBuf0;
        byte[] latS = c0 ? latchBuf0 : latchBuf1, latN = c0 ? latchBuf1 : latchBuf0;
        long[] elS = c0 ? elapsedBuf0 : elapsedBuf1, elN = c0 ? elapsedBuf1 : elapsedBuf0;
        int[] tokS = c0 ? tokenBuf0 : tokenBuf1, tokN = c0 ? tokenBuf1 : tokenBuf0;
        int[] specS = c0 ? tokSpecBuf0 : tokSpecBuf1, specN = c0 ? tokSpecBuf1 : tokSpecBuf0;
        int[] exS = c0 ? execIdBuf0 : execIdBuf1, exN = c0 ? execIdBuf1 : execIdBuf0;
        long[] eligS = c0 ? eligScanBuf0 : eligScanBuf1, eligN = c0 ? eligScanBuf1 : eligScanBuf0;
        byte[] tActS = c0 ? tailActBuf0 : tailActBuf1;
        byte[] edS = c0 ? everDrivenBuf0 : everDrivenBuf1, edN = c0 ? everDrivenBuf1 : everDrivenBuf0;
        byte[] plS = c0 ? prevLatchPermBuf0 : prevLatchPermBuf1, plN = c0 ? prevLatchPermBuf1 : prevLatchPermBuf0;
        byte[] lrS = c0 ? latchReqBuf0 : latchReqBuf1, lrN = c0 ? latchReqBuf1 : latchReqBuf0;
        int[] bgS = c0 ? blockGenBuf0 : blockGenBuf1, bgN = c0 ? blockGenBuf1 : blockGenBuf0;
        Array.Copy(pS, pN, wCount); Array.Copy(ifS, ifN, wCount); Array.Copy(outS, outN, wCount); Array.Copy(latS, latN, wCount);
        Array.Copy(elS, elN, wCount); Array.Copy(tokS, tokN, wCount); Array.Copy(specS, specN, wCount); Array.Copy(exS, exN, wCount);
        Array.Copy(c0 ? wSnsFlagsBuf0 : wSnsFlagsBuf1, c0 ? wSnsFlagsBuf1 : wSnsFlagsBuf0, wCount); Array.Copy(c0 ? wSnsTonBuf0 : wSnsTonBuf1, c0 ? wSnsTonBuf1 : wSnsTonBuf0, wCount); Array.Copy(c0 ? wSnsExBuf0 : wSnsExBuf1, c0 ? wSnsExBuf1 : wSnsExBuf0, wCount);
        Instr[] code = plan.code;
        long dt = plan.scanPeriodNs;
        for (int pc = 0; pc < code.Length; pc++)
        {
            Instr ins = code[pc];
            switch (ins.op)
            {
                case RtLimits.OP_B0_FRACTAL_SYS_TOK:
                    // Each work's guards are read off the scan's snapshot before any stage runs.
                    guardWhen[ins.dst] = evalGuardForWork(plan.GuardWhenCodeData, ins.dst, plan.whenOk[ins.dst], pS);
                    guardSkip[ins.dst] = evalGuardForWork(plan.GuardSkipCodeData, ins.dst, plan.skipWhen[ins.dst], pS);
                    guardWhile[ins.dst] = evalGuardForWork(plan.GuardWhileCodeData, ins.dst, plan.whileOk[ins.dst], pS);
                    break;
                case RtLimits.OP_B2A_FRACTAL_CALL_COMPLETE:
                    // A running call succeeds once its observed work has finished the execution the
                    // call started on the target.
                    if (callPhaseBuf[ins.c] == (byte)CallPhase.Running && pS[ins.b] == 2 && exS[ins.a] == callTgtExecBuf[ins.c])
                        callPhaseBuf[ins.c] = (byte)CallPhase.Succeeded;
                    break;
                case RtLimits.OP_B2A_FRACTAL_TIMER:
                {
                    int w = ins.dst;
                    if (pS[w] == 1)
                    {
                        long el = elS[w] + dt;
                        elN[w] = el;
                        // A Going work finishes when its duration has run out, all its calls
                        // have succeeded and no sensor of its own or of a running call holds it.
                        bool permit = el >= plan.durationNs[w] && ownCallsSucceeded(w);
                        if (!sensorsHold(w, permit, el >= plan.durationNs[w], exS[w], c0) && permit)
                        {
                            pN[w] = 2;
                            doneNow[w] = 1;
                            completeWorkEffects(w, pS, tokN, specN, false);
                        }
                    }
                    break;
                }
                case RtLimits.OP_B2B_FRACTAL_BATCH_ARBITRATE:
                    // The stimulus works are requested on the first scan only.
                    if (scanCounter == 0L && plan.defaultStimWorkIdx >= 0) startSig[plan.defaultStimWorkIdx] = 1;
                    if (scanCounter == 0L) foreach (int sw in plan.defaultStimWorkIdxs) startSig[sw] = 1;
                    batchArbitrate(ins.dst, ins.a, true, 1, pS, ifS, tokS, tokN, specS, exS, latS, outS, eligS, tActS);
                    Array.Copy(eligScanNow, eligN, wCount);
                    break;
                case RtLimits.OP_B3_FRACTAL_APPLY_EDGE:
                    // A fired edge consumes the executions its sources have completed; a fired
                    // transfer or reset edge puts its finished sources back to Ready (a reset all
                    // of them, a token start those that held no part), and a transfer hands its part over.
                    if (edgeFire[ins.dst] == 1)
                    {
                        for (int k = 0; k < plan.edgeSrcLen[ins.dst]; k++)
                        {
                            int src = plan.edgeSrcWorkIdx[plan.edgeSrcStart[ins.dst] + k];
                            edgeConsumedExec[plan.edgeSrcStart[ins.dst] + k] = exS[src];
                            if ((plan.edgeIsTransfer[ins.dst] == 1 || plan.edgeIsReset[ins.dst] != 0) && pN[src] == 2 && (tokS[src] <= 0 || plan.edgeIsReset[ins.dst] != 0)) { pN[src] = 0; elN[src] = 0L; }
                        }
                        if (plan.edgeIsTransfer[ins.dst] == 1) handOverEdgeToken(ins.dst, tokS, specS, tokN, specN);
                    }
                    break;
                case RtLimits.OP_B3_FRACTAL_FREEZE_STARTED:
                    for (int w = 0; w < ins.dst; w++)
                        if ((startSig[w] == 1 && pS[w] == 0) || (selfRearm[w] == 1 && pS[w] == 2))
                            startWork(w, exS, pN, elN, exN, ifN);
                    for (int w = 0; w < ins.dst; w++) completeAtStart(w, exS, exN, pS, pN, elN, tokN, specN);
                    break;
                case RtLimits.OP_B3_FRACTAL_MUTEX_PEER_RESET:
                    // A side started this scan puts its Finished peer back to Ready (A <|> B
                    // re-arm each other); a side a call starts does so at its dispatch.
                    resetFinishedMutexPeer(ins.dst, ins.a, exS, exN, pN, elN);
                    resetFinishedMutexPeer(ins.a, ins.dst, exS, exN, pN, elN);
                    break;
                case RtLimits.OP_B3_FRACTAL_EXPLICIT_RESET:
                {
                    // An explicit reset needs every source started this scan; a ds2/v2 token reset
                    // needs any one of them. The finished targets go back to Ready.
                    int e = ins.dst, sb = plan.edgeSrcStart[e], sl = plan.edgeSrcLen[e];
                    bool any = false, all = sl > 0;
                    for (int k = 0; k < sl; k++)
                    {
                        if (startSig[plan.edgeSrcWorkIdx[sb + k]] == 1) any = true; else all = false;
                    }
                    if (ins.a == 1 && ins.b == 1 ? any : all)
                        for (int k = 0; k < plan.edgeTgtLen[e]; k++)
                        {
                            int fi = plan.edgeTgtStart[e] + k;
                            int t = plan.edgeTgtWorkIdx[fi];
                            if (plan.edgeTgtIsExit[fi] == 0 && pN[t] == 2) { pN[t] = 0; elN[t] = 0L; }
                        }
                    break;
                }
                case RtLimits.OP_B3_FRACTAL_CALL_DISPATCH:
                {
                    // A Going caller issues a call once its guard holds, its predecessor calls have
                    // succeeded and the target is Ready; the target starts and the call runs with
                    // its execution id.
                    int w = ins.dst, t = ins.a, k = ins.c;
                    if (pN[w] != 1 || callPhaseBuf[k] != (byte)CallPhase.Unissued || pN[t] != 0) break;
                    // The call's own when guard holds it, read in the caller's token block.
                    guardCall[k] = evalGuardByteAt(plan.CallGuardCodeData, k, plan.callGuardOk[k], pS, workTokenFields, workFieldMeas, w * fStride);
                    if (guardCall[k] == 0) break;
                    // The target's own when and while guards hold it as well, read in the block it borrows (EvaluateGuardByte).
                    if (RuntimePlans.ScanHelpers.EvaluateGuardByte(this, pS, w, t, plan.WorkIsProductCommand[t] == 1, false, plan.GuardWhenCodeData, guardWhen[t]) == 0 || RuntimePlans.ScanHelpers.EvaluateGuardByte(this, pS, w, t, plan.WorkIsProductCommand[t] == 1, false, plan.GuardWhileCodeData, guardWhile[t]) == 0) break;
                    bool predsDone = true;
                    for (int p = 0; p < plan.callPredLen[k]; p++)
                        if (callPhaseBuf[plan.callPredSlots[plan.callPredStart[k] + p]] != (byte)CallPhase.Succeeded) predsDone = false;
                    if (!predsDone) break;
                    // Its passive peers idle: not Going, started or in their tail, holding no latch or output the resource cannot hand over (the ST's call dispatch).
                    for (int pp = 0; pp < plan.passivePeers[t].Length; pp++)
                    {
                        int v = plan.passivePeers[t][pp];
                        if (pS[v] == 1 || pN[v] == 1 || tActS[v] == 1 || ((latS[v] == 1 || outS[v] == 1) && plan.passiveHoldHandoff[t][pp] == 0)) predsDone = false;
                    }
                    // Its mutex peers free, as the batch arbitration judges a direct start's: not Going, started, in their tail or Finished holding a token.
                    for (int m = 0; m < plan.mutexLeft.Length; m++)
                    {
                        int v = plan.mutexLeft[m] == t ? plan.mutexRight[m] : plan.mutexRight[m] == t ? plan.mutexLeft[m] : -1;
                        if (v >= 0 && (pS[v] == 1 || pN[v] == 1 || tActS[v] == 1 || (pS[v] == 2 && tokS[v] > 0))) predsDone = false;
                    }
                    if (!predsDone) break;
                    startWork(t, exS, pN, elN, exN, ifN);
                    for (int m = 0; m < plan.mutexLeft.Length; m++)
                        if (plan.mutexLeft[m] == t || plan.mutexRight[m] == t) resetFinishedMutexPeer(t, plan.mutexLeft[m] == t ? plan.mutexRight[m] : plan.mutexLeft[m], exS, exN, pN, elN);
                    callTgtExecBuf[k] = exN[t];
                    callCmdExecBuf[k] = exN[w];
                    callPhaseBuf[k] = (byte)CallPhase.Running;
                    break;
                }
                case RtLimits.OP_B4_FRACTAL_OUTPUT:
                {
                    // A Going work drives its output; a latch (kind 1) keeps it while Finished,
                    // unless the latch defense releases it (applyLatchDefensePreOutput).
                    int w = ins.dst;
                    byte unlatch = applyLatchDefensePreOutput(w, (byte)(ins.a == 1 ? 1 : 0), guardWhile[w], 1, exS, exN, latS, edS, edN, plS, plN, lrS, lrN, bgS, bgN);
                    latN[w] = (byte)(ins.a == 1 && pN[w] == 2 && unlatch == 0 ? 1 : 0);
                    outN[w] = (byte)(pN[w] == 1 || latN[w] == 1 ? 1 : 0);
                    break;
                }
                case RtLimits.OP_B5_FRACTAL_COMMIT_EDGE:
                    edgeFire[ins.dst] = 0;
                    break;
                case RtLimits.OP_B6_EPILOGUE:
                    for (int w = 0; w < ins.dst; w++)
                    {
                        startSig[w] = 0; directStarts[w] = 0; acceptedStarts[w] = 0;
                        transferClaimed[w] = 0; selfRearm[w] = 0; resetSig[w] = 0;
                    }
                    Volatile.Write(ref curBuf, c0 ? 1 : 0);
                    scanCounter = scanCounter + 1L;
                    break;
                default:
                    break;
            }
        }
    }
}
