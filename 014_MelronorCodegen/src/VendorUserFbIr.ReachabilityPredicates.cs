/*
 * Supplies small F# function objects that the VendorUserFbIr generator passes to list, set and map
 * functions as predicates, folders and key selectors. The edge-group filters take a shared set of
 * reachable ids and test an edge group's Sources and Targets for member refs;
 * PeerWorkBlockedPredicate runs ReachableEdgeToWorkPredicate over every edge group, and that
 * predicate in turn uses WorkRefMatcher and ReachableTargetMatcher. The OR and AND combiners are
 * stateless static singletons that fold VendorBoolTree lists through OrTrees or vbAnd.
 * OriginPostureRoundResolver turns one API round into an optional start condition built from a
 * command-input atom and HMI permit atoms. Each object keeps references to the collections it was
 * given, so it reads their contents at the moment Invoke runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using OptimizedClosures = Microsoft.FSharp.Core.OptimizedClosures;
using CallSite = System.Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, System.Tuple<string, string, string>>;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr {
  internal sealed partial class CurrentRefHolder : FSharpFunc<EndpointItem, bool> {
    /// <summary>
    /// Keeps the ref id that endpoints are compared against.
    /// </summary>
    internal CurrentRefHolder(string cur) {
      this.cur = cur;
    }
    /// <summary>
    /// Uses ordinal string equality, so a null Ref matches only a null cur.
    /// </summary>
    public override bool Invoke(EndpointItem s) {
      return string.Equals(s.Ref, cur);
    }
  }

  /// <summary>
  /// Two-argument closure, so a fold can call Invoke(a, b) directly instead of applying one
  /// argument at a time.
  /// </summary>
  [Serializable]
  internal sealed class OrCombinerA : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    internal OrCombinerA() {
    }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
      return VendorUserFbIr.OrTrees(a, b);
    }
    /// <summary>
    /// The combiner holds no state, so this one shared instance serves every fold.
    /// </summary>
    internal static readonly OrCombinerA OrCombinerAInstance = new OrCombinerA();
  }

  /// <summary>
  /// Selects the endpoints that point at one particular work, by comparing Ref with the work's Id.
  /// </summary>
  [Serializable]
  internal sealed class WorkRefMatcher : FSharpFunc<EndpointItem, bool> {
    public IrWork rw;
    internal WorkRefMatcher(IrWork rw) {
      this.rw = rw;
    }
    public override bool Invoke(EndpointItem s) {
      return string.Equals(s.Ref, rw.Id);
    }
  }

  /// <summary>
  /// Tests an edge target's Ref against the reachable-id set captured at construction.
  /// </summary>
  [Serializable]
  internal sealed class ReachableTargetMatcher : FSharpFunc<EndpointItem, bool> {
    public HashSet<string> reach;
    internal ReachableTargetMatcher(HashSet<string> reach) {
      this.reach = reach;
    }
    public override bool Invoke(EndpointItem t) {
      return reach.Contains(t.Ref);
    }
  }

  /// <summary>
  /// Finds the ordinary edges that leave work rw and land on a reachable node.
  /// </summary>
  [Serializable]
  internal sealed class ReachableEdgeToWorkPredicate : FSharpFunc<IrEdgeGroup, bool> {
    public HashSet<string> reach;
    public IrWork rw;
    internal ReachableEdgeToWorkPredicate(HashSet<string> reach, IrWork rw) {
      this.reach = reach;
      this.rw = rw;
    }
    /// <summary>
    /// Example: with reach {A, B} and rw = A, a non-reset group A -&gt; B gives true, while A -&gt;
    /// C or an explicit-reset A -&gt; B gives false. Targets are scanned only after a source has
    /// matched.
    /// </summary>
    public override bool Invoke(IrEdgeGroup ed) {
      if (!ed.IsExplicitReset && ListModule.Exists<EndpointItem>(new WorkRefMatcher(rw), ed.Sources)) {
        return ListModule.Exists<EndpointItem>(new ReachableTargetMatcher(reach), ed.Targets);
      }
      return false;
    }
  }

  /// <summary>
  /// Picks out reachable peers of w that have no ordinary edge back into the reachable set.
  /// </summary>
  [Serializable]
  internal sealed class PeerWorkBlockedPredicate : FSharpFunc<IrWork, bool> {
    public ControlProjectIr ir;
    public IrWork w;
    public HashSet<string> reach;
    internal PeerWorkBlockedPredicate(ControlProjectIr ir, IrWork w, HashSet<string> reach) {
      this.ir = ir;
      this.w = w;
      this.reach = reach;
    }
    /// <summary>
    /// Example: with reach {W, P} and w = W, a peer P with only P -&gt; X gives true, and P -&gt; W
    /// gives false. w itself and unreachable works always give false. This scans all of ir.Edges
    /// for each work tested.
    /// </summary>
    public override bool Invoke(IrWork rw) {
      if (!string.Equals(rw.Id, w.Id) && reach.Contains(rw.Id)) {
        return !ListModule.Exists<IrEdgeGroup>(new ReachableEdgeToWorkPredicate(reach, rw), ir.Edges);
      }
      return false;
    }
  }

  /// <summary>
  /// Source-side membership test against the reachable-id set.
  /// </summary>
  [Serializable]
  internal sealed class ReachableSourceMatcher : FSharpFunc<EndpointItem, bool> {
    public HashSet<string> reach;
    internal ReachableSourceMatcher(HashSet<string> reach) {
      this.reach = reach;
    }
    public override bool Invoke(EndpointItem s) {
      return reach.Contains(s.Ref);
    }
  }

  /// <summary>
  /// Target-side membership test against the same kind of reachable-id set.
  /// </summary>
  [Serializable]
  internal sealed class ReachableTargetEndpointMatcher : FSharpFunc<EndpointItem, bool> {
    public HashSet<string> reach;
    internal ReachableTargetEndpointMatcher(HashSet<string> reach) {
      this.reach = reach;
    }
    public override bool Invoke(EndpointItem t) {
      return reach.Contains(t.Ref);
    }
  }

  /// <summary>
  /// Selects reset edge groups that lie entirely inside the reachable region.
  /// </summary>
  [Serializable]
  internal sealed class ResetEdgeReachPredicate : FSharpFunc<IrEdgeGroup, bool> {
    public HashSet<string> reach;
    internal ResetEdgeReachPredicate(HashSet<string> reach) {
      this.reach = reach;
    }
    /// <summary>
    /// Checks the edge operation's reset flag, then needs at least one reachable source and at
    /// least one reachable target. Both lists are scanned only for reset groups.
    /// </summary>
    public override bool Invoke(IrEdgeGroup ed) {
      if (ed.Op.IsReset && ListModule.Exists<EndpointItem>(new ReachableSourceMatcher(reach), ed.Sources)) {
        return ListModule.Exists<EndpointItem>(new ReachableTargetEndpointMatcher(reach), ed.Targets);
      }
      return false;
    }
  }

  /// <summary>
  /// OR folder for VendorBoolTree lists, delegating to OrTrees.
  /// </summary>
  [Serializable]
  internal sealed class OrCombinerB : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    internal OrCombinerB() {
    }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly OrCombinerB OrCombinerBInstance = new OrCombinerB();
  }

  /// <summary>
  /// AND folder for VendorBoolTree lists, delegating to vbAnd.
  /// </summary>
  [Serializable]
  internal sealed class AndCombinerA : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    internal AndCombinerA() {
    }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndCombinerA AndCombinerAInstance = new AndCombinerA();
  }

  /// <summary>
  /// Maps a work to the atom for its finish-snapshot signal name.
  /// </summary>
  [Serializable]
  internal sealed class WorkFinishAtomSelector : FSharpFunc<IrWork, VendorBoolTree> {
    public Dictionary<string, string> wFinishSnap;
    internal WorkFinishAtomSelector(Dictionary<string, string> wFinishSnap) {
      this.wFinishSnap = wFinishSnap;
    }
    /// <summary>
    /// The Dictionary indexer throws KeyNotFoundException when sw.Id has no snapshot entry, so
    /// every work mapped here must already be registered in wFinishSnap.
    /// </summary>
    public override VendorBoolTree Invoke(IrWork sw) {
      return VendorBoolTree.NewVBAtom(true, wFinishSnap[sw.Id]);
    }
  }

  /// <summary>
  /// Another stateless AND folder over vbAnd.
  /// </summary>
  [Serializable]
  internal sealed class AndCombinerB : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    internal AndCombinerB() {
    }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndCombinerB AndCombinerBInstance = new AndCombinerB();
  }

  /// <summary>
  /// Another stateless OR folder over OrTrees.
  /// </summary>
  [Serializable]
  internal sealed class OrCombinerC : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    internal OrCombinerC() {
    }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly OrCombinerC OrCombinerCInstance = new OrCombinerC();
  }

  /// <summary>
  /// AND folder used below to join the origin-flow condition atoms.
  /// </summary>
  [Serializable]
  internal sealed class AndCombinerC : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    internal AndCombinerC() {
    }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndCombinerC AndCombinerCInstance = new AndCombinerC();
  }

  /// <summary>
  /// Builds the start condition for work w from one API round, or returns None when the round does
  /// not apply.
  /// </summary>
  [Serializable]
  internal sealed class OriginPostureRoundResolver : FSharpFunc<IrApiRound, FSharpOption<VendorBoolTree>> {
    public TypedPlcIr.OriginPostureSummary originSummary;
    public bool hasOriginFlow;
    public string hmiOriginOk;
    public string hmiAutoExecPermit;
    public Dictionary<Tuple<string, string>, string> apiCmdInByRound;
    /// <summary>
    /// Read through .contents inside Invoke, so it picks up whatever value the caller last stored
    /// before the round is resolved.
    /// </summary>
    public FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt;
    public IrWork w;
    internal OriginPostureRoundResolver(
      TypedPlcIr.OriginPostureSummary originSummary,
      bool hasOriginFlow,
      string hmiOriginOk,
      string hmiAutoExecPermit,
      Dictionary<Tuple<string, string>, string> apiCmdInByRound,
      FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt,
      IrWork w) {
      this.originSummary = originSummary;
      this.hasOriginFlow = hasOriginFlow;
      this.hmiOriginOk = hmiOriginOk;
      this.hmiAutoExecPermit = hmiAutoExecPermit;
      this.apiCmdInByRound = apiCmdInByRound;
      this.hmiOrgExecPermitOpt = hmiOrgExecPermitOpt;
      this.w = w;
    }
    /// <summary>
    /// A null FSharpOption is F#'s None. None is returned for rounds commanding another work, for w
    /// when it is an origin entry of an active origin flow, and for rounds with no command input
    /// registered under (SystemName, ApiName).
    /// </summary>
    public override FSharpOption<VendorBoolTree> Invoke(IrApiRound r) {
      if (!string.Equals(r.CommandWorkId, w.Id)) return null;
      if (hasOriginFlow && SetModule.Contains<string>(w.Id, originSummary.OriginEntries)) return null;
      string cmdIn;
      if (!apiCmdInByRound.TryGetValue(new Tuple<string, string>(r.SystemName, r.ApiName), out cmdIn)) return null;
      VendorBoolTree tree;
      // Origin works need the command input and the origin exec permit, or the auto exec permit
      // when no origin permit has been set.
      if (w.IsOriginWork) {
        VendorBoolTree cmdAtom = VendorBoolTree.NewVBAtom(true, cmdIn);
        FSharpOption<string> permitOpt = hmiOrgExecPermitOpt.contents;
        string permit = permitOpt != null ? permitOpt.Value : hmiAutoExecPermit;
        tree = VendorUserFbIr.vbAnd(cmdAtom, VendorBoolTree.NewVBAtom(true, permit));
      } else if (hasOriginFlow) {
        // Seeds the fold with VBTrue and ANDs the command input, origin-ok and auto-exec-permit
        // atoms in that order, so all three must hold.
        tree = ListModule.Fold<VendorBoolTree, VendorBoolTree>(
          AndCombinerC.AndCombinerCInstance,
          VendorBoolTree.VBTrue,
          FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, cmdIn),
            FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, hmiOriginOk),
              FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, hmiAutoExecPermit),
                FSharpList<VendorBoolTree>.Empty))));
      } else {
        // Outside an origin flow only the command input and the auto exec permit are required.
        tree = VendorUserFbIr.vbAnd(VendorBoolTree.NewVBAtom(true, cmdIn), VendorBoolTree.NewVBAtom(true, hmiAutoExecPermit));
      }
      return FSharpOption<VendorBoolTree>.Some(tree);
    }
  }

  /// <summary>
  /// Matches endpoints whose Ref equals the captured pid.
  /// </summary>
  [Serializable]
  internal sealed class EndpointPidMatcher : FSharpFunc<EndpointItem, bool> {
    public string pid;
    internal EndpointPidMatcher(string pid) {
      this.pid = pid;
    }
    public override bool Invoke(EndpointItem s) {
      return string.Equals(s.Ref, pid);
    }
  }

  [Serializable]
  internal sealed class TransferEdgePidPredicate : FSharpFunc<IrEdgeGroup, bool> {
    public string pid;
    internal TransferEdgePidPredicate(string pid) {
      this.pid = pid;
    }
    /// <summary>
    /// Only transfer edge groups qualify, and only when one of their sources is pid. Targets are
    /// not examined.
    /// </summary>
    public override bool Invoke(IrEdgeGroup ed) {
      if (ed.IsTransfer) {
        return ListModule.Exists<EndpointItem>(new EndpointPidMatcher(pid), ed.Sources);
      }
      return false;
    }
  }

  [Serializable]
  internal sealed class OrCombinerD : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    internal OrCombinerD() {
    }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
      return VendorUserFbIr.OrTrees(a, b);
    }
    internal static readonly OrCombinerD OrCombinerDInstance = new OrCombinerD();
  }

  /// <summary>
  /// Looks up the precomputed fire condition of an edge group by its EdgeIndex.
  /// </summary>
  [Serializable]
  internal sealed class EdgeFireTreeLookup : FSharpFunc<IrEdgeGroup, FSharpOption<VendorBoolTree>> {
    public Dictionary<int, VendorBoolTree> edgeFireTree;
    internal EdgeFireTreeLookup(Dictionary<int, VendorBoolTree> edgeFireTree) {
      this.edgeFireTree = edgeFireTree;
    }
    public override FSharpOption<VendorBoolTree> Invoke(IrEdgeGroup ed) {
      VendorBoolTree fire;
      // Edge groups with no entry give None instead of throwing.
      if (edgeFireTree.TryGetValue(ed.EdgeIndex, out fire)) {
        return FSharpOption<VendorBoolTree>.Some(fire);
      }
      return null;
    }
  }

  [Serializable]
  internal sealed class AndCombinerD : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree> {
    internal AndCombinerD() {
    }
    public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) {
      return VendorUserFbIr.vbAnd(a, b);
    }
    internal static readonly AndCombinerD AndCombinerDInstance = new AndCombinerD();
  }

  /// <summary>
  /// Resolves a work id to a (Uid, Id) pair. Because Uid comes first, comparing these tuples orders
  /// by Uid and then by Id.
  /// </summary>
  [Serializable]
  internal sealed class WorkIdToUidPair : FSharpFunc<string, Tuple<string, string>> {
    public FSharpMap<string, IrWork> workById;
    internal WorkIdToUidPair(FSharpMap<string, IrWork> workById) {
      this.workById = workById;
    }
    public override Tuple<string, string> Invoke(string tid) {
      // The F# Map indexer throws KeyNotFoundException for an unknown tid, so tid must be a key of
      // workById.
      IrWork work = workById[tid];
      return new Tuple<string, string>(work.Uid, work.Id);
    }
  }

  /// <summary>
  /// Extracts the id of the work held in a call site's third element.
  /// </summary>
  [Serializable]
  internal sealed class SiteTupleTargetId : FSharpFunc<CallSite, string> {
    internal SiteTupleTargetId() {
    }
    public override string Invoke(CallSite site) {
      return site.Item3.Id;
    }
    internal static readonly SiteTupleTargetId SiteTupleTargetIdInstance = new SiteTupleTargetId();
  }

  [Serializable]
  internal sealed class CurriedStringApplied : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc2;
    internal CurriedStringApplied(FSharpFunc<string, string> innerFunc2) {
      this.InnerFunc2 = innerFunc2;
    }
    public override string Invoke(string value) {
      return InnerFunc2.Invoke(value);
    }
  }

  /// <summary>
  /// Adapts a curried two-string function: the first argument goes to InnerFunc1, and the returned
  /// function is wrapped so the second argument reaches it unchanged. The overall result equals
  /// InnerFunc1(a)(b).
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringFunc1 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc1;
    internal CurriedStringFunc1(FSharpFunc<string, FSharpFunc<string, string>> innerFunc1) {
      this.InnerFunc1 = innerFunc1;
    }
    /// <summary>
    /// The wrapper adds no behaviour; it only forwards the second argument.
    /// </summary>
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> applied = InnerFunc1.Invoke(value);
      return new CurriedStringApplied(applied);
    }
  }

  [Serializable]
  internal sealed class CurriedStringApplied2 : FSharpFunc<string, string> {
    public FSharpFunc<string, string> InnerFunc2;
    internal CurriedStringApplied2(FSharpFunc<string, string> innerFunc2) {
      this.InnerFunc2 = innerFunc2;
    }
    public override string Invoke(string value) {
      return InnerFunc2.Invoke(value);
    }
  }

  /// <summary>
  /// Same curried forwarding as CurriedStringFunc1, wrapping in CurriedStringApplied2.
  /// </summary>
  [Serializable]
  internal sealed class CurriedStringFunc2 : FSharpFunc<string, FSharpFunc<string, string>> {
    public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc1;
    internal CurriedStringFunc2(FSharpFunc<string, FSharpFunc<string, string>> innerFunc1) {
      this.InnerFunc1 = innerFunc1;
    }
    public override FSharpFunc<string, string> Invoke(string value) {
      FSharpFunc<string, string> applied = InnerFunc1.Invoke(value);
      return new CurriedStringApplied2(applied);
    }
  }

  /// <summary>
  /// Keys each origin-posture call info by the CallId of its call spec, key first, so the pairs can
  /// seed a map or dictionary.
  /// </summary>
  [Serializable]
  internal sealed class CallInfoKeyPair : FSharpFunc<TypedPlcIr.OriginPostureCallInfo, Tuple<string, TypedPlcIr.OriginPostureCallInfo>> {
    internal CallInfoKeyPair() {
    }
    public override Tuple<string, TypedPlcIr.OriginPostureCallInfo> Invoke(TypedPlcIr.OriginPostureCallInfo oc) {
      return new Tuple<string, TypedPlcIr.OriginPostureCallInfo>(oc.CallSpecValue.CallId, oc);
    }
    internal static readonly CallInfoKeyPair CallInfoKeyPairInstance = new CallInfoKeyPair();
  }

  /// <summary>
  /// Finds the rank pair of one call position inside work w.
  /// </summary>
  [Serializable]
  internal sealed class FractalSiteRankFinder : FSharpFunc<int, FSharpOption<Tuple<int, int>>> {
    public CallSite[] siteArr;
    public Dictionary<Tuple<string, int>, int> siteIdxByWorkCall;
    public FSharpSet<string> v2ContendedSet;
    public int[] v2SiteTopoRank;
    public int[] v2SiteSharedDepth;
    public HashSet<int> visiting;
    public IrWork w;
    internal FractalSiteRankFinder(
      CallSite[] siteArr,
      Dictionary<Tuple<string, int>, int> siteIdxByWorkCall,
      FSharpSet<string> v2ContendedSet,
      int[] v2SiteTopoRank,
      int[] v2SiteSharedDepth,
      HashSet<int> visiting,
      IrWork w) {
      this.siteArr = siteArr;
      this.siteIdxByWorkCall = siteIdxByWorkCall;
      this.v2ContendedSet = v2ContendedSet;
      this.v2SiteTopoRank = v2SiteTopoRank;
      this.v2SiteSharedDepth = v2SiteSharedDepth;
      this.visiting = visiting;
      this.w = w;
    }
    /// <summary>
    /// Looks up the site index for (w.Id, pIdx). A hit delegates to ComputeSiteRank, which receives
    /// the same visiting set instance on every call; positions with no registered site yield None.
    /// </summary>
    public override FSharpOption<Tuple<int, int>> Invoke(int pIdx) {
      int siteIdx = 0;
      if (siteIdxByWorkCall.TryGetValue(new Tuple<string, int>(w.Id, pIdx), out siteIdx)) {
        return FSharpOption<Tuple<int, int>>.Some(
          VendorUserFbIr.ComputeSiteRank(siteArr, siteIdxByWorkCall, v2ContendedSet, v2SiteTopoRank, v2SiteSharedDepth, visiting, siteIdx));
      }
      return null;
    }
  }

  /// <summary>
  /// Projects the first component of a rank pair.
  /// </summary>
  [Serializable]
  internal sealed class TupleFirstItem : FSharpFunc<Tuple<int, int>, int> {
    internal TupleFirstItem() {
    }
    public override int Invoke(Tuple<int, int> pair) {
      return pair.Item1;
    }
    internal static readonly TupleFirstItem TupleFirstItemInstance = new TupleFirstItem();
  }

  /// <summary>
  /// Projects the second component of a rank pair.
  /// </summary>
  [Serializable]
  internal sealed class TupleSecondItem : FSharpFunc<Tuple<int, int>, int> {
    internal TupleSecondItem() {
    }
    public override int Invoke(Tuple<int, int> pair) {
      return pair.Item2;
    }
    internal static readonly TupleSecondItem TupleSecondItemInstance = new TupleSecondItem();
  }

  /// <summary>
  /// Maps a group keyed by work id to that work's (Uid, Id) pair. The grouped call-site list is
  /// ignored.
  /// </summary>
  [Serializable]
  internal sealed class WorkIdUidSelector : FSharpFunc<Tuple<string, FSharpList<Tuple<int, CallSite>>>, Tuple<string, string>> {
    public FSharpMap<string, IrWork> workById;
    internal WorkIdUidSelector(FSharpMap<string, IrWork> workById) {
      this.workById = workById;
    }
    public override Tuple<string, string> Invoke(Tuple<string, FSharpList<Tuple<int, CallSite>>> group) {
      // Throws KeyNotFoundException if the group key is not present in workById.
      IrWork work = workById[group.Item1];
      return new Tuple<string, string>(work.Uid, work.Id);
    }
  }

  [Serializable]
  internal sealed partial class CallOrderKeyFunction : FSharpFunc<Tuple<int, CallSite>, Tuple<Tuple<int, int>, Tuple<string, string, string>, string, string, int>> {
    public ControlProjectIr ir;
    public bool isV2FractalCallKernel;
    public Dictionary<string, int> callBottomUpRank;
    public int[] v2SiteSharedDepth;
    public string tid;
    /// <summary>
    /// Stores the IR, the kernel-mode flag, the bottom-up rank table, the shared-depth array and
    /// the target id exactly as passed in; construction itself computes nothing.
    /// </summary>
    internal CallOrderKeyFunction(ControlProjectIr ir, bool isV2FractalCallKernel, Dictionary<string, int> callBottomUpRank, int[] v2SiteSharedDepth, string tid) {
      this.ir = ir;
      this.isV2FractalCallKernel = isV2FractalCallKernel;
      this.callBottomUpRank = callBottomUpRank;
      this.v2SiteSharedDepth = v2SiteSharedDepth;
      this.tid = tid;
    }
  }
}
