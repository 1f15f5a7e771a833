/*
 * Runs one named repository operation against a backend built from the connection settings,
 * returning either a JSON object or an error tuple of HTTP status, error code and message. Each
 * step short-circuits: the first failed result is returned unchanged as the error. The built-in
 * repository is passed on as an option, set only when the backend reports its source as "builtin",
 * and the shell, submodel and package helpers use it to decide whether to store attached files.
 * The importAasx branch does the most work: it decodes and caps the package, extracts its
 * environment, checks id conflicts and a validation gate, then writes concept descriptions,
 * submodels, shells and files in that order. It finally opens a shell from the package, or, when
 * no shell has an id, calls itself with "save" to create one.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class AasRepoEngine
{
    /// <summary>
    /// executeOperation 코어 — 연결 설정(cfg)으로 백엔드를 만들고 작업(op)별로 분기한다. 연결 원본이 'builtin'일 때만 builtinRepo를 함께 사용한다.
    /// </summary>
    internal static FSharpResult<JsonObject, Tuple<int, string, string>> executeOperationCore(TriPlaneAasRepository builtinRepo, AasRepoConnectionConfig cfg, string op, string rawSource, JsonObject args)
    {
        // createBackend yields a tuple of the backend, a source label and an optional warning;
        // when it fails, nothing else runs and its error tuple is returned as is.
        FSharpResult<Tuple<IAasPart2Backend, string, FSharpOption<string>>, Tuple<int, string, string>> _m = createBackend(builtinRepo, cfg);
        Tuple<IAasPart2Backend, string, FSharpOption<string>> connected;
        if (_m.IsOk) connected = _m.ResultValue;
        else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m.ErrorValue);
        string src = connected.Item2;
        FSharpOption<string> backendWarning = connected.Item3;
        IAasPart2Backend backend = connected.Item1;
        // The comparison is ordinal and case-sensitive, so only the exact label "builtin" exposes
        // builtinRepo; for any other label repo is null, which is the F# None value, and the
        // helpers below take their non-built-in path.
        FSharpOption<TriPlaneAasRepository> repo = string.Equals(src, "builtin") ? FSharpOption<TriPlaneAasRepository>.Some(builtinRepo) : null;
        // A null op becomes an empty string, and outer whitespace is dropped; matching below stays
        // case-sensitive, so "Status" or an empty op reaches the unknown-operation error.
        string o = (op ?? "").Trim();
        if (string.Equals(o, "status") || string.Equals(o, "testConnection"))
        {
            // Both "status" and "testConnection" give the same report, and they succeed only if
            // Describe and ListShells both succeed.
            FSharpResult<JsonObject, Tuple<int, string, string>> _m1 = backend.Describe();
            JsonObject descB;
            if (_m1.IsOk) descB = _m1.ResultValue;
            else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m1.ErrorValue);
            FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> _m2 = backend.ListShells();
            if (!_m2.IsOk) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m2.ErrorValue);
            // The whole ListShells result is handed on rather than the unwrapped list, so the
            // report builder reads the shells from it.
            return BuildStatusReport(src, backendWarning, backend, descB, _m2, null);
        }
        else if (string.Equals(o, "list"))
        {
            // listShells/listSubmodels: 리스트 API는 기본적으로 시스템(구조) Shell을 제외한다.
            bool includeSystemShells = ReadBoolArgument(args, "includeSystemShells");
            // Both lists must load before the report is built; a shell listing error is returned
            // before submodels are read.
            FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> _m1 = backend.ListShells();
            FSharpList<Tuple<JsonObject, FSharpOption<string>>> shells;
            if (_m1.IsOk) shells = _m1.ResultValue;
            else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m1.ErrorValue);
            FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> _m2 = backend.ListSubmodels();
            if (!_m2.IsOk) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m2.ErrorValue);
            return BuildShellListReport(src, backendWarning, repo, includeSystemShells, shells, _m2, null);
        }
        else if (string.Equals(o, "open"))
        {
            FSharpOption<string> shellId = TryGetArgument(args, "shellId");
            // Without a shellId argument the operation fails with 400 before the backend is
            // touched.
            if (shellId == null) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-E400_MISSING_SHELL_ID", "열람할 AAS Shell 식별자(shellId)가 필요합니다."));
            else
            {
                string sid = shellId.Value;
                FSharpResult<JsonObject, Tuple<int, string, string>> _m1 = openShellFromBackend(backend, repo, sid);
                JsonObject o1;
                if (_m1.IsOk) o1 = _m1.ResultValue;
                else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m1.ErrorValue);
                // The response is stamped with the backend source label, replacing any "mode"
                // value the opened shell already carried.
                o1["mode"] = JsonValue.Create(src);
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewOk(o1);
            }
        }
        else if (string.Equals(o, "save"))
        {
            // Saving is left wholly to SaveShell, which gets the raw source text and the optional
            // built-in repository.
            return SaveShell(rawSource, args, src, backend, repo, null);
        }
        else if (string.Equals(o, "delete"))
        {
            FSharpOption<string> shellId = TryGetArgument(args, "shellId");
            // Deleting needs a shellId; the option itself, not its value, is passed on to
            // DeleteShell2.
            if (shellId == null) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-E400_MISSING_SHELL_ID", "삭제할 AAS Shell 식별자(shellId)가 필요합니다."));
            else
            {
                return DeleteShell2(args, backend, repo, shellId, null);
            }
        }
        else if (string.Equals(o, "importAasx"))
        {
            FSharpOption<string> aasxB64 = TryGetArgument(args, "aasxBase64");
            // The package arrives as Base64 text in aasxBase64; a missing argument fails with 400.
            if (aasxB64 == null) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-E400_MISSING_AASX", "가져올 .aasx 파일 데이터(aasxBase64)가 필요합니다."));
            else
            {
                string b64 = aasxB64.Value;
                FSharpResult<byte[], Tuple<int, string, string>> decoded;
                try
                {
                    // The cap is checked only after the full decode: 33554432 bytes is 32 × 1024 ×
                    // 1024, so a package of exactly that size passes and one byte more gives 413.
                    byte[] bytes = Convert.FromBase64String(b64);
                    decoded = bytes.Length > 33554432 ? FSharpResult<byte[], Tuple<int, string, string>>.NewError(Tuple.Create(413, "AAS-E413_AASX_TOO_LARGE", ".aasx 파일 크기가 허용 한도(32MiB)를 초과했습니다.")) : FSharpResult<byte[], Tuple<int, string, string>>.NewOk(bytes);
                }
                catch (Exception)
                {
                    // Any exception thrown while decoding, such as the FormatException for
                    // malformed Base64, is mapped to a 400 invalid-data error.
                    decoded = FSharpResult<byte[], Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-E400_INVALID_BASE64", "올바른 Base64 .aasx 데이터가 아닙니다."));
                }
                byte[] zip;
                if (decoded.IsOk) zip = decoded.ResultValue;
                else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(decoded.ErrorValue);
                FSharpResult<AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>>, Tuple<string, string>> _m1 = AasxPackageEngine.extractFullEnvironmentFromAasx(zip);
                if (!_m1.IsOk)
                {
                    string msg = _m1.ErrorValue.Item2;
                    string code = _m1.ErrorValue.Item1;
                    // Extraction errors carry only a code and message, so the HTTP status is
                    // derived from the code: a code containing "E409" maps to 409, and every other
                    // code maps to 422.
                    int httpStatus = code.Contains("E409", StringComparison.Ordinal) ? 409 : 422;
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(httpStatus, code, msg));
                }
                AasxEnvironmentBundle<FSharpList<JsonObject>, FSharpList<Tuple<string, byte[]>>, FSharpList<JsonObject>, FSharpOption<string>, FSharpList<JsonObject>, FSharpOption<string>, FSharpOption<string>> env = _m1.ResultValue;
                // Attached files are grouped only for the built-in repository; other backends get
                // an empty group list, so no files are stored for them later.
                FSharpResult<FSharpList<Tuple<string, FSharpList<Tuple<string, byte[]>>>>, Tuple<int, string, string>> _m2 = (repo == null) ? FSharpResult<FSharpList<Tuple<string, FSharpList<Tuple<string, byte[]>>>>, Tuple<int, string, string>>.NewOk(FSharpList<Tuple<string, FSharpList<Tuple<string, byte[]>>>>.Empty) : BuildForeignFileGroups(repo, env, null);
                FSharpList<Tuple<string, FSharpList<Tuple<string, byte[]>>>> importedBySubmodel;
                if (_m2.IsOk) importedBySubmodel = _m2.ResultValue;
                else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m2.ErrorValue);
                bool overwrite = ReadBoolArgument(args, "overwrite");
                // The flag is computed once over the raw package submodels and then given to the
                // enrichment of every submodel, so the enriched list is what gets checked and
                // written.
                bool hasControlArtifactSequence = ListModule.Exists<JsonObject>(ControlArtifactSequencePredicate.Instance, env.Submodels);
                FSharpList<JsonObject> enrichedSubmodels = ListModule.Map<JsonObject, JsonObject>(new SubmodelEnrichment(env, hasControlArtifactSequence), env.Submodels);
                // ---- Identifiable id 동일성 검증 (IDTA-01001-3-0-1 §5.3.2.7) ----
                // overwrite=false(기본 추가 모드)에서 기존 동일 id 자산과 canonical 형태(fingerprint)가 다르면
                // 충돌 오류로 실패시킨다. overwrite=true면 이 검증을 생략한다.
                FSharpOption<Tuple<int, string, string>> idConflict = null;
                if (!overwrite)
                {
                    // The loop keeps iterating after a conflict, but the idConflict check makes
                    // the first conflict win; shells with a blank id are skipped.
                    foreach (JsonObject sh in env.Shells)
                    {
                        if (idConflict == null)
                        {
                            string shid = jStr(sh, "id");
                            if (!String.IsNullOrWhiteSpace(shid))
                            {
                                FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> found = backend.TryGetShell(shid);
                                if (!found.IsOk)
                                {
                                    // A lookup failure is recorded in the same slot as a conflict
                                    // and stops the import with the backend's own error.
                                    idConflict = FSharpOption<Tuple<int, string, string>>.Some(found.ErrorValue);
                                }
                                else if (found.ResultValue != null)
                                {
                                    JsonObject existSh = found.ResultValue.Value.Item1;
                                    // Both sides are reduced to a fingerprint and serialized
                                    // compactly, so re-importing a shell whose canonical form is
                                    // identical is accepted and only a differing one conflicts.
                                    string fpEx = fingerprintNode(existSh).ToJsonString(compactJsonOpts);
                                    string fpSh = fingerprintNode(sh).ToJsonString(compactJsonOpts);
                                    if (!String.Equals(fpEx, fpSh))
                                    {
                                        idConflict = FSharpOption<Tuple<int, string, string>>.Some(Tuple.Create(409, "AAS-REPO-E409_IDENTIFIABLE_ID_CONFLICT", $"동일한 전역 식별자(Shell id='{shid}')를 가진 다른 자산이 이미 저장소에 존재합니다 (IDTA-01001-3-0-1 §5.3.2.7)."));
                                    }
                                }
                            }
                        }
                    }
                    // Submodels are checked only when no shell conflict has been found, and they
                    // use the enriched forms so they match what would be written.
                    foreach (JsonObject sm in enrichedSubmodels)
                    {
                        if (idConflict == null)
                        {
                            string smid = jStr(sm, "id");
                            if (!String.IsNullOrWhiteSpace(smid))
                            {
                                FSharpResult<FSharpOption<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> found = backend.TryGetSubmodel(smid);
                                if (!found.IsOk)
                                {
                                    idConflict = FSharpOption<Tuple<int, string, string>>.Some(found.ErrorValue);
                                }
                                else if (found.ResultValue != null)
                                {
                                    JsonObject exist = found.ResultValue.Value.Item1;
                                    // Both the stored and incoming submodels go through the same
                                    // projection with the same flag, true for non-built-in
                                    // backends, before fingerprinting, so the comparison covers
                                    // only the projected part.
                                    string fpEx = fingerprintNode(projectScopedSliceSubmodel(repo == null, exist)).ToJsonString(compactJsonOpts);
                                    string fpSm = fingerprintNode(projectScopedSliceSubmodel(repo == null, sm)).ToJsonString(compactJsonOpts);
                                    if (!String.Equals(fpEx, fpSm))
                                    {
                                        idConflict = FSharpOption<Tuple<int, string, string>>.Some(Tuple.Create(409, "AAS-REPO-E409_IDENTIFIABLE_ID_CONFLICT", $"동일한 전역 식별자(Submodel id='{smid}')를 가진 다른 서브모델이 이미 저장소에 존재합니다 (IDTA-01001-3-0-1 §5.3.2.7)."));
                                    }
                                }
                            }
                        }
                    }
                }
                // A conflict stops the import before anything is written to the backend.
                if (idConflict != null)
                {
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(idConflict.Value);
                }
                // Both listings are fetched before either is checked, so a shell listing error is
                // the one reported when both fail.
                FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> beforeShells = backend.ListShells();
                FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> beforeSubmodels = backend.ListSubmodels();
                if (!beforeShells.IsOk) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(beforeShells.ErrorValue);
                if (!beforeSubmodels.IsOk) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(beforeSubmodels.ErrorValue);
                // The validation gate runs in both overwrite modes and sees the repository as it
                // was before any write.
                FSharpResult<Unit, Tuple<int, string, string>> gateSnap = ValidateRepositoryImport(backend, env, overwrite, enrichedSubmodels, beforeSubmodels.ResultValue, beforeShells.ResultValue, null);
                if (!gateSnap.IsOk) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(gateSnap.ErrorValue);
                // ConceptDescription은 충돌 검증 없이 upsert하며 결과는 보지 않는다.
                foreach (JsonObject conceptDescription in env.ConceptDescriptions)
                {
                    backend.UpsertConceptDescription(conceptDescription);
                }
                FSharpOption<Tuple<int, string, string>> importError = null;
                // Submodels are written before shells; once one upsert fails, the rest are skipped
                // and the error is kept for the check below.
                foreach (JsonObject sm in enrichedSubmodels)
                {
                    if (importError == null)
                    {
                        FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> upserted = backend.UpsertSubmodel(sm, false, null);
                        if (!upserted.IsOk)
                        {
                            importError = FSharpOption<Tuple<int, string, string>>.Some(upserted.ErrorValue);
                        }
                    }
                }
                foreach (JsonObject sh in env.Shells)
                {
                    if (importError == null)
                    {
                        FSharpResult<Tuple<JsonObject, FSharpOption<string>>, Tuple<int, string, string>> upserted = backend.UpsertShell(sh, false, null);
                        if (!upserted.IsOk)
                        {
                            importError = FSharpOption<Tuple<int, string, string>>.Some(upserted.ErrorValue);
                        }
                    }
                }
                // Attached files are stored per submodel only for the built-in repository, and
                // groups with a blank submodel id are not stored here.
                if (repo != null)
                {
                    TriPlaneAasRepository zipBacked = repo.Value;
                    foreach (Tuple<string, FSharpList<Tuple<string, byte[]>>> group in importedBySubmodel)
                    {
                        string submodelId = group.Item1;
                        FSharpList<Tuple<string, byte[]>> foreignBlobs = group.Item2;
                        // Storing also stops at the first failure, whether that came from a
                        // submodel or shell upsert or from an earlier file group.
                        if (importError == null && !String.IsNullOrWhiteSpace(submodelId))
                        {
                            FSharpResult<Unit, Tuple<int, string, string>> foreignSaveResult = zipBacked.StoreStudioForeignFiles(submodelId, foreignBlobs);
                            if (!foreignSaveResult.IsOk)
                            {
                                importError = FSharpOption<Tuple<int, string, string>>.Some(foreignSaveResult.ErrorValue);
                            }
                        }
                    }
                }
                // Any write error ends the import here, before a shell is opened or created.
                if (importError != null)
                {
                    return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(importError.Value);
                }
                // Submodels are keyed through KeyedSubmodelSelector; Map.ofList keeps the last
                // entry when two share a key.
                FSharpMap<string, JsonObject> submodelsById = MapModule.OfList<string, JsonObject>(ListModule.Choose<JsonObject, Tuple<string, JsonObject>>(KeyedSubmodelSelector.Instance, enrichedSubmodels));
                FSharpSet<string> usedAsChildShell = collectLegacyChildSystemShellRefs(env.Shells, submodelsById);
                // The search covers the package shells, using the id map and the set of shells
                // referenced as children that collectLegacyChildSystemShellRefs returns.
                FSharpOption<JsonObject> legacyShell = ListModule.TryFind<JsonObject>(new LegacyShellMatcher(submodelsById, usedAsChildShell, env.Shells), env.Shells);
                FSharpOption<string> legacyShellId = (legacyShell == null) ? null : FSharpOption<string>.Some(jStr(legacyShell.Value, "id"));
                // A matched shell with an empty id counts as no match, so the fallback below is
                // tried.
                FSharpOption<string> nonEmptyLegacyShellId = (legacyShellId != null && legacyShellId.Value.Length > 0) ? legacyShellId : null;
                // The fallback takes the first package shell for which NonEmptyIdOption returns an
                // id, in package order.
                FSharpOption<string> openShellId = nonEmptyLegacyShellId ?? ListModule.TryPick<JsonObject, string>(NonEmptyIdOption.Instance, env.Shells);
                if (openShellId != null)
                {
                    // The chosen shell is read back from the backend, not from the package, and
                    // its import metadata is stamped by StampImportMetadata.
                    FSharpResult<JsonObject, Tuple<int, string, string>> opened = openShellFromBackend(backend, repo, openShellId.Value);
                    if (!opened.IsOk) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(opened.ErrorValue);
                    return StampImportMetadata(src, env, opened, null);
                }
                // When no package shell supplies an id, a new shell is created through the save
                // operation, with arguments built from the caller's name and the package's UI
                // session and twin binding texts.
                JsonObject saveArgs = new JsonObject();
                FSharpOption<string> name = TryGetArgument(args, "name");
                if (name != null)
                {
                    saveArgs["name"] = JsonValue.Create(name.Value);
                }
                if (env.UiSessionJsonOpt != null)
                {
                    saveArgs["uiSessionJson"] = JsonValue.Create(env.UiSessionJsonOpt.Value);
                }
                if (env.TwinBindingJsonOpt != null)
                {
                    saveArgs["twinBindingJson"] = JsonValue.Create(env.TwinBindingJsonOpt.Value);
                }
                // A package without source text saves with an empty raw source.
                string sourceDs2 = Operators.DefaultArg<string>(env.SourceDs2Opt, "");
                // The recursive call builds a new backend from the same settings and runs the
                // "save" branch, so its result and errors come from SaveShell.
                FSharpResult<JsonObject, Tuple<int, string, string>> saved = executeOperationCore(builtinRepo, cfg, "save", sourceDs2, saveArgs);
                if (!saved.IsOk) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(saved.ErrorValue);
                // The id of the created shell is read from the "shellId" field of the save
                // response.
                string savedShellId = jStr(saved.ResultValue, "shellId");
                // Only a group selected by EmptyIdMatcher is stored under the new shell id, to
                // hold files that were not stored under any submodel above.
                FSharpOption<Tuple<string, FSharpList<Tuple<string, byte[]>>>> shellFiles = ListModule.TryFind<Tuple<string, FSharpList<Tuple<string, byte[]>>>>(EmptyIdMatcher.Instance, importedBySubmodel);
                // Without the built-in repository or without such a group, the step counts as
                // success with a unit value.
                FSharpResult<Unit, Tuple<int, string, string>> shellFilesResult = (repo != null && shellFiles != null) ? repo.Value.StoreStudioForeignFiles(savedShellId, shellFiles.Value.Item2) : FSharpResult<Unit, Tuple<int, string, string>>.NewOk(null);
                if (!shellFilesResult.IsOk) return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(shellFilesResult.ErrorValue);
                // The response is the newly saved shell, read back from the backend.
                return openShellFromBackend(backend, repo, savedShellId);
            }
        }
        else if (string.Equals(o, "exportAasx"))
        {
            // Export is left wholly to SaveShellPackage, which gets the raw source and the
            // optional built-in repository.
            return SaveShellPackage(rawSource, args, backend, repo, null);
        }
        else if (string.Equals(o, "addSubmodel") || string.Equals(o, "addsubmodel") || string.Equals(o, "add-submodel") || string.Equals(o, "attachSubmodel") || string.Equals(o, "attachsubmodel") || string.Equals(o, "attach-submodel"))
        {
            // The target is read from shellId first, then systemName, then targetSystem; the first
            // one present wins, so arguments systemName "A" and targetSystem "B" pick "A".
            FSharpOption<string> _m1 = TryGetArgument(args, "shellId");
            FSharpOption<string> _m2;
            if (_m1 == null)
            {
                _m2 = TryGetArgument(args, "systemName");
            }
            else
            {
                FSharpOption<string> s = _m1;
                _m2 = s;
            }
            FSharpOption<string> _m3;
            if (_m2 == null)
            {
                _m3 = TryGetArgument(args, "targetSystem");
            }
            else
            {
                FSharpOption<string> s = _m2;
                _m3 = s;
            }
            FSharpOption<string> target = _m3;
            FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> _m4 = backend.ListShells();
            FSharpList<Tuple<JsonObject, FSharpOption<string>>> shells;
            if (_m4.IsOk) shells = _m4.ResultValue;
            else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m4.ErrorValue);
            FSharpOption<Tuple<JsonObject, FSharpOption<string>>> _m5;
            // With no target given, the first shell in backend listing order is used.
            if (target == null)
            {
                _m5 = ListModule.TryHead<Tuple<JsonObject, FSharpOption<string>>>(shells);
            }
            else
            {
                FSharpOption<string> t = target;
                string targetStr = t.Value;
                // With a target, the shell is chosen by ShellIdMatcher over the listed shells.
                _m5 = ListModule.TryFind<Tuple<JsonObject, FSharpOption<string>>>(new ShellIdMatcher(targetStr), shells);
            }
            FSharpOption<Tuple<JsonObject, FSharpOption<string>>> picked = _m5;
            // An empty repository without a target, or a target no shell matches, gives 404.
            if (picked == null)
            {
                // With no target the message shows empty quotes.
                string targetText = Operators.DefaultArg<string>(target, "");
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(404, "AAS-E404_SHELL_NOT_FOUND", $"서브모델을 추가할 대상 System AAS('{targetText}')를 저장소에서 찾을 수 없습니다."));
            }
            else
            {
                // Both the full shell list and the picked entry are passed, so the helper need not
                // list shells again.
                return AddSubmodelToShell(args, backend, repo, shells, picked, null);
            }
        }
        else if (string.Equals(o, "removeSubmodel") || string.Equals(o, "removesubmodel") || string.Equals(o, "remove-submodel") || string.Equals(o, "deleteSubmodel") || string.Equals(o, "deletesubmodel") || string.Equals(o, "delete-submodel"))
        {
            // The target is read from shellId, then systemName, then targetSystem, as in the add
            // branch, and it may stay absent.
            FSharpOption<string> _m1 = TryGetArgument(args, "shellId");
            FSharpOption<string> _m2;
            if (_m1 == null)
            {
                _m2 = TryGetArgument(args, "systemName");
            }
            else
            {
                FSharpOption<string> s = _m1;
                _m2 = s;
            }
            FSharpOption<string> _m3;
            if (_m2 == null)
            {
                _m3 = TryGetArgument(args, "targetSystem");
            }
            else
            {
                FSharpOption<string> s = _m2;
                _m3 = s;
            }
            FSharpOption<string> target = _m3;
            // The submodel is named by submodelId, or by idShort when submodelId is absent; one of
            // them is required.
            FSharpOption<string> _m6 = TryGetArgument(args, "submodelId");
            FSharpOption<string> _m7;
            if (_m6 == null)
            {
                _m7 = TryGetArgument(args, "idShort");
            }
            else
            {
                FSharpOption<string> s = _m6;
                _m7 = s;
            }
            FSharpOption<string> _m8 = _m7;
            if (_m8 == null)
            {
                return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-E400_MISSING_SUBMODEL_ID", "삭제할 Submodel 식별자(submodelId 또는 idShort)가 필요합니다."));
            }
            else
            {
                FSharpOption<string> s = _m8;
                string subId = s.Value;
                // Shells and submodels are both listed before either result is checked, and a
                // shell listing error is reported first.
                FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> _m9 = backend.ListShells();
                FSharpResult<FSharpList<Tuple<JsonObject, FSharpOption<string>>>, Tuple<int, string, string>> _m10 = backend.ListSubmodels();
                FSharpList<Tuple<JsonObject, FSharpOption<string>>> shells;
                if (_m9.IsOk) shells = _m9.ResultValue;
                else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m9.ErrorValue);
                FSharpList<Tuple<JsonObject, FSharpOption<string>>> submodels;
                if (_m10.IsOk) submodels = _m10.ResultValue;
                else return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(_m10.ErrorValue);
                // The target option is passed on even when absent, so RemoveSubmodel decides which
                // shell to use.
                return RemoveSubmodel(backend, repo, target, subId, submodels, shells, null);
            }
        }
        else
        {
            // Any other name fails with 400, and the message echoes the trimmed operation name.
            return FSharpResult<JsonObject, Tuple<int, string, string>>.NewError(Tuple.Create(400, "AAS-REPO-E400_UNKNOWN_OP", $"지원하지 않는 AAS 저장소 작업입니다: '{o}'"));
        }
    }
}
