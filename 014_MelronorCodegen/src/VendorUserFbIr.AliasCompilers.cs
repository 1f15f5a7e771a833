/*
 * Defers the lowering of one guard-expression reference until it is needed. Two FSharpFunc<Unit,
 * ...> classes capture the whole code-generation context plus the reference `pr`. When invoked,
 * each wraps `pr` in Expr.NewRef and lowers it: AliasBoolCompiler produces a VendorBoolTree, and
 * AliasValueCompiler produces a string. The captured collections and FSharpRef cells point at the
 * caller's objects, so any names, globals, statements or counter changes made by the lowering
 * calls are shared with every other holder, and the order of invocations can change the emitted
 * results. Two stateless singletons supply an AND combiner for trees and a name-to-atom mapping.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    /// <summary>
    /// A deferred boolean lowering of `pr`. Invoke chooses between a single-tree builder and a pair
    /// builder, based on what the expression references.
    /// </summary>
    [Serializable]
    internal sealed class AliasBoolCompiler : FSharpFunc<Unit, VendorBoolTree>
    {
      /// <summary>
      /// These fields hold references to the caller's objects, not copies, and are passed straight
      /// to the lowering calls in Invoke. Any change those calls make to them is visible outside
      /// this instance.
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
      /// Lookup tables consulted during lowering. Most of them go to all three calls in Invoke, but
      /// CollectBoolTrees does not receive several of them.
      /// </summary>
      public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
      public Dictionary<string, string> tokMeasByName;
      public HashSet<string> notApplicableOrUnmeasuredFields;
      public Dictionary<string, string> tokValSymToMeasSym;
      public Dictionary<string, string> wFinishSnap;
      /// <summary>
      /// Passed to CollectBoolTrees and BuildBoolTreePair, but not to BuildBoolTree.
      /// </summary>
      public Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym;
      public FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
      public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
      public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
      public Dictionary<Tuple<string, string>, string> effTokByWorkField;
      /// <summary>
      /// Reaches only BuildBoolTreePair, so it has no effect when Invoke takes the single-tree
      /// path.
      /// </summary>
      public Dictionary<Tuple<string, string>, string> effMeasByWorkField;
      /// <summary>
      /// A shared list handed to both tree builders. It is not given to CollectBoolTrees.
      /// </summary>
      public List<VendorBoolTree> b1ImmediateFaultTerms;
      public Dictionary<string, string> edgeMemMap;
      /// <summary>
      /// Like effMeasByWorkField, this is used only on the pair path.
      /// </summary>
      public FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom;
      /// <summary>
      /// Mutable ref cells shared with other lowering work. An index advanced or a flag set during
      /// one Invoke is still in effect for the next call that uses the same cells.
      /// </summary>
      public FSharpRef<int> nextHmiBoolIdx;
      public FSharpRef<int> nextHmiWordIdx;
      public FSharpRef<int> scratchIdx;
      public FSharpRef<bool> snap16Emitted;
      public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
      public FSharpRef<bool> useCmdTokenView;
      /// <summary>
      /// The trap counter and the active trap bucket go only to the two builders, not to
      /// CollectBoolTrees.
      /// </summary>
      public FSharpRef<int> totalMathTrapCount;
      public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
      public string scope;
      /// <summary>
      /// The reference this instance compiles. Invoke wraps it again on every call rather than
      /// caching a result.
      /// </summary>
      public global::Melronor.Core.GuardExpressions.Reference pr;

      /// <summary>
      /// Stores every argument unchanged and performs no checks. Nothing is lowered until Invoke
      /// runs.
      /// </summary>
      internal AliasBoolCompiler(
        VendorSymbolPolicy policy,
        bool enforceVendorNumericProfile,
        ControlProjectIr ir,
        bool isXgiReadable,
        IoBindingPlanV2 ioPlan,
        HashSet<string> usedNames,
        List<VendorGlobalSym> globals,
        HashSet<string> externalsUsed,
        List<VendorNetStmt> mainStmts,
        Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName,
        Dictionary<string, string> tokMeasByName,
        HashSet<string> notApplicableOrUnmeasuredFields,
        Dictionary<string, string> tokValSymToMeasSym,
        Dictionary<string, string> wFinishSnap,
        Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym,
        FSharpList<VendorUserFbIr.SymRefEntry> allEntries,
        Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache,
        Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField,
        Dictionary<Tuple<string, string>, string> effTokByWorkField,
        Dictionary<Tuple<string, string>, string> effMeasByWorkField,
        List<VendorBoolTree> b1ImmediateFaultTerms,
        Dictionary<string, string> edgeMemMap,
        FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom,
        FSharpRef<int> nextHmiBoolIdx,
        FSharpRef<int> nextHmiWordIdx,
        FSharpRef<int> scratchIdx,
        FSharpRef<bool> snap16Emitted,
        FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt,
        FSharpRef<bool> useCmdTokenView,
        FSharpRef<int> totalMathTrapCount,
        FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt,
        string scope,
        global::Melronor.Core.GuardExpressions.Reference pr)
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
        this.productFieldsByName = productFieldsByName;
        this.tokMeasByName = tokMeasByName;
        this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
        this.tokValSymToMeasSym = tokValSymToMeasSym;
        this.wFinishSnap = wFinishSnap;
        this.obsValidTreeBySnapSym = obsValidTreeBySnapSym;
        this.allEntries = allEntries;
        this.obsArrCache = obsArrCache;
        this.cmdEffTokByWorkField = cmdEffTokByWorkField;
        this.effTokByWorkField = effTokByWorkField;
        this.effMeasByWorkField = effMeasByWorkField;
        this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
        this.edgeMemMap = edgeMemMap;
        this.resolveTokenMeasAtom = resolveTokenMeasAtom;
        this.nextHmiBoolIdx = nextHmiBoolIdx;
        this.nextHmiWordIdx = nextHmiWordIdx;
        this.scratchIdx = scratchIdx;
        this.snap16Emitted = snap16Emitted;
        this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
        this.useCmdTokenView = useCmdTokenView;
        this.totalMathTrapCount = totalMathTrapCount;
        this.activeTrapBucketOpt = activeTrapBucketOpt;
        this.scope = scope;
        this.pr = pr;
      }

      /// <summary>
      /// Returns one VendorBoolTree for `pr`. The two conditions decide whether the simpler
      /// BuildBoolTree is enough or whether BuildBoolTreePair must be used.
      /// </summary>
      public override VendorBoolTree Invoke(Unit unitVar0)
      {
        // A new Ref expression is built on every call, so invoking this function twice lowers `pr`
        // twice and may advance the shared counters twice.
        var expr = global::Melronor.Core.GuardExpressions.Expr.NewRef(pr);
        // True when the expression contains no reference to any name in
        // notApplicableOrUnmeasuredFields. An empty set always gives true here.
        var noNotApplicableRefs = VendorUserFbIr.CollectNotApplicableTokenRefs(notApplicableOrUnmeasuredFields, expr).IsEmpty;
        // Because of `&&`, CollectBoolTrees runs only when the first test passes. For example, if
        // `pr` refers to a field listed in notApplicableOrUnmeasuredFields, the collection step is
        // skipped and control goes straight to the pair builder. The single-tree path is taken
        // only when both results are empty.
        if (noNotApplicableRefs
            && VendorUserFbIr.CollectBoolTrees(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, expr).IsEmpty)
        {
          // Single-tree path. This call does not receive obsValidTreeBySnapSym, effMeasByWorkField
          // or resolveTokenMeasAtom, so it cannot use observation-valid trees or measurement
          // rvelteria.
          return VendorUserFbIr.BuildBoolTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, expr);
        }
        // The pair path receives the full context, including the three values the single-tree path
        // omits. Only Item1 of the returned tuple is kept; Item2 is discarded.
        return VendorUserFbIr.BuildBoolTreePair(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, expr).Item1;
      }
    }

    /// <summary>
    /// A two-argument function that combines two trees with vbAnd, in the shape a fold over
    /// VendorBoolTree values expects.
    /// </summary>
    [Serializable]
    internal sealed class AliasFoldHelpers : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      internal AliasFoldHelpers()
      {
      }

      /// <summary>
      /// Delegates entirely to vbAnd and keeps no state, so the result depends only on `a` and `b`.
      /// </summary>
      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.vbAnd(a, b);
      }

      /// <summary>
      /// A single shared instance is enough because the class has no fields.
      /// </summary>
      internal static readonly AliasFoldHelpers Instance = new AliasFoldHelpers();
    }

    /// <summary>
    /// Maps a symbol name to a tree atom built with `false` as its first argument. It keeps no
    /// state.
    /// </summary>
    [Serializable]
    internal sealed class AliasMapHelpers : FSharpFunc<string, VendorBoolTree>
    {
      internal AliasMapHelpers()
      {
      }

      /// <summary>
      /// The string is passed through unchanged as the atom's name.
      /// </summary>
      public override VendorBoolTree Invoke(string s)
      {
        return VendorBoolTree.NewVBAtom(false, s);
      }

      /// <summary>
      /// Shared stateless instance, reused in place of allocating a new one per use.
      /// </summary>
      internal static readonly AliasMapHelpers Instance = new AliasMapHelpers();
    }

    /// <summary>
    /// A deferred value lowering of `pr` that yields the string result of LowerExpression. It
    /// captures the same context as AliasBoolCompiler except obsValidTreeBySnapSym,
    /// effMeasByWorkField and resolveTokenMeasAtom.
    /// </summary>
    [Serializable]
    internal sealed class AliasValueCompiler : FSharpFunc<Unit, string>
    {
      /// <summary>
      /// As in AliasBoolCompiler, these fields refer to the caller's objects, and changes made
      /// during lowering are shared with the caller.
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
      public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
      public Dictionary<string, string> tokMeasByName;
      public HashSet<string> notApplicableOrUnmeasuredFields;
      public Dictionary<string, string> tokValSymToMeasSym;
      public Dictionary<string, string> wFinishSnap;
      public FSharpList<VendorUserFbIr.SymRefEntry> allEntries;
      public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
      public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
      public Dictionary<Tuple<string, string>, string> effTokByWorkField;
      public List<VendorBoolTree> b1ImmediateFaultTerms;
      public Dictionary<string, string> edgeMemMap;
      /// <summary>
      /// Shared counter and flag cells. LowerExpression receives all of them, so a value lowering
      /// can move the same indices that boolean lowerings use.
      /// </summary>
      public FSharpRef<int> nextHmiBoolIdx;
      public FSharpRef<int> nextHmiWordIdx;
      public FSharpRef<int> scratchIdx;
      public FSharpRef<bool> snap16Emitted;
      public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
      public FSharpRef<bool> useCmdTokenView;
      public FSharpRef<int> totalMathTrapCount;
      public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
      public string scope;
      /// <summary>
      /// The reference this instance lowers. It is wrapped again each time Invoke runs.
      /// </summary>
      public global::Melronor.Core.GuardExpressions.Reference pr;

      /// <summary>
      /// Stores every argument unchanged for Invoke and does no work of its own.
      /// </summary>
      internal AliasValueCompiler(
        VendorSymbolPolicy policy,
        bool enforceVendorNumericProfile,
        ControlProjectIr ir,
        bool isXgiReadable,
        IoBindingPlanV2 ioPlan,
        HashSet<string> usedNames,
        List<VendorGlobalSym> globals,
        HashSet<string> externalsUsed,
        List<VendorNetStmt> mainStmts,
        Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName,
        Dictionary<string, string> tokMeasByName,
        HashSet<string> notApplicableOrUnmeasuredFields,
        Dictionary<string, string> tokValSymToMeasSym,
        Dictionary<string, string> wFinishSnap,
        FSharpList<VendorUserFbIr.SymRefEntry> allEntries,
        Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache,
        Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField,
        Dictionary<Tuple<string, string>, string> effTokByWorkField,
        List<VendorBoolTree> b1ImmediateFaultTerms,
        Dictionary<string, string> edgeMemMap,
        FSharpRef<int> nextHmiBoolIdx,
        FSharpRef<int> nextHmiWordIdx,
        FSharpRef<int> scratchIdx,
        FSharpRef<bool> snap16Emitted,
        FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt,
        FSharpRef<bool> useCmdTokenView,
        FSharpRef<int> totalMathTrapCount,
        FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt,
        string scope,
        global::Melronor.Core.GuardExpressions.Reference pr)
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
        this.pr = pr;
      }

      /// <summary>
      /// Each call lowers `pr` afresh, so repeated calls can repeat any side effects on the shared
      /// state.
      /// </summary>
      public override string Invoke(Unit unitVar0)
      {
        var expr = global::Melronor.Core.GuardExpressions.Expr.NewRef(pr);
        // LowerExpression returns a tuple, and only Item1, the string, is returned. Item2 is
        // dropped.
        return VendorUserFbIr.LowerExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, expr).Item1;
      }
    }
  }
}
