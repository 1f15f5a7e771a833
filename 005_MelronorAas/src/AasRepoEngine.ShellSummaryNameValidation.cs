/*
 * Builds per-shell summary records for a repository listing and enforces a rule that each
 * SystemName is used by only one compiled sequence-control submodel in a repository.
 * summarizeShellEntry walks a shell's submodel references against a map of loaded submodels and
 * derives counts, an authoring state and a display name. ValidateBatchSystemNames first rejects
 * duplicate names inside an incoming batch. It then lists the stored shells and submodels from the
 * backend and hands everything to ValidateExistingSystemNameConflicts. That method relies on
 * isCompiledSequenceSubmodelForUniqueness to decide which stored submodels take part in the check.
 * Failures come back as an F# Result error carrying HTTP status 409, an error code and a message.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    /// <summary>
    /// Returns a new JSON object for one shell; a referenced submodel missing from smMap is still
    /// listed, but its details come only from its id string. A null etagOpt (F# None) still writes
    /// an "etag" key, with a JSON null value.
    /// </summary>
    internal static System.Text.Json.Nodes.JsonObject summarizeShellEntry(
        System.Text.Json.Nodes.JsonObject shObj, 
        FSharpOption<string> etagOpt, 
        FSharpMap<string, System.Text.Json.Nodes.JsonObject> smMap)
    {
        string shellId = jStr(shObj, "id");
        string idShort = jStr(shObj, "idShort");
        FSharpOption<string> displayName = extractDisplayName(shObj);
        
        // Without an assetInformation object, all three asset fields become empty strings rather
        // than being left out.
        string g, a, e;
        if (shObj.ContainsKey("assetInformation") && shObj["assetInformation"] is System.Text.Json.Nodes.JsonObject ai)
        {
            g = jStr(ai, "globalAssetId");
            a = jStr(ai, "assetKind");
            e = jStr(ai, "assetType");
        }
        else
        {
            g = "";
            a = "";
            e = "";
        }

        FSharpList<string> refs = extractShellSubmodelRefs(shObj);
        var subs = new System.Text.Json.Nodes.JsonArray();

        // The summary starts at "EXTERNAL_ASSET" and changes only if a sequence-control submodel
        // is found among the references.
        bool hasSeq = false;
        string state = "EXTERNAL_ASSET";
        FSharpOption<string> systemNameOpt = null;

        int melronorCount = 0;
        int fCount = 0;

        // Walks the F# list by hand: an empty list node has a null TailOrNull, so the loop stops
        // there and runs zero times for a shell with no references.
        FSharpList<string> loop = refs;
        while (loop.TailOrNull != null)
        {
            string sid = loop.HeadOrDefault;
            var subItem = new System.Text.Json.Nodes.JsonObject();
            subItem["id"] = sid;

            FSharpOption<System.Text.Json.Nodes.JsonObject> opt = MapModule.TryFind(sid, smMap);
            if (opt != null)
            {
                System.Text.Json.Nodes.JsonObject smObj = opt.Value;
                string sIdShort = jStr(smObj, "idShort");
                string sSemId = extractSemanticId(smObj);
                bool isMelronor = isMelronorOwnedSubmodelJson(smObj);
                if (isMelronor) melronorCount++; else fCount++;

                if (isSequenceControlSubmodelJson(smObj))
                {
                    hasSeq = true;
                    FSharpOption<string> ast = tryReadTopLevelProperty(smObj, "AuthoringState")
                                               ?? tryReadNestedProperty(smObj, "AuthoringState");
                    // With several resolved sequence-control submodels, the last one in reference
                    // order sets the state, and a missing AuthoringState counts as "COMPILED".
                    state = ast != null ? ast.Value : "COMPILED";
                }

                // Only the first resolved submodel that yields a name is used, tried as top-level
                // DocumentName, then nested DocumentName, then top-level ProjectName.
                if (systemNameOpt == null)
                {
                    systemNameOpt = tryReadTopLevelProperty(smObj, "DocumentName")
                                    ?? tryReadNestedProperty(smObj, "DocumentName")
                                    ?? tryReadTopLevelProperty(smObj, "ProjectName");
                }

                subItem["idShort"] = sIdShort;
                subItem["semanticId"] = sSemId;
                subItem["isMelronorOwned"] = isMelronor;
            }
            else
            {
                bool isMelronor = isMelronorOwnedSubmodelId(sid);
                if (isMelronor) melronorCount++; else fCount++;
                
                // For an unresolved reference the ":SequenceControlData" suffix is matched
                // case-insensitively. Such a reference can only raise "EXTERNAL_ASSET" to
                // "COMPILED", so it never overwrites a state read from a resolved submodel.
                if (sid.EndsWith(":SequenceControlData", System.StringComparison.OrdinalIgnoreCase))
                {
                    hasSeq = true;
                    if (state.Equals("EXTERNAL_ASSET"))
                        state = "COMPILED";
                }

                subItem["idShort"] = "";
                subItem["semanticId"] = "";
                subItem["isMelronorOwned"] = isMelronor;
            }

            subs.Add((System.Text.Json.Nodes.JsonNode)subItem);
            loop = loop.TailOrNull;
        }

        // The display name is chosen in this order: a non-blank system name, then the shell's own
        // extracted display name, then idShort, then shellId. For example, with no names found and
        // idShort "", a shell "urn:x" is shown as "urn:x".
        FSharpOption<string> finalDisplayNameOpt = systemNameOpt != null && !string.IsNullOrWhiteSpace(systemNameOpt.Value) ? systemNameOpt : displayName;
        string baseName = string.IsNullOrWhiteSpace(idShort) ? shellId : idShort;
        string displayStr = finalDisplayNameOpt != null ? finalDisplayNameOpt.Value : baseName;

        var item = new System.Text.Json.Nodes.JsonObject();
        item["shellId"] = shellId;
        item["b64ShellId"] = encodeIdtaBase64Url(shellId);
        item["idShort"] = idShort;
        item["displayName"] = displayStr;
        item["globalAssetId"] = g;
        item["assetKind"] = a;
        item["assetType"] = e;
        // This is an ordinal, case-sensitive prefix test on the shell id; it does not depend on
        // the submodel counts.
        item["isMelronorShell"] = shellId.StartsWith("urn:melronor:aas:shell:", System.StringComparison.Ordinal);
        item["hasSequenceControlData"] = hasSeq;
        item["authoringState"] = state;
        item["melronorSubmodelCount"] = melronorCount;
        item["foreignSubmodelCount"] = fCount;
        item["submodels"] = subs;
        
        if (etagOpt != null)
            item["etag"] = etagOpt.Value;
        else
            item["etag"] = null;

        return item;
    }

    /// <summary>
    /// Returns false for a shell with a blank id and true for any shell whose id lacks ":system:".
    /// System shells are checked further, in order.
    /// </summary>
    internal static bool isPrimaryOrActiveShellInRepo(
        FSharpList<System.Text.Json.Nodes.JsonObject> allShells, 
        FSharpMap<string, System.Text.Json.Nodes.JsonObject> smMap, 
        FSharpSet<string> legacyChildShellIds, 
        System.Text.Json.Nodes.JsonObject shObj)
    {
        string shellId = jStr(shObj, "id");
        if (string.IsNullOrWhiteSpace(shellId))
            return false;

        if (!shellId.Contains(":system:", System.StringComparison.Ordinal))
            return true;

        // A listed legacy child is rejected before its references are looked at, so no retained
        // submodel can bring it back.
        if (SetModule.Contains(shellId, legacyChildShellIds))
            return false;

        FSharpList<string> refs = extractShellSubmodelRefs(shObj);
        // One reference accepted by RetainedIdPredicate, built over smMap, is enough to keep the
        // shell.
        if (ListModule.Exists<string>(new RetainedIdPredicate(smMap), refs))
            return true;

        // As a last resort, a system shell with no other standing counts only when it is the
        // single shell in the repository; allShells is used here only for its length.
        return allShells.Length == 1;
    }

    /// <summary>
    /// Only non-template sequence-control submodels that are not marked DRAFT count toward
    /// SystemName uniqueness.
    /// </summary>
    internal static bool isCompiledSequenceSubmodelForUniqueness(System.Text.Json.Nodes.JsonObject smObj)
    {
        if (!isSequenceControlSubmodelJson(smObj))
            return false;

        string kind = jStr(smObj, "kind");
        if (kind.Equals("Template", System.StringComparison.OrdinalIgnoreCase))
            return false;

        // The nested AuthoringState is tried before the top-level one. The value is trimmed before
        // the ordinal, case-insensitive DRAFT test, so " draft " also counts as DRAFT.
        FSharpOption<string> astOpt = tryReadNestedProperty(smObj, "AuthoringState")
                                      ?? tryReadTopLevelProperty(smObj, "AuthoringState");
        
        // DRAFT인 경우 false, 그 외(COMPILED, RELEASED 등 또는 null)인 경우 true
        if (astOpt != null && astOpt.Value.Trim().Equals("DRAFT", System.StringComparison.OrdinalIgnoreCase))
            return false;

        return true;
    }

    /// <summary>
    /// Returns false for None, or when there is no submodelElements array. Otherwise returns true
    /// if any element matches MappingConfigurationsPredicate.SharedInstance.
    /// </summary>
    internal static bool hasUserCustomizedAimcJson(FSharpOption<System.Text.Json.Nodes.JsonObject> aimcOpt)
    {
        if (aimcOpt == null)
            return false;

        var aimc = aimcOpt.Value;
        if (aimc.ContainsKey("submodelElements") && aimc["submodelElements"] is System.Text.Json.Nodes.JsonArray arr)
        {
            return SeqModule.Exists<System.Text.Json.Nodes.JsonNode>(MappingConfigurationsPredicate.SharedInstance, arr);
        }

        return false;
    }

    internal static FSharpResult<Unit, Tuple<int, string, string>> ValidateExistingSystemNameConflicts(
        FSharpSet<string> allowedExistingSubmodelIds,
        FSharpSet<string> allowedExistingShellIds,
        Dictionary<string, string> seenInBatch,
        FSharpList<Tuple<JsonObject, FSharpOption<string>>> existingSubmodels,
        FSharpList<Tuple<JsonObject, FSharpOption<string>>> existingShells,
        Unit unitVar)
    {
        // Reverse index from submodel id to the ids of shells that reference it; shells with a
        // blank id are left out entirely.
        var shellsBySubmodel = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
        foreach (Tuple<JsonObject, FSharpOption<string>> shellEntry in existingShells)
        {
            JsonObject shell = shellEntry.Item1;
            string shellId = jStr(shell, "id");
            if (string.IsNullOrWhiteSpace(shellId))
                continue;

            foreach (string submodelId in extractShellSubmodelRefs(shell))
            {
                if (shellsBySubmodel.TryGetValue(submodelId, out HashSet<string> owners))
                {
                    owners.Add(shellId);
                }
                else
                {
                    var created = new HashSet<string>(StringComparer.Ordinal);
                    created.Add(shellId);
                    shellsBySubmodel[submodelId] = created;
                }
            }
        }

        // Only the names are compared against stored submodels; which incoming submodel claimed
        // each name is not used here.
        var batchNames = new FSharpSet<string>(seenInBatch.Keys);
        FSharpOption<Tuple<int, string, string>> conflict = null;

        foreach (Tuple<JsonObject, FSharpOption<string>> submodelEntry in existingSubmodels)
        {
            JsonObject submodel = submodelEntry.Item1;
            // After the first conflict, the remaining entries are skipped, so the error reports
            // only one conflict.
            if (conflict != null || !isCompiledSequenceSubmodelForUniqueness(submodel))
                continue;

            string submodelId = jStr(submodel, "id");
            FSharpOption<string> nameOpt = tryReadTopLevelProperty(submodel, "SystemName");
            // A stored name is trimmed before the ordinal set lookup, while batch names are
            // compared as given.
            string systemName = (nameOpt != null ? nameOpt.Value : "").Trim();
            if (string.IsNullOrWhiteSpace(systemName) || !SetModule.Contains(systemName, batchNames))
                continue;

            FSharpSet<string> owningShells = shellsBySubmodel.TryGetValue(submodelId, out HashSet<string> found)
                ? new FSharpSet<string>(found)
                : SetModule.Empty<string>();

            // An explicitly allowed submodel id is exempt even if shells that are not allowed own
            // it.
            if (SetModule.Contains(submodelId, allowedExistingSubmodelIds))
                continue;

            // Exemption through shells needs at least one owner, and every owner must be allowed.
            // An orphan submodel is therefore never exempted this way, and its own id is reported
            // as the holder.
            bool allowedByShells = !owningShells.IsEmpty
                && SetModule.ForAll<string>(new AllowedShellIdPredicate(allowedExistingShellIds), owningShells);
            if (allowedByShells)
                continue;

            string holders = owningShells.IsEmpty ? submodelId : string.Join(", ", owningShells);
            string message = $"통합 저장소 내 다른 AAS 자산('{holders}')이 이미 SystemName '{systemName}'을(를) 사용 중입니다. OPC UA 등 고유 통신 노드 보장을 위해 통합 저장소 내 시스템 이름 중복은 허용되지 않으며, 중복이 필요한 경우 저장소를 분리하여 운영해야 합니다.";
            conflict = FSharpOption<Tuple<int, string, string>>.Some(
                new Tuple<int, string, string>(409, "AAS-REPO-E409_SYSTEM_NAME_CONFLICT", message));
        }

        if (conflict != null)
            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(conflict.Value);

        return FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
    }

    /// <summary>
    /// Each pair is (submodelId, systemName). A second pair with the same name and the same id is
    /// accepted, but the same name with a different id produces the first 409 conflict.
    /// </summary>
    internal static FSharpResult<Unit, Tuple<int, string, string>> ValidateBatchSystemNames(
        IAasPart2Backend backend,
        FSharpSet<string> allowedExistingSubmodelIds,
        FSharpSet<string> allowedExistingShellIds,
        FSharpList<Tuple<string, string>> incomingPairs,
        Unit unitVar)
    {
        var seenInBatch = new Dictionary<string, string>(StringComparer.Ordinal);
        FSharpOption<Tuple<int, string, string>> conflict = null;

        foreach (Tuple<string, string> pair in incomingPairs)
        {
            string systemName = pair.Item2;
            string submodelId = pair.Item1;
            if (conflict != null)
                continue;

            if (seenInBatch.TryGetValue(systemName, out string previousId) && !string.Equals(previousId, submodelId))
            {
                string message = $"동일 저장소 요청 내에 중복된 SystemName '{systemName}'이(가) 포함되어 있습니다 (Submodels: '{previousId}', '{submodelId}'). OPC UA 등 고유 통신 노드 보장을 위해 통합 저장소 내 시스템 이름 중복은 허용되지 않습니다.";
                conflict = FSharpOption<Tuple<int, string, string>>.Some(
                    new Tuple<int, string, string>(409, "AAS-REPO-E409_SYSTEM_NAME_CONFLICT", message));
            }
            else
            {
                seenInBatch[systemName] = submodelId;
            }
        }

        if (conflict != null)
            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(conflict.Value);

        // Both listings are requested before either result is checked; if both fail, the shell
        // error is the one returned.
        var shellsResult = backend.ListShells();
        var submodelsResult = backend.ListSubmodels();
        if (shellsResult.IsError)
            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(shellsResult.ErrorValue);
        if (submodelsResult.IsError)
            return FSharpResult<Unit, Tuple<int, string, string>>.NewError(submodelsResult.ErrorValue);

        // seenInBatch is complete here because any in-batch conflict has already returned above.
        return ValidateExistingSystemNameConflicts(
            allowedExistingSubmodelIds,
            allowedExistingShellIds,
            seenInBatch,
            submodelsResult.ResultValue,
            shellsResult.ResultValue,
            null);
    }
}
