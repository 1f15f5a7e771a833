/*
 * Builds a JSON object tree that publishes a parsed SDF document together with derived metadata.
 * It draws on three sources: the enrichment record that CoreEngine builds from the source text,
 * the shadow diagnostics that RuntimeEngine evaluates on the IR, and the IR's own JSON form from
 * irToJsonNode. Header fields and a platformSeal block come first, followed by an enrichmentLayers
 * object with layers L0 through L5, where L1 to L4 are each also written under a second key as a
 * deep copy. Documents whose language version is exactly "ds2/v2" gain extra fields, and the last
 * step replaces model_revision with a value computed over the assembled payload.
 */
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Melronor.Aas;

namespace Melronor.Host;

public static partial class HostSerializers
{
    /// <summary>
    /// The IR supplies scan period, works, entry ids and system roles, while sdf supplies project,
    /// systems and flows, so both arguments should describe the same model.
    /// </summary>
    public static JsonObject sdfToEnrichedJsonNode(string src, SdfDocument sdf, ControlProjectIr ir)
    {
        // Enrichment receives ir.ScanPeriodMs, and the L2 timing and sizing values written later
        // are read from the resulting record.
        var enrichment = CoreEngine.buildEnrichedSdfMetadata(src, sdf, ir.ScanPeriodMs);
        var shadow = RuntimeEngine.evaluateShadowDiagnostics(ir);
        // irNode is built once and its sub-nodes are deep-cloned into the layers, because a
        // JsonNode can have only one parent and attaching irNode's children directly would throw
        // InvalidOperationException.
        var irNode = irToJsonNode(ir);
        var payload = new JsonObject();
        payload["$schema"] = JsonValue.Create(sdf.Schema);
        payload["schemaVersion"] = JsonValue.Create("melronor-sdf/1.1");
        payload["specId"] = JsonValue.Create("MELRONOR-SDF-ENRICHED-1");
        payload["languageVersion"] = JsonValue.Create(sdf.LanguageVersion);
        payload["projectName"] = JsonValue.Create(sdf.Project.Name);
        payload["projectUid"] = JsonValue.Create(sdf.Project.Uid);
        payload["semantic_hash"] = JsonValue.Create(enrichment.SemanticHash);
        // This value is provisional: the final statement overwrites it, and the canonical revision
        // is computed while this enrichment value is still in the payload.
        payload["model_revision"] = JsonValue.Create(enrichment.ModelRevision);
        // Ordinal comparison, so only the exact string "ds2/v2" takes this branch and any other
        // spelling or casing takes the v1 path.
        if (string.Equals(sdf.LanguageVersion, "ds2/v2", StringComparison.Ordinal)) {
            var arr = new JsonArray();
            var head = sdf.Project.ActiveSystems;
            // Walks an F# list whose empty list has a null TailOrNull, so the loop stops there.
            // For ["A";"B"], cell A has tail ["B"] and "A" is added, cell B has the empty tail and
            // "B" is added, then the empty list's null tail ends the loop.
            while (head.TailOrNull is FSharpList<string> rest) { arr.Add(JsonValue.Create(head.HeadOrDefault)); head = rest; }
            payload["activeSystems"] = arr;
        }
        // systemCount comes from the parsed document, while workCount comes from the IR,
        // independently of the enrichment totals written in L0.
        payload["systemCount"] = JsonValue.Create(sdf.Project.Systems.Length);
        payload["workCount"] = JsonValue.Create(ir.Works.Length);
        var seal = new JsonObject();
        seal["specId"] = JsonValue.Create(enrichment.Seal.SpecId);
        seal["authoringSsot"] = JsonValue.Create(enrichment.Seal.AuthoringSsot);
        seal["direction"] = JsonValue.Create(enrichment.Seal.Direction);
        seal["readOnly"] = JsonValue.Create(enrichment.Seal.ReadOnly);
        seal["normalizedSourceSha256"] = JsonValue.Create(enrichment.Seal.NormalizedSourceSha256);
        seal["directEditPolicy"] = JsonValue.Create(enrichment.Seal.DirectEditPolicy);
        seal["generator"] = JsonValue.Create(enrichment.Seal.Generator);
        seal["specVersion"] = JsonValue.Create(enrichment.Seal.SpecVersion);
        seal["sourceSha256"] = JsonValue.Create(enrichment.Seal.SourceSha256);
        seal["sourceDs2Sha256"] = JsonValue.Create(enrichment.Seal.SourceDs2Sha256);
        seal["canonicalDs2Sha256"] = JsonValue.Create(enrichment.Seal.CanonicalDs2Sha256);
        seal["sealDigest"] = JsonValue.Create(enrichment.Seal.SealDigest);
        seal["sealHash"] = JsonValue.Create(enrichment.Seal.SealHash);
        // The formula is descriptive text only, and the seal values above come from enrichment.
        // The version suffix is V2.0 for ds2/v2 and V1.1 otherwise.
        seal["sealFormula"] = JsonValue.Create(
            string.Equals(sdf.LanguageVersion, "ds2/v2", StringComparison.Ordinal)
                ? "SHA256('MELRONOR-SDF-SEAL-1|' + projectUid + '|' + canonicalDs2Sha256 + '|DS2-SPEC-V2.0')"
                : "SHA256('MELRONOR-SDF-SEAL-1|' + projectUid + '|' + canonicalDs2Sha256 + '|DS2-SPEC-V1.1')");
        payload["platformSeal"] = seal;
        var layers = new JsonObject();
        var l0 = new JsonObject();
        if (string.Equals(sdf.LanguageVersion, "ds2/v2", StringComparison.Ordinal)) {
            var l0ActiveSystems = new JsonArray();
            var l0Head = sdf.Project.ActiveSystems;
            // A separate array is built rather than reusing the payload's activeSystems array,
            // since one JsonArray cannot sit under two parents.
            while (l0Head.TailOrNull is FSharpList<string> l0Rest) { l0ActiveSystems.Add(JsonValue.Create(l0Head.HeadOrDefault)); l0Head = l0Rest; }
            l0["activeSystems"] = l0ActiveSystems;
        }
        l0["totalSystems"] = JsonValue.Create(enrichment.TotalSystems);
        l0["totalFlows"] = JsonValue.Create(enrichment.TotalFlows);
        l0["totalWorks"] = JsonValue.Create(enrichment.TotalWorks);
        l0["totalCausalLinks"] = JsonValue.Create(enrichment.TotalCausalLinks);
        l0["totalMutexes"] = JsonValue.Create(enrichment.TotalMutexes);
        l0["totalZoneMutexes"] = JsonValue.Create(enrichment.TotalZoneMutexes);
        var l0Systems = new JsonArray();
        var l0Flows = new JsonArray();
        var sysIter = sdf.Project.Systems;
        while (sysIter.TailOrNull is FSharpList<SystemDecl> nextSysIter) {
            var system = sysIter.HeadOrDefault;
            var l0System = new JsonObject();
            l0System["name"] = JsonValue.Create(system.Name);
            // Union tag 1 maps to "passive", and every other tag maps to "active".
            l0System["kind"] = JsonValue.Create(system.Kind.Tag == 1 ? "passive" : "active");
            if (string.Equals(sdf.LanguageVersion, "ds2/v2", StringComparison.Ordinal)) {
                l0System["uid"] = JsonValue.Create(system.Uid);
                var relativeRoleOption = MapModule.TryFind(system.Name, ir.SystemRoles);
                // TryFind returns null for None, so a system with no entry in ir.SystemRoles is
                // reported as ActiveTarget.
                var relativeRoleValue = relativeRoleOption != null ? relativeRoleOption.Value : RelativeSystemRole.ActiveTarget;
                l0System["relativeRole"] = JsonValue.Create(relativeRoleValue.AsString);
            }
            var l0Dims = new JsonArray();
            foreach (var dim in system.Dimensions) l0Dims.Add(JsonValue.Create(dim));
            l0System["dimensions"] = l0Dims;
            l0System["workCount"] = JsonValue.Create(system.UnrolledWorks.Length);
            l0System["flowCount"] = JsonValue.Create(system.Flows.Length);
            l0Systems.Add(l0System);
            // Flows from every system go into one flat l0Flows array, each tagged with its owning
            // system's name so that same-named flows in different systems remain distinguishable.
            foreach (var flow in system.Flows) {
                var l0Flow = new JsonObject();
                l0Flow["system"] = JsonValue.Create(system.Name);
                l0Flow["name"] = JsonValue.Create(flow.Name);
                if (string.Equals(sdf.LanguageVersion, "ds2/v2", StringComparison.Ordinal)) {
                    l0Flow["isOrigin"] = JsonValue.Create(flow.IsOrigin);
                }
                l0Flow["workCount"] = JsonValue.Create(flow.UnrolledWorks.Length);
                l0Flow["linkCount"] = JsonValue.Create(flow.Links.Length);
                l0Flow["mutexCount"] = JsonValue.Create(flow.Mutexes.Length);
                l0Flow["zoneMutexCount"] = JsonValue.Create(flow.ZoneMutexes.Length);
                l0Flows.Add(l0Flow);
            }
            sysIter = nextSysIter;
        }
        l0["systems"] = l0Systems;
        l0["flows"] = l0Flows;
        // The null-forgiving operators assume irNode has works, edges, mutexes and zoneMutexes
        // keys; a missing key would make DeepClone throw NullReferenceException.
        l0["unrolledWorks"] = irNode["works"]!.DeepClone();
        l0["links"] = irNode["edges"]!.DeepClone();
        l0["mutexes"] = irNode["mutexes"]!.DeepClone();
        l0["zoneMutexes"] = irNode["zoneMutexes"]!.DeepClone();
        layers["L0_CoreAst"] = l0;
        var l1 = new JsonObject();
        l1["minted4IdCount"] = JsonValue.Create(enrichment.Minted4IdCount);
        // These three values are fixed strings, not derived from the document.
        l1["deterministicUidScheme"] = JsonValue.Create("SHA256-128-JCS (SPEC-01 §1.1.2)");
        l1["watchdogFormula"] = JsonValue.Create("max(2*DurationMs + SensingMs + 300, 1000)");
        l1["lineageSpec"] = JsonValue.Create("MELRONOR-MIGRATE-1");
        l1["minted4IdRegistry"] = mintedToJsonArray(sdf.Minted4IdRegistry);
        l1["ioBindingPlan"] = irNode["ioBindingPlan"]!.DeepClone();
        // The count is the table length, so it equals the number of entries the following loop
        // adds to uidArr.
        l1["elementUidCount"] = JsonValue.Create(enrichment.ElementUidTable.Length);
        var uidArr = new JsonArray();
        var nextUid = enrichment.ElementUidTable;
        while (nextUid.TailOrNull is FSharpList<ElementUidEntry> nextUidRest) {
            var entry = nextUid.HeadOrDefault;
            var o = new JsonObject();
            o["kind"] = JsonValue.Create(entry.Kind);
            o["qualifiedName"] = JsonValue.Create(entry.QualifiedName);
            o["uid"] = JsonValue.Create(entry.Uid);
            o["arbitrationKey"] = JsonValue.Create(entry.ArbitrationKey);
            uidArr.Add(o);
            nextUid = nextUidRest;
        }
        l1["elementUidTable"] = uidArr;
        layers["L1_IdentityAndIoMinting"] = l1;
        // The same layer appears under a second key as a deep copy, since attaching l1 twice would
        // throw. Later edits to l1 would not reach the copy.
        layers["L1_IdentityAndLineage"] = l1.DeepClone();
        var l2 = new JsonObject();
        var entryArr = new JsonArray();
        var entryIds = ir.EntryWorkIds;
        while (entryIds.TailOrNull is FSharpList<string> entryRest) {
            entryArr.Add(JsonValue.Create(entryIds.HeadOrDefault));
            entryIds = entryRest;
        }

        l2["entryWorkIds"] = entryArr;
        l2["nominalPhysicalCtMs"] = JsonValue.Create(enrichment.NominalPhysicalCtMs);
        l2["scanQuantizedCtMs"] = JsonValue.Create(enrichment.ScanQuantizedCtMs);
        l2["scanOverheadMs"] = JsonValue.Create(enrichment.ScanOverheadMs);
        l2["pinnedWorkSlots"] = JsonValue.Create(enrichment.PinnedWorkSlots);
        l2["pinnedEdgeSlots"] = JsonValue.Create(enrichment.PinnedEdgeSlots);
        l2["spscCmdRingCapacity"] = JsonValue.Create(enrichment.SpscCmdRingCapacity);
        l2["spscEventRingCapacity"] = JsonValue.Create(enrichment.SpscEventRingCapacity);
        l2["estimatedPinnedHeapBytes"] = JsonValue.Create(enrichment.EstimatedPinnedHeapBytes);
        layers["L2_TopologyAndTimingEnvelope"] = l2;
        layers["L2_RtZeroAllocSizing"] = l2.DeepClone();
        var l3 = new JsonObject();
        l3["officialEngineName"] = JsonValue.Create(shadow.OfficialEngineName);
        l3["specId"] = JsonValue.Create(shadow.SpecId);
        l3["omegaBaseline"] = JsonValue.Create(enrichment.L3OmegaBaseline);
        l3["phiBaseline"] = JsonValue.Create(enrichment.L3PhiBaseline);
        l3["omegaGroupMean"] = JsonValue.Create(shadow.OmegaGroupMean);
        l3["phiCirculationGlobal"] = JsonValue.Create(shadow.PhiCirculationGlobal);
        l3["watchdogFormula"] = JsonValue.Create(enrichment.L3WatchdogFormula);
        var workProfiles = new JsonArray();
        var worksIter = ir.Works;
        while (worksIter.TailOrNull is FSharpList<IrWork> nextWorkIter) {
            var work = worksIter.HeadOrDefault;
            var profile = new JsonObject();
            profile["workId"] = JsonValue.Create(work.Id);
            profile["qualifiedId"] = JsonValue.Create(work.QualifiedId);
            profile["nominalDurationMs"] = JsonValue.Create(work.DurationMs);
            profile["watchdogLimitMs"] = JsonValue.Create(work.ResolvedWatchdogMs);
            // Every work gets the constant 1.0 here, and qualityNgImpactIndex is written as an
            // explicit JSON null, so the key is present rather than omitted.
            profile["softOmegaBaseline"] = JsonValue.Create(1.0);
            profile["qualityNgImpactIndex"] = null;
            // The RUC profile is the same formula text for every work; nothing here evaluates it.
            profile["rucProfile"] = JsonValue.Create("0.85 * watchdogLimitMs / max(beta1, eps)");
            workProfiles.Add(profile);
            worksIter = nextWorkIter;
        }

        l3["workWatchdogProfiles"] = workProfiles;
        var diagnostics = new JsonObject();
        diagnostics["softOmegaFormula"] = JsonValue.Create("exp(-|tau - mu0| / (T_wd - mu0))");
        diagnostics["qualityNgImpactIndex"] = null;
        // The status string accompanies the null qualityNgImpactIndex above and states what it
        // requires.
        diagnostics["qualityNgStatus"] = JsonValue.Create("REQUIRES_STRATIFIED_OK_NG_LABELS");
        diagnostics["rucFormula"] = JsonValue.Create("floor((0.85 * T_wd - tau) / max(beta1, eps))");
        l3["diagnosticProfile"] = diagnostics;
        l3["chargeConservationPass"] = JsonValue.Create(shadow.ChargeConservationPass);
        l3["diagonalIdentityMatrixPass"] = JsonValue.Create(shadow.DiagonalIdentityMatrixPass);
        l3["dynamicWeightDominancePass"] = JsonValue.Create(shadow.DynamicWeightDominancePass);
        layers["L3_EvdazaOmegaFieldIntelligence"] = l3;
        layers["L3_EvdazaOmegaBaseline"] = l3.DeepClone();
        var l4 = new JsonObject();
        l4["spatialSyncSpec"] = JsonValue.Create(enrichment.L4SpatialSyncSpec);
        l4["interpolationProfile"] = JsonValue.Create(enrichment.L4InterpolationProfile);
        l4["aasRepoSpec"] = JsonValue.Create("AAS-REPO-REG-1 (SM-01..SM-07)");
        var submodels = new JsonArray();
        // With i from 1 to 7 and the "00" format, this gives "SM-01" through "SM-07", independent
        // of enrichment.L4SubmodelIds, which feeds submodelBindingContract instead.
        for (var i = 1; i < 8; i++) submodels.Add(JsonValue.Create($"SM-{i:00}"));
        l4["submodelIds"] = submodels;
        var submodelBindings = new JsonArray();
        var nextSub = enrichment.L4SubmodelIds;
        while (nextSub.TailOrNull is FSharpList<string> nextSubRest) {
            submodelBindings.Add(JsonValue.Create(nextSub.HeadOrDefault));
            nextSub = nextSubRest;
        }

        l4["submodelBindingContract"] = submodelBindings;
        layers["L4_Spatial3dAndAasTwin"] = l4;
        layers["L4_Spatial3dAndAas"] = l4.DeepClone();
        var l5 = new JsonObject();
        l5["schemaEvolutionPolicy"] = JsonValue.Create(enrichment.SchemaEvolutionPolicy);
        var reserved = new JsonArray();
        var nextReserved = enrichment.ReservedExtensionSlots;
        while (nextReserved.TailOrNull is FSharpList<string> nextReservedRest) {
            reserved.Add(JsonValue.Create(nextReserved.HeadOrDefault));
            nextReserved = nextReservedRest;
        }

        l5["reservedExtensionSlots"] = reserved;
        layers["L5_FutureExtensionSlots"] = l5;
        payload["enrichmentLayers"] = layers;
        // The revision is computed over the finished payload, including enrichmentLayers, so it
        // must stay after every other field assignment, or later fields would be left out of it.
        payload["model_revision"] = JsonValue.Create(HostSerializers.computeCanonicalModelRevision(payload));
        return payload;
    }

}
