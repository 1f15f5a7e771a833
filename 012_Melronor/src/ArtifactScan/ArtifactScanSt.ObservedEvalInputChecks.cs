/*
 * Helpers for scanning ST artifacts: a six-member ST scalar type, evaluators for compiled fast
 * expressions (one of which reports each variable read together with its operand path), and checks
 * applied to external input values before use. Input checks decide whether a name may be written
 * from outside, whether a value is finite, and whether its ScalarValue kind fits the declared
 * StType, throwing on mismatch. The observer factories build the onRead callback that
 * evalFastExprObserved invokes, sharing counters through FSharpRef cells that each recorder
 * updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan {
public static partial class ArtifactScanSt {
  [Serializable]
  internal sealed partial class StType : IEquatable<StType>, IStructuralEquatable, IComparable<StType>, IComparable, IStructuralComparable {
    /// <summary>
    /// Tag of the six fixed instances below, 0 through 5; every IsTy check and ToString compares
    /// only this value.
    /// </summary>
    internal readonly int _tag;

    internal StType(int tag) {
      _tag = tag;
    }

    internal static StType TyBool { get; } = new StType(0);
    internal static StType TyInt { get; } = new StType(1);
    internal static StType TyDint { get; } = new StType(2);
    internal static StType TyReal { get; } = new StType(3);
    internal static StType TyLReal { get; } = new StType(4);
    internal static StType TyString { get; } = new StType(5);

    internal int Tag => _tag;

    internal bool IsTyBool => Tag == 0;
    internal bool IsTyInt => Tag == 1;
    internal bool IsTyDint => Tag == 2;
    internal bool IsTyReal => Tag == 3;
    internal bool IsTyLReal => Tag == 4;
    internal bool IsTyString => Tag == 5;

    public override string ToString() =>
      IsTyBool ? "TyBool"
      : IsTyInt ? "TyInt"
      : IsTyDint ? "TyDint"
      : IsTyReal ? "TyReal"
      : IsTyLReal ? "TyLReal"
      : "TyString";
  }

  /// <summary>
  /// Evaluates through the in-place evaluator, which reports failure by setting the fault cell; a
  /// non-null fault turns into an Error, and the returned value is then not used.
  /// </summary>
  internal static FSharpResult<ScalarValue, ArtifactScanFault> evalFastExpr(ScalarValue[] slots, FastExpr expr) {
    FSharpOption<ArtifactScanFault> fault = null;
    ScalarValue value = evalFastExprInPlace(slots, ref fault, expr);
    if (fault != null) return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(fault.Value);
    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(value);
  }

  /// <summary>
  /// Recursive evaluator that reports each variable read to onRead with the operand path; the path
  /// grows only when an observer is present, through ExtendPath.
  /// </summary>
  internal static FSharpResult<ScalarValue, ArtifactScanFault> evalFastExprObserved(
      ScalarValue[] slots,
      FSharpOption<
        FSharpFunc<FSharpList<int>,
          FSharpFunc<string, FSharpFunc<ScalarValue, Unit>>>> onRead,
      FSharpList<int> path,
      FastExpr expr) {
    switch (expr) {
      case FastExpr.LiteralExpr lit:
        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(lit.item);
      case FastExpr.FVar v:
        {
          var sl = v._slot;
          var nm = v._name;
          // A negative slot means the name has no storage slot, so the read becomes a
          // MissingSymbolFault and the observer is not called.
          if (sl >= 0) {
            var val = slots[sl];
            if (onRead != null) {
              var fn = onRead;
              // Calls the curried observer with path, name and value in one invocation; the
              // variable's own path is passed, not an extended one.
              FSharpFunc<FSharpList<int>, string>.InvokeFast(fn.Value, path, nm, val);
            }
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(val);
          }
          return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(
            ArtifactScanFault.NewMissingSymbolFault("Undefined ST variable: " + nm));
        }
      case FastExpr.FUnary u:
        {
          var op = u._opLower;
          var inner = u._inner;
          // The single operand of a unary node is child index 0.
          var r = evalFastExprObserved(slots, onRead, ExtendPath(onRead, path, 0), inner);
          if (r.IsError) return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(r.ErrorValue);
          return evalUnaryOp(op, r.ResultValue);
        }
      case FastExpr.FBinary b:
        {
          var rhs = b._rhs;
          var op = b._opLower;
          var lhs = b._lhs;
          // Both operands are evaluated, and their reads reported, before either result is
          // checked, so a left-side fault still lets the right side's reads reach the observer;
          // the left error wins when both fail.
          var L = evalFastExprObserved(slots, onRead, ExtendPath(onRead, path, 0), lhs);
          var R = evalFastExprObserved(slots, onRead, ExtendPath(onRead, path, 1), rhs);
          if (L.IsError) return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(L.ErrorValue);
          if (R.IsError) return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(R.ErrorValue);
          return evalBinaryOp(op, L.ResultValue, R.ResultValue);
        }
      default:
        // Any other case is cast to a literal, so a node that is not a LiteralExpr throws
        // InvalidCastException here.
        return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(((FastExpr.LiteralExpr)expr).item);
    }
  }

  /// <summary>
  /// Reads the declared initial data of variable i, not its current runtime value, and normalizes
  /// it.
  /// </summary>
  internal static ScalarValue ReadNormalizedVarValue(StScanRunner @this, int i) => normalizeScalar(@this.varDecls[i].initialData);

  /// <summary>
  /// Builds the ordinal name set on the first call and caches it in inputSet; later calls reuse the
  /// cache, so entries added to inputs afterward are not seen, and duplicate names collapse into
  /// one.
  /// </summary>
  internal static bool IsInputNameDeclared(List<Tuple<string, ScalarValue>> inputs, FSharpRef<FSharpOption<HashSet<string>>> inputSet, string k) {
    var inputSet0 = inputSet.contents;
    if (inputSet0 == null) {
      var hs = new HashSet<string>(inputs.Count, StringComparer.Ordinal);
      foreach (var t in inputs) hs.Add(t.Item1);
      inputSet.contents = FSharpOption<HashSet<string>>.Some(hs);
      return hs.Contains(k);
    }
    return inputSet0.Value.Contains(k);
  }

  /// <summary>
  /// Accepts any name when dir is exactly "input", otherwise by listed exact names and prefixes;
  /// failing those, only API_…_CMD_IN names pass. Example: "W_X_LATCH_RESUME_REQ" passes only as
  /// DINT; as BOOL it falls through to the API check and returns false.
  /// </summary>
  internal static bool isExternalWritableInput(string name, string dir, StType ty) {
    if (!string.Equals(dir, "input")
        && !name.Equals("HMI_HEARTBEAT_IN", StringComparison.Ordinal)
        && !name.Equals("HMI_CLOSED_VERIFY_MODE", StringComparison.Ordinal)
        && !name.Equals("HMI_EXT_CMD_ACTIVE", StringComparison.Ordinal)
        && !name.StartsWith("HMI_PB_", StringComparison.Ordinal)
        && !name.StartsWith("HMI_JOG_REQ_", StringComparison.Ordinal)
        && !name.StartsWith("HMI_WR_REQ_", StringComparison.Ordinal)
        && !name.StartsWith("HMI_WR_VAL_", StringComparison.Ordinal)
        && !name.StartsWith("HMI_WP_REQ_", StringComparison.Ordinal)
        && !name.StartsWith("HMI_WP_VAL_", StringComparison.Ordinal)
        && !name.StartsWith("IO_I_", StringComparison.Ordinal)
        && !name.StartsWith("IO_IN_", StringComparison.Ordinal)
        && !name.StartsWith("IO_V_", StringComparison.Ordinal)
        && !name.StartsWith("INPUT_", StringComparison.Ordinal)
        && !name.Equals("MODE_DRIVE_PERMITS_SNAP", StringComparison.Ordinal)
        && !name.StartsWith("CMD_START_", StringComparison.Ordinal)
        && !(name.StartsWith("W_", StringComparison.Ordinal) && (
              name.EndsWith("_CMD_START", StringComparison.Ordinal)
              || name.EndsWith("_LATCH_RESUME_TOK", StringComparison.Ordinal)
              || (ty.Equals(StType.TyDint) && name.EndsWith("_LATCH_RESUME_REQ", StringComparison.Ordinal)))))
      return name.StartsWith("API_", StringComparison.Ordinal)
             && name.EndsWith("_CMD_IN", StringComparison.Ordinal);
    return true;
  }

  /// <summary>
  /// A missing name yields null, which is how F# represents None.
  /// </summary>
  internal static FSharpOption<Melronor.Ir.ScalarValue> TryGetWorkingValue(Dictionary<string, ScalarValue> working, string name) {
    ScalarValue v = null;
    if (working.TryGetValue(name, out v)) return FSharpOption<Melronor.Ir.ScalarValue>.Some(v);
    return null;
  }

  /// <summary>
  /// Rejects NaN and infinities only for REAL and LREAL values; every other kind counts as finite.
  /// </summary>
  internal static bool isFiniteInputValue(ScalarValue _arg1) {
    switch (_arg1) {
      case ScalarValue.RealValue f:
        return float.IsFinite(f.Item);
      case ScalarValue.LRealValue d:
        return double.IsFinite(d.Item);
      default:
        return true;
    }
  }

  /// <summary>
  /// Gathers PLC_BRANCH_ names from plain and bound references; unary nodes and the right side of
  /// binaries are walked by looping, the left side by recursion, and any other node ends the walk.
  /// </summary>
  internal static void CollectBranchSymbols(HashSet<string> acc, ScalarExpression _arg1) {
    while (true) {
      switch (_arg1) {
        case ScalarExpression.ScalarBoundReference sb:
          {
            string bname = sb.Item1;
            if (bname.StartsWith("PLC_BRANCH_", StringComparison.Ordinal)) acc.Add(bname);
            return;
          }
        case ScalarExpression.ScalarReference sr:
          {
            string n = sr.Item;
            if (n.StartsWith("PLC_BRANCH_", StringComparison.Ordinal)) acc.Add(n);
            return;
          }
        case ScalarExpression.ScalarUnary su:
          _arg1 = su.Item2;
          continue;
        case ScalarExpression.ScalarBinary sbin:
          CollectBranchSymbols(acc, sbin.Item2);
          _arg1 = sbin.Item3;
          continue;
        default:
          return;
      }
    }
  }

  /// <summary>
  /// INT is checked against the 16-bit range, e.g. 40000 throws; DINT accepts any IntegerValue. A
  /// kind mismatch falls through to the final throw.
  /// </summary>
  internal static void checkInputTypeMatch(string name, StType ty, ScalarValue v) {
    if (ty.IsTyBool) {
      if (v is ScalarValue.BooleanValue) return;
    } else if (ty.IsTyInt) {
      if (v is ScalarValue.IntegerValue iv)
      {
          int i = iv.Item;
          if (i < -32768 || i > 32767)
              throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_TYPE: INT input {0} value {1} out of range (-32768..32767)", name, i));
          return;
      }
    } else if (ty.IsTyDint) {
      if (v is ScalarValue.IntegerValue) return;
    } else if (ty.IsTyReal) {
      if (v is ScalarValue.RealValue) return;
    } else if (ty.IsTyLReal) {
      if (v is ScalarValue.LRealValue) return;
    } else if (ty.IsTyString) {
      if (v is ScalarValue.StringValue) return;
    }
    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "ARTIFACT_SCAN_INPUT_TYPE: Symbol {0} expects {1}", name, ty.Name));
  }

  /// <summary>
  /// Always returns Some, so reads are observed whenever this factory is used.
  /// </summary>
  internal static FSharpOption<FSharpFunc<FSharpList<int>, FSharpFunc<string, FSharpFunc<ScalarValue, Unit>>>> CreateOperandReadObserver(
      int maxOperandReads,
      FSharpOption<List<ArtifactOperandRead>> reads,
      FSharpRef<int> readSequence,
      FSharpRef<int> storedReads,
      FSharpRef<int> droppedReads,
      FSharpRef<int> instructionDroppedReads,
      string root) =>
    FSharpOption<FSharpFunc<FSharpList<int>, FSharpFunc<string, FSharpFunc<ScalarValue, Unit>>>>.Some(
      new OperandReadObserver(maxOperandReads, reads, readSequence, storedReads, droppedReads, instructionDroppedReads, root));

  /// <summary>
  /// A null budget gives no observer; otherwise only the second tuple item is used, as the
  /// recorder's cap, and the first is ignored here.
  /// </summary>
  internal static FSharpOption<FSharpFunc<FSharpList<int>, FSharpFunc<string, FSharpFunc<ScalarValue, Unit>>>> CreateBudgetedOperandReadObserver(
      FSharpOption<Tuple<int, int>> budget,
      FSharpOption<List<ArtifactOperandRead>> reads,
      FSharpRef<int> readSequence,
      FSharpRef<int> storedReads,
      FSharpRef<int> droppedReads,
      FSharpRef<int> instructionDroppedReads,
      string root) {
    if (budget == null) return null;
    var maxOpRecv0 = budget.Value;
    var maxOpRecv = maxOpRecv0.Item2;
    return FSharpOption<FSharpFunc<FSharpList<int>, FSharpFunc<string, FSharpFunc<ScalarValue, Unit>>>>.Some(
      new BoundedOperandReadRecorder(reads, readSequence, storedReads, droppedReads, instructionDroppedReads, root, maxOpRecv));
  }

}
}
