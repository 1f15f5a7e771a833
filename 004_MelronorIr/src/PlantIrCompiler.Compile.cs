using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class PlantIrCompiler {
    /// <summary>
    /// Compiles a plant model profile and one instance of it into the plant IR.
    /// Profile: { modelId, ports[], axes[], couplings[], sensors[], features? }.
    /// Instance: { instanceId, modelSha256, periodNs, maxEventsPerStep, channels{portId: {channel, owner}},
    /// initialState{axisId: {position, velocity}}, parameterOverrides{axisId: {...}} }.
    /// The instance must name the model hash of the profile it instantiates.
    /// </summary>
    public static PlantProgram compile(JsonObject profile, JsonObject instance) {
        if (profile is null) invalid<Unit>("profile is required");
        if (instance is null) invalid<Unit>("instance is required");
        var profileNames = ListModule.OfArray(new[] { "modelId", "ports", "axes", "couplings", "sensors" });
        exact("profile", profile.ContainsKey("features") ? ListModule.Append(profileNames, ListModule.Singleton("features")) : profileNames, profile);
        exact("instance", ListModule.OfArray(new[] { "instanceId", "modelSha256", "periodNs", "maxEventsPerStep", "channels", "initialState", "parameterOverrides" }), instance);
        var modelId = identifier("modelId", profile["modelId"]);
        var instanceId = identifier("instanceId", instance["instanceId"]);
        var profileCanonical = canonical(profile);
        var instanceCanonical = canonical(instance);
        var modelHash = digest(profileCanonical);
        demand(string.Equals(text("modelSha256", instance["modelSha256"]), modelHash), "Instance modelSha256 does not match the profile");
        var periodValue = number("periodNs", instance["periodNs"]);
        demand(periodValue >= 1.0 && periodValue <= 60000000000.0 && Math.Truncate(periodValue) == periodValue, "periodNs outside integer bounds");
        var periodNs = (long)periodValue;
        var maxEventsPerStep = integer("maxEventsPerStep", 1, 1000000, instance["maxEventsPerStep"]);
        var channels = asObject("channels", instance["channels"]);
        var initial = asObject("initialState", instance["initialState"]);
        var overrides = asObject("parameterOverrides", instance["parameterOverrides"]);

        var ports = ListModule.OfSeq(boundedArray("ports", 1024, profile["ports"]).Select(node => parsePort(channels, node)));
        unique("port ID", ListModule.OfSeq(ports.Select(p => p.Id)));
        // Every channel binding must belong to a declared port.
        demand(channels.All(pair => ports.Any(p => string.Equals(p.Id, pair.Key))), "Channel binding for an undeclared port");
        var portMap = MapModule.OfSeq(ports.Select(p => Tuple.Create(p.Id, p)));
        var usedInputs = new HashSet<string>(StringComparer.Ordinal);
        var outputWriters = new HashSet<string>(StringComparer.Ordinal);

        var axes = ListModule.OfSeq(boundedArray("axes", 64, profile["axes"]).Select(node => parseAxis(portMap, initial, overrides, usedInputs, outputWriters, node)));
        unique("axis ID", ListModule.OfSeq(axes.Select(a => a.Id)));
        demand(initial.All(pair => axes.Any(a => string.Equals(a.Id, pair.Key))), "Initial state for an undeclared axis");
        demand(overrides.All(pair => axes.Any(a => string.Equals(a.Id, pair.Key))), "Parameter override for an undeclared axis");

        // Joints known so far: unit, limits and initial position. A coupling follows its source
        // joint, so the joint order is the axes, then the couplings in declaration order.
        var known = MapModule.OfSeq(axes.Select(a => Tuple.Create(a.Id, Tuple.Create(a.Unit, a.Minimum, a.Maximum, a.Position))));
        var couplings = new List<PlantCoupling>();
        foreach (var node in boundedArray("couplings", 64, profile["couplings"])) {
            var (coupling, gainUnit) = parseCoupling(node);
            demand(!known.ContainsKey(coupling.Id), "Duplicate joint ID " + coupling.Id);
            var source = MapModule.TryFind(coupling.SourceJoint, known);
            var sourceJoint = source is null ? invalid<Tuple<PlantUnit, FSharpOption<double>, FSharpOption<double>, double>>("Unknown coupling source joint " + coupling.SourceJoint) : source.Value;
            demand(string.Equals(gainUnit, unitText(coupling.Unit) + "/" + unitText(sourceJoint.Item1)), "Coupling gain unit mismatch for " + coupling.Id);
            var position = evaluateCoupling(coupling, sourceJoint.Item4);
            demand(within(coupling.Minimum, coupling.Maximum, position), "Initial coupled position outside joint " + coupling.Id);
            known = known.Add(coupling.Id, Tuple.Create(coupling.Unit, coupling.Minimum, coupling.Maximum, position));
            couplings.Add(coupling);
        }
        var jointOrder = ListModule.OfSeq(axes.Select(a => a.Id).Concat(couplings.Select(c => c.Id)));

        var sensors = ListModule.OfSeq(boundedArray("sensors", 1024, profile["sensors"]).Select(node => parseSensor(portMap, outputWriters, known, node)));
        unique("sensor ID", ListModule.OfSeq(sensors.Select(s => s.Id)));

        FSharpOption<PlantFeatures> features = null;
        if (profile.ContainsKey("features")) {
            var transport = PlantTransportCompiler.compile(asObject("features", profile["features"]), ports, axes, periodNs);
            features = FSharpOption<PlantFeatures>.Some(new PlantFeatures("melronor-plant-features/1", transport.Item1, transport.Item2,
                FSharpList<PlantSerialChain>.Empty, FSharpList<PlantSyncGroup>.Empty, FSharpList<PlantFourBar>.Empty));
        }

        const string schema = "melronor-plant-ir/1";
        const string compilerVersion = "1";
        var instanceHash = digest(instanceCanonical);
        var irHash = digest(schema + "\n" + compilerVersion + "\n" + profileCanonical + "\n" + instanceCanonical);
        return new PlantProgram(schema, compilerVersion, modelId, instanceId, periodNs, ports, axes, ListModule.OfSeq(couplings), jointOrder, sensors, features,
            maxEventsPerStep, profileCanonical, instanceCanonical, modelHash, instanceHash, irHash);
    }
}
