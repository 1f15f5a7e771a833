using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class VendorUserFbIr
  {
    /// <summary>
    /// Going view of peer pid as seen from ownerId: the going snapshot (narrowed to "not about to
    /// complete" in the v2 kernel when the owner takes call grants and the peer has no positive
    /// tail), OR the peer's incoming fire, OR its tail snapshot. Same rule as PeerFireTreeFunc.
    /// </summary>
    internal static VendorBoolTree BuildGoingTree(Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTailSnap, Dictionary<string, List<string>> incomingCallGrants, bool isV2FractalCallKernel, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, FSharpList<IrEdgeGroup>> incomingRawByWork, Dictionary<string, bool> hasCmdOrCallByWork, Dictionary<string, FSharpSet<string>> explicitPeersByWork, Dictionary<int, VendorBoolTree> edgeFireTree, string ownerId, string pid, string hasTokSym)
    {
      VendorBoolTree incomingTree = BuildIncomingFireTree(wFinishSnap, incomingRawByWork, hasCmdOrCallByWork, explicitPeersByWork, edgeFireTree, ownerId, pid, hasTokSym);
      VendorBoolTree goingTree = VendorBoolTree.NewVBAtom(true, wGoingSnap[pid]);
      if (isV2FractalCallKernel && incomingCallGrants.ContainsKey(ownerId) && !v2HasPosTailByWork.Contains(pid))
      {
        goingTree = vbAnd(goingTree, vbNot(v2WillCompleteB3[pid]));
      }
      FSharpList<VendorBoolTree> tailTrees = wTailSnap.TryGetValue(pid, out string tail)
        ? FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, tail), FSharpList<VendorBoolTree>.Empty)
        : FSharpList<VendorBoolTree>.Empty;
      return ListModule.Fold(TreeOrReduce.Instance, VendorBoolTree.VBFalse, FSharpList<VendorBoolTree>.Cons(goingTree, FSharpList<VendorBoolTree>.Cons(incomingTree, tailTrees)));
    }

    /// <summary>
    /// Busy view of a peer or zone member pid: going (in the v2 kernel, not about to complete
    /// unless it has a positive tail) or in its tail; unless pid is arbitrated in the same round
    /// (excl), also reserved this scan, granted by a call emitted earlier, or the round's winner.
    /// </summary>
    internal static VendorBoolTree BuildPeerGoingTree(Dictionary<string, string> wGoingSnap, Dictionary<string, string> wTailSnap, bool isV2FractalCallKernel, Dictionary<string, VendorBoolTree> v2WillCompleteB3, HashSet<string> v2HasPosTailByWork, Dictionary<string, string> callReserved, HashSet<string> reservedThisScan, Dictionary<string, List<string>> emittedGrantsByTarget, Dictionary<string, string> b2WinSymByTid, FSharpSet<string> excl, FSharpSet<string> roundWinSet, string pid)
    {
      VendorBoolTree goingTree = VendorBoolTree.NewVBAtom(true, wGoingSnap[pid]);
      if (isV2FractalCallKernel && !v2HasPosTailByWork.Contains(pid) && v2WillCompleteB3.TryGetValue(pid, out VendorBoolTree willComplete))
      {
        goingTree = vbAnd(goingTree, vbNot(willComplete));
      }
      var terms = new List<VendorBoolTree> { goingTree };
      if (wTailSnap.TryGetValue(pid, out string tail))
      {
        terms.Add(VendorBoolTree.NewVBAtom(true, tail));
      }
      if (!SetModule.Contains(pid, excl))
      {
        if (callReserved.TryGetValue(pid, out string reserved) && reservedThisScan.Contains(pid))
        {
          terms.Add(VendorBoolTree.NewVBAtom(true, reserved));
        }
        if (emittedGrantsByTarget.TryGetValue(pid, out List<string> grants))
        {
          foreach (string grant in grants)
          {
            terms.Add(VendorBoolTree.NewVBAtom(true, grant));
          }
        }
        if (SetModule.Contains(pid, roundWinSet) && b2WinSymByTid.TryGetValue(pid, out string win))
        {
          terms.Add(VendorBoolTree.NewVBAtom(true, win));
        }
      }
      return ListModule.Fold(TreeOrReduce.Instance, VendorBoolTree.VBFalse, ListModule.OfSeq(terms));
    }

    /// <summary>
    /// Priority of another call target over tid, by the rule of CompareWorkPriority over the B2
    /// eligibility symbols; the static rank is the declaration order of the two target works.
    /// </summary>
    internal static VendorBoolTree CompareTargetPriority(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wFinishSnap, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpMap<string, IrWork> workById, Dictionary<string, string> b2EligSymByTid, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, string otherTid, string tid)
    {
      string leftElig = b2EligSymByTid.TryGetValue(otherTid, out string l) ? l : null;
      string rightElig = b2EligSymByTid.TryGetValue(tid, out string r) ? r : null;
      bool leftRanksFirst = DeclarationRank(workById, otherTid) < DeclarationRank(workById, tid);
      if (string.Equals(leftElig, rightElig))
      {
        return leftRanksFirst ? VendorBoolTree.VBTrue : VendorBoolTree.VBFalse;
      }
      return hem(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, leftRanksFirst, leftElig, rightElig);
    }

    /// <summary>Declaration order of a work; an unknown id ranks last.</summary>
    internal static int DeclarationRank(FSharpMap<string, IrWork> workById, string wid)
    {
      FSharpOption<IrWork> w = MapModule.TryFind(wid, workById);
      return w == null ? int.MaxValue : w.Value.DeclarationOrder;
    }

    /// <summary>
    /// Peer pid blocks ownerId while its going tree holds, or when it may start in this scan and
    /// wins priority over the owner: gate and permit on (the organizer permit for origin works,
    /// the any-permit for origin-reachable helpers, else the auto permit), not faulted, feasible,
    /// and its start or call-rearm tree true. Non-arbitrated tracked works always win; the
    /// others win by CompareWorkPriority's rule over vfbEligSymByWork, cached per (pid, owner).
    /// </summary>
    internal static VendorBoolTree BuildHasTokPeerTree(VendorSymbolPolicy policy, bool enforceVendorNumericProfile, ControlProjectIr ir, bool isXgiReadable, IoBindingPlanV2 ioPlan, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, string globalGateSym, string hmiAutoExecPermit, Dictionary<string, string> workSid, Dictionary<string, Tuple<ScalarKind, string>> productFieldsByName, Dictionary<string, string> tokMeasByName, HashSet<string> notApplicableOrUnmeasuredFields, Dictionary<string, string> tokValSymToMeasSym, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wFaultHs03, FSharpList<SymRefEntry> allEntries, Dictionary<Tuple<bool, string>, Tuple<string, ScalarKind>> obsArrCache, Dictionary<Tuple<string, string>, string> cmdEffTokByWorkField, Dictionary<Tuple<string, string>, string> effTokByWorkField, List<VendorBoolTree> b1ImmediateFaultTerms, Dictionary<string, string> edgeMemMap, FSharpMap<string, IrWork> workById, FSharpSet<string> originReachableHelperIds, Dictionary<string, VendorBoolTree> whenTreeByWork, Dictionary<string, VendorBoolTree> whileTreeByWork, Dictionary<string, VendorBoolTree> startTreeByWork, Dictionary<string, VendorBoolTree> callRearmTreeByWork, FSharpSet<string> nonArbEligTrackedWorkIds, Dictionary<string, string> vfbEligSymByWork, Dictionary<string, string> vfbCandFeasPinByWork, Dictionary<Tuple<string, string>, VendorBoolTree> vfbBeatsCache, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpRef<bool> snap16Emitted, FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpRef<int> totalMathTrapCount, FSharpRef<FSharpOption<List<string>>> activeTrapBucketOpt, FSharpRef<FSharpOption<string>> hmiOrgExecPermitOpt, FSharpRef<FSharpOption<string>> hmiAnyExecPermitOpt, string ownerId, string pid, VendorBoolTree goingTree)
    {
      var key = Tuple.Create(pid, ownerId);
      if (!vfbBeatsCache.TryGetValue(key, out VendorBoolTree beats))
      {
        if (SetModule.Contains(pid, nonArbEligTrackedWorkIds))
        {
          beats = VendorBoolTree.VBTrue;
        }
        else
        {
          string leftElig = vfbEligSymByWork.TryGetValue(pid, out string l) ? l : null;
          string rightElig = vfbEligSymByWork.TryGetValue(ownerId, out string r) ? r : null;
          bool leftRanksFirst = DeclarationRank(workById, pid) < DeclarationRank(workById, ownerId);
          beats = string.Equals(leftElig, rightElig)
            ? (leftRanksFirst ? VendorBoolTree.VBTrue : VendorBoolTree.VBFalse)
            : hem(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, leftRanksFirst, leftElig, rightElig);
        }
        vfbBeatsCache[key] = beats;
      }
      FSharpOption<IrWork> peer = MapModule.TryFind(pid, workById);
      string permit = hmiAutoExecPermit;
      if (peer != null && peer.Value.IsOriginWork && hmiOrgExecPermitOpt.contents != null)
      {
        permit = hmiOrgExecPermitOpt.contents.Value;
      }
      else if (SetModule.Contains(pid, originReachableHelperIds) && hmiAnyExecPermitOpt.contents != null)
      {
        permit = hmiAnyExecPermitOpt.contents.Value;
      }
      VendorBoolTree startTree = startTreeByWork.TryGetValue(pid, out VendorBoolTree st)
        ? st
        : (whenTreeByWork.TryGetValue(pid, out VendorBoolTree when) && whileTreeByWork.TryGetValue(pid, out VendorBoolTree whileTree) ? vbAnd(when, whileTree) : VendorBoolTree.VBFalse);
      if (callRearmTreeByWork.TryGetValue(pid, out VendorBoolTree rearm))
      {
        startTree = OrTrees(startTree, rearm);
      }
      var terms = new List<VendorBoolTree> { VendorBoolTree.NewVBAtom(true, globalGateSym), VendorBoolTree.NewVBAtom(true, permit) };
      if (wFaultHs03.TryGetValue(pid, out string fault))
      {
        terms.Add(VendorBoolTree.NewVBAtom(false, fault));
      }
      if (vfbCandFeasPinByWork.TryGetValue(pid, out string feasible))
      {
        terms.Add(VendorBoolTree.NewVBAtom(true, feasible));
      }
      terms.Add(startTree);
      terms.Add(beats);
      return OrTrees(goingTree, vbAndAll(ListModule.OfSeq(terms)));
    }

    /// <summary>
    /// Start clauses of an auto-entry work: its gated command, and a self start while the run slot
    /// is open (auto run or start pressed under the auto permit with an origin flow, else run
    /// active) and no token is present yet, so an empty line gets its first token without a
    /// command. Product flows see any token; other flows see their own works occupied.
    /// </summary>
    internal static FSharpList<VendorBoolTree> BuildAutoEntryClauses(VendorSymbolPolicy policy, ControlProjectIr ir, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, bool hasOriginFlow, string anyTokenSym, string hmiRunActive, string hmiOriginOk, string hmiAutoExecPermit, string hmiPbStartRise, string hmiStAutoRunSnap, Dictionary<string, string> workSid, FSharpSet<Tuple<string, string>> productFlows, Dictionary<string, string> wGoingSnap, Dictionary<string, string> wFinishSnap, Dictionary<string, string> wTailSnap, FSharpMap<string, IrWork> workById, IrWork w, VendorBoolTree gateTree, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, Unit unitVar)
    {
      VendorBoolTree runSlot = hasOriginFlow
        ? vbAndAll(ListModule.OfArray(new[] { OrTrees(VendorBoolTree.NewVBAtom(true, hmiStAutoRunSnap), VendorBoolTree.NewVBAtom(true, hmiPbStartRise)), VendorBoolTree.NewVBAtom(true, hmiOriginOk), VendorBoolTree.NewVBAtom(true, hmiAutoExecPermit) }))
        : VendorBoolTree.NewVBAtom(true, hmiRunActive);
      VendorBoolTree tokenPresent;
      if (SetModule.Contains(Tuple.Create(w.SystemName, w.FlowName), productFlows))
      {
        tokenPresent = VendorBoolTree.NewVBAtom(true, anyTokenSym);
      }
      else
      {
        var terms = new List<VendorBoolTree>();
        foreach (IrWork fw in ir.Works)
        {
          if (!string.Equals(fw.SystemName, w.SystemName) || !string.Equals(fw.FlowName, w.FlowName) || !workById.ContainsKey(fw.Id))
          {
            continue;
          }
          terms.Add(VendorBoolTree.NewVBAtom(true, wGoingSnap[fw.Id]));
          terms.Add(VendorBoolTree.NewVBAtom(true, wFinishSnap[fw.Id]));
          if (wTailSnap.TryGetValue(fw.Id, out string tail))
          {
            terms.Add(VendorBoolTree.NewVBAtom(true, tail));
          }
        }
        tokenPresent = vbOrAll(ListModule.OfSeq(terms));
      }
      return ListModule.OfArray(new[] { gateTree, vbAnd(runSlot, vbNot(tokenPresent)) });
    }

    /// <summary>
    /// A caller of the writer's owner passes when its call is the writer's call or another writer
    /// of the same channel writes through it.
    /// </summary>
    [Serializable]
    internal sealed class ChannelCallFilter : FSharpFunc<Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>>, bool>
    {
      public IoChannelBindingV2 ch;
      public IoChannelWriterSpecV2 wr;

      internal ChannelCallFilter(IoChannelBindingV2 ch, IoChannelWriterSpecV2 wr)
      {
        this.ch = ch;
        this.wr = wr;
      }

      public override bool Invoke(Tuple<IrWork, IrCallSpec, IrWork, IrWork, string, string, string, Tuple<string, string, string>> entry)
      {
        string callId = entry.Item2.CallId;
        if (wr.CallIdOpt != null && string.Equals(wr.CallIdOpt.Value, callId))
        {
          return true;
        }
        foreach (IoChannelWriterSpecV2 other in ch.Writers)
        {
          if (other.CallIdOpt != null && string.Equals(other.CallIdOpt.Value, callId))
          {
            return true;
          }
        }
        return false;
      }
    }

    internal sealed partial class ExprBoolMapper
    {
      /// <summary>
      /// One member of a set test: the tested value (TokenOp, of PLC type DataType) equals the
      /// lowered member.
      /// </summary>
      public override VendorBoolTree Invoke(GuardExpressions.Expr member)
      {
        string memberCode = LowerExpression(policy, enforceVendorNumericProfile, ProjectIr, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, member).Item1;
        return LowerComparison(policy, enforceVendorNumericProfile, ProjectIr, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, null, "=", DataType, TokenOp, memberCode);
      }
    }

    internal sealed partial class WorkBoolTreeBuilder
    {
      /// <summary>
      /// Token hand-over from work vId to Work: for each incoming group of Work with vId among
      /// its sources, the edge-group tree (vId started, the group fired, vId's token root equal
      /// to the sink root), OR-ed. None when no such group yields a tree.
      /// </summary>
      public override FSharpOption<VendorBoolTree> Invoke(string vId)
      {
        if (!incomingRawByWork.TryGetValue(Work.Id, out FSharpList<IrEdgeGroup> groups))
        {
          return null;
        }
        var builder = new EdgeGroupTreeBuilder(policy, enforceVendorNumericProfile, ControlIr, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, wStarted, wTokenRoot, allEntries, snap16Emitted, obsArrCache, currentTokenWorkIdOpt, useCmdTokenView, cmdEffTokByWorkField, effTokByWorkField, totalMathTrapCount, activeTrapBucketOpt, b1ImmediateFaultTerms, edgeMemMap, edgeFireTree, orderIndex, preStartSym, tokSnapSym, hasTokSymLookup, uIdx, effSinkRoot, vId);
        var trees = new List<VendorBoolTree>();
        foreach (IrEdgeGroup g in groups)
        {
          FSharpList<EndpointItem> fromPeer = ListModule.Filter(FSharpFunc<EndpointItem, bool>.FromConverter(s => string.Equals(s.Ref, vId)), g.Sources);
          if (fromPeer.IsEmpty)
          {
            continue;
          }
          FSharpOption<VendorBoolTree> tree = builder.Invoke(Tuple.Create(g, fromPeer));
          if (tree != null)
          {
            trees.Add(tree.Value);
          }
        }
        return trees.Count == 0 ? null : FSharpOption<VendorBoolTree>.Some(ListModule.Fold(TreeOrReduce.Instance, VendorBoolTree.VBFalse, ListModule.OfSeq(trees)));
      }
    }

    internal sealed partial class EmitContextCapture
    {
      /// <summary>
      /// Compiles the token writes of work w in its scope: a BOOL field gives (field, symbol,
      /// tree, traps), any other field (field, symbol, value, PLC type, traps). Each write's value
      /// becomes w's effective value of its field, so the writes after it read what it stores.
      /// </summary>
      public override FSharpList<FSharpChoice<Tuple<string, string, VendorBoolTree, FSharpList<string>>, Tuple<string, string, string, string, FSharpList<string>>>> Invoke(Unit unitVar)
      {
        var acc = new List<FSharpChoice<Tuple<string, string, VendorBoolTree, FSharpList<string>>, Tuple<string, string, string, string, FSharpList<string>>>>();
        foreach (TokenAssignOp op in w.TokenOps)
        {
          Tuple<string, ScalarKind> field = ResolveSymbolRef(policy, ir, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, scope, "token." + op.Field);
          string val;
          if (field.Item2.IsBooleanKind)
          {
            Tuple<VendorBoolTree, FSharpList<string>> b = CompileAliasBoolExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, obsValidTreeBySnapSym, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, effMeasByWorkField, b1ImmediateFaultTerms, edgeMemMap, resolveTokenMeasAtom, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, op.ExprText);
            val = ResolveBoolTreeToSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "TOK_VAL", "Token Write " + op.Field, b.Item1);
            acc.Add(FSharpChoice<Tuple<string, string, VendorBoolTree, FSharpList<string>>, Tuple<string, string, string, string, FSharpList<string>>>.NewChoice1Of2(Tuple.Create(op.Field, field.Item1, VendorBoolTree.NewVBAtom(true, val), b.Item2)));
          }
          else
          {
            Tuple<string, FSharpList<string>> v = CompileAliasValueExpression(policy, enforceVendorNumericProfile, ir, isXgiReadable, ioPlan, usedNames, globals, externalsUsed, mainStmts, productFieldsByName, tokMeasByName, notApplicableOrUnmeasuredFields, tokValSymToMeasSym, wFinishSnap, allEntries, obsArrCache, cmdEffTokByWorkField, effTokByWorkField, b1ImmediateFaultTerms, edgeMemMap, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, snap16Emitted, currentTokenWorkIdOpt, useCmdTokenView, totalMathTrapCount, activeTrapBucketOpt, scope, field.Item2, op.ExprText);
            val = v.Item1;
            acc.Add(FSharpChoice<Tuple<string, string, VendorBoolTree, FSharpList<string>>, Tuple<string, string, string, string, FSharpList<string>>>.NewChoice2Of2(Tuple.Create(op.Field, field.Item1, v.Item1, TypedPlcIr.plcTypeOfKind(field.Item2), v.Item2)));
          }
          // A field that w writes too is read through a copy taken before the stores.
          if (ListModule.Exists(FSharpFunc<TokenAssignOp, bool>.FromConverter(o => productFieldsByName.TryGetValue(o.Field, out Tuple<ScalarKind, string> f) && string.Equals(f.Item2, val)), w.TokenOps))
          {
            string copy = CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "TOK_VAL", TypedPlcIr.plcTypeOfKind(field.Item2));
            EmitGuardedMove(externalsUsed, mainStmts, FSharpList<Tuple<bool, string>>.Empty, TypedPlcIr.plcTypeOfKind(field.Item2), val, copy);
            val = copy;
          }
          effTokByWorkField[Tuple.Create(w.Id, op.Field)] = val;
        }
        return ListModule.OfSeq(acc);
      }
    }
  }
}
