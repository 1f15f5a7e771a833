/*
 * Builds System.Text.Json objects for the operator HMI from ledger entries, receipts and the live
 * operator session. Each builder puts key/node tuples into an F# list and passes it to
 * ToJsonObject. Nested F# lists of unit, api, sensor, latch and feed records are turned into nodes
 * by singleton mapper instances. finalJson embeds the lampsJson object under "lamps", so both
 * sections describe the same HmiSession.
 */
using System;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Collections;
using static Melronor.Host.HostMils;
using Melronor.Export.Abstractions;

namespace Melronor.Host;

public static partial class HostHmi
{
    /// <summary>
    /// Puts eight scalar fields into an object, gives it to withTerms with the entry's Terms, and
    /// gives that result to withSource with the entry's Source.
    /// </summary>
    internal static JsonNode ledgerJson(OperatorLedgerEntry e)
    {
        var t = e.Terms;
        // withTerms runs first, so withSource gets the node that already holds the terms, not the
        // bare eight-field object.
        return withSource(e.Source, withTerms(t,
            ToJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("seq", (JsonNode)JsonValue.Create(e.Seq)!),
                Tuple.Create("scan", (JsonNode)JsonValue.Create(e.Scan)!),
                Tuple.Create("api", (JsonNode)JsonValue.Create(e.Api)!),
                Tuple.Create("api_id", (JsonNode)JsonValue.Create(e.ApiId)!),
                Tuple.Create("request_id", (JsonNode)JsonValue.Create(e.RequestId)!),
                Tuple.Create("state", (JsonNode)JsonValue.Create(e.State)!),
                Tuple.Create("code", (JsonNode)JsonValue.Create(e.Code)!),
                Tuple.Create("note", (JsonNode)JsonValue.Create(e.Note)!) }))));
    }

    /// <summary>
    /// Gives a flat six-field object without the terms and source wrapping used by ledgerJson.
    /// </summary>
    internal static JsonObject receiptJson(OperatorReceipt r)
    {
        // JsonValue.Create returns null for a null string, so a null string field such as Note
        // becomes a null node; the ! only silences the nullability warning.
        return ToJsonObject(ListModule.OfArray(new[] {
                   Tuple.Create("id", (JsonNode)JsonValue.Create(r.Id)!),
                   Tuple.Create("kind", (JsonNode)JsonValue.Create(r.Kind)!),
                   Tuple.Create("status", (JsonNode)JsonValue.Create(r.Status)!),
                   Tuple.Create("code", (JsonNode)JsonValue.Create(r.Code)!),
                   Tuple.Create("note", (JsonNode)JsonValue.Create(r.Note)!),
                   Tuple.Create("applied_scan", (JsonNode)JsonValue.Create(r.AppliedScan)!) }));
    }

    /// <summary>Lamp facts: units, apis, system pilots, cell tower,
    /// sensors, faults, latches and units away from origin.</summary>
    public static JsonObject lampsJson(HostHmi.HmiSession hmi)
    {
        // Lamps() is called once here, so units, apis, system, tower, sensors and faults all come
        // from one result. Latches and non_origin_units are read from operatorSession directly.
        var l = hmi.operatorSession.Lamps();
        // Tower is a four-element tuple taken apart by position, so the lamps are named by order:
        // red, green, yellow, blue.
        var (red, green, yellow, blue) = l.Tower;
        // Units, apis and latch six-tuples become arrays through their mappers. Sensors become one
        // object built from the (string, node) pairs that ScalarPairToJson returns. Faults and
        // non-origin units go through ReportHelpers.strings.
        return ToJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("units", (JsonNode)new JsonArray(ListModule.ToArray(
                Microsoft.FSharp.Collections.ListModule.Map<OperatorUnitLamp, JsonNode>(UnitLampToJson.Instance, l.Units)))),
            Tuple.Create("apis", (JsonNode)new JsonArray(ListModule.ToArray(
                Microsoft.FSharp.Collections.ListModule.Map<OperatorApiLamp, JsonNode>(ApiLampToJson.Instance, l.Apis)))),
            Tuple.Create("system", (JsonNode)ToJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("MODE_AUTO", (JsonNode)JsonValue.Create(l.System.ModeAuto)!),
                Tuple.Create("MODE_MANUAL", (JsonNode)JsonValue.Create(l.System.ModeManual)!),
                Tuple.Create("READY", (JsonNode)JsonValue.Create(l.System.Ready)!),
                Tuple.Create("RUNNING", (JsonNode)JsonValue.Create(l.System.Running)!),
                Tuple.Create("AUTO_RUN", (JsonNode)JsonValue.Create(l.System.AutoRun)!),
                Tuple.Create("AT_ORIGIN", (JsonNode)JsonValue.Create(l.System.AtOrigin)!),
                Tuple.Create("ESTOP", (JsonNode)JsonValue.Create(l.System.Estop)!),
                Tuple.Create("ESTOP_SWITCH", (JsonNode)JsonValue.Create(l.System.EstopSwitch)!),
                Tuple.Create("ALARM", (JsonNode)JsonValue.Create(l.System.Alarm)!),
                Tuple.Create("ALARM_ACKED", (JsonNode)JsonValue.Create(l.System.AlarmAcked)!),
                Tuple.Create("PAUSED", (JsonNode)JsonValue.Create(l.System.Paused)!),
                Tuple.Create("PROD_COUNT", (JsonNode)JsonValue.Create(l.System.ProdCount)!),
                Tuple.Create("LAST_CT_MS", (JsonNode)JsonValue.Create(l.System.LastCtMs)!),
                Tuple.Create("SCAN", (JsonNode)JsonValue.Create(l.System.Scan)!) }))),
            Tuple.Create("tower", (JsonNode)ToJsonObject(ListModule.OfArray(new[] {
                Tuple.Create("red", (JsonNode)JsonValue.Create(red)!),
                Tuple.Create("green", (JsonNode)JsonValue.Create(green)!),
                Tuple.Create("yellow", (JsonNode)JsonValue.Create(yellow)!),
                Tuple.Create("blue", (JsonNode)JsonValue.Create(blue)!) }))),
            Tuple.Create("sensors", (JsonNode)ToJsonObject(
                Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, ScalarValue>, Tuple<string, JsonNode>>(
                    ScalarPairToJson.Instance, l.Sensors))),
            Tuple.Create("faults", (JsonNode)ReportHelpers.strings(l.Faults)),
            Tuple.Create("latches", (JsonNode)new JsonArray(ListModule.ToArray(
                Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, string, int, bool, bool, bool>, JsonNode>(
                    WorkRecordToJson.Instance, hmi.operatorSession.LatchStates)))),
            Tuple.Create("non_origin_units", (JsonNode)ReportHelpers.strings(hmi.operatorSession.NonOriginUnits))
        }));
    }

    /// <summary>Final state: scan/mode/faults/evidence plus positions and
    /// lamps, plus auto_feed when the session has any.</summary>
    public static JsonObject finalJson(HostHmi.HmiSession hmi)
    {
        var s = hmi.operatorSession;
        // This Lamps() call feeds only positions_api. lampsJson makes its own call, so the two
        // sections come from separate Lamps() results.
        var l = s.Lamps();
        // "fault" is true when Faults is non-empty, because an empty F# list has a null
        // TailOrNull. "paused" is read from HoldPermit. "evidence" and "engine" are fixed
        // literals.
        var fin = ToJsonObject(ListModule.OfArray(new[] {
            Tuple.Create("scan", (JsonNode)JsonValue.Create(s.Scan)!),
            Tuple.Create("mode", (JsonNode)JsonValue.Create(s.Mode)!),
            Tuple.Create("estop_switch", (JsonNode)JsonValue.Create(s.EstopSwitch)!),
            Tuple.Create("estop_latched", (JsonNode)JsonValue.Create(s.EstopLatched)!),
            Tuple.Create("fault", (JsonNode)JsonValue.Create(s.Faults.TailOrNull != null)!),
            Tuple.Create("paused", (JsonNode)JsonValue.Create(s.HoldPermit)!),
            Tuple.Create("alarm_acked", (JsonNode)JsonValue.Create(s.AlarmAcked)!),
            Tuple.Create("evidence", (JsonNode)JsonValue.Create("MILS")!),
            Tuple.Create("engine", (JsonNode)JsonValue.Create("Runtime.SCAN-1/MILS-v2")!),
            Tuple.Create("positions_api", (JsonNode)ToJsonObject(
                Microsoft.FSharp.Collections.ListModule.Map<OperatorUnitLamp, Tuple<string, JsonNode>>(
                    UnitDeviceApiPair.Instance, l.Units))),
            Tuple.Create("lamps", (JsonNode)lampsJson(hmi)) }));
        // The auto_feed key is added only when AutoFeed has at least one element. With an empty
        // list the key is left out entirely rather than written as an empty array.
        if (s.AutoFeed.TailOrNull != null)
            fin["auto_feed"] = new JsonArray(ListModule.ToArray(
                Microsoft.FSharp.Collections.ListModule.Map<OperatorAutoFeed, JsonNode>(
                    AutoFeedToJson.Instance, s.AutoFeed)));

        // Returns the object with its fixed keys, plus auto_feed when present.
        return fin;
    }
}
