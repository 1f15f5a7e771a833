using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace Melronor.Host;

public static partial class HostScada
{
    /// <summary>
    /// Emit the I/O-binding map: one entry per device work (with the sensor input, actuator output
    /// and phase register addresses when the qualified work is bound) and one entry per step (with
    /// its phase register when bound).
    /// </summary>
    public static JsonArray bindings(ControlProjectIr ir, Scene2d scene)
    {
        // Index bindings by qualified work id so each device work and step can look up its
        // addresses; if two entries share a key, the map keeps only one of them.
        var byQualified = MapModule.OfList(ListModule.Map<IoBindingEntry, Tuple<string, IoBindingEntry>>(BindingKeySelector.Default, ir.IoBindingPlan));
        var arr = new JsonArray();
        foreach (var d in scene.DeviceList)
            foreach (var w in d.works2)
            {
                var obj = new JsonObject();
                obj["svgId"] = JsonValue.Create(d.instanceId);
                obj["kind"] = JsonValue.Create("device");
                obj["system"] = JsonValue.Create(d.name);
                obj["workId"] = JsonValue.Create(w.Id);
                obj["qualifiedId"] = JsonValue.Create(w.QualifiedId);
                // The pose records which side of the device pair this work is: the alias work is
                // "q1", the pairRight work is "q0", and any other work gets "n/a".
                obj["pose"] =
                    Equals(FSharpOption<string>.Some(w.Id), d.alias) ? JsonValue.Create("q1")
                    : Equals(FSharpOption<string>.Some(w.Id), d.pairRight) ? JsonValue.Create("q0")
                    : JsonValue.Create("n/a");
                var bhit = MapModule.TryFind(w.QualifiedId, byQualified);
                // An unbound work still gets its entry; the three address fields are simply left
                // out of it.
                if (bhit != null)
                {
                    var b = bhit.Value;
                    obj["sensorInput"] = JsonValue.Create(b.SensorInputAddress);
                    obj["actuatorOutput"] = JsonValue.Create(b.ActuatorOutputAddress);
                    obj["phaseRegister"] = JsonValue.Create(b.PhaseRegisterAddress);
                }
                arr.Add(obj);
            }
        // one entry per step, bound to its phase register when the qualified work has one
        foreach (var s in scene.StepList)
        {
            var obj = new JsonObject();
            // The "wk-" prefix plus the qualified id has to match the element id the step is drawn
            // with in the SVG, or the view cannot attach the binding.
            obj["svgId"] = JsonValue.Create("wk-" + s.work.QualifiedId);
            obj["kind"] = JsonValue.Create("step");
            obj["system"] = JsonValue.Create(s.work.SystemName);
            obj["workId"] = JsonValue.Create(s.work.Id);
            obj["qualifiedId"] = JsonValue.Create(s.work.QualifiedId);
            var bhit = MapModule.TryFind(s.work.QualifiedId, byQualified);
            if (bhit != null) obj["phaseRegister"] = JsonValue.Create(bhit.Value.PhaseRegisterAddress);
            arr.Add(obj);
        }
        return arr;
    }

    /// <summary>
    /// The instance set as JSON, with the kind source <paramref name="kindSourceOf"/> names for
    /// each instance's system (omitted when it yields none).
    /// </summary>
    internal static JsonArray instancesJsonWith(FSharpFunc<string, FSharpOption<string>> kindSourceOf, Scene2d scene)
    {
        var arr = new JsonArray();
        foreach (var d in scene.DeviceList)
        {
            var obj = new JsonObject();
            obj["instance_id"] = JsonValue.Create(d.instanceId);
            obj["system"] = JsonValue.Create(d.name);
            obj["asset_kind"] = JsonValue.Create(d.kind.Id);
            var ks = kindSourceOf.Invoke(d.name);
            if (ks != null) obj["kindSource"] = JsonValue.Create(ks.Value);
            // Scene coordinates are divided by 100, so a device at x2 = 350 and y = 120 ends up at
            // [3.5, 0.0, 1.2], with the scene y becoming the third axis and the middle axis fixed
            // at 0.
            obj["position"] = new JsonArray(JsonValue.Create(d.x2 / 100.0), JsonValue.Create(0.0), JsonValue.Create(d.y / 100.0));
            obj["footprint_m"] = new JsonArray(JsonValue.Create(d.w2 / 100.0), JsonValue.Create(d.h / 100.0));
            obj["works"] = new JsonArray(ListModule.Map<IrWork, JsonNode>(WorkIdToJsonValue.Default, d.works2).ToArray());
            var pair = new JsonObject();
            // A side with no pair work is written as an empty string, so both "q1" and "q0" are
            // always present.
            pair["q1"] = JsonValue.Create(Operators.DefaultArg(d.alias, ""));
            pair["q0"] = JsonValue.Create(Operators.DefaultArg(d.pairRight, ""));
            obj["pair"] = pair;
            obj["called_by"] = new JsonArray(ListModule.Map<string, JsonNode>(NameToJsonNode.Default, d.calledBy).ToArray());
            arr.Add(obj);
        }
        return arr;
    }

    internal static JsonArray instancesJson(Scene2d scene) => instancesJsonWith(KindSourceLookup.Default, scene);

    /// <summary>
    /// The scene with its devices re-laid below the step lanes (the registry band starts at
    /// least at 250, and 72 below the lowest step), then serialized as the instance set.
    /// </summary>
    internal static JsonArray stageInstancesJsonWith(FSharpFunc<string, FSharpOption<string>> kindSourceOf, Scene2d scene)
    {
        var ySteps = ListModule.Map<StepInst, double>(StepHeightSelector.Default, scene.StepList);
        // The fold starts from laneStepY, so the lowest step position is never taken above that
        // value, even when there are no steps.
        var stepsBottom = ListModule.Fold<double, double>(MaxLaneStepFolder.Default, laneStepY, ySteps);
        // With the lowest step at 150, the band starts at max(250, 222) = 250; with it at 300, the
        // band starts at 372.
        var registryTopY = Math.Max(250, stepsBottom + 72);
        var lanes = new DeviceLaneLayout(registryTopY);
        var placed = ListModule.MapIndexed<DeviceInst, DeviceInst>(lanes, scene.DeviceList);
        // Only the device list changes; every other scene part is passed through so the instance
        // output matches the unmodified scene apart from positions.
        return instancesJsonWith(kindSourceOf, new Scene2d(scene.ProjectName, scene.ControllerList, placed, scene.DeviceUseList, scene.StepList, scene.StepEdgeList, scene.WidthValue, scene.HeightValue));
    }

    /// <summary>
    /// This writes into the response object it is given and returns that same object, so any fields
    /// already set on it stay in place.
    /// </summary>
    internal static JsonObject rejectedJson(JsonObject resp, FSharpList<Diagnostic> errors)
    {
        resp["status"] = JsonValue.Create("REJECTED");
        var diags = new JsonArray();
        foreach (var d in errors)
        {
            var o = new JsonObject();
            o["code"] = JsonValue.Create(d.Code);
            o["message"] = JsonValue.Create(d.Message);
            o["line"] = JsonValue.Create(d.Line);
            diags.Add(o);
        }
        resp["diagnostics"] = diags;
        return resp;
    }
}
