/*
 * Supplies query helpers for the runtime's command handling: kind and API lookup for a work,
 * checks for pending requests and in-flight rounds, and graph searches over the project's works.
 * Several methods run a breadth-first search over the forward adjacency map plus each work's call
 * bindings (target and observed works) and stop at the first match. ProbeRewindConeForCommand
 * sizes a scan budget from the durations of the cone's works, then ProbeCommandChanges replays
 * scans through stepScan1 until the command's exec id changes or the cone settles.
 * AdvanceDefaultStep works only through the FSharpRef cells it is given, so callers see the chosen
 * step through those cells. ResolveApiForCommand falls back through direct, token-root and
 * inferred API lookups.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using MelronorIr = Melronor.Ir;

namespace Melronor.Runtime {
  public static partial class RuntimeEngine {
    /// <summary>
    /// An explicit entry in kindOfCommand always wins. Otherwise a kind is inferred only when
    /// exactly one kind is bound and wid is not itself a command id. For example, boundKinds ["X"]
    /// with an unmapped, non-command wid gives "X". An empty list, two or more bound kinds, or a
    /// command id yields "".
    /// </summary>
    internal static string ResolveCommandKind(
      FSharpSet<string> commandIds,
      FSharpMap<string, string> kindOfCommand,
      FSharpList<string> boundKinds,
      string wid
    ) =>
      MapModule.TryFind(wid, kindOfCommand) switch {
        { } hit => hit.Value,
        _ when boundKinds.IsEmpty || !boundKinds.Tail.IsEmpty || commandIds.Contains(wid) => "",
        _ => boundKinds.Head
      };

    /// <summary>
    /// Since &amp;&amp; binds tighter than ||, the result is true if any active request passes
    /// ScanMatchFilter for this scan, or if both deferred requests and an origin-done scan are
    /// present (non-null, i.e. Some).
    /// </summary>
    internal static bool HasPendingRequests(
      FSharpRef<FSharpMap<int, FSharpSet<string>>> activeRequests,
      FSharpRef<FSharpOption<FSharpMap<int, FSharpSet<string>>>> deferredRequestsOpt,
      FSharpRef<FSharpOption<int>> originDoneScanOpt,
      int scan
    ) =>
      MapModule.Exists<int, FSharpSet<string>>(new ScanMatchFilter(scan), activeRequests.contents)
      || deferredRequestsOpt.contents != null
      && originDoneScanOpt.contents != null;

    /// <summary>
    /// Reads the in-flight map from the ref at call time and is true as soon as InFlightRoundFilter
    /// accepts one of its entries.
    /// </summary>
    internal static bool IsAnyRoundInFlight(
      MelronorIr.ControlProjectIr ir,
      FSharpMap<Tuple<string, string>, MelronorIr.IrApiRound> roundByKey,
      FSharpMap<string, MelronorIr.IrWork> worksByIdForWatch,
      List<ApiRoundRecord> roundLog,
      FSharpRef<FSharpMap<Tuple<string, string>, int>> inFlight,
      int scan
    ) =>
      MapModule.Exists<Tuple<string, string>, int>(
        new InFlightRoundFilter(ir, roundByKey, worksByIdForWatch, roundLog, scan),
        inFlight.contents);

    /// <summary>
    /// True when EdgeGroupWorkFilter for wid accepts at least one edge group in ir.Edges.
    /// </summary>
    internal static bool HasEdgeGroupForWork(MelronorIr.ControlProjectIr ir, string wid) =>
      ListModule.Exists<MelronorIr.IrEdgeGroup>(new EdgeGroupWorkFilter(wid), ir.Edges);

    /// <summary>
    /// Both checks must hold. An empty cone and an empty edge list count as unchanged, because
    /// ForAll on an empty collection is true.
    /// </summary>
    internal static bool IsConeStateUnchanged(
      FSharpSet<string> coneWorks,
      FSharpList<int> coneEdgeIds,
      ScanState before,
      ScanState after
    ) =>
      SetModule.ForAll<string>(new ConeWorkStableCheck(before, after), coneWorks)
      && ListModule.ForAll<int>(new ConeEdgeStableCheck(before, after), coneEdgeIds);

    /// <summary>
    /// Simulates one scan per call and recurses with the new state. The recursion depth is bounded
    /// by maxProbeScans, which is at most 1024 when the caller is ProbeRewindConeForCommand. A
    /// change of the command's exec id returns true, and a settled cone returns false.
    /// </summary>
    internal static bool ProbeCommandChanges(
      MelronorIr.ControlProjectIr ir,
      string cmdId,
      FSharpSet<string> externalStartsWithoutCmd,
      FSharpSet<string> coneWorks,
      FSharpList<int> coneEdgeIds,
      int maxProbeScans,
      int step,
      ScanState curProbe
    ) {
      // Running out of budget counts as "no change".
      if (step >= maxProbeScans) {
        return false;
      }
      // Any exception counts as "no change". This includes a KeyNotFoundException from the map
      // indexer when cmdId has no entry in the scan state.
      try {
        // External starts are injected only on the first probe scan. Later scans just let the
        // earlier injection propagate.
        var starts = step == 0 ? externalStartsWithoutCmd : SetModule.Empty<string>();
        var (s1, _snap) = stepScan1(ir, curProbe, starts, true);
        if (s1.works[cmdId].execIdValue != curProbe.works[cmdId].execIdValue) {
          return true;
        }
        // A fixed point means further scans cannot change the cone any more, so probing stops
        // early without using the full budget.
        if (IsConeStateUnchanged(coneWorks, coneEdgeIds, curProbe, s1)) {
          return false;
        }
        return ProbeCommandChanges(ir, cmdId, externalStartsWithoutCmd, coneWorks, coneEdgeIds, maxProbeScans, step + 1, s1);
      } catch (Exception) {
        return false;
      }
    }

    internal static bool ProbeRewindConeForCommand(
      MelronorIr.ControlProjectIr ir,
      FSharpMap<Tuple<string, string>, FSharpSet<string>> rewindConeByKey,
      ScanState curState,
      Tuple<string, string> key,
      string cmdId,
      FSharpSet<string> externalStartsWithoutCmd
    ) {
      // A key with no rewind cone gives an empty base. The command itself is always added, so the
      // cone is never empty.
      var coneBase = MapModule.TryFind(key, rewindConeByKey) switch { { } s => s.Value, _ => SetModule.Empty<string>() };
      var cone = SetModule.Add(cmdId, coneBase);
      var coneEdgeIds = ListModule.Choose<MelronorIr.IrEdgeGroup, int>(new ConeEdgeIdSelector(cone), ir.Edges);
      var probeHorizonScans = 0;
      foreach (var w in ir.Works) {
        if (cone.Contains(w.Id)) {
          // Each cone work adds its duration in scans plus 2, with at least 2. For example,
          // DurationMs 500 with ScanPeriodMs 10 adds 52. Math.Max(1, …) guards a zero or negative
          // period against division, and checked throws OverflowException on a huge sum.
          probeHorizonScans = checked(probeHorizonScans + Math.Max(2, w.DurationMs / Math.Max(1, ir.ScanPeriodMs) + 2));
        }
      }
      // Clamps the horizon plus 4 into 16..1024. A single 52-scan work gives 56, and a cone of
      // zero-duration works gives 2+4 → 16.
      var maxProbeScans = Math.Max(16, Math.Min(1024, probeHorizonScans + 4));
      return ProbeCommandChanges(ir, cmdId, externalStartsWithoutCmd, cone, coneEdgeIds, maxProbeScans, 0, curState);
    }

    /// <summary>
    /// Returns false at once when no command kinds exist, without running WatchedWorkFilter over
    /// the works.
    /// </summary>
    internal static bool HasWatchedWorkPending(
      MelronorIr.ControlProjectIr ir,
      FSharpMap<string, MelronorIr.IrWork> worksByIdForWatch,
      FSharpSet<string> selfCycleTargets,
      FSharpMap<string, string> kindOfCommand,
      ScanState state
    ) =>
      !kindOfCommand.IsEmpty
      && ListModule.Exists<MelronorIr.IrWork>(
        new WatchedWorkFilter(ir, worksByIdForWatch, selfCycleTargets, state),
        ir.Works);

    internal static void AdvanceDefaultStep(
      List<DefaultCmdGroup> defaultSteps,
      List<bool> attemptedSteps,
      FSharpRef<int> defaultStepIdx,
      FSharpRef<string> defaultStepState,
      FSharpRef<int> waitEnteredScan,
      FSharpRef<FSharpSet<string>> stepObsRemaining,
      FSharpRef<FSharpSet<string>> incompleteCmds,
      int nextScan,
      FSharpOption<string> skipCmdOpt
    ) {
      // Picks the first step, in list order, that has not been attempted, is not the skipped
      // command (ordinal compare) and is not listed as incomplete. attemptedSteps must be at least
      // as long as defaultSteps.
      var pick = -1;
      for (var i = 0; i < defaultSteps.Count && pick < 0; ++i) {
        var cmd = defaultSteps[i].commandWorkId;
        var skip = skipCmdOpt is { } s && string.Equals(cmd, s.Value, StringComparison.Ordinal);
        if (!attemptedSteps[i] && !skip && !incompleteCmds.contents.Contains(cmd)) {
          pick = i;
        }
      }
      if (pick >= 0) {
        defaultStepIdx.contents = pick;
        defaultStepState.contents = "WAITING_CMD_READY";
        waitEnteredScan.contents = nextScan;
        stepObsRemaining.contents = SetModule.Empty<string>();
      } else {
        // When nothing is left, defaultStepIdx and waitEnteredScan keep their old values and only
        // the state and the observation set change.
        defaultStepState.contents = "DONE";
        stepObsRemaining.contents = SetModule.Empty<string>();
      }
    }

    /// <summary>
    /// Linear scan of the F# list using ordinal string ==. It returns true on the first equal
    /// element and false for an empty list. The argument e is not consulted.
    /// </summary>
    internal static bool ContainsWorkIdGeneric<T>(string wid, T e, FSharpList<string> xs1) {
      while (true) {
        if (!xs1.IsEmpty) {
          var tl = xs1.TailOrNull;
          var wd = xs1.HeadOrDefault;
          if (wid == wd) {
            return true;
          }
          xs1 = tl;
          continue;
        }
        return false;
      }
    }

    /// <summary>
    /// Same walk as ContainsWorkIdGeneric: ordinal match on the first equal id, false on an empty
    /// list, and e is not read.
    /// </summary>
    internal static bool ContainsWorkIdTagged<T>(string wid, T e, FSharpList<string> xs1) {
      while (true) {
        if (!xs1.IsEmpty) {
          var tl = xs1.TailOrNull;
          var wd = xs1.HeadOrDefault;
          if (wid == wd) {
            return true;
          }
          xs1 = tl;
          continue;
        }
        return false;
      }
    }

    /// <summary>
    /// Groups items by the key from IdentityStringFunction and turns the counts into a map. For
    /// example, ["a","b","a"] gives a→2, b→1.
    /// </summary>
    internal static FSharpMap<string, int> CountItemsByKey(System.Collections.Generic.IEnumerable<string> items) =>
      MapModule.OfSeq(SeqModule.CountBy<string, string>(IdentityStringFunction.Instance, items));

    /// <summary>
    /// True when a guard text is present and refers to token (product field) syntax.
    /// </summary>
    internal static bool ReferencesTokenSyntax(bool isV1, FSharpOption<string> expr) =>
      expr != null && MelronorIr.ClosedInitialGuard.exprReferencesAnyTokenSyntax(isV1, expr.Value);

    /// <summary>
    /// The "ds2/v1" flag is passed down so that token syntax is recognised per language version. A
    /// work counts as dynamic if it has any token op (a non-empty F# list has a non-null
    /// TailOrNull), a guard that mentions token syntax, or a matching interlock or call binding.
    /// </summary>
    internal static bool HasDynamicBehavior(MelronorIr.ControlProjectIr ir, MelronorIr.IrWork w) {
      var v1Lv = string.Equals(ir.LanguageVersion, "ds2/v1");
      return w.TokenOps.TailOrNull != null
        || ReferencesTokenSyntax(v1Lv, w.WhenExpr)
        || ReferencesTokenSyntax(v1Lv, w.SkipWhenExpr)
        || ReferencesTokenSyntax(v1Lv, w.WhileExpr)
        || ListModule.Exists<MelronorIr.IrInterlockSpec>(new InterlockSpecFilter(v1Lv), w.Interlocks)
        || ListModule.Exists<MelronorIr.IrCallSpec>(new CallSpecFilter(v1Lv), w.CallBindings);
    }

    internal static bool ReachesDynamicWork(
      MelronorIr.ControlProjectIr ir,
      FSharpMap<string, MelronorIr.IrWork> worksByIdForWatch,
      FSharpMap<string, string> kindOfCommand,
      FSharpMap<string, FSharpList<string>> forwardAdj,
      string startWid,
      Unit unitVar
    ) {
      // Breadth-first search from startWid that ends at the first work with dynamic behaviour. Ids
      // without an IrWork entry are dequeued but not expanded. Neighbours that are commands are
      // never entered, but the start itself may be a command.
      var seen = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
      var q = new System.Collections.Generic.Queue<string>();
      if (seen.Add(startWid)) {
        q.Enqueue(startWid);
      }
      var depends = false;
      while (q.Count > 0 && !depends) {
        var u = q.Dequeue();
        if (MapModule.TryFind(u, worksByIdForWatch) is not { } wNodeOpt) {
          continue;
        }
        var wNode = wNodeOpt.Value;
        if (HasDynamicBehavior(ir, wNode)) {
          depends = true;
          break;
        }
        foreach (var v in MapModule.TryFind(u, forwardAdj) is { } xs ? xs.Value : FSharpList<string>.Empty) {
          if (MapModule.ContainsKey(v, kindOfCommand) || !seen.Add(v)) {
            continue;
          }
          q.Enqueue(v);
        }
        foreach (var c in wNode.CallBindings) {
          // A command call target makes the loop skip this binding's observed work as well.
          if (MapModule.ContainsKey(c.TargetWorkId, kindOfCommand)) {
            continue;
          }
          if (seen.Add(c.TargetWorkId)) {
            q.Enqueue(c.TargetWorkId);
          }
          if (c.ObserveWorkIdOpt is { } o && !MapModule.ContainsKey(o.Value, kindOfCommand) && seen.Add(o.Value)) {
            q.Enqueue(o.Value);
          }
        }
      }
      return depends;
    }

    internal static int CountTokenTouchingCommands(
      FSharpSet<string> tokenTouchingCommandIds,
      System.Collections.Generic.KeyValuePair<int, FSharpSet<string>> kv
    ) =>
      SetModule.Count(SetModule.Filter<string>(new TokenTouchingFilter(tokenTouchingCommandIds), kv.Value));

    /// <summary>
    /// Breadth-first search over forward edges and call bindings with no command filter. Forward
    /// edges are followed even from ids missing in worksByIdForWatch. The target test runs on
    /// dequeue, so fromId equal to toId gives true.
    /// </summary>
    internal static bool IsReachable(
      FSharpMap<string, MelronorIr.IrWork> worksByIdForWatch,
      FSharpMap<string, FSharpList<string>> forwardAdj,
      string fromId,
      string toId,
      Unit unitVar
    ) {
      var seen = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
      var q = new System.Collections.Generic.Queue<string>();
      if (seen.Add(fromId)) {
        q.Enqueue(fromId);
      }
      var found = false;
      while (q.Count > 0 && !found) {
        var u = q.Dequeue();
        if (u == toId) {
          found = true;
          break;
        }
        foreach (var v in MapModule.TryFind(u, forwardAdj) is { } xs ? xs.Value : FSharpList<string>.Empty) {
          if (seen.Add(v)) {
            q.Enqueue(v);
          }
        }
        if (MapModule.TryFind(u, worksByIdForWatch) is { } node) {
          foreach (var c in node.Value.CallBindings) {
            if (seen.Add(c.TargetWorkId)) {
              q.Enqueue(c.TargetWorkId);
            }
            if (c.ObserveWorkIdOpt is { } o && seen.Add(o.Value)) {
              q.Enqueue(o.Value);
            }
          }
        }
      }
      return found;
    }

    internal static bool IsReachableOrSame(
      FSharpMap<string, MelronorIr.IrWork> worksByIdForWatch,
      FSharpMap<string, FSharpList<string>> forwardAdj,
      string fromId,
      string toId
    ) =>
      string.Equals(fromId, toId) || IsReachable(worksByIdForWatch, forwardAdj, fromId, toId, null);

    internal static FSharpOption<string> FindApiForWork(
      FSharpMap<string, MelronorIr.IrWork> worksByIdForWatch,
      System.Collections.Generic.List<string> acceptedStarts,
      FSharpMap<string, string> apiOfCommand,
      FSharpMap<string, FSharpList<string>> forwardAdj,
      string wid,
      Unit unitVar
    ) {
      // Copies and reverses acceptedStarts so that AcceptedStartPicker tries the last accepted
      // start first.
      var order = acceptedStarts.GetRange(0, acceptedStarts.Count);
      order.Reverse();
      var prefer = ListModule.Filter<Tuple<string, string>>(
        new ApiStartFilter(worksByIdForWatch, forwardAdj, wid),
        MapModule.ToList(apiOfCommand));
      // If any command/API pair passes ApiStartFilter, the answer is the picker's choice, or
      // otherwise the API of the first such pair in key order of apiOfCommand.
      if (prefer.TailOrNull != null) {
        return SeqModule.TryPick<string, string>(new AcceptedStartPicker(prefer), order) switch {
          { } chosen => chosen,
          _ => FSharpOption<string>.Some(prefer.Head.Item2)
        };
      }
      // The ancestor fallback applies only when ApiWorkPicker yields exactly one distinct API. A
      // non-null tail whose own tail is null means a one-element list.
      var anc = MapModule.TryFind(wid, worksByIdForWatch) switch {
        { } wNode => ListModule.Distinct(
          ListModule.Choose<Tuple<string, string>, string>(
            new ApiWorkPicker(worksByIdForWatch, wNode.Value),
            MapModule.ToList(apiOfCommand))),
        _ => FSharpList<string>.Empty
      };
      if (anc.TailOrNull != null
          && anc.TailOrNull.TailOrNull == null) {
        return FSharpOption<string>.Some(anc.HeadOrDefault);
      }
      // The last fallback applies only when the whole command map yields a single distinct name.
      // Otherwise the result is None (null).
      var distinctApis = ListModule.Distinct(
        ListModule.Map<Tuple<string, string>, string>(ApiNameSelector3.Instance, MapModule.ToList(apiOfCommand)));
      if (distinctApis.TailOrNull != null
          && distinctApis.TailOrNull.TailOrNull == null) {
        return FSharpOption<string>.Some(distinctApis.HeadOrDefault);
      }
      return null;
    }

    /// <summary>
    /// Tries three lookups in order: a direct command-to-API entry, then an API keyed by the work's
    /// token root id (only ids above 0 that rootApiMap contains), then inference by FindApiForWork.
    /// The scan state is read from the ref at call time.
    /// </summary>
    internal static FSharpOption<string> ResolveApiForCommand(
      FSharpMap<string, MelronorIr.IrWork> worksByIdForWatch,
      System.Collections.Generic.List<string> acceptedStarts,
      FSharpMap<string, string> apiOfCommand,
      System.Collections.Generic.Dictionary<int, string> rootApiMap,
      FSharpMap<string, FSharpList<string>> forwardAdj,
      FSharpRef<ScanState> st,
      string wid
    ) =>
      MapModule.TryFind(wid, apiOfCommand) switch {
        { } s => FSharpOption<string>.Some(s.Value),
        _ => MapModule.TryFind(wid, st.contents.works) switch {
          { } s when s.Value.tokenRootIdValue > 0 && rootApiMap.ContainsKey(s.Value.tokenRootIdValue) =>
            FSharpOption<string>.Some(rootApiMap[s.Value.tokenRootIdValue]),
          _ => null
        }
      } switch {
        { } s => s,
        _ => FindApiForWork(worksByIdForWatch, acceptedStarts, apiOfCommand, forwardAdj, wid, null)
      };

    internal static bool ReachesUnmeasuredSensorInput(
      MelronorIr.ControlProjectIr ir,
      FSharpMap<string, MelronorIr.IrWork> worksByIdForWatch,
      MelronorIr.IrWork startWork
    ) {
      // Breadth-first search over call targets and observed works. A sensor address on a binding
      // sets found but lets the current work's other bindings finish. The while condition then
      // ends the search. A binding with a sensor address does not queue its target, though its
      // observed work may still be queued.
      var seen = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
      var q = new System.Collections.Generic.Queue<MelronorIr.IrWork>();
      if (seen.Add(startWork.Id)) {
        q.Enqueue(startWork);
      }
      var found = false;
      while (q.Count > 0 && !found) {
        var w = q.Dequeue();
        if (workHasUnmeasuredOwnSensorInput(ir, w)) {
          found = true;
          break;
        }
        foreach (var cb in w.CallBindings) {
          if (cb.SensorInputAddressOpt != null) {
            found = true;
          } else if (seen.Add(cb.TargetWorkId)
              && MapModule.TryFind(cb.TargetWorkId, worksByIdForWatch) is { } tgt) {
            q.Enqueue(tgt.Value);
          }
          if (cb.ObserveWorkIdOpt is { } o && seen.Add(o.Value)
              && MapModule.TryFind(o.Value, worksByIdForWatch) is { } o2) {
            q.Enqueue(o2.Value);
          }
        }
      }
      return found;
    }

    /// <summary>
    /// Parses the normalised text as an invariant-culture integer, where NumberStyles.Integer
    /// allows surrounding whitespace and a leading sign. Text that does not parse, or that
    /// overflows int, gives None (null).
    /// </summary>
    internal static FSharpOption<int> TryParseInt(string txt) =>
      int.TryParse(NormalizeNumericText(txt), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var si)
        ? FSharpOption<int>.Some(si)
        : null;
  }
}
