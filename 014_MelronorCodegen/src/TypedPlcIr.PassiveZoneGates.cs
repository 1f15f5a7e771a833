/*
 * Closures that build the boolean gate expressions used when generating PLC variables and rungs.
 * CommandPlanClosure turns each indexed interlock/condition pair into one term. For arithmetic
 * conditions it adds a capture variable, a reset rung and a guarded assignment to the shared
 * usedNames, vars and rungs collections. It also appends every term to prevIlks, so each later
 * interlock is guarded by all earlier ones. PassiveGateBuilder maps a peer work id to conjuncts
 * that hold only while that peer is idle, and ZoneMutexGateBuilder yields a zone occupancy check
 * only for zones containing tid. The remaining small classes are single-purpose predicates,
 * selectors, rewriters and adapters that forward curried string functions stage by stage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    internal sealed partial class CommandPlanClosure : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, Tuple<IrInterlockSpec, ScalarExpression>, ScalarExpression>
    {
      /// <summary>
      /// Chooses the term for interlock number idx in one of three ways: a captured BOOL symbol, an
      /// inline rewritten expression, or a precomputed clause symbol or the raw condition. Every
      /// chosen term is then recorded in prevIlks before being returned.
      /// </summary>
      public override ScalarExpression Invoke(int idx, Tuple<IrInterlockSpec, ScalarExpression> tupledArg)
      {
        IrInterlockSpec ilk = tupledArg.Item1;
        ScalarExpression cond = tupledArg.Item2;
        ScalarExpression term;
        // Rewriting is needed only when the condition reads a token target listed in globalTokRefs
        // or contains arithmetic. Any other condition keeps its original shape and takes the else
        // branch.
        if (TypedPlcIr.ReferencesAnyTarget(globalTokRefs, cond) || TypedPlcIr.HasArithmetic(cond)) {
          ScalarExpression schedCond = rewriteFn.Invoke(cond);
          // A rewritten condition that is still arithmetic is not inlined. Instead it is evaluated
          // once into a BOOL gate variable through EmitConditionalAssign, which receives the
          // math-error symbols, while a purely logical result is used directly.
          if (TypedPlcIr.HasArithmetic(schedCond)) {
            HashSet<string> usedNames = this.usedNames;
            List<PlcVarSpec> vars = this.vars;
            // Builds the gate variable name from the pattern C_%s_TILK%s_%d, so tag "A", suffixTag
            // "1" and idx 0 give "C_A_TILK1_0". The index keeps names distinct between interlocks
            // of the same command.
            string idxTag = FSharpFunc<string, string>.InvokeFast<int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("C_%s_TILK%s_%d")), tag, suffixTag, idx);
            // Human-readable rung label combining the caller's and target command's source names
            // with the interlock index; it is passed to AddPlcVariable below.
            string rungName = FSharpFunc<string, string>.InvokeFast<int, string>(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, string, int>>("%s → %s · 피호출 안전인터록#%d 토큰조건")), caller.SourceName, targetCmd.SourceName, idx);
            string gateSym = TypedPlcIr.AddPlcVariable(usedNames, vars, idxTag, "BOOL", "FALSE", "local", CallSpec8.CallId, rungName, "BRANCH_CAPTURE", null, targetCmd.Id);
            // The reset rung is added before the conditional assignment, so within a scan the gate
            // starts at FALSE and stays FALSE unless the guarded assignment sets it.
            TypedPlcIr.AddPlcRung(rungs, "B4", gateSym, ScalarExpression.NewScalarLiteral(ScalarValue.NewBooleanValue(false)), null, "ASSIGN", FSharpOption<IrWork>.Some(targetCmd), targetCmd.SourceName + " 피호출 인터록 토큰조건 초기화");
            // The guard is ilkGateBase ANDed with every term already in prevIlks. The arithmetic
            // is therefore evaluated only when the base gate and all earlier interlocks of this
            // closure hold.
            TypedPlcIr.EmitConditionalAssign(this.ioPlan, usedNames, vars, rungs, errMathDiv0Sym, errMathOverflowSym, errMathNonFiniteSym, errMathFaultSym, tokSymToMeasSym, mathResMeasGate, mathStepSeq, globalGateSymbolOpt, "B4", gateSym, schedCond, FSharpOption<ScalarExpression>.Some(TypedPlcIr.sAndAll(FSharpList<ScalarExpression>.Cons(ilkGateBase, SeqModule.ToList<ScalarExpression>(prevIlks)))), "ASSIGN", FSharpOption<IrWork>.Some(targetCmd), targetCmd.SourceName + " 피호출 인터록 토큰조건", true);
            // From here on the interlock is represented by a reference to the captured gate
            // symbol, not by the arithmetic expression.
            term = ScalarExpression.NewScalarBoundReference(gateSym, Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
          } else {
            term = schedCond;
          }
        }
        else {
          FSharpList<string> ilkSyms;
          // Falls back to a clause symbol already registered for TargetId at the same position. If
          // the list has 2 entries and idx is 2, the bound check fails and the raw condition is
          // used.
          if (this.wIlkClauseSyms.TryGetValue(TargetId, out ilkSyms) && idx < ilkSyms.Length) {
            FSharpList<string> clauseSyms = ilkSyms;
            term = ScalarExpression.NewScalarBoundReference(clauseSyms[idx], Melronor.Ir.ScalarKind.BooleanKind, "BOOL");
          }
          else {
            term = cond;
          }
        }
        ScalarExpression fcExpr = term;
        // Appending here makes each term part of the guard of every later invocation on this
        // instance. The guard built for a call therefore contains exactly the terms produced by
        // earlier calls, in call order.
        prevIlks.Add(fcExpr);
        return fcExpr;
      }
    }

    /// <summary>
    /// Selects the interlocks whose condition contains arithmetic, ignoring the spec itself. It is
    /// stateless, so the shared Instance is reused.
    /// </summary>
    [Serializable]
    internal sealed class CaptureInterlockPredicate : FSharpFunc<Tuple<IrInterlockSpec, ScalarExpression>, bool>
    {
      [DebuggerNonUserCode]
      internal CaptureInterlockPredicate()
      {
      }

      public override bool Invoke(Tuple<IrInterlockSpec, ScalarExpression> tupledArg)
      {
        IrInterlockSpec ilk = tupledArg.Item1;
        ScalarExpression cond = tupledArg.Item2;
        return TypedPlcIr.HasArithmetic(cond);
      }

      internal static readonly CaptureInterlockPredicate Instance = new CaptureInterlockPredicate();
    }

    /// <summary>
    /// Rewrites an expression by substituting the mapped preset expressions and then simplifying
    /// the result. Simplification runs after substitution so that the constants just inserted can
    /// be folded.
    /// </summary>
    [Serializable]
    internal sealed class PresetExprRewriter : FSharpFunc<ScalarExpression, ScalarExpression>
    {
      /// <summary>
      /// Keyed by the names SubstituteScalar replaces; each value is the expression put in their
      /// place.
      /// </summary>
      public FSharpMap<string, ScalarExpression> tidPresetExprMap;
      [DebuggerNonUserCode]
      internal PresetExprRewriter(FSharpMap<string, ScalarExpression> tidPresetExprMap)
      {
        this.tidPresetExprMap = tidPresetExprMap;
      }

      public override ScalarExpression Invoke(ScalarExpression e)
      {
        return TypedPlcIr.SimplifyExpression(TypedPlcIr.SubstituteScalar(this.tidPresetExprMap, e));
      }
    }

    /// <summary>
    /// Stateless rewriter that returns its argument unchanged, usable where a rewrite function is
    /// required but no substitution applies.
    /// </summary>
    [Serializable]
    internal sealed class IdentityRewriter : FSharpFunc<ScalarExpression, ScalarExpression>
    {
      [DebuggerNonUserCode]
      internal IdentityRewriter()
      {
      }

      public override ScalarExpression Invoke(ScalarExpression x)
      {
        return x;
      }

      internal static readonly IdentityRewriter Instance = new IdentityRewriter();
    }

    /// <summary>
    /// Projects a work to its Id, for mapping lists of works to id lists.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector10 : FSharpFunc<IrWork, string>
    {
      [DebuggerNonUserCode]
      internal WorkIdSelector10()
      {
      }

      public override string Invoke(IrWork p)
      {
        return p.Id;
      }

      internal static readonly WorkIdSelector10 Instance = new WorkIdSelector10();
    }

    /// <summary>
    /// Keeps every string that differs from tid. The comparison is ordinal through string.Equals,
    /// which also treats two nulls as equal and so filters out a null when tid is null.
    /// </summary>
    [Serializable]
    internal sealed class NotTidFilter : FSharpFunc<string, bool>
    {
      public string tid;

      [DebuggerNonUserCode]
      internal NotTidFilter(string tid)
      {
        this.tid = tid;
      }

      public override bool Invoke(string y)
      {
        return !string.Equals(this.tid, y);
      }
    }

    /// <summary>
    /// Returns the partner of tid in a mutex pair as a one-element list, or an empty list when tid
    /// is on neither side. Concatenating the results over all mutexes yields tid's partners.
    /// </summary>
    [Serializable]
    internal sealed class MutexPartnerLookup4 : FSharpFunc<IrMutex, FSharpList<string>>
    {
      public string tid;

      [DebuggerNonUserCode]
      internal MutexPartnerLookup4(string tid)
      {
        this.tid = tid;
      }

      public override FSharpList<string> Invoke(IrMutex m)
      {
        // Left is tested first. With Left "A", Right "B" and tid "B", this fails and the next
        // branch returns ["A"]. A pair whose two sides both equal tid returns [Right], that is tid
        // itself.
        if (string.Equals(m.Left, this.tid)) {
          return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
        }
        else if (string.Equals(m.Right, this.tid)) {
          return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
        }
        else {
          return FSharpList<string>.Empty;
        }
      }
    }

    /// <summary>
    /// Each dictionary field maps a work id to the name of a PLC symbol. The builder reads only the
    /// entries needed for the given pid, and the indexers throw KeyNotFoundException when a
    /// required entry is absent.
    /// </summary>
    [Serializable]
    internal sealed class PassiveGateBuilder : FSharpFunc<string, FSharpList<ScalarExpression>>
    {
      public ControlProjectIr ir;
      public Dictionary<string, string> wGoingSnap;
      public Dictionary<string, string> wMidGoing;
      public Dictionary<string, string> wFinishSnap;
      public Dictionary<string, string> wTokenRoot;
      public Dictionary<string, string> wOutputIntent;
      public Dictionary<string, string> wTailSnap;
      public FSharpMap<string, IrWork> byWorkId;
      public Dictionary<string, string> wLatchMem;
      public Dictionary<string, string> wCausalAcc;
      public Dictionary<string, string> wCallAcc;
      public Dictionary<string, string> wMidFinish;
      public Dictionary<string, string> wMidTail;
      public string tid;
      public FSharpSet<string> passivePeerSetT;
      [DebuggerNonUserCode]
      internal PassiveGateBuilder(ControlProjectIr ir, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wMidGoing, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTokenRoot, Dictionary<string, string> wOutputIntent, Dictionary<string, string> wTailSnap, FSharpMap<string, IrWork> byWorkId, Dictionary<string, string> wLatchMem, Dictionary<string, string> wCausalAcc, Dictionary<string, string> wCallAcc, Dictionary<string, string> wMidFinish, Dictionary<string, string> wMidTail, string tid, FSharpSet<string> passivePeerSetT)
      {
        this.ir = ir;
        this.wGoingSnap = wGoingSnap;
        this.wMidGoing = wMidGoing;
        this.wFinishSnap = wFinishSnap;
        this.wTokenRoot = wTokenRoot;
        this.wOutputIntent = wOutputIntent;
        this.wTailSnap = wTailSnap;
        this.byWorkId = byWorkId;
        this.wLatchMem = wLatchMem;
        this.wCausalAcc = wCausalAcc;
        this.wCallAcc = wCallAcc;
        this.wMidFinish = wMidFinish;
        this.wMidTail = wMidTail;
        this.tid = tid;
        this.passivePeerSetT = passivePeerSetT;
      }

      /// <summary>
      /// Returns one conjunct that is true only when none of pid's activity terms is true. A second
      /// conjunct, NOT(output intent OR latch), is added when pid is a passive peer whose hold may
      /// not be handed off.
      /// </summary>
      public override FSharpList<ScalarExpression> Invoke(string pid)
      {
        // The base activity terms are always present, so wGoingSnap and wMidGoing must contain
        // pid.
        FSharpList<ScalarExpression> baseConjuncts = FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(this.wGoingSnap[pid], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(this.wMidGoing[pid], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(TypedPlcIr.AccumulatorActiveExpr(this.wCausalAcc, this.wCallAcc, pid), FSharpList<ScalarExpression>.Empty)));
        string midTailSnap;
        FSharpList<ScalarExpression> midTailConjuncts;
        // Tail terms are added only when pid has a mid-tail symbol. In that case wTailSnap must
        // also hold pid.
        if (this.wMidTail.TryGetValue(pid, out midTailSnap)) {
          midTailConjuncts = FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(this.wTailSnap[pid], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(midTailSnap, Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty));
        }
        else {
          midTailConjuncts = FSharpList<ScalarExpression>.Empty;
        }
        FSharpList<ScalarExpression> passiveFinishConjuncts;
        // Origin works contribute no finish terms. Other works count as active after finishing
        // only while their token root counter is above zero, which is why each finish snapshot is
        // ANDed with "> 0".
        if (this.byWorkId[pid].IsOriginWork) {
          passiveFinishConjuncts = FSharpList<ScalarExpression>.Empty;
        }
        else {
          passiveFinishConjuncts = FSharpList<ScalarExpression>.Cons(TypedPlcIr.sAnd(ScalarExpression.NewScalarBoundReference(this.wFinishSnap[pid], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(this.wTokenRoot[pid], Melronor.Ir.ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)))), FSharpList<ScalarExpression>.Cons(TypedPlcIr.sAnd(ScalarExpression.NewScalarBoundReference(this.wMidFinish[pid], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), ScalarExpression.NewScalarBinary(">", ScalarExpression.NewScalarBoundReference(this.wTokenRoot[pid], Melronor.Ir.ScalarKind.IntegerKind, "DINT"), ScalarExpression.NewScalarLiteral(ScalarValue.NewIntegerValue(0)))), FSharpList<ScalarExpression>.Empty));
        }
        FSharpList<ScalarExpression> allConjuncts = Operators.op_Append<ScalarExpression>(baseConjuncts, Operators.op_Append<ScalarExpression>(midTailConjuncts, passiveFinishConjuncts));
        FSharpList<ScalarExpression> holdReleaseConjuncts;
        // The hold-release conjunct applies only to members of passivePeerSetT for which
        // PassiveSystemResources.allowsHoldHandoff returns false for (tid, pid).
        if (this.passivePeerSetT.Contains(pid) && !Melronor.Ir.PassiveSystemResources.allowsHoldHandoff(this.ir, this.tid, pid)) {
          FSharpList<ScalarExpression> latchTerms;
          // The out variable is reused here to receive the latch memory symbol. When pid has none,
          // only the output intent enters the OR.
          if (this.wLatchMem.TryGetValue(pid, out midTailSnap)) {
            latchTerms = FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(midTailSnap, Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), FSharpList<ScalarExpression>.Empty);
          }
          else {
            latchTerms = FSharpList<ScalarExpression>.Empty;
          }
          holdReleaseConjuncts = FSharpList<ScalarExpression>.Cons(TypedPlcIr.sNot(TypedPlcIr.sOrAll(FSharpList<ScalarExpression>.Cons(ScalarExpression.NewScalarBoundReference(this.wOutputIntent[pid], Melronor.Ir.ScalarKind.BooleanKind, "BOOL"), latchTerms))), FSharpList<ScalarExpression>.Empty);
        }
        else {
          holdReleaseConjuncts = FSharpList<ScalarExpression>.Empty;
        }
        // The activity conjunct comes first. For example, an origin work with no mid-tail entry
        // outside passivePeerSetT yields [NOT(going OR midGoing OR accumulatorActive)].
        return Operators.op_Append<ScalarExpression>(FSharpList<ScalarExpression>.Cons(TypedPlcIr.sNot(TypedPlcIr.sOrAll(allConjuncts)), FSharpList<ScalarExpression>.Empty), holdReleaseConjuncts);
      }
    }

    /// <summary>
    /// Wraps an int-to-string function and forwards each call unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringAdapter7 : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> Inner;
      [DebuggerNonUserCode]
      internal IntToStringAdapter7(FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(int arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting int-to-string stage in
    /// IntToStringAdapter7, keeping the two-argument function as a chain of FSharpFunc objects.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntStringAdapter3 : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> Inner;
      [DebuggerNonUserCode]
      internal StringToIntStringAdapter3(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        FSharpFunc<int, string> stage = this.Inner.Invoke(arg10);
        return new IntToStringAdapter7(stage);
      }
    }

    /// <summary>
    /// Builds the occupancy gate of one zone mutex, with the fields shared with the caller so that
    /// generated variables and rungs go to the same collections and name set.
    /// </summary>
    [Serializable]
    internal sealed class ZoneMutexGateBuilder : FSharpFunc<Tuple<int, IrZoneMutex>, FSharpOption<ScalarExpression>>
    {
      public HashSet<string> usedNames;
      public List<PlcVarSpec> vars;
      public List<PlcRungSpec> rungs;
      public Dictionary<string, string> wGoingSnap;
      public Dictionary<string, string> wMidGoing;
      public Dictionary<string, string> wCausalAcc;
      public Dictionary<string, string> wCallAcc;
      public string tid;
      public string tag;
      [DebuggerNonUserCode]
      internal ZoneMutexGateBuilder(HashSet<string> usedNames, List<PlcVarSpec> vars, List<PlcRungSpec> rungs, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wMidGoing, Dictionary<string, string> wCausalAcc, Dictionary<string, string> wCallAcc, string tid, string tag)
      {
        this.usedNames = usedNames;
        this.vars = vars;
        this.rungs = rungs;
        this.wGoingSnap = wGoingSnap;
        this.wMidGoing = wMidGoing;
        this.wCausalAcc = wCausalAcc;
        this.wCallAcc = wCallAcc;
        this.tid = tid;
        this.tag = tag;
      }

      /// <summary>
      /// Zones that do not list tid produce no gate. For a member zone, the zone and its index iz
      /// are passed to BuildZoneOccupancyCheck, whose result is returned as is.
      /// </summary>
      public override FSharpOption<ScalarExpression> Invoke(Tuple<int, IrZoneMutex> tupledArg)
      {
        int iz = tupledArg.Item1;
        IrZoneMutex zz = tupledArg.Item2;
        FSharpList<string> fs = zz.Members;
        if (TypedPlcIr.ContainsId(this.tid, this.tid, fs)) {
          return TypedPlcIr.BuildZoneOccupancyCheck(this.usedNames, this.vars, this.rungs, this.wGoingSnap, this.wMidGoing, this.wCausalAcc, this.wCallAcc, this.tid, this.tag, zz, iz, null);
        }
        else {
          // In FSharpOption a null reference represents None, so Option-aware callers such as
          // choose drop this zone.
          return null;
        }
      }
    }

    /// <summary>
    /// Final stage of a curried string function: forwards the second argument to the wrapped
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class StringPipeAdapter : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringPipeAdapter(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first string argument and wraps the returned stage in StringPipeAdapter.
    /// </summary>
    [Serializable]
    internal sealed class StringCurriedAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringCurriedAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> stage = this.Inner.Invoke(arg10);
        return new StringPipeAdapter(stage);
      }
    }

    /// <summary>
    /// Forwards a single string argument to the wrapped stage unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringPipeStage : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringPipeStage(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting stage in StringPipeStage.
    /// </summary>
    [Serializable]
    internal sealed class StringCurriedStage : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringCurriedStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> stage = this.Inner.Invoke(arg10);
        return new StringPipeStage(stage);
      }
    }

    /// <summary>
    /// Forwards a single string argument to the wrapped stage.
    /// </summary>
    [Serializable]
    internal sealed class StringPipeTail : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringPipeTail(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Applies the first argument and wraps the resulting stage in StringPipeTail.
    /// </summary>
    [Serializable]
    internal sealed class StringCurriedTail : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal StringCurriedTail(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> stage = this.Inner.Invoke(arg10);
        return new StringPipeTail(stage);
      }
    }

    /// <summary>
    /// Forwards a single string argument to the wrapped stage.
    /// </summary>
    [Serializable]
    internal sealed class StringPipeFinal : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal StringPipeFinal(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg20)
      {
        return this.Inner.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed partial class CurriedStringPartialApply1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// The curried two-string function whose first stage this class holds.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> FirstStage;
    }
  }
}
