/*
 * Attaches a submodel to an asset administration shell held by a backend, or removes one from it,
 * returning either shell JSON or an error triple of HTTP status, error code and message. Adding
 * first builds the submodel JSON, either from a caller-supplied string or from the Models3D
 * template, then passes it with the shell data to a further AddSubmodelToShell overload. Removal
 * picks the shell, resolves the submodel reference by id or idShort and refuses
 * SequenceControlData submodels. It then rewrites the shell's reference list, upserts the shell
 * with its etag, may delete the submodel and reloads the shell. The three Contains helpers are
 * linear membership tests over F# string lists.
 */
namespace Melronor.Aas;

using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

public static partial class AasRepoEngine
{
    /// <summary>
    /// Resolves the submodel to attach and passes it on. A non-blank "submodel"/"submodelJson"
    /// argument wins over any template. Otherwise the template argument defaults to Models3D.
    /// Errors from either branch are returned unchanged as the method's own error.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> AddSubmodelToShell(
        JsonObject args,
        AasRepoEngine.IAasPart2Backend backend,
        FSharpOption<TriPlaneAasRepository> builtinOpt,
        FSharpList<Tuple<JsonObject, FSharpOption<string>>> shellRows,
        FSharpOption<Tuple<JsonObject, FSharpOption<string>>> resolvedShellOpt,
        Unit unitVar)
    {
        var resolvedShell = resolvedShellOpt;
        // Reads the already resolved shell row: its JSON and its optional etag, both forwarded to
        // the overload that takes the parsed submodel.
        var shObj = resolvedShell.Value.Item1;
        var shEtagOpt = resolvedShell.Value.Item2;
        var shId = jStr(shObj, "id");
        // The stable prefix depends on the shell id and its current submodel references, and feeds
        // the default Models3D submodel id further down.
        var stablePrefix = deriveStablePrefixForShell(shId, extractShellSubmodelRefs(shObj));
        var mp = extractDisplayName(shObj);
        FSharpOption<string> _temp164;
        // When the shell has no display name, its idShort is used with a known prefix stripped.
        // For example, "AAS_System_Press" loses 11 characters and "System_Press" loses 7, both
        // giving "Press"; any other idShort is kept whole.
        if (mp != null)
        {
            _temp164 = mp;
        }
        else
        {
            var shIdShort = jStr(shObj, "idShort");
            if (shIdShort.StartsWith("AAS_System_", StringComparison.Ordinal))
            {
                _temp164 = FSharpOption<string>.Some(shIdShort.Substring(11));
            }
            else
            {
                if (shIdShort.StartsWith("System_", StringComparison.Ordinal))
                {
                    _temp164 = FSharpOption<string>.Some(shIdShort.Substring(7));
                }
                else
                {
                    _temp164 = FSharpOption<string>.Some(shIdShort);
                }
            }
        }
        var smDisplayName = _temp164;
        var shortName = smDisplayName != null ? smDisplayName.Value : "Main";
        var explicitId = TryGetArgument(args, "submodelId");
        var submodelJsonOpt = ReadStringArgument(args, "submodel", "submodelJson");
        FSharpResult<JsonObject, Tuple<int, string, string>> _temp165;
        // A whitespace-only submodel string counts as absent, so the request falls through to the
        // template branch instead of failing to parse.
        if (submodelJsonOpt != null && !string.IsNullOrWhiteSpace(submodelJsonOpt.Value))
        {
            FSharpOption<string> submodelJson = submodelJsonOpt;
            try
            {
                var subRaw = submodelJson.Value;
                var nodeOpt = new Nullable<JsonNodeOptions>();
                var docOpt = new JsonDocumentOptions();
                var subNode = JsonNode.Parse(subRaw, nodeOpt, docOpt);
                // Valid JSON that is not an object, such as an array or a bare string, is rejected
                // with the same 400 code as a parse failure.
                if (subNode is JsonObject subObj)
                {
                    JsonObject parsedSub = subObj;
                    _temp165 = FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(parsedSub);
                }
                else
                {
                    _temp165 = FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-E400_INVALID_SUBMODEL", "submodel은 올바른 IDTA v3.0 Submodel JSON 객체여야 합니다."));
                }
            }
            catch (Exception exn)
            {
                // Parse exceptions are turned into a 400 result carrying the parser message rather
                // than being allowed to escape.
                _temp165 = FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-E400_INVALID_SUBMODEL", $"Submodel JSON 파싱 오류: {exn.Message}"));
            }
        }
        else
        {
            // "template" is checked before its alias "submodelTemplate". Trimming after the
            // default is applied means " models3d " is still accepted, because the comparison
            // ignores case.
            FSharpOption<string> tmplOpt = (TryGetArgument(args, "template")) ?? (TryGetArgument(args, "submodelTemplate"));
            string tmpl = (tmplOpt != null ? tmplOpt.Value : "Models3D").Trim();
            // Only the Models3D template is supported, under either its short name or
            // "IDTA-02026-1-0". Any other template name yields AAS-E400_MISSING_SUBMODEL.
            if (tmpl.Equals("Models3D", StringComparison.OrdinalIgnoreCase) || tmpl.Equals("IDTA-02026-1-0", StringComparison.OrdinalIgnoreCase))
            {
                FSharpOption<string> _temp196;
                if (explicitId != null)
                {
                    _temp196 = explicitId;
                }
                else
                {
                    // Default id example: prefix "p1" gives "urn:melronor:aas:sm:p1:Models3D". An
                    // explicit submodelId always overrides it.
                    _temp196 = FSharpOption<string>.Some(string.Format(CultureInfo.InvariantCulture, "urn:melronor:aas:sm:{0}:Models3D", stablePrefix));
                }
                var smIdForBuild = _temp196;
                // Without a modelFileUri/fileUri argument, the file path is built from the short
                // name. For example, "Press" gives "/aasx/files/3d/Press.glb".
                FSharpOption<string> fileUriOpt = (TryGetArgument(args, "modelFileUri")) ?? (TryGetArgument(args, "fileUri"));
                string resolvedModelFileUri = fileUriOpt != null ? fileUriOpt.Value : string.Format(CultureInfo.InvariantCulture, "/aasx/files/3d/{0}.glb", shortName);
                // contentType, fileFormat and title stay as options, so an absent argument is
                // passed to the template builder as None rather than as an empty string.
                FSharpOption<string> resolvedContentType = TryGetArgument(args, "contentType");
                FSharpOption<string> resolvedFileFormat = TryGetArgument(args, "fileFormat");
                FSharpOption<string> newModelTitle = (TryGetArgument(args, "title")) ?? (TryGetArgument(args, "modelTitle"));
                _temp165 = FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(AasxPackageEngine.buildPureModels3dSubmodelJson(shortName, smIdForBuild, resolvedModelFileUri, resolvedContentType, resolvedFileFormat, newModelTitle));
            }
            else
            {
                _temp165 = FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-E400_MISSING_SUBMODEL", "추가할 submodel JSON 또는 지원되는 template('Models3D')을 지정하세요."));
            }
        }
        var subResult = _temp165;
        // Tag 0 is the Ok case of FSharpResult. The parsed or built submodel travels on inside
        // subResult together with the shell id, etag, prefix and explicit id.
        if (subResult.Tag == 0)
        {
            return AddSubmodelToShell(args, backend, builtinOpt, shellRows, shObj, shEtagOpt, shId, stablePrefix, explicitId, subResult, null);
        }

        return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(subResult.ErrorValue);
    }

    /// <summary>
    /// Walks the list from the head and returns true at the first ordinal match. An empty list,
    /// whose TailOrNull is null, ends the loop with false. The e parameter is carried through each
    /// step without being read.
    /// </summary>
    internal static bool ContainsSubmodelKey<T>(string targetSmKey, T e, FSharpList<string> xs1)
    {
        bool _temp160;
        var _temp161 = xs1;
        while (true)
        {
            if (_temp161.TailOrNull == null)
            {
                _temp160 = false;
                break;
            }

            FSharpList<string> _temp162 = _temp161;
            var tl1 = _temp162.TailOrNull;
            var h1 = _temp162.HeadOrDefault;
            if (string.Equals(targetSmKey, h1))
            {
                _temp160 = true;
                break;
            }

            var targetSmKey_1 = targetSmKey;
            var e_1 = e;
            var xs_2 = tl1;
            _temp161 = xs_2;
            e = e_1;
            targetSmKey = targetSmKey_1;
            continue;
        }

        return _temp160;
    }

    /// <summary>
    /// Ordinal membership test for a shell id. It follows the same head-to-tail walk as
    /// ContainsSubmodelKey and returns false on an empty list.
    /// </summary>
    internal static bool ContainsShellId2<T>(string sid, T e, FSharpList<string> xs1)
    {
        bool _temp163;
        var _temp164 = xs1;
        while (true)
        {
            if (_temp164.TailOrNull == null)
            {
                _temp163 = false;
                break;
            }

            FSharpList<string> _temp165 = _temp164;
            var tl1 = _temp165.TailOrNull;
            var h1 = _temp165.HeadOrDefault;
            if (string.Equals(sid, h1))
            {
                _temp163 = true;
                break;
            }

            var sid_1 = sid;
            var e_1 = e;
            var xs_2 = tl1;
            _temp164 = xs_2;
            e = e_1;
            sid = sid_1;
            continue;
        }

        return _temp163;
    }

    /// <summary>
    /// Ordinal membership test for the submodel id being removed. It follows the same head-to-tail
    /// walk and stops at the first match.
    /// </summary>
    internal static bool ContainsRemovalId<T>(string smIdToRemove, T e, FSharpList<string> xs1)
    {
        bool _temp160;
        var _temp161 = xs1;
        while (true)
        {
            if (_temp161.TailOrNull == null)
            {
                _temp160 = false;
                break;
            }

            FSharpList<string> _temp162 = _temp161;
            var tl1 = _temp162.TailOrNull;
            var h1 = _temp162.HeadOrDefault;
            if (string.Equals(smIdToRemove, h1))
            {
                _temp160 = true;
                break;
            }

            var smIdToRemove_1 = smIdToRemove;
            var e_1 = e;
            var xs_2 = tl1;
            _temp161 = xs_2;
            e = e_1;
            smIdToRemove = smIdToRemove_1;
            continue;
        }

        return _temp160;
    }

    /// <summary>
    /// Detaches smIdToRemove from the shell and then returns the shell as reloaded from the
    /// backend. Failures are returned as results rather than thrown: a shell upsert error, or an
    /// error from the reload.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> RemoveSubmodelFromShell(
        AasRepoEngine.IAasPart2Backend backend,
        FSharpOption<TriPlaneAasRepository> builtinOpt,
        FSharpList<Tuple<JsonObject, FSharpOption<string>>> smRows,
        FSharpList<Tuple<JsonObject, FSharpOption<string>>> shellRows,
        FSharpMap<string, JsonObject> smMap,
        JsonObject shObj,
        FSharpOption<string> shEtagOpt,
        string shId,
        FSharpList<string> existingRefs,
        string smIdToRemove,
        Unit unitVar)
    {
        bool isModels3d;
        // A submodel counts as a 3D model either by its id suffix ":Models3D" or, failing that, by
        // the idShort "Models3D" of its entry in smMap. An id missing from the map counts as not
        // 3D.
        if (!smIdToRemove.EndsWith(":Models3D", StringComparison.OrdinalIgnoreCase))
        {
            FSharpOption<JsonObject> smNodeOpt = MapModule.TryFind(smIdToRemove, smMap);
            bool _temp176;
            if (smNodeOpt != null)
            {
                FSharpOption<JsonObject> smNodeOpt_1 = smNodeOpt;
                JsonObject smNode = smNodeOpt_1.Value;
                _temp176 = jStr(smNode, "idShort").Equals("Models3D", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                _temp176 = false;
            }

            isModels3d = _temp176;
        }
        else
        {
            isModels3d = true;
        }

        if (isModels3d == true)
        {
            // For 3D model submodels, cop is called before the shell's reference list is
            // rewritten.
            cop(backend, smRows, shObj, existingRefs, null);
        }

        string sid;
        // Every reference equal to the removed id is dropped. The surviving ids are rebuilt as
        // reference JSON on a deep copy, so shObj itself is left unchanged.
        FSharpList<string> newRefs = ListModule.Filter(new AasRepoEngine.SubmodelIdFilter2(smIdToRemove), existingRefs);
        var updNode = shObj.DeepClone().AsObject();
        JsonArray refsArr = new JsonArray();
        {
            var _temp177 = newRefs;
            var _temp178 = _temp177.TailOrNull;
            while (_temp178 != null)
            {
                sid = _temp177.HeadOrDefault;
                refsArr.Add((JsonNode)buildSubmodelRefJson(sid));
                _temp177 = _temp178;
                _temp178 = _temp177.TailOrNull;
            }
        }

        updNode["submodels"] = refsArr;
        // The shell's etag from the read is passed with the upsert. Only an Ok result goes on to
        // the delete and reload.
        var shellUpdResult = backend.UpsertShell(updNode, false, shEtagOpt);
        FSharpResult<JsonObject, Tuple<int, string, string>> _temp168;
        if (shellUpdResult.Tag == 0)
        {
            // shellRows is the list read before this update. The submodel itself is deleted only
            // when ShellHasSubmodelMatcher finds no match in it. The result of DeleteSubmodel is
            // discarded, so it does not affect what this method returns.
            var stillReferenced = ListModule.Exists(new AasRepoEngine.ShellHasSubmodelMatcher(shId, smIdToRemove), shellRows);
            if (!stillReferenced)
            {
                backend.DeleteSubmodel(smIdToRemove, null);
            }

            FSharpResult<JsonObject, Tuple<int, string, string>> _temp172;
            // The shell is reread rather than built from updNode, and the removed id is added to
            // that fresh JSON under "removedSubmodelId".
            var retResult = openShellFromBackend(backend, builtinOpt, shId);
            if (retResult.Tag == 0)
            {
                JsonObject b = retResult.ResultValue;
                JsonObject _temp171 = b;
                string key2 = "removedSubmodelId";
                var nodeOpt2 = new Nullable<JsonNodeOptions>();
                _temp171[key2] = JsonValue.Create(smIdToRemove, nodeOpt2);
                _temp172 = FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(b);
            }
            else
            {
                _temp172 = FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(retResult.ErrorValue);
            }

            _temp168 = _temp172;
        }
        else
        {
            _temp168 = FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(shellUpdResult.ErrorValue);
        }

        return _temp168;
    }

    /// <summary>
    /// Top-level removal. It looks up the shell, resolves the submodel, checks the protection rule,
    /// and only then hands off to RemoveSubmodelFromShell, so no write happens on any 404 or 403
    /// path.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> RemoveSubmodel(AasRepoEngine.IAasPart2Backend backend, FSharpOption<TriPlaneAasRepository> builtinOpt, FSharpOption<string> targetKeyOpt, string targetSmKey, FSharpList<Tuple<JsonObject, FSharpOption<string>>> smRows, FSharpList<Tuple<JsonObject, FSharpOption<string>>> shellRows, Unit unitVar)
    {
        FSharpMap<string, JsonObject> smMap = submodelMap(smRows);
        FSharpOption<Tuple<JsonObject, FSharpOption<string>>> shellRowOpt;
        // With a target key, the shell is matched through ShellIdMatcher2. Without one, the first
        // shell row is used, and an empty shellRows leads to the 404 below.
        if (targetKeyOpt != null)
        {
            FSharpOption<string> targetKeyOpt_1 = targetKeyOpt;
            string targetKey = targetKeyOpt_1.Value;
            shellRowOpt = ListModule.TryFind(new AasRepoEngine.ShellIdMatcher2(targetKey), shellRows);
        }
        else
        {
            shellRowOpt = ListModule.TryHead(shellRows);
        }

        FSharpOption<Tuple<JsonObject, FSharpOption<string>>> shellRowOpt1 = shellRowOpt;
        if (shellRowOpt1 == null)
        {
            // The message shows an empty key when no target key was given.
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(404, "AAS-E404_SHELL_NOT_FOUND", string.Format(CultureInfo.InvariantCulture, "대상 System AAS('{0}')를 저장소에서 찾을 수 없습니다.", Operators.DefaultArg<string>(targetKeyOpt, ""))));
        }

        FSharpOption<Tuple<JsonObject, FSharpOption<string>>> shellRowOpt_5 = shellRowOpt1;
        Tuple<JsonObject, FSharpOption<string>> shellRow = shellRowOpt_5.Value;
        JsonObject shObj = shellRow.Item1;
        FSharpOption<string> shEtagOpt = shellRow.Item2;
        string shId = jStr(shObj, "id");
        FSharpList<string> existingRefs = extractShellSubmodelRefs(shObj);
        FSharpOption<string> refOpt;
        FSharpOption<string> _temp166;
        // An exact id match in the shell's references is tried first. Only when it fails is each
        // reference tested with SubmodelIdShortMatcher against smMap, and the first hit is used.
        if (ContainsSubmodelKey<string>(targetSmKey, targetSmKey, existingRefs))
        {
            _temp166 = FSharpOption<string>.Some(targetSmKey);
        }
        else
        {
            _temp166 = ListModule.TryFind(new AasRepoEngine.SubmodelIdShortMatcher(targetSmKey, smMap), existingRefs);
        }

        refOpt = _temp166;
        if (refOpt == null)
        {
            var _temp173 = 404;
            var _temp174 = "AAS-E404_SUBMODEL_NOT_FOUND";
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(_temp173, _temp174, string.Format(CultureInfo.InvariantCulture, "대상 System AAS('{0}')에서 Submodel('{1}')을 찾을 수 없습니다.", shId, targetSmKey)));
        }

        FSharpOption<string> refOpt_2 = refOpt;
        string targetSmKeyResolved = refOpt_2.Value;
        var protSubmodel = targetSmKeyResolved;
        bool isProtected;
        // A submodel is protected if its resolved id ends with ":SequenceControlData" or its JSON
        // in smMap passes isSequenceControlSubmodelJson. A protected submodel is refused with 403.
        if (!protSubmodel.EndsWith(":SequenceControlData", StringComparison.OrdinalIgnoreCase))
        {
            FSharpOption<JsonObject> targetSmOpt = MapModule.TryFind(protSubmodel, smMap);
            bool _temp175;
            if (targetSmOpt != null)
            {
                FSharpOption<JsonObject> targetSmOpt_1 = targetSmOpt;
                JsonObject targetSm = targetSmOpt_1.Value;
                _temp175 = isSequenceControlSubmodelJson(targetSm);
            }
            else
            {
                _temp175 = false;
            }

            isProtected = _temp175;
        }
        else
        {
            isProtected = true;
        }

        if (isProtected)
        {
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(403, "AAS-E403_PROTECTED_SUBMODEL", "컴파일러 정본 SequenceControlData 서브모델은 삭제할 수 없습니다."));
        }

        return RemoveSubmodelFromShell(backend, builtinOpt, smRows, shellRows, smMap, shObj, shEtagOpt, shId, existingRefs, protSubmodel, null);
    }
}
