/*
 * Decides when two transfer edge groups or two works conflict, and builds the boolean trees that
 * start works. Conflict comes from shared works, shared endpoint keys, mutex peers, or zone mutex
 * capacity. The tree builders combine per-work snapshot and command symbols with HMI permit
 * symbols, using caller-owned dictionaries as memo tables so that each work or call site is built
 * once. Call-site ranking is a memoized depth-first walk over predecessor calls and writes its
 * results into caller-supplied arrays. All the methods read the shared ControlProjectIr and
 * lookups keyed by work id, so those lookups must already hold every id that is queried.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
namespace Melronor.Codegen {
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Walks the F# list node by node until it reaches the empty terminal node (TailOrNull is
        /// null), comparing ordinally. It returns false for an empty list and true at the first
        /// match.
        /// </summary>
        internal static bool ListContainsValue<T>(string value, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            var rest = xs1;
            // An F# list ends in an empty node whose TailOrNull is null, so this condition
            // excludes that node and HeadOrDefault is read only from real elements.
            while (rest.TailOrNull != null)
            {
                if (string.Equals(value, rest.HeadOrDefault))
                {
                    return true;
                }
                rest = rest.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Performs the same ordinal linear scan as ListContainsValue, returning true at the first
        /// equal element and false for an empty list.
        /// </summary>
        internal static bool ListContainsName<T>(string value, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            var rest = xs1;
            while (rest.TailOrNull != null)
            {
                if (string.Equals(value, rest.HeadOrDefault))
                {
                    return true;
                }
                rest = rest.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Works with the same id are never their own peers. Otherwise the explicit peer list of a
        /// is checked first, and only if it holds no match are the zone mutexes scanned.
        /// </summary>
        internal static bool AreMutexPeers(ControlProjectIr ir, global::System.Collections.Generic.Dictionary<string, FSharpList<string>> mutexPeersByWork, IrWork a, IrWork b)
        {
            if (!string.Equals(a.Id, b.Id))
            {
                // The dictionary indexer throws if a.Id has no entry, so mutexPeersByWork must
                // hold a list for every work passed as a.
                return ListContainsItem(b.Id, b.Id, mutexPeersByWork[a.Id])
                    ? true
                    : ListModule.Exists(new SingleCapacityWorkPairMutex(a, b), ir.ZoneMutexes);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves the edge's ids to works and drops any id the resolver rejects, then removes
        /// duplicates by key.
        /// </summary>
        internal static FSharpList<IrWork> CollectEdgeWorks(FSharpMap<string, IrWork> workById, IrEdgeGroup ed)
        {
            // A self-cycle edge is characterised by its sources, while any other edge is
            // characterised by its targets, filtered through NonExitRoleWork.
            if (ed.IsSelfCycle)
            {
                return ListModule.DistinctBy(WorkIdSelector5.Instance, ListModule.Choose(new TryFindWork(workById), ed.Sources));
            }
            else
            {
                return ListModule.DistinctBy(WorkIdSelectorAlt.Instance, ListModule.Choose(new NonExitRoleWork(workById), ed.Targets));
            }
        }

        /// <summary>
        /// Two groups conflict when they share a work id, share an endpoint key, or when some work
        /// of a is a mutex peer of some work of b. The cheap set intersections run before the
        /// pairwise mutex scan.
        /// </summary>
        internal static bool EdgesConflict(ControlProjectIr ir, FSharpMap<string, IrWork> workById, global::System.Collections.Generic.Dictionary<string, FSharpList<string>> mutexPeersByWork, IrEdgeGroup a, IrEdgeGroup b)
        {
            // A group compared with itself is never a conflict, so callers can test every ordered
            // pair without excluding the diagonal.
            if (a.EdgeIndex == b.EdgeIndex)
            {
                return false;
            }
            else
            {
                var setA = EdgeWorkIdSet(workById, a);
                var setB = EdgeWorkIdSet(workById, b);
                if (!SetModule.Intersect(setA, setB).IsEmpty)
                {
                    return true;
                }
                else if (!SetModule.Intersect(EdgeEndpointKeySet(a), EdgeEndpointKeySet(b)).IsEmpty)
                {
                    return true;
                }
                else
                {
                    // The remaining test checks each work id in setA against the whole of setB, so
                    // its cost grows with the product of the two set sizes.
                    return SetModule.Exists(new MutexPeerSetCheck(ir, workById, mutexPeersByWork, setB), setA);
                }
            }
        }

        /// <summary>
        /// Applies the same tests as EdgesConflict, but with MutexConflictSetCheck as the pairwise
        /// check, and then adds a final zone test over both work sets.
        /// </summary>
        internal static bool EdgesConflictIncludingZones(ControlProjectIr ir, FSharpMap<string, IrWork> workById, global::System.Collections.Generic.Dictionary<string, FSharpList<string>> mutexPeersByWork, IrEdgeGroup a, IrEdgeGroup b)
        {
            if (a.EdgeIndex == b.EdgeIndex)
            {
                return false;
            }
            else
            {
                var setA = EdgeWorkIdSet(workById, a);
                var setB = EdgeWorkIdSet(workById, b);
                if (!SetModule.Intersect(setA, setB).IsEmpty)
                {
                    return true;
                }
                else if (!SetModule.Intersect(EdgeEndpointKeySet(a), EdgeEndpointKeySet(b)).IsEmpty)
                {
                    return true;
                }
                else if (SetModule.Exists(new MutexConflictSetCheck(ir, workById, mutexPeersByWork, setB), setA))
                {
                    return true;
                }
                else
                {
                    // This runs only after every pairwise test has failed. A zone mutex can
                    // therefore flag the two groups together even when no single pair of their
                    // works is in conflict.
                    if (ListModule.Exists(new MutexOverCapacity(setA, setB), ir.ZoneMutexes))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the pair (organizer HMI start clauses, direct clauses) for work w and memoizes
        /// it by work id. Most parameters are only passed through to BuildAutoEntryClauses and the
        /// round resolver.
        /// </summary>
        internal static global::System.Tuple<FSharpList<VendorBoolTree>, FSharpList<VendorBoolTree>> BuildOriginTriggers(VendorSymbolPolicy policy, ControlProjectIr ir, bool isXgiReadable, global::System.Collections.Generic.HashSet<string> usedNames, List<VendorGlobalSym> globals, global::System.Collections.Generic.HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, TypedPlcIr.OriginPostureSummary originSummary, bool hasOriginFlow, string anyTokenSym, string hmiRunActive, string hmiOriginOk, string hmiAutoExecPermit, string hmiPbStartRise, string hmiStAutoRunSnap, global::System.Collections.Generic.Dictionary<string, string> workSid, FSharpSet<global::System.Tuple<string, string>> productFlows, global::System.Collections.Generic.Dictionary<string, string> wGoingSnap, global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::System.Collections.Generic.Dictionary<string, string> wTailSnap, global::System.Collections.Generic.Dictionary<string, string> wCmdStart, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, string>, string> apiCmdInByRound, FSharpMap<string, IrWork> workById, FSharpSet<string> autoEntrySet, global::System.Collections.Generic.Dictionary<string, global::System.Tuple<FSharpList<VendorBoolTree>, FSharpList<VendorBoolTree>>> cmdOrigTriggersCache, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<FSharpOption<string>> hmiOrgStartOpt, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, IrWork w)
        {
            global::System.Tuple<FSharpList<VendorBoolTree>, FSharpList<VendorBoolTree>> valueOut;
            // On a cache hit the stored pair comes back unchanged, so BuildAutoEntryClauses and
            // the round resolvers run at most once per work id for a given cache.
            if (cmdOrigTriggersCache.TryGetValue(w.Id, out valueOut))
            {
                return valueOut;
            }
            else
            {
                FSharpList<VendorBoolTree> directList;
                FSharpList<VendorBoolTree> clauses;
                string value;
                VendorBoolTree vBAtom;
                FSharpOption<string> currentPermitSym;
                if (wCmdStart.TryGetValue(w.Id, out value))
                {
                    // An origin entry under an origin flow gets no command clause here. When an
                    // organizer start symbol is set, its start arrives through the organizer
                    // clause built below.
                    if ((hasOriginFlow && SetModule.Contains(w.Id, originSummary.OriginEntries)))
                    {
                        clauses = FSharpList<VendorBoolTree>.Empty;
                    }
                    else
                    {
                        VendorBoolTree gateTree;
                        // The gate is the work's command-start atom ANDed with permits. An origin
                        // work uses the organizer exec permit when one is set and the auto exec
                        // permit otherwise. Under an origin flow, the origin-OK atom is also
                        // required.
                        if (w.IsOriginWork)
                        {
                            var policyInput = VendorBoolTree.NewVBAtom(true, value);
                            var policyInput_1 = true;
                            var valueInput = hmiOrgExecPermitOpt.contents;
                            var exprInput = valueInput == null ? hmiAutoExecPermit : valueInput.Value;
                            gateTree = vbAnd(policyInput, VendorBoolTree.NewVBAtom(policyInput_1, exprInput));
                        }
                        else if (hasOriginFlow)
                        {
                            // Folds the AND operator over [cmdStart, originOk, autoExecPermit]
                            // starting from VBTrue. For cmdStart "S", this yields a conjunction
                            // requiring S, the origin-OK atom and the auto exec permit.
                            gateTree = ListModule.Fold<VendorBoolTree, VendorBoolTree>(BoolTreeAndOperator.Instance, VendorBoolTree.VBTrue, FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, value), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, hmiOriginOk), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, hmiAutoExecPermit), FSharpList<VendorBoolTree>.Empty))));
                        }
                        else
                        {
                            gateTree = vbAnd(VendorBoolTree.NewVBAtom(true, value), VendorBoolTree.NewVBAtom(true, hmiAutoExecPermit));
                        }
                        vBAtom = gateTree;
                        // Auto-entry works replace the single gated clause with the clauses built
                        // from the gate, which is passed in as vBAtom.
                        if (SetModule.Contains(w.Id, autoEntrySet))
                        {
                            clauses = BuildAutoEntryClauses(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, hasOriginFlow, anyTokenSym, hmiRunActive, hmiOriginOk, hmiAutoExecPermit, hmiPbStartRise, hmiStAutoRunSnap, workSid, productFlows, wGoingSnap, wFinishSnap, wTailSnap, workById, w, vBAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, null);
                        }
                        else
                        {
                            clauses = FSharpList<VendorBoolTree>.Cons(vBAtom, FSharpList<VendorBoolTree>.Empty);
                        }
                    }
                }
                else
                {
                    clauses = FSharpList<VendorBoolTree>.Empty;
                }
                // Appends one extra clause for each API round whose resolver yields a value;
                // rounds that yield none are dropped. A work with no command start can therefore
                // still get direct clauses here.
                directList = ListModule.Append(clauses, ListModule.Choose(new OriginPostureRoundResolver(originSummary, hasOriginFlow, hmiOriginOk, hmiAutoExecPermit, apiCmdInByRound, hmiOrgExecPermitOpt, w), ir.ApiRounds));
                FSharpList<VendorBoolTree> organizerHmiStartClauses;
                if ((hmiOrgStartOpt.contents != null))
                {
                    currentPermitSym = hmiOrgStartOpt.contents;
                    // This test does not depend on hasOriginFlow. Any origin entry receives the
                    // organizer start atom once that symbol has been set.
                    if (SetModule.Contains(w.Id, originSummary.OriginEntries))
                    {
                        value = currentPermitSym.Value;
                        organizerHmiStartClauses = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, value), FSharpList<VendorBoolTree>.Empty);
                    }
                    else
                    {
                        organizerHmiStartClauses = FSharpList<VendorBoolTree>.Empty;
                    }
                }
                else
                {
                    organizerHmiStartClauses = FSharpList<VendorBoolTree>.Empty;
                }
                var pair = organizerHmiStartClauses;
                // The cached tuple and the returned tuple hold the same two lists, so a cache hit
                // and a fresh build return equal pairs.
                cmdOrigTriggersCache[w.Id] = new Tuple<FSharpList<VendorBoolTree>, FSharpList<VendorBoolTree>>(organizerHmiStartClauses, directList);
                return new Tuple<FSharpList<VendorBoolTree>, FSharpList<VendorBoolTree>>(pair, directList);
            }
        }

        /// <summary>
        /// Builds the condition under which peer pid passes a token to work wid. It returns VBFalse
        /// when pid is not an explicit peer of wid. Both dictionaries indexed by wid must contain
        /// it, and wFinishSnap must contain pid.
        /// </summary>
        internal static VendorBoolTree BuildIncomingFireTree(global::System.Collections.Generic.Dictionary<string, string> wFinishSnap, global::System.Collections.Generic.Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork, global::System.Collections.Generic.Dictionary<string, bool> hasCmdOrCallByWork, global::System.Collections.Generic.Dictionary<string, FSharpSet<string>> explicitPeersByWork, global::System.Collections.Generic.Dictionary<int, VendorBoolTree> edgeFireTree, string wid, string pid, string peerHasTokSym)
        {
            if (!SetModule.Contains(pid, explicitPeersByWork[wid]))
            {
                return VendorBoolTree.VBFalse;
            }
            else
            {
                var incomingAll = incomingRawByWork[wid];
                var incoming = ListModule.Filter(new TransferEdgePidPredicate(pid), incomingAll);
                // With no incoming edge matching pid, the transfer needs only pid's finish
                // snapshot and the peer-has-token symbol.
                if (incoming.TailOrNull == null)
                {
                    return vbAnd(VendorBoolTree.NewVBAtom(true, wFinishSnap[pid]), VendorBoolTree.NewVBAtom(true, peerHasTokSym));
                }
                else if (!hasCmdOrCallByWork[wid])
                {
                    // A work with no command or call whose every incoming edge matches pid gets no
                    // peer transfer at all. For example, with three incoming edges of which two
                    // match, the code falls through to the general case.
                    if (incoming.Length == incomingAll.Length)
                    {
                        return VendorBoolTree.VBFalse;
                    }
                }
                // ORs the fire trees of the matching edges, starting from VBFalse. Edges without
                // an entry in edgeFireTree are skipped, so an empty result stays VBFalse.
                var sameRoundAnyFire = ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(OrCombinerD.OrCombinerDInstance, global::Melronor.Codegen.VendorBoolTree.VBFalse, global::Microsoft.FSharp.Collections.ListModule.Choose(new EdgeFireTreeLookup(edgeFireTree), incoming));
                // The peer transfer fires only when no matching edge fires in the same round. This
                // keeps the direct edge firing and the peer hand-off from both triggering at once.
                var incomingSatisfied = ListModule.Fold<global::Melronor.Codegen.VendorBoolTree, global::Melronor.Codegen.VendorBoolTree>(AndCombinerD.AndCombinerDInstance, global::Melronor.Codegen.VendorBoolTree.VBTrue, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, wFinishSnap[pid]), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(global::Melronor.Codegen.VendorBoolTree.NewVBAtom(true, peerHasTokSym), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree>.Cons(vbNot(sameRoundAnyFire), global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorBoolTree>.Empty))));
                return incomingSatisfied;
            }
        }

        /// <summary>
        /// Computes (topological rank, shared depth) for call site sIdx, memoized in the two
        /// arrays. An entry below zero in v2SiteTopoRank counts as not yet computed, so that array
        /// must start filled with negative values.
        /// </summary>
        internal static global::System.Tuple<int, int> ComputeSiteRank(global::System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, global::System.Tuple<string, string, string>>[] siteArr, global::System.Collections.Generic.Dictionary<global::System.Tuple<string, int>, int> siteIdxByWorkCall, FSharpSet<string> v2ContendedSet, int[] v2SiteTopoRank, int[] v2SiteSharedDepth, global::System.Collections.Generic.HashSet<int> visiting, int sIdx)
        {
            // Every stored rank is at least 0, because topo is at least -1 before the increment
            // below. A cached entry is therefore recognised by the >= test.
            if (v2SiteTopoRank[sIdx] >= 0)
            {
                return new global::System.Tuple<int, int>(v2SiteTopoRank[sIdx], v2SiteSharedDepth[sIdx]);
            }
            else if (!visiting.Add(sIdx))
            {
                // Re-entering a site that is still on the visiting set means a predecessor cycle.
                // That site contributes (0,0) instead of recursing forever.
                return new global::System.Tuple<int, int>(0, 0);
            }
            else
            {
                var ct = siteArr[sIdx];
                var tgt = ct.Item1;
                var caller = ct.Item3;
                var cs = ct.Item2;
                var predMaxes = ListModule.Choose(new FractalSiteRankFinder(siteArr, siteIdxByWorkCall, v2ContendedSet, v2SiteTopoRank, v2SiteSharedDepth, visiting, tgt), cs.PredecessorCallIndices);
                int topo;
                int share;
                // A site with no resolvable predecessors gets topo -1, so its rank becomes 0 and
                // its shared depth starts at 0.
                if (predMaxes.TailOrNull == null)
                {
                    topo = -1;
                    share = 0;
                }
                else
                {
                    // The rank and depth maxima are taken independently and may come from
                    // different predecessors. For example, predecessors (0,1) and (2,0) give topo
                    // 2 and share 1.
                    topo = ListModule.Max(ListModule.Map(TupleFirstItem.TupleFirstItemInstance, predMaxes));
                    share = ListModule.Max(ListModule.Map(TupleSecondItem.TupleSecondItemInstance, predMaxes));
                }
                var topoRank = topo + 1;
                int shareD1;
                // A site whose caller is in the contended set adds one level of shared depth.
                // Continuing the example with a contended caller, the result is (3,2).
                if (v2ContendedSet.Contains(caller.Id))
                {
                    shareD1 = share + 1;
                }
                else
                {
                    shareD1 = share;
                }
                var shareD = shareD1;
                // The site leaves the visiting set before its result is stored, so later lookups
                // hit the cache rather than the cycle guard.
                var ok = visiting.Remove(sIdx);
                v2SiteTopoRank[sIdx] = topoRank;
                v2SiteSharedDepth[sIdx] = shareD;
                return new global::System.Tuple<int, int>(topoRank, shareD);
            }
        }

        internal static bool ListContainsId<T>(string tid, T e, global::Microsoft.FSharp.Collections.FSharpList<string> xs1)
        {
            var rest = xs1;
            while (rest.TailOrNull != null)
            {
                if (string.Equals(tid, rest.HeadOrDefault))
                {
                    return true;
                }
                rest = rest.TailOrNull;
            }
            return false;
        }

        /// <summary>
        /// Collects, for the resource id keyed at targetGroupsArr[idx], every other id that
        /// contends with it. Sources are explicit mutex pairs on either side, passive system
        /// resource peers, and the other members of any zone mutex containing it. The ordinal set
        /// removes duplicates, and rid itself is never added.
        /// </summary>
        internal static global::System.Collections.Generic.HashSet<string> CollectConflictingWorks(ControlProjectIr ir, global::System.Tuple<string, FSharpList<global::System.Tuple<int, global::System.Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, global::System.Tuple<string, string, string>>>>>[] targetGroupsArr, int idx)
        {
            string rid = targetGroupsArr[idx].Item1;
            var conflictPeerIds = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.Ordinal);
            // A mutex whose two sides both equal rid adds nothing, because each branch requires
            // the other side to differ.
            foreach (IrMutex m in ir.Mutexes)
            {
                if (string.Equals(m.Left, rid) && !string.Equals(m.Right, rid))
                {
                    conflictPeerIds.Add(m.Right);
                    // The continue skips the mirrored test. That test could not match anyway once
                    // Left equals rid and Right differs.
                    continue;
                }

                if (string.Equals(m.Right, rid) && !string.Equals(m.Left, rid))
                {
                    conflictPeerIds.Add(m.Left);
                }
            }

            foreach (IrWork p in PassiveSystemResources.peers(ir, rid))
            {
                if (!string.Equals(p.Id, rid))
                {
                    conflictPeerIds.Add(p.Id);
                }
            }

            // Only zone mutexes that list rid contribute, and then all of their other members are
            // added.
            foreach (IrZoneMutex zm in ir.ZoneMutexes)
            {
                if (ListContainsId(
                            rid,
                            rid,
                            zm.Members))
                {
                    foreach (string mid in zm.Members)
                    {
                        if (!string.Equals(mid, rid))
                        {
                            conflictPeerIds.Add(mid);
                        }
                    }
                }
            }

            return conflictPeerIds;
        }

    }
}
