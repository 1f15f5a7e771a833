/*
 * Reusable F# function objects that combine and build VendorBoolTree values while boolean
 * conditions are compiled. The parameterless closures either join two trees with OrTrees or vbAnd,
 * or wrap a string as a VBAtom with a true flag, and each is exposed through one static instance.
 * ExprTreeThunk and InterlockExprEvaluator carry the full compile context and forward it to
 * CompileAliasBoolExpression, so they share every collection and FSharpRef cell with whoever built
 * them. CallSiteAtomLookup uses CallSiteMatcher to find a call-site record and turn it into an
 * atom. InterlockExprEvaluator keeps a running conjunction in prevTree, so its results depend on
 * the order of its calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Linq;
using Microsoft.FSharp.Linq.RuntimeHelpers;
using Melronor.Codegen;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    /// <summary>
    /// Joins two trees with OrTrees. Deriving from the two-argument OptimizedClosures base lets F#
    /// folds pass both arguments in one call instead of going through a curried chain.
    /// </summary>
    [Serializable]
    internal sealed class OrTreeJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal OrTreeJoin()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.OrTrees(a, b);
      }

      /// <summary>
      /// The class has no instance fields, so this one shared instance can serve every caller.
      /// </summary>
      internal static readonly OrTreeJoin OrTreeJoinInstance = new OrTreeJoin();
    }

    /// <summary>
    /// Behaves the same as OrTreeJoin: it joins its two arguments with OrTrees and has its own
    /// singleton.
    /// </summary>
    [Serializable]
    internal sealed class OrTreeMerge : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal OrTreeMerge()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.OrTrees(a, b);
      }

      internal static readonly OrTreeMerge OrTreeMergeInstance = new OrTreeMerge();
    }

    /// <summary>
    /// Delays one alias boolean compile until the thunk is invoked with unit, capturing everything
    /// CompileAliasBoolExpression needs.
    /// </summary>
    [Serializable]
    internal sealed class ExprTreeThunk : FSharpFunc<Unit, Tuple<VendorBoolTree, FSharpList<string>>>
    {
      /// <summary>
      /// The captured context is forwarded to the compiler unchanged. The collections are
      /// references, so anything the compiler adds to them is seen by the code that built the
      /// thunk.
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
      /// The FSharpRef fields are shared mutable cells. Any update made through them during the
      /// compile stays visible to every other closure holding the same cell.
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
      /// Read only at invoke time, to derive the scope through IrInputBindings.workScope.
      /// </summary>
      public IrWork Work;

      /// <summary>
      /// The expression text handed to the compiler as its final argument.
      /// </summary>
      public string txt;

      [DebuggerNonUserCode]
      internal ExprTreeThunk(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, IrWork work, string txt)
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
        this.Work = work;
        this.txt = txt;
      }

      /// <summary>
      /// The unit argument is ignored. Argument order differs from field order: the FSharpRef cells
      /// follow resolveTokenMeasAtom, and scope comes just before txt. The compiler's pair of tree
      /// and string list is returned unchanged.
      /// </summary>
      public override Tuple<VendorBoolTree, FSharpList<string>> Invoke(Unit unitVar0)
      {
        return VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, IrInputBindings.workScope(Work), txt);
      }
    }

    /// <summary>
    /// Joins two trees with vbAnd and is exposed through a shared, field-free singleton.
    /// </summary>
    [Serializable]
    internal sealed class AndTreeJoin2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal AndTreeJoin2()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.vbAnd(a, b);
      }

      internal static readonly AndTreeJoin2 AndTreeJoinInstance = new AndTreeJoin2();
    }

    /// <summary>
    /// Predicate over scoped variables that selects the variable named by one HMI writable
    /// parameter binding, but only if that variable is declared with an address.
    /// </summary>
    [Serializable]
    internal sealed class WritableParamMatcher : FSharpFunc<IrScopedVariable, bool>
    {
      public HmiWritableParamBinding Binding;

      [DebuggerNonUserCode]
      internal WritableParamMatcher(HmiWritableParamBinding binding)
      {
        this.Binding = binding;
      }

      public override bool Invoke(IrScopedVariable v)
      {
        // The static string.Equals compares ordinally and treats two null names as equal, so it
        // cannot throw here.
        if (string.Equals(v.QualifiedName, Binding.QualifiedName))
        {
          // A null AddressOpt is the F# None case, so a name match without an address still yields
          // false.
          return null != v.Declaration.AddressOpt;
        }
        return false;
      }
    }

    /// <summary>
    /// Joins two trees with vbAnd, exactly as AndTreeJoin2 does.
    /// </summary>
    [Serializable]
    internal sealed class AndTreeMerge2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal AndTreeMerge2()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.vbAnd(a, b);
      }

      internal static readonly AndTreeMerge2 AndTreeMergeInstance = new AndTreeMerge2();
    }

    /// <summary>
    /// Joins two trees with vbAnd, exactly as AndTreeJoin2 does.
    /// </summary>
    [Serializable]
    internal sealed class AndTreeCombiner2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal AndTreeCombiner2()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.vbAnd(a, b);
      }

      internal static readonly AndTreeCombiner2 AndTreeCombinerInstance = new AndTreeCombiner2();
    }

    /// <summary>
    /// Predicate over eight-element call-site records. It keeps a record only if its caller work
    /// has the captured work's Id and its call spec has the index pIdx.
    /// </summary>
    [Serializable]
    internal sealed class CallSiteMatcher : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, bool>
    {
      public IrWork Work;

      public int pIdx;

      [DebuggerNonUserCode]
      internal CallSiteMatcher(IrWork work, int pIdx)
      {
        this.Work = work;
        this.pIdx = pIdx;
      }

      public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
      {
        // Only the first two tuple elements are inspected; the rest of the record is ignored for
        // matching.
        IrWork callerWork = tupledArg.Item1;
        IrCallSpec callSpec = tupledArg.Item2;
        // Ids are compared first, so a record from another work is rejected without looking at its
        // call index.
        if (string.Equals(callerWork.Id, Work.Id))
        {
          return callSpec.CallIndex == pIdx;
        }
        return false;
      }
    }

    /// <summary>
    /// Maps a call index to an atom for the matching call site of the captured work, or to None
    /// when no record matches.
    /// </summary>
    [Serializable]
    internal sealed class CallSiteAtomLookup : FSharpFunc<int, FSharpOption<VendorBoolTree>>
    {
      public FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> callSiteRecords;

      public IrWork Work;

      [DebuggerNonUserCode]
      internal CallSiteAtomLookup(FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> callSiteRecords, IrWork work)
      {
        this.callSiteRecords = callSiteRecords;
        this.Work = work;
      }

      public override FSharpOption<VendorBoolTree> Invoke(int pIdx)
      {
        // TryFind walks the list in order and stops at the first match, so if records share a work
        // Id and call index, the later ones are never used.
        FSharpOption<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> match = ListModule.TryFind<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>(new CallSiteMatcher(Work, pIdx), callSiteRecords);
        if (match is null)
        {
          // A null option is F# None; the caller receives None, not an exception.
          return null;
        }
        Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> record = match.Value;
        // Rest holds the eighth tuple element, so the atom uses that inner tuple's first string.
        // For example, a record ending in ("a","b","c") yields VBAtom(true, "a").
        return FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(true, record.Rest.Item1));
      }
    }

    /// <summary>
    /// Joins two trees with vbAnd through a shared, field-free singleton.
    /// </summary>
    [Serializable]
    internal sealed class AndTreeConjoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal AndTreeConjoin()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.vbAnd(a, b);
      }

      internal static readonly AndTreeConjoin AndTreeConjoinInstance = new AndTreeConjoin();
    }

    /// <summary>
    /// Joins two trees with OrTrees. Its singleton is named OrTreeDisjoinInstance, not after the
    /// class.
    /// </summary>
    [Serializable]
    internal sealed class AtomOrFolder : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal AtomOrFolder()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.OrTrees(a, b);
      }

      internal static readonly AtomOrFolder OrTreeDisjoinInstance = new AtomOrFolder();
    }

    /// <summary>
    /// Wraps a string as VBAtom with a true flag. With no state, a single instance is enough.
    /// </summary>
    [Serializable]
    internal sealed class TokenAtomMaker : FSharpFunc<string, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal TokenAtomMaker()
      {
      }

      public override VendorBoolTree Invoke(string s)
      {
        return VendorBoolTree.NewVBAtom(true, s);
      }

      internal static readonly TokenAtomMaker TokenAtomMakerInstance = new TokenAtomMaker();
    }

    /// <summary>
    /// Joins two trees with OrTrees. Its singleton is named OrTreeDisjunctionInstance.
    /// </summary>
    [Serializable]
    internal sealed class GuardOrFolder : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal GuardOrFolder()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.OrTrees(a, b);
      }

      internal static readonly GuardOrFolder OrTreeDisjunctionInstance = new GuardOrFolder();
    }

    /// <summary>
    /// Wraps a string as VBAtom with a true flag, as TokenAtomMaker does.
    /// </summary>
    [Serializable]
    internal sealed class SymbolAtomMaker : FSharpFunc<string, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal SymbolAtomMaker()
      {
      }

      public override VendorBoolTree Invoke(string s)
      {
        return VendorBoolTree.NewVBAtom(true, s);
      }

      internal static readonly SymbolAtomMaker SymbolAtomMakerInstance = new SymbolAtomMaker();
    }

    /// <summary>
    /// Joins two trees with OrTrees. InterlockExprEvaluator uses it to OR together the atoms for
    /// missing symbols.
    /// </summary>
    [Serializable]
    internal sealed class OrTreeAccumulator : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal OrTreeAccumulator()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.OrTrees(a, b);
      }

      internal static readonly OrTreeAccumulator OrTreeAccumulatorInstance = new OrTreeAccumulator();
    }

    /// <summary>
    /// Wraps a string as VBAtom with a true flag. InterlockExprEvaluator uses it to turn each
    /// missing symbol name into an atom.
    /// </summary>
    [Serializable]
    internal sealed class BlockAtomMapper : FSharpFunc<string, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal BlockAtomMapper()
      {
      }

      public override VendorBoolTree Invoke(string s)
      {
        return VendorBoolTree.NewVBAtom(true, s);
      }

      internal static readonly BlockAtomMapper BlockAtomMapperInstance = new BlockAtomMapper();
    }

    /// <summary>
    /// Compiles one interlock expression per call in the captured scope and returns its tree. As a
    /// side effect it ANDs that tree into prevTree and, when the compile reports missing symbols,
    /// appends a fault term to b1ImmediateFaultTerms.
    /// </summary>
    [Serializable]
    internal sealed class InterlockExprEvaluator : FSharpFunc<IrInterlockSpec, VendorBoolTree>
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
      /// The actSym, scope and callPreCand fields stay fixed for this evaluator. prevTree is a
      /// shared cell that grows with every Invoke.
      /// </summary>
      public string actSym;

      public string scope;

      public VendorBoolTree callPreCand;

      public FSharpRef<VendorBoolTree> prevTree;

      [DebuggerNonUserCode]
      internal InterlockExprEvaluator(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, VendorBoolTree> obsValidTreeBySnapSym, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, Dictionary<Tuple<string, string>, string> effMeasByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpFunc<string, VendorBoolTree> resolveTokenMeasAtom, string actSym, string scope, VendorBoolTree callPreCand, FSharpRef<VendorBoolTree> prevTree)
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
        this.actSym = actSym;
        this.scope = scope;
        this.callPreCand = callPreCand;
        this.prevTree = prevTree;
      }

      public override VendorBoolTree Invoke(IrInterlockSpec cilk)
      {
        // The compile yields a tree in Item1 and, in Item2, a list of symbol names treated below
        // as missing.
        Tuple<VendorBoolTree, FSharpList<string>> result = VendorUserFbIr.CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, cilk.Expr);
        FSharpList<string> missingSymbols = result.Item2;
        VendorBoolTree tree = result.Item1;
        // An empty list adds no fault term; the tree still joins prevTree.
        if (!missingSymbols.IsEmpty)
        {
          // The guard reads prevTree before this interlock's tree is added, so it covers only the
          // interlocks processed earlier. It is ANDed with callPreCand OR the actSym atom.
          VendorBoolTree guard = VendorUserFbIr.vbAnd(prevTree.contents, VendorUserFbIr.OrTrees(callPreCand, VendorBoolTree.NewVBAtom(true, actSym)));
          // The fold seeds with VBFalse, so missing ["a","b"] gives OrTrees(OrTrees(VBFalse, a),
          // b). The fault term is guard AND that OR chain.
          b1ImmediateFaultTerms.Add(VendorUserFbIr.vbAnd(guard, ListModule.Fold<VendorBoolTree, VendorBoolTree>(OrTreeAccumulator.OrTreeAccumulatorInstance, VendorBoolTree.VBFalse, ListModule.Map<string, VendorBoolTree>(BlockAtomMapper.BlockAtomMapperInstance, missingSymbols))));
        }
        // The update runs even when symbols were missing. For example, starting from P, interlocks
        // with trees T1 then T2 leave prevTree as (P AND T1) AND T2.
        prevTree.contents = VendorUserFbIr.vbAnd(prevTree.contents, tree);
        return tree;
      }
    }

    /// <summary>
    /// Joins two trees with vbAnd. Its singleton is named AndTreeAccumulatorInstance.
    /// </summary>
    [Serializable]
    internal sealed class AndFolder : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [DebuggerNonUserCode]
      internal AndFolder()
      {
      }

      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
      {
        return VendorUserFbIr.vbAnd(a, b);
      }

      internal static readonly AndFolder AndTreeAccumulatorInstance = new AndFolder();
    }
  }
}
