/*
 * Generates Structured Text for one work's output state machine, plus helpers that narrow an edge
 * group's endpoints, test it for cyclic feedback and resolve a product field's initial value.
 * AppendWorkLogic appends an IF/ELSIF chain that reads and writes W_<sid>_ variables to keep an
 * output on while phase 1 is next and then for a timed tail. GetSortedSources and GetTargetItems
 * feed HasCyclicFeedback, which applies its tests only when a token plan exists.
 * ResolveFieldInitial prefers declared raw initials and otherwise reads the token plan's guard
 * environment.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// Appends one scan's worth of logic for work sid; t is the tail length in milliseconds,
    /// written as an integer literal, and sid is pasted unescaped into every variable name.
    /// </summary>
    internal static void AppendWorkLogic(StringBuilder sb, string sid, int t)
    {
      // The gate is true only when WHILE_OK and the global snapshot hold and neither any fault
      // flag nor the reject gate is set; it is reused textually in several conditions below.
      string gateExpr = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>,
                Unit, string, string, Tuple<string, string, string, string, string, string>>("W_%s_WHILE_OK AND GLOBAL_GATE_SNAP AND NOT (W_%s_FAULT_HS01 OR W_%s_FAULT_HS02 OR W_%s_FAULT_HS03 OR W_%s_FAULT_HS04 OR W_%s_REJECT_GATE)")).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid);
      // First branch: while phase 1 is next, the tail is held off and its timer cleared, and
      // NORMAL_EVER_DRIVEN records whether the gate was open during this phase.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("IF (W_%s_PHASE_NEXT = 1) THEN")).Invoke(sid));
      // A new execution id restarts the record from the current gate value, while the same id only
      // ever latches it to TRUE, so one open-gate scan is enough.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("    IF (W_%s_EXEC_ID <> W_%s_EXEC_SNAP) THEN")).Invoke(sid).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("        W_%s_NORMAL_EVER_DRIVEN := (%s);")).Invoke(sid).Invoke(gateExpr));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    ELSIF (%s) THEN")).Invoke(gateExpr));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("        W_%s_NORMAL_EVER_DRIVEN := TRUE;")).Invoke(sid));
      sb.AppendLine("    END_IF;");
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    W_%s_TAIL_ACTIVE := FALSE;")).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    W_%s_TAIL_ELAPSED_MS := 0;")).Invoke(sid));
      // On the scan where normal completion is reported, the tail starts only if this run actually
      // drove the output or the execution id changed, and the gate is open now.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("ELSIF W_%s_NORM_DONE_NOW THEN")).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("    IF ((W_%s_EXEC_ID <> W_%s_EXEC_SNAP) OR W_%s_NORMAL_EVER_DRIVEN) AND (%s) THEN")).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(gateExpr));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("        W_%s_TAIL_ACTIVE := TRUE;")).Invoke(sid));
      sb.AppendLine("    ELSE");
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("        W_%s_TAIL_ACTIVE := FALSE;")).Invoke(sid));
      sb.AppendLine("    END_IF;");
      // The record is consumed here so a later completion cannot reuse it.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    W_%s_NORMAL_EVER_DRIVEN := FALSE;")).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    W_%s_TAIL_ELAPSED_MS := 0;")).Invoke(sid));
      // While the tail runs, each scan either cancels it on a closed gate, finishes it, or
      // advances the timer by one scan period.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("ELSIF W_%s_TAIL_ACTIVE THEN")).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    W_%s_NORMAL_EVER_DRIVEN := FALSE;")).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    IF NOT (%s) THEN")).Invoke(gateExpr));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("        W_%s_TAIL_ACTIVE := FALSE;")).Invoke(sid));
      // The check looks one scan ahead, so with t = 500 and SCAN_DT_MS of 100 the timer reads 100,
      // 200, 300, 400 with the tail on, then the next scan clamps it to 500 and turns the tail
      // off.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("    ELSIF (W_%s_TAIL_ELAPSED_MS + SCAN_DT_MS) >= %d THEN")).Invoke(sid).Invoke(t));
      // Clamping to t keeps the stored elapsed time from overshooting the limit.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("        W_%s_TAIL_ELAPSED_MS := %d;")).Invoke(sid).Invoke(t));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("        W_%s_TAIL_ACTIVE := FALSE;")).Invoke(sid));
      sb.AppendLine("    ELSE");
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("        W_%s_TAIL_ELAPSED_MS := W_%s_TAIL_ELAPSED_MS + SCAN_DT_MS;")).Invoke(sid).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("        W_%s_TAIL_ACTIVE := TRUE;")).Invoke(sid));
      sb.AppendLine("    END_IF;");
      // In any other state all three tracking variables are reset so the next phase starts clean.
      sb.AppendLine("ELSE");
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    W_%s_NORMAL_EVER_DRIVEN := FALSE;")).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    W_%s_TAIL_ACTIVE := FALSE;")).Invoke(sid));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    W_%s_TAIL_ELAPSED_MS := 0;")).Invoke(sid));
      sb.AppendLine("END_IF;");
      // Output is requested during phase 1 or the tail, but only WHILE_OK and the global snapshot
      // are required here; the fault and reject terms of the gate act through the tail state
      // instead.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("W_%s_OUTPUT_INTENT := (((W_%s_PHASE_NEXT = 1) OR W_%s_TAIL_ACTIVE) AND W_%s_WHILE_OK AND GLOBAL_GATE_SNAP);")).Invoke(sid).Invoke(sid).Invoke(sid).Invoke(sid));
    }

    /// <summary>
    /// Returns the sources accepted by EndpointSelectors, or every source when none are accepted,
    /// ordered by the key from EndpointRefSelector.
    /// </summary>
    internal static FSharpList<EndpointItem> GetSortedSources(IrEdgeGroup ed)
    {
      FSharpList<EndpointItem> filtered = ListModule.Filter<EndpointItem>(CodegenEngine.EndpointSelectors.Instance, ed.Sources);
      // Falling back to the unfiltered list means an empty result only occurs when the group has
      // no sources at all.
      return ListModule.SortBy<EndpointItem, string>(CodegenEngine.EndpointRefSelector.Instance, filtered.IsEmpty ? ed.Sources : filtered);
    }

    /// <summary>
    /// Keeps only the targets accepted by ExitRoleWorkFilter, which is given the work map for its
    /// lookups.
    /// </summary>
    internal static FSharpList<EndpointItem> GetTargetItems(FSharpMap<string, IrWork> worksById, IrEdgeGroup ed)
    {
      return ListModule.Filter<EndpointItem>(new CodegenEngine.ExitRoleWorkFilter(worksById), ed.Targets);
    }

    /// <summary>
    /// Reports feedback only when a token plan is present and the group is neither an explicit
    /// reset nor a self cycle.
    /// </summary>
    internal static bool HasCyclicFeedback(FSharpOption<CodegenEngine.StTokenPlan> tokenPlan, FSharpMap<string, IrWork> worksById, IrEdgeGroup ed)
    {
      // Beyond those exclusions, some target must match EdgeGroupWorkMatcher, and either two or
      // more sorted sources exist or a target belongs to the chosen sources; short-circuiting
      // skips the later list builds when an earlier test fails.
      return !(tokenPlan == null || ed.IsExplicitReset || ed.IsSelfCycle) && (ListModule.Exists<EndpointItem>(new CodegenEngine.EdgeGroupWorkMatcher(worksById, ed), CodegenEngine.GetTargetItems(worksById, ed)) && (CodegenEngine.GetSortedSources(ed).Length >= 2 || ListModule.Exists<EndpointItem>(new CodegenEngine.ChosenSourceMembership(CodegenEngine.GetSortedSources(ed)), CodegenEngine.GetTargetItems(worksById, ed))));
    }

    /// <summary>
    /// Returns the encoded initial value, whether the field is declared on the product, and whether
    /// that declared field had a raw initial.
    /// </summary>
    internal static Tuple<ScalarValue, bool, bool> ResolveFieldInitial(ControlProjectIr ir, CodegenEngine.StTokenPlan plan, string prodName, string field, ScalarKind kind, ScalarValue fallback)
    {
      // Both lookups are computed up front even though each branch uses only the set or only the
      // map.
      FSharpSet<string> strs = ClosedInitialGuard.productDeclaredFieldSet(ir, prodName);
      FSharpMap<string, ScalarValue> strs1 = ClosedInitialGuard.productRawFieldInitialMap(ir, prodName);
      bool flag = strs.Contains(field);
      ScalarValue scalarValue;
      bool flag1;
      FSharpOption<ScalarValue> scalarValues;
      // Undeclared fields are looked up under a "token." prefix in the plan's guard token
      // initials.
      if (!flag)
      {
        FSharpOption<ScalarValue> scalarValues1 = MapModule.TryFind<string, ScalarValue>(string.Concat("token.", field), plan.GuardEnvironmentStore.GuardTokenInitial);
        scalarValue = (scalarValues1 != null ? ClosedInitialGuard.encodeJoinFieldValue(ir, kind, scalarValues1.Value) : fallback);
        // The third flag stays false on this path even when a token initial was found.
        flag1 = false;
      }
      else
      {
        // Declared fields use the product's raw initial map keyed by the bare field name.
        scalarValues = MapModule.TryFind<string, ScalarValue>(field, strs1);
        scalarValue = (scalarValues != null ? ClosedInitialGuard.encodeJoinFieldValue(ir, kind, scalarValues.Value) : fallback);
        // A declared field with no raw initial still reports declared, yet gets the fallback value
        // and a false third flag.
        flag1 = scalarValues != null;
      }
      return new Tuple<ScalarValue, bool, bool>(scalarValue, flag, flag1);
    }
  }
}
