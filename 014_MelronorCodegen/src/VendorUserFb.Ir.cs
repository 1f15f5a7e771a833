/*
 * Builds the boolean condition trees and counter statements for a generated vendor function block.
 * It covers peer-activity disjunctions for mutual exclusion, a command gate per work, and a
 * combined gate per edge group. The edge-group gate joins a transfer-claim check, per-work guards,
 * per-work peer exclusions and a trap-zone term from BuildTrapZoneTerm. CompareWorkPriority picks
 * a constant or a runtime priority expression between two candidates, using hic for their
 * eligibility symbols and hem for the runtime form. The symbol lists, statement lists and
 * FSharpRef counters are threaded through by reference, so every builder that receives them shares
 * that state with the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen;

public static partial class VendorUserFbIr
{
    /// <summary>
    /// Returns the condition under which peer pid counts as busy from the point of view of work
    /// wid: a disjunction of its going snapshot, its reserved flag, its finished-with-token state
    /// and its hold/intent flags. The result is always Some. Lookups by indexer (wGoingSnap[pid],
    /// explicitPeersByWork[wid], wOutIntent[pid], wFinishSnap[pid]) throw KeyNotFoundException when
    /// the key is absent, so callers must register pid and wid in those maps beforehand.
    /// </summary>
    internal static FSharpOption<VendorBoolTree> TryBuildWorkTerms(ControlProjectIr ir, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wOutIntent, Dictionary<string, string> wTailSnap, Dictionary<string, string> wHasTok, FSharpMap<string, IrWork> workById, Dictionary<string, string> wLatchHold, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<string, string> vfbReservedByWork, FSharpSet<string> transferSources, string wid, string pid, Unit unitVar)
    {
        string sym;
        FSharpList<VendorBoolTree> goingTerms;
        // When pid has a tail snapshot it joins the going snapshot, so pid is busy while either of
        // them is set.
        if (wTailSnap.TryGetValue(pid, out sym))
        {
            goingTerms = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, wGoingSnap[pid]), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, sym), FSharpList<VendorBoolTree>.Empty));
        }
        else
        {
            goingTerms = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, wGoingSnap[pid]), FSharpList<VendorBoolTree>.Empty);
        }
        sym = null;
        FSharpList<VendorBoolTree> reservedTerms;
        // A reserved symbol adds one more way for pid to count as busy; with no entry this
        // contributes nothing.
        if (vfbReservedByWork.TryGetValue(pid, out sym))
        {
            reservedTerms = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, sym), FSharpList<VendorBoolTree>.Empty);
        }
        else
        {
            reservedTerms = FSharpList<VendorBoolTree>.Empty;
        }
        FSharpList<VendorBoolTree> finishedTokenTerms;
        // The finished-and-holding-token term applies only to an explicit peer that is not a
        // transfer source, is not an origin work and has a token symbol. The wHasTok check comes
        // last, so the wHasTok[pid] lookup below cannot miss.
        if ((SetModule.Contains<string>(pid, explicitPeersByWork[wid]) && !transferSources.Contains(pid)) && !workById[pid].IsOriginWork && wHasTok.ContainsKey(pid))
        {
            finishedTokenTerms = FSharpList<VendorBoolTree>.Cons(vbAnd(VendorBoolTree.NewVBAtom(true, wFinishSnap[pid]), VendorBoolTree.NewVBAtom(true, wHasTok[pid])), FSharpList<VendorBoolTree>.Empty);
        }
        else
        {
            finishedTokenTerms = FSharpList<VendorBoolTree>.Empty;
        }
        FSharpList<VendorBoolTree> holdTerms;
        // Hold terms apply only to peers that are not explicit peers and for which
        // PassiveSystemResources refuses a hold handoff. In that case pid's output intent, and its
        // latch hold when present, keep it counted as busy.
        if (!SetModule.Contains<string>(pid, explicitPeersByWork[wid]) && !PassiveSystemResources.allowsHoldHandoff(ir, wid, pid))
        {
            sym = null;
            if (wLatchHold.TryGetValue(pid, out sym))
            {
                holdTerms = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, sym), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, wOutIntent[pid]), FSharpList<VendorBoolTree>.Empty));
            }
            else
            {
                holdTerms = FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, wOutIntent[pid]), FSharpList<VendorBoolTree>.Empty);
            }
        }
        else
        {
            holdTerms = FSharpList<VendorBoolTree>.Empty;
        }
        // The four lists are appended in order going, reserved, finished-token, hold, then folded
        // with BoolOrCollector from VBFalse. goingTerms always holds at least one atom, so the
        // fold never sees an empty list.
        return FSharpOption<VendorBoolTree>.Some(ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolOrCollector.Instance, VendorBoolTree.VBFalse, Operators.op_Append<VendorBoolTree>(goingTerms, Operators.op_Append<VendorBoolTree>(reservedTerms, Operators.op_Append<VendorBoolTree>(finishedTokenTerms, holdTerms)))));
    }

    internal static VendorBoolTree BuildMutexPeerTerms(ControlProjectIr ir, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wOutIntent, Dictionary<string, string> wTailSnap, Dictionary<string, string> wHasTok, FSharpMap<string, IrWork> workById, Dictionary<string, string> wLatchHold, Dictionary<string, FSharpList<string>> mutexPeersByWork, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<string, string> vfbReservedByWork, FSharpSet<string> transferSources, FSharpSet<string> targetIds, string wid)
    {
        // Each mutex peer of wid is passed to ProducerPeerPredicate, and peers it maps to None are
        // dropped by Choose. The survivors are folded with BoolOrPair from VBFalse, so a work with
        // no listed or no surviving peers yields VBFalse. mutexPeersByWork[wid] throws if wid has
        // no entry.
        return ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolOrPair.Instance, VendorBoolTree.VBFalse, ListModule.Choose<string, VendorBoolTree>(new VendorUserFbIr.ProducerPeerPredicate(ir, wGoingSnap, wFinishSnap, wOutIntent, wTailSnap, wHasTok, workById, wLatchHold, explicitPeersByWork, vfbReservedByWork, transferSources, targetIds, wid), mutexPeersByWork[wid]));
    }

    internal static VendorBoolTree BuildTrapZoneTerm(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, FSharpList<Tuple<int, string, int, int>> kInZoneByIdx)
    {
        // Each zone tuple is mapped in list order through one FaultTermFactory, and the results
        // are folded with BoolAndPair from VBTrue. An empty zone list therefore yields VBTrue. The
        // lists, caches and FSharpRef cells go to the factory by reference, so any change it makes
        // to them stays visible to the caller and to later zones.
        return ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolAndPair.Instance, VendorBoolTree.VBTrue, ListModule.Map<Tuple<int, string, int, int>, VendorBoolTree>(new VendorUserFbIr.FaultTermFactory(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt), kInZoneByIdx));
    }

    /// <summary>
    /// Appends one DINT add statement per zone with positive weight, with the counter named in
    /// Item2 as both operand and destination, and Item4 as the amount. Item1 is not read here.
    /// </summary>
    internal static void EmitCounterAdds(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpOption<string> enOpt, FSharpList<Tuple<int, string, int, int>> zList)
    {
        foreach (Tuple<int, string, int, int> zone in zList)
        {
            string counterSym = zone.Item2;
            int weight = zone.Item3;
            int amount = zone.Item4;
            // Zones with weight zero or below produce no statement.
            if (weight > 0)
            {
                // Invariant formatting keeps the literal free of culture-specific digits or
                // separators, e.g. -5 becomes "-5" in every locale.
                string amountText = amount.ToString(CultureInfo.InvariantCulture);
                // A None enable (null here) or the literal "TRUE" gives an unguarded add. "FALSE"
                // skips the add entirely. Both comparisons are ordinal and case-sensitive, so
                // "true" in lower case is treated as a symbol name.
                if (enOpt == null || string.Equals(enOpt.Value, "TRUE"))
                {
                    EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Empty, VendorSysOp2.VAdd, "DINT", counterSym, amountText, "DINT", counterSym);
                }
                else if (!string.Equals(enOpt.Value, "FALSE"))
                {
                    // Any other enable string is taken as a symbol and guards the add as a
                    // positive atom. For example, zone (3, "Cnt_A", 1, 5) with enable "EnX" emits
                    // Cnt_A := Cnt_A + 5 only while EnX is true.
                    EmitGuardedOp2(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Cons(new Tuple<bool, string>(true, enOpt.Value), FSharpList<Tuple<bool, string>>.Empty), VendorSysOp2.VAdd, "DINT", counterSym, amountText, "DINT", counterSym);
                }
            }
        }
    }

    /// <summary>
    /// Computes the command gate for work w. A registered entry pin replaces the raw conditions
    /// entirely; otherwise the gate is the conjunction of three raw condition trees.
    /// </summary>
    internal static VendorBoolTree BuildCommandGateTerm(Dictionary<string, VendorBoolTree> nonEdgeRawByWork, Dictionary<string, VendorBoolTree> rawCmdWhenByWork, Dictionary<string, VendorBoolTree> rawCmdWhileByWork, Dictionary<string, string> cmdEntryPinByWork, IrWork w)
    {
        string entryPin = null;
        if (cmdEntryPinByWork.TryGetValue(w.Id, out entryPin))
        {
            return VendorBoolTree.NewVBAtom(true, entryPin);
        }
        // All three raw maps must contain w.Id, or the indexer throws. The fold starts from
        // VBTrue, so the result is the AND of non-edge, when and while conditions.
        return ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AndCombineFunc.SharedAndCombiner, VendorBoolTree.VBTrue, FSharpList<VendorBoolTree>.Cons(nonEdgeRawByWork[w.Id], FSharpList<VendorBoolTree>.Cons(rawCmdWhenByWork[w.Id], FSharpList<VendorBoolTree>.Cons(rawCmdWhileByWork[w.Id], FSharpList<VendorBoolTree>.Empty))));
    }

    /// <summary>
    /// Builds the enable condition of one edge group as the AND of four parts: transfer claim,
    /// per-work guards, per-work peer exclusions and the trap-zone term. The works come from
    /// CollectEdgeWorks, and their ids drive every per-work part.
    /// </summary>
    internal static VendorBoolTree BuildEdgeGroupTerm(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, TypedPlcIr.OriginPostureSummary originSummary, bool hasOriginFlow, FSharpSet<string> originTouchedPassiveSet, string globalGateSym, string hmiHomOrAbort, string hmiAutoExecPermit, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wOutIntent, Dictionary<string, string> wTailSnap, Dictionary<string, string> wFaultHs03, Dictionary<string, string> wHasTok, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpMap<string, IrWork> workById, Dictionary<string, string> wLatchHold, FSharpSet<string> originReachableHelperIds, Dictionary<string, FSharpList<string>> mutexPeersByWork, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<int, Tuple<string, int, FSharpList<string>>> zmCntSymByIdx, Dictionary<string, VendorBoolTree> rawEdgeWhenByWork, Dictionary<string, VendorBoolTree> rawEdgeWhileByWork, Dictionary<string, string> vfbReservedByWork, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, FSharpOption<Dictionary<string, string>> xferClaimedOpt, IrEdgeGroup ed)
    {
        // The id list keeps the order of CollectEdgeWorks for the per-work maps below. The set
        // form serves membership tests and the zone filter.
        FSharpList<string> workIds = ListModule.Map<IrWork, string>(VendorUserFbIr.WorkIdSelector10.SharedWorkIdSelector, CollectEdgeWorks(workById, ed));
        FSharpSet<string> workIdSet = new FSharpSet<string>(workIds);
        FSharpSet<string> edgeWorkSet = EdgeEndpointKeySet(ed);
        VendorBoolTree claimedTerm;
        // The claim term applies only to transfer groups when a claimed-symbol map is supplied. In
        // every other case it is the neutral VBTrue.
        if (xferClaimedOpt != null && ed.IsTransfer)
        {
            Dictionary<string, string> claimed = xferClaimedOpt.Value;
            // Distinct source endpoint refs are looked up in the claimed map, and refs that
            // NonNegatedAtomLookup maps to None are dropped. The rest are AND-folded from VBTrue,
            // so a transfer with no claimed sources yields VBTrue.
            claimedTerm = ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AndCombineFuncTwo.SharedAndCombinerTwo, VendorBoolTree.VBTrue, ListModule.Choose<string, VendorBoolTree>(new VendorUserFbIr.NonNegatedAtomLookup(claimed), ListModule.Distinct<string>(ListModule.Map<EndpointItem, string>(VendorUserFbIr.EndpointRefSelector4.SharedEndpointRefSelector, ed.Sources))));
        }
        else
        {
            claimedTerm = VendorBoolTree.VBTrue;
        }
        // One guard tree per work from WorkGuardContext, which also receives the edge group,
        // AND-folded from VBTrue.
        VendorBoolTree guardTerm = ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.AndCombineFuncThree.SharedAndCombinerThree, VendorBoolTree.VBTrue, ListModule.Map<string, VendorBoolTree>(new VendorUserFbIr.WorkGuardContext(ir, originSummary, hasOriginFlow, originTouchedPassiveSet, globalGateSym, hmiHomOrAbort, hmiAutoExecPermit, wGoingSnap, wFinishSnap, wFaultHs03, wHasTok, workById, originReachableHelperIds, rawEdgeWhenByWork, rawEdgeWhileByWork, vfbReservedByWork, hmiOrgExecPermitOpt, hmiAnyExecPermitOpt, ed), workIds));
        // One peer tree per work from NotWorkGuardTree. It receives this group's work-id set and
        // endpoint key set, then the trees are AND-folded from VBTrue.
        VendorBoolTree peerTerm = ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolTreeAnd3.Instance, VendorBoolTree.VBTrue, ListModule.Map<string, VendorBoolTree>(new VendorUserFbIr.NotWorkGuardTree(ir, wGoingSnap, wFinishSnap, wOutIntent, wTailSnap, wHasTok, workById, wLatchHold, mutexPeersByWork, explicitPeersByWork, vfbReservedByWork, workIdSet, edgeWorkSet), workIds));
        // The zone term runs after the guard and peer terms and uses only zone entries chosen by
        // ZoneEntriesForWorks for this group's works. Any statements or counter changes made
        // through the shared lists and refs therefore come after those of the earlier terms.
        VendorBoolTree zoneTerm = BuildTrapZoneTerm(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, ZoneEntriesForWorks(zmCntSymByIdx, workIdSet));
        // The four parts are joined in the order claim, guard, peer, zone.
        return ListModule.Fold<VendorBoolTree, VendorBoolTree>(VendorUserFbIr.BoolTreeAndPair.Instance, VendorBoolTree.VBTrue, FSharpList<VendorBoolTree>.Cons(claimedTerm, FSharpList<VendorBoolTree>.Cons(guardTerm, FSharpList<VendorBoolTree>.Cons(peerTerm, FSharpList<VendorBoolTree>.Cons(zoneTerm, FSharpList<VendorBoolTree>.Empty)))));
    }

    /// <summary>
    /// The eligibility symbol of a candidate: a work's from vfbEligSymByWork, a group's from
    /// edgeEligSym by EdgeIndex. null when the candidate has none (always eligible).
    /// </summary>
    internal static string hic(Dictionary<string, string> vfbEligSymByWork, Dictionary<int, string> edgeEligSym, FSharpChoice<IrWork, IrEdgeGroup> candidate)
    {
        string sym;
        if (candidate is FSharpChoice<IrWork, IrEdgeGroup>.Choice1Of2 workCase)
        {
            return vfbEligSymByWork.TryGetValue(workCase.Item.Id, out sym) ? sym : null;
        }
        // FSharpChoice of two has only two cases, so anything that is not Choice1Of2 is the
        // edge-group case and the cast holds. The lookup key is EdgeIndex, not an id string.
        return edgeEligSym.TryGetValue(((FSharpChoice<IrWork, IrEdgeGroup>.Choice2Of2)candidate).Item.EdgeIndex, out sym) ? sym : null;
    }

    /// <summary>
    /// Runtime priority of left over right when their eligibility differs. A left ranked first wins
    /// while it is eligible or right is not; a left ranked later wins only while it is eligible
    /// and right is not. A null symbol is always eligible.
    /// </summary>
    internal static VendorBoolTree hem(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, bool leftRanksFirst, string leftElig, string rightElig)
    {
        // A missing left symbol becomes VBTrue, and a missing right symbol makes rightOff VBFalse,
        // because a null symbol means always eligible.
        VendorBoolTree leftOn = leftElig == null ? VendorBoolTree.VBTrue : VendorBoolTree.NewVBAtom(true, leftElig);
        VendorBoolTree rightOff = rightElig == null ? VendorBoolTree.VBFalse : VendorBoolTree.NewVBAtom(false, rightElig);
        if (leftRanksFirst)
        {
            // When ranked first, left wins with leftOn OR rightOff. With "EL" and "ER" this is EL
            // OR NOT ER; with a null left it collapses to TRUE OR NOT ER.
            return vbOrAll(FSharpList<VendorBoolTree>.Cons(leftOn, FSharpList<VendorBoolTree>.Cons(rightOff, FSharpList<VendorBoolTree>.Empty)));
        }
        // When ranked later, left wins only with leftOn AND rightOff. With "EL" and "ER" this is
        // EL AND NOT ER; with a null right it becomes EL AND FALSE, so left never wins.
        return vbAnd(leftOn, rightOff);
    }

    /// <summary>
    /// Decides whether left takes priority over right, as a constant when both share the same
    /// eligibility symbol and as a runtime expression when they differ.
    /// </summary>
    internal static VendorBoolTree CompareWorkPriority(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<VendorUserFbIr.SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpMap<string, IrWork> workById, Dictionary<string, string> vfbEligSymByWork, FSharpMap<string, int> uidRankByWorkId, Dictionary<int, string> edgeEligSym, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, FSharpChoice<IrWork, IrEdgeGroup> left, FSharpChoice<IrWork, IrEdgeGroup> right)
    {
        string leftElig = hic(vfbEligSymByWork, edgeEligSym, left);
        string rightElig = hic(vfbEligSymByWork, edgeEligSym, right);
        // Ranks are three-int tuples from TypedPlcIr.iie and are compared structurally, element by
        // element. For example, (0,2,5) is less than (0,3,1) because the second element decides.
        Tuple<int, int, int> leftRank = TypedPlcIr.iie(workById, uidRankByWorkId, left);
        Tuple<int, int, int> rightRank = TypedPlcIr.iie(workById, uidRankByWorkId, right);
        // Equal symbols, including both null, cannot change at runtime relative to each other, so
        // the static rank alone decides.
        if (string.Equals(leftElig, rightElig))
        {
            // A strict less-than means equal ranks give VBFalse, so a candidate never outranks one
            // with an identical rank.
            if (LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<Tuple<int, int, int>>(leftRank, rightRank))
            {
                return VendorBoolTree.VBTrue;
            }
            return VendorBoolTree.VBFalse;
        }
        // With differing symbols, the static rank only selects which runtime form hem builds. The
        // symbols then decide which candidate wins while the program runs.
        return hem(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<Tuple<int, int, int>>(leftRank, rightRank), leftElig, rightElig);
    }
}
