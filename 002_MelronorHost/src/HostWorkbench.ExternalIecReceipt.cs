/*
 * Runs an external IEC runtime closed-loop simulation for one program source against the given
 * plant models, then reshapes the returned summary into a flat JSON object. The summary's optional
 * or possibly empty values become JSON nulls instead of being left out, and its log lines become a
 * JSON array of strings. Fixed tier, label, configuration and controller fields are added next to
 * the run's own results.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostWorkbench
{
  /// <summary>
  /// Builds one receipt node per call; scanPeriodMs and maxScans pass straight through to the
  /// runner, which decides how they bound the loop.
  /// </summary>
  internal static global::System.Text.Json.Nodes.JsonNode RunExternalIecReceipt(
    string source,
    FSharpList<global::Melronor.Ir.PlantProgram> plants,
    string entryRef,
    string termRef,
    int scanPeriodMs,
    int maxScans,
    string runId,
    Unit unitVar)
  {
      // The runner gets runId with "-ext" appended, so "r1" runs as "r1-ext"; the final F# option
      // argument is null, which F# reads as None.
      global::Melronor.Runtime.SilsArtifactExternalIec.StudioArtifactSilsSummary summary = global::Melronor.Runtime.SilsArtifactExternalIec.runExternalIecClosedLoop(string.Concat(runId, "-ext"), source, plants, entryRef, termRef, scanPeriodMs, maxScans, (FSharpOption<string>)null);
      // Log lines are copied one by one into a fresh array in the order the summary yields them;
      // an empty log gives an empty array rather than null.
      global::System.Text.Json.Nodes.JsonArray jsonArray = new global::System.Text.Json.Nodes.JsonArray();
      foreach (string line in summary.LogLines)
        jsonArray.Add((global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(line));
      // A None option arrives as null, which fails the type pattern, so the reason code becomes a
      // null node; Some("X") becomes the string "X".
      global::System.Text.Json.Nodes.JsonNode reasonCodeNode = summary.ReasonCodeOpt is FSharpOption<string> reasonCode ? (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(reasonCode.Value) : (global::System.Text.Json.Nodes.JsonNode) null;
      // Both null and "" for the hash map to a null node, so consumers never see an empty-string
      // hash.
      global::System.Text.Json.Nodes.JsonNode sha256Node = string.IsNullOrEmpty(summary.LoadedArtifactSha256) ? (global::System.Text.Json.Nodes.JsonNode) null : (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(summary.LoadedArtifactSha256);
      // Same option handling as the reason code: no fault gives a null node, otherwise the fault
      // text.
      global::System.Text.Json.Nodes.JsonNode faultNode = summary.FaultOpt is FSharpOption<string> fault ? (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(fault.Value) : (global::System.Text.Json.Nodes.JsonNode) null;
      // The output runId comes from summary.RunId, not the runId argument, so it reflects whatever
      // id the runner reports. vendorCertificationClaimed is always false, and the array holds
      // exactly 16 key/value pairs.
      return BuildJsonObject(ListModule.OfArray<Tuple<string, global::System.Text.Json.Nodes.JsonNode>>(new Tuple<string, global::System.Text.Json.Nodes.JsonNode>[16]
      {
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("evidenceTier", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create("EXTERNAL_IEC_SILS")),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("displayLabel", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create("외부 표준 IEC 런타임 교차검증")),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("executionConfig", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create("PLC_SILS")),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("controllerKind", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create("EXTERNAL_IEC_RT")),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("targetLayer", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create("ST")),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("runId", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(summary.RunId)),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("verdict", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(summary.Verdict)),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("reasonCode", reasonCodeNode),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("loadedArtifactSha256", sha256Node),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("usesModelStep", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(summary.UsesModelStep)),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("vendorCertificationClaimed", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(false)),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("totalScans", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(summary.TotalScans)),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("completed", (global::System.Text.Json.Nodes.JsonNode)global::System.Text.Json.Nodes.JsonValue.Create(summary.Completed)),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("fault", faultNode),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("receipt", (global::System.Text.Json.Nodes.JsonNode)summary.ReceiptJson),
        Tuple.Create<string, global::System.Text.Json.Nodes.JsonNode>("logs", (global::System.Text.Json.Nodes.JsonNode)jsonArray)
      }));
    }
}
