/*
 * Runs one closed-loop SILS pass over a source program and its plant programs, then packs the run
 * summary, together with caller-supplied hash, run and equivalence data, into a single JSON report
 * node. The report mixes fields copied from the runtime summary with fixed fields that record
 * which execution tier and configuration produced it and which external checks were not run.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Runtime;
namespace Melronor.Host;

public static partial class HostWorkbench
{
    /// <summary>
    /// The caller supplies sourceSha256 and equivalenceNode, which pass into the report unchanged.
    /// The runId field, however, is read back from the summary rather than taken from the argument.
    /// </summary>
    internal static JsonNode BuildSilsReportJson(string source, FSharpOption<string> sampleNameOpt, FSharpList<PlantProgram> plants, string entryRef, string termRef, int scanPeriodMs, int maxScans, int maxSampledFrames, string sourceSha256, string runId, JsonNode equivalenceNode, Unit unitVar)
    {
        // The run gets a fixed label and the runtime's empty injection set. The scan limits are
        // passed through as given, so the report reflects exactly the caller's scanPeriodMs,
        // maxScans and maxSampledFrames.
        var summary = DsRtSilsRuntime.runClosedLoopCustom(
            runId, "studio-target-sils", source, plants, entryRef, termRef,
            scanPeriodMs, maxScans, DsRtSilsRuntime.emptyInjection, maxSampledFrames);
        // The log lines are copied from the F# list into a JSON array in their original order, so
        // ["a";"b"] becomes ["a","b"].
        var logs = new JsonArray();
        var tail = summary.LogLines;
        // An empty F# list node has a null TailOrNull, so the loop stops at the terminating empty
        // node and adds HeadOrDefault only from non-empty nodes; an empty log list gives an empty
        // array.
        while (tail.TailOrNull != null) { logs.Add((JsonNode?)JsonValue.Create(tail.HeadOrDefault)); tail = tail.TailOrNull; }
        // An F# None option is represented as null at runtime, so each `is null` test turns a
        // missing optional value into JSON null. The three SHA-256 fields also become null when
        // they are empty strings. Flags and statuses for vendor, fallback and physical acceptance
        // are set to constants here and are not read from the summary.
        return BuildJsonObject(ListModule.OfArray(new[] {
            Tuple.Create<string, JsonNode?>("schema", JsonValue.Create("melronor-studio-target-sils/1")),
            Tuple.Create<string, JsonNode?>("status", JsonValue.Create("OK")),
            Tuple.Create<string, JsonNode?>("deploymentTarget", JsonValue.Create("DS_PC_CONTROL")),
            Tuple.Create<string, JsonNode?>("vendorTarget", (JsonNode?)null),
            Tuple.Create<string, JsonNode?>("sampleName", sampleNameOpt is null ? null : JsonValue.Create(sampleNameOpt.Value)),
            Tuple.Create<string, JsonNode?>("evidenceTier", JsonValue.Create("DS_ENGINE_SILS")),
            Tuple.Create<string, JsonNode?>("displayLabel", JsonValue.Create("DS 배포 실행 엔진 SILS")),
            Tuple.Create<string, JsonNode?>("executionConfig", JsonValue.Create("PLC_SILS")),
            Tuple.Create<string, JsonNode?>("controllerKind", JsonValue.Create("DS_RT_PC")),
            Tuple.Create<string, JsonNode?>("targetLayer", JsonValue.Create("IR")),
            Tuple.Create<string, JsonNode?>("runId", JsonValue.Create(summary.RunId)),
            Tuple.Create<string, JsonNode?>("sourceSha256", JsonValue.Create(sourceSha256)),
            Tuple.Create<string, JsonNode?>("scanPeriodMs", JsonValue.Create(scanPeriodMs)),
            Tuple.Create<string, JsonNode?>("verdict", JsonValue.Create(summary.Verdict)),
            Tuple.Create<string, JsonNode?>("reasonCode", summary.ReasonCodeOpt is null ? null : JsonValue.Create(summary.ReasonCodeOpt.Value)),
            Tuple.Create<string, JsonNode?>("programName", JsonValue.Create(summary.ProgramName)),
            Tuple.Create<string, JsonNode?>("corePlanSha256",
                string.IsNullOrEmpty(summary.CorePlanSha256) ? null : JsonValue.Create(summary.CorePlanSha256)),
            Tuple.Create<string, JsonNode?>("loadedArtifactSha256",
                string.IsNullOrEmpty(summary.LoadedArtifactSha256) ? null : JsonValue.Create(summary.LoadedArtifactSha256)),
            Tuple.Create<string, JsonNode?>("ioBindingSha256",
                string.IsNullOrEmpty(summary.IoBindingSha256) ? null : JsonValue.Create(summary.IoBindingSha256)),
            Tuple.Create<string, JsonNode?>("usesModelStep", JsonValue.Create(summary.UsesModelStep)),
            Tuple.Create<string, JsonNode?>("silentMilsFallback", JsonValue.Create(false)),
            Tuple.Create<string, JsonNode?>("vendorCertificationClaimed", JsonValue.Create(false)),
            Tuple.Create<string, JsonNode?>("vendorIdeImport", JsonValue.Create("NOT_RUN")),
            Tuple.Create<string, JsonNode?>("physicalAcceptance", JsonValue.Create("NOT_RUN")),
            Tuple.Create<string, JsonNode?>("stLdEquivalent", null),
            Tuple.Create<string, JsonNode?>("safeCutoffVerified", JsonValue.Create(summary.SafeCutoffVerified)),
            Tuple.Create<string, JsonNode?>("virtualSafeOutputObserved", JsonValue.Create(summary.VirtualSafeOutputObserved)),
            Tuple.Create<string, JsonNode?>("totalScans", JsonValue.Create(summary.TotalScans)),
            Tuple.Create<string, JsonNode?>("completed", JsonValue.Create(summary.Completed)),
            Tuple.Create<string, JsonNode?>("terminalWorkId", JsonValue.Create(summary.TerminalWorkId)),
            Tuple.Create<string, JsonNode?>("fault", summary.FaultOpt is null ? null : JsonValue.Create(summary.FaultOpt.Value)),
            Tuple.Create<string, JsonNode?>("receipt", summary.ReceiptJson),
            Tuple.Create<string, JsonNode?>("finalSilsFrame", summary.FinalSilsFrameJson is null ? null : summary.FinalSilsFrameJson.Value),
            Tuple.Create<string, JsonNode?>("finalMonitorFrame", summary.FinalMonitorFrameJson is null ? null : summary.FinalMonitorFrameJson.Value),
            Tuple.Create<string, JsonNode?>("sampledFrames", summary.SampledFramesJson),
            Tuple.Create<string, JsonNode?>("logs", logs),
            Tuple.Create<string, JsonNode?>("equivalence", equivalenceNode),
            Tuple.Create<string, JsonNode?>("externalCrossCheck", null) }));
    }
}
