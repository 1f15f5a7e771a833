using System;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostHmi
{
    /// <summary>Keeps the newest <paramref name="limit"/> items; the session lists run oldest first.</summary>
    internal static FSharpList<T> ikt<T>(int limit, FSharpList<T> items)
    {
        int length = items.Length;
        return length <= limit ? items : ListModule.Skip<T>(length - limit, items);
    }

    /// <summary>A host-side rejection that never reached the session, in the receipt shape.</summary>
    internal static JsonObject rejected(string kind, string id, string code, string note)
    {
        return receiptJson(new OperatorReceipt(id, kind, "REJECTED", code, note, 0));
    }

    /// <summary>A required, non-empty id of at most 128 characters.</summary>
    internal static string requiredId(JsonObject step, string key)
    {
        string value = strictText(step, key, "");
        if (string.Equals(value, "") || value.Length > 128)
            throw new Unsupported("HMI-ETYPE", key + " must be a non-empty string of at most 128 characters.");
        return value;
    }

    /// <summary>A JSON value read as the declared kind: bool, int32, float32, float64 or string; anything else is None.</summary>
    internal static FSharpOption<ScalarValue> typedScalar(FSharpOption<ScalarKind> kindOpt, JsonNode node)
    {
        if (kindOpt == null || node is not JsonValue value) return null;
        ScalarKind kind = kindOpt.Value;
        if (kind.IsBooleanKind && value.TryGetValue<bool>(out bool b)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewBooleanValue(b));
        if (kind.IsIntegerKind && value.TryGetValue<int>(out int i)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewIntegerValue(i));
        if (kind.IsRealKind && value.TryGetValue<double>(out double r) && double.IsFinite(r) && Math.Abs(r) <= float.MaxValue)
            return FSharpOption<ScalarValue>.Some(ScalarValue.NewRealValue((float)r));
        if (kind.IsLRealKind && value.TryGetValue<double>(out double lr) && double.IsFinite(lr)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewLRealValue(lr));
        if (kind.IsStringKind && value.TryGetValue<string>(out string s)) return FSharpOption<ScalarValue>.Some(ScalarValue.NewStringValue(s));
        return null;
    }
}

public static partial class HostHmi
{
    static Tuple<string, JsonNode> F(string key, JsonNode value) => new Tuple<string, JsonNode>(key, value);

    static JsonNode Texts(FSharpList<string> items) => new JsonArray(ListModule.ToArray(ListModule.Map<string, JsonNode>(StringToJsonNode.Instance, items)));

    /// <summary>
    /// API_REQUEST: the session admits or refuses the request (a repeated id returns the existing
    /// request); a newly admitted request advances one scan. The receipt carries the request's
    /// verdict.
    /// </summary>
    internal static JsonObject BuildRequestReceipt(JsonObject step, OperatorSession operatorSession, string kind, string api, string requestId, Unit unitVar)
    {
        string lifetime = strictText(step, "lifetime", "");
        string source = strictText(step, "source", "panel");
        Tuple<OperatorRequest, bool> invoked = operatorSession.Invoke(api, requestId, lifetime, source);
        OperatorRequest request = invoked.Item1;
        bool existing = invoked.Item2;
        bool refused = string.Equals(request.Status, "REJECTED");
        if (!existing && !refused)
        {
            operatorSession.Step();
        }
        OperatorReceipt receipt = operatorSession.Receipt(requestId, kind, refused ? "REJECTED" : "ACCEPTED", request.Code, request.Note);
        return receiptJson(operatorSession.CommitReceipt(receipt));
    }

    /// <summary>
    /// SET_INPUT / HOLD_INPUT: the value must have the observe's declared type, and only an
    /// external observe can be written. An accepted write advances one scan.
    /// </summary>
    internal static JsonObject ApplyInputUpdate(HmiSession hmi, JsonObject step, OperatorSession operatorSession, string kind, string stepId, string input, FSharpOption<string> resolved, Unit unitVar)
    {
        FSharpOption<IrScopedObserve> observe = ListModule.TryFind<IrScopedObserve>(
            FSharpFunc<IrScopedObserve, bool>.FromConverter(o => string.Equals(o.QualifiedName, resolved.Value)), hmi.preparation.ProjectIr.Observes);
        FSharpOption<ScalarValue> value = observe == null ? null : typedScalar(observe.Value.Field.Kind, step["value"]);
        if (value == null)
        {
            return rejected(kind, stepId, "INVALID_TYPE", "Use the declared bool, int32, float32 or string type.");
        }
        if (operatorSession.SetInput(input, value.Value) == null)
        {
            return rejected(kind, stepId, "NOT_WRITABLE", "Only an external input can be set from the panel.");
        }
        operatorSession.Step();
        return receiptJson(operatorSession.CommitReceipt(operatorSession.Receipt(stepId, kind, "ACCEPTED", "", resolved.Value)));
    }

    /// <summary>VARIABLE_WRITE of a writable DSL variable: the value is written and one scan advances.</summary>
    internal static JsonObject WriteVariableStep(OperatorSession operatorSession, string kind, string stepId, IrScopedVariable variable, string varType, string varUnit, FSharpOption<ScalarValue> value, Unit unitVar)
    {
        operatorSession.WriteVariable(variable, value.Value);
        operatorSession.Step();
        string note = string.Equals(varUnit, "") ? variable.QualifiedName + " : " + varType : variable.QualifiedName + " : " + varType + " [" + varUnit + "]";
        return receiptJson(operatorSession.CommitReceipt(operatorSession.Receipt(stepId, kind, "ACCEPTED", "", note)));
    }

    /// <summary>The MILS frames recorded after scan <paramref name="after"/>, in the melronor-mils/1 delta shape.</summary>
    internal static JsonObject traceJson(HmiSession hmi, int after)
    {
        FSharpList<MilsFrame> frames = ListModule.Filter<MilsFrame>(new AfterScanFilter(after), hmi.operatorSession.Mils.Frames);
        FSharpList<JsonNode> frameNodes = ListModule.Map<MilsFrame, JsonNode>(new FrameJsonConverter(hmi), frames);
        return HostMils.ToJsonObject(ListModule.OfArray(new[]
        {
            F("schema", JsonValue.Create("melronor-mils/1")),
            F("executionConfig", JsonValue.Create("MILS")),
            F("frameFormat", JsonValue.Create("delta")),
            F("after", JsonValue.Create(after)),
            F("scan", JsonValue.Create(hmi.operatorSession.Scan)),
            F("frames", new JsonArray(ListModule.ToArray<JsonNode>(frameNodes)))
        }));
    }

    /// <summary>Runs n scans of a panel's session and lets the PLC observer catch up without observing.</summary>
    internal static void advanceLive(LivePanel panel, int n)
    {
        OperatorSession session = panel.Session2.operatorSession;
        session.Advance(n);
        SyncPlcObserver(false, null, panel, session.Scan, null);
    }

    internal static JsonObject apiToJson(HmiApiBinding b)
    {
        return HostMils.ToJsonObject(ListModule.OfArray(new[]
        {
            F("api_id", JsonValue.Create(b.ApiId)), F("name", JsonValue.Create(b.Name)),
            F("owner_system", JsonValue.Create(b.OwnerSystem)), F("owner_kind", JsonValue.Create(b.OwnerKind)),
            F("pattern", JsonValue.Create(b.Pattern)), F("role", JsonValue.Create(b.Role)),
            F("command_work", JsonValue.Create(b.CommandWork)), F("observe_work", JsonValue.Create(b.ObserveWork)),
            F("flow", JsonValue.Create(b.Flow)), F("product", JsonValue.Create(b.Product)),
            F("calls", Texts(b.Calls)), F("call_works", Texts(b.CallWorks)),
            F("device", JsonValue.Create(b.Device)), F("device_api", JsonValue.Create(b.DeviceApi)), F("device_work", JsonValue.Create(b.DeviceWork)),
            F("jog_mode", JsonValue.Create(b.JogMode)), F("when", JsonValue.Create(b.When)), F("while", JsonValue.Create(b.While)),
            F("interlocks", new JsonArray(ListModule.ToArray(ListModule.Map<Melronor.Core.AuthoringInterlock, JsonNode>(AuthoringInterlockToJson.Instance, b.Interlocks)))),
            F("declaration", JsonValue.Create(b.Declaration)), F("control_bar", JsonValue.Create(b.ControlBar)),
            F("op_panel_chip", JsonValue.Create(b.OpPanelChip)), F("manual_row", JsonValue.Create(b.ManualRow)),
            F("repeatable", JsonValue.Create(b.Repeatable))
        }));
    }

    internal static JsonNode requestJson(HmiSession session, OperatorRequest r)
    {
        return withTerms(r.Terms, HostMils.ToJsonObject(ListModule.OfArray(new[]
        {
            F("request_id", JsonValue.Create(r.RequestId)), F("api", JsonValue.Create(r.Api.Name)), F("api_id", JsonValue.Create(r.Api.ApiId)),
            F("lifetime", JsonValue.Create(r.Lifetime)), F("source", JsonValue.Create(r.Source)),
            F("status", JsonValue.Create(r.Status)), F("code", JsonValue.Create(r.Code)), F("note", JsonValue.Create(r.Note)),
            F("requested_scan", JsonValue.Create(r.RequestedScan)), F("accepted_scan", JsonValue.Create(r.AcceptedScan)), F("done_scan", JsonValue.Create(r.DoneScan)),
            F("held_code", JsonValue.Create(r.HeldCode)), F("waits_for", JsonValue.Create(r.WaitsFor)), F("from_queue", JsonValue.Create(r.FromQueue)),
            F("request_available", JsonValue.Create(string.Equals(r.Api.OwnerSystem, session.plan.Controller)))
        })));
    }
}
