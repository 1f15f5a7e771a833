/*
 * Supplies the small function objects that the vendor code generator passes around as F# values.
 * Most take a list of bool/string pairs and, when invoked, hand their captured externalsUsed set
 * and mainStmts list to EmitGuardedMove or EmitGuardedOp2 for a fixed output symbol, with DINT as
 * the type. Stateless singletons combine two VendorBoolTree values through OrTrees or vbAnd.
 * Chains of wrapper classes apply curried long, int and string functions one argument at a time.
 * ExprBoolMapper holds shared collections and reference cells; because these are stored by
 * reference, every closure built over the same objects sees the others' changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
  internal sealed partial class MinValueNegationEmitter : FSharpFunc<FSharpList<System.Tuple<bool, string>>, Unit>
  {
    /// <summary>
    /// The set and statement list are the caller's own objects, stored by reference, so whatever
    /// EmitGuardedMove records in them lands in the caller's collections rather than in a private
    /// copy.
    /// </summary>
    public HashSet<string> externalsUsed;
    public List<VendorNetStmt> mainStmts;
    /// <summary>
    /// Output symbol fixed at construction, so every Invoke on one instance targets the same symbol
    /// whatever pair list it receives.
    /// </summary>
    public string outSym;
    [DebuggerNonUserCode]
    internal MinValueNegationEmitter(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string outSym)
    {
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.outSym = outSym;
    }

    /// <summary>
    /// Passes the pairs in en, the type DINT, the text 0 and outSym to EmitGuardedMove; the result
    /// is the same call OverflowTrapClosure makes.
    /// </summary>
    public override Unit Invoke(FSharpList<System.Tuple<bool, string>> en)
    {
      EmitGuardedMove(externalsUsed, mainStmts, en, "DINT", "0", outSym);
      // F# represents unit as null, so returning null is the normal result of a unit-returning
      // closure.
      return null;
    }
  }

  /// <summary>
  /// Same shape as the zero case above, but the DINT text comes from lit, captured when the closure
  /// is built, so one instance can be invoked with several pair lists while always passing the same
  /// literal.
  /// </summary>
  [Serializable]
  internal sealed class LiteralDintAssignClosure : FSharpFunc<FSharpList<System.Tuple<bool, string>>, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public HashSet<string> externalsUsed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public List<VendorNetStmt> mainStmts;

    public string outSym;

    /// <summary>
    /// Passed through unchanged as the DINT value text; nothing here checks that it parses as a
    /// number or fits in 32 bits.
    /// </summary>
    public string lit;

    [DebuggerNonUserCode]
    internal LiteralDintAssignClosure(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string outSym, string lit)
    {
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.outSym = outSym;
      this.lit = lit;
    }

    public override Unit Invoke(FSharpList<System.Tuple<bool, string>> en)
    {
      EmitGuardedMove(externalsUsed, mainStmts, en, "DINT", lit, outSym);
      return null;
    }
  }

  /// <summary>
  /// Expresses negation of opnd as the binary operation VSub with the literal 0 as left operand and
  /// opnd as right operand, so it goes through EmitGuardedOp2 like any other two-operand DINT step.
  /// </summary>
  [Serializable]
  internal sealed class NegateDintAssignClosure : FSharpFunc<FSharpList<System.Tuple<bool, string>>, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public HashSet<string> externalsUsed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public List<VendorNetStmt> mainStmts;

    public string opnd;

    public string outSym;

    [DebuggerNonUserCode]
    internal NegateDintAssignClosure(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string opnd, string outSym)
    {
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.opnd = opnd;
      this.outSym = outSym;
    }

    public override Unit Invoke(FSharpList<System.Tuple<bool, string>> en)
    {
      // Operand order matters: 0 sits in the left-operand position and opnd in the right, matching
      // the lOp, rOp order ArithmeticTrapClosure uses for the same call.
      EmitGuardedOp2(externalsUsed, mainStmts, en, VendorSysOp2.VSub, "DINT", "0", opnd, "DINT", outSym);
      return null;
    }
  }

  /// <summary>
  /// Behaves identically to MinValueNegationEmitter: it passes the text 0, typed DINT, together
  /// with outSym and the pair list to EmitGuardedMove.
  /// </summary>
  [Serializable]
  internal sealed class OverflowTrapClosure : FSharpFunc<FSharpList<System.Tuple<bool, string>>, Unit>
  {
    public HashSet<string> externalsUsed;

    public List<VendorNetStmt> mainStmts;

    public string outSym;

    [DebuggerNonUserCode]
    internal OverflowTrapClosure(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string outSym)
    {
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.outSym = outSym;
    }

    public override Unit Invoke(FSharpList<System.Tuple<bool, string>> en)
    {
      EmitGuardedMove(externalsUsed, mainStmts, en, "DINT", "0", outSym);
      return null;
    }
  }

  /// <summary>
  /// Carries a 64-bit result but emits it as a 32-bit DINT literal text.
  /// </summary>
  [Serializable]
  internal sealed class Int64LiteralAssignClosure : FSharpFunc<FSharpList<System.Tuple<bool, string>>, Unit>
  {
    public HashSet<string> externalsUsed;

    public List<VendorNetStmt> mainStmts;

    public string outSym;

    /// <summary>
    /// Stored at full width; narrowing to 32 bits happens only when Invoke runs.
    /// </summary>
    public long res64;

    [DebuggerNonUserCode]
    internal Int64LiteralAssignClosure(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string outSym, long res64)
    {
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.outSym = outSym;
      this.res64 = res64;
    }

    public override Unit Invoke(FSharpList<System.Tuple<bool, string>> en)
    {
      // The locals are plain copies of the field references and change nothing about the call.
      HashSet<string> externals = externalsUsed;
      List<VendorNetStmt> stmts = mainStmts;
      FSharpList<System.Tuple<bool, string>> en2 = en;
      string tyName = "DINT";
      // In an unchecked context, the C# default, this keeps the low 32 bits: 42 stays 42, but
      // 2147483648 becomes -2147483648 and 4294967297 becomes 1, so values outside the DINT range
      // wrap instead of throwing.
      int truncated = (int)res64;
      // Invariant culture keeps the text the same on every machine, e.g. -7 is always written as
      // -7 regardless of the current culture's number format.
      EmitGuardedMove(externals, stmts, en2, tyName, truncated.ToString(CultureInfo.InvariantCulture), outSym);
      return null;
    }
  }

  /// <summary>
  /// Stateless two-argument adapter over OrTrees; deriving from OptimizedClosures.FSharpFunc lets
  /// F# code such as a fold call Invoke(a, b) directly instead of applying one argument at a time.
  /// </summary>
  [Serializable]
  internal sealed class OrTreeCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    [DebuggerNonUserCode]
    internal OrTreeCombiner()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return OrTrees(a, b);
    }

    /// <summary>
    /// One shared instance suffices because the class has no fields.
    /// </summary>
    internal static readonly OrTreeCombiner Instance = new OrTreeCombiner();
  }

  /// <summary>
  /// Stateless adapter over vbAnd with the same shape as OrTreeCombiner; AndTreeJoin, AndTreeMerge,
  /// AndTreeFold and AndTreeReduce make the identical vbAnd call with a first and b second.
  /// </summary>
  [Serializable]
  internal sealed class AndTreeCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    [DebuggerNonUserCode]
    internal AndTreeCombiner()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return vbAnd(a, b);
    }

    internal static readonly AndTreeCombiner Instance = new AndTreeCombiner();
  }

  /// <summary>
  /// Same vbAnd call as AndTreeCombiner, with its own singleton.
  /// </summary>
  [Serializable]
  internal sealed class AndTreeJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    [DebuggerNonUserCode]
    internal AndTreeJoin()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return vbAnd(a, b);
    }

    internal static readonly AndTreeJoin Instance = new AndTreeJoin();
  }

  /// <summary>
  /// Same vbAnd call as AndTreeCombiner, with its own singleton.
  /// </summary>
  [Serializable]
  internal sealed class AndTreeMerge : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    [DebuggerNonUserCode]
    internal AndTreeMerge()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return vbAnd(a, b);
    }

    internal static readonly AndTreeMerge Instance = new AndTreeMerge();
  }

  /// <summary>
  /// Same vbAnd call as AndTreeCombiner, with its own singleton.
  /// </summary>
  [Serializable]
  internal sealed class AndTreeFold : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    [DebuggerNonUserCode]
    internal AndTreeFold()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return vbAnd(a, b);
    }

    internal static readonly AndTreeFold Instance = new AndTreeFold();
  }

  /// <summary>
  /// General form of the DINT binary closures: op, both operand texts and outSym are fixed at
  /// construction, and each Invoke passes them with the pairs in en to EmitGuardedOp2, with DINT in
  /// both type positions, the one before the operands and the one before outSym.
  /// </summary>
  [Serializable]
  internal sealed class ArithmeticTrapClosure : FSharpFunc<FSharpList<System.Tuple<bool, string>>, Unit>
  {
    public HashSet<string> externalsUsed;

    public List<VendorNetStmt> mainStmts;

    /// <summary>
    /// Any VendorSysOp2 is accepted; NegateDintAssignClosure makes this same call with op fixed to
    /// VSub and lOp fixed to the text 0.
    /// </summary>
    public VendorSysOp2 op;

    public string lOp;

    public string rOp;

    public string outSym;

    [DebuggerNonUserCode]
    internal ArithmeticTrapClosure(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, VendorSysOp2 op, string lOp, string rOp, string outSym)
    {
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.op = op;
      this.lOp = lOp;
      this.rOp = rOp;
      this.outSym = outSym;
    }

    public override Unit Invoke(FSharpList<System.Tuple<bool, string>> en)
    {
      EmitGuardedOp2(externalsUsed, mainStmts, en, op, "DINT", lOp, rOp, "DINT", outSym);
      return null;
    }
  }

  /// <summary>
  /// Same vbAnd call as AndTreeCombiner, with its own singleton.
  /// </summary>
  [Serializable]
  internal sealed class AndTreeReduce : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    [DebuggerNonUserCode]
    internal AndTreeReduce()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return vbAnd(a, b);
    }

    internal static readonly AndTreeReduce Instance = new AndTreeReduce();
  }

  /// <summary>
  /// Last link of a curried chain: forwards an int to InnerFunc and returns its string unchanged.
  /// CurriedLongToIntStringInvoker wraps into CurriedIntToStringInvoker, which wraps into this
  /// class, so a long, int, int application reaches the inner function one argument at a time.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringApply : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> InnerFunc;

    [DebuggerNonUserCode]
    internal IntToStringApply(FSharpFunc<int, string> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override string Invoke(int value)
    {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class CurriedIntToStringInvoker : FSharpFunc<int, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedIntToStringInvoker(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<int, string> Invoke(int value)
    {
      // Applies one argument to the wrapped function, then wraps the partial result so the next
      // argument also passes through a wrapper; each step allocates a new wrapper object.
      FSharpFunc<int, string> tmp = InnerFunc.Invoke(value);
      return new IntToStringApply(tmp);
    }
  }

  /// <summary>
  /// Entry point of the long, int, int to string chain; e.g. applying 5L, then 2, then 3 calls
  /// InnerFunc with 5L, the result with 2 and that result with 3, returning whatever string the
  /// last call produces.
  /// </summary>
  [Serializable]
  internal sealed class CurriedLongToIntStringInvoker : FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedLongToIntStringInvoker(FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(long value)
    {
      FSharpFunc<int, FSharpFunc<int, string>> tmp = InnerFunc.Invoke(value);
      return new CurriedIntToStringInvoker(tmp);
    }
  }

  /// <summary>
  /// Same forwarding as IntToStringApply, used at the end of the CurriedLongInvoker chain.
  /// </summary>
  [Serializable]
  internal sealed class IntToStringBinder : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> InnerFunc;

    [DebuggerNonUserCode]
    internal IntToStringBinder(FSharpFunc<int, string> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override string Invoke(int value)
    {
      return InnerFunc.Invoke(value);
    }
  }

  /// <summary>
  /// Middle link of the CurriedLongInvoker chain; mirrors CurriedIntToStringInvoker but wraps its
  /// partial result in IntToStringBinder.
  /// </summary>
  [Serializable]
  internal sealed class CurriedIntInvoker : FSharpFunc<int, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedIntInvoker(FSharpFunc<int, FSharpFunc<int, string>> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<int, string> Invoke(int value)
    {
      FSharpFunc<int, string> tmp = InnerFunc.Invoke(value);
      return new IntToStringBinder(tmp);
    }
  }

  /// <summary>
  /// Entry of a second long, int, int to string chain that behaves like
  /// CurriedLongToIntStringInvoker step for step; only the wrapper classes it creates differ.
  /// </summary>
  [Serializable]
  internal sealed class CurriedLongInvoker : FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedLongInvoker(FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, string>>> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(long value)
    {
      FSharpFunc<int, FSharpFunc<int, string>> tmp = InnerFunc.Invoke(value);
      return new CurriedIntInvoker(tmp);
    }
  }

  /// <summary>
  /// Final link of the three-string chain: forwards the last string to InnerFunc and returns its
  /// result unchanged.
  /// </summary>
  [Serializable]
  internal sealed class StringToStringApply : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;

    [DebuggerNonUserCode]
    internal StringToStringApply(FSharpFunc<string, string> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override string Invoke(string value)
    {
      return InnerFunc.Invoke(value);
    }
  }

  [Serializable]
  internal sealed class CurriedStringPairInvoker : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringPairInvoker(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, string> Invoke(string value)
    {
      FSharpFunc<string, string> tmp = InnerFunc.Invoke(value);
      return new StringToStringApply(tmp);
    }
  }

  /// <summary>
  /// Takes three strings one at a time: the first application wraps the partial result in
  /// CurriedStringPairInvoker, which wraps the next in StringToStringApply, and the string returned
  /// is exactly what the inner function produces.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringTripleInvoker : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunc;

    [DebuggerNonUserCode]
    internal CurriedStringTripleInvoker(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunc)
    {
      this.InnerFunc = innerFunc;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
    {
      FSharpFunc<string, FSharpFunc<string, string>> tmp = InnerFunc.Invoke(value);
      return new CurriedStringPairInvoker(tmp);
    }
  }

  /// <summary>
  /// Identity function on strings: the input comes back unchanged, null included, and the single
  /// shared instance suffices because it has no state.
  /// </summary>
  [Serializable]
  internal sealed class AtomRenderers : FSharpFunc<string, string>
  {
    [DebuggerNonUserCode]
    internal AtomRenderers()
    {
    }

    public override string Invoke(string x)
    {
      return x;
    }

    internal static readonly AtomRenderers Instance = new AtomRenderers();
  }

  /// <summary>
  /// Makes the same OrTrees call as OrTreeCombiner, with its own singleton.
  /// </summary>
  [Serializable]
  internal sealed class BoolTreeCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    [DebuggerNonUserCode]
    internal BoolTreeCombiner()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return OrTrees(a, b);
    }

    internal static readonly BoolTreeCombiner Instance = new BoolTreeCombiner();
  }

  [Serializable]
  internal sealed partial class ExprBoolMapper : FSharpFunc<Melronor.Core.GuardExpressions.Expr, VendorBoolTree>
  {
    /// <summary>
    /// Holds the state that mapping a guard Expr to a VendorBoolTree works against; the collections
    /// are the caller's objects held by reference, so changes made through them are shared with
    /// every other holder.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public VendorSymbolPolicy policy;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool enforceVendorNumericProfile;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Melronor.Ir.ControlProjectIr ProjectIr;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool isXgiReadable;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Melronor.Ir.IoBindingPlanV2 ioPlan;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public HashSet<string> usedNames;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public List<VendorGlobalSym> globals;

    /// <summary>
    /// When a caller passes the same instances here and to the emit closures above, statements and
    /// names recorded through either end up in one list and one set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public HashSet<string> externalsUsed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public List<VendorNetStmt> mainStmts;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Dictionary<string, string> tokMeasByName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public HashSet<string> notApplicableOrUnmeasuredFields;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Dictionary<string, string> tokValSymToMeasSym;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Dictionary<string, string> wFinishSnap;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpList<SymRefEntry> allEntries;

    /// <summary>
    /// Keyed by a bool/string pair; System.Tuple compares by value, so two separately built tuples
    /// with equal parts find the same entry.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Dictionary<System.Tuple<string, string>, string> effTokByWorkField;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public List<VendorBoolTree> b1ImmediateFaultTerms;

    public Dictionary<string, string> edgeMemMap;

    /// <summary>
    /// FSharpRef cells let counters and flags be read and advanced through Value by every closure
    /// sharing the cell; copying the int or bool out instead would leave each holder with its own
    /// stale value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<int> nextHmiBoolIdx;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<int> nextHmiWordIdx;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<int> scratchIdx;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<bool> snap16Emitted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<bool> useCmdTokenView;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<int> totalMathTrapCount;

    /// <summary>
    /// An option inside a ref cell: the cell is shared, while the option distinguishes no list
    /// (None) from a list that is present, possibly empty.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

    /// <summary>
    /// scope, TokenOp and DataType are plain strings fixed at construction, unlike the ref cells
    /// above, whose contents can change after the mapper is built.
    /// </summary>
    public string scope;

    public string TokenOp;

    public string DataType;

    /// <summary>
    /// Parameters are stored in declaration order with no null checks or copying; several share a
    /// type, such as the Dictionary&lt;string, string&gt; and FSharpRef&lt;int&gt; ones, so
    /// swapping two at a call site still compiles but wires the wrong state. projectIr, tokenOp and
    /// dataType land in the capitalized fields ProjectIr, TokenOp and DataType.
    /// </summary>
    internal ExprBoolMapper(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr projectIr, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, System.Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, Dictionary<System.Tuple<bool, string>, System.Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache, Dictionary<System.Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<System.Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string scope, string tokenOp, string dataType)
    {
      this.policy = policy;
      this.enforceVendorNumericProfile = enforceVendorNumericProfile;
      this.ProjectIr = projectIr;
      this.isXgiReadable = isXgiReadable;
      this.ioPlan = ioPlan;
      this.usedNames = usedNames;
      this.globals = globals;
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.productFieldsByName = productFieldsByName;
      this.tokMeasByName = tokMeasByName;
      this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
      this.tokValSymToMeasSym = tokValSymToMeasSym;
      this.wFinishSnap = wFinishSnap;
      this.allEntries = allEntries;
      this.obsArrCache = obsArrCache;
      this.cmdEffTokByWorkField = cmdEffTokByWorkField;
      this.effTokByWorkField = effTokByWorkField;
      this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
      this.edgeMemMap = edgeMemMap;
      this.nextHmiBoolIdx = nextHmiBoolIdx;
      this.nextHmiWordIdx = nextHmiWordIdx;
      this.scratchIdx = scratchIdx;
      this.snap16Emitted = snap16Emitted;
      this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
      this.useCmdTokenView = useCmdTokenView;
      this.totalMathTrapCount = totalMathTrapCount;
      this.activeTrapBucketOpt = activeTrapBucketOpt;
      this.scope = scope;
      this.TokenOp = tokenOp;
      this.DataType = dataType;
    }
  }
}
