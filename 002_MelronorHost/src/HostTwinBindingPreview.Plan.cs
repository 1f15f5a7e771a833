using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostTwinBindingPreview
{
    static FSharpList<string> Names(params string[] names) => ListModule.OfArray(names);

    /// <summary>
    /// Parses and validates one explicit Twin Binding into a preview plan. "instances" is a list
    /// of {instanceId, system, work?, assetId?, logical?, shared?, position?, quaternion?, scale?}:
    /// ids are unique, the system is one of the IR's, a work reference resolves to exactly one IR
    /// Work of that system, a physical instance names an asset or shares another instance's
    /// device (following the shared chain to its root, which gives the canonical id; a sharing
    /// instance must agree with its root's asset and transform). "motions" maps a Work reference to
    /// its motion: the declarative "auto" shorthand or keyframes checked against the asset's joint
    /// limits. "adapters" is passed through.
    /// </summary>
    internal static FSharpResult<FSharpOption<Plan>, JsonObject> BuildPlan(ControlProjectIr ir, FSharpFunc<string, FSharpOption<JsonObject>> resolveAsset, string rawTwin, Unit unitVar)
    {
        JsonObject root = asObject("twinBinding", JsonNode.Parse(rawTwin));
        var workByReference = new Dictionary<string, List<IrWork>>(StringComparer.Ordinal);
        foreach (IrWork w in ir.Works)
            foreach (string key in new[] { w.Uid, w.QualifiedId, w.Id }.Distinct())
            {
                if (string.IsNullOrEmpty(key)) continue;
                if (!workByReference.TryGetValue(key, out List<IrWork> list)) workByReference[key] = list = new List<IrWork>();
                list.Add(w);
            }
        FSharpList<string> systems = ListModule.Distinct(ListModule.Map(FuncConvert.FromFunc<IrWork, string>(w => w.SystemName), ir.Works));

        JsonNode instancesNode = memberNode(root, "instances");
        JsonArray instancesArray = instancesNode == null ? new JsonArray() : instancesNode as JsonArray
            ?? throw new InvalidBinding("TWIN_BINDING_INVALID", "instances", "Expected an array.");
        var byId = new Dictionary<string, Instance>(StringComparer.Ordinal);
        var order = new List<string>();
        for (int i = 0; i < instancesArray.Count; i++)
        {
            string path = $"instances[{i}]";
            JsonObject o = asObject(path, instancesArray[i]);
            string id = requiredString(path, o, Names("instanceId", "instance_id"));
            if (byId.ContainsKey(id)) throw new InvalidBinding("TWIN_BINDING_INVALID", $"{path}.instanceId", "Instance IDs must be unique.");
            string system = requiredString(path, o, Names("system", "systemName"));
            if (!ContainsSystem(system, system, systems)) throw new InvalidBinding("TWIN_BINDING_INVALID", $"{path}.system", "System is not declared by this project.");
            FSharpOption<string> workRef = optionalString(path, o, Names("work", "workId", "work_id"));
            FSharpOption<IrWork> work = null;
            if (workRef != null)
            {
                IrWork resolved = ResolveWorkByReference(workByReference, $"{path}.work", workRef.Value);
                if (!string.Equals(resolved.SystemName, system))
                    throw new InvalidBinding("TWIN_BINDING_MOTION_WORK_MISMATCH", $"{path}.work", "The Work belongs to another system.");
                work = FSharpOption<IrWork>.Some(resolved);
            }
            FSharpOption<string> asset = optionalString(path, o, Names("assetId", "asset_id"));
            JsonNode logicalNode = memberNode(o, "logical");
            bool logical = logicalNode != null && (logicalNode is JsonValue lv && lv.TryGetValue(out bool b) ? b : throw new InvalidBinding("TWIN_BINDING_INVALID", $"{path}.logical", "Expected a boolean."));
            FSharpOption<string> shared = optionalString(path, o, Names("shared", "sharedWith"));
            if (!logical && asset == null && shared == null)
                throw new InvalidBinding("TWIN_BINDING_INVALID", $"{path}.assetId", "A physical instance needs an assetId or a shared device.");
            byId[id] = new Instance(id, system, work, asset, logical, shared, id, vector(path, 3, o, "position"), vector(path, 4, o, "quaternion"), vector(path, 3, o, "scale"), o);
            order.Add(id);
        }
        var finals = new List<Instance>();
        foreach (string id in order)
        {
            Instance inst = byId[id];
            if (inst.Shared == null) { finals.Add(inst); continue; }
            Instance rootInst = ResolveSharedRoot(byId, SetModule.Empty<string>(), id);
            if (inst.Asset != null && (rootInst.Asset == null || !string.Equals(inst.Asset.Value, rootInst.Asset.Value)))
                throw new InvalidBinding("TWIN_BINDING_INVALID", id, "A shared physical device must name the same asset as its root.");
            if ((inst.Position != null && !transformEqual(inst.Position, rootInst.Position)) || (inst.Quaternion != null && !transformEqual(inst.Quaternion, rootInst.Quaternion)))
                throw new InvalidBinding("TWIN_BINDING_INVALID_TRANSFORM", id, "A shared physical device must keep its root's transform.");
            finals.Add(new Instance(inst.Id, inst.System, inst.Work, rootInst.Asset, inst.Logical, inst.Shared, rootInst.Id, rootInst.Position, rootInst.Quaternion, rootInst.Scale, inst.Raw));
        }
        FSharpMap<string, Instance> byFinalId = MapModule.OfSeq(finals.Select(f => Tuple.Create(f.Id, f)));

        var limitsByAsset = new FSharpRef<FSharpMap<string, FSharpMap<string, JointLimit>>>(MapModule.Empty<string, FSharpMap<string, JointLimit>>());
        var motions = new List<Motion>();
        var works = MapModule.Empty<string, IrWork>();
        foreach (Instance f in finals)
            if (f.Work != null) works = works.Add(f.Work.Value.Id, f.Work.Value);
        JsonNode motionsNode = memberNode(root, "motions");
        if (motionsNode != null)
        {
            JsonObject motionsObj = asObject("motions", motionsNode);
            foreach (KeyValuePair<string, JsonNode> kv in motionsObj)
            {
                string path = $"motions.{kv.Key}";
                IrWork work = ResolveWorkByReference(workByReference, path, kv.Key);
                JsonObject motion = asObject(path, kv.Value);
                JsonNode kind = memberNode(motion, "motion");
                FSharpOption<Motion> built = kind != null
                    ? BuildDeclarativeMotion(byFinalId, path, work, motion, kind, null)
                    : BuildKeyframeMotion(resolveAsset, byFinalId, path, work, motion, limitsByAsset, null);
                if (built != null) motions.Add(built.Value);
                works = works.Add(work.Id, work);
            }
        }
        JsonNode adaptersNode = memberNode(root, "adapters");
        JsonArray adapters = adaptersNode == null ? new JsonArray() : (JsonArray)(adaptersNode as JsonArray ?? throw new InvalidBinding("TWIN_BINDING_INVALID", "adapters", "Expected an array.")).DeepClone();
        var plan = new Plan(ListModule.OfSeq(finals), ListModule.OfSeq(motions), limitsByAsset.contents, adapters, works);
        return FSharpResult<FSharpOption<Plan>, JsonObject>.NewOk(FSharpOption<Plan>.Some(plan));
    }
}
