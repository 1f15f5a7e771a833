/*
 * Turns scalar expression trees into a slot-indexed form, rebuilds the committed name-to-value map
 * from the slot array, and supplies small function objects for other scan code. compileFastExpr
 * recurses over the tree: it normalizes literals once, resolves each reference name to a slot
 * through slotByName (or -1), and maps lowercased operator text to opcodes.
 * ensureCommittedMapUnsafe rebuilds committed from committedArr only while committedMapDirty is
 * set, and reads only the non-scratch slots. The two operand-read recorders update reference cells
 * passed in by their creator, so sequence numbers and stored and dropped totals add up across
 * every closure built over the same cells.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanSt {
  public partial class StScanRunner : IArtifactInstructionObserver, IArtifactScanRunner {
    // -----------------------------------------------------------------------
    // Fast expression compiler — pre-resolves variable lookups to array slots,
    // pre-computes literals.
    // -----------------------------------------------------------------------
    internal FastExpr compileFastExpr(ScalarExpression expr) {
      // Only tags 0 to 4 are handled, and any other tag throws. Each case casts to the union case
      // that matches its tag, so the tag numbers and the casts must change together.
      switch (expr.Tag) {
        case 0:
          var lit = (ScalarExpression.ScalarLiteral)expr;
          ScalarValue litVal = lit.Item;
          // The literal is normalized here, at compile time, so evaluating the compiled node does
          // not normalize it again.
          return FastExpr.NewFLit(normalizeScalar(litVal));

        case 2: {
            string name = ((ScalarExpression.ScalarBoundReference)expr).Item1;
            // The slot is -1 when slotByName has not been built or does not contain the name. The
            // name is kept in the node next to the slot, so a -1 node still carries the name it
            // was compiled from.
            int slot = slotByName != null && slotByName.TryGetValue(name, out int s)
                ? s
                : -1;
            // A bound reference compiles to the same node as a plain reference, and only its first
            // item, the name, is used.
            return FastExpr.NewFVar(slot, name);
          }

        case 1: {
            string name = ((ScalarExpression.ScalarReference)expr).Item;
            int slot = slotByName != null && slotByName.TryGetValue(name, out int s)
                ? s
                : -1;
            return FastExpr.NewFVar(slot, name);
          }

        case 3: {
            var u = (ScalarExpression.ScalarUnary)expr;
            string opS = u.Item1;
            ScalarExpression argExpr = u.Item2;
            // Lowercasing the operator makes "AND" and "and" give the same opcode, and the node
            // keeps the lowercase text next to that opcode.
            string op = opS.ToLowerInvariant();
            return FastExpr.NewFUnary(fastUnaryOpCode(op), op, compileFastExpr(argExpr));
          }

        case 4: {
            var b = (ScalarExpression.ScalarBinary)expr;
            // In ScalarBinary, Item1 is the operator and Item2 and Item3 are the operands. The
            // left operand is compiled before the right.
            ScalarExpression left = b.Item2;
            string opS = b.Item1;
            ScalarExpression right = b.Item3;
            string op = opS.ToLowerInvariant();
            return FastExpr.NewFBinary(fastBinaryOpCode(op), op,
                compileFastExpr(left), compileFastExpr(right));
          }

        default:
          throw new InvalidOperationException("Unexpected ScalarExpression tag");
      }
    }

    // Keep committedMap in sync when array path writes changes.
    internal void ensureCommittedMapUnsafe() {
      // When the flag is clear, the existing committed map is reused unchanged. A rebuild starts
      // from an empty map, so only non-scratch slots appear in it. For example, if nonScratchSlots
      // is [0, 2] and the declared names are A, B and C, the map becomes {A: arr[0], C: arr[2]},
      // and B is left out. If two slots share a declared name, Add keeps the later slot's value.
      if (committedMapDirty) {
        FSharpMap<string, ScalarValue> m = MapModule.Empty<string, ScalarValue>();
        // nonScratchSlots, varDecls and committedArr must be set whenever the dirty flag can be
        // true. Otherwise these null-forgiving reads throw NullReferenceException.
        int[] ns = nonScratchSlots!;
        for (int i = 0; i < ns.Length; i++) {
          int s = ns[i];
          string name = varDecls![s].declaredName;
          ScalarValue sv = committedArr![s];
          m = m.Add(name, sv);
        }
        committed = m;
        // The flag is cleared only after committed is assigned. If the loop throws, the flag stays
        // set and committed keeps its old map, so the next call tries the rebuild again.
        committedMapDirty = false;
      }
    }
  }

  // -- private helpers ------------------------------------------------------

  [Serializable]
  internal sealed class VarDeclNameTupleMapper : FSharpFunc<StVarDecl, Tuple<string, StVarDecl>> {
    [System.Diagnostics.DebuggerNonUserCode()]
    internal VarDeclNameTupleMapper() {
    }

    /// <summary>
    /// Pairs each declaration with its declared name, ready for building a lookup keyed by name.
    /// </summary>
    public override Tuple<string, StVarDecl> Invoke(StVarDecl v) {
      return new Tuple<string, StVarDecl>(v.declaredName, v);
    }

    /// <summary>
    /// The mapper holds no state, so one shared instance serves every caller.
    /// </summary>
    internal static readonly VarDeclNameTupleMapper Instance = new VarDeclNameTupleMapper();
  }

  [Serializable]
  internal sealed class ReferenceCollector : OptimizedClosures.FSharpFunc<System.Collections.Generic.HashSet<string>, ScalarExpression, Unit> {
    [System.Diagnostics.DebuggerNonUserCode()]
    internal ReferenceCollector() {
    }

    /// <summary>
    /// Used as a fold step: CollectBranchSymbols adds the symbols it finds in expr to acc, and the
    /// null return stands for F# unit.
    /// </summary>
    public override Unit Invoke(System.Collections.Generic.HashSet<string> acc, ScalarExpression expr) {
      CollectBranchSymbols(acc, expr);
      return null;
    }

    internal static readonly ReferenceCollector Instance = new ReferenceCollector();
  }

  [Serializable]
  internal sealed class VarDeclValueTupleMapper : FSharpFunc<StVarDecl, Tuple<string, ScalarValue>> {
    [System.Diagnostics.DebuggerNonUserCode()]
    internal VarDeclValueTupleMapper() {
    }

    public override Tuple<string, ScalarValue> Invoke(StVarDecl v) {
      // Each name is paired with the declaration's initial value, not with a current value.
      return new Tuple<string, ScalarValue>(v.declaredName, v.initialData);
    }

    internal static readonly VarDeclValueTupleMapper Instance = new VarDeclValueTupleMapper();
  }

  [Serializable]
  internal sealed class IsBranchVarDecl : FSharpFunc<StVarDecl, bool> {
    [System.Diagnostics.DebuggerNonUserCode()]
    internal IsBranchVarDecl() {
    }

    public override bool Invoke(StVarDecl v) {
      // The prefix check is ordinal and case-sensitive, so "plc_branch_x" does not count as a
      // branch variable.
      return v.declaredName.StartsWith("PLC_BRANCH_", StringComparison.Ordinal);
    }

    internal static readonly IsBranchVarDecl Instance = new IsBranchVarDecl();
  }

  [Serializable]
  internal sealed class VarDeclValueTupleSelector : FSharpFunc<StVarDecl, Tuple<string, ScalarValue>> {
    [System.Diagnostics.DebuggerNonUserCode()]
    internal VarDeclValueTupleSelector() {
    }

    public override Tuple<string, ScalarValue> Invoke(StVarDecl v) {
      // Gives the same name and initialData pair as VarDeclValueTupleMapper.
      return new Tuple<string, ScalarValue>(v.declaredName, v.initialData);
    }

    internal static readonly VarDeclValueTupleSelector Instance = new VarDeclValueTupleSelector();
  }

  [Serializable]
  internal sealed class IsNonBranchVarDecl : FSharpFunc<StVarDecl, bool> {
    [System.Diagnostics.DebuggerNonUserCode()]
    internal IsNonBranchVarDecl() {
    }

    public override bool Invoke(StVarDecl v) {
      // This is the exact negation of IsBranchVarDecl, so the two filters split any declaration
      // list into two parts with no overlap.
      return !v.declaredName.StartsWith("PLC_BRANCH_", StringComparison.Ordinal);
    }

    internal static readonly IsNonBranchVarDecl Instance = new IsNonBranchVarDecl();
  }

  [Serializable]
  internal sealed class Sha256SourceHasher : FSharpFunc<Unit, string> {
    public string stSource;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal Sha256SourceHasher(string stSource) {
      this.stSource = stSource;
    }

    public override string Invoke(Unit unit) {
      // The hash is computed over the UTF-8 bytes of the source on every call and is not cached.
      // The result is "sha256:" followed by 64 lowercase hex characters.
      return "sha256:"
           + Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(stSource))).ToLowerInvariant();
    }
  }

  [Serializable]
  internal sealed class BoundStringTransform : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string>? Inner;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal BoundStringTransform(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string value) {
      // Forwards to the wrapped partial application without changing the value.
      return Inner!.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringTransformCurried : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>>? Outer;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal StringTransformCurried(FSharpFunc<string, FSharpFunc<string, string>> outer) {
      this.Outer = outer;
    }

    public override FSharpFunc<string, string> Invoke(string value) {
      // The outer function is applied to the first argument, and the resulting one-argument
      // function is wrapped, which gives curried two-step application.
      FSharpFunc<string, string> clo = Outer!.Invoke(value);
      return new BoundStringTransform(clo);
    }
  }

  [Serializable]
  internal sealed class OperandReadObserver : OptimizedClosures.FSharpFunc<FSharpList<int>, string, ScalarValue, Unit> {
    public int maxOperandReads;
    public FSharpOption<List<ArtifactOperandRead>>? reads;
    public FSharpRef<int> readSequence;
    public FSharpRef<int> storedReads;
    public FSharpRef<int> droppedReads;
    public FSharpRef<int> instructionDroppedReads;
    public string root;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal OperandReadObserver(int maxOperandReads, FSharpOption<List<ArtifactOperandRead>>? reads, FSharpRef<int> readSequence, FSharpRef<int> storedReads, FSharpRef<int> droppedReads, FSharpRef<int> instructionDroppedReads, string root) {
      this.maxOperandReads = maxOperandReads;
      this.reads = reads;
      this.readSequence = readSequence;
      this.storedReads = storedReads;
      this.droppedReads = droppedReads;
      this.instructionDroppedReads = instructionDroppedReads;
      this.root = root;
    }

    public override Unit Invoke(FSharpList<int> path, string name, ScalarValue value) {
      // The sequence number is taken before the cap check, so a dropped read still uses up a
      // number, and gaps among stored sequences show where reads were dropped. For example, with
      // maxOperandReads 2 and three reads, sequences 0 and 1 are stored, 2 is dropped, storedReads
      // ends at 2 and both drop counters rise by 1.
      int sequence = readSequence.contents;
      readSequence.contents += 1;
      if (reads != null) {
        FSharpOption<List<ArtifactOperandRead>> readsOption = reads;
        // When reads is None, every read counts as dropped. Because storedReads is a shared cell,
        // the cap limits the total across all recorders that use it, not the total per recorder.
        if (storedReads.contents < maxOperandReads) {
          List<ArtifactOperandRead> readList = readsOption.Value;
          readList.Add(new ArtifactOperandRead(sequence, root, path, name, value));
          storedReads.contents += 1;
          return null;
        }
      }
      // Both counters grow together, so a caller can reset the per-instruction count while the
      // overall count keeps its total.
      instructionDroppedReads.contents += 1;
      droppedReads.contents += 1;
      return null;
    }
  }

  [Serializable]
  internal sealed class BoundStringTransformAlt : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string>? Inner;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal BoundStringTransformAlt(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string value) {
      return Inner!.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringTransformCurriedAlt : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>>? Outer;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal StringTransformCurriedAlt(FSharpFunc<string, FSharpFunc<string, string>> outer) {
      this.Outer = outer;
    }

    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> clo = Outer!.Invoke(value);
      // Behaves the same as StringTransformCurried. Only the wrapper type differs.
      return new BoundStringTransformAlt(clo);
    }
  }

  [Serializable]
  internal sealed class BoundStringTransformSecond : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string>? Inner;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal BoundStringTransformSecond(FSharpFunc<string, string> inner) {
      this.Inner = inner;
    }

    public override string Invoke(string value) {
      return Inner!.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class StringTransformCurriedSecond : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>>? Outer;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal StringTransformCurriedSecond(FSharpFunc<string, FSharpFunc<string, string>> outer) {
      this.Outer = outer;
    }

    public override FSharpFunc<string, string> Invoke(string value) {
      // Behaves the same as StringTransformCurried. Only the wrapper type differs.
      FSharpFunc<string, string> clo = Outer!.Invoke(value);
      return new BoundStringTransformSecond(clo);
    }
  }

  [Serializable]
  internal sealed class FirstOperandCapture : FSharpFunc<ScalarValue, Unit> {
    public FSharpRef<FSharpOption<ScalarValue>> firstReadOperand;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal FirstOperandCapture(FSharpRef<FSharpOption<ScalarValue>> firstReadOperand) {
      this.firstReadOperand = firstReadOperand;
    }

    public override Unit Invoke(ScalarValue v) {
      // Only the first value is stored. Later calls leave the cell unchanged.
      if (firstReadOperand.contents == null) {
        firstReadOperand.contents = FSharpOption<ScalarValue>.Some(v);
        return null;
      }
      return null;
    }
  }

  [Serializable]
  internal sealed class BoundedOperandReadRecorder : OptimizedClosures.FSharpFunc<FSharpList<int>, string, ScalarValue, Unit> {
    public FSharpOption<List<ArtifactOperandRead>>? reads;
    public FSharpRef<int> readSequence;
    public FSharpRef<int> storedReads;
    public FSharpRef<int> droppedReads;
    public FSharpRef<int> instructionDroppedReads;
    public string root;
    public int maxReads;

    [System.Diagnostics.DebuggerNonUserCode()]
    internal BoundedOperandReadRecorder(FSharpOption<List<ArtifactOperandRead>>? reads, FSharpRef<int> readSequence, FSharpRef<int> storedReads, FSharpRef<int> droppedReads, FSharpRef<int> instructionDroppedReads, string root, int maxReads) {
      this.reads = reads;
      this.readSequence = readSequence;
      this.storedReads = storedReads;
      this.droppedReads = droppedReads;
      this.instructionDroppedReads = instructionDroppedReads;
      this.root = root;
      this.maxReads = maxReads;
    }

    public override Unit Invoke(FSharpList<int> path, string name, ScalarValue value) {
      // Follows the same sequencing, capping and drop counting as OperandReadObserver, with the
      // cap passed as the last constructor argument.
      int sequence = readSequence.contents;
      readSequence.contents += 1;
      if (reads != null) {
        FSharpOption<List<ArtifactOperandRead>> readsOption = reads;
        if (storedReads.contents < maxReads) {
          List<ArtifactOperandRead> readList = readsOption.Value;
          readList.Add(new ArtifactOperandRead(sequence, root, path, name, value));
          storedReads.contents += 1;
          return null;
        }
      }
      instructionDroppedReads.contents += 1;
      droppedReads.contents += 1;
      return null;
    }
  }

  [Serializable]
  internal sealed class SlotValueTupleMapper : FSharpFunc<KeyValuePair<int, ScalarValue>, Tuple<int, ScalarValue>> {
    [System.Diagnostics.DebuggerNonUserCode()]
    internal SlotValueTupleMapper() {
    }

    public override Tuple<int, ScalarValue> Invoke(KeyValuePair<int, ScalarValue> kv) {
      // Turns a dictionary entry into a slot and value tuple for F# collection functions.
      return new Tuple<int, ScalarValue>(kv.Key, kv.Value);
    }

    internal static readonly SlotValueTupleMapper Instance = new SlotValueTupleMapper();
  }
}
