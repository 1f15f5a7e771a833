using System;
using System.Linq;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
    // The tool handlers that DispatchOperationUnsafe names, each built from the host's own
    // pieces: the request analysis, the verification context, the example map, the DS2 printer
    // and migrator, and the artifact exporter (002-start).
    public static partial class HostStateModule
    {
        public partial class HostState
        {
            private static FSharpResult<JsonObject, Tuple<string, string>> Ok(JsonObject result) =>
                FSharpResult<JsonObject, Tuple<string, string>>.NewOk(result);

            private static FSharpResult<JsonObject, Tuple<string, string>> Fail(string code, string message) =>
                FSharpResult<JsonObject, Tuple<string, string>>.NewError(new Tuple<string, string>(code, message));

            private static bool wantsSummary(FSharpOption<JsonObject> payloadOpt) =>
                string.Equals(firstPayloadString(payloadOpt, "view", "resultView"), "summary", StringComparison.Ordinal);

            /// <summary>An optional boolean argument; absent or not a JSON boolean gives the default.</summary>
            private static bool payloadBool(FSharpOption<JsonObject> payloadOpt, string key, bool dflt)
            {
                if (payloadOpt != null && payloadOpt.Value[key] is JsonValue v && v.TryGetValue<bool>(out bool b)) return b;
                return dflt;
            }

            /// <summary>melronor.ping / melronor.capabilities.get (one spec): pong, version, time and the echo.</summary>
            internal JsonObject pingResult(FSharpOption<JsonObject> payloadOpt)
            {
                var result = new JsonObject();
                result["pong"] = JsonValue.Create(true);
                result["version"] = JsonValue.Create(this.hostProductVersion);
                result["utc"] = JsonValue.Create(DateTimeOffset.UtcNow.ToString("o"));
                string echo = firstPayloadString(payloadOpt, "echo");
                if (echo.Length > 0) result["echo"] = JsonValue.Create(echo);
                return result;
            }

            /// <summary>
            /// melronor.start: a starter example of the asked language profile (ds2/v2 unless
            /// ds2/v1 is named), the official example list and the next calls of the guide.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> startResult(FSharpOption<JsonObject> payloadOpt)
            {
                string goal = firstPayloadString(payloadOpt, "goal");
                if (goal.Length > 500) return Fail("HOST-E422_INVALID_ARGUMENT", "goal must be at most 500 characters.");
                string lang = firstPayloadString(payloadOpt, "languageVersion");
                if (lang.Length == 0) lang = "ds2/v2";
                if (!string.Equals(lang, "ds2/v2", StringComparison.Ordinal) && !string.Equals(lang, "ds2/v1", StringComparison.Ordinal))
                    return Fail("HOST-E422_INVALID_ARGUMENT", "languageVersion must be ds2/v2 or ds2/v1.");
                var result = new JsonObject();
                result["languageVersion"] = JsonValue.Create(lang);
                if (goal.Length > 0) result["goal"] = JsonValue.Create(goal);
                JsonObject starter = HostSerializers.buildMinimalStarterObj();
                if (string.Equals(lang, "ds2/v1", StringComparison.Ordinal))
                {
                    var v1 = this.examplesMap.OrderBy(kv => kv.Key, StringComparer.Ordinal)
                        .FirstOrDefault(kv => string.Equals(languageVersionOfDslSource(kv.Value), "ds2/v1", StringComparison.Ordinal));
                    if (v1.Key != null)
                    {
                        starter = new JsonObject { ["id"] = v1.Key, ["source"] = v1.Value };
                    }
                }
                else if (this.examplesMap.TryGetValue("st-conditions-v2.ds2", out string v2Source))
                {
                    starter = new JsonObject { ["id"] = "st-conditions-v2.ds2", ["source"] = v2Source };
                }
                else
                {
                    // No v2 example on disk: the built-in starter, migrated to ds2/v2.
                    starter["source"] = CoreEngine.migrateDs2SourceTo("ds2/v2", FSharpList<GuardEdgeBinding>.Empty, starter["source"].GetValue<string>()).Item1.MigratedSource;
                }
                result["example"] = starter;
                result["examples"] = HostSerializers.buildExampleDetailsArray(this.examplesMap, false, null);
                result["syntaxTemplates"] = BuildHostStateJson(this, false, "compact", lang)["syntaxTemplates"].DeepClone();
                result["guide"] = JsonValue.Create(Serialization.ToolCatalog.Template);
                result["instructions"] = JsonValue.Create(Serialization.ToolCatalog.Banner);
                return Ok(result);
            }

            /// <summary>melronor.project.get / project.inspect / model.get: the active project.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> projectResult(FSharpOption<JsonObject> payloadOpt)
            {
                string wanted = firstPayloadString(payloadOpt, "revision", "modelRevision");
                string source = this.activeSource;
                SdfDocument sdf = this.activeSdf;
                ControlProjectIr ir = this.activeIr;
                string revision = this.revision;
                if (wanted.Length > 0 && !string.Equals(wanted, this.revision, StringComparison.Ordinal) && !string.Equals(wanted, "latest_head", StringComparison.Ordinal))
                {
                    FSharpOption<Tuple<string, string, bool, bool>> resolved = this.tryResolveRevisionSource(wanted);
                    if (resolved == null)
                        return Fail("HOST-E404_REVISION_NOT_FOUND", $"Model revision '{wanted}' is unavailable; the active project was not substituted.");
                    var analyzed = this.resolveRequestSourceAndAnalyze(FSharpOption<JsonObject>.Some(new JsonObject { ["source"] = resolved.Value.Item2 }), false);
                    source = analyzed.Item1;
                    sdf = analyzed.Item2;
                    ir = analyzed.Item5;
                    revision = wanted;
                }
                var result = new JsonObject();
                result["revision"] = JsonValue.Create(revision);
                result["projectName"] = JsonValue.Create(ir.ProjectName);
                result["projectUid"] = JsonValue.Create(ir.ProjectUid);
                result["languageVersion"] = JsonValue.Create(languageVersionOfDslSource(source));
                result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(source));
                result["workCount"] = JsonValue.Create(ir.Works.Length);
                result["scanPeriodMs"] = JsonValue.Create(ir.ScanPeriodMs);
                string view = this.getViewMode(payloadOpt, "full"), baseRevision = firstPayloadString(payloadOpt, "baseRevision");
                if (string.Equals(view, "delta", StringComparison.Ordinal))
                    AddDeltaSection(result, source, revision, baseRevision.Length > 0 ? FSharpOption<Tuple<string, FSharpOption<Tuple<string, string, bool, bool>>>>.Some(Tuple.Create(baseRevision, this.tryResolveRevisionSource(baseRevision))) : null, ir, null);
                else if (!string.Equals(view, "summary", StringComparison.Ordinal))
                {
                    result["source"] = JsonValue.Create(source);
                    result["sdf"] = HostSerializers.sdfToEnrichedJsonNode(source, sdf, ir);
                }
                string exampleId = firstPayloadString(payloadOpt, "exampleId");
                if (payloadBool(payloadOpt, "includeExamples", false) || exampleId.Length > 0)
                {
                    bool withSource = payloadBool(payloadOpt, "includeExampleSource", false) || exampleId.Length > 0;
                    result["exampleDetails"] = HostSerializers.buildExampleDetailsArray(this.examplesMap, withSource,
                        exampleId.Length > 0 ? FSharpOption<string>.Some(exampleId) : null);
                    result["minimalStarterExample"] = HostSerializers.buildMinimalStarterObj();
                }
                return Ok(result);
            }

            /// <summary>
            /// melronor.lint / validate / model.validate: the diagnostics of a source (the active
            /// one when none is given); valid is false when any of them is an error.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> lintResult(FSharpOption<JsonObject> payloadOpt)
            {
                var result = new JsonObject();
                try
                {
                    var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                    result["valid"] = JsonValue.Create(true);
                    result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(analyzed.Item1));
                    result["diagnostics"] = HostSerializers.serializeDiagnosticsArray(analyzed.Item3);
                    if (payloadBool(payloadOpt, "includeSealedSdf", !wantsSummary(payloadOpt)))
                    {
                        result["sdf"] = HostSerializers.sdfToEnrichedJsonNode(analyzed.Item1, analyzed.Item2, analyzed.Item5);
                    }
                }
                catch (HostMcpSpecs.HostStaticValidationException ex)
                {
                    var diags = ex.Diagnostics ?? FSharpList<Diagnostic>.Empty;
                    result["valid"] = JsonValue.Create(false);
                    result["diagnostics"] = HostSerializers.serializeDiagnosticsArray(diags);
                }
                result["errorCount"] = JsonValue.Create(result["diagnostics"].AsArray().Count(d => string.Equals(d?["severity"]?.GetValue<string>(), "error", StringComparison.Ordinal)));
                return Ok(result);
            }

            /// <summary>melronor.format: the source printed back in the canonical DS2 layout.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> formatResult(FSharpOption<JsonObject> payloadOpt)
            {
                var analyzed = this.resolveRequestSourceAndAnalyze(payloadOpt, false);
                string formatted = CoreEngine.sdfToDs2Text(analyzed.Item2);
                var result = new JsonObject();
                result["formattedSource"] = JsonValue.Create(formatted);
                result["changed"] = JsonValue.Create(!string.Equals(formatted, analyzed.Item1.Replace("\r\n", "\n"), StringComparison.Ordinal));
                result["sourceSha256"] = JsonValue.Create(HostSerializers.computeSha256Hex(analyzed.Item1));
                result["diagnostics"] = HostSerializers.serializeDiagnosticsArray(analyzed.Item3);
                if (payloadBool(payloadOpt, "includeSealedSdf", !wantsSummary(payloadOpt)))
                {
                    result["sdf"] = HostSerializers.sdfToEnrichedJsonNode(analyzed.Item1, analyzed.Item2, analyzed.Item5);
                }
                return Ok(result);
            }

            /// <summary>
            /// melronor.project.migrate / migrate: the migration report and migrated source; the
            /// target defaults to the source's own profile.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> migrateResult(FSharpOption<JsonObject> payloadOpt)
            {
                string source = this.resolveRequestSourceInput(payloadOpt).Item1;
                string target = firstPayloadString(payloadOpt, "targetLanguageVersion");
                if (target.Length == 0) target = languageVersionOfDslSource(source);
                if (!string.Equals(target, "ds2/v1", StringComparison.Ordinal) && !string.Equals(target, "ds2/v2", StringComparison.Ordinal))
                    return Fail("HOST-E422_INVALID_ARGUMENT", "targetLanguageVersion must be ds2/v1 or ds2/v2.");
                var bindings = new System.Collections.Generic.List<GuardEdgeBinding>();
                if (payloadOpt != null && payloadOpt.Value["guardEdgeBindings"] is JsonArray arr)
                {
                    foreach (JsonNode item in arr)
                    {
                        if (item is not JsonObject b)
                            return Fail("HOST-E422_INVALID_ARGUMENT", "guardEdgeBindings entries must be objects.");
                        bindings.Add(new GuardEdgeBinding(
                            b["scopePath"]?.GetValue<string>() ?? "",
                            b["expression"]?.GetValue<string>() ?? "",
                            b["pulseReference"]?.GetValue<string>() ?? ""));
                    }
                }
                Tuple<MigrationReport, SdfDocument> migrated;
                try
                {
                    migrated = CoreEngine.migrateDs2SourceTo(target, ListModule.OfSeq(bindings), source);
                }
                catch (Ds2StaticValidationException ex)
                {
                    throw new HostMcpSpecs.HostStaticValidationException(ex.diagnostics);
                }
                JsonObject result = HostSerializers.serializeMigrationReport(migrated.Item1);
                result["migratedSource"] = JsonValue.Create(migrated.Item1.MigratedSource);
                return Ok(result);
            }

            /// <summary>
            /// melronor.verify.run / verify.status: the SCAN-1 verification of a source, shaped by
            /// its options (applyVerifyOptions); async=true runs it as a background job, and
            /// verify.status of a jobId reports that job.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> verifyResult(string op, FSharpOption<JsonObject> payloadOpt)
            {
                if (string.Equals(op, "melronor.verify.status") && firstPayloadString(payloadOpt, "jobId").Length > 0)
                    return this.jobStatusResult(op, payloadOpt);
                if (string.Equals(op, "melronor.verify.run") && payloadBool(payloadOpt, "async", false))
                    return this.verifyJobResult(payloadOpt);
                FSharpOption<JsonObject> runPayload = payloadOpt;
                if (firstPayloadString(payloadOpt, "verbosity") is "diagnostic" or "full")
                {
                    JsonObject withTrace = payloadOpt.Value.DeepClone().AsObject();
                    withTrace["includeTrace"] = JsonValue.Create(true);
                    runPayload = FSharpOption<JsonObject>.Some(withTrace);
                }
                var result = new JsonObject();
                PopulateVerificationResult(this, runPayload, result, null);
                return this.applyVerifyOptions(payloadOpt, this.applyInputSnapshot(payloadOpt, this.resolveRequestIr(payloadOpt, false).Item3), result);
            }

            /// <summary>
            /// melronor.examples.list: the official examples, filtered by profile, category and
            /// keyword, each with its category and the language ExampleLoader shows it in for lang.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> examplesListResult(FSharpOption<JsonObject> payloadOpt)
            {
                string langVer = firstPayloadString(payloadOpt, "languageVersion");
                string query = firstPayloadString(payloadOpt, "query", "q");
                string category = firstPayloadString(payloadOpt, "category");
                string lang = firstPayloadString(payloadOpt, "lang");
                if (lang.Length == 0) lang = "ko";
                var stExpression = new System.Collections.Generic.HashSet<string>(StringComparer.Ordinal);
                string stDir = System.IO.Path.Combine(this.repoRoot, "examples", "st-expression");
                if (System.IO.Directory.Exists(stDir))
                    foreach (string file in System.IO.Directory.GetFiles(stDir, "*.ds2")) stExpression.Add(System.IO.Path.GetFileName(file));
                var items = new JsonArray();
                foreach (JsonNode node in HostSerializers.buildExampleDetailsArray(this.examplesMap, false, null))
                {
                    if (langVer.Length > 0 && !string.Equals(node["languageVersion"]?.GetValue<string>(), langVer, StringComparison.Ordinal)) continue;
                    if (query.Length > 0 && node["id"].GetValue<string>().IndexOf(query, StringComparison.OrdinalIgnoreCase) < 0) continue;
                    string name = node["name"].GetValue<string>();
                    // Examples of the st-expression category sit in their own subfolder (as
                    // ExampleLoader reads them); the others are legacy (ds2/v1) or fixtures.
                    string cat = stExpression.Contains(name) ? "st-expression"
                        : string.Equals(node["languageVersion"]?.GetValue<string>(), "ds2/v1", StringComparison.Ordinal) ? "legacy" : "fixture";
                    if (category.Length > 0 && !string.Equals(category, cat, StringComparison.Ordinal)) continue;
                    JsonObject item = node.DeepClone().AsObject();
                    item["category"] = cat;
                    string stem = System.IO.Path.GetFileNameWithoutExtension(name);
                    var loaded = new ExampleLoader { @this = this, lang = lang }.Invoke(Tuple.Create(stem, FSharpList<string>.Empty, stem, cat));
                    item["lang"] = loaded != null ? loaded.Value.Item7 : "ko";
                    items.Add(item);
                }
                var result = new JsonObject();
                result["count"] = JsonValue.Create(items.Count);
                result["examples"] = items;
                return Ok(result);
            }

            /// <summary>
            /// melronor.examples.get: one official example with its source, by id or file name
            /// (".ds2" may be left off); buildShow adds its 3D Build Show export.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> examplesGetResult(FSharpOption<JsonObject> payloadOpt)
            {
                string id = firstPayloadString(payloadOpt, "id", "exampleId", "key", "filename", "example_id", "name", "example", "example_name", "path", "target", "file", "query", "q");
                if (id.Length == 0) return Fail("HOST-E422_MISSING_ARGUMENT", "melronor.examples.get requires id.");
                string key = findExampleKey(id);
                if (key == null) return Fail("HOST-E404_EXAMPLE_NOT_FOUND", $"Official example '{id}' was not found; call melronor.examples.list.");
                JsonObject result = HostSerializers.buildExampleDetailsArray(this.examplesMap, true, FSharpOption<string>.Some(key))[0].DeepClone().AsObject();
                if (payloadBool(payloadOpt, "buildShow", false))
                {
                    var shown = buildShowForSource(this.examplesMap[key], payloadOpt);
                    if (shown.IsError) return shown;
                    result["buildShow"] = shown.ResultValue;
                }
                return Ok(result);
            }

            /// <summary>The example key whose name is id, or id + ".ds2"; null when none is.</summary>
            internal string findExampleKey(string id)
            {
                foreach (string candidate in new[] { id, id + ".ds2" })
                {
                    foreach (string key in this.examplesMap.Keys)
                    {
                        if (string.Equals(key, candidate, StringComparison.Ordinal) || string.Equals(System.IO.Path.GetFileName(key), candidate, StringComparison.Ordinal))
                            return key;
                    }
                }
                return null;
            }

            /// <summary>The 3D Build Show export (scene3d-build-html) of a source.</summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> buildShowForSource(string source, FSharpOption<JsonObject> payloadOpt)
            {
                var analyzed = this.resolveRequestSourceAndAnalyze(FSharpOption<JsonObject>.Some(new JsonObject { ["source"] = source }), false);
                JsonObject sdfObj = HostSerializers.sdfToEnrichedJsonNode(analyzed.Item1, analyzed.Item2, analyzed.Item5);
                return this.BuildScene3dBuildShowExports(analyzed.Item1, analyzed.Item2, analyzed.Item5, sdfObj,
                    FSharpList<string>.Cons("scene3d-build-html", FSharpList<string>.Empty), payloadOpt);
            }

            /// <summary>
            /// melronor.scene.build_show_demo: the Build Show of an official example
            /// (status-indicator-cell-v2 unless id names another).
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> buildShowDemoResult(FSharpOption<JsonObject> payloadOpt)
            {
                string id = firstPayloadString(payloadOpt, "id", "exampleId");
                if (id.Length == 0) id = "status-indicator-cell-v2";
                string key = findExampleKey(id);
                if (key == null) return Fail("HOST-E404_EXAMPLE_NOT_FOUND", $"Official example '{id}' was not found; call melronor.examples.list.");
                JsonNode buildShow = payloadOpt == null ? null : payloadOpt.Value["buildShow"] ?? payloadOpt.Value["buildShowOptions"];
                var shown = HostStateModule.BuildScene3dExportResult(this, payloadOpt, firstPayloadString(payloadOpt, "language", "lang"), key, this.examplesMap[key], buildShow == null ? null : FSharpOption<JsonNode>.Some(buildShow));
                if (shown.IsOk) shown.ResultValue["exampleId"] = JsonValue.Create(key);
                return shown;
            }

            /// <summary>
            /// melronor.artifact.export: each named target exported from the source (the active
            /// project when none is given; an unknown revision or a sealDigest that is not the
            /// source's is refused) by exportArtifactTargets, written to the artifact store
            /// and registered as a melronor://artifacts resource.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> artifactExportResult(FSharpOption<JsonObject> payloadOpt)
            {
                var targets = new System.Collections.Generic.List<string>();
                JsonNode targetsNode = payloadOpt == null ? null : payloadOpt.Value["targets"];
                if (targetsNode is JsonArray arr)
                {
                    foreach (JsonNode t in arr)
                    {
                        if (t is JsonValue tv && tv.TryGetValue<string>(out string s) && !string.IsNullOrWhiteSpace(s)) targets.Add(s.Trim());
                        else return Fail("HOST-E422_INVALID_ARGUMENT", "targets must be an array of non-empty strings.");
                    }
                }
                else if (targetsNode is JsonValue one && one.TryGetValue<string>(out string single) && !string.IsNullOrWhiteSpace(single))
                {
                    targets.Add(single.Trim());
                }
                if (targets.Count == 0) return Fail("HOST-E422_MISSING_ARGUMENT", "melronor.artifact.export requires targets.");
                // A committed revision (revision, with no source) is exported from its own source;
                // the head names stand for the active one, as resolveExportRevisionLabel reads them.
                string revisionArg = firstPayloadString(payloadOpt, "revision");
                bool headRevision = revisionArg is "latest" or "latest_head" or "stage_head";
                FSharpOption<string> unknownRevision = headRevision ? null : this.hasUnknownModelRevision("melronor.artifact.export", payloadOpt);
                if (unknownRevision != null)
                    return Fail("HOST-E404_REVISION_NOT_FOUND", $"Model revision '{unknownRevision.Value}' is unavailable; the active project was not substituted.");
                FSharpOption<JsonObject> exportPayload = payloadOpt;
                if (revisionArg.Length > 0 && !headRevision && firstPayloadString(payloadOpt, "modelRevision").Length == 0)
                {
                    exportPayload = FSharpOption<JsonObject>.Some(payloadOpt.Value.DeepClone().AsObject());
                    exportPayload.Value["modelRevision"] = JsonValue.Create(revisionArg);
                }
                var analyzed = this.resolveRequestSourceAndAnalyze(exportPayload, false);
                var refused = sealRefusal(payloadOpt, analyzed.Item1, analyzed.Item2, analyzed.Item5);
                if (refused != null) return refused.Value;
                JsonObject sdfObj = HostSerializers.sdfToEnrichedJsonNode(analyzed.Item1, analyzed.Item2, analyzed.Item5);
                return this.exportArtifactTargets(analyzed.Item1, analyzed.Item2, analyzed.Item5, sdfObj, ListModule.OfSeq(targets), payloadOpt);
            }
                    /// <summary>
            /// melronor.artifact.get: an artifact of the host cache by source sha256 and name (or
            /// PLC/GRAFCET alias), text as content and binary as contentBase64; internal compiler
            /// files only for the owner (a local caller).
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> artifactGetResult(FSharpOption<JsonObject> payloadOpt, bool isRemoteHttp)
            {
                string name = firstPayloadString(payloadOpt, "name", "artifactId", "kind");
                if (name.Length == 0) return Fail("HOST-E422_MISSING_ARGUMENT", "melronor.artifact.get requires name.");
                string sha = firstPayloadString(payloadOpt, "sourceSha256");
                if (sha.Length == 0) sha = HostSerializers.computeSha256Hex(this.activeSource);
                string peer = this.publicCallerPeer.Value ?? "local";
                // Binary artifacts (zip, aasx, pdf, xlsx, sdf) come back as their bytes, base64 in
                // contentBase64; internal ones only for the owner, as for text.
                string resolved = resolveArtifactAlias(name);
                if (HostProgram.HasArtifactExtension(resolved) && !(isRemoteHttp && HostMcpSpecs.isInternalCompilerArtifactName(canonicalArtifactName(sha, resolved))))
                {
                    var bin = this.TryGetArtifactBinaryByShaAndName(sha, resolved);
                    if (bin != null)
                    {
                        var binResult = new JsonObject();
                        binResult["name"] = JsonValue.Create(bin.Value.Item1);
                        binResult["kind"] = JsonValue.Create(System.IO.Path.GetExtension(bin.Value.Item1).TrimStart('.').ToLowerInvariant());
                        binResult["sha256"] = JsonValue.Create(bin.Value.Item3);
                        binResult["contentBase64"] = JsonValue.Create(Convert.ToBase64String(bin.Value.Item4));
                        return Ok(binResult);
                    }
                }
                var found = this.TryGetArtifactForCaller(sha, name, !isRemoteHttp, peer);
                if (found.IsError) return Fail(found.ErrorValue.Item2, found.ErrorValue.Item3);
                var result = new JsonObject();
                result["name"] = JsonValue.Create(found.ResultValue.Item1);
                result["kind"] = JsonValue.Create(found.ResultValue.Item2);
                result["sha256"] = JsonValue.Create(found.ResultValue.Item3);
                result["content"] = JsonValue.Create(found.ResultValue.Item4);
                return Ok(result);
            }

            /// <summary>
            /// melronor.library.get / lib3d.assets.get: one approved 3D library model in the
            /// requested view (the starter b01-01-belt-conveyor when no id is given, the closest
            /// match for an unknown id, both with fallback=true) with its download links
            /// (HostLibrary.mcpGet).
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> libraryGetResult(FSharpOption<JsonObject> payloadOpt)
            {
                return HostLibrary.mcpGet(payloadOpt);
            }
                    /// <summary>
            /// melronor.artifact.publish_link: a time-limited public link (ttlSeconds or expiresAt)
            /// to an artifact of the host cache, by source sha256 (the active project's when none is
            /// given) and name.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> publishLinkResult(FSharpOption<JsonObject> payloadOpt)
            {
                string name = firstPayloadString(payloadOpt, "name", "artifactId", "kind");
                if (name.Length == 0) return Fail("HOST-E422_MISSING_ARGUMENT", "melronor.artifact.publish_link requires name.");
                string sha = firstPayloadString(payloadOpt, "sourceSha256");
                if (sha.Length == 0) sha = HostSerializers.computeSha256Hex(this.activeSource);
                FSharpOption<string> hexOpt = tryNormalizeArtifactSha(sha);
                if (hexOpt == null) return Fail("HOST-E422_INVALID_ARGUMENT", $"sourceSha256 '{sha}' is not a SHA-256 digest.");
                if (HostMcpSpecs.isInternalCompilerArtifactName(canonicalArtifactName(sha, name)))
                    return Fail("HOST-E403_SDF_READONLY_SEALED", "Internal compiler representations cannot be exposed through public artifact links.");
                var found = this.TryGetArtifactForCaller(sha, name, true, "owner");
                if (found.IsError) return Fail(found.ErrorValue.Item2, found.ErrorValue.Item3);
                var expiry = this.tryResolveLinkExpiry(payloadOpt);
                if (expiry.IsError) return Fail(expiry.ErrorValue.Item1, expiry.ErrorValue.Item2);
                string resolvedName = found.ResultValue.Item1;
                string linkId = this.generatePublicLinkId();
                this.publishedArtifactLinks[linkId] = Tuple.Create(hexOpt.Value, resolvedName, expiry.ResultValue.Item2);
                this.revokedArtifacts.TryRemove(hexOpt.Value + "/" + canonicalArtifactName(sha, resolvedName), out _);
                var result = new JsonObject();
                result["name"] = JsonValue.Create(resolvedName);
                result["kind"] = JsonValue.Create(found.ResultValue.Item2);
                result["linkId"] = JsonValue.Create(linkId);
                result["publicUrl"] = JsonValue.Create(HostLibrary.resolvePublicOrigin() + "/api/artifact/public/" + linkId + "/" + Uri.EscapeDataString(resolvedName));
                result["expiresAt"] = JsonValue.Create(expiry.ResultValue.Item2.ToString("o"));
                result["published"] = JsonValue.Create(true);
                // Binary artifacts are read as their bytes, as artifact.get and the link read them.
                var bin = HostProgram.HasArtifactExtension(resolvedName) ? this.TryGetArtifactBinaryByShaAndName(sha, resolvedName) : null;
                result["sha256"] = JsonValue.Create(bin != null ? bin.Value.Item3 : found.ResultValue.Item3);
                result["sizeBytes"] = JsonValue.Create(bin != null ? bin.Value.Item4.Length : System.Text.Encoding.UTF8.GetByteCount(found.ResultValue.Item4));
                return Ok(result);
            }

            /// <summary>
            /// melronor.artifact.revoke_link: revokes the public links of an artifact, by the
            /// published linkId or by source sha256 (the active project's when none is given) and
            /// name.
            /// </summary>
            internal FSharpResult<JsonObject, Tuple<string, string>> revokeLinkResult(FSharpOption<JsonObject> payloadOpt)
            {
                string name = firstPayloadString(payloadOpt, "name", "artifactId");
                string sha = firstPayloadString(payloadOpt, "sourceSha256");
                string linkId = firstPayloadString(payloadOpt, "linkId");
                if (linkId.Length > 0)
                {
                    if (!this.publishedArtifactLinks.TryGetValue(linkId, out Tuple<string, string, DateTimeOffset> link))
                        return Fail("HOST-E404_ARTIFACT_NOT_FOUND", $"Published artifact link '{linkId}' not found.");
                    sha = link.Item1;
                    name = link.Item2;
                }
                if (name.Length == 0) return Fail("HOST-E422_MISSING_ARGUMENT", "melronor.artifact.revoke_link requires linkId or name.");
                if (sha.Length == 0) sha = HostSerializers.computeSha256Hex(this.activeSource);
                FSharpOption<string> hexOpt = tryNormalizeArtifactSha(sha);
                if (hexOpt == null) return Fail("HOST-E422_INVALID_ARGUMENT", $"sourceSha256 '{sha}' is not a SHA-256 digest.");
                string resolvedName = resolveArtifactAlias(name);
                this.revokedArtifacts[hexOpt.Value + "/" + canonicalArtifactName(sha, resolvedName)] = true;
                var result = new JsonObject();
                result["name"] = JsonValue.Create(resolvedName);
                result["revoked"] = JsonValue.Create(true);
                return Ok(result);
            }
        }
    }
}
