/*
 * Turns SILS production, assembly-component and assembly records from a simulation frame into JSON
 * objects, each built as an ordered list of name/node pairs handed to the record helper. Each
 * mapper is an F# function object, so F# list and map functions can call it directly. The
 * production and component item mappers read two parts of the shared frame: the device holding the
 * bound physical product, for conveyor, position and velocity, and the kernel's work map, which a
 * root matcher filters down to the work ids carrying the same token root. The stateless mappers
 * share a single Instance, while the root matchers and the component mapper keep the binding or
 * frame they need in a field. Scan counters and execution ids inside executions, witnesses and
 * hops are written as invariant-culture strings.
 */
using System;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using JsonNode = System.Text.Json.Nodes.JsonNode;
using JsonObject = System.Text.Json.Nodes.JsonObject;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace Melronor.Runtime
{
    /// <summary>SILS wire-document serializers.</summary>
    public static partial class SilsJson
    {
        internal sealed partial class ProductionItemJsonMapper : FSharpFunc<SilsProductionItem, JsonObject>
        {
            /// <summary>
            /// Builds one production item's JSON record. Static binding data, live kinematics from
            /// the physical product and the item's optional phase milestones are placed side by
            /// side in one object.
            /// </summary>
            public override JsonObject Invoke(SilsProductionItem item)
            {
                // The binding supplies every identifier and also acts as the key into both the
                // device table and the kernel's work map below.
                SilsProductionBinding binding = item.productionBinding;
                // Requires the binding's device to be present in the frame with its features
                // populated and the product registered under PhysicalProductId. This line does no
                // fallback for a missing device, features or product, so the binding and the
                // device table must stay in step.
                PlantProductState product = frame.frameDevices[binding.InstanceId].Features.Value.Products[binding.PhysicalProductId];
                // The pairs are built in the listed order and given to record as an F# list.
                // Absent milestones go through OptionalLongToNode and OptionalIntToNode instead of
                // the plain serializer.
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("bindingId", JsonSerializer.SerializeToNode(binding.Id)),
                    new Tuple<string, JsonNode>("instanceId", JsonSerializer.SerializeToNode(binding.InstanceId)),
                    new Tuple<string, JsonNode>("physicalProductId", JsonSerializer.SerializeToNode(binding.PhysicalProductId)),
                    new Tuple<string, JsonNode>("productType", JsonSerializer.SerializeToNode(binding.ProductType)),
                    new Tuple<string, JsonNode>("rootId", JsonSerializer.SerializeToNode<int>(binding.RootId)),
                    new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(SilsProduction.phaseText(item.productionPhase))),
                    new Tuple<string, JsonNode>("entryWorkId", JsonSerializer.SerializeToNode(binding.EntryWorkId)),
                    new Tuple<string, JsonNode>("terminalWorkId", JsonSerializer.SerializeToNode(binding.TerminalWorkId)),
                    new Tuple<string, JsonNode>("logicalHostWorkIds", JsonSerializer.SerializeToNode(
                        ListModule.Choose<Tuple<string, WorkRuntimeState>, string>(
                            new RootMatchFilter(binding),
                            MapModule.ToList<string, WorkRuntimeState>(frame.frameControl.KernelState.works)))),
                    new Tuple<string, JsonNode>("conveyorId", JsonSerializer.SerializeToNode(product.ConveyorId)),
                    new Tuple<string, JsonNode>("positionM", JsonSerializer.SerializeToNode<double>(product.Position)),
                    new Tuple<string, JsonNode>("velocityMps", JsonSerializer.SerializeToNode<double>(product.Velocity)),
                    new Tuple<string, JsonNode>("admittedAtScan", OptionalLongToNode(item.admittedAtScanTime)),
                    new Tuple<string, JsonNode>("startedAtScan", OptionalLongToNode(item.startedAtScanTime)),
                    new Tuple<string, JsonNode>("entryExecId", OptionalIntToNode(item.entryExecutionId)),
                    new Tuple<string, JsonNode>("exitEyeSeenAtScan", OptionalLongToNode(item.exitEyeSeenTime)),
                    new Tuple<string, JsonNode>("releasedAtScan", OptionalLongToNode(item.releasedTime)),
                    new Tuple<string, JsonNode>("qualifiedAtScan", OptionalLongToNode(item.qualifiedTime)),
                    new Tuple<string, JsonNode>("terminalExecId", OptionalIntToNode(item.terminalExecutionId)),
                    new Tuple<string, JsonNode>("exitedAtScan", OptionalLongToNode(item.exitedTime)),
                }));
            }
        }

        /// <summary>
        /// Serializes one work execution of an assembly. The execution, first-scan and last-scan
        /// numbers are formatted with the invariant culture, so the output text doesn't change with
        /// the thread's culture.
        /// </summary>
        [Serializable]
        internal sealed class WorkExecutionJsonMapper : FSharpFunc<SilsAssemblyWorkExecution, JsonObject>
        {
            /// <summary>
            /// Shared instance; the mapper holds no state, so a single object can serve every call.
            /// </summary>
            internal static readonly WorkExecutionJsonMapper Instance = new WorkExecutionJsonMapper();

            internal WorkExecutionJsonMapper()
            {
            }

            /// <summary>
            /// The call ids are passed through as an F# list of strings. The other three numeric
            /// fields are turned into text before serialization, so they reach the JSON as strings,
            /// not numbers.
            /// </summary>
            public override JsonObject Invoke(SilsAssemblyWorkExecution execution)
            {
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("workId", JsonSerializer.SerializeToNode(execution.workIdValue)),
                    new Tuple<string, JsonNode>("execId", JsonSerializer.SerializeToNode(execution.execIdValue.ToString(CultureInfo.InvariantCulture))),
                    new Tuple<string, JsonNode>("firstScan", JsonSerializer.SerializeToNode(execution.firstScanValue.ToString(CultureInfo.InvariantCulture))),
                    new Tuple<string, JsonNode>("lastScan", JsonSerializer.SerializeToNode(execution.lastScanValue.ToString(CultureInfo.InvariantCulture))),
                    new Tuple<string, JsonNode>("callExecIds", JsonSerializer.SerializeToNode<FSharpList<string>>(execution.callExecIdList)),
                }));
            }
        }

        /// <summary>
        /// Chooser used with List.choose over the kernel's work map. It keeps the id of each work
        /// whose token root equals the component binding's root.
        /// </summary>
        [Serializable]
        internal sealed class ComponentRootMatcher : FSharpFunc<Tuple<string, WorkRuntimeState>, FSharpOption<string>>
        {
            /// <summary>
            /// Captured binding; only its RootId is read.
            /// </summary>
            public SilsAssemblyComponentBinding ComponentBinding;

            internal ComponentRootMatcher(SilsAssemblyComponentBinding componentBinding)
            {
                ComponentBinding = componentBinding;
            }

            /// <summary>
            /// Example: works {"A": root 3, "B": root 5, "C": root 3} and binding root 3 give ["A",
            /// "C"]. The map is turned into a list in ascending key order, and choose keeps that
            /// order.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, WorkRuntimeState> tupledArg)
            {
                string workId = tupledArg.Item1;
                WorkRuntimeState state = tupledArg.Item2;
                // A plain equality test on the root id; no other field of the work state takes
                // part in the match.
                if (state.tokenRootIdValue == ComponentBinding.RootId)
                {
                    return FSharpOption<string>.Some(workId);
                }
                // Null is how F# represents None, so choose drops this work from the list.
                return null;
            }
        }

        /// <summary>
        /// Builds the JSON record of one keyed assembly component. It reads the same device and
        /// work-map sources as the production mapper, but uses the component binding, which also
        /// carries role, lot, handoff and sensor fields.
        /// </summary>
        [Serializable]
        internal sealed class ComponentItemJsonMapper : FSharpFunc<Tuple<string, SilsAssemblyComponentItem>, JsonObject>
        {
            /// <summary>
            /// The frame that product lookups and work-root matching read from; it is set once in
            /// the constructor.
            /// </summary>
            public SilsFrame frame;

            internal ComponentItemJsonMapper(SilsFrame frame)
            {
                this.frame = frame;
            }

            /// <summary>
            /// The pair's key is not read here; every value comes from the component item and its
            /// backing binding.
            /// </summary>
            public override JsonObject Invoke(Tuple<string, SilsAssemblyComponentItem> tupledArg)
            {
                SilsAssemblyComponentItem item = tupledArg.Item2;
                SilsAssemblyComponentBinding binding = item.BackingBinding;
                // Carries the same precondition as the production mapper: the device must exist
                // with features, and the physical product must be registered on it.
                PlantProductState product = frame.frameDevices[binding.InstanceId].Features.Value.Products[binding.PhysicalProductId];
                // Unlike the other optional ints, admittedOrder is handed to the serializer as an
                // option value rather than through OptionalIntToNode. The nested executions are
                // rendered through WorkExecutionsJson.
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("bindingId", JsonSerializer.SerializeToNode(binding.Id)),
                    new Tuple<string, JsonNode>("instanceId", JsonSerializer.SerializeToNode(binding.InstanceId)),
                    new Tuple<string, JsonNode>("physicalProductId", JsonSerializer.SerializeToNode(binding.PhysicalProductId)),
                    new Tuple<string, JsonNode>("productType", JsonSerializer.SerializeToNode(binding.ProductType)),
                    new Tuple<string, JsonNode>("role", JsonSerializer.SerializeToNode(binding.Role)),
                    new Tuple<string, JsonNode>("lotId", JsonSerializer.SerializeToNode(binding.LotId)),
                    new Tuple<string, JsonNode>("rootId", JsonSerializer.SerializeToNode<int>(binding.RootId)),
                    new Tuple<string, JsonNode>("phase", JsonSerializer.SerializeToNode(SilsAssemblyProduction.componentPhaseText(item.BackingPhase))),
                    new Tuple<string, JsonNode>("admittedOrder", JsonSerializer.SerializeToNode<FSharpOption<int>>(item.BackingAdmittedOrder)),
                    new Tuple<string, JsonNode>("entryWorkId", JsonSerializer.SerializeToNode(binding.EntryWorkId)),
                    new Tuple<string, JsonNode>("handoffWorkId", JsonSerializer.SerializeToNode(binding.HandoffWorkId)),
                    new Tuple<string, JsonNode>("entrySensorId", JsonSerializer.SerializeToNode(binding.EntrySensorId)),
                    new Tuple<string, JsonNode>("handoffSensorId", JsonSerializer.SerializeToNode(binding.HandoffSensorId)),
                    new Tuple<string, JsonNode>("logicalHostWorkIds", JsonSerializer.SerializeToNode(
                        ListModule.Choose<Tuple<string, WorkRuntimeState>, string>(
                            new ComponentRootMatcher(binding),
                            MapModule.ToList<string, WorkRuntimeState>(frame.frameControl.KernelState.works)))),
                    new Tuple<string, JsonNode>("conveyorId", JsonSerializer.SerializeToNode(product.ConveyorId)),
                    new Tuple<string, JsonNode>("positionM", JsonSerializer.SerializeToNode<double>(product.Position)),
                    new Tuple<string, JsonNode>("velocityMps", JsonSerializer.SerializeToNode<double>(product.Velocity)),
                    new Tuple<string, JsonNode>("admittedAtScan", OptionalLongToNode(item.BackingAdmittedAtScan)),
                    new Tuple<string, JsonNode>("startedAtScan", OptionalLongToNode(item.BackingStartedAtScan)),
                    new Tuple<string, JsonNode>("entryExecId", OptionalIntToNode(item.BackingEntryExecId)),
                    new Tuple<string, JsonNode>("handoffEyeSeenAtScan", OptionalLongToNode(item.BackingHandoffEyeSeenAtScan)),
                    new Tuple<string, JsonNode>("readyForMarriageAtScan", OptionalLongToNode(item.BackingReadyForMarriageAtScan)),
                    new Tuple<string, JsonNode>("handoffExecId", OptionalIntToNode(item.BackingHandoffExecId)),
                    new Tuple<string, JsonNode>("releasedAtScan", OptionalLongToNode(item.BackingReleasedAtScan)),
                    new Tuple<string, JsonNode>("consumedAtScan", OptionalLongToNode(item.BackingConsumedAtScan)),
                    new Tuple<string, JsonNode>("consumedByAssemblyId", JsonSerializer.SerializeToNode(item.BackingConsumedByAssemblyId)),
                    new Tuple<string, JsonNode>("marriageWorkId", JsonSerializer.SerializeToNode(item.BackingMarriageWorkId)),
                    new Tuple<string, JsonNode>("marriageExecId", OptionalIntToNode(item.BackingMarriageExecId)),
                    new Tuple<string, JsonNode>("workExecutions", WorkExecutionsJson(item.BackingWorkExecutions)),
                }));
            }
        }

        /// <summary>
        /// Projection that returns the key half of a keyed component pair and ignores the item
        /// itself.
        /// </summary>
        [Serializable]
        internal sealed class ComponentItemKeySelector : FSharpFunc<Tuple<string, SilsAssemblyComponentItem>, string>
        {
            /// <summary>
            /// Stateless, so one shared instance is enough.
            /// </summary>
            internal static readonly ComponentItemKeySelector Instance = new ComponentItemKeySelector();

            internal ComponentItemKeySelector()
            {
            }

            public override string Invoke(Tuple<string, SilsAssemblyComponentItem> tupledArg)
            {
                return tupledArg.Item1;
            }
        }

        /// <summary>
        /// Chooser with the same logic as ComponentRootMatcher, except that it matches works
        /// against an assembly product binding's RootId.
        /// </summary>
        [Serializable]
        internal sealed class ProductRootMatcher : FSharpFunc<Tuple<string, WorkRuntimeState>, FSharpOption<string>>
        {
            /// <summary>
            /// Captured binding; only RootId is consulted.
            /// </summary>
            public SilsAssemblyProductBinding ProductBinding;

            internal ProductRootMatcher(SilsAssemblyProductBinding productBinding)
            {
                ProductBinding = productBinding;
            }

            /// <summary>
            /// Returns Some(workId) when the work's token root matches the product binding, and
            /// otherwise returns null, which F# reads as None.
            /// </summary>
            public override FSharpOption<string> Invoke(Tuple<string, WorkRuntimeState> tupledArg)
            {
                string workId = tupledArg.Item1;
                WorkRuntimeState state = tupledArg.Item2;
                if (state.tokenRootIdValue == ProductBinding.RootId)
                {
                    return FSharpOption<string>.Some(workId);
                }
                return null;
            }
        }

        /// <summary>
        /// Serializes one parent witness, the record of a component's handoff. The handoff
        /// execution id and eye-seen scan are written as invariant-culture strings, and the other
        /// fields go to the serializer unchanged.
        /// </summary>
        [Serializable]
        internal sealed class ParentWitnessJsonMapper : FSharpFunc<SilsAssemblyParentWitness, JsonObject>
        {
            /// <summary>
            /// Stateless shared instance.
            /// </summary>
            internal static readonly ParentWitnessJsonMapper Instance = new ParentWitnessJsonMapper();

            internal ParentWitnessJsonMapper()
            {
            }

            /// <summary>
            /// Reads only the witness's backing fields; the frame is not consulted.
            /// </summary>
            public override JsonObject Invoke(SilsAssemblyParentWitness witness)
            {
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("role", JsonSerializer.SerializeToNode(witness.RoleBacking)),
                    new Tuple<string, JsonNode>("componentBindingId", JsonSerializer.SerializeToNode(witness.ComponentBindingIdBacking)),
                    new Tuple<string, JsonNode>("physicalProductId", JsonSerializer.SerializeToNode(witness.PhysicalProductIdBacking)),
                    new Tuple<string, JsonNode>("productType", JsonSerializer.SerializeToNode(witness.ProductTypeBacking)),
                    new Tuple<string, JsonNode>("lotId", JsonSerializer.SerializeToNode(witness.LotIdBacking)),
                    new Tuple<string, JsonNode>("rootId", JsonSerializer.SerializeToNode<int>(witness.RootIdBacking)),
                    new Tuple<string, JsonNode>("handoffWorkId", JsonSerializer.SerializeToNode(witness.HandoffWorkIdBacking)),
                    new Tuple<string, JsonNode>("handoffExecId", JsonSerializer.SerializeToNode(witness.HandoffExecIdBacking.ToString(CultureInfo.InvariantCulture))),
                    new Tuple<string, JsonNode>("handoffSensorId", JsonSerializer.SerializeToNode(witness.HandoffSensorIdBacking)),
                    new Tuple<string, JsonNode>("handoffEyeSeenAtScan", JsonSerializer.SerializeToNode(witness.HandoffEyeSeenAtScanBacking.ToString(CultureInfo.InvariantCulture))),
                }));
            }
        }

        /// <summary>
        /// Serializes one conveyor hop as its conveyor id and its entry scan, written as an
        /// invariant-culture string.
        /// </summary>
        [Serializable]
        internal sealed class ConveyorHopJsonMapper : FSharpFunc<SilsAssemblyConveyorHop, JsonObject>
        {
            /// <summary>
            /// Stateless shared instance.
            /// </summary>
            internal static readonly ConveyorHopJsonMapper Instance = new ConveyorHopJsonMapper();

            internal ConveyorHopJsonMapper()
            {
            }

            /// <summary>
            /// Produces a two-field object; the hop's other members are not written.
            /// </summary>
            public override JsonObject Invoke(SilsAssemblyConveyorHop hop)
            {
                return @record(ListModule.OfArray(new[]
                {
                    new Tuple<string, JsonNode>("conveyorId", JsonSerializer.SerializeToNode(hop.conveyorIdValue)),
                    new Tuple<string, JsonNode>("enteredAtScan", JsonSerializer.SerializeToNode(hop.enteredAtScanValue.ToString(CultureInfo.InvariantCulture))),
                }));
            }
        }

        [Serializable]
        internal sealed partial class AssemblyItemJsonFunc : FSharpFunc<Tuple<string, SilsAssemblyItem>, JsonObject>
        {
            /// <summary>
            /// The frame given at construction, stored for the assembly item conversion.
            /// </summary>
            public SilsFrame frame;

            internal AssemblyItemJsonFunc(SilsFrame frame)
            {
                this.frame = frame;
            }
        }
    }
}
