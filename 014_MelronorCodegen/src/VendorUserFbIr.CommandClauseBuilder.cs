/*
 * Compiles interlock expressions into boolean clauses for one work, one clause per call, and keeps
 * a running AND of the clauses built so far. CommandClauseBuilder takes a (source work, interlock)
 * pair and picks whose token view applies. It wraps the compile in one of two thunks and hands
 * that thunk, with the shared view cells, to RunWithCmdTokenView or RunWithPlainTokenView. Each
 * thunk, when invoked, forwards its captured state to CompileAliasBoolExpression, scoped to the
 * source work's inputs. The maps, lists and FSharpRef cells are the caller's own objects, shared
 * by all three classes, so each compile can leave entries or counter values for the ones that
 * follow. Clauses must be built in order because each call reads prevCmdClause and then extends
 * it.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
  /// <summary>
  /// Deferred interlock tree for the work's own token view.
  /// </summary>
  [Serializable]
  internal sealed class WorkTreeThunk : FSharpFunc<Unit, Tuple<VendorBoolTree, FSharpList<string>>>
  {
    /// <summary>
    /// Every field is stored unchanged by the constructor and forwarded to
    /// CompileAliasBoolExpression in Invoke. The collections and cells are references to the
    /// caller's objects, so whatever the compile adds to them is visible to later clauses and
    /// thunks.
    /// </summary>
    public VendorSymbolPolicy policy;
    public bool enforceVendorNumericProfile;
    public ControlProjectIr ir;
    public bool isXgiReadable;
    public IoBindingPlanV2 ioPlan;
    public HashSet<string> usedNames;
    public List<VendorGlobalSym> globals;
    public HashSet<string> externalsUsed;
    public List<VendorNetStmt> mainStmts;
    /// <summary>
    /// These reference cells are shared with every other thunk built from the same builder. An
    /// index the compile advances here carries over to the next compile instead of restarting.
    /// </summary>
    public FSharpRef<int> nextHmiBoolIdx;
    public FSharpRef<int> nextHmiWordIdx;
    public FSharpRef<int> scratchIdx;
    public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
    public Dictionary<string, string> tokMeasByName;
    public HashSet<string> notApplicableOrUnmeasuredFields;
    public Dictionary<string, string> tokValSymToMeasSym;
    public Dictionary<string, string> wFinishSnap;
    public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;
    public FSharpList<SymRefEntry> allEntries;
    public FSharpRef<bool> snap16Emitted;
    public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
    /// <summary>
    /// These are the same two cells handed to the runner alongside this thunk. Whatever the runner
    /// stores in them is what the compile reads.
    /// </summary>
    public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
    public FSharpRef<bool> useCmdTokenView;
    public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
    public Dictionary<Tuple<string, string>, string> effTokByWorkField;
    public Dictionary<Tuple<string, string>, string> effMeasByWorkField;
    public FSharpRef<int> totalMathTrapCount;
    public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
    public List<VendorBoolTree> b1ImmediateFaultTerms;
    public Dictionary<string, string> edgeMemMap;
    public FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;
    /// <summary>
    /// The work whose input scope, taken through IrInputBindings.workScope, frames the expression.
    /// CommandClauseBuilder passes the interlock's source work here, not the work that owns the
    /// command.
    /// </summary>
    public IrWork sw;
    /// <summary>
    /// Only its Expr is read.
    /// </summary>
    public IrInterlockSpec ilk;

    /// <summary>
    /// Only captures arguments; nothing is compiled until Invoke runs.
    /// </summary>
    internal WorkTreeThunk(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, IrWork sw, IrInterlockSpec ilk)
    {
      this.policy = policy;
      this.enforceVendorNumericProfile = enforceVendorNumericProfile;
      this.ir = ir;
      this.isXgiReadable = isXgiReadable;
      this.ioPlan = ioPlan;
      this.usedNames = usedNames;
      this.globals = globals;
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.nextHmiBoolIdx = nextHmiBoolIdx;
      this.nextHmiWordIdx = nextHmiWordIdx;
      this.scratchIdx = scratchIdx;
      this.productFieldsByName = productFieldsByName;
      this.tokMeasByName = tokMeasByName;
      this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
      this.tokValSymToMeasSym = tokValSymToMeasSym;
      this.wFinishSnap = wFinishSnap;
      this.obsValidTreeBySnapSym = obsValidTreeBySnapSym;
      this.allEntries = allEntries;
      this.snap16Emitted = snap16Emitted;
      this.obsArrCache = obsArrCache;
      this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
      this.useCmdTokenView = useCmdTokenView;
      this.cmdEffTokByWorkField = cmdEffTokByWorkField;
      this.effTokByWorkField = effTokByWorkField;
      this.effMeasByWorkField = effMeasByWorkField;
      this.totalMathTrapCount = totalMathTrapCount;
      this.activeTrapBucketOpt = activeTrapBucketOpt;
      this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
      this.edgeMemMap = edgeMemMap;
      this.resolveTokenMeasAtom = resolveTokenMeasAtom;
      this.sw = sw;
      this.ilk = ilk;
    }

    /// <summary>
    /// The Unit argument is ignored. It returns the compiled tree paired with the string list that
    /// CommandClauseBuilder treats as while-tokens. Nothing is cached, so each call runs a fresh
    /// compile against the shared state.
    /// </summary>
    public override Tuple<VendorBoolTree, FSharpList<string>> Invoke(Unit unitVar0)
    {
      // The argument order differs from the field order: the five FSharpRef cells and the two view
      // cells come after resolveTokenMeasAtom. Check positions carefully when adding or moving a
      // parameter.
      return VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, IrInputBindings.workScope(sw), ilk.Expr);
    }
  }

  /// <summary>
  /// Deferred interlock tree evaluated under another work's token view.
  /// </summary>
  [Serializable]
  internal sealed class ForeignWorkTreeThunk : FSharpFunc<Unit, Tuple<VendorBoolTree, FSharpList<string>>>
  {
    /// <summary>
    /// Holds the same state as WorkTreeThunk and has an identical Invoke. The only difference is
    /// that CommandClauseBuilder hands it to RunWithPlainTokenView rather than RunWithCmdTokenView.
    /// </summary>
    public VendorSymbolPolicy policy;
    public bool enforceVendorNumericProfile;
    public ControlProjectIr ir;
    public bool isXgiReadable;
    public IoBindingPlanV2 ioPlan;
    public HashSet<string> usedNames;
    public List<VendorGlobalSym> globals;
    public HashSet<string> externalsUsed;
    public List<VendorNetStmt> mainStmts;
    public FSharpRef<int> nextHmiBoolIdx;
    public FSharpRef<int> nextHmiWordIdx;
    public FSharpRef<int> scratchIdx;
    public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
    public Dictionary<string, string> tokMeasByName;
    public HashSet<string> notApplicableOrUnmeasuredFields;
    public Dictionary<string, string> tokValSymToMeasSym;
    public Dictionary<string, string> wFinishSnap;
    public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;
    public FSharpList<SymRefEntry> allEntries;
    public FSharpRef<bool> snap16Emitted;
    public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
    public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
    public FSharpRef<bool> useCmdTokenView;
    public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
    public Dictionary<Tuple<string, string>, string> effTokByWorkField;
    public Dictionary<Tuple<string, string>, string> effMeasByWorkField;
    public FSharpRef<int> totalMathTrapCount;
    public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
    public List<VendorBoolTree> b1ImmediateFaultTerms;
    public Dictionary<string, string> edgeMemMap;
    public FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;
    /// <summary>
    /// This is the source work of the interlock. Whenever this thunk is used, its id is also the
    /// token-view id, and that id differs from the command owner's.
    /// </summary>
    public IrWork sw;
    public IrInterlockSpec ilk;

    /// <summary>
    /// Only captures arguments; compilation is deferred to Invoke.
    /// </summary>
    internal ForeignWorkTreeThunk(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, IrWork sw, IrInterlockSpec ilk)
    {
      this.policy = policy;
      this.enforceVendorNumericProfile = enforceVendorNumericProfile;
      this.ir = ir;
      this.isXgiReadable = isXgiReadable;
      this.ioPlan = ioPlan;
      this.usedNames = usedNames;
      this.globals = globals;
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.nextHmiBoolIdx = nextHmiBoolIdx;
      this.nextHmiWordIdx = nextHmiWordIdx;
      this.scratchIdx = scratchIdx;
      this.productFieldsByName = productFieldsByName;
      this.tokMeasByName = tokMeasByName;
      this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
      this.tokValSymToMeasSym = tokValSymToMeasSym;
      this.wFinishSnap = wFinishSnap;
      this.obsValidTreeBySnapSym = obsValidTreeBySnapSym;
      this.allEntries = allEntries;
      this.snap16Emitted = snap16Emitted;
      this.obsArrCache = obsArrCache;
      this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
      this.useCmdTokenView = useCmdTokenView;
      this.cmdEffTokByWorkField = cmdEffTokByWorkField;
      this.effTokByWorkField = effTokByWorkField;
      this.effMeasByWorkField = effMeasByWorkField;
      this.totalMathTrapCount = totalMathTrapCount;
      this.activeTrapBucketOpt = activeTrapBucketOpt;
      this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
      this.edgeMemMap = edgeMemMap;
      this.resolveTokenMeasAtom = resolveTokenMeasAtom;
      this.sw = sw;
      this.ilk = ilk;
    }

    /// <summary>
    /// Keep this identical to WorkTreeThunk.Invoke, since the two thunks are told apart only by the
    /// runner they are passed to.
    /// </summary>
    public override Tuple<VendorBoolTree, FSharpList<string>> Invoke(Unit unitVar0)
    {
      return VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, IrInputBindings.workScope(sw), ilk.Expr);
    }
  }

  /// <summary>
  /// Builds one command clause of a work: evaluates the interlock under the matching
  /// token view, records while-tokens against the clauses seen so far and chains the
  /// clause into the running conjunction.
  /// </summary>
  [Serializable]
  internal sealed class CommandClauseBuilder : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, VendorBoolTree>
  {
    public VendorSymbolPolicy policy;
    public bool enforceVendorNumericProfile;
    public ControlProjectIr ir;
    public bool isXgiReadable;
    public IoBindingPlanV2 ioPlan;
    public HashSet<string> usedNames;
    public List<VendorGlobalSym> globals;
    public HashSet<string> externalsUsed;
    public List<VendorNetStmt> mainStmts;
    public FSharpRef<int> nextHmiBoolIdx;
    public FSharpRef<int> nextHmiWordIdx;
    public FSharpRef<int> scratchIdx;
    public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
    public Dictionary<string, string> tokMeasByName;
    public HashSet<string> notApplicableOrUnmeasuredFields;
    public Dictionary<string, string> tokValSymToMeasSym;
    /// <summary>
    /// Ids of works that always compile under their own command token view, whichever source work
    /// an interlock comes from.
    /// </summary>
    public FSharpSet<string> staticTokenFlowWorkIds;
    public Dictionary<string, string> wFinishSnap;
    public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;
    public FSharpList<SymRefEntry> allEntries;
    public FSharpRef<bool> snap16Emitted;
    public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
    public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
    public FSharpRef<bool> useCmdTokenView;
    public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
    public Dictionary<Tuple<string, string>, string> effTokByWorkField;
    public Dictionary<Tuple<string, string>, string> effMeasByWorkField;
    public FSharpRef<int> totalMathTrapCount;
    public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
    public List<VendorBoolTree> b1ImmediateFaultTerms;
    public Dictionary<string, string> edgeMemMap;
    public FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;
    /// <summary>
    /// The work whose command clauses are being built. Its id decides which evaluations count as
    /// its own view.
    /// </summary>
    public IrWork w;
    /// <summary>
    /// Gets one (conjunction of earlier clauses, while-tokens) pair for each clause whose token
    /// list is non-empty. Clauses without tokens add nothing here.
    /// </summary>
    public List<Tuple<VendorBoolTree, FSharpList<string>>> cmdWhileEntries;
    /// <summary>
    /// The running AND of every clause built so far. It starts from whatever the caller placed in
    /// the cell, and each Invoke reads it before extending it, so one builder instance must see a
    /// work's clauses in order.
    /// </summary>
    public FSharpRef<VendorBoolTree> prevCmdClause;

    /// <summary>
    /// Only captures arguments. State carried between clauses lives in the shared cmdWhileEntries
    /// list and prevCmdClause cell, not in new fields.
    /// </summary>
    internal CommandClauseBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, FSharpSet<string> staticTokenFlowWorkIds, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, IrWork w, List<Tuple<VendorBoolTree, FSharpList<string>>> cmdWhileEntries, FSharpRef<VendorBoolTree> prevCmdClause)
    {
      this.policy = policy;
      this.enforceVendorNumericProfile = enforceVendorNumericProfile;
      this.ir = ir;
      this.isXgiReadable = isXgiReadable;
      this.ioPlan = ioPlan;
      this.usedNames = usedNames;
      this.globals = globals;
      this.externalsUsed = externalsUsed;
      this.mainStmts = mainStmts;
      this.nextHmiBoolIdx = nextHmiBoolIdx;
      this.nextHmiWordIdx = nextHmiWordIdx;
      this.scratchIdx = scratchIdx;
      this.productFieldsByName = productFieldsByName;
      this.tokMeasByName = tokMeasByName;
      this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
      this.tokValSymToMeasSym = tokValSymToMeasSym;
      this.staticTokenFlowWorkIds = staticTokenFlowWorkIds;
      this.wFinishSnap = wFinishSnap;
      this.obsValidTreeBySnapSym = obsValidTreeBySnapSym;
      this.allEntries = allEntries;
      this.snap16Emitted = snap16Emitted;
      this.obsArrCache = obsArrCache;
      this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
      this.useCmdTokenView = useCmdTokenView;
      this.cmdEffTokByWorkField = cmdEffTokByWorkField;
      this.effTokByWorkField = effTokByWorkField;
      this.effMeasByWorkField = effMeasByWorkField;
      this.totalMathTrapCount = totalMathTrapCount;
      this.activeTrapBucketOpt = activeTrapBucketOpt;
      this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
      this.edgeMemMap = edgeMemMap;
      this.resolveTokenMeasAtom = resolveTokenMeasAtom;
      this.w = w;
      this.cmdWhileEntries = cmdWhileEntries;
      this.prevCmdClause = prevCmdClause;
    }

    /// <summary>
    /// Called once per interlock. It returns just this interlock's clause, while the combined
    /// result builds up in prevCmdClause.
    /// </summary>
    public override VendorBoolTree Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
    {
      var sourceWork = tupledArg.Item1;
      var interlock = tupledArg.Item2;
      // If w is in the static set, w's own id wins; otherwise the source work's id is used.
      // Example: w "W1" not in the set, source "W2" gives "W2"; with "W1" in the set it gives
      // "W1"; with source "W1" it gives "W1" either way.
      var tokenWorkId = SetModule.Contains(w.Id, staticTokenFlowWorkIds) ? w.Id : sourceWork.Id;

      Tuple<VendorBoolTree, FSharpList<string>> result;
      // This is an ordinal comparison. It is true when w is in the static set or the source work
      // is w itself, and false only for a source work other than w, with w outside the set.
      if (string.Equals(tokenWorkId, w.Id))
      {
        // This is the own-view case: the command token view is keyed on w.Id, while the expression
        // is still compiled in the source work's input scope. Example: w "W1" in the static set
        // with source "W2" lands here, so W2's expression is read through W1's command view.
        result = VendorUserFbIr.RunWithCmdTokenView<Tuple<VendorBoolTree, FSharpList<string>>>(currentTokenWorkIdOpt, useCmdTokenView, FSharpOption<string>.Some(w.Id), new WorkTreeThunk(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, sourceWork, interlock));
      }
      else
      {
        // This is the foreign-view case: the plain token view is keyed on tokenWorkId, which here
        // equals the source work's id and never w.Id.
        result = VendorUserFbIr.RunWithPlainTokenView<Tuple<VendorBoolTree, FSharpList<string>>>(currentTokenWorkIdOpt, useCmdTokenView, FSharpOption<string>.Some(tokenWorkId), new ForeignWorkTreeThunk(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, sourceWork, interlock));
      }

      var whileTokens = result.Item2;
      var clause = result.Item1;
      // An empty token list skips the record but still chains the clause below.
      if (!whileTokens.IsEmpty)
      {
        // This reads prevCmdClause before the update below, so the tokens are paired only with the
        // conjunction of earlier clauses. Swapping the two steps would fold the clause into its
        // own entry. Example: clauses A then B, tokens only on B, gives one entry (vbAnd(start,
        // A), tokens).
        cmdWhileEntries.Add(new Tuple<VendorBoolTree, FSharpList<string>>(prevCmdClause.contents, whileTokens));
      }
      // This runs whether or not tokens were found. After clauses A, B and C the cell holds
      // vbAnd(vbAnd(vbAnd(start, A), B), C).
      prevCmdClause.contents = VendorUserFbIr.vbAnd(prevCmdClause.contents, clause);
      // The caller receives only this clause; the accumulated conjunction stays in prevCmdClause
      // for it to read after the last call.
      return clause;
    }
  }
}
