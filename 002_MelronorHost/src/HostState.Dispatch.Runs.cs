// The run, simulation, trace, plan, service report, optimizer, audit and telemetry tools, and the
// verify.run options (targetCtMs, verbosity, fields). The simulation run is the HMI
// operator session of 012 (OperatorSession Step/Command over the MILS engine): run.create and
// run.command are the deprecated names of sim.step, and run.get / trace.read read the same run.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Melronor.Core;
using Melronor.Export.Abstractions;
using Melronor.Export.HmiScada;
using Melronor.Export.Registry;
using Melronor.Export.TimingSafetyDiag;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// The host's simulation run: its operator session, the source it was built from and its
        /// status (READY, RUNNING, PAUSED, STOPPED). While RUNNING a loop steps the session once
        /// per scan period until the run is paused, stopped or reset.
        /// </summary>
        internal sealed class HostSimRun
        {
            internal readonly string runId;
            internal readonly string source;
            internal readonly HostHmi.HmiSession session;
            internal readonly string createdAt;
            internal readonly object gate = new object();
            internal string status = "READY";
            internal CancellationTokenSource loopCts;
            internal int requestSeq;

            /// <summary>The works the request's externalStimulus starts, by the run's scan index.</summary>
            internal FSharpMap<int, FSharpSet<string>> stimulus = MapModule.Empty<int, FSharpSet<string>>();

            /// <summary>The scan the kernel refused last and why (its Blocked outcome), as melronor-mils/1 reports it; null while the run goes on.</summary>
            internal JsonObject blocked;

            /// <summary>The command works of the other active systems' default rounds, requested in turn.</summary>
            internal readonly List<string> pendingCommands = new List<string>();

            /// <summary>The request's inputSnapshot the run was made with (a reset keeps it).</summary>
            internal FSharpOption<JsonObject> snapshotPayload;

            internal HostSimRun(string runId, string source, HostHmi.HmiSession session)
            {
                this.runId = runId;
                this.source = source;
                this.session = session;
                this.createdAt = DateTime.UtcNow.ToString("o");
            }

            internal int Scan => session.operatorSession.Mils.Scans;

            /// <summary>Whether the origin flow is done (IsOriginFlowSatisfied, as verify.run admits rounds).</summary>
            internal bool OriginDone
            {
                get
                {
                    ControlProjectIr ir = session.operatorSession.ir;
                    FSharpMap<string, IrWork> byId = MapModule.OfSeq(ir.Works.Select(w => Tuple.Create(w.Id, w)));
                    return RuntimeEngine.IsOriginFlowSatisfied(ir, ir.Works.Any(w => w.IsOriginWork), new FSharpSet<string>(ir.OriginEntryWorkIds), RuntimeEngine.CollectWatchedWorkIds(ir, byId, null), session.operatorSession.mils.state);
                }
            }
        }

        public partial class HostState
        {
            internal HostSimRun simRun;
            internal int simRunSeq;
            internal int telemetrySeq;

            /// <summary>The operations this host ran, oldest first (at most auditCapacity).</summary>
            internal readonly ConcurrentQueue<JsonObject> auditLog = new ConcurrentQueue<JsonObject>();
            internal long auditSeq;
            internal const int auditCapacity = 1000;

            internal static readonly string[] simCommands = { "step", "reset", "run", "pause", "start", "stop" };

            /// <summary>Records one dispatched operation with its outcome in the audit log; the envelope is returned as is.</summary>
            internal JsonObject recordAudit(string op, string reqId, JsonObject envelope)
            {
                var entry = new JsonObject
                {
                    ["seq"] = Interlocked.Increment(ref this.auditSeq),
                    ["at"] = DateTimeOffset.UtcNow.ToString("o"),
                    ["operation"] = op,
                    ["requestId"] = reqId,
                    ["status"] = envelope["status"]?.GetValue<string>() ?? "",
                };
                if (envelope["error"] is JsonObject err && err["code"] is JsonValue code) entry["errorCode"] = code.DeepClone();
                this.auditLog.Enqueue(entry);
                while (this.auditLog.Count > auditCapacity) this.auditLog.TryDequeue(out _);
                return envelope;
            }

            /// <summary>melronor.audit.query: the newest audit entries first, optionally those whose operation contains operationFilter.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> auditQueryResult(FSharpOption<JsonObject> payloadOpt)
            {
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                int limit = Math.Max(1, Math.Min(auditCapacity, ReadIntOrDefault(p, "limit", 50)));
                string filter = firstPayloadString(payloadOpt, "operationFilter");
                var entries = this.auditLog.ToArray().Reverse()
                    .Where(e => filter.Length == 0 || e["operation"].GetValue<string>().IndexOf(filter, StringComparison.Ordinal) >= 0)
                    .ToList();
                var result = new JsonObject();
                result["total"] = JsonValue.Create(entries.Count);
                result["entries"] = new JsonArray(entries.Take(limit).Select(e => (JsonNode)e.DeepClone()).ToArray());
                return Ok(result);
            }

            /// <summary>A new simulation run of the request's source (the active project when none is given), at scan 0.</summary>
            internal HostSimRun newSimRun(FSharpOption<JsonObject> payloadOpt)
            {
                string source = this.resolveRequestSourceAndAnalyze(payloadOpt, false).Item1;
                return withSnapshot(newSimRunOf(source), payloadOpt);
            }

            internal HostSimRun withSnapshot(HostSimRun run, FSharpOption<JsonObject> payloadOpt)
            {
                run.snapshotPayload = payloadOpt;
                // The payload's inputSnapshot (read as verify.run reads it, applyInputSnapshot)
                // holds its variables and inputs at their values in the run.
                OperatorSession op = run.session.operatorSession;
                // A work's or call's own sensor input the inputSnapshot names is held in the IR
                // the run's kernel steps, whose sensing steps read it.
                FSharpMap<string, ScalarValue> sensors = MapModule.Empty<string, ScalarValue>();
                if (payloadOpt != null && payloadOpt.Value["inputSnapshot"] is JsonObject snapshot)
                {
                    var rest = (JsonObject)payloadOpt.Value.DeepClone();
                    foreach (var kv in snapshot)
                    {
                        string key = SensorInputKey(op.ir, kv.Key);
                        if (key == null) continue;
                        sensors = sensors.Add(key, SnapshotScalar(kv.Key, kv.Value));
                        ((JsonObject)rest["inputSnapshot"]).Remove(kv.Key);
                    }
                    payloadOpt = FSharpOption<JsonObject>.Some(rest);
                }
                ControlProjectIr ir = this.applyInputSnapshot(payloadOpt, op.ir);
                op.Mils.ir = RuntimeEngine.withInputSnapshot(ir, MapModule.Fold(HostProductionSils.EnvironmentAccumulator.Instance, ir.InputSnapshot, sensors));
                foreach (var kv in ir.InputSnapshot)
                {
                    FSharpOption<IrScopedVariable> variable = op.ResolveVariable(kv.Key);
                    if (variable != null) op.WriteVariable(variable.Value, kv.Value);
                    else op.SetInput(kv.Key, kv.Value);
                }
                return run;
            }

            internal HostSimRun newSimRunOf(string source)
            {
                HostHmi.HmiSession session = HostHmi.createSessionRetaining(MilsFrameRetention.RetainAll, source, "auto");
                // A run requests and admits the api of every active system, as verify.run runs their rounds.
                session.operatorSession.controllerApis = session.plan.Apis;
                return new HostSimRun($"run-{Interlocked.Increment(ref this.simRunSeq):D4}", source, session);
            }

            internal static bool namesOtherSource(FSharpOption<JsonObject> payloadOpt, HostSimRun run) =>
                firstPayloadString(payloadOpt, "source").Length > 0
                && !string.Equals(payloadOpt.Value["source"].GetValue<string>(), run.source, StringComparison.Ordinal);

            /// <summary>
            /// Adds the payload's externalStimulus (read as verify.run reads it, resolveRunInputs,
            /// against the run's IR) to the run's stimulus; a bad one refuses the request. One that
            /// omits scan 0 keeps the project's own scan-0 start (RuntimeEngine.resolveStimulus).
            /// </summary>
            internal void takeStimulus(HostSimRun run, FSharpOption<JsonObject> payloadOpt)
            {
                ControlProjectIr ir = run.session.operatorSession.ir;
                FSharpMap<int, FSharpSet<string>> given = this.resolveRunInputs(payloadOpt, ir).Item1;
                // With the project's own start the other active systems' default rounds follow in turn.
                if (!given.IsEmpty && !given.ContainsKey(0) && !run.stimulus.ContainsKey(0) && run.Scan == 0) run.pendingCommands.AddRange(otherDefaultCommands(run));
                if (!given.IsEmpty && !run.stimulus.ContainsKey(0)) given = RuntimeEngine.resolveStimulus(ir, given);
                foreach (var kv in given)
                    run.stimulus = run.stimulus.Add(kv.Key, kv.Value);
            }

            /// <summary>The command works of the other active systems' default command groups (defaultCommandGroups), which a run requests in turn.</summary>
            internal static IEnumerable<string> otherDefaultCommands(HostSimRun run) =>
                RuntimeEngine.defaultCommandGroups(run.session.operatorSession.ir).SelectMany(g => g.tokenlessApis.Concat(g.productApis)).Where(r => r.SystemName != run.session.plan.Controller).Select(r => r.CommandWorkId);

            /// <summary>
            /// One scan of the run, the works its stimulus names for this scan started in it as a
            /// round starts (its model starts taken by the scan's step). A request the session queued
            /// while its API's round ran finds that round rewound once it is over and its command
            /// work has handed its finish on, as verify.run starts a queued round.
            /// </summary>
            internal static void stepRun(HostSimRun run)
            {
                int scan = run.Scan;
                OperatorSession op = run.session.operatorSession;
                // The origin flow starts at scan 0; the works of a stimulus given before it is done
                // wait for it, as verify.run holds its rounds (ORIGIN_FLOW_NOT_READY_FOR_AUTO).
                if (scan == 0 && !op.ir.OriginEntryWorkIds.IsEmpty)
                {
                    foreach (string work in op.ir.OriginEntryWorkIds) op.pendingModelStarts.Add(work);
                    op.modelPreviewActive = true;
                }
                void wait(int at)
                {
                    if (run.stimulus.ContainsKey(at + 1)) wait(at + 1);
                    run.stimulus = run.stimulus.Add(at + 1, run.stimulus[at]).Remove(at);
                }
                FSharpOption<FSharpSet<string>> starts = MapModule.TryFind(scan, run.stimulus);
                if (starts != null && !run.OriginDone) wait(scan);
                else if (starts != null) startRound(run, starts.Value);
                // The other active systems' default rounds are requested one after the other once no
                // round runs or waits, as verify.run runs its default command groups.
                if (run.pendingCommands.Count > 0 && op.running() == null && !SeqModule.Exists(PlantFeatures.ApiRequestFilters.IsRequestedOrQueued.Instance, op.requests) && run.OriginDone)
                {
                    startRound(run, SetModule.Singleton(run.pendingCommands[0]));
                    run.pendingCommands.RemoveAt(0);
                }
                foreach (IrApiRound r in ListModule.Append(op.ir.ApiRounds, op.ir.ProductApiRounds))
                {
                    FSharpOption<HmiApiBinding> api = ListModule.TryFind(new PlantFeatures.ApiRequestFilters.ApiBindingMatcher(r.ApiName), op.controllerApis);
                    if (api != null && op.waitingOf(api.Value) != null && op.liveOf(api.Value) == null && !RuntimeEngine.handingOn(op.ir, op.mils.state, r.CommandWorkId)) op.mils.state = RuntimeEngine.rewoundRound(op.ir, op.mils.state, r);
                }
                if (run.Scan == scan)
                {
                    FSharpOption<string> blocked = run.session.operatorSession.Step().Blocked;
                    run.blocked = blocked == null ? null : new JsonObject { ["scan"] = scan, ["message"] = blocked.Value };
                }
            }

            /// <summary>Stops the run's stepping loop, if one is running.</summary>
            internal static void stopRunLoop(HostSimRun run)
            {
                CancellationTokenSource cts = run.loopCts;
                run.loopCts = null;
                if (cts != null) cts.Cancel();
            }

            /// <summary>Steps the run once per scan period until its loop is cancelled.</summary>
            internal static void startRunLoop(HostSimRun run)
            {
                if (run.loopCts != null) return;
                var cts = new CancellationTokenSource();
                run.loopCts = cts;
                int period = Math.Max(1, run.session.operatorSession.Period);
                Task.Run(async () =>
                {
                    while (!cts.IsCancellationRequested)
                    {
                        lock (run.gate)
                        {
                            if (cts.IsCancellationRequested) break;
                            stepRun(run);
                        }
                        try { await Task.Delay(period, cts.Token); } catch (OperationCanceledException) { break; }
                    }
                });
            }

            /// <summary>
            /// Starts a round: the controller's first API, then its other APIs of the default
            /// command groups (the other active systems' in turn), are requested when the model declares one, else each declared
            /// entry work is started.
            /// Given the works of a stimulus, the
            /// API of each named command work is requested (its finished round rewound first, as
            /// verify.run does) and each other named work is started.
            /// </summary>
            internal static JsonArray startRound(HostSimRun run, FSharpSet<string> stimulus = null)
            {
                var receipts = new JsonArray();
                HostHmi.HmiSession hmi = run.session;
                OperatorSession op = hmi.operatorSession;
                string id = $"{run.runId}-start-{++run.requestSeq}";
                void request(string api, string requestId)
                {
                    var invoked = op.Invoke(api, requestId, "", "panel");
                    // The works after the round's own run on as verify.run runs them (a model execution).
                    op.modelPreviewActive = op.modelPreviewActive || invoked.Item1.Status != "REJECTED";
                    receipts.Add((JsonNode)new JsonObject { ["kind"] = "API_REQUEST", ["api"] = api, ["requestId"] = requestId, ["status"] = invoked.Item1.Status });
                }
                FSharpOption<HmiApiBinding> api = ListModule.TryFind(new HostHmi.ControllerBindingMatcher(hmi), hmi.plan.Apis);
                FSharpOption<string> command = api == null ? null : op.commandIr(api.Value);
                if (stimulus == null && command != null && !run.OriginDone)
                {
                    // Before the origin flow is done the round waits for it, as a stimulus does.
                    FSharpOption<FSharpSet<string>> given = MapModule.TryFind(run.Scan, run.stimulus);
                    run.stimulus = run.stimulus.Add(run.Scan, given == null ? SetModule.Singleton(command.Value) : given.Value.Add(command.Value));
                    return receipts;
                }
                if (stimulus == null && api != null)
                {
                    // The controller's other default command groups (defaultCommandGroups) run too, as
                    // verify.run runs them: the session queues each while another round runs; those
                    // of the other active systems wait their turn in the run (pendingCommands).
                    request(api.Value.Name, id);
                    foreach (RuntimeEngine.DefaultCmdGroup g in RuntimeEngine.defaultCommandGroups(op.ir))
                        foreach (IrApiRound r in g.tokenlessApis.Concat(g.productApis).Where(r => r.ApiName != api.Value.Name && r.SystemName == hmi.plan.Controller))
                            if (ListModule.TryFind(new PlantFeatures.ApiRequestFilters.ApiBindingMatcher(r.ApiName), op.controllerApis) != null) request(r.ApiName, $"{id}-{r.ApiName}");
                    run.pendingCommands.AddRange(otherDefaultCommands(run));
                    return receipts;
                }
                foreach (IrApiRound r in ListModule.Append(op.ir.ApiRounds, op.ir.ProductApiRounds).Where(r => stimulus != null && stimulus.Contains(r.CommandWorkId)).ToList())
                {
                    if (op.running() == null) op.mils.state = RuntimeEngine.rewoundRound(op.ir, op.mils.state, r);
                    request(r.ApiName, $"{id}-{r.ApiName}");
                    stimulus = stimulus.Remove(r.CommandWorkId);
                }
                // The other works of a stimulus start together in the run's scan, as verify.run
                // starts them (a preview each would take its scan alone and refuse while one is Going).
                if (stimulus != null)
                {
                    foreach (string work in stimulus) op.pendingModelStarts.Add(work);
                    op.modelPreviewActive = op.modelPreviewActive || !stimulus.IsEmpty;
                    return receipts;
                }
                foreach (string entry in hmi.preparation.EntryWorkIdList)
                    receipts.Add((JsonNode)HostHmi.receiptJson(op.ModelStart(id, entry)));
                return receipts;
            }

            /// <summary>The public view of a run: id, status, scan, the operator lamps and the full frame of the current scan.</summary>
            internal JsonObject simRunJson(HostSimRun run)
            {
                HostHmi.HmiSession hmi = run.session;
                var result = new JsonObject();
                result["runId"] = JsonValue.Create(run.runId);
                result["status"] = JsonValue.Create(run.status);
                result["executionScope"] = JsonValue.Create("SILS_SANDBOX");
                result["physicalExecution"] = JsonValue.Create("NOT_RUN");
                result["createdAt"] = JsonValue.Create(run.createdAt);
                result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(run.source));
                lock (run.gate)
                {
                    result["scan"] = JsonValue.Create(run.Scan);
                    result["scanPeriodMs"] = JsonValue.Create(hmi.operatorSession.Period);
                    result["mode"] = JsonValue.Create(hmi.operatorSession.Mode);
                    result["lamps"] = HostHmi.lampsJson(hmi);
                    result["frame"] = HostMils.frameToJson(hmi.preparation.DisplayedIdMap, hmi.preparation.EdgesByIndexMap, hmi.operatorSession.Mils.FullFrame(FSharpList<int>.Empty));
                    if (run.blocked != null) result["blocked"] = run.blocked.DeepClone();
                }
                return result;
            }

            /// <summary>
            /// Applies one simulation command to the host's run: step (scans scans, default 1),
            /// run (steps every scan period), pause, start (a round, then run), stop (cancel the
            /// round, then pause) or reset (a new run of the same source at scan 0).
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> applySimCommand(HostSimRun run, string command, FSharpOption<JsonObject> payloadOpt)
            {
                if (!simCommands.Contains(command))
                    return Fail("HOST-E422_INVALID_ARGUMENT", $"command must be one of {string.Join(", ", simCommands)}.");
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                JsonArray receipts = null;
                switch (command)
                {
                    case "reset":
                        stopRunLoop(run);
                        FSharpMap<int, FSharpSet<string>> stimulus = run.stimulus;
                        run = withSnapshot(newSimRunOf(run.source), run.snapshotPayload);
                        run.stimulus = stimulus;
                        this.simRun = run;
                        break;
                    case "step":
                    {
                        int scans = Math.Max(1, Math.Min(100000, ReadIntOrDefault(p, "scans", 1)));
                        lock (run.gate)
                        {
                            for (int i = 0; i < scans; i++) stepRun(run);
                        }
                        break;
                    }
                    case "run":
                        run.status = "RUNNING";
                        startRunLoop(run);
                        break;
                    case "start":
                        lock (run.gate) { receipts = startRound(run); }
                        run.status = "RUNNING";
                        startRunLoop(run);
                        break;
                    case "pause":
                        stopRunLoop(run);
                        run.status = "PAUSED";
                        break;
                    case "stop":
                        stopRunLoop(run);
                        lock (run.gate)
                        {
                            receipts = new JsonArray((JsonNode)HostHmi.applyOperatorStep(run.session, new JsonObject { ["kind"] = "CANCEL_ROUND", ["id"] = $"{run.runId}-stop-{++run.requestSeq}" }));
                        }
                        run.status = "STOPPED";
                        break;
                }
                JsonObject result = simRunJson(run);
                result["command"] = JsonValue.Create(command);
                if (receipts != null) result["receipts"] = receipts;
                return Ok(result);
            }

            /// <summary>
            /// melronor.sim.step (and its older names run.create / run.command): the command
            /// (default step) applied to the host's run; a run is made first when there is none or
            /// the request names another source. run.create always starts a new run.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> simStepResult(string op, FSharpOption<JsonObject> payloadOpt)
            {
                string command = firstPayloadString(payloadOpt, "command");
                bool create = string.Equals(op, "melronor.run.create");
                if (command.Length == 0) command = create ? "" : "step";
                HostSimRun run = this.simRun;
                if (create || run == null || namesOtherSource(payloadOpt, run))
                {
                    HostSimRun fresh = newSimRun(payloadOpt);
                    takeStimulus(fresh, payloadOpt);
                    if (run != null) stopRunLoop(run);
                    run = fresh;
                    this.simRun = run;
                }
                else takeStimulus(run, payloadOpt);
                if (command.Length == 0) return Ok(simRunJson(run));
                return applySimCommand(run, command, payloadOpt);
            }

            /// <summary>melronor.sim.reset: the host's run back at scan 0 (a new run of its source).</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> simResetResult(FSharpOption<JsonObject> payloadOpt)
            {
                HostSimRun run = this.simRun ?? newSimRun(null);
                var result = applySimCommand(run, "reset", null);
                string reason = firstPayloadString(payloadOpt, "reason");
                if (result.IsOk && reason.Length > 0) result.ResultValue["reason"] = JsonValue.Create(reason);
                return result;
            }

            /// <summary>
            /// The run run.get and trace.read read: the host's run, or, when there is none or the
            /// request names another source (or its own with an inputSnapshot or scans), a
            /// stateless run of that source stepped scans scans (default 20).
            /// </summary>
            internal HostSimRun readableRun(FSharpOption<JsonObject> payloadOpt)
            {
                HostSimRun run = this.simRun;
                if (run != null && !namesOtherSource(payloadOpt, run) && (firstPayloadString(payloadOpt, "source").Length == 0 || payloadOpt.Value["inputSnapshot"] == null && payloadOpt.Value["scans"] == null)) return run;
                run = newSimRun(payloadOpt);
                run.status = "STATELESS";
                takeStimulus(run, payloadOpt);
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                int scans = Math.Max(1, Math.Min(100000, ReadIntOrDefault(p, "scans", 20)));
                lock (run.gate)
                {
                    // A stimulus keyed "0" replaces the scan-0 start of the round.
                    if (!run.stimulus.ContainsKey(0)) startRound(run);
                    for (int i = run.Scan; i < scans; i++) stepRun(run);
                }
                return run;
            }

            /// <summary>
            /// The run's trace frames within fromScan..toScan (scan alone picks one scan), their
            /// works narrowed to workIds (a work id, or its last dotted segments) when given.
            /// </summary>
            internal static JsonArray traceFrames(HostSimRun run, FSharpOption<JsonObject> payloadOpt)
            {
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                string[] workIds = p["workIds"] is JsonArray ids ? ids.Select(i => i is JsonValue v && v.TryGetValue<string>(out string w) ? w.Trim() : "").Where(w => w.Length > 0).ToArray() : new string[0];
                int from = ReadIntOrDefault(p, "fromScan", p["scan"] != null ? ReadIntOrDefault(p, "scan", 0) : 0);
                int to = ReadIntOrDefault(p, "toScan", p["scan"] != null && p["fromScan"] == null ? from : int.MaxValue);
                JsonObject trace;
                lock (run.gate) { trace = HostHmi.sessionTraceJson(run.session, run.runId); }
                var frames = new JsonArray();
                foreach (JsonNode f in trace["frames"].AsArray())
                {
                    int scan = f?["scan"] is JsonValue s && s.TryGetValue<int>(out int v) ? v : -1;
                    if (scan < from || scan > to) continue;
                    JsonObject frame = f.DeepClone().AsObject();
                    if (workIds.Length > 0)
                    {
                        var kept = frame["works"].AsArray().Where(w => workIds.Any(id => string.Equals(w["workId"].GetValue<string>(), id) || w["workId"].GetValue<string>().EndsWith("." + id, StringComparison.Ordinal)))
                            .Select(w => w.DeepClone()).ToArray();
                        frame["works"] = new JsonArray(kept);
                    }
                    frames.Add(frame);
                }
                return frames;
            }

            /// <summary>melronor.run.get: the run's state (scan, status, lamps, frame), and the frame at scan when one is asked.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> runGetResult(FSharpOption<JsonObject> payloadOpt)
            {
                HostSimRun run = readableRun(payloadOpt);
                JsonObject result = simRunJson(run);
                if (payloadOpt != null && payloadOpt.Value["scan"] is JsonValue sv && sv.TryGetValue<int>(out int scan))
                {
                    // The trace holds a frame where the state changed: the one in force at scan
                    // is the last frame at or before it.
                    JsonArray upTo = traceFrames(run, FSharpOption<JsonObject>.Some(new JsonObject { ["fromScan"] = 0, ["toScan"] = scan }));
                    result["scanFrame"] = upTo.Count > 0 ? upTo[upTo.Count - 1].DeepClone() : null;
                }
                return Ok(result);
            }

            /// <summary>melronor.trace.read: the run's MILS trace, within fromScan..toScan.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> traceReadResult(FSharpOption<JsonObject> payloadOpt)
            {
                HostSimRun run = readableRun(payloadOpt);
                var result = new JsonObject();
                result["runId"] = JsonValue.Create(run.runId);
                result["status"] = JsonValue.Create(run.status);
                result["schema"] = JsonValue.Create("melronor-mils/1");
                result["scan"] = JsonValue.Create(run.Scan);
                if (run.blocked != null) result["blocked"] = run.blocked.DeepClone();
                JsonArray frames = traceFrames(run, payloadOpt);
                result["frameCount"] = JsonValue.Create(frames.Count);
                result["frames"] = frames;
                return Ok(result);
            }

            /// <summary>
            /// melronor.telemetry.subscribe: a subscription to the run's telemetry, answered with
            /// its current samples (run status and scan, each work's phase, the active jobs),
            /// those whose topic starts with topicFilter.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> telemetrySubscribeResult(FSharpOption<JsonObject> payloadOpt)
            {
                string filter = firstPayloadString(payloadOpt, "topicFilter");
                var samples = new List<Tuple<string, JsonNode>>();
                HostSimRun run = this.simRun;
                if (run != null)
                {
                    JsonObject view = simRunJson(run);
                    samples.Add(Tuple.Create("run.status", (JsonNode)JsonValue.Create(run.status)));
                    samples.Add(Tuple.Create("run.scan", view["scan"].DeepClone()));
                    foreach (JsonNode w in view["frame"]["works"].AsArray())
                        samples.Add(Tuple.Create("work." + w["workId"].GetValue<string>() + ".phase", w["phase"]?.DeepClone()));
                }
                samples.Add(Tuple.Create("jobs.active", (JsonNode)JsonValue.Create(this.bgJobs.Count(kv => string.Equals(kv.Value.state, "RUNNING") || string.Equals(kv.Value.state, "QUEUED")))));
                var arr = new JsonArray();
                foreach (var s in samples.Where(s => filter.Length == 0 || s.Item1.StartsWith(filter, StringComparison.Ordinal)))
                    arr.Add((JsonNode)new JsonObject { ["topic"] = s.Item1, ["value"] = s.Item2 });
                var result = new JsonObject();
                result["subscriptionId"] = JsonValue.Create($"telemetry-{Interlocked.Increment(ref this.telemetrySeq):D4}");
                result["runId"] = run == null ? null : JsonValue.Create(run.runId);
                result["topicFilter"] = JsonValue.Create(filter);
                result["samples"] = arr;
                return Ok(result);
            }

            /// <summary>Runs the work as a background job when the payload asks for async, else at once.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> maybeAsync(string op, FSharpOption<JsonObject> payloadOpt, Func<FSharpResult<JsonObject, Tuple<string, string>>> work)
            {
                if (!payloadBool(payloadOpt, "async", false)) return work();
                string sha = firstPayloadString(payloadOpt, "source").Length > 0 ? HostSerializers.computeSha256Hex(payloadOpt.Value["source"].GetValue<string>()) : HostSerializers.computeSha256Hex(this.activeSource);
                var started = StartBackgroundJob(op, payloadOpt, sha, null, FuncConvert.FromFunc<HostSerializers.BgJobEntry, JsonObject>(entry =>
                {
                    var r = work();
                    // A refusal fails the job with its code (runJobWorker records the detail).
                    if (r.IsError) throw new RunInputRejected(new JsonObject { ["code"] = r.ErrorValue.Item1, ["message"] = r.ErrorValue.Item2 });
                    return r.ResultValue;
                }));
                if (started.IsError) return Fail(started.ErrorValue.Item1, started.ErrorValue.Item2);
                return Ok(jobResultJson(started.ResultValue));
            }

            /// <summary>
            /// melronor.plan.invoke: the source's simulation plan verified over the SCAN-1 horizon,
            /// the scan state at scan, and the command (when given) applied to the host's run.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> planInvokeResult(FSharpOption<JsonObject> payloadOpt)
            {
                string command = firstPayloadString(payloadOpt, "command");
                if (command.Length > 0 && !simCommands.Contains(command))
                    return Fail("HOST-E422_INVALID_ARGUMENT", $"command must be one of {string.Join(", ", simCommands)}.");
                var plan = ResolveVerificationContext(this, payloadOpt, true);
                var result = new JsonObject();
                PopulateVerificationResult(this, payloadOpt, result, null);
                JsonObject p = payloadOpt == null ? new JsonObject() : payloadOpt.Value;
                int scan = ReadIntOrDefault(p, "scan", 0);
                ScanSnapshot snap = plan.Item5.IrTrace.FirstOrDefault(s => s.Scan == scan);
                if (snap != null)
                {
                    var phases = new JsonObject();
                    foreach (KeyValuePair<string, string> kv in snap.Phases) phases[kv.Key] = JsonValue.Create(kv.Value);
                    result["scanState"] = new JsonObject { ["scan"] = snap.Scan, ["timeMs"] = snap.TimeMs, ["phases"] = phases };
                }
                if (command.Length > 0)
                {
                    var applied = simStepResult("melronor.sim.step", payloadOpt);
                    if (applied.IsError) return applied;
                    result["run"] = applied.ResultValue;
                }
                return Ok(result);
            }

            /// <summary>The engineering report families of the complete report (services omitted or []).</summary>
            internal static readonly string[] completeReportFamilies = { "timing", "optimizer", "io-bom", "safety", "shadow" };

            /// <summary>
            /// melronor.report.generate / service.run: the engineering report of each asked
            /// service (SVC-11..SVC-19, SVC-21 by id or alias; the complete report when none is
            /// asked) generated from the source; SVC-10 and SVC-20 are refused.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> reportGenerateResult(FSharpOption<JsonObject> payloadOpt)
            {
                var asked = new List<Tuple<string, string, string>>();
                if (payloadOpt != null && payloadOpt.Value["services"] is JsonArray services && services.Count > 0)
                {
                    foreach (JsonNode s in services)
                    {
                        if (s is not JsonValue sv || !sv.TryGetValue<string>(out string token) || string.IsNullOrWhiteSpace(token))
                            return Fail("HOST-E422_INVALID_ARGUMENT", "services must be an array of service ids.");
                        string code = NormalizeServiceToken(token.Trim());
                        if (string.Equals(code, "SVC-10") || string.Equals(code, "SVC-20"))
                            return Fail("CAPABILITY_UNSUPPORTED", $"Service '{token}' ({code}) is a report category, not a report; ask for SVC-11 through SVC-19 or SVC-21.");
                        FSharpOption<string> family = EngineeringExports.tryFamily(code);
                        if (family == null) family = EngineeringExports.tryFamily(token);
                        if (family == null && (string.Equals(code, "SVC-11") || string.Equals(code, "SVC-12"))) family = FSharpOption<string>.Some(HmiScadaExportProvider.familyId);
                        if (family == null)
                            return Fail("HOST-E422_INVALID_ARGUMENT", $"Service '{token}' is no engineering report of this host; supported: SVC-11 through SVC-19, SVC-21.");
                        asked.Add(Tuple.Create(token.Trim(), code, family.Value));
                    }
                }
                else
                {
                    foreach (string f in completeReportFamilies) asked.Add(Tuple.Create(f, f, f));
                }
                string verbosity = firstPayloadString(payloadOpt, "verbosity");
                if (verbosity.Length == 0) verbosity = "standard";
                if (!new[] { "summary", "standard", "diagnostic", "full" }.Contains(verbosity))
                    return Fail("HOST-E422_INVALID_ARGUMENT", "verbosity must be summary, standard, diagnostic or full.");
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                string src = analyzed.Item1;
                ControlProjectIr ir = analyzed.Item5;
                ExportSnapshot snapshot = new ExportSnapshotFactory { @this = this, src = src, sdf = analyzed.Item2, ir = ir }.Invoke(null);
                string sha = HostSerializers.computeSha256Hex(src);
                string commit = Operators.DefaultArg(this.buildCommitOpt, "");
                JsonObject allOptions = payloadOpt != null && payloadOpt.Value["engineeringOptions"] is JsonObject eo ? eo : new JsonObject();
                FSharpOption<int> targetCt = HostProposeEngine.getTargetCtMs(payloadOpt);
                var reports = new JsonArray();
                foreach (var a in asked.GroupBy(t => t.Item3).Select(g => g.First()))
                {
                    var row = new JsonObject { ["service"] = a.Item1, ["serviceId"] = a.Item2, ["family"] = a.Item3 };
                    try
                    {
                        JsonObject options = EngineeringExports.optionsFor(allOptions, a.Item3, sha, sha, commit);
                        if (targetCt != null && string.Equals(a.Item3, "optimizer") && options["targetCtMs"] == null && options["taktMs"] == null)
                            options["targetCtMs"] = JsonValue.Create(targetCt.Value);
                        EngineeringExport generated = string.Equals(a.Item3, HmiScadaExportProvider.familyId) ? hmiScadaReport(snapshot, allOptions)
                            : EngineeringExports.generateFor(snapshot, a.Item3, options, SetModule.Singleton(a.Item3));
                        row["status"] = JsonValue.Create("READY");
                        if (!string.Equals(verbosity, "summary")) row["report"] = generated.Report.DeepClone();
                        row["artifacts"] = new JsonArray(generated.Artifacts.Select(art => (JsonNode)EngineeringExports.manifest(a.Item3, art)).ToArray());
                    }
                    catch (ArgumentException ex)
                    {
                        row["status"] = JsonValue.Create("REJECTED");
                        row["error"] = new JsonObject { ["code"] = ex.ParamName ?? "ENGINEERING_INVALID_OPTIONS", ["message"] = ex.Message };
                    }
                    reports.Add((JsonNode)row);
                }
                var result = new JsonObject();
                result["projectName"] = JsonValue.Create(ir.ProjectName);
                result["sourceSha256"] = JsonValue.Create(sha);
                result["verbosity"] = JsonValue.Create(verbosity);
                result["physicalAcceptance"] = JsonValue.Create("NOT_RUN");
                result["reports"] = reports;
                return Ok(result);
            }

            /// <summary>
            /// The SVC-11 / SVC-12 HMI and SCADA engineering report (HTML and PDF) of the snapshot,
            /// generated as the studio export generates it; a refusal throws as generateFor does.
            /// </summary>
            internal static EngineeringExport hmiScadaReport(ExportSnapshot snapshot, JsonObject engineeringOptions)
            {
                var files = new List<GeneratedFile>();
                JsonObject report = null;
                foreach (string target in new[] { "scada-html", "scada-pdf" })
                {
                    var output = StudioArtifactExport.generateHmiScada(snapshot, target, engineeringOptions);
                    if (output.IsError) EngineeringExports.reject(output.ErrorValue);
                    report = report ?? output.ResultValue.ReportJson.Value;
                    files.AddRange(output.ResultValue.Files.Where(f => !files.Any(g => string.Equals(g.RelativePath, f.RelativePath))));
                }
                return new EngineeringExport(report, ListModule.Map(EngineeringExports.GeneratedFileArtifactConverter.Instance, ListModule.OfSeq(files)));
            }

            /// <summary>
            /// melronor.optimize.propose: the cycle-time optimizer report of the source (the 007
            /// optimizer against targetCtMs / taktMs) and a proposed source whose bottleneck-path
            /// durations are scaled toward the target, with its unified diff; nothing is adopted.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> optimizeProposeResult(FSharpOption<JsonObject> payloadOpt)
            {
                var refused = casRefusal(payloadOpt);
                if (refused != null) return refused.Value;
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                string src = analyzed.Item1;
                SdfDocument sdf = analyzed.Item2;
                ControlProjectIr ir = analyzed.Item5;
                FSharpOption<int> targetCt = HostProposeEngine.getTargetCtMs(payloadOpt);
                Tuple<int, string, int, string, bool> cpm = ComputeCriticalPathSummary(ir);
                if (!cpm.Item5) return Fail("ENGINEERING_CPM_CYCLE", cpm.Item4);
                string sha = HostSerializers.computeSha256Hex(src);
                JsonObject options = EngineeringExports.optionsFor(new JsonObject(), "optimizer", sha, sha, Operators.DefaultArg(this.buildCommitOpt, ""));
                if (targetCt != null) options["targetCtMs"] = JsonValue.Create(targetCt.Value);
                JsonObject report;
                try
                {
                    report = CycleTimeOptimizerEmitter.optimize(ir, options).Report;
                }
                catch (ArgumentException ex)
                {
                    return Fail(ex.ParamName ?? "ENGINEERING_INVALID_OPTIONS", ex.Message);
                }
                var result = new JsonObject();
                result["projectName"] = JsonValue.Create(ir.ProjectName);
                result["sourceSha256"] = JsonValue.Create(sha);
                result["criticalPathMs"] = JsonValue.Create(cpm.Item3);
                result["bottleneckWorkId"] = JsonValue.Create(cpm.Item2);
                result["bottleneckDurationMs"] = JsonValue.Create(cpm.Item1);
                if (targetCt != null)
                {
                    result["targetCtMs"] = JsonValue.Create(targetCt.Value);
                    result["targetMet"] = JsonValue.Create(cpm.Item3 <= targetCt.Value);
                }
                result["optimizer"] = report;
                string bottleneckName = ir.Works.Where(w => string.Equals(w.Id, cpm.Item2)).Select(w => w.SourceName).FirstOrDefault() ?? cpm.Item2;
                SdfDocument proposedSdf = HostProposeEngine.synthesizeOptimizedSdf(sdf, targetCt, bottleneckName, cpm.Item3, ir.ScanPeriodMs);
                string proposed = CoreEngine.sdfToDs2Text(proposedSdf), baseText = CoreEngine.sdfToDs2Text(sdf);
                bool changed = !string.Equals(proposed, baseText, StringComparison.Ordinal);
                result["proposalStatus"] = JsonValue.Create(changed ? "PROPOSED" : "NO_CHANGE");
                if (changed)
                {
                    result["proposedSource"] = JsonValue.Create(proposed);
                    result["diff"] = JsonValue.Create(HostProposeEngine.computeUnifiedDiff(baseText, proposed));
                }
                result["adopted"] = JsonValue.Create(false);
                return Ok(result);
            }

            /// <summary>
            /// The cycle-time check of verify.run: with targetCtMs (or taktMs) the declared model
            /// cycle time (the critical path) is compared with the target, and a miss turns a
            /// passing or inconclusive evidence status into VERIFIED_FAIL_CT (verdict FAIL).
            /// </summary>
            internal static string applyCycleTimeTarget(ControlProjectIr ir, FSharpOption<int> targetCt, JsonObject result)
            {
                if (targetCt == null) return "NOT_RUN";
                Tuple<int, string, int, string, bool> cpm = ComputeCriticalPathSummary(ir);
                string ctVerdict = !cpm.Item5 ? "NOT_RUN" : cpm.Item3 > targetCt.Value ? "MISSED" : "MET";
                result["cycleTime"] = new JsonObject
                {
                    ["targetCtMs"] = targetCt.Value,
                    ["criticalPathMs"] = cpm.Item3,
                    ["bottleneckWorkId"] = cpm.Item2,
                    ["verdict"] = ctVerdict,
                    ["scope"] = "DECLARED_MODEL_CYCLE_TIME_NOT_MEASURED_PLC_LATENCY",
                };
                string status = result["evidenceStatus"]?.GetValue<string>() ?? "";
                bool failsOnMiss = string.Equals(status, "VERIFIED_PASS") || string.Equals(status, "NOT_RUN_DERIVED_INPUT_OVERRIDDEN")
                    || status is "VERIFIED_INCONCLUSIVE_NO_ROUND" or "VERIFIED_INCONCLUSIVE_HORIZON_IN_FLIGHT" or "VERIFIED_INCONCLUSIVE_IN_FLIGHT" or "INCONCLUSIVE_NO_ROUND" or "INCONCLUSIVE";
                if (string.Equals(ctVerdict, "MISSED") && failsOnMiss)
                {
                    result["evidenceStatus"] = JsonValue.Create("VERIFIED_FAIL_CT");
                    if (result["verdict"] != null) result["verdict"] = JsonValue.Create("FAIL");
                }
                return ctVerdict;
            }

            /// <summary>
            /// rtScans: the Melronor.Rt zero-allocation gate and shadow check over rtScans kernel
            /// scans of the request's IR, with the stimulus its IR run took (default rounds included),
            /// reported as runtimeMeasurement / rtZeroAllocGate; the evidence status then also
            /// answers to the gate (resolveVerificationEvidenceStatus).
            /// </summary>
            internal void applyRtMeasurement(FSharpOption<JsonObject> payloadOpt, string semanticStatus, string ctVerdict, JsonObject result)
            {
                int rtScans = Math.Max(1, Math.Min(2000000, ReadIntOrDefault(payloadOpt.Value, "rtScans", 10000)));
                var context = ResolveVerificationContext(this, payloadOpt, true);
                var inputs = this.resolveRunInputs(payloadOpt, context.Item3);
                var measured = HostSerializers.runRtZeroAllocAndShadowDiagnosticWithStimulusAndCancel(CancellationToken.None, context.Item3, inputs.Item3, context.Item6.EffectiveStimulus, context.Item5.IrTrace, rtScans, Math.Min(rtScans, 1000));
                result["runtimeMeasurement"] = HostSerializers.serializeRuntimeMeasurement(ctVerdict, measured.Item1);
                result["rtZeroAllocGate"] = HostSerializers.serializeRtGateWithShadow(measured.Item1, measured.Item2);
                string status = HostSerializers.resolveVerificationEvidenceStatus(semanticStatus, ctVerdict, measured.Item1);
                result["evidenceStatus"] = JsonValue.Create(status);
                if (result["verdict"] != null) result["verdict"] = JsonValue.Create(verdictOf(status));
            }

            /// <summary>The coarse verdict of an evidence status, as PopulateVerificationResult gives it.</summary>
            internal static string verdictOf(string status) =>
                string.Equals(status, "VERIFIED_PASS") ? "PASS"
                : status.StartsWith("VERIFIED_FAIL", StringComparison.Ordinal) ? "FAIL"
                : status.Contains("UNSUPPORTED") ? "UNSUPPORTED"
                : status.StartsWith("VERIFIED_INCONCLUSIVE", StringComparison.Ordinal) || status.StartsWith("INCONCLUSIVE", StringComparison.Ordinal) || string.Equals(status, "VERIFIED_UNMEASURED_WORK_INPUT") ? "INCONCLUSIVE"
                : "NOT_RUN";

            /// <summary>
            /// The verify.run options that shape a result: targetCtMs / taktMs (the cycle-time
            /// check), rtScans (the RT gate), verbosity (echoed; diagnostic and full add the IR
            /// trace, see verifyResult) and fields (the
            /// result projected on the listed dot paths, each checked against the allow-list).
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> applyVerifyOptions(FSharpOption<JsonObject> payloadOpt, ControlProjectIr ir, JsonObject result)
            {
                string semanticStatus = result["evidenceStatus"]?.GetValue<string>() ?? "";
                string ctVerdict = applyCycleTimeTarget(ir, HostProposeEngine.getTargetCtMs(payloadOpt), result);
                if (payloadOpt != null && payloadOpt.Value["rtScans"] != null)
                    applyRtMeasurement(payloadOpt, semanticStatus, ctVerdict, result);
                string verbosity = firstPayloadString(payloadOpt, "verbosity");
                if (verbosity.Length > 0)
                {
                    if (!new[] { "summary", "standard", "diagnostic", "full" }.Contains(verbosity))
                        return Fail("HOST-E422_INVALID_ARGUMENT", "verbosity must be summary, standard, diagnostic or full.");
                    result["verbosity"] = JsonValue.Create(verbosity);
                }
                if (payloadOpt != null && payloadOpt.Value["fields"] is JsonArray fields && fields.Count > 0)
                {
                    var paths = new List<string>();
                    foreach (JsonNode f in fields)
                    {
                        string path = f is JsonValue fv && fv.TryGetValue<string>(out string s) ? s.Trim() : "";
                        if (!this.isValidVerifyFieldDotPath(path))
                            return Fail("HOST-E422_INVALID_ARGUMENT", $"fields entry '{path}' is no verify.run result field.");
                        paths.Add(path);
                    }
                    return Ok(this.projectJsonObjectByDotPaths(result, ListModule.OfSeq(paths)));
                }
                return Ok(result);
            }
        }
    }
}
