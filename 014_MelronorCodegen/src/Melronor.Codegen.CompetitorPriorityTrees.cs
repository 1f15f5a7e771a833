/*
 * Builds the closure objects that compose boolean trees for competitor priority between works and
 * edge groups. CandidateTreeMapper and PendingGate each hold one choice and map another work or
 * edge group to a term. They skip a competitor whose TypedPlcIr.iie key equals the held choice's
 * key, look up a gate symbol for the competitor, and AND its atom with CompareWorkPriority(o,
 * choice). The stateless two-argument classes join trees with OrTrees or vbAnd, and the smaller
 * ones look up trees or names in dictionaries, test IsSelfCycle, or forward curried formatter
 * calls. The mutable collections and ref cells handed to the mappers reach CompareWorkPriority as
 * the same objects, so all of them share that state with the caller.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        internal sealed partial class CandidateTreeMapper : FSharpFunc<FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>, FSharpOption<VendorBoolTree>>
        {
            /// <summary>
            /// Holds the generation environment plus the choice whose competitors are being mapped;
            /// the constructor only stores references, so the collections and ref cells stay shared
            /// with the caller and with CompareWorkPriority.
            /// </summary>
            [DebuggerNonUserCode]
            internal CandidateTreeMapper(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpMap<string, Melronor.Ir.IrWork> workById, Dictionary<string, string> vfbEligSymByWork, FSharpMap<string, int> uidRankByWorkId, Dictionary<int, string> edgeEligSym, Dictionary<string, string> feasByWork, Dictionary<int, string> feasByEdge, FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> choice)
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
                this.productFieldsByName = productFieldsByName;
                this.tokMeasByName = tokMeasByName;
                this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
                this.tokValSymToMeasSym = tokValSymToMeasSym;
                this.wFinishSnap = wFinishSnap;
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
                this.workById = workById;
                this.vfbEligSymByWork = vfbEligSymByWork;
                this.uidRankByWorkId = uidRankByWorkId;
                this.edgeEligSym = edgeEligSym;
                this.feasByWork = feasByWork;
                this.feasByEdge = feasByEdge;
                // choice is the fixed side of every comparison: Invoke receives each competitor o
                // and measures it against this stored value.
                this.choice = choice;
            }

            /// <summary>
            /// Maps one competitor o to an optional term that holds when o is feasible and
            /// CompareWorkPriority(o, choice) holds; None, represented as null, means o contributes
            /// nothing.
            /// </summary>
            public override FSharpOption<VendorBoolTree> Invoke(FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> o)
            {
                Tuple<int, int, int> otherKey = TypedPlcIr.iie(workById, uidRankByWorkId, o);
                Tuple<int, int, int> ownKey = TypedPlcIr.iie(workById, uidRankByWorkId, choice);
                // Each call to iie builds a fresh tuple, so the three parts are compared by value;
                // for example keys (0,2,5) and (0,2,5) match, while (0,2,6) does not.
                bool sameKey = otherKey.Item1 == ownKey.Item1 && otherKey.Item2 == ownKey.Item2 && otherKey.Item3 == ownKey.Item3;

                // Both sides are keyed by TypedPlcIr.iie over workById and uidRankByWorkId; when all three
                // key parts match, the candidate is treated as this choice itself and yields no
                // term, so an item never competes against itself.
                if (sameKey)
                {
                    return null;
                }

                string feasSym;
                // FSharpChoice has only two cases, so a failed Choice1Of2 test means o is an edge
                // group, and the cast that follows holds for any non-null o.
                FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice1Of2 workChoice = o as FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice1Of2;
                if (workChoice == null)
                {
                    FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice2Of2 edgeChoice = (FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice2Of2)o;
                    Melronor.Ir.IrEdgeGroup eg = edgeChoice.Item;
                    // Edge groups use feasByEdge keyed by EdgeIndex; the indexer throws
                    // KeyNotFoundException when the index has no entry, so every competing edge
                    // group needs a feasibility symbol.
                    feasSym = feasByEdge[(eg).EdgeIndex];
                }
                else
                {
                    Melronor.Ir.IrWork work = workChoice.Item;
                    // Works use feasByWork keyed by Id, with the same need for an entry for every
                    // competing work.
                    feasSym = feasByWork[(work).Id];
                }

                string text = feasSym;
                // The comparison is ordinal and case sensitive, so only the exact text FALSE
                // counts as constant false; such a competitor yields None, and CompareWorkPriority
                // is never called for it.
                if (string.Equals(text, "FALSE"))
                {
                    return null;
                }

                // Reached only after the FALSE check; it receives the shared collections and ref
                // cells, then o and choice in that order, with the competitor first and the own
                // choice second.
                VendorBoolTree priority = VendorUserFbIr.CompareWorkPriority(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, workById, vfbEligSymByWork, uidRankByWorkId, edgeEligSym, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, o, choice);
                // With constant TRUE the feasibility conjunct is left out: TRUE gives
                // Some(priority), while a symbol name s gives Some(vbAnd(atom s, priority)).
                if (string.Equals(text, "TRUE"))
                {
                    return FSharpOption<VendorBoolTree>.Some(priority);
                }

                // Any other string is taken as a symbol name, wrapped as an atom with the flag
                // true, and placed in front of the priority tree.
                return FSharpOption<VendorBoolTree>.Some(VendorUserFbIr.vbAnd(VendorBoolTree.NewVBAtom(true, text), priority));
            }
        }

        /// <summary>
        /// Stateless two-argument closure that joins two trees with OrTrees; the same shape repeats
        /// in several classes below, which differ only in name.
        /// </summary>
        [Serializable]
        internal sealed class OrTreeMerger2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal OrTreeMerger2()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }

            /// <summary>
            /// It holds no state, so one shared instance serves every use.
            /// </summary>
            internal static readonly OrTreeMerger2 Instance = new OrTreeMerger2();
        }

        [Serializable]
        internal sealed class OrTreeFolder2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal OrTreeFolder2()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }

            internal static readonly OrTreeFolder2 Instance = new OrTreeFolder2();
        }

        /// <summary>
        /// This is the only combiner here that joins with vbAnd instead of OrTrees.
        /// </summary>
        [Serializable]
        internal sealed class AndTreeMerger2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal AndTreeMerger2()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.vbAnd(a, b);
            }

            internal static readonly AndTreeMerger2 Instance = new AndTreeMerger2();
        }

        [Serializable]
        internal sealed class OrTreeReducer2 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal OrTreeReducer2()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }

            internal static readonly OrTreeReducer2 Instance = new OrTreeReducer2();
        }

        /// <summary>
        /// Turns a symbol name into an atom with the flag true, the same way CandidateTreeMapper
        /// and PendingGate build their gate atoms.
        /// </summary>
        [Serializable]
        internal sealed class AtomFromName : FSharpFunc<string, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal AtomFromName()
            {
            }

            public override VendorBoolTree Invoke(string rs)
            {
                return VendorBoolTree.NewVBAtom(true, rs);
            }

            internal static readonly AtomFromName Instance = new AtomFromName();
        }

        [Serializable]
        internal sealed class ReservedWorkLookup : FSharpFunc<string, FSharpOption<string>>
        {
            /// <summary>
            /// Held by reference, so entries added to the dictionary after construction are seen by
            /// later lookups.
            /// </summary>
            public Dictionary<string, string> vfbReservedByWork;

            [DebuggerNonUserCode]
            internal ReservedWorkLookup(Dictionary<string, string> vfbReservedByWork)
            {
                this.vfbReservedByWork = vfbReservedByWork;
            }

            /// <summary>
            /// Returns Some with the stored name when pid is a key and None (null) otherwise;
            /// Dictionary rejects a null pid with ArgumentNullException.
            /// </summary>
            public override FSharpOption<string> Invoke(string pid)
            {
                string value = null;
                if (vfbReservedByWork.TryGetValue(pid, out value))
                {
                    return FSharpOption<string>.Some(value);
                }

                return null;
            }
        }

        /// <summary>
        /// Forwards an int to the held function unchanged, so calling it gives the same string as
        /// calling innerFunc directly.
        /// </summary>
        [Serializable]
        internal sealed class PartialIndexFormatter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> innerFunc;

            [DebuggerNonUserCode]
            internal PartialIndexFormatter(FSharpFunc<int, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(int arg20)
            {
                return innerFunc.Invoke(arg20);
            }
        }

        [Serializable]
        internal sealed class CurriedStringFormatter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> outerFunc;

            [DebuggerNonUserCode]
            internal CurriedStringFormatter(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
            {
                this.outerFunc = outerFunc;
            }

            public override FSharpFunc<int, string> Invoke(string arg10)
            {
                FSharpFunc<int, string> arg11 = outerFunc.Invoke(arg10);
                return new PartialIndexFormatter(arg11);
            }
        }

        /// <summary>
        /// Same forwarding wrapper as PartialIndexFormatter, used as the second stage of
        /// CurriedIndexFormatter.
        /// </summary>
        [Serializable]
        internal sealed class BoundIndexFormatter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> innerFunc;

            [DebuggerNonUserCode]
            internal BoundIndexFormatter(FSharpFunc<int, string> innerFunc)
            {
                this.innerFunc = innerFunc;
            }

            public override string Invoke(int arg20)
            {
                return innerFunc.Invoke(arg20);
            }
        }

        /// <summary>
        /// Int-then-int form of CurriedStringFormatter: the first index is applied at once and the
        /// returned function is wrapped in a BoundIndexFormatter.
        /// </summary>
        [Serializable]
        internal sealed class CurriedIndexFormatter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> outerFunc;

            [DebuggerNonUserCode]
            internal CurriedIndexFormatter(FSharpFunc<int, FSharpFunc<int, string>> outerFunc)
            {
                this.outerFunc = outerFunc;
            }

            public override FSharpFunc<int, string> Invoke(int arg10)
            {
                FSharpFunc<int, string> arg11 = outerFunc.Invoke(arg10);
                return new BoundIndexFormatter(arg11);
            }
        }

        /// <summary>
        /// Competitor mapper like CandidateTreeMapper, but each competitor is gated by a pending
        /// symbol and there are no TRUE or FALSE shortcuts, so every competitor with a different
        /// key yields a term.
        /// </summary>
        [Serializable]
        internal sealed class PendingGate : FSharpFunc<FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>, FSharpOption<VendorBoolTree>>
        {
            public VendorSymbolPolicy policy;

            public bool enforceVendorNumericProfile;

            public Melronor.Ir.ControlProjectIr ir;

            public bool isXgiReadable;

            public Melronor.Ir.IoBindingPlanV2 ioPlan;

            public HashSet<string> usedNames;

            public List<VendorGlobalSym> globals;

            public HashSet<string> externalsUsed;

            public List<VendorNetStmt> mainStmts;

            /// <summary>
            /// Counters and flags are kept as ref cells, so a change made through one is seen by
            /// the caller and by every other closure holding the same cell.
            /// </summary>
            public FSharpRef<int> nextHmiBoolIdx;

            public FSharpRef<int> nextHmiWordIdx;

            public FSharpRef<int> scratchIdx;

            public Dictionary<string, Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName;

            public Dictionary<string, string> tokMeasByName;

            public HashSet<string> notApplicableOrUnmeasuredFields;

            public Dictionary<string, string> tokValSymToMeasSym;

            public Dictionary<string, string> wFinishSnap;

            public FSharpList<SymRefEntry> allEntries;

            public FSharpRef<bool> snap16Emitted;

            public Dictionary<Tuple<bool, string>, Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache;

            public FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt;

            public FSharpRef<bool> useCmdTokenView;

            public Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField;

            public Dictionary<Tuple<string, string>, string> effTokByWorkField;

            public FSharpRef<int> totalMathTrapCount;

            public FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt;

            public List<VendorBoolTree> b1ImmediateFaultTerms;

            public Dictionary<string, string> edgeMemMap;

            public FSharpMap<string, Melronor.Ir.IrWork> workById;

            public Dictionary<string, string> vfbEligSymByWork;

            public FSharpMap<string, int> uidRankByWorkId;

            public Dictionary<int, string> edgeEligSym;

            /// <summary>
            /// pendByWork and pendByEdge give the gate symbol for each competing work (by Id) and
            /// edge group (by EdgeIndex); both must cover every competitor, because Invoke reads
            /// them with the throwing indexer.
            /// </summary>
            public Dictionary<string, string> pendByWork;

            public Dictionary<int, string> pendByEdge;

            /// <summary>
            /// The fixed own side of every comparison in Invoke.
            /// </summary>
            public FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> choice;

            /// <summary>
            /// Stores references only; nothing is copied or computed here.
            /// </summary>
            [DebuggerNonUserCode]
            internal PendingGate(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, Melronor.Ir.ControlProjectIr ir, bool isXgiReadable, Melronor.Ir.IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Dictionary<string, Tuple<Melronor.Ir.ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, FSharpRef<bool> snap16Emitted, Dictionary<Tuple<bool, string>, Tuple<string, Melronor.Ir.ScalarKind>> obsArrCache, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpMap<string, Melronor.Ir.IrWork> workById, Dictionary<string, string> vfbEligSymByWork, FSharpMap<string, int> uidRankByWorkId, Dictionary<int, string> edgeEligSym, Dictionary<string, string> pendByWork, Dictionary<int, string> pendByEdge, FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> choice)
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
                this.productFieldsByName = productFieldsByName;
                this.tokMeasByName = tokMeasByName;
                this.notApplicableOrUnmeasuredFields = notApplicableOrUnmeasuredFields;
                this.tokValSymToMeasSym = tokValSymToMeasSym;
                this.wFinishSnap = wFinishSnap;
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
                this.workById = workById;
                this.vfbEligSymByWork = vfbEligSymByWork;
                this.uidRankByWorkId = uidRankByWorkId;
                this.edgeEligSym = edgeEligSym;
                this.pendByWork = pendByWork;
                this.pendByEdge = pendByEdge;
                this.choice = choice;
            }

            public override FSharpOption<VendorBoolTree> Invoke(FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> o)
            {
                Tuple<int, int, int> otherKey = TypedPlcIr.iie(workById, uidRankByWorkId, o);
                Tuple<int, int, int> ownKey = TypedPlcIr.iie(workById, uidRankByWorkId, choice);
                bool sameKey = otherKey.Item1 == ownKey.Item1 && otherKey.Item2 == ownKey.Item2 && otherKey.Item3 == ownKey.Item3;

                // A competitor whose iie key equals the own key in all three parts gets None here,
                // the same rule CandidateTreeMapper applies.
                if (sameKey)
                {
                    return null;
                }

                string pendSym;
                // Same two-case dispatch as in CandidateTreeMapper: anything that is not a work is
                // an edge group.
                FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice1Of2 workChoice = o as FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice1Of2;
                if (workChoice == null)
                {
                    FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice2Of2 edgeChoice = (FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice2Of2)o;
                    Melronor.Ir.IrEdgeGroup eg = edgeChoice.Item;
                    pendSym = pendByEdge[(eg).EdgeIndex];
                }
                else
                {
                    Melronor.Ir.IrWork work = workChoice.Item;
                    pendSym = pendByWork[(work).Id];
                }

                // The pending symbol is used as given, even when its text is TRUE or FALSE; it is
                // always wrapped as an atom.
                string rs = pendSym;
                // Builds vbAnd(atom pendSym, CompareWorkPriority(o, choice)), so the term holds
                // only when the competitor is pending and the comparison holds.
                return FSharpOption<VendorBoolTree>.Some(VendorUserFbIr.vbAnd(VendorBoolTree.NewVBAtom(true, rs), VendorUserFbIr.CompareWorkPriority(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, workById, vfbEligSymByWork, uidRankByWorkId, edgeEligSym, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, o, choice)));
            }
        }

        /// <summary>
        /// Further stateless OrTrees combiners that behave the same as OrTreeMerger2.
        /// </summary>
        [Serializable]
        internal sealed class OrTreeAccumulator3 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal OrTreeAccumulator3()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }

            internal static readonly OrTreeAccumulator3 Instance = new OrTreeAccumulator3();
        }

        [Serializable]
        internal sealed class OrTreeAggregator : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            [DebuggerNonUserCode]
            internal OrTreeAggregator()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return VendorUserFbIr.OrTrees(a, b);
            }

            internal static readonly OrTreeAggregator Instance = new OrTreeAggregator();
        }

        /// <summary>
        /// Looks up a stored tree for an edge group by its EdgeIndex and returns None when no tree
        /// exists; EdgeFireTreeFinder below does exactly the same.
        /// </summary>
        [Serializable]
        internal sealed class EdgeFireTreeLookup3 : FSharpFunc<Melronor.Ir.IrEdgeGroup, FSharpOption<VendorBoolTree>>
        {
            /// <summary>
            /// Held by reference, so trees added to the dictionary later are found by later calls.
            /// </summary>
            public Dictionary<int, VendorBoolTree> edgeFireTree;

            [DebuggerNonUserCode]
            internal EdgeFireTreeLookup3(Dictionary<int, VendorBoolTree> edgeFireTree)
            {
                this.edgeFireTree = edgeFireTree;
            }

            public override FSharpOption<VendorBoolTree> Invoke(Melronor.Ir.IrEdgeGroup ed)
            {
                VendorBoolTree value = null;
                if (edgeFireTree.TryGetValue((ed).EdgeIndex, out value))
                {
                    return FSharpOption<VendorBoolTree>.Some(value);
                }

                return null;
            }
        }

        [Serializable]
        internal sealed class EdgeFireTreeFinder : FSharpFunc<Melronor.Ir.IrEdgeGroup, FSharpOption<VendorBoolTree>>
        {
            public Dictionary<int, VendorBoolTree> edgeFireTree;

            [DebuggerNonUserCode]
            internal EdgeFireTreeFinder(Dictionary<int, VendorBoolTree> edgeFireTree)
            {
                this.edgeFireTree = edgeFireTree;
            }

            public override FSharpOption<VendorBoolTree> Invoke(Melronor.Ir.IrEdgeGroup ed)
            {
                VendorBoolTree value = null;
                if (edgeFireTree.TryGetValue((ed).EdgeIndex, out value))
                {
                    return FSharpOption<VendorBoolTree>.Some(value);
                }

                return null;
            }
        }

        /// <summary>
        /// Predicate that picks out edge groups flagged IsSelfCycle.
        /// </summary>
        [Serializable]
        internal sealed class SelfCycleEdgeTest2 : FSharpFunc<Melronor.Ir.IrEdgeGroup, bool>
        {
            [DebuggerNonUserCode]
            internal SelfCycleEdgeTest2()
            {
            }

            public override bool Invoke(Melronor.Ir.IrEdgeGroup ed)
            {
                return ed.IsSelfCycle;
            }

            internal static readonly SelfCycleEdgeTest2 Instance = new SelfCycleEdgeTest2();
        }

        [Serializable]
        internal sealed partial class OrTreeCombiner1 : OptimizedClosures.FSharpFunc<VendorBoolTree, VendorBoolTree, VendorBoolTree>
        {
            /// <summary>
            /// Another OrTrees combiner; it can call OrTrees unqualified because nested classes see
            /// the static members of the enclosing class.
            /// </summary>
            [DebuggerNonUserCode]
            internal OrTreeCombiner1()
            {
            }

            public override VendorBoolTree Invoke(VendorBoolTree a, VendorBoolTree b)
            {
                return OrTrees(a, b);
            }
        }
    }
}
