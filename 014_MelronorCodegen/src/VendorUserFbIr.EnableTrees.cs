/*
 * Works out enable-related facts for IR works: whether a work latches, which action policy it
 * takes from the calls that target it, which works are reachable from origin works, and the
 * boolean contact condition over a work's inputs. The two policy helpers read a shared map from
 * target work id to call tuples and do not change it. BuildContactCondition caches each work's
 * input trees in precompiledWorkInChecks by work id, so later calls for the same work reuse the
 * first result. BuildEnableTrees only repackages its arguments and forwards them to
 * BuildInputSampling.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
  /// <summary>
  /// An explicit ActionLatch on the work settles the answer at once. Otherwise the result is
  /// whether any call aimed at w.Id passes the CallLiftContext predicate built from ir and w. A
  /// work with no entry in callsByTargetAll is not latching.
  /// </summary>
  internal static bool HasLatchingCaller(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String, String, String>>>> callsByTargetAll,
    IrWork w)
  {
    if (w.ActionPolicy is ActionPolicy.ActionLatch) { return true; }
    var targetedCalls = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String, String, String>>>>(w.Id, callsByTargetAll);
    if (targetedCalls == null) { return false; }
    return ListModule.Exists<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String, String, String>>>(
      new CallLiftContext(ir, w), targetedCalls.Value);
  }

  internal static ActionPolicy ResolveActionPolicy(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String, String, String>>>> callsByTargetAll,
    IrWork w)
  {
    // Only the default policy (ActionNormal with a null payload) is open to rvelteria from
    // callers; any explicitly set policy is returned unchanged.
    if (w.ActionPolicy.Equals(ActionPolicy.NewActionNormal(null), LanguagePrimitives.GenericEqualityComparer) == false)
    { return w.ActionPolicy; }
    var targetedCalls = MapModule.TryFind<string, FSharpList<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String, String, String>>>>(w.Id, callsByTargetAll);
    if (targetedCalls == null) { return w.ActionPolicy; }
    // Only calls kept by LiftReachabilityFilter, built from ir and w, take part, so callers it
    // rejects cannot change the policy.
    var cfgDown = ListModule.Filter<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String, String, String>>>(
      new LiftReachabilityFilter(ir, w), targetedCalls.Value);
    // ActionOptSelector maps each call to an optional policy, and calls that yield none are
    // dropped, so projected can be shorter than cfgDown or empty.
    var projected = ListModule.Choose<Tuple<IrWork, IrCallSpec, IrWork, IrWork, String, String, String, Tuple<String, String, String>>, ActionPolicy>(
      ActionOptSelector.Instance, cfgDown);
    // A latch outranks list order. For projections [P1, L, P2], where only L passes
    // ActionLatchTest, L is returned. For [P1, P2] with no latch, P1 is returned.
    var latched = ListModule.TryFind<ActionPolicy>(
      ActionLatchTest.Instance, projected);
    if (latched != null) { return latched.Value; }
    var anyPoll = ListModule.TryHead<ActionPolicy>(projected);
    // The order of the list in callsByTargetAll decides which non-latch policy wins. An empty
    // projection keeps the work's own default policy.
    return anyPoll != null ? anyPoll.Value : w.ActionPolicy;
  }
  /// <summary>
  /// Binding inputs are grouped into one InputBindingContext: policy, ioPlan, the name sets,
  /// globals, all six index counters and the owner identity. The HMI counters are also passed to
  /// BuildInputSampling directly, so both paths share the same FSharpRef cells. The auto in/out
  /// counters reach it only through the context.
  /// </summary>
  internal static Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>> BuildEnableTrees(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir,
    bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed,
    List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName,
    HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym,
    Dictionary<string, string> wFinishSnap, Dictionary<string, string> inputChannelSyms,
    Dictionary<string, string> sampleValidByInSym,
    Dictionary<string, string> sampleValidVarByInSym,
    List<Tuple<string, string>> sampleValidDeferredInit,
    Dictionary<string, string> prevSampleValidByInSym,
    Dictionary<string, string> prevRawValByInSym,
    List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates,
    FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache,
    Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField,
    Dictionary<Tuple<string, string>, string> effTokByWorkField,
    List<VendorBoolTree> b1ImmediateFaultTerms,
    Dictionary<string, string> edgeMemMap,
    Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx,
    Microsoft.FSharp.Core.FSharpRef<int> nextAutoInBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextAutoInWordIdx,
    Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutWordIdx,
    Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted,
    FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt,
    FSharpRef<bool> useCmdTokenView,
    FSharpRef<int> totalMathTrapCount,
    FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt,
    string evalScope,
    string ownerSid, string ownerName,
    FSharpList<AstInputSpec> inputs)
  {
    return BuildInputSampling(
         policy,
         enforceVendorNumericProfile,
         ir,
         isXgiReadable, ioPlan, usedNames, globals, externalsUsed,
         mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields,
         tokValSymToMeasSym, wFinishSnap,
         inputChannelSyms,
         sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit,
         prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates,
         allEntries, obsArrCache,
         cmdEffTokByWorkField, effTokByWorkField,
         b1ImmediateFaultTerms, edgeMemMap,
         nextHmiBoolIdx, nextHmiWordIdx,
         scratchIdx, snap16Emitted,
         currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt,
         evalScope,
         new InputBindingContext(policy, ioPlan, usedNames, globals, externalsUsed,
                   nextHmiBoolIdx, nextHmiWordIdx,
                   nextAutoInBoolIdx, nextAutoInWordIdx,
                   nextAutoOutBoolIdx, nextAutoOutWordIdx,
                   ownerSid, ownerName),
         inputs);
  }


  /// <summary>
  /// Computes a fixpoint over works and edges, seeded with the origin works. For example, origin A
  /// calls B and an edge runs from B to C. In the first pass the work loop adds B, and the edge
  /// loop in the same pass then sees B and adds C. A second pass expands C and ends when nothing
  /// new is added.
  /// </summary>
  internal static FSharpSet<string> CollectReachableWorkIds(ControlProjectIr ir, Unit unitVar)
  {
    // Ordinal comparison makes ids case-sensitive. The set holds call target ids, observe ids and
    // edge endpoint refs together.
    var reachable = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
    foreach (var o in ir.Works)
      if (o.IsOriginWork) { reachable.Add(o.Id); }
    bool changed = true;
    while (changed)
    {
      changed = false;
      // Expand: call targets and observed works of reachable works become reachable
      foreach (var w in ir.Works)
      {
        if (!reachable.Contains(w.Id)) { continue; }
        foreach (var c in w.CallBindings)
        {
          // HashSet.Add returns false for ids already present, so changed is set only when the set
          // really grows. Since the set only grows over a finite set of ids, the loop terminates.
          if (!string.IsNullOrEmpty(c.TargetWorkId) && reachable.Add(c.TargetWorkId)) { changed = true; }
          var obsOpt = c.ObserveWorkIdOpt;
          if (obsOpt != null && !string.IsNullOrEmpty(obsOpt.Value) && reachable.Add(obsOpt.Value)) { changed = true; }
        }
      }
      // Expand: any edge with a Source already reachable contributes its
      // non-exit Targets to the reachable set. Explicit-reset edges do not
      // propagate here.
      foreach (var e in ir.Edges)
      {
        // Explicit-reset edges are skipped even when their sources are reachable.
        if (e.IsExplicitReset) { continue; }
        if (!ListModule.Exists<EndpointItem>(new EndpointInSetPredicate(reachable), e.Sources)) { continue; }
        foreach (var t in e.Targets)
          if (!EndpointRole.ExitRole.Equals(t.Role, LanguagePrimitives.GenericEqualityComparer) && reachable.Add(t.Ref)) { changed = true; }
      }
    }
    // The result is derived from ir.Works through ReachableNonOriginFilter and WorkIdSelector2,
    // not copied from the raw set.
    return new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdSelector2.Instance,
      ListModule.Filter<IrWork>(new ReachableNonOriginFilter(reachable), ir.Works)));
  }
  internal static FSharpOption<VendorBoolTree> BuildContactCondition(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir,
    bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed,
    List<VendorNetStmt> mainStmts, Dictionary<string, string> workSid,
    Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName,
    HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym,
    Dictionary<string, string> wFinishSnap,
    Dictionary<string, string> inputChannelSyms, Dictionary<string, string> sampleValidByInSym,
    Dictionary<string, string> sampleValidVarByInSym,
    List<Tuple<string, string>> sampleValidDeferredInit,
    Dictionary<string, string> prevSampleValidByInSym,
    Dictionary<string, string> prevRawValByInSym,
    List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates,
    FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache,
    Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField,
    Dictionary<Tuple<string, string>, string> effTokByWorkField,
    List<VendorBoolTree> b1ImmediateFaultTerms,
    Dictionary<string, string> edgeMemMap,
    Dictionary<string, Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>> precompiledWorkInChecks,
    Microsoft.FSharp.Core.FSharpRef<int> nextHmiBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextHmiWordIdx,
    Microsoft.FSharp.Core.FSharpRef<int> nextAutoInBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextAutoInWordIdx,
    Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutBoolIdx, Microsoft.FSharp.Core.FSharpRef<int> nextAutoOutWordIdx,
    Microsoft.FSharp.Core.FSharpRef<int> scratchIdx, Microsoft.FSharp.Core.FSharpRef<bool> snap16Emitted,
    FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt,
    FSharpRef<bool> useCmdTokenView,
    FSharpRef<int> totalMathTrapCount,
    FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt,
    IrWork w)
  {
    var spec = StructuredIoSpec.parseSpecs(w.IoSpecs);
    // An empty input list means there is no contact condition, and null is F# None.
    if (spec.Inputs.TailOrNull == null) { return null; }
    Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>> aInput;
    // On a cache miss the trees are built under RunWithPlainTokenView with this work's id as the
    // current token work. They are then stored under w.Id, so each work's trees are built once per
    // cache.
    if (!precompiledWorkInChecks.TryGetValue(w.Id, out aInput))
    { aInput = RunWithPlainTokenView<Tuple<VendorBoolTree, VendorBoolTree, FSharpFunc<Unit, VendorBoolTree>, FSharpFunc<Unit, VendorBoolTree>, FSharpList<string>>>(
          currentTokenWorkIdOpt, useCmdTokenView, FSharpOption<string>.Some(w.Id),
          new DeferredFaultTreeBuilder(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed,
          mainStmts, workSid, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields,
          tokValSymToMeasSym,
          wFinishSnap,
          inputChannelSyms,
          sampleValidByInSym, sampleValidVarByInSym, sampleValidDeferredInit,
          prevSampleValidByInSym, prevRawValByInSym, deferredScanEndUpdates,
          allEntries, obsArrCache,
          cmdEffTokByWorkField, effTokByWorkField,
          b1ImmediateFaultTerms, edgeMemMap,
          nextHmiBoolIdx, nextHmiWordIdx,
          nextAutoInBoolIdx, nextAutoInWordIdx,
          nextAutoOutBoolIdx, nextAutoOutWordIdx,
          scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView,
          totalMathTrapCount, activeTrapBucketOpt, w, spec));
      precompiledWorkInChecks[w.Id] = aInput; }
    var aParam = aInput;
    VendorBoolTree risingTree = aParam.Item2;
    VendorBoolTree levelTree = aParam.Item1;
    // Item2 of the cached tuple is used as the rising tree and Item1 as the level tree.
    if (spec.ContactOpt != null)
    { var c = spec.ContactOpt;
      // The comparisons are ordinal and case-sensitive. "rise" and "fall" produce no condition at
      // all.
      if (string.Equals(c.Value, "rise") || string.Equals(c.Value, "fall"))
      { return null; }
      // "nc" produces rising AND NOT level.
      if (string.Equals(c.Value, "nc"))
      { return FSharpOption<VendorBoolTree>.Some(vbAnd(risingTree, vbNot(levelTree))); } }
    // This covers a missing contact and any value other than rise, fall or nc: the result is
    // rising AND level.
    return FSharpOption<VendorBoolTree>.Some(vbAnd(risingTree, levelTree));
  }
}
