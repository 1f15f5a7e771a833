// The run inputs of a verification request (externalStimulus, initialTokens, inputSnapshot) and
// the guard-fault reports that HostState.PayloadInputResolution.cs reads and no file held (002-state).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>A request's run inputs were refused; Detail is the error object for the reply.</summary>
        [Serializable]
        internal sealed class RunInputRejected : Exception
        {
            internal readonly JsonObject Detail;

            internal RunInputRejected(JsonObject detail)
                : base(detail["message"] is JsonValue m && m.TryGetValue<string>(out string text) ? text : detail.ToJsonString())
            {
                Detail = detail;
            }
        }

        internal static JsonObject RunInputError(string message)
        {
            var o = new JsonObject();
            o["code"] = JsonValue.Create("HOST-E422_INVALID_RUN_INPUT");
            o["message"] = JsonValue.Create(message);
            return o;
        }

        /// <summary>
        /// The payload's externalStimulus ({"scan": ["work ref", ...]}) as scan -> work ids, with one
        /// (ref, work id) note for each ref that names its work by another name than the id. A scan
        /// that is no integer of 0 or more, a ref that is no string, or a ref naming no work refuses
        /// the request.
        /// </summary>
        internal static FSharpResult<Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>>, JsonObject> resolveExternalStimulus(ControlProjectIr ir, FSharpOption<JsonObject> payloadOpt)
        {
            var stimulus = MapModule.Empty<int, FSharpSet<string>>();
            var notes = new List<Tuple<string, string>>();
            JsonNode node = payloadOpt == null ? null : payloadOpt.Value["externalStimulus"];
            if (node != null)
            {
                if (node is not JsonObject byScan)
                {
                    return FSharpResult<Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>>, JsonObject>.NewError(RunInputError("externalStimulus must be an object keyed by scan number."));
                }
                foreach (KeyValuePair<string, JsonNode> kv in byScan)
                {
                    if (!int.TryParse(kv.Key, NumberStyles.None, CultureInfo.InvariantCulture, out int scan))
                    {
                        return FSharpResult<Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>>, JsonObject>.NewError(RunInputError($"externalStimulus key '{kv.Key}' must be a scan number of 0 or more."));
                    }
                    IEnumerable<JsonNode> refs = kv.Value is JsonArray arr ? arr : new[] { kv.Value };
                    FSharpOption<FSharpSet<string>> existing = MapModule.TryFind(scan, stimulus);
                    FSharpSet<string> ids = existing == null ? SetModule.Empty<string>() : existing.Value;
                    foreach (JsonNode r in refs)
                    {
                        if (r is not JsonValue v || !v.TryGetValue<string>(out string rawRef) || string.IsNullOrWhiteSpace(rawRef))
                        {
                            return FSharpResult<Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>>, JsonObject>.NewError(RunInputError($"externalStimulus[{kv.Key}] must list work references as strings."));
                        }
                        FSharpOption<string> workId = HostProduction.resolveWorkId(ir, rawRef.Trim());
                        if (workId == null)
                        {
                            return FSharpResult<Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>>, JsonObject>.NewError(RunInputError($"externalStimulus[{kv.Key}] names no work: '{rawRef}'."));
                        }
                        if (!string.Equals(workId.Value, rawRef.Trim(), StringComparison.Ordinal))
                        {
                            notes.Add(Tuple.Create(rawRef.Trim(), workId.Value));
                        }
                        ids = ids.Add(workId.Value);
                    }
                    stimulus = stimulus.Add(scan, ids);
                }
            }
            return FSharpResult<Tuple<FSharpMap<int, FSharpSet<string>>, FSharpList<Tuple<string, string>>>, JsonObject>.NewOk(
                Tuple.Create(stimulus, ListModule.OfSeq(notes)));
        }

        /// <summary>
        /// initialTokens keyed by work reference, re-keyed by work id; the keys that name no work
        /// are returned beside the map.
        /// </summary>
        internal static Tuple<FSharpMap<string, int>, FSharpList<string>> resolveInitialTokenKeys(ControlProjectIr ir, FSharpMap<string, int> tokens)
        {
            var resolved = MapModule.Empty<string, int>();
            var unresolved = new List<string>();
            foreach (KeyValuePair<string, int> kv in tokens)
            {
                FSharpOption<string> workId = HostProduction.resolveWorkId(ir, kv.Key);
                if (workId == null)
                    unresolved.Add(kv.Key);
                else
                    resolved = resolved.Add(workId.Value, kv.Value);
            }
            return Tuple.Create(resolved, ListModule.OfSeq(unresolved));
        }

        /// <summary>One inputSnapshot value: a boolean, an integer, a real or a string; null is unmeasured.</summary>
        internal static ScalarValue SnapshotScalar(string key, JsonNode node)
        {
            if (node == null)
                return ScalarValue.UnmeasuredValue;
            if (node is JsonValue v)
            {
                if (v.TryGetValue<bool>(out bool b))
                    return ScalarValue.NewBooleanValue(b);
                if (v.TryGetValue<string>(out string s))
                    return ScalarValue.NewStringValue(s);
                if (v.GetValueKind() == System.Text.Json.JsonValueKind.Number)
                {
                    string text = v.ToJsonString();
                    if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                        return ScalarValue.NewIntegerValue(i);
                    return ScalarValue.NewLRealValue(v.GetValue<double>());
                }
            }
            throw new RunInputRejected(RunInputError($"inputSnapshot['{key}'] must be a boolean, number, string or null."));
        }

        /// <summary>
        /// The IR with the payload's inputSnapshot values added to (and replacing) its own input
        /// snapshot; guards read these values as held fixed for every scan.
        /// </summary>
        internal static ControlProjectIr applyInputSnapshotToIr(ControlProjectIr ir, JsonObject payload, Unit unitVar)
        {
            if (payload["inputSnapshot"] is not JsonObject snapshot)
            {
                throw new RunInputRejected(RunInputError("inputSnapshot must be an object of name -> value."));
            }
            FSharpMap<string, ScalarValue> values = ir.InputSnapshot;
            foreach (KeyValuePair<string, JsonNode> kv in snapshot)
            {
                // Each name must be one declared input of the model, and its value of the declared
                // type and inside the declared range (ClosedInitialGuard); a null value is unmeasured.
                ScalarValue value = SnapshotScalar(kv.Key, kv.Value);
                FSharpResult<ScalarBinding, TypedInputError> binding = ClosedInitialGuard.resolveSnapshotName(ir, kv.Key);
                // The declared names are "System.variable.Name" and "System.observe.Name";
                // "System.Name" names the one of them the system declares.
                int dot = kv.Key.LastIndexOf('.');
                if (binding.IsError && dot > 0 && !kv.Key.Contains(".variable.") && !kv.Key.Contains(".observe."))
                {
                    FSharpResult<ScalarBinding, TypedInputError> asVariable = ClosedInitialGuard.resolveSnapshotName(ir, kv.Key.Substring(0, dot) + ".variable." + kv.Key.Substring(dot + 1));
                    FSharpResult<ScalarBinding, TypedInputError> asObserve = ClosedInitialGuard.resolveSnapshotName(ir, kv.Key.Substring(0, dot) + ".observe." + kv.Key.Substring(dot + 1));
                    binding = asVariable.IsOk && asObserve.IsOk
                        ? FSharpResult<ScalarBinding, TypedInputError>.NewError(new TypedInputError("TYPED_INPUT_AMBIGUOUS_REFERENCE", "inputSnapshot name matches more than one declaration; use System.variable.Name or System.observe.Name", kv.Key, ""))
                        : asVariable.IsOk ? asVariable : asObserve.IsOk ? asObserve : binding;
                }
                // A work's own sensor, by address or name, is held as a run holds it (SensorInputKey); the
                // verification ST is fed a work's own sensor only, so a call's is not taken here.
                string sensorKey = binding.IsError ? SensorInputKey(ir, kv.Key, false) : null;
                if (sensorKey != null)
                {
                    values = values.Add(sensorKey, value);
                    continue;
                }
                FSharpResult<ScalarValue, TypedInputError> checkedValue = binding.IsError ? FSharpResult<ScalarValue, TypedInputError>.NewError(binding.ErrorValue)
                    : kv.Value == null ? FSharpResult<ScalarValue, TypedInputError>.NewOk(value)
                    : ResultModule.Bind(FuncConvert.FromFunc<ScalarValue, FSharpResult<ScalarValue, TypedInputError>>(v => ClosedInitialGuard.checkSnapshotRange(ir, binding.ResultValue, v)), ClosedInitialGuard.checkSnapshotValue(binding.ResultValue, value));
                if (checkedValue.IsError)
                {
                    var detail = new JsonObject();
                    detail["code"] = JsonValue.Create(checkedValue.ErrorValue.Code);
                    detail["message"] = JsonValue.Create(checkedValue.ErrorValue.Message);
                    detail["reference"] = JsonValue.Create(kv.Key);
                    throw new RunInputRejected(detail);
                }
                values = values.Add(binding.ResultValue.QualifiedName, checkedValue.ResultValue);
            }
            return Melronor.Runtime.RuntimeEngine.withInputSnapshot(ir, values);
        }

        /// <summary>
        /// The key the inputSnapshot value of a work's own sensor input, or a call's by its
        /// channel, is held under, for the sensing steps to read (by its channel, else the work's
        /// "&lt;id&gt;.input"); the name is read as the first commit's WorkInputMatcher reads it.
        /// Null when it names no sensor input (a call's too when withCalls is false).
        /// </summary>
        internal static string SensorInputKey(ControlProjectIr ir, string name, bool withCalls = true)
        {
            FSharpOption<Tuple<IrWork, FSharpList<AstInputSpec>>> sensor = ListModule.TryFind(new WorkInputMatcher(ir, name), ListModule.Append(ListModule.Choose(SingleWorkFinder.Default, ir.Works),
                !withCalls ? FSharpList<Tuple<IrWork, FSharpList<AstInputSpec>>>.Empty : ListModule.Collect(FuncConvert.FromFunc<IrWork, FSharpList<Tuple<IrWork, FSharpList<AstInputSpec>>>>(w => ListModule.Map(FuncConvert.FromFunc<IrCallSpec, Tuple<IrWork, FSharpList<AstInputSpec>>>(cb => Tuple.Create(w, StructuredIoSpec.parseSpecs(cb.IoSpecs).Inputs)), w.CallBindings)), ir.Works)));
            return sensor == null ? null : name.Trim().StartsWith("%") ? name.Trim().ToUpperInvariant() : sensor.Value.Item1.QualifiedId + ".input";
        }

        /// <summary>The report for a guard whose arithmetic faulted (DS2-R505) during the run.</summary>
        internal static JsonObject BuildArithmeticFaultReport(GuardInputUnavailableException ex, Unit unitVar)
        {
            var fault = (GuardArithmeticFaultException)ex;
            var report = new JsonObject();
            report["code"] = JsonValue.Create("DS2-R505_ARITHMETIC_FAULT");
            report["message"] = JsonValue.Create(ex.Message);
            report["runtimeExecution"] = JsonValue.Create("STOPPED_ON_FAULT");
            report["faultCode"] = JsonValue.Create(fault.faultCode);
            report["expression"] = JsonValue.Create(fault.expression);
            report["workId"] = JsonValue.Create(fault.workId);
            report["scan"] = JsonValue.Create(fault.Scan);
            if (!string.IsNullOrEmpty(ex.Reference))
                report["reference"] = JsonValue.Create(ex.Reference);
            var fixGuidance = new JsonArray();
            fixGuidance.Add((JsonNode)CreateErrorObject("DS2-R505_ARITHMETIC_FAULT", "A guard or assignment expression faulted at run time (for example a division by zero). Guard the operands in the source so the expression cannot fault, then verify again."));
            report["fixGuidance"] = fixGuidance;
            return report;
        }

        /// <summary>The report for two forked branches writing different values to one token field.</summary>
        internal static JsonObject BuildWriteMaskConflictReport(GuardInputUnavailableException ex, Unit unitVar)
        {
            var conflict = (TokenWriteMaskConflictException)ex;
            var report = new JsonObject();
            report["code"] = JsonValue.Create(TokenWriteMaskConflictException.ReportCode);
            report["message"] = JsonValue.Create(ex.Message);
            report["runtimeExecution"] = JsonValue.Create("STOPPED_ON_FAULT");
            report["field"] = JsonValue.Create(conflict.Field);
            report["forkSource"] = JsonValue.Create(conflict.ForkSource);
            var writers = new JsonArray();
            writers.Add((JsonNode)new JsonObject { ["work"] = conflict.FirstWork, ["value"] = conflict.FirstValue });
            writers.Add((JsonNode)new JsonObject { ["work"] = conflict.SecondWork, ["value"] = conflict.SecondValue });
            report["writers"] = writers;
            var fixGuidance = new JsonArray();
            fixGuidance.Add((JsonNode)CreateErrorObject(TokenWriteMaskConflictException.ReportCode, "Two branches of one fork write different values to the same token field in one scan. Let one branch own the field, or write the same value in both."));
            report["fixGuidance"] = fixGuidance;
            return report;
        }

        public partial class HostState
        {
            /// <summary>
            /// The operations whose stored receipts hold only while the validated source is the
            /// same: the source pre-checks (compile, lint, verification, scene render).
            /// </summary>
            internal readonly FSharpSet<string> sourceValidationDependentOperations =
                new FSharpSet<string>(new[] { "melronor.compile", "melronor.lint", "melronor.verify.run", "melronor.scene.render" });

            /// <summary>
            /// Candidate proposals of melronor.model.propose by candidate id: (source text, base
            /// revision); adopting a candidate reads its source.
            /// </summary>
            internal readonly System.Collections.Concurrent.ConcurrentDictionary<string, Tuple<string, string>> candidateProposals =
                new System.Collections.Concurrent.ConcurrentDictionary<string, Tuple<string, string>>(StringComparer.Ordinal);
        }
    }
}
