using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Control;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanSt
{
  /// <summary>
  /// A guard must be BOOL; any other value kind is a type fault rather than a silent false.
  /// </summary>
  internal static bool guardHolds(ScalarValue g, ref FSharpOption<ArtifactScanFault> fault)
  {
    if (g is ScalarValue.BooleanValue b) return b.Item;
    fault = FSharpOption<ArtifactScanFault>.Some(ArtifactScanFault.NewTypeMismatchFault("ST guard is not BOOL"));
    return false;
  }

  public partial class StScanRunner
  {
    /// <summary>
    /// Loads the ST text into a program and lays its variables out in slots, in declaration
    /// order. PLC_BRANCH_ captures are scratch slots: they are never part of the committed state.
    /// </summary>
    public StScanRunner(string stText)
    {
      Tuple<StProgram, int[]> loaded = loadStProgram(stText);
      program = loaded.Item1;
      instrNetOrdinal = loaded.Item2;
      instrs = ListModule.ToArray(program.Instructions);
      varDecls = ListModule.ToArray(program.Variables);
      varCount = varDecls.Length;
      declByName = MapModule.OfList(ListModule.Map(VarDeclNameTupleMapper.Instance, program.Variables));
      slotByName = new Dictionary<string, int>(varCount, StringComparer.Ordinal);
      List<int> nonScratch = new List<int>();
      committedArr = new ScalarValue[varCount];
      workingArr = new ScalarValue[varCount];
      for (int i = 0; i < varCount; i++)
      {
        slotByName[varDecls[i].declaredName] = i;
        if (IsNonBranchVarDecl.Instance.Invoke(varDecls[i])) nonScratch.Add(i);
        committedArr[i] = ReadNormalizedVarValue(this, i);
      }
      nonScratchSlots = nonScratch.ToArray();
      instrTargetIsSynthetic = new bool[instrs.Length];
      instrBranchRefs = new string[instrs.Length][];
      fastInstrs = new FastInstr[instrs.Length];
      for (int i = 0; i < instrs.Length; i++)
      {
        StInstruction ins = instrs[i];
        instrTargetIsSynthetic[i] = ins.TargetName.StartsWith("PLC_BRANCH_", StringComparison.Ordinal);
        HashSet<string> refs = new HashSet<string>(StringComparer.Ordinal);
        ReferenceCollector.Instance.Invoke(refs, ins.ExpressionValue);
        if (ins.GuardValue != null) ReferenceCollector.Instance.Invoke(refs, ins.GuardValue.Value);
        instrBranchRefs[i] = new List<string>(refs).ToArray();
        Array.Sort(instrBranchRefs[i], StringComparer.Ordinal);
        FSharpOption<FastExpr> guard = ins.GuardValue == null ? null : FSharpOption<FastExpr>.Some(compileFastExpr(ins.GuardValue.Value));
        fastInstrs[i] = new FastInstr(slotByName[ins.TargetName], guard, compileFastExpr(ins.ExpressionValue));
      }
      scratchVars = MapModule.OfList(ListModule.Map(VarDeclValueTupleSelector.Instance, ListModule.Filter(IsBranchVarDecl.Instance, program.Variables)));
      committed = MapModule.OfList(ListModule.Map(VarDeclValueTupleMapper.Instance, ListModule.Filter(IsNonBranchVarDecl.Instance, program.Variables)));
      committedMapDirty = false;
      scanIdx = 0L;
      gate = new object();
      sourceUtf8Sha256 = LazyExtensions.Create(new Sha256SourceHasher(stText));
    }

    internal long CurrentScanIdx => scanIdx;

    internal ScalarValue ReadSlot(int idx) => committedArr[idx];

    internal ScalarValue[] SnapshotCommittedArray()
    {
      lock (gate) return (ScalarValue[])committedArr.Clone();
    }

    internal void RestoreCommittedArray(ScalarValue[] bank, long scanIndex)
    {
      lock (gate)
      {
        Array.Copy(bank, committedArr, varCount);
        scanIdx = scanIndex;
        committedMapDirty = true;
      }
    }

    FSharpMap<string, ScalarValue> IArtifactScanRunner.ReadState()
    {
      lock (gate)
      {
        ensureCommittedMapUnsafe();
        return committed;
      }
    }

    /// <summary>
    /// Every name must be an external input of the program, of its declared type and finite;
    /// nothing is written unless all pass. An input with an IO_V_ validity flag that the caller
    /// does not set itself marks the flag TRUE.
    /// </summary>
    void IArtifactScanRunner.SetInputs(FSharpMap<string, ScalarValue> inputs)
    {
      lock (gate)
      {
        List<Tuple<string, ScalarValue>> list = new List<Tuple<string, ScalarValue>>();
        foreach (KeyValuePair<string, ScalarValue> kv in inputs) list.Add(new Tuple<string, ScalarValue>(kv.Key, kv.Value));
        List<Tuple<int, int>> slots = new List<Tuple<int, int>>(list.Count);
        foreach (Tuple<string, ScalarValue> kv in list)
        {
          FSharpOption<Tuple<int, int>> slotOpt = TryGetWritableInputSlot(kv.Item1);
          if (slotOpt == null)
          {
            throw new InvalidOperationException(slotByName.ContainsKey(kv.Item1)
              ? string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_NOT_WRITABLE: Symbol {0} is not an external input", kv.Item1)
              : string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_UNKNOWN: Symbol {0} is not declared", kv.Item1));
          }
          checkInputTypeMatch(kv.Item1, varDecls[slotOpt.Value.Item1].dataType, kv.Item2);
          if (!isFiniteInputValue(kv.Item2))
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_TYPE: Symbol {0} value is not finite", kv.Item1));
          slots.Add(slotOpt.Value);
        }
        FSharpRef<FSharpOption<HashSet<string>>> inputSet = new FSharpRef<FSharpOption<HashSet<string>>>(null);
        for (int i = 0; i < list.Count; i++)
        {
          committedArr[slots[i].Item1] = normalizeScalar(list[i].Item2);
          int flag = slots[i].Item2;
          if (flag >= 0 && !IsInputNameDeclared(list, inputSet, varDecls[flag].declaredName)) committedArr[flag] = boolTrue;
        }
        committedMapDirty = true;
      }
    }

    /// <summary>
    /// Adopts the candidate state of a prepared scan and advances the scan index by one.
    /// </summary>
    FSharpMap<string, ScalarValue> IArtifactScanRunner.CommitPreparedScan(PreparedArtifactScan scan)
    {
      lock (gate)
      {
        foreach (KeyValuePair<string, ScalarValue> kv in scan.CandidateState)
        {
          if (slotByName.TryGetValue(kv.Key, out int slot)) committedArr[slot] = normalizeScalar(kv.Value);
        }
        committedMapDirty = true;
        scanIdx++;
        ensureCommittedMapUnsafe();
        return committed;
      }
    }

    internal ArtifactInstructionTrace newTrace(int recordCapacity, int operandCapacity, int observed, int droppedRecords, int droppedReads, List<ArtifactInstructionObservation> records)
    {
      return new ArtifactInstructionTrace("melronor-artifact-st-local-observation/1", sourceUtf8Sha256.Value, "ST_NETWORK_ORDINAL", scanIdx, recordCapacity, operandCapacity, observed, droppedRecords, droppedReads, droppedRecords == 0 && droppedReads == 0, SeqModule.ToList(records));
    }

    /// <summary>
    /// Runs one scan over a copy of the committed state without committing it. With a budget
    /// (record capacity, operand-read capacity) it also returns the instruction trace. A fault
    /// stops the scan and leaves the candidate state equal to the committed state.
    /// </summary>
    internal Tuple<PreparedArtifactScan, FSharpOption<ArtifactInstructionTrace>> prepareScan(FSharpOption<Tuple<int, int>> budget)
    {
      lock (gate)
      {
        ensureCommittedMapUnsafe();
        Dictionary<string, ScalarValue> working = new Dictionary<string, ScalarValue>(varCount, StringComparer.Ordinal);
        foreach (KeyValuePair<string, ScalarValue> kv in committed) working[kv.Key] = kv.Value;
        foreach (KeyValuePair<string, ScalarValue> kv in scratchVars) working[kv.Key] = kv.Value;
        Dictionary<int, ScalarValue> preOperands = new Dictionary<int, ScalarValue>();
        List<string> written = new List<string>();
        List<ArtifactInstructionObservation> records = new List<ArtifactInstructionObservation>();
        FSharpRef<int> readSequence = new FSharpRef<int>(0);
        FSharpRef<int> storedReads = new FSharpRef<int>(0);
        FSharpRef<int> droppedReads = new FSharpRef<int>(0);
        int droppedRecords = 0;
        int observed = 0;
        FSharpOption<ArtifactScanFault> fault = null;
        for (int i = 0; i < instrs.Length && fault == null; i++)
        {
          StInstruction ins = instrs[i];
          bool record = budget != null && records.Count < budget.Value.Item1;
          FSharpOption<List<ArtifactOperandRead>> reads = record ? FSharpOption<List<ArtifactOperandRead>>.Some(new List<ArtifactOperandRead>()) : null;
          FSharpRef<int> instrDropped = new FSharpRef<int>(0);
          FSharpOption<ScalarValue> before = TryGetWorkingValue(working, ins.TargetName);
          FSharpOption<bool> enabled = null;
          FSharpOption<string> status = null;
          FSharpOption<ScalarValue> result = null;
          bool applied = false;
          bool on = true;
          if (ins.GuardValue != null)
          {
            FSharpResult<ScalarValue, ArtifactScanFault> g = evalExpr(working, new FirstOperandCapture(new FSharpRef<FSharpOption<ScalarValue>>(null)), CreateBudgetedOperandReadObserver(budget, reads, readSequence, storedReads, droppedReads, instrDropped, "guard"), FSharpList<int>.Empty, ins.GuardValue.Value);
            if (g.IsError) fault = FSharpOption<ArtifactScanFault>.Some(g.ErrorValue);
            else on = guardHolds(g.ResultValue, ref fault);
          }
          if (fault == null)
          {
            enabled = FSharpOption<bool>.Some(on);
            if (on)
            {
              FSharpRef<FSharpOption<ScalarValue>> first = new FSharpRef<FSharpOption<ScalarValue>>(null);
              FSharpResult<ScalarValue, ArtifactScanFault> r = evalExpr(working, new FirstOperandCapture(first), CreateBudgetedOperandReadObserver(budget, reads, readSequence, storedReads, droppedReads, instrDropped, "expression"), FSharpList<int>.Empty, ins.ExpressionValue);
              if (first.contents != null) preOperands[ins.Position] = first.contents.Value;
              if (r.IsError)
              {
                fault = FSharpOption<ArtifactScanFault>.Some(r.ErrorValue);
              }
              else
              {
                ScalarValue v = normalizeScalar(r.ResultValue);
                working[ins.TargetName] = v;
                if (!instrTargetIsSynthetic[i]) written.Add(ins.TargetName);
                result = FSharpOption<ScalarValue>.Some(v);
                applied = true;
                status = FSharpOption<string>.Some("EXECUTED");
              }
            }
            else
            {
              status = FSharpOption<string>.Some("NOT_EXECUTED");
            }
          }
          observed++;
          if (record)
            records.Add(new ArtifactInstructionObservation(instrNetOrdinal[i], ins.SourceLine, ins.TargetName, instrTargetIsSynthetic[i], SeqModule.ToList(reads.Value), instrDropped.contents, enabled, status, result, before, TryGetWorkingValue(working, ins.TargetName), applied, fault));
          else if (budget != null)
            droppedRecords++;
        }
        FSharpMap<string, ScalarValue> candidate = committed;
        if (fault == null)
        {
          for (int k = 0; k < nonScratchSlots.Length; k++)
          {
            string name = varDecls[nonScratchSlots[k]].declaredName;
            candidate = candidate.Add(name, working[name]);
          }
        }
        ArtifactScanTrace trace = new ArtifactScanTrace(scanIdx, MapModule.OfSeq(SeqModule.Map(SlotValueTupleMapper.Instance, preOperands)), SeqModule.ToList(written), fault);
        FSharpOption<ArtifactInstructionTrace> observation = budget == null ? null : FSharpOption<ArtifactInstructionTrace>.Some(newTrace(budget.Value.Item1, budget.Value.Item2, observed, droppedRecords, droppedReads.contents, records));
        return new Tuple<PreparedArtifactScan, FSharpOption<ArtifactInstructionTrace>>(new PreparedArtifactScan(scanIdx, candidate, trace), observation);
      }
    }

    /// <summary>
    /// Runs and commits one scan on the slot arrays, recording the instructions of the networks
    /// in the filter (all when None). A fault stops the scan and commits nothing; the scan index
    /// advances either way.
    /// </summary>
    internal ArtifactInstructionTrace StepObservedCore(FSharpOption<HashSet<int>> filter, int maxRecords, int maxOperandReads)
    {
      lock (gate)
      {
        Array.Copy(committedArr, workingArr, varCount);
        List<ArtifactInstructionObservation> records = new List<ArtifactInstructionObservation>();
        FSharpRef<int> readSequence = new FSharpRef<int>(0);
        FSharpRef<int> storedReads = new FSharpRef<int>(0);
        FSharpRef<int> droppedReads = new FSharpRef<int>(0);
        int droppedRecords = 0;
        int observed = 0;
        FSharpOption<ArtifactScanFault> fault = null;
        for (int i = 0; i < fastInstrs.Length && fault == null; i++)
        {
          FastInstr fi = fastInstrs[i];
          bool inFilter = filter == null || filter.Value.Contains(instrNetOrdinal[i]);
          bool record = inFilter && records.Count < maxRecords;
          FSharpOption<List<ArtifactOperandRead>> reads = record ? FSharpOption<List<ArtifactOperandRead>>.Some(new List<ArtifactOperandRead>()) : null;
          FSharpRef<int> instrDropped = new FSharpRef<int>(0);
          ScalarValue before = workingArr[fi.SlotIndex];
          FSharpOption<bool> enabled = null;
          FSharpOption<string> status = null;
          FSharpOption<ScalarValue> result = null;
          bool applied = false;
          bool on = true;
          if (fi.GuardExpr != null)
          {
            FSharpResult<ScalarValue, ArtifactScanFault> g = evalFastExprObserved(workingArr, inFilter ? CreateOperandReadObserver(maxOperandReads, reads, readSequence, storedReads, droppedReads, instrDropped, "guard") : null, FSharpList<int>.Empty, fi.GuardExpr.Value);
            if (g.IsError) fault = FSharpOption<ArtifactScanFault>.Some(g.ErrorValue);
            else on = guardHolds(g.ResultValue, ref fault);
          }
          if (fault == null)
          {
            enabled = FSharpOption<bool>.Some(on);
            if (on)
            {
              FSharpResult<ScalarValue, ArtifactScanFault> r = evalFastExprObserved(workingArr, inFilter ? CreateOperandReadObserver(maxOperandReads, reads, readSequence, storedReads, droppedReads, instrDropped, "expression") : null, FSharpList<int>.Empty, fi.BodyExpr);
              if (r.IsError)
              {
                fault = FSharpOption<ArtifactScanFault>.Some(r.ErrorValue);
              }
              else
              {
                workingArr[fi.SlotIndex] = normalizeScalar(r.ResultValue);
                result = FSharpOption<ScalarValue>.Some(workingArr[fi.SlotIndex]);
                applied = true;
                status = FSharpOption<string>.Some("EXECUTED");
              }
            }
            else
            {
              status = FSharpOption<string>.Some("NOT_EXECUTED");
            }
          }
          if (!inFilter) continue;
          observed++;
          if (record)
            records.Add(new ArtifactInstructionObservation(instrNetOrdinal[i], instrs[i].SourceLine, instrs[i].TargetName, instrTargetIsSynthetic[i], SeqModule.ToList(reads.Value), instrDropped.contents, enabled, status, result, FSharpOption<ScalarValue>.Some(before), FSharpOption<ScalarValue>.Some(workingArr[fi.SlotIndex]), applied, fault));
          else
            droppedRecords++;
        }
        if (fault == null)
        {
          Array.Copy(workingArr, committedArr, varCount);
          committedMapDirty = true;
        }
        ArtifactInstructionTrace trace = newTrace(maxRecords, maxOperandReads, observed, droppedRecords, droppedReads.contents, records);
        scanIdx++;
        return trace;
      }
    }

    /// <summary>
    /// StepObservedCore without any observation: the same scan and commit on the slot arrays.
    /// </summary>
    internal void StepFast()
    {
      lock (gate)
      {
        Array.Copy(committedArr, workingArr, varCount);
        FSharpOption<ArtifactScanFault> fault = null;
        for (int i = 0; i < fastInstrs.Length && fault == null; i++)
        {
          FastInstr fi = fastInstrs[i];
          if (fi.GuardExpr != null)
          {
            ScalarValue g = evalFastExprInPlace(workingArr, ref fault, fi.GuardExpr.Value);
            if (fault != null || !guardHolds(g, ref fault)) continue;
          }
          ScalarValue v = evalFastExprInPlace(workingArr, ref fault, fi.BodyExpr);
          if (fault == null) workingArr[fi.SlotIndex] = normalizeScalar(v);
        }
        if (fault == null)
        {
          Array.Copy(workingArr, committedArr, varCount);
          committedMapDirty = true;
        }
        scanIdx++;
      }
    }
  }
}
