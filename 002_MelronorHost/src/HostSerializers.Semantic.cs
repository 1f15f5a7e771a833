/*
 * Turns sidecar output and runtime-verification results into JSON status fields and verdict
 * strings. BuildSidecarExecutionJson rewrites a sidecar's JSON, deciding from its input receipt
 * and request fields whether the supplied trace and request inputs were confirmed, and
 * invokePythonEvdazaSidecar reuses completed benchmark output per repository root. The RT runner
 * runs the shadow diagnostic and then the zero-alloc gate, folding the shadow result into the gate
 * report. resolveVerificationEvidenceStatus and ComputeVerificationVerdict combine semantic
 * status, CT verdict and that report into one status string, which serializeSemanticVerification
 * maps to a PASS/FAIL/NOT_RUN/INCONCLUSIVE envelope that the WithShadow variant enriches with
 * diagnostic detail.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

[AutoOpen]
public static partial class HostSerializers
{
    /// <summary>
    /// CRLF is normalised to LF before hashing, so the same text saved with Windows or Unix line
    /// endings yields the same digest; the result is "sha256:" followed by 64 lowercase hex
    /// characters.
    /// </summary>
    public static string computeSha256Hex(string text)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text.Replace("\r\n", "\n"));
        byte[] hash = System.Security.Cryptography.SHA256.HashData(bytes);
        // BitConverter produces dash-separated uppercase pairs such as "AB-0F-…", so dashes are
        // removed and the text lowercased.
        return "sha256:" + System.BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
    }

    /// <summary>
    /// The json argument must parse to a top-level JSON object, since AsObject throws otherwise;
    /// the method returns that object re-serialised with status and scope fields added or
    /// overwritten.
    /// </summary>
    internal static string BuildSidecarExecutionJson(
        FSharpOption<string> traceJsonOpt,
        FSharpOption<string> tagsJsonOpt,
        FSharpOption<string> coilRungsJsonOpt,
        FSharpOption<string> requestedHash,
        string json,
        string status,
        FSharpOption<string> reason,
        string modeStr)
    {
        var node = JsonNode.Parse(json)!.AsObject();
        bool traceApplied = false;
        int validEventCount = 0;
        var receipt = node["inputReceipt"];
        var rh = requestedHash as FSharpOption<string>;
        // The trace is checked only when a hash was requested, the run is not a fallback example,
        // and the output carries an inputReceipt object; otherwise traceApplied stays false.
        if (rh != null && !string.Equals(status, "FALLBACK_EXAMPLE") && receipt is JsonObject ro)
        {
            var expected = rh.Value;
            try
            {
                // A missing field or a value of the wrong JSON type throws here, and the catch
                // treats that as an unconfirmed trace rather than failing the whole serialisation.
                bool traceProvided = ro["traceProvided"]!.GetValue<bool>();
                bool sha256Ok = string.Equals(ro["traceSha256"]!.GetValue<string>(), expected, StringComparison.Ordinal);
                bool valid = string.Equals(ro["decoderInputStatus"]!.GetValue<string>(), "VALID", StringComparison.Ordinal);
                traceApplied = traceProvided && sha256Ok && valid;
                validEventCount = ro["validEventCount"]!.GetValue<int>();
                // A negative event count invalidates a trace that otherwise matched on flag, hash
                // and decoder status.
                if (traceApplied && validEventCount < 0)
                    traceApplied = false;
            }
            catch (Exception ex) { var _ = ex; traceApplied = false; }
        }

        // True when there is at least one per-run request component (tag stream or coil-rung stream).
        bool requestComponentsProvided = tagsJsonOpt is not null || coilRungsJsonOpt is not null;
        var inputErrorsVal = node["inputErrors"];
        // Any non-empty inputErrors array blocks the request preselect from counting as applied,
        // even if a requestPreselect object is present.
        bool hasInputErrors = inputErrorsVal is JsonArray inARr && inARr.Count > 0;
        bool requestPreselectApplied =
            requestComponentsProvided &&
            !string.Equals(status, "FALLBACK_EXAMPLE", StringComparison.Ordinal) &&
            !hasInputErrors &&
            node["requestPreselect"] is JsonObject;

        bool anyRequestApplied = traceJsonOpt is not null || requestComponentsProvided;
        // Each kind of input that was provided must be confirmed; a kind that was not provided
        // does not count against the result.
        bool userDataApplied =
            (traceJsonOpt is null || traceApplied) &&
            (!requestComponentsProvided || requestPreselectApplied);

        // Truthful execution status.
        //   FALLBACK_EXAMPLE, or no per-run request input at all: the incoming status is kept.
        //   SIDECAR_REQUEST_INPUT_PROCESSED: every provided request input was confirmed as applied.
        //   SIDECAR_INPUT_UNCONFIRMED: a request input was provided, but it could not be confirmed
        //     as consumed.
        string executionStatus =
            string.Equals(status, "FALLBACK_EXAMPLE", StringComparison.Ordinal) || !anyRequestApplied
                ? status
                : (userDataApplied ? "SIDECAR_REQUEST_INPUT_PROCESSED" : "SIDECAR_INPUT_UNCONFIRMED");

        node["executionStatus"] = JsonValue.Create(executionStatus);
        // Example: a trace is supplied but the receipt hash differs from the requested one, so
        // traceApplied is false, userDataApplied is false, executionStatus becomes
        // SIDECAR_INPUT_UNCONFIRMED and dataScope INPUT_NOT_CONFIRMED.
        node["dataScope"] = JsonValue.Create(
            anyRequestApplied && userDataApplied ? "REQUEST_COMPONENTS_WITH_REFERENCE_BENCHMARKS"
            : anyRequestApplied ? "INPUT_NOT_CONFIRMED"
            : "BUILT_IN_BENCHMARK_EXAMPLES");
        node["traceInputApplied"] = JsonValue.Create(traceApplied);
        // A confirmed trace with zero valid events does not count as analysed data unless the
        // request preselect was applied.
        node["userDataAnalyzed"] = JsonValue.Create((traceApplied && validEventCount > 0) || requestPreselectApplied);
        node["requestedTraceSha256"] = JsonValue.Create(requestedHash is null ? null : (requestedHash as FSharpOption<string>)!.Value);
        // The top-level digest is reported only once the trace is confirmed; otherwise it is null,
        // while the requested digest above is still echoed.
        node["traceSha256"] = JsonValue.Create(traceApplied ? (requestedHash as FSharpOption<string>)!.Value : null);
        node["fallbackReason"] = JsonValue.Create(reason is null ? null : (reason as FSharpOption<string>)!.Value);
        var existingMode = node["sidecarMode"];
        // A sidecarMode already present in the output, with a non-null value, takes precedence;
        // modeStr only fills the gap.
        if (existingMode is null)
            node["sidecarMode"] = JsonValue.Create(modeStr);
        return node.ToJsonString();
    }

    // Successful preselect results are reused per repository root for up to 60 seconds.
    internal static HostPrivacy.BoundedLruCache<string, Tuple<long, string>> preselectBenchmarkCache =>
        global::Serialization.CacheState.EntryCache;

    /// <summary>
    /// The timestamp is taken before the sidecar runs, so the 60-second window counts from the
    /// start of the cached run; for example, an entry stored at t=100 is reused at t=160 but not at
    /// t=161.
    /// </summary>
    public static string invokePythonEvdazaSidecar(string repoRoot)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var cached = preselectBenchmarkCache.TryGet(repoRoot);
        if (cached is not null && now - cached.Value.Item1 <= 60L)
            return cached.Value.Item2;
        var res = invokePythonEvdazaSidecarWithAllInputs(repoRoot, null, null, null, null);
        // Only output containing the completion marker is cached, so failed or fallback runs
        // invoke the sidecar again on the next call.
        if (res.Contains("SIDECAR_BENCHMARK_COMPLETED"))
            preselectBenchmarkCache.Set(repoRoot, Tuple.Create(now, res));
        return res;
    }

    /// <summary>
    /// Returns the gate report, with its shadow-equivalence flag combined with the diagnostic's
    /// outcome, together with the shadow diagnostic report itself.
    /// </summary>
    public static Tuple<ZeroAllocGateReport, RtShadowDiagnosticReport> runRtZeroAllocAndShadowDiagnosticWithStimulusAndCancel(
        System.Threading.CancellationToken ct,
        ControlProjectIr ir,
        FSharpMap<string, int> initToks,
        FSharpMap<int, FSharpSet<string>> externalStimulus,
        FSharpList<Melronor.Runtime.ScanSnapshot> irTrace,
        int numScans,
        int sampleWindow)
    {
        var resolved = Melronor.Runtime.RuntimeEngine.resolveStimulus(ir, externalStimulus);
        FSharpOption<string> resetTag = null;
        // Only the stimulus at scan 0 supplies the reset tag; if several tags fire there, the
        // first in set order is taken, and the first scan starts every one of them.
        var m0 = Microsoft.FSharp.Collections.MapModule.TryFind(0, resolved);
        if (m0 is not null && !m0.Value.IsEmpty)
            resetTag = Microsoft.FSharp.Core.FSharpOption<string>.Some(Microsoft.FSharp.Collections.SeqModule.Head(m0.Value));

        // Shadow verification runs first, before the zero-alloc gate, so that the gate's
        // measurements are taken separately from the shadow run.
        var diag = evaluateRtShadowDiagnosticsWithStepHook(ct, null, ir, initToks, externalStimulus, irTrace);
        // Cancellation during the shadow run is observed here, so the gate is not started for a
        // cancelled request.
        ct.ThrowIfCancellationRequested();

        // Zero-alloc gate runs AFTER shadow verification completes.
        var zeroAlloc = Melronor.Rt.RtEngine.runZeroAllocGate(ir, initToks, resetTag, numScans, sampleWindow, m0?.Value);

        // Shadow equivalence only counts when the shadow diagnostic passed as well.
        bool diagPassFlag = string.Equals(diag.Status, "PASS", StringComparison.Ordinal);
        // Every field is copied from the gate's report unchanged except ShadowEquivalencePass,
        // which is ANDed with the diagnostic's PASS status.
        var zeroMetrics = new ZeroAllocGateReport(
            zeroAlloc.ProjectName,
            zeroAlloc.TotalScans,
            zeroAlloc.AllocatedBytesDelta,
            zeroAlloc.GcGen0Delta,
            zeroAlloc.GcGen1Delta,
            zeroAlloc.GcGen2Delta,
            zeroAlloc.ZeroAllocPass,
            zeroAlloc.ShadowEquivalencePass && diagPassFlag,
            zeroAlloc.ExecPlanInstrCount,
            zeroAlloc.P50LatencyNs,
            zeroAlloc.P99LatencyNs,
            zeroAlloc.P9999LatencyNs,
            zeroAlloc.MaxLatencyNs,
            zeroAlloc.MeanLatencyNs);

        return Tuple.Create(zeroMetrics, diag);
    }

    /// <summary>
    /// Checks run in a fixed priority order, so the first failure found wins; for example, a
    /// VERIFIED_PASS with shadow passing, CT not MISSED and measurement FAIL becomes
    /// VERIFIED_FAIL_RT_ALLOC.
    /// </summary>
    internal static string ComputeVerificationVerdict(
        string semanticStatus,
        string ctVerdict,
        ZeroAllocGateReport g,
        string measurementStatus,
        Unit unitVar)
    {
        // Inconclusive statuses can still be overridden by a shadow failure or a missed CT
        // verdict, but the measurement status is not consulted for them.
        if (semanticStatus is "VERIFIED_INCONCLUSIVE_NO_ROUND" or "VERIFIED_INCONCLUSIVE_HORIZON_IN_FLIGHT" or "VERIFIED_INCONCLUSIVE_IN_FLIGHT" or "INCONCLUSIVE_NO_ROUND" or "INCONCLUSIVE")
        {
            if (!g.ShadowEquivalencePass)
                return "VERIFIED_FAIL_RT_SHADOW";
            if (string.Equals(ctVerdict, "MISSED", StringComparison.Ordinal))
                return "VERIFIED_FAIL_CT";
            return semanticStatus;
        }

        // Any other status that is not VERIFIED_PASS passes through unchanged.
        if (!string.Equals(semanticStatus, "VERIFIED_PASS", StringComparison.Ordinal))
            return semanticStatus;
        if (!g.ShadowEquivalencePass)
            return "VERIFIED_FAIL_RT_SHADOW";
        if (string.Equals(ctVerdict, "MISSED", StringComparison.Ordinal))
            return "VERIFIED_FAIL_CT";
        if (string.Equals(measurementStatus, "FAIL", StringComparison.Ordinal))
            return "VERIFIED_FAIL_RT_ALLOC";
        if (string.Equals(measurementStatus, "INCONCLUSIVE", StringComparison.Ordinal))
            return "VERIFIED_INCONCLUSIVE_RT_MEASUREMENT";
        return "VERIFIED_PASS";
    }

    public static string resolveVerificationEvidenceStatus(
        string semanticStatus,
        string ctVerdict,
        ZeroAllocGateReport g)
    {
        // Only the first element of the classification is used, as the measurement status for the
        // final verdict.
        var (measurementStatus, _) = classifyRtMeasurement(g);
        // For these two statuses a shadow failure always overrides, a MISSED CT verdict overrides
        // only the overridden-input status, and measurement is never consulted.
        if (string.Equals(semanticStatus, "VERIFIED_UNMEASURED_WORK_INPUT", StringComparison.Ordinal) ||
            string.Equals(semanticStatus, "NOT_RUN_DERIVED_INPUT_OVERRIDDEN", StringComparison.Ordinal))
        {
            if (!g.ShadowEquivalencePass)
                return "VERIFIED_FAIL_RT_SHADOW";
            if (string.Equals(semanticStatus, "NOT_RUN_DERIVED_INPUT_OVERRIDDEN", StringComparison.Ordinal) &&
                string.Equals(ctVerdict, "MISSED", StringComparison.Ordinal))
                return "VERIFIED_FAIL_CT";
            return semanticStatus;
        }
        return ComputeVerificationVerdict(semanticStatus, ctVerdict, g, measurementStatus, null);
    }

    // Serializes one RT shadow mismatch record.
    public static JsonObject serializeRtShadowMismatch(Melronor.Rt.RtShadowMismatchRecord m)
        => new JsonObject { ["scan"] = m.Scan, ["timeMs"] = m.TimeMs, ["category"] = m.Category, ["subject"] = m.Subject, ["expected"] = m.Expected, ["actual"] = m.Actual };

    // --- Semantic Verification Envelope ---
    public static JsonObject serializeSemanticVerification(
        string referenceEvidenceStatus,
        int scansVerified,
        FSharpOption<bool> shadowPass)
    {
        // A reference VERIFIED_PASS is downgraded when no scans ran, the shadow check failed, or
        // no shadow result exists; other statuses change only on a known shadow failure.
        string evidenceStatus;
        if (string.Equals(referenceEvidenceStatus, "VERIFIED_UNMEASURED_WORK_INPUT", StringComparison.Ordinal) ||
            string.Equals(referenceEvidenceStatus, "NOT_RUN_DERIVED_INPUT_OVERRIDDEN", StringComparison.Ordinal))
        {
            evidenceStatus = shadowPass is not null && !shadowPass.Value
                ? "VERIFIED_FAIL_RT_SHADOW"
                : referenceEvidenceStatus;
        }
        else if (referenceEvidenceStatus is "VERIFIED_INCONCLUSIVE_NO_ROUND" or "VERIFIED_INCONCLUSIVE_HORIZON_IN_FLIGHT" or "VERIFIED_INCONCLUSIVE_IN_FLIGHT" or "INCONCLUSIVE_NO_ROUND" or "INCONCLUSIVE")
        {
            evidenceStatus = shadowPass is not null && !shadowPass.Value
                ? "VERIFIED_FAIL_RT_SHADOW"
                : referenceEvidenceStatus;
        }
        else if (!string.Equals(referenceEvidenceStatus, "VERIFIED_PASS", StringComparison.Ordinal))
        {
            evidenceStatus = referenceEvidenceStatus;
        }
        else if (scansVerified <= 0)
        {
            evidenceStatus = "NOT_RUN_NO_SCANS";
        }
        else if (shadowPass is not null && !shadowPass.Value)
        {
            evidenceStatus = "VERIFIED_FAIL_RT_SHADOW";
        }
        else if (shadowPass is null)
        {
            // A pass without any shadow result is reported as not run, not as a pass.
            evidenceStatus = "NOT_RUN_RT_SHADOW_REQUIRED";
        }
        else
        {
            evidenceStatus = "VERIFIED_PASS";
        }
        // Example: "CANCELLED" with 5 scans maps to NOT_RUN, while an unrecognised status with 5
        // scans maps to INCONCLUSIVE and with 0 scans to NOT_RUN.
        string primaryAnswerStatus;
        if (string.Equals(evidenceStatus, "VERIFIED_PASS", StringComparison.Ordinal))
            primaryAnswerStatus = "PASS";
        else if (evidenceStatus is not null && evidenceStatus.StartsWith("VERIFIED_FAIL", StringComparison.Ordinal))
            primaryAnswerStatus = "FAIL";
        else if (evidenceStatus is not null && evidenceStatus.StartsWith("NOT_RUN", StringComparison.Ordinal))
            primaryAnswerStatus = "NOT_RUN";
        else if (evidenceStatus is not null && ((string.Equals(evidenceStatus, "VERIFIED_UNMEASURED_WORK_INPUT", StringComparison.Ordinal) && scansVerified > 0) ||
                                                evidenceStatus.StartsWith("VERIFIED_INCONCLUSIVE", StringComparison.Ordinal) ||
                                                evidenceStatus.StartsWith("INCONCLUSIVE", StringComparison.Ordinal) ||
                                                (scansVerified > 0 && evidenceStatus is not "CANCELLED")))
            primaryAnswerStatus = "INCONCLUSIVE";
        else
            primaryAnswerStatus = "NOT_RUN";
        return new JsonObject
        {
            ["schema"] = "melronor-semantic-verification/1",
            ["status"] = primaryAnswerStatus,
            ["evidenceStatus"] = evidenceStatus,
            ["referenceEvidenceStatus"] = referenceEvidenceStatus,
            ["scansVerified"] = scansVerified,
            ["rtShadowStatus"] = shadowPass is not null ? (shadowPass.Value ? "PASS" : "FAIL") : "NOT_RUN",
            ["scope"] = "FINITE_IR_ST_EQUIVALENCE_AND_SAME_INPUT_RT_SHADOW_NOT_FULL_SPEC_OR_PHYSICAL_ACCEPTANCE",
            ["measurementIndependent"] = true
        };
    }

    public static JsonObject serializeSemanticVerificationWithShadow(
        string referenceEvidenceStatus,
        int scansVerified,
        FSharpOption<Melronor.Rt.RtShadowDiagnosticReport> diagOpt)
    {
        // Shadow passes only when the diagnostic status is exactly "PASS"; with no diagnostic the
        // base envelope reports the shadow as NOT_RUN.
        FSharpOption<bool> shadowPass = (diagOpt is null)
            ? null
            : FSharpOption<bool>.Some(string.Equals(diagOpt.Value.Status, "PASS", StringComparison.Ordinal));
        var v = serializeSemanticVerification(referenceEvidenceStatus, scansVerified, shadowPass);
        if (diagOpt is null) return v;
        var d = diagOpt.Value;
        // The raw diagnostic status replaces the PASS/FAIL value written by the base serializer,
        // so any other status string is preserved.
        v["rtShadowStatus"] = JsonValue.Create(d.Status);
        v["rtShadowReason"] = JsonValue.Create(d.Reason);
        v["rtShadowScansChecked"] = JsonValue.Create(d.ScansChecked);
        var cs = new JsonArray();
        foreach (var s in d.ComparedSignals) cs.Add(JsonValue.Create(s));
        v["rtShadowComparedSignals"] = cs;
        var fm = d.FirstMismatch;
        // No mismatch is written as an explicit JSON null, so the key is always present when a
        // diagnostic exists.
        v["rtShadowFirstMismatch"] = fm is null ? null : serializeRtShadowMismatch(fm.Value);
        return v;
    }
}
