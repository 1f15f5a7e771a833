/*
 * Builds System.Text.Json trees from plant feature data. addContract copies the features section
 * of a program's canonical profile JSON into a contract object, then adds per-port metadata and
 * event subject ids. The nested FSharpFunc subclasses each turn one kind of plant state record
 * into a JsonObject. Every encoder builds its object through @record, which assigns named fields
 * in list order. optional maps an F# None to JSON null, and ToJsonLongString writes 64-bit
 * counters as invariant-culture strings. Each serializer holds no state and exposes one shared
 * Instance, so it can be passed wherever an F# function value is expected.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
    /// <summary>
    /// Closed feature JSON encoders compiled from PlantProgram values.
    /// </summary>
    public static class PlantFeatureJson
    {
        /// <summary>
        /// Fields are set through the indexer in list order, so a repeated name keeps the last
        /// value. An empty list yields {}.
        /// </summary>
        internal static JsonObject @record(FSharpList<Tuple<string, JsonNode>> fields)
        {
            var value = new JsonObject();
            foreach (var field in fields)
            {
                value[field.Item1] = field.Item2;
            }
            return value;
        }

        private static Tuple<string, JsonNode> field(string name, JsonNode value)
        {
            return new Tuple<string, JsonNode>(name, value);
        }

        /// <summary>
        /// At runtime an F# None is a null reference, so this check turns None into a JSON null.
        /// Some x is serialized from x alone, without the option wrapper.
        /// </summary>
        internal static JsonNode optional<T>(FSharpOption<T> value)
        {
            if (value == null)
            {
                return null;
            }
            return JsonSerializer.SerializeToNode(value.Value);
        }

        /// <summary>
        /// Emits the number as a JSON string, so 1500000000 becomes "1500000000". The string keeps
        /// every digit whatever the reader's number handling, and invariant culture keeps locale
        /// formatting out of the text.
        /// </summary>
        internal static JsonNode ToJsonLongString(long value)
        {
            return JsonSerializer.SerializeToNode(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// When the program has no features the contract is left untouched. Otherwise the method
        /// sets three keys: features, featurePorts and eventSubjects.
        /// </summary>
        public static void addContract(PlantProgram p, JsonObject contract)
        {
            FSharpOption<Melronor.Ir.PlantFeatures> features = p.Features;
            if (features == null)
            {
                return;
            }
            // Re-parses the canonical profile on each call and needs it to contain a features
            // property. DeepClone detaches the node from the parsed tree so it can be attached
            // under contract.
            contract["features"] = JsonNode.Parse(p.ProfileCanonicalJson)["features"].DeepClone();
            var ports = new JsonObject();
            foreach (PlantPort port in p.Ports)
            {
                // Ports are keyed by Id, so two ports with the same Id leave only the later one.
                // Any direction other than ActuatorInput is written as sensorOutput.
                ports[port.Id] =
                    @record(ListModule.OfArray(new[]
                    {
                        field("channel", JsonSerializer.SerializeToNode(port.Channel)),
                        field("direction", JsonSerializer.SerializeToNode(port.Direction.Equals(PlantPortDirection.ActuatorInput) ? "actuatorInput" : "sensorOutput")),
                        field("type", JsonSerializer.SerializeToNode(PlantIrCompiler.portTypeText(port.ValueType))),
                        field("unit", JsonSerializer.SerializeToNode(PlantIrCompiler.unitText(port.Unit)))
                    }));
            }
            contract["featurePorts"] = ports;
            // Subject ids come from PlantTransportCompiler.sensorIds over the feature set's
            // pneumatics and conveyors.
            contract["eventSubjects"] = JsonSerializer.SerializeToNode(PlantTransportCompiler.sensorIds(features.Value.Pneumatics, features.Value.Conveyors));
        }

        /// <summary>
        /// Field order in the output follows the array order below, and fault is null when the
        /// state carries no fault.
        /// </summary>
        internal sealed class PneumaticStateSerializer : FSharpFunc<PlantPneumaticState, JsonObject>
        {
            internal PneumaticStateSerializer()
            {
            }

            public override JsonObject Invoke(PlantPneumaticState p)
            {
                return @record(ListModule.OfArray(new[]
                {
                    field("position", JsonSerializer.SerializeToNode(p.Position)),
                    field("velocity", JsonSerializer.SerializeToNode(p.Velocity)),
                    field("valveDirection", JsonSerializer.SerializeToNode(p.ValveDirection)),
                    field("pressureOk", JsonSerializer.SerializeToNode(p.PressureOk)),
                    field("fault", optional(p.Fault))
                }));
            }

            /// <summary>
            /// One shared instance serves every call, since Invoke reads only its argument.
            /// </summary>
            internal static readonly PneumaticStateSerializer Instance = new PneumaticStateSerializer();
        }

        /// <summary>
        /// conveyorId is written as null whenever the state's ConveyorId is None.
        /// </summary>
        internal sealed class ProductStateSerializer : FSharpFunc<PlantProductState, JsonObject>
        {
            internal ProductStateSerializer()
            {
            }

            public override JsonObject Invoke(PlantProductState p)
            {
                return @record(ListModule.OfArray(new[]
                {
                    field("conveyorId", optional(p.ConveyorId)),
                    field("position", JsonSerializer.SerializeToNode(p.Position)),
                    field("velocity", JsonSerializer.SerializeToNode(p.Velocity)),
                    field("length", JsonSerializer.SerializeToNode(p.Length)),
                    field("mass", JsonSerializer.SerializeToNode(p.Mass))
                }));
            }

            internal static readonly ProductStateSerializer Instance = new ProductStateSerializer();
        }

        /// <summary>
        /// The transform is written in whatever shape the default JsonSerializer gives its type.
        /// </summary>
        internal sealed class FrameStateSerializer : FSharpFunc<PlantFrameState, JsonObject>
        {
            internal FrameStateSerializer()
            {
            }

            public override JsonObject Invoke(PlantFrameState p)
            {
                return @record(ListModule.OfArray(new[]
                {
                    field("transform", JsonSerializer.SerializeToNode(p.Transform))
                }));
            }

            internal static readonly FrameStateSerializer Instance = new FrameStateSerializer();
        }

        /// <summary>
        /// ready, the error values and iteration count are written as plain JSON values. fault
        /// follows the same None-to-null rule as the pneumatic state.
        /// </summary>
        internal sealed class IkStateSerializer : FSharpFunc<PlantIkState, JsonObject>
        {
            internal IkStateSerializer()
            {
            }

            public override JsonObject Invoke(PlantIkState p)
            {
                return @record(ListModule.OfArray(new[]
                {
                    field("ready", JsonSerializer.SerializeToNode(p.Ready)),
                    field("fault", optional(p.Fault)),
                    field("solution", JsonSerializer.SerializeToNode(p.Solution)),
                    field("iterations", JsonSerializer.SerializeToNode(p.Iterations)),
                    field("positionError", JsonSerializer.SerializeToNode(p.PositionError)),
                    field("rotationError", JsonSerializer.SerializeToNode(p.RotationError))
                }));
            }

            internal static readonly IkStateSerializer Instance = new IkStateSerializer();
        }

        /// <summary>
        /// active stays a JSON boolean, while both nanosecond counters go through ToJsonLongString
        /// and appear as strings.
        /// </summary>
        internal sealed class SyncStateSerializer : FSharpFunc<PlantSyncState, JsonObject>
        {
            internal SyncStateSerializer()
            {
            }

            public override JsonObject Invoke(PlantSyncState p)
            {
                return @record(ListModule.OfArray(new[]
                {
                    field("active", JsonSerializer.SerializeToNode(p.Active)),
                    field("elapsedNs", ToJsonLongString(p.ElapsedNs)),
                    field("durationNs", ToJsonLongString(p.DurationNs))
                }));
            }

            internal static readonly SyncStateSerializer Instance = new SyncStateSerializer();
        }

        /// <summary>
        /// All three values are written through the default JsonSerializer, with no conversion.
        /// </summary>
        internal sealed class FourBarStateSerializer : FSharpFunc<PlantFourBarState, JsonObject>
        {
            internal FourBarStateSerializer()
            {
            }

            public override JsonObject Invoke(PlantFourBarState p)
            {
                return @record(ListModule.OfArray(new[]
                {
                    field("couplerAngle", JsonSerializer.SerializeToNode(p.CouplerAngle)),
                    field("rockerAngle", JsonSerializer.SerializeToNode(p.RockerAngle)),
                    field("residual", JsonSerializer.SerializeToNode(p.Residual))
                }));
            }

            internal static readonly FourBarStateSerializer Instance = new FourBarStateSerializer();
        }
    }
}
