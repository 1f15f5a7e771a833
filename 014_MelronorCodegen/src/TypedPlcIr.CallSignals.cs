/*
 * Declares the per-call handshake variables and works out the arbitration relations among works
 * and edge groups. For each call, GenerateCallSignals picks the work the call observes, adds four
 * BOOL variables to the shared vars and usedNames collections, and gives back a lazy record that
 * fills incomingCallGrants. ComputeHeight finds call depth through rCalls, reusing heightMemo and
 * using heightVisiting to stop cycles. The conflict predicates check mutex peers, passive peers
 * and arbitration zones. ConnectedComponents groups indices linked by such a predicate. iie orders
 * candidates, and iig turns that order into a scan-time eligibility expression.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Returns a delayed sequence built by CallGrantRecorder from the resolved signals. The
    /// variables and the incomingCallGrants entry are added eagerly, before any enumeration.
    /// targetCmdOpt must be Some, because its Value is read without a check.
    /// </summary>
    internal static IEnumerable<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>> GenerateCallSignals(Melronor.Ir.ControlProjectIr ir, HashSet<string> usedNames, List<PlcVarSpec> vars, Dictionary<string, List<Tuple<string, bool>>> incomingCallGrants, Melronor.Ir.IrWork w, string csid, Melronor.Ir.IrCallSpec cb, FSharpOption<Melronor.Ir.IrWork> targetCmdOpt, Unit unitVar)
    {
      // The default target names the variable notes and keys incomingCallGrants, even when a
      // different observed work is resolved below.
      Melronor.Ir.IrWork defaultTarget = targetCmdOpt.Value;
      FSharpOption<string> observeWorkIdOpt = cb.ObserveWorkIdOpt;
      FSharpOption<Melronor.Ir.IrWork> observedByIdOpt;
      // Resolution order: first a work matching ObserveWorkIdOpt in ir.Works, then a work matching
      // ObserveExprOpt against the default target, then the default target itself. An id that
      // matches nothing falls through to the expression lookup.
      if (observeWorkIdOpt != null)
      {
        string obsWid = observeWorkIdOpt.Value;
        observedByIdOpt = ListModule.TryFind<Melronor.Ir.IrWork>(new OwnerWorkIdMatcher(obsWid), ir.Works);
      }
      else
        observedByIdOpt = null;
      Melronor.Ir.IrWork obs;
      if (observedByIdOpt != null)
      {
        obs = observedByIdOpt.Value;
      }
      else
      {
        FSharpOption<string> observeExprOpt = cb.ObserveExprOpt;
        FSharpOption<Melronor.Ir.IrWork> observedByExprOpt;
        if (observeExprOpt == null)
          observedByExprOpt = null;
        else
        {
          string oe = observeExprOpt.Value;
          observedByExprOpt = ListModule.TryFind<Melronor.Ir.IrWork>(new ObserverWorkMatcher(defaultTarget, oe), ir.Works);
        }
        obs = observedByExprOpt != null ? observedByExprOpt.Value : defaultTarget;
      }
      // target is the observed work, which can differ from defaultTarget. Both are passed on to
      // CallGrantRecorder.
      Melronor.Ir.IrWork target = obs;

      FSharpFunc<string, FSharpFunc<int, string>> reqNameFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("C_%s_%d_REQ"));
      // Each name is built from the call-site id and the call index. For example, csid "P1" with
      // CallIndex 2 gives "C_P1_2_REQ", and the GRANT, ACTIVE and DONE variables below follow the
      // same pattern.
      string reqName = FSharpFunc<string, int>.InvokeFast<string>(new StringIntStringCurry(reqNameFormat), csid, cb.CallIndex);
      FSharpFunc<string, FSharpFunc<string, string>> reqNoteFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 호출요청"));
      // Each handshake variable is a local BOOL that starts FALSE, is tagged with the call id, a
      // role (CALL_REQ, CALL_GRANT, CALL_ACTIVE or CALL_DONE) and the calling work's id, and has a
      // note naming the source work and the default target. Later code uses the returned name, not
      // reqName.
      string reqSig = AddPlcVariable(usedNames, vars, reqName, "BOOL", "FALSE", "local", cb.CallId, FSharpFunc<string, string>.InvokeFast<string>(new StringPairCurry(reqNoteFormat), w.SourceName, defaultTarget.SourceName), "CALL_REQ", null, w.Id);

      FSharpFunc<string, FSharpFunc<int, string>> grantNameFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("C_%s_%d_GRANT"));
      string grantName = FSharpFunc<string, int>.InvokeFast<string>(new StringIntStringMapper(grantNameFormat), csid, cb.CallIndex);
      FSharpFunc<string, FSharpFunc<string, string>> grantNoteFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 호출승인"));
      string grantSig = AddPlcVariable(usedNames, vars, grantName, "BOOL", "FALSE", "local", cb.CallId, FSharpFunc<string, string>.InvokeFast<string>(new StringPairMapper(grantNoteFormat), w.SourceName, defaultTarget.SourceName), "CALL_GRANT", null, w.Id);

      FSharpFunc<string, FSharpFunc<int, string>> actNameFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("C_%s_%d_ACTIVE"));
      string actName = FSharpFunc<string, int>.InvokeFast<string>(new StringCurryIntFunc(actNameFormat), csid, cb.CallIndex);
      FSharpFunc<string, FSharpFunc<string, string>> actNoteFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 호출수행중"));
      string actSig = AddPlcVariable(usedNames, vars, actName, "BOOL", "FALSE", "local", cb.CallId, FSharpFunc<string, string>.InvokeFast<string>(new StringCurryAdapter02(actNoteFormat), w.SourceName, defaultTarget.SourceName), "CALL_ACTIVE", null, w.Id);

      FSharpFunc<string, FSharpFunc<int, string>> doneNameFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("C_%s_%d_DONE"));
      string doneName = FSharpFunc<string, int>.InvokeFast<string>(new StringCurryIntRelay(doneNameFormat), csid, cb.CallIndex);
      FSharpFunc<string, FSharpFunc<string, string>> doneNoteFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s → %s 호출완료"));
      string doneSig = AddPlcVariable(usedNames, vars, doneName, "BOOL", "FALSE", "local", cb.CallId, FSharpFunc<string, string>.InvokeFast<string>(new StringCurryAdapter03(doneNoteFormat), w.SourceName, defaultTarget.SourceName), "CALL_DONE", null, w.Id);

      // Creates an empty grant list for the default target now, so the key exists even if the
      // returned sequence is never enumerated. An existing list is kept as it is.
      if (!incomingCallGrants.ContainsKey(defaultTarget.Id))
        incomingCallGrants[defaultTarget.Id] = new List<Tuple<string, bool>>();
      // Appending to an empty sequence leaves just the delayed part. Work inside CallGrantRecorder
      // runs each time the result is enumerated.
      return SeqModule.Append<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>(
        SeqModule.Empty<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>(),
        SeqModule.Delay<Tuple<Melronor.Ir.IrWork, Melronor.Ir.IrCallSpec, Melronor.Ir.IrWork, Melronor.Ir.IrWork, string, string, string, Tuple<string>>>(new CallGrantRecorder(incomingCallGrants, w, cb, defaultTarget, target, reqSig, grantSig, actSig, doneSig)));
    }

    /// <summary>
    /// Height is 0 for a work with no entry in rCalls or no resolved targets, and otherwise 1 plus
    /// the largest height among its distinct targets. For example, if A calls B and B calls
    /// nothing, B is 0 and A is 1. Results are memoised in heightMemo by work id.
    /// </summary>
    internal static int ComputeHeight(FSharpMap<string, Melronor.Ir.IrWork> byWorkId, FSharpMap<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> rCalls, Dictionary<string, int> heightMemo, HashSet<string> heightVisiting, string wid)
    {
      // The recursive step goes through HeightCalculator, which shares the same memo and visiting
      // set, so every nested call sees the same state.
      FSharpFunc<string, int> heightV = new HeightCalculator(byWorkId, rCalls, heightMemo, heightVisiting);
      int cached;
      if (heightMemo.TryGetValue(wid, out cached))
        return cached;
      // A work already on the current path counts as height 0. This breaks call cycles instead of
      // recursing forever.
      if (!heightVisiting.Add(wid))
        return 0;
      FSharpOption<FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>> callsOpt = MapModule.TryFind<string, FSharpList<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>>>(wid, rCalls);
      // CallSourceIds turns each call entry into zero or more work ids. Distinct stops a target
      // reached by several calls from being evaluated twice.
      FSharpList<string> targetWids = callsOpt == null ? FSharpList<string>.Empty : ListModule.Distinct<string>(ListModule.Collect<Tuple<Melronor.Ir.IrCallSpec, string, FSharpList<int>>, string>(new CallSourceIds(byWorkId), callsOpt.Value));
      int len;
      if (targetWids.TailOrNull == null)
        len = 0;
      else
      {
        FSharpList<int> hs = ListModule.Map<string, int>(heightV, targetWids);
        if (hs.TailOrNull == null)
          throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputSequenceEmptyString, "list");
        // Hand-written maximum over the target heights. For heights [0; 3; 1] the result is maxH
        // 3, giving len 4.
        int maxH = hs.HeadOrDefault;
        FSharpList<int> rest = hs.TailOrNull;
        while (rest.TailOrNull != null)
        {
          int h = rest.HeadOrDefault;
          if (h > maxH)
            maxH = h;
          rest = rest.TailOrNull;
        }
        len = 1 + maxH;
      }
      // The work is removed from the visiting set before memoising, so a later sibling path that
      // reaches it again reads the cached value and does not see a false cycle.
      heightVisiting.Remove(wid);
      heightMemo[wid] = len;
      return len;
    }

    /// <summary>
    /// Walks the F# list cell by cell with ordinal string equality. It stops at the empty-list
    /// cell, whose tail is null, so an empty list gives false. The type parameter and e do not
    /// affect the result.
    /// </summary>
    internal static bool ContainsValueInList<TElement>(string value, TElement e, FSharpList<string> xs1)
    {
      for (;;)
      {
        FSharpList<string> xsTail = xs1.TailOrNull;
        if (xsTail == null)
          return false;
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xsTail;
      }
    }

    /// <summary>
    /// Same linear ordinal scan as ContainsValueInList.
    /// </summary>
    internal static bool ContainsValueInIdList<TElement>(string value, TElement e, FSharpList<string> xs1)
    {
      for (;;)
      {
        FSharpList<string> xsTail = xs1.TailOrNull;
        if (xsTail == null)
          return false;
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xsTail;
      }
    }

    internal static bool ContainsValueInNameList<TElement>(string value, TElement e, FSharpList<string> xs1)
    {
      for (;;)
      {
        FSharpList<string> xsTail = xs1.TailOrNull;
        if (xsTail == null)
          return false;
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xsTail;
      }
    }

    /// <summary>
    /// Two distinct works conflict if the second is a mutex peer of the first, matches one of the
    /// first's passive peers, or shares an arbitration zone with it as judged by
    /// ZoneConflictMatcher. A work never conflicts with itself.
    /// </summary>
    internal static bool WorkConflicts(FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<Melronor.Ir.IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, Melronor.Ir.IrWork first, Melronor.Ir.IrWork second)
    {
      if (!string.Equals(first.Id, second.Id))
      {
        string secondId = second.Id;
        // The map indexer throws if first.Id has no entry, so both peer maps need a key for every
        // work that is compared.
        FSharpList<string> mutexPeers = mutexPeersById[first.Id];
        // The checks short-circuit: the zone scan runs only when neither peer test matches.
        if (ContainsValueInList<string>(secondId, secondId, mutexPeers) || ListModule.Exists<Melronor.Ir.IrWork>(new PassivePeerMatcher(second), passivePeersById[first.Id]))
          return true;
        return ListModule.Exists<Tuple<int, int, FSharpList<string>>>(new ZoneConflictMatcher(first, second), zonesIndexedForArb);
      }
      return false;
    }

    internal static bool ContainsValueInTargetList<TElement>(string value, TElement e, FSharpList<string> xs1)
    {
      for (;;)
      {
        FSharpList<string> xsTail = xs1.TailOrNull;
        if (xsTail == null)
          return false;
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xsTail;
      }
    }

    internal static bool ContainsValueInSourceList<TElement>(string value, TElement e, FSharpList<string> xs1)
    {
      for (;;)
      {
        FSharpList<string> xsTail = xs1.TailOrNull;
        if (xsTail == null)
          return false;
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xsTail;
      }
    }

    internal static bool ContainsValueInGroupList<TElement>(string value, TElement e, FSharpList<string> xs1)
    {
      for (;;)
      {
        FSharpList<string> xsTail = xs1.TailOrNull;
        if (xsTail == null)
          return false;
        if (string.Equals(value, xs1.HeadOrDefault))
          return true;
        xs1 = xsTail;
      }
    }

    /// <summary>
    /// Same structure and key requirements as WorkConflicts, but the passive-peer and zone tests
    /// use PassivePeerMatcherStrict and SingleZoneArbitrationCheck.
    /// </summary>
    internal static bool WorkConflictsStrict(FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<Melronor.Ir.IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, Melronor.Ir.IrWork first, Melronor.Ir.IrWork second)
    {
      if (!string.Equals(first.Id, second.Id))
      {
        string secondId = second.Id;
        FSharpList<string> mutexPeers = mutexPeersById[first.Id];
        if (ContainsValueInTargetList<string>(secondId, secondId, mutexPeers) || ListModule.Exists<Melronor.Ir.IrWork>(new PassivePeerMatcherStrict(second), passivePeersById[first.Id]))
          return true;
        return ListModule.Exists<Tuple<int, int, FSharpList<string>>>(new SingleZoneArbitrationCheck(first, second), zonesIndexedForArb);
      }
      return false;
    }

    /// <summary>
    /// Depth-first search over an implicit graph on 0..n-1, calling hasConflict(u, j) for every
    /// unseen j, which is up to n squared calls. Clusters come out ordered by their smallest
    /// member, with each cluster sorted. For example, n=4 with conflicts 0–2 and 1–3 gives
    /// [[0;2];[1;3]], and n=0 gives an empty list.
    /// </summary>
    internal static FSharpList<FSharpList<int>> ConnectedComponents(int n, FSharpFunc<int, FSharpFunc<int, bool>> hasConflict)
    {
      bool[] seen = ArrayModule.Create<bool>(n, false);
      List<FSharpList<int>> clusters = new List<FSharpList<int>>();
      for (int i = 0; i <= n - 1; ++i)
      {
        if (!seen[i])
        {
          List<int> cluster = new List<int>();
          Stack<int> stk = new Stack<int>();
          // An index is marked seen when it is pushed, not when it is popped. This keeps each
          // index to a single entry on the stack and a single cluster.
          seen[i] = true;
          stk.Push(i);
          while (stk.Count > 0)
          {
            int u = stk.Pop();
            cluster.Add(u);
            for (int j = 0; j <= n - 1; ++j)
            {
              // Only the direction (u, j) is queried, so a non-symmetric predicate can give
              // different clusters depending on index order.
              if (!seen[j] && FSharpFunc<int, int>.InvokeFast<bool>(hasConflict, u, j))
              {
                seen[j] = true;
                stk.Push(j);
              }
            }
          }
          clusters.Add(SeqModule.ToList<int>(SeqModule.Sort<int>((IEnumerable<int>)cluster)));
        }
      }
      return SeqModule.ToList<FSharpList<int>>((IEnumerable<FSharpList<int>>)clusters);
    }

    /// <summary>
    /// Self-cycle groups take their works from Sources and other groups from Targets. Endpoints
    /// that the lookup does not map to a work are dropped.
    /// </summary>
    internal static FSharpList<Melronor.Ir.IrWork> GetEdgeGroupWorks(FSharpMap<string, Melronor.Ir.IrWork> byWorkId, Melronor.Ir.IrEdgeGroup ed)
    {
      if (!ed.IsSelfCycle)
        return ListModule.Choose<Melronor.Core.EndpointItem, Melronor.Ir.IrWork>(new NonExitEndpointWorkLookup(byWorkId), ed.Targets);
      return ListModule.Choose<Melronor.Core.EndpointItem, Melronor.Ir.IrWork>(new EndpointWorkLookup(byWorkId), ed.Sources);
    }

    /// <summary>
    /// Arbitration rank key of a candidate, smallest first: the UID rank (a group takes the lowest
    /// rank among its works; unranked gives Int32.MaxValue), then works before groups, then the
    /// declaration order of a work or the EdgeIndex of a group. Equal keys mean the same item.
    /// </summary>
    internal static Tuple<int, int, int> iie(FSharpMap<string, Melronor.Ir.IrWork> byWorkId, FSharpMap<string, int> uidRankByWorkId, FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> candidate)
    {
      if (candidate is FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice1Of2 workCase)
      {
        FSharpOption<int> rank = new UidRankLookup(uidRankByWorkId).Invoke(workCase.Item);
        // For example, a work with rank 3 and declaration order 7 gives (3, 0, 7). A group whose
        // works have ranks 5 and 2 gives (2, 1, EdgeIndex).
        return Tuple.Create(rank == null ? int.MaxValue : rank.Value, 0, workCase.Item.DeclarationOrder);
      }
      Melronor.Ir.IrEdgeGroup ed = ((FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice2Of2)candidate).Item;
      FSharpList<int> ranks = ListModule.Choose<Melronor.Ir.IrWork, int>(new UidRankLookup(uidRankByWorkId), GetEdgeGroupWorks(byWorkId, ed));
      return Tuple.Create(ranks.IsEmpty ? int.MaxValue : ListModule.Min<int>(ranks), 1, ed.EdgeIndex);
    }

    /// <summary>
    /// Runtime priority of candidate o over other: the same rule as the vendor path (hem) over
    /// the scan eligibility of works (wEligScan) and groups (edgeEligExpr). A candidate without
    /// an entry is always eligible.
    /// </summary>
    internal static Melronor.Ir.ScalarExpression iig(FSharpMap<string, Melronor.Ir.IrWork> byWorkId, FSharpMap<string, int> uidRankByWorkId, Dictionary<string, string> wEligScan, Dictionary<int, Melronor.Ir.ScalarExpression> edgeEligExpr, FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> o, FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> other)
    {
      // A work's eligibility is its scan symbol as a BOOL reference. A group's eligibility is its
      // stored expression. Either falls back to the literal TRUE.
      Melronor.Ir.ScalarExpression Elig(FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup> c)
      {
        if (c is FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice1Of2 workCase)
        {
          return wEligScan.TryGetValue(workCase.Item.Id, out string sym)
            ? Melronor.Ir.ScalarExpression.NewScalarBoundReference(sym, Melronor.Ir.ScalarKind.BooleanKind, "BOOL")
            : Melronor.Ir.ScalarExpression.NewScalarLiteral(Melronor.Ir.ScalarValue.NewBooleanValue(true));
        }
        return edgeEligExpr.TryGetValue(((FSharpChoice<Melronor.Ir.IrWork, Melronor.Ir.IrEdgeGroup>.Choice2Of2)c).Item.EdgeIndex, out Melronor.Ir.ScalarExpression e)
          ? e
          : Melronor.Ir.ScalarExpression.NewScalarLiteral(Melronor.Ir.ScalarValue.NewBooleanValue(true));
      }
      Melronor.Ir.ScalarExpression oOn = Elig(o);
      Melronor.Ir.ScalarExpression otherOff = sNot(Elig(other));
      // The tuples compare element by element. For example, (2,0,5) against (2,1,3) means o ranks
      // first because works come before groups at equal rank. Equal keys do not rank first.
      bool oRanksFirst = LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<Tuple<int, int, int>>(iie(byWorkId, uidRankByWorkId, o), iie(byWorkId, uidRankByWorkId, other));
      // If o outranks other, o is enabled when it is eligible or other is not. Otherwise o needs
      // to be eligible and other must not be.
      return oRanksFirst ? SimplifyOr(oOn, otherOff) : sAnd(oOn, otherOff);
    }

    /// <summary>
    /// Two distinct edge groups conflict if they share a work, share an endpoint key, or if any
    /// work of the first has an arbitration partner among the second's works. Identical EdgeIndex
    /// values never conflict.
    /// </summary>
    internal static bool EdgeGroupsConflict(FSharpMap<string, Melronor.Ir.IrWork> byWorkId, FSharpMap<string, FSharpList<string>> mutexPeersById, FSharpMap<string, FSharpList<Melronor.Ir.IrWork>> passivePeersById, FSharpList<Tuple<int, int, FSharpList<string>>> zonesIndexedForArb, Melronor.Ir.IrEdgeGroup first, Melronor.Ir.IrEdgeGroup second)
    {
      if (first.EdgeIndex == second.EdgeIndex)
        return false;
      FSharpSet<string> sa = VendorUserFbIr.EdgeWorkIdSet(byWorkId, first);
      FSharpSet<string> sb = VendorUserFbIr.EdgeWorkIdSet(byWorkId, second);
      // Sharing any work id decides the conflict immediately. The endpoint-key and partner checks
      // run only on disjoint groups.
      if (SetModule.Intersect<string>(sa, sb).IsEmpty)
      {
        if (!SetModule.Intersect<string>(VendorUserFbIr.EdgeEndpointKeySet(first), VendorUserFbIr.EdgeEndpointKeySet(second)).IsEmpty)
          return true;
        // AnyArbitrationPartner tests each work id of the first group against the whole set sb,
        // using the same mutex, passive and zone data as the work-level checks.
        return SetModule.Exists<string>(new AnyArbitrationPartner(byWorkId, mutexPeersById, passivePeersById, zonesIndexedForArb, sb), sa);
      }
      return true;
    }
  }
}
