/*
 * Converts plant runtime values and output images to JSON nodes and reads output images back with
 * strict checks. Writers build each JSON object from name/node tuples through @record, while
 * readers check the exact key set with fields, read non-blank strings with text and typed scalars
 * with scalar. The small FSharpFunc subclasses wrap these methods as singleton function values, so
 * they can be passed to F# collection helpers such as SeqModule.Map and objectMap. Every rejected
 * input ends in invalid, which throws InvalidOperationException with a fixed prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Field = System.Tuple<string, System.Text.Json.Nodes.JsonNode>;

namespace Melronor.Runtime
{
    public static partial class PlantIrJson
    {
        /// <summary>
        /// Never returns; the generic return type lets a call stand where any value is expected, as
        /// in text's final return or the values branch of outputImageFromJson.
        /// </summary>
        internal static T invalid<T>(string message)
        {
            throw new InvalidOperationException("PLANT_IR_WIRE_INVALID: " + message);
        }

        /// <summary>
        /// Fields are set in list order through the indexer, so a repeated name keeps the last node
        /// given for it.
        /// </summary>
        internal static JsonObject @record(FSharpList<Field> fields)
        {
            var value = new JsonObject();
            foreach (var field in fields)
                value[field.Item1] = field.Item2;
            return value;
        }

        /// <summary>
        /// Writes the number as a JSON string, not a JSON number, using invariant digits, e.g. -42
        /// becomes "-42".
        /// </summary>
        internal static JsonNode @decimal(long value)
        {
            return JsonSerializer.SerializeToNode(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Millimetre, Radian, Degree and Unitless have their own codes; every other tag falls
        /// through to "m".
        /// </summary>
        internal static string unitName(PlantUnit unit)
        {
            switch (unit.Tag)
            {
                case PlantUnit.Tags.Millimetre: return "mm";
                case PlantUnit.Tags.Radian: return "rad";
                case PlantUnit.Tags.Degree: return "deg";
                case PlantUnit.Tags.Unitless: return "1";
                default: return "m";
            }
        }

        /// <summary>
        /// Produces {"type": ..., "value": ...}, with the type name chosen by the case that
        /// matches. Anything that is neither PlantInt32 nor PlantFloat32 is cast to PlantBool.
        /// </summary>
        internal static JsonObject valueToJson(PlantValue value)
        {
            switch (value)
            {
                case PlantValue.PlantInt32 int32Value:
                    return @record(ListModule.OfArray(new[]
                    {
                        new Field("type", JsonSerializer.SerializeToNode("int32")),
                        new Field("value", JsonSerializer.SerializeToNode(int32Value.Item))
                    }));
                case PlantValue.PlantFloat32 float32Value:
                    // NaN and infinities are rejected because JSON has no token for them. invalid
                    // throws, so the return below only runs for finite values.
                    if (!float.IsFinite(float32Value.Item))
                        invalid<Unit>("Cannot publish a nonfinite float32");
                    return @record(ListModule.OfArray(new[]
                    {
                        new Field("type", JsonSerializer.SerializeToNode("float32")),
                        new Field("value", JsonSerializer.SerializeToNode(float32Value.Item))
                    }));
                default:
                    var boolValue = (PlantValue.PlantBool)value;
                    return @record(ListModule.OfArray(new[]
                    {
                        new Field("type", JsonSerializer.SerializeToNode("bool")),
                        new Field("value", JsonSerializer.SerializeToNode(boolValue.Item))
                    }));
            }
        }

        /// <summary>
        /// scan is written as a decimal string, the same form outputImageFromJson demands, and each
        /// value is turned into its typed scalar object.
        /// </summary>
        public static JsonObject outputImageToJson(PlantOutputImage image)
        {
            return @record(ListModule.OfArray(new[]
            {
                new Field("schema", JsonSerializer.SerializeToNode("melronor-plant-ir-output-image/1")),
                new Field("runId", JsonSerializer.SerializeToNode(image.RunId)),
                new Field("plantIrSha256", JsonSerializer.SerializeToNode(image.PlantIrSha256)),
                new Field("scan", JsonSerializer.SerializeToNode(image.Scan.ToString(CultureInfo.InvariantCulture))),
                new Field("values", (JsonNode)objectMap<PlantValue>(ValueNodeToJson.ValueNodeInstance, image.Values))
            }));
        }

        /// <summary>
        /// Compares the object's keys and the expected names as sets, so order does not matter. A
        /// missing key, an extra key or a null object all fail. For example, an object holding only
        /// schema and runId fails against the five names of an output image.
        /// </summary>
        internal static void fields(string label, FSharpList<string> expected, JsonObject value)
        {
            if (value == null
                || !new FSharpSet<string>(SeqModule.Map(PairKeySelector.KeySelectorInstance, value))
                    .Equals(new FSharpSet<string>(expected)))
            {
                invalid<Unit>(label + " contains missing or unknown fields");
            }
        }

        /// <summary>
        /// Only a JsonValue holding a string passes; a number or bool fails TryGetValue. An empty
        /// or whitespace string is rejected. A missing key or a JSON null gives a null node, which
        /// is not a JsonValue and so reaches the final invalid.
        /// </summary>
        internal static string text(string label, JsonNode value)
        {
            if (value is JsonValue jsonValue)
            {
                string item = "";
                if (!jsonValue.TryGetValue(out item) || string.IsNullOrWhiteSpace(item))
                    invalid<Unit>(label + " must be a string");
                return item;
            }
            return invalid<string>(label + " must be a string");
        }

        /// <summary>
        /// Anything other than a JSON object is rejected before scalarFromNode is called, which is
        /// passed null as its second argument.
        /// </summary>
        internal static PlantValue scalar(JsonNode value)
        {
            if (value is JsonObject scalarObject)
                return scalarFromNode(scalarObject, null);
            return invalid<PlantValue>("Typed scalar object required");
        }

        /// <summary>
        /// The key-set check runs first, so every later indexer read finds its key present.
        /// </summary>
        public static PlantOutputImage outputImageFromJson(JsonObject value)
        {
            fields("output image", ListModule.OfArray(new[] { "schema", "runId", "plantIrSha256", "scan", "values" }), value);
            if (!string.Equals(text("schema", value["schema"]), "melronor-plant-ir-output-image/1"))
                invalid<Unit>("Unsupported output image schema");
            string rawScan = text("scan", value["scan"]);
            long scan = 0L;
            // NumberStyles.None rejects a sign, whitespace and separators, and the round-trip
            // comparison rejects leading zeros. For example, "007" parses to 7, prints as "7" and
            // fails the comparison, while "0" passes. Values beyond int64 make TryParse fail.
            if (!long.TryParse(rawScan, NumberStyles.None, CultureInfo.InvariantCulture, out scan) || scan < 0L || !string.Equals(scan.ToString(CultureInfo.InvariantCulture), rawScan))
                invalid<Unit>("scan must be a canonical nonnegative int64 decimal string");
            FSharpMap<string, PlantValue> values;
            // Every entry of values is parsed through scalar, so a single bad entry throws and
            // aborts the whole image.
            if (value["values"] is JsonObject valuesObject)
                values = MapModule.OfSeq(SeqModule.Map(PairScalarParser.PairParserInstance, valuesObject));
            else
                values = invalid<FSharpMap<string, PlantValue>>("values must be an object");
            // runId and plantIrSha256 are read only after scan and values, so errors in those two
            // fields are reported first.
            return new PlantOutputImage(
                text("runId", value["runId"]),
                text("plantIrSha256", value["plantIrSha256"]),
                scan,
                values);
        }

        /// <summary>
        /// Serializes a joint state. authority is always "SIMULATED" and quality is always "VALID",
        /// whatever the state holds.
        /// </summary>
        internal sealed class JointStateToJson : FSharpFunc<PlantJointState, JsonObject>
        {
            internal JointStateToJson()
            {
            }

            public override JsonObject Invoke(PlantJointState value)
            {
                return @record(ListModule.OfArray(new[]
                {
                    new Field("position", JsonSerializer.SerializeToNode(value.Position)),
                    new Field("velocity", JsonSerializer.SerializeToNode(value.Velocity)),
                    new Field("unit", JsonSerializer.SerializeToNode(unitName(value.Unit))),
                    new Field("authority", JsonSerializer.SerializeToNode("SIMULATED")),
                    new Field("quality", JsonSerializer.SerializeToNode("VALID"))
                }));
            }

            internal static readonly JointStateToJson JointStateInstance = new JointStateToJson();
        }

        internal sealed class AxisStateToJson : FSharpFunc<PlantAxisState, JsonObject>
        {
            internal AxisStateToJson()
            {
            }

            public override JsonObject Invoke(PlantAxisState value)
            {
                // A null Fault becomes a JSON null, and the "fault" key is still written.
                JsonNode fault = value.Fault == null ? null : JsonSerializer.SerializeToNode(value.Fault);
                return @record(ListModule.OfArray(new[]
                {
                    new Field("position", JsonSerializer.SerializeToNode(value.Position)),
                    new Field("velocity", JsonSerializer.SerializeToNode(value.Velocity)),
                    new Field("target", JsonSerializer.SerializeToNode(value.Target)),
                    new Field("active", JsonSerializer.SerializeToNode(value.Active)),
                    new Field("ack", JsonSerializer.SerializeToNode(value.Ack)),
                    new Field("ready", JsonSerializer.SerializeToNode(value.Ready)),
                    new Field("homed", JsonSerializer.SerializeToNode(value.Homed)),
                    new Field("fault", fault)
                }));
            }

            internal static readonly AxisStateToJson AxisStateInstance = new AxisStateToJson();
        }

        /// <summary>
        /// Wraps valueToJson as an F# function value through the singleton ScalarValueInstance.
        /// </summary>
        internal sealed class ScalarValueToJson : FSharpFunc<PlantValue, JsonObject>
        {
            internal ScalarValueToJson()
            {
            }

            public override JsonObject Invoke(PlantValue value)
            {
                return valueToJson(value);
            }

            internal static readonly ScalarValueToJson ScalarValueInstance = new ScalarValueToJson();
        }

        /// <summary>
        /// Same delegation to valueToJson, exposed as the singleton ValueWrapperInstance.
        /// </summary>
        internal sealed class ValueToJsonWrapper : FSharpFunc<PlantValue, JsonObject>
        {
            internal ValueToJsonWrapper()
            {
            }

            public override JsonObject Invoke(PlantValue value)
            {
                return valueToJson(value);
            }

            internal static readonly ValueToJsonWrapper ValueWrapperInstance = new ValueToJsonWrapper();
        }

        /// <summary>
        /// Same delegation to valueToJson. outputImageToJson passes ValueNodeInstance to objectMap.
        /// </summary>
        internal sealed class ValueNodeToJson : FSharpFunc<PlantValue, JsonObject>
        {
            internal ValueNodeToJson()
            {
            }

            public override JsonObject Invoke(PlantValue value)
            {
                return valueToJson(value);
            }

            internal static readonly ValueNodeToJson ValueNodeInstance = new ValueNodeToJson();
        }

        /// <summary>
        /// Takes the key from each JSON property, so fields can build the set of keys an object
        /// actually has.
        /// </summary>
        internal sealed class PairKeySelector : FSharpFunc<KeyValuePair<string, JsonNode>, string>
        {
            internal PairKeySelector()
            {
            }

            public override string Invoke(KeyValuePair<string, JsonNode> pair)
            {
                return pair.Key;
            }

            internal static readonly PairKeySelector KeySelectorInstance = new PairKeySelector();
        }

        /// <summary>
        /// Keeps each property name and parses its node with scalar, giving the pairs
        /// MapModule.OfSeq turns into the values map.
        /// </summary>
        internal sealed class PairScalarParser : FSharpFunc<KeyValuePair<string, JsonNode>, Tuple<string, PlantValue>>
        {
            internal PairScalarParser()
            {
            }

            public override Tuple<string, PlantValue> Invoke(KeyValuePair<string, JsonNode> pair)
            {
                return new Tuple<string, PlantValue>(pair.Key, scalar(pair.Value));
            }

            internal static readonly PairScalarParser PairParserInstance = new PairScalarParser();
        }
    }
}
