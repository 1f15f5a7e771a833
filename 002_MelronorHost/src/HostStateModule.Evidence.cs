// The round evidence of a verification run (melronor.verify.run, HostStateModule.14/.15) and
// the small export/verification closures of HostStateModule.7/.14/.15 that no file held (002-state).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>Per work: how often the IR trace saw it enter a phase, and how long it sat in one.</summary>
        internal static Tuple<Dictionary<string, int>, Dictionary<string, int>, Dictionary<string, int>, Dictionary<string, int>> TraceCounts(ControlProjectIr ir, FSharpList<ScanSnapshot> trace)
        {
            var going = new Dictionary<string, int>(StringComparer.Ordinal);
            var finish = new Dictionary<string, int>(StringComparer.Ordinal);
            var completions = new Dictionary<string, int>(StringComparer.Ordinal);
            var finishScans = new Dictionary<string, int>(StringComparer.Ordinal);
            var previous = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (ScanSnapshot snap in trace)
            {
                foreach (KeyValuePair<string, string> kv in snap.Phases)
                {
                    previous.TryGetValue(kv.Key, out string before);
                    if (string.Equals(kv.Value, "Going") && !string.Equals(before, "Going"))
                        going[kv.Key] = (going.TryGetValue(kv.Key, out int g) ? g : 0) + 1;
                    if (string.Equals(kv.Value, "Finish"))
                    {
                        finishScans[kv.Key] = (finishScans.TryGetValue(kv.Key, out int s) ? s : 0) + 1;
                        if (!string.Equals(before, "Finish"))
                            finish[kv.Key] = (finish.TryGetValue(kv.Key, out int f) ? f : 0) + 1;
                    }
                    previous[kv.Key] = kv.Value;
                }
                foreach (string w in snap.CompletedWorks)
                    completions[w] = (completions.TryGetValue(w, out int c) ? c : 0) + 1;
            }
            return Tuple.Create(going, finish, completions, finishScans);
        }

        internal static JsonObject CountsNode(Dictionary<string, int> counts)
        {
            var o = new JsonObject();
            foreach (KeyValuePair<string, int> kv in counts.OrderBy(kv => kv.Key, StringComparer.Ordinal))
                o[kv.Key] = JsonValue.Create(kv.Value);
            return o;
        }

        internal static FSharpMap<string, int> CountsMap(Dictionary<string, int> counts) =>
            MapModule.OfSeq(counts.Select(kv => Tuple.Create(kv.Key, kv.Value)));

        /// <summary>The admission report as JSON: profile, planned rounds, receipts, rounds and any stall.</summary>
        internal static JsonObject ApiAdmissionNode(ApiAdmissionReport admission)
        {
            var o = new JsonObject();
            o["profile"] = JsonValue.Create(admission.Profile);
            o["defaultRounds"] = JsonValue.Create(admission.DefaultRounds);
            o["plannedDefaultRoundsByApi"] = CountsNode(admission.PlannedDefaultRoundsByApi.ToDictionary(kv => kv.Key, kv => kv.Value));
            var receipts = new JsonArray();
            foreach (ApiAdmissionReceipt r in admission.Receipts)
                receipts.Add((JsonNode)new JsonObject { ["scan"] = r.Scan, ["api"] = r.ApiName, ["commandWorkId"] = r.CommandWorkId, ["status"] = r.Status, ["reason"] = r.Reason, ["fromInitDefault"] = r.FromInitDefault });
            o["receipts"] = receipts;
            var rounds = new JsonArray();
            foreach (ApiRoundRecord r in admission.Rounds)
                rounds.Add((JsonNode)new JsonObject { ["api"] = r.ApiName, ["round"] = r.Round, ["acceptedScan"] = r.AcceptedScan, ["completedScan"] = r.CompletedScan == null ? null : JsonValue.Create(r.CompletedScan.Value), ["origin"] = r.Origin, ["fromInitDefault"] = r.FromInitDefault });
            o["rounds"] = rounds;
            if (admission.stallApiName != null)
            {
                o["stallApi"] = JsonValue.Create(admission.stallApiName.Value);
                if (admission.stallScanIndex != null)
                    o["stallScan"] = JsonValue.Create(admission.stallScanIndex.Value);
                if (admission.stallReasonText != null)
                    o["stallReason"] = JsonValue.Create(admission.stallReasonText.Value);
            }
            return o;
        }

        /// <summary>
        /// The evidence of a verification run: the effective status (a PASS without a completed
        /// command round becomes inconclusive), the trace summary, the admission JSON, the round
        /// evidence, the default APIs short of their planned rounds (api, planned, completed), the
        /// per-API round counts (api, planned, accepted, completed), the unreached works, and
        /// (round evidence, rounds still in flight).
        /// </summary>
        internal static Tuple<string, JsonObject, JsonObject, RoundEvidenceSummary, FSharpList<Tuple<string, int, int>>, FSharpList<Tuple<string, int, int, int>>, FSharpList<string>, Tuple<bool, int>> computeEffectiveRefEvidenceStatusWithStimulus(FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir, FSharpMap<int, FSharpSet<string>> stimulus, VerificationReport verification, ApiAdmissionReport admission)
        {
            var counts = TraceCounts(ir, verification.IrTrace);
            FSharpMap<string, int> executionStarts = CountsMap(counts.Item1);
            FSharpMap<string, int> normalCompletions = CountsMap(counts.Item3);
            var traceSummary = new JsonObject();
            traceSummary["scans"] = JsonValue.Create(verification.IrTrace.Length);
            traceSummary["workGoingEntries"] = CountsNode(counts.Item1);
            traceSummary["workFinishEntries"] = CountsNode(counts.Item2);
            traceSummary["workNormalCompletions"] = CountsNode(counts.Item3);
            traceSummary["workFinishScans"] = CountsNode(counts.Item4);

            var completedByApiCounts = new Dictionary<string, int>(StringComparer.Ordinal);
            var acceptedByApi = new Dictionary<string, int>(StringComparer.Ordinal);
            int inFlight = 0;
            foreach (ApiRoundRecord r in admission.Rounds)
            {
                acceptedByApi[r.ApiName] = (acceptedByApi.TryGetValue(r.ApiName, out int a) ? a : 0) + 1;
                if (r.CompletedScan != null)
                    completedByApiCounts[r.ApiName] = (completedByApiCounts.TryGetValue(r.ApiName, out int c) ? c : 0) + 1;
                else
                    inFlight++;
            }
            FSharpMap<string, int> completedByApi = CountsMap(completedByApiCounts);
            FSharpList<IrApiRound> productRounds = ir.ProductApiRounds;
            var productBoundApiKeys = new FSharpSet<Tuple<string, string>>(productRounds.Select(r => Tuple.Create(r.SystemName, r.ApiName)));
            var productBoundApis = new FSharpSet<string>(productRounds.Select(r => r.ApiName));
            FSharpList<IrApiRound> rounds = ListModule.DistinctBy<IrApiRound, Tuple<string, string>>(RoundKeyProjector.Instance, ListModule.Append(ir.ApiRounds, productRounds));
            FSharpList<Tuple<IrApiRound, int, int, bool, bool>> rows = ListModule.Map<IrApiRound, Tuple<IrApiRound, int, int, bool, bool>>(
                new ComputeRoundEvidence(productRounds, null, null, normalCompletions, executionStarts, MapModule.Empty<Tuple<string, string, string>, int>(), completedByApi, productBoundApiKeys, MapModule.Empty<string, FSharpList<string>>(), MapModule.Empty<Tuple<string, string>, string>()),
                rounds);

            var shortfalls = new List<Tuple<string, int, int>>();
            foreach (KeyValuePair<string, int> kv in admission.PlannedDefaultRoundsByApi)
            {
                int done = completedByApiCounts.TryGetValue(kv.Key, out int d) ? d : 0;
                if (done < kv.Value)
                    shortfalls.Add(Tuple.Create(kv.Key, kv.Value, done));
            }
            var perApi = new List<Tuple<string, int, int, int>>();
            foreach (string api in rounds.Select(r => r.ApiName).Distinct())
            {
                FSharpOption<int> planned = MapModule.TryFind(api, admission.PlannedDefaultRoundsByApi);
                perApi.Add(Tuple.Create(api, planned == null ? 0 : planned.Value, acceptedByApi.TryGetValue(api, out int a) ? a : 0, completedByApiCounts.TryGetValue(api, out int c) ? c : 0));
            }
            FSharpList<string> unreached = ListModule.OfSeq(ir.Works.Select(w => w.Id).Where(id => !counts.Item1.ContainsKey(id) && !counts.Item3.ContainsKey(id) && !counts.Item2.ContainsKey(id)));
            bool noApi = rounds.IsEmpty;
            bool anyWorkCompleted = counts.Item3.Count > 0 || counts.Item2.Count > 0;
            bool evidence = noApi ? anyWorkCompleted : ListModule.Exists<Tuple<IrApiRound, int, int, bool, bool>>(RoundFlagIsEvidence.Instance, rows);
            int commandRoundsCompleted = rows.Count(r => r.Item5);
            int productRoundsCompleted = rows.Where(r => r.Item5 && productBoundApiKeys.Contains(Tuple.Create(r.Item1.SystemName, r.Item1.ApiName))).Sum(r => r.Item2);
            FSharpList<string> unresolvable = sdfOpt == null ? FSharpList<string>.Empty : unresolvableActiveApis(sdfOpt.Value, ir);
            var summary = new RoundEvidenceSummary(
                completedByApiCounts.Values.Sum(), commandRoundsCompleted, admission.DefaultRounds, ListModule.OfSeq(shortfalls), unreached, rows,
                productBoundApis, productBoundApiKeys, executionStarts, normalCompletions, anyWorkCompleted, productRoundsCompleted, inFlight,
                0, FSharpList<Tuple<string, string, int, int>>.Empty, noApi, unresolvable,
                FSharpList<Tuple<string, string, string, string, FSharpList<string>>>.Empty, evidence);

            string status = verification.EvidenceStatus;
            if (string.Equals(status, "VERIFIED_PASS", StringComparison.Ordinal) && !evidence)
            {
                status = inFlight > 0 ? "VERIFIED_INCONCLUSIVE_IN_FLIGHT" : "VERIFIED_INCONCLUSIVE_NO_ROUND";
            }
            return new Tuple<string, JsonObject, JsonObject, RoundEvidenceSummary, FSharpList<Tuple<string, int, int>>, FSharpList<Tuple<string, int, int, int>>, FSharpList<string>, Tuple<bool, int>>(
                status, traceSummary, ApiAdmissionNode(admission), summary, ListModule.OfSeq(shortfalls), ListModule.OfSeq(perApi), unreached, new Tuple<bool, int>(evidence, inFlight));
        }

        /// <summary>The same evidence for a run on the admission's own stimulus.</summary>
        internal static Tuple<string, JsonObject, JsonObject, RoundEvidenceSummary, FSharpList<Tuple<string, int, int>>, FSharpList<Tuple<string, int, int, int>>, FSharpList<string>, Tuple<bool, int>> computeEffectiveRefEvidenceStatus(FSharpOption<SdfDocument> sdfOpt, ControlProjectIr ir, VerificationReport verification, ApiAdmissionReport admission) =>
            computeEffectiveRefEvidenceStatusWithStimulus(sdfOpt, ir, admission.EffectiveStimulus, verification, admission);

        /// <summary>
        /// A background verification job: the scan run under the job's cancellation token, its
        /// progress written to the job entry, and the result with the round evidence, the
        /// run-input notes and the job identity.
        /// </summary>
        internal static FSharpChoice<JsonObject, Tuple<string, string, string>> RunVerificationJobCore(HostState @this, bool isPublicMcp, bool isVerifyStatusOp, string src, SdfDocument sdf, FSharpList<Diagnostic> diags, ControlProjectIr ir, FSharpList<Tuple<string, string>> stimulusResolved, FSharpList<string> initialTokensUnresolved, FSharpMap<string, int> initToks, FSharpMap<int, FSharpSet<string>> extStim, FSharpOption<IrApiRound> repeatRound, int publicScanBudget, bool scansBudgetClamped, int scans, string verbosity, string viewMode, EnrichedSdfMetadata meta, FSharpOption<int> fromScanOpt, FSharpOption<int> toScanOpt, FSharpOption<FSharpSet<string>> workFilterOpt, int rtScans, FSharpOption<int> targetCtOpt, bool runMut, string executionId, FSharpOption<ProbeAdaptivePlanContext> probePlanCtxOpt, string runSpecHash, FSharpOption<FSharpList<string>> keepPathsOpt, System.Threading.CancellationTokenSource cts, HostSerializers.BgJobEntry jobEntry, FSharpRef<bool> wallClockExpired, FSharpRef<FSharpOption<JsonObject>> publicErrorDetail, Unit unitVar0)
        {
            FSharpFunc<Tuple<int, int>, Unit> progress = FuncConvert.FromAction<Tuple<int, int>>(p =>
            {
                // The runtime reports (scans verified, percent done).
                jobEntry.scansVerified = p.Item1;
                jobEntry.progressPct = Math.Min(100, p.Item2);
            });
            Tuple<VerificationReport, ApiAdmissionReport> run = RuntimeEngine.verifyWithApiAdmissionAndSdf(FSharpOption<SdfDocument>.Some(sdf), ir, scans, repeatRound != null, true, initToks, extStim, runMut, cts.Token, progress);
            var evidence = computeEffectiveRefEvidenceStatusWithStimulus(FSharpOption<SdfDocument>.Some(sdf), ir, extStim, run.Item1, run.Item2);
            var result = new JsonObject();
            result["jobId"] = JsonValue.Create(jobEntry.jobId);
            result["executionId"] = JsonValue.Create(executionId);
            result["runSpecHash"] = JsonValue.Create(runSpecHash);
            result["projectName"] = JsonValue.Create(ir.ProjectName);
            result["evidenceStatus"] = JsonValue.Create(evidence.Item1);
            result["scansVerified"] = JsonValue.Create(run.Item1.ScansVerified);
            result["scansBudgetClamped"] = JsonValue.Create(scansBudgetClamped);
            result["traceSummary"] = evidence.Item2;
            result["apiAdmission"] = evidence.Item3;
            JsonObject rounds = roundSummaryNode(evidence.Item4, evidence.Rest.Item1);
            attachRoundShortfallMetadata(rounds, evidence.Item5, evidence.Item6, evidence.Item7);
            result["roundSummary"] = rounds;
            if (!initialTokensUnresolved.IsEmpty)
                result["initialTokensUnresolved"] = new JsonArray(initialTokensUnresolved.Select(k => (JsonNode)JsonValue.Create(k)).ToArray());
            if (!stimulusResolved.IsEmpty)
                result["externalStimulusResolved"] = new JsonArray(stimulusResolved.Select(t => (JsonNode)new JsonObject { ["ref"] = t.Item1, ["workId"] = t.Item2 }).ToArray());
            WriteIrTraceSummary(jobEntry.requestPayload, result, run.Item1.IrTrace);
            jobEntry.scansVerified = run.Item1.ScansVerified;
            jobEntry.progressPct = 100;
            return FSharpChoice<JsonObject, Tuple<string, string, string>>.NewChoice1Of2(result);
        }

        internal sealed class RoundFlagIsEvidence : FSharpFunc<Tuple<IrApiRound, int, int, bool, bool>, bool>
        {
            internal static readonly RoundFlagIsEvidence Instance = new RoundFlagIsEvidence();

            public override bool Invoke(Tuple<IrApiRound, int, int, bool, bool> row) => row.Item5;
        }

        /// <summary>Adds the round shortfalls to the round summary node; empty lists add nothing.</summary>
        internal static void attachRoundShortfallMetadata(JsonObject roundNode, FSharpList<Tuple<string, int, int>> defaultApiShortfalls, FSharpList<Tuple<string, int, int, int>> apiRoundCounts, FSharpList<string> unreachedWorks)
        {
            if (!defaultApiShortfalls.IsEmpty)
            {
                var arr = new JsonArray();
                foreach (var s in defaultApiShortfalls)
                    arr.Add((JsonNode)new JsonObject { ["api"] = s.Item1, ["plannedRounds"] = s.Item2, ["completedRounds"] = s.Item3 });
                roundNode["defaultApiShortfalls"] = arr;
            }
            if (!apiRoundCounts.IsEmpty)
            {
                var arr = new JsonArray();
                foreach (var s in apiRoundCounts)
                    arr.Add((JsonNode)new JsonObject { ["api"] = s.Item1, ["plannedRounds"] = s.Item2, ["acceptedRounds"] = s.Item3, ["completedRounds"] = s.Item4 });
                roundNode["apiRoundCounts"] = arr;
            }
            if (!unreachedWorks.IsEmpty)
            {
                roundNode["unreachedWorkCount"] = JsonValue.Create(unreachedWorks.Length);
            }
        }

        /// <summary>
        /// The IR trace's scan count; the scans themselves (phases per scan) when the payload asks
        /// for includeTrace, within its fromScan..toScan window.
        /// </summary>
        internal static void WriteIrTraceSummary(FSharpOption<JsonObject> payloadOpt, JsonObject resultObj, FSharpList<ScanSnapshot> irTrace)
        {
            resultObj["irTraceScans"] = JsonValue.Create(irTrace.Length);
            JsonObject p = payloadOpt == null ? null : payloadOpt.Value;
            if (p == null || !(p["includeTrace"] is JsonValue inc && inc.TryGetValue<bool>(out bool include) && include))
                return;
            int from = p["fromScan"] is JsonValue f && f.TryGetValue<int>(out int fv) ? fv : 0;
            int to = p["toScan"] is JsonValue t && t.TryGetValue<int>(out int tv) ? tv : int.MaxValue;
            var arr = new JsonArray();
            foreach (ScanSnapshot snap in irTrace)
            {
                if (snap.Scan < from || snap.Scan > to)
                    continue;
                var phases = new JsonObject();
                foreach (KeyValuePair<string, string> kv in snap.Phases)
                    phases[kv.Key] = JsonValue.Create(kv.Value);
                arr.Add((JsonNode)new JsonObject { ["scan"] = snap.Scan, ["timeMs"] = snap.TimeMs, ["phases"] = phases });
            }
            resultObj["irTrace"] = arr;
        }

        /// <summary>The call target works of a work's call bindings.</summary>
        internal sealed class ControlIrCallTargets : FSharpFunc<IrWork, FSharpList<string>>
        {
            public ControlProjectIr ir;

            internal ControlIrCallTargets(ControlProjectIr ir)
            {
                this.ir = ir;
            }

            public override FSharpList<string> Invoke(IrWork w) =>
                ListModule.OfSeq(w.CallBindings.Select(cb => cb.TargetWorkId).Where(id => !string.IsNullOrEmpty(id)));
        }

        /// <summary>
        /// An evidenced round whose command work was reached and is carried as a call target.
        /// </summary>
        internal sealed class ApiRoundReachabilityAlt : FSharpFunc<Tuple<IrApiRound, int, int, bool, bool>, bool>
        {
            public FSharpSet<string> unreachedPaths;
            public FSharpSet<string> carriedPaths;

            internal ApiRoundReachabilityAlt(FSharpSet<string> unreachedPaths, FSharpSet<string> carriedPaths)
            {
                this.unreachedPaths = unreachedPaths;
                this.carriedPaths = carriedPaths;
            }

            public override bool Invoke(Tuple<IrApiRound, int, int, bool, bool> row) =>
                row.Item5 && !unreachedPaths.Contains(row.Item1.CommandWorkId) && carriedPaths.Contains(row.Item1.CommandWorkId);
        }

        /// <summary>Keeps map entries whose key is in the set.</summary>
        internal sealed class KeyInSetPredicate<T> : OptimizedClosures.FSharpFunc<string, T, bool>
        {
            public FSharpSet<string> keys;

            internal KeyInSetPredicate(FSharpSet<string> keys)
            {
                this.keys = keys;
            }

            public override bool Invoke(string k, T _value) => keys.Contains(k);
        }

        /// <summary>Rows on the critical path (no total float).</summary>
        internal sealed class CpmRowFilter : FSharpFunc<SharedCpmRow, bool>
        {
            public SharedCpmResult cpm;

            internal CpmRowFilter(SharedCpmResult cpm)
            {
                this.cpm = cpm;
            }

            public override bool Invoke(SharedCpmRow row) => Math.Abs(row.TotalFloatMs) < 1e-9;
        }

        /// <summary>Longest duration first, then work id.</summary>
        internal sealed class CpmRowComparer : OptimizedClosures.FSharpFunc<SharedCpmRow, SharedCpmRow, int>
        {
            internal static readonly CpmRowComparer Instance = new CpmRowComparer();

            public override int Invoke(SharedCpmRow a, SharedCpmRow b)
            {
                int c = b.DurationMs.CompareTo(a.DurationMs);
                return c != 0 ? c : string.CompareOrdinal(a.WorkId, b.WorkId);
            }
        }

        /// <summary>Whether a target request names any target of the vendor's set.</summary>
        internal static bool IsTargetRequested(FSharpOption<FSharpSet<string>> targetRequestOpt, FSharpSet<string> vendorTargets) =>
            targetRequestOpt != null && targetRequestOpt.Value.Any(vendorTargets.Contains);

        /// <summary>The default profiles plus the user-FB profiles of the vendors the request names.</summary>
        internal static FSharpSet<string> ResolveRequestedCanonicalProfiles(FSharpSet<string> xgiTargetSet, FSharpSet<string> tiaTargetSet, FSharpSet<string> gxw3TargetSet, FSharpSet<string> l5xTargetSet, FSharpSet<string> sysmacTargetSet, FSharpSet<string> codesysTargetSet, FSharpSet<string> twincatTargetSet, FSharpOption<FSharpSet<string>> targetRequestOpt, FSharpSet<string> defaultCanonicalProfileSet, Unit unitVar)
        {
            FSharpSet<string> profiles = defaultCanonicalProfileSet;
            var byVendor = new[]
            {
                Tuple.Create(xgiTargetSet, new[] { "LS_XGI_USERFB_MINRUNG/1", "LS_XG5000_XGI_USERFB/1" }),
                Tuple.Create(tiaTargetSet, new[] { "SIEMENS_TIA_USERFB_MINRUNG/1", "SIEMENS_S7_1500_OPENNESS/1" }),
                Tuple.Create(gxw3TargetSet, new[] { "MITSUBISHI_GXW3_USERFB_MINRUNG/1" }),
                Tuple.Create(l5xTargetSet, new[] { "ROCKWELL_L5X_AOI_MINRUNG/1" }),
                Tuple.Create(sysmacTargetSet, new[] { "OMRON_SYSMAC_USERFB_MINRUNG/1" }),
                Tuple.Create(codesysTargetSet, new[] { "CODESYS_V3_USERFB_MINRUNG/1" }),
                Tuple.Create(twincatTargetSet, new[] { "BECKHOFF_TWINCAT3_USERFB_MINRUNG/1" }),
            };
            foreach (var v in byVendor)
            {
                if (IsTargetRequested(targetRequestOpt, v.Item1))
                    profiles = SetModule.Union(profiles, new FSharpSet<string>(v.Item2));
            }
            return profiles;
        }

        /// <summary>engineeringOptions: each family's options must be a JSON object; returns a copy.</summary>
        internal static FSharpResult<JsonObject, Tuple<string, string>> ValidateEngineeringOptions(JsonObject eo, Unit unitVar)
        {
            foreach (string family in global::Melronor.Export.Registry.EngineeringExports.families)
            {
                if (eo[family] != null && eo[family] is not JsonObject)
                    return FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>("DPP-E400_INVALID_OPTIONS", $"engineeringOptions.{family} must be a JSON object."));
            }
            return FSharpResult<JsonObject, Tuple<string, string>>.NewOk(eo.DeepClone().AsObject());
        }

        /// <summary>The address-collision diagnostics of one (vendor, convention, program).</summary>
        internal sealed class VendorAddressCollisionCheck : FSharpFunc<Tuple<string, string, Lazy<VendorUserFbProgram>>, FSharpList<ExportDiagnostic>>
        {
            internal static readonly VendorAddressCollisionCheck Instance = new VendorAddressCollisionCheck();

            public override FSharpList<ExportDiagnostic> Invoke(Tuple<string, string, Lazy<VendorUserFbProgram>> check)
            {
                VendorAddressValidationReport report = VendorAddressValidation.validateProgram(check.Item2, check.Item3.Value);
                FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>> verdict = VendorAddressValidation.rejectIfErrors("plc", check.Item1, report);
                return verdict.IsError ? verdict.ErrorValue : FSharpList<ExportDiagnostic>.Empty;
            }
        }

        /// <summary>The job-cancelled message format, taken one argument at a time.</summary>
        internal sealed class JobCancelledFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> format;

            internal JobCancelledFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> format)
            {
                this.format = format;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string jobId) => format.Invoke(jobId);
        }

        /// <summary>The resource URI of a manifest entry that the predicate accepts.</summary>
        internal sealed class ManifestUriSelector : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            public FSharpFunc<JsonObject, bool> pred;

            internal ManifestUriSelector(FSharpFunc<JsonObject, bool> pred)
            {
                this.pred = pred;
            }

            public override FSharpOption<string> Invoke(JsonNode node)
            {
                if (node is JsonObject o && pred.Invoke(o) && o["resourceUri"] is JsonValue v && v.TryGetValue<string>(out string uri) && !string.IsNullOrEmpty(uri))
                    return FSharpOption<string>.Some(uri);
                return null;
            }
        }

        internal static string ManifestFileName(JsonObject o) =>
            o["fileName"] is JsonValue v && v.TryGetValue<string>(out string name) ? name : "";

        internal sealed class EndsWithZipSuffixPredicate : FSharpFunc<string, bool>
        {
            internal static readonly EndsWithZipSuffixPredicate Instance = new EndsWithZipSuffixPredicate();

            public override bool Invoke(string target) =>
                target.EndsWith("-zip", StringComparison.OrdinalIgnoreCase) || target.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
        }

        internal sealed class CanonicalZipNamePredicate : FSharpFunc<JsonObject, bool>
        {
            internal static readonly CanonicalZipNamePredicate Instance = new CanonicalZipNamePredicate();

            public override bool Invoke(JsonObject entry) => ManifestFileName(entry).EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
        }

        internal sealed class CanonicalHtmlNamePredicate : FSharpFunc<JsonObject, bool>
        {
            internal static readonly CanonicalHtmlNamePredicate Instance = new CanonicalHtmlNamePredicate();

            public override bool Invoke(JsonObject entry) => ManifestFileName(entry).EndsWith(".html", StringComparison.OrdinalIgnoreCase);
        }

        internal sealed class AcceptEveryJsonObject : FSharpFunc<JsonObject, bool>
        {
            internal static readonly AcceptEveryJsonObject Instance = new AcceptEveryJsonObject();

            public override bool Invoke(JsonObject entry) => true;
        }
    }
}
