// The SILS closed-loop production run (jya) and the request readers of HostProduction /
// HostProductionSils that no file held (002-state).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Runtime.MilsEngine;
using static Melronor.Runtime.ProductionManagement;
using static Melronor.Host.HostMils;

namespace Melronor.Host
{
    public static partial class HostProductionSils
    {
        /// <summary>A manual flow ("Manual", or a name ending in "Manual"), whose works production ignores.</summary>
        internal static bool isManualFlowName(string flowName) =>
            !string.IsNullOrEmpty(flowName) && flowName.EndsWith("Manual", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Checks a closed object's keys: every required key present, no key outside the required
        /// and optional ones. Fails with the code naming the label and the key.
        /// </summary>
        internal static JsonObject jxp(string code, string label, FSharpList<string> requiredKeys, FSharpList<string> optionalKeys, JsonObject obj, Unit unitVar)
        {
            foreach (string key in requiredKeys)
            {
                if (!obj.ContainsKey(key))
                    return failCode<JsonObject>(code, label + "." + key + " is required");
            }
            foreach (KeyValuePair<string, JsonNode> kv in obj)
            {
                if (!requiredKeys.Contains(kv.Key) && !optionalKeys.Contains(kv.Key))
                    return failCode<JsonObject>(code, label + " has unknown field '" + kv.Key + "'");
            }
            return obj;
        }

        /// <summary>
        /// One execution's inputs: the "token.&lt;field&gt;" values and the other input values,
        /// each as scalars.
        /// </summary>
        internal static Tuple<FSharpMap<string, ScalarValue>, FSharpMap<string, ScalarValue>> jxt(ControlProjectIr ir, JsonObject eo)
        {
            var tokenFields = MapModule.Empty<string, ScalarValue>();
            var inputs = MapModule.Empty<string, ScalarValue>();
            foreach (KeyValuePair<string, JsonNode> kv in eo)
            {
                ScalarValue v = HostStateModule.SnapshotScalar(kv.Key, kv.Value);
                if (kv.Key.StartsWith("token.", StringComparison.Ordinal))
                    tokenFields = tokenFields.Add(kv.Key, v);
                else
                    inputs = inputs.Add(kv.Key, v);
            }
            return Tuple.Create(tokenFields, inputs);
        }

        internal sealed partial class NamedIntParser
        {
            /// <summary>A (work id, count) entry; a JSON null keeps the work with no count, a key naming no work is dropped.</summary>
            public override FSharpOption<Tuple<string, FSharpOption<int>>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                FSharpOption<string> workId = HostProduction.resolveWorkId(ControlIr, kv.Key);
                if (workId == null)
                    return null;
                if (kv.Value == null)
                    return FSharpOption<Tuple<string, FSharpOption<int>>>.Some(Tuple.Create(workId.Value, (FSharpOption<int>)null));
                return kv.Value is JsonValue v && v.TryGetValue<int>(out int n)
                    ? FSharpOption<Tuple<string, FSharpOption<int>>>.Some(Tuple.Create(workId.Value, FSharpOption<int>.Some(n)))
                    : null;
            }
        }

        /// <summary>The scans at which the options' externalStimulus starts works, by work id.</summary>
        internal static FSharpMap<int, FSharpSet<string>> StimulusOf(ControlProjectIr ir, JsonObject opts)
        {
            if (opts == null || opts["externalStimulus"] is not JsonObject)
                return MapModule.Empty<int, FSharpSet<string>>();
            return MapModule.OfSeq(SeqModule.Choose(new HostProduction.WorkIdSetParser(ir), opts["externalStimulus"].AsObject()));
        }

        /// <summary>
        /// The SILS closed loop on a prepared MILS session from the request's initial tokens (as
        /// the model evaluation): the entry works start at scan 0 (and the options'
        /// externalStimulus works at their scans), the guards read the request's inputs
        /// (RequestRunInputs), each scan's works, exited and dropped roots
        /// and product kinds become a production frame with the fault injections applied, and
        /// the tracker observes every frame. The run ends at the scan budget, or once nothing runs, no start, edge or scheduled input is pending and
        /// every injected fault has passed. Returns the frames and the first guard block.
        /// </summary>
        internal static FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<Tuple<int, string>>>, string> jya(IrProductionTopology topo, JsonObject opts, int scanPeriodMs, FSharpOption<int> explicitMaxScansOpt, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<ProductionScanFrame, ProductionScanFrame>>> applyFaults, FSharpFunc<int, bool> isHardFaultAtScan, int maxFaultScan, Tracker tracker, FSharpOption<TimelineSnapRecorder> snapRecorderOpt, FSharpResult<MilsSessionPreparation, Tuple<string, string>> prepared, Unit unitVar)
        {
            MilsSessionPreparation prep = prepared.ResultValue;
            ControlProjectIr ir = prep.ProjectIr;
            Tuple<ControlProjectIr, FSharpMap<int, FSharpMap<string, ScalarValue>>> inputs = HostProduction.RequestRunInputs(ir, opts);
            var mils = new MilsSession(inputs.Item1, prep.OwnDurationMap, prep.CallList, prep.ObserveTargetMap, prep.EntryWorkIdList, prep.ActiveScopeSet, null, MilsFrameRetention.NewRetainRecent(1));
            mils.state = RuntimeEngine.initScanStateWithOriginBoot(ir, HostProduction.RequestInitialTokens(ir, opts), false);
            FSharpMap<string, string> productOf = ClosedInitialGuard.productKindOfCommandWork(ir);
            FSharpMap<int, FSharpSet<string>> stimulus = StimulusOf(ir, opts);
            if (!stimulus.ContainsKey(0))
                stimulus = stimulus.Add(0, new FSharpSet<string>(prep.EntryWorkIdList));
            // The snapshot's values hold from scan 0, each scheduled value from its scan on.
            FSharpMap<string, ScalarValue> values = inputs.Item1.InputSnapshot;
            int lastStart = stimulus.Select(kv => kv.Key).Concat(inputs.Item2.Select(kv => kv.Key)).DefaultIfEmpty(0).Max();
            int maxScans = explicitMaxScansOpt != null ? explicitMaxScansOpt.Value : Math.Max(200, Math.Max(maxFaultScan, lastStart) + 20);
            int roundsLeft = TryGetInt(opts, "rounds", 1);
            var empty = SetModule.Empty<string>();
            var frames = new List<ProductionScanFrame>();
            FSharpOption<Tuple<int, string>> blocked = null;
            bool faultBefore = false;
            for (int s = 0; s < maxScans; s++)
            {
                FSharpOption<FSharpSet<string>> starts = MapModule.TryFind(s, stimulus);
                FSharpOption<FSharpMap<string, ScalarValue>> scheduled = MapModule.TryFind(s, inputs.Item2);
                if (scheduled != null)
                    values = MapModule.Fold(EnvironmentAccumulator.Instance, values, scheduled.Value);
                var input = new MilsScanInput(starts == null ? empty : starts.Value, empty, empty, true, null, values, values);
                MilsStepOutcome outcome = mils.Step(input);
                if (outcome.Blocked != null && blocked == null)
                    blocked = FSharpOption<Tuple<int, string>>.Some(Tuple.Create(s, outcome.Blocked.Value));
                ScanState after = mils.State;
                bool hard = isHardFaultAtScan.Invoke(s);
                var tokens = new Dictionary<string, int>(StringComparer.Ordinal);
                var kinds = MapModule.Empty<int, string>();
                foreach (KeyValuePair<string, WorkRuntimeState> kv in after.Works)
                {
                    if (kv.Value.TokenRootId > 0)
                        tokens[kv.Key] = kv.Value.TokenRootId;
                    if (kv.Value.TokenRootId > 0 && productOf.ContainsKey(kv.Key))
                        kinds = kinds.Add(kv.Value.TokenRootId, productOf[kv.Key]);
                }
                var builder = new WorkObservationBuilder(mils, false,
                    new Dictionary<string, Tuple<string, FSharpSet<string>, string, string, FSharpMap<string, FSharpList<string>>, FSharpMap<string, FSharpList<string>>>>(),
                    new Dictionary<string, FSharpList<string>>(), empty, topo, hard, after, mils.ledger, tokens, new Dictionary<string, int>());
                FSharpList<WorkScanObservation> works = ListModule.Map<IrWork, WorkScanObservation>(builder, ListModule.Filter<IrWork>(FuncConvert.FromFunc<IrWork, bool>(w => after.Works.ContainsKey(w.Id)), ir.Works));
                var frame = new ProductionScanFrame(s, (long)s * scanPeriodMs, scanPeriodMs, works, MapModule.Empty<int, FSharpList<int>>(),
                    SetModule.ToList(after.TraceExitedRoots), SetModule.ToList(after.TraceDroppedRoots), kinds, null, false,
                    FSharpList<Tuple<string, string>>.Empty, FSharpList<Tuple<string, string>>.Empty, null, null);
                frame = FSharpFunc<int, bool>.InvokeFast(applyFaults, s, faultBefore && !hard, frame);
                faultBefore = hard;
                tracker.Observe(frame);
                frames.Add(frame);
                if (!outcome.Running && !outcome.PendingEdges && s >= lastStart && s >= maxFaultScan)
                {
                    // "rounds" feeds that many: an idle run rewinds the product rounds
                    // (rewoundRound) and starts the entry works again the next scan.
                    if (--roundsLeft <= 0)
                        break;
                    foreach (IrApiRound r in ir.ProductApiRounds)
                        mils.state = RuntimeEngine.rewoundRound(ir, mils.state, r);
                    stimulus = stimulus.Add(lastStart = s + 1, new FSharpSet<string>(prep.EntryWorkIdList));
                }
            }
            if (snapRecorderOpt != null)
                snapRecorderOpt.Value.CaptureManualSnap(tracker, FSharpOption<string>.Some("SILS_MODEL_PLANT_END"));
            return FSharpResult<Tuple<FSharpList<ProductionScanFrame>, FSharpOption<Tuple<int, string>>>, string>.NewOk(
                Tuple.Create(ListModule.OfSeq(frames), blocked));
        }
        /// <summary>
        /// The physical SILS run (DS_SILS): the source compiled with the options' plant models
        /// ("silsPlants") into a SILS program, its machine started and stepped scan by scan,
        /// each scan's kernel state a production frame with the fault injections applied and
        /// observed by the tracker. Returns the frames and the program's call lifecycle policy.
        /// </summary>
        internal static Tuple<FSharpList<ProductionScanFrame>, FSharpOption<SilsLifecyclePolicy>> runDsSilsPhysical(string source, ControlProjectIr ir, IrProductionTopology topo, JsonObject opts, int scanPeriodMs, FSharpOption<int> explicitMaxScansOpt, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<ProductionScanFrame, ProductionScanFrame>>> applyFaults, FSharpFunc<int, bool> isHardFaultAtScan, int maxFaultScan, Tracker tracker, FSharpOption<TimelineSnapRecorder> snapRecorderOpt)
        {
            var plants = new List<PlantProgram>();
            if (opts != null && opts["silsPlants"] is JsonArray plantInputs)
            {
                foreach (JsonNode p in plantInputs)
                    plants.Add(HostSils.CompilePlantFromInput(asClosedObj("SILS_REQUEST_INVALID", "silsPlants[]", p, FSharpList<string>.Empty, ListModule.OfArray(new[] { "profile", "instance", "profileText", "instanceText" }))));
            }
            FSharpOption<string> entryOpt = tryStr(opts, "entryWorkId");
            string entryRef = entryOpt != null ? entryOpt.Value : ir.EntryWorkIds.IsEmpty ? failCode<string>("SILS_ENTRY_REQUIRED", "DS_SILS needs entryWorkId or a project entry work") : ir.EntryWorkIds.Head;
            int watchdog = TryGetInt(opts, "watchdogMs", 0);
            var options = new SilsExecutionOptions(watchdog > 0 ? FSharpOption<int>.Some(watchdog) : null, FSharpList<SilsSensorSequence>.Empty);
            SilsProgram program = SilsIrCompiler.compileWithOptions(source, ListModule.OfSeq(plants), entryRef, options);
            SilsRuntime.Machine machine = SilsRuntime.create(program, "production-" + Guid.NewGuid().ToString("N"), "production");
            machine.Command("production-start", "1", "START");
            int maxScans = explicitMaxScansOpt != null ? explicitMaxScansOpt.Value : Math.Max(200, maxFaultScan + 20);
            var disturbances = MapModule.Empty<string, FSharpMap<string, FSharpList<PlantDisturbance>>>();
            var frames = new List<ProductionScanFrame>();
            bool faultBefore = false;
            for (int s = 0; s < maxScans; s++)
            {
                SilsFrame sf = machine.Step(disturbances);
                FSharpOption<SilsProductionState> production = machine.ReadProduction().Item2;
                ScanState kernel = sf.Control.Kernel;
                bool hard = isHardFaultAtScan.Invoke(s);
                var builder = new WorkScanObservationBuilder(options, topo, sf, production, null, kernel);
                FSharpList<WorkScanObservation> works = ListModule.Map<IrWork, WorkScanObservation>(builder, ListModule.Filter<IrWork>(FuncConvert.FromFunc<IrWork, bool>(w => kernel.Works.ContainsKey(w.Id)), program.Ir.Works));
                var frame = new ProductionScanFrame(s, (long)s * scanPeriodMs, scanPeriodMs, works, MapModule.Empty<int, FSharpList<int>>(),
                    FSharpList<int>.Empty, FSharpList<int>.Empty, MapModule.Empty<int, string>(), null, false,
                    FSharpList<Tuple<string, string>>.Empty, FSharpList<Tuple<string, string>>.Empty, null, null);
                frame = FSharpFunc<int, bool>.InvokeFast(applyFaults, s, faultBefore && !hard, frame);
                faultBefore = hard;
                tracker.Observe(frame);
                frames.Add(frame);
                if (machine.Failed)
                    break;
            }
            if (snapRecorderOpt != null)
                snapRecorderOpt.Value.CaptureManualSnap(tracker, FSharpOption<string>.Some("DS_SILS_END"));
            return Tuple.Create(ListModule.OfSeq(frames), program.CallLifecycle);
        }
    }

    public static partial class HostProduction
    {
        internal sealed partial class WorkIdSetParser
        {
            /// <summary>(scan, work ids) of one "scan": [work refs] entry; a bad scan key or a ref naming no work drops the entry.</summary>
            public override FSharpOption<Tuple<int, FSharpSet<string>>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                if (!int.TryParse(kv.Key, NumberStyles.None, CultureInfo.InvariantCulture, out int scan))
                    return null;
                IEnumerable<JsonNode> refs = kv.Value is JsonArray arr ? arr : new[] { kv.Value };
                var ids = new List<string>();
                foreach (JsonNode r in refs)
                {
                    FSharpOption<string> id = r is JsonValue v && v.TryGetValue<string>(out string raw) ? resolveWorkId(ir, raw) : null;
                    if (id == null)
                        return null;
                    ids.Add(id.Value);
                }
                return FSharpOption<Tuple<int, FSharpSet<string>>>.Some(Tuple.Create(scan, new FSharpSet<string>(ids)));
            }
        }

        internal sealed partial class BindingMapParser
        {
            /// <summary>
            /// (scan, binding name -> value) of one "scan": {name: value} entry; names match a
            /// binding as MatchesBindingKey does, a name matching none is refused as verify.run
            /// refuses an undeclared inputSnapshot name.
            /// </summary>
            public override FSharpOption<Tuple<int, FSharpMap<string, ScalarValue>>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                if (!int.TryParse(kv.Key, NumberStyles.None, CultureInfo.InvariantCulture, out int scan) || kv.Value is not JsonObject values)
                    return null;
                var map = MapModule.Empty<string, ScalarValue>();
                foreach (KeyValuePair<string, JsonNode> entry in values)
                {
                    FSharpOption<ScalarBinding> binding = ListModule.TryFind<ScalarBinding>(new MatchesBindingKey(entry), bindings);
                    if (binding == null)
                        throw new HostStateModule.RunInputRejected(new JsonObject { ["code"] = "TYPED_INPUT_UNKNOWN_REFERENCE", ["message"] = "inputSchedule names a variable, observe or token field that is not declared", ["reference"] = entry.Key });
                    map = map.Add(binding.Value.QualifiedName, HostStateModule.SnapshotScalar(entry.Key, entry.Value));
                }
                return FSharpOption<Tuple<int, FSharpMap<string, ScalarValue>>>.Some(Tuple.Create(scan, map));
            }
        }
    }
}
