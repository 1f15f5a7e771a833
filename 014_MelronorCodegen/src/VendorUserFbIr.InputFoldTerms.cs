/*
 * Closure classes that turn lists of input descriptions into VendorBoolTree expressions and
 * combine them. InputFoldClosure maps each AstInputSpec, with its list index, through an
 * IndexedInputMapper built from its captured context. It then folds the resulting trees pairwise,
 * starting from VBTrue. InputInfoTermClosure does the per-item step for a four-part input tuple by
 * forwarding its captured context to BuildInputChangeTree. AndCombiner3 and OrCombiner3 are
 * stateless two-argument combiners exposed as singletons. The captured collections and FSharpRef
 * cells are held by reference, so every closure built from the same objects reads and writes one
 * shared set of symbols, statements, maps and counters.
 */
namespace Melronor.Codegen {
  using System;
  using System.Collections.Generic;
  using System.Security.Cryptography;
  using System.Diagnostics;
  using Melronor.Core;
  using Melronor.Ir;
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Control;
  
  public static partial class VendorUserFbIr {
    internal sealed partial class InputFoldClosure : FSharpFunc<Unit, VendorBoolTree> {
      /// <summary>
      /// Produces the combined tree for all inputs. The Unit argument is not read; it only delays
      /// the work until the closure is invoked.
      /// </summary>
      public override VendorBoolTree Invoke(Unit unitVar0) {
        // MapIndexed runs first and eagerly, producing one tree per input in list order with
        // indices from 0. Fold then starts from VBTrue and combines left to right, so inputs [x,
        // y] give AndCombiner2(AndCombiner2(VBTrue, tx), ty). On an empty inputs list the mapper
        // is never called and VBTrue is returned unchanged. Any side effects the mapper has on the
        // shared context all complete before combining starts.
        return ListModule.Fold<VendorBoolTree, VendorBoolTree>(
          global::Melronor.Codegen.VendorUserFbIr.AndCombiner2.Instance,
          VendorBoolTree.VBTrue,
          ListModule.MapIndexed<AstInputSpec, VendorBoolTree>(new global::Melronor.Codegen.VendorUserFbIr.IndexedInputMapper(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, inputChannelSyms, sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, evalScope, allocFallbackSym, svTerms, inputInfos), inputs)
        );
      }
    }
    
    /// <summary>
    /// Stateless two-argument conjunction combiner. Deriving from OptimizedClosures.FSharpFunc lets
    /// F# library folds call Invoke(a, b) directly instead of applying one argument at a time.
    /// </summary>
    [Serializable]
    internal sealed class AndCombiner3 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
      [DebuggerNonUserCode]
      internal AndCombiner3() {
      }
      /// <summary>
      /// Delegates to vbAnd with the accumulated tree as a and the next tree as b, keeping the
      /// order a fold supplies.
      /// </summary>
      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
        return VendorUserFbIr.vbAnd(a, b);
      }
      /// <summary>
      /// Shared singleton. The class holds no fields, so one instance can serve every caller.
      /// </summary>
      internal static readonly global::Melronor.Codegen.VendorUserFbIr.AndCombiner3 AndInstance = new global::Melronor.Codegen.VendorUserFbIr.AndCombiner3();
    }
    
    /// <summary>
    /// Disjunction counterpart of AndCombiner3, with the same two-argument calling shape.
    /// </summary>
    [Serializable]
    internal sealed class OrCombiner3 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
      [DebuggerNonUserCode]
      internal OrCombiner3() {
      }
      /// <summary>
      /// Delegates to OrTrees, passing the accumulated tree first.
      /// </summary>
      public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
        return VendorUserFbIr.OrTrees(a, b);
      }
      /// <summary>
      /// Shared singleton, as with AndCombiner3.AndInstance, since there is no per-instance state.
      /// </summary>
      internal static readonly global::Melronor.Codegen.VendorUserFbIr.OrCombiner3 OrInstance = new global::Melronor.Codegen.VendorUserFbIr.OrCombiner3();
    }
    
    /// <summary>
    /// Per-item step for input tuples. It captures the generation context once and turns each
    /// four-part tuple into a tree through BuildInputChangeTree, so it can be handed to list
    /// mapping functions as a one-argument function.
    /// </summary>
    [Serializable]
    internal sealed class InputInfoTermClosure : FSharpFunc<Tuple<string, string, ScalarKind, string>, VendorBoolTree> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public VendorSymbolPolicy policy;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool enforceVendorNumericProfile;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ControlProjectIr ir;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool isXgiReadable;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IoBindingPlanV2 ioPlan;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public HashSet<string> usedNames;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public List<VendorGlobalSym> globals;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public HashSet<string> externalsUsed;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public List<VendorNetStmt> mainStmts;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> tokMeasByName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public HashSet<string> notApplicableOrUnmeasuredFields;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> tokValSymToMeasSym;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> wFinishSnap;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> prevSampleValidByInSym;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> prevRawValByInSym;
      /// <summary>
      /// Holds Unit-to-Unit callbacks. This class only passes the list on, and anything
      /// BuildInputChangeTree adds to it lands in the caller's list.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpList<SymRefEntry> allEntries;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<Tuple<string, string>, string> effTokByWorkField;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public List<VendorBoolTree> b1ImmediateFaultTerms;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> edgeMemMap;
      /// <summary>
      /// FSharpRef cells let BuildInputChangeTree advance these indices and flags in place. Because
      /// the cell object is shared, a value taken or set by one call is seen by the next call and
      /// by any other holder of the same cell.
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
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
      /// <summary>
      /// Stores every argument as given, without copying or checking. Null arguments are kept and
      /// later handed to BuildInputChangeTree as they are.
      /// </summary>
      [DebuggerNonUserCode]
      internal InputInfoTermClosure(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, Dictionary<string, string> prevSampleValidByInSym, Dictionary<string, string> prevRawValByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt) {
        // Reference-typed arguments are stored as references, so mutations made through these
        // fields reach the caller's objects.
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
        this.prevSampleValidByInSym = prevSampleValidByInSym;
        this.prevRawValByInSym = prevRawValByInSym;
        this.deferredScanEndUpdates = deferredScanEndUpdates;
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
      }
      /// <summary>
      /// Unpacks the tuple in order and calls BuildInputChangeTree with the captured context first
      /// and the four items last; for a tuple (s1, s2, k, s4) the call ends with s1, s2, k, s4. A
      /// null tuple fails on the first Item access. Any changes a call makes to the shared context
      /// are visible to later calls, so results can depend on the order in which items are mapped.
      /// </summary>
      public override VendorBoolTree Invoke(Tuple<string, string, ScalarKind, string> tupledArg) {
        string a = tupledArg.Item1;
        string b = tupledArg.Item2;
        ScalarKind c = tupledArg.Item3;
        string d = tupledArg.Item4;
        return VendorUserFbIr.BuildInputChangeTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, a, b, c, d);
      }
    }
    
    [Serializable]
    internal sealed partial class CachedRawChangeFold : FSharpFunc<Unit, VendorBoolTree> {
      /// <summary>
      /// Carries the same context fields, in the same order and of the same types, as
      /// InputInfoTermClosure. This lets the context be passed unchanged to an InputInfoTermClosure
      /// or to BuildInputChangeTree.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public VendorSymbolPolicy policy;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool enforceVendorNumericProfile;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public ControlProjectIr ir;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool isXgiReadable;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public IoBindingPlanV2 ioPlan;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public HashSet<string> usedNames;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public List<VendorGlobalSym> globals;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public HashSet<string> externalsUsed;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public List<VendorNetStmt> mainStmts;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> tokMeasByName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public HashSet<string> notApplicableOrUnmeasuredFields;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> tokValSymToMeasSym;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> wFinishSnap;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> prevSampleValidByInSym;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> prevRawValByInSym;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpList<SymRefEntry> allEntries;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<Tuple<string, string>, string> effTokByWorkField;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public List<VendorBoolTree> b1ImmediateFaultTerms;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Dictionary<string, string> edgeMemMap;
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
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
      /// <summary>
      /// Four-part tuples of the shape InputInfoTermClosure.Invoke accepts. The list is mutable and
      /// held by reference, so items its owner adds later are visible here.
      /// </summary>
      public List<Tuple<string, string, ScalarKind, string>> inputInfos;
      /// <summary>
      /// A ref cell holding an optional tree, so both "no tree" and a stored tree can be
      /// represented. Storing through the cell updates every holder of the same cell.
      /// </summary>
      public FSharpRef<FSharpOption<VendorBoolTree>> cachedRawChg;
    }
  }
}
