/*
 * Closure classes that the code generator passes to F# list functions while it builds boolean
 * condition trees for a work's token, start and transfer logic. HasTokTreeBuilder holds a large
 * set of generation state. For each peer id it picks a has-token symbol and hands it to
 * BuildGoingTree, then passes the resulting going tree to BuildHasTokPeerTree. Other classes fold
 * trees with OrTrees or vbAnd, or filter and project endpoints, edge groups, mutex pairs and
 * call-spec tuples against a captured work. Several of them compare orderIndex[pid] with uIdx to
 * decide whether a peer is ordered before the current unit.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;


namespace Melronor.Codegen{
public static partial class VendorUserFbIr
{
  internal sealed partial class HasTokTreeBuilder : FSharpFunc<string, VendorBoolTree>
  {
    /// <summary>
    /// Stores references only. The FSharpRef counters such as nextHmiBoolIdx and scratchIdx, and
    /// collections such as mainStmts, globals and usedNames, are the caller's own objects, so
    /// anything BuildHasTokPeerTree writes through them is seen by the caller and by every other
    /// builder made from the same values. w is the work being generated and uIdx its position in
    /// the orderIndex sequence.
    /// </summary>
    internal HasTokTreeBuilder(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string globalGateSym, string hmiAutoExecPermit, Dictionary<string, string> workSid, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTailSnap, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wHasTok, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, Dictionary<string, List<string>> incomingCallGrants, bool isV2FractalCallKernel, FSharpMap<string, IrWork> workById, FSharpSet<string> originReachableHelperIds, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, Dictionary<string, VendorBoolTree> whenTreeByWork, Dictionary<string, VendorBoolTree> whileTreeByWork, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork, Dictionary<string, bool> hasCmdOrCallByWork, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<int, VendorBoolTree> edgeFireTree, Dictionary<string, VendorBoolTree> startTreeByWork, Dictionary<string, VendorBoolTree> callRearmTreeByWork, FSharpSet<string> nonArbEligTrackedWorkIds, Dictionary<string, string> vfbEligSymByWork, Dictionary<string, string> vfbCandFeasPinByWork, Dictionary<Tuple<string, string>, VendorBoolTree> vfbBeatsCache, FSharpMap<string, int> orderIndex, Dictionary<string, string> hasTokSnapSym, IrWork w, int uIdx)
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
      this.globalGateSym = globalGateSym;
      this.hmiAutoExecPermit = hmiAutoExecPermit;
      this.workSid = workSid;
      this.productFieldsByName = productFieldsByName;
      this.tokMeasByName = tokMeasByName;
      this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
      this.tokValSymToMeasSym = tokValSymToMeasSym;
      this.wGoingSnap = wGoingSnap;
      this.wFinishSnap = wFinishSnap;
      this.wTailSnap = wTailSnap;
      this.wFaultHs03 = wFaultHs03;
      this.wHasTok = wHasTok;
      this.allEntries = allEntries;
      this.snap16Emitted = snap16Emitted;
      this.obsArrCache = obsArrCache;
      this.currentTokenWorkIdOpt = currentTokenWorkIdOpt;
      this.useCmdTokenView = useCmdTokenView;
      this.cmdEffTokByWorkField = cmdEffTokByWorkField;
      this.effTokByWorkField = effTokByWorkField;
      this.totalMathTrapCount = totalMathTrapCount;
      this.activeTrapBucketOpt = activeTrapBucketOpt;
      this.b1ImmediateFaultTerms = b1ImmediateFaultTerms;
      this.edgeMemMap = edgeMemMap;
      this.incomingCallGrants = incomingCallGrants;
      this.isV2FractalCallKernel = isV2FractalCallKernel;
      this.workById = workById;
      this.originReachableHelperIds = originReachableHelperIds;
      this.hmiOrgExecPermitOpt = hmiOrgExecPermitOpt;
      this.hmiAnyExecPermitOpt = hmiAnyExecPermitOpt;
      this.whenTreeByWork = whenTreeByWork;
      this.whileTreeByWork = whileTreeByWork;
      this.v2WillCompleteB3 = v2WillCompleteB3;
      this.v2HasPosTailByWork = v2HasPosTailByWork;
      this.incomingRawByWork = incomingRawByWork;
      this.hasCmdOrCallByWork = hasCmdOrCallByWork;
      this.explicitPeersByWork = explicitPeersByWork;
      this.edgeFireTree = edgeFireTree;
      this.startTreeByWork = startTreeByWork;
      this.callRearmTreeByWork = callRearmTreeByWork;
      this.nonArbEligTrackedWorkIds = nonArbEligTrackedWorkIds;
      this.vfbEligSymByWork = vfbEligSymByWork;
      this.vfbCandFeasPinByWork = vfbCandFeasPinByWork;
      this.vfbBeatsCache = vfbBeatsCache;
      this.orderIndex = orderIndex;
      this.hasTokSnapSym = hasTokSnapSym;
      this.w = w;
      this.uIdx = uIdx;
    }
    /// <summary>
    /// Called once per peer id. It resolves which has-token symbol stands for that peer at this
    /// point in the ordering, then builds the peer tree for w. A fresh going tree is computed on
    /// every call; none is cached.
    /// </summary>
    public override VendorBoolTree Invoke(string pid)
    {
      string a;
      string b = null;
      string c;
      // The && short-circuits, so orderIndex[pid] is only read when a snapshot symbol exists. A
      // missing orderIndex key throws KeyNotFoundException. Example: uIdx 5, a peer at index 3
      // with a snapshot entry uses the snapshot, while a peer at index 7 falls back to wHasTok.
      if (this.hasTokSnapSym.TryGetValue(pid, out b) && this.orderIndex[pid] < this.uIdx)
      {
        c = b;
      }
      else
      {
        // Used when the peer has no snapshot or is ordered at or after this unit. A peer absent
        // from wHasTok throws KeyNotFoundException here.
        c = this.wHasTok[pid];
      }
      a = c;
      // The selected symbol a goes only into BuildGoingTree, which is evaluated first and becomes
      // the final argument. wTailSnap, incomingCallGrants, the v2 maps and edgeFireTree feed only
      // that inner call. The outer call receives the shared counters and option refs that it may
      // advance.
      return VendorUserFbIr.BuildHasTokPeerTree(this.policy, this.enforceVendorNumericProfile, this.ir, this.isXgiReadable, this.ioPlan, this.usedNames, this.globals, this.externalsUsed, this.mainStmts, this.globalGateSym, this.hmiAutoExecPermit, this.workSid, this.productFieldsByName, this.tokMeasByName, this.notApplicableOrUnmeasuredFields, this.tokValSymToMeasSym, this.wGoingSnap, this.wFinishSnap, this.wFaultHs03, this.allEntries, this.obsArrCache, this.cmdEffTokByWorkField, this.effTokByWorkField, this.b1ImmediateFaultTerms, this.edgeMemMap, this.workById, this.originReachableHelperIds, this.whenTreeByWork, this.whileTreeByWork, this.startTreeByWork, this.callRearmTreeByWork, this.nonArbEligTrackedWorkIds, this.vfbEligSymByWork, this.vfbCandFeasPinByWork, this.vfbBeatsCache, this.nextHmiBoolIdx, this.nextHmiWordIdx, this.scratchIdx, this.snap16Emitted, this.currentTokenWorkIdOpt, this.useCmdTokenView, this.totalMathTrapCount, this.activeTrapBucketOpt, this.hmiOrgExecPermitOpt, this.hmiAnyExecPermitOpt, this.w.Id, pid, VendorUserFbIr.BuildGoingTree(this.wGoingSnap, this.wFinishSnap, this.wTailSnap, this.incomingCallGrants, this.isV2FractalCallKernel, this.v2WillCompleteB3, this.v2HasPosTailByWork, this.incomingRawByWork, this.hasCmdOrCallByWork, this.explicitPeersByWork, this.edgeFireTree, this.w.Id, pid, a));
    }
  }

  /// <summary>
  /// Two-argument OR combiner used when a list of trees is folded or reduced into one disjunction.
  /// </summary>
  internal sealed class BoolTreeOrCombiner5 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    internal BoolTreeOrCombiner5() { }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.OrTrees(a, b);
    }
    /// <summary>
    /// Holds no state, so one shared instance serves every fold.
    /// </summary>
    internal static readonly VendorUserFbIr.BoolTreeOrCombiner5 Instance = new VendorUserFbIr.BoolTreeOrCombiner5();
  }

  /// <summary>
  /// Predicate that keeps every string except the captured one. Example: with Value "W1", "W2"
  /// passes and "W1" is dropped.
  /// </summary>
  internal sealed class NotEqualToStringPredicate : FSharpFunc<string, bool>
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    public string Value;
    internal NotEqualToStringPredicate(string x)
    {
      this.Value = x;
    }
    public override bool Invoke(string y)
    {
      // Ordinal comparison via string.Equals; a null Value rejects only a null argument.
      return !string.Equals(this.Value, y);
    }
  }

  /// <summary>
  /// Maps a mutex pair to the peer on the other side of the captured work. Collecting over all
  /// mutexes this way yields the work's mutex peers.
  /// </summary>
  internal sealed class MutexPeerSelector : FSharpFunc<IrMutex, FSharpList<string>>
  {
    public IrWork Work;
    internal MutexPeerSelector(IrWork w)
    {
      this.Work = w;
    }
    public override FSharpList<string> Invoke(IrMutex m)
    {
      // Left is tested first. Pair (A,B) gives [B] for work A and [A] for work B, and a pair that
      // does not mention the work gives an empty list, which adds nothing when results are
      // concatenated.
      if (string.Equals(m.Left, this.Work.Id))
      {
        return FSharpList<string>.Cons(m.Right, FSharpList<string>.Empty);
      }
      else
      {
        if (string.Equals(m.Right, this.Work.Id))
        {
          return FSharpList<string>.Cons(m.Left, FSharpList<string>.Empty);
        }
        else
        {
          return FSharpList<string>.Empty;
        }
      }
    }
  }

  /// <summary>
  /// Another stateless OR combiner with the same behaviour as BoolTreeOrCombiner5.
  /// </summary>
  internal sealed class BoolTreeOrAccumulator : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    internal BoolTreeOrAccumulator() { }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly VendorUserFbIr.BoolTreeOrAccumulator Instance = new VendorUserFbIr.BoolTreeOrAccumulator();
  }

  /// <summary>
  /// For one peer it yields the atoms describing that peer's going and started state. The list
  /// holds two atoms, or three when a jog grant exists.
  /// </summary>
  internal sealed class GoingStartedTreeBuilder : FSharpFunc<string, FSharpList<VendorBoolTree>>
  {
    public Dictionary<string, string> wGoing;
    public Dictionary<string, string> wGoingSnap;
    public Dictionary<string, string> wStarted;
    public Dictionary<string, string> wJogGrant;
    public FSharpMap<string, int> orderIndex;
    public Dictionary<string, string> preStartSym;
    public Dictionary<string, string> preJogGrantSym;
    public int uIdx;
    internal GoingStartedTreeBuilder(Dictionary<string, string> wGoing, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wStarted, Dictionary<string, string> wJogGrant, FSharpMap<string, int> orderIndex, Dictionary<string, string> preStartSym, Dictionary<string, string> preJogGrantSym, int uIdx)
    {
      this.wGoing = wGoing;
      this.wGoingSnap = wGoingSnap;
      this.wStarted = wStarted;
      this.wJogGrant = wJogGrant;
      this.orderIndex = orderIndex;
      this.preStartSym = preStartSym;
      this.preJogGrantSym = preJogGrantSym;
      this.uIdx = uIdx;
    }
    public override FSharpList<VendorBoolTree> Invoke(string pid)
    {
      VendorBoolTree e;
      // Peers ordered before this unit use the live going symbol, and peers at or after it use the
      // going snapshot. Example: uIdx 4, peer index 2 reads wGoing, peer index 6 reads wGoingSnap.
      // A peer missing from the chosen map throws.
      if (this.orderIndex[pid] < this.uIdx)
      {
        e = VendorBoolTree.NewVBAtom(true, this.wGoing[pid]);
      }
      else
      {
        e = VendorBoolTree.NewVBAtom(true, this.wGoingSnap[pid]);
      }
      VendorBoolTree a = e;
      FSharpList<VendorBoolTree> b;
      // An F# None is null in C#, so no jog-grant atom adds nothing to the list.
      FSharpOption<VendorBoolTree> c = VendorUserFbIr.FindJogGrantAtom(this.wJogGrant, this.orderIndex, this.preJogGrantSym, this.uIdx, pid);
      FSharpList<VendorBoolTree> f;
      if (c == null)
      {
        f = FSharpList<VendorBoolTree>.Empty;
      }
      else
      {
        FSharpOption<VendorBoolTree> d = c;
        f = FSharpList<VendorBoolTree>.Cons(d.Value, FSharpList<VendorBoolTree>.Empty);
      }
      b = f;
      // The result is ordered going, started, then the optional jog grant. ResolveStartedAtom
      // receives the same ordering inputs, so it makes its own choice between the pre-start and
      // live symbols.
      return Operators.op_Append(FSharpList<VendorBoolTree>.Cons(a, FSharpList<VendorBoolTree>.Cons(VendorUserFbIr.ResolveStartedAtom(this.wStarted, this.orderIndex, this.preStartSym, this.uIdx, pid), FSharpList<VendorBoolTree>.Empty)), b);
    }
  }

  /// <summary>
  /// Bound to one edge group and applied to each of its target endpoints. Only exit-role targets
  /// can produce a tree.
  /// </summary>
  internal sealed class ExitEdgeFireTreeMapper : FSharpFunc<EndpointItem, FSharpOption<VendorBoolTree>>
  {
    public Dictionary<int, VendorBoolTree> edgeFireTree;
    public FSharpMap<string, int> orderIndex;
    public FSharpMap<string, Tuple<string, string>> hasTokSymLookup;
    public int uIdx;
    public IrEdgeGroup EdgeGroup;
    internal ExitEdgeFireTreeMapper(Dictionary<int, VendorBoolTree> edgeFireTree, FSharpMap<string, int> orderIndex, FSharpMap<string, Tuple<string, string>> hasTokSymLookup, int uIdx, IrEdgeGroup ed)
    {
      this.edgeFireTree = edgeFireTree;
      this.orderIndex = orderIndex;
      this.hasTokSymLookup = hasTokSymLookup;
      this.uIdx = uIdx;
      this.EdgeGroup = ed;
    }
    public override FSharpOption<VendorBoolTree> Invoke(EndpointItem t)
    {
      EndpointRole a = t.Role;
      // EndpointRole is compared with F# generic equality, so the union case decides the match.
      if (a.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer))
      {
        VendorBoolTree b = null;
        // The lookup depends only on the group's EdgeIndex and not on the target. Every exit
        // target of one group therefore yields a rewritten copy of the same fire tree.
        if (this.edgeFireTree.TryGetValue(this.EdgeGroup.EdgeIndex, out b))
        {
          // Token atoms in the fire tree are rewritten against orderIndex and hasTokSymLookup
          // relative to uIdx before they are returned.
          return FSharpOption<VendorBoolTree>.Some(VendorUserFbIr.RewriteTokenAtoms(this.orderIndex, this.hasTokSymLookup, this.uIdx, b));
        }
        else
        {
          // None here, and for non-exit targets, makes ListModule.Choose drop the endpoint.
          return null;
        }
      }
      else
      {
        return null;
      }
    }
  }

  /// <summary>
  /// Applied per edge group. A group without an edgeFireTree entry, or without exit targets,
  /// contributes an empty list.
  /// </summary>
  internal sealed class EdgeTargetTreeChooser : FSharpFunc<IrEdgeGroup, FSharpList<VendorBoolTree>>
  {
    public Dictionary<int, VendorBoolTree> edgeFireTree;
    public FSharpMap<string, int> orderIndex;
    public FSharpMap<string, Tuple<string, string>> hasTokSymLookup;
    public int uIdx;
    internal EdgeTargetTreeChooser(Dictionary<int, VendorBoolTree> edgeFireTree, FSharpMap<string, int> orderIndex, FSharpMap<string, Tuple<string, string>> hasTokSymLookup, int uIdx)
    {
      this.edgeFireTree = edgeFireTree;
      this.orderIndex = orderIndex;
      this.hasTokSymLookup = hasTokSymLookup;
      this.uIdx = uIdx;
    }
    public override FSharpList<VendorBoolTree> Invoke(IrEdgeGroup ed)
    {
      // A new mapper is created for each group so that it captures that group's EdgeIndex.
      return ListModule.Choose(new ExitEdgeFireTreeMapper(this.edgeFireTree, this.orderIndex, this.hasTokSymLookup, this.uIdx, ed), ed.Targets);
    }
  }

  /// <summary>
  /// Ordinal test of whether an endpoint refers to the captured work by id.
  /// </summary>
  internal sealed class EndpointRefMatchesWork2 : FSharpFunc<EndpointItem, bool>
  {
    public IrWork Work;
    internal EndpointRefMatchesWork2(IrWork w)
    {
      this.Work = w;
    }
    public override bool Invoke(EndpointItem s)
    {
      return string.Equals(s.Ref, this.Work.Id);
    }
  }

  /// <summary>
  /// Selects transfer edge groups in which the captured work is one of the sources.
  /// </summary>
  internal sealed class TransferSourceMatchesWork : FSharpFunc<IrEdgeGroup, bool>
  {
    public IrWork Work;
    internal TransferSourceMatchesWork(IrWork w)
    {
      this.Work = w;
    }
    public override bool Invoke(IrEdgeGroup ed)
    {
      // Non-transfer groups return false without scanning their sources. Transfer groups match
      // when at least one source Ref equals the work id.
      if (ed.IsTransfer)
      {
        return ListModule.Exists(new EndpointRefMatchesWork2(this.Work), ed.Sources);
      }
      else
      {
        return false;
      }
    }
  }

  /// <summary>
  /// Stateless OR combiner used as a reducer.
  /// </summary>
  internal sealed class BoolTreeOrReducer : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    internal BoolTreeOrReducer() { }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly VendorUserFbIr.BoolTreeOrReducer Instance = new VendorUserFbIr.BoolTreeOrReducer();
  }

  /// <summary>
  /// Stateless OR combiner used as a folder.
  /// </summary>
  internal sealed class BoolTreeOrFolder2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    internal BoolTreeOrFolder2() { }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly VendorUserFbIr.BoolTreeOrFolder2 Instance = new VendorUserFbIr.BoolTreeOrFolder2();
  }

  /// <summary>
  /// Filters call-spec tuples down to those whose helper is the captured work. System.Tuple nests
  /// the eighth and later fields in Rest, which holds the last three symbols.
  /// </summary>
  internal sealed class CallSpecSourceMatchesWork : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, bool>
  {
    public IrWork Work;
    internal CallSpecSourceMatchesWork(IrWork w)
    {
      this.Work = w;
    }
    public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
    {
      IrWork helper = tupledArg.Item1;
      IrCallSpec cs = tupledArg.Item2;
      IrWork caller = tupledArg.Item3;
      IrWork fbWork = tupledArg.Item4;
      string callerT0 = tupledArg.Item5;
      string callerGoing = tupledArg.Item6;
      string callerActive = tupledArg.Item7;
      string callConsumed = tupledArg.Rest.Item1;
      string helperGrant = tupledArg.Rest.Item2;
      string eligSym = tupledArg.Rest.Item3;
      // The match is decided by the helper's Id alone.
      return string.Equals(helper.Id, this.Work.Id);
    }
  }

  /// <summary>
  /// Two-argument AND combiner that joins trees with vbAnd into a conjunction.
  /// </summary>
  internal sealed class BoolTreeAndCombiner5 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    internal BoolTreeAndCombiner5() { }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly VendorUserFbIr.BoolTreeAndCombiner5 Instance = new VendorUserFbIr.BoolTreeAndCombiner5();
  }

  /// <summary>
  /// Maps each call-spec tuple to an atom on its call-consumed symbol, which is the first field of
  /// the nested Rest tuple.
  /// </summary>
  internal sealed class RestItemTreeSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, VendorBoolTree>
  {
    internal RestItemTreeSelector() { }
    public override VendorBoolTree Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
    {
      IrWork helper = tupledArg.Item1;
      IrCallSpec cs = tupledArg.Item2;
      IrWork caller = tupledArg.Item3;
      IrWork fbWork = tupledArg.Item4;
      string callerT0 = tupledArg.Item5;
      string callerGoing = tupledArg.Item6;
      string callerActive = tupledArg.Item7;
      string callConsumed = tupledArg.Rest.Item1;
      string helperGrant = tupledArg.Rest.Item2;
      string eligSym = tupledArg.Rest.Item3;
      // The atom is built with the flag true, the same flag every atom in this file uses.
      return VendorBoolTree.NewVBAtom(true, callConsumed);
    }
    internal static readonly VendorUserFbIr.RestItemTreeSelector Instance = new VendorUserFbIr.RestItemTreeSelector();
  }

  /// <summary>
  /// Stateless AND combiner for reducing a non-empty list of trees.
  /// </summary>
  internal sealed class BoolTreeAndReducer : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
  {
    internal BoolTreeAndReducer() { }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
    {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly VendorUserFbIr.BoolTreeAndReducer Instance = new VendorUserFbIr.BoolTreeAndReducer();
  }

  /// <summary>
  /// Sort key for (edge group, refs) pairs. Negating EdgeIndex makes an ascending sort yield
  /// descending edge order. Example: indices 2, 7 and 4 give keys -2, -7 and -4, so the groups come
  /// out as 7, 4, 2.
  /// </summary>
  internal sealed class NegatedEdgeIndexKey : FSharpFunc<Tuple<IrEdgeGroup, FSharpList<string>>, int>
  {
    internal NegatedEdgeIndexKey() { }
    public override int Invoke(Tuple<IrEdgeGroup, FSharpList<string>> tupledArg)
    {
      IrEdgeGroup e = tupledArg.Item1;
      FSharpList<string> _ = tupledArg.Item2;
      return -e.EdgeIndex;
    }
    internal static readonly VendorUserFbIr.NegatedEdgeIndexKey Instance = new VendorUserFbIr.NegatedEdgeIndexKey();
  }

  /// <summary>
  /// Comparer for sorting ids independently of culture, so the order is the same on every machine.
  /// Example: "B" (66) sorts before "a" (97).
  /// </summary>
  internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
  {
    internal OrdinalStringComparer() { }
    public override int Invoke(string a, string b)
    {
      return global::System.StringComparer.Ordinal.Compare(a, b);
    }
    internal static readonly VendorUserFbIr.OrdinalStringComparer Instance = new VendorUserFbIr.OrdinalStringComparer();
  }

  /// <summary>
  /// Projects an endpoint to its referenced id.
  /// </summary>
  internal sealed class EndpointRefSelector5 : FSharpFunc<EndpointItem, string>
  {
    internal EndpointRefSelector5() { }
    public override string Invoke(EndpointItem s)
    {
      return s.Ref;
    }
    internal static readonly VendorUserFbIr.EndpointRefSelector5 Instance = new VendorUserFbIr.EndpointRefSelector5();
  }

  /// <summary>
  /// Keeps endpoints that are not dropped, that have a token root and whose work is not an origin
  /// work.
  /// </summary>
  internal sealed class NonOriginTokenEndpointFilter : FSharpFunc<EndpointItem, bool>
  {
    public Dictionary<string, string> wTokenRoot;
    public FSharpMap<string, IrWork> workById;
    internal NonOriginTokenEndpointFilter(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> workById)
    {
      this.wTokenRoot = wTokenRoot;
      this.workById = workById;
    }
    public override bool Invoke(EndpointItem s)
    {
      EndpointRole a = s.Role;
      // The workById lookup runs only after ContainsKey succeeds. An id present in wTokenRoot but
      // absent from workById still throws KeyNotFoundException.
      if (!a.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer) && this.wTokenRoot.ContainsKey(s.Ref))
      {
        return !this.workById[s.Ref].IsOriginWork;
      }
      else
      {
        return false;
      }
    }
  }

  internal sealed partial class SortedSourceRefs : FSharpFunc<IrEdgeGroup, FSharpOption<Tuple<IrEdgeGroup, FSharpList<string>>>>
  {
    public Dictionary<string, string> wTokenRoot;
    public FSharpMap<string, IrWork> workById;
    /// <summary>
    /// Stores references to both maps, so changes the caller makes to wTokenRoot later are visible
    /// to this instance.
    /// </summary>
    internal SortedSourceRefs(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> workById)
    {
      this.wTokenRoot = wTokenRoot;
      this.workById = workById;
    }
  }
}
}
