/*
 * Turns JSON plant descriptions into typed port, axis, coupling and sensor records, and writes
 * checked programs back out as JSON. Every check fails by throwing an InvalidOperationException
 * whose message begins with PLANT_IR_INVALID or PLANT_IR_UNSUPPORTED, so callers can tell
 * malformed input from features the model lacks. The parse methods take a port map and two
 * caller-owned HashSets. Sensor-output ports claimed through those sets can have only one writer
 * across all axes and sensors. The canonical method gives key-sorted, whitespace-free JSON text,
 * which modelSha256 hashes. validateCompiled and toJson rebuild a program from its stored
 * canonical profile and instance through compile and accept it only if the rebuilt program equals
 * it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class PlantIrCompiler {
    /// <summary>
    /// Generic return type lets the throw sit in any expression position, such as a switch arm or
    /// the false branch of a conditional, typed as whatever that position needs.
    /// </summary>
    internal static T invalid<T>(string message) => throw new InvalidOperationException("PLANT_IR_INVALID: " + message);
    internal static T unsupported<T>(string message) => throw new InvalidOperationException("PLANT_IR_UNSUPPORTED: " + message);
    /// <summary>
    /// invalid is called with Unit only so a statement-style check can reuse the same throwing path
    /// and message prefix.
    /// </summary>
    internal static void demand(bool condition, string message) { if (!condition) invalid<Unit>(message); }
    /// <summary>
    /// Accepts only JSON number values that read as a finite double; strings, booleans, null,
    /// objects, arrays, NaN and infinities all end in the same "must be a finite number" error.
    /// </summary>
    internal static double number(string label, JsonNode? node) => node is JsonValue value && value.TryGetValue<double>(out var result) && double.IsFinite(result) ? result : invalid<double>(label + " must be a finite number");
    internal static JsonObject objectOf(FSharpList<Tuple<string, JsonNode?>> pairs) {
        var result = new JsonObject();
        // Each value is deep-cloned because a JsonNode that already has a parent cannot be
        // attached to a second object; null values stay as JSON null members.
        foreach (var pair in pairs) result[pair.Item1] = pair.Item2?.DeepClone();
        return result;
    }
    internal static JsonNode required(JsonObject value, string name) => value[name] ?? invalid<JsonNode>("Missing " + name);
    internal static JsonObject asObject(string label, JsonNode? node) => node is JsonObject value ? value : invalid<JsonObject>(label + " must be an object");
    /// <summary>
    /// Compares key sets, not lists, so member order and the order of names do not matter, but any
    /// extra or missing key fails; for example keys {a,b,c} against names [a,b] is rejected.
    /// </summary>
    internal static void exact(string label, FSharpList<string> names, JsonObject value) {
        var actual = SetModule.OfSeq(value.Select(pair => pair.Key));
        demand(actual.Equals(SetModule.OfSeq(names)), label + " requires exactly: " + string.Join(",", names));
    }
    internal static string text(string label, JsonNode? node) {
        try {
            var value = node!.GetValue<string>();
            // A value must be non-blank, at most 1024 characters and free of leading or trailing
            // whitespace; " x" is rejected even though it is not blank.
            demand(!string.IsNullOrWhiteSpace(value) && value.Length <= 1024 && string.Equals(value, value.Trim()), "Invalid " + label);
            return value;
        } catch (InvalidOperationException exception) when (!exception.Message.StartsWith("PLANT_IR_")) {
            return invalid<string>(label + " must be a string");
        } catch (NullReferenceException) {
            return invalid<string>(label + " is required");
        }
    }
    internal static string identifier(string label, JsonNode? node) {
        var value = text(label, node);
        // The first character must be a letter, followed by up to 95 letters, digits, underscores,
        // dots or hyphens, so 96 characters at most; "axis-1" passes, while "1axis" and "_a" fail.
        demand(Regex.IsMatch(value, "^[\\p{L}][\\p{L}\\p{N}_.-]{0,95}$", RegexOptions.CultureInvariant), label + " must be a stable identifier");
        // These three names are rejected even though they match the pattern above.
        var reserved = FSharpList<string>.Cons("__proto__", FSharpList<string>.Cons("constructor", FSharpList<string>.Cons("prototype", FSharpList<string>.Empty)));
        demand(!reserved.Contains(value), "Reserved " + label);
        return value;
    }
    internal static int integer(string label, int minimum, int maximum, JsonNode? node) {
        var value = number(label, node);
        // Bounds are inclusive and the value must be whole: 3.0 becomes 3, while 2.5 or a value
        // past either bound fails before the cast, so the cast never overflows.
        demand(value >= minimum && value <= maximum && Math.Truncate(value) == value, label + " outside integer bounds");
        return (int)value;
    }
    internal static FSharpList<JsonNode?> boundedArray(string label, int maximum, JsonNode? node) {
        if (node is JsonArray value) {
            demand(value.Count <= maximum, label + " exceeds resource limit " + maximum.ToString(CultureInfo.InvariantCulture));
            // Returns the raw elements in array order; element shape is left to the caller, and
            // the resource limit is checked before any conversion.
            return SeqModule.ToList<JsonNode?>(value);
        }
        return invalid<FSharpList<JsonNode?>>(label + " must be an array");
    }
    /// <summary>
    /// Duplicates shrink the set, so [a,b,a] gives a count of 2 against a length of 3 and fails; an
    /// empty list passes.
    /// </summary>
    internal static void unique<T>(string label, FSharpList<T> values) => demand(SetModule.Count(SetModule.OfSeq(values)) == values.Length, "Duplicate " + label);
    internal static string digest(string value) => "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
    /// <summary>
    /// Hashes the UTF-8 bytes of the canonical text, so two profiles that differ only in member
    /// order or whitespace give the same lowercase "sha256:" digest.
    /// </summary>
    public static string modelSha256(JsonObject profile) {
        if (profile is null) invalid<Unit>("profile is required");
        var canonical = PlantIrCompiler.canonical(profile);
        return "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(canonical))).ToLowerInvariant();
    }
    /// <summary>
    /// Any tag not listed falls to "m", so tag 0 prints as metres; the strings match the ones unit
    /// accepts.
    /// </summary>
    public static string unitText(PlantUnit value) => value.Tag switch { 1 => "mm", 2 => "rad", 3 => "deg", 4 => "1", _ => "m" };
    public static string portTypeText(PlantPortType value) => value.Tag switch { 1 => "int32", 2 => "float32", _ => "bool" };
    internal static PlantUnit unit(string label, JsonNode? node) {
        var value = text(label, node);
        return value switch {
            "m" => PlantUnit.Metre, "mm" => PlantUnit.Millimetre, "rad" => PlantUnit.Radian, "deg" => PlantUnit.Degree, "1" => PlantUnit.Unitless,
            _ => unsupported<PlantUnit>(label + " unit " + value)
        };
    }
    /// <summary>
    /// Pairs tags 0 and 1 as length and 2 and 3 as angle, matching the metre, millimetre, radian
    /// and degree order in unitText; everything else, the unitless unit included, is scalar.
    /// </summary>
    internal static string dimension(PlantUnit value) => value.Tag switch { 0 => "length", 1 => "length", 2 => "angle", 3 => "angle", _ => "scalar" };
    internal static bool sameDimension(PlantUnit left, PlantUnit right) => string.Equals(dimension(left), dimension(right));
    internal static PlantJointKind kind(string label, JsonNode? node) {
        var value = text(label, node);
        // Only the three exact upper-case spellings are accepted; any other non-blank text is
        // reported as unsupported, not invalid.
        return value switch { "PRISMATIC" => PlantJointKind.PrismaticJoint, "REVOLUTE_BOUNDED" => PlantJointKind.BoundedRevoluteJoint, "REVOLUTE_CONTINUOUS" => PlantJointKind.ContinuousRevoluteJoint, _ => unsupported<PlantJointKind>(label + " kind " + value) };
    }
    /// <summary>
    /// Inverse of kind: tag 1 is bounded revolute, tag 2 continuous revolute, and anything else
    /// prints as prismatic.
    /// </summary>
    internal static string kindText(PlantJointKind value) => value.Tag switch { 1 => "REVOLUTE_BOUNDED", 2 => "REVOLUTE_CONTINUOUS", _ => "PRISMATIC" };
    internal static Tuple<FSharpOption<double>, FSharpOption<double>> limits(string label, PlantJointKind jointKind, JsonObject node) {
        var hasMinimum = node.ContainsKey("minimum"); var hasMaximum = node.ContainsKey("maximum");
        // Both keys must be present for every kind, so a continuous joint still has to spell out
        // "minimum": null and "maximum": null.
        demand(hasMinimum && hasMaximum, label + " requires explicit minimum and maximum");
        // Tag 2 is the continuous revolute kind; its limits come back as two null options, meaning
        // unbounded, and any non-null limit is rejected.
        if (jointKind.Tag == 2) { demand(node["minimum"] is null && node["maximum"] is null, label + " continuous joint must use null limits"); return Tuple.Create<FSharpOption<double>, FSharpOption<double>>(null, null); }
        var minimum = number(label + ".minimum", node["minimum"]); var maximum = number(label + ".maximum", node["maximum"]);
        // Equal limits are rejected as well as reversed ones; minimum 0 and maximum 0 fails.
        demand(minimum < maximum, label + " limits must be strictly ordered");
        return Tuple.Create(FSharpOption<double>.Some(minimum), FSharpOption<double>.Some(maximum));
    }
    /// <summary>
    /// Prismatic joints must be in metres and rotary ones in radians, so "mm" and "deg" pass unit
    /// but fail here.
    /// </summary>
    internal static void jointUnit(string label, PlantJointKind jointKind, PlantUnit value) => demand((jointKind.Equals(PlantJointKind.PrismaticJoint) && value.Equals(PlantUnit.Metre)) || ((!jointKind.Equals(PlantJointKind.PrismaticJoint)) && value.Equals(PlantUnit.Radian)), label + " requires SI m for prismatic or rad for rotary");
    /// <summary>
    /// A null option leaves that side unbounded, and both bounds are inclusive, so position 1.0
    /// with maximum 1.0 is inside.
    /// </summary>
    internal static bool within<T>(FSharpOption<T>? minimum, FSharpOption<T>? maximum, T value) where T : IComparable { if (minimum != null && value.CompareTo(minimum.Value) < 0) return false; if (maximum != null && value.CompareTo(maximum.Value) > 0) return false; return true; }
    internal static PlantValue scalar(string label, PlantPortType valueType, JsonNode? node) {
        switch (valueType.Tag) {
            // Only a JSON true or false works; a missing node or a non-boolean value is caught and
            // reported as "must be a boolean".
            case 0: { try { return PlantValue.NewPlantBool(node!.GetValue<bool>()); } catch (Exception exception) when (exception is InvalidOperationException || exception is NullReferenceException) { return invalid<PlantValue>(label + " must be a boolean"); } }
            case 1: return PlantValue.NewPlantInt32(integer(label, int.MinValue, int.MaxValue, node));
            // The value is narrowed to float32 after the finite-double check; 1e39 becomes
            // infinity and is rejected, while values inside range are rounded to the nearest float
            // without error.
            default: { var value = number(label, node); var converted = (float)value; demand(float.IsFinite(converted), label + " outside float32 range"); return PlantValue.NewPlantFloat32(converted); }
        }
    }
    internal static JsonNode? scalarJson(PlantValue value) => value switch { PlantValue.PlantInt32 int32 => JsonSerializer.SerializeToNode(int32.item), PlantValue.PlantFloat32 float32 => JsonSerializer.SerializeToNode(float32.item), PlantValue.PlantBool flag => JsonSerializer.SerializeToNode(flag.item), _ => null };
    /// <summary>
    /// The exact key set every parameters object must have, checked before any value is read.
    /// </summary>
    internal static readonly FSharpList<string> parameterNames = FSharpList<string>.Cons("highSpeed", FSharpList<string>.Cons("lowSpeed", FSharpList<string>.Cons("acceleration", FSharpList<string>.Cons("deceleration", FSharpList<string>.Cons("positionTolerance", FSharpList<string>.Cons("stoppedSpeed", FSharpList<string>.Cons("ackDelayScans", FSharpList<string>.Cons("ackReleaseScans", FSharpList<string>.Empty))))))));
    internal static double realParameter(string label, JsonObject value, string key) => number(label + "." + key, required(value, key));
    internal static PlantMotionParameters parameters(string label, JsonNode? node) {
        var value = asObject(label, node);
        exact(label, parameterNames, value);
        // The six real values go through realParameter, which needs each key present; both scan
        // counts must be whole numbers from 1 to 10000.
        var result = new PlantMotionParameters(realParameter(label, value, "highSpeed"), realParameter(label, value, "lowSpeed"), realParameter(label, value, "acceleration"), realParameter(label, value, "deceleration"), realParameter(label, value, "positionTolerance"), realParameter(label, value, "stoppedSpeed"), integer(label + ".ackDelayScans", 1, 10000, value["ackDelayScans"]), integer(label + ".ackReleaseScans", 1, 10000, value["ackReleaseScans"]));
        // Each of the five listed values must lie in (0, 1e12]; stoppedSpeed is left out here
        // because zero is allowed for it.
        foreach (var item in FSharpList<Tuple<string, double>>.Cons(Tuple.Create("highSpeed", result.HighSpeed), FSharpList<Tuple<string, double>>.Cons(Tuple.Create("lowSpeed", result.LowSpeed), FSharpList<Tuple<string, double>>.Cons(Tuple.Create("acceleration", result.Acceleration), FSharpList<Tuple<string, double>>.Cons(Tuple.Create("deceleration", result.Deceleration), FSharpList<Tuple<string, double>>.Cons(Tuple.Create("positionTolerance", result.PositionTolerance), FSharpList<Tuple<string, double>>.Empty)))))) demand(item.Item2 > 0 && item.Item2 <= 1e12, label + "." + item.Item1 + " must be positive and within supported numerical scale");
        demand(result.HighSpeed >= result.LowSpeed, label + " highSpeed must be >= lowSpeed");
        // stoppedSpeed must be strictly below lowSpeed; lowSpeed 0.1 with stoppedSpeed 0.1 fails,
        // while 0 passes.
        demand(result.StoppedSpeed >= 0 && result.StoppedSpeed < result.LowSpeed, label + " stoppedSpeed must be nonnegative and below lowSpeed");
        return result;
    }
    internal static string provenance(string label, JsonNode? node) {
        var value = text(label, node); var expected = FSharpList<string>.Cons("ORIGINAL_DESIGN", FSharpList<string>.Cons("LIBRARY_DEFAULT", FSharpList<string>.Cons("MEASURED", FSharpList<string>.Empty)));
        // Only the three exact strings are accepted; case or spelling variants fail as "Unknown".
        demand(expected.Contains(value), "Unknown " + label); return value;
    }
    internal static string calibration(string label, JsonNode? node) {
        var value = text(label, node); var expected = FSharpList<string>.Cons("NOT_CALIBRATED", FSharpList<string>.Cons("CALIBRATED", FSharpList<string>.Empty));
        demand(expected.Contains(value), "Unknown " + label); return value;
    }
    /// <summary>
    /// HashSet.Add returns false for an id already present, so a second claim on one sensor port
    /// from any axis or sensor sharing this set fails.
    /// </summary>
    internal static void claimOutput(HashSet<string> outputWriters, string id) => demand(outputWriters.Add(id), "Multiple plant writers for sensor port " + id);
    /// <summary>
    /// Computes gain times x plus offset; an overflow such as gain 1e300 with x 1e10 gives infinity
    /// and is rejected with the coupling id.
    /// </summary>
    internal static double evaluateCoupling(PlantCoupling coupling, double x) { var result = coupling.gain * x + coupling.offset; demand(double.IsFinite(result), "Coupling numerical overflow for " + coupling.id); return result; }
    internal static JsonObject parseGeneratedObject(string label, string source) {
        // Malformed text is reported as invalid canonical JSON, and valid JSON whose root is not
        // an object fails in asObject.
        try { return asObject(label, JsonNode.Parse(source)); } catch (Exception exception) when (exception is JsonException || exception is ArgumentException) { return invalid<JsonObject>("Invalid canonical " + label); }
    }
    /// <summary>
    /// The key goes through the serializer so quotes and escapes match those of string values, and
    /// the value is canonicalized recursively.
    /// </summary>
    internal static string canonicalMember(KeyValuePair<string, JsonNode?> pair) => JsonSerializer.Serialize(pair.Key) + ":" + canonical(pair.Value);
    /// <summary>
    /// Ordinal comparison makes the key order independent of culture; "B" sorts before "a".
    /// </summary>
    internal static int compareMembers(KeyValuePair<string, JsonNode?> left, KeyValuePair<string, JsonNode?> right) => StringComparer.Ordinal.Compare(left.Key, right.Key);
    internal static PlantPort parsePort(JsonObject channelBindings, JsonNode? node) {
        var value = asObject("port", node);
        var directionText = text("port.direction", value["direction"]);
        // Direction is read before the key-set check because it decides whether safeValue is an
        // allowed key.
        var direction = directionText switch { "ACTUATOR_INPUT" => PlantPortDirection.ActuatorInput, "SENSOR_OUTPUT" => PlantPortDirection.SensorOutput, _ => unsupported<PlantPortDirection>("Port direction " + directionText) };
        var names = ListModule.OfArray(new[] { "id", "direction", "type", "unit" });
        // Actuator inputs need exactly id, direction, type, unit and safeValue; sensor outputs
        // need the same keys without safeValue.
        exact("port", ListModule.Append(names, direction.Equals(PlantPortDirection.ActuatorInput) ? ListModule.Singleton("safeValue") : FSharpList<string>.Empty), value);
        var id = identifier("port.id", value["id"]);
        var typeText = text("port.type", value["type"]);
        var valueType = typeText switch { "bool" => PlantPortType.PlantBoolType, "int32" => PlantPortType.PlantInt32Type, "float32" => PlantPortType.PlantFloat32Type, _ => unsupported<PlantPortType>("Port type " + typeText) };
        var portUnit = unit("port.unit", value["unit"]);
        // Only float32 ports may carry a physical unit; bool and int32 ports must use the unitless
        // "1".
        demand(valueType.Equals(PlantPortType.PlantFloat32Type) || portUnit.Equals(PlantUnit.Unitless), "Non-real port " + id + " requires unit 1");
        // Every port needs its own entry in the channel bindings, keyed by port id, holding
        // exactly channel and owner.
        var binding = asObject("channels." + id, required(channelBindings, id));
        exact("channels." + id, ListModule.OfArray(new[] { "channel", "owner" }), binding);
        var owner = text("channels." + id + ".owner", binding["owner"]);
        var channel = text("channels." + id + ".channel", binding["channel"]);
        var reserved = FSharpList<string>.Cons("__proto__", FSharpList<string>.Cons("constructor", FSharpList<string>.Cons("prototype", FSharpList<string>.Empty)));
        // The channel is free text, so only the three reserved names are blocked here, not the
        // identifier pattern.
        demand(!reserved.Contains(channel), "Reserved channel");
        // Sensor outputs get a null safe value; an actuator's safe value is parsed against the
        // port's own type.
        var safeValue = direction.Equals(PlantPortDirection.ActuatorInput) ? FSharpOption<PlantValue>.Some(scalar("port." + id + ".safeValue", valueType, value["safeValue"])) : null;
        return new PlantPort(id, direction, valueType, portUnit, channel, owner, safeValue);
    }
    internal static Tuple<string, string> bindRole(FSharpMap<string, PlantPort> portMap, HashSet<string> usedInputs, HashSet<string> outputWriters, string id, PlantUnit axisUnit, JsonObject roleBindings, Tuple<string, PlantPortDirection, PlantPortType> role) {
        // A role is a name plus the direction and value type its port must have.
        var (name, direction, valueType) = role;
        var portId = identifier("role." + name, roleBindings[name]);
        var found = MapModule.TryFind(portId, portMap);
        var port = found is null ? invalid<PlantPort>("Unknown port " + portId) : found.Value;
        demand(port.Direction.Equals(direction) && port.ValueType.Equals(valueType), "Port role direction/type mismatch for " + id + "." + name);
        // Float roles need only the same dimension as the axis, so an mm port on a metre axis
        // passes but a rad port on a metre axis fails; other roles must be unitless.
        if (valueType.Equals(PlantPortType.PlantFloat32Type)) demand(sameDimension(port.Unit, axisUnit), "Position unit mismatch for " + id + "." + name);
        else demand(port.Unit.Equals(PlantUnit.Unitless), "Role " + name + " requires unit 1");
        // Sensor outputs are claimed exclusively; actuator inputs are only recorded as used, and a
        // repeat use is not rejected here.
        if (direction.Equals(PlantPortDirection.SensorOutput)) claimOutput(outputWriters, portId);
        else usedInputs.Add(portId);
        var safe = port.SafeValue;
        // The named command roles need a safe value that means idle or stop: moveRequest and run
        // false, stopRequest true, speedStage 0; roles not listed accept any safe value.
        var compatible = name switch {
            "moveRequest" or "run" => safe is not null && safe.Value is PlantValue.PlantBool { item: false },
            "stopRequest" => safe is not null && safe.Value is PlantValue.PlantBool { item: true },
            "speedStage" => safe is not null && safe.Value is PlantValue.PlantInt32 { item: 0 },
            _ => true
        };
        if (!compatible) invalid<Unit>("Declared safe command is incompatible with role " + name);
        return Tuple.Create(name, portId);
    }
    internal static PlantAxis parseAxis(FSharpMap<string, PlantPort> portMap, JsonObject initial, JsonObject overrides, HashSet<string> usedInputs, HashSet<string> outputWriters, JsonNode? node) {
        var value = asObject("axis", node);
        // The checks below run in a fixed order: key set, kind and unit, limits, profile,
        // parameters, overrides, tolerance, initial state, then port roles. The first failure
        // decides the error.
        exact("axis", ListModule.OfArray(new[] { "id", "kind", "unit", "profile", "minimum", "maximum", "parameters", "ports", "provenance", "calibration" }), value);
        var id = identifier("axis.id", value["id"]);
        var jointKind = kind("axis.kind", value["kind"]);
        var axisUnit = unit("axis.unit", value["unit"]);
        jointUnit("axis." + id, jointKind, axisUnit);
        var (minimum, maximum) = limits("axis." + id, jointKind, value);
        var profileText = text("axis.profile", value["profile"]);
        var profile = profileText switch { "SERVO_POSITION_1D" => PlantDriveKind.ServoPosition1D, "VFD_SENSOR_1D" => PlantDriveKind.VfdSensor1D, _ => unsupported<PlantDriveKind>("Drive profile " + profileText) };
        // A servo position profile is refused on a continuous joint; a VFD profile on one is
        // allowed.
        if (profile.Equals(PlantDriveKind.ServoPosition1D) && jointKind.Equals(PlantJointKind.ContinuousRevoluteJoint)) unsupported<Unit>("Continuous servo position requires an explicit turn/target policy");
        var motion = parameters("axis." + id + ".parameters", value["parameters"]);
        var provenanceValue = provenance("axis." + id + ".provenance", value["provenance"]);
        var calibrationValue = calibration("axis." + id + ".calibration", value["calibration"]);
        // An override replaces parameters, provenance and calibration together, and the later
        // checks run on the replaced values.
        if (overrides.ContainsKey(id)) {
            var overrideValue = asObject("parameterOverrides." + id, required(overrides, id));
            exact("parameter override", ListModule.OfArray(new[] { "parameters", "provenance", "calibration" }), overrideValue);
            motion = parameters("override." + id, overrideValue["parameters"]);
            provenanceValue = provenance("override.provenance", overrideValue["provenance"]);
            calibrationValue = calibration("override.calibration", overrideValue["calibration"]);
        }
        // Skipped for unbounded axes; otherwise the tolerance must fit inside the travel, so
        // limits 0 and 0.5 with tolerance 1 fail.
        if (minimum is not null && maximum is not null) demand(motion.PositionTolerance <= maximum.Value - minimum.Value, "Position tolerance exceeds axis " + id);
        // Every axis needs an initial-state entry under its id with exactly position and velocity.
        var state = asObject("initialState." + id, required(initial, id));
        exact("axis initial state", ListModule.OfArray(new[] { "position", "velocity" }), state);
        var position = number("initial position", state["position"]);
        var velocity = number("initial velocity", state["velocity"]);
        demand(within(minimum, maximum, position), "Initial position outside axis " + id);
        // Speed is compared by magnitude, so a velocity of -2 against highSpeed 1.5 fails.
        demand(Math.Abs(velocity) <= motion.HighSpeed, "Initial velocity exceeds highSpeed for " + id);
        var bindings = asObject("axis." + id + ".ports", value["ports"]);
        // The role table comes from the drive profile, and the ports object must name exactly the
        // roles in that table.
        var roles = profile.Equals(PlantDriveKind.ServoPosition1D) ? PlantFeatureTables.axisPorts : PlantFeatureTables.conveyorPorts;
        exact("axis." + id + ".ports", ListModule.OfSeq(roles.Select(role => role.Item1)), bindings);
        // Roles are bound in table order, so the first failing role decides the error; the map is
        // keyed by role name.
        var ports = MapModule.OfList(ListModule.OfSeq(roles.Select(role => bindRole(portMap, usedInputs, outputWriters, id, axisUnit, bindings, role))));
        // Two roles bound to the same port id fail here even if each binding passed on its own.
        unique("axis port roles for " + id, ListModule.OfSeq(MapModule.ToList(ports).Select(pair => pair.Item2)));
        return new PlantAxis(id, jointKind, axisUnit, minimum, maximum, position, velocity, profile, motion, ports, provenanceValue, calibrationValue);
    }
    internal static Tuple<PlantCoupling, string> parseCoupling(JsonNode? node) {
        var value = asObject("coupling", node);
        // Couplings are checked as standalone records; sourceJoint is only checked as an
        // identifier here and is not looked up.
        exact("coupling", ListModule.OfArray(new[] { "id", "sourceJoint", "kind", "unit", "gain", "offset", "minimum", "maximum" }), value);
        var id = identifier("coupling.id", value["id"]);
        var sourceJoint = identifier("coupling.sourceJoint", value["sourceJoint"]);
        var jointKind = kind("coupling.kind", value["kind"]);
        var couplingUnit = unit("coupling.unit", value["unit"]);
        jointUnit("coupling." + id, jointKind, couplingUnit);
        var (minimum, maximum) = limits("coupling." + id, jointKind, value);
        var gain = asObject("coupling.gain", value["gain"]);
        exact("coupling.gain", ListModule.OfArray(new[] { "value", "unit" }), gain);
        // The gain unit is returned next to the coupling rather than stored in it; only its text
        // form is checked here.
        return Tuple.Create(new PlantCoupling(id, sourceJoint, jointKind, couplingUnit, number("coupling.gain.value", gain["value"]), number("coupling.offset", value["offset"]), minimum, maximum), text("coupling.gain.unit", gain["unit"]));
    }
    internal static PlantWindowSensor parseSensor(FSharpMap<string, PlantPort> portMap, HashSet<string> outputWriters, FSharpMap<string, Tuple<PlantUnit, FSharpOption<double>, FSharpOption<double>, double>> known, JsonNode? node) {
        var value = asObject("sensor", node);
        exact("sensor", ListModule.OfArray(new[] { "id", "joint", "minimum", "maximum", "unit", "sampling", "outputPort" }), value);
        var id = identifier("sensor.id", value["id"]);
        var joint = identifier("sensor.joint", value["joint"]);
        var entry = MapModule.TryFind(joint, known);
        // The known map is keyed by joint id, and its first item is the joint's unit; a joint
        // missing from it is invalid.
        var expectedUnit = entry is null ? invalid<PlantUnit>("Unknown sensor joint " + joint) : entry.Value.Item1;
        // The units must be equal, not just the same dimension, so an mm sensor on a metre joint
        // fails.
        demand(unit("sensor.unit", value["unit"]).Equals(expectedUnit), "Sensor unit mismatch for " + id);
        // Any sampling value other than BOUNDARY_RAW is reported as unsupported.
        if (!string.Equals(text("sensor.sampling", value["sampling"]), "BOUNDARY_RAW")) unsupported<Unit>("Only boundary raw sampling is implemented; crossings do not latch PLC inputs");
        var minimum = number("sensor.minimum", value["minimum"]);
        var maximum = number("sensor.maximum", value["maximum"]);
        demand(minimum < maximum, "Sensor window must have positive width: " + id);
        // The key must be present; an explicit null means a display-only sensor with no output
        // port.
        if (!value.ContainsKey("outputPort")) invalid<Unit>("sensor.outputPort is required (null for display only)");
        var outputNode = value["outputPort"];
        FSharpOption<string>? outputPort = null;
        if (outputNode is not null) {
            var portId = identifier("sensor.outputPort", outputNode);
            var found = MapModule.TryFind(portId, portMap);
            var port = found is null ? invalid<PlantPort>("Unknown sensor output " + portId) : found.Value;
            // Only a unitless bool sensor-output port can be a sensor output, and it is then
            // claimed in the shared writer set.
            demand(port.Direction.Equals(PlantPortDirection.SensorOutput) && port.ValueType.Equals(PlantPortType.PlantBoolType) && port.Unit.Equals(PlantUnit.Unitless), "Sensor output requires a bool sensor port");
            claimOutput(outputWriters, portId);
            outputPort = FSharpOption<string>.Some(portId);
        }
        return new PlantWindowSensor(id, joint, minimum, maximum, outputPort);
    }
    /// <summary>
    /// Emits the port with its channel binding folded in; sensor outputs carry a null safeValue.
    /// </summary>
    internal static JsonNode portJson(PlantPort value) => objectOf(ListModule.OfArray(new Tuple<string, JsonNode?>[] {
        new("id", JsonSerializer.SerializeToNode(value.Id)),
        new("direction", JsonSerializer.SerializeToNode(value.Direction.Equals(PlantPortDirection.ActuatorInput) ? "ACTUATOR_INPUT" : "SENSOR_OUTPUT")),
        new("type", JsonSerializer.SerializeToNode(portTypeText(value.ValueType))),
        new("unit", JsonSerializer.SerializeToNode(unitText(value.Unit))),
        new("channel", JsonSerializer.SerializeToNode(value.Channel)),
        new("owner", JsonSerializer.SerializeToNode(value.Owner)),
        new("safeValue", value.SafeValue is null ? null : scalarJson(value.SafeValue.Value))
    }));
    /// <summary>
    /// Canonical JSON text: object members ordered by ordinal key, arrays in order, and values as
    /// System.Text.Json writes them, with no whitespace. Equal documents give equal text.
    /// </summary>
    internal static string canonical(JsonNode? node) {
        switch (node) {
            case null: return "null";
            case JsonObject value: {
                var members = value.ToList();
                // Members are sorted by ordinal key before joining so that member order in the
                // source does not change the text.
                members.Sort(compareMembers);
                return "{" + string.Join(",", members.Select(canonicalMember)) + "}";
            }
            case JsonArray items: return "[" + string.Join(",", items.Select(canonical)) + "]";
            // Strings, numbers and booleans use the serializer's own text, so equal values must
            // also have equal serialized forms.
            default: return node.ToJsonString();
        }
    }
    /// <summary>
    /// A null option, meaning an unbounded limit, is written as JSON null.
    /// </summary>
    internal static JsonNode? optionalJson(FSharpOption<double> value) => value is null ? null : JsonSerializer.SerializeToNode(value.Value);
    internal static JsonArray arrayOf(IEnumerable<JsonNode?> items) => new JsonArray(items.ToArray());
    /// <summary>
    /// The output shape differs from the input shape: the initial state is flattened into
    /// initialPosition and initialVelocity, and the parameters are written from the possibly
    /// overridden values.
    /// </summary>
    internal static JsonNode axisJson(PlantAxis value) => objectOf(ListModule.OfArray(new Tuple<string, JsonNode?>[] {
        new("id", JsonSerializer.SerializeToNode(value.Id)),
        new("kind", JsonSerializer.SerializeToNode(kindText(value.Kind))),
        new("unit", JsonSerializer.SerializeToNode(unitText(value.Unit))),
        new("profile", JsonSerializer.SerializeToNode(value.Drive.Equals(PlantDriveKind.ServoPosition1D) ? "SERVO_POSITION_1D" : "VFD_SENSOR_1D")),
        new("minimum", optionalJson(value.Minimum)),
        new("maximum", optionalJson(value.Maximum)),
        new("initialPosition", JsonSerializer.SerializeToNode(value.Position)),
        new("initialVelocity", JsonSerializer.SerializeToNode(value.Velocity)),
        new("parameters", objectOf(ListModule.OfArray(new Tuple<string, JsonNode?>[] {
            new("highSpeed", JsonSerializer.SerializeToNode(value.Parameters.HighSpeed)),
            new("lowSpeed", JsonSerializer.SerializeToNode(value.Parameters.LowSpeed)),
            new("acceleration", JsonSerializer.SerializeToNode(value.Parameters.Acceleration)),
            new("deceleration", JsonSerializer.SerializeToNode(value.Parameters.Deceleration)),
            new("positionTolerance", JsonSerializer.SerializeToNode(value.Parameters.PositionTolerance)),
            new("stoppedSpeed", JsonSerializer.SerializeToNode(value.Parameters.StoppedSpeed)),
            new("ackDelayScans", JsonSerializer.SerializeToNode(value.Parameters.AckDelayScans)),
            new("ackReleaseScans", JsonSerializer.SerializeToNode(value.Parameters.AckReleaseScans))
        }))),
        new("ports", objectOf(ListModule.OfSeq(MapModule.ToList(value.Ports).Select(pair => new Tuple<string, JsonNode?>(pair.Item1, JsonSerializer.SerializeToNode(pair.Item2)))))),
        new("provenance", JsonSerializer.SerializeToNode(value.Provenance)),
        new("calibration", JsonSerializer.SerializeToNode(value.Calibration))
    }));
    /// <summary>
    /// Gain is written as a plain number; the gain unit returned by parseCoupling does not appear
    /// in this output.
    /// </summary>
    internal static JsonNode couplingJson(PlantCoupling value) => objectOf(ListModule.OfArray(new Tuple<string, JsonNode?>[] {
        new("id", JsonSerializer.SerializeToNode(value.id)),
        new("sourceJoint", JsonSerializer.SerializeToNode(value.sourceJoint)),
        new("kind", JsonSerializer.SerializeToNode(kindText(value.kind))),
        new("unit", JsonSerializer.SerializeToNode(unitText(value.unit))),
        new("gain", JsonSerializer.SerializeToNode(value.gain)),
        new("offset", JsonSerializer.SerializeToNode(value.offset)),
        new("minimum", optionalJson(value.minimum)),
        new("maximum", optionalJson(value.maximum))
    }));
    internal static JsonNode sensorJson(PlantWindowSensor value) => objectOf(ListModule.OfArray(new Tuple<string, JsonNode?>[] {
        new("id", JsonSerializer.SerializeToNode(value.id)),
        new("joint", JsonSerializer.SerializeToNode(value.joint)),
        new("minimum", JsonSerializer.SerializeToNode(value.minimum)),
        new("maximum", JsonSerializer.SerializeToNode(value.maximum)),
        new("outputPort", value.outputPort is null ? null : JsonSerializer.SerializeToNode(value.outputPort.Value)),
        new("sampling", JsonSerializer.SerializeToNode("BOUNDARY_RAW"))
    }));
    /// <summary>Validates a deserialized value by recompiling its canonical parts and checking semantic equality.</summary>
    public static PlantProgram validateCompiled(PlantProgram program) {
        if (ReferenceEquals(program, null)) invalid<Unit>("Compiled program is required");
        // The stored canonical JSON text is the only input to the rebuild; the other fields of the
        // program are not read here.
        var profile = parseGeneratedObject("profile", program.profileCanonicalJson); var instance = parseGeneratedObject("instance", program.instanceCanonicalJson);
        var recomputed = compile(profile, instance);
        // The stored program must equal the rebuilt one, and the rebuilt value is returned, so
        // later steps use regenerated content.
        demand(program.Equals(recomputed), "Compiled program differs from regenerated content"); return recomputed;
    }
    public static JsonObject toJson(PlantProgram program) {
        // Every field written below comes from the rebuilt program.
        var value = validateCompiled(program);
        // Fidelity depends only on whether the program has features.
        var fidelity = value.features is null ? "KINEMATIC_SEQUENCE_MODEL" : "DECLARED_KINEMATIC_AND_1D_CONTACT_MODEL";
        var result = objectOf(ListModule.OfArray(new Tuple<string, JsonNode?>[] {
            new("schema", JsonSerializer.SerializeToNode(value.schema)),
            new("readOnly", JsonSerializer.SerializeToNode(true)),
            new("compilerVersion", JsonSerializer.SerializeToNode(value.compilerVersion)),
            new("modelId", JsonSerializer.SerializeToNode(value.modelId)),
            new("instanceId", JsonSerializer.SerializeToNode(value.instanceId)),
            new("periodNs", JsonSerializer.SerializeToNode(value.periodNs.ToString(CultureInfo.InvariantCulture))),
            new("maxEventsPerStep", JsonSerializer.SerializeToNode(value.maxEventsPerStep)),
            new("ports", arrayOf(value.ports.Select(portJson))),
            new("axes", arrayOf(value.axes.Select(axisJson))),
            new("couplings", arrayOf(value.couplings.Select(couplingJson))),
            new("jointOrder", arrayOf(value.jointOrder.Select(joint => JsonSerializer.SerializeToNode(joint)))),
            new("sensors", arrayOf(value.sensors.Select(sensorJson))),
            new("modelSha256", JsonSerializer.SerializeToNode(value.modelSha256)),
            new("instanceSha256", JsonSerializer.SerializeToNode(value.instanceSha256)),
            new("plantIrSha256", JsonSerializer.SerializeToNode(value.irSha256)),
            new("physicalExecution", JsonSerializer.SerializeToNode("NOT_RUN")),
            new("fidelity", JsonSerializer.SerializeToNode(fidelity))
        }));
        // Features are copied from the stored canonical profile rather than from the typed
        // program; DeepClone detaches them from the parsed document so they can be attached here.
        if (value.features is not null) result["features"] = JsonNode.Parse(value.profileCanonicalJson)!["features"]!.DeepClone();
        return result;
    }
}
