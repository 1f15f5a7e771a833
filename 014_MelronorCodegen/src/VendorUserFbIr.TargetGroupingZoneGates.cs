/*
 * Builds the pieces that code generation combines into vendor boolean logic. Conflicting call
 * targets are grouped into connected components, and an acyclic ordering graph is grown one edge
 * at a time. Call sites get tuple sort keys, and each target gets peer and zone-capacity gate
 * trees plus finish and while-dispatch terms. Origin-skip seed terms are recorded per observed
 * work. Symbol declarations and emitted statements go into the shared globals, usedNames and
 * mainStmts collections, and the nextHmiBoolIdx, nextHmiWordIdx and scratchIdx counters advance as
 * they do, so results depend on the order of calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

using CallSite = Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>;
using TargetGroup = Tuple<string, FSharpList<Tuple<int, Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>>>>;
using SiteSortKey = Tuple<int, int, int, Tuple<string, string, string>, Tuple<string, string>, int, int>;

public static partial class VendorUserFbIr
{
    /// <summary>
    /// Runs a breadth-first search over target indexes and returns one list per component that
    /// holds two or more targets. Two targets are linked when either one's conflict set names the
    /// other, so a one-sided entry is enough. For example, with targets A, B and C where only
    /// conflictSets[A] contains "B", the result is one component {A, B}, and C is dropped because
    /// it stands alone. Each component is sorted with SitePairSortKeyer.
    /// </summary>
    internal static FSharpList<FSharpList<TargetGroup>> GroupConflictingTargets(FSharpMap<string, IrWork> workById, TargetGroup[] targetGroupsArr, int numTargets, HashSet<string>[] conflictSets, Unit unitVar)
    {
        // Marks an index as soon as it is queued, so a target joins at most one component and is
        // never enqueued twice.
        bool[] visited = ArrayModule.Create<bool>(numTargets, false);
        List<FSharpList<TargetGroup>> components = new List<FSharpList<TargetGroup>>();
        for (int start = 0; start < numTargets; start++)
        {
            if (visited[start])
            {
                continue;
            }
            Queue<int> queue = new Queue<int>();
            List<TargetGroup> component = new List<TargetGroup>();
            visited[start] = true;
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                int current = queue.Dequeue();
                TargetGroup group = targetGroupsArr[current];
                string flowName = group.Item1;
                component.Add(new TargetGroup(flowName, group.Item2));
                // Every unvisited target is checked against the current one, so grouping costs
                // quadratic time in numTargets.
                for (int other = 0; other < numTargets; other++)
                {
                    if (visited[other])
                    {
                        continue;
                    }
                    string otherName = targetGroupsArr[other].Item1;
                    if (conflictSets[current].Contains(otherName) || conflictSets[other].Contains(flowName))
                    {
                        visited[other] = true;
                        queue.Enqueue(other);
                    }
                }
            }
            // Components with a single target have nothing to arbitrate and are not returned.
            if (component.Count >= 2)
            {
                components.Add(SeqModule.ToList<TargetGroup>(SeqModule.SortBy<TargetGroup, Tuple<string, string>>(new SitePairSortKeyer(workById), component)));
            }
        }
        return SeqModule.ToList<FSharpList<TargetGroup>>(components);
    }

    /// <summary>
    /// Breadth-first search that reports whether dst can be reached from src along dagAdj edges. A
    /// node counts as reaching itself. The search stops once dst is seen as a successor. Every node
    /// reached from src needs a non-null adjacency list.
    /// </summary>
    internal static bool IsReachable(List<int>[] dagAdj, int src, int dst)
    {
        if (src == dst)
        {
            return true;
        }
        HashSet<int> visited = new HashSet<int>();
        Queue<int> queue = new Queue<int>();
        visited.Add(src);
        queue.Enqueue(src);
        bool found = false;
        // The found flag ends the outer loop only after the current node's successors are all
        // scanned.
        while (!found && queue.Count > 0)
        {
            int node = queue.Dequeue();
            foreach (int next in dagAdj[node])
            {
                if (next == dst)
                {
                    found = true;
                }
                else if (visited.Add(next))
                {
                    queue.Enqueue(next);
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Adds the edge u→v only if it is not a self-loop, is not already present, and v cannot
    /// already reach u, which keeps the graph acyclic. For example, with edges 0→1 and 1→2, adding
    /// 2→0 is skipped because 0 reaches 2. Otherwise the call returns without a change.
    /// </summary>
    internal static void AddEdgeIfAcyclic(List<int>[] dagAdj, int[] inDeg, int u, int v)
    {
        if (u != v && !dagAdj[u].Contains(v) && !IsReachable(dagAdj, v, u))
        {
            dagAdj[u].Add(v);
            // Keeps inDeg in step with dagAdj, since it is updated only when an edge is actually
            // added.
            inDeg[v] = inDeg[v] + 1;
        }
    }

    /// <summary>
    /// Builds a tuple key for call site i, and sites compare field by field in order. The two modes
    /// put different fields first.
    /// </summary>
    internal static SiteSortKey BuildSiteSortKey(ControlProjectIr ir, bool isV2FractalCallKernel, Dictionary<string, int> callBottomUpRank, CallSite[] siteArr, FSharpSet<string> v2ContendedSet, int[] v2SiteTopoRank, int[] v2SiteSharedDepth, Tuple<string, int>[] sibPosBySiteIdx, int i)
    {
        CallSite site = siteArr[i];
        IrWork callerWork = site.Item1;
        IrWork targetWork = site.Item3;
        IrCallSpec callSpec = site.Item2;
        int siblingPos = sibPosBySiteIdx[i].Item2;
        if (isV2FractalCallKernel)
        {
            bool contended = v2ContendedSet.Contains(targetWork.Id);
            Tuple<string, string, string> order;
            if (contended)
            {
                // Only contended targets get an arbitration order. Uncontended ones all share the
                // empty triple, so that field never separates them.
                order = CallArbitration.order(ir, targetWork.Id, callSpec);
            }
            else
            {
                order = new Tuple<string, string, string>("", "", "");
            }
            // Negated so that a larger rank sorts earlier: ranks 3 and 1 become -3 and -1, and the
            // rank-3 caller goes first. A caller missing from callBottomUpRank makes the indexer
            // throw.
            int rank = -callBottomUpRank[callerWork.Id];
            int sharedDepth = v2SiteSharedDepth[i];
            // Maps contended to 0 and uncontended to 1, so contended sites come first when sorted
            // ascending.
            int contendedKey = contended ? 0 : 1;
            return new SiteSortKey(rank, sharedDepth, contendedKey, order, new Tuple<string, string>(callerWork.Uid, callerWork.Id), v2SiteTopoRank[i], callSpec.CallIndex);
        }
        // Outside V2 the first three fields are zero, so ordering falls to the target identity,
        // then the caller identity, then the sibling position and the call index.
        return new SiteSortKey(0, 0, 0, new Tuple<string, string, string>(targetWork.Uid, targetWork.Id, ""), new Tuple<string, string>(callerWork.Uid, callerWork.Id), siblingPos, callSpec.CallIndex);
    }

    /// <summary>
    /// Walks the F# list node by node and returns true at the first element equal to value by
    /// ordinal string comparison. It returns false for an empty list.
    /// </summary>
    internal static bool ListHasValue<T>(string value, T context, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(value, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Same scan as ListHasValue: true on the first ordinal match and false for an empty list.
    /// </summary>
    internal static bool ListHasValueAgain<T>(string value, T context, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(value, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Same scan again: ordinal equality per element, stopping at the first match.
    /// </summary>
    internal static bool ListHasValueOnce<T>(string value, T context, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(value, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Gathers the mutex names related to tid, removes duplicates and filters them with a predicate
    /// built from tid. Peer names are those mutex names followed by the work ids from
    /// PassiveSystemResources.peers, deduplicated and filtered again. Mutex names come first in the
    /// peer list, and the set form is returned alongside so membership checks need no list scan.
    /// </summary>
    internal static Tuple<FSharpSet<string>, FSharpList<string>> GetMutexAndPeerNames(ControlProjectIr ir, string tid)
    {
        FSharpList<string> mutexNames = ListModule.Filter<string>(new ExceptTidPredicate(tid), ListModule.Distinct<string>(ListModule.Collect<IrMutex, string>(new MutexNamesForTid(tid), ir.Mutexes)));
        FSharpList<string> peerNames = ListModule.Filter<string>(new ExceptTidFilter(tid), ListModule.Distinct<string>(Operators.op_Append<string>(mutexNames, ListModule.Map<IrWork, string>(WorkIdSelector7.Instance, PassiveSystemResources.peers(ir, tid)))));
        return new Tuple<FSharpSet<string>, FSharpList<string>>(new FSharpSet<string>(mutexNames), peerNames);
    }

    /// <summary>
    /// Produces one tree per peer that passes pidFilter, in the order of the peer list. The mutex
    /// set travels into the mapping context with the snapshot dictionaries and per-scan state.
    /// </summary>
    internal static FSharpList<VendorBoolTree> BuildPeerBoolTrees(ControlProjectIr ir, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wOutIntent, Dictionary<string, string> wTailSnap, Dictionary<string, string> wHasTok, bool isV2FractalCallKernel, FSharpMap<string, IrWork> workById, Dictionary<string, string> wLatchHold, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, Dictionary<string, List<string>> emittedGrantsByTarget, Dictionary<string, string> b2WinSymByTid, FSharpSet<string> excl, FSharpSet<string> roundWinSet, string tid, FSharpFunc<string, bool> pidFilter)
    {
        Tuple<FSharpSet<string>, FSharpList<string>> names = GetMutexAndPeerNames(ir, tid);
        FSharpSet<string> mutexSet = names.Item1;
        FSharpList<string> peers = names.Item2;
        return ListModule.Map<string, VendorBoolTree>(new ControlFlowContext(ir, wGoingSnap, wFinishSnap, wOutIntent, wTailSnap, wHasTok, isV2FractalCallKernel, workById, wLatchHold, v2WillCompleteB3, v2HasPosTailByWork, callReserved, reservedThisScan, emittedGrantsByTarget, b2WinSymByTid, excl, roundWinSet, tid, mutexSet), ListModule.Filter<string>(pidFilter, peers));
    }

    /// <summary>
    /// Ordinal membership test of tid in the list, stopping at the first match.
    /// </summary>
    internal static bool ListHasTid<T>(string tid, T context, FSharpList<string> xs1)
    {
        while (xs1.TailOrNull != null)
        {
            if (string.Equals(tid, xs1.HeadOrDefault))
            {
                return true;
            }
            xs1 = xs1.TailOrNull;
        }
        return false;
    }

    /// <summary>
    /// Emits a per-scan occupancy counter for one zone and returns an atom that is true when the
    /// zone is full. An empty member list returns None, which is null here, and declares and emits
    /// nothing.
    /// </summary>
    internal static FSharpOption<VendorBoolTree> BuildZoneCapacityGate(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> workSid, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wTailSnap, bool isV2FractalCallKernel, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, Dictionary<string, List<string>> emittedGrantsByTarget, Dictionary<string, string> b2WinSymByTid, FSharpSet<string> excl, FSharpSet<string> roundWinSet, string stemBase, IrZoneMutex zone, int zi, FSharpList<string> members, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
    {
        if (members.TailOrNull == null)
        {
            return null;
        }
        // The stem becomes stemBase and zi joined by an underscore, which keeps the symbols of
        // different zones apart.
        FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s_%d"));
        string stem = FSharpFunc<string, int>.InvokeFast<string>(new SlotNameFormatter(format), stemBase, zi);
        string countSym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, stem + "_COUNT", "DINT", "0", null, "Call zone occupancy", false, "RO", "CALL", false);
        // The counter is reset to 0 with no guard before any increments are emitted, so each scan
        // counts afresh. Moving this after the loop would discard the count.
        EmitGuardedMove(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Empty, "DINT", "0", countSym);
        // Each member needs an entry in workSid for its symbol suffix.
        foreach (string member in members)
        {
            string occupiedSym = ResolveBoolTreeToSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, stem + "_" + workSid[member], "Call zone member occupied", BuildPeerGoingTree(wGoingSnap, wTailSnap, isV2FractalCallKernel, v2WillCompleteB3, v2HasPosTailByWork, callReserved, reservedThisScan, emittedGrantsByTarget, b2WinSymByTid, excl, roundWinSet, member));
            // Adds 1 only while that member's occupied symbol is true.
            EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Cons(new Tuple<bool, string>(true, occupiedSym), FSharpList<Tuple<bool, string>>.Empty), VendorSysOp2.VAdd, "DINT", countSym, "1", "DINT", countSym);
        }
        string fullSym = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, stem + "_FULL", "BOOL", "FALSE", null, "Call zone capacity exhausted", false, "RO", "CALL", false);
        // Formats the capacity with the invariant culture so the literal has no locale-specific
        // characters. For example, with capacity 2 and members A, B and C where A and C are
        // occupied, the count is 2 and FULL becomes TRUE.
        EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Empty, VendorSysOp2.GreaterOrEqual, "DINT", countSym, zone.Capacity.ToString(CultureInfo.InvariantCulture), "BOOL", fullSym);
        return FSharpOption<VendorBoolTree>.Some(VendorBoolTree.NewVBAtom(true, fullSym));
    }

    /// <summary>
    /// Pairs each zone mutex with its position and lets ZoneMemberTreeChooser produce at most one
    /// tree per zone. The position is the zi that names zone symbols, so it follows the order of
    /// ir.ZoneMutexes.
    /// </summary>
    internal static FSharpList<VendorBoolTree> BuildZoneTrees(VendorSymbolPolicy policy, ControlProjectIr ir, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> workSid, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wTailSnap, bool isV2FractalCallKernel, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, Dictionary<string, List<string>> emittedGrantsByTarget, Dictionary<string, string> b2WinSymByTid, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpSet<string> excl, FSharpSet<string> roundWinSet, string stemBase, string tid, FSharpFunc<string, bool> memberFilter)
    {
        return ListModule.Choose<Tuple<int, IrZoneMutex>, VendorBoolTree>(new ZoneMemberTreeChooser(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, workSid, wGoingSnap, wTailSnap, isV2FractalCallKernel, v2WillCompleteB3, v2HasPosTailByWork, callReserved, reservedThisScan, emittedGrantsByTarget, b2WinSymByTid, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, excl, roundWinSet, stemBase, tid, memberFilter), ListModule.Indexed<IrZoneMutex>(ir.ZoneMutexes));
    }

    /// <summary>
    /// Boundary works marked "__api_boundary__" add no finish term. Every other target adds exactly
    /// one.
    /// </summary>
    internal static FSharpList<VendorBoolTree> BuildFinishTerms(Dictionary<string, string> wFinishSnap, bool isV2FractalCallKernel, Dictionary<string, VendorBoolTree> v2WillCompleteB3, IrWork targetCmd)
    {
        if (string.Equals(targetCmd.FlowName, "__api_boundary__"))
        {
            return FSharpList<VendorBoolTree>.Empty;
        }
        if (isV2FractalCallKernel)
        {
            // V2 accepts either the finish snapshot or the precomputed will-complete tree, so a
            // target that completes in this scan also counts as finished.
            return FSharpList<VendorBoolTree>.Cons(OrTrees(VendorBoolTree.NewVBAtom(true, wFinishSnap[targetCmd.Id]), v2WillCompleteB3[targetCmd.Id]), FSharpList<VendorBoolTree>.Empty);
        }
        return FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, wFinishSnap[targetCmd.Id]), FSharpList<VendorBoolTree>.Empty);
    }

    /// <summary>
    /// V2 uses its precomputed dispatch tree directly. Otherwise, when the target has a
    /// command-level while tree, the token symbol chooses between the two trees: the work-level
    /// tree with the token and the command tree without it. Every lookup throws if the key is
    /// missing.
    /// </summary>
    internal static VendorBoolTree BuildWhileDispatchTree(Dictionary<string, string> wHasTok, bool isV2FractalCallKernel, Dictionary<string, VendorBoolTree> whileTreeByWork, Dictionary<string, VendorBoolTree> cmdWhileTreeByWork, Dictionary<string, VendorBoolTree> v2EffWhileDispatch, IrWork targetCmd)
    {
        if (isV2FractalCallKernel)
        {
            return v2EffWhileDispatch[targetCmd.Id];
        }
        VendorBoolTree cmdWhileTree;
        if (cmdWhileTreeByWork.TryGetValue(targetCmd.Id, out cmdWhileTree))
        {
            return OrTrees(vbAnd(VendorBoolTree.NewVBAtom(true, wHasTok[targetCmd.Id]), whileTreeByWork[targetCmd.Id]), vbAnd(VendorBoolTree.NewVBAtom(false, wHasTok[targetCmd.Id]), cmdWhileTree));
        }
        return whileTreeByWork[targetCmd.Id];
    }

    /// <summary>
    /// Records a seed only for calls listed in originCallByCallId that have a sensor tree at call
    /// or work level. Other calls return with no change.
    /// </summary>
    internal static void AddOriginSkipSeed(Dictionary<string, VendorBoolTree> workLevelSensorTree, Dictionary<string, VendorBoolTree> callLevelSensorTree, Dictionary<string, List<VendorBoolTree>> originSkipObsSeeds, FSharpMap<string, TypedPlcIr.OriginPostureCallInfo> originCallByCallId, IrWork obsWork, string doneSym, IrCallSpec cb, string actSym, string callerGsPin, string reuseOkPin, Unit unitVar)
    {
        if (MapModule.TryFind<string, TypedPlcIr.OriginPostureCallInfo>(cb.CallId, originCallByCallId) is null)
        {
            return;
        }
        bool hasSensor = callLevelSensorTree.ContainsKey(cb.CallId) || workLevelSensorTree.ContainsKey(obsWork.Id);
        if (!hasSensor)
        {
            return;
        }
        List<VendorBoolTree> seeds;
        // Creates the seed list for an observed work on its first seed, and later seeds append to
        // it.
        if (!originSkipObsSeeds.TryGetValue(obsWork.Id, out seeds))
        {
            seeds = new List<VendorBoolTree>();
            originSkipObsSeeds[obsWork.Id] = seeds;
        }
        VendorBoolTree reuseOk;
        // The literal pins "TRUE" and "FALSE" become constant trees rather than atoms naming a
        // symbol with that text.
        if (string.Equals(reuseOkPin, "TRUE"))
        {
            reuseOk = VendorBoolTree.VBTrue;
        }
        else if (string.Equals(reuseOkPin, "FALSE"))
        {
            reuseOk = VendorBoolTree.VBFalse;
        }
        else
        {
            reuseOk = VendorBoolTree.NewVBAtom(true, reuseOkPin);
        }
        FSharpList<VendorBoolTree> terms = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, callerGsPin), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, doneSym), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(false, actSym), FSharpList<VendorBoolTree>.Cons(reuseOk, FSharpList<VendorBoolTree>.Empty))));
        // Folds the four terms into a single AND starting from VBTrue: the caller pin set, done
        // set, act clear and reuse allowed.
        seeds.Add(ListModule.Fold<VendorBoolTree, VendorBoolTree>(AndTreeFolder.AndInstance, VendorBoolTree.VBTrue, terms));
    }
}
