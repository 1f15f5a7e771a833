/*
 * Closure objects used as F# predicates, selectors and fold steps while the runtime engine scans
 * its works and API rounds. WatchedWorkFilter picks works that are Going with a matching call
 * guard, or Finish with a transfer edge to a pending target; it delegates to TransferEdgeFilter,
 * which in turn uses PendingEndpointFilter on each edge target. Round predicates take shared
 * FSharpRef cells (in-flight map, waiting queue, scan state, scan counter, fixedSince) and read
 * `.contents` at each call, so later updates to those cells are seen by closures created earlier.
 * RoundSettledPredicate and StalledRoundPredicate weigh elapsed scans against the watchdog budget
 * from ComputeWatchdogBudgetMs. Stateless helpers expose one shared Instance each, so callers need
 * not allocate one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
  internal sealed partial class PendingEndpointFilter : FSharpFunc<EndpointItem, bool>
  {
    /// <summary>
    /// Returns true for a non-exit endpoint whose work is tracked in state and counts as pending,
    /// unless that work holds a sensor input per workWaitSensorInputHold; every other case returns
    /// false.
    /// </summary>
    public override bool Invoke(EndpointItem target)
    {
      // The ContainsKey check also protects the map indexer below, which would throw
      // KeyNotFoundException for an untracked ref.
      if (!target.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer) && this.state.works.ContainsKey(target.Ref))
      {
        Phase phase = this.state.works[target.Ref].phaseValue;
        bool flag;
        // Finish counts as pending for every target, whether or not it is in selfCycleTargets.
        if (phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
        {
          flag = true;
        }
        else
        {
          // For refs in selfCycleTargets any phase except Ready counts, so Going qualifies too;
          // other refs count only when Finish.
          if (this.selfCycleTargets.Contains(target.Ref))
          {
            phase = this.state.works[target.Ref].phaseValue;
            flag = !phase.Equals(Phase.Ready, LanguagePrimitives.GenericEqualityComparer);
          }
          else
          {
            flag = false;
          }

        }

        if (flag)
        {
          // A ref missing from worksByIdForWatch is treated as not holding input, so the endpoint
          // still counts as pending.
          FSharpOption<IrWork> found = MapModule.TryFind<string, IrWork>(target.Ref, this.worksByIdForWatch);
          bool holdsInput;
          if (found != null)
          {
            IrWork targetWork = found.Value;
            holdsInput = RuntimeEngine.workWaitSensorInputHold(this.ir, targetWork);
          }
          else
          {
            holdsInput = false;
          }

          return !holdsInput;
        }
      }

      return false;
    }
  }

  [Serializable]
  internal sealed class TransferEdgeFilter(ControlProjectIr ir, FSharpMap<string, IrWork> worksByIdForWatch, FSharpSet<string> selfCycleTargets, ScanState state, IrWork w) : FSharpFunc<IrEdgeGroup, bool>
  {
    public ControlProjectIr ir = ir;
    public FSharpMap<string, IrWork> worksByIdForWatch = worksByIdForWatch;
    public FSharpSet<string> selfCycleTargets = selfCycleTargets;
    public ScanState state = state;
    public IrWork Work = w;

    /// <summary>
    /// An edge qualifies only if it is a transfer and not an explicit reset, one of its sources
    /// satisfies WorkSourceMatcher built from Work, and at least one target passes
    /// PendingEndpointFilter.
    /// </summary>
    public override bool Invoke(IrEdgeGroup edge)
    {
      if (edge.IsTransfer && !edge.IsExplicitReset && ListModule.Exists<EndpointItem>(new RuntimeEngine.WorkSourceMatcher(this.Work), edge.Sources))
      {
        FSharpList<EndpointItem> targets = edge.Targets;
        return ListModule.Exists<EndpointItem>(new RuntimeEngine.PendingEndpointFilter(this.ir, this.worksByIdForWatch, this.selfCycleTargets, this.state), targets);
      }

      return false;
    }
  }

  [Serializable]
  internal sealed class WatchedWorkFilter(ControlProjectIr ir, FSharpMap<string, IrWork> worksByIdForWatch, FSharpSet<string> selfCycleTargets, ScanState state) : FSharpFunc<IrWork, bool>
  {
    public ControlProjectIr ir = ir;
    public FSharpMap<string, IrWork> worksByIdForWatch = worksByIdForWatch;
    public FSharpSet<string> selfCycleTargets = selfCycleTargets;
    public ScanState state = state;

    /// <summary>
    /// Selects works worth watching; the indexer requires w.Id to be present in state.works and
    /// throws otherwise.
    /// </summary>
    public override bool Invoke(IrWork w)
    {
      WorkRuntimeState ew_w = this.state.works[w.Id];
      Phase at = ew_w.phaseValue;
      // A Going work with a positive token root qualifies when any of its resolved call specs
      // passes CallGuardPredicate; ListModule.Indexed pairs each spec with its zero-based
      // position, e.g. the third spec gets 2.
      if (at.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer) && ew_w.tokenRootIdValue > 0 && ListModule.Exists<Tuple<int, Tuple<IrCallSpec, string, FSharpList<int>>>>(new RuntimeEngine.CallGuardPredicate(this.ir, this.state, w, ew_w), ListModule.Indexed<Tuple<IrCallSpec, string, FSharpList<int>>>(CodegenEngine.resolveCallSpecs(this.ir, w))))
      {
        return true;
      }

      at = ew_w.phaseValue;
      // A Finish work with a positive token root qualifies only if some transfer edge from it
      // still has a pending target; a root id of 0 or less never qualifies in either branch.
      if (at.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer) && ew_w.tokenRootIdValue > 0)
      {
        FSharpList<IrEdgeGroup> edges = this.ir.Edges;
        return ListModule.Exists<IrEdgeGroup>(new RuntimeEngine.TransferEdgeFilter(this.ir, this.worksByIdForWatch, this.selfCycleTargets, this.state, w), edges);
      }

      return false;
    }
  }

  [Serializable]
  internal sealed class RoundIndexShift(FSharpRef<int> s) : FSharpFunc<Tuple<int, FSharpSet<string>>, Tuple<int, FSharpSet<string>>>
  {
    public FSharpRef<int> Offset = s;

    /// <summary>
    /// Adds the offset read at call time to the first item and passes the name set through
    /// unchanged, e.g. (3, names) with Offset 10 gives (13, names).
    /// </summary>
    public override Tuple<int, FSharpSet<string>> Invoke(Tuple<int, FSharpSet<string>> tupledArg)
    {
      int s1 = tupledArg.Item1;
      FSharpSet<string> names = tupledArg.Item2;
      return new Tuple<int, FSharpSet<string>>(s1 + this.Offset.contents, names);
    }
  }

  [Serializable]
  internal sealed class ApiRoundQueuedPredicate(FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight, FSharpRef<FSharpSet<Tuple<string, string>>> waitingQueue) : FSharpFunc<IrApiRound, bool>
  {
    public FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight = inFlight;
    public FSharpRef<FSharpSet<Tuple<string, string>>> waitingQueue = waitingQueue;

    /// <summary>
    /// A round counts as queued when its (SystemName, ApiName) key is either a key of the in-flight
    /// map or a member of the waiting set; both cells are dereferenced per call.
    /// </summary>
    public override bool Invoke(IrApiRound r)
    {
      string systemName = r.SystemName;
      string apiName = r.ApiName;
      Tuple<string, string> key = new Tuple<string, string>(systemName, apiName);
      return this.inFlight.contents.ContainsKey(key) || this.waitingQueue.contents.Contains(key);
    }
  }

  [Serializable]
  internal sealed class ApiRoundKeyMatcher(string key_0, string key_1) : FSharpFunc<Tuple<IrApiRound, string, bool>, bool>
  {
    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string SystemKey = key_0;
    [field: DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string ApiKey = key_1;

    /// <summary>
    /// Only the round in the first tuple item is checked; the string and bool items are ignored.
    /// string.Equals compares ordinally, so names differing only by case do not match.
    /// </summary>
    public override bool Invoke(Tuple<IrApiRound, string, bool> tupledArg)
    {
      IrApiRound rec = tupledArg.Item1;
      string systemName = rec.SystemName;
      string apiName = rec.ApiName;
      return string.Equals(systemName, this.SystemKey) && string.Equals(apiName, this.ApiKey);
    }
  }

  [Serializable]
  internal sealed class WorkGoingPredicate2(FSharpRef<ScanState> st) : FSharpFunc<string, bool>
  {
    public FSharpRef<ScanState> ScanStateRef = st;

    /// <summary>
    /// Throws if wid is not a key of the current works map.
    /// </summary>
    public override bool Invoke(string wid)
    {
      Phase phase = this.ScanStateRef.contents.works[wid].phaseValue;
      return phase.Equals(Phase.Going, LanguagePrimitives.GenericEqualityComparer);
    }
  }

  [Serializable]
  internal sealed class WorkSettledPredicate(FSharpRef<ScanState> st, ScanSnapshot snap, ScanState next) : FSharpFunc<string, bool>
  {
    public FSharpRef<ScanState> ScanStateRef = st;
    public ScanSnapshot snap = snap;
    public ScanState next = next;

    /// <summary>
    /// Compares a work's phase in the current state with the next state; both maps must contain
    /// oid.
    /// </summary>
    public override bool Invoke(string oid)
    {
      WorkRuntimeState ew_o = this.ScanStateRef.contents.works[oid];
      WorkRuntimeState ew_o_after = this.next.works[oid];
      Phase phase = ew_o_after.phaseValue;
      // Finish in the next state or membership in the snapshot's completed set settles the work at
      // once.
      if (phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer) || this.snap.completedWorkSet.Contains(oid))
      {
        return true;
      }

      phase = ew_o.phaseValue;
      // A work that was Finish before but is neither Finish next nor completed is reported as not
      // settled.
      if (phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
      {
        return false;
      }

      // Otherwise a changed execIdValue counts as settled, e.g. 4 before and 5 after gives true, 4
      // and 4 gives false.
      return !(ew_o_after.execIdValue == ew_o.execIdValue);
    }
  }

  [Serializable]
  internal sealed class CommandKindResolver(FSharpSet<string> commandIds, FSharpMap<string, string> kindOfCommand, FSharpList<string> boundKinds) : FSharpFunc<string, FSharpOption<string>>
  {
    public FSharpSet<string> commandIds = commandIds;
    public FSharpMap<string, string> kindOfCommand = kindOfCommand;
    public FSharpList<string> boundKinds = boundKinds;

    public override FSharpOption<string> Invoke(string w)
    {
      string stdKind = RuntimeEngine.ResolveCommandKind(this.commandIds, this.kindOfCommand, this.boundKinds, w);
      // An empty kind becomes None (FSharpOption represents None as null), so callers see only
      // non-empty kinds as Some.
      return string.Equals(stdKind, "") ? null : FSharpOption<string>.Some(stdKind);
    }
  }

  [Serializable]
  internal sealed class RootApiResolver(FSharpRef<ScanState> st, FSharpMap<string, string> apiOfCommand, Dictionary<int, string> rootApiMap) : FSharpFunc<string, FSharpOption<string>>
  {
    public FSharpRef<ScanState> ScanStateRef = st;
    public FSharpMap<string, string> apiOfCommand = apiOfCommand;
    public Dictionary<int, string> rootApiMap = rootApiMap;

    /// <summary>
    /// Prefers the API mapped to the work's token root id; a work missing from state, a root id of
    /// 0 or less, or an unmapped root falls back to apiOfCommand, which yields None when fw is
    /// absent there too.
    /// </summary>
    public override FSharpOption<string> Invoke(string fw)
    {
      FSharpOption<WorkRuntimeState> found = MapModule.TryFind<string, WorkRuntimeState>(fw, this.ScanStateRef.contents.works);
      if (found != null)
      {
        FSharpOption<WorkRuntimeState> ew_fw = found;
        WorkRuntimeState rs = ew_fw.Value;
        if (rs.tokenRootIdValue > 0 && this.rootApiMap.ContainsKey(rs.tokenRootIdValue))
        {
          rs = ew_fw.Value;
          return FSharpOption<string>.Some(this.rootApiMap[rs.tokenRootIdValue]);
        }
      }

      return MapModule.TryFind<string, string>(fw, this.apiOfCommand);
    }
  }

  [Serializable]
  internal sealed class WorkStateChangePredicate(FSharpRef<ScanState> st, ScanState next) : FSharpFunc<IrWork, bool>
  {
    public FSharpRef<ScanState> ScanStateRef = st;
    public ScanState next = next;

    /// <summary>
    /// Reports a change when the token root id differs between current and next state, e.g. 0 to 3.
    /// </summary>
    public override bool Invoke(IrWork w)
    {
      WorkRuntimeState ew_w = this.ScanStateRef.contents.works[w.Id];
      WorkRuntimeState ew_w2 = this.next.works[w.Id];
      if (ew_w2.tokenRootIdValue != ew_w.tokenRootIdValue)
      {
        return true;
      }

      // With an equal positive root, call phase arrays are compared element by element through F#
      // structural equality, not by reference; with a root of 0 or less, call phases are ignored
      // and the result is false.
      if (ew_w2.tokenRootIdValue > 0)
      {
        int[] callPhasesAfter = ew_w2.callPhasesValues;
        int[] callPhasesBefore = ew_w.callPhasesValues;
        return !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<int[]>(callPhasesAfter, callPhasesBefore);
      }

      return false;
    }
  }

  [Serializable]
  internal sealed class CausalSetAccumulator(Dictionary<string, FSharpSet<int>> prevCausal) : OptimizedClosures.FSharpFunc<FSharpSet<int>, EndpointItem, FSharpSet<int>>
  {
    public Dictionary<string, FSharpSet<int>> prevCausal = prevCausal;

    /// <summary>
    /// Fold step that unions the causal set recorded for each source ref, e.g. acc {1} and a source
    /// with {2, 3} gives {1, 2, 3}; sources without an entry leave acc unchanged.
    /// </summary>
    public override FSharpSet<int> Invoke(FSharpSet<int> acc, EndpointItem src)
    {
      FSharpSet<int> causes = null!;
      if (this.prevCausal.TryGetValue(src.Ref, out causes))
      {
        FSharpSet<int> set = causes;
        return SetModule.Union<int>(acc, set);
      }

      return acc;
    }
  }

  [Serializable]
  internal sealed class ObservedRoundInFlightPredicate(FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight, string obsId) : FSharpFunc<IrApiRound, bool>
  {
    public FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight = inFlight;
    public string obsId = obsId;

    /// <summary>
    /// Only rounds observed by obsId are considered, and such a round matches only while its
    /// (SystemName, ApiName) key is in flight.
    /// </summary>
    public override bool Invoke(IrApiRound r)
    {
      if (string.Equals(r.ObserveWorkId, this.obsId))
      {
        return this.inFlight.contents.ContainsKey(new Tuple<string, string>(r.SystemName, r.ApiName));
      }

      return false;
    }
  }

  [Serializable]
  internal sealed class RoundInFlightPredicate(FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight) : FSharpFunc<IrApiRound, bool>
  {
    public FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight = inFlight;

    /// <summary>
    /// Same in-flight key test as above, applied to every round without an observer filter.
    /// </summary>
    public override bool Invoke(IrApiRound r)
    {
      return this.inFlight.contents.ContainsKey(new Tuple<string, string>(r.SystemName, r.ApiName));
    }
  }

  [Serializable]
  internal sealed class IdentityBoolFunction : FSharpFunc<bool, bool>
  {
    [DebuggerNonUserCode]
    public override bool Invoke(bool x)
    {
      // Returns its argument unchanged; the single Instance below is shared by all callers.
      return x;
    }

    internal static readonly RuntimeEngine.IdentityBoolFunction Instance = new RuntimeEngine.IdentityBoolFunction();
  }

  [Serializable]
  internal sealed class MaxIntFunction : OptimizedClosures.FSharpFunc<int, int, int>
  {
    [DebuggerNonUserCode]
    public override int Invoke(int e1, int e2)
    {
      // Ties return e1, which equals e2 anyway, e.g. (3, 7) gives 7 and (5, 5) gives 5.
      if (e1 < e2)
      {
        return e2;
      }

      return e1;
    }

    internal static readonly RuntimeEngine.MaxIntFunction Instance = new RuntimeEngine.MaxIntFunction();
  }

  [Serializable]
  internal sealed class RoundRecordSinceSelector : FSharpFunc<ApiRoundRecord, FSharpOption<int>>
  {
    [DebuggerNonUserCode]
    public override FSharpOption<int> Invoke(ApiRoundRecord r)
    {
      // Passes the completedScanCount option through as is, so a record holding None yields None.
      return r.completedScanCount;
    }

    internal static readonly RuntimeEngine.RoundRecordSinceSelector Instance = new RuntimeEngine.RoundRecordSinceSelector();
  }

  [Serializable]
  internal sealed class RoundSettledPredicate(ControlProjectIr ir, FSharpMap<string, IrWork> worksByIdForWatch, FSharpRef<ScanState> st, FSharpRef<FSharpOption<int>> fixedSince, FSharpRef<int> s) : FSharpFunc<Tuple<int, IrApiRound, string, bool>, bool>
  {
    public ControlProjectIr ir = ir;
    public FSharpMap<string, IrWork> worksByIdForWatch = worksByIdForWatch;
    public FSharpRef<ScanState> ScanStateRef = st;
    public FSharpRef<FSharpOption<int>> fixedSince = fixedSince;
    public FSharpRef<int> Counter = s;

    /// <summary>
    /// Item1 is a scan number compared with Counter, Item4 is a flag that must be true, and the
    /// round's command work must be Finish; otherwise the result is false.
    /// </summary>
    public override bool Invoke(Tuple<int, IrApiRound, string, bool> tupledArg)
    {
      int i = tupledArg.Item1;
      IrApiRound irApi = tupledArg.Item2;
      bool f = tupledArg.Item4;
      if (f)
      {
        Phase phase = this.ScanStateRef.contents.works[irApi.CommandWorkId].phaseValue;
        if (phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
        {
          bool inv;
          // Counter minus 1 is taken as the last finished scan: with Counter 10 and fixedSince 7
          // the gap is 2, which already settles the round.
          if (this.fixedSince.contents != null && this.Counter.contents - 1 - this.fixedSince.contents.Value >= 2)
          {
            inv = true;
          }
          else
          {
            // Without that gap, elapsed time decides: Counter 10, i 4 and a 20 ms period give 5 *
            // 20 = 100 ms, which must exceed the watchdog budget.
            int scanSpan = this.Counter.contents - 1 - i;
            inv = scanSpan * this.ir.ScanPeriodMs > RuntimeEngine.ComputeWatchdogBudgetMs(this.ir, this.worksByIdForWatch, irApi);
          }

          if (inv)
          {
            return true;
          }
          else if (RuntimeEngine.HasEdgeGroupForWork(this.ir, irApi.CommandWorkId))
          {
            return false;
          }
          else
          {
            return this.fixedSince.contents != null;
          }
        }
      }

      return false;
    }
  }

  [Serializable]
  internal sealed class RoundKeyProjection : FSharpFunc<Tuple<int, IrApiRound, string, bool>, Tuple<int, string, string>>
  {
    [DebuggerNonUserCode]
    public override Tuple<int, string, string> Invoke(Tuple<int, IrApiRound, string, bool> tupledArg)
    {
      // Keeps the scan number and the round's system and API names and drops the string and bool
      // items.
      int n = tupledArg.Item1;
      IrApiRound r = tupledArg.Item2;
      return new Tuple<int, string, string>(n, r.SystemName, r.ApiName);
    }

    internal static readonly RuntimeEngine.RoundKeyProjection Instance = new RuntimeEngine.RoundKeyProjection();
  }

  [Serializable]
  internal sealed class StalledRoundPredicate(ControlProjectIr ir, FSharpMap<Tuple<string, string>, IrApiRound> roundByKey, FSharpMap<string, IrWork> worksByIdForWatch, List<ApiRoundRecord> roundLog, FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight, FSharpRef<ScanState> st, FSharpRef<FSharpOption<int>> fixedSince, int endScan) : FSharpFunc<Tuple<int, IrApiRound, string, bool>, bool>
  {
    public ControlProjectIr ir = ir;
    public FSharpMap<Tuple<string, string>, IrApiRound> roundByKey = roundByKey;
    public FSharpMap<string, IrWork> worksByIdForWatch = worksByIdForWatch;
    public List<ApiRoundRecord> roundLog = roundLog;
    public FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight = inFlight;
    public FSharpRef<ScanState> ScanStateRef = st;
    public FSharpRef<FSharpOption<int>> fixedSince = fixedSince;
    public int endScan = endScan;

    /// <summary>
    /// Same Item4 flag and Finish checks as RoundSettledPredicate, but measured against the fixed
    /// endScan instead of the live counter.
    /// </summary>
    public override bool Invoke(Tuple<int, IrApiRound, string, bool> tupledArg)
    {
      int i = tupledArg.Item1;
      IrApiRound irApi = tupledArg.Item2;
      bool f = tupledArg.Item4;
      if (f)
      {
        Phase phase = this.ScanStateRef.contents.works[irApi.CommandWorkId].phaseValue;
        if (phase.Equals(Phase.Finish, LanguagePrimitives.GenericEqualityComparer))
        {
          bool inv;
          // A set fixedSince marks the round stalled at once, with no minimum scan gap.
          if (this.fixedSince.contents != null)
          {
            inv = true;
          }
          else
          {
            // Otherwise any round still in flight, or elapsed time over the budget, marks it
            // stalled, e.g. endScan 50, i 45 and a 10 ms period give 50 ms against the budget.
            inv = RuntimeEngine.IsAnyRoundInFlight(this.ir, this.roundByKey, this.worksByIdForWatch, this.roundLog, this.inFlight, this.endScan) || (this.endScan - i) * this.ir.ScanPeriodMs > RuntimeEngine.ComputeWatchdogBudgetMs(this.ir, this.worksByIdForWatch, irApi);
          }

          if (inv)
          {
            return true;
          }
          else
          {
            // If neither holds, the round counts as stalled only when its command work has no edge
            // group.
            return !RuntimeEngine.HasEdgeGroupForWork(this.ir, irApi.CommandWorkId);
          }
        }
      }

      return false;
    }
  }

  [Serializable]
  internal sealed class ApiNameSelector : FSharpFunc<IrApiRound, string>
  {
    [DebuggerNonUserCode]
    public override string Invoke(IrApiRound r)
    {
      // Projects the API name alone, so rounds on different systems with the same API name yield
      // equal values.
      return r.ApiName;
    }

    internal static readonly RuntimeEngine.ApiNameSelector Instance = new RuntimeEngine.ApiNameSelector();
  }

  [Serializable]
  internal sealed class PrimaryRoundsSelector : FSharpFunc<DefaultCmdGroup, FSharpList<IrApiRound>>
  {
    [DebuggerNonUserCode]
    public override FSharpList<IrApiRound> Invoke(DefaultCmdGroup g)
    {
      // Returns the group's tokenlessApis list.
      return g.tokenlessApis;
    }

    internal static readonly RuntimeEngine.PrimaryRoundsSelector Instance = new RuntimeEngine.PrimaryRoundsSelector();
  }

  [Serializable]
  internal sealed class RoundApiNameSelector : FSharpFunc<IrApiRound, string>
  {
    [DebuggerNonUserCode]
    public override string Invoke(IrApiRound r)
    {
      return r.ApiName;
    }

    internal static readonly RuntimeEngine.RoundApiNameSelector Instance = new RuntimeEngine.RoundApiNameSelector();
  }

  [Serializable]
  internal sealed class SecondaryRoundsSelector : FSharpFunc<DefaultCmdGroup, FSharpList<IrApiRound>>
  {
    [DebuggerNonUserCode]
    public override FSharpList<IrApiRound> Invoke(DefaultCmdGroup g)
    {
      // Returns the group's productApis list.
      return g.productApis;
    }

    internal static readonly RuntimeEngine.SecondaryRoundsSelector Instance = new RuntimeEngine.SecondaryRoundsSelector();
  }

  [Serializable]
  internal sealed class IdentityStringFunction : FSharpFunc<string, string>
  {
    [DebuggerNonUserCode]
    public override string Invoke(string x)
    {
      return x;
    }

    internal static readonly RuntimeEngine.IdentityStringFunction Instance = new RuntimeEngine.IdentityStringFunction();
  }

  [Serializable]
  internal sealed class SecondItemSelector3 : FSharpFunc<Tuple<string, string>, string>
  {
    [DebuggerNonUserCode]
    public override string Invoke(Tuple<string, string> tupledArg)
    {
      // Keeps the second string of the pair and drops the first.
      return tupledArg.Item2;
    }

    internal static readonly RuntimeEngine.SecondItemSelector3 Instance = new RuntimeEngine.SecondItemSelector3();
  }

  [Serializable]
  internal sealed partial class PairListProjection : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
  {
    /// <summary>
    /// Takes no arguments and captures no values, so one instance can serve every call.
    /// </summary>
    [DebuggerNonUserCode]
    internal PairListProjection()
    {
    }
  }
}
