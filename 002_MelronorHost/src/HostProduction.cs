/*
 * Reads loosely typed JSON fields with fallbacks, builds fault-injection rules from JSON entries,
 * and overlays the rules active at a scan onto a production scan frame. applyFaultInjections
 * selects the rules whose scan range covers the current scan, and ApplyActiveFaultRules folds them
 * one by one into a newly built frame. RunTrackerScript serializes the tracker config and frames
 * into one JSON request and passes it to a tracker script through a chosen interpreter.
 * ValidateExecutionMode screens the requested mode first, and EvaluateWorkGuard needs guards
 * compiled beforehand under the same key format it builds.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Runtime;
using static Melronor.Runtime.ProductionManagement;

namespace Melronor.Host
{
    public static partial class HostProduction
    {
        /// <summary>
        /// Returns None (null) when the object is null, the key is missing or holds JSON null, or
        /// the value cannot be read as a long; any conversion exception is swallowed rather than
        /// reported.
        /// </summary>
        internal static FSharpOption<long> tryI64Opt(JsonObject o, string k)
        {
            if (o == null || !o.ContainsKey(k) || o[k] == null)
                return null;
            try
            {
                return FSharpOption<long>.Some(o[k].GetValue<long>());
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static double tryFloat(JsonObject o, string k, double fallback)
        {
            if (o == null || !o.ContainsKey(k) || o[k] == null)
                return fallback;
            try
            {
                var v = o[k].GetValue<double>();
                // A NaN or infinite value is treated like a missing one, so callers only ever get
                // a finite number or their fallback.
                return double.IsFinite(v) ? v : fallback;
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        /// <summary>
        /// Unlike the numeric readers, a present value of the wrong kind is not replaced by the
        /// fallback: a number or the string "true" throws ArgumentException naming the key, and
        /// only a missing or null value yields the fallback.
        /// </summary>
        internal static bool tryBool(JsonObject o, string k, bool fallback)
        {
            if (o == null || !o.ContainsKey(k) || o[k] == null)
                return fallback;
            switch (o[k].GetValueKind())
            {
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    throw new ArgumentException($"{k} must be a boolean.");
            }
        }

        internal static FSharpOption<string> resolveWorkId(ControlProjectIr ir, string rawRef)
        {
            // A null, empty or whitespace reference never matches a work; other references are
            // trimmed before matching.
            if (string.IsNullOrWhiteSpace(rawRef))
                return null;
            var raw = rawRef.Trim();
            // The first work in ir.Works that the predicate accepts wins, so list order decides
            // between several matches.
            var match = ListModule.TryFind<IrWork>(new WorkMatchPredicate(ir, raw), ir.Works);
            return match == null ? null : FSharpOption<string>.Some(match.Value.Id);
        }

        /// One fault-injection entry: { "fromScan"|"startScan"|"scan":n, "toScan"|"endScan":m, "kind"|"causeCode"|"cause":"FAULT_CODE",
        ///   optional "targetWorkId"|"workId"|"unitId", optional "detail", optional "softOmega" }.
        internal static IEnumerable<FaultInjectionRule> ParseFaultInjectionRules(ControlProjectIr ir, JsonNode item, Unit unitVar)
        {
            var o = item.AsObject();
            // Key precedence is fromScan, then startScan, then scan, with 0 when none is present;
            // negatives are clamped, so {"scan":-3} starts at 0.
            var fromScan = Math.Max(0, HostProductionSils.TryGetInt(o, "fromScan", HostProductionSils.TryGetInt(o, "startScan", HostProductionSils.TryGetInt(o, "scan", 0))));
            // The end never precedes the start: {"fromScan":5,"toScan":2} gives 5..5, and a
            // missing end makes a single-scan rule.
            var toScan = Math.Max(fromScan, HostProductionSils.TryGetInt(o, "toScan", HostProductionSils.TryGetInt(o, "endScan", fromScan)));
            var codeRaw = HostProductionSils.tryStr(o, "kind") ?? HostProductionSils.tryStr(o, "causeCode") ?? HostProductionSils.tryStr(o, "cause");
            // When none of kind, causeCode or cause is present the rule defaults to
            // WATCHDOG_TIMEOUT_HS03; the code is upper-cased with invariant culture either way.
            var code = (codeRaw == null ? "WATCHDOG_TIMEOUT_HS03" : codeRaw.Value).ToUpperInvariant();
            var unitRefOpt = HostProductionSils.tryStr(o, "targetWorkId") ?? HostProductionSils.tryStr(o, "workId") ?? HostProductionSils.tryStr(o, "unitId");
            var unitRef = unitRefOpt == null ? "" : unitRefOpt.Value;
            var workId = resolveWorkId(ir, unitRef);
            // A resolved work id replaces the reference; an unresolved one is kept as written
            // (untrimmed), and a blank one becomes "SYSTEM". Example: " W1 " matching work W1
            // gives "W1", while an unmatched "X" stays "X".
            var unit = string.IsNullOrWhiteSpace(unitRef) ? "SYSTEM" : unitRef;
            unit = workId == null ? unit : workId.Value;
            var detailOpt = HostProductionSils.tryStr(o, "detail");
            var detail = detailOpt == null ? "" : detailOpt.Value;
            FSharpOption<double> soft = null;
            // softOmega is optional: a non-numeric or non-finite value is silently dropped instead
            // of failing the whole entry.
            if (o.ContainsKey("softOmega") && o["softOmega"] != null)
            {
                try
                {
                    var d = o["softOmega"].GetValue<double>();
                    soft = double.IsFinite(d) ? FSharpOption<double>.Some(d) : null;
                }
                catch (Exception)
                {
                    soft = null;
                }
            }
            // Each entry always yields exactly one rule; the sequence return type lets callers
            // flatten entries into one rule list.
            return new[] { new FaultInjectionRule(fromScan, toScan, code, unit, detail, soft) };
        }

        /// <summary>
        /// Rules are applied in list order, each step building a new frame from the previous one,
        /// so later rules see earlier changes; a rule whose kind text does not parse to a fault
        /// cause is skipped.
        /// </summary>
        internal static ProductionScanFrame ApplyActiveFaultRules(ProductionScanFrame frame, FSharpList<FaultInjectionRule> active, Unit unitVar)
        {
            var acc = frame;
            foreach (var rule in active)
            {
                var causeOpt = tryParseFaultCause(rule.KindText);
                if (causeOpt == null)
                    continue;
                var cause = causeOpt.Value;
                switch (cause.Tag)
                {
                    case EvdazaFaultCause.Tags.MelronorStop:
                        // A stop rule sets the system state to 99 and raises the e-stop flag while
                        // copying every other field unchanged.
                        acc = new ProductionScanFrame(acc.Scan, acc.TimeMs, acc.ScanPeriodMs, acc.Works, acc.MergedSubRoots, acc.ExitedRoots, acc.DroppedRoots, acc.ProductKindByRoot,
                            FSharpOption<int>.Some(99), true, acc.ReedContradictions, acc.MechanicalJams, acc.SilentActuationStopOpt, acc.V2Opt);
                        break;
                    case EvdazaFaultCause.Tags.SensorReedDisagree:
                    {
                        // Each reed-disagreement rule appends its (target work, detail) pair, so
                        // several active rules accumulate in rule order.
                        var reed = ListModule.Append(acc.ReedContradictions, ListModule.Singleton(Tuple.Create(rule.TargetWorkIdText, rule.DetailText)));
                        acc = new ProductionScanFrame(acc.Scan, acc.TimeMs, acc.ScanPeriodMs, acc.Works, acc.MergedSubRoots, acc.ExitedRoots, acc.DroppedRoots, acc.ProductKindByRoot,
                            acc.SysStateOpt, acc.EstopActive, reed, acc.MechanicalJams, acc.SilentActuationStopOpt, acc.V2Opt);
                        break;
                    }
                    case EvdazaFaultCause.Tags.MechanicalJamHs02:
                    {
                        // Mechanical jams accumulate the same way as reed contradictions, one
                        // (target, detail) pair per rule.
                        var jams = ListModule.Append(acc.MechanicalJams, ListModule.Singleton(Tuple.Create(rule.TargetWorkIdText, rule.DetailText)));
                        acc = new ProductionScanFrame(acc.Scan, acc.TimeMs, acc.ScanPeriodMs, acc.Works, acc.MergedSubRoots, acc.ExitedRoots, acc.DroppedRoots, acc.ProductKindByRoot,
                            acc.SysStateOpt, acc.EstopActive, acc.ReedContradictions, jams, acc.SilentActuationStopOpt, acc.V2Opt);
                        break;
                    }
                    case EvdazaFaultCause.Tags.SilentActuationStopHs04:
                    {
                        // The silent actuation stop is a single option, so when several such rules
                        // are active the last one in the list replaces the earlier ones.
                        var stop = FSharpOption<Tuple<string, string>>.Some(Tuple.Create(rule.TargetWorkIdText, rule.DetailText));
                        acc = new ProductionScanFrame(acc.Scan, acc.TimeMs, acc.ScanPeriodMs, acc.Works, acc.MergedSubRoots, acc.ExitedRoots, acc.DroppedRoots, acc.ProductKindByRoot,
                            acc.SysStateOpt, acc.EstopActive, acc.ReedContradictions, acc.MechanicalJams, stop, acc.V2Opt);
                        break;
                    }
                    case EvdazaFaultCause.Tags.WatchdogTimeoutHs03:
                    {
                        // The watchdog rule changes no frame flag; instead every work observation
                        // is passed through a mapper built from the rule.
                        var works = ListModule.Map<WorkScanObservation, WorkScanObservation>(new WatchdogFloorMapper(rule), acc.Works);
                        acc = new ProductionScanFrame(acc.Scan, acc.TimeMs, acc.ScanPeriodMs, works, acc.MergedSubRoots, acc.ExitedRoots, acc.DroppedRoots, acc.ProductKindByRoot,
                            acc.SysStateOpt, acc.EstopActive, acc.ReedContradictions, acc.MechanicalJams, acc.SilentActuationStopOpt, acc.V2Opt);
                        break;
                    }
                    case EvdazaFaultCause.Tags.SoftOmegaFaultSo01:
                    {
                        // A soft-omega rule without its own softOmega value uses 0.12 for the
                        // override.
                        var soft = rule.SoftOmegaOptionValue == null ? 0.12 : rule.SoftOmegaOptionValue.Value;
                        var works = ListModule.Map<WorkScanObservation, WorkScanObservation>(new SoftOmegaOverrideMapper(rule, soft), acc.Works);
                        acc = new ProductionScanFrame(acc.Scan, acc.TimeMs, acc.ScanPeriodMs, works, acc.MergedSubRoots, acc.ExitedRoots, acc.DroppedRoots, acc.ProductKindByRoot,
                            acc.SysStateOpt, acc.EstopActive, acc.ReedContradictions, acc.MechanicalJams, acc.SilentActuationStopOpt, acc.V2Opt);
                        break;
                    }
                    default:
                    {
                        // Any other parsed cause is recorded as an explicit fault in the V2
                        // section; a frame without V2 data starts from defaultFrameV2, so it
                        // always leaves this branch with V2Opt set.
                        var v2 = acc.V2Opt == null ? defaultFrameV2 : acc.V2Opt.Value;
                        // The target work id is passed for both the second and third fields, and
                        // the closing flag is false for every injected fault.
                        var fault = new ExplicitFaultObservation(cause.Code, rule.TargetWorkIdText, rule.TargetWorkIdText, rule.DetailText, false);
                        var faults = ListModule.Append(v2.ExplicitFaults, ListModule.Singleton(fault));
                        var updatedV2 = new ProductionScanFrameV2(v2.StartMsOpt, v2.EndMsOpt, v2.SourceIdOpt, v2.SourceEpochOpt, v2.SourceSeqOpt, v2.PayloadHashOpt,
                            v2.EnableDedupe, v2.SampleValid, v2.SourceGap, v2.GapReasonOpt, v2.PlannedStop, v2.CarryInFault, v2.AlarmAck, v2.AlarmReset,
                            v2.ActiveGoingOverride, v2.PostBarrierTransfer, v2.ExitAtStart, v2.StationCompletionsDelta, v2.AdmittedRoots, v2.AdoptedPrepWorkIds,
                            v2.PhysicalPartKeyByRoot, v2.BatchRootsByRep, v2.UnverifiedReedUnits, v2.BypassableFaultUnits, faults);
                        acc = new ProductionScanFrame(acc.Scan, acc.TimeMs, acc.ScanPeriodMs, acc.Works, acc.MergedSubRoots, acc.ExitedRoots, acc.DroppedRoots, acc.ProductKindByRoot,
                            acc.SysStateOpt, acc.EstopActive, acc.ReedContradictions, acc.MechanicalJams, acc.SilentActuationStopOpt, FSharpOption<ProductionScanFrameV2>.Some(updatedV2));
                        break;
                    }
                }
            }
            return acc;
        }

        internal static ProductionScanFrame applyFaultInjections(int scan, FSharpList<FaultInjectionRule> rules, ProductionScanFrame frame)
        {
            // Only rules the scan predicate accepts for this scan are applied; when none are, the
            // very same frame instance is returned untouched.
            var active = ListModule.Filter<FaultInjectionRule>(new ScanWithinRulePredicate(scan), rules);
            if (active.IsEmpty)
                return frame;
            return ApplyActiveFaultRules(frame, active, null);
        }

        /// <summary>
        /// Returns a closure holding the script path, stdin text and executable; it does nothing
        /// until invoked with an argument list.
        /// </summary>
        internal static FSharpFunc<IEnumerable<string>, FSharpResult<JsonObject, string>> CreateScriptRunner(string scriptPath, string stdinText, string exeName)
        {
            return new ScriptInvocationClosure(scriptPath, stdinText, exeName);
        }

        internal static FSharpResult<JsonObject, string> RunTrackerScript(
            FSharpList<ProductionScanFrame> frames,
            TrackerConfig cfg,
            FSharpOption<long> winStartOpt,
            FSharpOption<long> winEndOpt,
            FSharpOption<string> scriptPathOpt,
            Unit unitVar)
        {
            // scriptPathOpt must be Some: reading Value on None (null) throws before any request
            // is built.
            var scriptPath = scriptPathOpt.Value;
            var request = new JsonObject();
            // The request field names are the contract the script reads; renaming one here changes
            // what the script receives.
            request["standardCycleTimeMs"] = JsonValue.Create(cfg.StandardCycleTimeMs);
            request["plannedMaintTimeMs"] = JsonValue.Create(cfg.PlannedMaintTimeMs);
            request["softOmegaFaultThreshold"] = JsonValue.Create(cfg.SoftOmegaFaultThreshold);
            request["silentStopThresholdMs"] = JsonValue.Create(cfg.SilentStopThresholdMs);
            request["recoveryStabilityMs"] = JsonValue.Create(cfg.RecoveryStabilityMs);
            request["executionId"] = HostPlcReverse.jStr(cfg.ExecutionId);
            request["producerId"] = HostPlcReverse.jStr(cfg.ProducerId);
            request["sourceEpoch"] = JsonValue.Create(cfg.SourceEpoch);
            request["executionMode"] = HostPlcReverse.jStr(cfg.ExecutionMode);
            // Window bounds are written only when given, so the script sees absent keys rather
            // than JSON nulls.
            if (winStartOpt != null)
                request["windowStartMs"] = JsonValue.Create(winStartOpt.Value);
            if (winEndOpt != null)
                request["windowEndMs"] = JsonValue.Create(winEndOpt.Value);
            var framesArray = new JsonArray();
            // Frames are serialized in list order, so the script receives them in the order the
            // caller supplied.
            foreach (var frame in frames)
                framesArray.Add(frameToJsonObject(frame));
            request["frames"] = framesArray;
            // The same serialized payload is reused unchanged by every interpreter attempt below.
            var payload = request.ToJsonString(HostSerializers.jsonOptions);

            // The interpreter the EVDAZA service is run with (MELRONOR_EVDAZA_PYTHON) runs it when
            // it is set. Else the tracker script is run with "python" first; only if that attempt
            // returns an error is it retried with "python3" on the same script path and payload,
            // so a success from the first interpreter is returned as is and only the second
            // attempt's error ever reaches the caller.
            var python = Environment.GetEnvironmentVariable("MELRONOR_EVDAZA_PYTHON");
            if (!string.IsNullOrWhiteSpace(python))
                return CreateScriptRunner(scriptPath, payload, python).Invoke(FSharpList<string>.Empty);
            var first = FSharpFunc<string, FSharpList<string>>.InvokeFast<FSharpResult<JsonObject, string>>(
                new ScriptArgsBinder(scriptPath, payload), "python", FSharpList<string>.Empty);
            if (!first.IsError)
                return first;
            return FSharpFunc<string, FSharpList<string>>.InvokeFast<FSharpResult<JsonObject, string>>(
                new ScriptClosureFactory(scriptPath, payload), "python3", FSharpList<string>.Empty);
        }

        /// Execution mode allow-list: live hardware modes are refused (no silent fallback to model evaluation).
        internal static FSharpOption<Tuple<int, string, string>> ValidateExecutionMode(FSharpOption<string> rawExecModeOpt, Unit unitVar)
        {
            // A None result means the mode is accepted; Some carries (HTTP-style status, error
            // code, message). No mode at all is accepted.
            if (rawExecModeOpt == null)
                return null;
            var execMode = rawExecModeOpt.Value;
            // Matching is exact and case-sensitive, so "sils" falls to the default branch and is
            // rejected as an invalid enum value.
            switch (execMode)
            {
                // Hardware modes get their own error code, distinct from the one for unknown
                // values.
                case "DS_REAL":
                case "PLC_REAL":
                case "REAL_CONTROL":
                case "HILS":
                    return FSharpOption<Tuple<int, string, string>>.Some(Tuple.Create(422, "EXECUTION_MODE_BACKEND_UNSUPPORTED",
                        $"Execution mode '{execMode}' requires live physical/hardware runtime telemetry (use action='ingest' with committed hardware frames); refusing silent fallback to MILS/model evaluation."));
                case "MILS_MODEL":
                case "SILS_MODEL_PLANT":
                case "DS_SILS":
                case "SILS":
                    return null;
                default:
                    return FSharpOption<Tuple<int, string, string>>.Some(Tuple.Create(422, "HOST-E422_INVALID_ENUM_VALUE",
                        $"Unsupported executionMode '{execMode}' for production evaluate. Supported modes: MILS_MODEL, SILS_MODEL_PLANT, DS_SILS."));
            }
        }

        /// <summary>
        /// A kind text that does not parse counts as not hard; every parsed cause except
        /// SoftOmegaFaultSo01 is hard.
        /// </summary>
        internal static bool IsHardFaultCause(FaultInjectionRule r)
        {
            var cause = tryParseFaultCause(r.KindText);
            if (cause == null)
                return false;
            return cause.Value.Tag != EvdazaFaultCause.Tags.SoftOmegaFaultSo01;
        }

        /// Evaluates a work's compiled execution guard against the scan environment, falling back to the default.
        internal static bool EvaluateWorkGuard(
            ControlProjectIr ir,
            Dictionary<string, ScalarExpression> compiledGuards,
            FSharpRef<FSharpMap<string, ScalarValue>> scanEnv,
            IrWork w,
            bool defaultVal,
            FSharpOption<string> exprOpt)
        {
            // A work with no guard expression gets defaultVal without touching the compiled cache.
            if (exprOpt == null)
                return defaultVal;
            // The key joins work id and expression text with a newline and must match the key used
            // when compiledGuards was filled; a missing entry makes the indexer throw
            // KeyNotFoundException.
            var key = w.Id + "\n" + exprOpt.Value;
            var compiled = compiledGuards[key];
            // The environment is read through the ref at call time, so changes to scanEnv made
            // between calls are seen here.
            var result = TypedInput.evaluateExecutionGuard(ir.LanguageVersion, scanEnv.Value, compiled);
            // An evaluation error is not surfaced; the work simply gets defaultVal, the same as
            // having no guard.
            return result.IsError ? defaultVal : result.ResultValue;
        }
    }
}
