/*
 * Static helpers for a scan kernel and for report records. Two of them walk a call graph backward:
 * IsGuardReachable and IsAcceptedChain read the kernel's plan and per-call buffers, and recurse
 * from a slot to the callers of its running predecessors, stopping after depth 8.
 * EvaluateGuardByte picks which token field table and row the kernel's guard evaluator reads. The
 * remaining methods give ordering, hashing and equality for gate reports, shadow mismatch records
 * and diagnostic reports, and each comparer breaks ties by falling through to the next field or
 * calling the next method in its chain. Two F# function objects serve as callbacks: a predicate on
 * instruction opcodes, and the selector that ChoosePairs uses.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Rt;
namespace RuntimePlans
{
  internal static class ScanHelpers
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly object SyncRoot = new object();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int Counter;

    /// <summary>
    /// Returns, in array order, the opposite endpoint and a 0/1 flag from B for each instruction
    /// whose Dst or A equals index. Example: with index 3, an instruction with Dst=3, A=7, B=1
    /// yields (7, 1), and one with A=3, Dst=5, B=2 yields (5, 0). Instructions touching neither
    /// endpoint are dropped.
    /// </summary>
    internal static Tuple<int, byte>[] ChoosePairs(Instr[] passivePairs, int index)
    {
      return ArrayModule.Choose(new PairIndexSelector(index), passivePairs);
    }

    /// <summary>
    /// Walks backward from call slot twIdx. Each predecessor that is Running and tied to execution
    /// twExec must have its while guard set (or lie past guardCallWhile) and its caller's
    /// guardWhile nonzero. Its caller must also be reachable in turn, checked with the caller's
    /// execution id from exSnap. Predecessors that are not Running or not tied to twExec are
    /// ignored.
    /// </summary>
    internal static bool IsGuardReachable(RtScanKernel kernel, int[] exSnap, int depth, int twIdx, int twExec)
    {
      // Past depth 8, or for a slot with no predecessor row, the walk stops and answers true.
      // Depths 0 to 8 are inspected, so a cycle in the call graph ends there instead of recursing
      // without bound.
      bool allSucceeded = depth <= 8 && twIdx < kernel.plan.IncomingCallSlotsData.Length;
      if (allSucceeded)
      {
        int[] predecessors = kernel.plan.IncomingCallSlotsData[twIdx];
        bool result = true;
        int index = 0;
        // The loop ends at the first failing predecessor; result starts true, so an empty
        // predecessor row passes.
        while (result && index < predecessors.Length)
        {
          int predIdx = predecessors[index];
          // A slot beyond guardCallWhile counts as guarded, so a shorter guard array does not
          // block the walk.
          bool ok = (predIdx >= kernel.guardCallWhile.Length || kernel.guardCallWhile[predIdx] == 1);
          // Precedence groups the three && terms before the ||. A predecessor matches when its
          // command execution id is positive and equals twExec, or when its target execution id
          // equals twExec. Example: cmd 0, tgt 5, twExec 5 matches through the target.
          bool matchExec = predIdx < kernel.callCmdExecBuf.Length && kernel.callCmdExecBuf[predIdx] > 0 && kernel.callCmdExecBuf[predIdx] == twExec || kernel.callTgtExecBuf[predIdx] == twExec;
          // Any phase other than Running leaves result unchanged for this predecessor.
          if (kernel.callPhaseBuf[predIdx] == (byte)CallPhase.Running && matchExec)
          {
            int predCallerIdx = kernel.plan.callCallerIdx[predIdx];
            // Short-circuit order matters here: a failed guard, or a zero guardWhile on the
            // caller, answers false without recursing.
            if (!ok || kernel.guardWhile[predCallerIdx] == 0 || !IsGuardReachable(kernel, exSnap, depth + 1, predCallerIdx, exSnap[predCallerIdx]))
            {
              result = false;
            }
          }
          ++index;
        }
        return result;
      }
      return true;
    }

    /// <summary>
    /// Chooses the token field row and tables for evalGuardByteAt. With no fields it returns
    /// fallback untouched. When isProdAdm is set and row tw fits, it uses the initial token tables;
    /// otherwise any producing call reads the live work tables at row tw, and everything else reads
    /// row cw.
    /// </summary>
    internal static byte EvaluateGuardByte(RtScanKernel kernel, byte[] pSnap, int cw, int tw, bool isProdCmd, bool isProdAdm, int[][] code, byte fallback)
    {
      if (kernel.fCount <= 0)
      {
        return fallback;
      }
      // Row tw starts at tw * fStride and only its first fCount slots are read. Example: fStride
      // 4, fCount 3 and tw 2 give offset 8 and need a table length of at least 11; a shorter init
      // table falls through to the live tables.
      if (isProdAdm && (tw * kernel.fStride + kernel.fCount) <= kernel.plan.WorkInitTokenFieldsData.Length)
      {
        return kernel.evalGuardByteAt(code, tw, fallback, pSnap, kernel.plan.WorkInitTokenFieldsData, kernel.plan.WorkInitFieldMeasData, tw * kernel.fStride);
      }
      if (isProdCmd || isProdAdm)
      {
        return kernel.evalGuardByteAt(code, tw, fallback, pSnap, kernel.workTokenFields, kernel.workFieldMeas, tw * kernel.fStride);
      }
      // With neither flag set, the guard is evaluated over the current call's row cw, not the
      // target's.
      return kernel.evalGuardByteAt(code, tw, fallback, pSnap, kernel.workTokenFields, kernel.workFieldMeas, cw * kernel.fStride);
    }

    /// <summary>
    /// Performs the same backward walk as IsGuardReachable, taking the callers' execution ids from
    /// exNext. It adds a passage rule at the top level: a kind-1 action predecessor that is not a
    /// running match can still block acceptance when the slot qualifies for passage. Returns true
    /// past depth 8, for slots with no predecessor row, and for empty rows.
    /// </summary>
    internal static bool IsAcceptedChain(RtScanKernel kernel, byte[] pNext, byte[] latSnap, int[] exNext, byte pn, int depth, int twIdx, int twExec)
    {
      bool result;
      if (depth <= 8 && twIdx < kernel.plan.IncomingCallSlotsData.Length)
      {
        var preds = kernel.plan.IncomingCallSlotsData[twIdx];
        // The passage rule applies only at depth 0, because every recursive call passes depth + 1.
        // It also needs latSnap[twIdx] to be 1, unlatchAuth[twIdx] and acceptedStarts[twIdx] to be
        // 0, and pn to be other than 1.
        bool allPassageClear = depth == 0 && latSnap[twIdx] == 1 && kernel.unlatchAuth[twIdx] == 0 && pn != 1 && kernel.acceptedStarts[twIdx] == 0;
        bool allPrimReady = true;
        int index = 0;
        while (allPrimReady && index < preds.Length)
        {
          int predIdx = preds[index];
          bool ok = predIdx >= kernel.guardCallWhile.Length || kernel.guardCallWhile[predIdx] == 1;
          bool matchExec = predIdx < kernel.callCmdExecBuf.Length && kernel.callCmdExecBuf[predIdx] > 0 && kernel.callCmdExecBuf[predIdx] == twExec || kernel.callTgtExecBuf[predIdx] == twExec;
          // Running predecessors tied to twExec follow the same rule as in IsGuardReachable,
          // recursing into the caller with its id from exNext.
          if (kernel.callPhaseBuf[predIdx] == (byte)CallPhase.Running && matchExec)
          {
            int callerIdx = kernel.plan.callCallerIdx[predIdx];
            if (!ok || kernel.guardWhile[callerIdx] == 0 || !IsAcceptedChain(kernel, pNext, latSnap, exNext, pn, depth + 1, callerIdx, exNext[callerIdx]))
            {
              allPrimReady = false;
            }
          }
          else if (allPassageClear && predIdx < kernel.plan.CallActionKindData.Length && kernel.plan.CallActionKindData[predIdx] == 1 && (preds.Length <= 1 || ((predIdx < kernel.callCmdExecBuf.Length) && kernel.callCmdExecBuf[predIdx] == twExec)))
          {
            // Reached only for a kind-1 predecessor at depth 0, and only when the slot has a
            // single predecessor or this predecessor's command id equals twExec. With several
            // predecessors, those tied to other executions are skipped.
            int passCallerIdx = kernel.plan.callCallerIdx[predIdx];
            // A predecessor whose while reads a token, or whose while guard is set, blocks only
            // when pNext marks its caller with 1 and that caller's guardWhile is zero or its own
            // chain fails. Any other such predecessor blocks outright.
            if ((predIdx < kernel.plan.CallWhileUsesTokData.Length && kernel.plan.CallWhileUsesTokData[predIdx] != 0) || ok)
            {
              // pNext is read at the caller, not at twIdx. The recursion keeps the same pn and
              // latSnap, and the passage rule is off inside it.
              if (pNext[passCallerIdx] == 1 && (kernel.guardWhile[passCallerIdx] == 0 || !IsAcceptedChain(kernel, pNext, latSnap, exNext, pn, depth + 1, passCallerIdx, exNext[passCallerIdx])))
              {
                allPrimReady = false;
              }
            }
            else
            {
              allPrimReady = false;
            }
          }
          ++index;
        }
        result = allPrimReady;
      }
      else
      {
        // Depth limit or missing row: accept, as IsGuardReachable does.
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Last tier of the gate report ordering: p99LatencyNs, p9999LatencyNs, maxLatencyNs, then
    /// meanLatencyNs, each ascending; the result is always -1, 0 or 1.
    /// </summary>
    internal static int CompareGateLongs(ZeroAllocGateReport @this, ZeroAllocGateReport obj, Unit unitVar)
    {
      int result;
      long grossBytesDelta1 = @this.p99LatencyNs;
      long grossBytesDelta2 = obj.p99LatencyNs;
      // (a > b) - (a < b) yields the sign directly, whereas subtracting the longs could overflow.
      // Example: 5 vs 9 gives 0 - 1 = -1.
      int num1 = (grossBytesDelta1 > grossBytesDelta2 ? 1 : 0) - (grossBytesDelta1 < grossBytesDelta2 ? 1 : 0);
      if (num1 < 0)
      {
        result = num1;
      }
      else if (num1 > 0)
      {
        result = num1;
      }
      else
      {
        long num2 = @this.p9999LatencyNs;
        long num3 = obj.p9999LatencyNs;
        int num4 = (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
        if (num4 < 0)
        {
          result = num4;
        }
        else if (num4 > 0)
        {
          result = num4;
        }
        else
        {
          long num5 = @this.maxLatencyNs;
          long num6 = obj.maxLatencyNs;
          int num7 = (num5 > num6 ? 1 : 0) - (num5 < num6 ? 1 : 0);
          if (num7 < 0)
          {
            result = num7;
          }
          else if (num7 > 0)
          {
            result = num7;
          }
          else
          {
            long num8 = @this.meanLatencyNs;
            long num9 = obj.meanLatencyNs;
            result = (num8 > num9 ? 1 : 0) - (num8 < num9 ? 1 : 0);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Middle tier: zeroAllocPass, shadowEquivalencePass, execPlanInstrCount and p50LatencyNs, then
    /// ties go to CompareGateLongs.
    /// </summary>
    internal static int CompareGateWithLongs(ZeroAllocGateReport @this, ZeroAllocGateReport obj, Unit unitVar)
    {
      int result;
      bool passed1 = @this.zeroAllocPass;
      bool passed2 = obj.zeroAllocPass;
      // Booleans map to 1 and 0, so a report that fails a check sorts before one that passes:
      // false vs true gives -1.
      int num1 = (passed1 ? 1 : 0) - (passed2 ? 1 : 0);
      if (num1 < 0)
      {
        result = num1;
      }
      else if (num1 > 0)
      {
        result = num1;
      }
      else
      {
        bool commitPassed1 = @this.shadowEquivalencePass;
        bool commitPassed2 = obj.shadowEquivalencePass;
        int cNum1 = (commitPassed1 ? 1 : 0) - (commitPassed2 ? 1 : 0);
        if (cNum1 < 0)
        {
          result = cNum1;
        }
        else if (cNum1 > 0)
        {
          result = cNum1;
        }
        else
        {
          var hidCount1 = @this.execPlanInstrCount;
          var hidCount2 = obj.execPlanInstrCount;
          var hidNum1 = (hidCount1 > hidCount2 ? 1 : 0) - (hidCount1 < hidCount2 ? 1 : 0);
          if (hidNum1 < 0)
          {
            result = hidNum1;
          }
          else if (hidNum1 > 0)
          {
            result = hidNum1;
          }
          else
          {
            long bytesAccum1 = @this.p50LatencyNs;
            long bytesAccum2 = obj.p50LatencyNs;
            var bNum1 = (bytesAccum1 > bytesAccum2 ? 1 : 0) - (bytesAccum1 < bytesAccum2 ? 1 : 0);
            if (bNum1 < 0)
            {
              result = bNum1;
            }
            else if (bNum1 > 0)
            {
              result = bNum1;
            }
            else
            {
              // None of these comparers reads its Unit argument, so null is passed.
              result = CompareGateLongs(@this, obj, null);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Entry of the gate report ordering: allocatedBytesDelta, gcGen0Delta, gcGen1Delta,
    /// gcGen2Delta, then the flag and latency tiers. totalScans and projectName take no part, so
    /// reports differing only there compare as 0.
    /// </summary>
    internal static int CompareGateLeading(ZeroAllocGateReport @this, ZeroAllocGateReport obj, Unit unitVar)
    {
      int result;
      long powerNm1 = @this.allocatedBytesDelta;
      long powerNm2 = obj.allocatedBytesDelta;
      int num1 = (powerNm1 > powerNm2 ? 1 : 0) - (powerNm1 < powerNm2 ? 1 : 0);
      if (num1 < 0)
      {
        result = num1;
      }
      else if (num1 > 0)
      {
        result = num1;
      }
      else
      {
        int powerMul1 = @this.gcGen0Delta;
        int powerMul2 = obj.gcGen0Delta;
        int num3 = (powerMul1 > powerMul2 ? 1 : 0) - (powerMul1 < powerMul2 ? 1 : 0);
        if (num3 < 0)
        {
          result = num3;
        }
        else if (num3 > 0)
        {
          result = num3;
        }
        else
        {
          int allocStart1 = @this.gcGen1Delta;
          int allocStart2 = obj.gcGen1Delta;
          int num7 = (allocStart1 > allocStart2 ? 1 : 0) - (allocStart1 < allocStart2 ? 1 : 0);
          if (num7 < 0)
          {
            result = num7;
          }
          else if (num7 > 0)
          {
            result = num7;
          }
          else
          {
            int allocStop1 = @this.gcGen2Delta;
            int allocStop2 = obj.gcGen2Delta;
            int num9 = (allocStop1 > allocStop2 ? 1 : 0) - (allocStop1 < allocStop2 ? 1 : 0);
            if (num9 < 0)
            {
              result = num9;
            }
            else if (num9 > 0)
            {
              result = num9;
            }
            else
            {
              result = CompareGateWithLongs(@this, obj, null);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Same fields and results as CompareGateLongs; the Ordered chain calls only Ordered methods,
    /// so both chains agree.
    /// </summary>
    internal static int CompareGateLongsOrdered(ZeroAllocGateReport @this, ZeroAllocGateReport objTemp, Unit unitVar)
    {
      int result;
      long grossBytesDelta1 = @this.p99LatencyNs;
      long grossBytesDelta2 = objTemp.p99LatencyNs;
      int num1 = (grossBytesDelta1 > grossBytesDelta2 ? 1 : 0) - (grossBytesDelta1 < grossBytesDelta2 ? 1 : 0);
      if (num1 < 0)
      {
        result = num1;
      }
      else if (num1 > 0)
      {
        result = num1;
      }
      else
      {
        long num2 = @this.p9999LatencyNs;
        long num3 = objTemp.p9999LatencyNs;
        int num4 = (num2 > num3 ? 1 : 0) - (num2 < num3 ? 1 : 0);
        if (num4 < 0)
        {
          result = num4;
        }
        else if (num4 > 0)
        {
          result = num4;
        }
        else
        {
          long num5 = @this.maxLatencyNs;
          long num6 = objTemp.maxLatencyNs;
          int num7 = (num5 > num6 ? 1 : 0) - (num5 < num6 ? 1 : 0);
          if (num7 < 0)
          {
            result = num7;
          }
          else if (num7 > 0)
          {
            result = num7;
          }
          else
          {
            long num8 = @this.meanLatencyNs;
            long num9 = objTemp.meanLatencyNs;
            result = (num8 > num9 ? 1 : 0) - (num8 < num9 ? 1 : 0);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirrors CompareGateWithLongs field for field and falls through to CompareGateLongsOrdered.
    /// </summary>
    internal static int CompareGateFlagsOrdered(ZeroAllocGateReport @this, ZeroAllocGateReport objTemp, Unit unitVar)
    {
      int result;
      bool passed1 = @this.zeroAllocPass;
      bool passed2 = objTemp.zeroAllocPass;
      int num1 = (passed1 ? 1 : 0) - (passed2 ? 1 : 0);
      if (num1 < 0)
      {
        result = num1;
      }
      else if (num1 > 0)
      {
        result = num1;
      }
      else
      {
        bool commitPassed1 = @this.shadowEquivalencePass;
        bool commitPassed2 = objTemp.shadowEquivalencePass;
        int cNum1 = (commitPassed1 ? 1 : 0) - (commitPassed2 ? 1 : 0);
        if (cNum1 < 0)
        {
          result = cNum1;
        }
        else if (cNum1 > 0)
        {
          result = cNum1;
        }
        else
        {
          int hidCount1 = @this.execPlanInstrCount;
          int hidCount2 = objTemp.execPlanInstrCount;
          int hidNum1 = (hidCount1 > hidCount2 ? 1 : 0) - (hidCount1 < hidCount2 ? 1 : 0);
          if (hidNum1 < 0)
          {
            result = hidNum1;
          }
          else if (hidNum1 > 0)
          {
            result = hidNum1;
          }
          else
          {
            long bytesAccum1 = @this.p50LatencyNs;
            long bytesAccum2 = objTemp.p50LatencyNs;
            int bNum1 = (bytesAccum1 > bytesAccum2 ? 1 : 0) - (bytesAccum1 < bytesAccum2 ? 1 : 0);
            if (bNum1 < 0)
            {
              result = bNum1;
            }
            else if (bNum1 > 0)
            {
              result = bNum1;
            }
            else
            {
              result = CompareGateLongsOrdered(@this, objTemp, null);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Mirrors CompareGateLeading field for field and falls through to CompareGateFlagsOrdered.
    /// </summary>
    internal static int CompareGateLeadingOrdered(ZeroAllocGateReport @this, ZeroAllocGateReport objTemp, Unit unitVar)
    {
      int result;
      long powerNm1 = @this.allocatedBytesDelta;
      long powerNm2 = objTemp.allocatedBytesDelta;
      int num1 = (powerNm1 > powerNm2 ? 1 : 0) - (powerNm1 < powerNm2 ? 1 : 0);
      if (num1 < 0)
      {
        result = num1;
      }
      else if (num1 > 0)
      {
        result = num1;
      }
      else
      {
        int powerMul1 = @this.gcGen0Delta;
        int powerMul2 = objTemp.gcGen0Delta;
        int num3 = (powerMul1 > powerMul2 ? 1 : 0) - (powerMul1 < powerMul2 ? 1 : 0);
        if (num3 < 0)
        {
          result = num3;
        }
        else if (num3 > 0)
        {
          result = num3;
        }
        else
        {
          int allocStart1 = @this.gcGen1Delta;
          int allocStart2 = objTemp.gcGen1Delta;
          int num7 = (allocStart1 > allocStart2 ? 1 : 0) - (allocStart1 < allocStart2 ? 1 : 0);
          if (num7 < 0)
          {
            result = num7;
          }
          else if (num7 > 0)
          {
            result = num7;
          }
          else
          {
            int allocStop1 = @this.gcGen2Delta;
            int allocStop2 = objTemp.gcGen2Delta;
            int num9 = (allocStop1 > allocStop2 ? 1 : 0) - (allocStop1 < allocStop2 ? 1 : 0);
            if (num9 < 0)
            {
              result = num9;
            }
            else if (num9 > 0)
            {
              result = num9;
            }
            else
            {
              result = CompareGateFlagsOrdered(@this, objTemp, null);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Folds every field, including totalScans and projectName, into one int. Each step adds the
    /// field value, (hash &lt;&lt; 6) + (hash &gt;&gt; 2) and a fixed constant, so the order in
    /// which fields are folded changes the result.
    /// </summary>
    internal static int HashGateReport(ZeroAllocGateReport @this, Unit unitVar)
    {
      int hash = 0;
      long value = @this.meanLatencyNs;
      // A long is folded to 32 bits by xoring its low and high halves. Example: 0x1_0000_0002
      // gives 2 ^ 1 = 3.
      hash = -1640531527 + (((int)value ^ (int)(value >> 32)) + ((hash << 6) + (hash >> 2)));
      value = @this.maxLatencyNs;
      hash = -1640531527 + (((int)value ^ (int)(value >> 32)) + ((hash << 6) + (hash >> 2)));
      value = @this.p9999LatencyNs;
      hash = -1640531527 + (((int)value ^ (int)(value >> 32)) + ((hash << 6) + (hash >> 2)));
      value = @this.p99LatencyNs;
      hash = -1640531527 + (((int)value ^ (int)(value >> 32)) + ((hash << 6) + (hash >> 2)));
      value = @this.p50LatencyNs;
      hash = -1640531527 + (((int)value ^ (int)(value >> 32)) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.execPlanInstrCount + ((hash << 6) + (hash >> 2)));
      // Flags enter the hash as 1 or 0.
      hash = -1640531527 + ((@this.shadowEquivalencePass ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + ((@this.zeroAllocPass ? 1 : 0) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.gcGen2Delta + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.gcGen1Delta + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.gcGen0Delta + ((hash << 6) + (hash >> 2)));
      value = @this.allocatedBytesDelta;
      hash = -1640531527 + (((int)value ^ (int)(value >> 32)) + ((hash << 6) + (hash >> 2)));
      hash = -1640531527 + (@this.totalScans + ((hash << 6) + (hash >> 2)));
      string text = @this.projectName;
      int textHash;
      // A null projectName contributes 0 instead of throwing.
      if (text == null)
      {
        textHash = 0;
      }
      else
      {
        textHash = text.GetHashCode();
      }
      return -1640531527 + (textHash + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Compares gcGen2Delta, the two flags, execPlanInstrCount and the five latencies, stopping at
    /// the first difference. gcGen0Delta, gcGen1Delta, allocatedBytesDelta, totalScans and
    /// projectName are not consulted.
    /// </summary>
    internal static bool GateReportEquals(ZeroAllocGateReport @this, ZeroAllocGateReport obj, Unit unitVar)
    {
      if (@this.gcGen2Delta == obj.gcGen2Delta)
      {
        if (@this.zeroAllocPass == obj.zeroAllocPass)
        {
          if (@this.shadowEquivalencePass == obj.shadowEquivalencePass)
          {
            if (@this.execPlanInstrCount == obj.execPlanInstrCount)
            {
              if (@this.p50LatencyNs == obj.p50LatencyNs)
              {
                if (@this.p99LatencyNs == obj.p99LatencyNs)
                {
                  if (@this.p9999LatencyNs == obj.p9999LatencyNs)
                  {
                    if (@this.maxLatencyNs == obj.maxLatencyNs)
                      return @this.meanLatencyNs == obj.meanLatencyNs;
                  }
                }
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Same as GateReportEquals with gcGen1Delta checked first; gcGen0Delta, allocatedBytesDelta,
    /// totalScans and projectName are still not consulted.
    /// </summary>
    internal static bool GateReportEqualsFull(ZeroAllocGateReport @this, ZeroAllocGateReport obj, Unit unitVar)
    {
      if (@this.gcGen1Delta == obj.gcGen1Delta)
      {
        if (@this.gcGen2Delta == obj.gcGen2Delta)
        {
          if (@this.zeroAllocPass == obj.zeroAllocPass)
          {
            if (@this.shadowEquivalencePass == obj.shadowEquivalencePass)
            {
              if (@this.execPlanInstrCount == obj.execPlanInstrCount)
              {
                if (@this.p50LatencyNs == obj.p50LatencyNs)
                {
                  if (@this.p99LatencyNs == obj.p99LatencyNs)
                  {
                    if (@this.p9999LatencyNs == obj.p9999LatencyNs)
                    {
                      if (@this.maxLatencyNs == obj.maxLatencyNs)
                        return @this.meanLatencyNs == obj.meanLatencyNs;
                    }
                  }
                }
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Orders by timeMs, then category, subject, expected and actual, all by ordinal comparison;
    /// scan is not compared. String.CompareOrdinal accepts null and places it before any string.
    /// </summary>
    internal static int CompareMismatchRecord(RtShadowMismatchRecord @this, RtShadowMismatchRecord obj, Unit unitVar)
    {
      int result;
      int index1 = @this.timeMs;
      int index2 = obj.timeMs;
      int num1 = (index1 > index2 ? 1 : 0) - (index1 < index2 ? 1 : 0);
      if (num1 < 0)
      {
        result = num1;
      }
      else if (num1 > 0)
      {
        result = num1;
      }
      else
      {
        // The ordinal result is returned unchanged, so it can be any negative or positive value
        // rather than -1 or 1.
        int num2 = String.CompareOrdinal(@this.category, obj.category);
        if (num2 < 0)
        {
          result = num2;
        }
        else if (num2 > 0)
        {
          result = num2;
        }
        else
        {
          int num3 = String.CompareOrdinal(@this.subject, obj.subject);
          if (num3 < 0)
          {
            result = num3;
          }
          else if (num3 > 0)
          {
            result = num3;
          }
          else
          {
            int num4 = String.CompareOrdinal(@this.expected, obj.expected);
            if (num4 < 0)
            {
              result = num4;
            }
            else if (num4 > 0)
            {
              result = num4;
            }
            else
            {
              result = String.CompareOrdinal(@this.actual, obj.actual);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Gives the same ordering and results as CompareMismatchRecord.
    /// </summary>
    internal static int CompareMismatchRecordOrdered(RtShadowMismatchRecord @this, RtShadowMismatchRecord objTemp, Unit unitVar)
    {
      int result;
      int num = @this.timeMs;
      int num2 = objTemp.timeMs;
      int num3 = (num > num2 ? 1 : 0) - (num < num2 ? 1 : 0);
      if (num3 < 0)
      {
        result = num3;
      }
      else if (num3 > 0)
      {
        result = num3;
      }
      else
      {
        int num4 = String.CompareOrdinal(@this.category, objTemp.category);
        if (num4 < 0)
        {
          result = num4;
        }
        else if (num4 > 0)
        {
          result = num4;
        }
        else
        {
          int num5 = String.CompareOrdinal(@this.subject, objTemp.subject);
          if (num5 < 0)
          {
            result = num5;
          }
          else if (num5 > 0)
          {
            result = num5;
          }
          else
          {
            int num6 = String.CompareOrdinal(@this.expected, objTemp.expected);
            if (num6 < 0)
            {
              result = num6;
            }
            else if (num6 > 0)
            {
              result = num6;
            }
            else
            {
              result = String.CompareOrdinal(@this.actual, objTemp.actual);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Combines actual, expected, subject, category, timeMs and scan in that order, starting from
    /// 0, with the same step as HashGateReport. A null string contributes 0.
    /// </summary>
    internal static int HashMismatchRecord(RtShadowMismatchRecord @this, Unit unitVar)
    {
      int num1 = 0;
      int num2 = -1640531527;
      string text4 = @this.actual;
      int num3;
      if (text4 == null)
      {
        num3 = 0;
      }
      else
      {
        num3 = text4.GetHashCode();
      }
      var num4 = num2 + (num3 + ((num1 << 6) + (num1 >> 2)));
      int num5 = -1640531527;
      string text3 = @this.expected;
      int num6;
      if (text3 == null)
      {
        num6 = 0;
      }
      else
      {
        num6 = text3.GetHashCode();
      }
      var num7 = num5 + (num6 + ((num4 << 6) + (num4 >> 2)));
      int num8 = -1640531527;
      string text2 = @this.subject;
      int num9;
      if (text2 == null)
      {
        num9 = 0;
      }
      else
      {
        num9 = text2.GetHashCode();
      }
      var num10 = num8 + (num9 + ((num7 << 6) + (num7 >> 2)));
      int num11 = -1640531527;
      string text = @this.category;
      int num12;
      if (text == null)
      {
        num12 = 0;
      }
      else
      {
        num12 = text.GetHashCode();
      }
      var num13 = num11 + (num12 + ((num10 << 6) + (num10 >> 2)));
      var num14 = -1640531527 + (@this.timeMs + ((num13 << 6) + (num13 >> 2)));
      return -1640531527 + (@this.scan + ((num14 << 6) + (num14 >> 2)));
    }

    /// <summary>
    /// Orders by status, reason, scansChecked, the compared signal list, then the optional first
    /// mismatch, all with F#'s generic comparer. The list read dereferences comparedSignals, so it
    /// must not be null.
    /// </summary>
    internal static int CompareDiagnosticReport(RtShadowDiagnosticReport @this, RtShadowDiagnosticReport obj, Unit unitVar)
    {
      int result;
      // F#'s structural comparer, used only for the list and option tiers at the end.
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      int num = String.CompareOrdinal(@this.status, obj.status);
      if (num < 0)
      {
        result = num;
      }
      else if (num > 0)
      {
        result = num;
      }
      else
      {
        int num2 = String.CompareOrdinal(@this.reason, obj.reason);
        if (num2 < 0)
        {
          result = num2;
        }
        else if (num2 > 0)
        {
          result = num2;
        }
        else
        {
          int num3 = @this.scansChecked;
          int num4 = obj.scansChecked;
          int num5 = (num3 > num4 ? 1 : 0) - (num3 < num4 ? 1 : 0);
          if (num5 < 0)
          {
            result = num5;
          }
          else if (num5 > 0)
          {
            result = num5;
          }
          else
          {
            FSharpList<string> rejectedCommands = @this.comparedSignals;
            FSharpList<string> rejectedCommands2 = obj.comparedSignals;
            // Reached only when status, reason and scansChecked tie; the two lists are then
            // compared element by element through genericComparer.
            int num7 = rejectedCommands.CompareTo(rejectedCommands2, genericComparer);
            if (num7 < 0)
            {
              result = num7;
            }
            else if (num7 > 0)
            {
              result = num7;
            }
            else
              result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<RtShadowMismatchRecord>>(genericComparer, @this.firstMismatch, obj.firstMismatch);
          }
        }
      }
      return result;
    }

    internal static int CompareDiagnosticReportWith(IComparer comp, RtShadowDiagnosticReport @this, RtShadowDiagnosticReport objTemp, Unit unitVar)
    {
      string index1 = @this.status;
      string index2 = objTemp.status;
      int num1 = String.CompareOrdinal(index1, index2);
      if (num1 < 0)
      {
        return num1;
      }
      if (num1 > 0)
      {
        return num1;
      }
      int num2 = String.CompareOrdinal(@this.reason, objTemp.reason);
      if (num2 < 0)
      {
        return num2;
      }
      if (num2 > 0)
      {
        return num2;
      }
      int num3 = @this.scansChecked;
      int num4 = objTemp.scansChecked;
      int num5 = (num3 > num4 ? 1 : 0) - (num3 < num4 ? 1 : 0);
      if (num5 < 0)
      {
        return num5;
      }
      if (num5 > 0)
      {
        return num5;
      }
      FSharpList<string> rejectedCommands1 = @this.comparedSignals;
      FSharpList<string> rejectedCommands2 = objTemp.comparedSignals;
      int num6 = rejectedCommands1.CompareTo(rejectedCommands2, comp);
      if (num6 < 0)
      {
        return num6;
      }
      if (num6 > 0)
      {
        return num6;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<RtShadowMismatchRecord>>(comp, @this.firstMismatch, objTemp.firstMismatch);
    }

    /// <summary>
    /// Stateless F# predicate that is true when an instruction's Op is 14; Instance lets callers
    /// share one object.
    /// </summary>
    [Serializable]
    internal sealed class MarkerPredicate : FSharpFunc<Instr, bool>
    {
      internal static readonly MarkerPredicate Instance = new MarkerPredicate();

      [DebuggerNonUserCode]
      internal MarkerPredicate()
      {
      }

      public override bool Invoke(Instr instruction)
      {
        return instruction.Op == 14;
      }
    }

    /// <summary>
    /// Selector behind ChoosePairs; it holds the index being looked up.
    /// </summary>
    [Serializable]
    internal sealed class PairIndexSelector : FSharpFunc<Instr, FSharpOption<Tuple<int, byte>>>
    {
      public int index;

      [DebuggerNonUserCode]
      internal PairIndexSelector(int index)
      {
        this.index = index;
      }

      public override FSharpOption<Tuple<int, byte>> Invoke(Instr pair)
      {
        // Dst is tested before A, so an instruction with both equal to index yields (A, flag),
        // which is index itself.
        if (pair.Dst == index)
        {
          byte flag = pair.B == 1 ? (byte)1 : (byte)0;
          return FSharpOption<Tuple<int, byte>>.Some(new Tuple<int, byte>(pair.A, flag));
        }
        if (pair.A == index)
        {
          byte flag = pair.B == 1 ? (byte)1 : (byte)0;
          return FSharpOption<Tuple<int, byte>>.Some(new Tuple<int, byte>(pair.Dst, flag));
        }
        // null is F#'s None, so Array.choose drops this instruction.
        return null;
      }
    }
  }
}
