/*
 * Supplies the F# function objects that VendorUserFbIr passes to list, map and fold operations
 * while it builds vendor boolean condition trees and orders works. NetBuildContext holds one
 * build's shared tables, output lists and FSharpRef counters. Given a work id, it builds that
 * work's going tree and then passes that tree into BuildHasTokPeerTree. The two-argument combiners
 * wrap OrTrees and vbAnd so that trees can be reduced pairwise, and the partial-application
 * wrappers forward int and string arguments to the functions they hold. The IrWork selectors and
 * emission predicates supply ids, sort keys and readiness tests for ordering works by rank and
 * in-degree.
 */
using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    internal sealed partial class NetBuildContext : FSharpFunc<string, VendorBoolTree>
    {
        /// <summary>
        /// The constructor stores references, not copies. Each collection and ref cell here is the
        /// same object the caller passed in, so anything added or changed through this instance is
        /// seen by every other holder of it.
        /// </summary>
        public VendorSymbolPolicy policy;
        public bool enforceVendorNumericProfile;
        public ControlProjectIr ir;
        public bool isXgiReadable;
        public IoBindingPlanV2 ioPlan;
        public HashSet<string> usedNames;
        public List<VendorGlobalSym> globals;
        public HashSet<string> externalsUsed;
        /// <summary>
        /// Output list handed to BuildHasTokPeerTree. Any statements added to it during one Invoke
        /// stay there for later calls on the same instance.
        /// </summary>
        public List<VendorNetStmt> mainStmts;
        /// <summary>
        /// These three counters are ref cells, not plain ints. An advance made while building one
        /// work's tree therefore carries into the next Invoke and into any other object sharing the
        /// cell.
        /// </summary>
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
        public string globalGateSym;
        public string hmiAutoExecPermit;
        public Dictionary<string, string> workSid;
        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
        public Dictionary<string, string> tokMeasByName;
        public HashSet<string> notApplicableOrUnmeasuredFields;
        public Dictionary<string, string> tokValSymToMeasSym;
        public Dictionary<string, string> wGoingSnap;
        public Dictionary<string, string> wFinishSnap;
        /// <summary>
        /// In Invoke this goes only to BuildGoingTree. wGoingSnap and wFinishSnap reach both
        /// builders, but wTailSnap does not reach BuildHasTokPeerTree.
        /// </summary>
        public Dictionary<string, string> wTailSnap;
        public Dictionary<string, string> wFaultHs03;
        /// <summary>
        /// Read only through the indexer in Invoke. The value for pid becomes BuildGoingTree's last
        /// argument, and the dictionary itself is never passed on.
        /// </summary>
        public Dictionary<string, string> wHasTok;
        public FSharpList<SymRefEntry> allEntries;
        /// <summary>
        /// Shared ref cell, so a flag set while building one tree is still set when the next tree
        /// is built.
        /// </summary>
        public FSharpRef<bool> snap16Emitted;
        /// <summary>
        /// Keyed by a (bool, string) tuple, which compares by value. ("x" with true) and ("x" with
        /// false) are therefore two separate cache entries.
        /// </summary>
        public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
        /// <summary>
        /// A ref cell around an option, so the held value can switch between None and Some work id,
        /// and every holder sees the switch.
        /// </summary>
        public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
        public FSharpRef<bool> useCmdTokenView;
        public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
        public Dictionary<Tuple<string, string>, string> effTokByWorkField;
        /// <summary>
        /// Like the other ref-cell fields, this count accumulates across every call that receives
        /// the cell rather than restarting per work.
        /// </summary>
        public FSharpRef<int> totalMathTrapCount;
        /// <summary>
        /// The option inside the ref cell lets the active list be absent (None) or point at a
        /// shared List&lt;string&gt; that callers append to.
        /// </summary>
        public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
        public List<VendorBoolTree> b1ImmediateFaultTerms;
        public Dictionary<string, string> edgeMemMap;
        public Dictionary<string, List<string>> incomingCallGrants;
        /// <summary>
        /// Plain bool, fixed at construction. In Invoke it goes only to BuildGoingTree.
        /// </summary>
        public bool isV2FractalCallKernel;
        /// <summary>
        /// Immutable F# map, so unlike the Dictionary fields it cannot be changed through this
        /// reference. In Invoke it goes only to BuildHasTokPeerTree.
        /// </summary>
        public FSharpMap<string, IrWork> workById;
        /// <summary>
        /// Immutable F# set. Adding an id produces a new set and leaves the set referenced here
        /// unchanged.
        /// </summary>
        public FSharpSet<string> originReachableHelperIds;
        public FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt;
        public FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt;
        public Dictionary<string, VendorBoolTree> whenTreeByWork;
        public Dictionary<string, VendorBoolTree> whileTreeByWork;
        public Dictionary<string, VendorBoolTree> v2WillCompleteB3;
        public HashSet<string> v2HasPosTailByWork;
        /// <summary>
        /// Like incomingCallGrants, v2WillCompleteB3, v2HasPosTailByWork, hasCmdOrCallByWork,
        /// explicitPeersByWork and edgeFireTree, this table is used by Invoke only as an argument
        /// to BuildGoingTree.
        /// </summary>
        public Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork;
        public Dictionary<string, bool> hasCmdOrCallByWork;
        public Dictionary<string, FSharpSet<string>> explicitPeersByWork;
        /// <summary>
        /// Keyed by int, unlike the work-id-keyed tree tables around it.
        /// </summary>
        public Dictionary<int, VendorBoolTree> edgeFireTree;
        public Dictionary<string, VendorBoolTree> startTreeByWork;
        public Dictionary<string, VendorBoolTree> callRearmTreeByWork;
        public FSharpSet<string> nonArbEligTrackedWorkIds;
        public Dictionary<string, string> vfbEligSymByWork;
        public Dictionary<string, string> vfbCandFeasPinByWork;
        /// <summary>
        /// Keyed by an ordered pair of strings. (a, b) and (b, a) are distinct keys and are cached
        /// separately.
        /// </summary>
        public Dictionary<Tuple<string, string>, VendorBoolTree> vfbBeatsCache;
        public string OwnerId;
        /// <summary>
        /// Assigns each argument to the field of the same name, with no null checks. A null
        /// argument is stored as-is and fails only where it is later used. The parameter ownerId
        /// fills OwnerId.
        /// </summary>
        internal NetBuildContext(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string globalGateSym, string hmiAutoExecPermit, Dictionary<string, string> workSid, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTailSnap, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wHasTok, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, Dictionary<string, List<string>> incomingCallGrants, bool isV2FractalCallKernel, FSharpMap<string, IrWork> workById, FSharpSet<string> originReachableHelperIds, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, Dictionary<string, VendorBoolTree> whenTreeByWork, Dictionary<string, VendorBoolTree> whileTreeByWork, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork, Dictionary<string, bool> hasCmdOrCallByWork, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<int, VendorBoolTree> edgeFireTree, Dictionary<string, VendorBoolTree> startTreeByWork, Dictionary<string, VendorBoolTree> callRearmTreeByWork, FSharpSet<string> nonArbEligTrackedWorkIds, Dictionary<string, string> vfbEligSymByWork, Dictionary<string, string> vfbCandFeasPinByWork, Dictionary<Tuple<string, string>, VendorBoolTree> vfbBeatsCache, string ownerId)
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
            // OwnerId is passed to both BuildGoingTree and BuildHasTokPeerTree, so a tree built through this
            // instance is tied to the owner it was created for.
            this.OwnerId = ownerId;
        }

        /// <summary>
        /// Builds the condition tree for one work id. The going tree is built first because BuildHasTokPeerTree
        /// takes it as its last argument. wHasTok[pid] throws KeyNotFoundException when pid has no
        /// entry, so every work id passed here must already be registered in wHasTok.
        /// </summary>
        public override VendorBoolTree Invoke(string pid)
        {
            // Only the edge and snapshot tables plus wHasTok[pid] feed this step, so it advances
            // none of the shared ref-cell counters passed to the next call.
            VendorBoolTree goingTree = BuildGoingTree(wGoingSnap, wFinishSnap, wTailSnap, incomingCallGrants, isV2FractalCallKernel, v2WillCompleteB3, v2HasPosTailByWork, incomingRawByWork, hasCmdOrCallByWork, explicitPeersByWork, edgeFireTree, OwnerId, pid, wHasTok[pid]);
            // The argument order differs from the field order: the ref cells are grouped after
            // vfbBeatsCache, just before OwnerId, pid and goingTree. Any change to
            // BuildHasTokPeerTree's parameters must be matched here by name, not by position.
            return BuildHasTokPeerTree(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, globalGateSym, hmiAutoExecPermit, workSid, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wGoingSnap, wFinishSnap, wFaultHs03, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, workById, originReachableHelperIds, whenTreeByWork, whileTreeByWork, startTreeByWork, callRearmTreeByWork, nonArbEligTrackedWorkIds, vfbEligSymByWork, vfbCandFeasPinByWork, vfbBeatsCache, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, hmiOrgExecPermitOpt, hmiAnyExecPermitOpt, OwnerId, pid, goingTree);
        }
    }

    /// <summary>
    /// Every function class below is marked Serializable. The ones holding state serialize the
    /// dictionaries, sets or functions they capture.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeOrOp2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        /// <summary>
        /// Holds no state, so one shared instance serves every use.
        /// </summary>
        internal static readonly BoolTreeOrOp2 Instance = new BoolTreeOrOp2();

        /// <summary>
        /// Deriving from the two-argument OptimizedClosures form lets F# call Invoke with both
        /// trees at once instead of building an intermediate one-argument function. Folding a list
        /// of trees with this yields OrTrees applied pairwise from the left.
        /// </summary>
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) => OrTrees(a, b);
    }

    [Serializable]
    internal sealed class BoolTreeAndOp2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly BoolTreeAndOp2 Instance = new BoolTreeAndOp2();

        /// <summary>
        /// Same shape as BoolTreeOrOp2 but joins with vbAnd, so reducing [t1; t2; t3] gives
        /// vbAnd(vbAnd(t1, t2), t3) when used as a left fold.
        /// </summary>
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) => vbAnd(a, b);
    }

    [Serializable]
    internal sealed class IntToStringPartial : FSharpFunc<int, string>
    {
        /// <summary>
        /// Public and mutable, so the function called can be replaced after construction. Invoke
        /// reads it on every call.
        /// </summary>
        public FSharpFunc<int, string> Inner;

        internal IntToStringPartial(FSharpFunc<int, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Forwards the argument unchanged. The result is exactly Inner's result for the same int.
        /// </summary>
        public override string Invoke(int value) => Inner.Invoke(value);
    }

    [Serializable]
    internal sealed class IntCurriedToStringPartial : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Outer;

        internal IntCurriedToStringPartial(FSharpFunc<int, FSharpFunc<int, string>> outer)
        {
            Outer = outer;
        }

        /// <summary>
        /// Applies Outer to the first int and wraps the returned function in a new
        /// IntToStringPartial. Calling the result with a second int therefore gives
        /// Outer.Invoke(first).Invoke(second).
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int value) => new IntToStringPartial(Outer.Invoke(value));
    }

    [Serializable]
    internal sealed class StringToStringPartial : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Inner;

        internal StringToStringPartial(FSharpFunc<string, string> inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// Forwards unchanged to Inner, the string counterpart of IntToStringPartial.
        /// </summary>
        public override string Invoke(string value) => Inner.Invoke(value);
    }

    [Serializable]
    internal sealed class IntStringCurriedPartial : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> Outer;

        internal IntStringCurriedPartial(FSharpFunc<int, FSharpFunc<string, string>> outer)
        {
            Outer = outer;
        }

        /// <summary>
        /// Applies Outer to the int and wraps the resulting string function in a new
        /// StringToStringPartial. A call with 3 and then "a" gives Outer.Invoke(3).Invoke("a").
        /// </summary>
        public override FSharpFunc<string, string> Invoke(int value) => new StringToStringPartial(Outer.Invoke(value));
    }

    [Serializable]
    internal sealed class WorkIdSelector11 : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdSelector11 Instance = new WorkIdSelector11();

        /// <summary>
        /// Returns the work's Id, as WorkIdProjection does.
        /// </summary>
        public override string Invoke(IrWork w) => w.Id;
    }

    [Serializable]
    internal sealed class WorkRankKeySelector : FSharpFunc<IrWork, Tuple<int, string, string>>
    {
        /// <summary>
        /// Must hold an entry for the Id of every work passed to Invoke. The indexer throws
        /// KeyNotFoundException otherwise.
        /// </summary>
        public Dictionary<string, int> callBottomUpRank;

        internal WorkRankKeySelector(Dictionary<string, int> callBottomUpRank)
        {
            this.callBottomUpRank = callBottomUpRank;
        }

        /// <summary>
        /// Tuples compare element by element, so works sort by rank, then Uid, then Id. With ranks
        /// A=1 and B=0, B comes first whatever the Uids are. With equal ranks and Uids "u2" and
        /// "u1", the "u1" work comes first.
        /// </summary>
        public override Tuple<int, string, string> Invoke(IrWork w) =>
            new Tuple<int, string, string>(callBottomUpRank[w.Id], w.Uid, w.Id);
    }

    [Serializable]
    internal sealed class WorkIdProjection : FSharpFunc<IrWork, string>
    {
        internal static readonly WorkIdProjection Instance = new WorkIdProjection();

        /// <summary>
        /// Stateless projection with one shared instance.
        /// </summary>
        public override string Invoke(IrWork w) => w.Id;
    }

    [Serializable]
    internal sealed class WorkUidIdPairSelector2 : FSharpFunc<IrWork, Tuple<string, string>>
    {
        internal static readonly WorkUidIdPairSelector2 Instance = new WorkUidIdPairSelector2();

        /// <summary>
        /// As a sort key the pair orders by Uid first. Two works with the same Uid fall back to
        /// ordering by Id.
        /// </summary>
        public override Tuple<string, string> Invoke(IrWork w) => new Tuple<string, string>(w.Uid, w.Id);
    }

    [Serializable]
    internal sealed class ReadyToEmitPredicate : FSharpFunc<string, bool>
    {
        /// <summary>
        /// Both fields are references to the caller's collections. Decrements to inDeg or additions
        /// to emitted made elsewhere change the answer of later calls.
        /// </summary>
        public Dictionary<string, int> inDeg;
        public HashSet<string> emitted;

        internal ReadyToEmitPredicate(Dictionary<string, int> inDeg, HashSet<string> emitted)
        {
            this.inDeg = inDeg;
            this.emitted = emitted;
        }

        /// <summary>
        /// The emitted check runs first and short-circuits, so an id already emitted needs no inDeg
        /// entry. For a not-yet-emitted id missing from inDeg, the indexer throws. With inDeg {a:0,
        /// b:1} and nothing emitted, a is ready and b is not.
        /// </summary>
        public override bool Invoke(string wid) => !emitted.Contains(wid) && inDeg[wid] == 0;
    }

    [Serializable]
    internal sealed class NotEmittedPredicate : FSharpFunc<string, bool>
    {
        public HashSet<string> emitted;

        internal NotEmittedPredicate(HashSet<string> emitted)
        {
            this.emitted = emitted;
        }

        /// <summary>
        /// Checks only membership in emitted and ignores in-degree. It separates every remaining id
        /// from those already done, whether ready or not.
        /// </summary>
        public override bool Invoke(string wid) => !emitted.Contains(wid);
    }

    [Serializable]
    internal sealed class IndexedWorkIdPairer : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<string, int>>
    {
        internal static readonly IndexedWorkIdPairer Instance = new IndexedWorkIdPairer();

        /// <summary>
        /// Takes the index first and the work second, and returns them swapped as (Id, index). The
        /// work "W3" at index 2 gives ("W3", 2).
        /// </summary>
        public override Tuple<string, int> Invoke(int idx, IrWork w) => new Tuple<string, int>(w.Id, idx);
    }

    [Serializable]
    internal sealed class BoolTreeOrCombiner3 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        /// <summary>
        /// Stateless, so one shared instance is reused.
        /// </summary>
        internal static readonly BoolTreeOrCombiner3 Instance = new BoolTreeOrCombiner3();

        /// <summary>
        /// Combines exactly as BoolTreeOrOp2 does, through OrTrees.
        /// </summary>
        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b) => OrTrees(a, b);
    }

    [Serializable]
    internal sealed partial class VendorIdTreeCapture : FSharpFunc<string, VendorBoolTree>
    {
        /// <summary>
        /// Declares the same fields as NetBuildContext, in the same order and with the same types,
        /// so the two can be filled from the same set of values.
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
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
        public string globalGateSym;
        public string hmiAutoExecPermit;
        public Dictionary<string, string> workSid;
        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
        public Dictionary<string, string> tokMeasByName;
        public HashSet<string> notApplicableOrUnmeasuredFields;
        public Dictionary<string, string> tokValSymToMeasSym;
        public Dictionary<string, string> wGoingSnap;
        public Dictionary<string, string> wFinishSnap;
        public Dictionary<string, string> wTailSnap;
        public Dictionary<string, string> wFaultHs03;
        public Dictionary<string, string> wHasTok;
        public FSharpList<SymRefEntry> allEntries;
        public FSharpRef<bool> snap16Emitted;
        public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
        public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
        public FSharpRef<bool> useCmdTokenView;
        public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
        public Dictionary<Tuple<string, string>, string> effTokByWorkField;
        public FSharpRef<int> totalMathTrapCount;
        public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
        public List<VendorBoolTree> b1ImmediateFaultTerms;
        public Dictionary<string, string> edgeMemMap;
        public Dictionary<string, List<string>> incomingCallGrants;
        public bool isV2FractalCallKernel;
        public FSharpMap<string, IrWork> workById;
        public FSharpSet<string> originReachableHelperIds;
        public FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt;
        public FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt;
        public Dictionary<string, VendorBoolTree> whenTreeByWork;
        public Dictionary<string, VendorBoolTree> whileTreeByWork;
        public Dictionary<string, VendorBoolTree> v2WillCompleteB3;
        public HashSet<string> v2HasPosTailByWork;
        public Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork;
        public Dictionary<string, bool> hasCmdOrCallByWork;
        public Dictionary<string, FSharpSet<string>> explicitPeersByWork;
        public Dictionary<int, VendorBoolTree> edgeFireTree;
        public Dictionary<string, VendorBoolTree> startTreeByWork;
        public Dictionary<string, VendorBoolTree> callRearmTreeByWork;
        public FSharpSet<string> nonArbEligTrackedWorkIds;
        public Dictionary<string, string> vfbEligSymByWork;
        public Dictionary<string, string> vfbCandFeasPinByWork;
        public Dictionary<Tuple<string, string>, VendorBoolTree> vfbBeatsCache;
        /// <summary>
        /// Takes the slot that OwnerId holds in NetBuildContext, as the last field after
        /// vfbBeatsCache.
        /// </summary>
        public string VariantId;
    }
}
