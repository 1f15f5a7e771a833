/*
 * Estimates, in scan ticks of dt milliseconds, how long a work takes to finish, counting its own
 * timers, the calls it issues and the works those calls observe. It also finds the largest
 * watchdog time reachable from a work and straight chains of works. CalcCriticalPathTicks and
 * CalcObservedPathTicks call each other and pass an immutable seen set that grows with each work
 * entered. A work already in that set adds no ticks, which stops the mutual recursion on cycles.
 * CollectMaxWatchdogMs instead shares one mutable visited set and one accumulator across its whole
 * traversal.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;


namespace Melronor.Codegen {
  public static partial class CodegenEngine {

    /// <summary>True when the role of the given system blocks progress.</summary>
    internal static bool IsBlockingRole(FSharpFunc<string, RelativeSystemRole> roleOf, string sysName) {
      // Only the union cases with tags 2 and 3 count as blocking; every other role returns false.
      switch (roleOf.Invoke(sysName).Tag) {
        case 2:
        case 3:
          return true;
        default:
          return false;
      }
    }

    /// <summary>Ticks a work needs on its own and through the calls it makes.</summary>
    internal static int CalcCriticalPathTicks(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, int dt, FSharpSet<string> seen, IrWork pw) {
      int closedMs = ClosedInitialGuard.effectiveClosedDurationMs(pw);
      int closedTicks;
      if (closedMs > 0) {
        // Ceiling division, so a partial tick counts as a whole one: 25 ms at dt 10 gives (25 + 9)
        // / 10 = 3 ticks. A dt of 0 throws here.
        closedTicks = (closedMs + dt - 1) / dt;
      } else if (ClosedInitialGuard.workForbidsZeroScanInstantCompleteWithIr(ir, pw)) {
        closedTicks = 1;
      } else {
        closedTicks = 0;
      }
      int pulseTicks = 0;
      ActionPolicy.ActionPulse pulse = pw.ActionPolicy as ActionPolicy.ActionPulse;
      if (pulse != null && pulse.durationMs > 0) {
        pulseTicks = (pulse.durationMs + dt - 1) / dt;
      }
      // The closed duration and the action pulse overlap, so the work's own time is the longer of
      // the two.
      int ownTicks = Math.Max(closedTicks, pulseTicks);
      FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> resolved = resolveCallSpecs(ir, pw);
      if (resolved.IsEmpty) {
        return ownTicks;
      }
      int[] finish = ArrayModule.ZeroCreate<int>(resolved.Length);
      foreach (Tuple<int, Tuple<IrCallSpec, string, FSharpList<int>>> entry in ListModule.Indexed<Tuple<IrCallSpec, string, FSharpList<int>>>(resolved)) {
        int index = entry.Item1;
        IrCallSpec callSpec = entry.Item2.Item1;
        string targetId = entry.Item2.Item2;
        FSharpList<int> predecessors = entry.Item2.Item3;
        // A call with no predecessors starts at tick 0. Otherwise it starts at the largest value
        // CountMatchingSpecs yields for its predecessor entries, using finish and the call's
        // target id.
        int startTick = predecessors.IsEmpty
          ? 0
          : ListModule.Max<int>(ListModule.Map<int, int>(new CountMatchingSpecs(resolved, finish, targetId), predecessors));
        int callPulseTicks = 0;
        FSharpOption<ActionPolicy> actionOpt = callSpec.ActionOpt;
        if (actionOpt != null) {
          ActionPolicy.ActionPulse callPulse = actionOpt.Value as ActionPolicy.ActionPulse;
          if (callPulse != null && callPulse.durationMs > 0) {
            callPulseTicks = (callPulse.durationMs + dt - 1) / dt;
          }
        }
        int targetTicks = 0;
        // A target already on the current path adds 0 ticks instead of recursing again.
        if (!SetModule.Contains<string>(targetId, seen)) {
          FSharpOption<IrWork> targetOpt = MapModule.TryFind<string, IrWork>(targetId, origWorksById);
          if (targetOpt != null) {
            IrWork target = targetOpt.Value;
            FSharpOption<IrWork> observedOpt = null;
            FSharpOption<string> observeIdOpt = callSpec.ObserveWorkIdOpt;
            // The observed work is looked up by id first, then by qualified id across all works.
            // If there is no observe id or neither lookup finds it, the target itself is timed.
            if (observeIdOpt != null) {
              string observeId = observeIdOpt.Value;
              observedOpt = MapModule.TryFind<string, IrWork>(observeId, origWorksById);
              if (observedOpt == null) {
                observedOpt = ListModule.TryFind<IrWork>(new WorkMatchesQualifiedId(observeId), ir.Works);
              }
            }
            IrWork observed = (observedOpt == null) ? target : observedOpt.Value;
            // pw is added to seen so the target's path cannot re-enter the calling work.
            targetTicks = CalcObservedPathTicks(ir, origWorksById, dt, seen.Add(pw.Id), target, observed);
          }
        }
        // Call pulse and target path run side by side, so only the longer one extends the call's
        // finish; the caller sees its target finished one tick later.
        finish[index] = startTick + Math.Max(callPulseTicks, targetTicks) + 1;
      }
      // Example: own time 3, one call with no predecessors, pulse 2 and target path 4 give finish
      // 0 + 4 + 1 = 5, so the result is max(3, 5) = 5.
      return Math.Max(ownTicks, ArrayModule.Max<int>(finish));
    }

    /// <summary>Ticks from the entry work until the observed work finishes, following edges inside the entry's scope.</summary>
    internal static int CalcObservedPathTicks(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, int dt, FSharpSet<string> seen, IrWork entryW, IrWork obsW) {
      // When the entry is itself the observed work, its critical path is used with the caller's
      // seen set unchanged.
      if (string.Equals(obsW.Id, entryW.Id)) {
        return CalcCriticalPathTicks(ir, origWorksById, dt, seen, entryW);
      }
      // The scope is the works kept by SharesSystemWithEntry. Edges are kept only when they pass
      // the filter against the set of scope ids.
      FSharpList<IrWork> scopeWorks = ListModule.Filter<IrWork>(new SharesSystemWithEntry(entryW), ir.Works);
      FSharpSet<string> scopeIds = new FSharpSet<string>(ListModule.Map<IrWork, string>(WorkIdKeySelector.Instance, scopeWorks));
      FSharpMap<string, IrWork> scopeById = MapModule.OfList<string, IrWork>(ListModule.Map<IrWork, Tuple<string, IrWork>>(WorkByIdPair.Instance, scopeWorks));
      FSharpList<IrEdgeGroup> scopeEdges = ListModule.Filter<IrEdgeGroup>(new AllSourcesInSetFilter(scopeIds), ir.Edges);
      Dictionary<string, int> startTicks = new Dictionary<string, int>(StringComparer.Ordinal);
      Dictionary<string, int> finishTicks = new Dictionary<string, int>(StringComparer.Ordinal);
      FSharpSet<string> seenWithEntry = seen.Add(entryW.Id);
      startTicks[entryW.Id] = 0;
      finishTicks[entryW.Id] = CalcCriticalPathTicks(ir, origWorksById, dt, seenWithEntry, entryW);
      // Longest-path relaxation: rounds repeat until nothing changes, but never more than one per
      // scope work (at least one). This bound ends the loop even when scope edges form a cycle.
      int maxRounds = Math.Max(1, scopeWorks.Length);
      int round = 0;
      bool changed = true;
      while (changed && round < maxRounds) {
        changed = false;
        round = round + 1;
        foreach (IrEdgeGroup edge in scopeEdges) {
          // An edge fires only once every one of its sources has a finish tick. Edges with no
          // sources never fire.
          if (edge.Sources.IsEmpty || !ListModule.ForAll<EndpointItem>(new FinishScanContainsRef(finishTicks), edge.Sources)) {
            continue;
          }
          // Targets start one tick after the latest source finishes; sources finishing at 3 and 5
          // give start 6.
          int start = 1 + ListModule.Max<int>(ListModule.Map<EndpointItem, int>(new FinishScanLookup(finishTicks), edge.Sources));
          foreach (EndpointItem target in edge.Targets) {
            // Exit-role targets and edges leading back to the entry are skipped, so the entry
            // keeps start 0.
            if (target.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer) || string.Equals(target.Ref, entryW.Id)) {
              continue;
            }
            FSharpOption<IrWork> targetOpt = MapModule.TryFind<string, IrWork>(target.Ref, scopeById);
            if (targetOpt == null) {
              continue;
            }
            int known;
            if (!startTicks.TryGetValue(target.Ref, out known)) {
              known = -1;
            }
            // Only a later start replaces a known one, so each work ends with its latest start.
            // Its finish is that start plus its own critical path.
            if (start > known) {
              startTicks[target.Ref] = start;
              finishTicks[target.Ref] = start + CalcCriticalPathTicks(ir, origWorksById, dt, seenWithEntry, targetOpt.Value);
              changed = true;
            }
          }
        }
      }
      int observedTicks;
      if (finishTicks.TryGetValue(obsW.Id, out observedTicks)) {
        return observedTicks;
      }
      // If the observed work is never reached inside the scope, the entry's own path time is
      // returned instead.
      return CalcCriticalPathTicks(ir, origWorksById, dt, seen, entryW);
    }

    /// <summary>Raises maxWd to the largest watchdog time found on the work, its calls and its same-flow successors.</summary>
    internal static void CollectMaxWatchdogMs(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, HashSet<string> visited, FSharpRef<int> maxWd, string wid) {
      // HashSet.Add returns false for an id already visited, so each work is examined once per
      // traversal even across cycles. maxWd is shared by every recursive call.
      if (!visited.Add(wid)) {
        return;
      }
      FSharpOption<IrWork> workOpt = MapModule.TryFind<string, IrWork>(wid, origWorksById);
      if (workOpt == null) {
        return;
      }
      IrWork w = workOpt.Value;
      if (w.ResolvedWatchdogMs > maxWd.contents) {
        maxWd.contents = w.ResolvedWatchdogMs;
      }
      // Every call target is followed, whatever its system or flow.
      foreach (IrCallSpec cs in w.CallBindings) {
        CollectMaxWatchdogMs(ir, origWorksById, visited, maxWd, cs.TargetWorkId);
      }
      foreach (IrEdgeGroup eg in ir.Edges) {
        // Explicit reset edges are ignored, as are edges that do not have this work among their
        // sources.
        if (eg.IsExplicitReset || !ListModule.Exists<EndpointItem>(new RefEqualsWorkId(wid), eg.Sources)) {
          continue;
        }
        foreach (EndpointItem tgt in eg.Targets) {
          if (tgt.Role.Equals(EndpointRole.ExitRole, LanguagePrimitives.GenericEqualityComparer)) {
            continue;
          }
          FSharpOption<IrWork> tgtOpt = MapModule.TryFind<string, IrWork>(tgt.Ref, origWorksById);
          if (tgtOpt == null) {
            continue;
          }
          IrWork wt = tgtOpt.Value;
          // Successors are followed only within the same system instance and flow.
          if (string.Equals(wt.SystemInstanceId, w.SystemInstanceId) && string.Equals(wt.FlowName, w.FlowName)) {
            CollectMaxWatchdogMs(ir, origWorksById, visited, maxWd, wt.Id);
          }
        }
      }
    }

    /// <summary>The chain of works from eW to oW when each step has exactly one edge and one non-exit target in the same flow.</summary>
    internal static FSharpOption<FSharpList<IrWork>> FindWorkChain(ControlProjectIr ir, FSharpMap<string, IrWork> origWorksById, FSharpSet<string> seenW, IrWork eW, IrWork oW) {
      // A work already in the chain, or one with a skip expression, ends the search with no
      // result.
      if (SetModule.Contains<string>(eW.Id, seenW) || eW.SkipWhenExpr != null) {
        return null;
      }
      if (string.Equals(oW.Id, eW.Id)) {
        // Reaching the observed work yields a one-item list; the caller prepends each work as the
        // recursion unwinds. A→B→C with oW = C gives [A; B; C].
        return FSharpOption<FSharpList<IrWork>>.Some(FSharpList<IrWork>.Cons(eW, FSharpList<IrWork>.Empty));
      }
      FSharpList<IrEdgeGroup> outEdges = ListModule.Filter<IrEdgeGroup>(new HasSourceForWork(eW), ir.Edges);
      // There must be exactly one outgoing edge group; zero or several mean no chain.
      if (outEdges.IsEmpty || !outEdges.Tail.IsEmpty) {
        return null;
      }
      FSharpList<EndpointItem> targets = ListModule.Filter<EndpointItem>(IsNotExitRole.Instance, outEdges.Head.Targets);
      // That edge must have exactly one non-exit target.
      if (targets.IsEmpty || !targets.Tail.IsEmpty) {
        return null;
      }
      FSharpOption<IrWork> tgtOpt = MapModule.TryFind<string, IrWork>(targets.Head.Ref, origWorksById);
      if (tgtOpt == null) {
        return null;
      }
      IrWork tgtWork = tgtOpt.Value;
      // The next work must share the system instance and flow, have no when-expression, and not
      // already be in the chain.
      if (!(string.Equals(tgtWork.SystemInstanceId, eW.SystemInstanceId)
            && string.Equals(tgtWork.FlowName, eW.FlowName)
            && tgtWork.WhenExpr == null
            && !SetModule.Contains<string>(tgtWork.Id, seenW))) {
        return null;
      }
      // A failure anywhere further down makes the whole chain null.
      FSharpOption<FSharpList<IrWork>> rest = FindWorkChain(ir, origWorksById, seenW.Add(eW.Id), tgtWork, oW);
      if (rest == null) {
        return null;
      }
      return FSharpOption<FSharpList<IrWork>>.Some(FSharpList<IrWork>.Cons(eW, rest.Value));
    }
  }
}
