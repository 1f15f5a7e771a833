using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    private static FSharpResult<JsonObject, Tuple<int, string, string>> opError(Tuple<int, string, string> e) =>
        FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(e);

    /// <summary>
    /// The "save" operation: compiles rawSource into the shell named by shellId (a new shell when
    /// none is given or it is not stored yet), with the name, UI session, twin binding and scan
    /// period from args. A given expectedEtag must match the shell's current project etag (412).
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> SaveShell(string rawSource, JsonObject args, string src, IAasPart2Backend backend, FSharpOption<TriPlaneAasRepository> repo, Unit unitVar)
    {
        FSharpOption<string> shellIdOpt = TryGetArgument(args, "shellId");
        FSharpOption<string> nameOpt = TryGetArgument(args, "name");
        FSharpOption<string> uiOpt = TryGetArgument(args, "uiSessionJson");
        FSharpOption<string> twinOpt = TryGetArgument(args, "twinBindingJson");
        FSharpOption<string> expectedEtagOpt = TryGetArgument(args, "expectedEtag");
        FSharpOption<string> periodText = TryGetArgument(args, "scanPeriodMs");
        int scanPeriodMs = periodText != null && int.TryParse(periodText.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int p) && p > 0 ? p : 10;

        FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> shells = backend.ListShells();
        if (shells.IsError) return opError(shells.ErrorValue);
        FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> submodels = backend.ListSubmodels();
        if (submodels.IsError) return opError(submodels.ErrorValue);
        FSharpMap<string, JsonObject> currentModels = submodelMap(submodels.ResultValue);
        FSharpOption<Tuple<JsonObject, FSharpOption<string>>> existingPairOpt =
            shellIdOpt != null ? ListModule.TryFind(new ShellIdMatcher2(shellIdOpt.Value), shells.ResultValue) : null;
        if (!MatchesExpectedEtag(repo, expectedEtagOpt, existingPairOpt, currentModels))
        {
            return opError(Tuple.Create(412, "AAS-E412_ETAG_MISMATCH", "다른 곳에서 이 AAS가 먼저 수정되었습니다. 다시 열어 최신 내용을 확인한 뒤 저장해 주세요."));
        }
        return SaveShellToRepository(rawSource, src, backend, repo, shellIdOpt, nameOpt, uiOpt, twinOpt, scanPeriodMs, existingPairOpt, currentModels, null);
    }

    /// <summary>
    /// The "delete" operation: removes the shell, its child system shells (ids under
    /// "{shellId}:system:") and the owned submodels no other shell still references.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> DeleteShell2(JsonObject args, IAasPart2Backend backend, FSharpOption<TriPlaneAasRepository> repo, FSharpOption<string> shellIdOpt, Unit unitVar)
    {
        FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> listed = backend.ListShells();
        if (listed.IsError) return opError(listed.ErrorValue);
        FSharpList<Tuple<JsonObject, FSharpOption<string>>> rows = listed.ResultValue;
        FSharpOption<Tuple<JsonObject, FSharpOption<string>>> target = ListModule.TryFind(new ShellIdMatcher2(shellIdOpt.Value), rows);
        if (target == null)
        {
            return opError(Tuple.Create(404, "AAS-E404_SHELL_NOT_FOUND", $"삭제할 AAS 자산(Shell '{shellIdOpt.Value}')을 저장소에서 찾을 수 없습니다."));
        }
        JsonObject shObj = target.Value.Item1;
        string shId = jStr(shObj, "id");
        FSharpOption<string> expectedEtagOpt = TryGetArgument(args, "expectedEtag");
        if (expectedEtagOpt != null)
        {
            FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> sms = backend.ListSubmodels();
            if (sms.IsError) return opError(sms.ErrorValue);
            if (!MatchesExpectedEtag(repo, expectedEtagOpt, target, submodelMap(sms.ResultValue)))
            {
                return opError(Tuple.Create(412, "AAS-E412_ETAG_MISMATCH", "다른 곳에서 이 AAS가 먼저 수정되었습니다. 다시 열어 최신 내용을 확인한 뒤 삭제해 주세요."));
            }
        }

        string childPrefix = shId + ":system:";
        FSharpList<JsonObject> allShells = ListModule.Map(FirstItemSelector.Instance, rows);
        FSharpList<JsonObject> childShells = ListModule.Filter(new LegacyShellPrefixFilter(childPrefix), allShells);
        FSharpSet<string> childIds = SetModule.OfList(ListModule.Map(ShellIdSelector.Instance, childShells));
        FSharpList<JsonObject> otherShells = ListModule.Filter(new IsForeignShellEntry(shId, childIds), allShells);
        FSharpSet<string> otherRefs = SetModule.OfList(ListModule.Collect(ExtractSubmodelRefs.Instance, otherShells));
        FSharpList<string> ownRefs = ListModule.Distinct(ListModule.Collect(ExtractSubmodelRefs.Instance, FSharpList<JsonObject>.Cons(shObj, childShells)));
        FSharpList<string> orphanedRefs = ListModule.Filter(new UnreferencedOwnedIdFilter(otherRefs), ownRefs);

        FSharpResult<bool, Tuple<int, string, string>> deleted = backend.DeleteShell(shId, target.Value.Item2);
        if (deleted.IsError) return opError(deleted.ErrorValue);
        FSharpResult<Unit, Tuple<int, string, string>> children = ListModule.Fold(
            new DeleteChildShellsFold(backend, new HashSet<string>(StringComparer.Ordinal), childPrefix),
            FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null), rows);
        if (children.IsError) return opError(children.ErrorValue);
        FSharpResult<Unit, Tuple<int, string, string>> stale = ListModule.Fold(
            new DeleteStaleSubmodelsFold(backend, SetModule.Empty<string>()),
            FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null), orphanedRefs);
        if (stale.IsError) return opError(stale.ErrorValue);

        var deletedIds = new JsonArray();
        foreach (string id in orphanedRefs) deletedIds.Add(JsonValue.Create(id));
        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(new JsonObject
        {
            ["schema"] = JsonValue.Create("melronor-aas-repo-delete/1"),
            ["status"] = JsonValue.Create("OK"),
            ["shellId"] = JsonValue.Create(shId),
            ["deletedChildShellCount"] = JsonValue.Create(childShells.Length),
            ["deletedSubmodelIds"] = deletedIds,
        });
    }

    internal sealed class LegacyShellPrefixFilter : FSharpFunc<JsonObject, bool>
    {
        public HasChildShellPrefix prefixTest;
        internal LegacyShellPrefixFilter(string childShellPrefix) { prefixTest = new HasChildShellPrefix(childShellPrefix); }
        public override bool Invoke(JsonObject sh) => prefixTest.Invoke(jStr(sh, "id"));
    }

    /// <summary>
    /// The "exportAasx" operation: builds the studio package of the shell (its stored DS2 source,
    /// UI session and twin binding, or rawSource when no shellId is given), adds the foreign
    /// submodels of the shell and of the other shells in the package, the concept descriptions
    /// they reference and their kept attachment files, and returns the package as base64.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> SaveShellPackage(string rawSource, JsonObject args, IAasPart2Backend backend, FSharpOption<TriPlaneAasRepository> repo, Unit unitVar)
    {
        FSharpOption<string> shellIdOpt = TryGetArgument(args, "shellId");
        FSharpOption<string> nameOpt = TryGetArgument(args, "name");
        FSharpOption<string> uiOpt = TryGetArgument(args, "uiSessionJson");
        FSharpOption<string> twinOpt = TryGetArgument(args, "twinBindingJson");
        string source = rawSource ?? "";
        FSharpList<JsonObject> foreignSubmodels = FSharpList<JsonObject>.Empty;
        FSharpList<JsonObject> roots = FSharpList<JsonObject>.Empty;
        if (shellIdOpt != null)
        {
            FSharpResult<JsonObject, Tuple<int, string, string>> opened = openShellFromBackend(backend, repo, shellIdOpt.Value);
            if (opened.IsError) return opened;
            JsonObject project = opened.ResultValue;
            string storedSource = jStr(project, "source");
            if (!string.IsNullOrWhiteSpace(storedSource)) source = storedSource;
            string storedUi = jStr(project, "uiSessionJson");
            if (uiOpt == null && !string.IsNullOrWhiteSpace(storedUi)) uiOpt = FSharpOption<string>.Some(storedUi);
            string storedTwin = jStr(project, "twinBindingJson");
            if (twinOpt == null && !string.IsNullOrWhiteSpace(storedTwin)) twinOpt = FSharpOption<string>.Some(storedTwin);
            string displayName = jStr(project, "displayName");
            if (nameOpt == null && !string.IsNullOrWhiteSpace(displayName)) nameOpt = FSharpOption<string>.Some(displayName);

            FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> shell = backend.TryGetShell(shellIdOpt.Value);
            if (shell.IsError) return opError(shell.ErrorValue);
            if (shell.ResultValue != null)
            {
                JsonObject shObj = shell.ResultValue.Value.Item1;
                FSharpList<string> foreignRefs = ListModule.Filter(NonOwnedIdPredicate.Instance, extractShellSubmodelRefs(shObj));
                foreignSubmodels = ListModule.Choose(new BackendSubmodelFetcher(backend), foreignRefs);
                roots = FSharpList<JsonObject>.Cons(shObj, foreignSubmodels);
            }
        }

        StudioAasxSaveResult built;
        try
        {
            built = AasxPackageEngine.buildStudioSavePackage(source, nameOpt, twinOpt, uiOpt, TryGetArgument(args, "targetProfile"), 10);
        }
        catch (Exception ex)
        {
            return opError(Tuple.Create(422, "AAS-E422_EXPORT_BUILD_FAILED", "AASX 패키지를 만들지 못했습니다: " + ex.Message));
        }
        byte[] bytes = AasxPackageEngine.injectForeignSubmodelsIntoBuiltAasx(foreignSubmodels, built.AasxBytes);

        var secRootObjs = new List<JsonObject>();
        var secCustodyShellIds = new List<string>();
        var env = AasxPackageEngine.extractFullEnvironmentFromAasx(bytes);
        if (env.IsOk)
        {
            bytes = CollectSecurityBundle(backend, secRootObjs, secCustodyShellIds, bytes, env, null);
        }
        FSharpList<JsonObject> allRoots = ListModule.Append(roots, SeqModule.ToList(secRootObjs));
        string baseName = nameOpt != null && !string.IsNullOrWhiteSpace(nameOpt.Value) ? nameOpt.Value.Trim() : built.ProjectName;
        string fileName = (string.IsNullOrWhiteSpace(baseName) ? "project" : baseName) + ".aasx";
        return ExportWithForeignFiles(repo, shellIdOpt, fileName, foreignSubmodels, secCustodyShellIds, bytes, allRoots, referencedConceptDescriptions(backend, allRoots), null);
    }

    /// <summary>
    /// Attaches the resolved submodel to the shell: an explicit submodelId replaces its id, the
    /// submodel is written, the shell gains the reference (once) and is written back under its
    /// etag; the reopened shell comes back with addedSubmodelId.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> AddSubmodelToShell(JsonObject args, IAasPart2Backend backend, FSharpOption<TriPlaneAasRepository> builtinOpt, FSharpList<Tuple<JsonObject, FSharpOption<string>>> shellRows, JsonObject shObj, FSharpOption<string> shEtagOpt, string shId, string stablePrefix, FSharpOption<string> explicitId, FSharpResult<JsonObject, Tuple<int, string, string>> subResult, Unit unitVar)
    {
        JsonObject sm = subResult.ResultValue.DeepClone().AsObject();
        if (explicitId != null && !string.IsNullOrWhiteSpace(explicitId.Value))
        {
            sm["id"] = JsonValue.Create(explicitId.Value.Trim());
        }
        string smId = jStr(sm, "id");
        if (string.IsNullOrWhiteSpace(smId))
        {
            return opError(Tuple.Create(400, "AAS-E400_MISSING_SUBMODEL_ID", "추가할 submodel에 id가 필요합니다."));
        }
        FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> existing = backend.TryGetSubmodel(smId);
        if (existing.IsError) return opError(existing.ErrorValue);
        FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> written =
            backend.UpsertSubmodel(sm, existing.ResultValue == null, existing.ResultValue != null ? existing.ResultValue.Value.Item2 : null);
        if (written.IsError) return opError(written.ErrorValue);

        FSharpList<string> refs = extractShellSubmodelRefs(shObj);
        if (!ListContainsString(smId, smId, refs))
        {
            JsonObject updNode = shObj.DeepClone().AsObject();
            var refsArr = new JsonArray();
            foreach (string r in ListModule.Append(refs, FSharpList<string>.Cons(smId, FSharpList<string>.Empty)))
            {
                refsArr.Add((JsonNode)buildSubmodelRefJson(r));
            }
            updNode["submodels"] = refsArr;
            FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> shellUpd = backend.UpsertShell(updNode, false, shEtagOpt);
            if (shellUpd.IsError) return opError(shellUpd.ErrorValue);
        }

        FSharpResult<JsonObject, Tuple<int, string, string>> reopened = openShellFromBackend(backend, builtinOpt, shId);
        if (reopened.IsError) return reopened;
        reopened.ResultValue["addedSubmodelId"] = JsonValue.Create(smId);
        return reopened;
    }
}
