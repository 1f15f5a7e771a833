using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    /// <summary>The SequenceControlData submodel, which carries the DS2 model and its artifacts.</summary>
    internal sealed class ModelDs2Selectors : FSharpFunc<JsonObject, bool>
    {
        internal static readonly ModelDs2Selectors Instance = new ModelDs2Selectors();
        public override bool Invoke(JsonObject sm) => isSequenceControlSubmodelJson(sm);
    }

    internal sealed class IsHandoverDocumentationSubmodel : FSharpFunc<JsonObject, bool>
    {
        internal static readonly IsHandoverDocumentationSubmodel Instance = new IsHandoverDocumentationSubmodel();
        public override bool Invoke(JsonObject sm) => isHandoverSubmodelJson(sm);
    }

    /// <summary>The Spatial3DAndKinematics submodel, the other place a twin binding is kept.</summary>
    internal sealed class AlternateTwinSelectors : FSharpFunc<JsonObject, bool>
    {
        internal static readonly AlternateTwinSelectors Instance = new AlternateTwinSelectors();
        public override bool Invoke(JsonObject sm) =>
            sm != null && jStr(sm, "idShort").Equals("Spatial3DAndKinematics", StringComparison.OrdinalIgnoreCase);
    }

    internal sealed class AidUrnPrefixFilter : FSharpFunc<string, bool>
    {
        internal static readonly AidUrnPrefixFilter Instance = new AidUrnPrefixFilter();
        public override bool Invoke(string r) => r.StartsWith("urn:melronor:aas:aid:", StringComparison.Ordinal);
    }

    internal sealed class AssetInterfacesMappingConfigFilter : FSharpFunc<JsonObject, bool>
    {
        internal static readonly AssetInterfacesMappingConfigFilter Instance = new AssetInterfacesMappingConfigFilter();
        public override bool Invoke(JsonObject sm) =>
            jStr(sm, "idShort").Equals("AssetInterfacesMappingConfiguration", StringComparison.OrdinalIgnoreCase);
    }

    internal sealed class AssetInterfacesDescriptionFilter : FSharpFunc<JsonObject, bool>
    {
        internal static readonly AssetInterfacesDescriptionFilter Instance = new AssetInterfacesDescriptionFilter();
        public override bool Invoke(JsonObject sm) =>
            jStr(sm, "idShort").Equals("AssetInterfacesDescription", StringComparison.OrdinalIgnoreCase)
            || jStr(sm, "id").StartsWith("urn:melronor:aas:aid:", StringComparison.Ordinal);
    }

    internal sealed class SystemNameMatchFilter : FSharpFunc<JsonObject, bool>
    {
        public string systemName;
        internal SystemNameMatchFilter(string systemName) { this.systemName = systemName; }
        public override bool Invoke(JsonObject sm)
        {
            FSharpOption<string> name = tryReadTopLevelProperty(sm, "SystemName");
            return name != null && !string.IsNullOrWhiteSpace(systemName) && string.Equals(name.Value.Trim(), systemName.Trim(), StringComparison.Ordinal);
        }
    }

    /// <summary>The attachment bytes of one element path of a submodel, read through the backend.</summary>
    internal sealed class AttachmentReader : FSharpFunc<string, FSharpOption<byte[]>>
    {
        public IAasPart2Backend backend;
        public string smId;
        internal AttachmentReader(IAasPart2Backend backend, string smId)
        {
            this.backend = backend;
            this.smId = smId;
        }
        public override FSharpOption<byte[]> Invoke(string path) => backend.TryReadAttachment(smId, path);
    }

    /// <summary>The first candidate artifact path of the submodel that reads, as UTF-8 text.</summary>
    internal static FSharpOption<string> cnd(IAasPart2Backend backend, JsonObject sm, FSharpList<string> candidatePaths)
    {
        FSharpOption<byte[]> bytes = ListModule.TryPick(new AttachmentReader(backend, jStr(sm, "id")), candidatePaths);
        return bytes != null ? FSharpOption<string>.Some(utf8NoBom.GetString(bytes.Value)) : null;
    }

    /// <summary>
    /// The key of an owned submodel URN "urn:melronor:aas:sm:{key}:{Kind}": everything between the
    /// prefix and the last segment; None when nothing is left.
    /// </summary>
    internal static FSharpOption<string> TryGetSmUrnKey(string smUrn)
    {
        const string prefix = "urn:melronor:aas:sm:";
        if (smUrn == null || !smUrn.StartsWith(prefix, StringComparison.Ordinal)) return null;
        string rest = smUrn.Substring(prefix.Length);
        int last = rest.LastIndexOf(':');
        if (last <= 0) return null;
        string key = rest.Substring(0, last);
        return string.IsNullOrWhiteSpace(key) ? null : FSharpOption<string>.Some(key);
    }

    /// <summary>
    /// Shell ids that the sequence submodels of another shell call as targets: child system
    /// shells that the parent shell stands for.
    /// </summary>
    internal static FSharpSet<string> collectLegacyChildSystemShellRefs(FSharpList<JsonObject> shells, FSharpMap<string, JsonObject> smMap)
    {
        var acc = new HashSet<string>(StringComparer.Ordinal);
        foreach (JsonObject sh in shells)
        {
            string shId = jStr(sh, "id");
            foreach (string smId in extractShellSubmodelRefs(sh))
            {
                FSharpOption<JsonObject> sm = MapModule.TryFind(smId, smMap);
                if (sm == null || !isSequenceControlSubmodelJson(sm.Value)) continue;
                foreach (string target in collectCallTargetShellRefIdsFromSubmodel(sm.Value))
                {
                    if (!string.Equals(target, shId, StringComparison.Ordinal)) acc.Add(target);
                }
            }
        }
        return SetModule.OfSeq(acc);
    }

    /// <summary>
    /// One advisory per AssetInterfacesMappingConfiguration submodel whose
    /// MappingSourceSinkRelations are empty: the interfaces are described but nothing links them
    /// to the control signals.
    /// </summary>
    internal static FSharpList<Melronor.Ir.CommissioningAdvisory> extractUnlinkedAimcAdvisories(IEnumerable<JsonObject> submodels)
    {
        var advisories = new List<Melronor.Ir.CommissioningAdvisory>();
        foreach (JsonObject sm in submodels)
        {
            if (sm == null || !AssetInterfacesMappingConfigFilter.Instance.Invoke(sm)) continue;
            bool unlinked = false;
            void Walk(JsonNode node)
            {
                if (unlinked || node == null) return;
                if (EmptyMappingRelationsChecker.Instance.Invoke(node))
                {
                    unlinked = true;
                    return;
                }
                if (node is JsonObject o && o["value"] is JsonArray children) foreach (JsonNode c in children) Walk(c);
            }
            if (sm["submodelElements"] is JsonArray elems) foreach (JsonNode e in elems) Walk(e);
            if (!unlinked) continue;
            string smId = jStr(sm, "id");
            advisories.Add(new Melronor.Ir.CommissioningAdvisory(
                "PREFLIGHT-W006_AIMC_MAPPING_UNLINKED",
                "advisory",
                "asset-interfaces-mapping",
                smId,
                "AssetInterfacesMappingConfiguration",
                null, null, null, null, null, null,
                $"AssetInterfacesMappingConfiguration '{smId}' has no MappingSourceSinkRelations: the described asset interfaces are not linked to control signals yet."));
        }
        return SeqModule.ToList(advisories);
    }

    /// <summary>
    /// Undoes the submodel writes of a failed save, best effort: a submodel that existed before is
    /// written back as it was, a new one is deleted.
    /// </summary>
    internal static void RollbackUpsertedSubmodels(IAasPart2Backend backend, FSharpMap<string, JsonObject> currentModels, List<string> upsertedSmIds, Unit unitVar)
    {
        for (int i = upsertedSmIds.Count - 1; i >= 0; i--)
        {
            string smId = upsertedSmIds[i];
            FSharpOption<JsonObject> before = MapModule.TryFind(smId, currentModels);
            if (before != null)
            {
                backend.UpsertSubmodel(before.Value.DeepClone().AsObject(), false, null);
            }
            else
            {
                backend.DeleteSubmodel(smId, null);
            }
        }
    }

    /// <summary>
    /// Before a Models3D submodel leaves the shell, the Models3DRef elements that point at it are
    /// dropped from the shell's other submodels, which are written back.
    /// </summary>
    internal static void cop(IAasPart2Backend backend, FSharpList<Tuple<JsonObject, FSharpOption<string>>> smRows, JsonObject shObj, FSharpList<string> existingRefs, Unit unitVar)
    {
        bool Strip(JsonArray arr)
        {
            bool changed = false;
            for (int i = arr.Count - 1; i >= 0; i--)
            {
                if (arr[i] is not JsonObject el) continue;
                if (string.Equals(jStr(el, "idShort"), "Models3DRef", StringComparison.Ordinal))
                {
                    arr.RemoveAt(i);
                    changed = true;
                }
                else if (el["value"] is JsonArray children)
                {
                    changed |= Strip(children);
                }
            }
            return changed;
        }

        foreach (Tuple<JsonObject, FSharpOption<string>> row in smRows)
        {
            string smId = jStr(row.Item1, "id");
            if (!ListModule.Contains(smId, existingRefs) || jStr(row.Item1, "idShort").Equals("Models3D", StringComparison.OrdinalIgnoreCase)) continue;
            JsonObject clone = row.Item1.DeepClone().AsObject();
            if (clone["submodelElements"] is JsonArray elems && Strip(elems))
            {
                backend.UpsertSubmodel(clone, false, row.Item2);
            }
        }
    }
}
