/*
 * Turns assembly-tracking runtime state into JSON objects through F# function objects that can be
 * passed to list and map operations. The main mapper takes a keyed assembly item and builds one
 * object from four sources: the item's binding, the product state found in the frame's devices,
 * the host works that match the binding in the kernel state, and optional genealogy and scan
 * fields. The smaller function classes select keys, render type counts and rejections, and
 * deep-copy JSON objects. Each class keeps a single shared Instance. A separate cache links
 * machines to JSON objects through a weak table.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
    public static partial class SilsJson
    {
        internal sealed partial class AssemblyItemJsonFunc : FSharpFunc<Tuple<string, SilsAssemblyItem>, JsonObject>
        {
            /// <summary>
            /// Reads only the item from the pair and ignores the key. The device and product
            /// lookups below use the binding's ids, so the frame must already hold an entry for
            /// this instance and physical product.
            /// </summary>
            public override JsonObject Invoke(Tuple<string, SilsAssemblyItem> tupledArg)
            {
                SilsAssemblyItem item = tupledArg.Item2;

                global::Melronor.Ir.SilsAssemblyProductBinding binding = item.Binding;

                // Indexes the frame's devices by the binding's InstanceId, then indexes the
                // product map inside that device's features by PhysicalProductId.
                global::Melronor.Ir.PlantProductState fabricationFeatures = frame.frameDevices[binding.InstanceId].Features.Value.Products[binding.PhysicalProductId];

                // Converts the kernel's work map to a list of (id, state) pairs and keeps only the
                // ids that ProductRootMatcher picks for this binding. F# Map lists its entries in
                // key order, so the ids come out in that order.
                FSharpList<string> logicalHostWorkIds = ListModule.Choose<Tuple<string, WorkRuntimeState>, string>(new ProductRootMatcher(binding), MapModule.ToList<string, WorkRuntimeState>(frame.frameControl.KernelState.works));

                // Stays null when the item has no genealogy, so the "genealogy" property below
                // gets a null node.
                JsonObject genealogyNode = null;

                FSharpOption<SilsAssemblyGenealogy> genealogy = item.Genealogy;

                // F# represents None as null, so this null check is the test for Some.
                if (genealogy != null)
                {
                    SilsAssemblyGenealogy value = genealogy.Value;

                    // Writes the exec id and the scan as invariant-culture strings, not JSON
                    // numbers. A scan of 1234567 becomes "1234567", with no group separators. Each
                    // parent witness becomes an object through ParentWitnessJsonMapper.
                    genealogyNode = @record(ListModule.OfSeq(new[]
                    {
                        Tuple.Create<string, JsonNode>("lotId", JsonSerializer.SerializeToNode(value.LotIdBacking)),
                        Tuple.Create<string, JsonNode>("marriageWorkId", JsonSerializer.SerializeToNode(value.MarriageWorkIdBacking)),
                        Tuple.Create<string, JsonNode>("marriageExecId", JsonSerializer.SerializeToNode(value.MarriageExecIdBacking.ToString(global::System.Globalization.CultureInfo.InvariantCulture))),
                        Tuple.Create<string, JsonNode>("marriedAtScan", JsonSerializer.SerializeToNode(value.MarriedAtScanBacking.ToString(global::System.Globalization.CultureInfo.InvariantCulture))),
                        Tuple.Create<string, JsonNode>("parents", array<JsonObject>(ListModule.Map<SilsAssemblyParentWitness, JsonObject>(ParentWitnessJsonMapper.Instance, value.ParentsBacking))),
                    }));
                }

                // Properties appear in the order listed here. singlePhysicalBodyForLogicalFork is
                // derived from the host list: two matching works give true, while one or none give
                // false. Optional scan and exec fields go through the optional-value helpers, and
                // each conveyor hop becomes an object through ConveyorHopJsonMapper.
                return @record(ListModule.OfSeq(new[]
                {
                    Tuple.Create<string, JsonNode>("bindingId", JsonSerializer.SerializeToNode(binding.Id)),
                    Tuple.Create<string, JsonNode>("instanceId", JsonSerializer.SerializeToNode(binding.InstanceId)),
                    Tuple.Create<string, JsonNode>("physicalProductId", JsonSerializer.SerializeToNode(binding.PhysicalProductId)),
                    Tuple.Create<string, JsonNode>("productType", JsonSerializer.SerializeToNode(binding.ProductType)),
                    Tuple.Create<string, JsonNode>("lotId", JsonSerializer.SerializeToNode(binding.LotId)),
                    Tuple.Create<string, JsonNode>("rootId", JsonSerializer.SerializeToNode(binding.RootId)),
                    Tuple.Create<string, JsonNode>("phase", JsonSerializer.SerializeToNode(SilsAssemblyProduction.assemblyPhaseText(item.Phase))),
                    Tuple.Create<string, JsonNode>("waitingReason", JsonSerializer.SerializeToNode(item.WaitingReason)),
                    Tuple.Create<string, JsonNode>("admittedOrder", JsonSerializer.SerializeToNode(item.AdmittedOrder)),
                    Tuple.Create<string, JsonNode>("marriageWorkId", JsonSerializer.SerializeToNode(binding.MarriageWorkId)),
                    Tuple.Create<string, JsonNode>("terminalWorkId", JsonSerializer.SerializeToNode(binding.TerminalWorkId)),
                    Tuple.Create<string, JsonNode>("marriageSensorId", JsonSerializer.SerializeToNode(binding.MarriageSensorId)),
                    Tuple.Create<string, JsonNode>("exitSensorId", JsonSerializer.SerializeToNode(binding.ExitSensorId)),
                    Tuple.Create<string, JsonNode>("logicalHostWorkIds", JsonSerializer.SerializeToNode(logicalHostWorkIds)),
                    Tuple.Create<string, JsonNode>("singlePhysicalBodyForLogicalFork", JsonSerializer.SerializeToNode(logicalHostWorkIds.Length > 1)),
                    Tuple.Create<string, JsonNode>("conveyorId", JsonSerializer.SerializeToNode(fabricationFeatures.ConveyorId)),
                    Tuple.Create<string, JsonNode>("positionM", JsonSerializer.SerializeToNode(fabricationFeatures.Position)),
                    Tuple.Create<string, JsonNode>("velocityMps", JsonSerializer.SerializeToNode(fabricationFeatures.Velocity)),
                    Tuple.Create<string, JsonNode>("carrierAdmittedAtScan", OptionalLongToNode(item.CarrierAdmittedAtScan)),
                    Tuple.Create<string, JsonNode>("marriageEyeSeenAtScan", OptionalLongToNode(item.MarriageEyeSeenAtScan)),
                    Tuple.Create<string, JsonNode>("genealogy", genealogyNode),
                    Tuple.Create<string, JsonNode>("exitEyeSeenAtScan", OptionalLongToNode(item.ExitEyeSeenAtScan)),
                    Tuple.Create<string, JsonNode>("releasedAtScan", OptionalLongToNode(item.ReleasedAtScan)),
                    Tuple.Create<string, JsonNode>("qualifiedAtScan", OptionalLongToNode(item.QualifiedAtScan)),
                    Tuple.Create<string, JsonNode>("terminalExecId", OptionalIntToNode(item.TerminalExecId)),
                    Tuple.Create<string, JsonNode>("exitedAtScan", OptionalLongToNode(item.ExitedAtScan)),
                    Tuple.Create<string, JsonNode>("conveyorHistory", array<JsonObject>(ListModule.Map<SilsAssemblyConveyorHop, JsonObject>(ConveyorHopJsonMapper.Instance, item.ConveyorHistory))),
                    Tuple.Create<string, JsonNode>("workExecutions", WorkExecutionsJson(item.WorkExecutions)),
                }));
            }
        }

        [Serializable]
        internal sealed class ItemKeySelector : FSharpFunc<Tuple<string, SilsAssemblyItem>, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ItemKeySelector()
            {
            }

            /// <summary>
            /// Returns the pair's key string and ignores the item.
            /// </summary>
            public override string Invoke(Tuple<string, SilsAssemblyItem> tupledArg)
            {
                return tupledArg.Item1;
            }

            /// <summary>
            /// Holds no state, so the single instance can be shared by every caller.
            /// </summary>
            internal static readonly ItemKeySelector Instance = new ItemKeySelector();
        }

        [Serializable]
        internal sealed class TypeCountsJsonFunc : FSharpFunc<SilsAssemblyTypeCounts, JsonObject>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TypeCountsJsonFunc()
            {
            }

            /// <summary>
            /// Copies each count field into the object unchanged. The order is fixed, from
            /// productType through balanced.
            /// </summary>
            public override JsonObject Invoke(SilsAssemblyTypeCounts t)
            {
                return @record(ListModule.OfSeq(new[]
                {
                    Tuple.Create<string, JsonNode>("productType", JsonSerializer.SerializeToNode(t.ProductType)),
                    Tuple.Create<string, JsonNode>("tier", JsonSerializer.SerializeToNode(t.Tier)),
                    Tuple.Create<string, JsonNode>("planned", JsonSerializer.SerializeToNode(t.Planned)),
                    Tuple.Create<string, JsonNode>("stagedOrAwaiting", JsonSerializer.SerializeToNode(t.StagedOrAwaiting)),
                    Tuple.Create<string, JsonNode>("admittedOrMarried", JsonSerializer.SerializeToNode(t.AdmittedOrMarried)),
                    Tuple.Create<string, JsonNode>("wip", JsonSerializer.SerializeToNode(t.Wip)),
                    Tuple.Create<string, JsonNode>("completedOrConsumed", JsonSerializer.SerializeToNode(t.CompletedOrConsumed)),
                    Tuple.Create<string, JsonNode>("scrapped", JsonSerializer.SerializeToNode(t.Scrapped)),
                    Tuple.Create<string, JsonNode>("balanced", JsonSerializer.SerializeToNode(t.Balanced)),
                }));
            }

            internal static readonly TypeCountsJsonFunc Instance = new TypeCountsJsonFunc();
        }

        [Serializable]
        internal sealed class JsonObjectCloner : FSharpFunc<JsonObject, JsonObject>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal JsonObjectCloner()
            {
            }

            /// <summary>
            /// A System.Text.Json node can belong to only one parent, and adding one that already
            /// has a parent throws. DeepClone makes a detached copy, so the same object can be
            /// placed into another tree while the source stays where it is.
            /// </summary>
            public override JsonObject Invoke(JsonObject r)
            {
                return ((JsonNode)r).DeepClone().AsObject();
            }

            internal static readonly JsonObjectCloner Instance = new JsonObjectCloner();
        }

        [Serializable]
        internal sealed class RejectionJsonFunc : FSharpFunc<SilsAssemblyRejection, JsonObject>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RejectionJsonFunc()
            {
            }

            /// <summary>
            /// The sequence is written as a JSON number, but the scan is written as an
            /// invariant-culture string, the same way the genealogy scans are written.
            /// </summary>
            public override JsonObject Invoke(SilsAssemblyRejection r)
            {
                long scan = r.ScanBacking;

                return @record(ListModule.OfSeq(new[]
                {
                    Tuple.Create<string, JsonNode>("sequence", JsonSerializer.SerializeToNode(r.SequenceBacking)),
                    Tuple.Create<string, JsonNode>("code", JsonSerializer.SerializeToNode(r.CodeBacking)),
                    Tuple.Create<string, JsonNode>("scan", JsonSerializer.SerializeToNode(scan.ToString(global::System.Globalization.CultureInfo.InvariantCulture))),
                    Tuple.Create<string, JsonNode>("workId", JsonSerializer.SerializeToNode(r.WorkIdBacking)),
                    Tuple.Create<string, JsonNode>("subjectIds", JsonSerializer.SerializeToNode(r.SubjectIdsBacking)),
                    Tuple.Create<string, JsonNode>("detail", JsonSerializer.SerializeToNode(r.DetailBacking)),
                }));
            }

            internal static readonly RejectionJsonFunc Instance = new RejectionJsonFunc();
        }
    }
}

namespace PlantFeatures
{
    /// <summary>
    /// Maps machines to JSON objects without keeping the machines alive. When a Machine is
    /// collected, its entry can go away with it, and the table's own operations may be called from
    /// several threads.
    /// </summary>
    internal static class MachineJsonCache
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::System.Runtime.CompilerServices.ConditionalWeakTable<global::Melronor.Runtime.SilsRuntime.Machine, global::System.Text.Json.Nodes.JsonObject> JsonByMachine;

        /// <summary>
        /// A mutable static counter shared across the process.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int PendingCount;

        /// <summary>
        /// Runs once, before the first use of the class, so the table exists before any access.
        /// </summary>
        static MachineJsonCache()
        {
            JsonByMachine = new global::System.Runtime.CompilerServices.ConditionalWeakTable<global::Melronor.Runtime.SilsRuntime.Machine, global::System.Text.Json.Nodes.JsonObject>();
        }
    }
}
