// The background job table of the host: one table of BgJobEntry by job id, the worker that runs
// a tool's work as a job (StartBackgroundJob, the entry point another tool calls with its work),
// the asynchronous verification job (RunVerificationJob) and the job tools (job.get/status,
// job.cancel, job.resume, verify.status of a job).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            /// <summary>The background jobs by job id.</summary>
            internal readonly ConcurrentDictionary<string, HostSerializers.BgJobEntry> bgJobs =
                new ConcurrentDictionary<string, HostSerializers.BgJobEntry>(StringComparer.Ordinal);

            /// <summary>The work of each job by job id, kept so that job.resume can run it again.</summary>
            internal readonly ConcurrentDictionary<string, FSharpFunc<HostSerializers.BgJobEntry, JsonObject>> bgJobWork =
                new ConcurrentDictionary<string, FSharpFunc<HostSerializers.BgJobEntry, JsonObject>>(StringComparer.Ordinal);

            internal int bgJobSeq;

            /// <summary>Finished jobs beyond this many are dropped from the table, oldest first.</summary>
            internal const int bgJobsRetained = 64;

            /// <summary>The principal a job belongs to: the public caller's peer, or "local".</summary>
            internal string jobPrincipal() => this.publicCallerPeer.Value ?? "local";

            /// <summary>
            /// Runs work as a background job of the operation and returns its entry at once (state
            /// QUEUED, then RUNNING). The work gets the entry: its cts token to stop on, and its
            /// progressPct / scansVerified to report. What the work returns becomes the job's
            /// resultSummary (COMPLETED); a cancellation through the entry's token makes the job
            /// CANCELLED, and any other exception FAILED with the error in resultSummary. A
            /// principal with a job still queued or running is refused a second one.
            /// </summary>
            internal FSharpResult<HostSerializers.BgJobEntry, Tuple<string, string>> StartBackgroundJob(string operation, FSharpOption<JsonObject> payloadOpt, string sourceSha256, string jobIdOpt, FSharpFunc<HostSerializers.BgJobEntry, JsonObject> work)
            {
                string principal = jobPrincipal();
                if (this.bgJobs.Any(kv => new ActiveJobForPrincipal(principal).Invoke(kv)))
                    return FSharpResult<HostSerializers.BgJobEntry, Tuple<string, string>>.NewError(Tuple.Create("HOST-E429_JOB_ALREADY_ACTIVE", "A background job of this caller is still running; wait for it (melronor.job.status) or cancel it (melronor.job.cancel)."));
                string jobId = string.IsNullOrWhiteSpace(jobIdOpt) ? $"job-{Interlocked.Increment(ref this.bgJobSeq):D4}" : jobIdOpt.Trim();
                if (this.bgJobs.ContainsKey(jobId))
                    return FSharpResult<HostSerializers.BgJobEntry, Tuple<string, string>>.NewError(Tuple.Create("HOST-E409_JOB_ID_CONFLICT", $"Job '{jobId}' already exists."));
                pruneIdleJobs();
                string now = DateTime.UtcNow.ToString("o");
                var entry = new HostSerializers.BgJobEntry(jobId, operation, this.revision, !string.IsNullOrEmpty(sourceSha256) && string.Equals(sourceSha256, HostSerializers.computeSha256Hex(this.activeSource), StringComparison.Ordinal),
                    sourceSha256 ?? "", "QUEUED", false, 0, 0, false, now, now, null, new CancellationTokenSource(), null, payloadOpt, this.publicCallerPeer.Value == null, principal);
                this.bgJobs[jobId] = entry;
                this.bgJobWork[jobId] = work;
                entry.workerTask = FSharpOption<Task>.Some(Task.Run(() => runJobWorker(entry, work)));
                return FSharpResult<HostSerializers.BgJobEntry, Tuple<string, string>>.NewOk(entry);
            }

            /// <summary>Drops the oldest finished jobs (IdleJobFilter) while the table holds more than bgJobsRetained.</summary>
            internal void pruneIdleJobs()
            {
                if (this.bgJobs.Count < bgJobsRetained) return;
                foreach (var kv in this.bgJobs.Where(IdleJobFilter.Instance.Invoke).OrderBy(kv => kv.Value.updatedAt, StringComparer.Ordinal).Take(this.bgJobs.Count - bgJobsRetained + 1).ToList())
                {
                    this.bgJobs.TryRemove(kv.Key, out _);
                    this.bgJobWork.TryRemove(kv.Key, out _);
                }
            }

            internal void runJobWorker(HostSerializers.BgJobEntry entry, FSharpFunc<HostSerializers.BgJobEntry, JsonObject> work)
            {
                var publicErrorDetail = new FSharpRef<FSharpOption<JsonObject>>(null);
                if (entry.cts.IsCancellationRequested)
                {
                    RejectCancelledJob<JsonObject>(this, entry, publicErrorDetail, "HOST-E499_JOB_CANCELLED", $"Job '{entry.jobId}' was cancelled before it started.", false);
                    return;
                }
                entry.state = "RUNNING";
                entry.updatedAt = DateTime.UtcNow.ToString("o");
                try
                {
                    JsonObject result = work.Invoke(entry);
                    if (string.Equals(entry.state, "CANCELLED") || string.Equals(entry.state, "OBSOLETE")) return;
                    if (entry.cts.IsCancellationRequested)
                    {
                        RejectCancelledJob<JsonObject>(this, entry, publicErrorDetail, "HOST-E499_JOB_CANCELLED", $"Job '{entry.jobId}' was cancelled after {entry.scansVerified} scans.", false);
                        return;
                    }
                    entry.resultSummary = FSharpOption<JsonObject>.Some(result);
                    finishVerifyJobState(entry, true, false);
                }
                catch (Exception ex) when (ex is OperationCanceledException && entry.cts.IsCancellationRequested)
                {
                    RejectCancelledJob<JsonObject>(this, entry, publicErrorDetail, "HOST-E499_JOB_CANCELLED", $"Job '{entry.jobId}' was cancelled after {entry.scansVerified} scans.", false);
                }
                catch (Exception ex)
                {
                    JsonObject error;
                    if (ex is RunInputRejected rejected) error = rejected.Detail.DeepClone().AsObject();
                    else if (ex is HostMcpSpecs.HostStaticValidationException invalid)
                    {
                        var diags = invalid.Diagnostics ?? FSharpList<Diagnostic>.Empty;
                        error = HostSerializers.buildStaticErrorObject(ListModule.Filter<Diagnostic>(ErrorDiagnosticPredicate2.Instance, diags), diags);
                    }
                    else error = new JsonObject { ["code"] = "HOST-E500_OPERATION_FAILED", ["message"] = ex.Message };
                    entry.resultSummary = FSharpOption<JsonObject>.Some(new JsonObject { ["jobId"] = entry.jobId, ["error"] = error });
                    finishVerifyJobState(entry, false, false);
                }
            }

            /// <summary>The public view of a job (FillJobResultJson), with its result once it has one.</summary>
            internal JsonObject jobResultJson(HostSerializers.BgJobEntry entry)
            {
                var result = new JsonObject();
                FillJobResultJson(this, result, entry);
                return result;
            }

            /// <summary>The job the payload's jobId names, or the HOST-E404_JOB_NOT_FOUND refusal.</summary>
            internal FSharpResult<HostSerializers.BgJobEntry, Tuple<string, string>> findJob(FSharpOption<JsonObject> payloadOpt, string op)
            {
                string jobId = firstPayloadString(payloadOpt, "jobId", "job_id");
                if (jobId.Length == 0)
                    return FSharpResult<HostSerializers.BgJobEntry, Tuple<string, string>>.NewError(Tuple.Create("HOST-E422_MISSING_ARGUMENT", $"{op} requires jobId."));
                if (!this.bgJobs.TryGetValue(jobId, out var entry))
                    return FSharpResult<HostSerializers.BgJobEntry, Tuple<string, string>>.NewError(Tuple.Create("HOST-E404_JOB_NOT_FOUND", $"Background job '{jobId}' is unknown; melronor.verify.run with async=true returns the jobId to use."));
                return FSharpResult<HostSerializers.BgJobEntry, Tuple<string, string>>.NewOk(entry);
            }

            /// <summary>
            /// The idempotency key of a call that the spec requires one for; a call without it is
            /// refused; a repeated key gives the first answer again, or a conflict for another payload.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> withIdempotencyKey(string op, FSharpOption<JsonObject> payloadOpt, Func<FSharpResult<JsonObject, Tuple<string, string>>> call)
            {
                if (HostProposeEngine.getIdempotencyKey(payloadOpt) == null)
                    return Fail("HOST-E422_MISSING_ARGUMENT", $"{op} requires idempotency_key.");
                return this.onceByIdempotencyKey(op, payloadOpt, call);
            }

            /// <summary>melronor.job.status / job.get / verify.status of a job: the job's public view.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> jobStatusResult(string op, FSharpOption<JsonObject> payloadOpt)
            {
                var found = findJob(payloadOpt, op);
                if (found.IsError) return Fail(found.ErrorValue.Item1, found.ErrorValue.Item2);
                return Ok(jobResultJson(found.ResultValue));
            }

            /// <summary>
            /// melronor.job.cancel: asks a queued or running job to stop and waits briefly for its
            /// worker; a job that has already ended is reported as it is.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> jobCancelResult(FSharpOption<JsonObject> payloadOpt)
            {
                var found = findJob(payloadOpt, "melronor.job.cancel");
                if (found.IsError) return Fail(found.ErrorValue.Item1, found.ErrorValue.Item2);
                HostSerializers.BgJobEntry entry = found.ResultValue;
                if (string.Equals(entry.state, "RUNNING") || string.Equals(entry.state, "QUEUED"))
                {
                    entry.cancelRequested = true;
                    entry.updatedAt = DateTime.UtcNow.ToString("o");
                    entry.cts.Cancel();
                    if (entry.workerTask != null) entry.workerTask.Value.Wait(TimeSpan.FromSeconds(5));
                }
                return Ok(jobResultJson(entry));
            }

            /// <summary>
            /// melronor.job.resume: a cancelled, failed or partial job runs its work again under the
            /// same job id; a queued, running or completed job is reported as it is. Without async
            /// the call waits for the resumed job to end.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> jobResumeResult(FSharpOption<JsonObject> payloadOpt)
            {
                var found = findJob(payloadOpt, "melronor.job.resume");
                if (found.IsError) return Fail(found.ErrorValue.Item1, found.ErrorValue.Item2);
                HostSerializers.BgJobEntry old = found.ResultValue;
                if (string.Equals(old.state, "RUNNING") || string.Equals(old.state, "QUEUED") || string.Equals(old.state, "COMPLETED")
                    || !this.bgJobWork.TryGetValue(old.jobId, out var work))
                    return Ok(jobResultJson(old));
                this.bgJobs.TryRemove(old.jobId, out _);
                var started = StartBackgroundJob(old.operation, old.requestPayload, old.sourceSha256, old.jobId, work);
                if (started.IsError)
                {
                    this.bgJobs[old.jobId] = old;
                    return Fail(started.ErrorValue.Item1, started.ErrorValue.Item2);
                }
                HostSerializers.BgJobEntry entry = started.ResultValue;
                if (!payloadBool(payloadOpt, "async", false)) entry.workerTask.Value.Wait();
                var result = jobResultJson(entry);
                result["resumed"] = JsonValue.Create(true);
                return Ok(result);
            }

            /// <summary>
            /// melronor.verify.run with async=true: the verification as a background job
            /// (RunVerificationJob) of up to 360000 scans; the answer is the queued job. Its result
            /// carries the verdict and guard inputs of a synchronous run, shaped by the same
            /// options (applyVerifyOptions).
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> verifyJobResult(FSharpOption<JsonObject> payloadOpt)
            {
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                string src = analyzed.Item1;
                SdfDocument sdf = analyzed.Item2;
                ControlProjectIr ir = this.applyInputSnapshot(payloadOpt, analyzed.Item5);
                var inputs = this.resolveRunInputs(payloadOpt, ir);
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                FSharpOption<int> scansOpt = p["scans"] is JsonValue sv && sv.TryGetValue<int>(out int requested) ? FSharpOption<int>.Some(requested) : null;
                FSharpOption<IrApiRound> repeatRound = scansOpt != null || !inputs.Item1.IsEmpty ? null : RuntimeEngine.defaultRepeatRound(ir);
                int scans = scansOpt != null ? Math.Max(1, Math.Min(360000, scansOpt.Value)) : defaultVerificationScanBudget(ir, repeatRound);
                bool clamped = scansOpt != null && scans != scansOpt.Value;
                int rtScans = ReadIntOrDefault(p, "rtScans", 10000);
                FSharpOption<int> targetCt = HostProposeEngine.getTargetCtMs(payloadOpt);
                string verbosity = firstPayloadString(payloadOpt, "verbosity");
                string view = firstPayloadString(payloadOpt, "view", "resultView");
                string runSpecHash = HostSerializers.computeSha256Hex(src + "\n" + (p.ToJsonString()));
                string sourceSha = HostSerializers.computeSha256Hex(src);
                var work = FuncConvert.FromFunc<HostSerializers.BgJobEntry, JsonObject>(entry =>
                {
                    var publicErrorDetail = new FSharpRef<FSharpOption<JsonObject>>(null);
                    var run = RunVerificationJob(this, false, false, src, sdf, analyzed.Item3, ir, inputs.Item2, inputs.Item4, inputs.Item3, inputs.Item1, repeatRound,
                        scans, clamped, scans, verbosity, view, null, null, null, null, rtScans, targetCt, false, entry.jobId, null, runSpecHash, null,
                        entry.cts, entry, new FSharpRef<bool>(false), publicErrorDetail, null);
                    if (run.IsChoice2Of2) return entry.resultSummary != null ? entry.resultSummary.Value : new JsonObject();
                    JsonObject result = ((FSharpChoice<JsonObject, Tuple<string, string, string>>.Choice1Of2)run).Item;
                    var guarded = HostSerializers.serializeGuardInputsAndApplyOverride(ir, result["evidenceStatus"]?.GetValue<string>() ?? "");
                    result["guardInputs"] = guarded.Item1;
                    result["evidenceStatus"] = JsonValue.Create(guarded.Item3);
                    result["verdict"] = JsonValue.Create(verdictOf(guarded.Item3));
                    var shaped = this.applyVerifyOptions(payloadOpt, ir, result);
                    if (shaped.IsError) throw new RunInputRejected(new JsonObject { ["code"] = shaped.ErrorValue.Item1, ["message"] = shaped.ErrorValue.Item2 });
                    return shaped.ResultValue;
                });
                var started = StartBackgroundJob("melronor.verify.run", payloadOpt, sourceSha, firstPayloadString(payloadOpt, "jobId"), work);
                if (started.IsError) return Fail(started.ErrorValue.Item1, started.ErrorValue.Item2);
                JsonObject answer = jobResultJson(started.ResultValue);
                answer["scans"] = JsonValue.Create(scans);
                answer["scansBudgetClamped"] = JsonValue.Create(clamped);
                return Ok(answer);
            }
        }
    }
}
