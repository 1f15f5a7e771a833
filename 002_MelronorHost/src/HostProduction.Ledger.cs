// The production ledger's store, operations and routes (/api/production/*, the workbench
// "productionManage" call) and the production scan run that no file held (002-state).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Melronor.Aas;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.AspNetCore.Http;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Runtime.ProductionManagement;

namespace Melronor.Host
{
    public static partial class HostProduction
    {
        public partial class ProductionLedgerStore
        {
            /// <summary>
            /// A ledger kept in ledgerDir; a summary written there before gives back its tracker
            /// settings and project, and the correction and event lines written there are read
            /// again, so the counts and cursors stand as they were before a restart.
            /// </summary>
            public ProductionLedgerStore(string ledgerDir)
            {
                this.gate = new object();
                this.ledgerDir = ledgerDir;
                this.summaryPath = Path.Combine(ledgerDir, "production_summary.json");
                this.eventsJsonlPath = Path.Combine(ledgerDir, "production_events.jsonl");
                this.correctionsJsonlPath = Path.Combine(ledgerDir, "production_corrections.jsonl");
                this.checkpointsPath = Path.Combine(ledgerDir, "production_checkpoint.json");
                this.tokensJsonlPath = Path.Combine(ledgerDir, "production_tokens.jsonl");
                this.faultsJsonlPath = Path.Combine(ledgerDir, "production_faults.jsonl");
                this.csvPath = Path.Combine(ledgerDir, "production-token-ledger.csv");
                this.activeConfig = ProductionManagement.defaultConfig;
                this.idempotencyCache = new Dictionary<string, string>(StringComparer.Ordinal);
                this.earliestCursor = 0L;
                this.latestCursor = 0L;
                try
                {
                    if (File.Exists(this.summaryPath) && JsonNode.Parse(File.ReadAllText(this.summaryPath, Encoding.UTF8)) is JsonObject saved)
                    {
                        if (saved["trackerConfig"] is JsonObject co)
                            this.activeConfig = deserializeTrackerConfig(co);
                        if (saved["projectName"] is JsonValue pn && pn.TryGetValue<string>(out string projectName))
                            this.lastProjectNameOpt = FSharpOption<string>.Some(projectName);
                        if (saved["sourceSha256"] is JsonValue ss && ss.TryGetValue<string>(out string sourceSha))
                            this.lastSourceShaOpt = FSharpOption<string>.Some(sourceSha);
                        if (saved["updatedAtUtc"] is JsonValue ua && ua.TryGetValue<string>(out string updatedAt))
                            this.lastUpdatedUtcOpt = FSharpOption<string>.Some(updatedAt);
                        if (saved["earliestCursor"] is JsonValue ec && ec.TryGetValue<long>(out long earliest))
                            this.earliestCursor = earliest;
                    }
                }
                catch (Exception)
                {
                }
                this.tracker = new Tracker(this.activeConfig);
                this.latestCursor = this.earliestCursor;
                try
                {
                    foreach (string line in File.Exists(this.correctionsJsonlPath) ? File.ReadLines(this.correctionsJsonlPath, Encoding.UTF8) : Enumerable.Empty<string>())
                        if (!string.IsNullOrWhiteSpace(line) && JsonNode.Parse(line) is JsonObject rec)
                            KeepCorrection(ReadText(rec, "kind"), rec["body"] as JsonObject ?? new JsonObject());
                    if (File.Exists(this.eventsJsonlPath))
                    {
                        foreach (string line in File.ReadLines(this.eventsJsonlPath, Encoding.UTF8))
                        {
                            if (string.IsNullOrWhiteSpace(line) || !(JsonNode.Parse(line) is JsonObject ev))
                                continue;
                            this.tracker.Observe(FrameFromJson(ev));
                            this.latestCursor = ev["cursor"] is JsonValue cv && cv.TryGetValue<long>(out long cursor) ? cursor : this.latestCursor + 1;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// The ledger's summary as of now, or as of an earlier asOfRevision (its first event
            /// lines observed anew, with the corrections recorded by then and the cursor reached by
            /// then). Tokens are kept when first seen inside the window; a negative asOfRevision, or
            /// an asOfRevision or cursor the ledger has not reached, is refused.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<int, string, string>> BuildStatusJson(FSharpOption<FSharpOption<long>> windowStartMs, FSharpOption<FSharpOption<long>> windowEndMs, FSharpOption<FSharpOption<int>> asOfRevision, FSharpOption<FSharpOption<long>> cursor)
            {
                static FSharpOption<T> Flat<T>(FSharpOption<FSharpOption<T>> o) => o == null ? null : o.Value;
                lock (this.gate)
                {
                    ProductionSummarySnapshot summary = this.Summary();
                    FSharpOption<int> rev = Flat(asOfRevision);
                    if (rev != null && (rev.Value < 0 || rev.Value > summary.CalculationRevision))
                        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(409, "PRODUCTION_REVISION_NOT_REACHED", $"asOfRevision {rev.Value} is outside 0..{summary.CalculationRevision}, the ledger's calculation revision."));
                    long latest = this.latestCursor;
                    if (rev != null && rev.Value < summary.CalculationRevision)
                    {
                        var asOf = new Tracker(this.activeConfig);
                        long cut = long.MinValue;
                        foreach (string line in File.ReadLines(this.eventsJsonlPath, Encoding.UTF8).Where(l => !string.IsNullOrWhiteSpace(l)).Take(rev.Value))
                        {
                            JsonObject ev = JsonNode.Parse(line).AsObject();
                            asOf.Observe(FrameFromJson(ev));
                            cut = ReadLong(ev["cursor"]) ?? cut;
                        }
                        var kept = new List<Tuple<string, JsonObject>>();
                        foreach (string line in File.Exists(this.correctionsJsonlPath) ? File.ReadLines(this.correctionsJsonlPath, Encoding.UTF8) : Enumerable.Empty<string>())
                        {
                            if (string.IsNullOrWhiteSpace(line) || !(JsonNode.Parse(line) is JsonObject rec)) continue;
                            if (string.Equals(ReadText(rec, "kind"), "RESET")) kept.Clear();
                            else if ((ReadLong(rec["cursor"]) ?? long.MaxValue) <= cut) kept.Add(Tuple.Create(ReadText(rec, "kind"), rec["body"] as JsonObject ?? new JsonObject()));
                        }
                        summary = ApplyCorrections(asOf.GetSummary(), kept);
                        latest = cut == long.MinValue ? this.earliestCursor : cut;
                    }
                    FSharpOption<long> cur = Flat(cursor);
                    if (cur != null && (cur.Value < this.earliestCursor || cur.Value > this.latestCursor))
                        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(416, "PRODUCTION_CURSOR_OUT_OF_RANGE", $"cursor {cur.Value} is outside {this.earliestCursor}..{this.latestCursor}."));
                    FSharpOption<long> from = Flat(windowStartMs), to = Flat(windowEndMs);
                    JsonObject status = ProductionManagement.summaryToJsonObject(summary);
                    var tokens = new JsonArray();
                    foreach (ProductTokenTiming t in summary.Tokens)
                    {
                        if ((from == null || t.FirstSeenMs >= from.Value) && (to == null || t.FirstSeenMs <= to.Value))
                            tokens.Add((JsonNode)ProductionManagement.tokenToJsonObject(t));
                    }
                    status["tokens"] = tokens;
                    status["stateHash"] = JsonValue.Create(ProductionManagement.computeSummaryStateHash(summary));
                    status["earliestCursor"] = JsonValue.Create(Math.Min(this.earliestCursor, latest));
                    status["latestCursor"] = JsonValue.Create(latest);
                    status["trackerConfig"] = serializeTrackerConfig(this.activeConfig);
                    if (this.lastUpdatedUtcOpt != null)
                        status["updatedAtUtc"] = JsonValue.Create(this.lastUpdatedUtcOpt.Value);
                    if (this.lastProjectNameOpt != null)
                        status["projectName"] = JsonValue.Create(this.lastProjectNameOpt.Value);
                    if (this.lastSourceShaOpt != null)
                        status["sourceSha256"] = JsonValue.Create(this.lastSourceShaOpt.Value);
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(status);
                }
            }

            /// <summary>The ledger's token and fault rows as CSV.</summary>
            internal string ExportCsv()
            {
                lock (this.gate)
                {
                    return ProductionManagement.summaryToCsv(this.Summary());
                }
            }

            /// <summary>
            /// Observes the frames into the ledger, appends them to the event lines and writes the
            /// ledger files; the cursor counts the frames ever ingested.
            /// </summary>
            internal JsonObject Ingest(FSharpList<ProductionScanFrame> frames, FSharpOption<string> projectNameOpt, FSharpOption<string> sourceShaOpt)
            {
                lock (this.gate)
                {
                    Directory.CreateDirectory(this.ledgerDir);
                    var lines = new StringBuilder();
                    foreach (ProductionScanFrame frame in frames)
                    {
                        this.tracker.Observe(frame);
                        this.latestCursor++;
                        JsonObject ev = ProductionManagement.frameToJsonObject(frame);
                        ev["cursor"] = JsonValue.Create(this.latestCursor);
                        lines.Append(ev.ToJsonString(HostSerializers.jsonOptions).Replace("\r\n", "\n")).Append('\n');
                    }
                    File.AppendAllText(this.eventsJsonlPath, lines.ToString(), new UTF8Encoding(false));
                    if (projectNameOpt != null)
                        this.lastProjectNameOpt = projectNameOpt;
                    if (sourceShaOpt != null)
                        this.lastSourceShaOpt = sourceShaOpt;
                    return persistUnlocked(this.Summary());
                }
            }

            /// <summary>
            /// Appends one correction or repair-session record to the corrections lines and keeps
            /// it in the ledger's summary; answers the summary written, with the record.
            /// </summary>
            internal JsonObject AppendCorrection(string kind, JsonObject body)
            {
                lock (this.gate)
                {
                    Directory.CreateDirectory(this.ledgerDir);
                    var record = new JsonObject();
                    record["kind"] = JsonValue.Create(kind);
                    record["cursor"] = JsonValue.Create(this.latestCursor);
                    record["recordedAtUtc"] = JsonValue.Create(DateTime.UtcNow.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
                    record["body"] = body.DeepClone();
                    File.AppendAllText(this.correctionsJsonlPath, record.ToJsonString(HostSerializers.jsonOptions).Replace("\r\n", "\n") + "\n", new UTF8Encoding(false));
                    KeepCorrection(kind, body.DeepClone().AsObject());
                    JsonObject summary = persistUnlocked(this.Summary());
                    summary["recorded"] = record;
                    return summary;
                }
            }

            /// <summary>The corrections since the last reset (a RESET line clears them).</summary>
            internal readonly List<Tuple<string, JsonObject>> corrections = new List<Tuple<string, JsonObject>>();

            internal void KeepCorrection(string kind, JsonObject body)
            {
                if (string.Equals(kind, "RESET"))
                    this.corrections.Clear();
                else
                    this.corrections.Add(Tuple.Create(kind, body));
            }

            /// <summary>The tracker's summary with the corrections applied.</summary>
            internal ProductionSummarySnapshot Summary()
            {
                lock (this.gate)
                {
                    return ApplyCorrections(this.tracker.GetSummary(), this.corrections);
                }
            }

            /// <summary>The retention watermark moves forward to the cursor (at most the latest); answers the summary written.</summary>
            internal JsonObject AdvanceEarliestCursor(long cursor)
            {
                lock (this.gate)
                {
                    this.earliestCursor = Math.Max(this.earliestCursor, Math.Min(cursor, this.latestCursor));
                    return persistUnlocked(this.Summary());
                }
            }

            /// <summary>The frames of the event lines, in order.</summary>
            internal FSharpList<ProductionScanFrame> EventFrames()
            {
                lock (this.gate)
                {
                    return ListModule.OfSeq(File.Exists(this.eventsJsonlPath) ? File.ReadLines(this.eventsJsonlPath, Encoding.UTF8).Where(l => !string.IsNullOrWhiteSpace(l)).Select(l => FrameFromJson(JsonNode.Parse(l).AsObject())).ToList() : new List<ProductionScanFrame>());
                }
            }

            /// <summary>
            /// Starts the ledger anew with the given tracker settings and writes it; from a cursor,
            /// the event lines after it are kept and observed again under their cursors. The
            /// corrections lines get a RESET line, so the corrections before it no longer apply.
            /// </summary>
            internal JsonObject Reset(TrackerConfig cfg, long fromCursor = 0L)
            {
                lock (this.gate)
                {
                    List<string> kept = fromCursor <= 0L || !File.Exists(this.eventsJsonlPath) ? new List<string>()
                        : File.ReadLines(this.eventsJsonlPath, Encoding.UTF8).Where(l => !string.IsNullOrWhiteSpace(l) && JsonNode.Parse(l)["cursor"]?.GetValue<long>() > fromCursor).ToList();
                    this.activeConfig = cfg;
                    this.tracker = new Tracker(cfg);
                    this.earliestCursor = fromCursor;
                    this.latestCursor = fromCursor;
                    this.idempotencyCache.Clear();
                    this.corrections.Clear();
                    Directory.CreateDirectory(this.ledgerDir);
                    File.WriteAllText(this.eventsJsonlPath, string.Concat(kept.Select(l => l + "\n")), new UTF8Encoding(false));
                    File.AppendAllText(this.correctionsJsonlPath, new JsonObject { ["kind"] = "RESET", ["cursor"] = fromCursor }.ToJsonString() + "\n", new UTF8Encoding(false));
                    foreach (string line in kept)
                    {
                        JsonObject ev = JsonNode.Parse(line).AsObject();
                        this.tracker.Observe(FrameFromJson(ev));
                        this.latestCursor = ev["cursor"].GetValue<long>();
                    }
                    return persistUnlocked(this.Summary());
                }
            }
        }

        /// <summary>
        /// The tracker settings of a request: the given ones (the ledger's), with any of the
        /// documented tracker fields the request sets at its top level or in trackerConfig.
        /// </summary>
        internal static TrackerConfig RequestTrackerConfig(ProductionLedgerStore ledger, JsonObject opts, string executionMode) =>
            RequestTrackerConfig(ledger.activeConfig, opts, executionMode);

        internal static TrackerConfig RequestTrackerConfig(TrackerConfig baseCfg, JsonObject opts, string executionMode)
        {
            JsonObject given = opts?["trackerConfig"] as JsonObject;
            JsonNode Field(string key) => given?[key] ?? opts?[key];
            double Num(string key, double fallback)
            {
                if (Field(key) is not JsonValue v) return fallback;
                if (v.TryGetValue<double>(out double d)) return d;
                if (v.TryGetValue<long>(out long l)) return l;
                return v.TryGetValue<int>(out int i) ? i : fallback;
            }
            string Text(string key, string fallback) => Field(key) is JsonValue v && v.TryGetValue<string>(out string t) ? t : fallback;
            return new TrackerConfig(
                Num("standardCycleTimeMs", baseCfg.StandardCycleTimeMs),
                (long)Num("plannedMaintTimeMs", baseCfg.PlannedMaintTimeMs),
                Num("softOmegaFaultThreshold", baseCfg.SoftOmegaFaultThreshold),
                (int)Num("silentStopThresholdMs", baseCfg.SilentStopThresholdMs),
                (long)Num("recoveryStabilityMs", baseCfg.RecoveryStabilityMs),
                Text("executionId", baseCfg.ExecutionId),
                Text("producerId", baseCfg.ProducerId),
                (int)Num("sourceEpoch", baseCfg.SourceEpoch),
                executionMode);
        }

        /// <summary>The works of one IR trace scan as production observations.</summary>
        internal static ProductionScanFrame FrameOfSnapshot(ControlProjectIr ir, IrProductionTopology topo, ScanSnapshot snap)
        {
            var works = new List<WorkScanObservation>();
            FSharpMap<string, string> productOf = ClosedInitialGuard.productKindOfCommandWork(ir);
            var kinds = MapModule.Empty<int, string>();
            foreach (IrWork w in ir.Works)
            {
                FSharpOption<string> ph = MapModule.TryFind(w.Id, snap.Phases);
                string phase = ph == null ? "Ready" : ph.Value;
                FSharpOption<int> tok = MapModule.TryFind(w.Id, snap.Tokens);
                FSharpOption<string> kind = MapModule.TryFind(w.Id, productOf);
                if (tok != null && tok.Value > 0 && kind != null)
                    kinds = kinds.Add(tok.Value, kind.Value);
                FSharpOption<int> exec = MapModule.TryFind(w.Id, snap.ExecIds);
                FSharpOption<int> el = MapModule.TryFind(w.Id, snap.ElapsedMs);
                FSharpOption<bool> outp = MapModule.TryFind(w.Id, snap.Outputs);
                int elapsed = el == null ? 0 : el.Value;
                bool watchdog = string.Equals(phase, "Going") && w.ResolvedWatchdogMs > 0 && elapsed >= w.ResolvedWatchdogMs;
                works.Add(new WorkScanObservation(w.Id, w.QualifiedId, w.SourceName, w.SystemName, w.FlowName, w.SystemName + "." + w.FlowName, phase,
                    tok == null ? 0 : tok.Value, exec == null ? 0 : exec.Value, elapsed, w.DurationMs, w.ResolvedWatchdogMs, outp != null && outp.Value,
                    watchdog, false, false, false, false, false, false, false, topo.HasOutgoingTransfer(w.Id),
                    HostProductionSils.computeSoftOmega(w, phase, elapsed), null));
            }
            return new ProductionScanFrame(snap.Scan, snap.TimeMs, ir.ScanPeriodMs, ListModule.OfSeq(works), snap.MergedSubRoots,
                snap.PartTrace.ExitedRoots, snap.PartTrace.DroppedRoots, kinds, null, false,
                FSharpList<Tuple<string, string>>.Empty, FSharpList<Tuple<string, string>>.Empty, null, null);
        }

        /// <summary>The request's initialTokens re-keyed by work id, else the project's default tokens.</summary>
        internal static FSharpMap<string, int> RequestInitialTokens(ControlProjectIr ir, JsonObject opts) =>
            opts?["initialTokens"] is JsonObject given
                ? HostStateModule.resolveInitialTokenKeys(ir, MapModule.OfSeq(SeqModule.Choose(HostStateModule.JsonIntValueMapper.Instance, given))).Item1
                : RuntimeEngine.defaultInitialTokens(ir);

        /// <summary>
        /// The request's run inputs: the IR with its inputSnapshot applied as verify.run applies it
        /// (applyInputSnapshotToIr), and its inputSchedule as scan -> (binding name -> value), read
        /// through BindingMapParser; a name that matches nothing is refused as verify.run refuses it.
        /// </summary>
        internal static Tuple<ControlProjectIr, FSharpMap<int, FSharpMap<string, ScalarValue>>> RequestRunInputs(ControlProjectIr ir, JsonObject opts) =>
            Tuple.Create(opts?["inputSnapshot"] == null ? ir : HostStateModule.applyInputSnapshotToIr(ir, opts, null),
                opts?["inputSchedule"] is JsonObject schedule ? MapModule.OfSeq(SeqModule.Choose(new BindingMapParser(ListModule.Filter(ClosedInitialGuard.IsNotWorkBinding.Instance, ClosedInitialGuard.environment(ir).GuardBindings)), schedule)) : MapModule.Empty<int, FSharpMap<string, ScalarValue>>());

        /// <summary>
        /// The model evaluation (MILS_MODEL): the IR scan run on the request's initial tokens and
        /// external stimulus, each scan a frame with the fault injections applied.
        /// </summary>
        internal static FSharpList<ProductionScanFrame> RunModelScan(ControlProjectIr ir, IrProductionTopology topo, JsonObject opts, int maxScans, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<ProductionScanFrame, ProductionScanFrame>>> applyFaults, FSharpFunc<int, bool> isHardFaultAtScan, Tracker tracker)
        {
            var stimulus = HostStateModule.resolveExternalStimulus(ir, opts == null ? null : FSharpOption<JsonObject>.Some(opts));
            if (stimulus.IsError)
                throw new InvalidOperationException("HOST-E422_INVALID_RUN_INPUT: " + stimulus.ErrorValue["message"]?.GetValue<string>());
            // "rounds" runs the default command groups that many times over, one after the other.
            int rounds = HostProductionSils.TryGetInt(opts, "rounds", 1);
            FSharpOption<FSharpList<string>> plan = rounds > 1 ? FSharpOption<FSharpList<string>>.Some(ListModule.OfSeq(Enumerable.Repeat(ListModule.Append(ir.ApiRounds, ir.ProductApiRounds).Select(r => r.CommandWorkId).Distinct(), rounds).SelectMany(c => c))) : null;
            var run = RuntimeEngine.verifyWithApiAdmissionAndSdfWithPlan(null, ir, maxScans, false, false, plan, RequestInitialTokens(ir, opts), stimulus.ResultValue.Item1, false, CancellationToken.None, HostStateModule.ProgressCallbacks.Instance);
            var frames = new List<ProductionScanFrame>();
            bool faultBefore = false;
            foreach (ScanSnapshot snap in run.Item1.IrTrace)
            {
                bool hard = isHardFaultAtScan.Invoke(snap.Scan);
                ProductionScanFrame frame = FSharpFunc<int, bool>.InvokeFast(applyFaults, snap.Scan, faultBefore && !hard, FrameOfSnapshot(ir, topo, snap));
                faultBefore = hard;
                tracker.Observe(frame);
                frames.Add(frame);
            }
            return ListModule.OfSeq(frames);
        }

        /// <summary>
        /// One production evaluation of a compiled source: the SILS run when the mode or the
        /// project asks for it, else the model evaluation; the tracker observes every frame.
        /// Returns (IR, source sha256, tracker settings, summary, frames, result JSON).
        /// </summary>
        internal static FSharpResult<Tuple<ControlProjectIr, string, TrackerConfig, ProductionSummarySnapshot, FSharpList<ProductionScanFrame>, JsonObject>, Tuple<int, string, string>> RunProductionScan(string source, JsonObject opts, string repoRoot, FSharpOption<string> rawExecModeOpt, bool hasDsSils, int scanPeriodMs, FSharpOption<int> maxScanOpt, int maxScans, SdfDocument doc, Unit unitVar)
        {
            FSharpOption<Tuple<int, string, string>> modeError = ValidateExecutionMode(rawExecModeOpt, null);
            if (modeError != null)
                return FSharpResult<Tuple<ControlProjectIr, string, TrackerConfig, ProductionSummarySnapshot, FSharpList<ProductionScanFrame>, JsonObject>, Tuple<int, string, string>>.NewError(modeError.Value);
            opts ??= new JsonObject();
            string mode = rawExecModeOpt != null ? rawExecModeOpt.Value : hasDsSils ? "DS_SILS" : "MILS_MODEL";
            try
            {
                ControlProjectIr ir = IrLowering.lowerSdfToIr(doc, scanPeriodMs);
                var topo = new IrProductionTopology(ir);
                var rules = new List<FaultInjectionRule>();
                if (opts["faultInjections"] is JsonArray injections)
                {
                    foreach (JsonNode item in injections)
                        rules.AddRange(ParseFaultInjectionRules(ir, item, null));
                }
                FSharpList<FaultInjectionRule> faultRules = ListModule.OfSeq(rules);
                var cfg = RequestTrackerConfig(defaultConfig, opts, mode);
                var tracker = new Tracker(cfg);
                var applyFaults = new ApplyFaultFrame(faultRules);
                var isHard = new AnyFaultRuleMatches(faultRules);
                int maxFaultScan = faultRules.IsEmpty ? 0 : faultRules.Max(r => FaultRuleEndOffset.Default.Invoke(r));
                bool hasCalls = ListModule.Exists<IrWork>(HasCallBindings.Default, ir.Works);
                bool hasExplicitStimulus = opts["externalStimulus"] != null;
                var sils = HostProductionSils.tryRunSilsEvaluation(source, ir, topo, opts, scanPeriodMs, maxScanOpt, hasCalls, hasExplicitStimulus, applyFaults, isHard, maxFaultScan, tracker, null);
                FSharpList<ProductionScanFrame> frames;
                string engine;
                JsonObject outObj;
                if (sils != null)
                {
                    if (sils.Value.IsError)
                        return FSharpResult<Tuple<ControlProjectIr, string, TrackerConfig, ProductionSummarySnapshot, FSharpList<ProductionScanFrame>, JsonObject>, Tuple<int, string, string>>.NewError(Tuple.Create(422, "SILS_EVALUATION_FAILED", sils.Value.ErrorValue));
                    frames = sils.Value.ResultValue.Item1;
                    engine = "SILS";
                    outObj = ProductionManagement.summaryToJsonObject(tracker.GetSummary());
                    FSharpOption<Tuple<int, string>> stop = sils.Value.ResultValue.Item3;
                    if (stop != null)
                        outObj["silsBlocked"] = new JsonObject { ["scan"] = stop.Value.Item1, ["message"] = stop.Value.Item2 };
                }
                else
                {
                    frames = RunModelScan(ir, topo, opts, maxScans, applyFaults, isHard, tracker);
                    engine = "MILS_MODEL";
                    outObj = ProductionManagement.summaryToJsonObject(tracker.GetSummary());
                }
                ProductionSummarySnapshot summary = tracker.GetSummary();
                string sourceSha = HostSerializers.computeSha256Hex(source);
                outObj["executionMode"] = JsonValue.Create(mode);
                outObj["evaluationEngine"] = JsonValue.Create(engine);
                outObj["scanPeriodMs"] = JsonValue.Create(scanPeriodMs);
                outObj["scans"] = JsonValue.Create(frames.Length);
                outObj["projectName"] = JsonValue.Create(ir.ProjectName);
                outObj["sourceSha256"] = JsonValue.Create(sourceSha);
                return FSharpResult<Tuple<ControlProjectIr, string, TrackerConfig, ProductionSummarySnapshot, FSharpList<ProductionScanFrame>, JsonObject>, Tuple<int, string, string>>.NewOk(
                    Tuple.Create(ir, sourceSha, cfg, summary, frames, outObj));
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is GuardInputUnavailableException)
            {
                string message = ex.Message;
                int colon = message.IndexOf(": ", StringComparison.Ordinal);
                string code = colon > 0 && message.Substring(0, colon).IndexOf(' ') < 0 ? message.Substring(0, colon) : "PRODUCTION_EVALUATION_FAILED";
                return FSharpResult<Tuple<ControlProjectIr, string, TrackerConfig, ProductionSummarySnapshot, FSharpList<ProductionScanFrame>, JsonObject>, Tuple<int, string, string>>.NewError(Tuple.Create(422, code, message));
            }
        }

        internal static bool ReadBool(JsonObject o, string k) =>
            o != null && o[k] is JsonValue v && v.TryGetValue<bool>(out bool b) && b;

        internal static string ReadText(JsonObject o, string k) =>
            o != null && o[k] is JsonValue v && v.TryGetValue<string>(out string s) ? s : null;

        internal static long? ReadLong(JsonNode n)
        {
            if (n is JsonValue v && v.TryGetValue<long>(out long l))
                return l;
            return n is JsonValue w && w.TryGetValue<int>(out int i) ? i : null;
        }

        /// <summary>
        /// The summary with the records applied in order: a CORRECTION sets the restoration time of
        /// its episode (episodeId, else targetId) to restoredAtMs; the hands-on intervals of a
        /// REPAIR_SESSION stand as the repair time of the episodes it links, in place of their
        /// time to restoration.
        /// </summary>
        internal static ProductionSummarySnapshot ApplyCorrections(ProductionSummarySnapshot s, IEnumerable<Tuple<string, JsonObject>> records)
        {
            var episodes = s.FaultEpisodes.ToList();
            var linked = new HashSet<string>(StringComparer.Ordinal);
            long sessionMs = 0L;
            bool any = false;
            foreach (Tuple<string, JsonObject> r in records)
            {
                any = true;
                if (string.Equals(r.Item1, "CORRECTION"))
                {
                    string id = ReadText(r.Item2, "episodeId") ?? ReadText(r.Item2, "targetId");
                    int i = episodes.FindIndex(e => string.Equals(e.EpisodeId, id));
                    long? at = ReadLong(r.Item2["restoredAtMs"]);
                    if (i >= 0 && at != null)
                        episodes[i] = new EvdazaFaultEpisode(episodes[i].EpisodeId, episodes[i].CauseCode, episodes[i].UnitId, episodes[i].Detail, episodes[i].StartMs, FSharpOption<long>.Some(at.Value), episodes[i].LineLevel);
                    continue;
                }
                foreach (JsonNode id in r.Item2["episodeIds"] as JsonArray ?? new JsonArray())
                    if (id is JsonValue iv && iv.TryGetValue<string>(out string eid)) linked.Add(eid);
                foreach (JsonArray span in (r.Item2["intervals"] as JsonArray ?? new JsonArray()).OfType<JsonArray>())
                    if (span.Count == 2 && ReadLong(span[0]) is long from && ReadLong(span[1]) is long to && to > from) sessionMs += to - from;
            }
            if (!any)
                return s;
            long repairMs = sessionMs + episodes.Where(e => e.RestoredMsOpt != null && !linked.Contains(e.EpisodeId)).Sum(e => e.RestoredMsOpt.Value - e.StartMs);
            return new ProductionSummarySnapshot(s.CalculationRevision, s.ObservationWatermarkMsOpt, s.CandidateCount, s.FailureCount, s.LineFailureCount, s.TotalTokenWorkMs, s.TotalTokenWaitMs, repairMs, s.EquipmentPrepMs, s.Tokens, ListModule.OfSeq(episodes));
        }

        /// <summary>The request's corrections and repairSessions arrays as correction records.</summary>
        internal static List<Tuple<string, JsonObject>> RequestCorrections(JsonObject opts) =>
            (opts["corrections"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(c => Tuple.Create("CORRECTION", c))
                .Concat((opts["repairSessions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(r => Tuple.Create("REPAIR_SESSION", r))).ToList();

        /// <summary>
        /// The milestone snapshots of a run: the summary after each sixth of its frames
        /// (SNAP_01..SNAP_06) and after the scans snapScans names, each with the works then
        /// holding a token or not Ready.
        /// </summary>
        internal static JsonArray TimelineSnaps(TrackerConfig cfg, FSharpList<ProductionScanFrame> frames, JsonObject opts)
        {
            var at = new HashSet<int>(Enumerable.Range(1, 6).Select(k => k * frames.Length / 6 - 1));
            var scans = new HashSet<long>((opts["snapScans"] as JsonArray ?? new JsonArray()).Select(ReadLong).Where(x => x != null).Select(x => x.Value));
            var tracker = new Tracker(cfg);
            var recorder = new TimelineSnapRecorder();
            var snaps = new JsonArray();
            int index = 0;
            foreach (ProductionScanFrame f in frames)
            {
                tracker.Observe(f);
                if (at.Contains(index++) || scans.Contains(f.Scan))
                {
                    recorder.CaptureManualSnap(tracker, FSharpOption<string>.Some("scan " + f.Scan));
                    JsonObject snap = ProductionManagement.summaryToJsonObject(recorder.snaps[recorder.snaps.Count - 1].Item3);
                    snap["snapId"] = recorder.snaps[recorder.snaps.Count - 1].Item1;
                    snap["scan"] = f.Scan;
                    snap["timeMs"] = f.TimeMs;
                    snap["stations"] = new JsonArray(f.Works.Where(w => w.TokenRootId > 0 || !string.Equals(w.Phase, "Ready"))
                        .Select(w => (JsonNode)new JsonObject { ["workId"] = w.WorkId, ["phase"] = w.Phase, ["tokenRootId"] = w.TokenRootId }).ToArray());
                    snaps.Add(snap);
                }
            }
            return snaps;
        }

        /// <summary>
        /// The tracker script's answer on the frames (the EVDAZA service, repoRoot's
        /// src/Melronor.Evdaza/melronor_evdaza_service.py); on failure, the parity fails with the reason.
        /// </summary>
        internal static void AddSidecarParity(JsonObject outObj, ProductionSummarySnapshot summary, FSharpList<ProductionScanFrame> frames, TrackerConfig cfg, string repoRoot, bool statusOnly)
        {
            var sidecar = RunTrackerScript(frames, cfg, null, null, FSharpOption<string>.Some(Path.Combine(repoRoot, "src", "Melronor.Evdaza", "melronor_evdaza_service.py")), null);
            if (sidecar.IsError)
            {
                outObj["pythonSidecarParityPass"] = false;
                outObj["pythonSidecarError"] = sidecar.ErrorValue;
            }
            else if (statusOnly)
                AddStatusParityResult(summary, outObj, sidecar, null);
            else
                AddSidecarParityResult(summary, outObj, sidecar, null);
        }

        /// <summary>One committed frame of an ingest body (the fields frameToJsonObject writes).</summary>
        internal static ProductionScanFrame FrameFromJson(JsonObject f)
        {
            static int Int(JsonObject o, string k) => o[k] is JsonValue v && v.TryGetValue<int>(out int i) ? i : 0;
            static string Str(JsonObject o, string k) => o[k] is JsonValue v && v.TryGetValue<string>(out string s) ? s : "";
            static bool Bool(JsonObject o, string k) => o[k] is JsonValue v && v.TryGetValue<bool>(out bool b) && b;
            static FSharpList<Tuple<string, string>> Pairs(JsonNode n) =>
                n is JsonArray a ? ListModule.OfSeq(a.OfType<JsonObject>().Select(p => Tuple.Create(Str(p, "unitId"), Str(p, "detail")))) : FSharpList<Tuple<string, string>>.Empty;
            static FSharpList<int> Ints(JsonNode n) =>
                n is JsonArray a ? ListModule.OfSeq(a.Select(x => x is JsonValue v && v.TryGetValue<int>(out int i) ? i : 0)) : FSharpList<int>.Empty;
            var works = new List<WorkScanObservation>();
            if (f["works"] is JsonArray ws)
            {
                foreach (JsonObject w in ws.OfType<JsonObject>())
                {
                    FSharpOption<double> omega = w["softOmega"] is JsonValue so && so.TryGetValue<double>(out double d) ? FSharpOption<double>.Some(d) : null;
                    works.Add(new WorkScanObservation(Str(w, "workId"), Str(w, "qualifiedId"), Str(w, "workName"), Str(w, "systemName"), Str(w, "flowName"), Str(w, "stageId"),
                        Str(w, "phase"), Int(w, "tokenRootId"), Int(w, "execId"), Int(w, "elapsedMs"), Int(w, "durationMs"), Int(w, "watchdogMs"), Bool(w, "outputIntent"),
                        Bool(w, "faultHs03"), Bool(w, "whileHold"), Bool(w, "interlockBlocked"), Bool(w, "zoneMutexBlocked"), Bool(w, "callWaiting"), Bool(w, "joinWaiting"),
                        Bool(w, "downstreamGuardBlocked"), Bool(w, "downstreamOccupied"), Bool(w, "hasOutgoingTransfer"), omega, null));
                }
            }
            var kinds = MapModule.Empty<int, string>();
            if (f["productKindByRoot"] is JsonObject pk)
            {
                foreach (KeyValuePair<string, JsonNode> kv in pk)
                {
                    if (int.TryParse(kv.Key, out int root) && kv.Value is JsonValue kvv && kvv.TryGetValue<string>(out string kind))
                        kinds = kinds.Add(root, kind);
                }
            }
            FSharpOption<int> sys = f["sysState"] is JsonValue sv && sv.TryGetValue<int>(out int st) ? FSharpOption<int>.Some(st) : null;
            FSharpOption<Tuple<string, string>> silent = f["silentActuationStop"] is JsonObject sa ? FSharpOption<Tuple<string, string>>.Some(Tuple.Create(Str(sa, "unitId"), Str(sa, "detail"))) : null;
            long timeMs = f["timeMs"] is JsonValue tv && tv.TryGetValue<long>(out long t) ? t : 0L;
            return new ProductionScanFrame(Int(f, "scan"), timeMs, Math.Max(1, Int(f, "scanPeriodMs")), ListModule.OfSeq(works), MapModule.Empty<int, FSharpList<int>>(),
                Ints(f["exitedRoots"]), Ints(f["droppedRoots"]), kinds, sys, Bool(f, "estopActive"), Pairs(f["reedContradictions"]), Pairs(f["mechanicalJams"]), silent, null);
        }

        /// <summary>
        /// One production operation on the settings' "source": evaluate (a run on its own
        /// tracker), ingest (the settings' committed frames, or a run, into the ledger), replay
        /// (reset, then ingest), reset, status and export_csv (the ledger's summary and CSV),
        /// correct/correction, repair-session/record_repair, or manage (the settings' "action").
        /// The settings' nested "options" stand for the top-level ones they do not set.
        /// Only the owner may change the ledger.
        /// </summary>
        public static FSharpResult<JsonObject, Tuple<int, string, string>> executeOperation(ProductionLedgerStore ledger, TriPlaneAasRepository aasRepo, string repoRoot, bool isOwner, FSharpOption<JsonObject> settingsOpt, string operation)
        {
            JsonObject opts = settingsOpt == null ? new JsonObject() : settingsOpt.Value;
            if (opts["options"] is JsonObject nested)
            {
                opts = opts.DeepClone().AsObject();
                foreach (KeyValuePair<string, JsonNode> kv in nested)
                    if (!opts.ContainsKey(kv.Key)) opts[kv.Key] = kv.Value?.DeepClone();
            }
            string source = ReadText(opts, "source") ?? "";
            string op = operation;
            if (string.Equals(op, "manage"))
            {
                op = ReadText(opts, "action") ?? "";
                if (string.Equals(op, "manage") || op.Length == 0)
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "PRODUCTION_ACTION_REQUIRED", "productionManage needs action: status, evaluate, ingest, export_csv, replay, reset, correct, record_repair or repair-session."));
            }
            bool mutation = IsLedgerMutation(op) || ReadBool(opts, "persist");
            if (mutation && !isOwner)
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(401, "PRODUCTION_OWNER_REQUIRED", "Changing the production ledger needs the owner token or a direct loopback caller in local agent mode."));
            long? expected = ReadLong(opts["expectedRevision"]);
            int revision = ledger.Summary().CalculationRevision;
            if (mutation && expected != null && expected.Value != revision)
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(409, "PRODUCTION_REVISION_CONFLICT", $"expectedRevision {expected.Value} is not the ledger's calculation revision {revision}."));
            string idemKey = ReadText(opts, "idempotency_key") ?? ReadText(opts, "idempotencyKey");
            if (idemKey != null)
            {
                lock (ledger.gate)
                {
                    if (ledger.idempotencyCache.TryGetValue(op + "|" + idemKey, out string cached))
                    {
                        JsonObject replayed = JsonNode.Parse(cached).AsObject();
                        replayed["idempotentReplay"] = JsonValue.Create(true);
                        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(replayed);
                    }
                }
            }
            FSharpResult<JsonObject, Tuple<int, string, string>> result = ExecuteOperationCore(ledger, repoRoot, source, opts, op);
            if (mutation && result.IsOk)
                SyncKpiSubmodel(aasRepo, ledger);
            if (idemKey != null && result.IsOk)
            {
                lock (ledger.gate)
                {
                    ledger.idempotencyCache[op + "|" + idemKey] = result.ResultValue.ToJsonString();
                }
            }
            return result;
        }

        internal static FSharpResult<JsonObject, Tuple<int, string, string>> ExecuteOperationCore(ProductionLedgerStore ledger, string repoRoot, string source, JsonObject opts, string op)
        {
            FSharpOption<string> execMode = ReadText(opts, "executionMode") is string m ? FSharpOption<string>.Some(m) : null;
            switch (op)
            {
                case "evaluate":
                {
                    var run = ParseAndPrepareScan(source, opts, repoRoot, execMode, false, null);
                    if (run.IsError)
                        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(run.ErrorValue);
                    JsonObject outObj = run.ResultValue.Item6;
                    ProductionSummarySnapshot summary = ApplyCorrections(run.ResultValue.Item4, RequestCorrections(opts));
                    foreach (KeyValuePair<string, JsonNode> kv in ProductionManagement.summaryToJsonObject(summary))
                        outObj[kv.Key] = kv.Value?.DeepClone();
                    outObj["operation"] = JsonValue.Create("evaluate");
                    bool persist = ReadBool(opts, "persist");
                    if (persist)
                        Commit(ledger, opts, execMode, run.ResultValue.Item5, FSharpOption<string>.Some(run.ResultValue.Item1.ProjectName), FSharpOption<string>.Some(run.ResultValue.Item2));
                    outObj["ledgerCommitted"] = JsonValue.Create(persist);
                    outObj["trackerConfig"] = ledger.serializeTrackerConfig(run.ResultValue.Item3);
                    if (ReadBool(opts, "includeTimelineSnaps"))
                        outObj["timelineSnaps"] = TimelineSnaps(run.ResultValue.Item3, run.ResultValue.Item5, opts);
                    if (ReadBool(opts, "verifyPythonSidecar"))
                        AddSidecarParity(outObj, run.ResultValue.Item4, run.ResultValue.Item5, run.ResultValue.Item3, repoRoot, false);
                    if (ReadBool(opts, "includeCsv"))
                        outObj["csv"] = JsonValue.Create(ProductionManagement.summaryToCsv(summary));
                    if (ReadBool(opts, "includeFrames"))
                        outObj["frames"] = new JsonArray(run.ResultValue.Item5.Select(f => (JsonNode)ProductionManagement.frameToJsonObject(f)).ToArray());
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(outObj);
                }
                case "status":
                {
                    static FSharpOption<FSharpOption<T>> Filter<T>(JsonObject o, string k) =>
                        FSharpOption<FSharpOption<T>>.Some(o[k] is JsonValue v && v.TryGetValue<T>(out T x) ? FSharpOption<T>.Some(x) : null);
                    var status = ledger.BuildStatusJson(Filter<long>(opts, "windowStartMs"), Filter<long>(opts, "windowEndMs"), Filter<int>(opts, "asOfRevision"), Filter<long>(opts, "cursor"));
                    if (status.IsOk)
                        status.ResultValue["operation"] = JsonValue.Create("status");
                    if (status.IsOk && ReadBool(opts, "verifyPythonSidecar"))
                        AddSidecarParity(status.ResultValue, ledger.Summary(), ledger.EventFrames(), ledger.activeConfig, repoRoot, true);
                    return status;
                }
                case "export_csv":
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(new JsonObject { ["operation"] = "export_csv", ["csv"] = ledger.ExportCsv() });
                case "ingest":
                case "replay":
                {
                    long? fromCursor = string.Equals(op, "replay") ? ReadLong(opts["fromCursor"]) : null;
                    if (fromCursor != null && (fromCursor.Value < ledger.earliestCursor || fromCursor.Value > ledger.latestCursor))
                        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(416, "PRODUCTION_CURSOR_OUT_OF_RANGE", $"fromCursor {fromCursor.Value} is outside {ledger.earliestCursor}..{ledger.latestCursor}."));
                    if (string.Equals(op, "replay"))
                        ledger.Reset(RequestTrackerConfig(ledger, opts, execMode == null ? ledger.activeConfig.ExecutionMode : execMode.Value), fromCursor ?? 0L);
                    FSharpList<ProductionScanFrame> frames;
                    FSharpOption<string> projectName = null, sourceSha = null;
                    if (opts["frames"] is JsonArray committed)
                    {
                        frames = ListModule.OfSeq(committed.OfType<JsonObject>().Select(FrameFromJson));
                    }
                    else if (fromCursor != null && source.Length == 0)
                    {
                        frames = FSharpList<ProductionScanFrame>.Empty;
                    }
                    else
                    {
                        var run = ParseAndPrepareScan(source, opts, repoRoot, execMode, false, null);
                        if (run.IsError)
                            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(run.ErrorValue);
                        frames = run.ResultValue.Item5;
                        projectName = FSharpOption<string>.Some(run.ResultValue.Item1.ProjectName);
                        sourceSha = FSharpOption<string>.Some(run.ResultValue.Item2);
                    }
                    JsonObject summary = Commit(ledger, opts, execMode, frames, projectName, sourceSha);
                    summary["operation"] = JsonValue.Create(op);
                    summary["ingestedFrames"] = JsonValue.Create(frames.Length);
                    summary["ledgerCommitted"] = JsonValue.Create(true);
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(summary);
                }
                case "reset":
                {
                    JsonObject summary = ledger.Reset(RequestTrackerConfig(ledger, opts, execMode == null ? ledger.activeConfig.ExecutionMode : execMode.Value));
                    summary["operation"] = JsonValue.Create("reset");
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(summary);
                }
                case "correct":
                case "correction":
                case "repair-session":
                case "record_repair":
                {
                    JsonObject body = opts["correction"] as JsonObject ?? opts["repairSession"] as JsonObject ?? opts;
                    string kind = string.Equals(op, "repair-session") || string.Equals(op, "record_repair") ? "REPAIR_SESSION" : "CORRECTION";
                    if (string.Equals(kind, "CORRECTION") && string.IsNullOrWhiteSpace(ReadText(body, "reason")))
                        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "PRODUCTION_CORRECTION_REASON_REQUIRED", "A correction needs its audit reason (reason)."));
                    JsonObject outObj = ledger.AppendCorrection(kind, body);
                    outObj["operation"] = JsonValue.Create(op);
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(outObj);
                }
                default:
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(404, "PRODUCTION_OPERATION_UNKNOWN", $"Unknown production operation '{op}'."));
            }
        }

        /// <summary>
        /// Frames into the ledger (started anew first when resetBeforePersist), with the
        /// request's corrections and repair sessions; the retention watermark then moves to
        /// advanceEarliestCursorTo. Answers the ledger's summary.
        /// </summary>
        internal static JsonObject Commit(ProductionLedgerStore ledger, JsonObject opts, FSharpOption<string> execMode, FSharpList<ProductionScanFrame> frames, FSharpOption<string> projectName, FSharpOption<string> sourceSha)
        {
            if (ReadBool(opts, "resetBeforePersist"))
                ledger.Reset(RequestTrackerConfig(ledger, opts, execMode == null ? ledger.activeConfig.ExecutionMode : execMode.Value));
            foreach (Tuple<string, JsonObject> r in RequestCorrections(opts))
                ledger.AppendCorrection(r.Item1, r.Item2);
            JsonObject summary = ledger.Ingest(frames, projectName, sourceSha);
            long? retainFrom = ReadLong(opts["advanceEarliestCursorTo"]);
            return retainFrom == null ? summary : ledger.AdvanceEarliestCursor(retainFrom.Value);
        }

        /// <summary>
        /// AAS SM-05: the ledger summary's counters into the same-named properties of its
        /// project's OperationalAndMaintenanceKPI submodel, where the repository holds one.
        /// </summary>
        internal static void SyncKpiSubmodel(TriPlaneAasRepository aasRepo, ProductionLedgerStore ledger)
        {
            if (aasRepo == null || ledger.lastProjectNameOpt == null)
                return;
            string smId = "urn:melronor:aas:sm:" + AasType2Model.makeUrnSegment("Project", ledger.lastProjectNameOpt.Value) + ":OperationalAndMaintenanceKPI";
            foreach (KeyValuePair<string, JsonNode> kv in ProductionManagement.summaryToJsonObject(ledger.Summary()))
                if (kv.Value is JsonValue v)
                    aasRepo.PatchSubmodelElementJson(smId, char.ToUpperInvariant(kv.Key[0]) + kv.Key.Substring(1), JsonValue.Create(v.ToString()), true, null);
        }

        internal static bool IsLedgerMutation(string op) => !string.Equals(op, "evaluate") && !string.Equals(op, "status") && !string.Equals(op, "export_csv");

        /// <summary>
        /// The POST handler of one production operation: CORS and origin checks, then the JSON
        /// body (source and settings) through executeOperation, the caller's ownership as the
        /// workbench grants it.
        /// </summary>
        internal sealed class AasRouteHandlerFactory : FSharpFunc<string, FSharpFunc<HttpContext, Task>>
        {
            public string repoRoot;
            public ProductionLedgerStore ledger;
            public FSharpFunc<Unit, TriPlaneAasRepository> getAasRepo;

            internal AasRouteHandlerFactory(string repoRoot, ProductionLedgerStore ledger, FSharpFunc<Unit, TriPlaneAasRepository> getAasRepo)
            {
                this.repoRoot = repoRoot;
                this.ledger = ledger;
                this.getAasRepo = getAasRepo;
            }

            public override FSharpFunc<HttpContext, Task> Invoke(string op) => new OperationRoute(this, op);
        }

        internal sealed class OperationRoute : FSharpFunc<HttpContext, Task>
        {
            public AasRouteHandlerFactory factory;
            public string op;

            internal OperationRoute(AasRouteHandlerFactory factory, string op)
            {
                this.factory = factory;
                this.op = op;
            }

            internal static Task Reply(HttpContext ctx, int status, JsonObject body)
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                return ctx.Response.WriteAsync(body.ToJsonString(HostSerializers.jsonOptions), ctx.RequestAborted);
            }

            internal static JsonObject Rejected(string code, string message) => new JsonObject
            {
                ["status"] = "REJECTED",
                ["error"] = new JsonObject { ["code"] = code, ["message"] = message },
            };

            public override Task Invoke(HttpContext ctx) => Run(ctx);

            internal async Task Run(HttpContext ctx)
            {
                applyCors(ctx);
                if (HttpMethods.IsOptions(ctx.Request.Method))
                {
                    ctx.Response.StatusCode = 204;
                    return;
                }
                if (!isAllowedPostOrigin(ctx))
                {
                    await Reply(ctx, 403, Rejected("PRODUCTION_ORIGIN_REFUSED", "The request origin may not call the production API."));
                    return;
                }
                JsonObject body;
                try
                {
                    using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
                    string text = await reader.ReadToEndAsync(ctx.RequestAborted);
                    body = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject;
                }
                catch (System.Text.Json.JsonException)
                {
                    body = null;
                }
                if (body == null)
                {
                    await Reply(ctx, 400, Rejected("PRODUCTION_BODY_INVALID", "The request body must be a JSON object."));
                    return;
                }
                bool isOwner = (HostPrivacy.isLocalAgentMode() && isDirectLoopback(ctx)) || hasVerifiedOwnerHeader(ctx);
                var result = executeOperation(factory.ledger, factory.getAasRepo.Invoke(null), factory.repoRoot, isOwner, FSharpOption<JsonObject>.Some(body), op);
                if (result.IsOk)
                {
                    JsonObject ok = result.ResultValue;
                    ok["status"] = JsonValue.Create("OK");
                    await Reply(ctx, 200, ok);
                }
                else
                {
                    await Reply(ctx, result.ErrorValue.Item1, Rejected(result.ErrorValue.Item2, result.ErrorValue.Item3));
                }
            }
        }

        /// <summary>GET/POST /api/production/capabilities.</summary>
        internal sealed class CapabilitiesEndpoint
        {
            public string repoRoot;
            public ProductionLedgerStore ledger;
            public FSharpFunc<Unit, TriPlaneAasRepository> getAasRepo;

            internal CapabilitiesEndpoint(string repoRoot, ProductionLedgerStore ledger, FSharpFunc<Unit, TriPlaneAasRepository> getAasRepo)
            {
                this.repoRoot = repoRoot;
                this.ledger = ledger;
                this.getAasRepo = getAasRepo;
            }

            internal Task Invoke(HttpContext ctx) => HandleCapabilitiesRequest(ctx);
        }

        /// <summary>GET /api/production/status.</summary>
        internal sealed class LedgerPostHandler
        {
            public ProductionLedgerStore ledger;

            internal LedgerPostHandler(ProductionLedgerStore ledger)
            {
                this.ledger = ledger;
            }

            internal Task Invoke(HttpContext ctx) => HandleStatusRequest(ledger, ctx);
        }

        /// <summary>GET /api/production/export.csv.</summary>
        internal sealed class ExportCsvEndpoint
        {
            public ProductionLedgerStore ledger;

            internal ExportCsvEndpoint(ProductionLedgerStore ledger)
            {
                this.ledger = ledger;
            }

            internal Task Invoke(HttpContext ctx) => HandleExportCsvRequest(ledger, ctx);
        }

        /// <summary>A POST route bound to one production operation.</summary>
        internal class OperationEndpoint
        {
            public FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory;
            public string op;

            internal OperationEndpoint(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory, string op)
            {
                this.routeFactory = routeFactory;
                this.op = op;
            }

            internal Task Invoke(HttpContext ctx) => routeFactory.Invoke(op).Invoke(ctx);
        }

        internal sealed class EvaluateActionHandler : OperationEndpoint
        {
            internal EvaluateActionHandler(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory) : base(routeFactory, "manage") { }
        }

        internal sealed class EvaluateEndpoint : OperationEndpoint
        {
            internal EvaluateEndpoint(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory) : base(routeFactory, "evaluate") { }
        }

        internal sealed class IngestEndpoint : OperationEndpoint
        {
            internal IngestEndpoint(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory) : base(routeFactory, "ingest") { }
        }

        internal sealed class CorrectEndpoint : OperationEndpoint
        {
            internal CorrectEndpoint(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory) : base(routeFactory, "correct") { }
        }

        internal sealed class CorrectAliasHandler : OperationEndpoint
        {
            internal CorrectAliasHandler(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory) : base(routeFactory, "correction") { }
        }

        internal sealed class AddRepairSessionHandler : OperationEndpoint
        {
            internal AddRepairSessionHandler(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory) : base(routeFactory, "repair-session") { }
        }

        internal sealed class ReplayEndpoint : OperationEndpoint
        {
            internal ReplayEndpoint(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory) : base(routeFactory, "replay") { }
        }

        internal sealed class ResetEndpoint : OperationEndpoint
        {
            internal ResetEndpoint(FSharpFunc<string, FSharpFunc<HttpContext, Task>> routeFactory) : base(routeFactory, "reset") { }
        }
    }
}
