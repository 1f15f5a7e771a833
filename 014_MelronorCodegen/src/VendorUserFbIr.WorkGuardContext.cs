/*
 * Builds VendorBoolTree guard expressions for individual works, plus the small F# closure objects
 * that the guard and candidate-selection code passes to ListModule, SetModule and MapModule.
 * WorkGuardContext.Invoke builds a work's guard from its snapshot atoms, its raw edge conditions,
 * the exec-permit tree from BuildExecPermitTree and a reservation atom. Self-cycle edge groups add
 * an extra negated term made from pin guards and a prefix chosen by origin and token state. The
 * predicate closures check mutex-peer relations, set membership and rank triples, so candidates
 * that are Choice-wrapped works or edge groups can be filtered and compared. CandidateTreeMapper
 * holds the shared symbol tables and ref-cell counters that candidate-to-tree mapping reads and
 * advances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    internal sealed partial class WorkGuardContext : FSharpFunc<string, VendorBoolTree>
    {
        /// <summary>
        /// Maps a work id to its guard tree, with one layout for self-cycle edge groups and another
        /// for all other groups. Each per-work dictionary indexed below must contain tid, or the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public override VendorBoolTree Invoke(string tid)
        {
            // FSharpMap indexing raises KeyNotFoundException for an unknown id, so tid must be a
            // key of workById before any tree is built.
            IrWork irWork = workById[tid];
            FSharpList<VendorBoolTree> pinGeq;
            VendorBoolTree fbrTerm;
            if (EdgeGroup.IsSelfCycle)
            {
                // Keeps only the edges that SelfCycleEdgeFilter accepts for tid, then lets
                // EdgeGroupGuardBuilder turn each one into an optional tree; ListModule.Choose
                // drops the None results, so pinGeq may be empty.
                pinGeq = ListModule.Choose(new EdgeGroupGuardBuilder(ir, vfbReservedByWork), ListModule.Filter(new SelfCycleEdgeFilter(tid), ir.Edges));
                FSharpList<VendorBoolTree> prefix;
                // The prefix cases are tried in order and the first match wins. A work in
                // ManagedLatchWorkIds2 takes the hmiHomOrAbort-and-going term even if it is also
                // an untouched passive work or has a token.
                if (hasOriginFlow && SetModule.Contains(tid, originSummary.ManagedLatchWorkIds2))
                {
                    prefix = FSharpList<VendorBoolTree>.Cons(vbAnd(VendorBoolTree.NewVBAtom(true, hmiHomOrAbort), VendorBoolTree.NewVBAtom(true, wGoingSnap[tid])), FSharpList<VendorBoolTree>.Empty);
                }
                else if (IsUntouchedPassiveWork(originTouchedPassiveSet, irWork))
                {
                    // An untouched passive work adds no prefix term, so fbrTerm then depends only
                    // on the pin guards.
                    prefix = FSharpList<VendorBoolTree>.Empty;
                }
                else if (!irWork.IsOriginWork && wHasTok.ContainsKey(tid))
                {
                    // This is a non-origin work with a token symbol: hmiHomOrAbort is paired with
                    // a false-flagged atom on that work's wHasTok symbol.
                    prefix = FSharpList<VendorBoolTree>.Cons(vbAnd(VendorBoolTree.NewVBAtom(true, hmiHomOrAbort), VendorBoolTree.NewVBAtom(false, wHasTok[tid])), FSharpList<VendorBoolTree>.Empty);
                }
                else
                {
                    // This is the fallback for origin works and for works without a token entry:
                    // the prefix is just the hmiHomOrAbort atom.
                    prefix = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, hmiHomOrAbort), FSharpList<VendorBoolTree>.Empty);
                }
                FSharpList<VendorBoolTree> fbrTerms;
                // TailOrNull is null only on the empty F# list, so this branch runs when no
                // self-cycle edge produced a pin guard.
                if (pinGeq.TailOrNull == null)
                {
                    fbrTerms = prefix;
                }
                else if (!irWork.IsOriginWork && wHasTok.ContainsKey(tid))
                {
                    // The same non-origin token condition as the prefix case: all pin guards are
                    // first folded into one tree seeded with VBFalse, and that tree is paired with
                    // the false-flagged wHasTok atom through vbAnd. No separate terms are added.
                    fbrTerms = Operators.op_Append(prefix, FSharpList<VendorBoolTree>.Cons(vbAnd(ListModule.Fold(BoolTreeFoldHelpers.SharedOrCombinerTwo, VendorBoolTree.VBFalse, pinGeq), VendorBoolTree.NewVBAtom(false, wHasTok[tid])), FSharpList<VendorBoolTree>.Empty));
                }
                else
                {
                    // Otherwise each pin guard is appended as its own term after the prefix.
                    fbrTerms = Operators.op_Append(prefix, pinGeq);
                }
                // The terms are folded from VBFalse and the result is negated. If the prefix is
                // empty and there are no pin guards, fbrTerms is empty, the fold returns VBFalse
                // unchanged, and fbrTerm becomes vbNot(VBFalse).
                fbrTerm = vbNot(ListModule.Fold(NegationFoldHelpers.SharedOrCombinerThree, VendorBoolTree.VBFalse, fbrTerms));
                // Combines six terms, seeded with VBTrue: the going-snapshot atom, the When and
                // While edge trees, the exec-permit tree, the reservation atom and fbrTerm. Unlike
                // the other branch, no finish-snapshot atom is included.
                return ListModule.Fold(AndCombineFuncFour.SharedAndCombinerFour, VendorBoolTree.VBTrue, FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, wGoingSnap[tid]), FSharpList<VendorBoolTree>.Cons(rawEdgeWhenByWork[tid], FSharpList<VendorBoolTree>.Cons(rawEdgeWhileByWork[tid], FSharpList<VendorBoolTree>.Cons(BuildExecPermitTree(globalGateSym, hmiAutoExecPermit, wFaultHs03, workById, originReachableHelperIds, hmiOrgExecPermitOpt, hmiAnyExecPermitOpt, tid), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, vfbReservedByWork[tid]), FSharpList<VendorBoolTree>.Cons(fbrTerm, FSharpList<VendorBoolTree>.Empty)))))));
            }
            VendorBoolTree item;
            // A token atom is used only for transfer groups on non-origin works that have a
            // wHasTok entry; every other case contributes VBTrue.
            if (EdgeGroup.IsTransfer && !irWork.IsOriginWork && wHasTok.ContainsKey(tid))
            {
                item = VendorBoolTree.NewVBAtom(false, wHasTok[tid]);
            }
            else
            {
                item = VendorBoolTree.VBTrue;
            }
            fbrTerm = item;
            // Combines seven terms, seeded with VBTrue. It adds the wFinishSnap atom, so tid must
            // also be a key of wFinishSnap here, and the term order differs from the self-cycle
            // branch.
            return ListModule.Fold(AndCombineFuncFive.SharedAndCombinerFive, VendorBoolTree.VBTrue, FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, wGoingSnap[tid]), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, wFinishSnap[tid]), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, vfbReservedByWork[tid]), FSharpList<VendorBoolTree>.Cons(fbrTerm, FSharpList<VendorBoolTree>.Cons(rawEdgeWhenByWork[tid], FSharpList<VendorBoolTree>.Cons(rawEdgeWhileByWork[tid], FSharpList<VendorBoolTree>.Cons(BuildExecPermitTree(globalGateSym, hmiAutoExecPermit, wFaultHs03, workById, originReachableHelperIds, hmiOrgExecPermitOpt, hmiAnyExecPermitOpt, tid), FSharpList<VendorBoolTree>.Empty))))))));
        }
    }

    /// <summary>
    /// Two-argument wrapper around vbAnd, shared through the Instance singleton. Deriving from
    /// OptimizedClosures.FSharpFunc lets F# folds call it with both arguments at once instead of
    /// through a partial application.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeAnd3 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly BoolTreeAnd3 Instance = new BoolTreeAnd3();

        internal BoolTreeAnd3()
        {
        }

        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return vbAnd(a, b);
        }
    }

    /// <summary>
    /// Closure that turns a work id into the negation of the tree returned by BuildMutexPeerTerms,
    /// using the maps captured when it was constructed.
    /// </summary>
    [Serializable]
    internal sealed class NotWorkGuardTree : FSharpFunc<string, VendorBoolTree>
    {
        public ControlProjectIr ir;
        public Dictionary<string, string> wGoingSnap;
        public Dictionary<string, string> wFinishSnap;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dictionary<string, string> wOutIntent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dictionary<string, string> wTailSnap;
        public Dictionary<string, string> wHasTok;
        public FSharpMap<string, IrWork> workById;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dictionary<string, string> wLatchHold;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dictionary<string, FSharpSet<string>> explicitPeersByWork;
        public Dictionary<string, string> vfbReservedByWork;
        /// <summary>
        /// tSet and xferSrcs are both sets of ids; the constructor takes tSet first, but Invoke
        /// passes xferSrcs before tSet to BuildMutexPeerTerms.
        /// </summary>
        public FSharpSet<string> tSet;
        public FSharpSet<string> xferSrcs;

        [DebuggerNonUserCode]
        internal NotWorkGuardTree(ControlProjectIr ir, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wOutIntent, Dictionary<string, string> wTailSnap, Dictionary<string, string> wHasTok, FSharpMap<string, IrWork> workById, Dictionary<string, string> wLatchHold, Dictionary<string, FSharpList<string>> mutexPeersByWork, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<string, string> vfbReservedByWork, FSharpSet<string> tSet, FSharpSet<string> xferSrcs)
        {
            this.ir = ir;
            this.wGoingSnap = wGoingSnap;
            this.wFinishSnap = wFinishSnap;
            this.wOutIntent = wOutIntent;
            this.wTailSnap = wTailSnap;
            this.wHasTok = wHasTok;
            this.workById = workById;
            this.wLatchHold = wLatchHold;
            this.mutexPeersByWork = mutexPeersByWork;
            this.explicitPeersByWork = explicitPeersByWork;
            this.vfbReservedByWork = vfbReservedByWork;
            this.tSet = tSet;
            this.xferSrcs = xferSrcs;
        }

        public override VendorBoolTree Invoke(string tid)
        {
            // Every captured map is forwarded unchanged; the closure only fixes those arguments
            // and applies vbNot to the result.
            return vbNot(BuildMutexPeerTerms(ir, wGoingSnap, wFinishSnap, wOutIntent, wTailSnap, wHasTok, workById, wLatchHold, mutexPeersByWork, explicitPeersByWork, vfbReservedByWork, xferSrcs, tSet, tid));
        }
    }

    /// <summary>
    /// Same vbAnd wrapper as BoolTreeAnd3, kept as a separate singleton type.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeAndPair : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly BoolTreeAndPair Instance = new BoolTreeAndPair();

        internal BoolTreeAndPair()
        {
        }

        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return vbAnd(a, b);
        }
    }

    /// <summary>
    /// Lifts an IrWork into Choice1Of2, so works and edge groups can share a single candidate list.
    /// </summary>
    [Serializable]
    internal sealed class WorkChoiceWrapper : FSharpFunc<IrWork, FSharpChoice<IrWork, IrEdgeGroup>>
    {
        internal static readonly WorkChoiceWrapper Instance = new WorkChoiceWrapper();

        internal WorkChoiceWrapper()
        {
        }

        public override FSharpChoice<IrWork, IrEdgeGroup> Invoke(IrWork Item)
        {
            return FSharpChoice<IrWork, IrEdgeGroup>.NewChoice1Of2(Item);
        }
    }

    /// <summary>
    /// Lifts an IrEdgeGroup into Choice2Of2, the counterpart of WorkChoiceWrapper.
    /// </summary>
    [Serializable]
    internal sealed class EdgeGroupChoiceWrapper : FSharpFunc<IrEdgeGroup, FSharpChoice<IrWork, IrEdgeGroup>>
    {
        internal static readonly EdgeGroupChoiceWrapper Instance = new EdgeGroupChoiceWrapper();

        internal EdgeGroupChoiceWrapper()
        {
        }

        public override FSharpChoice<IrWork, IrEdgeGroup> Invoke(IrEdgeGroup Item)
        {
            return FSharpChoice<IrWork, IrEdgeGroup>.NewChoice2Of2(Item);
        }
    }

    /// <summary>
    /// Predicate fixed on one source work id: true when both ids are keys of workById and
    /// AreMutexPeers reports the two works as peers.
    /// </summary>
    [Serializable]
    internal sealed class MutexPeerPairCheck : FSharpFunc<string, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> workById;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        public string sourceWorkId;

        [DebuggerNonUserCode]
        internal MutexPeerPairCheck(ControlProjectIr ir, FSharpMap<string, IrWork> workById, Dictionary<string, FSharpList<string>> mutexPeersByWork, string sourceWorkId)
        {
            this.ir = ir;
            this.workById = workById;
            this.mutexPeersByWork = mutexPeersByWork;
            this.sourceWorkId = sourceWorkId;
        }

        public override bool Invoke(string wb)
        {
            // Both lookups are checked first because the map indexer below would throw on an
            // unknown id; an id missing on either side simply counts as not a peer.
            if (MapModule.ContainsKey(sourceWorkId, workById) && MapModule.ContainsKey(wb, workById))
            {
                return AreMutexPeers(ir, mutexPeersByWork, workById[sourceWorkId], workById[wb]);
            }
            return false;
        }
    }

    /// <summary>
    /// True when at least one id in targetWorkIds is a mutex peer of wa. An empty target set gives
    /// false, because SetModule.Exists finds no element.
    /// </summary>
    [Serializable]
    internal sealed class MutexConflictPredicate : FSharpFunc<string, bool>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> workById;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        public FSharpSet<string> targetWorkIds;

        [DebuggerNonUserCode]
        internal MutexConflictPredicate(ControlProjectIr ir, FSharpMap<string, IrWork> workById, Dictionary<string, FSharpList<string>> mutexPeersByWork, FSharpSet<string> targetWorkIds)
        {
            this.ir = ir;
            this.workById = workById;
            this.mutexPeersByWork = mutexPeersByWork;
            this.targetWorkIds = targetWorkIds;
        }

        public override bool Invoke(string wa)
        {
            // A new MutexPeerPairCheck is built for each call, with wa as the fixed source and
            // each target id as wb.
            return SetModule.Exists(new MutexPeerPairCheck(ir, workById, mutexPeersByWork, wa), targetWorkIds);
        }
    }

    /// <summary>
    /// Membership predicate used to count list entries that belong to allowedIds.
    /// </summary>
    [Serializable]
    internal sealed class LeftSetMembership : FSharpFunc<string, bool>
    {
        public FSharpSet<string> allowedIds;

        [DebuggerNonUserCode]
        internal LeftSetMembership(FSharpSet<string> allowedIds)
        {
            this.allowedIds = allowedIds;
        }

        public override bool Invoke(string value)
        {
            return allowedIds.Contains(value);
        }
    }

    /// <summary>
    /// Membership predicate used to count list entries that belong to blockedIds.
    /// </summary>
    [Serializable]
    internal sealed class RightSetMembership : FSharpFunc<string, bool>
    {
        public FSharpSet<string> blockedIds;

        [DebuggerNonUserCode]
        internal RightSetMembership(FSharpSet<string> blockedIds)
        {
            this.blockedIds = blockedIds;
        }

        public override bool Invoke(string value)
        {
            return blockedIds.Contains(value);
        }
    }

    /// <summary>
    /// Checks an (id, limit, members) tuple: true only when the members include ids from both sets
    /// and the two counts together exceed the limit. The first tuple item is not read.
    /// </summary>
    [Serializable]
    internal sealed class SharedPeerCountCheck : FSharpFunc<Tuple<string, int, FSharpList<string>>, bool>
    {
        public FSharpSet<string> leftIds;
        public FSharpSet<string> rightIds;

        [DebuggerNonUserCode]
        internal SharedPeerCountCheck(FSharpSet<string> leftIds, FSharpSet<string> rightIds)
        {
            this.leftIds = leftIds;
            this.rightIds = rightIds;
        }

        public override bool Invoke(Tuple<string, int, FSharpList<string>> tupledArg)
        {
            int item = tupledArg.Item2;
            FSharpList<string> item2 = tupledArg.Item3;
            // Counts each list entry found in leftIds; duplicate entries are counted again, and an
            // id that is in both sets is counted once on each side.
            int length = ListModule.Filter(new LeftSetMembership(leftIds), item2).Length;
            int length2 = ListModule.Filter(new RightSetMembership(rightIds), item2).Length;
            // Example: members [a; b; c], leftIds {a}, rightIds {b; c} and limit 2 give 1 + 2 = 3
            // > 2, so the result is true. With limit 3 the result is false, and if either count is
            // zero the result is false whatever the limit.
            if (length > 0 && length2 > 0)
            {
                return length + length2 > item;
            }
            return false;
        }
    }

    /// <summary>
    /// Another vbAnd wrapper singleton, identical in behaviour to BoolTreeAnd3.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeAndFold : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly BoolTreeAndFold Instance = new BoolTreeAndFold();

        internal BoolTreeAndFold()
        {
        }

        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return vbAnd(a, b);
        }
    }

    /// <summary>
    /// Compares a fixed first candidate with c2: true when both yield the same TypedPlcIr.iie
    /// triple, otherwise the result of ItemsConflict.
    /// </summary>
    [Serializable]
    internal sealed class SameRankCandidateCheck : FSharpFunc<FSharpChoice<IrWork, IrEdgeGroup>, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> workById;
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        public Dictionary<int, Tuple<string, int, FSharpList<string>>> zmCntSymByIdx;
        public FSharpMap<string, int> uidRankByWorkId;
        public FSharpChoice<IrWork, IrEdgeGroup> firstCandidate;

        [DebuggerNonUserCode]
        internal SameRankCandidateCheck(ControlProjectIr ir, FSharpMap<string, IrWork> workById, Dictionary<string, FSharpList<string>> mutexPeersByWork, Dictionary<int, Tuple<string, int, FSharpList<string>>> zmCntSymByIdx, FSharpMap<string, int> uidRankByWorkId, FSharpChoice<IrWork, IrEdgeGroup> firstCandidate)
        {
            this.ir = ir;
            this.workById = workById;
            this.mutexPeersByWork = mutexPeersByWork;
            this.zmCntSymByIdx = zmCntSymByIdx;
            this.uidRankByWorkId = uidRankByWorkId;
            this.firstCandidate = firstCandidate;
        }

        public override bool Invoke(FSharpChoice<IrWork, IrEdgeGroup> c2)
        {
            Tuple<int, int, int> tuple = TypedPlcIr.iie(workById, uidRankByWorkId, firstCandidate);
            Tuple<int, int, int> tuple2 = TypedPlcIr.iie(workById, uidRankByWorkId, c2);
            int item = tuple.Item1;
            int item2 = tuple.Item2;
            int item3 = tuple.Item3;
            int item4 = tuple2.Item1;
            int item5 = tuple2.Item2;
            int item6 = tuple2.Item3;
            // Equal triples end the check at once without calling ItemsConflict, so comparing a
            // candidate with itself always returns true.
            if (item == item4 && item2 == item5 && item3 == item6)
            {
                return true;
            }
            return ItemsConflict(ir, workById, mutexPeersByWork, zmCntSymByIdx, firstCandidate, c2);
        }
    }

    /// <summary>
    /// True for c1 when every candidate in manyCands either shares c1's iie triple or conflicts
    /// with it according to ItemsConflict. An empty manyCands gives true, because ListModule.ForAll
    /// holds on an empty list.
    /// </summary>
    [Serializable]
    internal sealed class AllCandidatesCompatible : FSharpFunc<FSharpChoice<IrWork, IrEdgeGroup>, bool>
    {
        public ControlProjectIr ir;
        public FSharpMap<string, IrWork> workById;
        public Dictionary<string, FSharpList<string>> mutexPeersByWork;
        public Dictionary<int, Tuple<string, int, FSharpList<string>>> zmCntSymByIdx;
        public FSharpMap<string, int> uidRankByWorkId;
        public FSharpList<FSharpChoice<IrWork, IrEdgeGroup>> manyCands;

        [DebuggerNonUserCode]
        internal AllCandidatesCompatible(ControlProjectIr ir, FSharpMap<string, IrWork> workById, Dictionary<string, FSharpList<string>> mutexPeersByWork, Dictionary<int, Tuple<string, int, FSharpList<string>>> zmCntSymByIdx, FSharpMap<string, int> uidRankByWorkId, FSharpList<FSharpChoice<IrWork, IrEdgeGroup>> manyCands)
        {
            this.ir = ir;
            this.workById = workById;
            this.mutexPeersByWork = mutexPeersByWork;
            this.zmCntSymByIdx = zmCntSymByIdx;
            this.uidRankByWorkId = uidRankByWorkId;
            this.manyCands = manyCands;
        }

        public override bool Invoke(FSharpChoice<IrWork, IrEdgeGroup> c1)
        {
            return ListModule.ForAll(new SameRankCandidateCheck(ir, workById, mutexPeersByWork, zmCntSymByIdx, uidRankByWorkId, c1), manyCands);
        }
    }

    /// <summary>
    /// vbAnd wrapper singleton, identical in behaviour to the other BoolTreeAnd types.
    /// </summary>
    [Serializable]
    internal sealed class BoolTreeAndReduce : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
    {
        internal static readonly BoolTreeAndReduce Instance = new BoolTreeAndReduce();

        internal BoolTreeAndReduce()
        {
        }

        public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
        {
            return vbAnd(a, b);
        }
    }

    [Serializable]
    internal sealed partial class CandidateTreeMapper : FSharpFunc<FSharpChoice<IrWork, IrEdgeGroup>, FSharpOption<VendorBoolTree>>
    {
        /// <summary>
        /// Shared state for mapping a single candidate to an optional tree. The FSharpRef fields
        /// are reference cells, so every closure built with the same cell reads and advances the
        /// same counter or flag.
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
        /// The next free HMI bool index; because it is a ref cell, an increment made through this
        /// mapper is also seen by the code that created the cell.
        /// </summary>
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
        public Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName;
        public Dictionary<string, string> tokMeasByName;
        public HashSet<string> notApplicableOrUnmeasuredFields;
        public Dictionary<string, string> tokValSymToMeasSym;
        public Dictionary<string, string> wFinishSnap;
        public FSharpList<SymRefEntry> allEntries;
        /// <summary>
        /// Ref-cell flag that is read and written through every holder of this cell, like the
        /// counters above.
        /// </summary>
        public FSharpRef<bool> snap16Emitted;
        public Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache;
        /// <summary>
        /// The current token work id is held in a ref cell, so whichever code holds the same cell
        /// sees the value that was set last.
        /// </summary>
        public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;
        public FSharpRef<bool> useCmdTokenView;
        public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;
        public Dictionary<Tuple<string, string>, string> effTokByWorkField;
        public FSharpRef<int> totalMathTrapCount;
        /// <summary>
        /// Holds an optional list of trap names; None in the cell means no bucket is active.
        /// </summary>
        public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;
        public List<VendorBoolTree> b1ImmediateFaultTerms;
        public Dictionary<string, string> edgeMemMap;
        public FSharpMap<string, IrWork> workById;
        public Dictionary<string, string> vfbEligSymByWork;
        public FSharpMap<string, int> uidRankByWorkId;
        public Dictionary<int, string> edgeEligSym;
        public Dictionary<string, string> feasByWork;
        public Dictionary<int, string> feasByEdge;
        /// <summary>
        /// The candidate this mapper instance is bound to: Choice1Of2 holds a work and Choice2Of2
        /// holds an edge group.
        /// </summary>
        public FSharpChoice<IrWork, IrEdgeGroup> choice;
    }
}
