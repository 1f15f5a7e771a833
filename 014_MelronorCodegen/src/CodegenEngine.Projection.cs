using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// Role of a system in the 1-Hop PLC cut. A system missing from SystemRoles is ActiveTarget when
    /// it is listed as active, and DisconnectedExternal otherwise.
    /// </summary>
    internal static RelativeSystemRole roleInCutOf(ControlProjectIr ir, string sysName)
    {
      FSharpOption<RelativeSystemRole> role = MapModule.TryFind<string, RelativeSystemRole>(sysName, ir.SystemRoles);
      if (role != null)
      {
        return role.Value;
      }
      return ListContainsSystem<string>(sysName, sysName, ir.ActiveSystems) ? RelativeSystemRole.ActiveTarget : RelativeSystemRole.DisconnectedExternal;
    }

    /// <summary>
    /// A call has sensor feedback when it names a sensor input address or declares an "input:" I/O
    /// spec (the counterpart of CallExistsPredicates for outputs).
    /// </summary>
    internal static bool callSpecHasInput(IrCallSpec cb)
    {
      if (cb.SensorInputAddressOpt != null)
      {
        return true;
      }
      return ListModule.Exists<string>(InputPrefixTest.SharedInstance, cb.IoSpecs);
    }

    /// <summary>
    /// A work is encapsulated when it exists, its system is outside the kept cut and that system's
    /// role blocks progress.
    /// </summary>
    internal static bool IsEncapsulatedWork(FSharpFunc<string, RelativeSystemRole> roleOf, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> keptSystemSet, string wid)
    {
      FSharpOption<IrWork> w = MapModule.TryFind<string, IrWork>(wid, origWorksById);
      if (w == null)
      {
        return false;
      }
      return !SetModule.Contains<string>(w.Value.SystemName, keptSystemSet) && IsBlockingRole(roleOf, w.Value.SystemName);
    }

    /// <summary>
    /// Counts the links that can hold a work back from finishing on its own: resolved calls and
    /// interlocks of every work on the chain from eW to oW (only eW when the chain cannot be
    /// followed).
    /// </summary>
    internal static int CountBlockingLinks(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, IrWork eW, IrWork oW)
    {
      FSharpOption<FSharpList<IrWork>> chain = FindWorkChain(ir, origWorksById, SetModule.Empty<string>(), eW, oW);
      FSharpList<IrWork> works = chain != null ? chain.Value : FSharpList<IrWork>.Cons(eW, FSharpList<IrWork>.Empty);
      int count = 0;
      foreach (IrWork w in works)
      {
        count += resolveCallSpecs(ir, w).Length + w.Interlocks.Length;
      }
      return count;
    }

    /// <summary>
    /// Sets anyLaunches when the work wid, or any work it calls, writes token fields. sources holds
    /// the ids already examined, so call cycles end.
    /// </summary>
    internal static void CheckTargetLaunches(FSharpMap<string, IrWork> origWorksById, HashSet<string> sources, FSharpRef<bool> anyLaunches, string wid)
    {
      if (anyLaunches.contents || !sources.Add(wid))
      {
        return;
      }
      FSharpOption<IrWork> w = MapModule.TryFind<string, IrWork>(wid, origWorksById);
      if (w == null)
      {
        return;
      }
      if (!w.Value.TokenOps.IsEmpty)
      {
        anyLaunches.contents = true;
        return;
      }
      foreach (IrCallSpec cb in w.Value.CallBindings)
      {
        CheckTargetLaunches(origWorksById, sources, anyLaunches, cb.TargetWorkId);
      }
    }

    /// <summary>
    /// A follower of the observed work can become a peer stub only when it lies outside the range,
    /// is no API entry or exit, finishes on its own (no blocking links, no zero-scan restriction, no
    /// own sensor, no guard), has no mutex with a work outside the range, leads only into the range,
    /// and some range work resets it.
    /// </summary>
    internal static bool IsStandaloneWorkInRange(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> pWorkIdSet, FSharpSet<string> apiBoundWorkIds, IrWork origObs, FSharpSet<string> rangeSet, IrWork tw)
    {
      return !string.Equals(tw.Id, origObs.Id)
        && !SetModule.Contains<string>(tw.Id, rangeSet)
        && !SetModule.Contains<string>(tw.Id, apiBoundWorkIds)
        && CountBlockingLinks(ir, origWorksById, tw, tw) <= 0
        && !ClosedInitialGuard.workForbidsZeroScanInstantCompleteWithIr(ir, tw)
        && !ClosedInitialGuard.workHasOwnSensorInput(tw)
        && tw.WhenExpr == null && tw.SkipWhenExpr == null && tw.WhileExpr == null
        && !HasMutexInRange(ir, pWorkIdSet, rangeSet, tw.Id)
        && !ListModule.Exists<IrEdgeGroup>(new EdgeTargetsOutsideRangePredicate(rangeSet), GetWorkEdgeGroups(ir, pWorkIdSet, tw.Id))
        && ListModule.Exists<string>(new ZoneRelatedPredicate(ir, tw), SetModule.ToList<string>(rangeSet));
    }

    /// <summary>
    /// The id an edge endpoint maps to after projection: itself when kept, a peer stub, the stub of
    /// the API it enters (None when several APIs share that entry, or when an explicit reset hits a
    /// self-rearming stub), or the one stub whose range covers it. None drops the endpoint.
    /// </summary>
    internal static FSharpOption<string> ChooseStub(Dictionary<string, string> origEntryToStubId, Dictionary<string, string> singleStubByOrigId, HashSet<string> selfRearmedStubEntries, Dictionary<string, IrWork> peerStubByOrigId, HashSet<string> ambiguousStubEntries, FSharpSet<string> keptWorkIdSet, bool isExplicitReset, string wid)
    {
      if (SetModule.Contains<string>(wid, keptWorkIdSet))
      {
        return FSharpOption<string>.Some(wid);
      }
      if (peerStubByOrigId.TryGetValue(wid, out IrWork peer))
      {
        return FSharpOption<string>.Some(peer.Id);
      }
      if (origEntryToStubId.TryGetValue(wid, out string stubId))
      {
        if (ambiguousStubEntries.Contains(wid) || (isExplicitReset && selfRearmedStubEntries.Contains(wid)))
        {
          return null;
        }
        return FSharpOption<string>.Some(stubId);
      }
      if (singleStubByOrigId.TryGetValue(wid, out string coveringStubId))
      {
        return FSharpOption<string>.Some(coveringStubId);
      }
      return null;
    }

    /// <summary>
    /// Mutex ends map to a kept id, a peer stub or an unambiguous entry stub; anything else is None.
    /// </summary>
    internal static FSharpOption<string> ResolveKeptWorkId(Dictionary<string, string> origEntryToStubId, Dictionary<string, IrWork> peerStubByOrigId, HashSet<string> ambiguousStubEntries, FSharpSet<string> keptWorkIdSet, string wid)
    {
      if (SetModule.Contains<string>(wid, keptWorkIdSet))
      {
        return FSharpOption<string>.Some(wid);
      }
      if (peerStubByOrigId.TryGetValue(wid, out IrWork peer))
      {
        return FSharpOption<string>.Some(peer.Id);
      }
      if (origEntryToStubId.TryGetValue(wid, out string stubId) && !ambiguousStubEntries.Contains(wid))
      {
        return FSharpOption<string>.Some(stubId);
      }
      return null;
    }

    /// <summary>
    /// Redirects an edge group's endpoints to the projected works. Endpoints that cannot be
    /// redirected are dropped; a group left without a source or a non-exit target, or one that
    /// collapses onto itself without being an explicit reset, gives None.
    /// </summary>
    internal static FSharpOption<IrEdgeGroup> RemapEdgeGroupToStubs(Dictionary<string, string> origEntryToStubId, Dictionary<string, string> singleStubByOrigId, HashSet<string> selfRearmedStubEntries, Dictionary<string, IrWork> peerStubByOrigId, HashSet<string> ambiguousStubEntries, FSharpSet<string> keptWorkIdSet, IrEdgeGroup e, Unit unitVar)
    {
      FSharpList<FSharpOption<EndpointItem>> srcOpts = ListModule.Map<EndpointItem, FSharpOption<EndpointItem>>(new StubEndpointMapper(origEntryToStubId, singleStubByOrigId, selfRearmedStubEntries, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, e), e.Sources);
      FSharpList<EndpointItem> sources = ListModule.DistinctBy<EndpointItem, string>(SourceRefSelector.SourceRefSelectorInstance, ListModule.Choose<FSharpOption<EndpointItem>, EndpointItem>(OptionIdentity.Instance, ListModule.Filter<FSharpOption<EndpointItem>>(IsSomePredicate.SomePredicateInstance, srcOpts)));
      FSharpList<FSharpOption<EndpointItem>> tgtOpts = ListModule.Map<EndpointItem, FSharpOption<EndpointItem>>(new ExitAwareStubMapper(origEntryToStubId, singleStubByOrigId, selfRearmedStubEntries, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, e), e.Targets);
      FSharpList<EndpointItem> targets = ListModule.DistinctBy<EndpointItem, string>(TargetRefSelector.TargetRefSelectorInstance, ListModule.Choose<FSharpOption<EndpointItem>, EndpointItem>(OptionIdentityMapper.OptionIdentityMapperInstance, ListModule.Filter<FSharpOption<EndpointItem>>(IsPresentPredicate.PresentPredicateInstance, tgtOpts)));
      if (sources.IsEmpty || targets.IsEmpty)
      {
        return null;
      }
      bool collapsed = ListModule.Exists<EndpointItem>(new EndpointInTargetsPredicate(targets), sources);
      if (collapsed && !e.IsExplicitReset)
      {
        return null;
      }
      // A group whose endpoints all stayed the same is returned as the same instance.
      bool unchanged = ListModule.Map<EndpointItem, string>(SourceRefProjector.SourceRefProjectorInstance, sources).Equals(ListModule.Map<EndpointItem, string>(SourceRefProjector.SourceRefProjectorInstance, e.Sources))
        && ListModule.Map<EndpointItem, string>(TargetRefProjector.TargetRefProjectorInstance, targets).Equals(ListModule.Map<EndpointItem, string>(TargetRefProjector.TargetRefProjectorInstance, e.Targets));
      if (unchanged)
      {
        return FSharpOption<IrEdgeGroup>.Some(e);
      }
      return FSharpOption<IrEdgeGroup>.Some(new IrEdgeGroup(e.Uid, e.EdgeIndex, e.PriorityRank, e.Scope, e.Op, e.IsTransfer, e.IsReset, e.IsExplicitReset, e.IsSelfCycle || collapsed, sources, targets));
    }

    /// <summary>
    /// The 1-Hop PLC view of a ds2/v2 model: works of the active systems stay, a passive subordinate
    /// system that classifies as a leaf stays as it is, and every other passive subordinate is
    /// replaced by one open-loop boundary stub per API its active callers use (flow
    /// "__api_boundary__", or "__api_boundary__rearm1" when the range resets its own observed work),
    /// plus peer stubs ("__api_boundary__peer") for standalone followers of the observed work.
    /// Calls, edges, mutexes and zone mutexes are redirected to the stubs; works of systems outside
    /// the cut are dropped. Other language versions, and models without system roles, are returned
    /// unchanged.
    /// </summary>
    public static ControlProjectIr projectForPlcCodegen(ControlProjectIr ir)
    {
      if (!string.Equals(ir.LanguageVersion, "ds2/v2") || ir.SystemRoles.IsEmpty)
      {
        return ir;
      }
      FSharpFunc<string, RelativeSystemRole> roleOf = new SystemRoleInCut(ir);
      FSharpMap<string, IrWork> origWorksById = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdTuple.Instance, ir.Works));
      FSharpList<IrWork> activeWorks = ListModule.Filter<IrWork>(new IsActiveTargetWork(roleOf), ir.Works);
      FSharpList<string> subordinateSystems = ListModule.Filter<string>(new IsPassiveSubordinateSystem(roleOf), ListModule.Distinct<string>(ListModule.Map<IrWork, string>(WorkSystemName.Instance, ir.Works)));
      FSharpSet<string> keptSystemSet = new FSharpSet<string>(ListModule.Append<string>(ir.ActiveSystems, subordinateSystems));
      FSharpSet<string> interlockReferencedWorkIds = collectInterlockReferencedWorkIds(ir, keptSystemSet);
      bool isV1 = string.Equals(ir.LanguageVersion, "ds2/v1");
      FSharpFunc<string, FSharpList<string>> parseExprRefs = new GuardExprRefParser(isV1);
      FSharpFunc<string, FSharpFunc<string, bool>> refAllowedInCut = new RefAllowedInCut(ir, keptSystemSet);
      FSharpFunc<string, FSharpFunc<FSharpOption<string>, bool>> exprAllowedInCut = new ExprAllowedInCut(ir, keptSystemSet);
      int dt = Math.Max(1, ir.ScanPeriodMs);

      HashSet<string> keptIds = new HashSet<string>(ListModule.Map<IrWork, string>(WorkIdSelector2.Instance, activeWorks), StringComparer.Ordinal);
      List<IrWork> stubs = new List<IrWork>();
      Dictionary<Tuple<string, string>, IrWork> stubBySysApi = new Dictionary<Tuple<string, string>, IrWork>();
      Dictionary<string, string> origEntryToStubId = new Dictionary<string, string>(StringComparer.Ordinal);
      HashSet<string> ambiguousStubEntries = new HashSet<string>(StringComparer.Ordinal);
      HashSet<string> selfRearmedStubEntries = new HashSet<string>(StringComparer.Ordinal);
      Dictionary<string, IrWork> peerStubByOrigId = new Dictionary<string, IrWork>(StringComparer.Ordinal);
      Dictionary<string, List<string>> stubsByCoveredId = new Dictionary<string, List<string>>(StringComparer.Ordinal);
      FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>> projectedInterlocks = MapModule.Empty<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>();

      foreach (string p in subordinateSystems)
      {
        FSharpList<IrWork> pWorks = ListModule.Filter<IrWork>(new WorkInSystem(p), ir.Works);
        FSharpSet<string> pWorkIdSet = new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdProjection.Instance, pWorks));
        Tuple<FSharpList<IrCallSpec>, bool> scan = classifySubordinateAsLeaf(ir, keptSystemSet, interlockReferencedWorkIds, activeWorks, pWorks, pWorkIdSet, p);
        if (scan.Item2 || scan.Item1.IsEmpty)
        {
          // A leaf subordinate is generated as it is.
          if (scan.Item2)
          {
            keptIds.UnionWith(ListModule.Map<IrWork, string>(WorkIdProjection2.Instance, pWorks));
          }
          continue;
        }
        FSharpList<Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool>> stubTargets = stubTargetsForSubordinate(origWorksById, pWorks, scan.Item1, p);
        FSharpSet<string> apiBoundWorkIds = SetModule.Empty<string>();
        foreach (var target in stubTargets)
        {
          apiBoundWorkIds = apiBoundWorkIds.Add(target.Item5.Id).Add(target.Item6.Id);
        }
        foreach (var target in stubTargets)
        {
          string instId = target.Item2;
          string apiKey = target.Item3;
          FSharpList<IrCallSpec> callsForApi = target.Item4;
          IrWork origEntry = target.Item5;
          IrWork origObs = target.Item6;
          FSharpList<IrWork> rangeWorks = rangePathWorks(ir, pWorkIdSet, origEntry, origObs);
          FSharpSet<string> rangeSet = new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdSelector.Instance, rangeWorks)).Add(origEntry.Id).Add(origObs.Id);
          bool singleWork = string.Equals(origEntry.Id, origObs.Id);

          // Open-loop timing: the entry-to-observed path in whole scans, and a watchdog no shorter
          // than any watchdog met on the way.
          int openLoopDurMs = (int)Math.Min((long)CalcObservedPathTicks(ir, origWorksById, dt, SetModule.Empty<string>(), origEntry, origObs) * dt, int.MaxValue);
          FSharpRef<int> maxWd = new FSharpRef<int>(origObs.ResolvedWatchdogMs);
          CollectMaxWatchdogMs(ir, origWorksById, new HashSet<string>(StringComparer.Ordinal), maxWd, origEntry.Id);
          OpenLoopStubCost stubCost = new OpenLoopStubCost(origObs, origEntry, openLoopDurMs, maxWd.contents);
          int watchdogMs = callsForApi.IsEmpty ? maxWd.contents : ListModule.Max<int>(ListModule.Map<IrCallSpec, int>(stubCost, callsForApi));

          Tuple<FSharpList<Tuple<IrWork, IrInterlockSpec>>, FSharpList<IrInterlockSpec>> interlocks = BuildInterlockSets(ir, roleOf, origWorksById, keptSystemSet, pWorkIdSet, origEntry, origObs);
          FSharpOption<FSharpList<Tuple<IrWork, TokenAssignOp>>> folded = ResolveWorkTokenOps(ir, origWorksById, parseExprRefs, refAllowedInCut, SetModule.Empty<string>(), origEntry, origObs);
          FSharpList<TokenAssignOp> tokenOps = folded != null ? ListModule.Map<Tuple<IrWork, TokenAssignOp>, TokenAssignOp>(FuncConvert.FromFunc((Tuple<IrWork, TokenAssignOp> t) => t.Item2), folded.Value) : FSharpList<TokenAssignOp>.Empty;

          // A range that resets its own observed work re-arms its stub on the next scan.
          bool selfRearm = ListModule.Exists<IrEdgeGroup>(new EdgeTargetsObsPredicate(origObs, rangeSet), ir.Edges);
          // Guards go with the stub only when they stay inside the cut; skip-when and while only for
          // a single-work API whose range has no other guarded work.
          bool innerGuards = ListModule.Exists<IrWork>(new OtherWorkGuardPredicate(origEntry), rangeWorks);
          FSharpOption<string> whenExpr = FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(exprAllowedInCut, origEntry.SystemName, origEntry.WhenExpr) ? origEntry.WhenExpr : null;
          FSharpOption<string> skipWhenExpr = singleWork && !innerGuards && FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(exprAllowedInCut, origEntry.SystemName, origEntry.SkipWhenExpr) ? origEntry.SkipWhenExpr : null;
          FSharpOption<string> whileExpr = singleWork && !innerGuards && FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(exprAllowedInCut, origEntry.SystemName, origEntry.WhileExpr) ? origEntry.WhileExpr : null;

          string stubId = $"__api_boundary__{instId}.{apiKey}";
          IrWork stub = new IrWork(apiKey, stubId, stubId, $"{instId}.{apiKey}", origEntry.DeclarationOrder, origEntry.SystemName, instId, origEntry.SystemKind, selfRearm ? "__api_boundary__rearm1" : "__api_boundary__", false, origObs.InitialPhase, origObs.InitialFinished, openLoopDurMs, origObs.SensingMs, watchdogMs, origEntry.ActionPolicy, origObs.SensingPolicy, whenExpr, skipWhenExpr, whileExpr, interlocks.Item2, tokenOps, FSharpList<string>.Empty, FSharpList<IrCallSpec>.Empty, FSharpList<string>.Empty, origEntry.MintedIds);
          stubs.Add(stub);
          stubBySysApi[new Tuple<string, string>(instId, apiKey)] = stub;
          projectedInterlocks = projectedInterlocks.Add(stubId, interlocks.Item1);
          if (origEntryToStubId.ContainsKey(origEntry.Id))
          {
            ambiguousStubEntries.Add(origEntry.Id);
          }
          else
          {
            origEntryToStubId[origEntry.Id] = stubId;
          }
          if (selfRearm)
          {
            selfRearmedStubEntries.Add(origEntry.Id);
          }
          foreach (string covered in rangeSet)
          {
            if (!stubsByCoveredId.TryGetValue(covered, out List<string> coveringStubs))
            {
              coveringStubs = new List<string>();
              stubsByCoveredId[covered] = coveringStubs;
            }
            coveringStubs.Add(stubId);
          }

          // Standalone followers that the observed work hands over to keep running as peer stubs.
          foreach (IrEdgeGroup handover in ListModule.Filter<IrEdgeGroup>(new TransferFromObsPredicate(ir, origWorksById, pWorkIdSet, apiBoundWorkIds, origObs, rangeSet), ListModule.Filter<IrEdgeGroup>(EdgeGroupIsTransferPredicate.Instance, ir.Edges)))
          {
            foreach (EndpointItem t in ListModule.Filter<EndpointItem>(NonExitRolePredicate.Instance, handover.Targets))
            {
              FSharpOption<IrWork> tw = MapModule.TryFind<string, IrWork>(t.Ref, origWorksById);
              if (tw == null || peerStubByOrigId.ContainsKey(t.Ref))
              {
                continue;
              }
              IrWork pw = tw.Value;
              string peerId = $"__api_boundary__{instId}.{pw.SourceName}";
              peerStubByOrigId[pw.Id] = new IrWork(pw.SourceName, peerId, peerId, pw.QualifiedId, pw.DeclarationOrder, pw.SystemName, instId, pw.SystemKind, "__api_boundary__peer", false, pw.InitialPhase, pw.InitialFinished, pw.DurationMs, pw.SensingMs, pw.ResolvedWatchdogMs, pw.ActionPolicy, pw.SensingPolicy, null, null, null, pw.Interlocks, pw.TokenOps, FSharpList<string>.Empty, FSharpList<IrCallSpec>.Empty, FSharpList<string>.Empty, pw.MintedIds);
            }
          }
        }
      }

      Dictionary<string, string> singleStubByOrigId = new Dictionary<string, string>(StringComparer.Ordinal);
      foreach (KeyValuePair<string, List<string>> kv in stubsByCoveredId)
      {
        if (kv.Value.Count == 1)
        {
          singleStubByOrigId[kv.Key] = kv.Value[0];
        }
      }

      FSharpList<IrWork> keptWorks = ListModule.Map<IrWork, IrWork>(new WorkCallBindingRebinder(stubBySysApi, origWorksById), ListModule.Filter<IrWork>(FuncConvert.FromFunc((IrWork w) => keptIds.Contains(w.Id)), ir.Works));
      FSharpList<IrWork> stubWorks = ListModule.SortWith<IrWork>(FuncConvert.FromFunc((IrWork a, IrWork b) => string.CompareOrdinal(WorkIdSortKey.Instance.Invoke(a), WorkIdSortKey.Instance.Invoke(b))), ListModule.Append<IrWork>(SeqModule.ToList<IrWork>(stubs), SeqModule.ToList<IrWork>(peerStubByOrigId.Values)));
      FSharpList<IrWork> works = ListModule.DistinctBy<IrWork, string>(WorkIdLookupKey.Instance, ListModule.Append<IrWork>(keptWorks, stubWorks));
      FSharpSet<string> keptWorkIdSet = new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdSelector2.Instance, works));

      FSharpList<IrEdgeGroup> keptEdges = ListModule.Filter<IrEdgeGroup>(new EdgeKeptPredicate(keptWorkIdSet), ir.Edges);
      FSharpList<IrEdgeGroup> remappedEdges = ListModule.Choose<IrEdgeGroup, IrEdgeGroup>(new PureStartEdgeFilter(origEntryToStubId, singleStubByOrigId, selfRearmedStubEntries, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet), ListModule.Filter<IrEdgeGroup>(FuncConvert.FromFunc((IrEdgeGroup e) => !new EdgeKeptPredicate(keptWorkIdSet).Invoke(e)), ir.Edges));
      FSharpList<IrEdgeGroup> edges = ListModule.MapIndexed<IrEdgeGroup, IrEdgeGroup>(EdgeGroupRankAssigner.EdgeGroupRankAssignerInstance, ListModule.Append<IrEdgeGroup>(keptEdges, remappedEdges));

      FSharpList<IrMutex> keptMutexes = ListModule.Filter<IrMutex>(new MutexKeptPredicate(keptWorkIdSet), ir.Mutexes);
      FSharpList<IrMutex> remappedMutexes = ListModule.Choose<IrMutex, IrMutex>(new MutexStubMapper(origEntryToStubId, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet), ListModule.Filter<IrMutex>(FuncConvert.FromFunc((IrMutex m) => !new MutexKeptPredicate(keptWorkIdSet).Invoke(m)), ir.Mutexes));
      FSharpList<IrMutex> mutexes = ListModule.DistinctBy<IrMutex, Tuple<string, string>>(MutexOrderNormalizer.MutexOrderNormalizerInstance, ListModule.Append<IrMutex>(keptMutexes, remappedMutexes));

      List<IrZoneMutex> zoneMutexes = new List<IrZoneMutex>();
      foreach (IrZoneMutex zm in ir.ZoneMutexes)
      {
        FSharpList<FSharpOption<string>> resolved = ListModule.Map<string, FSharpOption<string>>(new ZoneMemberResolver(origEntryToStubId, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, zm), zm.Members);
        // Members outside the cut are left out; a zone with fewer than two members left guards
        // nothing.
        FSharpList<string> members = ListModule.Distinct<string>(ListModule.Choose<FSharpOption<string>, string>(OptionPassthrough.OptionPassthroughInstance, resolved));
        if (members.Length >= 2)
        {
          zoneMutexes.Add(ListModule.Exists<FSharpOption<string>>(NonePredicate.NonePredicateInstance, resolved) || !members.Equals(zm.Members) ? new IrZoneMutex(zm.Scope, zm.Name, zm.Capacity, members) : zm);
        }
      }

      FSharpFunc<FSharpList<string>, FSharpList<string>> remapIds = FuncConvert.FromFunc((FSharpList<string> ids) => ListModule.Distinct<string>(ListModule.Choose<string, string>(FuncConvert.FromFunc((string id) => ResolveKeptWorkId(origEntryToStubId, peerStubByOrigId, ambiguousStubEntries, keptWorkIdSet, id)), ids)));
      return new ControlProjectIr(ir.Schema, ir.SchemaVersion, ir.LanguageVersion, ir.ProjectName, ir.ProjectUid, ir.ActiveSystems, ir.SystemRoles, ir.ScanPeriodMs, works, edges, mutexes, SeqModule.ToList<IrZoneMutex>(zoneMutexes), ir.Apis, ir.ScopedApis, ir.Products, ir.Variables, ir.Observes, ir.TypedInputErrors, remapIds.Invoke(ir.EntryWorkIds), remapIds.Invoke(ir.OriginEntryWorkIds), remapIds.Invoke(ir.OriginSinkWorkIds), remapIds.Invoke(ir.ApiCommandWorkIds), ir.ApiRounds, ir.ProductApiRounds, ir.IoBindingPlan, ir.Barriers, ir.Minted4IdRegistry, ir.InputSnapshot, FSharpOption<FSharpMap<string, FSharpList<Tuple<IrWork, IrInterlockSpec>>>>.Some(projectedInterlocks));
    }
  }
}
