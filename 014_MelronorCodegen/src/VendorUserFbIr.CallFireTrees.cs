/*
 * Holds the function objects that VendorUserFbIr passes to F# list, set and option functions when
 * it builds VendorBoolTree conditions. There are per-call fire trees built from call tuples,
 * per-edge fire-tree lookups with optional token gating, and per-peer fire trees. Predicates and
 * mappers filter edge groups, work ids and mutex pairs. Two-argument combiners wrap vbAnd or
 * OrTrees for folds and reductions. Stateful closures capture dictionaries keyed by work id, call
 * id or edge index, and index into several of them directly, so those keys must be filled before
 * Invoke runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    internal sealed partial class CallBoolTreeFunction : FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, VendorBoolTree>
    {
      /// <summary>
      /// Reads only the seventh tuple element and ignores the works, call spec and other strings.
      /// The result is a single atom named by that string, built with the same true flag used for
      /// the plain atoms elsewhere in this file.
      /// </summary>
      public override VendorBoolTree Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
      {
        string atomName = tupledArg.Item7;
        return VendorBoolTree.NewVBAtom(true, atomName);
      }
      /// <summary>
      /// Holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly CallBoolTreeFunction Instance = new CallBoolTreeFunction();
    }
    /// <summary>
    /// Wraps vbAnd as a two-argument OptimizedClosures function, so F# fold and reduce can call
    /// Invoke(left, right) directly without currying.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndPair : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeAndPair()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        // The combining logic lives entirely in vbAnd; this class adds nothing beyond adapting its
        // shape.
        return VendorUserFbIr.vbAnd(left, right);
      }
      internal static readonly TreeAndPair Instance = new TreeAndPair();
    }
    /// <summary>
    /// For one call tuple, builds the condition "held, or launched and the target is observed
    /// done". It uses four lookups captured when the closure is created.
    /// </summary>
    [Serializable]
    internal sealed class CallFireTreeBuilder : FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>>, VendorBoolTree>
    {
      /// <summary>
      /// Maps a work id to the name of its finish atom. It is indexed by the target work id, which
      /// must be present.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> wFinishSnap;
      /// <summary>
      /// Maps a work id to a tree saying the work will complete. It is indexed by the target work
      /// id and OR-ed with the finish atom.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, VendorBoolTree> v2WillCompleteB3;
      /// <summary>
      /// Maps a call id to the atom name that observes a change caused by the call. It is read only
      /// when target and owner differ.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> v2ObsExecChgByCallId;
      /// <summary>
      /// Maps a call id to its launched atom name. It is indexed directly, so every call id passed
      /// in must be a key.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> callLaunched;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal CallFireTreeBuilder(global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::System.Collections.Generic.Dictionary<string, VendorBoolTree> v2WillCompleteB3, global::System.Collections.Generic.Dictionary<string, string> v2ObsExecChgByCallId, global::System.Collections.Generic.Dictionary<string, string> callLaunched)
      {
        this.wFinishSnap = wFinishSnap;
        this.v2WillCompleteB3 = v2WillCompleteB3;
        this.v2ObsExecChgByCallId = v2ObsExecChgByCallId;
        this.callLaunched = callLaunched;
      }
      public override VendorBoolTree Invoke(global::System.Tuple<global::Melronor.Ir.IrWork, global::Melronor.Ir.IrCallSpec, global::Melronor.Ir.IrWork, global::Melronor.Ir.IrWork, string, string, string, global::System.Tuple<string, string, string>> tupledArg)
      {
        global::Melronor.Ir.IrCallSpec callSpec = tupledArg.Item2;
        global::Melronor.Ir.IrWork ownerWork = tupledArg.Item3;
        global::Melronor.Ir.IrWork targetWork = tupledArg.Item4;
        // The tuple has eight type arguments, so its eighth element is nested in Rest. Rest.Item1
        // is the first string of that inner triple, used as the held atom.
        string heldSym = (tupledArg.Rest).Item1;
        // The target counts as done if its finish atom holds or its will-complete tree holds. A
        // missing target id in either map throws KeyNotFoundException.
        VendorBoolTree targetDone = VendorUserFbIr.OrTrees((VendorBoolTree.NewVBAtom(true, wFinishSnap[targetWork.Id])), (v2WillCompleteB3[targetWork.Id]));
        VendorBoolTree observedDone;
        // Uses ordinal string equality. When a call targets its own owner work, the completion
        // condition is used as is, with no observation atom.
        if (string.Equals(targetWork.Id, ownerWork.Id))
        {
          observedDone = targetDone;
        }
        else
        {
          // For a call into another work, completion alone is not enough. The call's
          // observed-change atom must also hold, so the lookup for this call id is needed only in
          // this branch.
          observedDone = VendorUserFbIr.vbAnd(targetDone, (VendorBoolTree.NewVBAtom(true, v2ObsExecChgByCallId[callSpec.CallId])));
        }
        // Example: call C1 from owner W1 to target W2 gives held OR (launched[C1] AND ((finish[W2]
        // OR willComplete[W2]) AND obs[C1])). With W1 calling itself, the obs[C1] factor is
        // dropped.
        return VendorUserFbIr.OrTrees((VendorBoolTree.NewVBAtom(true, heldSym)), (VendorUserFbIr.vbAnd((VendorBoolTree.NewVBAtom(true, callLaunched[callSpec.CallId])), observedDone)));
      }
    }
    /// <summary>
    /// Another vbAnd combiner, identical in behaviour to TreeAndPair, with its own singleton.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndFold : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeAndFold()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.vbAnd(left, right);
      }
      internal static readonly TreeAndFold Instance = new TreeAndFold();
    }
    /// <summary>
    /// Wraps OrTrees as a two-argument function for folds and reductions over condition trees.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrPair : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeOrPair()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.OrTrees(left, right);
      }
      internal static readonly TreeOrPair Instance = new TreeOrPair();
    }
    /// <summary>
    /// OrTrees combiner, identical in behaviour to TreeOrPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrFold : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeOrFold()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.OrTrees(left, right);
      }
      internal static readonly TreeOrFold Instance = new TreeOrFold();
    }
    /// <summary>
    /// Keeps only edge groups whose IsTransfer flag is false.
    /// </summary>
    [Serializable]
    internal sealed class NonTransferEdgePredicate : FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal NonTransferEdgePredicate()
      {
      }
      public override bool Invoke(global::Melronor.Ir.IrEdgeGroup e)
      {
        return !(e.IsTransfer);
      }
      internal static readonly NonTransferEdgePredicate Instance = new NonTransferEdgePredicate();
    }
    /// <summary>
    /// Maps an edge group to its fire tree, optionally AND-ing in a token atom. It returns None
    /// when the edge has no tree, so a choose over the edges simply drops it.
    /// </summary>
    [Serializable]
    internal sealed class MixedTokenEdgeMapper : FSharpFunc<global::Melronor.Ir.IrEdgeGroup, FSharpOption<VendorBoolTree>>
    {
      /// <summary>
      /// Maps a work id to its token atom name. ContainsKey is checked before indexing, so works
      /// without an entry are left ungated.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, string> wHasTok;
      public FSharpSet<string> tokenReachableWorkIds;
      /// <summary>
      /// Keyed by EdgeIndex. It holds only the edges for which a fire tree was built.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree;
      public global::Melronor.Ir.IrWork work;
      /// <summary>
      /// Computed by the caller for the captured work. When it is false, every edge is returned
      /// unchanged.
      /// </summary>
      public bool hasMixedNonTransfer;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MixedTokenEdgeMapper(global::System.Collections.Generic.Dictionary<string, string> wHasTok, FSharpSet<string> tokenReachableWorkIds, global::System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree, global::Melronor.Ir.IrWork work, bool hasMixedNonTransfer)
      {
        this.wHasTok = wHasTok;
        this.tokenReachableWorkIds = tokenReachableWorkIds;
        this.edgeFireTree = edgeFireTree;
        this.work = work;
        this.hasMixedNonTransfer = hasMixedNonTransfer;
      }
      public override FSharpOption<VendorBoolTree> Invoke(global::Melronor.Ir.IrEdgeGroup ed)
      {
        VendorBoolTree base_;
        if (!edgeFireTree.TryGetValue(ed.EdgeIndex, out base_))
        {
          // Null is how FSharpOption represents None, so this edge contributes nothing.
          return null;
        }
        // Gating applies only when all six conditions hold: the work has mixed non-transfer edges,
        // the edge is a transfer, it is not a self-cycle, the work is not an origin work, the work
        // is in the token-reachable set, and the work has a token atom.
        if (hasMixedNonTransfer && ed.IsTransfer && !ed.IsSelfCycle && !work.IsOriginWork && SetModule.Contains<string>(work.Id, tokenReachableWorkIds) && wHasTok.ContainsKey(work.Id))
        {
          // Example: for transfer edge 3 into non-origin work W with a token atom, the result is
          // Some(edgeFireTree[3] AND atom(false, wHasTok[W])). The atom is built with the false
          // flag, unlike the plain atoms elsewhere.
          return FSharpOption<VendorBoolTree>.Some(VendorUserFbIr.vbAnd(base_, VendorBoolTree.NewVBAtom(false, wHasTok[work.Id])));
        }
        return FSharpOption<VendorBoolTree>.Some(base_);
      }
    }
    /// <summary>
    /// Plain version of MixedTokenEdgeMapper. It returns the stored fire tree for the edge index,
    /// or None when there is none, and never adds a token condition.
    /// </summary>
    [Serializable]
    internal sealed class EdgeFireLookup : FSharpFunc<global::Melronor.Ir.IrEdgeGroup, FSharpOption<VendorBoolTree>>
    {
      public global::System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal EdgeFireLookup(global::System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree)
      {
        this.edgeFireTree = edgeFireTree;
      }
      public override FSharpOption<VendorBoolTree> Invoke(global::Melronor.Ir.IrEdgeGroup ed)
      {
        VendorBoolTree base_;
        if (edgeFireTree.TryGetValue(ed.EdgeIndex, out base_))
        {
          return FSharpOption<VendorBoolTree>.Some(base_);
        }
        return null;
      }
    }
    /// <summary>
    /// Keeps only edge groups flagged as self-cycles.
    /// </summary>
    [Serializable]
    internal sealed class SelfCycleEdgePredicate : FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SelfCycleEdgePredicate()
      {
      }
      public override bool Invoke(global::Melronor.Ir.IrEdgeGroup ed)
      {
        return ed.IsSelfCycle;
      }
      internal static readonly SelfCycleEdgePredicate Instance = new SelfCycleEdgePredicate();
    }
    /// <summary>
    /// vbAnd combiner, identical in behaviour to TreeAndPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeAndJoin()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.vbAnd(left, right);
      }
      internal static readonly TreeAndJoin Instance = new TreeAndJoin();
    }
    /// <summary>
    /// vbAnd combiner, identical in behaviour to TreeAndPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndMerge : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeAndMerge()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.vbAnd(left, right);
      }
      internal static readonly TreeAndMerge Instance = new TreeAndMerge();
    }
    /// <summary>
    /// OrTrees combiner, identical in behaviour to TreeOrPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrMerge : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeOrMerge()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.OrTrees(left, right);
      }
      internal static readonly TreeOrMerge Instance = new TreeOrMerge();
    }
    /// <summary>
    /// vbAnd combiner, identical in behaviour to TreeAndPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndCombine : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeAndCombine()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.vbAnd(left, right);
      }
      internal static readonly TreeAndCombine Instance = new TreeAndCombine();
    }
    /// <summary>
    /// OrTrees combiner, identical in behaviour to TreeOrPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrCombine : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeOrCombine()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.OrTrees(left, right);
      }
      internal static readonly TreeOrCombine Instance = new TreeOrCombine();
    }
    /// <summary>
    /// OrTrees combiner, identical in behaviour to TreeOrPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeOrJoin()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.OrTrees(left, right);
      }
      internal static readonly TreeOrJoin Instance = new TreeOrJoin();
    }
    /// <summary>
    /// True only for edges that are transfers and not self-cycles. This matches the edge-level part
    /// of the gating test in MixedTokenEdgeMapper.
    /// </summary>
    [Serializable]
    internal sealed class TransferNonCyclePredicate : FSharpFunc<global::Melronor.Ir.IrEdgeGroup, bool>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TransferNonCyclePredicate()
      {
      }
      public override bool Invoke(global::Melronor.Ir.IrEdgeGroup e)
      {
        // A non-transfer edge is rejected before the self-cycle flag is read.
        if (!(e.IsTransfer))
        {
          return false;
        }
        return !(e.IsSelfCycle);
      }
      internal static readonly TransferNonCyclePredicate Instance = new TransferNonCyclePredicate();
    }
    /// <summary>
    /// vbAnd combiner, identical in behaviour to TreeAndPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndReduce : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeAndReduce()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.vbAnd(left, right);
      }
      internal static readonly TreeAndReduce Instance = new TreeAndReduce();
    }
    /// <summary>
    /// OrTrees combiner used by PeerFireTreeFunc to join its going, incoming and tail trees.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrReduce : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeOrReduce()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.OrTrees(left, right);
      }
      internal static readonly TreeOrReduce Instance = new TreeOrReduce();
    }
    /// <summary>
    /// For a peer work id of the captured work, builds the OR of its going condition, its incoming
    /// fire tree and, when present, its tail atom.
    /// </summary>
    [Serializable]
    internal sealed class PeerFireTreeFunc : FSharpFunc<string, VendorBoolTree>
    {
      public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;
      public global::System.Collections.Generic.Dictionary<string, string> wFinishSnap;
      public global::System.Collections.Generic.Dictionary<string, string> wTailSnap;
      public global::System.Collections.Generic.Dictionary<string, string> wHasTok;
      /// <summary>
      /// Only its keys are read here. Whether the captured work has an entry decides whether the
      /// going condition is narrowed.
      /// </summary>
      public global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>> incomingCallGrants;
      public global::System.Collections.Generic.Dictionary<string, VendorBoolTree> v2WillCompleteB3;
      /// <summary>
      /// Holds peer ids that have a positive tail. Such peers keep the plain going atom even when
      /// the work receives call grants.
      /// </summary>
      public global::System.Collections.Generic.HashSet<string> v2HasPosTailByWork;
      public global::System.Collections.Generic.Dictionary<string, FSharpList<global::Melronor.Ir.IrEdgeGroup>> incomingRawByWork;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, bool> hasCmdOrCallByWork;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, FSharpSet<string>> explicitPeersByWork;
      public global::System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree;
      public global::Melronor.Ir.IrWork work;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PeerFireTreeFunc(global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::System.Collections.Generic.Dictionary<string, string> wTailSnap, global::System.Collections.Generic.Dictionary<string, string> wHasTok, global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>> incomingCallGrants, global::System.Collections.Generic.Dictionary<string, VendorBoolTree> v2WillCompleteB3, global::System.Collections.Generic.HashSet<string> v2HasPosTailByWork, global::System.Collections.Generic.Dictionary<string, FSharpList<global::Melronor.Ir.IrEdgeGroup>> incomingRawByWork, global::System.Collections.Generic.Dictionary<string, bool> hasCmdOrCallByWork, global::System.Collections.Generic.Dictionary<string, FSharpSet<string>> explicitPeersByWork, global::System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree, global::Melronor.Ir.IrWork work)
      {
        this.wGoingSnap = wGoingSnap;
        this.wFinishSnap = wFinishSnap;
        this.wTailSnap = wTailSnap;
        this.wHasTok = wHasTok;
        this.incomingCallGrants = incomingCallGrants;
        this.v2WillCompleteB3 = v2WillCompleteB3;
        this.v2HasPosTailByWork = v2HasPosTailByWork;
        this.incomingRawByWork = incomingRawByWork;
        this.hasCmdOrCallByWork = hasCmdOrCallByWork;
        this.explicitPeersByWork = explicitPeersByWork;
        this.edgeFireTree = edgeFireTree;
        this.work = work;
      }
      public override VendorBoolTree Invoke(string pid)
      {
        // Builds the incoming tree for pid as seen from the captured work, passing pid's token
        // atom name. Both wHasTok and wGoingSnap are indexed by pid and must contain it.
        VendorBoolTree incomingTree = VendorUserFbIr.BuildIncomingFireTree(wFinishSnap, incomingRawByWork, hasCmdOrCallByWork, explicitPeersByWork, edgeFireTree, work.Id, pid, wHasTok[pid]);
        FSharpList<VendorBoolTree> tailTrees;
        FSharpList<VendorBoolTree> result;
        // The tail list has at most one element. A peer with no tail symbol contributes nothing
        // here, rather than an atom.
        if (wTailSnap.TryGetValue(pid, out string item))
        {
          result = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, item), FSharpList<VendorBoolTree>.Empty);
        }
        else
        {
          result = FSharpList<VendorBoolTree>.Empty;
        }
        tailTrees = result;
        VendorBoolTree result2;
        // Example: if work W has incoming call grants and peer P has no positive tail, the going
        // tree is going[P] AND NOT willComplete[P]. Otherwise it is just going[P].
        if (incomingCallGrants.ContainsKey(work.Id) && !v2HasPosTailByWork.Contains(pid))
        {
          result2 = VendorUserFbIr.vbAnd((VendorBoolTree.NewVBAtom(true, wGoingSnap[pid])), (VendorUserFbIr.vbNot(v2WillCompleteB3[pid])));
        }
        else
        {
          result2 = VendorBoolTree.NewVBAtom(true, wGoingSnap[pid]);
        }
        VendorBoolTree goingTree = result2;
        // Folds left to right from VBFalse over [going; incoming; tail?], giving ((VBFalse OR
        // going) OR incoming) OR tail. The list order fixes the order of the OR operands.
        return ListModule.Fold(TreeOrReduce.Instance, VendorBoolTree.VBFalse, FSharpList<VendorBoolTree>.Cons(goingTree, FSharpList<VendorBoolTree>.Cons(incomingTree, tailTrees)));
      }
    }
    /// <summary>
    /// OrTrees combiner, identical in behaviour to TreeOrPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrAccumulate : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeOrAccumulate()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.OrTrees(left, right);
      }
      internal static readonly TreeOrAccumulate Instance = new TreeOrAccumulate();
    }
    /// <summary>
    /// vbAnd combiner, identical in behaviour to TreeAndPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeAndAccumulate : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeAndAccumulate()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.vbAnd(left, right);
      }
      internal static readonly TreeAndAccumulate Instance = new TreeAndAccumulate();
    }
    /// <summary>
    /// True for every string except the captured tid, using ordinal comparison, so a filter with it
    /// removes tid from a list of ids.
    /// </summary>
    [Serializable]
    internal sealed class ExceptTidPredicate : FSharpFunc<string, bool>
    {
      public string tid;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ExceptTidPredicate(string tid)
      {
        this.tid = tid;
      }
      public override bool Invoke(string other)
      {
        return !string.Equals(tid, other);
      }
    }
    /// <summary>
    /// For a mutex pair, returns the partner of the captured tid as a one-element list, or an empty
    /// list when tid is on neither side, so a collect yields all mutex partners.
    /// </summary>
    [Serializable]
    internal sealed class MutexNamesForTid : FSharpFunc<global::Melronor.Ir.IrMutex, FSharpList<string>>
    {
      public string tid;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal MutexNamesForTid(string tid)
      {
        this.tid = tid;
      }
      public override FSharpList<string> Invoke(global::Melronor.Ir.IrMutex mutex)
      {
        // Left is tested first, so a pair with tid on both sides yields only Right, once.
        if (string.Equals(mutex.Left, tid))
        {
          return FSharpList<string>.Cons(mutex.Right, FSharpList<string>.Empty);
        }
        if (string.Equals(mutex.Right, tid))
        {
          return FSharpList<string>.Cons(mutex.Left, FSharpList<string>.Empty);
        }
        return FSharpList<string>.Empty;
      }
    }
    /// <summary>
    /// Same test as ExceptTidPredicate: keeps every string not equal to the captured tid.
    /// </summary>
    [Serializable]
    internal sealed class ExceptTidFilter : FSharpFunc<string, bool>
    {
      public string tid;
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ExceptTidFilter(string tid)
      {
        this.tid = tid;
      }
      public override bool Invoke(string other)
      {
        return !string.Equals(tid, other);
      }
    }
    /// <summary>
    /// Projects a work to its Id for maps and sets keyed by work id.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdSelector7 : FSharpFunc<global::Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal WorkIdSelector7()
      {
      }
      public override string Invoke(global::Melronor.Ir.IrWork work)
      {
        return work.Id;
      }
      internal static readonly WorkIdSelector7 Instance = new WorkIdSelector7();
    }
    /// <summary>
    /// OrTrees combiner, identical in behaviour to TreeOrPair.
    /// </summary>
    [Serializable]
    internal sealed class TreeOrSplice : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal TreeOrSplice()
      {
      }
      public override VendorBoolTree Invoke(VendorBoolTree left, VendorBoolTree right)
      {
        return VendorUserFbIr.OrTrees(left, right);
      }
      internal static readonly TreeOrSplice Instance = new TreeOrSplice();
    }
    [Serializable]
    internal sealed partial class ControlFlowContext : FSharpFunc<string, VendorBoolTree>
    {
      /// <summary>
      /// The constructor stores references to these collections, not copies. Changes the caller
      /// makes to the dictionaries and hash sets after construction are seen through these fields.
      /// </summary>
      public global::Melronor.Ir.ControlProjectIr ir;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, string> wGoingSnap;
      public global::System.Collections.Generic.Dictionary<string, string> wFinishSnap;
      public global::System.Collections.Generic.Dictionary<string, string> wOutIntent;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, string> wTailSnap;
      public global::System.Collections.Generic.Dictionary<string, string> wHasTok;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public bool isV2FractalCallKernel;
      public FSharpMap<string, global::Melronor.Ir.IrWork> workById;
      public global::System.Collections.Generic.Dictionary<string, string> wLatchHold;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, VendorBoolTree> v2WillCompleteB3;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.HashSet<string> v2HasPosTailByWork;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, string> callReserved;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.HashSet<string> reservedThisScan;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>> emittedGrantsByTarget;
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::System.Collections.Generic.Dictionary<string, string> b2WinSymByTid;
      /// <summary>
      /// The four FSharpSet fields and tid are immutable values fixed per instance. The mutable
      /// .NET collections above are shared with the caller.
      /// </summary>
      public FSharpSet<string> excl;
      public FSharpSet<string> roundWinSet;
      public string tid;
      public FSharpSet<string> explicitSet;
      /// <summary>
      /// Only assigns fields. No argument is checked, so null collections surface later, when they
      /// are first used.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ControlFlowContext(global::Melronor.Ir.ControlProjectIr ir, global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::System.Collections.Generic.Dictionary<string, string> wOutIntent, global::System.Collections.Generic.Dictionary<string, string> wTailSnap, global::System.Collections.Generic.Dictionary<string, string> wHasTok, bool isV2FractalCallKernel, FSharpMap<string, global::Melronor.Ir.IrWork> workById, global::System.Collections.Generic.Dictionary<string, string> wLatchHold, global::System.Collections.Generic.Dictionary<string, VendorBoolTree> v2WillCompleteB3, global::System.Collections.Generic.HashSet<string> v2HasPosTailByWork, global::System.Collections.Generic.Dictionary<string, string> callReserved, global::System.Collections.Generic.HashSet<string> reservedThisScan, global::System.Collections.Generic.Dictionary<string, global::System.Collections.Generic.List<string>> emittedGrantsByTarget, global::System.Collections.Generic.Dictionary<string, string> b2WinSymByTid, FSharpSet<string> excl, FSharpSet<string> roundWinSet, string tid, FSharpSet<string> explicitSet)
      {
        this.ir = ir;
        this.wGoingSnap = wGoingSnap;
        this.wFinishSnap = wFinishSnap;
        this.wOutIntent = wOutIntent;
        this.wTailSnap = wTailSnap;
        this.wHasTok = wHasTok;
        this.isV2FractalCallKernel = isV2FractalCallKernel;
        this.workById = workById;
        this.wLatchHold = wLatchHold;
        this.v2WillCompleteB3 = v2WillCompleteB3;
        this.v2HasPosTailByWork = v2HasPosTailByWork;
        this.callReserved = callReserved;
        this.reservedThisScan = reservedThisScan;
        this.emittedGrantsByTarget = emittedGrantsByTarget;
        this.b2WinSymByTid = b2WinSymByTid;
        this.excl = excl;
        this.roundWinSet = roundWinSet;
        this.tid = tid;
        this.explicitSet = explicitSet;
      }
    }
  }
}
