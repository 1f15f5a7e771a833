/*
 * Closure classes that turn a call spec's WHEN, WHILE and interlock expressions into
 * VendorBoolTree values, and that filter call tuples during vendor code generation.
 * CallTreeBuilder holds one work and call spec plus the generator's shared maps, lists and
 * FSharpRef counters. Its Invoke compiles WHEN, then WHILE, then each interlock, and writes the
 * trees into three maps keyed by work id and call index. It adds a fault term whenever an
 * expression leaves names unresolved. CycleReachabilityTest and GuardedCallPredicate are
 * predicates over the same eight-part call tuple, while the small singletons test interlock
 * presence, pick reasons or combine two trees.
 */
using System;
using System.Collections.Generic;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    /// <summary>
    /// Built per call spec and invoked with unit only for its side effects. It keeps no state
    /// beyond the references it captures, so a second builder for the same work id and call index
    /// overwrites the first one's map entries.
    /// </summary>
    [Serializable]
    internal sealed class CallTreeBuilder : FSharpFunc<Unit, Unit>
    {
      /// <summary>
      /// The fields from policy through resolveTokenMeasAtom are forwarded unchanged, though in a
      /// different order, to CompileAliasBoolExpression and InterlockExprEvaluator. The fields
      /// after the three tree maps describe the single call being built.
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
      /// These FSharpRef cells are shared with every other closure built from the same refs, so any
      /// change one compilation makes to a counter or flag is visible to the next one.
      /// </summary>
      public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx;

      public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx;

      public global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx;

      public Dictionary<string, global::System.Tuple<ScalarKind, string>> productFieldsByName;

      public Dictionary<string, string> tokMeasByName;

      public HashSet<string> notApplicableOrUnmeasuredFields;

      public Dictionary<string, string> tokValSymToMeasSym;

      public Dictionary<string, string> wFinishSnap;

      public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;

      public global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries;

      public global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted;

      public Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, ScalarKind>> obsArrCache;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt;

      public global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView;

      public Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField;

      public Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField;

      public Dictionary<global::System.Tuple<string, string>, string> effMeasByWorkField;

      public global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<List<string>>> activeTrapBucketOpt;

      /// <summary>
      /// Receives one extra fault term for each WHEN or WHILE expression that leaves names
      /// unresolved. The same list is also passed into CompileAliasBoolExpression and
      /// InterlockExprEvaluator, which may add to it as well.
      /// </summary>
      public List<VendorBoolTree> b1ImmediateFaultTerms;

      public Dictionary<string, string> edgeMemMap;

      public FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;

      /// <summary>
      /// Output maps keyed by (Work.Id, CallSpec.CallIndex). Invoke writes the WHEN and WHILE
      /// entries on every successful run, but writes the interlock entry only when the call has
      /// interlocks.
      /// </summary>
      public Dictionary<global::System.Tuple<string, int>, VendorBoolTree> callWhenTreeMap;

      public Dictionary<global::System.Tuple<string, int>, VendorBoolTree> callWhileTreeMap;

      public Dictionary<global::System.Tuple<string, int>, VendorBoolTree> callIlkTreeMap;

      /// <summary>
      /// Work whose Id, together with CallSpec.CallIndex, forms the key for the three output maps.
      /// </summary>
      public IrWork Work;

      public IrCallSpec CallSpec;

      /// <summary>
      /// Symbol that Invoke wraps as VBAtom(true, actSym) and uses as the second alternative of the
      /// active tree that gates WHILE fault terms.
      /// </summary>
      public string actSym;

      /// <summary>
      /// Scope string forwarded to every expression compile and to each interlock evaluator.
      /// </summary>
      public string scope;

      /// <summary>
      /// Precondition tree for the call. It gates the WHEN fault term on its own and the WHILE
      /// fault term together with the WHEN tree, and it is also handed to each interlock evaluator.
      /// </summary>
      public VendorBoolTree callPreCand;

      /// <summary>
      /// Stores each argument by reference without copying, so the collections and refs handed in
      /// are the same objects that Invoke later mutates.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CallTreeBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, Dictionary<string, global::System.Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, ScalarKind>> obsArrCache, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField, Dictionary<global::System.Tuple<string, string>, string> effMeasByWorkField, global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, Dictionary<global::System.Tuple<string, int>, VendorBoolTree> callWhenTreeMap, Dictionary<global::System.Tuple<string, int>, VendorBoolTree> callWhileTreeMap, Dictionary<global::System.Tuple<string, int>, VendorBoolTree> callIlkTreeMap, IrWork work, IrCallSpec callSpec, string actSym, string scope, VendorBoolTree callPreCand)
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
        this.callWhenTreeMap = callWhenTreeMap;
        this.callWhileTreeMap = callWhileTreeMap;
        this.callIlkTreeMap = callIlkTreeMap;
        this.Work = work;
        this.CallSpec = callSpec;
        this.actSym = actSym;
        this.scope = scope;
        this.callPreCand = callPreCand;
      }

      /// <summary>
      /// Returns null, which is the runtime value of F# unit. All results go into the three tree
      /// maps and b1ImmediateFaultTerms. The order is fixed: WHEN comes first because its tree is
      /// needed by both the WHILE fault term and the interlock guard.
      /// </summary>
      public override Unit Invoke(Unit unitVar0)
      {
        global::System.Tuple<VendorBoolTree, FSharpList<string>> whenResult;
        // An FSharpOption that is null is None. A call with no WHEN is treated as VBTrue with an
        // empty unresolved list, so it never produces a WHEN fault term.
        FSharpOption<string> exprOpt = CallSpec.WhenExpr;
        if (exprOpt != null)
        {
          whenResult = VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, exprOpt.Value);
        }
        else
        {
          whenResult = new global::System.Tuple<VendorBoolTree, FSharpList<string>>(VendorBoolTree.VBTrue, FSharpList<string>.Empty);
        }
        // Item1 is the compiled tree and Item2 is the list of names that the compiler left
        // unresolved.
        FSharpList<string> whenUnresolved = whenResult.Item2;
        VendorBoolTree whenTree = whenResult.Item1;
        // Written before WHILE is compiled. The indexer replaces any entry already stored under
        // the same work id and call index.
        callWhenTreeMap[new global::System.Tuple<string, int>(Work.Id, CallSpec.CallIndex)] = whenTree;
        // TailOrNull is null only for the empty F# list, so this branch runs when at least one
        // name is unresolved. Each name becomes an atom through TokenAtomMaker. The atoms are
        // folded with AtomOrFolder starting from VBFalse, and the result goes through vbAnd with
        // callPreCand. For names [a; b] the fold sees VBFalse, then atom a, then atom b.
        if (whenUnresolved.TailOrNull != null)
        {
          b1ImmediateFaultTerms.Add(VendorUserFbIr.vbAnd(callPreCand, ListModule.Fold(AtomOrFolder.OrTreeDisjoinInstance, VendorBoolTree.VBFalse, ListModule.Map(TokenAtomMaker.TokenAtomMakerInstance, whenUnresolved))));
        }
        // Reuses exprOpt for the WHILE expression. The same None default of VBTrue with no
        // unresolved names applies as for WHEN.
        exprOpt = CallSpec.WhileExpr;
        global::System.Tuple<VendorBoolTree, FSharpList<string>> whileResult;
        if (exprOpt != null)
        {
          whileResult = VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, exprOpt.Value);
        }
        else
        {
          whileResult = new global::System.Tuple<VendorBoolTree, FSharpList<string>>(VendorBoolTree.VBTrue, FSharpList<string>.Empty);
        }
        FSharpList<string> whileUnresolved = whileResult.Item2;
        VendorBoolTree whileTree = whileResult.Item1;
        // Unlike the WHEN case, this fault term is gated by an active tree: callPreCand and
        // whenTree through vbAnd, joined by OrTrees with the actSym atom. The names go through
        // SymbolAtomMaker and GuardOrFolder rather than TokenAtomMaker and AtomOrFolder.
        if (whileUnresolved.TailOrNull != null)
        {
          VendorBoolTree activeTree = VendorUserFbIr.OrTrees(VendorUserFbIr.vbAnd(callPreCand, whenTree), VendorBoolTree.NewVBAtom(true, actSym));
          b1ImmediateFaultTerms.Add(VendorUserFbIr.vbAnd(activeTree, ListModule.Fold(GuardOrFolder.OrTreeDisjunctionInstance, VendorBoolTree.VBFalse, ListModule.Map(SymbolAtomMaker.SymbolAtomMakerInstance, whileUnresolved))));
        }
        // With no interlocks, the WHILE map receives the raw WHILE tree and callIlkTreeMap gets no
        // key for this call.
        if (CallSpec.Interlocks.TailOrNull == null)
        {
          callWhileTreeMap[new global::System.Tuple<string, int>(Work.Id, CallSpec.CallIndex)] = whileTree;
          return null;
        }
        // guardRef starts as whenTree and whileTree through vbAnd. It is handed by reference to
        // every InterlockExprEvaluator, so an update made by one evaluator is visible to the
        // evaluators mapped after it.
        global::Microsoft.FSharp.Core.FSharpRef<VendorBoolTree> guardRef = new global::Microsoft.FSharp.Core.FSharpRef<VendorBoolTree>(VendorUserFbIr.vbAnd(whenTree, whileTree));
        // ListModule.Map runs the evaluator over CallSpec.Interlocks in list order, so shared
        // counters and the fault list change one interlock at a time in that order.
        FSharpList<VendorBoolTree> interlockTrees = ListModule.Map(new InterlockExprEvaluator(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, actSym, scope, callPreCand, guardRef), CallSpec.Interlocks);
        // Folded with AndFolder starting from VBTrue. The list is non-empty here, so every
        // interlock tree is fed into the fold after that seed.
        VendorBoolTree ilkTree = ListModule.Fold(AndFolder.AndTreeAccumulatorInstance, VendorBoolTree.VBTrue, interlockTrees);
        callIlkTreeMap[new global::System.Tuple<string, int>(Work.Id, CallSpec.CallIndex)] = ilkTree;
        // For an interlocked call, the stored WHILE tree is the WHILE tree and the interlock tree
        // through vbAnd. The raw WHILE tree is not stored separately in this case.
        callWhileTreeMap[new global::System.Tuple<string, int>(Work.Id, CallSpec.CallIndex)] = VendorUserFbIr.vbAnd(whileTree, ilkTree);
        return null;
      }
    }

    /// <summary>
    /// Predicate that reads only the calling work's Id from the tuple and asks HasFaultPath about
    /// it, ignoring the other seven parts. memo and visiting are passed on every call, so whatever
    /// HasFaultPath records in them carries over to the next tuple tested with the same instance.
    /// </summary>
    [Serializable]
    internal sealed class CycleReachabilityTest : FSharpFunc<global::System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, global::System.Tuple<string, string, string>>, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public ControlProjectIr ir;

      public global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> workById;

      /// <summary>
      /// Lists of call tuples grouped by a string key, forwarded unchanged to HasFaultPath.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, global::System.Tuple<string, string, string>>>> callsByTargetAll;

      /// <summary>
      /// Memo and visiting set are handed straight to HasFaultPath. This class never reads or
      /// clears them itself.
      /// </summary>
      public Dictionary<string, bool> memo;

      public HashSet<string> visiting;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal CycleReachabilityTest(ControlProjectIr ir, global::Microsoft.FSharp.Collections.FSharpMap<string, IrWork> workById, global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, global::System.Tuple<string, string, string>>>> callsByTargetAll, Dictionary<string, bool> memo, HashSet<string> visiting)
      {
        this.ir = ir;
        this.workById = workById;
        this.callsByTargetAll = callsByTargetAll;
        this.memo = memo;
        this.visiting = visiting;
      }

      public override bool Invoke(global::System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
      {
        IrWork work = tupledArg.Item1;
        return VendorUserFbIr.HasFaultPath(ir, workById, callsByTargetAll, memo, visiting, work.Id);
      }
    }

    /// <summary>
    /// Returns true only when the call-site policy resolves to ActionPolicy.ActionLatch and one of
    /// two conditions holds. Either a WHILE expression exists and references no bound token, or the
    /// project is ds2/v2 and the calling work is flagged in callerChainHasGuardByWork. If neither
    /// condition holds, ResolveCallSitePolicy is never called.
    /// </summary>
    [Serializable]
    internal sealed class GuardedCallPredicate : FSharpFunc<global::System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, global::System.Tuple<string, string, string>>, bool>
    {
      public ControlProjectIr ir;

      /// <summary>
      /// Read with the indexer, so under ds2/v2 every calling work id must be present, otherwise
      /// the lookup throws KeyNotFoundException.
      /// </summary>
      public Dictionary<string, bool> callerChainHasGuardByWork;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal GuardedCallPredicate(ControlProjectIr ir, Dictionary<string, bool> callerChainHasGuardByWork)
      {
        this.ir = ir;
        this.callerChainHasGuardByWork = callerChainHasGuardByWork;
      }

      public override bool Invoke(global::System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
      {
        IrWork work = tupledArg.Item1;
        IrCallSpec callSpec = tupledArg.Item2;
        IrWork targetWork = tupledArg.Item3;
        // A call with no WHILE counts as bound, so that case alone never makes the call qualify.
        bool whileIsUnbound;
        if (callSpec.WhileExpr != null)
        {
          whileIsUnbound = !ClosedInitialGuard.exprReferencesBoundToken(ir, callSpec.WhileExpr.Value);
        }
        else
        {
          whileIsUnbound = false;
        }
        bool callerGuarded;
        // The static string.Equals is ordinal and case-sensitive, so only the exact text ds2/v2
        // enables the caller-chain check. Any other version leaves callerGuarded false without
        // touching the dictionary.
        if (string.Equals(ir.LanguageVersion, "ds2/v2"))
        {
          callerGuarded = callerChainHasGuardByWork[work.Id];
        }
        else
        {
          callerGuarded = false;
        }
        // Example: no WHILE under ds2/v1 gives false and false, so the method returns false. A
        // WHILE with no bound tokens and a latch policy returns true.
        if (whileIsUnbound || callerGuarded)
        {
          // A type pattern, so any other policy, or a null result, yields false.
          if (TypedPlcIr.ResolveCallSitePolicy(ir, work, callSpec, targetWork) is ActionPolicy.ActionLatch)
          {
            return true;
          }
          return false;
        }
        return false;
      }
    }

    /// <summary>
    /// Wraps the interlock's Expr in Some and reuses HasWhileCondition, so interlock expressions
    /// are judged by the same test as WHILE expressions. The work in the tuple is ignored, and the
    /// stateless Instance is shared.
    /// </summary>
    [Serializable]
    internal sealed class InterlockExprPresence : FSharpFunc<global::System.Tuple<IrWork, IrInterlockSpec>, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal InterlockExprPresence()
      {
      }

      public override bool Invoke(global::System.Tuple<IrWork, IrInterlockSpec> tupledArg)
      {
        IrInterlockSpec interlock = tupledArg.Item2;
        return VendorUserFbIr.HasWhileCondition(FSharpOption<string>.Some(interlock.Expr));
      }

      internal static readonly InterlockExprPresence Instance = new InterlockExprPresence();
    }

    /// <summary>
    /// Maps an interlock to its reason, turning None, empty and whitespace-only text into None. For
    /// example, a reason of three spaces gives None, while text with any non-space character gives
    /// Some of the same string, untrimmed.
    /// </summary>
    [Serializable]
    internal sealed class InterlockReasonSelector : FSharpFunc<global::System.Tuple<IrWork, IrInterlockSpec>, FSharpOption<string>>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal InterlockReasonSelector()
      {
      }

      public override FSharpOption<string> Invoke(global::System.Tuple<IrWork, IrInterlockSpec> tupledArg)
      {
        FSharpOption<string> reasonOpt = tupledArg.Item2.ReasonOpt;
        if (reasonOpt == null)
        {
          return null;
        }
        string value = reasonOpt.Value;
        if (string.IsNullOrWhiteSpace(value))
        {
          return null;
        }
        return FSharpOption<string>.Some(value);
      }

      internal static readonly InterlockReasonSelector Instance = new InterlockReasonSelector();
    }

    /// <summary>
    /// Two-argument closure that passes its operands to vbAnd in the order given. Deriving from
    /// OptimizedClosures.FSharpFunc lets F# callers apply both arguments at once instead of going
    /// through a partial application.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeAndCombiner4 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal BoolTreeAndCombiner4()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.vbAnd(a, b);
      }

      internal static readonly BoolTreeAndCombiner4 Instance = new BoolTreeAndCombiner4();
    }

    [Serializable]
    internal sealed partial class DeferredInterlockTree : FSharpFunc<Unit, global::System.Tuple<VendorBoolTree, FSharpList<string>>>
    {
      /// <summary>
      /// Captures the same shared generator state as the leading fields of CallTreeBuilder, by
      /// reference rather than as copies. The class is a closure from unit to a pair of a
      /// VendorBoolTree and a string list.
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

      public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx;

      public global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx;

      public global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx;

      public Dictionary<string, global::System.Tuple<ScalarKind, string>> productFieldsByName;

      public Dictionary<string, string> tokMeasByName;

      public HashSet<string> notApplicableOrUnmeasuredFields;

      public Dictionary<string, string> tokValSymToMeasSym;

      public Dictionary<string, string> wFinishSnap;

      public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;

      public global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries;

      public global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted;

      public Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, ScalarKind>> obsArrCache;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt;

      public global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView;

      public Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField;

      public Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField;

      public Dictionary<global::System.Tuple<string, string>, string> effMeasByWorkField;

      public global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount;

      public global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<List<string>>> activeTrapBucketOpt;

      public List<VendorBoolTree> b1ImmediateFaultTerms;

      public Dictionary<string, string> edgeMemMap;

      public FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;

      /// <summary>
      /// The single work and interlock this closure is bound to. Every other field is shared with
      /// sibling closures.
      /// </summary>
      public IrWork SourceWork;

      public IrInterlockSpec Interlock;

      /// <summary>
      /// Assigns each argument directly, in the same order as CallTreeBuilder's constructor but
      /// without the three tree maps and the call fields, followed by the source work and
      /// interlock.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DeferredInterlockTree(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, global::Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, global::Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, Dictionary<string, global::System.Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, global::Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, global::Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, Dictionary<global::System.Tuple<bool, string>, global::System.Tuple<string, ScalarKind>> obsArrCache, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, global::Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, Dictionary<global::System.Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<global::System.Tuple<string, string>, string> effTokByWorkField, Dictionary<global::System.Tuple<string, string>, string> effMeasByWorkField, global::Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, global::Microsoft.FSharp.Core.FSharpRef<global::Microsoft.FSharp.Core.FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, IrWork sourceWork, IrInterlockSpec interlock)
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
        this.SourceWork = sourceWork;
        this.Interlock = interlock;
      }
    }
  }

}
