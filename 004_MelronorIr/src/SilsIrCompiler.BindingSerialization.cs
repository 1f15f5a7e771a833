/*
 * Converts production, assembly-component and assembled-product bindings into JSON objects. Each
 * property is turned into a node by JsonSerializer, paired with its camelCase field name, and the
 * pairs are passed as an F# list to the shared record helper. Nested parent references go through
 * the array helper. Small accessors return each binding's Id. A key predicate decides whether the
 * packageSha256 entry is kept.
 */
using Melronor.Core;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class SilsIrCompiler
{
    /// <summary>
    /// Passes twelve name/node pairs for a single production: its identity, the entry and terminal
    /// work items, and the staging, entry and exit conveyors and sensors. The identity fields are
    /// id, instance, physical product, product type and root.
    /// </summary>
    private static JsonObject serializeProductBinding(SilsProductionBinding b) =>
        record(ListModule.OfArray(new[]
        {
            Tuple.Create<string, JsonNode?>("id", JsonSerializer.SerializeToNode(b.Id)),
            Tuple.Create<string, JsonNode?>("instanceId", JsonSerializer.SerializeToNode(b.InstanceId)),
            Tuple.Create<string, JsonNode?>("physicalProductId", JsonSerializer.SerializeToNode(b.PhysicalProductId)),
            Tuple.Create<string, JsonNode?>("productType", JsonSerializer.SerializeToNode(b.ProductType)),
            Tuple.Create<string, JsonNode?>("rootId", JsonSerializer.SerializeToNode(b.RootId)),
            Tuple.Create<string, JsonNode?>("entryWorkId", JsonSerializer.SerializeToNode(b.EntryWorkId)),
            Tuple.Create<string, JsonNode?>("terminalWorkId", JsonSerializer.SerializeToNode(b.TerminalWorkId)),
            Tuple.Create<string, JsonNode?>("stagingConveyorId", JsonSerializer.SerializeToNode(b.StagingConveyorId)),
            Tuple.Create<string, JsonNode?>("entryConveyorId", JsonSerializer.SerializeToNode(b.EntryConveyorId)),
            Tuple.Create<string, JsonNode?>("exitConveyorId", JsonSerializer.SerializeToNode(b.ExitConveyorId)),
            Tuple.Create<string, JsonNode?>("entrySensorId", JsonSerializer.SerializeToNode(b.EntrySensorId)),
            Tuple.Create<string, JsonNode?>("exitSensorId", JsonSerializer.SerializeToNode(b.ExitSensorId)),
        }));

    /// <summary>
    /// Returns the same Id value that serializeProductBinding writes under "id".
    /// </summary>
    private static string productBindingId(SilsProductionBinding b) => b.Id;

    /// <summary>
    /// Serializes a component binding with the same identity fields as a production binding, plus
    /// role and lotId. It uses a handoff work item, conveyor and sensor in place of the terminal
    /// and exit ones, and calls the conveyor feeding it "infeedConveyorId". That gives thirteen
    /// pairs.
    /// </summary>
    private static JsonObject serializeComponentBinding(SilsAssemblyComponentBinding c) =>
        record(ListModule.OfArray(new[]
        {
            Tuple.Create<string, JsonNode?>("id", JsonSerializer.SerializeToNode(c.Id)),
            Tuple.Create<string, JsonNode?>("instanceId", JsonSerializer.SerializeToNode(c.InstanceId)),
            Tuple.Create<string, JsonNode?>("physicalProductId", JsonSerializer.SerializeToNode(c.PhysicalProductId)),
            Tuple.Create<string, JsonNode?>("productType", JsonSerializer.SerializeToNode(c.ProductType)),
            Tuple.Create<string, JsonNode?>("role", JsonSerializer.SerializeToNode(c.Role)),
            Tuple.Create<string, JsonNode?>("lotId", JsonSerializer.SerializeToNode(c.LotId)),
            Tuple.Create<string, JsonNode?>("rootId", JsonSerializer.SerializeToNode(c.RootId)),
            Tuple.Create<string, JsonNode?>("entryWorkId", JsonSerializer.SerializeToNode(c.EntryWorkId)),
            Tuple.Create<string, JsonNode?>("handoffWorkId", JsonSerializer.SerializeToNode(c.HandoffWorkId)),
            Tuple.Create<string, JsonNode?>("stagingConveyorId", JsonSerializer.SerializeToNode(c.StagingConveyorId)),
            Tuple.Create<string, JsonNode?>("infeedConveyorId", JsonSerializer.SerializeToNode(c.InfeedConveyorId)),
            Tuple.Create<string, JsonNode?>("entrySensorId", JsonSerializer.SerializeToNode(c.EntrySensorId)),
            Tuple.Create<string, JsonNode?>("handoffSensorId", JsonSerializer.SerializeToNode(c.HandoffSensorId)),
        }));

    private static string componentBindingId(SilsAssemblyComponentBinding c) => c.Id;

    /// <summary>
    /// Writes only the role and the component binding id it points at. The referenced component
    /// binding is not embedded.
    /// </summary>
    private static JsonObject serializeParentRef(SilsAssemblyParentRef p) =>
        record(ListModule.OfArray(new[]
        {
            Tuple.Create<string, JsonNode?>("role", JsonSerializer.SerializeToNode(p.Role)),
            Tuple.Create<string, JsonNode?>("componentBindingId", JsonSerializer.SerializeToNode(p.ComponentBindingId)),
        }));

    /// <summary>
    /// Serializes an assembled product. The marriage work item and sensor take the place of an
    /// entry point, and staging is recorded as the carrier staging conveyor.
    /// </summary>
    private static JsonObject serializeAssemblyBinding(SilsAssemblyProductBinding a) =>
        record(ListModule.OfArray(new[]
        {
            Tuple.Create<string, JsonNode?>("id", JsonSerializer.SerializeToNode(a.Id)),
            Tuple.Create<string, JsonNode?>("instanceId", JsonSerializer.SerializeToNode(a.InstanceId)),
            Tuple.Create<string, JsonNode?>("physicalProductId", JsonSerializer.SerializeToNode(a.PhysicalProductId)),
            Tuple.Create<string, JsonNode?>("productType", JsonSerializer.SerializeToNode(a.ProductType)),
            Tuple.Create<string, JsonNode?>("lotId", JsonSerializer.SerializeToNode(a.LotId)),
            Tuple.Create<string, JsonNode?>("rootId", JsonSerializer.SerializeToNode(a.RootId)),
            Tuple.Create<string, JsonNode?>("marriageWorkId", JsonSerializer.SerializeToNode(a.MarriageWorkId)),
            Tuple.Create<string, JsonNode?>("terminalWorkId", JsonSerializer.SerializeToNode(a.TerminalWorkId)),
            Tuple.Create<string, JsonNode?>("parentComponents",
                array(ListModule.Map(
                    FuncConvert.FromFunc(new Func<SilsAssemblyParentRef, JsonObject>(serializeParentRef)),
                    a.ParentComponents))),
            Tuple.Create<string, JsonNode?>("carrierStagingConveyorId", JsonSerializer.SerializeToNode(a.CarrierStagingConveyorId)),
            Tuple.Create<string, JsonNode?>("entryConveyorId", JsonSerializer.SerializeToNode(a.EntryConveyorId)),
            Tuple.Create<string, JsonNode?>("exitConveyorId", JsonSerializer.SerializeToNode(a.ExitConveyorId)),
            Tuple.Create<string, JsonNode?>("marriageSensorId", JsonSerializer.SerializeToNode(a.MarriageSensorId)),
            Tuple.Create<string, JsonNode?>("exitSensorId", JsonSerializer.SerializeToNode(a.ExitSensorId)),
        }));

    /// <summary>
    /// Returns the Id written under "id" for an assembled product binding.
    /// </summary>
    private static string assemblyBindingId(SilsAssemblyProductBinding a) => a.Id;

    /// <summary>
    /// Returns true when the flag is off, so every key survives. With the flag on, it drops only a
    /// key exactly equal to "packageSha256", compared ordinally and case-sensitively. For example,
    /// (true, "packageSha256") gives false, while (true, "PackageSha256") and (false,
    /// "packageSha256") both give true. The predicate sees only the key name, so the caller decides
    /// which level of the object it is applied to.
    /// </summary>
    private static bool keepKey(bool excludeTopLevelPackageSha, string k) =>
        !excludeTopLevelPackageSha || !string.Equals(k, "packageSha256");

    /// <summary>
    /// Extracts the key of a name/node pair. The value is ignored, including when it is null.
    /// </summary>
    private static string entryKey(KeyValuePair<string, JsonNode?> kv) => kv.Key;
}
