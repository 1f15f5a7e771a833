/*
 * Builds System.Text.Json objects that report a runtime zero-allocation gate, its measurement
 * status, shadow diagnostics and stall findings, and maps probe evidence strings to a lifecycle
 * verdict. serializeRtGate flattens the gate report and adds a status and reason from
 * classifyRtMeasurement. serializeRuntimeMeasurement calls the same classifier, so both outputs
 * agree for one report. serializeRtGateWithShadow starts from the gate object and adds rtShadow
 * keys. AppendStallSection changes a caller-owned object by setting its "stall" key.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Melronor.Rt;
using Melronor.Runtime;

namespace Melronor.Host
{
    public static partial class HostSerializers
    {
        /// <summary>
        /// matchValue must hold a value, because .Value is read without a check and becomes the
        /// stall reason. Any existing "stall" entry in o is overwritten.
        /// </summary>
        internal static void AppendStallSection(ApiAdmissionReport a, JsonObject o, FSharpOption<string> matchValue, Unit unitVar)
        {
            // ── StallReport block ────────────────────────────
            var stallNode = new JsonObject();
            stallNode["reason"] = JsonValue.Create(matchValue.Value);
            // A missing option writes an explicit JSON null, so the key is always present.
            stallNode["api"] = a.StallApi != null ? JsonValue.Create(a.StallApi.Value) : null;
            stallNode["scan"] = a.StallScan != null ? JsonValue.Create(a.StallScan.Value) : null;
            var arr = new JsonArray();
            // Findings keep the enumeration order of a.Stall. An empty collection gives an empty
            // array, not null.
            foreach (StallFinding f in a.Stall)
            {
                var fn = new JsonObject();
                fn["workId"] = JsonValue.Create(f.WorkId);
                fn["code"] = JsonValue.Create(f.Code);
                fn["detail"] = JsonValue.Create(f.Detail);
                arr.Add((JsonNode)fn);
            }
            stallNode["findings"] = arr;
            // append stall block to the already-written report object
            o["stall"] = stallNode;
        }

        /// Serialize RT measurement report as JSON fragment.
        public static JsonObject serializeRuntimeMeasurement(string ctVerdict, ZeroAllocGateReport g)
        {
            // Status and reason come from the same classifier that serializeRtGate uses, so this
            // fragment and the gate object report the same verdict.
            var (status, reason) = classifyRtMeasurement(g);
            var n = new JsonObject();
            n["schema"] = JsonValue.Create("melronor-runtime-measurement/1");
            n["status"] = JsonValue.Create(status);
            n["reason"] = JsonValue.Create(reason);
            n["cycleTimeVerdict"] = JsonValue.Create(ctVerdict);
            n["cycleTimeScope"] = JsonValue.Create("DECLARED_MODEL_CYCLE_TIME_NOT_MEASURED_PLC_LATENCY");
            n["allocationCounterScope"] = JsonValue.Create("CURRENT_THREAD");
            n["gcCounterScope"] = JsonValue.Create("PROCESS_GLOBAL");
            n["latencyAcceptance"] = JsonValue.Create("NOT_RUN_NO_QUIESCENT_PROFILE");
            n["rawMetricsField"] = JsonValue.Create("rtZeroAllocGate");
            n["controlsLegacyAggregateGate"] = JsonValue.Create(true);
            return n;
        }

        /// <summary>
        /// This variant leaves out the cycle-time and counter scope keys, so readers must not
        /// expect them when status is NOT_RUN.
        /// </summary>
        public static JsonObject serializeRuntimeMeasurementNotRun(string reason)
        {
            var n = new JsonObject();
            n["schema"] = JsonValue.Create("melronor-runtime-measurement/1");
            n["status"] = JsonValue.Create("NOT_RUN");
            n["reason"] = JsonValue.Create(reason);
            n["cycleTimeVerdict"] = JsonValue.Create("NOT_RUN");
            n["latencyAcceptance"] = JsonValue.Create("NOT_RUN");
            n["controlsLegacyAggregateGate"] = JsonValue.Create(true);
            return n;
        }

        /// Classify AI-claimed probe capability into a controlled lifecycle.
        public static string classifyAiProbeEvidence(bool proofValidated, string evidenceStatus)
        {
            // A null status becomes empty so the StartsWith calls below cannot throw. An empty
            // status falls through to COMPILED_UNVERIFIED.
            evidenceStatus = evidenceStatus == null ? "" : evidenceStatus;
            // Both conditions are needed. For example, proofValidated false with "VERIFIED_PASS"
            // matches no prefix below and yields COMPILED_UNVERIFIED.
            if (proofValidated && string.Equals(evidenceStatus, "VERIFIED_PASS"))
            {
                return "VERIFIED_PASS";
            }
            // This check must come before the general VERIFIED_FAIL test. "VERIFIED_FAIL_RT_X"
            // also starts with "VERIFIED_FAIL" and would otherwise become VERIFIED_FAIL.
            if (evidenceStatus.StartsWith("VERIFIED_FAIL_RT_", StringComparison.Ordinal)
                || evidenceStatus.StartsWith("VERIFIED_INCONCLUSIVE_RT_", StringComparison.Ordinal))
            {
                // RT proof failures are already their own verdict and must never
                // be rewritten as functional probe failures.
                return "COMPILED_UNVERIFIED";
            }
            // The comparison is ordinal and case-sensitive. "VERIFIED_FAIL_TIMEOUT" gives
            // VERIFIED_FAIL, while "verified_fail" gives COMPILED_UNVERIFIED.
            if (evidenceStatus.StartsWith("VERIFIED_FAIL", StringComparison.Ordinal))
            {
                return "VERIFIED_FAIL";
            }
            return "COMPILED_UNVERIFIED";
        }

        /// Flatten the gate into C-friendly scalars.
        public static JsonObject serializeRtGate(ZeroAllocGateReport g)
        {
            var n = new JsonObject();
            n["specId"] = JsonValue.Create("MELRONOR-RT-ZEROALLOC-1");
            n["projectName"] = JsonValue.Create(g.ProjectName);
            n["totalScans"] = JsonValue.Create(g.TotalScans);
            n["allocatedBytesDelta"] = JsonValue.Create(g.AllocatedBytesDelta);
            n["gcGen0Delta"] = JsonValue.Create(g.GcGen0Delta);
            n["gcGen1Delta"] = JsonValue.Create(g.GcGen1Delta);
            n["gcGen2Delta"] = JsonValue.Create(g.GcGen2Delta);
            n["zeroAllocPass"] = JsonValue.Create(g.ZeroAllocPass);
            n["shadowEquivalencePass"] = JsonValue.Create(g.ShadowEquivalencePass);
            // Explicit measurement-status gate
            var (status, reason) = classifyRtMeasurement(g);
            n["measurementStatus"] = JsonValue.Create(status);
            n["measurementReason"] = JsonValue.Create(reason);
            n["allocationCounterScope"] = JsonValue.Create("CURRENT_THREAD");
            n["gcCounterScope"] = JsonValue.Create("PROCESS_GLOBAL");
            n["latencyAcceptance"] = JsonValue.Create("NOT_RUN_NO_QUIESCENT_PROFILE");
            n["execPlanInstrCount"] = JsonValue.Create(g.ExecPlanInstrCount);
            n["p50LatencyNs"] = JsonValue.Create(g.P50LatencyNs);
            n["p99LatencyNs"] = JsonValue.Create(g.P99LatencyNs);
            n["p9999LatencyNs"] = JsonValue.Create(g.P9999LatencyNs);
            n["maxLatencyNs"] = JsonValue.Create(g.MaxLatencyNs);
            n["meanLatencyNs"] = JsonValue.Create(g.MeanLatencyNs);
            return n;
        }

        /// Partner-facing compile response: RT gate plus optional diagnostic shadow
        /// observation. The diagnostic fields are deliberately named rtShadow* to
        /// avoid claiming that this is a released-PLC wire-I/O mismatch test.
        public static JsonObject serializeRtGateWithShadow(ZeroAllocGateReport g, RtShadowDiagnosticReport diag)
        {
            // Every gate key is present first, then the shadow keys are added to the same object.
            var n = serializeRtGate(g);
            n["rtShadowStatus"] = JsonValue.Create(diag.Status);
            n["rtShadowReason"] = JsonValue.Create(diag.Reason);
            n["rtShadowScansChecked"] = JsonValue.Create(diag.ScansChecked);
            var arr = new JsonArray();
            // Signals keep the order of diag.ComparedSignals.
            foreach (string s in diag.ComparedSignals) arr.Add((JsonNode)JsonValue.Create(s));
            n["rtShadowComparedSignals"] = arr;
            // When there is no mismatch the key is written as JSON null rather than omitted.
            n["rtShadowFirstMismatch"] =
                diag.FirstMismatch != null
                    ? serializeRtShadowMismatch(diag.FirstMismatch.Value)
                    : null;
            return n;
        }
    }
}
