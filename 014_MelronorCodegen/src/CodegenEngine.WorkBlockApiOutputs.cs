/*
 * Writes Structured Text assignments into a shared StringBuilder, in the order they are appended.
 * For one work, EmitWorkBlock emits a conjunction of its call-done terms, then an interlock guard
 * when a token plan exists, then an instant-completion IF block, and finally the work's token
 * declarations. EmitApiOutputs maps actuator-bearing calls to output variables and derives each
 * API round's busy and done flags. resolvedCallsByWork is looked up by work id, and a call's
 * position in that list becomes its index suffix.
 */
using System;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {

    internal static void EmitWorkBlock(ControlProjectIr ir, FSharpFunc<IrWork, FSharpFunc<bool, FSharpFunc<FSharpOption<string>, string>>> compileGuard, FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpMap<string, FSharpList<string>> forkPeersBySink, bool needTokenSpecs, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, FSharpSet<string> canTailSet, IrWork w)
    {
      string sid = safeStId(w.Id);
      FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> xs = resolvedCallsByWork[w.Id];
      // Each resolved call becomes one term that carries its zero-based position, and the terms
      // are ANDed below.
      FSharpList<string> callTerms = ListModule.MapIndexed<Tuple<IrCallSpec, string, FSharpList<int>>, string>((FSharpFunc<int, FSharpFunc<Tuple<IrCallSpec, string, FSharpList<int>>, string>>)new CallDoneJoiner(sid), xs);
      string callsExpr = string.Join(" AND ", callTerms);
      sb.AppendLine($"W_{sid}_CALLS_DONE := {callsExpr};");
      // A null option is F#'s None, so the guard line is emitted only when a token plan exists and
      // the work has an interlock.
      if (tokenPlan != null && WorkHasInterlock(ir, w))
      {
        sb.AppendLine($"W_{sid}_WHILE_OK := {BuildInterlockGuard(ir, compileGuard, w)};");
      }
      // Each extra assignment starts with a newline and indentation so it lands inside the IF
      // block built below.
      string doneGuard = ShouldEmitWork(tokenPlan, productSinkWorks, productScrapWorks, w.Id) ? $"\n    W_{sid}_DONE_NOW := TRUE;" : "";
      string tailExtra = SetModule.Contains<string>(w.Id, canTailSet) ? $"\n    W_{sid}_NORM_DONE_NOW := TRUE;" : "";
      string extraAssigns = doneGuard + tailExtra;
      // The instant-completion block is skipped for works with their own sensor input and for
      // works where zero-scan completion is forbidden.
      if (!ClosedInitialGuard.workHasOwnSensorInput(w) && !ClosedInitialGuard.workForbidsZeroScanInstantCompleteWithIr(ir, w))
      {
        // For sid A, once A is started, A_PHASE_NEXT is 1, its duration is 0 or less and
        // A_CALLS_DONE holds, phase 2 is reached in the same scan and elapsed is reset.
        string assignsText = $"IF W_{sid}_STARTED_ACCEPTED AND (W_{sid}_PHASE_NEXT = 1) AND (W_{sid}_DURATION_MS <= 0) AND W_{sid}_CALLS_DONE THEN\n    W_{sid}_PHASE_NEXT := 2;\n    W_{sid}_ELAPSED_NEXT := 0;{extraAssigns}\nEND_IF;";
        sb.AppendLine(assignsText);
      }
      EmitWorkTokenDeclarations(ir, tokenPlan, sb, productSinkWorks, productScrapWorks, forkPeersBySink, needTokenSpecs, "", w, false, null);
    }


    internal static string BuildCallActiveCondition(string sid, IrWork cw, int idxC, IrCallSpec _cb)
    {
      string csid = safeStId(cw.Id);
      // The call counts as active in phase 1, or in phase 2 while the work is started, moving to
      // phase 2 or tail-snapped. Its command execution id must also be positive and equal to the
      // work's.
      return $"(((C_{csid}_{idxC}_PHASE = 1) OR ((W_{sid}_STARTED_ACCEPTED OR (W_{sid}_PHASE_NEXT = 2) OR W_{sid}_TAIL_SNAP) AND (C_{csid}_{idxC}_PHASE = 2))) AND (C_{csid}_{idxC}_CMD_EXEC > 0) AND (C_{csid}_{idxC}_CMD_EXEC = W_{sid}_EXEC_ID))";
    }


    internal static void EmitApiOutputs(ControlProjectIr ir, StringBuilder sb, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, Unit unitVar)
    {
      foreach (IrWork w in ir.Works)
      {
        string sid = safeStId(w.Id);
        FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>> calls = resolvedCallsByWork[w.Id];
        // The index advances for every call, including calls without an actuator address, so
        // output names keep the call's list position.
        int idxC = 0;
        foreach (Tuple<IrCallSpec, string, FSharpList<int>> item in calls)
        {
          int idx = idxC;
          IrCallSpec ca = item.Item1;
          string csid = item.Item2;
          if (ca.ActuatorOutputAddressOpt != null)
          {
            string actName = safeStId(csid);
            sb.AppendLine($"IO_CALL_OUT_{sid}_{idx} := W_{actName}_OUTPUT_INTENT;");
          }
          idxC = idxC + 1;
        }
      }
      foreach (IrApiRound ar in ir.ApiRounds)
      {
        string sid = safeStId($"{ar.SystemName}_{ar.ApiName}");
        FSharpList<IrWork> inScope = ListModule.Filter<IrWork>(new ApiRoundWorkFilter(ar), ir.Works);
        FSharpList<string> busyTerms = ListModule.Map<IrWork, string>(WorkNameSelector.Instance, inScope);
        // An empty scope yields FALSE, so the emitted assignment still has a right-hand side.
        string busyExpr = busyTerms.TailOrNull == null ? "FALSE" : string.Join(" OR ", busyTerms);
        string obsSid = safeStId(ar.ObserveWorkId);
        sb.AppendLine($"API_{sid}_BUSY_OUT := {busyExpr};");
        // The API counts as done when its observed work sits in phase 2.
        sb.AppendLine($"API_{sid}_DONE_OUT := (W_{obsSid}_PHASE = 2);");
      }
    }

  }
}
