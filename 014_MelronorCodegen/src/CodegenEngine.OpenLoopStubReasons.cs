/*
 * Builds warning advisories for stub subordinate systems whose stub paths carry conditions that an
 * open-loop, fixed-time stub at the 1-Hop PLC cut cannot express.
 * findUnsupportedOpenLoopStubAdvisories checks the language version and system roles, then hands
 * off to BuildUnsupportedStubAdvisories. That method indexes works by Id and by system, finds the
 * passive subordinate systems, and walks every stub target of each one the classifier does not
 * mark as a leaf. For each target it gathers reason strings from the entry work's guards, the
 * works inside the range, a shared entry, works reachable inside the subordinate, and downstream
 * guards. Any target with at least one reason yields one advisory, and the final list is
 * deduplicated.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Codegen {
  public static partial class CodegenEngine {
    /// <summary>
    /// Appends without filtering, so reasons keep the order in which the checks ran and may repeat
    /// in the joined message.
    /// </summary>
    internal static void AddReason(List<string> reasons, string reason) {
      reasons.Add(reason);
    }

    internal static FSharpList<CommissioningAdvisory>
      BuildUnsupportedStubAdvisories(ControlProjectIr ir, Unit unitVar) {
      // If two works share an Id, MapModule.OfList keeps the later one.
      FSharpMap<string, IrWork> workById =
        MapModule.OfList(
          ListModule.Map(
            FuncConvert.FromFunc((IrWork w) => Tuple.Create(w.Id, w)),
            ir.Works));
      // Used only as input to the leaf classification below.
      FSharpList<IrWork> activeWorks =
        ListModule.Filter(new IsActiveTargetWork(new SystemRoleInCut(ir)), ir.Works);
      // Distinct system names in first-appearance order across ir.Works, kept only where the
      // passive-subordinate predicate holds; the outer loop follows this order.
      FSharpList<string> declaredStubSystems =
        ListModule.Filter(
          new IsPassiveSubordinateSystem(new SystemRoleInCut(ir)),
          ListModule.Distinct(
            ListModule.Map(FuncConvert.FromFunc((IrWork w) => w.SystemName), ir.Works)));
      // Active systems plus stub systems form the cut boundary used by the interlock lookup and
      // the expression checks.
      FSharpSet<string> leafSystemSet =
        new FSharpSet<string>(
          Operators.op_Append(ir.ActiveSystems, declaredStubSystems));
      FSharpSet<string> sharedInterlockWorkIds =
        collectInterlockReferencedWorkIds(ir, leafSystemSet);
      // Curried check taking a system name, then an optional expression; a false result from
      // InvokeFast is what adds a reason below.
      FSharpFunc<string, FSharpFunc<FSharpOption<string>, bool>> exprAllowedInCut =
        new ExprAllowedInCut(ir, leafSystemSet);
      // System name mapped to the set of its work Ids; a system with no entry falls back to an
      // empty set.
      FSharpMap<string, FSharpSet<string>> worksBySystem =
        MapModule.OfList(
          ListModule.Map(
            GroupSetMapper.Instance,
            ListModule.GroupBy(FuncConvert.FromFunc((IrWork w) => w.SystemName), ir.Works)));
      List<CommissioningAdvisory> acc = new List<CommissioningAdvisory>();
      foreach (string sysName in declaredStubSystems) {
        // sysWorks keeps list order for iteration, while subordinateIds below is only used for
        // membership tests.
        FSharpList<IrWork> sysWorks =
          ListModule.Filter(
            FuncConvert.FromFunc((IrWork w) => string.Equals(w.SystemName, sysName)),
            ir.Works);
        FSharpOption<FSharpSet<string>> foundIds = MapModule.TryFind(sysName, worksBySystem);
        FSharpSet<string> subordinateIds =
          foundIds != null ? foundIds.Value : SetModule.Empty<string>();
        // Item1 holds the call specs found in the system and Item2 the leaf flag; leaf systems
        // produce no advisories at all.
        Tuple<FSharpList<IrCallSpec>, bool> scan =
          classifySubordinateAsLeaf(
            ir,
            leafSystemSet,
            sharedInterlockWorkIds,
            activeWorks,
            sysWorks,
            subordinateIds,
            sysName);
        bool isLeaf = scan.Item2;
        FSharpList<IrCallSpec> callSpecsInSys = scan.Item1;
        if (!isLeaf) {
          // Of each tuple this loop reads Item2 as subsystem, Item3 as call name, Item5 as entry
          // work, Item6 as range end and Item7 as the no-call flag.
          FSharpList<
            Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool>>
            stubTargets =
            stubTargetsForSubordinate(
              workById, sysWorks, callSpecsInSys, sysName);
          // Counts stub targets per grouping key; it is looked up by entry Id later to detect
          // several APIs sharing one entry.
          FSharpMap<string, int> stubCountByEntryId =
            MapModule.OfList(
              ListModule.Map(
                AttemptCountMapper.Instance,
                ListModule.GroupBy(CallTupleWorkIdSelector.Instance, stubTargets)));
          foreach (Tuple<int, string, string, FSharpList<IrCallSpec>, IrWork, IrWork, bool> target in stubTargets) {
            string subSystem = target.Item2;
            IrWork subRange = target.Item6;
            IrWork entryWork = target.Item5;
            bool noCallNeeded = target.Item7;
            string callName = target.Item3;
            // Prefix test is ordinal: subsystem "Cyl" with call "Cyl.Advance" stays as is, call
            // "Advance" becomes "Cyl.Advance", and the stub name then becomes "Proj.Cyl.Advance"
            // for project "Proj".
            string qualifiedCallName =
              callName.StartsWith(subSystem + ".", StringComparison.Ordinal)
                ? callName
                : $"{subSystem}.{callName}";
            string stubName = $"{ir.ProjectName}.{qualifiedCallName}";
            FSharpList<IrWork> coverageWorks =
              rangePathWorks(ir, subordinateIds, entryWork, subRange);
            FSharpSet<string> coverageIds =
              new FSharpSet<string>(
                ListModule.Map(FuncConvert.FromFunc((IrWork w) => w.Id), coverageWorks));
            List<string> reasons = new List<string>();
            // Only range APIs, where the range end differs from the entry, can set this, and only
            // when a coverage work matches the guard predicate built from the entry.
            bool hasInnerConditions =
              !string.Equals(subRange.Id, entryWork.Id)
              && ListModule.Exists(new OtherWorkGuardPredicate(entryWork), coverageWorks);

            // A when guard is rejected only if it leaves the cut, whereas skip when and while
            // below are rejected for any range API even when their symbols stay inside the cut.
            if (entryWork.WhenExpr != null
                && !FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(
                      exprAllowedInCut, entryWork.SystemName, entryWork.WhenExpr))
              AddReason(reasons, $"'{entryWork.SourceName}'의 when 가드가 1-Hop PLC 컷 외부 심볼을 참조합니다");
            if (entryWork.SkipWhenExpr != null) {
              bool skipUnsupported =
                !string.Equals(subRange.Id, entryWork.Id)
                || !FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(
                      exprAllowedInCut, entryWork.SystemName, entryWork.SkipWhenExpr);
              if (skipUnsupported)
                AddReason(reasons, $"'{entryWork.SourceName}'의 skip when 조건을 1-Hop PLC 경계 스텁으로 옮길 수 없습니다");
            }
            if (entryWork.WhileExpr != null) {
              bool whileUnsupported =
                !string.Equals(subRange.Id, entryWork.Id)
                || !FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(
                      exprAllowedInCut, entryWork.SystemName, entryWork.WhileExpr);
              if (whileUnsupported)
                AddReason(reasons, $"'{entryWork.SourceName}'의 while 가드를 1-Hop PLC 경계 스텁으로 옮길 수 없습니다");
            }
            if (hasInnerConditions)
              AddReason(reasons, $"범위형 API '{entryWork.SourceName}..{subRange.SourceName}' 내부 후속 Work에 when/skip when/while 조건이 있습니다");

            // Single-work API: check for a shared entry and for guards on works reachable inside
            // the subordinate.
            if (string.Equals(subRange.Id, entryWork.Id)) {
              FSharpOption<int> foundCount = MapModule.TryFind(entryWork.Id, stubCountByEntryId);
              // A missing count defaults to 1, meaning the entry is treated as not shared.
              int entryStubCount = foundCount != null ? foundCount.Value : 1;
              bool entryShared = entryStubCount > 1;
              FSharpList<IrEdgeGroup> innerEdges =
                ListModule.Filter(new EdgeFromWorkToSet(subordinateIds, entryWork.Id), ir.Edges);
              if (entryShared && !innerEdges.IsEmpty)
                AddReason(reasons, $"복수 API가 entry '{entryWork.SourceName}'를 공유하면서 내부 후속 전이가 있어 1-Hop 스텁으로 분리할 수 없습니다");

              // Breadth-first walk from the entry over edges that are neither explicit resets nor
              // self cycles, following non-exit targets inside the subordinate; Add returning
              // false stops revisits so cycles end, and each dequeued node scans every edge.
              HashSet<string> innerReachable = new HashSet<string>(StringComparer.Ordinal);
              Queue<string> innerFrontier = new Queue<string>();
              if (innerReachable.Add(entryWork.Id))
                innerFrontier.Enqueue(entryWork.Id);
              while (innerFrontier.Count > 0) {
                string current = innerFrontier.Dequeue();
                foreach (IrEdgeGroup edge in ir.Edges) {
                  if (!edge.IsExplicitReset && !edge.IsSelfCycle
                      && ListModule.Exists(new ClientIdEndpointPredicate(current), edge.Sources)) {
                    foreach (EndpointItem endpoint in edge.Targets) {
                      if (!endpoint.Role.Equals(EndpointRole.ExitRole)
                          && SetModule.Contains(endpoint.Ref, subordinateIds)
                          && innerReachable.Add(endpoint.Ref))
                        innerFrontier.Enqueue(endpoint.Ref);
                    }
                  }
                }
              }
              // Iterating sysWorks instead of the set keeps reason order tied to the system's work
              // order; the entry itself is skipped since it was checked above.
              foreach (IrWork innerWork in sysWorks) {
                if (!string.Equals(innerWork.Id, entryWork.Id) && innerReachable.Contains(innerWork.Id)) {
                  if (innerWork.WhenExpr != null
                      && !FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(
                            exprAllowedInCut, innerWork.SystemName, innerWork.WhenExpr))
                    AddReason(reasons, $"내부 후속 Work '{innerWork.SourceName}'의 when 가드가 1-Hop PLC 컷 외부 심볼을 참조합니다");
                  if (innerWork.SkipWhenExpr != null
                      && !FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(
                            exprAllowedInCut, innerWork.SystemName, innerWork.SkipWhenExpr))
                    AddReason(reasons, $"내부 후속 Work '{innerWork.SourceName}'의 skip when 조건을 1-Hop PLC 경계 스텁으로 옮길 수 없습니다");
                  if (innerWork.WhileExpr != null
                      && !FSharpFunc<string, FSharpOption<string>>.InvokeFast<bool>(
                            exprAllowedInCut, innerWork.SystemName, innerWork.WhileExpr))
                    AddReason(reasons, $"내부 후속 Work '{innerWork.SourceName}'의 while 가드를 1-Hop PLC 경계 스텁으로 옮길 수 없습니다");
                }
              }
            }

            // Downstream guard checks run only when the target needs a call.
            if (!noCallNeeded) {
              // One set of string pairs is passed to every AppendDownstreamGuardReasons call for
              // this target, so those calls share what they record.
              HashSet<Tuple<string, string>> edgeGuardWarnings =
                new HashSet<Tuple<string, string>>(new StringPairComparer());
              foreach (IrWork currRangeWork in coverageWorks)
                AppendDownstreamGuardReasons(
                  ir,
                  workById,
                  worksBySystem,
                  reasons,
                  edgeGuardWarnings,
                  false,
                  currRangeWork);
              // Same walk rules as the one above, but sources are matched with a different
              // endpoint predicate.
              if (string.Equals(subRange.Id, entryWork.Id)) {
                HashSet<string> reachable = new HashSet<string>(StringComparer.Ordinal);
                Queue<string> frontier = new Queue<string>();
                if (reachable.Add(entryWork.Id))
                  frontier.Enqueue(entryWork.Id);
                while (frontier.Count > 0) {
                  string current = frontier.Dequeue();
                  foreach (IrEdgeGroup edge in ir.Edges) {
                    if (!edge.IsExplicitReset && !edge.IsSelfCycle
                        && ListModule.Exists(new EndpointRefPredicate(current), edge.Sources)) {
                      foreach (EndpointItem endpoint in edge.Targets) {
                        if (!endpoint.Role.Equals(EndpointRole.ExitRole)
                            && SetModule.Contains(endpoint.Ref, subordinateIds)
                            && reachable.Add(endpoint.Ref))
                          frontier.Enqueue(endpoint.Ref);
                      }
                    }
                  }
                }
                // Works already in coverageIds were checked in the loop above and are excluded
                // here so they are not checked twice.
                foreach (IrWork leafWork in sysWorks) {
                  if (!string.Equals(leafWork.Id, entryWork.Id)
                      && reachable.Contains(leafWork.Id)
                      && !SetModule.Contains(leafWork.Id, coverageIds))
                    AppendDownstreamGuardReasons(
                      ir,
                      workById,
                      worksBySystem,
                      reasons,
                      edgeGuardWarnings,
                      false,
                      leafWork);
                }
              }
            }

            if (reasons.Count > 0) {
              // Range APIs report the range end as exit Id; single-work APIs report none.
              FSharpOption<string> exitId =
                !string.Equals(subRange.Id, entryWork.Id)
                  ? FSharpOption<string>.Some(subRange.Id)
                  : null;
              string message =
                $"CAPABILITY_UNSUPPORTED (STUB_CONDITIONAL_PATH_UNSUPPORTED): 1-Hop PLC 경계 스텁 '{stubName}' 내부에 개루프 고정 시간으로 표현할 수 없는 조건부/재사용 경로({string.Join("; ", reasons)})가 있습니다. 해당 조건을 호출자 active Work 또는 1-Hop leaf 경로로 옮기거나 물리 센서 피드백(input)을 선언하십시오.";
              // Severity "warning" and category "stub-cut"; the four null arguments are empty F#
              // options.
              acc.Add(
                new CommissioningAdvisory(
                  "PREFLIGHT-W005_STUB_CONDITIONAL_PATH_UNSUPPORTED",
                  "warning",
                  "stub-cut",
                  stubName,
                  entryWork.SystemName,
                  FSharpOption<string>.Some(entryWork.Id),
                  exitId,
                  null,
                  null,
                  null,
                  null,
                  message));
            }
          }
        }
      }
      // Keeps the first advisory for each dedup key, in accumulation order.
      return
        ListModule.DistinctBy(
          AdvisoryDedupKeySelector.Instance,
          SeqModule.ToList(acc));
    }

    public static FSharpList<CommissioningAdvisory>
      findUnsupportedOpenLoopStubAdvisories(ControlProjectIr ir) {
      // Exact match on "ds2/v2" and at least one system role are required; otherwise no advisories
      // are produced.
      if (!string.Equals(ir.LanguageVersion, "ds2/v2")
          || ir.SystemRoles.IsEmpty)
        return FSharpList<CommissioningAdvisory>.Empty;
      else { return BuildUnsupportedStubAdvisories(ir, null); }
    }
  }
}
