/*
 * Closure objects that the VendorUserFbIr code generator passes around as F# function values while
 * it builds VendorBoolTree conditions. PendingTreeBuilder maps a (tid, calls) pair to an optional
 * tree: for every tid other than its own, it ANDs that tid's pending atom with a priority
 * comparison. The zero-state reducer singletons fold lists of trees with OrTrees or vbAnd. Other
 * closures turn call tuples, works or fields into atoms or filters by looking up captured
 * dictionaries, maps and sets. The wrapper classes forward curried string functions one argument
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr {
  /// <summary>
  /// Chooser over (otherTid, calls) pairs that yields the guard tree for one competing tid. Its
  /// fields hold references to the generator's shared collections and FSharpRef cells. Invoke hands
  /// them unchanged to CompareTargetPriority, so whatever that method changes is visible to every
  /// other holder of the same references.
  /// </summary>
  [System.Serializable]
  internal sealed class PendingTreeBuilder : FSharpFunc<Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>, FSharpOption<VendorBoolTree>> {
    /// <summary>
    /// Symbol policy and numeric-profile switch, passed straight through to CompareTargetPriority
    /// together with the other generation state below.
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
    public FSharpList<SymRefEntry> allEntries;
    public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
    public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
    public Dictionary<Tuple<string, string>, string> effTokByWorkField;
    public List<VendorBoolTree> b1ImmediateFaultTerms;
    public Dictionary<string, string> edgeMemMap;
    public FSharpMap<string, IrWork> workById;
    /// <summary>
    /// Mutable counters and flags shared by reference. Several builders made with the same cells
    /// see each other's updates, so the cells must not be replaced with copies.
    /// </summary>
    public FSharpRef<int> nextHmiBoolIdx;
    public FSharpRef<int> nextHmiWordIdx;
    public FSharpRef<int> scratchIdx;
    public FSharpRef<bool> snap16Emitted;
    public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
    public FSharpRef<bool> useCmdTokenView;
    public FSharpRef<int> totalMathTrapCount;
    public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
    public Dictionary<string, string> b2EligSymByTid;
    /// <summary>
    /// Maps a tid to its pending symbol. Invoke indexes it with the incoming tid, so every tid it
    /// is asked about must already have an entry, or a KeyNotFoundException is thrown.
    /// </summary>
    public Dictionary<string, string> pendByTid;
    /// <summary>
    /// The tid this builder was created for. Invoke compares it ordinally with the incoming tid to
    /// skip the self pair.
    /// </summary>
    public string tid;
    /// <summary>
    /// Stores each argument as given, with no validation or copying.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    internal PendingTreeBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpMap<string, IrWork> workById, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, Dictionary<string, string> b2EligSymByTid, Dictionary<string, string> pendByTid, string tid) {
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
      this.workById = workById;
      this.nextHmiBoolIdx = nextHmiBoolIdx;
      this.nextHmiWordIdx = nextHmiWordIdx;
      this.scratchIdx = scratchIdx;
      this.snap16Emitted = snap16Emitted;
      this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
      this.useCmdTokenView = useCmdTokenView;
      this.totalMathTrapCount = totalMathTrapCount;
      this.activeTrapBucketOpt = activeTrapBucketOpt;
      this.b2EligSymByTid = b2EligSymByTid;
      this.pendByTid = pendByTid;
      this.tid = tid;
    }

    /// <summary>
    /// Returns None (null) when otherTid equals tid. Otherwise it returns Some(atom of
    /// pendByTid[otherTid] AND CompareTargetPriority(..., otherTid, tid)). Example: with tid "T1",
    /// the input ("T2", calls) gives the AND of T2's pending atom and the T1/T2 comparison, while
    /// ("T1", calls) gives None, so a choose-style caller keeps one tree per other tid. The
    /// argument order passes otherTid before tid.
    /// </summary>
    public override FSharpOption<VendorBoolTree> Invoke(Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>> tupledArg) {
      string otherTid = tupledArg.Item1;
      FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>> calls = tupledArg.Item2;
      return
        !string.Equals(otherTid, tid)
          ? FSharpOption<VendorBoolTree>.Some(vbAnd(VendorBoolTree.NewVBAtom(true, pendByTid[otherTid]), CompareTargetPriority(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, workById, b2EligSymByTid, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, otherTid, tid)))
          : null;
    }
  }

  /// <summary>
  /// Stateless two-argument reducer that joins trees with OrTrees. The shared Instance can be
  /// reused for every fold.
  /// </summary>
  [System.Serializable]
  internal sealed class BoolTreeOr : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoolTreeOr() {
    }

    public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
      return OrTrees(left, right);
    }

    /// <summary>
    /// Single shared instance. The type has no fields, so reusing it is equivalent to creating new
    /// ones.
    /// </summary>
    internal static readonly BoolTreeOr Instance = new BoolTreeOr();
  }

  /// <summary>
  /// Forwards an int to the wrapped int-to-string function and returns that result unchanged.
  /// </summary>
  [System.Serializable]
  internal sealed class IndexedStringFunc : FSharpFunc<int, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> InnerFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal IndexedStringFunc(FSharpFunc<int, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }

    public override string Invoke(int index) {
      return InnerFunc.Invoke(index);
    }
  }

  /// <summary>
  /// Applies the wrapped curried function to the string, then wraps the resulting int-to-string
  /// function in a new IndexedStringFunc, so each string gets its own forwarding object.
  /// </summary>
  [System.Serializable]
  internal sealed class CurriedStringIndexFunc : FSharpFunc<string, FSharpFunc<int, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> CurriedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringIndexFunc(FSharpFunc<string, FSharpFunc<int, string>> curriedFunc) {
      this.CurriedFunc = curriedFunc;
    }

    public override FSharpFunc<int, string> Invoke(string text) {
      FSharpFunc<int, string> applied = CurriedFunc.Invoke(text);
      return new IndexedStringFunc(applied);
    }
  }

  /// <summary>
  /// Turns a numbered call tuple into an atom for its prerequisite symbol. It reads the call's
  /// fifth element as the request symbol and maps it through preReqSymByReqSym. The tuple's index
  /// is not used, and a request symbol with no entry throws.
  /// </summary>
  [System.Serializable]
  internal sealed class PreReqAtomSelector : FSharpFunc<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>, VendorBoolTree> {
    public Dictionary<string, string> preReqSymByReqSym;
    [System.Diagnostics.DebuggerNonUserCode]
    internal PreReqAtomSelector(Dictionary<string, string> preReqSymByReqSym) {
      this.preReqSymByReqSym = preReqSymByReqSym;
    }

    public override VendorBoolTree Invoke(Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> tupledArg) {
      int index = tupledArg.Item1;
      Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> call = tupledArg.Item2;
      string reqSym = call.Item5;
      return VendorBoolTree.NewVBAtom(true, preReqSymByReqSym[reqSym]);
    }
  }

  /// <summary>
  /// Keeps every (index, symbol) pair except the one at sibIdx. Example: with sibIdx 2, (0, "a")
  /// gives Some(atom "a") and (2, "c") gives None, which leaves only the siblings of entry 2.
  /// </summary>
  [System.Serializable]
  internal sealed class SiblingExcludingAtom : FSharpFunc<Tuple<int, string>, FSharpOption<VendorBoolTree>> {
    public int sibIdx;
    [System.Diagnostics.DebuggerNonUserCode]
    internal SiblingExcludingAtom(int sibIdx) {
      this.sibIdx = sibIdx;
    }

    public override FSharpOption<VendorBoolTree> Invoke(Tuple<int, string> tupledArg) {
      int index = tupledArg.Item1;
      string symbol = tupledArg.Item2;
      return
        index != sibIdx
          ? FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(true, symbol))
          : null;
    }
  }

  /// <summary>
  /// Two-argument mapper taking a position j and a numbered call tuple. It discards the tuple's own
  /// index and pairs j with the launched symbol found under the call spec's CallId. The output has
  /// the same (int, string) shape that SiblingExcludingAtom consumes. A CallId missing from
  /// callLaunched throws.
  /// </summary>
  [System.Serializable]
  internal sealed class CallLaunchedMapper : OptimizedClosures.FSharpFunc<int, Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>, Tuple<int, string>> {
    public Dictionary<string, string> callLaunched;
    [System.Diagnostics.DebuggerNonUserCode]
    internal CallLaunchedMapper(Dictionary<string, string> callLaunched) {
      this.callLaunched = callLaunched;
    }

    public override Tuple<int, string> Invoke(int j, Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> tupledArg) {
      int index = tupledArg.Item1;
      Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> call = tupledArg.Item2;
      IrCallSpec callSpec = call.Item2;
      return new Tuple<int, string>(j, callLaunched[callSpec.CallId]);
    }
  }

  /// <summary>
  /// Another stateless OrTrees reducer with the same behaviour as BoolTreeOr, held as its own
  /// singleton.
  /// </summary>
  [System.Serializable]
  internal sealed class BoolTreeOrReduce : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoolTreeOrReduce() {
    }

    public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
      return OrTrees(left, right);
    }

    internal static readonly BoolTreeOrReduce Instance = new BoolTreeOrReduce();
  }

  /// <summary>
  /// Predicate that accepts every string, including null and empty, so filtering with it keeps
  /// every element.
  /// </summary>
  [System.Serializable]
  internal sealed class AlwaysTrueString : FSharpFunc<string, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal AlwaysTrueString() {
    }

    public override bool Invoke(string value) {
      return true;
    }

    internal static readonly AlwaysTrueString Instance = new AlwaysTrueString();
  }

  /// <summary>
  /// Same accept-everything predicate as AlwaysTrueString, kept as a separate singleton.
  /// </summary>
  [System.Serializable]
  internal sealed class AlwaysTrueKey : FSharpFunc<string, bool> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal AlwaysTrueKey() {
    }

    public override bool Invoke(string value) {
      return true;
    }

    internal static readonly AlwaysTrueKey Instance = new AlwaysTrueKey();
  }

  /// <summary>
  /// Stateless OrTrees reducer, identical in behaviour to the other OR reducers in this class.
  /// </summary>
  [System.Serializable]
  internal sealed class BoolTreeOrMerge : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoolTreeOrMerge() {
    }

    public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
      return OrTrees(left, right);
    }

    internal static readonly BoolTreeOrMerge Instance = new BoolTreeOrMerge();
  }

  /// <summary>
  /// Picks an interlock's reason only when it is present and has visible text. A missing ReasonOpt,
  /// a null value, "" or "   " all give None (null), and "door open" gives Some("door open"). A
  /// choose over interlocks therefore yields only usable reason strings.
  /// </summary>
  [System.Serializable]
  internal sealed class NonBlankReasonSelector : FSharpFunc<IrInterlockSpec, FSharpOption<string>> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal NonBlankReasonSelector() {
    }

    public override FSharpOption<string> Invoke(IrInterlockSpec cilk) {
      FSharpOption<string> reasonOpt = cilk.ReasonOpt;
      return reasonOpt != null
        ? reasonOpt.Value is string reason && !string.IsNullOrWhiteSpace(reason)
          ? FSharpOption<string>.Some(reason)
          : null
        : null;
    }

    internal static readonly NonBlankReasonSelector Instance = new NonBlankReasonSelector();
  }

  /// <summary>
  /// Stateless reducer that combines two trees with vbAnd, for folding lists of conditions into one
  /// conjunction.
  /// </summary>
  [System.Serializable]
  internal sealed class BoolTreeAnd2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoolTreeAnd2() {
    }

    public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
      return vbAnd(left, right);
    }

    internal static readonly BoolTreeAnd2 Instance = new BoolTreeAnd2();
  }

  /// <summary>
  /// Second vbAnd reducer singleton, identical in behaviour to BoolTreeAnd2.
  /// </summary>
  [System.Serializable]
  internal sealed class BoolTreeAndMerge : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoolTreeAndMerge() {
    }

    public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
      return vbAnd(left, right);
    }

    internal static readonly BoolTreeAndMerge Instance = new BoolTreeAndMerge();
  }

  /// <summary>
  /// Forwards an int to the wrapped int-to-string function and returns its result unchanged.
  /// </summary>
  [System.Serializable]
  internal sealed class IndexedStringFuncWrap : FSharpFunc<int, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> InnerFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal IndexedStringFuncWrap(FSharpFunc<int, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }

    public override string Invoke(int index) {
      return InnerFunc.Invoke(index);
    }
  }

  /// <summary>
  /// Applies the curried function to the string and wraps the partial result in a new
  /// IndexedStringFuncWrap, so each string gets its own forwarding object.
  /// </summary>
  [System.Serializable]
  internal sealed class CurriedStringIndexFuncWrap : FSharpFunc<string, FSharpFunc<int, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<int, string>> CurriedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringIndexFuncWrap(FSharpFunc<string, FSharpFunc<int, string>> curriedFunc) {
      this.CurriedFunc = curriedFunc;
    }

    public override FSharpFunc<int, string> Invoke(string text) {
      FSharpFunc<int, string> applied = CurriedFunc.Invoke(text);
      return new IndexedStringFuncWrap(applied);
    }
  }

  /// <summary>
  /// Forwards a string to the wrapped string-to-string function and returns its result.
  /// </summary>
  [System.Serializable]
  internal sealed class StringMapWrapper : FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> InnerFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal StringMapWrapper(FSharpFunc<string, string> innerFunc) {
      this.InnerFunc = innerFunc;
    }

    public override string Invoke(string text) {
      return InnerFunc.Invoke(text);
    }
  }

  /// <summary>
  /// Partially applies the wrapped two-string function to its first string and returns the
  /// remaining one-argument function wrapped in StringMapWrapper.
  /// </summary>
  [System.Serializable]
  internal sealed class CurriedStringMapWrapper : FSharpFunc<string, FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> CurriedFunc;
    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringMapWrapper(FSharpFunc<string, FSharpFunc<string, string>> curriedFunc) {
      this.CurriedFunc = curriedFunc;
    }

    public override FSharpFunc<string, string> Invoke(string text) {
      FSharpFunc<string, string> applied = CurriedFunc.Invoke(text);
      return new StringMapWrapper(applied);
    }
  }

  /// <summary>
  /// Keeps works whose Id differs from the captured work's Id, using ordinal string comparison.
  /// Used as a filter, it drops the captured work and anything else sharing its Id.
  /// </summary>
  [System.Serializable]
  internal sealed class WorkIdNotEqual : FSharpFunc<IrWork, bool> {
    public IrWork Work;
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdNotEqual(IrWork work) {
      this.Work = work;
    }

    public override bool Invoke(IrWork x) {
      return !string.Equals(x.Id, Work.Id);
    }
  }

  /// <summary>
  /// Projects a work to its Id. The singleton is stateless.
  /// </summary>
  [System.Serializable]
  internal sealed class WorkIdSelector8 : FSharpFunc<IrWork, string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdSelector8() {
    }

    public override string Invoke(IrWork x) {
      return x.Id;
    }

    internal static readonly WorkIdSelector8 Instance = new WorkIdSelector8();
  }

  /// <summary>
  /// Accepts a scalar field only when wTokField has keys for both (w.Id, f.Name) and (obsWork.Id,
  /// f.Name). The key for w is checked first, and the second lookup is skipped if it fails.
  /// Example: with w "W1", obsWork "W2" and field "speed", both ("W1","speed") and ("W2","speed")
  /// must be present. Tuple keys compare by value, so freshly built tuples match the stored ones.
  /// </summary>
  [System.Serializable]
  internal sealed class WorkFieldTokenFilter : FSharpFunc<IrScalarField, bool> {
    public Dictionary<Tuple<string, string>, string> wTokField;
    public IrWork w;
    public IrWork obsWork;
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkFieldTokenFilter(Dictionary<Tuple<string, string>, string> wTokField, IrWork w, IrWork obsWork) {
      this.wTokField = wTokField;
      this.w = w;
      this.obsWork = obsWork;
    }

    public override bool Invoke(IrScalarField f) {
      return
        wTokField.ContainsKey(new Tuple<string, string>(w.Id, f.Name))
          ? wTokField.ContainsKey(new Tuple<string, string>(obsWork.Id, f.Name))
          : false;
    }
  }

  /// <summary>
  /// Stateless OrTrees reducer with the same behaviour as the other OR singletons.
  /// </summary>
  [System.Serializable]
  internal sealed class BoolTreeOrPair : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoolTreeOrPair() {
    }

    public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
      return OrTrees(left, right);
    }

    internal static readonly BoolTreeOrPair Instance = new BoolTreeOrPair();
  }

  /// <summary>
  /// Maps a numbered call tuple to an atom over the call's sixth element. The index and the other
  /// elements are not used.
  /// </summary>
  [System.Serializable]
  internal sealed class TokenAtomSelector : FSharpFunc<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal TokenAtomSelector() {
    }

    public override VendorBoolTree Invoke(Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>> tupledArg) {
      int index = tupledArg.Item1;
      Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> call = tupledArg.Item2;
      return VendorBoolTree.NewVBAtom(true, call.Item6);
    }

    internal static readonly TokenAtomSelector Instance = new TokenAtomSelector();
  }

  /// <summary>
  /// Stateless OrTrees reducer with the same behaviour as the other OR singletons.
  /// </summary>
  [System.Serializable]
  internal sealed class BoolTreeOrJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoolTreeOrJoin() {
    }

    public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right) {
      return OrTrees(left, right);
    }

    internal static readonly BoolTreeOrJoin Instance = new BoolTreeOrJoin();
  }

  /// <summary>
  /// Maps a work to the atom of its has-token symbol from wHasTok, keyed by work Id. A work without
  /// an entry throws KeyNotFoundException.
  /// </summary>
  [System.Serializable]
  internal sealed class WorkTokenAtomMapper : FSharpFunc<IrWork, VendorBoolTree> {
    public Dictionary<string, string> wHasTok;
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkTokenAtomMapper(Dictionary<string, string> wHasTok) {
      this.wHasTok = wHasTok;
    }

    public override VendorBoolTree Invoke(IrWork w) {
      return VendorBoolTree.NewVBAtom(true, wHasTok[w.Id]);
    }
  }

  /// <summary>
  /// Accepts a work only when its Id is in the captured immutable set. This can guard lookups such
  /// as WorkTokenAtomMapper's, which need the Id to be present.
  /// </summary>
  [System.Serializable]
  internal sealed class TokenBearingWorkPredicate : FSharpFunc<IrWork, bool> {
    public FSharpSet<string> tokenBearingWorkIds;
    [System.Diagnostics.DebuggerNonUserCode]
    internal TokenBearingWorkPredicate(FSharpSet<string> tokenBearingWorkIds) {
      this.tokenBearingWorkIds = tokenBearingWorkIds;
    }

    public override bool Invoke(IrWork w) {
      return SetModule.Contains(w.Id, tokenBearingWorkIds);
    }
  }

  /// <summary>
  /// Resolves a work Id through the immutable workById map and returns its (Uid, Id) pair. An Id
  /// not in the map makes the indexer throw KeyNotFoundException.
  /// </summary>
  [System.Serializable]
  internal sealed class WorkUidIdSelector2 : FSharpFunc<string, Tuple<string, string>> {
    public FSharpMap<string, IrWork> workById;
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkUidIdSelector2(FSharpMap<string, IrWork> workById) {
      this.workById = workById;
    }

    public override Tuple<string, string> Invoke(string id) {
      IrWork work = workById[id];
      return new Tuple<string, string>(work.Uid, work.Id);
    }
  }

  /// <summary>
  /// Tests whether workById has an entry for the Id. Checking with it first avoids the missing-key
  /// throw of a direct lookup such as the one in WorkUidIdSelector2.
  /// </summary>
  [System.Serializable]
  internal sealed class WorkExistsPredicate : FSharpFunc<string, bool> {
    public FSharpMap<string, IrWork> workById;
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkExistsPredicate(FSharpMap<string, IrWork> workById) {
      this.workById = workById;
    }

    public override bool Invoke(string id) {
      return MapModule.ContainsKey(id, workById);
    }
  }

  [System.Serializable]
  internal sealed partial class EndpointItemFilter : FSharpFunc<EndpointItem, bool> {
    /// <summary>
    /// Holds the EndpointItem given to the constructor. As an FSharpFunc&lt;EndpointItem, bool&gt;,
    /// the type maps each EndpointItem to a bool.
    /// </summary>
    public EndpointItem src;
    [System.Diagnostics.DebuggerNonUserCode]
    internal EndpointItemFilter(EndpointItem src) {
      this.src = src;
    }
  }
}
