/*
 * Evaluates guard and assignment bytecode on a stack that pairs each value with a measured flag,
 * and stores each work's token fields as a slice that starts at w * fStride in the shared arrays
 * workTokenFields, workWriteMask, workFieldOwn and workFieldMeas. The reset, copy and effect
 * methods read and write those slices. buildEdgeScratchTf merges the slices of an edge's source
 * works into the edgeScratch arrays, and evalProgram can then read either source through its
 * buffer arguments. Completed works run their token assignments and may emit an event into a fixed
 * 128-slot ring, while commands enter a 64-slot ring. resetState fills both halves of every double
 * buffer with the same values, and candOrEdgeBeats with sortCandidatesByOrder sets a total order
 * over mixed work and edge candidates.
 */
using System;
using System.Threading;

namespace Melronor.Rt
{
    public sealed partial class RtScanKernel
    {
        // Returns packed (i:int, x:byte)
        internal (int, byte) evalProgram(int[] code, byte[] pSnap, int[] tfBuf, byte[] measBuf, int tfBase)
        {
            // Reads code as (opcode, operand) pairs. A flag of 0 in evalMeasStack marks its value
            // as unknown. A trailing unpaired element is ignored because the loop needs both pc
            // and pc + 1. Unlisted opcodes are skipped and leave the stack as it was. Binary
            // opcodes need two entries already pushed, and opcode 10 needs one.
            int sp = 0;
            int pc = 0;
            while (pc + 1 < code.Length)
            {
                int op = code[pc], k = code[pc + 1];
                switch (op)
                {
                    // Opcode 0 pushes the operand itself as a measured constant.
                    case 0:
                        evalStack[sp] = k;
                        evalMeasStack[sp] = 1;
                        sp = sp + 1;
                        break;
                    // Opcode 1 pushes 1 when pSnap[k] equals 2 and 0 otherwise, and the result is
                    // always measured.
                    case 1:
                        evalStack[sp] = pSnap[k] == 2 ? 1 : 0;
                        evalMeasStack[sp] = 1;
                        sp = sp + 1;
                        break;
                    // Opcode 2 reads field k at offset tfBase from the caller's buffers, so one
                    // program can run against any work's slice or against the edge scratch arrays.
                    case 2:
                        evalStack[sp] = tfBuf[tfBase + k];
                        evalMeasStack[sp] = measBuf[tfBase + k];
                        sp = sp + 1;
                        break;
                    // Opcode 3 reads index k of the live work arrays directly and ignores tfBase.
                    case 3:
                        evalStack[sp] = workTokenFields[k];
                        evalMeasStack[sp] = workFieldMeas[k];
                        sp = sp + 1;
                        break;
                    case 10:
                        // Negates in place and keeps the measured flag, so negating an unknown
                        // entry still gives an unknown one.
                        evalStack[sp - 1] = evalStack[sp - 1] == 0 ? 1 : 0;
                        break;
                    case 11:
                    {
                        // Three-valued AND of the two top entries. Either way the result replaces
                        // the deeper entry.
                        sp = sp - 1;
                        int s1 = evalStack[sp - 1]; byte m1 = evalMeasStack[sp - 1];
                        int s2 = evalStack[sp]; byte m2 = evalMeasStack[sp];
                        // A measured zero on either side decides the result as measured false,
                        // even when the other side is unknown. For example, (1, unmeasured) AND
                        // (0, measured) gives (0, measured).
                        if ((m1 != 0 && s1 == 0) || (m2 != 0 && s2 == 0))
                        {
                            evalStack[sp - 1] = 0; evalMeasStack[sp - 1] = 1;
                        }
                        else if (m1 != 0 && m2 != 0)
                        {
                            evalStack[sp - 1] = 1; evalMeasStack[sp - 1] = 1;
                        }
                        else
                        {
                            // At least one side is unknown and neither is a measured false, so the
                            // result is unknown.
                            evalStack[sp - 1] = 0; evalMeasStack[sp - 1] = 0;
                        }
                        break;
                    }
                    case 12:
                    {
                        // Three-valued OR: a measured non-zero on either side gives measured true,
                        // both measured and both zero gives measured false, and anything else is
                        // unknown.
                        sp = sp - 1;
                        int s1 = evalStack[sp - 1]; byte m1 = evalMeasStack[sp - 1];
                        int s2 = evalStack[sp]; byte m2 = evalMeasStack[sp];
                        if ((m1 != 0 && s1 != 0) || (m2 != 0 && s2 != 0))
                        {
                            evalStack[sp - 1] = 1; evalMeasStack[sp - 1] = 1;
                        }
                        else if (m1 != 0 && m2 != 0)
                        {
                            evalStack[sp - 1] = 0; evalMeasStack[sp - 1] = 1;
                        }
                        else
                        {
                            evalStack[sp - 1] = 0; evalMeasStack[sp - 1] = 0;
                        }
                        break;
                    }
                    case 20: case 21: case 22: case 23: case 24: case 25:
                    {
                        // Comparisons pop the top entry b and compare it with the entry below it,
                        // a. Pushing x then y and running opcode 22 therefore tests x < y. If
                        // either side is unknown, the result is an unmeasured 0.
                        sp = sp - 1;
                        byte m = (byte)(evalMeasStack[sp - 1] & evalMeasStack[sp]);
                        if (m == 0)
                        {
                            evalStack[sp - 1] = 0; evalMeasStack[sp - 1] = 0;
                        }
                        else
                        {
                            int a = evalStack[sp - 1], b = evalStack[sp];
                            int r;
                            switch (op)
                            {
                                case 20: r = a == b ? 1 : 0; break;
                                case 21: r = a != b ? 1 : 0; break;
                                case 22: r = a < b ? 1 : 0; break;
                                case 23: r = a <= b ? 1 : 0; break;
                                case 24: r = a > b ? 1 : 0; break;
                                default: r = a >= b ? 1 : 0; break;
                            }
                            evalStack[sp - 1] = r; evalMeasStack[sp - 1] = 1;
                        }
                        break;
                    }
                    case 30: case 31: case 32:
                    {
                        sp = sp - 1;
                        // Arithmetic always computes a value but ANDs the two flags, so one
                        // unknown operand makes the result unknown.
                        byte m = (byte)(evalMeasStack[sp - 1] & evalMeasStack[sp]);
                        int a = evalStack[sp - 1], b = evalStack[sp];
                        int r;
                        switch (op)
                        {
                            case 30: r = a + b; break;
                            case 31: r = a - b; break;
                            // A zero divisor yields 0. Widening to long avoids the exception that
                            // int.MinValue % -1 would raise in int arithmetic, and gives 0 there.
                            default: r = b == 0 ? 0 : (int)((long)a % b); break;
                        }
                        evalStack[sp - 1] = r;
                        evalMeasStack[sp - 1] = m;
                        break;
                    }
                    default:
                        break;
                }
                pc = pc + 2;
            }
            // The result is the top entry after the last instruction. A program that leaves
            // nothing yields (0, 0), which evalGuardByteAt treats as false.
            if (sp > 0) return (evalStack[sp - 1], evalMeasStack[sp - 1]);
            else return (0, (byte)0);
        }

        internal byte evalGuardByteAt(int[][] code, int index, byte fallback, byte[] pSnap, int[] tfBuf, byte[] measBuf, int tfBase)
        {
            // A missing index or an empty program returns the fallback unchanged. Otherwise the
            // guard passes only when the result is both measured and non-zero, so an unknown
            // result counts as 0.
            if (index < code.Length && code[index].Length > 0)
            {
                var (i, x) = evalProgram(code[index], pSnap, tfBuf, measBuf, tfBase);
                return x != 0 && i != 0 ? (byte)1 : (byte)0;
            }
            else return fallback;
        }

        internal byte evalGuardForWork(int[][] code, int w, byte fallback, byte[] pSnap)
        {
            // Runs work w's guard against w's own live slice by passing the work arrays with w *
            // fStride as the base.
            return evalGuardByteAt(code, w, fallback, pSnap, workTokenFields, workFieldMeas, w * fStride);
        }

        internal void resetWorkTokenFieldsToInit(int w)
        {
            // Restores work w's slice from the plan. Each per-work table is used only if it covers
            // the whole slice. Otherwise values fall back to the shared TokenFieldInitData (0 past
            // its end), and owner and measured flags fall back to 0. Example: fStride 4, fCount 3
            // and w 2 give b = 8, so each table needs at least 11 entries. The write mask is
            // always cleared.
            if (fCount > 0)
            {
                int b = w * fStride;
                bool hasInit = b + fCount <= plan.WorkInitTokenFieldsData.Length;
                bool hasOwn = b + fCount <= plan.WorkInitFieldOwnData.Length;
                bool hasMeas = b + fCount <= plan.WorkInitFieldMeasData.Length;
                for (int i = 0; i <= fCount - 1; i++)
                {
                    workTokenFields[b + i] = hasInit ? plan.WorkInitTokenFieldsData[b + i] : (i < plan.TokenFieldInitData.Length ? plan.TokenFieldInitData[i] : 0);
                    workWriteMask[b + i] = 0;
                    workFieldOwn[b + i] = hasOwn ? plan.WorkInitFieldOwnData[b + i] : (byte)0;
                    workFieldMeas[b + i] = hasMeas ? plan.WorkInitFieldMeasData[b + i] : (byte)0;
                }
            }
        }

        internal void copyWmFilteredTf(int fromW, int toW)
        {
            // Copies only the fields that fromW's mask marks as written, and also sets toW's mask
            // so a later filtered copy from toW carries them on. Fields that are not copied keep
            // their values in toW.
            if (fCount > 0 && fromW != toW)
            {
                int a = fromW * fStride, b0 = toW * fStride;
                for (int i = 0; i <= fCount - 1; i++)
                {
                    if (workWriteMask[a + i] != 0)
                    {
                        workTokenFields[b0 + i] = workTokenFields[a + i];
                        workWriteMask[b0 + i] = 1;
                        workFieldOwn[b0 + i] = workFieldOwn[a + i];
                        workFieldMeas[b0 + i] = workFieldMeas[a + i];
                    }
                }
            }
        }

        internal void copyFullTf(int fromW, int toW, bool clearMask)
        {
            // Copies every field with its owner and measured flags. A true clearMask zeroes the
            // destination mask, so copyWmFilteredTf will not pass those fields on as written. A
            // false clearMask copies the source mask as is.
            if (fCount > 0 && fromW != toW)
            {
                int a = fromW * fStride, b0 = toW * fStride;
                for (int i = 0; i <= fCount - 1; i++)
                {
                    workTokenFields[b0 + i] = workTokenFields[a + i];
                    workWriteMask[b0 + i] = clearMask ? (byte)0 : workWriteMask[a + i];
                    workFieldOwn[b0 + i] = workFieldOwn[a + i];
                    workFieldMeas[b0 + i] = workFieldMeas[a + i];
                }
            }
        }

        internal (int, int, int) selectEdgeRep(int e, int[] tokArr, int[] specArr)
        {
            // Picks the representative among the edge's chosen source works that hold a token
            // (tokArr > 0). When r > 0, a work whose spec equals r gets key 0 and beats every work
            // with key 1. Within a key the smaller token wins, and equal tokens keep the earlier
            // position. Example: tokens 5 (spec = r) and 3 (other spec) select the first. The
            // result is the position in the edge's list, not the work index, or (-1, 0, 0) if no
            // source holds a token.
            int a = plan.EdgeChosenStartData[e], l = plan.EdgeChosenLenData[e];
            int r = e < plan.EdgeExpectedSpecData.Length ? plan.EdgeExpectedSpecData[e] : 0;
            int bi = -1, bt = 0, bs = 0, bk = 2;
            for (int k = 0; k <= l - 1; k++)
            {
                int si = plan.EdgeChosenWorkIdxData[a + k];
                int t = tokArr[si];
                if (t > 0)
                {
                    int s = specArr[si];
                    int k0 = r > 0 && s == r ? 0 : 1;
                    if (bi < 0 || k0 < bk || (k0 == bk && t < bt))
                    {
                        bi = k; bt = t; bs = s; bk = k0;
                    }
                }
            }
            return (bi, bt, bs);
        }

        internal (int, int) buildEdgeScratchTf(int e, int[] tokArr, int[] specArr)
        {
            int a = plan.EdgeChosenStartData[e], l = plan.EdgeChosenLenData[e];
            var (repIdx, _, _) = selectEdgeRep(e, tokArr, specArr);
            // With no token holder, list position 0 becomes the base work.
            int ci = repIdx >= 0 ? repIdx : 0;
            // The base is -1 only when the edge lists no source works. The method returns this
            // base work index together with the list length.
            int sn = l > 0 ? plan.EdgeChosenWorkIdxData[a + ci] : -1;
            if (fCount > 0)
            {
                if (sn >= 0)
                {
                    int sw = sn * fStride;
                    for (int fi = 0; fi <= fCount - 1; fi++)
                    {
                        edgeScratchTf[fi] = workTokenFields[sw + fi];
                        edgeScratchOwn[fi] = workFieldOwn[sw + fi];
                        edgeScratchMeas[fi] = workFieldMeas[sw + fi];
                    }
                }
                else
                {
                    // Without a base work, the scratch starts from the global tokenFields with no
                    // field owned or measured.
                    for (int fi = 0; fi <= fCount - 1; fi++)
                    {
                        edgeScratchTf[fi] = tokenFields[fi];
                        edgeScratchOwn[fi] = 0;
                        edgeScratchMeas[fi] = 0;
                    }
                }
                // Merges only when there are two or more sources. The pass order sets precedence.
                // First, fields the scratch does not own yet take the owned value of the first
                // source in list order that owns them. Next, written fields of the
                // non-representative sources overwrite, with later sources winning. Last, the
                // representative's written fields overwrite, so its writes beat every other
                // source. Any written field ends up owned and measured.
                if (l >= 2)
                {
                    for (int k = 0; k <= l - 1; k++)
                    {
                        int sp = plan.EdgeChosenWorkIdxData[a + k];
                        int so = sp * fStride;
                        for (int fi = 0; fi <= fCount - 1; fi++)
                        {
                            if (edgeScratchOwn[fi] == 0 && workFieldOwn[so + fi] != 0)
                            {
                                edgeScratchTf[fi] = workTokenFields[so + fi]; edgeScratchOwn[fi] = 1; edgeScratchMeas[fi] = workFieldMeas[so + fi];
                            }
                        }
                    }
                    for (int k = 0; k <= l - 1; k++)
                    {
                        if (k != ci)
                        {
                            int sp = plan.EdgeChosenWorkIdxData[a + k];
                            int so = sp * fStride;
                            for (int fi = 0; fi <= fCount - 1; fi++)
                            {
                                if (workWriteMask[so + fi] != 0)
                                {
                                    edgeScratchTf[fi] = workTokenFields[so + fi]; edgeScratchOwn[fi] = 1; edgeScratchMeas[fi] = 1;
                                }
                            }
                        }
                    }
                    if (ci < l)
                    {
                        int sp = plan.EdgeChosenWorkIdxData[a + ci];
                        int so = sp * fStride;
                        for (int fi = 0; fi <= fCount - 1; fi++)
                        {
                            if (workWriteMask[so + fi] != 0)
                            {
                                edgeScratchTf[fi] = workTokenFields[so + fi]; edgeScratchOwn[fi] = 1; edgeScratchMeas[fi] = 1;
                            }
                        }
                    }
                }
            }
            return (sn, l);
        }

        internal byte evalHeteroJoinOk(int sStart, int sLen, int[] tokArr)
        {
            // Returns 1 when the plan disables the check, there are no fields, or there are fewer
            // than two sources. Otherwise it compares every pair of sources that hold different
            // non-zero tokens. On each join-match field that both own, the values must be measured
            // on both sides and equal, or the result becomes 0. Pairs with equal tokens, or with
            // an empty side, are never compared.
            if (plan.HasHeteroJoinCheckData == 0 || fCount == 0 || sLen < 2) return 1;
            else
            {
                byte key = 1;
                for (int k = 0; k <= sLen - 2; k++)
                {
                    int ai = plan.edgeSrcWorkIdx[sStart + k];
                    int av = tokArr[ai];
                    if (av > 0)
                    {
                        int ao = ai * fStride;
                        for (int k2 = k + 1; k2 <= sLen - 1; k2++)
                        {
                            int bi = plan.edgeSrcWorkIdx[sStart + k2];
                            int bv = tokArr[bi];
                            if (bv > 0 && av != bv)
                            {
                                int bo = bi * fStride;
                                for (int f = 0; f <= fCount - 1; f++)
                                {
                                    if (f < plan.FieldIsJoinMatchData.Length && plan.FieldIsJoinMatchData[f] != 0 && workFieldOwn[ao + f] != 0 && workFieldOwn[bo + f] != 0)
                                    {
                                        if (workFieldMeas[ao + f] == 0 || workFieldMeas[bo + f] == 0 || workTokenFields[ao + f] != workTokenFields[bo + f]) key = 0;
                                    }
                                }
                            }
                        }
                    }
                }
                return key;
            }
        }

        internal void emitEvent(long evtCode)
        {
            // When 128 events are pending, the new code is dropped and eventOverflowFlag is set.
            if (Volatile.Read(ref evtCount) >= 128)
            {
                eventOverflowFlag = 1;
                return;
            }
            int evtLen = 128;
            int t = Volatile.Read(ref evtTail);
            Volatile.Write(ref evtRing[t], evtCode);
            // The tail wraps by masking with evtLen - 1, which needs evtLen to be a power of two.
            // The code is stored before the tail and the count advance.
            Volatile.Write(ref evtTail, (t + 1) & (evtLen - 1));
            Interlocked.Increment(ref evtCount);
        }

        internal void completeWorkEffects(int w, byte[] pSnap, int[] tokNext, int[] specNext, bool clearTokMid)
        {
            // Runs once per completion because doneNow[w] is cleared at the end. Every TokenAssign
            // entry for w runs in table order against w's live slice, so later assignments see the
            // earlier results.
            if (doneNow[w] == 1)
            {
                if (fCount > 0)
                {
                    int baseW = w * fStride;
                    for (int i = 0; i <= plan.TokenAssignWorkData.Length - 1; i++)
                    {
                        if (plan.TokenAssignWorkData[i] == w)
                        {
                            int fIdx = plan.TokenAssignFieldData[i];
                            // The measured flag of the result is discarded. The value is stored as
                            // written, owned and measured, and is also mirrored into the global
                            // tokenFields.
                            var (v, _) = evalProgram(plan.TokenAssignCodeData[i], pSnap, workTokenFields, workFieldMeas, baseW);
                            workTokenFields[baseW + fIdx] = v;
                            workWriteMask[baseW + fIdx] = 1;
                            workFieldOwn[baseW + fIdx] = 1;
                            workFieldMeas[baseW + fIdx] = 1;
                            tokenFields[fIdx] = v;
                        }
                    }
                }

                bool hasComp = true;
                // A sink with fork peers is treated as incomplete while any peer in tokNext holds
                // the same token id. The product is then kept and no exit event is emitted.
                if (w < plan.SinkHasForkPeersData.Length && plan.SinkHasForkPeersData[w] == 1 && tokNext[w] > 0)
                {
                    int bFst = plan.SinkPeerStartData[w];
                    int bCnt = plan.SinkPeerLenData[w];
                    int idWk = tokNext[w];
                    for (int bi = 0; bi <= bCnt - 1; bi++)
                    {
                        if (tokNext[plan.SinkPeerWorksData[bFst + bi]] == idWk) hasComp = false;
                    }
                }

                if (w < plan.WorkIsProductSinkData.Length && plan.WorkIsProductSinkData[w] == 1 && tokNext[w] > 0 && hasComp)
                {
                    // The exit counter saturates at int.MaxValue, so it never wraps to a negative
                    // value. It is ORed into the event code below a constant bit set above the
                    // 32-bit range.
                    exitCounter = exitCounter >= int.MaxValue - 1 ? int.MaxValue : exitCounter + 1;
                    emitEvent(8589934592L | exitCounter);
                    // Clears the token and spec in the next buffers, and also in the mid buffers
                    // when the caller asks.
                    tokNext[w] = 0; specNext[w] = 0;
                    if (clearTokMid) { tokMid[w] = 0; tokSpecMid[w] = 0; }
                }
                else if (w < plan.WorkIsProductScrapData.Length && plan.WorkIsProductScrapData[w] == 1 && tokNext[w] > 0)
                {
                    // Scrap works drop the token the same way, but they emit no event and ignore
                    // fork peers.
                    tokNext[w] = 0; specNext[w] = 0;
                    if (clearTokMid) { tokMid[w] = 0; tokSpecMid[w] = 0; }
                }
                doneNow[w] = 0;
            }
        }

        internal void resetState()
        {
            Volatile.Write(ref curBuf, 0);
            scanCounter = 0L; exitCounter = 0;
            // nextTokenId starts at 1 or above, even if the plan's value is 0 or negative.
            nextTokenId = Math.Max(1, plan.InitialNextTokenIdData);
            // The boot stage starts at 0 only when auto permit is enforced and origin scopes
            // exist. Otherwise it starts at 2.
            originBootStage = plan.EnforceOriginBootAutoPermitData == 1 && plan.OriginScopeIdxsData.Length > 0 ? (byte)0 : (byte)2;
            Volatile.Write(ref cmdHead, 0); Volatile.Write(ref cmdTail, 0); Volatile.Write(ref cmdCount, 0);
            Volatile.Write(ref evtHead, 0); Volatile.Write(ref evtTail, 0); Volatile.Write(ref evtCount, 0);
            for (int i = 0; i < 16; i++) mailboxRing[i] = 0L;
            for (int i = 0; i < 16; i++) ackRing[i] = 0L;
            inputRejectedFlag = 0; eventOverflowFlag = 0; rtAllocViolationFlag = 0; scanOverrunFlag = 0;
            // -1 marks each edge source as not consumed by any execution.
            for (int i = 0; i <= srcTotal - 1; i++) edgeConsumedExec[i] = -1;
            for (int i = 0; i <= cCount - 1; i++)
            {
                callPhaseBuf[i] = 0; callTgtExecBuf[i] = 0; cSenseFlagsBuf[i] = 0; cSenseTonMsBuf[i] = 0; cSenseExecPrevBuf[i] = 0;
                // Call guards default to 1 (pass) for call indices past the end of the plan
                // tables.
                guardCall[i] = i < plan.callGuardOk.Length ? plan.callGuardOk[i] : (byte)1;
                guardCallWhile[i] = i < plan.CallWhileOkData.Length ? plan.CallWhileOkData[i] : (byte)1;
            }
            for (int i = 0; i <= plan.TokenFieldInitData.Length - 1; i++) tokenFields[i] = plan.TokenFieldInitData[i];
            for (int i = 0; i <= flwCount - 1; i++) flowTokBuf[i] = 0;
            int l = plan.workIds.Length;
            for (int w = 0; w <= l - 1; w++)
            {
                // Sets both halves of each double buffer to the same value, so either half can be
                // read first after a reset.
                guardWhen[w] = plan.whenOk[w]; guardSkip[w] = plan.skipWhen[w]; guardWhile[w] = plan.whileOk[w];
                doneNow[w] = 0; resetWorkTokenFieldsToInit(w);
                byte ph = plan.initialPhase[w];
                int dt = plan.defaultInitialTokens[w];
                // A work gets a command spec only if it starts with tokens. It counts as initially
                // finished only with no default tokens, yet its exec id is 1 whenever
                // initialFinished is set.
                int spec = dt > 0 && w < plan.WorkCommandSpecData.Length ? plan.WorkCommandSpecData[w] : 0;
                byte fin = plan.initialFinished[w] == 1 && dt == 0 ? (byte)1 : (byte)0;
                int ei = plan.initialFinished[w] == 1 ? 1 : 0;
                phaseBuf0[w] = ph; phaseBuf1[w] = ph;
                initFinBuf0[w] = fin; initFinBuf1[w] = fin;
                outputBuf0[w] = 0; outputBuf1[w] = 0;
                latchBuf0[w] = 0; latchBuf1[w] = 0;
                elapsedBuf0[w] = 0L; elapsedBuf1[w] = 0L;
                tokenBuf0[w] = dt; tokenBuf1[w] = dt; tokMid[w] = dt;
                tokSpecBuf0[w] = spec; tokSpecBuf1[w] = spec; tokSpecMid[w] = spec;
                execIdBuf0[w] = ei; execIdBuf1[w] = ei; prevExecIdBuf0[w] = ei; prevExecIdBuf1[w] = ei;
                permitBuf0[w] = 0; permitBuf1[w] = 0; everDrivenBuf0[w] = 0; everDrivenBuf1[w] = 0;
                prevLatchPermBuf0[w] = 0; prevLatchPermBuf1[w] = 0; latchReqBuf0[w] = 0; latchReqBuf1[w] = 0;
                blockGenBuf0[w] = 0; blockGenBuf1[w] = 0;
                // -1 means "no eligibility stamp". candOrEdgeBeats maps it to long.MaxValue, which
                // loses to any valid stamp.
                eligScanBuf0[w] = -1L; eligScanBuf1[w] = -1L;
                pulseOnBuf0[w] = 0; pulseOnBuf1[w] = 0; pulseEtBuf0[w] = 0L; pulseEtBuf1[w] = 0L; pulseLockBuf0[w] = 0; pulseLockBuf1[w] = 0; pulseExpBuf0[w] = 0; pulseExpBuf1[w] = 0;
                normDrvBuf0[w] = 0; normDrvBuf1[w] = 0; tailActBuf0[w] = 0; tailActBuf1[w] = 0; tailEtBuf0[w] = 0L; tailEtBuf1[w] = 0L;
                normDoneNow[w] = 0; midTailAct[w] = 0; resumeTokScratch[w] = 0; faultHs03[w] = 0;
                wSnsFlagsBuf0[w] = 0; wSnsFlagsBuf1[w] = 0; wSnsTonBuf0[w] = 0; wSnsTonBuf1[w] = 0; wSnsExBuf0[w] = 0; wSnsExBuf1[w] = 0;
            }
        }

        internal bool enqueueRaw(long cmdCode)
        {
            // A full 64-slot queue rejects the command, sets inputRejectedFlag and returns false.
            if (Volatile.Read(ref cmdCount) >= 64)
            {
                inputRejectedFlag = 1;
                return false;
            }
            else
            {
                int t = Volatile.Read(ref cmdTail);
                Volatile.Write(ref cmdRing[t], cmdCode);
                // The 16-slot mailboxRing is written at t & 15, so it keeps the last 16 enqueued
                // codes. The tail wraps with & 63.
                Volatile.Write(ref mailboxRing[t & 15], cmdCode);
                Volatile.Write(ref cmdTail, (t + 1) & 63);
                Interlocked.Increment(ref cmdCount);
                return true;
            }
        }

        internal bool eligStampBeats(long a, long b)
        {
            // Compares eligibility stamps, where the earlier stamp wins and wraparound is allowed.
            // a loses when it equals b or is invalid (negative or long.MaxValue), and a valid a
            // beats an invalid b. Example: a = 5 and b = 10 gives true. a = 1073741830 and b = 5
            // also gives true, because the gap exceeds the limit and a is treated as having
            // wrapped.
            const long never = 1073741822L;
            if (a == b) return false;
            else if (a < 0L || a == long.MaxValue) return false;
            else if (b < 0L || b == long.MaxValue) return true;
            else if (b > a && b - a <= never) return true;
            else if (a > b) return (a - b) > never;
            else return false;
        }

        internal bool candOrEdgeBeats(int a, int b)
        {
            // Candidates are work indices when non-negative and edges encoded as -e - 1 when
            // negative, so -1 is edge 0. The order is: earlier stamp, then lower rank (work uid
            // rank or the edge's minimum uid rank), then works before edges, then per-kind uid
            // rank. Missing table entries fall back to the index, or to int.MaxValue for an edge's
            // minimum rank.
            long ta = a >= 0 ? (eligScanNow[a] >= 0L ? eligScanNow[a] : long.MaxValue) : edgeEligScratch[-a - 1];
            long tb = b >= 0 ? (eligScanNow[b] >= 0L ? eligScanNow[b] : long.MaxValue) : edgeEligScratch[-b - 1];
            if (ta != tb) return eligStampBeats(ta, tb);
            else
            {
                int pa = a >= 0 ? (a < plan.WorkUidRankData.Length ? plan.WorkUidRankData[a] : a) : (-a - 1 < plan.EdgeMinUidRankData.Length ? plan.EdgeMinUidRankData[-a - 1] : int.MaxValue);
                int pb = b >= 0 ? (b < plan.WorkUidRankData.Length ? plan.WorkUidRankData[b] : b) : (-b - 1 < plan.EdgeMinUidRankData.Length ? plan.EdgeMinUidRankData[-b - 1] : int.MaxValue);
                if (pa != pb) return pa < pb;
                else
                {
                    int kl1 = a >= 0 ? 0 : 1;
                    int kl2 = b >= 0 ? 0 : 1;
                    if (kl1 != kl2) return kl1 < kl2;
                    else if (a >= 0)
                    {
                        int qa = a < plan.WorkUidRankData.Length ? plan.WorkUidRankData[a] : a;
                        int qb = b < plan.WorkUidRankData.Length ? plan.WorkUidRankData[b] : b;
                        return qa < qb;
                    }
                    else // edges
                    {
                        int ea = -a - 1;
                        int eb = -b - 1;
                        int oa = ea < plan.EdgeUidRankData.Length ? plan.EdgeUidRankData[ea] : ea;
                        int ob = eb < plan.EdgeUidRankData.Length ? plan.EdgeUidRankData[eb] : eb;
                        return oa < ob;
                    }
                }
            }
        }

        internal int resolveEffectiveOwnerSlot(int w, byte pn, int ex, byte[] tActSnap)
        {
            // Only works flagged with multiple incoming calls are searched. The result is the
            // first slot in list order whose call is working and whose command exec id is positive
            // and equals ex. Phase 1 always counts as working. Phase 2 counts when the work has an
            // accepted start, pn is 2, or tActSnap[w] is 1. Any other case returns -1.
            int bestS = -1;
            if (w < plan.MultiIncomingV2CallsData.Length && plan.MultiIncomingV2CallsData[w] == 1 && w < plan.IncomingCallSlotsData.Length)
            {
                int[] slots = plan.IncomingCallSlotsData[w];
                for (int s = 0; s <= slots.Length - 1; s++)
                {
                    int idx = slots[s];
                    int p = callPhaseBuf[idx];
                    bool isWk = (p == 1) || ((acceptedStarts[w] == 1 || pn == 2 || tActSnap[w] == 1) && p == 2);
                    int ce = callCmdExecBuf[idx];
                    if (bestS < 0 && isWk && ce > 0 && ce == ex) bestS = idx;
                }
            }
            return bestS;
        }

        internal void sortCandidatesByOrder(int[] arr, int len)
        {
            // Stable in-place insertion sort of arr[0..len), using candOrEdgeBeats as less-than.
            // An element moves left only while it strictly beats its neighbour, so equal entries
            // keep their order, and the sort allocates nothing.
            for (int i = 1; i <= len - 1; i++)
            {
                int v = arr[i];
                int j = i - 1;
                while (j >= 0 && candOrEdgeBeats(v, arr[j]))
                {
                    arr[j + 1] = arr[j];
                    j = j - 1;
                }
                arr[j + 1] = v;
            }
        }
    }
}
