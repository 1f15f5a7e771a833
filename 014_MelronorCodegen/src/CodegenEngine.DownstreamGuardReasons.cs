/*
 * Collects human-readable reasons why downstream guard conditions apply to a work, appending them
 * to a shared list. For each call the work resolves, the call's own when, while and
 * reuse-completed flags add reasons. The method then walks the works on the range path between the
 * call's target work and its observed work, and recurses into each as a deeper hop. A shared
 * visited set of (target, observed) id pairs stops repeated or cyclic walks.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen {
  public static partial class CodegenEngine
  {
    internal static void AppendDownstreamGuardReasons(global::Melronor.Ir.ControlProjectIr ir, FSharpMap<string, global::Melronor.Ir.IrWork> origWorksById, FSharpMap<string, FSharpSet<string>> sysWorkIdSets, List<string> reasons, HashSet<global::System.Tuple<string, string>> visitedDownstream, bool isTwoHopOrDeeper, global::Melronor.Ir.IrWork pw)
    {
      // Work-level when/skip when/while guards count only on recursive hops; the top-level work
      // passes false, so its own guards are not reported here.
      if (isTwoHopOrDeeper ? pw.WhenExpr != null || pw.SkipWhenExpr != null || pw.WhileExpr != null : false)
      {
        AddReason(reasons, $"2-Hop 하위 장치 Work '{pw.QualifiedId}'의 when/skip when/while 조건 가드");
      }
      // The list is walked with TailOrNull, which is null only on the empty list, so the loop body
      // runs once per element.
      FSharpList<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, FSharpList<int>>> callList = resolveCallSpecs(ir, pw);
      FSharpList<global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, FSharpList<int>>> rest = callList.TailOrNull;
      while (rest != null)
      {
        global::System.Tuple<global::Melronor.Ir.IrCallSpec, string, FSharpList<int>> entry = callList.HeadOrDefault;
        string targetWorkId = entry.Item2;
        global::Melronor.Ir.IrCallSpec call = entry.Item1;
        if (call.WhenExpr != null)
        {
          AddReason(reasons, $"하위 Call '{call.CallId}'의 when 가드");
        }
        if (call.WhileExpr != null)
        {
          AddReason(reasons, $"하위 Call '{call.CallId}'의 while 가드");
        }
        if (call.ReuseCompleted)
        {
          AddReason(reasons, $"하위 Call '{call.CallId}'의 reuse completed");
        }
        // A call whose target id is missing from origWorksById adds only its call-level reasons
        // and is not followed further.
        FSharpOption<global::Melronor.Ir.IrWork> targetOpt = MapModule.TryFind<string, global::Melronor.Ir.IrWork>(targetWorkId, origWorksById);
        if (targetOpt != null)
        {
          global::Melronor.Ir.IrWork targetWork = targetOpt.Value;

          FSharpOption<global::Melronor.Ir.IrWork> observedOpt;
          if (call.ObserveWorkIdOpt != null)
          {
            string observeId = call.ObserveWorkIdOpt.Value;
            // An observe id absent from the map falls back to a scan of ir.Works with the
            // IrWorkIdFilter predicate.
            observedOpt = MapModule.TryFind<string, global::Melronor.Ir.IrWork>(observeId, origWorksById)
              ?? ListModule.TryFind<global::Melronor.Ir.IrWork>((FSharpFunc<global::Melronor.Ir.IrWork, bool>)new CodegenEngine.IrWorkIdFilter(observeId), ir.Works);
          }
          else
          {
            observedOpt = null;
          }
          // With no observe id, or no match, the target observes itself, e.g. the pair becomes (T,
          // T).
          global::Melronor.Ir.IrWork observedWork = observedOpt != null ? observedOpt.Value : targetWork;

          // Add returns false for a pair already seen, which stops the recursion from looping.
          if (visitedDownstream.Add(Tuple.Create(targetWork.Id, observedWork.Id)))
          {
            FSharpOption<FSharpSet<string>> sysSetOpt = MapModule.TryFind<string, FSharpSet<string>>(targetWork.SystemName, sysWorkIdSets);
            // A target whose system has no entry passes an empty id set to rangePathWorks.
            FSharpSet<string> sysWorkIds = sysSetOpt != null ? sysSetOpt.Value : SetModule.Empty<string>();
            FSharpList<global::Melronor.Ir.IrWork> pathWorks = rangePathWorks(ir, sysWorkIds, targetWork, observedWork);
            FSharpList<global::Melronor.Ir.IrWork> pathRest = pathWorks.TailOrNull;
            while (pathRest != null)
            {
              global::Melronor.Ir.IrWork pathWork = pathWorks.HeadOrDefault;
              AppendDownstreamGuardReasons(ir, origWorksById, sysWorkIdSets, reasons, visitedDownstream, true, pathWork);
              pathWorks = pathRest;
              pathRest = pathWorks.TailOrNull;
            }
          }
        }
        callList = rest;
        rest = callList.TailOrNull;
      }
    }
  }
}
