/*
 * Defines the F# function objects that let VendorUserFbIr pass captured state into list operations
 * such as Choose, Fold and Exists while it builds VendorBoolTree guard expressions.
 * EdgeGroupGuardBuilder runs ReservedAtomLookup through Choose over an edge group's sources, then
 * folds the atoms it found with an OR or an AND combiner. SelfCycleEdgeFilter runs
 * TargetRefMatcher and SourceRefMatcher through Exists to pick reset edges that point into one
 * work from outside it. FaultTermFactory carries the generator's shared collections and reference
 * cells and turns a tuple into a DINT "<=" comparison through LowerComparison. Stateless combiners
 * and selectors each expose one static shared instance, and an absent option is returned as null,
 * which is how F# represents None.
 */
#nullable disable
using System;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr {
  internal sealed partial class FaultTermFactory : Microsoft.FSharp.Core.FSharpFunc<System.Tuple<int, string, int, int>, VendorBoolTree> {
    /// <summary>
    /// Captures every collection and reference cell that LowerComparison takes, so a single tuple
    /// argument is enough at each call. The collections and FSharpRef cells are stored by reference
    /// and passed on unchanged, so any write made through them is seen by every other holder of the
    /// same object.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    internal FaultTermFactory(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, System.Collections.Generic.HashSet<string> usedNames, System.Collections.Generic.List<VendorGlobalSym> globals, System.Collections.Generic.HashSet<string> externalsUsed, System.Collections.Generic.List<VendorNetStmt> mainStmts, System.Collections.Generic.Dictionary<string, Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, System.Collections.Generic.Dictionary<string, string> tokMeasByName, System.Collections.Generic.HashSet<string> notApplicableOrUnmeasuredFields, System.Collections.Generic.Dictionary<string, string> tokValSymToMeasSym, System.Collections.Generic.Dictionary<string, string> wFinishSnap, Microsoft.FSharp.Collections.FSharpList<VendorUserFbIr.SymRefEntry> allEntries, System.Collections.Generic.Dictionary<Tuple<bool, string>, Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache, System.Collections.Generic.Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, System.Collections.Generic.Dictionary<Tuple<string, string>, string> effTokByWorkField, System.Collections.Generic.List<VendorBoolTree> b1ImmediateFaultTerms, System.Collections.Generic.Dictionary<string, string> edgeMemMap, Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx, Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> currentTokenWorkIdOpt, Microsoft.FSharp.Core.FSharpRef<bool> useCmdTokenView, Microsoft.FSharp.Core.FSharpRef<int> totalMathTrapCount, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<System.Collections.Generic.List<string>>> activeTrapBucketOpt)
    {
      this.policy = policy;
      this.enforceVendorNumericProfile = enforceVendorNumericProfile;
      this.ProjectIr = ir;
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
    }

    /// <summary>
    /// Item1 of the tuple is never read; Item2 is the operand text, Item3 a value and Item4 the
    /// amount subtracted from it.
    /// </summary>
    public override VendorBoolTree Invoke(Tuple<int, string, int, int> tupledArg)
    {
      var b = tupledArg.Item2;
      var val = tupledArg.Item3;
      var bitIdx = tupledArg.Item4;
      // A negative difference yields a constant false term, and no comparison is lowered or
      // emitted. For example, val 1 and bitIdx 3 give -2, so VBFalse is returned.
      if (val - bitIdx < 0) {
        return VendorBoolTree.VBFalse;
      }
      var s = "<=";
      var t = "DINT";
      var conj = b;
      // The constant side is val minus bitIdx. For example, val 5 and bitIdx 2 give 3, so
      // LowerComparison receives operator "<=", type "DINT", operand b and the text "3".
      var c = val - bitIdx;
      // The literal is formatted with the invariant culture so the emitted text does not change
      // with the machine's culture settings. The argument before the operator is passed as null.
      return VendorUserFbIr.LowerComparison(policy, enforceVendorNumericProfile, ProjectIr, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, s, t, conj, c.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
  }

  /// <summary>
  /// Wraps a membership test on an immutable F# set so it can be used as a predicate.
  /// </summary>
  [Serializable]
  internal sealed class SetMembershipTest : Microsoft.FSharp.Core.FSharpFunc<string, bool> {
    public Microsoft.FSharp.Collections.FSharpSet<string> tSet;

    [System.Diagnostics.DebuggerNonUserCode]
    internal SetMembershipTest(Microsoft.FSharp.Collections.FSharpSet<string> tSet)
    {
      this.tSet = tSet;
    }

    public override bool Invoke(string value)
    {
      // Matching is exact and uses the set's own comparison of strings, so case and whitespace
      // both count.
      return tSet.Contains(value);
    }
  }

  /// <summary>
  /// Predicate over works that reads a precomputed flag for each work id.
  /// </summary>
  [Serializable]
  internal sealed class CmdOrCallWorkFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrWork, bool> {
    public System.Collections.Generic.Dictionary<string, bool> hasCmdOrCallByWork;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CmdOrCallWorkFilter(System.Collections.Generic.Dictionary<string, bool> hasCmdOrCallByWork)
    {
      this.hasCmdOrCallByWork = hasCmdOrCallByWork;
    }

    public override bool Invoke(Melronor.Ir.IrWork w)
    {
      // The indexer throws KeyNotFoundException for an id that has no entry, so every work passed
      // in must already be present in the dictionary.
      return hasCmdOrCallByWork[w.Id];
    }
  }

  /// <summary>
  /// Two-argument closure over vbAnd, shaped so it can be used directly as the folder of a list
  /// fold.
  /// </summary>
  [Serializable]
  internal sealed class AndCombineFunc : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal AndCombineFunc()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.vbAnd(a, b);
    }
    /// <summary>
    /// Keeps one shared instance, since the closure holds no state.
    /// </summary>
    internal static readonly AndCombineFunc SharedAndCombiner = new AndCombineFunc();
  }

  /// <summary>
  /// Forwards a string to the wrapped string-to-string function and returns its result unchanged.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringMapper : Microsoft.FSharp.Core.FSharpFunc<string, string> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedStringMapper(Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
    {
      this.InnerFunc = clo2;
    }

    public override string Invoke(string arg20)
    {
      return InnerFunc.Invoke(arg20);
    }
  }

  /// <summary>
  /// Wraps a curried int-then-string function, so applying the int returns another wrapper around
  /// the resulting string function.
  /// </summary>
  [Serializable]
  internal sealed class CurriedIntStringMapper : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerCurriedFunc;

    [System.Diagnostics.DebuggerNonUserCode]
    internal CurriedIntStringMapper(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
    {
      this.InnerCurriedFunc = clo1;
    }

    public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg10)
    {
      // The int argument is applied immediately; only the string step is deferred to the returned
      // CurriedStringMapper.
      var inner = InnerCurriedFunc.Invoke(arg10);
      return new VendorUserFbIr.CurriedStringMapper(inner);
    }
  }

  /// <summary>
  /// Projects a work to its Id, for example as a key selector.
  /// </summary>
  [Serializable]
  internal sealed class WorkIdSelector10 : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrWork, string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkIdSelector10()
    {
    }

    public override string Invoke(Melronor.Ir.IrWork w)
    {
      return w.Id;
    }
    /// <summary>
    /// Stateless, so one shared instance is reused.
    /// </summary>
    internal static readonly WorkIdSelector10 SharedWorkIdSelector = new WorkIdSelector10();
  }

  /// <summary>
  /// Combines two trees with vbAnd, in the same way as AndCombineFunc.
  /// </summary>
  [Serializable]
  internal sealed class AndCombineFuncTwo : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal AndCombineFuncTwo()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndCombineFuncTwo SharedAndCombinerTwo = new AndCombineFuncTwo();
  }

  /// <summary>
  /// Looks a name up and, on a hit, returns an atom built with flag false over the mapped symbol.
  /// </summary>
  [Serializable]
  internal sealed class NonNegatedAtomLookup : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>> {
    public System.Collections.Generic.Dictionary<string, string> AtomByName;

    [System.Diagnostics.DebuggerNonUserCode]
    internal NonNegatedAtomLookup(System.Collections.Generic.Dictionary<string, string> clm)
    {
      this.AtomByName = clm;
    }

    public override Microsoft.FSharp.Core.FSharpOption<VendorBoolTree> Invoke(string s)
    {
      string x = null;
      // A name that is not in AtomByName gives null, which is F# None, so List.choose drops it.
      if (AtomByName.TryGetValue(s, out x)) {
        return Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(false, x));
      }
      return null;
    }
  }

  /// <summary>
  /// Selects an endpoint's Ref string, and one shared instance is reused.
  /// </summary>
  [Serializable]
  internal sealed class EndpointRefSelector4 : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, string> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal EndpointRefSelector4()
    {
    }

    public override string Invoke(Melronor.Core.EndpointItem s)
    {
      return s.Ref;
    }
    internal static readonly EndpointRefSelector4 SharedEndpointRefSelector = new EndpointRefSelector4();
  }

  /// <summary>
  /// Combines two trees with vbAnd.
  /// </summary>
  [Serializable]
  internal sealed class AndCombineFuncThree : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal AndCombineFuncThree()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndCombineFuncThree SharedAndCombinerThree = new AndCombineFuncThree();
  }

  /// <summary>
  /// Maps an endpoint to an atom built with flag true over the symbol reserved for its Ref, or to
  /// None when its Ref has no reserved entry.
  /// </summary>
  [Serializable]
  internal sealed class ReservedAtomLookup : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>> {
    public System.Collections.Generic.Dictionary<string, string> vfbReservedByWork;

    [System.Diagnostics.DebuggerNonUserCode]
    internal ReservedAtomLookup(System.Collections.Generic.Dictionary<string, string> vfbReservedByWork)
    {
      this.vfbReservedByWork = vfbReservedByWork;
    }

    public override Microsoft.FSharp.Core.FSharpOption<VendorBoolTree> Invoke(Melronor.Core.EndpointItem s)
    {
      string x = null;
      // The lookup is keyed by the endpoint's Ref, so two endpoints with the same Ref produce the
      // same atom.
      if (vfbReservedByWork.TryGetValue(s.Ref, out x)) {
        return Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(true, x));
      }
      return null;
    }
  }

  /// <summary>
  /// Combines two trees with OrTrees, and one shared instance is reused as a fold folder.
  /// </summary>
  [Serializable]
  internal sealed class OrCombiner4 : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal OrCombiner4()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly OrCombiner4 SharedOrCombiner = new OrCombiner4();
  }

  /// <summary>
  /// Combines two trees with vbAnd, used as the AND folder in EdgeGroupGuardBuilder.
  /// </summary>
  [Serializable]
  internal sealed class AndFoldCombiner : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal AndFoldCombiner()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndFoldCombiner SharedAndFoldCombiner = new AndFoldCombiner();
  }

  /// <summary>
  /// Builds an optional guard for one edge group from the reserved symbols of its sources.
  /// </summary>
  [Serializable]
  internal sealed class EdgeGroupGuardBuilder : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>> {
    public Melronor.Ir.ControlProjectIr ir;

    public System.Collections.Generic.Dictionary<string, string> vfbReservedByWork;

    [System.Diagnostics.DebuggerNonUserCode]
    internal EdgeGroupGuardBuilder(Melronor.Ir.ControlProjectIr ir, System.Collections.Generic.Dictionary<string, string> vfbReservedByWork)
    {
      this.ir = ir;
      this.vfbReservedByWork = vfbReservedByWork;
    }

    public override Microsoft.FSharp.Core.FSharpOption<VendorBoolTree> Invoke(Melronor.Ir.IrEdgeGroup red)
    {
      // Keeps only the sources that have a reserved symbol, in their original order, each turned
      // into a flag-true atom.
      var choose = Microsoft.FSharp.Collections.ListModule.Choose<Melronor.Core.EndpointItem, VendorBoolTree>(new VendorUserFbIr.ReservedAtomLookup(vfbReservedByWork), red.Sources);
      // When no source has a reserved symbol there is no guard, so None is returned.
      if (choose.IsEmpty) {
        return null;
      }
      // Explicit-reset groups skip the OR path and can only reach the all-sources AND check below.
      if (!red.IsExplicitReset) {
        var op = red.Op;
        var other = Melronor.Core.CausalOp.TokenReset;
        // The OR path applies only to a TokenReset group that is not a self-cycle, and only when
        // the project's LanguageVersion is exactly "ds2/v2".
        if (op.Equals(other, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && !red.IsSelfCycle && string.Equals(ir.LanguageVersion, "ds2/v2")) {
          // Folds from VBFalse with OrTrees, so the guard holds when any matched source atom
          // holds. For example, sources A, B and C with reserved entries for A and B give the fold
          // of A and B, and C is ignored.
          return Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>.Some(Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.OrCombiner4.SharedOrCombiner, VendorBoolTree.VBFalse, choose));
        }
      }
      // On every other path all sources must be matched. In the same A, B, C example only 2 of 3
      // match, so None is returned.
      if (choose.Length == red.Sources.Length) {
        // Folds from VBTrue with vbAnd, so all source atoms must hold.
        return Microsoft.FSharp.Core.FSharpOption<VendorBoolTree>.Some(Microsoft.FSharp.Collections.ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AndFoldCombiner.SharedAndFoldCombiner, VendorBoolTree.VBTrue, choose));
      }
      return null;
    }
  }

  /// <summary>
  /// Predicate that is true when a target endpoint's Ref equals tid, compared ordinally and with
  /// case counting.
  /// </summary>
  [Serializable]
  internal sealed class TargetRefMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, bool> {
    public string tid;

    [System.Diagnostics.DebuggerNonUserCode]
    internal TargetRefMatcher(string tid)
    {
      this.tid = tid;
    }

    public override bool Invoke(Melronor.Core.EndpointItem t)
    {
      return string.Equals(t.Ref, tid);
    }
  }

  /// <summary>
  /// Same ordinal Ref test as TargetRefMatcher, used on the source side.
  /// </summary>
  [Serializable]
  internal sealed class SourceRefMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.EndpointItem, bool> {
    public string tid;

    [System.Diagnostics.DebuggerNonUserCode]
    internal SourceRefMatcher(string tid)
    {
      this.tid = tid;
    }

    public override bool Invoke(Melronor.Core.EndpointItem s)
    {
      return string.Equals(s.Ref, tid);
    }
  }

  /// <summary>
  /// Selects edge groups that reset work tid from outside that work.
  /// </summary>
  [Serializable]
  internal sealed class SelfCycleEdgeFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrEdgeGroup, bool> {
    public string tid;

    [System.Diagnostics.DebuggerNonUserCode]
    internal SelfCycleEdgeFilter(string tid)
    {
      this.tid = tid;
    }

    public override bool Invoke(Melronor.Ir.IrEdgeGroup red)
    {
      // Explicit resets count as reset edges whatever their Op is.
      var isResetEdge = true;
      if (!red.IsExplicitReset) {
        var op = red.Op;
        var other = Melronor.Core.CausalOp.TokenReset;
        // Otherwise only a TokenReset group that is not marked as a self-cycle counts. Unlike
        // EdgeGroupGuardBuilder, this test does not check LanguageVersion.
        isResetEdge = op.Equals(other, Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer) && !red.IsSelfCycle;
      }
      // The target scan runs only when the group is a reset edge, because && short-circuits.
      var a = isResetEdge && Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Core.EndpointItem>(new VendorUserFbIr.TargetRefMatcher(tid), red.Targets);
      if (a) {
        // A group that also lists tid among its sources is rejected. For example, sources [X] and
        // targets [tid] give true, while sources [tid] and targets [tid] give false.
        return !Microsoft.FSharp.Collections.ListModule.Exists<Melronor.Core.EndpointItem>(new VendorUserFbIr.SourceRefMatcher(tid), red.Sources);
      }
      return false;
    }
  }

  /// <summary>
  /// Combines two trees with OrTrees, despite the class name.
  /// </summary>
  [Serializable]
  internal sealed class BoolTreeFoldHelpers : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal BoolTreeFoldHelpers()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly BoolTreeFoldHelpers SharedOrCombinerTwo = new BoolTreeFoldHelpers();
  }

  /// <summary>
  /// Also combines with OrTrees, not with a negation; one shared instance is kept in
  /// SharedOrCombinerThree.
  /// </summary>
  [Serializable]
  internal sealed class NegationFoldHelpers : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal NegationFoldHelpers()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly NegationFoldHelpers SharedOrCombinerThree = new NegationFoldHelpers();
  }

  /// <summary>
  /// Combines two trees with vbAnd.
  /// </summary>
  [Serializable]
  internal sealed class AndCombineFuncFour : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal AndCombineFuncFour()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndCombineFuncFour SharedAndCombinerFour = new AndCombineFuncFour();
  }

  /// <summary>
  /// Combines two trees with vbAnd.
  /// </summary>
  [Serializable]
  internal sealed class AndCombineFuncFive : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    [System.Diagnostics.DebuggerNonUserCode]
    internal AndCombineFuncFive()
    {
    }

    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndCombineFuncFive SharedAndCombinerFive = new AndCombineFuncFive();
  }

  [Serializable]
  internal sealed partial class WorkGuardContext : Microsoft.FSharp.Core.FSharpFunc<string, VendorBoolTree> {
    /// <summary>
    /// Holds the captured state for guard construction over one edge group, which is stored in
    /// EdgeGroup.
    /// </summary>
    public Melronor.Ir.ControlProjectIr ir;

    /// <summary>
    /// Stored as given and read where the class's Invoke is defined.
    /// </summary>
    public TypedPlcIr.OriginPostureSummary originSummary;

    public bool hasOriginFlow;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Collections.FSharpSet<string> originTouchedPassiveSet;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string globalGateSym;

    public string hmiHomOrAbort;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public string hmiAutoExecPermit;

    /// <summary>
    /// The dictionaries below are keyed by string and are shared by reference with the code that
    /// built them, so entries added later are visible here.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> wGoingSnap;

    public System.Collections.Generic.Dictionary<string, string> wFinishSnap;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public System.Collections.Generic.Dictionary<string, string> wFaultHs03;

    public System.Collections.Generic.Dictionary<string, string> wHasTok;

    /// <summary>
    /// An immutable F# map from work id to work, so this holder cannot change it.
    /// </summary>
    public Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> workById;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Collections.FSharpSet<string> originReachableHelperIds;

    /// <summary>
    /// Trees already built per work for the edge conditions, shared by reference.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, VendorBoolTree> rawEdgeWhenByWork;

    public System.Collections.Generic.Dictionary<string, VendorBoolTree> rawEdgeWhileByWork;

    /// <summary>
    /// The same kind of reserved-symbol map that EdgeGroupGuardBuilder and ReservedAtomLookup read.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> vfbReservedByWork;

    /// <summary>
    /// The FSharpRef cells are shared, so assigning their Value here or anywhere else is seen by
    /// every holder of the same cell; an unset option is null.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> hmiOrgExecPermitOpt;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> hmiAnyExecPermitOpt;

    /// <summary>
    /// The edge group this context was created for, taken from the constructor parameter ed.
    /// </summary>
    public Melronor.Ir.IrEdgeGroup EdgeGroup;

    [System.Diagnostics.DebuggerNonUserCode]
    internal WorkGuardContext(Melronor.Ir.ControlProjectIr ir, TypedPlcIr.OriginPostureSummary originSummary, bool hasOriginFlow, Microsoft.FSharp.Collections.FSharpSet<string> originTouchedPassiveSet, string globalGateSym, string hmiHomOrAbort, string hmiAutoExecPermit, System.Collections.Generic.Dictionary<string, string> wGoingSnap, System.Collections.Generic.Dictionary<string, string> wFinishSnap, System.Collections.Generic.Dictionary<string, string> wFaultHs03, System.Collections.Generic.Dictionary<string, string> wHasTok, Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork> workById, Microsoft.FSharp.Collections.FSharpSet<string> originReachableHelperIds, System.Collections.Generic.Dictionary<string, VendorBoolTree> rawEdgeWhenByWork, System.Collections.Generic.Dictionary<string, VendorBoolTree> rawEdgeWhileByWork, System.Collections.Generic.Dictionary<string, string> vfbReservedByWork, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> hmiOrgExecPermitOpt, Microsoft.FSharp.Core.FSharpRef<Microsoft.FSharp.Core.FSharpOption<string>> hmiAnyExecPermitOpt, Melronor.Ir.IrEdgeGroup ed)
    {
      // The constructor only copies its arguments; it does no validation and no copying of the
      // collections themselves.
      this.ir = ir;
      this.originSummary = originSummary;
      this.hasOriginFlow = hasOriginFlow;
      this.originTouchedPassiveSet = originTouchedPassiveSet;
      this.globalGateSym = globalGateSym;
      this.hmiHomOrAbort = hmiHomOrAbort;
      this.hmiAutoExecPermit = hmiAutoExecPermit;
      this.wGoingSnap = wGoingSnap;
      this.wFinishSnap = wFinishSnap;
      this.wFaultHs03 = wFaultHs03;
      this.wHasTok = wHasTok;
      this.workById = workById;
      this.originReachableHelperIds = originReachableHelperIds;
      this.rawEdgeWhenByWork = rawEdgeWhenByWork;
      this.rawEdgeWhileByWork = rawEdgeWhileByWork;
      this.vfbReservedByWork = vfbReservedByWork;
      this.hmiOrgExecPermitOpt = hmiOrgExecPermitOpt;
      this.hmiAnyExecPermitOpt = hmiAnyExecPermitOpt;
      this.EdgeGroup = ed;
    }
  }
}
