/*
 * Builds the JSON documents that the runtime serves for a simulation run: the display
 * configuration, the journal event list and the product bindings. Small helpers assemble JSON
 * objects from F# lists of name/value pairs and turn plant units and port types into short
 * strings. `contract` builds each plant's joints, axis and sensor ids, and port maps. `config`
 * calls it once per plant, together with the machine's state frame and scene bindings. `products`
 * reads a frame and its observations in a single `ReadProducts` call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class SilsJson {
  /// <summary>
  /// Properties are added in list order. The indexer set replaces an existing key, so when a name
  /// repeats, the last value wins.
  /// </summary>
  internal static JsonObject @record(FSharpList<Tuple<string, JsonNode>> fields) {
    var obj = new JsonObject();
    foreach (var field in fields) obj[field.Item1] = field.Item2;
    return obj;
  }

  /// <summary>
  /// Each item is upcast through the converter and copied into a new `JsonArray`, so the element
  /// order is the list order.
  /// </summary>
  internal static JsonNode array<T>(FSharpList<T> items) where T : JsonNode
    => new JsonArray(ListModule.ToArray(ListModule.Map(JsonNodeConverter<T>.UpcastInstance, items)));

  /// <summary>
  /// Produces a JSON string, not a JSON number, formatted with the invariant culture. For example,
  /// -42 becomes "-42".
  /// </summary>
  internal static JsonNode LongToJsonString(long n)
    => JsonSerializer.SerializeToNode(n.ToString(System.Globalization.CultureInfo.InvariantCulture));

  /// <summary>
  /// The cases are tested in order. Any unit that is not millimetre, radian, degree or unitless
  /// falls through to "m".
  /// </summary>
  internal static string unitName(PlantUnit _arg1)
    => _arg1.IsMillimetre ? "mm" : _arg1.IsRadian ? "rad" : _arg1.IsDegree ? "deg" : _arg1.IsUnitless ? "1" : "m";

  /// <summary>
  /// Any port type that is not bool or int32 is reported as "float32".
  /// </summary>
  internal static string typeName(PlantPortType _arg1)
    => _arg1.IsPlantBoolType ? "bool" : _arg1.IsPlantInt32Type ? "int32" : "float32";

  /// <summary>
  /// "unit" is always present. An F# `None` option is null in C#, so "minimum" and "maximum" appear
  /// only when set. For example, radians with only a maximum of 3.14 gives
  /// {"unit":"rad","maximum":3.14}.
  /// </summary>
  internal static JsonObject joint<TMin, TMax>(PlantUnit unit, FSharpOption<TMin> min, FSharpOption<TMax> max) {
    var spec = @record(FSharpList<Tuple<string, JsonNode>>.Cons(Tuple.Create("unit", JsonSerializer.SerializeToNode(unitName(unit))), FSharpList<Tuple<string, JsonNode>>.Empty));
    if (min != null) spec["minimum"] = JsonSerializer.SerializeToNode(min.Value);
    if (max != null) spec["maximum"] = JsonSerializer.SerializeToNode(max.Value);
    return spec;
  }

  /// <summary>
  /// The result is keyed by channel, so a later port with the same channel replaces an earlier one.
  /// Ports in other directions are skipped. The type mapping repeats the one in `typeName`.
  /// </summary>
  internal static JsonObject PortsByDirection(PlantProgram p, PlantPortDirection direction) {
    var obj = new JsonObject();
    foreach (var port in p.Ports)
      if (port.Direction.Equals(direction))
        obj[port.Channel] = @record(FSharpList<Tuple<string, JsonNode>>.Cons(
          Tuple.Create("type", JsonSerializer.SerializeToNode(port.ValueType.IsPlantBoolType ? "bool" : port.ValueType.IsPlantInt32Type ? "int32" : "float32")),
          FSharpList<Tuple<string, JsonNode>>.Empty));
    return obj;
  }

  /// <summary>
  /// Axes, couplings and feature joints share one "joints" object in that order, so a repeated id
  /// keeps the last definition.
  /// </summary>
  internal static JsonObject contract(PlantProgram p) {
    var joints = new JsonObject();
    foreach (var axis in p.Axes) joints[axis.Id] = joint(axis.Unit, axis.Minimum, axis.Maximum);
    foreach (var coupling in p.Couplings) joints[coupling.Id] = joint(coupling.Unit, coupling.Minimum, coupling.Maximum);
    // When the plant has no features, the feature joints, pneumatic axes and transport sensors are
    // all empty lists, and only the plain axes and sensors remain.
    FSharpList<PlantFeatureJoint> featureJoints = p.Features == null ? FSharpList<PlantFeatureJoint>.Empty : PlantTransportCompiler.jointDefinitions(p.Features.Value.Pneumatics, p.Features.Value.Conveyors);
    foreach (var feature in featureJoints) joints[feature.Id] = joint(feature.Unit, feature.Minimum, feature.Maximum);
    var pneumaticAxes = p.Features == null ? FSharpList<string>.Empty : ListModule.Map(PneumaticIdMapper.PneumaticIdSelectorInstance, p.Features.Value.Pneumatics);
    var sensors = p.Features == null ? FSharpList<string>.Empty : PlantTransportCompiler.sensorIds(p.Features.Value.Pneumatics, p.Features.Value.Conveyors);
    // "axes" lists the axis ids and then the pneumatic ids. "sensors" lists the window sensor ids
    // and then the transport sensor ids.
    var contract = @record(FSharpList<Tuple<string, JsonNode>>.Cons(
      Tuple.Create("joints", (JsonNode)joints),
      FSharpList<Tuple<string, JsonNode>>.Cons(
        Tuple.Create("axes", JsonSerializer.SerializeToNode(ListModule.Append(ListModule.Map(AxisIdMapper.AxisIdSelectorInstance, p.Axes), pneumaticAxes))),
        FSharpList<Tuple<string, JsonNode>>.Cons(
          Tuple.Create("sensors", JsonSerializer.SerializeToNode(ListModule.Append(ListModule.Map(SensorIdMapper.WindowSensorIdSelectorInstance, p.Sensors), sensors))),
          FSharpList<Tuple<string, JsonNode>>.Cons(
            Tuple.Create("actuatorInputs", (JsonNode)PortsByDirection(p, PlantPortDirection.ActuatorInput)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
              Tuple.Create("sensorOutputs", (JsonNode)PortsByDirection(p, PlantPortDirection.SensorOutput)),
              FSharpList<Tuple<string, JsonNode>>.Empty))))));
    // The base contract is complete before this call, and it may change the object that is
    // returned.
    PlantFeatureJson.addContract(p, contract);
    return contract;
  }

  /// <summary>
  /// Throws for the first plant whose actuator-input ports do not resolve to exactly one owning
  /// system. No partial result is returned in that case.
  /// </summary>
  public static JsonObject config(SilsRuntime.Machine machine) {
    var program = machine.program;
    var frame = machine.ReadState();
    var devices = new JsonObject();
    foreach (var p in program.Plants) {
      // Owners are collected only from actuator-input ports, and duplicates are removed before
      // counting.
      var owners = ListModule.Distinct(ListModule.Map(PortChannelMapper.PortOwnerSelectorInstance, ListModule.Filter(ActuatorInputPortFilter.ActuatorInputFilterInstance, p.Ports)));
      // A null tail means the list is empty. A non-null second tail means there are two or more
      // owners. So [] and ["S1","S2"] throw, and ["S1"] passes.
      if (owners.TailOrNull == null || owners.TailOrNull.TailOrNull != null) throw new InvalidOperationException("SILS_EOWNER: display requires a unique device System");
      var owner = owners.HeadOrDefault;
      // "assetInstanceId" starts as an explicit JSON null and keeps that value unless a scene
      // binding matches this plant.
      var device = @record(FSharpList<Tuple<string, JsonNode>>.Cons(
        Tuple.Create("plantIrSha256", JsonSerializer.SerializeToNode(p.IrSha256)),
        FSharpList<Tuple<string, JsonNode>>.Cons(
          Tuple.Create("instanceId", JsonSerializer.SerializeToNode(p.InstanceId)),
          FSharpList<Tuple<string, JsonNode>>.Cons(
            Tuple.Create("systemId", JsonSerializer.SerializeToNode(owner)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
              Tuple.Create("assetInstanceId", (JsonNode)null!),
              FSharpList<Tuple<string, JsonNode>>.Cons(
                Tuple.Create("contract", (JsonNode)contract(p)),
                FSharpList<Tuple<string, JsonNode>>.Empty))))));
      // `TryFind` returns the first binding that matches, so later bindings for the same plant are
      // ignored.
      var visual = ListModule.TryFind(new PlantInstanceMatcher(p), program.SceneBindings);
      if (visual != null) {
        device["assetInstanceId"] = JsonSerializer.SerializeToNode($"asset-{p.InstanceId}");
        device["assetRef"] = @record(FSharpList<Tuple<string, JsonNode>>.Cons(
          Tuple.Create("assetTypeId", JsonSerializer.SerializeToNode(visual.Value.AssetTypeId)),
          FSharpList<Tuple<string, JsonNode>>.Cons(
            Tuple.Create("sourceSha256", JsonSerializer.SerializeToNode(visual.Value.SourceSha256)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
              Tuple.Create("url", JsonSerializer.SerializeToNode($"/api/sils/asset?runId={Uri.EscapeDataString(machine.runId)}&instanceId={Uri.EscapeDataString(p.InstanceId)}")),
              FSharpList<Tuple<string, JsonNode>>.Cons(
                Tuple.Create("projection", array(ListModule.Map(JointProjectionJson.JointProjectionInstance, visual.Value.Projection))),
                FSharpList<Tuple<string, JsonNode>>.Empty)))));
      }
      // Devices are keyed by instance id, so a repeated id keeps the last plant's entry.
      devices[p.InstanceId] = device;
    }
    // "periodNs" is the fixed string "10000000", the same per-scan factor that `products` uses to
    // compute logical time.
    return @record(FSharpList<Tuple<string, JsonNode>>.Cons(
      Tuple.Create("documentKey", JsonSerializer.SerializeToNode(frame.frameDocumentKey)),
      FSharpList<Tuple<string, JsonNode>>.Cons(
        Tuple.Create("sourceHash", JsonSerializer.SerializeToNode(program.SourceHash)),
        FSharpList<Tuple<string, JsonNode>>.Cons(
          Tuple.Create("manifestSha256", JsonSerializer.SerializeToNode(program.ManifestSha256)),
          FSharpList<Tuple<string, JsonNode>>.Cons(
            Tuple.Create("runId", JsonSerializer.SerializeToNode(machine.runId)),
            FSharpList<Tuple<string, JsonNode>>.Cons(
              Tuple.Create("attemptId", JsonSerializer.SerializeToNode(machine.attemptId)),
              FSharpList<Tuple<string, JsonNode>>.Cons(
                Tuple.Create("periodNs", JsonSerializer.SerializeToNode("10000000")),
                FSharpList<Tuple<string, JsonNode>>.Cons(
                  Tuple.Create("devices", (JsonNode)devices),
                  FSharpList<Tuple<string, JsonNode>>.Cons(
                    Tuple.Create("works", array(ListModule.Map(WorkJson.WorkJsonInstance, program.Ir.Works))),
                    FSharpList<Tuple<string, JsonNode>>.Cons(
                      Tuple.Create("calls", array(ListModule.Map(CallPlanJson.CallPlanJsonInstance, program.Calls))),
                      FSharpList<Tuple<string, JsonNode>>.Empty))))))))));
  }

  /// <summary>
  /// A `ConditionalWeakTable` does not keep a machine alive, and an entry is released together with
  /// its machine.
  /// </summary>
  internal static readonly ConditionalWeakTable<SilsRuntime.Machine, JsonObject> monitorPlans = new();

  /// <summary>
  /// Converts each journal event in list order. An empty list gives an empty JSON array.
  /// </summary>
  public static JsonNode events(FSharpList<SilsJournalEvent> items) => array(ListModule.Map(JournalEventJsonMapper.Instance, items));

  public static JsonObject products(SilsRuntime.Machine machine) {
    // The frame and observations come from one call, so the run id, scan and products all describe
    // the same read.
    var (frame, observations) = machine.ReadProducts();
    // Counters go out as invariant-culture strings. "logicalTimeNs" is the scan number times
    // 10,000,000, so scan 3 gives "30000000".
    return @record(FSharpList<Tuple<string, JsonNode>>.Cons(
      Tuple.Create("schema", JsonSerializer.SerializeToNode("melronor-sils-product-bindings/1")),
      FSharpList<Tuple<string, JsonNode>>.Cons(
        Tuple.Create("runId", JsonSerializer.SerializeToNode(frame.frameRunId)),
        FSharpList<Tuple<string, JsonNode>>.Cons(
          Tuple.Create("manifestSha256", JsonSerializer.SerializeToNode(frame.frameManifestSha256)),
          FSharpList<Tuple<string, JsonNode>>.Cons(
            Tuple.Create("stateScan", JsonSerializer.SerializeToNode(frame.frameStateScan.ToString(System.Globalization.CultureInfo.InvariantCulture))),
            FSharpList<Tuple<string, JsonNode>>.Cons(
              Tuple.Create("logicalTimeNs", JsonSerializer.SerializeToNode((frame.frameStateScan * 10_000_000L).ToString(System.Globalization.CultureInfo.InvariantCulture))),
              FSharpList<Tuple<string, JsonNode>>.Cons(
                Tuple.Create("scope", JsonSerializer.SerializeToNode("EXPLICIT_INITIAL_LOGICAL_ROOT_AND_PHYSICAL_HANDOFF_OBSERVATION_NOT_CORE_EXIT_REWRITE")),
                FSharpList<Tuple<string, JsonNode>>.Cons(
                  Tuple.Create("products", array(ListModule.Map(ProductJsonMapper.Instance, observations))),
                  FSharpList<Tuple<string, JsonNode>>.Empty))))))));
  }
}
