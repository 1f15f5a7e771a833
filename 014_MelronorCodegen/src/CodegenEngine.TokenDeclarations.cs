/*
 * Generates Structured Text for product tokens carried by works. EmitTokenRegisterDeclarations
 * writes the variable declarations: one set of token registers per work and token field, plus edge
 * registers for feedback edges. EmitWorkTokenDeclarations writes the per-scan statements for a
 * single work: field updates, then either a sink exit block or scrap clearing, then the done-pulse
 * reset. Both methods append lines to a caller-supplied StringBuilder in call order, so the caller
 * decides where each block lands in the program.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Text.Json;
using Melronor.Ir;

namespace Melronor.Codegen {
public static partial class CodegenEngine
{
  /// <summary>
  /// Emits the per-scan statements for one work. When a work is in both sets, the sink branch wins
  /// because the scrap branch is an else. The trailing DONE_NOW reset is emitted for every work.
  /// </summary>
  internal static void EmitWorkTokenDeclarations(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, System.Text.StringBuilder sb, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpMap<string, FSharpList<string>> forkPeersBySink, bool needTokenSpecs, string indent, IrWork w, bool clearTokenRootSnap, Unit unitVar)
  {
    string wId = safeStId(w.Id);
    // An absent F# option is null in C#, so field updates are skipped when there is no token plan.
    // The sink and scrap branches below still run.
    if (tokenPlan != null)
      EmitTokenFieldUpdates(ir, tokenPlan, sb, indent, w, wId, null);
    if (productSinkWorks.Contains(w.Id))
      EmitTokenExitBlock(sb, forkPeersBySink, needTokenSpecs, indent, w, clearTokenRootSnap, wId, null);
    else if (productScrapWorks.Contains(w.Id)) {
      // A scrap work drops its token instead of passing it on. For example, with indent "  " and
      // wId "W1" this line is "  IF W_W1_DONE_NOW AND (W_W1_TOKEN_NEXT > 0) THEN", and the lines
      // below zero the token inside that block.
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, System.Tuple<string, string, string>>("%sIF W_%s_DONE_NOW AND (W_%s_TOKEN_NEXT > 0) THEN")).Invoke(indent).Invoke(wId).Invoke(wId));
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, System.Tuple<string, string>>("%s    W_%s_TOKEN_NEXT := 0;")).Invoke(indent).Invoke(wId));
      if (needTokenSpecs)
        sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, System.Tuple<string, string>>("%s    W_%s_TOKEN_SPEC_NEXT := 0;")).Invoke(indent).Invoke(wId));
      // Clearing the root snapshot is optional. The spec counterpart is written only when token
      // specs are in use.
      if (clearTokenRootSnap) {
        sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, System.Tuple<string, string>>("%s    W_%s_TOKEN_ROOT := 0;")).Invoke(indent).Invoke(wId));
        if (needTokenSpecs)
          sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, System.Tuple<string, string>>("%s    W_%s_TOKEN_SPEC := 0;")).Invoke(indent).Invoke(wId));
      }
      sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%sEND_IF;")).Invoke(indent));
    }
    // This reset is emitted after the sink or scrap code, so any test of DONE_NOW above still sees
    // this scan's value before it is cleared.
    sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, System.Tuple<string, string>>("%sW_%s_DONE_NOW := FALSE;")).Invoke(indent).Invoke(wId));
  }

  /// <summary>
  /// Declares per-work token registers and feedback-edge registers. The plan is read through
  /// .Value, so the caller must pass Some; None would throw here.
  /// </summary>
  internal static void EmitTokenRegisterDeclarations(ControlProjectIr ir, FSharpOption<StTokenPlan> tokenPlan, System.Text.StringBuilder sb, FSharpMap<string, IrWork> worksById, FSharpMap<string, string> productCommandWorks, Unit unitVar)
  {
    StTokenPlan plan = tokenPlan.Value;
    // An empty F# list has a null TailOrNull, so the loop stops there and visits each element
    // exactly once.
    for (FSharpList<IrWork> works = ir.Works; works.TailOrNull != null; works = works.TailOrNull) {
      IrWork work = works.HeadOrDefault;
      string wId = safeStId(work.Id);
      for (FSharpList<Tuple<string, ScalarKind, ScalarValue>> fields = plan.FieldEntries; fields.TailOrNull != null; fields = fields.TailOrNull) {
        Tuple<string, ScalarKind, ScalarValue> field = fields.HeadOrDefault;
        ScalarKind scalarKind = field.Item2;
        string name = field.Item1;
        ScalarValue defaultValue = field.Item3;
        // Only the boolean kind maps to BOOL. Every other scalar kind is declared as DINT.
        string typeName = scalarKind.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer) ?
          "BOOL" : "DINT";
        // A work found in productCommandWorks takes its initial value, own flag and meas flag from
        // ResolveFieldInitial, resolved against its command source.
        FSharpOption<string> commandSource = MapModule.TryFind<string, string>(work.Id, productCommandWorks);
        Tuple<ScalarValue, bool, bool> tuple;
        if (commandSource != null) {
          tuple = ResolveFieldInitial(ir, plan, commandSource.Value, name, scalarKind, defaultValue);
        } else {
          string key = "token." + name;
          // flag and guardInitial use the same "token."+name key, so the meas flag is TRUE exactly
          // when a guard initial exists. The own flag is always FALSE on this path.
          bool flag = plan.GuardEnvironmentStore.GuardTokenInitial.ContainsKey(key);
          FSharpOption<ScalarValue> guardInitial = MapModule.TryFind<string, ScalarValue>(key, plan.GuardEnvironmentStore.GuardTokenInitial);
          ScalarValue initialValue;
          if (guardInitial != null)
            initialValue = ClosedInitialGuard.encodeJoinFieldValue(ir, scalarKind, guardInitial.Value);
          else
            initialValue = defaultValue;
          tuple = new Tuple<ScalarValue, bool, bool>(initialValue, false, flag);
        }
        Tuple<ScalarValue, bool, bool> resolved = tuple;
        bool ownInitial = resolved.Item2;
        bool measInitial = resolved.Item3;
        ScalarValue initValue = resolved.Item1;
        // For a work "A" with DINT field "count", default 0 and no guard entry, this writes the
        // register as DINT := 0 with a trailing comment "A token.count". The write mask is
        // declared FALSE.
        sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>, Unit, string, string, System.Tuple<string, string, string, string, string>>("    %s : %s := %s; (* %s token.%s *)")).Invoke(stWorkTokenRegister(wId, name)).Invoke(typeName).Invoke(stScalarLiteral(initValue)).Invoke(work.Id).Invoke(name));
        sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    %s : BOOL := FALSE;")).Invoke(stWorkWriteMaskRegister(wId, name)));
        // Own and meas registers exist only when the plan asks for them, so code that reads them
        // has to honour the same flag.
        if (plan.OwnMeasFlag) {
          sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, System.Tuple<string, string>>("    %s : BOOL := %s;")).Invoke(stWorkOwnRegister(wId, name)).Invoke(ownInitial ? "TRUE" : "FALSE"));
          sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, System.Tuple<string, string>>("    %s : BOOL := %s;")).Invoke(stWorkMeasRegister(wId, name)).Invoke(measInitial ? "TRUE" : "FALSE"));
        }
      }
    }
    // Edge registers are declared only for edges that HasCyclicFeedback accepts. Each one starts
    // at the field default with no guard lookup, and its own and meas flags start at FALSE.
    for (FSharpList<IrEdgeGroup> edges = ir.Edges; edges.TailOrNull != null; edges = edges.TailOrNull) {
      IrEdgeGroup edge = edges.HeadOrDefault;
      if (HasCyclicFeedback(tokenPlan, worksById, edge))
        for (FSharpList<Tuple<string, ScalarKind, ScalarValue>> edgeFields = plan.FieldEntries; edgeFields.TailOrNull != null; edgeFields = edgeFields.TailOrNull) {
          Tuple<string, ScalarKind, ScalarValue> edgeField = edgeFields.HeadOrDefault;
          ScalarKind edgeKind = edgeField.Item2;
          string fieldName = edgeField.Item1;
          ScalarValue fieldDefault = edgeField.Item3;
          string edgeTypeName = edgeKind.Equals(ScalarKind.BooleanKind, LanguagePrimitives.GenericEqualityComparer) ?
            "BOOL" : "DINT";
          sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, System.Tuple<string, string, string>>("    %s : %s := %s;")).Invoke(stEdgeTokenRegister(edge.EdgeIndex, fieldName)).Invoke(edgeTypeName).Invoke(stScalarLiteral(fieldDefault)));
          if (plan.OwnMeasFlag) {
            sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    %s : BOOL := FALSE;")).Invoke(stEdgeOwnRegister(edge.EdgeIndex, fieldName)));
            sb.AppendLine(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("    %s : BOOL := FALSE;")).Invoke(stEdgeMeasRegister(edge.EdgeIndex, fieldName)));
          }
        }
    }
  }
}
}
