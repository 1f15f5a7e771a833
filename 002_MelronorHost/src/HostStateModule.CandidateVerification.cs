/*
 * Verifies a candidate control project and packages the outcome as a report, a list of unreached
 * work paths and an admission-parity flag, and also shapes job and service data for the host.
 * Verification first checks call execution and PLC projection, picks a repeat round and scan
 * budget, runs verification with API admission against the candidate SDF, then derives an
 * effective status and evidence from both reports. Known failure exceptions become NOT_RUN reports
 * rather than escaping. Background-job entries are written into a JSON result object from one
 * snapshot of their state, and free-form service names are upper-cased and folded into canonical
 * tokens.
 */
using System;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Runtime = Melronor.Runtime;
using CodegenEngine = Melronor.Codegen.CodegenEngine;
using RuntimeEngine = Melronor.Runtime.RuntimeEngine;
using ControlProjectIr = Melronor.Ir.ControlProjectIr;
using IrApiRound = Melronor.Ir.IrApiRound;
using IrWork = Melronor.Ir.IrWork;
using SdfDoc = Melronor.Core.SdfDocument;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Returns the verification report with its status replaced by the effective evidence
        /// status, the unreached work paths, and whether any evidence row passes the reachability
        /// check. Recognised failures yield a zeroed NOT_RUN report, an empty path list and false.
        /// </summary>
        internal static Tuple<Runtime.VerificationReport, FSharpList<string>, bool> VerifyCandidate(
            SdfDoc candidateSdf,
            ControlProjectIr candidateIr)
        {
            Tuple<Runtime.VerificationReport, FSharpList<string>, bool> tupledArg;
            try
            {
                // A failure thrown here is handled in the catch below, where the exception type
                // selects the NOT_RUN status.
                CodegenEngine.requireCallExecutionSupported(candidateIr);
                // If projection throws ArgumentException or InvalidOperationException without the
                // CALL-E422_UNSUPPORTED prefix, the catch reports
                // NOT_RUN_PLC_PROJECTION_UNSUPPORTED.
                ControlProjectIr projectIr = CodegenEngine.projectForPlcCodegen(candidateIr);
                // An F# None option is null in C#, so roundOpt != null below means a default
                // repeat round was found; the scan budget also depends on it.
                FSharpOption<IrApiRound> roundOpt = RuntimeEngine.defaultRepeatRound(candidateIr);
                int scanBudget = defaultVerificationScanBudget(candidateIr, roundOpt);
                // Empty location and depth maps are passed, so verification starts without prior
                // location or depth data.
                FSharpMap<string, int> emptyLocations = MapModule.Empty<string, int>();
                FSharpMap<int, FSharpSet<string>> emptyDepth = MapModule.Empty<int, FSharpSet<string>>();
                // Progress updates are discarded; verification here runs synchronously, and
                // CancellationToken.None means it cannot be cancelled.
                FSharpFunc<Tuple<int, int>, Unit> progressFn =
                    FuncConvert.FromAction<Tuple<int, int>>(_ => { });
                Tuple<Runtime.VerificationReport, Runtime.ApiAdmissionReport> verTuple =
                    RuntimeEngine.verifyWithApiAdmissionAndSdf(
                        FSharpOption<SdfDoc>.Some(candidateSdf),
                        candidateIr,
                        scanBudget,
                        roundOpt != null,
                        true,
                        emptyLocations,
                        emptyDepth,
                        true,
                        CancellationToken.None,
                        progressFn);

                Runtime.VerificationReport verification = verTuple.Item1;
                Runtime.ApiAdmissionReport admission = verTuple.Item2;
                // Item1 of the result is the effective status string and Item4 the evidence
                // summary used for the unreached paths and the parity rows.
                var result = computeEffectiveRefEvidenceStatus(
                    FSharpOption<SdfDoc>.Some(candidateSdf),
                    candidateIr,
                    verification,
                    admission);
                RoundEvidenceSummary evidence = result.Item4;
                string effectiveStatus = result.Item1;

                // Sets give the parity check membership lookups instead of list scans.
                FSharpSet<string> extractPathSet = new FSharpSet<string>(evidence.unreachedWorksValue);
                // Each work contributes the paths produced for it by ControlIrCallTargets over the
                // candidate IR, and Collect concatenates them in work order.
                FSharpList<string> roundCarriedPaths =
                    ListModule.Collect<IrWork, string>(
                        new ControlIrCallTargets(candidateIr),
                        candidateIr.Works);
                FSharpSet<string> roundCarriedPathSet = new FSharpSet<string>(roundCarriedPaths);
                // Every field is copied from the raw report except Status, which becomes the
                // effective evidence status.
                Runtime.VerificationReport adjustedVerification = new Runtime.VerificationReport(
                    effectiveStatus,
                    verification.FirstDivergence,
                    verification.ScansVerified,
                    verification.ScanPeriodMs,
                    verification.TotalMutants,
                    verification.KilledMutants,
                    verification.KillRate,
                    verification.Mutants,
                    verification.IrTrace,
                    verification.StTrace);
                // True as soon as one evidence row satisfies ApiRoundReachabilityAlt against both
                // path sets; an empty row list gives false.
                bool admissionParity = ListModule.Exists<Tuple<IrApiRound, int, int, bool, bool>>(
                    new ApiRoundReachabilityAlt(extractPathSet, roundCarriedPathSet),
                    evidence.rowsValue);

                // The unreached paths are returned as the original list, not the set, so their
                // order and any duplicates are preserved.
                tupledArg = new Tuple<Runtime.VerificationReport, FSharpList<string>, bool>(
                    adjustedVerification,
                    evidence.unreachedWorksValue,
                    admissionParity);
            }
            catch (Exception ex)
            {
                // Non-Exception objects thrown from other languages arrive wrapped in
                // RuntimeWrappedException; unwrapping lets the type tests below see the real
                // object.
                var rwe = ex as System.Runtime.CompilerServices.RuntimeWrappedException;
                Exception actual = (Exception)(rwe != null ? rwe.WrappedException : ex);
                if (actual is Melronor.Ir.GuardInputUnavailableException)
                {
                    // Each NOT_RUN report has no divergence, zero scans and mutants, a 0.0 kill
                    // rate and empty traces, keeping only the candidate's scan period.
                    tupledArg = new Tuple<Runtime.VerificationReport, FSharpList<string>, bool>(
                        new Runtime.VerificationReport(
                            "NOT_RUN_INPUTS_REQUIRED",
                            FSharpOption<Runtime.DivergenceRecord>.None,
                            0,
                            candidateIr.ScanPeriodMs,
                            0,
                            0,
                            0.0,
                            FSharpList<Runtime.MutantResult>.Empty,
                            FSharpList<Runtime.ScanSnapshot>.Empty,
                            FSharpList<Runtime.ScanSnapshot>.Empty),
                        FSharpList<string>.Empty,
                        false);
                }
                else if (actual is Melronor.Core.CallBindingUnsupportedException)
                {
                    tupledArg = new Tuple<Runtime.VerificationReport, FSharpList<string>, bool>(
                        new Runtime.VerificationReport(
                            "NOT_RUN_CALL_EXECUTION_UNSUPPORTED",
                            FSharpOption<Runtime.DivergenceRecord>.None,
                            0,
                            candidateIr.ScanPeriodMs,
                            0,
                            0,
                            0.0,
                            FSharpList<Runtime.MutantResult>.Empty,
                            FSharpList<Runtime.ScanSnapshot>.Empty,
                            FSharpList<Runtime.ScanSnapshot>.Empty),
                        FSharpList<string>.Empty,
                        false);
                }
                else if (actual is InvalidOperationException &&
                         actual.Message.StartsWith(
                             "CALL-E422_UNSUPPORTED:",
                             StringComparison.Ordinal))
                {
                    // Reached for an InvalidOperationException whose message starts, ordinally,
                    // with CALL-E422_UNSUPPORTED:. This test sits before the general
                    // InvalidOperationException branch; otherwise these messages would be reported
                    // as NOT_RUN_PLC_PROJECTION_UNSUPPORTED.
                    tupledArg = new Tuple<Runtime.VerificationReport, FSharpList<string>, bool>(
                        new Runtime.VerificationReport(
                            "NOT_RUN_CALL_EXECUTION_UNSUPPORTED",
                            FSharpOption<Runtime.DivergenceRecord>.None,
                            0,
                            candidateIr.ScanPeriodMs,
                            0,
                            0,
                            0.0,
                            FSharpList<Runtime.MutantResult>.Empty,
                            FSharpList<Runtime.ScanSnapshot>.Empty,
                            FSharpList<Runtime.ScanSnapshot>.Empty),
                        FSharpList<string>.Empty,
                        false);
                }
                else if (actual is ArgumentException || actual is InvalidOperationException)
                {
                    // Any remaining ArgumentException or InvalidOperationException, including one
                    // without the CALL-E422 prefix, counts as a PLC projection failure.
                    tupledArg = new Tuple<Runtime.VerificationReport, FSharpList<string>, bool>(
                        new Runtime.VerificationReport(
                            "NOT_RUN_PLC_PROJECTION_UNSUPPORTED",
                            FSharpOption<Runtime.DivergenceRecord>.None,
                            0,
                            candidateIr.ScanPeriodMs,
                            0,
                            0,
                            0.0,
                            FSharpList<Runtime.MutantResult>.Empty,
                            FSharpList<Runtime.ScanSnapshot>.Empty,
                            FSharpList<Runtime.ScanSnapshot>.Empty),
                        FSharpList<string>.Empty,
                        false);
                }
                else
                {
                    // A bare throw rethrows the caught exception, not the unwrapped one, with its
                    // stack trace intact.
                    throw;
                }
            }

            return tupledArg;
        }

        /// <summary>
        /// Linear ordinal search of the list for value. For example, "a" in ["b"; "a"] returns true
        /// on the second node, "A" returns false, and an empty list returns false at once. A null
        /// value matches only a null element.
        /// </summary>
        internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1)
        {
            while (true)
            {
                // The empty F# list node has a null tail, so a non-null tail means the current
                // node holds an element.
                if (xs1.TailOrNull != null)
                {
                    FSharpList<string> source = xs1;
                    FSharpList<string> tail = source.TailOrNull;
                    string head = source.HeadOrDefault;
                    if (string.Equals(value, head, StringComparison.Ordinal))
                        return true;

                    // Advance to the next node and loop; value and e carry over unchanged.
                    string value_ = value;
                    T e_ = e;
                    xs1 = tail;
                    e = e_;
                    value = value_;
                }
                else
                {
                    return false;
                }
            }
        }

        internal static void FillJobResultJson(HostState @this, JsonObject resultObj, HostSerializers.BgJobEntry entry)
        {
            // The worker thread moves entry.state on; it is read once so status and state agree.
            string state = entry.state;
            // COMPLETED maps to SUCCEEDED, CANCELLED and OBSOLETE both to CANCELLED, and FAILED,
            // PARTIAL and QUEUED to themselves. Any other state, including null, is reported as
            // RUNNING.
            string statusStr =
                string.Equals(state, "COMPLETED", StringComparison.Ordinal)
                    ? "SUCCEEDED"
                    : string.Equals(state, "CANCELLED", StringComparison.Ordinal) ||
                      string.Equals(state, "OBSOLETE", StringComparison.Ordinal)
                        ? "CANCELLED"
                        : string.Equals(state, "FAILED", StringComparison.Ordinal)
                            ? "FAILED"
                            : string.Equals(state, "PARTIAL", StringComparison.Ordinal)
                                ? "PARTIAL"
                                : string.Equals(state, "QUEUED", StringComparison.Ordinal)
                                    ? "QUEUED"
                                    : "RUNNING";
            // The job id is written under both a camelCase and a snake_case key with the same
            // value.
            resultObj["jobId"] = JsonValue.Create(entry.jobId);
            resultObj["job_id"] = JsonValue.Create(entry.jobId);
            resultObj["operation"] = JsonValue.Create(entry.operation);
            resultObj["status"] = JsonValue.Create(statusStr);
            resultObj["state"] = JsonValue.Create(state);
            // reasonCode is written only for OBSOLETE; in any other state a reasonCode already on
            // resultObj is left as it was.
            if (string.Equals(state, "OBSOLETE", StringComparison.Ordinal))
                resultObj["reasonCode"] = JsonValue.Create("OBSOLETE_REVISION");
            resultObj["cancelled"] = JsonValue.Create(
                string.Equals(state, "CANCELLED", StringComparison.Ordinal) ||
                string.Equals(state, "OBSOLETE", StringComparison.Ordinal));
            // True when a cancel was requested or the state is CANCELLED. OBSOLETE alone sets
            // cancelled and obsolete but not cancel_requested.
            resultObj["cancel_requested"] = JsonValue.Create(
                entry.cancelRequested || string.Equals(state, "CANCELLED", StringComparison.Ordinal));
            resultObj["obsolete"] = JsonValue.Create(string.Equals(state, "OBSOLETE", StringComparison.Ordinal));
            resultObj["progressPct"] = JsonValue.Create(entry.progressPct);
            resultObj["scansVerified"] = JsonValue.Create(entry.scansVerified);
            resultObj["autoAdoptEligible"] = JsonValue.Create(entry.autoAdoptEligible);
            resultObj["workspaceBound"] = JsonValue.Create(entry.workspaceBound);
            resultObj["sourceSha256"] = JsonValue.Create(entry.sourceSha256);
            resultObj["targetRevision"] = JsonValue.Create(entry.targetRevision);
            // Both revision keys take the host's current revision, not the entry's targetRevision.
            resultObj["revision"] = JsonValue.Create(@this.revision);
            resultObj["committedRevisionPreserved"] = JsonValue.Create(@this.revision);
            FSharpOption<Task> workerO = entry.workerTask;
            // A job with no worker task is reported as completed.
            resultObj["workerCompleted"] = JsonValue.Create(
                workerO == null || workerO.Value.IsCompleted);
            FSharpOption<JsonObject> summaryO = entry.resultSummary;
            if (!(summaryO == null))
            {
                FSharpOption<JsonObject> someSummary = summaryO;
                JsonObject summaryObj = someSummary.Value;
                // A JsonNode can belong to only one parent, so the stored summary is deep-cloned
                // rather than attached, which also keeps resultObj independent of the entry's
                // copy.
                resultObj["resultSummary"] = summaryObj.DeepClone();
            }
        }

        /// <summary>
        /// Folds a service name or alias into a canonical token. For example, "hmi" becomes "HMI"
        /// and matches SVC-11, "Plc" gives SVC-10, "RtZeroAllocGate" gives RT, and an unknown "xyz"
        /// comes back as "XYZ". A null tok throws before any comparison.
        /// </summary>
        internal static string NormalizeServiceToken(string tok)
        {
            string toUpperInvariant = tok.ToUpperInvariant();
            // Comparisons are ordinal against upper-case literals, so after ToUpperInvariant the
            // whole match ignores case. The first alias that matches decides the token.
            return string.Equals(toUpperInvariant, "SVC-10-PLC", StringComparison.Ordinal) ||
                   string.Equals(toUpperInvariant, "PLC", StringComparison.Ordinal)
                ? "SVC-10"
                : string.Equals(toUpperInvariant, "SVC-11-HMI", StringComparison.Ordinal) ||
                  string.Equals(toUpperInvariant, "HMI", StringComparison.Ordinal) ||
                  string.Equals(toUpperInvariant, "HMIPACKAGE", StringComparison.Ordinal)
                    ? "SVC-11"
                    : string.Equals(toUpperInvariant, "SVC-12-SCADA", StringComparison.Ordinal) ||
                      string.Equals(toUpperInvariant, "SCADA", StringComparison.Ordinal) ||
                      string.Equals(toUpperInvariant, "OEE", StringComparison.Ordinal) ||
                      string.Equals(toUpperInvariant, "SCADAANDOEEPACKAGE", StringComparison.Ordinal)
                        ? "SVC-12"
                        : string.Equals(toUpperInvariant, "SVC-13-3D", StringComparison.Ordinal) ||
                          string.Equals(toUpperInvariant, "3D", StringComparison.Ordinal) ||
                          string.Equals(toUpperInvariant, "CINEMATIC", StringComparison.Ordinal) ||
                          string.Equals(toUpperInvariant, "USDANDCINEMATICPACKAGE", StringComparison.Ordinal)
                            ? "SVC-13"
                            : string.Equals(toUpperInvariant, "SVC-14-TIMING", StringComparison.Ordinal) ||
                              string.Equals(toUpperInvariant, "TIMING", StringComparison.Ordinal) ||
                              string.Equals(toUpperInvariant, "TIMINGPACKAGE", StringComparison.Ordinal)
                                ? "SVC-14"
                                : string.Equals(toUpperInvariant, "SVC-15-OPTIMIZER", StringComparison.Ordinal) ||
                                  string.Equals(toUpperInvariant, "OPTIMIZER", StringComparison.Ordinal)
                                    ? "SVC-15"
                                    : string.Equals(toUpperInvariant, "SVC-16-IO-BOM", StringComparison.Ordinal) ||
                                      string.Equals(toUpperInvariant, "IO_BOM", StringComparison.Ordinal) ||
                                      string.Equals(toUpperInvariant, "IO", StringComparison.Ordinal) ||
                                      string.Equals(toUpperInvariant, "BOM", StringComparison.Ordinal) ||
                                      string.Equals(toUpperInvariant, "EPLAN", StringComparison.Ordinal) ||
                                      string.Equals(toUpperInvariant, "IOBOMPACKAGE", StringComparison.Ordinal)
                                        ? "SVC-16"
                                        : string.Equals(toUpperInvariant, "SVC-17-SAFETY", StringComparison.Ordinal) ||
                                          string.Equals(toUpperInvariant, "SAFETY", StringComparison.Ordinal) ||
                                          string.Equals(toUpperInvariant, "FMEA", StringComparison.Ordinal) ||
                                          string.Equals(toUpperInvariant, "FAT", StringComparison.Ordinal) ||
                                          string.Equals(toUpperInvariant, "SAFETYFMEAANDFATPACKAGE", StringComparison.Ordinal)
                                            ? "SVC-17"
                                            : string.Equals(toUpperInvariant, "SVC-18-SHADOW", StringComparison.Ordinal) ||
                                              string.Equals(toUpperInvariant, "SHADOW", StringComparison.Ordinal) ||
                                              string.Equals(toUpperInvariant, "OMEGA", StringComparison.Ordinal) ||
                                              string.Equals(toUpperInvariant, "SHADOWDIAGNOSTICS", StringComparison.Ordinal)
                                                ? "SVC-18"
                                                : string.Equals(toUpperInvariant, "SVC-19-FILM", StringComparison.Ordinal) ||
                                                  string.Equals(toUpperInvariant, "FILM", StringComparison.Ordinal)
                                                    ? "SVC-19"
                                                    : string.Equals(toUpperInvariant, "SVC-20-MIGRATION", StringComparison.Ordinal) ||
                                                      string.Equals(toUpperInvariant, "IMPORT", StringComparison.Ordinal) ||
                                                      string.Equals(toUpperInvariant, "MIGRATION", StringComparison.Ordinal)
                                                        ? "SVC-20"
                                                        : string.Equals(toUpperInvariant, "SVC-21-HANDSHAKE", StringComparison.Ordinal) ||
                                                          string.Equals(toUpperInvariant, "HANDSHAKE", StringComparison.Ordinal)
                                                            ? "SVC-21"
                                                            : string.Equals(toUpperInvariant, "RTZEROALLOCGATE", StringComparison.Ordinal)
                                                                ? "RT"
                                                                : toUpperInvariant;
        }
    }
}
