/*
 * Turns one evaluated genealogy step into a JSON submodel collection shaped as an executed-process
 * record, with semantic IDs pointing at the IDTA ProcessParameters and ExecutedProcesses
 * templates. ExecutedStepMapper is a two-argument F# function that takes a zero-based step index
 * and a step. It builds separate element lists for product, process, resource, bill-of-materials,
 * stage and error data, then nests them in a fixed order under a collection named "Process_NNN".
 * Besides its arguments, the mapper reads Passport, facId, srcHash, the equipment id options,
 * facilityAssetUri and Governance. The adapter classes wrap curried F# functions so that each
 * partial application is again an FSharpFunc that forwards to the wrapped one.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Runtime;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using fs = Melronor.Codegen.QualityDppCorrelation;

namespace Melronor.Aas
{
    public static partial class DppTraceabilityEngine
    {
        internal sealed partial class ExecutedStepMapper : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep,JsonObject> {
            /// <summary>
            /// Entry point for each (index, step) pair. sIdx is zero-based and is shifted by one
            /// wherever a step number is shown, so the first step appears as step 1. Each element
            /// list is finished with Close before the final Cons chain uses it.
            /// </summary>
            public override JsonObject Invoke (int sIdx,Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep st) {
            // Product parameters come from the passport, not the step, so they are identical for
            // every step of the same passport. TokenId, Regime and LotId are always written.
            Microsoft.FSharp.Collections.FSharpList<JsonObject> productParamElements = ((Func<Microsoft.FSharp.Collections.FSharpList<JsonObject>>)(() => {
                var _coll = new Microsoft.FSharp.Core.CompilerServices.ListCollector<JsonObject>();
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("TokenId", "xs:string", Passport.TokenId));
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("Regime", "xs:string", Passport.Regime));
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("LotId", "xs:string", Passport.LotId));
                // CarrierId is added only when it differs from the empty string; an empty value
                // leaves the property out rather than writing a blank one.
                if (!string.Equals(Passport.CarrierId, ""))
                {
                    _coll.Add(EquipmentLifecycleSubmodels.arbProp("CarrierId", "xs:string", Passport.CarrierId));
                }
                // TimeBucket follows the same rule as CarrierId: an empty string means the element
                // is left out.
                if (!string.Equals(Passport.TimeBucket, ""))
                {
                    _coll.Add(EquipmentLifecycleSubmodels.arbProp("TimeBucket", "xs:string", Passport.TimeBucket));
                }
                // Close returns the collected items as an F# list in insertion order, so the
                // property order in the output matches the order of the Add calls.
                return _coll.Close();
            }))();
            Microsoft.FSharp.Collections.FSharpList<JsonObject> processParamElements = ((Func<Microsoft.FSharp.Collections.FSharpList<JsonObject>>)(() => {
                var _coll = new Microsoft.FSharp.Core.CompilerServices.ListCollector<JsonObject>();
                // StepOrder is one-based: sIdx 0 is written as "1" and sIdx 4 as "5", formatted
                // through fmtInt.
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("StepOrder", "xs:int", DppTraceabilityEngine.fmtInt(sIdx + 1)));
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("CycleIndex", "xs:int", DppTraceabilityEngine.fmtInt(st.CycleIndex)));
                // The mode is written as text via rvelteriaModeText, the same text that later
                // appears in ProcessDescription.
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("RvelteriaMode", "xs:string", Melronor.Codegen.QualityDppCorrelation.rvelteriaModeText(st.RvelteriaMode)));
                // Nominal and observed durations are always present and go through msProp, unlike
                // the three optional timings below.
                _coll.Add(EquipmentLifecycleSubmodels.msProp("NominalDurationMs", st.NominalDurationMs));
                _coll.Add(EquipmentLifecycleSubmodels.msProp("ObservedDurationMs", st.ObservedDurationMs));
                // F# None is represented as null, so a null check is how each optional timing is
                // tested. _v1 is reused for all three options, and each one adds its element only
                // when it holds a value.
                Microsoft.FSharp.Core.FSharpOption<double> _v1 = st.OffDelayMsOpt;
                if (_v1 != null)
                {
                    var d = ((Microsoft.FSharp.Core.FSharpOption<double>)_v1).Value;
                    _coll.Add(EquipmentLifecycleSubmodels.msProp("OffDelayMs", d));
                }
                _v1 = st.MoveDurationMsOpt;
                if (_v1 != null)
                {
                    var d = ((Microsoft.FSharp.Core.FSharpOption<double>)_v1).Value;
                    _coll.Add(EquipmentLifecycleSubmodels.msProp("MoveDurationMs", d));
                }
                _v1 = st.SensorSkewMsOpt;
                if (_v1 != null)
                {
                    var d = ((Microsoft.FSharp.Core.FSharpOption<double>)_v1).Value;
                    _coll.Add(EquipmentLifecycleSubmodels.msProp("SensorSkewMs", d));
                }
                // The remaining process parameters are unconditional. Counts and doubles are
                // formatted with fmtInt and fmtDouble, and the boolean is written as the literal
                // "true" or "false" to match xs:boolean.
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("ChatterCount", "xs:int", DppTraceabilityEngine.fmtInt(st.ChatterCount)));
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("SoftOmegaIntegrity", "xs:double", DppTraceabilityEngine.fmtDouble(st.SoftOmegaIntegrity)));
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("DominantEntropyComponent", "xs:string", st.DominantComponent));
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("MicroStopRetry", "xs:boolean", st.MicroStopRetry ? "true" : "false"));
                _coll.Add(EquipmentLifecycleSubmodels.arbProp("EvidenceUri", "xs:string", st.EvidenceUri));
                return _coll.Close();
            }))();
            // Resource parameters always start with the facility id and the source-control model
            // hash, in that order.
            Microsoft.FSharp.Core.CompilerServices.ListCollector<JsonObject> _fcoll = new Microsoft.FSharp.Core.CompilerServices.ListCollector<JsonObject>();
            _fcoll.Add(EquipmentLifecycleSubmodels.arbProp("ManufacturingFacilityId", "xs:string", facId));
            _fcoll.Add(EquipmentLifecycleSubmodels.arbProp("SourceControlModelSha256", "xs:string", srcHash));
            // The delegated service provider id is read from Governance rather than from the step
            // and is added only when that option is Some.
            Microsoft.FSharp.Core.FSharpOption<string> _spOpt = Governance.DelegatedServiceProviderIdOptValue;
            if (_spOpt != null)
            {
                var _s = ((Microsoft.FSharp.Core.FSharpOption<string>)_spOpt).Value;
                _fcoll.Add(EquipmentLifecycleSubmodels.arbProp("DelegatedServiceProviderId", "xs:string", _s));
            }
            // The equipment references are written only when both the shell id and the
            // sequence-control submodel id are present. If either one is None, the else branch
            // writes a single facility reference instead.
            if ((equipShellIdOpt != null) && (equipSeqSmIdOpt != null))
            {
                // Both options were checked for null above, so reading Value here cannot hit None.
                var _esh = ((Microsoft.FSharp.Core.FSharpOption<string>)equipShellIdOpt).Value;
                var _eublic = ((Microsoft.FSharp.Core.FSharpOption<string>)equipSeqSmIdOpt).Value;
                _fcoll.Add(
                    EquipmentLifecycleSubmodels.rawRef("EquipmentShellRef",
                        Microsoft.FSharp.Core.FSharpOption<string>.Some("Manufacturing Equipment AAS"),
                        "https://admin-shell.io/SMT/General/Arbitrary",
                        EquipmentLifecycleSubmodels.mkModelRefJson(FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("AssetAdministrationShell", _esh), FSharpList<Tuple<string, string>>.Empty))));
                // Second model reference, pointing at the equipment's Submodel by id. It is paired
                // with the shell reference above, so the two are always written together.
                _fcoll.Add(
                    EquipmentLifecycleSubmodels.rawRef("EquipmentSubmodelRef",
                        Microsoft.FSharp.Core.FSharpOption<string>.Some("Sequence Control Submodel"),
                        "https://admin-shell.io/SMT/General/Arbitrary",
                        EquipmentLifecycleSubmodels.mkModelRefJson(FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("Submodel", _eublic), FSharpList<Tuple<string, string>>.Empty))));
            }
            else
            {
                // Fallback when equipment ids are incomplete: one external reference built from
                // facilityAssetUri in place of the two model references.
                _fcoll.Add(
                    EquipmentLifecycleSubmodels.rawRef("ManufacturingFacilityRef",
                        Microsoft.FSharp.Core.FSharpOption<string>.Some("Manufacturing Facility Asset"),
                        "https://admin-shell.io/SMT/General/Arbitrary",
                        EquipmentLifecycleSubmodels.mkExtRefJson(facilityAssetUri)));
            }
            // Closing here completes the resource list; the collector is reset below before it is
            // used again.
            Microsoft.FSharp.Collections.FSharpList<JsonObject> resourceParamElements = _fcoll.Close();
            // Bill of materials: the passport's child components are first filtered with a
            // WorkIdMatchPredicate built from this step, then numbered by JoinedPartJsonBuilder.
            // The index counts matches only, so if the second and fifth children match they
            // receive indices 0 and 1. No matches give an empty ProcessBoM.
            Microsoft.FSharp.Collections.FSharpList<JsonObject> processBomElements = Microsoft.FSharp.Collections.ListModule.MapIndexed<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink,JsonObject>((Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink,JsonObject>>)(DppTraceabilityEngine.JoinedPartJsonBuilder.Instance), Microsoft.FSharp.Collections.ListModule.Filter<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink>((Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.QualityDppCorrelation.ComponentJoinLink,bool>)(new WorkIdMatchPredicate(st)), Passport.ChildComponents));
            // ListCollector is a struct, so assigning default gives a fresh empty collector.
            // Without this reset, the stage list would be built on the collector that was already
            // closed for the resource list.
            _fcoll = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<JsonObject>);
            // Stage entries reuse the same three optional timings as the process parameters but
            // under stage names. Each is present only when its option is Some, so a step with no
            // optional timings has an empty ProcessStages.
            Microsoft.FSharp.Core.FSharpOption<double> _v2 = st.OffDelayMsOpt;
            if (_v2 != null)
            {
                var d = ((Microsoft.FSharp.Core.FSharpOption<double>)_v2).Value;
                _fcoll.Add(EquipmentLifecycleSubmodels.msProp("OffDelayStageMs", d));
            }
            _v2 = st.MoveDurationMsOpt;
            if (_v2 != null)
            {
                var d = ((Microsoft.FSharp.Core.FSharpOption<double>)_v2).Value;
                _fcoll.Add(EquipmentLifecycleSubmodels.msProp("MotionStrokeStageMs", d));
            }
            _v2 = st.SensorSkewMsOpt;
            if (_v2 != null)
            {
                var d = ((Microsoft.FSharp.Core.FSharpOption<double>)_v2).Value;
                _fcoll.Add(EquipmentLifecycleSubmodels.msProp("SensorSkewStageMs", d));
            }
            Microsoft.FSharp.Collections.FSharpList<JsonObject> processStagesElements = _fcoll.Close();
            // Reset again so that the error list starts empty and does not share state with the
            // stage list.
            _fcoll = default(Microsoft.FSharp.Core.CompilerServices.ListCollector<JsonObject>);
            // An error entry is written only when the fault code is positive or the step is on
            // suspect hold; otherwise ProcessErrors is an empty collection. A zero or negative
            // fault code counts as no fault.
            if ((st.FaultCode > 0) || st.StepSuspectHold)
            {
                var _v = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int,string>,Microsoft.FSharp.Core.Unit,string,string,int>("PLC_FAULT_%d"));
                // A fault takes precedence over a hold: FaultCode 7 gives "PLC_FAULT_7" even if a
                // hold is also set. With only a hold, the hold reason is used, or
                // "SOFT_OMEGA_HOLD" when that option is None.
                var causeCode = (st.FaultCode > 0) ? _v.Invoke(st.FaultCode) : Microsoft.FSharp.Core.Operators.DefaultArg<string>(st.StepHoldReasonOpt, "SOFT_OMEGA_HOLD");
                // Three-string description template filled with the work id, the cause code and
                // the formatted SoftOmega value, for example "Step W1 flagged (PLC_FAULT_7,
                // SoftOmega=…)".
                var _stepFmt = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<string,string,string>>("Step %s flagged (%s, SoftOmega=%s)"));
                _fcoll.Add(
                    EquipmentLifecycleSubmodels.rawSmc("ProcessError_01",
                        Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Error or Hold Trigger"),
                        "https://admin-shell.io/idta/ExecutedProcesses/ProcessError/1/0",
                        FSharpList<JsonObject>.Cons(
                            EquipmentLifecycleSubmodels.rawProp("ErrorCode",
                                Microsoft.FSharp.Core.FSharpOption<string>.Some("Error Code"),
                                "https://admin-shell.io/idta/ExecutedProcesses/ProcessError/ErrorCode/1/0",
                                "xs:string", causeCode),
                            FSharpList<JsonObject>.Cons(
                                EquipmentLifecycleSubmodels.rawMlp("ErrorDescription",
                                    Microsoft.FSharp.Core.FSharpOption<string>.Some("Error Description"),
                                    "https://admin-shell.io/idta/ExecutedProcesses/ProcessError/ErrorDescription/1/0",
                                    FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en",
                                        Microsoft.FSharp.Core.FSharpFunc<string,string>.InvokeFast<string, string>(
                                            (Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>>)(
                                                new ThreeArgStringCurryOuter(_stepFmt)),
                                            st.WorkId, causeCode,
                                            DppTraceabilityEngine.fmtDouble(st.SoftOmegaIntegrity))),
                                    FSharpList<Tuple<string, string>>.Empty)),
                                FSharpList<JsonObject>.Empty))));
            }
            // Holds either no elements or the single ProcessError_01 collection, because at most
            // one error is added per step.
            Microsoft.FSharp.Collections.FSharpList<JsonObject> processErrorsElements = _fcoll.Close();
            // ProcessStatus depends only on the fault code and ProcessResult only on the hold
            // flag. The two are set independently, so a faulted step without a hold is written as
            // FAULT with result OK.
            var causeCode2 = (st.FaultCode > 0) ? "FAULT" : "COMPLETED";
            var statusCode = st.StepSuspectHold ? "SUSPECT_HOLD" : "OK";
            // The collection name is a three-digit padded one-based index: sIdx 4 gives
            // "Process_005". From the thousandth step onward the %03d padding no longer limits the
            // width, so the name grows to four digits.
            var smc = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<int,string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int,string>,Microsoft.FSharp.Core.Unit,string,string,int>("Process_%03d")).Invoke(sIdx + 1);
            // Description template "Step %d — %s (%s)", filled below with the one-based index, the
            // work id and the mode text.
            var _v3 = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int,FSharpFunc<string,FSharpFunc<string,string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<int,string,string>>("Step %d — %s (%s)"));
            // Start marker built from the cycle index and step number: cycle 12, sIdx 2 gives
            // "CYCLE-0012-STEP-003-START". These markers are labels derived from indices, not
            // clock times.
            var _v4 = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int,FSharpFunc<int,string>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<int,string>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<int,int>>("CYCLE-%04d-STEP-%03d-START"));
            // End marker: the same prefix as the start marker plus the observed duration as
            // formatted by fmtDouble, written as "…-END+<duration>ms".
            var _v5 = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int,FSharpFunc<int,FSharpFunc<string,string>>>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<string,string>>>,Microsoft.FSharp.Core.Unit,string,string,Tuple<int,int,string>>("CYCLE-%04d-STEP-%03d-END+%sms"));
            // Final assembly. The collection's display name is the step's WorkId. Its children
            // appear in a fixed order: id, qualified name, description, planned time (nominal
            // milliseconds through fmtIsoSeconds, typed xs:duration), the four parameter
            // collections, status, result, start, end, stages and errors.
            return EquipmentLifecycleSubmodels.rawSmc(smc, Microsoft.FSharp.Core.FSharpOption<string>.Some(st.WorkId), "https://admin-shell.io/idta/ExecutedProcesses/Process/1/0",
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("ProcessId", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process ID"), "https://admin-shell.io/idta/ProcessParameters/ProcessId/1/0", "xs:string", st.WorkId),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("ProcessName", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Name"), "https://admin-shell.io/idta/ProcessParameters/ProcessName/1/0", "xs:string", st.QualifiedWorkId),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawMlp("ProcessDescription", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Description"), "https://admin-shell.io/idta/ProcessParameters/ProcessDescription/1/0",
                    FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("en",
                        Microsoft.FSharp.Core.FSharpFunc<int, string>.InvokeFast<string, string>((Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>>>)(new IndexedCurryStep(_v3)), (sIdx + 1), st.WorkId, Melronor.Codegen.QualityDppCorrelation.rvelteriaModeText(st.RvelteriaMode))),
                    FSharpList<Tuple<string, string>>.Empty)),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("PlannedProcessTime", Microsoft.FSharp.Core.FSharpOption<string>.Some("Planned Process Time"), "https://admin-shell.io/idta/ProcessParameters/PlannedProcessTime/1/0", "xs:duration",
                    DppTraceabilityEngine.fmtIsoSeconds(st.NominalDurationMs)),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawSmc("ProductParameters", Microsoft.FSharp.Core.FSharpOption<string>.Some("Product Parameters"), "https://admin-shell.io/idta/ProcessParameters/ProductParameters/1/0", productParamElements),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawSmc("ProcessParameters", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Parameters"), "https://admin-shell.io/idta/ProcessParameters/ProcessParameters/1/0", processParamElements),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawSmc("ResourceParameters", Microsoft.FSharp.Core.FSharpOption<string>.Some("Resource Parameters"), "https://admin-shell.io/idta/ProcessParameters/ResourceParameters/1/0", resourceParamElements),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawSmc("ProcessBoM", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process BoM"), "https://admin-shell.io/idta/ProcessParameters/ProcessBoM/1/0", processBomElements),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("ProcessStatus", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Status"), "https://admin-shell.io/idta/ExecutedProcesses/ProcessStatus/1/0", "xs:string", causeCode2),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("ProcessResult", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Result"), "https://admin-shell.io/idta/ExecutedProcesses/ProcessResult/1/0", "xs:string", statusCode),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("ProcessStartTime", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Start"), "https://admin-shell.io/idta/ExecutedProcesses/ProcessStartTime/1/0", "xs:string",
                    Microsoft.FSharp.Core.FSharpFunc<int,int>.InvokeFast<string>((Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<int,string>>)(new IndexedIntCurry(_v4)), st.CycleIndex, (sIdx + 1))),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawProp("ProcessEndTime", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process End"), "https://admin-shell.io/idta/ExecutedProcesses/ProcessEndTime/1/0", "xs:string",
                    Microsoft.FSharp.Core.FSharpFunc<int,int>.InvokeFast<string, string>((Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<int,Microsoft.FSharp.Core.FSharpFunc<string,string>>>)(new IndexedNestedCurry(_v5)), st.CycleIndex, (sIdx + 1), DppTraceabilityEngine.fmtDouble(st.ObservedDurationMs))),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawSmc("ProcessStages", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Stages"), "https://admin-shell.io/idta/ExecutedProcesses/ProcessStages/1/0", processStagesElements),
                FSharpList<JsonObject>.Cons(EquipmentLifecycleSubmodels.rawSmc("ProcessErrors", Microsoft.FSharp.Core.FSharpOption<string>.Some("Process Errors"), "https://admin-shell.io/idta/ExecutedProcesses/ProcessErrors/1/0", processErrorsElements),
                FSharpList<JsonObject>.Empty)))))))))))))));
            }
        }


        /// <summary>
        /// Single-argument adapter that forwards each int to the wrapped function and returns its
        /// result unchanged.
        /// </summary>
        [System.Serializable]
        internal sealed class IntToStringAdapter : FSharpFunc<int,string> {
            /// <summary>
            /// Hidden from debugger variable views; the field is only the forwarding target.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int,string> Inner;
            [System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringAdapter (Microsoft.FSharp.Core.FSharpFunc<int,string> inner) {
                this.Inner = inner;
            }
            /// <summary>
            /// Pure pass-through: the result is whatever the wrapped function returns for the same
            /// value.
            /// </summary>
            public override string Invoke (int value) {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// First stage of a curried string → int → string function. Applying the string gives a
        /// function that still waits for the int.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToIntStringAdapter : FSharpFunc<string,FSharpFunc<int,string>> {
            [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<int,string>> Outer;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToIntStringAdapter (Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<int,string>> outer) {
                this.Outer = outer;
            }
            /// <summary>
            /// Applies the outer function to the string, then wraps the partial result in
            /// IntToStringAdapter, so the caller always receives a forwarding adapter rather than
            /// the raw inner function.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int,string> Invoke (string value) {
                var _mod = Outer.Invoke(value);
                return new IntToStringAdapter(_mod);
            }
        }

        /// <summary>
        /// Forwards a single string argument to the wrapped string → string function.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToStringAdapter : FSharpFunc<string,string> {
            [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string,string> Inner;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToStringAdapter (Microsoft.FSharp.Core.FSharpFunc<string,string> inner) {
                this.Inner = inner;
            }
            public override string Invoke (string value) {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Curried string → string → string adapter whose first application yields a
        /// StringToStringAdapter.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToCurriedStringAdapter : FSharpFunc<string,FSharpFunc<string,string>> {
            [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>> Outer;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToCurriedStringAdapter (Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>> outer) {
                this.Outer = outer;
            }
            /// <summary>
            /// Only the first argument is applied here; the second is supplied when the returned
            /// adapter is invoked.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string,string> Invoke (string value) {
                var _mod = Outer.Invoke(value);
                return new StringToStringAdapter(_mod);
            }
        }

        /// <summary>
        /// Another single-argument string forwarder with the same behaviour as
        /// StringToStringAdapter, used as the inner stage of StringPairAdapter.
        /// </summary>
        [System.Serializable]
        internal sealed class StringToStringWrapper : FSharpFunc<string,string> {
            [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string,string> Inner;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringToStringWrapper (Microsoft.FSharp.Core.FSharpFunc<string,string> inner) {
                this.Inner = inner;
            }
            public override string Invoke (string value) {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Curried two-string adapter like StringToCurriedStringAdapter, but it wraps its partial
        /// result in StringToStringWrapper.
        /// </summary>
        [System.Serializable]
        internal sealed class StringPairAdapter : FSharpFunc<string,FSharpFunc<string,string>> {
            [System.Diagnostics.DebuggerBrowsableAttribute (System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>> Outer;
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringPairAdapter (Microsoft.FSharp.Core.FSharpFunc<string,Microsoft.FSharp.Core.FSharpFunc<string,string>> outer) {
                this.Outer = outer;
            }
            /// <summary>
            /// Applies the first string to the outer function and wraps the resulting function, so
            /// the second string reaches the outer function's result unchanged.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string,string> Invoke (string value) {
                var _mod = Outer.Invoke(value);
                return new StringToStringWrapper(_mod);
            }
        }

        [System.Serializable]
        internal sealed partial class QualityRecordBuilder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int,Melronor.Codegen.QualityDppCorrelation.QualitySpcOutcome,JsonObject> {
            /// <summary>
            /// The constructor takes no arguments and sets no fields, so an instance carries no
            /// captured state of its own.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal QualityRecordBuilder () {
            }
        }
    }
}
