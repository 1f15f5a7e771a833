/*
 * Supplies the closure objects that the code generator passes to F# list and option functions when
 * it builds boolean condition trees for edges and works. The two-argument combiners send a pair of
 * trees to vbAnd or OrTrees, so a fold can join a whole list. EdgeTokenPredicate uses one of them
 * to AND a fixed sequence of per-work terms, starting from VBTrue. EdgeBaseOkPinMapper turns
 * per-edge pin text into an optional tree, and ProducerPeerPredicate filters peer ids before
 * calling TryBuildWorkTerms. The pairer and lookup closures key works by id, and the captured
 * dictionaries and reference cells are read at call time rather than copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Joins two trees with OrTrees; the OptimizedClosures base lets F# folds and reductions
        /// call Invoke(a, b) in one step instead of applying the arguments one at a time.
        /// </summary>
        [Serializable]
        internal sealed class BoolOrCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolOrCombiner()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.OrTrees(a2, b2);
                return result;
            }

            /// <summary>
            /// The closure has no state, so this single shared instance serves every caller.
            /// </summary>
            internal static readonly BoolOrCombiner Instance = new BoolOrCombiner();
        }

        /// <summary>
        /// Joins two trees with vbAnd, keeping the argument order, so a left fold over x1, x2 from
        /// a seed builds vbAnd(vbAnd(seed, x1), x2).
        /// </summary>
        [Serializable]
        internal sealed class BoolAndCombiner : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolAndCombiner()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.vbAnd(a2, b2);
                return result;
            }

            internal static readonly BoolAndCombiner Instance = new BoolAndCombiner();
        }

        /// <summary>
        /// Fold step for the self-cycle branch of EdgeTokenPredicate.Invoke: each list element is
        /// ANDed onto the accumulator through vbAnd.
        /// </summary>
        [Serializable]
        internal sealed class BoolAndFolder : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolAndFolder()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.vbAnd(a2, b2);
                return result;
            }

            internal static readonly BoolAndFolder Instance = new BoolAndFolder();
        }

        /// <summary>
        /// Fold step for the non-self-cycle branch of EdgeTokenPredicate.Invoke; it makes the same
        /// vbAnd join as BoolAndFolder but has its own shared instance.
        /// </summary>
        [Serializable]
        internal sealed class BoolAndAccumulator : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolAndAccumulator()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.vbAnd(a2, b2);
                return result;
            }

            internal static readonly BoolAndAccumulator Instance = new BoolAndAccumulator();
        }

        /// <summary>
        /// Maps a work id to the AND of the conditions that work must meet for this edge group. The
        /// tree is rebuilt on every call from the captured snapshot-symbol dictionaries, the raw
        /// edge condition trees and the exec-permit inputs.
        /// </summary>
        [Serializable]
        internal sealed class EdgeTokenPredicate : FSharpFunc<string, VendorBoolTree>
        {
            public string globalGateSym;

            public string hmiAutoExecPermit;

            /// <summary>
            /// Per-work symbol names read with the indexer, so a tid missing from wGoingSnap,
            /// wFinishSnap (non-self-cycle only), rawEdgeWhenByWork or rawEdgeWhileByWork throws
            /// KeyNotFoundException.
            /// </summary>
            public Dictionary<string, string> wGoingSnap;

            public Dictionary<string, string> wFinishSnap;

            public Dictionary<string, string> wFaultHs03;

            /// <summary>
            /// The code checks ContainsKey before reading this dictionary, so a work with no token
            /// symbol gets VBTrue instead of an exception.
            /// </summary>
            public Dictionary<string, string> wHasTok;

            /// <summary>
            /// Works in this map must cover every tid passed to Invoke, because the lookup uses the
            /// throwing indexer.
            /// </summary>
            public FSharpMap<string, IrWork> workById;

            public FSharpSet<string> originReachableHelperIds;

            /// <summary>
            /// Reference cells that go unchanged to BuildExecPermitTree, so a value stored in them
            /// after construction is still seen by later calls.
            /// </summary>
            public FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt;

            public FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt;

            public Dictionary<string, VendorBoolTree> rawEdgeWhenByWork;

            public Dictionary<string, VendorBoolTree> rawEdgeWhileByWork;

            /// <summary>
            /// Selects the branch: IsSelfCycle drops the finish and token terms, and IsTransfer
            /// allows the token term.
            /// </summary>
            public IrEdgeGroup EdgeGroup;

            internal EdgeTokenPredicate(string globalGateSym, string hmiAutoExecPermit, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wHasTok, FSharpMap<string, IrWork> workById, FSharpSet<string> originReachableHelperIds, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, Dictionary<string, VendorBoolTree> rawEdgeWhenByWork, Dictionary<string, VendorBoolTree> rawEdgeWhileByWork, IrEdgeGroup edgeGroup)
            {
                this.globalGateSym = globalGateSym;
                this.hmiAutoExecPermit = hmiAutoExecPermit;
                this.wGoingSnap = wGoingSnap;
                this.wFinishSnap = wFinishSnap;
                this.wFaultHs03 = wFaultHs03;
                this.wHasTok = wHasTok;
                this.workById = workById;
                this.originReachableHelperIds = originReachableHelperIds;
                this.hmiOrgExecPermitOpt = hmiOrgExecPermitOpt;
                this.hmiAnyExecPermitOpt = hmiAnyExecPermitOpt;
                this.rawEdgeWhenByWork = rawEdgeWhenByWork;
                this.rawEdgeWhileByWork = rawEdgeWhileByWork;
                this.EdgeGroup = edgeGroup;
            }

            public override VendorBoolTree Invoke(string tid)
            {
                // The FSharpMap indexer throws KeyNotFoundException when tid has no work; of the
                // work, only IsOriginWork is read.
                IrWork a = this.workById[tid];
                VendorBoolTree result;
                // Self-cycle result is vbAnd(vbAnd(vbAnd(vbAnd(VBTrue, going), when), while),
                // permit), where going is the flag-false atom over wGoingSnap[tid].
                if (this.EdgeGroup.IsSelfCycle)
                {
                    result = ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolAndFolder.Instance, VendorBoolTree.VBTrue, FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, this.wGoingSnap[tid]), FSharpList<VendorBoolTree>.Cons(this.rawEdgeWhenByWork[tid], FSharpList<VendorBoolTree>.Cons(this.rawEdgeWhileByWork[tid], FSharpList<VendorBoolTree>.Cons(VendorUserFbIr.BuildExecPermitTree(this.globalGateSym, this.hmiAutoExecPermit, this.wFaultHs03, this.workById, this.originReachableHelperIds, this.hmiOrgExecPermitOpt, this.hmiAnyExecPermitOpt, tid), FSharpList<VendorBoolTree>.Empty)))));
                }
                else
                {
                    VendorBoolTree vendorBoolTree;
                    // The token term applies only on transfer edges, only to works that are not
                    // origin works, and only when a token symbol exists; an origin work on a
                    // transfer edge, for example, gets VBTrue here.
                    if (this.EdgeGroup.IsTransfer && !a.IsOriginWork && this.wHasTok.ContainsKey(tid))
                    {
                        vendorBoolTree = VendorBoolTree.NewVBAtom(false, this.wHasTok[tid]);
                    }
                    else
                    {
                        vendorBoolTree = VendorBoolTree.VBTrue;
                    }
                    VendorBoolTree b = vendorBoolTree;
                    // Folds six terms onto VBTrue in the order going, finish, token, when, while,
                    // permit. In both branches BuildExecPermitTree runs while the list is built,
                    // once per call.
                    result = ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolAndAccumulator.Instance, VendorBoolTree.VBTrue, FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, this.wGoingSnap[tid]), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, this.wFinishSnap[tid]), FSharpList<VendorBoolTree>.Cons(b, FSharpList<VendorBoolTree>.Cons(this.rawEdgeWhenByWork[tid], FSharpList<VendorBoolTree>.Cons(this.rawEdgeWhileByWork[tid], FSharpList<VendorBoolTree>.Cons(VendorUserFbIr.BuildExecPermitTree(this.globalGateSym, this.hmiAutoExecPermit, this.wFaultHs03, this.workById, this.originReachableHelperIds, this.hmiOrgExecPermitOpt, this.hmiAnyExecPermitOpt, tid), FSharpList<VendorBoolTree>.Empty)))))));
                }
                return result;
            }
        }

        /// <summary>
        /// Turns a ten-element tuple (seven items plus a three-item Rest) into a flag-true atom
        /// over the fifth element, the first string; only that element feeds the result.
        /// </summary>
        [Serializable]
        internal sealed class ConstantTrueAtomSelector : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, VendorBoolTree>
        {
            internal ConstantTrueAtomSelector()
            {
            }

            public override VendorBoolTree Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> tupledArg)
            {
                IrWork arg = tupledArg.Item1;
                IrCallSpec arg2 = tupledArg.Item2;
                IrWork arg3 = tupledArg.Item3;
                IrWork arg4 = tupledArg.Item4;
                string item = tupledArg.Item5;
                string item2 = tupledArg.Item6;
                string item3 = tupledArg.Item7;
                Tuple<string, string, string> rest = tupledArg.Rest;
                string item4 = rest.Item1;
                string item5 = rest.Item2;
                string item6 = rest.Item3;
                VendorBoolTree result = VendorBoolTree.NewVBAtom(true, item);
                return result;
            }

            internal static readonly ConstantTrueAtomSelector Instance = new ConstantTrueAtomSelector();
        }

        /// <summary>
        /// A stateless vbAnd join with its own shared instance, built the same way as
        /// BoolAndCombiner.
        /// </summary>
        [Serializable]
        internal sealed class BoolAndJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolAndJoin()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.vbAnd(a2, b2);
                return result;
            }

            internal static readonly BoolAndJoin Instance = new BoolAndJoin();
        }

        /// <summary>
        /// A stateless vbAnd join; a fold with it ANDs the list elements left to right onto the
        /// seed.
        /// </summary>
        [Serializable]
        internal sealed class BoolAndMerge : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolAndMerge()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.vbAnd(a2, b2);
                return result;
            }

            internal static readonly BoolAndMerge Instance = new BoolAndMerge();
        }

        /// <summary>
        /// A stateless OrTrees join with its own shared instance, built the same way as
        /// BoolOrCombiner.
        /// </summary>
        [Serializable]
        internal sealed class BoolOrJoin : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolOrJoin()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.OrTrees(a2, b2);
                return result;
            }

            internal static readonly BoolOrJoin Instance = new BoolOrJoin();
        }

        /// <summary>
        /// Maps an edge group to its optional base-OK tree, using the pin text stored under the
        /// group's EdgeIndex.
        /// </summary>
        [Serializable]
        internal sealed class EdgeBaseOkPinMapper : FSharpFunc<IrEdgeGroup, FSharpOption<VendorBoolTree>>
        {
            /// <summary>
            /// Keyed by IrEdgeGroup.EdgeIndex; each value is a symbol name or one of the literal
            /// texts TRUE and FALSE.
            /// </summary>
            public Dictionary<int, string> edgeBaseOkPin;

            internal EdgeBaseOkPinMapper(Dictionary<int, string> edgeBaseOkPin)
            {
                this.edgeBaseOkPin = edgeBaseOkPin;
            }

            public override FSharpOption<VendorBoolTree> Invoke(IrEdgeGroup ed)
            {
                string text = null;
                FSharpOption<VendorBoolTree> result;
                // An edge with no entry yields None, since null is how F# represents None for
                // options.
                if (this.edgeBaseOkPin.TryGetValue(ed.EdgeIndex, out text))
                {
                    // string.Equals here is ordinal and case-sensitive, so only exact FALSE and
                    // TRUE count as constants; the text true in lower case falls through and
                    // becomes an atom.
                    if (!string.Equals(text, "FALSE"))
                    {
                        if (!string.Equals(text, "TRUE"))
                        {
                            // Any other text becomes a flag-true atom over that symbol; for
                            // example, pin text EB_3 gives Some(atom(true, EB_3)).
                            result = FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(true, text));
                            return result;
                        }
                    }
                    else
                    {
                        // FALSE yields None, the same as a missing entry, so callers cannot tell
                        // the two cases apart.
                        result = null;
                        return result;
                    }
                    // Reached only when the text is exactly TRUE, giving Some(VBTrue).
                    result = FSharpOption<VendorBoolTree>.Some(VendorBoolTree.VBTrue);
                }
                else
                {
                    result = null;
                }
                return result;
            }
        }

        /// <summary>
        /// A stateless OrTrees join; a fold with it ORs the list elements left to right onto the
        /// seed.
        /// </summary>
        [Serializable]
        internal sealed class BoolOrMerge : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolOrMerge()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.OrTrees(a2, b2);
                return result;
            }

            internal static readonly BoolOrMerge Instance = new BoolOrMerge();
        }

        /// <summary>
        /// Indexed mapping step that receives (index, work) and returns (work id, index), with the
        /// id first; for example, index 2 and work W7 give (W7, 2).
        /// </summary>
        [Serializable]
        internal sealed class WorkIdIndexPairer : OptimizedClosures.FSharpFunc<int, IrWork, Tuple<string, int>>
        {
            internal WorkIdIndexPairer()
            {
            }

            public override Tuple<string, int> Invoke(int i, IrWork w)
            {
                Tuple<string, int> result = new Tuple<string, int>(w.Id, i);
                return result;
            }

            internal static readonly WorkIdIndexPairer Instance = new WorkIdIndexPairer();
        }

        [Serializable]
        internal sealed partial class UidRankLookup : FSharpFunc<IrWork, FSharpOption<int>>
        {
            /// <summary>
            /// Rank for each work id; a work whose id has no entry gets no rank.
            /// </summary>
            public FSharpMap<string, int> uidRankByWorkId;

            internal UidRankLookup(FSharpMap<string, int> uidRankByWorkId)
            {
                this.uidRankByWorkId = uidRankByWorkId;
            }

            public override FSharpOption<int> Invoke(IrWork w)
            {
                // MapModule.TryFind returns None instead of throwing when the id is absent.
                return MapModule.TryFind<string, int>(w.Id, uidRankByWorkId);
            }
        }

        /// <summary>
        /// A stateless OrTrees join with a single shared instance.
        /// </summary>
        [Serializable]
        internal sealed class BoolOrPair : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolOrPair()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.OrTrees(a2, b2);
                return result;
            }

            internal static readonly BoolOrPair Instance = new BoolOrPair();
        }

        /// <summary>
        /// A stateless OrTrees join; its Invoke only hands both trees to OrTrees in the order
        /// given.
        /// </summary>
        [Serializable]
        internal sealed class BoolOrCollector : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolOrCollector()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.OrTrees(a2, b2);
                return result;
            }

            internal static readonly BoolOrCollector Instance = new BoolOrCollector();
        }

        /// <summary>
        /// For the owning work wid, maps each candidate peer id to an optional term tree and leaves
        /// out peers that are themselves targets.
        /// </summary>
        [Serializable]
        internal sealed class ProducerPeerPredicate : FSharpFunc<string, FSharpOption<VendorBoolTree>>
        {
            public ControlProjectIr ProjectIr;

            public Dictionary<string, string> wGoingSnap;

            public Dictionary<string, string> wFinishSnap;

            public Dictionary<string, string> wOutIntent;

            public Dictionary<string, string> wTailSnap;

            public Dictionary<string, string> wHasTok;

            public FSharpMap<string, IrWork> workById;

            public Dictionary<string, string> wLatchHold;

            /// <summary>
            /// Each dictionary and set is held as a reference and handed to TryBuildWorkTerms on
            /// every call, so contents changed after construction are used.
            /// </summary>
            public Dictionary<string, FSharpSet<string>> explicitPeersByWork;

            public Dictionary<string, string> vfbReservedByWork;

            public FSharpSet<string> transferSources;

            /// <summary>
            /// Peer ids in this set get None from Invoke without any call to TryBuildWorkTerms.
            /// </summary>
            public FSharpSet<string> targetIds;

            /// <summary>
            /// The owning work id, passed to TryBuildWorkTerms ahead of the peer id.
            /// </summary>
            public string wid;

            internal ProducerPeerPredicate(ControlProjectIr projectIr, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wOutIntent, Dictionary<string, string> wTailSnap, Dictionary<string, string> wHasTok, FSharpMap<string, IrWork> workById, Dictionary<string, string> wLatchHold, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<string, string> vfbReservedByWork, FSharpSet<string> transferSources, FSharpSet<string> targetIds, string wid)
            {
                this.ProjectIr = projectIr;
                this.wGoingSnap = wGoingSnap;
                this.wFinishSnap = wFinishSnap;
                this.wOutIntent = wOutIntent;
                this.wTailSnap = wTailSnap;
                this.wHasTok = wHasTok;
                this.workById = workById;
                this.wLatchHold = wLatchHold;
                this.explicitPeersByWork = explicitPeersByWork;
                this.vfbReservedByWork = vfbReservedByWork;
                this.transferSources = transferSources;
                this.targetIds = targetIds;
                this.wid = wid;
            }

            public override FSharpOption<VendorBoolTree> Invoke(string pid)
            {
                FSharpOption<VendorBoolTree> result;
                if (this.targetIds.Contains(pid))
                {
                    result = null;
                }
                else
                {
                    // Every captured input goes to TryBuildWorkTerms unchanged, so that call alone
                    // decides whether the peer yields a tree or None.
                    result = VendorUserFbIr.TryBuildWorkTerms(this.ProjectIr, this.wGoingSnap, this.wFinishSnap, this.wOutIntent, this.wTailSnap, this.wHasTok, this.workById, this.wLatchHold, this.explicitPeersByWork, this.vfbReservedByWork, this.transferSources, this.wid, pid, null);
                }
                return result;
            }
        }

        /// <summary>
        /// A stateless vbAnd join with a single shared instance.
        /// </summary>
        [Serializable]
        internal sealed class BoolAndPair : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            internal BoolAndPair()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                VendorBoolTree a2 = a;
                VendorBoolTree b2 = b;
                VendorBoolTree result = VendorUserFbIr.vbAnd(a2, b2);
                return result;
            }

            internal static readonly BoolAndPair Instance = new BoolAndPair();
        }

        [Serializable]
        internal sealed partial class FaultTermFactory : FSharpFunc<Tuple<int, string, int, int>, VendorBoolTree>
        {
            /// <summary>
            /// Policy and flags captured for building fault terms from an (int, string, int, int)
            /// tuple.
            /// </summary>
            public VendorSymbolPolicy policy;

            public bool enforceVendorNumericProfile;

            public ControlProjectIr ProjectIr;

            public bool isXgiReadable;

            public IoBindingPlanV2 ioPlan;

            /// <summary>
            /// The HashSet, List and Dictionary fields are held as references, so anything added
            /// through them ends up in the instances the creator passed in.
            /// </summary>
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

            /// <summary>
            /// Dictionary keyed by a (bool, string) tuple; tuples compare by value, so equal pairs
            /// find the same entry.
            /// </summary>
            public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;

            public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

            public Dictionary<Tuple<string, string>, string> effTokByWorkField;

            public List<VendorBoolTree> b1ImmediateFaultTerms;

            public Dictionary<string, string> edgeMemMap;

            /// <summary>
            /// FSharpRef cells share counters and flags between all closures that hold the same
            /// cell, and a write to .Value is seen by each of them.
            /// </summary>
            public FSharpRef<int> nextHmiBoolIdx;

            public FSharpRef<int> nextHmiWordIdx;

            public FSharpRef<int> scratchIdx;

            public FSharpRef<bool> snap16Emitted;

            /// <summary>
            /// Reference cell that holds an optional work id, where null means None; any holder of
            /// the cell can read or replace it.
            /// </summary>
            public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

            public FSharpRef<bool> useCmdTokenView;

            public FSharpRef<int> totalMathTrapCount;

            public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
        }
    }
}
