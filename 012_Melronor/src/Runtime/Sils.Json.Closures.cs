using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

/// <summary>
/// The selectors and writers the SILS display config (contract/config) maps over plants, works
/// and calls.
/// </summary>
public static partial class SilsJson
{
    internal static JsonNode WorkExecutionsJson(FSharpList<SilsAssemblyWorkExecution> executions) =>
        array(ListModule.Map(WorkExecutionJsonMapper.Instance, executions));

    [Serializable]
    internal sealed class JsonNodeConverter<T> : FSharpFunc<T, JsonNode> where T : JsonNode
    {
        public override JsonNode Invoke(T node) => node;
        internal static readonly JsonNodeConverter<T> UpcastInstance = new JsonNodeConverter<T>();
    }

    /// <summary>A cylinder shows as an axis under its joint id, as the transport runtime reports it.</summary>
    [Serializable]
    internal sealed class PneumaticIdMapper : FSharpFunc<PlantPneumatic, string>
    {
        public override string Invoke(PlantPneumatic p) => p.JointId;
        internal static readonly PneumaticIdMapper PneumaticIdSelectorInstance = new PneumaticIdMapper();
    }

    [Serializable]
    internal sealed class AxisIdMapper : FSharpFunc<PlantAxis, string>
    {
        public override string Invoke(PlantAxis a) => a.Id;
        internal static readonly AxisIdMapper AxisIdSelectorInstance = new AxisIdMapper();
    }

    [Serializable]
    internal sealed class SensorIdMapper : FSharpFunc<PlantWindowSensor, string>
    {
        public override string Invoke(PlantWindowSensor s) => s.Id;
        internal static readonly SensorIdMapper WindowSensorIdSelectorInstance = new SensorIdMapper();
    }

    [Serializable]
    internal sealed class PortChannelMapper : FSharpFunc<PlantPort, string>
    {
        public override string Invoke(PlantPort p) => p.Owner;
        internal static readonly PortChannelMapper PortOwnerSelectorInstance = new PortChannelMapper();
    }

    [Serializable]
    internal sealed class ActuatorInputPortFilter : FSharpFunc<PlantPort, bool>
    {
        public override bool Invoke(PlantPort p) => p.Direction.Equals(PlantPortDirection.ActuatorInput);
        internal static readonly ActuatorInputPortFilter ActuatorInputFilterInstance = new ActuatorInputPortFilter();
    }

    [Serializable]
    internal sealed class PlantInstanceMatcher : FSharpFunc<SilsSceneBinding, bool>
    {
        internal PlantProgram plant;
        internal PlantInstanceMatcher(PlantProgram plant) { this.plant = plant; }
        public override bool Invoke(SilsSceneBinding b) => string.Equals(b.InstanceId, plant.InstanceId, StringComparison.Ordinal);
    }

    [Serializable]
    internal sealed class JointProjectionJson : FSharpFunc<SilsJointProjection, JsonObject>
    {
        public override JsonObject Invoke(SilsJointProjection j) => @record(ListModule.OfArray(new[]
        {
            Tuple.Create("jointId", JsonSerializer.SerializeToNode(j.JointId)),
            Tuple.Create("assetJointId", JsonSerializer.SerializeToNode(j.AssetJointId)),
            Tuple.Create("unit", JsonSerializer.SerializeToNode(unitName(j.Unit))),
            Tuple.Create("gain", JsonSerializer.SerializeToNode(j.Gain)),
            Tuple.Create("offset", JsonSerializer.SerializeToNode(j.Offset)),
        }));
        internal static readonly JointProjectionJson JointProjectionInstance = new JointProjectionJson();
    }

    [Serializable]
    internal sealed class WorkJson : FSharpFunc<IrWork, JsonObject>
    {
        public override JsonObject Invoke(IrWork w) => @record(ListModule.OfArray(new[]
        {
            Tuple.Create("workId", JsonSerializer.SerializeToNode(w.Id)),
            Tuple.Create("systemName", JsonSerializer.SerializeToNode(w.SystemName)),
            Tuple.Create("flowName", JsonSerializer.SerializeToNode(w.FlowName)),
            Tuple.Create("sourceName", JsonSerializer.SerializeToNode(w.SourceName)),
        }));
        internal static readonly WorkJson WorkJsonInstance = new WorkJson();
    }

    [Serializable]
    internal sealed class CallPlanJson : FSharpFunc<SilsCallPlan, JsonObject>
    {
        public override JsonObject Invoke(SilsCallPlan c) => @record(ListModule.OfArray(new[]
        {
            Tuple.Create("callId", JsonSerializer.SerializeToNode(c.Id)),
            Tuple.Create("caller", JsonSerializer.SerializeToNode(c.Caller)),
            Tuple.Create("target", JsonSerializer.SerializeToNode(c.Target)),
            Tuple.Create("predecessors", JsonSerializer.SerializeToNode(SeqModule.ToArray(c.Predecessors))),
        }));
        internal static readonly CallPlanJson CallPlanJsonInstance = new CallPlanJson();
    }
}
