/*
 * Builds the boolean condition trees that gate one work, and records the trap lists that
 * compilation reports. WorkTreeBuilder compiles the work's when, while and skip-when expressions
 * through CompileAliasBoolExpression. When an expression is absent it uses true, true and false
 * respectively, and stores each tree, plus each non-empty trap list, in caller-owned dictionaries
 * keyed by work id. Each effective interlock is mapped through InterlockTreeMapper, which picks a
 * token work id, compiles the interlock via DeferredInterlockTree inside RunWithPlainTokenView,
 * and lets the results be combined into the work's while tree. The mapper threads a running
 * conjunction through prevClause, so each trap list is stored together with the conjunction of the
 * clauses before it.
 */
using Melronor.Codegen;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    internal sealed partial class DeferredInterlockTree : FSharpFunc<Unit, Tuple<VendorBoolTree, FSharpList<string>>>
    {
      /// <summary>
      /// Compiles Interlock.Expr under the scope that IrInputBindings.workScope derives from
      /// SourceWork, not under the builder's scope, and returns the tree with its trap list. As a
      /// unit closure it compiles nothing until invoked. InterlockTreeMapper hands it to
      /// RunWithPlainTokenView, so the compile happens only if and when that call invokes it.
      /// </summary>
      public override Tuple<VendorBoolTree, FSharpList<string>> Invoke(Unit unitVar0)
      {
        // Receives the same collections and reference cells as the builder's own compile calls, so
        // anything it changes in them is visible to later compiles.
        return VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, IrInputBindings.workScope(SourceWork), Interlock.Expr);
      }
    }

    /// <summary>
    /// Maps one (source work, interlock spec) pair from effectiveWorkInterlocks to its compiled
    /// tree, with side effects on whileEntries and prevClause. Because those effects accumulate, it
    /// has to be applied once per pair and in list order, which is how ListModule.Map applies it in
    /// WorkTreeBuilder.
    /// </summary>
    [Serializable]
    internal sealed class InterlockTreeMapper : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, VendorBoolTree>
    {
      /// <summary>
      /// The fields from policy through resolveTokenMeasAtom are compile context, passed unchanged
      /// into every DeferredInterlockTree this mapper creates.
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

      /// <summary>
      /// Work ids whose interlocks take the current work's id as token work id instead of the
      /// interlock's source work id; see Invoke.
      /// </summary>
      public FSharpSet<string> staticTokenFlowWorkIds;

      public Dictionary<string, string> wFinishSnap;

      public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;

      public FSharpList<VendorUserFbIr.SymRefEntry> allEntries;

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
      /// The work whose while tree is being built; the interlock's own work arrives with each call
      /// in the tuple.
      /// </summary>
      public IrWork CurrentWork;

      /// <summary>
      /// List owned by WorkTreeBuilder.Invoke; it may already hold the while expression's own
      /// entry, and gets one (guard, traps) pair per interlock whose compile reports traps.
      /// </summary>
      public List<Tuple<VendorBoolTree, FSharpList<string>>> whileEntries;

      /// <summary>
      /// Running conjunction shared with the builder: starts as the work's while tree and is ANDed
      /// with each mapped interlock tree in turn, so it holds the guard for the next interlock.
      /// </summary>
      public FSharpRef<VendorBoolTree> prevClause;

      /// <summary>
      /// Stores each argument in the field of the same name, with w going to CurrentWork;
      /// collections and reference cells are kept by reference, so updates made later are seen by
      /// the caller.
      /// </summary>
      [DebuggerNonUserCode]
      internal InterlockTreeMapper(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, FSharpSet<string> staticTokenFlowWorkIds, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, IrWork w, List<Tuple<VendorBoolTree, FSharpList<string>>> whileEntries, FSharpRef<VendorBoolTree> prevClause)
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
        this.CurrentWork = w;
        this.whileEntries = whileEntries;
        this.prevClause = prevClause;
      }

      public override VendorBoolTree Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
      {
        IrWork interlockWork = tupledArg.Item1;
        IrInterlockSpec interlockSpec = tupledArg.Item2;
        string workId;
        // Example: with CurrentWork A in staticTokenFlowWorkIds and an interlock from work B, the
        // token work id is A; if A is not in the set, it is B.
        if (Microsoft.FSharp.Collections.SetModule.Contains<string>(CurrentWork.Id, staticTokenFlowWorkIds))
        {
          workId = CurrentWork.Id;
        }
        else
        {
          workId = interlockWork.Id;
        }

        string tokenWorkId = workId;
        // The chosen id goes in as Some together with the shared currentTokenWorkIdOpt and
        // useCmdTokenView cells, while the deferred closure carries interlockWork and
        // interlockSpec so the expression is compiled in its source work's scope.
        Tuple<VendorBoolTree, FSharpList<string>> compiled = VendorUserFbIr.RunWithPlainTokenView<Tuple<VendorBoolTree, FSharpList<string>>>(currentTokenWorkIdOpt, useCmdTokenView, FSharpOption<string>.Some(tokenWorkId), new VendorUserFbIr.DeferredInterlockTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, interlockWork, interlockSpec));
        FSharpList<string> traps = compiled.Item2;
        VendorBoolTree tree = compiled.Item1;
        // TailOrNull is non-null only for a non-empty F# list, so an entry is added only when this
        // interlock's compile reported traps.
        if (traps.TailOrNull is{ } tail)
        {
          // The entry is captured before prevClause is extended, so its guard excludes this
          // clause's own tree. Example: while tree W and interlocks I1, I2, with only I2 reporting
          // traps T, gives the single entry (W AND I1, T).
          whileEntries.Add(new Tuple<VendorBoolTree, FSharpList<string>>(prevClause.contents, traps));
        }

        // Extending the conjunction after recording keeps that ordering; swapping these two steps
        // would put each clause into its own guard.
        prevClause.contents = VendorUserFbIr.vbAnd(prevClause.contents, tree);
        return tree;
      }
    }

    /// <summary>
    /// Unit closure that builds and records every gating tree for CurrentWork in one call; it
    /// returns nothing and reports only through the dictionaries it was given.
    /// </summary>
    [Serializable]
    internal sealed class WorkTreeBuilder : FSharpFunc<Unit, Unit>
    {
      /// <summary>
      /// The fields from policy through resolveTokenMeasAtom are compile context, passed as is to
      /// CompileAliasBoolExpression and to each InterlockTreeMapper.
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

      public FSharpSet<string> staticTokenFlowWorkIds;

      public Dictionary<string, string> wFinishSnap;

      public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;

      public FSharpList<VendorUserFbIr.SymRefEntry> allEntries;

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
      /// Output dictionaries keyed by work id, down to workSkipTraps; Invoke overwrites any earlier
      /// entry for CurrentWork.Id, and fills the trap dictionaries only for non-empty lists.
      /// </summary>
      public Dictionary<string, VendorBoolTree> whenTreeByWork;

      public Dictionary<string, VendorBoolTree> whileTreeByWork;

      public Dictionary<string, VendorBoolTree> ownWhileAndIlkTreeByWork;

      public Dictionary<string, FSharpList<string>> effIlkReasonsByWork;

      public Dictionary<string, VendorBoolTree> skipTreeByWork;

      public Dictionary<string, FSharpList<string>> workWhenTraps;

      public Dictionary<string, FSharpList<Tuple<VendorBoolTree, FSharpList<string>>>> workWhileClauseTraps;

      public Dictionary<string, FSharpList<string>> workSkipTraps;

      public IrWork CurrentWork;

      /// <summary>
      /// Scope used for the when, while and skip-when compiles; interlock expressions are compiled
      /// under the scope of their own source work instead.
      /// </summary>
      public string scope;

      /// <summary>
      /// Stores each argument in the field of the same name, with w going to CurrentWork; the
      /// output dictionaries are the caller's own instances, so results land there directly.
      /// </summary>
      [DebuggerNonUserCode]
      internal WorkTreeBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, FSharpSet<string> staticTokenFlowWorkIds, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, Dictionary<string, VendorBoolTree> whenTreeByWork, Dictionary<string, VendorBoolTree> whileTreeByWork, Dictionary<string, VendorBoolTree> ownWhileAndIlkTreeByWork, Dictionary<string, FSharpList<string>> effIlkReasonsByWork, Dictionary<string, VendorBoolTree> skipTreeByWork, Dictionary<string, FSharpList<string>> workWhenTraps, Dictionary<string, FSharpList<Tuple<VendorBoolTree, FSharpList<string>>>> workWhileClauseTraps, Dictionary<string, FSharpList<string>> workSkipTraps, IrWork w, string scope)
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
        this.whenTreeByWork = whenTreeByWork;
        this.whileTreeByWork = whileTreeByWork;
        this.ownWhileAndIlkTreeByWork = ownWhileAndIlkTreeByWork;
        this.effIlkReasonsByWork = effIlkReasonsByWork;
        this.skipTreeByWork = skipTreeByWork;
        this.workWhenTraps = workWhenTraps;
        this.workWhileClauseTraps = workWhileClauseTraps;
        this.workSkipTraps = workSkipTraps;
        this.CurrentWork = w;
        this.scope = scope;
      }

      /// <summary>
      /// Runs in a fixed order: when, then while with interlocks, then skip-when. All compiles
      /// receive the same reference cells, such as nextHmiBoolIdx and scratchIdx, so a change made
      /// by one compile is visible to the next.
      /// </summary>
      public override Unit Invoke(Unit unitVar0)
      {
        Tuple<VendorBoolTree, FSharpList<string>> whenResult;
        FSharpOption<string> exprOpt = CurrentWork.WhenExpr;
        FSharpOption<string> expr;
        Tuple<VendorBoolTree, FSharpList<string>> whenCompiled;
        // An F# None option is null, so a missing when expression takes the else branch.
        if (exprOpt != null)
        {
          expr = exprOpt;
          whenCompiled = VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, expr.Value);
        }
        else
        {
          // Without a when expression the condition is constant VBTrue with an empty trap list.
          whenCompiled = new Tuple<VendorBoolTree, FSharpList<string>>(VendorBoolTree.VBTrue, FSharpList<string>.Empty);
        }

        whenResult = whenCompiled;
        FSharpList<string> whenTraps = whenResult.Item2;
        VendorBoolTree whenTree = whenResult.Item1;
        // The tree is stored for every work, even the default one; traps only when non-empty, so a
        // missing key in workWhenTraps means no traps.
        whenTreeByWork[CurrentWork.Id] = whenTree;
        if (whenTraps.TailOrNull is{ } tail)
        {
          workWhenTraps[CurrentWork.Id] = whenTraps;
        }

        exprOpt = CurrentWork.WhileExpr;
        Tuple<VendorBoolTree, FSharpList<string>> whileCompiled;
        if (exprOpt != null)
        {
          expr = exprOpt;
          whileCompiled = VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, expr.Value);
        }
        else
        {
          // A missing while expression also defaults to VBTrue with no traps, which then serves as
          // the start of the interlock conjunction.
          whileCompiled = new Tuple<VendorBoolTree, FSharpList<string>>(VendorBoolTree.VBTrue, FSharpList<string>.Empty);
        }

        Tuple<VendorBoolTree, FSharpList<string>> whileResult = whileCompiled;
        VendorBoolTree whileTree = whileResult.Item1;
        FSharpList<string> whileTraps = whileResult.Item2;
        // Collects (guard, traps) pairs for the while condition; the while expression's own traps
        // are guarded by VBTrue because no clause precedes it.
        List<Tuple<VendorBoolTree, FSharpList<string>>> whileEntries = new List<Tuple<VendorBoolTree, FSharpList<string>>>();
        if (whileTraps.TailOrNull is{ } tail2)
        {
          whileEntries.Add(new Tuple<VendorBoolTree, FSharpList<string>>(VendorBoolTree.VBTrue, whileTraps));
        }

        FSharpList<Tuple<IrWork, IrInterlockSpec>> interlocks = IrSafetyInterlock.effectiveWorkInterlocks(ir, CurrentWork);
        // Reason strings are picked from the pairs by InterlockReasonSelector through Choose,
        // dropping pairs for which it yields None; the list is stored even when it ends up empty.
        effIlkReasonsByWork[CurrentWork.Id] = ListModule.Choose<Tuple<IrWork, IrInterlockSpec>, string>(VendorUserFbIr.InterlockReasonSelector.Instance, interlocks);
        Dictionary<string, VendorBoolTree> whileTrees = whileTreeByWork;
        string workId = CurrentWork.Id;
        FSharpRef<VendorBoolTree> prevClause;
        VendorBoolTree combinedTree;
        // A non-null TailOrNull means at least one interlock.
        if (interlocks.TailOrNull != null)
        {
          // Seeding the running conjunction with the while tree makes every guard the mapper
          // records include the while condition.
          prevClause = new FSharpRef<VendorBoolTree>(whileTree);
          // Map is eager and visits interlocks in order, so whileEntries and prevClause are fully
          // updated before the fold starts. The mapped trees are folded with BoolTreeAndCombiner4
          // from VBTrue and the result is ANDed onto the while tree, e.g. W with I1, I2 gives
          // vbAnd(W, fold over [I1; I2]).
          combinedTree = VendorUserFbIr.vbAnd(whileTree, ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolTreeAndCombiner4.Instance, VendorBoolTree.VBTrue, ListModule.Map<Tuple<IrWork, IrInterlockSpec>, VendorBoolTree>(new VendorUserFbIr.InterlockTreeMapper(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, staticTokenFlowWorkIds, wFinishSnap, obsValidTreeBySnapSym, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, CurrentWork, whileEntries, prevClause), interlocks)));
        }
        else
        {
          // With no interlocks the stored tree is just the compiled while expression and no
          // interlock entries are added.
          combinedTree = whileTree;
        }

        // whileTrees is the same dictionary as whileTreeByWork, so this is the store that the next
        // line reads back.
        whileTrees[workId] = combinedTree;
        // Must stay after the store above; it copies the combined while-and-interlock tree, so
        // both dictionaries hold the same tree for this work.
        ownWhileAndIlkTreeByWork[CurrentWork.Id] = whileTreeByWork[CurrentWork.Id];
        // Only works with at least one trapped clause get an entry; ToList keeps the order of the
        // while expression's entry, then the interlock entries in list order.
        if (whileEntries.Count > 0)
        {
          workWhileClauseTraps[CurrentWork.Id] = SeqModule.ToList<Tuple<VendorBoolTree, FSharpList<string>>>(whileEntries);
        }

        exprOpt = CurrentWork.SkipWhenExpr;
        Tuple<VendorBoolTree, FSharpList<string>> skipCompiled;
        if (exprOpt != null)
        {
          expr = exprOpt;
          skipCompiled = VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, expr.Value);
        }
        else
        {
          // Without a skip-when expression the condition is constant VBFalse, the opposite default
          // to when and while.
          skipCompiled = new Tuple<VendorBoolTree, FSharpList<string>>(VendorBoolTree.VBFalse, FSharpList<string>.Empty);
        }

        Tuple<VendorBoolTree, FSharpList<string>> skipResult = skipCompiled;
        FSharpList<string> skipTraps = skipResult.Item2;
        VendorBoolTree skipTree = skipResult.Item1;
        // As with when, the tree is stored for every work and the trap list only when non-empty.
        skipTreeByWork[CurrentWork.Id] = skipTree;
        if (skipTraps.TailOrNull is{ } tail3)
        {
          workSkipTraps[CurrentWork.Id] = skipTraps;
          // F# Unit is represented as null here, so both paths return null once the stores are
          // done.
          return null;
        }

        return null;
      }
    }

    /// <summary>
    /// Stateless two-argument closure that combines two trees with vbAnd; the shared Instance lets
    /// callers reuse one object rather than allocating per use.
    /// </summary>
    [Serializable]
    internal sealed class AndCombiner5 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal AndCombiner5()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.vbAnd(a, b);
      }

      internal static readonly AndCombiner5 Instance = new AndCombiner5();
    }
  }
}
